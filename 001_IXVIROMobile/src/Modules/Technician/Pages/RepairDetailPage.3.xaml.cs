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
    private readonly Grid BreadCrumb = breadCrumb;
    #endregion
    #region Methods
    /// <summary>
    /// Nothing changes unless a step exists after index, and index itself must be within Children.
    /// A following Border without a breadcrumb view model is replaced by a freshly built one.
    /// </summary>
    public void Next(int index)
    {
        var border = (Border)BreadCrumb.Children[index];
        var viewModel = border.BindingContext as BreadcrumbItemViewModel;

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

                BreadCrumb.Children[index + 1] = nb;
            }
        }
    }

    public void Reset(int index)
    {
        Grid grid = BreadCrumb;

        // Every child is cast to Border, so the grid must hold only Border children.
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
        // Segment colors alternate by index: even indexes use Grey3, odd ones use Grey6.
        var back = index % 2 == 0 ? StaticColor.Grey3 : StaticColor.Grey6;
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


        // All three shapes share the same cell, and the add order sets the drawing order: line,
        // then neck line, then bead on top.
        content.Add(line, 0, 1);
        content.Add(nesline, 0, 1);
        content.Add(bead, 0, 1);

        vm.Line = line;
        vm.Content = content;
        vm.Bead = bead;
        vm.NeckLine = nesline;

        var border = new Border()
        {
            Stroke = Colors.Transparent,
            BackgroundColor = Colors.White,
            BindingContext = vm
        };

        return border;
    }

    /// <summary>
    /// The negative horizontal margin lets the neck line overlap the neighbouring cells by Five on
    /// each side, so segments join without gaps.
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

    #region Load Data
    public async Task InitData(TechnicianServiceEventDto se)
    {
        #region Rfs Infos
        // === Causes
        var cachedCauses = CacheHelper.Load<List<ProblemCauseDto>>("Causes");

        // A cache hit skips the API call entirely. A null response saves an empty list, and that
        // empty list is non-null on the next load, so it is reused rather than fetched again.
        if (cachedCauses != null)
        {
            Causes = new ObservableCollection<ProblemCauseDto>(cachedCauses);
        }
        else
        {
            var response = await _api.ProblemCauseListAsync();
            var causes = response?.Data?.ToList() ?? new List<ProblemCauseDto>();
            Causes = new ObservableCollection<ProblemCauseDto>(causes);
            CacheHelper.Save("Causes", causes);
        }
        OnPropertyChanged(nameof(Causes));

        // === Works
        var cachedWorks = CacheHelper.Load<List<ProblemWorkDto>>("Works");
        if (cachedWorks != null)
        {
            Works = new ObservableCollection<ProblemWorkDto>(cachedWorks);
        }
        else
        {
            var response = await _api.ProblemWorkListAsync();
            var works = response?.Data?.ToList() ?? [];
            Works = new ObservableCollection<ProblemWorkDto>(works);
            CacheHelper.Save("Works", works);
        }
        OnPropertyChanged(nameof(Works));

        // === Dispositions
        var cachedDispositions = CacheHelper.Load<List<ProblemPartDispositionDto>>("Dispositions");
        if (cachedDispositions != null)
        {
            Dispositions = new ObservableCollection<ProblemPartDispositionDto>(cachedDispositions);
        }
        else
        {
            var response = await _api.ProblemPartDispositionListAsync();
            var dispositions = response?.Data?.ToList() ?? [];
            Dispositions = new ObservableCollection<ProblemPartDispositionDto>(dispositions);
            CacheHelper.Save("Dispositions", dispositions);
        }
        OnPropertyChanged(nameof(Dispositions));

        // === Damages
        var cachedDamages = CacheHelper.Load<List<ProblemDamageDto>>("Damages");
        if (cachedDamages != null)
        {
            Damages = new ObservableCollection<ProblemDamageDto>(cachedDamages);
        }
        else
        {
            var response = await _api.ProblemDamageListAsync();
            var damages = response?.Data?.ToList() ?? [];
            Damages = new ObservableCollection<ProblemDamageDto>(damages);
            CacheHelper.Save("Damages", damages);
        }
        OnPropertyChanged(nameof(Damages));

        // === Positions
        var cachedPositions = CacheHelper.Load<List<ProblemStatusPositionDto>>("Positions");
        if (cachedPositions != null)
        {
            Positions = new ObservableCollection<ProblemStatusPositionDto>(cachedPositions);
        }
        else
        {
            var response = await _api.ProblemPositionListAsync();
            var positions = response?.Data?.ToList() ?? [];
            Positions = new ObservableCollection<ProblemStatusPositionDto>(positions);
            CacheHelper.Save("Positions", positions);
        }
        OnPropertyChanged(nameof(Positions));
        #endregion

        #region Ixviro
        // Cleared first so that calling InitData again does not duplicate entries.
        Problems.Clear();

        var problems = se.Problems?.ToList() ?? new();
        var details = se.ProblemTechnicianDetail?.ToList() ?? new();

        int index = 1;
        foreach (var prob in problems)
        {
            // Positions must already be loaded above, because each problem only gets the positions
            // whose ProblemStatusId equals its status.
            var positions = Positions
            .Where(p => p.ProblemStatusId == prob.ProblemTypeStatusId)?
            .ToObservableCollection();

            bool edit = true;

            // Only the first detail matching the problem id is used. Any further duplicates are
            // ignored.
            var item = details?.FirstOrDefault(td => td.ProblemId == prob.Id);

            // With no technician detail for this problem yet, a new one is prefilled from the
            // problem itself. edit stays false so the entry is treated as new rather than an edit
            // of saved data.
            if (item == null)
            {

                item = new ProblemTechnicianDetailDto
                {
                    ProblemId = prob.Id,
                    Size = prob.Size,
                    Note = prob.Notes,
                    ProblemTechCauseTypeCode = prob.CauseCode ?? string.Empty,
                    UpdateDate = DateTimeOffset.UtcNow
                };

                edit = false;
            }

            // A problem with no position for its status gets no entry, but index still advances.
            // So entries keep their place in se.Problems. With three problems where the second has
            // no positions, the entries get index 1 and 3.
            if (positions.Count > 0)
                Problems.Add(new ProblemViewModel(
                    edit,
                    prob, item, Causes,
                    Works, Dispositions,
                    Damages, positions, index, problems.Count)
                );
            index++;
        }

        // After adding all
        int total = Problems.Count;
        // The constructor received problems.Count, which includes skipped problems. Count is
        // overwritten here with the number actually added, so in the example above both entries
        // end with Count 2.
        foreach (var p in Problems)
        {
            p.Count = total;
        }

        OnPropertyChanged(nameof(Problems));
        #endregion

        // Built only after Problems is complete, so the detail view model sees the final list and
        // counts.
        VM = new DetailViewModel(Problems, RepairDetail);
        OnPropertyChanged(nameof(Items));
        OnPropertyChanged(nameof(VM));
    }
    #endregion

    #region Next
    private async void Next_Clicked(object? sender, EventArgs e)
    {
        // When Context refuses to advance, the breadcrumb and page stay untouched.
        if (!Context.Next()) return;

        // Marks the new step as current and every earlier step as active.
        Helper?.Reset(Context.IndexView);

        Task[]? tasks = null;

        switch (Context.IndexView)
        {
            case 1:
                break;
            case 2:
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
                // Reaching step 4, sender must be a boxed int holding the page to select. A null
                // sender selects page 0.
                int index = sender is not null ? (int)sender : 0;
                tasks =
                [
                    SelectPage(index),
                    PlayAsync(),
                    Scroll.ScrollToAsync(0, 0, false)
                ];
                break;
        }

        // The step tasks run concurrently, so none of them may rely on another finishing first.
        // Steps 1 and others run nothing.
        if (tasks is not null)
            await Task.WhenAll(tasks);
    }

    #endregion
}
