/*
 * An XML report under the root element YR that lists check items. Each item pairs an integer
 * Yacpdb number with a list of tourney strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXVIRO.Common.Problems
{
	[XmlRoot("YR")]
	public class YacpdbCheckReport
	{
		public YacpdbCheckReport()
		{
			Items = new List<YacpdbCheckItem>();
		}

		[XmlArray(ElementName = "L")]
		[XmlArrayItem(ElementName = "I")]
		public List<YacpdbCheckItem> Items { get; set; }
	}

	public class YacpdbCheckItem
	{
		public YacpdbCheckItem()
		{
			// Initialized so callers can add to the list without a null check.
			Tourneys = new List<string>();
		}

		[XmlAttribute(AttributeName = "Y")]
		public int Yacpdb { get; set; }

		[XmlArray(ElementName = "T")]
		[XmlArrayItem(ElementName = "I")]
		public List<string> Tourneys { get; set; }
	}
}
