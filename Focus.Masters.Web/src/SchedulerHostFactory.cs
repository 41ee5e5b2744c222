using Focus.Common.Web;
using Focus.Transactions.BL.SchedulerService;

namespace Focus.Masters.Web
{
    /// <summary>
    /// Opens the scheduler service (Scheduler.svc names it as its Factory): …/Scheduler.svc/wsSchedulerHttp, contract IScheduler.
    /// </summary>
    public class SchedulerHostFactory : ServeRequestHostFactory
    {
        public SchedulerHostFactory() : base(typeof(IScheduler), "wsSchedulerHttp") { }
    }
}
