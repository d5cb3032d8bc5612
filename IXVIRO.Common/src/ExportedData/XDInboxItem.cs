/*
 * Holds one inbox entry as a plain data object: a path, its format, an optional type and whether
 * the tourney exists. The constructor just copies its four arguments.
 */
using System;

namespace IXVIRO.Common.ExportedData
{
    public class XDInboxItem
    {
        public XDInboxItem(string path, IXVIRO.Models.Enums.EFormatType format, EXDType? type, bool tourneyExists)
        {
            Path = path;
            Format = format;
            Type = type;
            TourneyExists = tourneyExists;
        }

        public string Path { get; set; }
        public IXVIRO.Models.Enums.EFormatType Format { get; set; }
        public EXDType? Type { get; set; }
        public bool TourneyExists { get; set; }
    }
}
