/*
 * Fills an entitlement report for one tournament. The tournament service applies its entitlement
 * rules and yields an ERSection, and ES uses it to build the headers stored in BS.Headers.
 */
using System.Xml.Serialization;

using MMUtil;
using MMProblem;

using IXVIRO.Models;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Reports.EntitlementNS;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Common.Reports;
using IXVIRO.Common.Reports.EntitlementNS;

namespace IXVIRO.Common
{
	[XmlRoot ("ER")]
	public class EntitlementReport : TourneyReportBase

	{
		public EntitlementSection ES { get; set; } = new EntitlementSection ();

		public EntitlementReport ()
			: base ()
		{}

		public override void Initialize (XTournament tourney, ReportInfo _)
		{
			base.Initialize ();

			// The cursor in use is saved so it can be put back once the work is done.
			System.Windows.Forms.Cursor currCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			ERSection erSection;

			ITournamentService tourneyDB = Cfg.DSM.Get <ITournamentService> ();
			// The cast needs tourney to be a Tournament at run time; any other XTournament type
			// throws InvalidCastException.
			tourneyDB.ApplyEntitlementRules ((Tournament) tourney, out erSection);
				
			Cfg.DSM.Release<ITournamentService> ();

			BS.Headers = ES.Init (Cfg, tourney, erSection);

			System.Windows.Forms.Cursor.Current = currCursor;
		}
	}
}
