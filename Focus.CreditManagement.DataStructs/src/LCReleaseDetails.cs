using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The release of a letter of credit (tCore_LCPostingDetails): the posting type and date, the bill of
    /// lading, the trust-receipt and acceptance accounts, amounts and days, the vouchers posted for them and the interest terms
    /// (rate, posting frequency 1 daily / 2 monthly / else yearly, calculation 2 per month's days / 3 a quarter's / 4 actual by 365).
    /// </summary>
    [Serializable, DataContract]
    public class LCReleaseDetails
    {
        [DataMember]
        public int iLCId { get; set; }

        [DataMember]
        public long iPurOrSalTransId { get; set; }

        [DataMember]
        public int iPostingTypeId { get; set; }

        [DataMember]
        public int iReleasedDate { get; set; }

        [DataMember]
        public string sBLNo { get; set; }

        [DataMember]
        public int iTRAccountId { get; set; }

        [DataMember]
        public decimal dTRAmount { get; set; }

        [DataMember]
        public int iAcceptanceAccountId { get; set; }

        [DataMember]
        public int iNoOfDays { get; set; }

        [DataMember]
        public int TRNOfDays { get; set; }

        [DataMember]
        public string sTRReferenceNo { get; set; }

        [DataMember]
        public long iPayOrRecTransId { get; set; }

        [DataMember]
        public long iTRPayOrRecTransId { get; set; }

        [DataMember]
        public long iTRPDCTransId { get; set; }

        [DataMember]
        public long iAcceptancePayOrRecTransId { get; set; }

        [DataMember]
        public long iAcceptancePDCTransId { get; set; }

        [DataMember]
        public int iAcceptanceDueDate { get; set; }

        [DataMember]
        public int iInterestAccount { get; set; }

        [DataMember]
        public decimal dInterestRate { get; set; }

        [DataMember]
        public short iPostingFrequency { get; set; }

        [DataMember]
        public short iInterestCal { get; set; }

        [DataMember]
        public long iInterestTransId { get; set; }
    }
}
