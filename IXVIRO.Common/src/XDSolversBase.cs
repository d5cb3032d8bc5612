using System.IO;
using MMUtil;
using IXVIRO.Models.Helpers.Telemetry;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.DB.Solvers;

namespace IXVIRO.Common
{
	public abstract class XDSolversBase : XDTournamentBase, IBinarySerialization
	{
		#region [R] Constants (1)
		
		private const ushort kVer = 1;
		#endregion
		
		#region [R] Constructors & destructor (1)

		public XDSolversBase(WCfg cfg)
			: base(cfg)
		{
			this.Solvers = new SolverList();
		}
		#endregion
		
		#region [R] Public properties (1)
		
		public SolverList Solvers { get; set; }
		#endregion
		
		#region [R] Public methods (3)

		public void UpdateSolverId(string oldId, string newId)
		{
			foreach (var t in this.Tournaments.Items)
			{
				t.UpdateSolverID(oldId, newId);
			}

			this.Solvers.UpdateSolverId(oldId, newId);
		}

		public override void Write(BinaryWriter bw)
		{
			// This layer's version comes before the tournament data and the solvers are written
			// after it, which matches the order Read uses.
			bw.Write(XDSolversBase.kVer);

			base.Write(bw);
			this.Solvers.Write(bw);
		}

		public override void Read(BinaryReader br)
		{
			br.ReadUInt16();

			base.Read(br);
			this.Solvers = SolverList.FromBinaryReader(br);
		}
		#endregion
	}
}
