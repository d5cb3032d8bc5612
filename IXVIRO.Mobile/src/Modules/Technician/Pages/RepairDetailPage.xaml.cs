using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.ViewModels;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Common.Models.DTOs.Response;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public partial class RepairDetailPage : ContentPage
{
    public RepairDetailDto RepairDetail { get; set; }
    public TechnicianServiceEventDto SE { get; set; }
    public ObservableCollection<ProblemViewModel> Problems { get; set; } = new();
    public DetailViewModel VM { get; set; }

    public ObservableCollection<ProblemCauseDto> Causes { get; set; } = new();
    public ObservableCollection<ProblemWorkDto> Works { get; set; } = new();
    public ObservableCollection<ProblemPartDispositionDto> Dispositions { get; set; } = new();
    public ObservableCollection<ProblemDamageDto> Damages { get; set; } = new();
    public ObservableCollection<ProblemStatusPositionDto> Positions { get; set; } = new();

    private readonly IIxviroApi _api;

    // Callback the host page provides so it can refresh on return
    private readonly Func<Task>? _onSavedCallback;

    // ------------------------------------------------------------
    // CONSTRUCTOR
    // ------------------------------------------------------------
    public RepairDetailPage(
        TechnicianServiceEventDto se,
        IIxviroApi api,
        Func<Task>? onSavedCallback = null)
    {
        InitializeComponent();
        BindingContext = this;

        _api = api;
        SE = se;
        _onSavedCallback = onSavedCallback;
        // When se is null, the right side dereferences se.ServiceEventId, so a null event throws
        // here rather than yielding an empty detail.
        RepairDetail = se?.RepairDetail ?? new() { ServiceEventId = se.ServiceEventId };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // IsBusy guards the load so a second appearance while a load is still running does not
        // start another one.
        if (!IsBusy)
        {
            IsBusy = true;

            // Important: only load problems/dropdowns here — NOT repair detail
            await InitData(SE);
        }

        // The binding reads "VM.Items", so it is told that VM changed.
        OnPropertyChanged(nameof(VM));

        await Dispatcher.DispatchAsync(async () =>
        {
            try
            {
                if (VM?.Items == null) return;

                // ItemsSource is set only once, so a later appearance keeps the first collection
                // bound.
                if (carouselView.ItemsSource == null)
                    carouselView.ItemsSource = VM.Items;

                // Short delay after binding, kept inside the dispatched block so it runs on the UI
                // thread.
                await Task.Delay(50);
            }
            catch (Exception)
            {
            }
        });

        // Cleared even when the load was skipped, which lets the next appearance load again.
        IsBusy = false;
    }

    // Out of the build: this loader needs API IIxviroApi lacks (tread patterns, manufacturers,
    // per-event problem lists) and ProblemViewModel members that do not exist; InitData loads the page.
#if false
    private async Task LoadDropdownsAndProblems(TechnicianServiceEventDto se)
    {
        // DROP-DOWN DATA
        var treadPatterns = await _api.GetTreadPatternsAsync(se?.ServiceEvent?.ClaimHeaderId);
        var causes = await _api.GetProblemCausesAsync();
        var works = await _api.GetProblemWorksAsync();
        var dispositions = await _api.GetProblemPartDispositionsAsync();
        var damages = await _api.GetProblemDamagesAsync();
        var manufacturers = await _api.GetManufacturersAsync();
        // The value 24 is passed as the position lookup argument.
        var positions = await _api.GetProblemStatusPositionsAsync(24);

        // Problems + techs
        var problems = await _api.GetProblemsAsync(se.ServiceEvent.Id);
        var techs = await _api.GetTechnicianProblemDetailsAsync(se.ServiceEvent.Id);

        Causes = causes?.ToObservableCollection() ?? new ObservableCollection<ProblemCauseDto>();
        Works = works?.ToObservableCollection() ?? new ObservableCollection<ProblemWorkDto>();
        Dispositions = dispositions?.ToObservableCollection() ?? new ObservableCollection<ProblemPartDispositionDto>();
        Damages = damages?.ToObservableCollection() ?? new ObservableCollection<ProblemDamageDto>();
        Positions = positions?.ToObservableCollection() ?? new ObservableCollection<ProblemStatusPositionDto>();

        // Null means the manufacturer call returned nothing, and then no makes list is given to
        // the problems.
        ObservableCollection<ManufacturerDto>? allMakes = manufacturers?.ToObservableCollection() ?? null;
        if (allMakes != null)
        {
            var cntc = new ManufacturerDto
            {
                Id = Guid.NewGuid(),
                Name = ManufacturerNames.CNTC,
                Code = ""
            };

            var cntg = new ManufacturerDto
            {
                Id = Guid.NewGuid(),
                Name = ManufacturerNames.CNTG,
                Code = ""
            };

            // Add if they don't exist
            if (!allMakes.Any(m => m.Name == cntc.Name))
                allMakes.Add(cntc);

            if (!allMakes.Any(m => m.Name == cntg.Name))
                allMakes.Add(cntg);

            // Order alphabetically
            allMakes = allMakes.OrderBy(m => m.Name).ToObservableCollection();
        }
        // Cleared first so that a second pass through the load path does not add every problem
        // again.
        Problems.Clear();
        foreach (var problem in problems)
        {
            // Only the first tech record per problem is used; any further ones for the same
            // problem are ignored.
            var tech = techs.FirstOrDefault(t => t.ProblemId == problem.Id);
            var techDetail = tech ?? new TechnicianProblemDetailDto { Id = Guid.Empty };
            var vm = new ProblemViewModel
            {
                TechnicianDetail = techDetail,
                ProblemDto = problem,
                Causes = Causes,
                Dispositions = Dispositions,
                Works = Works,
                Damages = Damages,
                Positions = Positions,
                AllMakes = allMakes,
                Treads = treadPatterns?.ToObservableCollection()
            };

            Problems.Add(vm);
        }
    }
#endif

    // ----------------------------------------------------
    // SAVE BUTTON HANDLER
    // ----------------------------------------------------
    private async void OnSaveClicked(object sender, EventArgs e)
    {
        // ----------------------------------------------------
        // VALIDATION FIRST (BEFORE ANY NETWORK CALLS)
        // ----------------------------------------------------
        if (string.IsNullOrWhiteSpace(RepairDetail.RollTime))
        {
            await DisplayAlert("Validation Error", "Please enter a valid Roll Time.", "OK");
            return;
        }
        if (string.IsNullOrWhiteSpace(RepairDetail.TimeOfArrival))
        {
            await DisplayAlert("Validation Error", "Please enter a valid Time of Arrival.", "OK");
            return;
        }
        if (string.IsNullOrWhiteSpace(RepairDetail.Odometer))
        {
            await DisplayAlert("Validation Error", "Please enter a valid Odometer reading.", "OK");
            return;
        }

        foreach (ProblemViewModel problem in Problems)
        {
            // Problems with no positions skip all field checks.
            if (problem.Positions.Count > 0)
            {
                if (problem.SelectedCause == null)
                {
                    await DisplayAlert("Validation Error", $"Please select a Cause for {problem.ProblemLabel}.", "OK");
                    return;
                }
                if (problem.SelectedWork == null)
                {
                    await DisplayAlert("Validation Error", $"Please select a Work for {problem.ProblemLabel}.", "OK");
                    return;
                }
                if (problem.SelectedDisposition == null)
                {
                    await DisplayAlert("Validation Error", $"Please select a Part Disposition for {problem.ProblemLabel}.", "OK");
                    return;
                }
                if (string.IsNullOrWhiteSpace(problem.Size))
                {
                    await DisplayAlert("Validation Error", $"Please enter a Size for {problem.ProblemLabel}.", "OK");
                    return;
                }
                if (problem.SelectedPosition == null)
                {
                    await DisplayAlert("Validation Error", $"Please select a Position for {problem.ProblemLabel}.", "OK");
                    return;
                }
                if (string.IsNullOrWhiteSpace(problem.SelectedMake))
                {
                    await DisplayAlert("Validation Error", $"Please enter a Brand for {problem.ProblemLabel}.", "OK");
                    return;
                }
                if (string.IsNullOrWhiteSpace(problem.SelectedTreadPattern))
                {
                    await DisplayAlert("Validation Error", $"Please enter a Tread Pattern for {problem.ProblemLabel}.", "OK");
                    return;
                }
            }
        }

        // ----------------------------------------------------
        // UPDATE PROBLEMS + TECH DETAILS
        // ----------------------------------------------------
        foreach (ProblemViewModel vm in Problems)
        {
            // TechnicianDetail is always set when the page built the view model, since a missing
            // tech record is replaced by one with Id Guid.Empty.
            if (vm.TechnicianDetail != null)
                vm.TechnicianDetail.UpdateDate = DateTimeOffset.UtcNow;

            // Build the patch document
            JsonPatchDocument<ProblemPatchDto>? patchDoc = new JsonPatchDocument<ProblemPatchDto>();

            // Validation only guarantees the selections for problems that have positions; a
            // problem with no positions and no selected cause, work or disposition throws here.
            patchDoc.Replace(p => p.ProblemCauseId, vm.SelectedCause.Id);
            patchDoc.Replace(p => p.ProblemWorkId, vm.SelectedWork.Id);
            patchDoc.Replace(p => p.ProblemPartDispositionId, vm.SelectedDisposition.Id);
            patchDoc.Replace(p => p.Ply, vm.SelectedPly);
            patchDoc.Replace(p => p.Valve, vm.SelectedValve);
            patchDoc.Replace(p => p.RemainingTreadDepth, vm.SelectedRemainingTreadDepth);
            patchDoc.Replace(p => p.DotOn, vm.SelectedDotOn);
            patchDoc.Replace(p => p.DotOff, vm.SelectedDotOff);

            // Save problem changes
            if (patchDoc != null)
                await _api.PatchProblemAsync(vm.ProblemDto.Id, patchDoc.Operations);

            // Prepare technician detail
            vm.TechnicianDetail.ProblemTechCauseTypeCode = vm.SelectedDamage?.Code ?? "WORN";
            // With no selected position, Guid.Empty is sent rather than null.
            vm.TechnicianDetail.ProblemPositionId = vm.SelectedPosition?.Id ?? Guid.Empty;
            vm.TechnicianDetail.ProblemId = vm.ProblemDto.Id;
            vm.TechnicianDetail.Size = vm.Size;

            // Save technician detail
            if (vm.TechnicianDetail.Id == Guid.Empty)
                await _api.CreateProblemTechnicianDetailAsync(vm.TechnicianDetail);
            else
                await _api.UpdateProblemTechnicianDetailAsync(vm.TechnicianDetail);
        }

        // ----------------------------------------------------
        // REPAIR DETAIL
        // ----------------------------------------------------
        if (RepairDetail.ServiceEventId != Guid.Empty)
        {
            // A non-null UpdateDate is taken to mean the record already exists on the server.
            if (RepairDetail.UpdateDate != null)
            {
                await _api.UpdateRepairDetailAsync(RepairDetail);
            }
            else  // Create
            {
                var response = await _api.CreateRepairDetailAsync(RepairDetail);

                // The server copy replaces the local one, so a later save from this instance takes
                // the update path only if that copy carries an UpdateDate.
                if (response?.Data != null)
                    RepairDetail = response.Data;
            }
        }

        await DisplayAlert("Saved", "Repair details saved.", "OK");

        // Tell the host page to refresh
        if (_onSavedCallback != null)
            await _onSavedCallback();

        // Go back
        await Navigation.PopAsync();
    }

    /// <summary>
    /// Raises the page's own PropertyChanged event, the one its bindings listen to.
    /// </summary>
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
    }
}
