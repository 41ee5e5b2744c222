/*
 * Plain data holders for bill adjustment, with no logic beyond getters, setters and copy
 * constructors. BillBaseInfo keeps original, adjusted, discount and balance amounts in
 * transaction, base and local currency. BillAdjustment describes one bill row: its ids, tags,
 * dates, many currency amounts, discount and rounding settings, selection flags, and an optional
 * BillBaseInfo. AdjustBills gathers arrays of BillAdjustment rows with customer, account and
 * narration data. Adjustments, BreakUpAmount, AdjustedVouchers, Installments and UnadjustCheque
 * carry smaller records of the same kind. The two copy constructors shown field by field are the
 * only places where values move between objects inside this file.
 */
using System;
using Focus.Common.DataStructs;
using System.Runtime.Serialization;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// To Store the Different Bill Amount Details
    /// </summary>
    [Serializable]
    [DataContract]
    public class BillBaseInfo
    {
        /// <summary>
        /// Bill Amount in Transaction Curreny
        /// </summary>
        private decimal mOrginalTransactionAmount;
        /// <summary>
        /// The adjusted, discount and balance amounts in transaction currency sit beside the
        /// original amount above. Each is a plain decimal with no range check, so negative values
        /// are stored as given.
        /// </summary>
        private decimal mAdjustedTransactionAmount;
        private decimal mDiscountTransactionAmount;
        private decimal mBalanceTransactionAmount;
        /// <summary>
        /// Bill Amount in Base Currency
        /// </summary>
        private decimal mOrginalBaseAmount;
        /// <summary>
        /// The adjusted, discount and balance counterparts of the original amount in base currency;
        /// they default to zero like the rest.
        /// </summary>
        private decimal mAdjustedBaseAmount;
        private decimal mDiscountBaseAmount;
        private decimal mBalanceBaseAmount;
        /// <summary>
        /// Bill Amount in local currency
        /// </summary>
        private decimal mOrginalLocalAmount;
        /// <summary>
        /// The adjusted, discount and balance counterparts of the original amount in local
        /// currency, completing the same four-amount set for the third currency.
        /// </summary>
        private decimal mAdjustedLocalAmount;
        private decimal mDiscountLocalAmount;
        private decimal mBalanceLocalAmount;

        /// <summary>
        /// Leaves all twelve amounts at decimal zero.
        /// </summary>
        public BillBaseInfo() { }

        public BillBaseInfo(BillBaseInfo objBillBaseInfo)
        {

        }

        /// <summary>
        /// Each of the twelve DataMember properties reads and writes one backing field with no
        /// conversion. No Name is given in the attribute, so a DataContractSerializer uses the
        /// property name on the wire, and renaming a property changes the serialized form.
        /// </summary>
        [DataMember]
        public decimal AdjustedTransactionAmount { get { return mAdjustedTransactionAmount; } set { mAdjustedTransactionAmount = value; } }
        [DataMember]
        public decimal DiscountTransactionAmount { get { return mDiscountTransactionAmount; } set { mDiscountTransactionAmount = value; } }
        [DataMember]
        public decimal OrginalTransactionAmount { get { return mOrginalTransactionAmount; } set { mOrginalTransactionAmount = value; } }
        [DataMember]
        public decimal BalanceTransactionAmount { get { return mBalanceTransactionAmount; } set { mBalanceTransactionAmount = value; } }
        [DataMember]
        public decimal OrginalBaseAmount { get { return mOrginalBaseAmount; } set { mOrginalBaseAmount = value; } }
        [DataMember]
        public decimal AdjustedBaseAmount { get { return mAdjustedBaseAmount; } set { mAdjustedBaseAmount = value; } }
        [DataMember]
        public decimal DiscountBaseAmount { get { return mDiscountBaseAmount; } set { mDiscountBaseAmount = value; } }
        [DataMember]
        public decimal BalanceBaseAmount { get { return mBalanceBaseAmount; } set { mBalanceBaseAmount = value; } }
        [DataMember]
        public decimal OrginalLocalAmount { get { return mOrginalLocalAmount; } set { mOrginalLocalAmount = value; } }
        [DataMember]
        public decimal AdjustedLocalAmount { get { return mAdjustedLocalAmount; } set { mAdjustedLocalAmount = value; } }
        [DataMember]
        public decimal DiscountLocalAmount { get { return mDiscountLocalAmount; } set { mDiscountLocalAmount = value; } }
        [DataMember]
        public decimal BalanceLocalAmount { get { return mBalanceLocalAmount; } set { mBalanceLocalAmount = value; } }
    }

    /// <summary>
    /// Holds its data in public fields rather than properties, and none of them carries a
    /// DataMember attribute.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Adjustments
    {
        /// <summary>
        /// Ids for customer, currency, AR, AP and FA tags, header and body; all default to zero.
        /// </summary>
        public int iCustomerId;
        public int iCurrencyId;
        public int iARTagId;
        public int iAPTagId;
        public int iFATagId;
        public int iHeaderId;
        public int iBodyId;
        /// <summary>
        /// The due date is an int while the invoice date is a long, so moving a value from
        /// iInvoiceDate into dDueDate needs an explicit cast and can lose range.
        /// </summary>
        public int dDueDate;
        public long iInvoiceDate;
        public int iVTType;
        /// <summary>
        /// Both conversion rates are zero until set.
        /// </summary>
        public decimal mConversionRate;
        public decimal mLocalConversionRate;
        /// <summary>
        /// The strings start as empty rather than null, so a freshly built object yields empty text
        /// for them.
        /// </summary>
        public string VoucherNo = "";
        public string sNarration = "";
        /// <summary>
        /// The adjust-by choice, with its meaning set by the AdjustBy type.
        /// </summary>
        public AdjustBy iAdjustBy;
        /// <summary>
        /// The single amount for this adjustment; no currency field sits next to it, so its
        /// currency follows from iCurrencyId and the rates above.
        /// </summary>
        public decimal mAmount;

        /// <summary>
        /// Leaves every number at zero and both strings empty.
        /// </summary>
        public Adjustments() { }

        /// <summary>
        /// Copies all sixteen fields one at a time. Strings are shared by reference, which is
        /// harmless because strings are immutable. A null argument throws NullReferenceException on
        /// the first read. A field added to the class must get a matching line here or the copy
        /// keeps its default.
        /// </summary>
        public Adjustments(Adjustments objAdjustments)
        {
            this.dDueDate = objAdjustments.dDueDate;
            this.iBodyId = objAdjustments.iBodyId;
            this.iCurrencyId = objAdjustments.iCurrencyId;
            this.iCustomerId = objAdjustments.iCustomerId;
            this.iFATagId = objAdjustments.iFATagId;
            this.iARTagId = objAdjustments.iARTagId;
            this.iAPTagId = objAdjustments.iAPTagId;
            this.iHeaderId = objAdjustments.iHeaderId;
            this.iInvoiceDate = objAdjustments.iInvoiceDate;
            this.iVTType = objAdjustments.iVTType;
            this.VoucherNo = objAdjustments.VoucherNo;
            this.sNarration = objAdjustments.sNarration;
            this.mConversionRate = objAdjustments.mConversionRate;
            this.mAmount = objAdjustments.mAmount;
            this.mLocalConversionRate = objAdjustments.mLocalConversionRate;
            this.iAdjustBy = objAdjustments.iAdjustBy;
        }
    }

    /// <summary>
    /// Carries neither the Serializable nor the DataContract attribute, unlike its neighbours. Each
    /// instance holds one amount together with the AP and AR tag ids it is booked against.
    /// </summary>
    public class BreakUpAmount
    {
        public decimal mAmount;
        public int iAPTag;
        public int iARTag;
    }

    /// <summary>
    /// to store data related to adjustment
    /// </summary>
    [Serializable]
    [DataContract]
    public partial class BillAdjustment
    {
        /// <summary>
        /// Backing fields for the properties below; every property maps to exactly one of these
        /// fields with no extra logic.
        /// </summary>
        private int m_iBodyId;
        private int m_iCode;
        private int m_dDueDate;
        private int m_dDocDate;
        private int m_iMasterTypeId;
        private int m_iTag;
        private int m_iARTag;
        private int m_iAPTag;
        private int m_iPmtTerm;
        private int m_iAccount;
        private int m_iProduct;
        private int m_iCurrencyId;
        private int m_iLocalCurrencyId;
        private int m_iPayAccountId;
        /// <summary>
        /// iRef is a long; iRefType and iYearId are bytes, so they can only hold 0 to 255, and
        /// larger values need an explicit cast that drops the high bits.
        /// </summary>
        private long m_iRef;
        private byte m_iRefType;
        private byte m_iYearId;
        /// <summary>
        /// The narration, reference, bill number, account, product and tag texts start empty rather
        /// than null.
        /// </summary>
        private string m_sNarration = "";
        private string m_sReference = "";
        private string m_sBillNo = "";
        private string m_sAccount = "";
        private string m_sProduct = "";
        private string m_sTag = "";
        /// <summary>
        /// The row's flag value, typed by AdjustmentFlag.
        /// </summary>
        private AdjustmentFlag m_iFlag;
        /// <summary>
        /// The amounts come in sets named by prefix: BATD has a conversion rate and bill, base and
        /// local amounts; BAID has a conversion rate and invoice and local amounts. Each also has a
        /// local conversion rate further down.
        /// </summary>
        private decimal m_mBATDConversionRate;
        private decimal m_mBATDBillCurrency;
        private decimal m_mBATDBaseCurrency;
        private decimal m_mBAIDConversionRate;
        private decimal m_mExchangeDifference;
        private decimal m_mBAIDInvoiceCurrency;
        /// <summary>
        /// The AAID and AAdID sets each hold base, invoice and local amounts, with the local ones
        /// declared further down.
        /// </summary>
        private decimal m_mAAIDBaseCurrency;
        private decimal m_mAAIDInvoiceCurrency;
        private decimal m_mAAdIDBaseCurrency;
        private decimal m_mAAdIDInvoiceCurrency;
        /// <summary>
        /// OriginalAmount and OriginalAmountTC form a pair, as do mApplyPTOnAmt and mApplyPTOnAmtTC
        /// and the discount and previous-adjusted amounts below.
        /// </summary>
        private decimal m_OriginalAmount;
        private decimal m_OriginalAmountTC;
        private decimal m_mBATDLocalConversionRate;
        private decimal m_mBAIDLocalConversionRate;
        private decimal m_mBATDLocalCurrency;
        private decimal m_mBAIDLocalCurrency;
        private decimal m_mAAIDLocalCurrency;
        private decimal m_mAAdIDLocalCurrency;
        private decimal m_mLocalExchangeDiff;
        private decimal m_mNativeCurrency;
        private decimal m_mApplyPTOnAmt;
        private decimal m_mApplyPTOnAmtTC;
        private decimal m_mNativeExchangeRate;
        /// <summary>
        /// The discount data keeps a percentage plus a discount amount and an actual discount
        /// amount, each in three forms: plain, TC and LC.
        /// </summary>
        private decimal m_dDiscountPercentage;
        private decimal m_dDiscountAmount;
        private decimal m_dActualDiscountAmount;
        private decimal m_dDiscountAmountTC;
        private decimal m_dActualDiscountAmountTC;
        private decimal m_dDiscountAmountLC;
        private decimal m_dActualDiscountAmountLC;
        private decimal m_dPreviousAdjustedAmount;
        private decimal m_dPreviousAdjustedAmountTC;
        /// <summary>
        /// The row state flags all default to false.
        /// </summary>
        private bool bNegetiveAmount;
        private bool bCurrentRow;
        private bool bMaintainInInviceCurrency;
        private bool bSelect;
        private bool bSavedRecord;
        private bool bLockedRow;
        /// <summary>
        /// Stays null unless assigned; no constructor here creates one, so callers reading
        /// BillBaseInfo must allow for null.
        /// </summary>
        private BillBaseInfo objBillBaseInfo;

        /// <summary>
        /// The rounding settings (type, number of decimals, symbol, general round-off) and their
        /// local twins are only stored; this class does no rounding with them.
        /// </summary>
        [DataMember]
        public byte iRoundingType
        {
            set;
            get;
        }

        [DataMember]
        public byte iNoOfDecimals
        {
            set;
            get;
        }

        /// <summary>
        /// Unlike the field-backed strings, this auto-property starts as null, as does
        /// sLocalSymbol.
        /// </summary>
        [DataMember]
        public string sSymbol
        {
            set;
            get;
        }

        [DataMember]
        public decimal dGeneralRoundOff
        {
            set;
            get;
        }

        /// <summary>
        /// Local-currency twins of the four rounding settings above, copied separately in the copy
        /// constructor.
        /// </summary>
        [DataMember]
        public byte iLocalRoundingType
        {
            set;
            get;
        }

        [DataMember]
        public byte iLocalNoOfDecimals
        {
            set;
            get;
        }

        [DataMember]
        public string sLocalSymbol
        {
            set;
            get;
        }

        [DataMember]
        public decimal dLocalGeneralRoundOff
        {
            set;
            get;
        }

        /// <summary>
        /// Leaves numbers at zero, flags false, field-backed strings empty, sSymbol and
        /// sLocalSymbol null, and BillBaseInfo null.
        /// </summary>
        public BillAdjustment() { }

        /// <summary>
        /// Makes a new row from an existing one by assigning field after field. sTag, sAccount,
        /// sProduct and LockedRow are not assigned here, so in the copy they keep their defaults:
        /// empty strings and false. A null argument throws NullReferenceException at the first
        /// read.
        /// </summary>
        public BillAdjustment(BillAdjustment objBillAdjustment)
        {
            //cloning
            PaymentTerm = objBillAdjustment.PaymentTerm;
            sReference = objBillAdjustment.sReference;
            iBodyId = objBillAdjustment.iBodyId;
            iRefType = objBillAdjustment.iRefType;
            iFlag = objBillAdjustment.iFlag;
            iRef = objBillAdjustment.iRef;
            mBATDBaseCurrency = objBillAdjustment.mBATDBaseCurrency;
            mBATDConversionRate = objBillAdjustment.mBATDConversionRate;
            mBATDBillCurrency = objBillAdjustment.mBATDBillCurrency;
            mBAIDConversionRate = objBillAdjustment.mBAIDConversionRate;
            mBAIDInvoiceCurrency = objBillAdjustment.mBAIDInvoiceCurrency;
            mAAIDBaseCurrency = objBillAdjustment.mAAIDBaseCurrency;
            mAAIDInvoiceCurrency = objBillAdjustment.mAAIDInvoiceCurrency;
            mAAdIDBaseCurrency = objBillAdjustment.mAAdIDBaseCurrency;
            mAAdIDInvoiceCurrency = objBillAdjustment.mAAdIDInvoiceCurrency;
            mExchangeDifference = objBillAdjustment.mExchangeDifference;
            mNativeCurrency = objBillAdjustment.mNativeCurrency;
            dDueDate = objBillAdjustment.dDueDate;
            dDocDate = objBillAdjustment.dDocDate;
            iMasterTypeId = objBillAdjustment.iMasterTypeId;
            iTag = objBillAdjustment.iTag;
            iARTag = objBillAdjustment.iARTag;
            iAPTag = objBillAdjustment.iAPTag;
            iCode = objBillAdjustment.iCode;
            iAccount = objBillAdjustment.iAccount;
            iProduct = objBillAdjustment.iProduct;
            sNarration = objBillAdjustment.sNarration;
            iCurrencyId = objBillAdjustment.iCurrencyId;
            // Some values go through properties and others, such as bMaintainInInviceCurrency,
            // straight to the backing field; either way the stored value is the same.
            NegetiveAmount = objBillAdjustment.NegetiveAmount;
            CurrentRow = objBillAdjustment.CurrentRow;
            OriginalAmount = objBillAdjustment.OriginalAmount;
            OriginalAmountTC = objBillAdjustment.OriginalAmountTC;
            bMaintainInInviceCurrency = objBillAdjustment.MaintainInInviceCurrency;
            iLocalCurrencyId = objBillAdjustment.iLocalCurrencyId;
            mBATDLocalConversionRate = objBillAdjustment.mBATDLocalConversionRate;
            mBAIDLocalConversionRate = objBillAdjustment.mBAIDLocalConversionRate;
            mBATDLocalCurrency = objBillAdjustment.mBATDLocalCurrency;
            mBAIDLocalCurrency = objBillAdjustment.mBAIDLocalCurrency;
            mAAIDLocalCurrency = objBillAdjustment.mAAIDLocalCurrency;
            mAAdIDLocalCurrency = objBillAdjustment.mAAdIDLocalCurrency;
            mLocalExchangeDiff = objBillAdjustment.mLocalExchangeDiff;
            dDiscountPercentage = objBillAdjustment.dDiscountPercentage;
            dDiscountAmount = objBillAdjustment.dDiscountAmount;
            dActualDiscountAmount = objBillAdjustment.dActualDiscountAmount;
            dDiscountAmountLC = objBillAdjustment.dDiscountAmountLC;
            dActualDiscountAmountLC = objBillAdjustment.dActualDiscountAmountLC;
            iRoundingType = objBillAdjustment.iRoundingType;
            dGeneralRoundOff = objBillAdjustment.dGeneralRoundOff;
            sSymbol = objBillAdjustment.sSymbol;
            iNoOfDecimals = objBillAdjustment.iNoOfDecimals;
            // Assigned straight to the backing fields; the SavedRecord and Select properties read
            // the same fields.
            bSavedRecord = objBillAdjustment.bSavedRecord;
            bSelect = objBillAdjustment.bSelect;
            dActualDiscountAmountTC = objBillAdjustment.dActualDiscountAmountTC;
            dDiscountAmountTC = objBillAdjustment.dDiscountAmountTC;
            dPreviousAdjustedAmount = objBillAdjustment.dPreviousAdjustedAmount;
            dPreviousAdjustedAmountTC = objBillAdjustment.dPreviousAdjustedAmountTC;
            iPayAccountId = objBillAdjustment.iPayAccountId;
            iYearId = objBillAdjustment.iYearId;
            // Copies the reference, not the object, so both rows share one BillBaseInfo, and a
            // change to its amounts through either row shows in both.
            objBillBaseInfo = objBillAdjustment.objBillBaseInfo;
            sBillNo = objBillAdjustment.sBillNo;
            iLocalRoundingType = objBillAdjustment.iLocalRoundingType;
            dLocalGeneralRoundOff = objBillAdjustment.dLocalGeneralRoundOff;
            sLocalSymbol = objBillAdjustment.sLocalSymbol;
            iLocalNoOfDecimals = objBillAdjustment.iLocalNoOfDecimals;
            mApplyPTOnAmt = objBillAdjustment.mApplyPTOnAmt;
            mApplyPTOnAmtTC = objBillAdjustment.mApplyPTOnAmtTC;
            mNativeExchangeRate = objBillAdjustment.mNativeExchangeRate;
        }

        /// <summary>
        /// Exposes the optional BillBaseInfo reference described at its field; setting null is
        /// allowed.
        /// </summary>
        [DataMember]
        public BillBaseInfo BillBaseInfo { get { return objBillBaseInfo; } set { objBillBaseInfo = value; } }

        [DataMember]
        public int PaymentTerm { get { return m_iPmtTerm; } set { m_iPmtTerm = value; } }

        [DataMember]
        public string sReference { get { return m_sReference; } set { m_sReference = value; } }

        [DataMember]
        public int iBodyId { get { return m_iBodyId; } set { m_iBodyId = value; } }

        [DataMember]
        public byte iRefType { get { return m_iRefType; } set { m_iRefType = value; } }

        /// <summary>
        /// Stores the flag as given, with no validation against the AdjustmentFlag values.
        /// </summary>
        [DataMember]
        public AdjustmentFlag iFlag { get { return m_iFlag; } set { m_iFlag = value; } }

        [DataMember]
        public long iRef { get { return m_iRef; } set { m_iRef = value; } }

        [DataMember]
        public decimal mBATDConversionRate { get { return m_mBATDConversionRate; } set { m_mBATDConversionRate = value; } }

        [DataMember]
        public decimal mBATDBillCurrency { get { return m_mBATDBillCurrency; } set { m_mBATDBillCurrency = value; } }

        [DataMember]
        public decimal mBATDBaseCurrency { get { return m_mBATDBaseCurrency; } set { m_mBATDBaseCurrency = value; } }

        [DataMember]
        public decimal mBAIDConversionRate { get { return m_mBAIDConversionRate; } set { m_mBAIDConversionRate = value; } }

        [DataMember]
        public decimal mBAIDInvoiceCurrency { get { return m_mBAIDInvoiceCurrency; } set { m_mBAIDInvoiceCurrency = value; } }

        [DataMember]
        public decimal mAAIDBaseCurrency { get { return m_mAAIDBaseCurrency; } set { m_mAAIDBaseCurrency = value; } }

        [DataMember]
        public decimal mAAIDLocalCurrency { get { return m_mAAIDLocalCurrency; } set { m_mAAIDLocalCurrency = value; } }

        [DataMember]
        public decimal mAAIDInvoiceCurrency { get { return m_mAAIDInvoiceCurrency; } set { m_mAAIDInvoiceCurrency = value; } }

        [DataMember]
        public decimal mAAdIDBaseCurrency { get { return m_mAAdIDBaseCurrency; } set { m_mAAdIDBaseCurrency = value; } }

        [DataMember]
        public decimal mAAdIDLocalCurrency { get { return m_mAAdIDLocalCurrency; } set { m_mAAdIDLocalCurrency = value; } }

        [DataMember]
        public decimal mAAdIDInvoiceCurrency { get { return m_mAAdIDInvoiceCurrency; } set { m_mAAdIDInvoiceCurrency = value; } }

        [DataMember]
        public decimal mExchangeDifference { get { return m_mExchangeDifference; } set { m_mExchangeDifference = value; } }

        [DataMember]
        public decimal mNativeCurrency { get { return m_mNativeCurrency; } set { m_mNativeCurrency = value; } }

        [DataMember]
        public decimal mNativeExchangeRate { get { return m_mNativeExchangeRate; } set { m_mNativeExchangeRate = value; } }

        /// <summary>
        /// Both dates are ints, unlike the long iInvoiceDate in Adjustments, so values passed
        /// between the two types need a cast in that direction.
        /// </summary>
        [DataMember]
        public int dDueDate { get { return m_dDueDate; } set { m_dDueDate = value; } }

        [DataMember]
        public int dDocDate { get { return m_dDocDate; } set { m_dDocDate = value; } }

        [DataMember]
        public int iMasterTypeId { get { return m_iMasterTypeId; } set { m_iMasterTypeId = value; } }

        [DataMember]
        public int iTag { get { return m_iTag; } set { m_iTag = value; } }

        [DataMember]
        public int iARTag { get { return m_iARTag; } set { m_iARTag = value; } }

        [DataMember]
        public int iAPTag { get { return m_iAPTag; } set { m_iAPTag = value; } }

        [DataMember]
        public int iCode { get { return m_iCode; } set { m_iCode = value; } }

        [DataMember]
        public int iAccount { get { return m_iAccount; } set { m_iAccount = value; } }

        [DataMember]
        public int iProduct { get { return m_iProduct; } set { m_iProduct = value; } }

        [DataMember]
        public string sNarration { get { return m_sNarration; } set { m_sNarration = value; } }

        [DataMember]
        public string sBillNo { get { return m_sBillNo; } set { m_sBillNo = value; } }

        [DataMember]
        public string sTag { get { return m_sTag; } set { m_sTag = value; } }

        [DataMember]
        public string sAccount { get { return m_sAccount; } set { m_sAccount = value; } }

        [DataMember]
        public string sProduct { get { return m_sProduct; } set { m_sProduct = value; } }

        [DataMember]
        public int iCurrencyId { get { return m_iCurrencyId; } set { m_iCurrencyId = value; } }

        [DataMember]
        public int iLocalCurrencyId { get { return m_iLocalCurrencyId; } set { m_iLocalCurrencyId = value; } }

        [DataMember]
        public decimal dDiscountPercentage { get { return m_dDiscountPercentage; } set { m_dDiscountPercentage = value; } }

        [DataMember]
        public decimal dDiscountAmount { get { return m_dDiscountAmount; } set { m_dDiscountAmount = value; } }

        [DataMember]
        public decimal dActualDiscountAmount { get { return m_dActualDiscountAmount; } set { m_dActualDiscountAmount = value; } }

        [DataMember]
        public decimal dDiscountAmountTC { get { return m_dDiscountAmountTC; } set { m_dDiscountAmountTC = value; } }

        [DataMember]
        public decimal dDiscountAmountLC { get { return m_dDiscountAmountLC; } set { m_dDiscountAmountLC = value; } }

        [DataMember]
        public decimal dActualDiscountAmountTC { get { return m_dActualDiscountAmountTC; } set { m_dActualDiscountAmountTC = value; } }

        [DataMember]
        public decimal dActualDiscountAmountLC { get { return m_dActualDiscountAmountLC; } set { m_dActualDiscountAmountLC = value; } }

        /// <summary>
        /// The pay account id is stored alone, with no name text next to it, unlike iAccount and
        /// sAccount.
        /// </summary>
        [DataMember]
        public int iPayAccountId { get { return m_iPayAccountId; } set { m_iPayAccountId = value; } }

        /// <summary>
        /// The row flags are independent booleans; nothing in this class keeps them consistent with
        /// one another or with the amounts.
        /// </summary>
        [DataMember]
        public bool NegetiveAmount { get { return bNegetiveAmount; } set { bNegetiveAmount = value; } }

        [DataMember]
        public bool CurrentRow { get { return bCurrentRow; } set { bCurrentRow = value; } }

        [DataMember]
        public bool SavedRecord { get { return bSavedRecord; } set { bSavedRecord = value; } }

        [DataMember]
        public bool MaintainInInviceCurrency { get { return bMaintainInInviceCurrency; } set { bMaintainInInviceCurrency = value; } }

        /// <summary>
        /// LockedRow is the one flag the copy constructor leaves out, so a copied row always starts
        /// unlocked.
        /// </summary>
        [DataMember]
        public bool LockedRow { get { return bLockedRow; } set { bLockedRow = value; } }

        [DataMember]
        public decimal OriginalAmountTC { get { return m_OriginalAmountTC; } set { m_OriginalAmountTC = value; } }

        [DataMember]
        public decimal OriginalAmount { get { return m_OriginalAmount; } set { m_OriginalAmount = value; } }

        [DataMember]
        public byte iYearId { get { return m_iYearId; } set { m_iYearId = value; } }

        /// <summary>
        /// The property is named Select while its field is bSelect; DataContract serialization uses
        /// the property name.
        /// </summary>
        [DataMember]
        public bool Select { get { return bSelect; } set { bSelect = value; } }

        //local currency related properties
        [DataMember]
        public decimal mBATDLocalConversionRate { get { return m_mBATDLocalConversionRate; } set { m_mBATDLocalConversionRate = value; } }

        [DataMember]
        public decimal mBAIDLocalConversionRate { get { return m_mBAIDLocalConversionRate; } set { m_mBAIDLocalConversionRate = value; } }

        [DataMember]
        public decimal mBATDLocalCurrency { get { return m_mBATDLocalCurrency; } set { m_mBATDLocalCurrency = value; } }

        [DataMember]
        public decimal mBAIDLocalCurrency { get { return m_mBAIDLocalCurrency; } set { m_mBAIDLocalCurrency = value; } }

        [DataMember]
        public decimal mLocalExchangeDiff { get { return m_mLocalExchangeDiff; } set { m_mLocalExchangeDiff = value; } }

        /// <summary>
        /// Unlike its TC partner below, this amount carries a DataMember attribute.
        /// </summary>
        [DataMember]
        public decimal dPreviousAdjustedAmount { get { return m_dPreviousAdjustedAmount; } set { m_dPreviousAdjustedAmount = value; } }

        /// <summary>
        /// Carries no DataMember attribute, so a DataContractSerializer leaves it out, although the
        /// copy constructor still copies it.
        /// </summary>
        public decimal dPreviousAdjustedAmountTC { get { return m_dPreviousAdjustedAmountTC; } set { m_dPreviousAdjustedAmountTC = value; } }

        /// <summary>
        /// The amount, and its TC form below, on which payment terms are applied; both are stored
        /// as given.
        /// </summary>
        [DataMember]
        public decimal mApplyPTOnAmt { get { return m_mApplyPTOnAmt; } set { m_mApplyPTOnAmt = value; } }

        [DataMember]
        public decimal mApplyPTOnAmtTC { get { return m_mApplyPTOnAmtTC; } set { m_mApplyPTOnAmtTC = value; } }

    }

    /// <summary>
    /// One adjusted voucher record: voucher number, header id and reference, with amount, adjusted
    /// amount and exchange difference. The voucher number starts empty rather than null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AdjustedVouchers
    {
        private string m_strVoucherNo = "";
        private decimal m_ExchangeDiff;
        private decimal m_AdjustedAmount;
        private decimal m_Amount;
        private int m_iHeaderId;
        private long m_iRef;

        [DataMember]
        public decimal ExchangeDiff { get { return m_ExchangeDiff; } set { m_ExchangeDiff = value; } }
        [DataMember]
        public decimal AdjustedAmount { get { return m_AdjustedAmount; } set { m_AdjustedAmount = value; } }
        [DataMember]
        public decimal Amount { get { return m_Amount; } set { m_Amount = value; } }
        [DataMember]
        public string VoucherNo { get { return m_strVoucherNo; } set { m_strVoucherNo = value; } }
        [DataMember]
        public int HeaderId { get { return m_iHeaderId; } set { m_iHeaderId = value; } }
        [DataMember]
        public long iRef { get { return m_iRef; } set { m_iRef = value; } }
    }

    /// <summary>
    /// Pairs a reference with an AAID base-currency amount, using the same property names and types
    /// as BillAdjustment, so values can be copied across by matching name.
    /// </summary>
    public class Installments
    {
        private long m_iRef;
        private decimal m_mAAIDBaseCurrency;
        [DataMember]
        public long iRef { get { return m_iRef; } set { m_iRef = value; } }
        [DataMember]
        public decimal mAAIDBaseCurrency { get { return m_mAAIDBaseCurrency; } set { m_mAAIDBaseCurrency = value; } }
    }

    /// <summary>
    /// to Unadjust the Cheque. Its Data Structure
    /// </summary>
    [Serializable]
    [DataContract]
    public class UnadjustCheque
    {
        /// <summary>
        /// Here the voucher and cheque strings have no initializer, so they are null until set,
        /// unlike the empty-string defaults elsewhere in this file.
        /// </summary>
        private Date m_Date;
        private string m_strVoucherNo;
        private string m_strChequeNo;

        /// <summary>
        /// The cheque date, typed by Date from the common data structures.
        /// </summary>
        [DataMember]
        public Date Date { get { return m_Date; } set { m_Date = value; } }
        [DataMember]
        public string VoucherNo { get { return m_strVoucherNo; } set { m_strVoucherNo = value; } }
        [DataMember]
        public string ChequeNo { get { return m_strChequeNo; } set { m_strChequeNo = value; } }
        /// <summary>
        /// Auto-property; it defaults to zero.
        /// </summary>
        [DataMember]
        public int BodyId { get; set; }
    }

    /// <summary>
    /// to Adjust bills. Its Data Structure
    /// </summary>
    [DataContract]
    public class AdjustBills
    {
        /// <summary>
        /// The first of two BillAdjustment arrays; both are null until assigned, so code walking
        /// them must check for null before reading Length.
        /// </summary>
        [DataMember]
        public BillAdjustment[] arrBreakupByTag
        {
            set;
            get;
        }

        /// <summary>
        /// The second BillAdjustment array. Its elements are separate rows, and rows built with the
        /// copy constructor may share a BillBaseInfo.
        /// </summary>
        [DataMember]
        public BillAdjustment[] arrAdjustedReferences
        {
            set;
            get;
        }

        /// <summary>
        /// The customer is held three ways: as an id, as Customer text and as CustomerName text.
        /// Nothing here keeps the three in step.
        /// </summary>
        [DataMember]
        public int CustomerId
        {
            set;
            get;
        }

        /// <summary>
        /// A plain boolean that defaults to false; nothing in this class checks it against the
        /// signs of the row amounts.
        /// </summary>
        [DataMember]
        public bool PositiveAmount
        {
            set;
            get;
        }

        /// <summary>
        /// The account type, with its values set by AccountTypes.
        /// </summary>
        [DataMember]
        public AccountTypes AccountType
        {
            set;
            get;
        }

        /// <summary>
        /// A single FA tag id for the whole request; rows carry their own AR and AP tags.
        /// </summary>
        [DataMember]
        public int FATagId
        {
            set;
            get;
        }

        [DataMember]
        public string Narration
        {
            set;
            get;
        }

        [DataMember]
        public string Customer
        {
            get;
            set;
        }

        [DataMember]
        public string CustomerName
        {
            get;
            set;
        }

        /// <summary>
        /// Nested details object; null until set.
        /// </summary>
        [DataMember]
        public AdjustmentDetails objAdjustmentDetails
        {
            get;
            set;
        }
    }
}
