/*
 * Runs a fix list as this worker's job, giving every fix the list's own ID.
 */
using System.ComponentModel;

namespace IXVIRO.Common.Fixes
{
	public class FixesWorker : CfgWorkerBase
	{
		private readonly FixItemList mFixes;
		private readonly LogObj mLog;

		public FixesWorker(WCfg cfg, FixItemList fixes, LogObj log) : base(cfg)
		{
			mFixes = fixes;
			mLog = log;
		}

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			// Set first, so the steps can report progress through this worker.
			mFixes.WB = this;
			mFixes.ApplyFixes(mFixes.ID, _cfg, mLog);
		}
	}
}
