/*
 * Full record of one letter of credit as a data contract: header values, with amounts and dates as
 * plain numbers, plus three arrays of child records. DataContractSerializer carries every member,
 * since all of them are DataMember properties. A member absent from the payload keeps its default
 * value, which is null for the arrays and strings, because nothing here initializes them.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A letter of credit (mCore_LetterOfCredit): its number, parties, banks, dates, type, value and
    /// currency, margin, status, the invoices drawn on it, its documents and its release postings.
    /// </summary>
    [Serializable, DataContract]
    public class LetterOfCreditStruct
    {
        [DataMember]
        public int VoucherID { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        /// <summary>
        /// Date, DateOfIssue and Expiry are ints here, while the home-screen row carries Date as a
        /// string. This class does no conversion between the two forms.
        /// </summary>
        [DataMember]
        public int Date { get; set; }

        [DataMember]
        public string LCNumber { get; set; }

        [DataMember]
        public string LCDescription { get; set; }

        [DataMember]
        public short TransactionType { get; set; }

        [DataMember]
        public int IssuedTo { get; set; }

        [DataMember]
        public int IssuingBank { get; set; }

        [DataMember]
        public int ReceivingBank { get; set; }

        [DataMember]
        public string sReceivingBankAccountNumber { get; set; }

        [DataMember]
        public int DateOfIssue { get; set; }

        [DataMember]
        public int Expiry { get; set; }

        [DataMember]
        public short LCType { get; set; }

        /// <summary>
        /// LCValue, ValueUtilized and MarginAmount are decimal, but ExchangeRate is double. C# has
        /// no implicit conversion between decimal and double, so combining them needs an explicit
        /// cast.
        /// </summary>
        [DataMember]
        public decimal LCValue { get; set; }

        [DataMember]
        public decimal ValueUtilized { get; set; }

        [DataMember]
        public int CurrencyID { get; set; }

        [DataMember]
        public double ExchangeRate { get; set; }

        [DataMember]
        public short CreditLimitType { get; set; }

        [DataMember]
        public short RevolvingType { get; set; }

        [DataMember]
        public short Status { get; set; }

        [DataMember]
        public short AtSightUsanceType { get; set; }

        [DataMember]
        public decimal MarginAmount { get; set; }

        [DataMember]
        public int iMarginAccount { get; set; }

        [DataMember]
        public long iMarginTransId { get; set; }

        [DataMember]
        public int NoOfDays { get; set; }

        [DataMember]
        public int FATag { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public long SyncRecDate { get; set; }

        [DataMember]
        public int EditingLocationId { get; set; }

        /// <summary>
        /// The property shares its type's name, which C# allows. Like the two arrays below, it has
        /// no initializer and stays null until it is set or deserialized with a value.
        /// </summary>
        [DataMember]
        public SupportingDocument[] SupportingDocument { get; set; }

        [DataMember]
        public LCVoucherDetails[] LCVoucherDetails { get; set; }

        [DataMember]
        public LCReleaseDetails[] lstLCReleaseDetails { get; set; }
    }
}
