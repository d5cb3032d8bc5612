/*
 * A container that can hold every kind of payload and serves as the older package layout,
 * currently written as version 7. Write emits the Type name, tournaments, solvers, DBP, problems,
 * timestamp, user ID, format name, directors and program version, in that order. Read follows the
 * same order and gates each later field on the stored version, so older data leaves those fields
 * at their constructor defaults. The text form is zipped binary encoded as Base64, without the
 * format-name prefix that XDBase.ToTxt writes.
 */
using System;
using System.IO;
using System.Linq;
using MMUtil.Helpers;
using IXVIRO.Common.Problems;
using IXVIRO.Models.DB.Directors;
using IXVIRO.Models.DB.STPDB;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.DB.WscInfos;

namespace IXVIRO.Common
{
	public class XData : MMUtil.IBinarySerialization
	{
		#region [R] Constants (1)
		
		private const ushort kVer = 7;
		#endregion
		
		#region [R] Public properties (12)

		public Stpdb DBP { get; set; }
		
		public DirectorList Directors { get; set; }
		
		public IXVIRO.Models.Enums.EFormatType Format { get; set; }
		
		public ProblemItemList Problems { get; set; }
		
		public SolverList Solvers { get; set; }
		
		public MMUtil.MMVersion StmbVersion { get; set; }
		
		public DateTime Timestamp { get; set; }
		
		public TournamentList Tournaments { get; set; }
		
		public EXDType Type { get; set; }
		
		public string UserID { get; set; }
		
		public readonly WCfg Cfg;
		#endregion
		
		#region [R] Public methods (4)

		public void Write(BinaryWriter bw)
		{
			bw.Write(XData.kVer);
			bw.Write(this.Type.ToString());

			this.Tournaments.Write(bw);
			this.Solvers.Write(bw);

			this.DBP.Write(bw);

			this.Problems.Write(bw);

			bw.Write(Timestamp.ToBinary());
			bw.Write(this.UserID);
			bw.Write(this.Format.ToString());

			this.Directors.Write(bw);

			this.StmbVersion.Write(bw);
		}

		public void Read(BinaryReader br)
		{
			var ver = br.ReadUInt16();

			var s = br.ReadString();
			// Replace removes every "Tourney" in the string, not just the prefix, so
			// "TourneyCC2Helper" becomes "CC2Helper". The parse ignores case.
			if (s.StartsWith("Tourney")) { s = s.Replace("Tourney", string.Empty); }
			this.Type = (EXDType)Enum.Parse(typeof(EXDType), s, true);

			// Versions below 3 are rejected after the Type has been read.
			if (ver < 3)
				throw new System.InvalidProgramException("[EX-A1A7E9AA] IXVIRO versions 6... and lowers are not supported!");
			this.Tournaments = TournamentList.FromBinaryReader(br);
			if (ver < 2)
				throw new System.InvalidProgramException("[EX-05991CE2] IXVIRO versions lower than 7 are not supported!");
			this.Solvers = SolverList.FromBinaryReader(br);
			if (ver > 2)
			{
				// Versions 3 to 6 store the program version as a string before DBP. A value of "?"
				// leaves the version cloned from the configuration in place.
				if (ver < 7) { var s1 = br.ReadString(); if (s1 != "?") { this.StmbVersion = new MMUtil.MMVersion(s1); } }
				this.DBP = Stpdb.FromBinaryReader(br);
			}

			if (ver > 3)
			{
				this.Problems = ProblemItemList.FromBinaryReader(br);
				this.Timestamp = DateTime.FromBinary(br.ReadInt64());
				this.UserID = br.ReadString();
			}

			if (ver > 4)
			{
				// Data older than version 5 keeps format A from the constructor.
				this.Format = (IXVIRO.Models.Enums.EFormatType)Enum.Parse(typeof(IXVIRO.Models.Enums.EFormatType), br.ReadString());
			}

			if (ver > 5)
			{
				this.Directors = DirectorList.From(br);
			}

			if (ver > 6)
			{
				this.StmbVersion = MMUtil.MMVersion.From(br);
			}
		}

		public static XData FromBin(WCfg cfg, BinaryReader br)
		{
			var xData = new XData(cfg);
			xData.Read(br);

			return xData;
		}

		public static XData FromBin(WCfg cfg, string binPath)
		{
			using (var br = new BinaryReader(File.Open(binPath, FileMode.Open)))
			{
				return FromBin(cfg, br);
			}
		}

		public void ToBin(string binPath)
		{
			using (var fs = File.Open(binPath, FileMode.Create))
			using (var bw = new BinaryWriter(fs))
			{
				this.Write(bw);
			}
		}

		public void ToTxt(string txtPath)
		{
			var ms1 = new MemoryStream();
			var bw = new BinaryWriter(ms1);
			this.Write(bw);

			// Without the leading format name, XDBase.FromTxt can read such a file only through
			// its fallback path.
			var bytes = ZipHelper.ZipBytes(ms1.ToArray());
			var str1 = Convert.ToBase64String(bytes);
			File.WriteAllText(txtPath, str1);
		}

		public static XData FromTxt(WCfg cfg, string txtPath)
		{
			var str1 = File.ReadAllText(txtPath);
			var rawData = Convert.FromBase64String(str1);
			var bytes = MMUtil.Helpers.ZipHelper.UnzipBytes(rawData);
			var ms = new MemoryStream(bytes);
			// This reads only the XData layout; it does not try the XDBase layout.
			using (var br = new BinaryReader(ms))
			{
				return FromBin(cfg, br);
			}
		}
		#endregion

		#region [R] Constructors & destructor (1)

		public XData(WCfg cfg)
		{
			this.Cfg = cfg;
			// These defaults stay in place for every field that an older version does not store.
			DBP = new Stpdb();
			Directors = new DirectorList();
			Format = IXVIRO.Models.Enums.EFormatType.A;
			Problems = new ProblemItemList();
			Solvers = new SolverList();
			this.StmbVersion = (MMUtil.MMVersion)cfg.StmbVersion.Clone();
			Timestamp = DateTime.UtcNow;
			Tournaments = new TournamentList();
			UserID = cfg.Settings.UserID ?? "READ";
		}
		#endregion

		#region [R] Public methods (1)

		/// <summary>
		/// Renames a solver ID in every tournament and then in the solver list, as XDSolversBase
		/// does.
		/// </summary>
		public void UpdateSolverId(string oldId, string newId)
		{
			foreach (var t in this.Tournaments.Items)
			{
				t.UpdateSolverID(oldId, newId);
			}

			Solvers.UpdateSolverId(oldId, newId);
		}
		#endregion
	}
}
