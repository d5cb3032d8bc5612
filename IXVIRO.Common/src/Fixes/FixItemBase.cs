/*
 * Base class for XML-serializable fix steps. Apply wraps the subclass's ApplyFix between a boxed
 * "STARTED" banner and a boxed "ENDED" banner in the log, so each step's output is bracketed.
 * XmlInclude lets a list typed as this base serialize UpgradeDB items. WB must be set before Apply
 * runs, because subclasses use it.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace IXVIRO.Common.Fixes
{
    [XmlInclude(typeof(UpgradeDB))]
    public abstract class FixItemBase
    {
        [XmlIgnore]
        public abstract EFixType Type { get; }

        public abstract void ApplyFix(string fixId, WCfg cfg, LogObj log = null);

        public FixItemBase()
        {
        }

        [XmlAttribute]
        public int ID { get; set; }

        [XmlIgnore]
        public CfgWorkerBase WB { protected get; set; }

        public void Apply(string fixId, WCfg cfg, LogObj log = null)
        {
            var s = new StringBuilder("\n\n");
            string tt = Type.ToString();
            string ts = "STARTED: " + tt;
            int ti = ts.Length;
            // Pads the banner line to 76 characters past the boxed label. For example, "STARTED:
            // UpgradeDB" is 18 characters, so 58 '=' follow. A label longer than 76 characters
            // would give a negative count and throw.
            string tl = new string('=', 76 - ti);
            // The border has ti+2 dashes inside its corners, which matches the width of "| " +
            // label + " |", so the box edges line up.
            s.Append("+" + new string('-', ti + 2) + "+\n");
            s.Append("| " + ts + " |" + tl + "\n");
            s.Append("+" + new string('-', ti + 2) + "+\n\n");
            LogObj.Write(log, s.ToString());

            ApplyFix(fixId, cfg, log);

            s = new StringBuilder("\n\n");
            string te = "ENDED: " + tt;
            ti = te.Length;
            tl = new string('=', 76 - ti);
            s.Append("+" + new string('-', ti + 2) + "+\n");
            s.Append("| " + te + " |" + tl + "\n");
            s.Append("+" + new string('-', ti + 2) + "+\n\n");
            LogObj.Write(log, s.ToString());
        }
    }
}
