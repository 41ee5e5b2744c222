/*
 * Carries a member id with a transaction date, a location and a modifying user id, all as
 * integers, in one data contract with no logic. Any member the sender leaves out deserializes as
 * zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "WCF Service.")]
    [Serializable]
    [DataContract]
    public class MemberDetails
    {
        [DataMember]
        public int MemberId { get; set; }
        [DataMember]
        public int TransactionDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
    }
}
