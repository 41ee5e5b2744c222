/*
 * Holds preference settings in three groups: inventory, miscellaneous and outlets. Each group is a
 * serializable settings bag whose values pass through as they are, with no validation, parsing or
 * cross-checking between fields. Only members marked [DataMember] go through a data-contract
 * serializer, and each one goes out under its property name. [Serializable] also lets field-based
 * serializers write the private fields. Every class derives from NotifyPropertyChangedBase, but
 * only a few setters call OnPropertyChanged, so data-bound views refresh on their own only for
 * those properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Every setter in this class only stores the value and never raises OnPropertyChanged. A view
    /// bound to one of these properties therefore does not update when code changes the value after
    /// binding, even though the class inherits the notifying base.
    /// </summary>
    [DataContract]
    [Serializable]
    public class PreferencesInvntryTab : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Has no initializer. It reads 0 until assigned, and also after data-contract
        /// deserialization when the member is absent from the payload, because that serializer does
        /// not run constructors and leaves missing members at their default values.
        /// </summary>
        private int _PhysclIvntryCuntgPrdinDys;
        /// <summary>
        /// DataMember has no Name argument, so the wire name is the property name. Renaming the
        /// property changes the contract, and peers that still use the old name will then leave
        /// this value at its default.
        /// </summary>
        [DataMember]
        public int PhysclIvntryCuntgPrdinDys
        {
            get { return _PhysclIvntryCuntgPrdinDys; }
            set { _PhysclIvntryCuntgPrdinDys = value; }
        }

        /// <summary>
        /// No range check is made, so negative or very large values are stored unchanged. Any code
        /// that uses this value as a count of digits must clamp it itself.
        /// </summary>
        private int _DecmlsInQty;

        [DataMember]
        public int DecmlsInQty
        {
            get { return _DecmlsInQty; }
            set { _DecmlsInQty = value; }
        }

        /// <summary>
        /// Like every other bool in this class, this defaults to false when unset or missing from a
        /// serialized payload. Code that reads it cannot tell an explicit false from an absent
        /// setting.
        /// </summary>
        private bool _DoNotAcptProdsWithOutCods;
        [DataMember]
        public bool DoNotAcptProdsWithOutCods
        {
            get { return _DoNotAcptProdsWithOutCods; }
            set { _DoNotAcptProdsWithOutCods = value; }
        }

        private bool _RMASupport;
        [DataMember]
        public bool RMASupport
        {
            get { return _RMASupport; }
            set { _RMASupport = value; }
        }

        private bool _InputRMANubBefQty;
        [DataMember]
        public bool InputRMANubBefQty
        {
            get { return _InputRMANubBefQty; }
            set { _InputRMANubBefQty = value; }
        }

        private bool _RMABasdOnAltrnateQty;
        [DataMember]
        public bool RMABasdOnAltrnateQty
        {
            get { return _RMABasdOnAltrnateQty; }
            set { _RMABasdOnAltrnateQty = value; }
        }

        private bool _RMANumbrsCantBeReUsed;

        [DataMember]
        public bool RMANumbrsCantBeReUsed
        {
            get { return _RMANumbrsCantBeReUsed; }
            set { _RMANumbrsCantBeReUsed = value; }
        }

        private bool _WrehseRMANubrs;

        [DataMember]
        public bool WrehseRMANubrs
        {
            get { return _WrehseRMANubrs; }
            set { _WrehseRMANubrs = value; }
        }

        private bool _RMANumsAreUnqAcrsAlItms;

        [DataMember]
        public bool RMANumsAreUnqAcrsAlItms
        {
            get { return _RMANumsAreUnqAcrsAlItms; }
            set { _RMANumsAreUnqAcrsAlItms = value; }
        }

        private bool _RMANumsAreAlwsNumric;

        [DataMember]
        public bool RMANumsAreAlwsNumric
        {
            get { return _RMANumsAreAlwsNumric; }
            set { _RMANumsAreAlwsNumric = value; }
        }

        /// <summary>
        /// The setter stores the caller's list reference itself, not a copy, so later changes made
        /// through either reference are visible to both. The value is null until assigned, so
        /// callers must null-check before iterating.
        /// </summary>
        private List<ProdnProcessVochr> _ProdnProcessVochrs;

        [DataMember]
        public List<ProdnProcessVochr> ProdnProcessVochrs
        {
            get { return _ProdnProcessVochrs; }
            set { _ProdnProcessVochrs = value; }
        }
        /// <summary>
        /// Strings here default to null, not empty. Code that compares against this voucher type
        /// needs to handle null.
        /// </summary>
        private string _KittingVoucherType;
        [DataMember]
        public string KittingVoucherType
        {
            get { return _KittingVoucherType; }
            set { _KittingVoucherType = value; }
        }
        private string _DeKittingVoucherType;
        [DataMember]
        public string DeKittingVoucherType
        {
            get { return _DeKittingVoucherType; }
            set { _DeKittingVoucherType = value; }
        }
        private bool _InputUnitsInTran;
        [DataMember]
        public bool InputUnitsInTran
        {
            get { return _InputUnitsInTran; }
            set { _InputUnitsInTran = value; }
        }

        private bool _AddProductToNewLine;
        [DataMember]
        public bool AddProductToNewLine
        {
            get { return _AddProductToNewLine; }
            set { _AddProductToNewLine = value; }
        }

        /// <summary>
        /// Stored independently of UnitXFactorMode. Nothing in this class ties the mode value to
        /// whether this flag is set.
        /// </summary>
        private bool _UnitExistsByXFactor;
        [DataMember]
        public bool UnitExistsByXFactor
        {
            get { return _UnitExistsByXFactor; }
            set { _UnitExistsByXFactor = value; }
        }

        private int _UnitXFactorMode;
        [DataMember]
        public int UnitXFactorMode
        {
            get { return _UnitXFactorMode; }
            set { _UnitXFactorMode = value; }
        }

        /// <summary>
        /// The backing field's name differs from the property name. The contract name comes only
        /// from the property, so renaming the field does not affect data-contract serialization.
        /// </summary>
        private bool _bCheckBatchAvailable;
        [DataMember]
        public bool CheckBatchAvailable
        {
            get { return _bCheckBatchAvailable; }
            set { _bCheckBatchAvailable = value; }
        }

        /// <summary>
        /// Any int is accepted. Whatever set of valid mode values the readers expect is not
        /// enforced here.
        /// </summary>
        private int _iBatchSelectionMode;
        [DataMember]
        public int BatchSelectionMode
        {
            get { return _iBatchSelectionMode; }
            set { _iBatchSelectionMode = value; }
        }

        /// <summary>
        /// Auto-properties behave like the explicit-field properties above: they are serialized
        /// under their own names and raise no change notification.
        /// </summary>
        [DataMember]
        public bool PickBatchRate { get; set; }

        [DataMember]
        public bool DonotCheckValidBatch { get; set; }

        [DataMember]
        public bool AutoGenerateBatchNumber { get; set; }

        [DataMember]
        public bool SuggestOtherBatchForProduct { get; set; }    
            
        [DataMember]
        public bool PreloadPendingBatchQuantity { get; set; }
    }


    /// <summary>
    /// Mixes plain setters with setters that raise OnPropertyChanged. Only the latter, from
    /// NoOfRecPerPage onward, refresh bound views automatically.
    /// </summary>
    [DataContract]
    [Serializable]
    public class PreferencesMiscMainTab : NotifyPropertyChangedBase
    {

        private short _memshipvaldtytype;

        /// <summary>
        /// The fully qualified attribute is the same DataMemberAttribute as the short form used
        /// elsewhere in the file, since System.Runtime.Serialization is imported.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public short MemshipValdtyType
        {
            get { return _memshipvaldtytype; }
            set { _memshipvaldtytype = value; }
        }
  

        /// <summary>
        /// Typed as string, not a number. Any numeric comparison against a bill value needs parsing
        /// by the consumer, which must also handle null, empty or non-numeric text.
        /// </summary>
        private string _MinBillValForCrditCardUsge;

        [System.Runtime.Serialization.DataMember]
        public string MinBillValForCrditCardUsge
        {
            get { return _MinBillValForCrditCardUsge; }
            set { _MinBillValForCrditCardUsge = value; }
        }
        private int _CreditNoteExpInDays;

        [System.Runtime.Serialization.DataMember]
        public int CreditNoteExpInDays
        {
            get { return _CreditNoteExpInDays; }
            set { _CreditNoteExpInDays = value; }
        }

        /// <summary>
        /// An auto-property placed between explicit-field members. It serializes the same way but
        /// has no notification.
        /// </summary>
        [DataMember]
        public bool AllowToExtendValidityPeriod { get; set; }

        /// <summary>
        /// The property name matches the element type name JournalEntries. Inside this class the
        /// bare name therefore resolves to the property, so the type needs a qualified name if it
        /// is referenced here.
        /// </summary>
        private List<JournalEntries> _journalentries;
        [DataMember]
        public List<JournalEntries> JournalEntries
        {
            get { return _journalentries; }
            set { _journalentries = value; }
        }

        private List<DeliveryNotes> _deliverynotes;
        [DataMember]
        public List<DeliveryNotes> DeliveryNotes
        {
            get { return _deliverynotes; }
            set { _deliverynotes = value; }
        }

        private int _minCharectersToSearch;

        [System.Runtime.Serialization.DataMember]
        public int MinCharectersToSearch
        {
            get { return _minCharectersToSearch; }
            set { _minCharectersToSearch = value; }
        }


        private bool _pointsProductWise;

        [System.Runtime.Serialization.DataMember]
        public bool PointsProductWise
        {
            get { return _pointsProductWise; }
            set { _pointsProductWise = value; }
        }


        private bool _pointsAreRedeemedOnSameDay;

        [System.Runtime.Serialization.DataMember]
        public bool PointsAreRedeemedOnSameDay
        {
            get { return _pointsAreRedeemedOnSameDay; }
            set { _pointsAreRedeemedOnSameDay = value; }
        }
        private bool _allowCriteriaDefinitionMemberPoints;
        [System.Runtime.Serialization.DataMember]
        public bool AllowCriteriaDefinitionMemberPoints
        {
            get { return _allowCriteriaDefinitionMemberPoints; }
            set { _allowCriteriaDefinitionMemberPoints = value; }
        }

        private bool _DoNotAllowPointsIfDiscGivenInTrans;

        [System.Runtime.Serialization.DataMember]
        public bool DoNotAllowPointsIfDiscGivenInTrans
        {
            get { return _DoNotAllowPointsIfDiscGivenInTrans; }
            set { _DoNotAllowPointsIfDiscGivenInTrans = value; }
        }

        /// <summary>
        /// Multiple methods appear to be packed into one string. The format is set by whatever
        /// writes and reads it, and this class neither splits nor checks it.
        /// </summary>
        private string _allowedPayMethodsToAllocatePts;

        [System.Runtime.Serialization.DataMember]
        public string AllowedPayMethodsToAllocatePts
        {
            get { return _allowedPayMethodsToAllocatePts; }
            set { _allowedPayMethodsToAllocatePts = value; }
        }

        private short _searchBasedOn;

        [System.Runtime.Serialization.DataMember]
        public short SearchBasedOn
        {
            get { return _searchBasedOn; }
            set { _searchBasedOn = value; }
        }

        /// <summary>
        /// Any int is accepted. Nothing here verifies that it refers to an existing member record.
        /// </summary>
        private int _defaultMember;

        [System.Runtime.Serialization.DataMember]
        public int DefaultMember
        {
            get { return _defaultMember; }
            set { _defaultMember = value; }
        }
        private int _defaultEmployee;

        [System.Runtime.Serialization.DataMember]
        public int DefaultEmployee
        {
            get { return _defaultEmployee; }
            set { _defaultEmployee = value; }
        }
        private bool _memberPointsNotApplicable;

        [System.Runtime.Serialization.DataMember]
        public bool MemberPointsNotApplicable
        {
            get { return _memberPointsNotApplicable; }
            set { _memberPointsNotApplicable = value; }
        }

        /// <summary>
        /// Auto-properties give no notification, unlike the notifying setters that follow.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool MemberCombineWithOtherMembersPointsInRedemption { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool AllotRoundOffMemberPoints { get; set; }

        /// <summary>
        /// No range check is made, so 0 or negative values are stored. Any paging code that divides
        /// by this value must guard against zero itself.
        /// </summary>
        private Int32 _NoOfRecPerPage;

        [System.Runtime.Serialization.DataMember]
        public Int32 NoOfRecPerPage
        {
            get { return _NoOfRecPerPage; }
            set
            {
                // The field is assigned before the event is raised, so handlers that read the
                // property see the new value. The event fires even when the value is unchanged.
                _NoOfRecPerPage = value;
                // The event name is a string literal and must exactly match the property name. If
                // the property is renamed without updating this literal, bound views stop
                // refreshing.
                OnPropertyChanged("NoOfRecPerPage");
            }
        } 

        /// <summary>
        /// Stored as given, without a range check. A negative value reaches whatever formats footer
        /// amounts with it.
        /// </summary>
        private Int32 _NoOfDecimalInFooter;
        
        [System.Runtime.Serialization.DataMember]
        public Int32 NoOfDecimalInFooter
        {
            get { return _NoOfDecimalInFooter; }
            set
            {
                _NoOfDecimalInFooter = value;
                OnPropertyChanged("NoOfDecimalInFooter");
            }
        }

        /// <summary>
        /// Notification fires only when the whole list is replaced. List&lt;T&gt; raises no
        /// collection-change events, so adding or removing items in place does not update bound
        /// views.
        /// </summary>
        private List<IdNamePairPos> _DefaultSearchByList;
        
        [System.Runtime.Serialization.DataMember]
        public List<IdNamePairPos> DefaultSearchByList
        {
            get { return _DefaultSearchByList; }
            set
            {
                _DefaultSearchByList= value;
                OnPropertyChanged("DefaultSearchByList");
            }
        }

        /// <summary>
        /// Nothing checks that this value matches an entry of DefaultSearchByList. A stale or
        /// unknown value is kept as is.
        /// </summary>
        private int _DefaultSearchBy;

        
        
        [System.Runtime.Serialization.DataMember]
        public int DefaultSearchBy
        {
            get { return _DefaultSearchBy; }
            set
            {
                _DefaultSearchBy = value;
                OnPropertyChanged("DefaultSearchBy");
            }
        }

        private int _DefaultSearchByMember;

        
        [System.Runtime.Serialization.DataMember]
        public int DefaultSearchByMember
        {
            get { return _DefaultSearchByMember; }
            set
            {
                _DefaultSearchByMember = value;
                OnPropertyChanged("DefaultSearchByMember");
            }
        }


        /// <summary>
        /// An int, not a bool. Whatever values readers treat as meaningful are not restricted here.
        /// </summary>
        private int _AutoFillMemberInQuickCreateMember;

        
        [System.Runtime.Serialization.DataMember]
        public int AutoFillMemberInQuickCreateMember
        {
            get { return _AutoFillMemberInQuickCreateMember; }
            set
            {
                _AutoFillMemberInQuickCreateMember = value;
                OnPropertyChanged("AutoFillMemberInQuickCreateMember");
            }
        }


        private bool _DisplayAvailableQuantity;

        
        [System.Runtime.Serialization.DataMember]
        public bool DisplayAvailableQuantity
        {
            get { return _DisplayAvailableQuantity; }
            set
            {
                _DisplayAvailableQuantity = value;
                OnPropertyChanged("DisplayAvailableQuantity");
            }
        }


        /// <summary>
        /// Unlike the notifying properties around it, this auto-property gives no change
        /// notification.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool AutoSelectRecordIfSearchTextMatch { get; set; }


        private bool _ShowCreditSaleOutletwise;

        
        [System.Runtime.Serialization.DataMember]
        public bool ShowCreditSaleOutletwise
        {
            get { return _ShowCreditSaleOutletwise; }
            set
            {
                _ShowCreditSaleOutletwise = value;
                OnPropertyChanged("ShowCreditSaleOutletwise");
            }
        }
        /// <summary>
        /// Independent of the bool PointsProductWise. Nothing in this class keeps the two
        /// consistent.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool PointsProductWiseType { get; set; }
    }

    /// <summary>
    /// Holds times as strings and flags and limits as plain values. Only RStartTime raises change
    /// notification; every other setter here just stores the value.
    /// </summary>
    [DataContract]
    [Serializable]
    public class PreferencesOutletsTab : NotifyPropertyChangedBase
    {

        /// <summary>
        /// One string that may list several outlets. This class does not define or check how
        /// entries are separated.
        /// </summary>
        private string _Outlets;

        [DataMember]
        public string Outlets
        {
            get { return _Outlets; }
            set { _Outlets = value; }
        }


        /// <summary>
        /// Of the four time strings, only this one notifies. A view bound to REndTime, EStartTime
        /// or EEndTime is not refreshed when those change in code.
        /// </summary>
        private string _RStartTime;
        [DataMember]
        public string RStartTime
        {
            get { return _RStartTime; }
            set
            {
                _RStartTime = value;
                OnPropertyChanged("RStartTime");
            }

        }

        /// <summary>
        /// Times are stored as strings with no parsing. An unparseable value or an end time earlier
        /// than the start time is accepted unchanged.
        /// </summary>
        private string _REndTime;

        [DataMember]
        public string REndTime
        {
            get { return _REndTime; }
            set { _REndTime = value; }
        }

        private string _EStartTime;

        [DataMember]
        public string EStartTime
        {
            get { return _EStartTime; }
            set { _EStartTime = value; }
        }


        /// <summary>
        /// The backing field's name differs from the property. The serialized name is EEndTime,
        /// from the property.
        /// </summary>
        private string _tpEEndTime;

        [DataMember]
        public string EEndTime
        {
            get { return _tpEEndTime; }
            set { _tpEEndTime = value; }
        }

        /// <summary>
        /// A day count with no lower bound, so 0 or negative values are stored as given. Consumers
        /// decide what those mean.
        /// </summary>
        private int _RtrnAlwdWithInDys;
        [DataMember]
        public int RtrnAlwdWithInDys
        {
            get { return _RtrnAlwdWithInDys; }
            set { _RtrnAlwdWithInDys = value; }
        }

        private int _XchgeAlwdWithInDys;
        [DataMember]
        public int XchgeAlwdWithInDys
        {
            get { return _XchgeAlwdWithInDys; }
            set { _XchgeAlwdWithInDys = value; }
        }

        private bool _AllowDenForPaymnt;
        [DataMember]
        public bool AllowDenForPaymnt
        {
            get { return _AllowDenForPaymnt; }
            set { _AllowDenForPaymnt = value; }
        }

        private bool _AllowDenForTendr;
        [DataMember]
        public bool AllowDenForTendr
        {
            get { return _AllowDenForTendr; }
            set { _AllowDenForTendr = value; }
        }

        /// <summary>
        /// The string list of payment methods sits alongside the separate bool flags Cash,
        /// CreditCard and so on below. This class does nothing to keep the two forms in agreement.
        /// </summary>
        private string _AllowdPaymntMethds;
        [DataMember]
        public string AllowdPaymntMethds
        {
            get { return _AllowdPaymntMethds; }
            set { _AllowdPaymntMethds = value; }
        }
        
        /// <summary>
        /// Each payment-method flag defaults to false when unset or absent from a payload.
        /// </summary>
        private bool _CreditNote;
        [DataMember]
        public bool CreditNote
        {
            get { return _CreditNote; }
            set { _CreditNote = value; }
        }

        private bool _Coupon;
        [DataMember]
        public bool Coupon
        {
            get { return _Coupon; }
            set { _Coupon = value; }
        }

        private bool _Cheque;
        [DataMember]
        public bool Cheque
        {
            get { return _Cheque; }
            set { _Cheque = value; }
        }

        private bool _CreditCard;
        [DataMember]
        public bool CreditCard
        {
            get { return _CreditCard; }
            set { _CreditCard = value; }
        }

        private bool _DebitCard;
        [DataMember]
        public bool DebitCard
        {
            get { return _DebitCard; }
            set { _DebitCard = value; }
        }

        private bool _Cash;
        [DataMember]
        public bool Cash
        {
            get { return _Cash; }
            set { _Cash = value; }
        }


        /// <summary>
        /// Typed as string. Any rounding step the readers apply must parse it and handle null or
        /// malformed text.
        /// </summary>
        private string _AmtRoundOff;
        [DataMember]
        public string AmtRoundOff
        {
            get { return _AmtRoundOff; }
            set { _AmtRoundOff = value; }
        }


        private string _PaymntMetForTendr;
        [DataMember]
        public string PaymntMetForTendr
        {
            get { return _PaymntMetForTendr; }
            set { _PaymntMetForTendr = value; }
        }

        private string _HomeDelvryAlwd;

        [DataMember]
        public string HomeDelvryAlwd
        {
            get { return _HomeDelvryAlwd; }
            set { _HomeDelvryAlwd = value; }
        }

        private string _PaymntOnDelvryAlwd;
        [DataMember]
        public string PaymntOnDelvryAlwd
        {
            get { return _PaymntOnDelvryAlwd; }
            set { _PaymntOnDelvryAlwd = value; }
        }
        
        /// <summary>
        /// Int, so fractional bill amounts cannot be represented. Nothing checks that MinValOfBil
        /// is less than or equal to this value, and both are 0 until set.
        /// </summary>
        private int _MaxValOfBil;

        [DataMember]
        public int MaxValOfBil
        {
            get { return _MaxValOfBil; }
            set { _MaxValOfBil = value; }
        }

        private int _MinValOfBil;
        [DataMember]
        public int MinValOfBil
        {
            get { return _MinValOfBil; }
            set { _MinValOfBil = value; }
        }

        private bool _AdvanceIsMandatory;
        [DataMember]
        public bool AdvanceIsMandatory
        {
            get { return _AdvanceIsMandatory; }
            set { _AdvanceIsMandatory = value; }
        }

        /// <summary>
        /// Another free-form string of payment methods, independent of AllowdPaymntMethds and
        /// PaymntMetForTendr.
        /// </summary>
        private string _PreorderPayMethods;
        [DataMember]
        public string PreorderPayMethods
        {
            get { return _PreorderPayMethods; }
            set { _PreorderPayMethods = value; }
        }

        private bool _DiscntCanBeAlwdOnPreOrder;
        [DataMember]
        public bool DiscntCanBeAlwdOnPreOrder
        {
            get { return _DiscntCanBeAlwdOnPreOrder; }
            set { _DiscntCanBeAlwdOnPreOrder = value; }
        }

        private bool _PtsRedemptionShldBeAllwdOnPreOrder;
        [DataMember]
        public bool PtsRedemptionShldBeAllwdOnPreOrder
        {
            get { return _PtsRedemptionShldBeAllwdOnPreOrder; }
            set { _PtsRedemptionShldBeAllwdOnPreOrder = value; }
        }

        private bool _RoundingOffCanBeDoneinPreOrder;
        [DataMember]
        public bool RoundingOffCanBeDoneinPreOrder
        {
            get { return _RoundingOffCanBeDoneinPreOrder; }
            set { _RoundingOffCanBeDoneinPreOrder = value; }
        }

        private bool _AllowEditPreOrder;
        [DataMember]
        public bool AllowEditPreOrder
        {
            get { return _AllowEditPreOrder; }
            set { _AllowEditPreOrder = value; }
        }

        private bool _AllowCancelPreOrder;
        [DataMember]
        public bool AllowCancelPreOrder
        {
            get { return _AllowCancelPreOrder; }
            set { _AllowCancelPreOrder = value; }
        }


        private bool _CollAllwdWithoutReceipt;

        [DataMember]
        public bool CollAllwdWithoutReceipt
        {
            get { return _CollAllwdWithoutReceipt; }
            set { _CollAllwdWithoutReceipt = value; }
        }

       
        private bool _CollAllwdAtDiffrntOutlet;
        [DataMember]
        public bool CollAllwdAtDiffrntOutlet
        {
            get { return _CollAllwdAtDiffrntOutlet; }
            set { _CollAllwdAtDiffrntOutlet = value; }
        }

        /// <summary>
        /// An int with no unit or range check in this class.
        /// </summary>
        private int _BrdCastNewMsgTime;

        [DataMember]
        public int BrdCastNewMsgTime
        {
            get { return _BrdCastNewMsgTime; }
            set { _BrdCastNewMsgTime = value; }
        }

        /// <summary>
        /// A short value. The set of accepted codes is not enforced here.
        /// </summary>
        private short _EODAppliesTo;

        [DataMember]
        public short EODAppliesTo
        {
            get { return _EODAppliesTo; }
            set { _EODAppliesTo = value; }
        }

        private bool _AllowEODToBeAborted;

        [DataMember]
        public bool AllowEODToBeAborted
        {
            get { return _AllowEODToBeAborted; }
            set { _AllowEODToBeAborted = value; }
        }

        /// <summary>
        /// The last member of the outlets group. Like the rest it defaults to false and raises no
        /// change notification.
        /// </summary>
        private bool _PostEODIfAmountTallied;

        [DataMember]
        public bool PostEODIfAmountTallied
        {
            get { return _PostEODIfAmountTallied; }
            set { _PostEODIfAmountTallied = value; }
        }
    }
}
