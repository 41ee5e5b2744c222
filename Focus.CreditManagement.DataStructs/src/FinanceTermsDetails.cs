/*
 * Holds one slab of a finance term as a data contract: amounts and rates as decimals, periods and
 * account references as ints, and switches as bools. Every property is a [DataMember] and is
 * serialized under its own property name.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// One slab of a finance term (mCore_FinanceTermsDetails): from which amount, after which grace period, at what rate and into which accounts interest and additional charges are posted.
    /// </summary>
    [Serializable, DataContract]
    public class FinanceTermsDetails
    {
        [DataMember]
        public int FinanceTermDetailsId { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public decimal MinimumAmount { get; set; }

        [DataMember]
        public int GracePeriod { get; set; }

        [DataMember]
        public int InterestPeriod { get; set; }

        [DataMember]
        public decimal InterestRate { get; set; }

        /// <summary>
        /// InterestAccount and AdditionalChargesAccount hold account ids as ints, not names.
        /// </summary>
        [DataMember]
        public int InterestAccount { get; set; }

        [DataMember]
        public int AdditionalChargesAccount { get; set; }

        [DataMember]
        public decimal AdditionalCharges { get; set; }

        [DataMember]
        public bool ConfirmBeforePosting { get; set; }

        [DataMember]
        public bool UpdateFlag { get; set; }

        [DataMember]
        public int ApplyFrom { get; set; }

        [DataMember]
        public bool IsPostInterest { get; set; }

        [DataMember]
        public int InterestCalculationMethod { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        /// <summary>
        /// The created, modified and sync-received dates are longs, unlike the DateTime values in
        /// AccountDetails, so they travel as plain numbers.
        /// </summary>
        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public long SyncReceivedDate { get; set; }

        [DataMember]
        public int EditingLocation { get; set; }
    }
}
