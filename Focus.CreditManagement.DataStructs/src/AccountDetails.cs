/*
 * Carries one account's details as a data contract. It holds the account's code and name, city and
 * delivery address, credit figures, and the names of its linked terms, currency, primary account
 * and exchange adjustment accounts. It also records who created and last modified the account, and
 * when. Every property is a [DataMember], so each is serialized under its own property name, and
 * renaming one changes the contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// An account's details as the reminders show them (mCore_Account and the names of the masters it points at).
    /// </summary>
    [Serializable, DataContract]
    public class AccountDetails
    {
        /// <summary>
        /// AccountId is the only id carried here; every other linked master appears by its name.
        /// </summary>
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public string AccountCode { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string AccountType { get; set; }

        [DataMember]
        public string CityName1 { get; set; }

        [DataMember]
        public string CityName2 { get; set; }

        [DataMember]
        public string ConsolidationMethod { get; set; }

        [DataMember]
        public string CreatedByName { get; set; }

        /// <summary>
        /// The created and modified times are DateTime values here, not packed numbers.
        /// </summary>
        [DataMember]
        public DateTime CreatedDate { get; set; }

        [DataMember]
        public string ModifiedByName { get; set; }

        [DataMember]
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// CreditDays and CreditLimit are plain figures, while the payment, reminder and finance
        /// charge terms come only as names.
        /// </summary>
        [DataMember]
        public int CreditDays { get; set; }

        [DataMember]
        public decimal CreditLimit { get; set; }

        [DataMember]
        public string DebitCreditProposal { get; set; }

        [DataMember]
        public string DebitCreditRequired { get; set; }

        [DataMember]
        public string DefaultCurrencyName { get; set; }

        [DataMember]
        public string DelivaryAddress1 { get; set; }

        [DataMember]
        public string EmailId { get; set; }

        [DataMember]
        public string ExchangeAdjustmentGainACName { get; set; }

        [DataMember]
        public string ExchangeAdjustmentLossACName { get; set; }

        [DataMember]
        public string FinanceChargeTermsName { get; set; }

        [DataMember]
        public string PaymentTermsName { get; set; }

        /// <summary>
        /// Pin1 and Pin2 are ints, so a value with leading zeros or letters cannot be held in them.
        /// </summary>
        [DataMember]
        public int Pin1 { get; set; }

        [DataMember]
        public int Pin2 { get; set; }

        [DataMember]
        public string PrimaryAccountName { get; set; }

        [DataMember]
        public string ReminderTermsName { get; set; }
    }
}
