/*
 * An XML-serializable collection of tournament problem reports with success and failure counters,
 * saved under the root element TPRL.
 */
using MMUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace IXVIRO.Common.Problems
{
    [XmlRoot("TPRL")]
    public class TournamentProblemsReportList
    {
        public TournamentProblemsReportList()
        {
            Items = new List<TournamentProblemsReport>();
        }

        [XmlAttribute(AttributeName = "S")]
        public int Succeeded { get; set; }
        [XmlAttribute(AttributeName = "F")]
        public int Failed { get; set; }

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<TournamentProblemsReport> Items { get; set; }

        public void Normalize()
        {
            // The counters are derived from the items, so Normalize must run before saving for S
            // and F to be current. For example, 5 items with 3 OK give S=3 and F=2.
            Succeeded = Items.Count(x => x.List.OK);
            Failed = Items.Count - Succeeded;

            // Sorted newest first by calendar day only; OrderByDescending is stable, so items from
            // the same day keep their relative order.
            Items = Items.OrderByDescending(x => x.Date.Date).ToList();
        }

        public void ToXml(string xml)
        {
            WXmlSerialization.Save2Xml(this, xml);
        }
    }
}
