using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A reminder level that applies to a bill and the date its reminder falls on.
    /// </summary>
    [Serializable, DataContract]
    public class ReminderLevelsNDate
    {
        [DataMember]
        public int ReminderDetailsId { get; set; }

        [DataMember]
        public int ReminderDate { get; set; }

        [DataMember]
        public int VoucherId { get; set; }

        [DataMember]
        public decimal MinAmount { get; set; }

        /// <summary>Above 0 while the level may still be sent (the account-wise run keeps those).</summary>
        [DataMember]
        public int Status { get; set; }
    }
}
