/*
 * Abstract base for data packages of several format types. Every package starts with a common
 * header: a ushort version, the program version, a binary timestamp and the user ID. Subclasses
 * write their own version number and then call the base, so each level of the hierarchy prefixes
 * its part with a version that Read skips. FromFormat maps an EFormatType to its concrete class,
 * and FromBin reads the format name before dispatching to it. The text form is the binary zipped
 * and then Base64-encoded. FromTxt falls back to the older XData layout and converts it with
 * FromXData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MMUtil;
using MMUtil.Helpers;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers.Telemetry;
using IXVIRO.Services.DB.Locations;

namespace IXVIRO.Common
{
	public abstract class XDBase : IBinarySerialization
	{
		#region [R] Constructors & destructor (1)
		
		public XDBase(WCfg cfg)
		{
			this._cfg = cfg;

			this.StmbVersion = (MMUtil.MMVersion)cfg.StmbVersion.Clone();
			// This is midnight of the local date converted to UTC, not the current time.
			this.Timestamp = System.DateTime.Today.ToUniversalTime();
			// "READ" is used when the settings carry no user ID.
			this.UserID = cfg.Settings.UserID ?? "READ";
		}
		#endregion

		#region [R] Public properties (9)
		
		/// <summary>
		/// Each get builds a new UsageItem from the current header fields.
		/// </summary>
		public virtual UsageItem UsageItem { get { return new UsageItem() { Date = this.Timestamp, Format = this.Format, ID = this.UserID, Version = this.StmbVersion }; } }
		
		public MMUtil.MMVersion StmbVersion { get; set; }
		
		public DateTime Timestamp { get; set; }
		
		public string UserID { get; set; }
		
		public abstract EFormatType Format { get; }
		
		public abstract XDInfo Info { get; }
		#endregion
		
		#region [R] Public methods (8)

		public virtual void Write(BinaryWriter bw)
		{
			bw.Write(XDBase.kVer);

			this.StmbVersion.Write(bw);
			// ToBinary keeps the DateTimeKind, and FromBinary in Read restores it.
			bw.Write(this.Timestamp.ToBinary());
			bw.Write(this.UserID);
		}

		public virtual void Read(BinaryReader br)
		{
			// The version is read only to move past it; no branch depends on it.
			br.ReadUInt16();

			this.StmbVersion = MMVersion.From(br);
			this.Timestamp = System.DateTime.FromBinary(br.ReadInt64());
			this.UserID = br.ReadString();
		}

		public static XDBase FromFormat(WCfg cfg, EFormatType ft)
		{
			switch (ft)
			{
				case EFormatType.A: return new XD_A(cfg);
				case EFormatType.B: return new XD_B(cfg);
				case EFormatType.C: return new XD_C(cfg);
				case EFormatType.D: return new XD_D(cfg);
				case EFormatType.E: return new XD_E(cfg);
				case EFormatType.F: return new XD_F(cfg);
				case EFormatType.G: return new XD_G(cfg);
				case EFormatType.H: return new XD_H(cfg);
				case EFormatType.I: return new XD_I(cfg);
				case EFormatType.J: return new XD_J(cfg);
				default: throw new System.InvalidProgramException("[EX-EA006625] unexpected");
			}
		}

		public static XDBase FromBin(WCfg cfg, BinaryReader br)
		{
			// The format name comes before the header that Write emits. Enum.Parse throws on a
			// name that is not an EFormatType member.
			var o = FromFormat(cfg, (EFormatType)Enum.Parse(typeof(EFormatType), br.ReadString()));
			o.Read(br);

			return o;
		}

		public void ToTxt(string txtPath)
		{
			var ms1 = new System.IO.MemoryStream();
			var bw = new BinaryWriter(ms1);
			// The format name is written first so that FromBin can pick the concrete class before
			// calling Read.
			bw.Write(this.Format.ToString());
			this.Write(bw);

			var bytes = ZipHelper.ZipBytes(ms1.ToArray());
			var str1 = Convert.ToBase64String(bytes);
			File.WriteAllText(txtPath, str1);
		}

		public static XDBase FromTxt(WCfg cfg, string txtPath)
		{
			var str1 = File.ReadAllText(txtPath);
			var rawData = Convert.FromBase64String(str1);
			var bytes = ZipHelper.UnzipBytes(rawData);
			var ms = new MemoryStream(bytes);
			XDBase o = null;
			try
			{
				using (var br = new BinaryReader(ms))
				{
					o = XDBase.FromBin(cfg, br);
				}
			}
			catch
			{
				// A fresh stream is needed because the first attempt advanced the old one, and
				// disposing its BinaryReader closed it.
				ms = new MemoryStream(bytes);
				try
				{
					using (var br = new BinaryReader(ms))
					{
						o = XDBase.FromXData(cfg, XData.FromBin(cfg, br));
					}
				}
				catch (System.Exception e)
				{
					// If the fallback also fails, only that second exception is wrapped; the first
					// one is discarded.
					throw new System.InvalidProgramException("[EX-1407482F] UNEXPECTED: " + e);
				}
			}

			return o;
		}

		public static XDBase FromXData(WCfg cfg, XData xd)
		{
			var o = XDBase.FromFormat(cfg, xd.Format);

			o.StmbVersion = xd.StmbVersion;
			o.Timestamp = xd.Timestamp;
			o.UserID = xd.UserID;
			// Type is copied only for tournament-based packages, since XDBase itself has no Type.
			if (o is XDTournamentBase)
			{
				((XDTournamentBase)o).Type = xd.Type;
			}

			switch (o.Format)
			{
				case EFormatType.A:
				case EFormatType.B:
				case EFormatType.E:
					{
						// The cast requires the classes for A, B and E to derive from
						// XDSolversBase; otherwise it throws InvalidCastException.
						var oo = (XDSolversBase)o;
						oo.Tournaments = xd.Tournaments;
						oo.Solvers = xd.Solvers;
					}
					break;

				case EFormatType.C:
					{
						var oo = (XD_C)o;
						oo.Problems = xd.Problems;
					}
					break;

				case EFormatType.D:
				case EFormatType.F:
					{
						var oo = (XDTournamentBase)o;
						oo.Tournaments = xd.Tournaments;
					}
					break;

				case EFormatType.G:
					{
						var oo = (XD_G)o;
						oo.DBP = xd.DBP;
					}
					break;

				case EFormatType.H:
					{
						var oo = (XD_H)o;
						oo.Directors = xd.Directors;
						oo.Solvers = xd.Solvers;
					}
					break;
			}

			return o;
		}
		#endregion
		
		#region [R] Protected properties (1)
		
		protected readonly WCfg _cfg;
		#endregion
		
		#region [R] Protected methods (1)

		protected static string FormatLabelValueStrings(List<string> labels, List<string> values)
		{
			// A count mismatch throws. Empty lists also throw, because Max has no element to
			// return.
			if (labels.Count != values.Count) { throw new System.InvalidProgramException("[EX-CDD5D13C] Number of labels and values is different!"); }

			var sb = new System.Text.StringBuilder();

			var maxLen = labels.Max(x => x.Length);
			// The width pads labels to the longest one, aligned right. For labels "User" and
			// "Source" the format is "{0,6}: {1}", which gives "  User: x".
			var fs = "{0," + maxLen + "}: {1}";
			for (int i = 0; i < labels.Count; i++)
			{
				sb.AppendLine(string.Format(fs, labels[i], values[i]));
			}

			return sb.ToString();
		}
		#endregion

		#region [R] Constants (1)
		
		private const ushort kVer = 1;
		#endregion
	}

	public class XDInfo
	{
		#region [R] Constructors & destructor (1)
		
		public XDInfo()
		{
		}
		#endregion
		
		#region [R] Public properties (5)
		
		public string Name { get; set; }
		
		public System.DateTime Timestamp { get; set; }
		
		public EXDType Type { get; set; }
		
		public string User { get; set; }
		
		public string Info { get; set; }
		#endregion
	}
}
