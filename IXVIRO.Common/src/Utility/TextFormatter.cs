/*
 * Joins address parts into one line and skips null or blank optional parts. For example, ("1 A
 * St", null, "Unit 2", "OH", "44000") gives "1 A St Unit 2, OH 44000". A null address1 becomes
 * empty, so the result can start with a separator.
 */
namespace IXVIRO.Common.Utility
{
    public static class TextFormatter
    {
        public static string FormatAddress(string address1, string? address2, string? address3, string? stateCode, string? zip)
        {
            var address = address1 ?? "";

            if (!string.IsNullOrWhiteSpace(address2))
            {
                address += " " + address2;
            }

            if (!string.IsNullOrWhiteSpace(address3))
            {
                address += " " + address3;
            }

            if (!string.IsNullOrWhiteSpace(stateCode))
            {
                address += ", " + stateCode;
            }

            if (!string.IsNullOrWhiteSpace(zip))
            {
                address += " " + zip;
            }

            return address;
        }
    }
}
