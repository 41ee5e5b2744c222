/*
 * Carries one finance term and its detail lines between layers as a data contract.
 * DataContractSerializer writes every member marked DataMember, and [Serializable] also allows
 * classic serialization. The date fields are plain longs, and this class does no conversion on
 * them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A finance (interest) term (mCore_FinanceTerms) with its slabs.
    /// </summary>
    [Serializable, DataContract]
    public class FinanceTermsStruct
    {
        [DataMember]
        public int FinanceTermId { get; set; }

        [DataMember]
        public string FinanceCode { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public bool PostInterest { get; set; }

        [DataMember]
        public int InterestCalculation { get; set; }

        [DataMember]
        public int InterestCalculationMethod { get; set; }

        [DataMember]
        public int ApplyFrom { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public long SyncReceivedDate { get; set; }

        [DataMember]
        public int EditingLocation { get; set; }

        /// <summary>
        /// This is a public field rather than a property. DataMember applies to fields too, so it
        /// serializes the same way. It has no initializer, so it stays null until it is set.
        /// </summary>
        [DataMember]
        public List<FinanceTermsDetails> LstFinanceTermDetails;

        [DataMember]
        public List<string> LstFTDeletedIds { get; set; }
    }
}
