/*
 * A format C package that carries a problem list and derives directly from XDBase, without
 * tournaments. Info looks up the stored tournament named by the list's ID and walks that
 * tournament's rounds. It compares each problem with the problem at the matching position in the
 * carried list and reports the positions that differ as 1-based numbers. The binary layout is the
 * version, the common header and then the problem list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MMUtil;
using MMUtil.Translation;
using IXVIRO.Common.Problems;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers.Telemetry;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.DB.Tournaments;

namespace IXVIRO.Common
{
	public class XD_C : XDBase, IBinarySerialization
	{
		#region [R] Constants (1)
		
		private const ushort kVer = 1;
		#endregion
		
		#region [R] Constructors & destructor (1)
		
		public XD_C(WCfg cfg)
			: base(cfg)
		{
			this.Problems = new ProblemItemList();
		}
		#endregion
		
		#region [R] Public properties (4)

		public override EFormatType Format { get { return EFormatType.C; } }
		
		public ProblemItemList Problems { get; set; }
		
		public override XDInfo Info
		{
			get
			{
				var uService = this._cfg.DSM.Get<IDirectorService>();

				var o = new XDInfo() { Timestamp = this.Timestamp, Type = EXDType.Problems, User = uService.Get(this.UserID).Name };
				this._cfg.DSM.Release<IDirectorService>();

				var labels = new List<string> { _cfg[EM.Source], _cfg[EM.User] };
				// The second value pairs with the User label, and the first with Source. The pairs
				// added below keep the counts equal.
				var values = new List<string> { o.User, _cfg[EM.ContainsProblems] };

				var bkp = this.Problems;
				var tournEBkp = this._cfg.DSM.Get<ITournamentService>().Get(bkp.ID);
				this._cfg.DSM.Release<ITournamentService>();

				var deltaProblems = new List<int>();
				foreach (var mItem in tournEBkp.Rounds.Items)
				{
					for (int j = 0; j < mItem.NumberOfProblems; j++)
					{
						// FirstProblemID counts from 1; for example, first ID 4 with j = 2 gives
						// list index 5. An index beyond bkp.Items counts as a change.
						var problemIndex = mItem.FirstProblemID - 1 + j;
						if (problemIndex >= bkp.Items.Count)
						{
							deltaProblems.Add(problemIndex);
							continue;
						}
						// A round's problems are taken from that round by j, while the carried
						// problems are taken from the flat list by the computed index.
						var mProblem = mItem.Items[j].Problem;
						var rbptProblem = bkp.Items[problemIndex].Problem;

						if (mProblem != rbptProblem)
						{
							deltaProblems.Add(problemIndex);
						}
					}
				}

				labels.Add(_cfg[EM.Tournament]); values.Add(tournEBkp.Name);
				labels.Add(_cfg[EM.Dates]); values.Add(string.Format("{0:dd.MM.yyyy}", tournEBkp.StartDate));
				labels.Add(_cfg[EM.Problems]); values.Add(bkp.Items.Count.ToString());
				// Indexes are turned back into 1-based numbers. The list [0, 5] becomes "1,6", and
				// no changes gives an empty string.
				labels.Add(_cfg[EM.Changes]); values.Add(string.Join(",", deltaProblems.ConvertAll(x => (x + 1).ToString())));

				o.Info = FormatLabelValueStrings(labels, values);
				return o;
			}
		}
		
		public override UsageItem UsageItem
		{
			get
			{
				var o = base.UsageItem;

				// The role is always LocalHelper for this format, and the comment is the problem
				// list ID.
				o.Role = EDirectorRole.LocalHelper;
				o.Comment = this.Problems.ID;

				return o;
			}
		}
		#endregion
		
		#region [R] Public methods (2)
		
		public override void Write(BinaryWriter bw)
		{
			bw.Write(XD_C.kVer);

			base.Write(bw);
			this.Problems.Write(bw);
		}

		public override void Read(BinaryReader br)
		{
			br.ReadUInt16();

			base.Read(br);
			this.Problems = ProblemItemList.FromBinaryReader(br);
		}
		#endregion
	}
}
