namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The methods of the synchronisation service (ServiceType.Synchronization), the first
    /// parameter of its requests.
    /// </summary>
    public enum SynchronizationMethods
    {
        GetImpSchedule,
        UpdateClosing,
        GetScheduleDetails
    }
}
