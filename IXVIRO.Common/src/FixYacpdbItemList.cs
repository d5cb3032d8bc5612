/*
 * Holds a list of items keyed by a tourney ID and problem ID pair. The list can be saved as XML
 * (root "Y", list "L", items "I") or in a versioned binary form. Lookups scan the list in order.
 * Merge copies in only the items whose key pair is not already present. The binary layout is a
 * ushort version, an int count, then each item's own encoding.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MMUtil;

namespace IXVIRO.Common
{
	[XmlRoot("Y")]
	public class FixYacpdbItemList : IBinarySerialization
	{
		#region [R] Constructors & destructor (1)
		
		public FixYacpdbItemList()
		{
			this.Items = new List<FixYacpdbItem>();
		}
		#endregion

		#region [R] Public properties (1)
		
		[XmlArray("L")]
		[XmlArrayItem("I")]
		public List<FixYacpdbItem> Items { get; set; }
		#endregion
		
		#region [R] Public indexers (1)

		public FixYacpdbItem this[string tourneyId, string problemId]
		{
			get
			{
				// The list is scanned twice, once to test and once to fetch. The result is the
				// first match in list order, or null when no item has both IDs.
				return this.Items.Exists(x => x.TourneyID == tourneyId && x.ProblemID == problemId) ? this.Items.Where(x => x.TourneyID == tourneyId && x.ProblemID == problemId).First() : null;
			}
		}
		#endregion

		#region [R] Public methods (6)
		
		public bool Contains(string tourneyId, string problemId)
		{
			return this[tourneyId, problemId] != null;
		}

		public void Merge(FixYacpdbItemList o)
		{
			// Where is evaluated lazily during the loop, so Contains sees items added earlier in
			// the same merge. If o holds the same pair twice, only the first copy is added. Items
			// are added as the same objects, not copies.
			foreach (var item in o.Items.Where(x => !this.Contains(x.TourneyID, x.ProblemID)))
			{
				this.Items.Add(item);
			}
		}

		public void Write(BinaryWriter bw)
		{
			bw.Write(kVer);
			bw.Write(this.Items.Count);
			foreach (var item in this.Items)
			{
				item.Write(bw);
			}
		}

		public void Read(BinaryReader br)
		{
			// The version is read but not used. Read appends to Items and does not clear it, so
			// reading into a list that already has items keeps them.
			var ver = br.ReadUInt16();
			var n = br.ReadInt32();
			for (int i = 0; i < n; i++)
			{
				this.Items.Add(FixYacpdbItem.From(br));
			}
		}

		public static FixYacpdbItemList From(BinaryReader br)
		{
			var o = new FixYacpdbItemList();
			o.Read(br);

			return o;
		}

		public void ToBin(string binPath)
		{
			using (var bw = new BinaryWriter(File.Open(binPath, FileMode.Create)))
			{
				this.Write(bw);
			}
		}

		public static FixYacpdbItemList FromBin(string binPath)
		{
			var o = new FixYacpdbItemList();
			// FileMode.Open throws if the file does not exist.
			using (var br = new BinaryReader(File.Open(binPath, FileMode.Open)))
			{
				o.Read(br);
			}

			return o;
		}
		#endregion

		#region [R] Constants (1)

		private const ushort kVer = 1;
		#endregion
	}
}
