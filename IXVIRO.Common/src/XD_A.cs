/*
 * A format A package that carries solver data plus a list of WscInfo entries. Version 2 appends
 * the WscInfos after the base data. Read loads them only when the stored version is above 1, so
 * older data keeps the empty list set by the constructor.
 */
using System.IO;
using MMUtil;
using IXVIRO.Models.Enums;
using IXVIRO.Models.DB.WscInfos;
using IXVIRO.Models.Helpers.Telemetry;

namespace IXVIRO.Common
{
	public class XD_A : XDSolversBase, IBinarySerialization
	{
		#region [R] Constructors & destructor (1)
		
		public XD_A(WCfg cfg)
			: base(cfg)
		{
			this.WscInfos = new WscInfoList();
		}
		#endregion

		#region [R] Public properties (2)
		
		public override EFormatType Format { get { return EFormatType.A; } }
		
		public WscInfoList WscInfos { get; set; }
		#endregion
		
		#region [R] Public methods (2)
		
		public override void Write(BinaryWriter bw)
		{
			bw.Write(XD_A.kVer);

			base.Write(bw);
			this.WscInfos.Write(bw);
		}

		public override void Read(BinaryReader br)
		{
			var ver = br.ReadUInt16();

			base.Read(br);
			// Version 1 data ends after the base data, so reading past it would use the next
			// object's bytes.
			if (ver > 1) // version 2
			{
				this.WscInfos = WscInfoList.From(br);
			}
		}
		#endregion
		
		#region [R] Constants (1)
		
		private const ushort kVer = 2;
		#endregion
	}
}
