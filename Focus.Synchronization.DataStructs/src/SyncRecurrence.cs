using System;
using System.Runtime.Serialization;

namespace Focus.Synchronization.DataStructs
{
    /// <summary>
    /// The recurrence of a synchronisation schedule: the synchronisation it belongs to.
    /// </summary>
    [Serializable, DataContract]
    public class SyncRecurrence
    {
        [DataMember]
        public int SyncId { get; set; }
    }
}
