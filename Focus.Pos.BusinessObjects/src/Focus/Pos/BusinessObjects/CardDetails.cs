/*
 * Data contracts for card payments, credit notes, card terminal responses and cash in/out
 * vouchers, with no methods of their own; the only logic sits in a few property setters.
 * CardDetails and CashDenomination derive from NotifyPropertyChangedBase and call
 * OnPropertyChanged from some setters, not all of them. Cash vouchers form a three-level tree: a
 * CashInOut header holds CashInOutBody currency entries, and each entry holds CashDenomination
 * rows, with CashInOutId repeated at each level to link them. IsCreditCard derives the Card label,
 * and Denomination derives TotalValue from DenominationValue, so the order in which setters run
 * matters in both cases.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    #region RMS Servcore
    #region RMS Servcore :: Card Details
    /// <summary>
    /// Holds one card payment: card identity, charged and discounted amounts, and the amounts being
    /// returned. Only Card, AmtReturning and ReturningCardCharges call OnPropertyChanged. Every
    /// other setter just stores its value, so a bound view does not see changes to those properties
    /// unless it reads them again.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CardDetails : NotifyPropertyChangedBase
    {
        private int _CardId;
        private int _CardTypeId;
        private string _CardTypeName;
        /// <summary>
        /// Normally filled by the IsCreditCard setter, but Card also has its own public setter, so
        /// the label and _IsCreditCard are not forced to agree.
        /// </summary>
        private string _Card;
        private bool _IsCreditCard;
        private string _CardName;
        private string _CardNumber;
        private decimal _DebitAmount;
        private decimal _CardCharges;
        private decimal _SchemeDiscount;
        private bool _IsLoaded;
        private decimal _RoundOff;
        private int _BankAccountId;
        private decimal _AmtReturning;
        private decimal _ReturningCardCharges;

        [DataMember]
        public int CardId
        {
            get { return _CardId; }
            set { _CardId = value; }
        }

        [DataMember]
        public int CardTypeId
        {
            get { return _CardTypeId; }
            set { _CardTypeId = value; }
        }

        [DataMember]
        public string CardTypeName
        {
            get { return _CardTypeName; }
            set { _CardTypeName = value; }
        }

        [DataMember]
        public bool IsCreditCard
        {
            get { return _IsCreditCard; }
            // Raises no notification for IsCreditCard itself. It writes through the Card property,
            // so listeners see the change as a change to Card. For example, setting true stores
            // "Credit Card" and setting false stores "Debit Card", replacing whatever text Card
            // held before.
            set
            {
                _IsCreditCard = value;
                Card = (value) ? "Credit Card" : "Debit Card";
            }
        }

        [DataMember]
        public string Card
        {
            get { return _Card; }
            set
            {
                _Card = value;
                OnPropertyChanged("Card");
            }
        }

        [DataMember]
        public string CardName
        {
            get { return _CardName; }
            set { _CardName = value; }
        }

        [DataMember]
        public string CardNumber
        {
            get { return _CardNumber; }
            set { _CardNumber = value; }
        }

        [DataMember]
        public decimal DebitAmount
        {
            get { return _DebitAmount; }
            set { _DebitAmount = value; }
        }

        [DataMember]
        public decimal CardCharges
        {
            get { return _CardCharges; }
            set { _CardCharges = value; }
        }

        [DataMember]
        public decimal SchemeDiscount
        {
            get { return _SchemeDiscount; }
            set { _SchemeDiscount = value; }
        }

        [DataMember]
        public bool IsLoaded
        {
            get { return _IsLoaded; }
            set { _IsLoaded = value; }
        }

        [DataMember]
        public decimal RoundOff
        {
            get { return _RoundOff; }
            set { _RoundOff = value; }
        }

        [DataMember]
        public int BankAccountId
        {
            get { return _BankAccountId; }
            set { _BankAccountId = value; }
        }

        /// <summary>
        /// The auto-properties from here down have no backing fields and raise no notifications.
        /// </summary>
        [DataMember]
        public int CardChargesAccountId { get; set; }

        [DataMember]
        public string ApprovalCode { get; set; }

        [DataMember]
        public string ExpDate { get; set; }

        [DataMember]
        public int EPaymentId { get; set; }

        [DataMember]
        public int PaymentType { get; set; }

        [DataMember]
        public decimal AmtReturning
        {
            get { return _AmtReturning; }
            set
            {
                _AmtReturning = value;
                OnPropertyChanged("AmtReturning");
            }
        }

        /// <summary>
        /// A plain auto-property, unlike AmtReturning, which notifies; no code here links the two
        /// values.
        /// </summary>
        [DataMember]
        public decimal AmtReturned { get; set; }

        [DataMember]
        public decimal ReturningCardCharges
        {
            get { return _ReturningCardCharges; }
            set 
            { 
                _ReturningCardCharges = value;
                OnPropertyChanged("ReturningCardCharges");
            }
        }

        [DataMember]
        public string Card_Type { get; set; }

        [DataMember]
        public long PaymentHeaderId { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so data-contract serialization of this [DataContract] type
        /// leaves it out and it arrives as null on the other side. The field has no initializer, so
        /// it is null until assigned.
        /// </summary>
        private List<SchemesPrompt> _prompts;
        public List<SchemesPrompt> Prompts
        {
            get { return _prompts; }
            set { _prompts = value; }
        }
    }
    #endregion
    #region RMS Servcore :: Credit Note
    /// <summary>
    /// A credit note voucher with no change notification. Value, TotalValue, RedeemedAmount and
    /// UnusedAmount are stored independently, and no setter derives one from another, so whoever
    /// fills the object must keep them consistent.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CreditNoteDetails
    {
        private int _Id;
        private string _VoucherNumber;
        /// <summary>
        /// Issue and expiry dates are stored as int rather than DateTime; their encoding is set by
        /// the code that fills them.
        /// </summary>
        private int _IssueDate;
        private int _ExpiryDate;
        private decimal _Value;
        private bool _IsLoaded;
        private decimal _RoundOff;

        [DataMember]
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        [DataMember]
        public string VoucherNumber
        {
            get { return _VoucherNumber; }
            set { _VoucherNumber = value; }
        }

        [DataMember]
        public int IssueDate
        {
            get { return _IssueDate; }
            set { _IssueDate = value; }
        }

        [DataMember]
        public int ExpiryDate
        {
            get { return _ExpiryDate; }
            set { _ExpiryDate = value; }
        }

        [DataMember]
        public decimal Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        [DataMember]
        public bool IsLoaded
        {
            get { return _IsLoaded; }
            set { _IsLoaded = value; }
        }

        [DataMember]
        public decimal RoundOff
        {
            get { return _RoundOff; }
            set { _RoundOff = value; }
        }

        [DataMember]
        public decimal TotalValue { get; set; }

        [DataMember]
        public decimal RedeemedAmount { get; set; }

        [DataMember]
        public decimal UnusedAmount { get; set; }

        [DataMember]
        public bool IsPartialRedemptionRestricted { get; set; }

        [DataMember]
        public CreditNoteStatus Status { get; set; }
    }
    #endregion

    #region RMS Servcore :: Card Integration
    /// <summary>
    /// Has no [Serializable] attribute, unlike its neighbours, so only data-contract serialization
    /// applies to it. Every member is text except IntegrationProvider, including Amount and
    /// Txn_Date, so a caller has to parse these before using them as numbers or dates.
    /// </summary>
    [DataContract]
    public class CardIntegrationResponse
    {
        [DataMember]
        public string Request_Input { get; set; }

        [DataMember]
        public string ResponseCode { get; set; }

        [DataMember]
        public string ResponseMessage { get; set; }

        [DataMember]
        public string ApprovalCode { get; set; }
        
        [DataMember]
        public string RRN_No { get; set; }
        
        [DataMember]
        public string Amount { get; set; }
        
        [DataMember]
        public string Card_Num { get; set; }
        
        [DataMember]
        public string Card_Type { get; set; }
        
        [DataMember]
        public string CardHolder_Name { get; set; }
        
        [DataMember]
        public string Acquirer_Bank { get; set; }
        
        [DataMember]
        public string Txn_Date { get; set; }
        
        [DataMember]
        public string Txn_Type { get; set; }
        
        [DataMember]
        public string BankInvoice_Num { get; set; }
        
        [DataMember]
        public string Batch_Number { get; set; }
        
        [DataMember]
        public string Terminal_Id { get; set; }
        
        [DataMember]
        public string Merchant_Id { get; set; }

        [DataMember]
        public int IntegrationProvider { get; set; }

        [DataMember]
        public string ExpDate { get; set; }

        [DataMember]
        public string MID { get; set; }

        [DataMember]
        public string PlutusTransactionReferenceID { get; set; }

        [DataMember]
        public string AutoGenerateECRNumber { get; set; }
    }

    /// <summary>
    /// A short record of a payment made through an integration provider. Unlike the card response
    /// above, the amount here is decimal.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PaymentIntegrationDetails
    {
        [DataMember]
        public int ProviderId { get; set; }

        [DataMember]
        public string ProviderName { get; set; }

        [DataMember]
        public decimal AmountPaid { get; set; }

        [DataMember]
        public string ReferenceNumber { get; set; }

    }

    #endregion

    #region RMS Servcore :: Cash InOut
    /// <summary>
    /// The header of a cash in/out voucher. Its Id appears again as CashInOutId on each body entry
    /// and denomination row. Date (DateTime) and DateInt are separate members that nothing here
    /// keeps in sync, so both must be set when both are read.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CashInOut
    {
        private long _Id;
        private int _TypeId;
        private string _VoucherNo;
        private int _UserId;
        private int _OutletId;
        private int _TCounterId;
        private int _FCounterId;
        private DateTime _Date;
        /// <summary>
        /// Backs the TimeInt property despite the different name; there is no DateTime counterpart
        /// for the time.
        /// </summary>
        private int _Time;
        private bool _PaidToAccount;
        private int _AccountId;
        private decimal _Amount;
        private string _Remarks;
        private long _TransactionId;
        private bool _AllowDenomination;
        private bool _AllowMultiCurrency;
        /// <summary>
        /// Exposed as the CashInOutBody property; null until a list is assigned.
        /// </summary>
        private List<CashInOutBody> _BodyData;

        [DataMember]
        public int TransHeaderId { get; set; }

        [DataMember]
        public long Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        [DataMember]
        public int TypeId
        {
            get { return _TypeId; }
            set { _TypeId = value; }
        }

        [DataMember]
        public long TransactionId
        {
            get { return _TransactionId; }
            set { _TransactionId = value; }
        }

        [DataMember]
        public string VoucherNo
        {
            get { return _VoucherNo; }
            set { _VoucherNo = value; }
        }

        [DataMember]
        public int UserId
        {
            get { return _UserId; }
            set { _UserId = value; }
        }

        [DataMember]
        public int OutletId
        {
            get { return _OutletId; }
            set { _OutletId = value; }
        }

        [DataMember]
        public int TCounterId
        {
            get { return _TCounterId; }
            set { _TCounterId = value; }
        }

        [DataMember]
        public int FCounterId
        {
            get { return _FCounterId; }
            set { _FCounterId = value; }
        }

        [DataMember]
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        [DataMember]
        public int DateInt { get; set; }

        [DataMember]
        public int TimeInt
        {
            get { return _Time; }
            set { _Time = value; }
        }

        [DataMember]
        public bool PaidToAccount
        {
            get { return _PaidToAccount; }
            set { _PaidToAccount = value; }
        }

        [DataMember]
        public int AccountId
        {
            get { return _AccountId; }
            set { _AccountId = value; }
        }

        [DataMember]
        public decimal Amount
        {
            get { return _Amount; }
            set { _Amount = value; }
        }

        [DataMember]
        public string Remarks
        {
            get { return _Remarks; }
            set { _Remarks = value; }
        }

        [DataMember]
        public bool AllowDenomination
        {
            get { return _AllowDenomination; }
            set { _AllowDenomination = value; }
        }

        [DataMember]
        public bool AllowMultiCurrency
        {
            get { return _AllowMultiCurrency; }
            set { _AllowMultiCurrency = value; }
        }

        [DataMember]
        public List<CashInOutBody> CashInOutBody
        {
            get { return _BodyData; }
            set { _BodyData = value; }
        }

        /// <summary>
        /// Holds instances of the same type, so a header can carry further CashInOut objects next
        /// to its own fields; null unless assigned.
        /// </summary>
        [DataMember]
        public List<CashInOut> CashInOutList { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public bool IsCounter { get; set; }

        [DataMember]
        public int SerialNo { get; set; }

        [DataMember]
        public bool EODDone { get; set; }

        [DataMember]
        public int BaseCurrency { get; set; }

        [DataMember]
        public string FCounterName { get; set; }

        [DataMember]
        public string TCounterName { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public bool IsFromDayIn { get; set; }
    }

    /// <summary>
    /// One currency entry of a voucher, giving the currency, its amount and its exchange rate,
    /// linked to the header through CashInOutId. Its CashDenomination list breaks the amount down
    /// by note or coin value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CashInOutBody
    {
        private long _CashInOutId;
        private int _CurrencyId;
        private decimal _Amount;
        private decimal _ExchangeRate;
        private bool _IsBaseCurrency;
        private List<CashDenomination> _CashDenomination;

        [DataMember]
        public int TransBodyId { get; set; }

        [DataMember]
        public long CashInOutId
        {
            get { return _CashInOutId; }
            set { _CashInOutId = value; }
        }

        [DataMember]
        public int CurrencyId
        {
            get { return _CurrencyId; }
            set { _CurrencyId = value; }
        }

        [DataMember]
        public string CurrencyName { get; set; }

        [DataMember]
        public string CurrencyCode { get; set; }

        [DataMember]
        public decimal Amount
        {
            get { return _Amount; }
            set { _Amount = value; }
        }

        [DataMember]
        public decimal ExchangeRate
        {
            get { return _ExchangeRate; }
            set { _ExchangeRate = value; }
        }

        [DataMember]
        public bool IsBaseCurrency
        {
            get { return _IsBaseCurrency; }
            set { _IsBaseCurrency = value; }
        }

        [DataMember]
        public bool UpdateInsert { get; set; }

        [DataMember]
        public List<CashDenomination> CashDenomination
        {
            get { return _CashDenomination; }
            set { _CashDenomination = value; }
        }
    }

    /// <summary>
    /// One denomination row. It calls OnPropertyChanged for Denomination and TotalValue, so a bound
    /// grid sees the count and the total change together.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CashDenomination : NotifyPropertyChangedBase
    {
        private int _Denomination;
        private decimal _TotalValue;

        [DataMember]
        public int SerialNo { get; set; }

        [DataMember]
        public long CashInOutId { get; set; }

        [DataMember]
        public int DenominationId { get; set; }

        [DataMember]
        public long PaymentBodyId { get; set; }

        [DataMember]
        public int CurrencyId { get; set; }

        [DataMember]
        public string DenominationCode { get; set; }

        [DataMember]
        public decimal DenominationValue { get; set; }

        [DataMember]
        public bool UpdateInsert { get; set; }

        /// <summary>
        /// The setter also recomputes TotalValue as DenominationValue times the count. Example:
        /// with DenominationValue 500, setting 3 gives 1500, setting 0 gives 0, and setting -2
        /// takes the else branch and gives 0. DenominationValue must be assigned before
        /// Denomination, because changing DenominationValue later does not recompute TotalValue.
        /// </summary>
        [DataMember]
        public int Denomination
        {
            get { return _Denomination; }
            set
            {
                _Denomination = value;
                OnPropertyChanged("Denomination");
                // Reads back through the property getter, which returns the value just stored, so
                // this test checks the new count.
                if (Denomination >= 0)
                { TotalValue = DenominationValue * Convert.ToDecimal(Denomination); }
                else
                { TotalValue = 0; }
            }
        }

        /// <summary>
        /// Also has a public setter, so a direct assignment, including one made during
        /// deserialization, replaces the product that the Denomination setter computed.
        /// </summary>
        [DataMember]
        public decimal TotalValue 
        {
            get { return _TotalValue; }
            set 
            { 
                _TotalValue = value;
                OnPropertyChanged("TotalValue");
            }
        }

        [DataMember]
        public string CurrencyCode { get; set; }

        [DataMember]
        public string CurrencyName { get; set; }

        [DataMember]
        public decimal CurrencyAmount { get; set; }
    }

    /// <summary>
    /// Wraps a list of vouchers in a single data contract; typed as IList, so any list
    /// implementation can be assigned, and it stays null until one is.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CashInOutColl
    {
        [DataMember]
        public IList<CashInOut> CashInOutDet { get; set; }
    }
    #endregion
    #endregion
}
