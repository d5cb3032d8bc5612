/*
 * A format B package that adds no data to the solver base. Write puts its own version marker
 * before the base data, and Read skips it.
 */
using System.IO;
using MMUtil;
using IXVIRO.Models.Enums;

namespace IXVIRO.Common
{
	public class XD_B : XDSolversBase, IBinarySerialization
	{
		#region [R] Constants (1)
		
		private const ushort kVer = 1;
		#endregion
		
		#region [R] Constructors & destructor (1)
		
		public XD_B(WCfg cfg)
			: base(cfg)
		{
		}
		#endregion
		
		#region [R] Public properties (1)
		
		public override EFormatType Format { get { return EFormatType.B; } }
		#endregion
		
		#region [R] Public methods (2)

		public override void Write(BinaryWriter bw)
		{
			bw.Write(XD_B.kVer);

			base.Write(bw);
		}

		public override void Read(BinaryReader br)
		{
			br.ReadUInt16();

			base.Read(br);
		}
		#endregion
	}
}
