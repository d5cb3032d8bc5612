/*
 * Wraps a service event summary for display, holding optional repair detail and an editable
 * problem list, and derives a location label and display flags from the event's fields.
 */
using System.Collections.ObjectModel;
using IXVIRO.Common.Models.DTOs;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public class ServiceEventCard(ServiceEventSummaryDto evt)
{
    public ServiceEventSummaryDto Event { get; } = evt;
    public RepairDetailDto? RepairDetail { get; set; }
    
    public string LocationDisplayName
    {
        get
        {
            if (Event.LocationTypeCode == "SRVCCTR")
                return "Service Center";
            
            if (Event.LocationTypeCode == "CUSTLOC")
                return "Customer Location";
            
            if (Event.LocationTypeCode == "RDSD")
                return "Roadside";
            
            // Any other location code, including null, yields an empty label.
            return "";
        }
    }
    
    public ObservableCollection<ProblemDto> Problems { get; set; } = [];
    
    /// <summary>
    /// A null Problems collection counts as having none, because the lifted comparison with null is
    /// false.
    /// </summary>
    public bool HasProblems => Problems?.Count > 0;
    public bool NoProblems => !HasProblems;
    /// <summary>
    /// Interpolation turns a null Event or invoice number into an empty string, so either case
    /// reads as false.
    /// </summary>
    public bool HasInvoiceNumber => !string.IsNullOrWhiteSpace($"{Event?.InvoiceNumber}");
    public bool IsDispatched => Event.StatusCode == "4";
}
