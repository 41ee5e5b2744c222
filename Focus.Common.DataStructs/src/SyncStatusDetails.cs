using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How far documents were carried to one location.
    /// </summary>
    [Serializable, DataContract]
    public class SyncStatusDetails
    {
        [DataMember]
        public int iLocationId { get; set; }

        [DataMember]
        public int iMaxId { get; set; }

        [DataMember]
        public long iLastSentDateTime { get; set; }

        [DataMember]
        public bool bStatus { get; set; }
    }
}
