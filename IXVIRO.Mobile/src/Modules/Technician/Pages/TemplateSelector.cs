using IXVIRO.Common.Models.DTOs;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

/// <summary>
/// Picks the repair card for the repair detail item and the problem card for every other item.
/// </summary>
public class TemplateSelector : DataTemplateSelector
{
    public DataTemplate RepairTemplate { get; set; }
    public DataTemplate ProblemTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        => item is RepairDetailDto ? RepairTemplate : ProblemTemplate;
}
