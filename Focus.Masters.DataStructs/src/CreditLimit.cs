/*
 * Carries one customer credit-limit record as a plain data contract with no behaviour: every
 * property is a DataMember, and the class is also marked Serializable, so it works with both
 * DataContractSerializer and binary-style serializers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A customer's credit limit request or definition (mCore_DefineCreditLimitByFATag) and its approval state.
    /// </summary>
    [Serializable, DataContract]
    public class CreditLimit
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public int FATagId { get; set; }

        [DataMember]
        public string TagName { get; set; }

        [DataMember]
        public decimal UserCreditLimit { get; set; }

        [DataMember]
        public int UserCreditDays { get; set; }

        /// <summary>
        /// The date range is held as two integers rather than DateTime, and nothing here fixes
        /// their encoding.
        /// </summary>
        [DataMember]
        public int FromDate { get; set; }

        [DataMember]
        public int ToDate { get; set; }

        [DataMember]
        public Status Status { get; set; }

        [DataMember]
        public string FlowStatus { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public string TransactionVoucherNo { get; set; }

        [DataMember]
        public decimal PermanentLimit { get; set; }

        [DataMember]
        public int CreditLimitId { get; set; }

        [DataMember]
        public int CreditLimitAuthFlowId { get; set; }

        [DataMember]
        public int AuthLevelId { get; set; }

        /// <summary>
        /// With no initializer, AuthUsers stays null until it is assigned, and a deserialized
        /// instance keeps it null when the data omits the list.
        /// </summary>
        [DataMember]
        public List<int> AuthUsers { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
