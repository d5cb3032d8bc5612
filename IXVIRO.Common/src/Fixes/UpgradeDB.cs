/*
 * A fix step that upgrades the database in stages and reports progress at 0, 10, 20, 80, 90 and
 * 100 percent. Optional PreFix.sql and PostFix.sql scripts from FixesDir run between the
 * pre-processing, main and post-processing hooks, which are empty here. ApplyFix stores the config
 * and log in fields so the helpers can reach them.
 */
using MMUtil;
using System;
using System.IO;
using System.Xml.Serialization;

namespace IXVIRO.Common.Fixes
{
	public class UpgradeDB : FixItemBase
	{
		private WCfg _cfg;
		private LogObj _log;

		public UpgradeDB()
		{
		}

		public override EFixType Type { get { return EFixType.UpgradeDB; } }

		public override string ToString()
		{
			return "Upgrade 'data.db'";
		}

		public override void ApplyFix(string fixId, WCfg cfg, LogObj log = null)
		{
			_cfg = cfg;
			_log = log;

			// WB must already be set, as FixItemList.ApplyFixes does; otherwise this call throws a
			// NullReferenceException.
			WB.UpdateProgress("... pre-processing ...", 0);
			Preprocessing(fixId);

			WB.UpdateProgress("... apply PreFix.sql ...", 10);
			ApplyFixScript("PreFix.sql");

			WB.UpdateProgress("... main processing ...", 20);
			Processing(fixId);

			WB.UpdateProgress("... apply PostFix.sql ...", 80);
			ApplyFixScript("PostFix.sql");

			WB.UpdateProgress("... post-processing ...", 90);
			Postprocessing(fixId);

			WB.UpdateProgress("... DONE ...", 100);
		}

		private void ApplyFixScript(string fname)
		{
			string fixScript = Path.Combine(_cfg.FixesDir, fname);
			// A missing script is skipped with no log entry.
			if (File.Exists(fixScript))
			{
				string file = File.ReadAllText(fixScript);

				string div = new string('-', 40);
				_log?.Write($"<-- {fname}{div}\r\n{file}");
				try
				{
					// The whole file is sent as one command text.
					_cfg.DB.ExecNonQuery(file);
				}
				catch (Exception ex)
				{
					_log?.Write($"[EX-F42D9861] {fname} - {ex}");
					// The error is logged and then rethrown, so a failing script stops the later
					// stages and the closing ENDED banner.
					throw;
				}
				_log?.Write($"{div} {fname} -->");
			}
		}

		private void Preprocessing(string id)
		{
		}

		private void Processing(string id)
		{
		}

		private void Postprocessing(string id)
		{
		}
	}
}
