/*
 * Holds one voucher's miscellaneous settings: posting and currency switches, byte options, a
 * 64-bit MiscFlag, a payment-terms formula string, an abbreviation and two default account ids.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWMiscellenous
    {

        [DataMember]
        public byte DueDate { get; set; }

        /// <summary>
        /// A byte here but an int in GeneralVoucherSettings, as ARAPOptions is too. Moving a value
        /// from there to here needs a cast: unchecked, 300 becomes 44, and in a checked context the
        /// cast throws OverflowException.
        /// </summary>
        [DataMember]
        public byte ARAPBillAdj { get; set; }

        /// <summary>
        /// UpdateFA, PostSalesTax, PostTDS, DetailedPosting and MiscFlag match PostingPrefData
        /// exactly in name and type. UpdateInventory, AccountInLine, PostVAT and
        /// UpdateInvCanBeChanged differ there in spelling or case.
        /// </summary>
        [DataMember]
        public bool UpdateFA { get; set; }

        [DataMember]
        public bool UpdateInventory { get; set; }

        [DataMember]
        public bool AccountInLine { get; set; }

        [DataMember]
        public bool DetailedPosting { get; set; }

        [DataMember]
        public bool PostVAT { get; set; }

        [DataMember]
        public bool PostSalesTax { get; set; }

        [DataMember]
        public bool PostTDS { get; set; }

        [DataMember]
        public bool NoEditing { get; set; }

        [DataMember]
        public byte CurrencyPos { get; set; }

        [DataMember]
        public bool InputExchangeRate { get; set; }

        [DataMember]
        public bool MaintainChequeSeries { get; set; }

        [DataMember]
        public bool PostExchangeRate { get; set; }

        [DataMember]
        public bool UpdateInvCanBeChanged { get; set; }

        [DataMember]
        public ulong MiscFlag { get; set; }

        [DataMember]
        public byte RuleOption { get; set; }

        [DataMember]
        public byte ARAPOptions { get; set; }

        [DataMember]
        public string PmtTermsFormula { get; set; }

        [DataMember]
        public bool AdjustBillInLine { get; set; }

        [DataMember]
        public int NarrationFieldId { get; set; }

        [DataMember]
        public bool LocalExchangeRate { get; set; }

        [DataMember]
        public bool DontCheckCreditLimit { get; set; }

        [DataMember]
        public int PickEmailFrom { get; set; }

        [DataMember]
        public bool DontPostCogs { get; set; }

        [DataMember]
        public byte OnlinePayment { get; set; }

        [DataMember]
        public byte RoundOffBehaviour { get; set; }

        [DataMember]
        public string Abbr { get; set; }

        [DataMember]
        public int DefaultAccount1 { get; set; }

        [DataMember]
        public int DefaultAccount2 { get; set; }
    }
}
