using System;
using System.Runtime.Serialization;

namespace Focus.Synchronization.DataStructs
{
    /// <summary>
    /// The import schedule of synchronisation: how it recurs (its recurrence carries the id of the
    /// synchronisation it belongs to; 0 = none scheduled).
    /// </summary>
    [Serializable, DataContract]
    public class ScheduleImport
    {
        [DataMember]
        public SyncRecurrence objRecurrence { get; set; }
    }
}
