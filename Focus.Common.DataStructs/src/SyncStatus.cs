using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How far one kind of document was carried to the other locations, and which ids failed.
    /// </summary>
    [Serializable, DataContract]
    public class SyncStatus
    {
        [DataMember]
        public int iDocumentType { get; set; }

        [DataMember]
        public bool bNew { get; set; }

        [DataMember]
        public bool bEdited { get; set; }

        /// <summary>Whether the deleted records are asked for (with bNew and bEdited).</summary>
        [DataMember]
        public bool bDeleted { get; set; }

        [DataMember]
        public int[] iFailedIds { get; set; }

        [DataMember]
        public SyncStatusDetails[] arrSyncStatusDetails { get; set; }
    }
}
