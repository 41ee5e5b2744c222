/*
 * Holds one reminder term and its detail rows as a data contract for DataContractSerializer, along
 * with ids and dates for who created and modified it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A reminder term (mCore_ReminderTerms) with its escalation levels.
    /// </summary>
    [Serializable, DataContract]
    public class ReminderTermsDs
    {
        [DataMember]
        public int ReminderId { get; set; }

        [DataMember]
        public string ReminderCode { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public bool MarkDeleted { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        /// <summary>
        /// This list has no initializer, so it is null, not empty, until it is set or deserialized
        /// with a value.
        /// </summary>
        [DataMember]
        public List<ReminderTermsDetailsDs> listReminderTermsDetails { get; set; }
    }
}
