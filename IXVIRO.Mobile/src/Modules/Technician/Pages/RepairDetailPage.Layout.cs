/*
 * Builds the page's view tree in code: a spinner layered under a scrolling list whose items pick
 * repair or problem templates, plus Save.
 */
using CommunityToolkit.Maui.Converters;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RepairDetailPage : ContentPage
{
    private RepairDetailPage ThisPage;
    private CollectionView carouselView;

    public RepairDetailPage()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        ThisPage = this;

        var invertedBoolConverter = new InvertedBoolConverter();
        var converters = new ResourceDictionary
        {
            { "InvertedBoolConverter", invertedBoolConverter }
        };

        Title = "Repair Details";
        Resources.Add(converters);

        var divider = new Style(typeof(BoxView));
        divider.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.2 });
        divider.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = Colors.Black });
        divider.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 8) });
        Resources.Add("Divider", divider);

        var repairTemplate = new DataTemplate(new RepairTemplateLoader { root = this }.LoadDataTemplate);
        Resources.Add("RepairTemplate", repairTemplate);

        var problemTemplate = new DataTemplate(new ProblemTemplateLoader { root = this }.LoadDataTemplate);
        Resources.Add("ProblemTemplate", problemTemplate);

        var templateSelector = new TemplateSelector
        {
            ProblemTemplate = problemTemplate,
            RepairTemplate = repairTemplate
        };
        Resources.Add("TemplateSelector", templateSelector);

        var busyIndicator = new ActivityIndicator
        {
            HeightRequest = 60,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 60
        };
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy", source: this));

        var hideWhenIdle = new DataTrigger(typeof(ActivityIndicator))
        {
            Binding = new Binding("IsBusy"),
            Value = "False"
        };
        hideWhenIdle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        busyIndicator.Triggers.Add(hideWhenIdle);

        var showWhenBusy = new DataTrigger(typeof(ActivityIndicator))
        {
            Binding = new Binding("IsBusy"),
            Value = "True"
        };
        showWhenBusy.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
        busyIndicator.Triggers.Add(showWhenBusy);

        var root = new Grid();
        root.Children.Add(busyIndicator);

        carouselView = new CollectionView
        {
            ItemTemplate = templateSelector
        };
        carouselView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("VM.Items"));

        var content = new StackLayout();
        content.Children.Add(carouselView);

        var saveButton = new Button
        {
            Margin = new Thickness(5, 5, 5, 5)
        };
        saveButton.Clicked += OnSaveClicked;
        saveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: invertedBoolConverter));
        saveButton.Text = "Save";
        content.Children.Add(saveButton);

        var scrollView = new ScrollView
        {
            Content = content
        };
        root.Children.Add(scrollView);

        Content = root;
    }
}
