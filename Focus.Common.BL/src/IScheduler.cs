using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Common.BL
{
    /// <summary>
    /// The contract is internal, so only this assembly can reference it directly.
    /// </summary>
    [ServiceContract]
    internal interface IScheduler
    {
        /// <summary>
        /// Saves the schedule.
        /// </summary>
        /// <param name="objTask">The obj task.</param>
        [OperationContract]
        void SaveSchedule(Task objTask);

        /// <summary>
        /// Updates the last fired.
        /// </summary>
        [OperationContract]
        void UpdateLastFired(int iModuleId, int iId, long iLastFired, bool bStillActive, int iCompanyId);

        /// <summary>
        /// Reloads all schedules.
        /// </summary>
        [OperationContract]
        Task[] ReloadAll();

        /// <summary>
        /// Deletes the schedule.
        /// </summary>
        [OperationContract]
        void DeleteSchedule(int iModuleId, int iId, int iCompanyId);

        /// <summary>
        /// Takes the same module id, id and company key as DeleteSchedule. Deactivating the
        /// schedule is a separate operation from deleting it.
        /// </summary>
        [OperationContract]
        void DeactivateSchedule(int iModuleId, int iId, int iCompanyId);
    }
}
