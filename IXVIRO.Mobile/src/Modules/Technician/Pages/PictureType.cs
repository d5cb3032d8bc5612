/*
 * Photo categories, numbered zero through nine in declared order, so reordering them changes their
 * values.
 */
namespace IXVIRO.Mobile.Modules.Technician.Pages;

public enum PictureType
{
    SpareTire,
    Other,
    Unspecified,
    OnSite,
    Repair,
    Damage,
    LicensePlate,
    Vehicle,
    Parts,
    Back
}
