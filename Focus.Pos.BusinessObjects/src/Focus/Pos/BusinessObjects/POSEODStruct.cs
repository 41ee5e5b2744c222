/*
 * Declares serializable data carriers for the POS day-end process: an export/import wrapper, a
 * resync row, a large argument object for day-end transactions, and the parameter and status
 * objects used around it. None of the types has logic; each is a set of auto-properties marked
 * [DataMember] for the DataContractSerializer and [Serializable] for formatters that copy fields.
 * DayEndSummaryParams nests a whole DayEndTransactionArgs, so sending summary parameters sends the
 * full argument graph with it. Reference members start as null and value members as zero or false
 * until a caller sets them.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Adds a day-end list and a master string to whatever ImportExportBase carries; DayEndList is
    /// null until assigned, so readers must check it before iterating.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DayEndExportImport : ImportExportBase
    {
        [DataMember]
        public List<SyncEODPOS> DayEndList { get; set; }

        [DataMember]
        public string MasterString { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ResyncDayEnd
    {
        [DataMember]
        public int SerialNo { get; set; }
        [DataMember]
        public int EODId { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string CounterName { get; set; }
        /// <summary>
        /// The sync start and end times are held as strings, so this type enforces no date format
        /// and any parsing falls to the code that reads them.
        /// </summary>
        [DataMember]
        public string SyncStartDateTime { get; set; }
        [DataMember]
        public string SyncEndDateTime { get; set; }
    }

    /// <summary>
    /// Gathers the settings, account ids, amounts and entry arrays of one day-end run in a single
    /// object so it can be passed or serialized as one unit; nothing here sets defaults, so an
    /// unset account reads as 0 and an unset collection as null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DayEndTransactionArgs
    {
        #region variables
        [DataMember]
        public bool AllowedSingleDayEndInDay { get; set; }

        [DataMember]
        public Transaction WastageTransaction { get; set; }

        [DataMember]
        public Transaction StockTransaction { get; set; }

        [DataMember]
        public Transaction CashDifferenceTransaction { get; set; }

        /// <summary>
        /// Card and e-payment differences are lists, so more than one transaction can be held,
        /// while wastage, stock and cash differences each hold a single transaction.
        /// </summary>
        [DataMember]
        public List<Transaction> EPaymentDifferenceTransaction { get; set; }

        [DataMember]
        public List<Transaction> CardDifferenceTransaction { get; set; }

        [DataMember]
        public List<VoucherDetailsPos> VoucherAndAccountList { get; set; }

        [DataMember]
        public int EODVoucher { get; set; }

        [DataMember]
        public int DayEndUserId { get; set; }

        [DataMember]
        public bool EODAppliesToUser { get; set; }

        /// <summary>
        /// The property shares its type's name; C# resolves such a name to the property or the type
        /// by context, so code in this class can still reach the type's static members.
        /// </summary>
        [DataMember]
        public List<EODPaymentTypeSummary> EODPaymentTypeSummary { get; set; }

        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public int CounterId { get; set; }

        [DataMember]
        public Int64 TransactionId { get; set; }

        [DataMember]
        public int FirstCashInId { get; set; }

        [DataMember]
        public int POSVoucher { get; set; }

        [DataMember]
        public int PreOrderVoucher { get; set; }

        [DataMember]
        public bool CardWiseDetail { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public bool IsImplementedRestaurant { get; set; }

        [DataMember]
        public int CreditCardAccount { get; set; }

        [DataMember]
        public int EPaymentAccount { get; set; }

        [DataMember]
        public int JournalVoucher { get; set; }

        [DataMember]
        public FillBillPrintData OutletDetails { get; set; }

        /// <summary>
        /// This id is a string rather than an int like the ids around it, so its format is decided
        /// by the code that fills and reads it.
        /// </summary>
        [DataMember]
        public string DisableProductionProcessOrderTypeId { get; set; }

        [DataMember]
        public int ShiftId { get; set; }

        /// <summary>
        /// The arrays here, unlike the List properties, are fixed in length once assigned; adding
        /// an entry means building a new array.
        /// </summary>
        [DataMember]
        public CurrencyWiseStructPos[] CurrencyDetails { get; set; }

        [DataMember]
        public CashDenomination[] DenominationDetails { get; set; }

        [DataMember]
        public List<SummaryPos> SummaryPos { get; set; }

        [DataMember]
        public decimal CashInDrawer { get; set; }

        [DataMember]
        public decimal CardAmount { get; set; }

        [DataMember]
        public decimal ChequeAmount { get; set; }

        [DataMember]
        public decimal GiftVoucherAmount { get; set; }

        [DataMember]
        public decimal CreditNoteAmount { get; set; }

        [DataMember]
        public decimal DiscountVoucherAmount { get; set; }

        [DataMember]
        public decimal EPaymentAmount { get; set; }

        [DataMember]
        public decimal PrePaidWalletAmount { get; set; }

        [DataMember]
        public decimal SodexoAmount { get; set; }

        [DataMember]
        public EODPos DayEnd { get; set; }

        [DataMember]
        public DayInPos DayInRecord { get; set; }

        /// <summary>
        /// End date and time are ints, not DateTime, so their encoding is fixed by the code that
        /// sets them rather than by this type.
        /// </summary>
        [DataMember]
        public int EndDate { get; set; }

        [DataMember]
        public int EndTime { get; set; }

        [DataMember]
        public string VoucherNumber { get; set; }

        [DataMember]
        public bool AllowMultipleCurrencies { get; set; }

        [DataMember]
        public int NumberOfDecimals { get; set; }

        [DataMember]
        public CardWiseAmountPos[] CardWiseAmount { get; set; }

        [DataMember]
        public CardWiseAmountPos[] EPaymentWiseAmount { get; set; }

        [DataMember]
        public IdNamePair[] FooterDetails { get; set; }

        [DataMember]
        public IdNamePair[] LinewiseDetails { get; set; }

        [DataMember]
        public StockEntryStructPos[] StockEntry { get; set; }

        [DataMember]
        public WastageEntryStructPos[] WastageEntry { get; set; }

        [DataMember]
        public int EODDifferenceAccount { get; set; }

        [DataMember]
        public int CashAccount { get; set; }

        [DataMember]
        public CurrencyDetails LocalCurrency { get; set; }

        [DataMember]
        public bool LocalCurrencyEnable { get; set; }

        [DataMember]
        public bool PostEODIfAmountTallied { get; set; }

        [DataMember]
        public int AccountTag { get; set; }

        [DataMember]
        public int AccountTagValue { get; set; }

        [DataMember]
        public int DayEndWastageAccount { get; set; }

        [DataMember]
        public int DayEndStockAccount { get; set; }

        [DataMember]
        public int DayEndWastagePostingVoucher { get; set; }

        [DataMember]
        public int InvTagId { get; set; }

        [DataMember]
        public int FATagId { get; set; }

        [DataMember]
        public List<IdNamePair> BodyExtra { get; set; }

        [DataMember]
        public decimal TotalDayEndDifference { get; set; }

        [DataMember]
        public bool AllowCardWiseBreakUp { get; set; }

        [DataMember]
        public int JournalVoucherPaymentTypeId { get; set; }

        [DataMember]
        public List<IdNamePair> PaymentTypeList { get; set; }

        [DataMember]
        public IdNamePair TransactionPaymentType { get; set; }

        #endregion
    }

    [Serializable]
    [DataContract]
    public class PostingDayEndParams
    {
        [DataMember]
        public bool IsPrint { get; set; }

        [DataMember]
        public bool IsFromDayEndSummaryScreen { get; set; }

        [DataMember]
        public AfterDayEnd AfterDayEnd { get; set; }

        /// <summary>
        /// DayEndScreen is typed object; the DataContractSerializer can serialize it only if its
        /// runtime type is known to the serializer, and throws otherwise.
        /// </summary>
        [DataMember]
        public object DayEndScreen { get; set; }

    }

    [Serializable]
    [DataContract]
    public class DayEndSummaryParams
    {
        [DataMember]
        public int[] ActionId { get; set; }

        [DataMember]
        public List<IdNamePair> CreditNoteExtraField { get; set; }

        [DataMember]
        public bool IsExternalCall { get; set; }

        /// <summary>
        /// Serializing these parameters also serializes everything this nested argument object
        /// references.
        /// </summary>
        [DataMember]
        public DayEndTransactionArgs DayEndTransactionArgs { get; set; }
    }

    [Serializable]
    [DataContract]
    public class DayEndStatus
    {
        [DataMember]
        public ConditionReturn ConditionReturn { get; set; }

        /// <summary>
        /// The entries are untyped, so callers must agree on their order and types and cast them on
        /// reading; the same known-type rule as for object members applies when this is serialized.
        /// </summary>
        [DataMember]
        public object[] ReturnParams { get; set; }
    }
}
