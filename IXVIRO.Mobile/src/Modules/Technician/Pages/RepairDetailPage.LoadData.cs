/*
 * Fills the repair detail page's lookup lists (causes, works, dispositions, damages and
 * positions), taking each from a local cache and falling back to the API on a miss. Lists fetched
 * from the API are saved back to the cache. It then turns the service event's problems into
 * ProblemViewModel items, each paired with its technician detail. Finally it builds a
 * DetailViewModel over those items. The lookup lists must be loaded first, because every problem
 * item filters Positions and receives the other lists.
 */
using CommunityToolkit.Maui.Core.Extensions;
using IXVIRO.Common;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Mobile.Modules.Technician.Services;
using IXVIRO.Mobile.Modules.Technician.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Channels;
using Font = Microsoft.Maui.Font;

namespace IXVIRO.Mobile.Modules.Technician.Pages;
public partial class RepairDetailPage
{
    #region Load Data
    public async Task InitData(TechnicianServiceEventDto se)
    {
        #region Rfs Infos
        // === Causes
        var cachedCauses = CacheHelper.Load<List<ProblemCauseDto>>("Causes");

        // Any non-null cached list is used as it is and the API is skipped, even when that list is
        // empty.
        if (cachedCauses != null)
        {
            Causes = new ObservableCollection<ProblemCauseDto>(cachedCauses);
        }
        else
        {
            var response = await _api.ProblemCauseListAsync();
            // A null response or null Data becomes an empty list, so Causes is never null and an
            // empty list is still cached.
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

        // === Positions (for the event's unit type, cached per unit type)
        var cachedPositions = CacheHelper.Load<List<ProblemStatusPositionDto>>("Positions" + se.Unit?.UnitTypeCode);
        if (cachedPositions != null)
        {
            Positions = new ObservableCollection<ProblemStatusPositionDto>(cachedPositions);
        }
        else
        {
            var response = await _api.ProblemPositionListAsync(null, se.Unit?.UnitTypeCode);
            var positions = response?.Data?.ToList() ?? [];
            Positions = new ObservableCollection<ProblemStatusPositionDto>(positions);
            CacheHelper.Save("Positions" + se.Unit?.UnitTypeCode, positions);
        }
        OnPropertyChanged(nameof(Positions));
        #endregion

        #region Ixviro
        // Clearing first keeps repeated InitData calls from adding the same problems twice.
        Problems.Clear();

        var problems = se.Problems?.ToList() ?? new();
        var details = se.ProblemTechnicianDetail?.ToList() ?? new();

        int index = 1;
        foreach (var prob in problems)
        {
            // Only positions whose status matches this problem's status id go to its view model.
            var positions = Positions
            .Where(p => p.ProblemStatusId == prob.ProblemTypeStatusId)?
            .ToObservableCollection();

            bool edit = true;

            // The first detail with a matching ProblemId is used, and edit stays true to mark it
            // as existing.
            var item = details?.FirstOrDefault(td => td.ProblemId == prob.Id);

            if (item == null)
            {

                // With no saved detail, a new one is seeded from the problem's size, notes and
                // cause code, and edit becomes false.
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

            // Problems with no matching positions are skipped, but index still advances. So with
            // three problems and the second skipped, the shown items get indexes 1 and 3.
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
        // The count given at construction was the full problem count, so it is reset here to the
        // number actually shown.
        foreach (var p in Problems)
        {
            p.Count = total;
        }

        OnPropertyChanged(nameof(Problems));
        #endregion

        VM = new DetailViewModel(Problems, RepairDetail);
        // nameof(VM.Items) evaluates to "Items", so this raises a change notification for a
        // property named Items on the page.
        OnPropertyChanged(nameof(VM.Items));
        OnPropertyChanged(nameof(VM));
    }
    #endregion

}
