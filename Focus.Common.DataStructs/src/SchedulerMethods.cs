namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The methods of the scheduler service (ServiceType.Scheduler), the first parameter of its
    /// requests: register a task (module, id, assembly, method, parameters, schedule, company,
    /// first run) or deactivate it (module, id, company); or queue a job to run once (module, id,
    /// assembly, method, parameters, company).
    /// </summary>
    public enum SchedulerMethods
    {
        RegisterTaskSchedule,
        DeActivateTaskSchedule,
        QueueJob
    }
}
