/*
 * Base for workers that need the shared WCfg, which is supplied at construction and kept for
 * derived classes.
 */
using MMUtil.Helpers.Worker;

namespace IXVIRO.Common
{
    public abstract class CfgWorkerBase : WorkerBase
    {
        protected readonly WCfg _cfg;

        public CfgWorkerBase(WCfg cfg)
        {
            _cfg = cfg;
        }
    }
}
