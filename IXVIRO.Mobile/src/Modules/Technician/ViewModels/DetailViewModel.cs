using IXVIRO.Common.Models.DTOs;
using System.Collections.ObjectModel;

namespace IXVIRO.Mobile.Modules.Technician.ViewModels;

/// <summary>
/// The cards of the repair detail page: the repair detail first, then one item per problem.
/// </summary>
public class DetailViewModel
{
    public ObservableCollection<object> Items { get; } = new();

    public DetailViewModel(ObservableCollection<ProblemViewModel> problems, RepairDetailDto repairDetail)
    {
        Items.Add(repairDetail);
        foreach (var problem in problems)
            Items.Add(problem);
    }
}
