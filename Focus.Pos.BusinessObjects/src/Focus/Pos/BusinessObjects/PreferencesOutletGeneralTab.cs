/*
 * Holds one outlet's general point-of-sale settings as a flat, serializable object that carries
 * them between layers and into bound views. Every public property is a DataMember, so
 * DataContractSerializer writes and reads each one under its own property name, while the private
 * fields are not serialized by that serializer. Most setters only store the value. PrefKey,
 * PrefValue, RStartTime, AdvanceIsMandatMemberTypeId, AdvanceIsMandatoryText, EODReportId and
 * DefaultScreenForCashier also call OnPropertyChanged, so only those seven notify bound views. No
 * property validates, converts or derives another, so related values such as RStartTime and
 * RStartTimeInt must be kept consistent by whoever fills them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

using Focus.Common;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.RD.DataStructs;
using Focus.MRP.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;


namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// With [DataContract] present, DataContractSerializer uses an opt-in model: it serializes only
    /// DataMember members and ignores the field-based rules of [Serializable]. A formatter that
    /// honours [Serializable] would instead copy every field, including the hidden backing fields
    /// of the auto-properties. No DataMember sets a Name, so renaming any property changes its wire
    /// name, and data written under the old name will no longer round-trip into it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesOutletGeneralTab : NotifyPropertyChangedBase
    {
        #region Fileds
        /// <summary>
        /// These fields back the explicitly written properties below; the auto-properties keep
        /// their own hidden storage. Until a setter runs, numeric and Boolean fields hold 0 or
        /// false and string fields hold null. Code that reads a setting before it is loaded sees
        /// those defaults, not a configured value.
        /// </summary>
        private string _prefkey;
        private string _prefvalue;
        /// <summary>
        /// Both times are kept as strings with no parsing or format check. The integer forms
        /// RStartTimeInt and REndTimeInt are separate auto-properties, not computed from these.
        /// </summary>
        private string _RStartTime;
        private string _REndTime;
        private Int32 _RtrnAlwdWithInDys;
        private Boolean _AllowDenForPaymnt;
        private Boolean _ApprovalCodeForCreditCard;
        private Boolean _ApprovalCcodeForDebitCard;
        private string _AllowdPaymntMethds;
        private string _DefaultPaymentMethod;
        private Boolean _CreditNote;
        private Boolean _Coupon;
        private Boolean _Cheque;
        private Boolean _CreditCard;
        private Boolean _DebitCard;
        private Boolean _Cash;
        private string _AmtRoundOff;
        private string _PaymntMetForTendr;
        private string _HomeDelvryAlwd;
        private string _PaymntOnDelvryAlwd;
        /// <summary>
        /// The maximum and minimum bill values are stored independently. Nothing here checks that
        /// the minimum is at most the maximum or rejects negative numbers, so a pair such as 100
        /// and 500 is accepted as readily as 500 and 100.
        /// </summary>
        private Int32 _MaxValOfBil;
        private Int32 _MinValOfBil;
        private Boolean _AdvanceIsMandatory;
        private string _PreorderPayMethods;
        private string _AdvanceIsMandatoryText;
        private Boolean _PtsRedemptionShldBeAllwdOnPreOrder;
        
        private Boolean _AllowEditPreOrder;
        private Boolean _AllowCancelPreOrder;
        
        private Boolean _CollAllwdAtDiffrntOutlet;
        private Boolean _EnableMessageBroadcasting;
        private Int32 _BrdCastNewMsgTime;

        /// <summary>
        /// This short is stored as given, with no range check. Any value from -32768 to 32767
        /// round-trips unchanged.
        /// </summary>
        private short _EODAppliesTo;
        private Boolean _AllowEODToBeAborted;
        private Boolean _PostEODIfAmountTallied;
        private Boolean _allowInvCheckAtEOD;
        private Boolean _updateBBQInvManually;

        private Boolean _DeliveryChrgsAppl;
        private Boolean _AllowMultipleCurrencies;

        private Boolean _CheckNegStock;

        /// <summary>
        /// The short flag and the Boolean CheckNegStock above are separate settings. Setting one
        /// does not change the other.
        /// </summary>
        private short _CheckNegStockFlag;

        private Boolean _allowCardWiseBreakUpInEOD;
        private int _EODReportId;
        private Boolean _ApplyCollDateSchemes;
        private Int32 _outletId;
        private Boolean _ApplyCollDatePrices;
        private string _AdvanceIsMandatMemberTypeId;
        
        private Int32 _DefaultScreenForCashier;

        private bool _EnableNetRoundOff;
        /// <summary>
        /// The round-off value and mode are stored only. No rounding is performed in this class,
        /// and NetRoundOffMode, being a byte, accepts 0 to 255.
        /// </summary>
        private decimal _NetRoundOffValue;
        private byte _NetRoundOffMode;

        private string _bMemberSelectionMandatoryRMS;

        /// <summary>
        /// A new instance built through a constructor starts with an empty list, so
        /// PaymentRoundOffs is non-null until something assigns null. DataContractSerializer
        /// creates objects without running field initializers, so a deserialized instance gets this
        /// list only from the payload. If the member is absent there, the list is null.
        /// </summary>
        List<PaymentRoundOff> paymentRoundOffs = new List<PaymentRoundOff>();

        #endregion

        #region Properties

        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// unchanged, because it does not compare the old and new values. The string passed to
        /// OnPropertyChanged must match the property name exactly for bindings to refresh.
        /// </summary>
        [DataMember] 
        public String PrefKey
        {
            get { return _prefkey; }
            set { _prefkey = value;  OnPropertyChanged("PrefKey"); }
        }

        /// <summary>
        /// Like PrefKey, this setter notifies on every assignment. It stores the string as given,
        /// including null.
        /// </summary>
        [DataMember] 
        public String PrefValue
        {
            get { return _prefvalue; }
            set { _prefvalue = value; OnPropertyChanged("PrefValue"); }
        }

        /// <summary>
        /// This setter notifies, but RStartTimeInt is not updated from it. Assigning "10:30" here
        /// leaves RStartTimeInt at whatever it held before.
        /// </summary>
        [DataMember] 
        public string RStartTime
        {
            get { return _RStartTime; }
            set {_RStartTime= value; OnPropertyChanged("RStartTime"); }
        }

        /// <summary>
        /// These integer times are plain auto-properties with no notification and no link to the
        /// string times. Code that uses both forms must set both.
        /// </summary>
        [DataMember]
        public Int32 RStartTimeInt { get; set; }
        [DataMember]
        public Int32 REndTimeInt { get; set; }

        /// <summary>
        /// Unlike RStartTime, this setter raises no change notification. A view bound to both times
        /// refreshes the start time on assignment but not the end time.
        /// </summary>
        [DataMember] 
        public string REndTime
        {
            get { return _REndTime; }
            set { _REndTime = value; }
        }

        /// <summary>
        /// The day count is an int with no lower bound, so 0 or a negative value is stored as is.
        /// ExchangeAllowedWithInDays below is a separate limit and is not derived from this one.
        /// </summary>
        [DataMember] 
        public int RtrnAlwdWithInDys
        {
            get { return _RtrnAlwdWithInDys; }
            set{_RtrnAlwdWithInDys=value;}
        }

        [DataMember]
        public Int32 ExchangeAllowedWithInDays { get; set; }

        /// <summary>
        /// Plain Boolean with no notification. Binding to it reads the value once but does not pick
        /// up later assignments made in code.
        /// </summary>
        [DataMember] 
        public Boolean AllowDenForPaymnt
        {
            get { return _AllowDenForPaymnt; }
            set { _AllowDenForPaymnt = value; }
        }
        [DataMember] 
        public Boolean ApprovalCodeForCreditCard
        {
            get { return _ApprovalCodeForCreditCard; }
            set { _ApprovalCodeForCreditCard = value; }
        }
        /// <summary>
        /// The property name and its backing field name differ, so a text search for the property's
        /// field must look for the field's own spelling. Renaming either one affects only the C#
        /// member, not the other.
        /// </summary>
        [DataMember] 
        public Boolean ApprovalCodeForDebitCard
        {
            get { return _ApprovalCcodeForDebitCard; }
            set { _ApprovalCcodeForDebitCard = value; }
        }

        /// <summary>
        /// Auto-property kept apart from the credit and debit card approval flags above. It
        /// defaults to false.
        /// </summary>
        [DataMember]
        public Boolean ApprovalCodeForEPayment { get; set; }

        [DataMember]
        public Boolean RestrictPartialRedemptionOfCreditNote { get; set; }

        /// <summary>
        /// The allowed methods and the default method are both free strings. Nothing here checks
        /// that the default appears among the allowed ones.
        /// </summary>
        [DataMember] 
        public string AllowdPaymntMethds
        {
            get { return _AllowdPaymntMethds; }
            set { _AllowdPaymntMethds = value; }
        }

        [DataMember]
        public string DefaultPaymentMethod
        {
            get { return _DefaultPaymentMethod; }
            set { _DefaultPaymentMethod = value; }
        }
        

        

        /// <summary>
        /// The round-off setting is held as a string rather than a number, so no arithmetic or
        /// range check happens here.
        /// </summary>
        [DataMember]
        public string AmtRoundOff
        {
           get { return _AmtRoundOff; }
            set {_AmtRoundOff=value; }
        }
        /// <summary>
        /// Like the other string settings, it stores whatever text is assigned, including null or
        /// empty.
        /// </summary>
        [DataMember]
        public string PaymntMetForTendr
        {
           get { return _PaymntMetForTendr; }
            set {_PaymntMetForTendr=value; }
        }
        [DataMember]
        public string HomeDelvryAlwd
        {
           get { return _HomeDelvryAlwd; }
            set { _HomeDelvryAlwd = value; }
        }
        [DataMember]
        public string PaymntOnDelvryAlwd
        {
           get { return _PaymntOnDelvryAlwd; }
            set { _PaymntOnDelvryAlwd = value; }
        }
        [DataMember]
        public Int32 MaxValOfBil
        {
           get { return _MaxValOfBil; }
            set {_MaxValOfBil=value; }
        }
        [DataMember]
        public Int32 MinValOfBil
        {
           get { return _MinValOfBil; }
            set{_MinValOfBil=value;}
        }

        /// <summary>
        /// These per-method Booleans are independent of the AllowdPaymntMethds string. Nothing
        /// keeps the two representations in agreement.
        /// </summary>
        [DataMember]
        public bool CreditNote
        {
            get { return _CreditNote; }
            set { _CreditNote = value; }
        }

        [DataMember]
        public bool Coupon
        {
            get { return _Coupon; }
            set { _Coupon = value; }
        }

        [DataMember]
        public bool Cheque
        {
            get { return _Cheque; }
            set { _Cheque = value; }
        }

        [DataMember]
        public bool CreditCard
        {
            get { return _CreditCard; }
            set { _CreditCard = value; }
        }

        [DataMember]
        public bool DebitCard
        {
            get { return _DebitCard; }
            set { _DebitCard = value; }
        }
        [DataMember]
        public bool Cash
        {
            get { return _Cash; }
            set { _Cash = value; }
        }

        /// <summary>
        /// AdvanceIsMandatory, AdvanceIsMandatForAll, the member-type id string and its array, and
        /// AdvanceIsMandatoryPercentage are each stored separately. None is derived from or checked
        /// against the others.
        /// </summary>
        [DataMember]
        public bool AdvanceIsMandatory
        {
            get { return _AdvanceIsMandatory; }
            set { _AdvanceIsMandatory = value; }
        }

        [DataMember]
        public bool AdvanceIsMandatForAll { get; set; }

        /// <summary>
        /// This setter notifies on every assignment. The array form AdvanceIsMandatMemTypeArray is
        /// not split from this string automatically.
        /// </summary>
        [DataMember]
        public string AdvanceIsMandatMemberTypeId
        {
            get { return _AdvanceIsMandatMemberTypeId; }
            set { _AdvanceIsMandatMemberTypeId = value; OnPropertyChanged("AdvanceIsMandatMemberTypeId"); }
        }
            
        /// <summary>
        /// The array is null until assigned. Assigning a new id string does not rebuild it.
        /// </summary>
        [DataMember]
        public string[] AdvanceIsMandatMemTypeArray { get; set; }

        
        /// <summary>
        /// Free text with no validation, parallel to AllowdPaymntMethds but not tied to it.
        /// </summary>
        [DataMember]
        public string PreorderPayMethods
        {
            get { return _PreorderPayMethods; }
            set { _PreorderPayMethods= value; }
        }
        
        /// <summary>
        /// This setter notifies on every assignment and stores the text unchanged. It is not built
        /// from AdvanceIsMandatory or the member-type settings.
        /// </summary>
        [DataMember]
        public string AdvanceIsMandatoryText
        {
            get { return _AdvanceIsMandatoryText; }
            set { _AdvanceIsMandatoryText = value; OnPropertyChanged("AdvanceIsMandatoryText"); }
        }

        

        /// <summary>
        /// The pre-order flags that follow are plain Booleans without notification, defaulting to
        /// false.
        /// </summary>
        [DataMember]
        public bool PtsRedemptionShldBeAllwdOnPreOrder
        {
            get { return _PtsRedemptionShldBeAllwdOnPreOrder; }
            set { _PtsRedemptionShldBeAllwdOnPreOrder = value; }
        }
        

        [DataMember]
        public bool AllowEditPreOrder
        {
            get { return _AllowEditPreOrder; }
            set { _AllowEditPreOrder = value; }
        }

        [DataMember]
        public bool AllowCancelPreOrder
        {
            get { return _AllowCancelPreOrder; }
            set { _AllowCancelPreOrder = value; }
        }
        /// <summary>
        /// Plain flag, stored independently of ApplyCollDatePrices and ApplyCollDateSchemes further
        /// down.
        /// </summary>
        [DataMember]
        public Boolean CollAllwdAtDiffrntOutlet
        {
            get { return _CollAllwdAtDiffrntOutlet; }
            set { _CollAllwdAtDiffrntOutlet = value; }
        }

        /// <summary>
        /// The broadcast time is an int stored without a range check. It is kept whether or not
        /// EnableMessageBroadcasting is true.
        /// </summary>
        [DataMember]
        public Int32 BrdCastNewMsgTime
        {
            get { return _BrdCastNewMsgTime; }
            set { _BrdCastNewMsgTime = value; }
        }
        [DataMember]
        public Boolean EnableMessageBroadcasting
        {
            get { return _EnableMessageBroadcasting; }
            set { _EnableMessageBroadcasting = value; }
        }
       
        /// <summary>
        /// The short is stored as given. Its values are not checked against any list in this class.
        /// </summary>
        [DataMember]
        public short EODAppliesTo
        {
            get { return _EODAppliesTo; }
            set { _EODAppliesTo = value; }
        }

        [DataMember]
        public Boolean AllowEODToBeAborted
        {
            get { return _AllowEODToBeAborted; }
            set { _AllowEODToBeAborted = value; }
        }

        /// <summary>
        /// DontShowEODSummaryScreen and ShowDayEndSummaryScreenBefore are independent
        /// auto-properties. Both may be true at once, because nothing here forbids the combination.
        /// </summary>
        [DataMember]
        public bool DontShowEODSummaryScreen { get; set; }

        [DataMember]
        public bool ShowDayEndSummaryScreenBefore { get; set; }

        [DataMember]
        public Boolean PostEODIfAmountTallied
        {
            get { return _PostEODIfAmountTallied; }
            set { _PostEODIfAmountTallied = value; }
        }

        /// <summary>
        /// The backing field name starts in lower case while the property does not. Only the
        /// property name appears on the wire.
        /// </summary>
        [DataMember]
        public Boolean AllowInvCheckAtEOD
        {
            get { return _allowInvCheckAtEOD; }
            set { _allowInvCheckAtEOD = value; }
        }
        [DataMember]
        public Boolean UpdateBBQInvManually
        {
            get { return _updateBBQInvManually; }
            set { _updateBBQInvManually = value; }
        }

        /// <summary>
        /// The getter hands out the stored list itself, so a caller that adds or removes entries
        /// changes this object's state directly. The setter replaces the list outright and accepts
        /// null, after which the getter returns null.
        /// </summary>
        [DataMember]
        public List<PaymentRoundOff> PaymentRoundOffs
        {
            get { return paymentRoundOffs; }
            set { paymentRoundOffs = value; }
        }
        

        [DataMember]
        public Boolean DeliveryChrgsAppl
        {
            get { return _DeliveryChrgsAppl; }
            set { _DeliveryChrgsAppl = value; }
        }

        [DataMember]
        public Boolean AllowMultipleCurrencies
        {
            get { return _AllowMultipleCurrencies; }
            set { _AllowMultipleCurrencies = value; }
        }

        /// <summary>
        /// This Boolean and CheckNegStockFlag below are two separate members with no code linking
        /// them.
        /// </summary>
        [DataMember]
        public Boolean CheckNegStock
        {
            get { return _CheckNegStock; }
            set { _CheckNegStock = value; }
        }

        [DataMember]
        public short CheckNegStockFlag
        {
            get { return _CheckNegStockFlag; }
            set { _CheckNegStockFlag = value; }
        }

        [DataMember]
        public Boolean AllowCardWiseBreakUpInEOD
        {
            get { return _allowCardWiseBreakUpInEOD; }
            set { _allowCardWiseBreakUpInEOD = value; }
        }

        /// <summary>
        /// OutletId defaults to 0 until set. It is an int, unlike OutletIdToCopy further down,
        /// which is a string.
        /// </summary>
        [DataMember]
        public Int32 OutletId
        {
            get { return _outletId; }
            set { _outletId = value; }
        }

        /// <summary>
        /// The prices flag and the schemes flag below are set separately. Either may be true
        /// without the other.
        /// </summary>
        [DataMember]
        public Boolean ApplyCollDatePrices
        {
            get { return _ApplyCollDatePrices; }
            set { _ApplyCollDatePrices = value; }
        }

        [DataMember]
        public Boolean ApplyCollDateSchemes
        {
            get { return _ApplyCollDateSchemes; }
            set { _ApplyCollDateSchemes = value; }
        }

        [DataMember]
        public bool SearchByJobNumber { get; set; }

        [DataMember]
        public bool SelectWaiterWhileRaisingKOT { get; set; }

        [DataMember]
        public bool AnimatePreOrderHeaderLabel { get; set; }

        [DataMember]
        public bool AllowPrintingOfCancelledPreOrder { get; set; }

        [DataMember]
        public bool ReturnRemaksForPreOrderCancellation { get; set; }

        [DataMember]
        public bool DisplayloggedinOutlet { get; set; }

        [DataMember]
        public bool DoNotAllowRaisedKOTInOtherOutlet { get; set; }

        [DataMember]
        public bool DoNotAllowPreOrderACInPreOrderSettlement { get; set; }

        [DataMember]
        public bool PrintQuantityNegInSaleReturn { get; set; }

        [DataMember]
        public bool PrintExceptReturnItems { get; set; }

        [DataMember]
        public bool AllowExchgWithNegBillAmt { get; set; }

        [DataMember]
        public bool RestrictRefundForGoodsExchge { get; set; }

        [DataMember]
        public bool DoNotAlowBillAmtToBePostveForExchngeOrSpoilageTran { get; set; }

        /// <summary>
        /// Despite sitting among Boolean settings, this one is a byte. It can carry values 0 to 255
        /// rather than just true or false.
        /// </summary>
        [DataMember]
        public byte DoNotAlowSchemesOnExchngeOrSpoilageTran { get; set; }

        [DataMember]
        public bool ReasonForReturnMandatory { get; set; }

        /// <summary>
        /// Free string, unrelated in code to AllowdPaymntMethds or the per-method Booleans.
        /// </summary>
        [DataMember]
        public string NotAllowedPaymentMethod { get; set; }

        [DataMember]
        public int SpoiledGoodsTag { get; set; }

        [DataMember]
        public bool DonotconsiderCardCharges { get; set; }

        [DataMember]
        public bool AllowDiscountForExchangeTransaction { get; set; }

        /// <summary>
        /// These three refund-policy round-off members mirror EnableNetRoundOff, NetRoundOffValue
        /// and NetRoundOffMode but are stored separately. The mode here is an int while the other
        /// is a byte.
        /// </summary>
        [DataMember]
        public bool EnableNetRoundOffRefundPolicy { get; set; }

        [DataMember]
        public decimal NetRoundOffValueRefundPolicy { get; set; }

        [DataMember]
        public int NetRoundOffModeRefundPolicy { get; set; }

        [DataMember]
        public bool RestrictAddNewProdWhileEditTran { get; set; }

        /// <summary>
        /// The file path is a plain string and is kept even when GenerateOutletTotSalesAtEODToFile
        /// is false. No path check happens here.
        /// </summary>
        [DataMember]
        public bool GenerateOutletTotSalesAtEODToFile { get; set; }
        [DataMember]
        public string OutletTotSalesAtEODFilePath { get; set; }
        
        [DataMember]
        public bool RestrictEditingPrevDateTran { get; set; }

        /// <summary>
        /// The list is null until assigned. EODReportId is not validated against its entries.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> EODReportTypesList { get; set; }

        /// <summary>
        /// This setter notifies on every assignment. It stores any int, including one that matches
        /// no entry in EODReportTypesList.
        /// </summary>
        [DataMember] 
        public int EODReportId
        {
            get { return _EODReportId; }
            set { _EODReportId = value; OnPropertyChanged("EODReportId"); }
        }
        [DataMember]
        public Boolean ApplyRateBasedOnQty { get; set; }

        [DataMember]
        public Boolean CheckMemberTyeExpiryDate { get; set; }

        [DataMember]
        public Boolean ExcludeSchemeDiscountsMaximumDiscountAllowed { get; set; }

        [DataMember]
        public Boolean DonNotCheckMAXCashDrawerAmount { get; set; }

        [DataMember]
        public Boolean AskForConfirmationBeforePrinting { get; set; }

        [DataMember]
        public Boolean AllowVoidItemAfterBillPrint { get; set; }

        [DataMember]
        public Boolean AllowComplimentaryAfterBillPrint { get; set; }

        [DataMember]
        public Boolean AllowItemsAddAfterBillPrint { get; set; }

        [DataMember]
        public Boolean AllowTableTransferAfterBillPrint { get; set; }

        [DataMember]
        public Boolean AllowSplitAfterBillPrint { get; set; }

        [DataMember]
        public bool EnableKitchenDisplaySystem { get; set; }

        [DataMember]
        public int DefaultKDSId { get; set; }
        [DataMember]
        public bool AllowKDSPrinterSelectionWhileOrdering { get; set; }

        /// <summary>
        /// An sbyte rather than a bool, so it holds -128 to 127. This lets it carry more than two
        /// states.
        /// </summary>
        [DataMember]
        public sbyte WarnIfRateIsZero { get; set; }
        
        [DataMember]
        public bool AllowEditHomeDeliveryTrans { get; set; }

        [DataMember]
        public bool IfRateIsZeroAtSettlement { get; set; }

        [DataMember]
        public bool RestrictEODPendingHomeDelivery { get; set; }

        [DataMember]
        public bool DeliveryTimeMandatory { get; set; }

        [DataMember]
        public bool DeliveryTimeInterval { get; set; }

        [DataMember]
        public bool AllowDirectBillSettForTakeAway { get; set; }

        /// <summary>
        /// AllowManualInputRate and AllowManualInputIfRateZero are independent flags. Neither
        /// implies the other in this class.
        /// </summary>
        [DataMember]
        public bool AllowManualInputRate { get; set; }

        [DataMember]
        public Boolean AllowManualInputIfRateZero { get; set; }

        [DataMember]
        public bool AllowPartialKitchenOrderPrint { get; set; }

        /// <summary>
        /// OrderTypeForPartialPrinting and ConfirmationRequiredForPrinting are free strings with no
        /// parsing here.
        /// </summary>
        [DataMember]
        public string OrderTypeForPartialPrinting { get; set; }

        [DataMember]
        public string ConfirmationRequiredForPrinting { get; set; }

        [DataMember]
        public bool AllowVoidItemPrint { get; set; }

        [DataMember]
        public bool ShowBillEODInReprint { get; set; }

        [DataMember]
        public bool PrefillPaymentDetails { get; set; }

        /// <summary>
        /// The read-only pre-fill flag, its display text and its id string are stored separately.
        /// The text is not looked up from the id.
        /// </summary>
        [DataMember]
        public bool PreFillPaymentTypeInReadOnlyMode { get; set; }

        [DataMember]
        public string PreFillPaymentTypeTextInReadOnlyMode { get; set; }

        [DataMember]
        public string PreFillPaymentTypeIdInReadOnlyMode { get; set; }

        /// <summary>
        /// DonotPreFillPaymentType and PreFillPaymentTypeInReadOnlyMode may both be true, because
        /// nothing here enforces exclusivity.
        /// </summary>
        [DataMember]
        public bool DonotPreFillPaymentType { get; set; }

        [DataMember]
        public string DonotPreFillPaymentTypeId { get; set; }

        [DataMember]
        public string DonotPreFillPaymentTypeName { get; set; }

        [DataMember]
        public bool DontAllowUserOnDeffMach { get; set; }

        [DataMember]
        public bool EODCaptureWastage { get; set; }

        [DataMember]
        public bool RestrictEODOpenBills { get; set; }

        [DataMember]
        public bool ManagersWillHaveDayIn { get; set; }

        [DataMember]
        public bool DontAllowLoginIfDayInDoneManager { get; set; }

        [DataMember]
        public bool DoNotShowDayEndPromptMessage { get; set; }

        [DataMember]
        public bool DayEndIsMandatory { get; set; }

        [DataMember]
        public bool DayEndIsMandatoryForDayIn { get; set; }

        /// <summary>
        /// The from and to values are plain ints. Nothing checks that from is not after to, or what
        /// range they fall in.
        /// </summary>
        [DataMember]
        public int DayEndIsMandatoryForDayInFromTime { get; set; }

        [DataMember]
        public int DayEndIsMandatoryForDayInToTime { get; set; }

        [DataMember]
        public bool SelectCounterToPostForAllDevice { get; set; }

        /// <summary>
        /// The selected counter is kept even when SelectCounterToPostForAllDevice is false. It
        /// defaults to 0.
        /// </summary>
        [DataMember]
        public int SelectedCounterToPostForAllDevice { get; set; }

        [DataMember]
        public bool DayEndEMailEnable { get; set; }
        /// <summary>
        /// The e-mail string and DayEndEMailList are separate. The collection is null until
        /// assigned and is not parsed from the string.
        /// </summary>
        [DataMember]
        public string DayEndUsersEMail { get; set; }

        /// <summary>
        /// ObservableCollection raises collection-change events when items are added or removed.
        /// Replacing the whole collection through this setter raises no notification.
        /// </summary>
        [DataMember]
        public ObservableCollection<IdNamePair> DayEndEMailList { get; set; }
        
        /// <summary>
        /// A byte, so 0 to 255, stored with no check against any list of posting types.
        /// </summary>
        [DataMember]
        public byte TypeOfPosting { get; set; }




        [DataMember]
        public bool ManagerAppForBillPrint { get; set; }

        [DataMember]
        public bool LogoutForTransaction { get; set; }

        [DataMember]
        public bool DiscountRemarksMandaory { get; set; }

        [DataMember]
        public bool FoodCourtOrderSelectionAtBillSettlement { get; set; }

        [DataMember]
        public bool AskCustomerNameForFoodCourtOrder { get; set; }
        [DataMember]
        public string TokenNumberIsLabel { get; set; }
        [DataMember]
        public bool SettleUsingTokenNumber { get; set; }

        /// <summary>
        /// The four order-type price variables and the service-charge variable are independent
        /// ints, each 0 until set.
        /// </summary>
        [DataMember]
        public int TakeAwayPriceVariable { get; set; }

        [DataMember]
        public int DineInPriceVariable { get; set; }

        [DataMember]
        public int HomeDeliveryPriceVariable { get; set; }

        [DataMember]
        public int FoodCourtPriceVariable { get; set; }

        [DataMember]
        public int DynamicSetServiceChargeVariable { get; set; }
        
        /// <summary>
        /// This setter notifies on every assignment and accepts any int, including values that
        /// match no screen.
        /// </summary>
        [DataMember]
        public int DefaultScreenForCashier
        {
            get { return _DefaultScreenForCashier; }
            set { _DefaultScreenForCashier = value; OnPropertyChanged("DefaultScreenForCashier"); }
        }

        [DataMember]
        public bool AllowSectionOnOpenOrder { get; set; }

        [DataMember]
        public bool AutoSelectPax { get; set; }

        [DataMember]
        public bool ShowModifiersAlphabetically { get; set; }

        [DataMember]
        public bool AllowEditingOfModifiers { get; set; }

        [DataMember]
        public bool AlwaysShowOrderTypeForDineIn { get; set; }

        /// <summary>
        /// EnableNetRoundOff, NetRoundOffValue and NetRoundOffMode are stored separately. Value and
        /// mode keep their contents even when the flag is false.
        /// </summary>
        [DataMember]
        public bool EnableNetRoundOff
        {
            get { return _EnableNetRoundOff; }
            set { _EnableNetRoundOff = value; }
        }

        [DataMember]
        public decimal NetRoundOffValue
        {
            get { return _NetRoundOffValue; }
            set { _NetRoundOffValue = value; }
        }

        [DataMember]
        public byte NetRoundOffMode
        {
            get { return _NetRoundOffMode; }
            set { _NetRoundOffMode = value; }
        }

        /// <summary>
        /// The property name and its backing field name differ. The value is a string rather than a
        /// Boolean, so no true or false parsing happens here.
        /// </summary>
        [DataMember]
        public string MemberSelectionMandatoryRMS
        {
            get { return _bMemberSelectionMandatoryRMS; }
            set { _bMemberSelectionMandatoryRMS = value; }
        }
        
        [DataMember]
        public bool DisablePrintingItemKOTPrintBill { get; set; }

        [DataMember]
        public bool DisableProductionProcessOrderType { get; set; }

        /// <summary>
        /// The order-type id string is kept independently of its Boolean switch
        /// DisableProductionProcessOrderType.
        /// </summary>
        [DataMember]
        public string DisableProductionProcessOrderTypeId { get; set; }

        [DataMember]
        public bool DoNotShowExtraFieldPopupIfInfoFilled { get; set; }

        [DataMember]
        public bool DisableOrderTypeSelectionBeforeBilling { get; set; }

        [DataMember]
        public bool PostProductionProcessAtDayEnd { get; set; }

        [DataMember]
        public bool ShowPostProductionProcessAtDayEnd { get; set; }

        /// <summary>
        /// Serialized alongside the preferences as a plain flag. Nothing in this class sets it.
        /// </summary>
        [DataMember]
        public bool DayEndDone { get; set; }

        [DataMember]
        public decimal AdvanceIsMandatoryPercentage { get; set; }
        
        /// <summary>
        /// Both criteria lists share one element type and are null until assigned. Callers must
        /// check for null before enumerating them.
        /// </summary>
        [DataMember]
        public List<RefundAllowedCriteria> RefundAllowedCriteriaList { get; set; }

        [DataMember]
        public List<RefundAllowedCriteria> ExchangeAllowedCriteriaList { get; set; }

        [DataMember]
        public bool PostCustomerAccountAttachedToMember { get; set; }

        [DataMember]
        public bool ItemRateCanNotLessThanAvgRate { get; set; }

        [DataMember]
        public bool AverageRateRequiredManagerApproval { get; set; }

        [DataMember]
        public bool ItemRateCanNotLessPriceBookRate { get; set; }

        /// <summary>
        /// The less-than and more-than rate checks each have their own enable flag, variable id and
        /// manager-approval flag. None of these is derived from another.
        /// </summary>
        [DataMember]
        public bool ItemRateCanNotBeLessThanEnable { get; set; }
        [DataMember]
        public bool ItemRateCanNotBeMoreThanEnable { get; set; }

        [DataMember]
        public bool ItemRateCanNotBeMoreThanManagerApproval { get; set; }

        [DataMember]
        public int ItemRateVariableId { get; set; }

        [DataMember]
        public int ItemRateMoreVariableId { get; set; }
        [DataMember]
        public bool ItemRateRequiredManagerApproval { get; set; }
        [DataMember]
        public bool ItemRateCanNotBeMoreThanRequiredManagerApproval { get; set; }
        [DataMember]
        public bool EnableQuantityForBarCodeIfZero { get; set; }

        [DataMember]
        public bool EnableTokenPrintingRetail { get; set; }

        /// <summary>
        /// The category text and category id strings are stored separately, with no lookup between
        /// them.
        /// </summary>
        [DataMember]
        public string EnableTokenPrintingRetailCategoryText { get; set; }

        [DataMember]
        public string EnableTokenPrintingRetailCategoryId { get; set; }

        [DataMember]
        public bool CalculateRateOnMemberTypeProfitPercentage { get; set; }

        /// <summary>
        /// A byte type selector beside its Boolean switch, holding 0 to 255.
        /// </summary>
        [DataMember]
        public byte CalculateRateOnMemberTypeProfitPercentageType { get; set; }

        [DataMember]
        public bool PostAdvancePaymentToRevenueAccount { get; set; }

        /// <summary>
        /// The revenue account id is an int kept even when PostAdvancePaymentToRevenueAccount is
        /// false.
        /// </summary>
        [DataMember]
        public int AdvanceRevenueAccount { get; set; }

        [DataMember]
        public bool EnableCallCenterForPreOrder { get; set; }

        [DataMember]
        public bool ShowKitchenRemarksUnderProductName { get; set; }
        
        [DataMember]
        public bool AllowItemAddAfterBillSettlement { get; set; }

        [DataMember]
        public bool OpenItemNarrationPopup { get; set; }

        [DataMember]
        public bool OpenItemQuanityPopupDesktop { get; set; }

        [DataMember]
        public bool EnableMultiLineQRCodeScanning { get; set; }

        [DataMember]
        public bool ComplimentaryItemAssignDiscountGross { get; set; }

        /// <summary>
        /// Both lists are null until assigned. KitchenCommentsMasterTypeId at the end is a separate
        /// int, not an index into KitchenCommentMasters.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> OutletMasterField { get; set; }

        [DataMember]
        public List<IdNamePairPos> KitchenCommentMasters { get; set; }

        /// <summary>
        /// FilterLastTenOrderBasedOn is a string, IsFilterLastTenOrderBasedOn a bool and
        /// FilterLastTenOrderConcept an int. All three are stored independently.
        /// </summary>
        [DataMember]
        public string FilterLastTenOrderBasedOn { get; set; }
        [DataMember]
        public bool IsFilterLastTenOrderBasedOn { get; set; }
        [DataMember]
        public int FilterLastTenOrderConcept { get; set; }
        [DataMember]
        public bool EnableCustomPrinting { get; set; }

        /// <summary>
        /// These seven load flags are plain Booleans serialized with the settings. Nothing in this
        /// class sets them.
        /// </summary>
        [DataMember]
        public bool IsOutletGeneralTabLoaded { get; set; }

        [DataMember]
        public bool IsOutletGeneralPreOrderTabLoaded { get; set; }

        [DataMember]
        public bool IsOutletGeneralPaymentTabLoaded { get; set; }

        [DataMember]
        public bool IsOutletGeneralRefundPolicyTabLoaded { get; set; }

        [DataMember]
        public bool IsOutletGeneralHomeDeliveryTabLoaded { get; set; }

        [DataMember]
        public bool IsOutletGeneralDayEndTabLoaded { get; set; }

        [DataMember]
        public bool IsOutletGeneralRestauarantTabLoaded { get; set; }
        /// <summary>
        /// A string, unlike the int OutletId. No conversion between the two happens here.
        /// </summary>
        [DataMember]
        public string OutletIdToCopy { get; set; }

        /// <summary>
        /// The OTP Boolean, id string and text string are kept separately. The text is not derived
        /// from the id.
        /// </summary>
        [DataMember]
        public bool OTPRequiredPaymentType { get; set; }
        [DataMember]
        public string OTPRequiredPaymentTypeId { get; set; }
        [DataMember]
        public string OTPRequiredPaymentTypeText { get; set; }
        /// <summary>
        /// Plain int defaulting to 0, with no check against KitchenCommentMasters.
        /// </summary>
        [DataMember]
        public int KitchenCommentsMasterTypeId { get; set; }

        #endregion
    }
}
