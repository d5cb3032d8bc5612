/*
 * Builds the schedule report: once the localized column headers are set, each tourney event
 * becomes a row with its end date, name, country, location, director and tag, and the rows are
 * then sorted by date. Location and tag names are looked up by ID in the config, and director
 * names come from the director service.
 */
using IXVIRO.Models;
using IXVIRO.Models.ConfigData.Events;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Tourneys;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.DB.TourneyEvents;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace IXVIRO.Common.Stats
{
    [XmlRoot("SC")]
    public class ScheduleStats : StatsBase
    {
        [XmlArray(ElementName = "L"), XmlArrayItem(ElementName = "I")]
        public List<ScheduleItem> Items { get; set; } = new List<ScheduleItem>();

        public ScheduleStats()
        {
        }

        public ScheduleStats(WCfg cfg, StatsArgs args) : base(cfg, args)
        {
        }

        public override string GetReportName(StatsArgs args)
        {
            return "Schedule";
        }

        public override void Initialize(StatsArgs args)
        {
            var rm = args.RM;

            // Each entry maps a row property name to its translated column heading; the capacity
            // matches the seven entries.
            Headers = new List<HeaderMap>(7)
            {
                new HeaderMap("Country", rm[MMUtil.Translation.EM.COUNTRY]),
                new HeaderMap("Date", rm[MMUtil.Translation.EM.DATE]),
                new HeaderMap("Director", rm[MMUtil.Translation.EM.DIRECTOR]),
                new HeaderMap("Location", rm[MMUtil.Translation.EM.LOC]),
                new HeaderMap("Name", rm[MMUtil.Translation.EM.NAME]),
                new HeaderMap("Tag", rm[MMUtil.Translation.EM.TAG]),
                new HeaderMap("Title", rm[MMUtil.Translation.EM.TITLE5])
            };
            var events = _cfg.DSM.Get<ITourneyEventService>().Get();
            // The event list is already fetched, so the event service is released before the loop,
            // while the director service stays held until every row has its director name.
            _cfg.DSM.Release<ITourneyEventService>();
            var db = _cfg.DSM.Get<IDirectorService>();
            foreach (var ev in events.Items)
            {
                var director = db.Get(ev.DirectorID);
                Items.Add(new ScheduleItem
                {
                    Date = new MMUtil.WDate(ev.EndDate),
                    Name = ev.Name,
                    Country = ev.Country,
                    Location = _cfg.Locations[ev.LocationID].Name,
                    Director = director.Name,
                    Tag = _cfg.Tags[ev.TagID].Name
                });
            }
            _cfg.DSM.Release<IDirectorService>();
            // Rows are reordered ascending by the event end date stored in Date.
            Items = Items.OrderBy(x => x.Date).ToList();
        }
    }
}
