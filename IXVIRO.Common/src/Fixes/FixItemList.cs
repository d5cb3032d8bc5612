/*
 * An ordered, XML-serializable batch of fix steps, identified by its UTC creation time. Add gives
 * each item the next sequential ID and marks the list Updated. ApplyFixes hands the shared worker
 * to each step, then runs the steps in list order. Short attribute and element names keep the XML
 * compact.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXVIRO.Common.Fixes
{
	public class FixItemList
	{
		public FixItemList()
		{
			Items = new List<FixItemBase>();
			// The ID has one-second resolution, so two lists created in the same second get the
			// same ID.
			ID = string.Format("{0:yyyy-MM-dd-HH-mm-ss}", DateTime.UtcNow);
			MasterOnly = true;
		}

		[XmlAttribute(AttributeName = "I")]
		public string ID { get; set; }

		[XmlAttribute(AttributeName = "M")]
		public bool MasterOnly { get; set; }

		[XmlAttribute(AttributeName = "N")]
		public int NextItemID { get; set; }

		[XmlElement(ElementName = "D")]
		public string Description { get; set; }

		[XmlArray(ElementName = "L")]
		[XmlArrayItem(ElementName = "I")]
		public List<FixItemBase> Items { get; set; }

		[XmlIgnore]
		public CfgWorkerBase WB { protected get; set; }

		[XmlIgnore]
		public bool Updated { get; set; }

		public int Add(FixItemBase item)
		{
			// IDs come from the persisted counter, so they keep rising after a reload; the first
			// item added to a new list gets 0.
			item.ID = NextItemID++;
			Items.Add(item);
			Updated = true;
			return item.ID;
		}

		public override string ToString()
		{
			return Description;
		}

		public void ApplyFixes(string fixId, WCfg cfg, LogObj log = null)
		{
			if (log != null)
			{
				log.Write($"Apply fixes: {ID}\r\n");
			}

			foreach (var item in Items)
			{
				// WB is XmlIgnore'd and so is lost when the list is deserialized; it is reassigned
				// here just before each step runs.
				item.WB = WB;
				item.Apply(fixId, cfg, log);
			}
		}

		public void SwapItems(int index1, int index2)
		{
			// Indexes are not checked, so an out-of-range index throws before anything is swapped.
			var item = Items[index1];
			Items[index1] = Items[index2];
			Items[index2] = item;
			Updated = true;
		}
	}
}
