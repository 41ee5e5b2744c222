using System;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.BL.SchedulerService;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The scheduler service (Scheduler.svc opens this class under 026's IScheduler, the contract
    /// the client's ServiceType.Scheduler requests are sent under): the process's scheduled
    /// tasks, 026's ScheduleTask (one list and one timer for the process), loaded from the
    /// companies' stored schedules on the first request.
    /// </summary>
    public partial class MasterServices : IScheduler
    {
        private static readonly Lazy<ScheduleTask> s_objTasks = new Lazy<ScheduleTask>(() =>
        {
            ScheduleTask objTasks = new ScheduleTask();
            objTasks.SetTasks(new Focus.Common.BL.Scheduler().ReloadAll());
            return objTasks;
        });

        /// <summary>
        /// The site's start (Global.asax): the stored schedules of every company are loaded and the
        /// timer aimed at the first due one, rather than on the first scheduler request.
        /// </summary>
        public static void StartScheduler()
        {
            ScheduleTask objTasks = s_objTasks.Value;
        }

        /// <summary>
        /// 028's reservation delete: a task registered (module, id, assembly, method, its
        /// parameters, recurrence, company, last fired, runs done) or deactivated (module, id,
        /// company), and whether the session company's task (module, id) is active, as a
        /// synchronization code. Other codes answer null.
        /// </summary>
        private static Param ServeScheduler(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            if (arrParams[0] is SynchronizationMethods)
            {
                if ((SynchronizationMethods)arrParams[0] != SynchronizationMethods.GetScheduleDetails)
                    return null;
                bool bActive = Array.Exists(s_objTasks.Value.GetAllTask(), objTask => objTask.Module == Convert.ToInt32(arrParams[1])
                    && objTask.Id == Convert.ToInt32(arrParams[2]) && objTask.CompanyId == objSession.CompanyId);
                return Compression.Convert(new Output { ReturnData = bActive, Message = string.Empty });
            }
            switch ((SchedulerMethods)arrParams[0])
            {
                case SchedulerMethods.RegisterTaskSchedule:
                    s_objTasks.Value.Add(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), (string)arrParams[3], (string)arrParams[4], (object[])arrParams[5],
                        (TaskSchedule)arrParams[6], Convert.ToInt32(arrParams[7]), (FDateTime)arrParams[8], Convert.ToInt32(arrParams[9]));
                    return Compression.Convert(new Output { Message = string.Empty });

                case SchedulerMethods.DeActivateTaskSchedule:
                    s_objTasks.Value.DeactivateSchedule(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]));
                    return Compression.Convert(new Output { Message = string.Empty });

                default:
                    return null;
            }
        }
    }
}
