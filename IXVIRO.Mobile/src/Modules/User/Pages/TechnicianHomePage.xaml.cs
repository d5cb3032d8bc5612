using IXVIRO.Mobile.Modules.Technician.ViewModels;

namespace IXVIRO.Mobile.Modules.User.Pages;

public partial class TechnicianHomePage : ContentPage
{
    private readonly TechnicianHomeViewModel _vm;

    public TechnicianHomePage(TechnicianHomeViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    /// <summary>
    /// The version check and the profile load run on every appearance.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _vm.InitializeAsync();
    }
}
