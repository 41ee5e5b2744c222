/*
 * Holds a flat set of preference values (flags, short codes, counts, free-form strings and two
 * lists) as one serializable object, with no loading, checking or saving of its own. Private
 * fields back most public properties and the rest are auto-properties. Every public property
 * carries DataMember, so a DataContractSerializer writes exactly these property values, while the
 * Serializable mark lets field-based formatters copy the private fields instead. Most setters only
 * store the value, but five setters also call the inherited OnPropertyChanged with their own
 * property name, so only changes to those five reach bound listeners.
 */
using System;
using System.Collections.Generic;


using System.Diagnostics;
using System.Runtime.Serialization;
using Focus.Common.Extensions;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Представлять фактические данные для вкладке ВКЛАДКА ОБЩИЕ в PreferencesPopup форму.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesGenlTab : NotifyPropertyChangedBase
    {
        /// <summary>
        ///  This member variable represents if this machine supports opencashdrawer or not.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bOpenCashDrawOnSave;

        /// <summary>
        /// This member variable represents if this machine can do local printing or not.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bEnableLocalPrinting;

        /// <summary>
        /// This member variable represents if this machine supports LineDisplay or not.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bUseLineDisp;

        /// <summary>
        ///  This member variable represents if this machine supports display option
        ///  to display ProdName in Line1 and Qty in Line2.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bDispProdLine1AndQtyLine2;

        /// <summary>
        ///  This member variable represents if this machine supports display option
        ///  todDisplay ProdName in Line1 and Qty^MRP^
        ///  TotalSale Amount in Line2.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bDispProdLine1AndTotSaleLine2;

        /// <summary>
        ///  This member variable represents if this machine will request manager
        ///  approval whenever Sale Discount value is changed for a productsale.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMngrApprvlReqForDiscnt;

        /// <summary>
        ///  This member variable represents Manager Verified popup ids.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sPopupIDs;

        /// <summary>
        ///  This member variable represents Rest of Poslevels Manager Verified popup ids.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sRestPopupIDs;


        /// <summary>
        /// Backs UpSelling; like every bool field here it starts as false until a caller or a
        /// deserializer sets the property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bUpSelling;

        /// <summary>
        /// This member variable is to display the SetName
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bShowSetName;


        /// <summary>
        /// This member variable is to display the SetIndividualProducts
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bShowSetIndivdualProds;

        /// <summary>
        /// Boolean variable to show Setbase Nett/LineWise
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bShowNETTLineWise;

        /// <summary>
        /// Boolean variable to do print with  ItemCode
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bShowItemCode;
        /// <summary>
        /// Backs ShowItemSerialNo, whose name differs from this field's, so searching for the
        /// property name will not find this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bShowItemSNo;
        /// <summary>
        /// Backs ShowItemNarration only; ShowItemNarrationMandatory is a separate auto-property and
        /// nothing in this class keeps the two consistent.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bShowItemNarration;

        /// <summary>
        /// Named without the leading underscore the other fields use, but it is reached only
        /// through ShowTouchKeyBoard like the rest.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool showTouchKeyBoard;

        /// <summary>
        /// Boolean variable to do implement payment wise discount schemes
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _ImplSchAtBillStlmnt;

        /// <summary>
        /// Boolean variable to do prompt for free items scheme selectionin billsettlement
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _PromptForFreeItemsLineWise;

        /// <summary>
        ///  This member variable represents User Verified Popup ids.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _userVerfPopupIDs;

        /// <summary>
        /// Paired with _userVerfPopupIDs; both are held as raw strings, and no splitting, trimming
        /// or duplicate removal happens in this class, so any list format is the caller's concern.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _userVerfPopupRestIDs;

        /// <summary>
        /// Short variable for the membership validity type
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _memshipvaldtytype;

        /// <summary>
        /// Kept as a string even though the name suggests an amount; no parsing happens here, so
        /// null, empty or non-numeric text is stored unchanged and must be handled by whoever reads
        /// it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MinBillValForCrditCardUsge;
        /// <summary>
        /// No range check: zero or a negative count of days is accepted as given.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CreditNoteExpInDays;

        /// <summary>
        /// Stays null until DeliveryNotes is assigned; nothing here creates an empty list, so
        /// readers must allow for null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DeliveryNotes> _deliverynotes;

        /// <summary>
        /// Same as _deliverynotes: null by default and only set through the JournalEntries
        /// property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<JournalEntries> _journalentries;

        /// <summary>
        /// Any int is accepted, including zero or a negative number; this class enforces no
        /// minimum.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _minCharectersToSearch;

        /// <summary>
        /// A short code whose values are not interpreted in this class; it defaults to 0 when never
        /// set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _searchBasedOn;

        /// <summary>
        /// Free-form string; how the allowed methods are listed inside it is not decided here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _allowedPayMethodsToAllocatePts;

        /// <summary>
        /// Defaults to 0 when unset, so a reader cannot tell an explicit 0 from a value that was
        /// never assigned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _defaultMember;

        /// <summary>
        /// Same default rule as _defaultMember: 0 means either unset or explicitly zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _defaultEmployee;

        /// <summary>
        /// Backs MemberPointsNotApplicable; no other points flag here is changed or checked when it
        /// is set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _memberPointsNotApplicable;

        /// <summary>
        /// Backs NoOfRecPerPage, one of the few values whose setter raises a change notification.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _NoOfRecPerPage;

        /// <summary>
        /// Named without the underscore prefix; reached only through PointsProductWise.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool pointsProductWise;

        /// <summary>
        /// Backs PointsAreRedeemedOnSameDay; false when never set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _pointsAreRedeemedOnSameDay;

        /// <summary>
        /// Backs AllowCriteriaDefinitionMemberPoints; stored independently of the other points
        /// flags.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _allowCriteriaDefinitionMemberPoints;

        /// <summary>
        /// Backs DoNotAllowPointsIfDiscGivenInTrans; the class does not link it to any discount
        /// flag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _DoNotAllowPointsIfDiscGivenInTrans;

        private int _NoOfDecimalInFooter;

        /// <summary>
        /// Backs AppReqForSalesRet; no manager-approval setting elsewhere in this class is derived
        /// from it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bAppReqForSalesRet;

        /// <summary>
        /// Backs AppReqForRecalBil; defaults to false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bAppReqForRecalBil;

        /// <summary>
        /// Backs MandCustSelInBillng; the class only stores it and enforces no selection itself.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMandCustSelInBillng;

        /// <summary>
        /// Backs MandSalesmenSelInBillng; stored only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMandSalesmenSelInBillng;

        /// <summary>
        /// An int with no range or meaning defined here; 0 when unset.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iScheduling;

        /// <summary>
        /// Backs MgrAprvlToDelLineProdct; defaults to false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMgrAprvlToDelLineProdct;

        /// <summary>
        /// Backs MaintnCashDen; stored only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMaintnCashDen;


        /// <summary>
        /// Backs DisplayMsgBarcodeNotExists; defaults to false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bDisplayMsgBarcodeNotExists;

        /// <summary>
        /// Backs RestrictSalesmanbyOutlet; stored only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bRestrictSalesmanbyOutlet;

        /// <summary>
        /// Backs TimeSlotIntervalForBooking; a short, so values beyond 32767 cannot be held and
        /// negative values are not rejected.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _IntervalForBooking;

        /// <summary>
        /// Backs TimeSlotIntervalForOccupancy, with the same short range and no validation.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _IntervalForOccupancy;

        /// <summary>
        /// Backs BufferTimeTableFreeAfterBillSettlement, whose name differs from this field's.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _TableFreeAfterBillSettlement;
        #region Properties

        /// <summary>
        /// This propety is to get and set the member OpenCashDrawOnSave
        /// </summary>
        [DataMember]
        public bool OpenCashDrawOnSave
        {
            // Returns the stored flag directly; a new instance reports false.
            get
            {
                return _bOpenCashDrawOnSave;
            }
            // Only stores the value; no PropertyChanged is raised, so a bound view sees the change
            // only when it rereads the property.
            set
            {
                _bOpenCashDrawOnSave = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member EnableLocalPrinting
        /// </summary>
        [DataMember]
        public bool EnableLocalPrinting
        {
            // Plain read of the backing field, with no fallback or computed value.
            get
            {
                return _bEnableLocalPrinting;
            }
            // Assignment only, with no notification and no check against the other flags.
            set
            {
                _bEnableLocalPrinting = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member UseLineDisp
        /// </summary>
        [DataMember]
        public bool UseLineDisp
        {
            get
            {
                return _bUseLineDisp;
            }
            // Stores the flag without touching DispProdLine1AndQtyLine2 or
            // DispProdLine1AndTotSaleLine2, so all three can be true at once as far as this class
            // is concerned.
            set
            {
                _bUseLineDisp = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member DispProdLine1AndQtyLine2
        /// </summary>
        [DataMember]
        public bool DispProdLine1AndQtyLine2
        {
            get
            {
                return _bDispProdLine1AndQtyLine2;
            }
            // Independent of DispProdLine1AndTotSaleLine2; setting one does not clear the other.
            set
            {
                _bDispProdLine1AndQtyLine2 = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member DispProdLine1AndTotSaleLine2
        /// </summary>
        [DataMember]
        public bool DispProdLine1AndTotSaleLine2
        {
            get
            {
                return _bDispProdLine1AndTotSaleLine2;
            }
            set
            {
                _bDispProdLine1AndTotSaleLine2 = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member MngrApprvlReqForDiscnt
        /// </summary>
        [DataMember]
        public bool MngrApprvlReqForDiscnt
        {
            get
            {
                return _bMngrApprvlReqForDiscnt;
            }
            // Stores the flag only; RequiredManagerApproval and ManagerApprovalType are separate
            // members that this setter leaves untouched.
            set
            {
                _bMngrApprvlReqForDiscnt = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member MngrVerfPopupIDs
        /// </summary>
        [DataMember]
        public string MngrVerfPopupIDs
        {
            // Reads _sPopupIDs, whose name does not mirror this property's name.
            get
            {
                return _sPopupIDs;
            }
            // Stores the string as given, including null or empty.
            set
            {
                _sPopupIDs = value;
            }
        }

        /// <summary>
        /// Backed by _sRestPopupIDs; like its partner it holds a raw string with no parsing.
        /// </summary>
        [DataMember]
        public string MngrVerfPopupRestIDs
        {
            get
            {
                return _sRestPopupIDs;
            }
            set
            {
                _sRestPopupIDs = value;
            }
        }

        /// <summary>
        /// Auto-property with a byte range of 0 to 255; the meaning of each value is not defined in
        /// this class.
        /// </summary>
        [DataMember]
        public byte ManagerApprovalType { get; set; }

        [DataMember]
        public bool ShowTouchKeyBoard
        {
            // Compact accessor pair over the underscore-free field showTouchKeyBoard.
            get { return showTouchKeyBoard; }
            set { showTouchKeyBoard = value; }
        }

        /// <summary>
        /// Backed by _ImplSchAtBillStlmnt; stored only, and the many scheme flags below are not
        /// tied to it.
        /// </summary>
        [DataMember]
        public bool ImplSchAtBillStlmnt
        {
            get
            {
                return _ImplSchAtBillStlmnt;
            }
            set
            {
                _ImplSchAtBillStlmnt = value;
            }
        }

        [DataMember]
        public bool PromptForFreeItemsLineWise
        {
            get
            {
                return _PromptForFreeItemsLineWise;
            }
            set
            {
                _PromptForFreeItemsLineWise = value;
            }
        }


        /// <summary>
        /// Holds the raw string from _userVerfPopupIDs with no splitting or validation.
        /// </summary>
        [DataMember]
        public string UserVerfPopupIDs
        {
            get
            {
                return _userVerfPopupIDs;
            }
            set
            {
                _userVerfPopupIDs = value;
            }
        }

        /// <summary>
        /// Counterpart string stored in _userVerfPopupRestIDs; nothing here checks whether it
        /// overlaps UserVerfPopupIDs.
        /// </summary>
        [DataMember]
        public string UserVerfPopupRestIDs
        {
            get
            {
                return _userVerfPopupRestIDs;
            }
            set
            {
                _userVerfPopupRestIDs = value;
            }
        }


        /// <summary>
        /// Plain flag over _bUpSelling; no notification on change.
        /// </summary>
        [DataMember]
        public bool UpSelling
        {
            get
            {
                return _bUpSelling;
            }
            set
            {
                _bUpSelling = value;
            }
        }

        [DataMember]
        public bool ShowSetName
        {
            get
            {
                return _bShowSetName;
            }
            set
            {
                _bShowSetName = value;
            }
        }


        /// <summary>
        /// Reads and writes _bShowSetIndivdualProds; independent of ShowSetName.
        /// </summary>
        [DataMember]
        public bool ShowSetIndivdualProds
        {
            get
            {
                return _bShowSetIndivdualProds;
            }
            set
            {
                _bShowSetIndivdualProds = value;
            }
        }

        [DataMember]
        public bool ShowNETTLineWise
        {
            get
            {
                return _bShowNETTLineWise;
            }
            set
            {
                _bShowNETTLineWise = value;
            }
        }

        /// <summary>
        /// Backed by _bShowItemCode; ShowItemBarCode below is a separate auto-property.
        /// </summary>
        [DataMember]
        public bool ShowItemCode
        {
            get
            {
                return _bShowItemCode;
            }
            set
            {
                _bShowItemCode = value;
            }
        }

        /// <summary>
        /// Auto-property with no explicit field; defaults to false.
        /// </summary>
        [DataMember]
        public bool ShowItemBarCode { get; set; }

        /// <summary>
        /// Property name ShowItemSerialNo maps to the field _bShowItemSNo.
        /// </summary>
        [DataMember]
        public bool ShowItemSerialNo
        {
            get
            {
                return _bShowItemSNo;
            }
            set
            {
                _bShowItemSNo = value;
            }
        }

        [DataMember]
        public bool ShowItemNarration
        {
            get
            {
                return _bShowItemNarration;
            }
            set
            {
                _bShowItemNarration = value;
            }
        }

        /// <summary>
        /// Can be true while ShowItemNarration is false; this class performs no cross-check between
        /// them.
        /// </summary>
        [DataMember]
        public bool ShowItemNarrationMandatory { get; set; }
        [DataMember]
        public bool DoNotAllowNewSchmsWleEdTran { get; set; }
        [DataMember]
        public bool AssignRateAndDiscountInsteedOfZero { get; set; }
        [DataMember]
        public bool DoNotApplySchemeIfDiscountIsGivenLineWise { get; set; }
        [DataMember]
        public bool ConsiderCreditNoteValueInFooterApplyOnBillSchemes { get; set; }
        [DataMember]
        public bool SchemesImplementOnDefinedUnit { get; set; }
        [DataMember]
        public bool ApplyFreeSchemesDescendingOrder { get; set; }
        [DataMember]
        public bool UserChoiceModificationFreeItemQuantity { get; set; }
        [DataMember]
        public bool ShowAllItemUnselectedInFreeItemsPopup { get; set; }
        [DataMember]
        public bool EnableMemberTypeInSchemes { get; set; }
        [DataMember]
        public bool EnableSalesmanInSchemes { get; set; }
        [DataMember]
        public bool ConsiderDefinedDateTimeToApplySchemes { get; set; }
        /// <summary>
        /// Decimal with no range check; zero or negative values are stored as given.
        /// </summary>
        [DataMember]
        public decimal DefaultRateFreeItemSchemes { get; set; }
        [DataMember]
        public bool SelectionOfQuantityFromAllItems { get; set; }
        [DataMember]
        public bool ImplementSchemeUnitWise { get; set; }
        [DataMember]
        public bool ApplySchemeAtOrderTime { get; set; }
        [DataMember]
        public bool ConsiderFirstOrderTimeImplementSchemes { get; set; }
        [DataMember]
        public bool SelectSchemesBeforeBillSettlement { get; set; }
        [DataMember]
        public bool TransDateAsDayInDate { get; set; }
        [DataMember]
        public bool AllowedSingleDayEndInDay { get; set; }
        [DataMember]
        public bool CheckAvgPurchaseRate { get; set; }
        /// <summary>
        /// Separate from MngrApprvlReqForDiscnt and ManagerApprovalType; no member of this class
        /// derives one from another.
        /// </summary>
        [DataMember]
        public bool RequiredManagerApproval { get; set; }
        [DataMember]
        public bool ShowTaxCode { get; set; }
        [DataMember]
        public bool ShowChangeInPopup { get; set; }

        /// <summary>
        /// Short code backed by _memshipvaldtytype; values are not interpreted here.
        /// </summary>
        [DataMember]
        public short MemshipValdtyType
        {
            get
            {
                return _memshipvaldtytype;
            }
            set
            {
                _memshipvaldtytype = value;
            }
        }

        /// <summary>
        /// Exposes the string as stored; a caller that needs a number must parse it and handle null
        /// or bad text.
        /// </summary>
        [DataMember]
        public string MinBillValForCrditCardUsge
        {
            get
            {
                return _MinBillValForCrditCardUsge;
            }
            set
            {
                _MinBillValForCrditCardUsge = value;
            }
        }


        [DataMember]
        public int CreditNoteExpInDays
        {
            get
            {
                return _CreditNoteExpInDays;
            }
            set
            {
                _CreditNoteExpInDays = value;
            }
        }

        /// <summary>
        /// The getter hands back the stored list reference itself, so adding to or clearing the
        /// returned list changes this object's contents, and null is returned when nothing was
        /// assigned.
        /// </summary>
        [DataMember]
        public List<JournalEntries> JournalEntries
        {
            get
            {
                return _journalentries;
            }
            // Keeps whatever reference is passed, null included; the caller and this object then
            // share the same list.
            set
            {
                _journalentries = value;
            }
        }

        /// <summary>
        /// Same shared-reference behaviour as JournalEntries: the getter returns the field, and
        /// changes through it alter this object.
        /// </summary>
        [DataMember]
        public List<DeliveryNotes> DeliveryNotes
        {
            get
            {
                return _deliverynotes;
            }
            set
            {
                _deliverynotes = value;
            }
        }

        /// <summary>
        /// No lower bound is enforced; callers comparing typed length against this value get 0 when
        /// it was never set.
        /// </summary>
        [DataMember]
        public int MinCharectersToSearch
        {
            get
            {
                return _minCharectersToSearch;
            }
            set
            {
                _minCharectersToSearch = value;
            }
        }

        /// <summary>
        /// Backed by the underscore-free field pointsProductWise.
        /// </summary>
        [DataMember]
        public bool PointsProductWise
        {
            get
            {
                return pointsProductWise;
            }
            set
            {
                pointsProductWise = value;
            }
        }


        [DataMember]
        public bool PointsAreRedeemedOnSameDay
        {
            get
            {
                return _pointsAreRedeemedOnSameDay;
            }
            set
            {
                _pointsAreRedeemedOnSameDay = value;
            }
        }

        [DataMember]
        public bool AllowCriteriaDefinitionMemberPoints
        {
            get
            {
                return _allowCriteriaDefinitionMemberPoints;
            }
            set
            {
                _allowCriteriaDefinitionMemberPoints = value;
            }
        }

        [DataMember]
        public bool DoNotAllowPointsIfDiscGivenInTrans
        {
            get { return _DoNotAllowPointsIfDiscGivenInTrans; }
            set { _DoNotAllowPointsIfDiscGivenInTrans = value; }
        }

        /// <summary>
        /// Raw string over _allowedPayMethodsToAllocatePts; no format is enforced.
        /// </summary>
        [DataMember]
        public string AllowedPayMethodsToAllocatePts
        {
            get
            {
                return _allowedPayMethodsToAllocatePts;
            }
            set
            {
                _allowedPayMethodsToAllocatePts = value;
            }
        }

        /// <summary>
        /// Exposes the short code from _searchBasedOn unchanged.
        /// </summary>
        [DataMember]
        public short SearchBasedOn
        {
            get
            {
                return _searchBasedOn;
            }
            set
            {
                _searchBasedOn = value;
            }
        }

        /// <summary>
        /// Returns 0 for a new instance, the same value as an explicit 0.
        /// </summary>
        [DataMember]
        public int DefaultMember
        {
            get
            {
                return _defaultMember;
            }
            set
            {
                _defaultMember = value;
            }
        }

        [DataMember]
        public int DefaultEmployee
        {
            get
            {
                return _defaultEmployee;
            }
            set
            {
                _defaultEmployee = value;
            }
        }

        [DataMember]
        public bool MemberPointsNotApplicable
        {
            get
            {
                return _memberPointsNotApplicable;
            }
            set
            {
                _memberPointsNotApplicable = value;
            }
        }

        /// <summary>
        /// One of five properties whose setter raises a change notification.
        /// </summary>
        [DataMember]
        public int NoOfRecPerPage
        {
            get
            {
                return _NoOfRecPerPage;
            }
            set
            {
                _NoOfRecPerPage = value;
                // The string must equal the property name; renaming the property without changing
                // this literal leaves listeners waiting on a name that is never raised. No
                // equality check precedes it, so assigning 20 twice raises two notifications.
                OnPropertyChanged("NoOfRecPerPage");
            }
        }

        /// <summary>
        /// Unlike the other fields, its backing field _NoOfDecimalInFooter is not hidden from the
        /// debugger's variable windows.
        /// </summary>
        [DataMember]
        public int NoOfDecimalInFooter
        {
            get
            {
                return _NoOfDecimalInFooter;
            }
            set
            {
                _NoOfDecimalInFooter = value;
                // Raised after the field is written, so a listener reading NoOfDecimalInFooter
                // inside its handler already sees the new value.
                OnPropertyChanged("NoOfDecimalInFooter");
            }
        }

        /// <summary>
        /// Stored as a plain string; no culture name is checked or resolved here, so an invalid
        /// name fails only where it is later used.
        /// </summary>
        [DataMember]
        public string AlternateLanguageCulture { get; set; }

        /// <summary>
        /// This propety is to get and set the member AppReqForSalesRet
        /// </summary>
        [DataMember]
        public bool AppReqForSalesRet
        {
            get
            {
                return _bAppReqForSalesRet;
            }
            set
            {
                _bAppReqForSalesRet = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member AppReqForRecalBil
        /// </summary>
        [DataMember]
        public bool AppReqForRecalBil
        {
            get
            {
                return _bAppReqForRecalBil;
            }
            set
            {
                _bAppReqForRecalBil = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member MandCustSelInBillng
        /// </summary>
        [DataMember]
        public bool MandCustSelInBillng
        {
            get
            {
                return _bMandCustSelInBillng;
            }
            set
            {
                _bMandCustSelInBillng = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member MandSalesmenSelInBillng
        /// </summary>
        [DataMember]
        public bool MandSalesmenSelInBillng
        {
            get
            {
                return _bMandSalesmenSelInBillng;
            }
            set
            {
                _bMandSalesmenSelInBillng = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member Scheduling
        /// </summary>
        [DataMember]
        public int Scheduling
        {
            // Returns the raw int; this class gives its values no meaning.
            get
            {
                return _iScheduling;
            }
            // Any int is accepted without notification.
            set
            {
                _iScheduling = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member MgrAprvlToDelLineProdct
        /// </summary>
        [DataMember]
        public bool MgrAprvlToDelLineProdct
        {
            get
            {
                return _bMgrAprvlToDelLineProdct;
            }
            set
            {
                _bMgrAprvlToDelLineProdct = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member MaintnCashDen
        /// </summary>
        [DataMember]
        public bool MaintnCashDen
        {
            get
            {
                return _bMaintnCashDen;
            }
            set
            {
                _bMaintnCashDen = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member DisplayMsgBarcodeNotExists
        /// </summary>
        [DataMember]
        public bool DisplayMsgBarcodeNotExists
        {
            // Plain read of _bDisplayMsgBarcodeNotExists.
            get
            {
                return _bDisplayMsgBarcodeNotExists;
            }
            set
            {
                _bDisplayMsgBarcodeNotExists = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member RestrictSalesmanbyOutlet
        /// </summary>
        [DataMember]
        public bool RestrictSalesmanbyOutlet
        {
            get
            {
                return _bRestrictSalesmanbyOutlet;
            }
            set
            {
                _bRestrictSalesmanbyOutlet = value;
            }
        }

        /// <summary>
        /// Backed by _IntervalForBooking and raises a notification when set.
        /// </summary>
        [DataMember]
        public short TimeSlotIntervalForBooking
        {
            get
            {
                return _IntervalForBooking;
            }
            set
            {
                _IntervalForBooking = value;
                // The literal matches this property's name, not the field name, which is what
                // listeners compare against.
                OnPropertyChanged("TimeSlotIntervalForBooking");
            }
        }

        /// <summary>
        /// Backed by _IntervalForOccupancy; raises a notification on every assignment.
        /// </summary>
        [DataMember]
        public short TimeSlotIntervalForOccupancy
        {
            get
            {
                return _IntervalForOccupancy;
            }
            set
            {
                _IntervalForOccupancy = value;
                // Called even when the new value equals the old one, since the setter does not
                // compare.
                OnPropertyChanged("TimeSlotIntervalForOccupancy");
            }
        }

        /// <summary>
        /// Backed by _TableFreeAfterBillSettlement despite the longer property name.
        /// </summary>
        [DataMember]
        public short BufferTimeTableFreeAfterBillSettlement
        {
            get
            {
                return _TableFreeAfterBillSettlement;
            }
            set
            {
                _TableFreeAfterBillSettlement = value;
                // Raised after storing, using the full property name.
                OnPropertyChanged("BufferTimeTableFreeAfterBillSettlement");
            }
        }

        /// <summary>
        /// Auto-property ints default to 0 when unset or when absent from the serialized data.
        /// </summary>
        [DataMember]
        public int PlaceOfSupplyMasterTypeId { get; set; }

        [DataMember]
        public int JurisdictionMasterTypeId { get; set; }

        [DataMember]
        public int TaxCodeMasterTypeId { get; set; }

        /// <summary>
        /// Stored only; the class does not check it against TaxCodeMasterTypeId.
        /// </summary>
        [DataMember]
        public int NATaxCodeMasterId { get; set; }

        /// <summary>
        /// Declared as a string rather than a bool, so any interpretation of its text happens
        /// outside this class.
        /// </summary>
        [DataMember]
        public string UseTcpAddress { get; set; }

        /// <summary>
        /// Stored as given; no address format is checked here.
        /// </summary>
        [DataMember]
        public string TcpAddress { get; set; }

        /// <summary>
        /// Kept as a string, so a caller needing a port number must parse it and handle null or
        /// non-numeric text.
        /// </summary>
        [DataMember]
        public string TcpPort { get; set; }

        /// <summary>
        /// Free-form string; how the rights are encoded in it is not defined in this class.
        /// </summary>
        [DataMember]
        public string BankCardTypeUserRights { get; set; }

        [DataMember]
        public string EPaymentUserRights { get; set; }
        /// <summary>
        /// Last of the rights strings; like the others it is stored and serialized as-is with no
        /// notification.
        /// </summary>
        [DataMember]
        public string ItemUserRights { get; set; }
        #endregion         
    }
}
