using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// One allocated user's pending work, as the load summary (clsAssignedUsers.LoadSummary) counts it:
    /// the documents still open per warehouse task and their volume.
    /// </summary>
    [Serializable, DataContract]
    public class LoadSummary
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string EmployeeName { get; set; }

        [DataMember]
        public int PendingASN { get; set; }

        [DataMember]
        public int PendingSRA { get; set; }

        [DataMember]
        public int PendingPL { get; set; }

        [DataMember]
        public int PendingREP { get; set; }

        [DataMember]
        public int PendingPA { get; set; }

        [DataMember]
        public int PendingMV { get; set; }

        [DataMember]
        public int PendingDR { get; set; }

        [DataMember]
        public int PendingCCR { get; set; }

        [DataMember]
        public decimal Vol { get; set; }

        /// <summary>
        /// Ticked in the load summary grid: the user whose documents the details window opens.
        /// </summary>
        [DataMember]
        public bool Select { get; set; }
    }
}
