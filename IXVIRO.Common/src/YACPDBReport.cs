/*
 * Lists every problem of every round of a tournament with its display ID and YACPDB number, for a
 * report whose only header is the ID column.
 */
using MMProblem;
using MMUtil.Translation;
using IXVIRO.Models;
using IXVIRO.Models.ConfigData.Print;
using IXVIRO.Models.DB.Rounds;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXVIRO.Common
{
    [XmlRoot("YC")]
    public class YacpdbReport : TourneyReportBase
    {
        public YacpdbReport()
        {
            Items = new List<YacpdbItem>();
        }

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<YacpdbItem> Items { get; set; }

        public override void Initialize(XTournament xt, ReportInfo _1)
        {
            base.Initialize();
            //Headers
            BS.Headers = new List<IXVIRO.Models.Reports.HeaderMap>()
            {
                new IXVIRO.Models.Reports.HeaderMap("ID", SM[EM.ID])
            };
            
            PrintSettings PS = xt.GetPrintSettings(Cfg);
            foreach (MRoundInfo ri in xt.Rounds.Items)
            {
                for (int j = 0; j < ri.NumberOfProblems; j++)
                {
                    // IDs are formatted by the problem ID type in the tournament's print settings.
                    var id = CO.ProblemIdStr(ri.FirstProblemID + j, PS.ProblemIDType);
                    // Each problem is cast to MProblemBase to read its YACPDB number. Null and -1
                    // are both shown as "-", and any other value as its decimal text.
                    int? yacpdb = ((MMProblem.MProblemBase)ri.Items[j].Problem).YACPDB;
                    Items.Add(new YacpdbItem() { ID = id, Yacpdb = (yacpdb != null && yacpdb != -1 ) ? yacpdb.ToString() : "-" });
                }
            }
        }
    }
}
