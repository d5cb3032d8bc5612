/*
 * Scans the configured inbox directory for .txt exports when constructed, parses each one, and
 * records its format, its export type and whether its first tournament already exists in the
 * database. Any file whose handling throws is kept by file name only. The query methods then split
 * the parsed items by format into calendar imports and tournament imports. Items of any other
 * format appear in neither list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVIRO.Models.Enums;
using IXVIRO.Services;

namespace IXVIRO.Common.ExportedData
{
    public class XDInboxManager
    {
        private List<string> _invalidFiles = new List<string>();
        private List<XDInboxItem> _items = new List<XDInboxItem>();

        private List<EFormatType> _defFormats = new List<EFormatType>()
        {
            EFormatType.DEF,
            EFormatType.DEFH,
            EFormatType.DEFT
        };

        private List<EFormatType> _bcFormats = new List<EFormatType>()
        {
            EFormatType.BACF,
            EFormatType.BACH
        };

        public XDInboxManager(WCfg cfg)
        {
            // The service is held only for the scan and released after the loop.
            var _tournamenService = cfg.DSM.Get<IXVIRO.Services.DB.Tournaments.ITournamentService>();

            foreach(var f in Directory.EnumerateFiles(cfg.InboxDir, "*.txt"))
            {
                try
                {
                    XDBase xd = XDBase.FromTxt(cfg, f);
                    EXDType? tp = null;
                    string id = null;
                    bool exists = false;
                    // Non-tournament exports keep a null type and exists false.
                    if (xd is XDTournamentBase tb)
                    {
                        tp = tb.Type;
                        // Only the first tournament's ID is checked. An empty list throws, which
                        // marks the file invalid.
                        id = tb.Tournaments.Items[0].ID;
                        exists = _tournamenService.Exists(id);
                    }

                    _items.Add(new XDInboxItem(f,xd.Format, tp, exists));
                }
                catch(Exception) { _invalidFiles.Add(Path.GetFileName(f)); }
            }

            cfg.DSM.Release<IXVIRO.Services.DB.Tournaments.ITournamentService>();
        }

        public bool ContainsCalendarImports()
        {
            return _items.Exists(x => _defFormats.Contains(x.Format));
        }

        public bool ContainsTournamentImports()
        {
            return _items.Exists(x => _bcFormats.Contains(x.Format));
        }

        public List<XDInboxItem> CalendarImports()
        {
            return _items.Where(x => _defFormats.Contains(x.Format)).ToList();
        }

        public List<XDInboxItem> TournamentImports()
        {
            return _items.Where(x => _bcFormats.Contains(x.Format)).ToList();
        }
    }
}
