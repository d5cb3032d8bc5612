// Breadcrumb/wizard code of another screen (step wizard). Out of the build: it needs types
// nothing here defines.
using CommunityToolkit.Maui.Core.Extensions;
using IXVIRO.Common;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Mobile.Modules.Technician.Services;
using IXVIRO.Mobile.Modules.Technician.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Channels;
using Font = Microsoft.Maui.Font;

namespace IXVIRO.Mobile.Modules.Technician.Pages;
#region Helper ViewModel
public partial class Helper(Grid breadCrumb)
{
    #region UI Reference
    /// <summary>
    /// Next and Reset cast each child of this grid to Border, so any other kind of child throws
    /// InvalidCastException.
    /// </summary>
    private readonly Grid BreadCrumb = breadCrumb;
    #endregion
    #region Methods
    /// <summary>
    /// Marks the step at index as active, and the step after it as active and current. When that
    /// next slot's Border has no BreadcrumbItemViewModel, a newly built item replaces it. An index
    /// past the last child throws ArgumentOutOfRangeException at the first lookup.
    /// </summary>
    public void Next(int index)
    {
        var border = (Border)BreadCrumb.Children[index];
        var viewModel = border.BindingContext as BreadcrumbItemViewModel;

        // On the last step nothing changes: with 3 children, Next(2) tests 3 > 3, which is false,
        // and returns.
        if (viewModel is not null && BreadCrumb.Children.Count > index + 1)
        {
            viewModel.IsActive = true;
            var nextChild = (Border)BreadCrumb.Children[index + 1];
            var vm = nextChild.BindingContext as BreadcrumbItemViewModel;

            if (vm is not null)
            {
                vm.IsActive = true;
                vm.IsCurrent = true;
            }
            else
            {
                var nb = BuildNext(index + 1);
                var model = nb.BindingContext as BreadcrumbItemViewModel;
                if (model is not null)
                {
                    model.IsActive = true;
                    model.IsCurrent = true;
                }

                // The new Border replaces the old child at the same position, so the grid keeps
                // its order and count.
                BreadCrumb.Children[index + 1] = nb;
            }
        }
    }

    /// <summary>
    /// Sets every step up to and including index as active, and only the step at index as current.
    /// For example, Reset(1) over four steps leaves steps 0 and 1 active, step 1 current, and steps
    /// 2 and 3 inactive. Children without a BreadcrumbItemViewModel keep their state.
    /// </summary>
    public void Reset(int index)
    {
        Grid grid = BreadCrumb;

        for (int i = 0; i < grid.Children.Count; i++)
        {
            var border = (Border)grid.Children[i];
            var viewModel = border.BindingContext as BreadcrumbItemViewModel;

            if (viewModel is not null)
            {
                if (viewModel is not null)
                {
                    viewModel.IsCurrent = i == index;
                    viewModel.IsActive = i <= index;
                }
            }
        }
    }

    private Border BuildNext(int index)
    {
        // Segment colours alternate by position: an even index gets Grey3 and an odd one Grey6, so
        // index 3 gives Grey6.
        var back = index % 2 == 0 ? StaticColor.Grey3 : StaticColor.Grey6;
        // IsCurrent is true only for index 0. Next always calls this with index + 1, which is at
        // least 1, so items it builds start with their step not current.
        var stepview = new StepViewModel(index)
        {
            IsCurrent = index == 0
        };

        var nesline = CreateNeckLine();
        var vm = new BreadcrumbItemViewModel(BaseStepViewModel.StepType.Bead)
        {
            IsActive = true,
            IsCurrent = true,
        };
        var content = new VariableGridView<BreadcrumbItemViewModel>(vm, stepview)
        {
            BackgroundColor = Colors.White,
            ColumnSpacing = StaticSize.Size2
        };
        var line = new Rectangle
        {
            HeightRequest = Margins.Space.Five,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            Fill = back,
        };

        var bead = new Ellipse()
        {
            WidthRequest = Padding.Space.Thirty,
            HeightRequest = Padding.Space.Thirty,
            Fill = StaticColor.Bkg1,
            HorizontalOptions = LayoutOptions.Start,
        };


        content.Add(line, 0, 1);
        content.Add(nesline, 0, 1);
        content.Add(bead, 0, 1);

        vm.Line = line;
        vm.Content = content;
        vm.Bead = bead;
        vm.NeckLine = nesline;

        // Next and Reset find a step's state only through this BindingContext, so a Border without
        // it is skipped by both.
        var border = new Border()
        {
            Stroke = Colors.Transparent,
            BackgroundColor = Colors.White,
            BindingContext = vm
        };

        return border;
    }

    /// <summary>
    /// The negative horizontal margin stretches the neck line Space.Five past each side of its
    /// cell, with no vertical margin.
    /// </summary>
    private static Rectangle CreateNeckLine() => new()
    {
        HeightRequest = Margins.Space.Five,
        HorizontalOptions = LayoutOptions.Fill,
        VerticalOptions = LayoutOptions.Center,
        Margin = new Thickness(-Margins.Space.Five, Margins.Zero),
        Fill = StaticColor.Grey3
    };
    #endregion
}
#endregion

public partial class RepairDetailPage
{
    #region Fields
    private readonly Helper Helper;
    #endregion

    #region Next
    private async void Next_Clicked(object? sender, EventArgs e)
    {
        // When Context.Next() refuses the move, the breadcrumb and the page stay as they are.
        if (!Context.Next()) return;

        // The breadcrumb follows the IndexView that Context holds after the move; a null Helper
        // only skips this update.
        Helper?.Reset(Context.IndexView);

        Task[]? tasks = null;

        // Step 1 and any step not listed start no work, leaving tasks null.
        switch (Context.IndexView)
        {
            case 1:
                break;
            case 2:
                // The tasks start as the array is built and run together. WhenAll waits for all of
                // them and rethrows a failure from any of them, which then escapes this async void
                // handler. Scrolling to 0,0 without animation shows each new step from the top.
                tasks =
                [
                    MapData(),
                    Scroll.ScrollToAsync(0, 0, false)
                ];
                break;
            case 3:
                tasks =
                [
                       InitIfPossible(),
                       SuspendAsync(),
                       Scroll.ScrollToAsync(0, 0, false)
                ];
                break;
            case 4:
                // Here the sender must be null, which selects page 0, or a boxed int naming the
                // page. Any other sender throws InvalidCastException at the unboxing cast.
                int index = sender is not null ? (int)sender : 0;
                tasks =
                [
                    SelectPage(index),
                    PlayAsync(),
                    Scroll.ScrollToAsync(0, 0, false)
                ];
                break;
        }

        if (tasks is not null)
            await Task.WhenAll(tasks);
    }

    #endregion
}
