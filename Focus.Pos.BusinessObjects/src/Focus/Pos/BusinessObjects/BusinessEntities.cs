/*
 * Holds the outlet, payment type, preferences and pole-display records that are passed around as
 * serializable data contracts; they have no logic beyond storing values. OutletGroup,
 * PreferencesArgs and PoleDisplayDataStruct are plain property bags. Outlet, PaymentType and the
 * preference classes call OnPropertyChanged from some setters so that listeners hear about
 * changes. Preferences is the aggregate: it owns one object per settings tab, plus many option
 * lists that are null until assigned. Nothing here copies values between these types or checks
 * their contents; callers do that.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// One flat record for an outlet: identity, address, contact details, currency and calendar.
    /// Only members marked DataMember are part of the contract, and all of them here are. The empty
    /// constructor leaves every int and Int16 at zero and every string and list at null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OutletGroup
    {
        public OutletGroup()
        {
        }

        /// <summary>
        /// _Id and _OutletId are separate values, exposed as ID and OutletId; setting one does not
        /// change the other.
        /// </summary>
        private int _Id;
        private int _OutletId;
        private string _OutletName;

        /// <summary>
        /// Backs the OutletCode property; the property name, not this field name, is what the data
        /// contract uses.
        /// </summary>
        private string _Code;
        private string _Alias;
        private string _Address1;
        private string _Address2;
        private string _City;
        private string _State;
        private string _Country;
        private string _PostalCode;
        private string _Phone;
        /// <summary>
        /// Backs EmailId, so serialized data and callers see EmailId rather than Email.
        /// </summary>
        private string _Email;
        private string _Fax;
        /// <summary>
        /// Currency and calendar ids are Int16, unlike the int ids above, so only values up to
        /// 32767 fit; a wider id has to be narrowed before it is assigned.
        /// </summary>
        private Int16 _CurrencyId;
        private string _CurrencyName;
        private Int16 _CalenderId;
        private string _CalenderName;

        [DataMember]
        public int OutletId
        {
            get { return _OutletId; }
            set { _OutletId = value; }
        }
        [DataMember]
        public int ID
        {
            get { return _Id; }
            set { _Id = value; }
        }
        [DataMember]
        public string OutletName
        {
            get { return _OutletName; }
            set { _OutletName = value; }
        }

        [DataMember]
        public string OutletCode
        {
            get { return _Code; }
            set { _Code = value; }
        }

        [DataMember]
        public string Alias
        {
            get { return _Alias; }
            set { _Alias = value; }
        }
        [DataMember]
        public string AddressOne
        {
            get { return _Address1; }
            set { _Address1 = value; }
        }
        [DataMember]
        public string AddressTwo
        {
            get { return _Address2; }
            set { _Address2 = value; }
        }
        [DataMember]
        public string City
        {
            get { return _City; }
            set { _City = value; }
        }
        [DataMember]
        public string State
        {
            get { return _State; }
            set { _State = value; }
        }
        [DataMember]
        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }
        [DataMember]
        public string PostalCode
        {
            get { return _PostalCode; }
            set { _PostalCode = value; }
        }
        [DataMember]
        public string Phone
        {
            get { return _Phone; }
            set { _Phone = value; }
        }
        [DataMember]
        public string Fax
        {
            get { return _Fax; }
            set { _Fax = value; }
        }
        [DataMember]
        public string EmailId
        {
            get { return _Email; }
            set { _Email = value; }
        }
        [DataMember]
        public Int16 CurrencyID
        {
            get { return _CurrencyId; }
            set { _CurrencyId = value; }
        }
        [DataMember]
        public string CurrencyName
        {
            get { return _CurrencyName; }
            set { _CurrencyName = value; }
        }

        [DataMember]
        public Int16 CalenderID
        {
            get { return _CalenderId; }
            set { _CalenderId =value ; }
        }

        [DataMember]
        public string CalenderName
        {
            get { return _CalenderName; }
            set { _CalenderName = value; }
        }

        /// <summary>
        /// Null until a caller assigns a list, so readers must check for null. The getter returns
        /// the same list instance, so changes made through it change this object.
        /// </summary>
        private List<int> currencyids;
        /// <summary>
        /// Gets or sets the currency ids.
        /// </summary>
        /// <value>The currencyids.</value>
        [DataMember]
        public List<int> CurrencyIDs
        {
            get
            {
                return this.currencyids;
            }
            set
            {
                this.currencyids = value;
            }
        }

        /// <summary>
        /// Stored separately from CurrencyIDs. Setting either one leaves the other unchanged, so a
        /// caller that uses both must keep them consistent.
        /// </summary>
        private string currencylist;
        /// <summary>
        /// Gets or sets the currency list.
        /// </summary>
        /// <value>The currency list.</value>
        [DataMember]
        public string CurrencyList
        {
            get
            {
                return this.currencylist;
            }
            set
            {
                this.currencylist = value;
            }
        }
    }

    // Task #20170428 Outlet Info. - Start
    public class Outlet : Focus.Pos.BusinessObjects.NotifyPropertyChangedBase
    {

        /// <summary>
        /// One node in an outlet tree. ParentId points up to the parent and Leafs holds the
        /// children, but this class does not link the two; whoever builds the tree must fill both.
        /// </summary>
        int _id;
        string _name;
        string _code;
        int _parentid;
        /// <summary>
        /// Null until assigned. A node with no children may therefore have either a null list or an
        /// empty one.
        /// </summary>
        List<Outlet> _Leafs;
        int iTreeTypeID;
        bool _isGroup;
        private int _ChildId;
        private bool _isSelected;
        /// <summary>
        /// Id, Name, ChildId and IsSelected call OnPropertyChanged when set. Code, ParentId, Leafs,
        /// IsGroup and TreeTypeID do not, so a change to those raises no notification.
        /// </summary>
        [DataMember]
        public int Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        [DataMember]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        [DataMember]
        public int ParentId
        {
            get { return _parentid; }
            set { _parentid = value; }
        }

        /// <summary>
        /// Returns the stored list itself, so adding or removing children through it changes this
        /// node without any notification.
        /// </summary>
        [DataMember]
        public List<Outlet> Leafs
        {
            get { return _Leafs; }
            set { _Leafs = value; }
        }

        [DataMember]
        public bool IsGroup
        {
            get { return _isGroup; }
            set { _isGroup = value; }
        }
        [DataMember]
        public int ChildId
        {
            get { return _ChildId; }
            set { _ChildId = value; OnPropertyChanged("ChildId"); }
        }

        [DataMember]
        public int TreeTypeID
        {
            get { return iTreeTypeID; }
            set { iTreeTypeID = value; }
        }  
      /// <summary>
      /// The setter calls OnPropertyChanged on every assignment without comparing the old and new
      /// values. This is the only member of Outlet without a DataMember attribute.
      /// </summary>
      public bool IsSelected          
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }    
    
    
    
    }
    // Task #20170428 Outlet Info. - End
    [Serializable]
    [DataContract]
    public class PaymentType : IdNamePairPos
    {
        /// <summary>
        /// A payment type from IdNamePairPos, extended with the outlet it belongs to and the card
        /// types it accepts.
        /// </summary>
        public PaymentType()
        {
        }

        /// <summary>
        /// Calls OnPropertyChanged("OutletID") on every set, through the notification method it
        /// inherits from IdNamePairPos.
        /// </summary>
        private int _outletID;
        [DataMember]
        public int OutletID
        {
            get { return _outletID; }
            set { _outletID = value; OnPropertyChanged("OutletID"); }
        }

        /// <summary>
        /// Null until assigned. The setter raises no notification, so replacing the list is silent,
        /// unlike OutletID.
        /// </summary>
        private List<IdNamePairPos> _cardTypeList;
        [DataMember]
        public List<IdNamePairPos> CardTypeList
        {
            get { return _cardTypeList; }
            set { _cardTypeList = value; }
        }

    }


    /// <summary>
    /// The full set of preferences for one outlet and user. It holds one object per settings tab
    /// and many option lists used to fill choices. The tab fields are built eagerly, so a newly
    /// constructed instance has non-null tabs. If DataContractSerializer reads an instance back,
    /// constructors and field initializers do not run, so a tab missing from the payload stays
    /// null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Preferences : NotifyPropertyChangedBase
    {
        public Preferences() { }
        #region New Change ADDED Posting Proc. Field

        /// <summary>
        /// A single key and value pair kept beside the tab objects. Both setters raise change
        /// notifications, while the tab properties below do not.
        /// </summary>
        private string _prefkey;
        private string _prefvalue;

        [DataMember]
        public string PrefKey
        {
            get { return _prefkey; }
            set { _prefkey = value; OnPropertyChanged("PrefKey"); }
        }
        [DataMember]
        public string PrefValue
        {
            get { return _prefvalue; }
            set { _prefvalue = value; OnPropertyChanged("PrefValue"); }
        }
        #endregion
        /// <summary>
        /// Each tab field starts as a new empty instance. Replacing a tab through its setter swaps
        /// the whole object and raises no notification.
        /// </summary>
        private PreferencesGenlTab _PrefGenlTab = new PreferencesGenlTab();

        [DataMember]
        public PreferencesGenlTab PrefGenlTab
        {
            get { return _PrefGenlTab; }
            set { _PrefGenlTab = value; }
        }

        private PreferencesDriverAndPortTab _PrefDriverAndPortTab = new PreferencesDriverAndPortTab();

        [DataMember]
        public PreferencesDriverAndPortTab PrefDriverAndPortTab
        {
            get { return _PrefDriverAndPortTab; }
            set { _PrefDriverAndPortTab = value; }
        }

        PreferencesOutletMemberPointIntegrationTab _PrefMemberOutletPointIntegrationTab = new PreferencesOutletMemberPointIntegrationTab();

        private PreferencesPaymentIntegrationTab _PrefPaymentIntegrationTab = new PreferencesPaymentIntegrationTab();

        [DataMember]
        public PreferencesPaymentIntegrationTab PrefPaymentIntegrationTab
        {
            get { return _PrefPaymentIntegrationTab; }
            set { _PrefPaymentIntegrationTab = value; }
        }

        /// <summary>
        /// These tabs are created here and exposed by the PrefMiscOthersTab,
        /// PrefMiscTableManagementTab and PrefQRCodeSettingsTab properties further down, not next
        /// to their fields.
        /// </summary>
        private PreferencesMiscOthrsTab _PrefMiscOthersTab = new PreferencesMiscOthrsTab();
        private PreferencesMiscTableManagementTab _PrefMiscTableManagementTab = new PreferencesMiscTableManagementTab();
        private PreferencesQRCodeSettingsTab _PreferencesQRCodeSettingsTab = new PreferencesQRCodeSettingsTab();

        private PreferencesMiscMainTab _PrefMiscTab = new PreferencesMiscMainTab();

        [DataMember]
        public PreferencesMiscMainTab PrefMiscTab
        {
            get { return _PrefMiscTab; }
            set { _PrefMiscTab = value; }
        }

        [DataMember]
        public PreferencesMiscOthrsTab PrefMiscOthersTab
        {
            get { return _PrefMiscOthersTab; }
            set { _PrefMiscOthersTab = value; }
        }

        [DataMember]
        public PreferencesMiscTableManagementTab PrefMiscTableManagementTab
        {
            get { return _PrefMiscTableManagementTab; }
            set { _PrefMiscTableManagementTab = value; }
        }

        [DataMember]
        public PreferencesQRCodeSettingsTab PrefQRCodeSettingsTab
        {
            get { return _PreferencesQRCodeSettingsTab; }
            set { _PreferencesQRCodeSettingsTab = value; }
        }

        private PreferencesInvntryBtchNosTab _PrefInvntryBatchNosTab = new PreferencesInvntryBtchNosTab();

        [DataMember]
        public PreferencesInvntryBtchNosTab PrefInvntryBatchNosTab
        {
            get { return _PrefInvntryBatchNosTab; }
            set { _PrefInvntryBatchNosTab = value; }
        }

        private PreferencesOutletTabMain _PrefOutletTab = new PreferencesOutletTabMain();

        [DataMember]
        public PreferencesOutletTabMain PrefOutletTab
        {
            get { return _PrefOutletTab; }
            set { _PrefOutletTab = value; }
        }

        private PreferencesInvntryTab _PrefInvntryTab = new PreferencesInvntryTab();
        [DataMember]
        public PreferencesInvntryTab PrefInvntryTab
        {
            get { return _PrefInvntryTab; }
            set { _PrefInvntryTab = value; }
        }

        PreferencesAccountTab _PrefAccountTab = new PreferencesAccountTab();

        [DataMember]
        public PreferencesAccountTab PrefAccountTab
        {
            get { return _PrefAccountTab; }
            set { _PrefAccountTab = value; }
        }

        /// <summary>
        /// The outlet these preferences belong to. PreferencesArgs carries a member with the same
        /// name and type, but nothing here copies values between the two.
        /// </summary>
        int _outletid;

        [DataMember]
        public int OutletId
        {
            get { return _outletid; }
            set { _outletid = value; }
        }

        #region New Change ADDED Posting Proc. Field
        PreferencesPostingTab _PrefPostingTab = new PreferencesPostingTab();
        [DataMember]
        public PreferencesPostingTab PrefPostingTab
        {
            get { return _PrefPostingTab; }
            set { _PrefPostingTab = value; }
        }

        #endregion

        /// <summary>
        /// A short, not an int, with the same name and type as in PreferencesArgs. This class does
        /// not interpret its value.
        /// </summary>
        private short _iPrintFormatsFilterFlag;

        [DataMember]
        public short PrintFormatsFilterFlag
        {
            get { return _iPrintFormatsFilterFlag; }
            set { _iPrintFormatsFilterFlag = value; }
        }

        /// <summary>
        /// The auto-properties below start at zero, false or null. Each list stays null until the
        /// loader assigns it, so readers must check before enumerating.
        /// </summary>
        [DataMember]
        public int FAMasterType { get; set; }

        [DataMember]
        public bool VATEnabled { get; set; }

        /// <summary>
        /// An array of IdNamePair, unlike the List&lt;IdNamePairPos&gt; option lists below, so it
        /// cannot grow in place.
        /// </summary>
        [DataMember]
        public IdNamePair[] ERPVoucherSettings { get; set; }

        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// These option lists are strings, which matches the string-typed Port, Parity, StopBits
        /// and HandShake fields of PreferencesPoleDisplay.
        /// </summary>
        [DataMember]
        public List<string> PortList { get; set; }
        [DataMember]
        public List<string> ParityList { get; set; }
        [DataMember]
        public List<string> StopBitsList { get; set; }
        [DataMember]
        public List<string> HandshakeList { get; set; }
        [DataMember]
        public List<IdNamePairPos> MemberPointAllocatePaymentMethod { get; set; }
        [DataMember]
        public List<IdNamePairPos> PaymentMethod { get; set; }
        [DataMember]
        public List<IdNamePairPos> MemberType { get; set; }
        [DataMember]
        public List<IdNamePairPos> NotAllowedPaymentMethods { get; set; }
        [DataMember]
        public List<IdNamePairPos> OPTRequiredPaymentType { get; set; }
        [DataMember]
        public List<IdNamePairPos> PrintCopies { get; set; }
        /// <summary>
        /// Holds Outlet nodes, whose Leafs lists can nest further outlets beneath each entry.
        /// </summary>
        [DataMember]
        public List<Outlet> OutletList { get; set; }
        [DataMember]
        public List<IdNamePair> DynamicSetServiceCharges { get; set; }
        [DataMember]
        public List<IdNamePairPos> OrderTypes { get; set; }
        [DataMember]
        public List<IdNamePairPos> PreFillPaymentTypeInReadOnlyMode { get; set; }
        [DataMember]
        public List<IdNamePairPos> MemberSelectionRMS { get; set; }
        [DataMember]
        public List<IdNamePairPos> ConfirmationForPrinting { get; set; }
        [DataMember]
        public List<IdNamePairPos> DefaultSearchBy { get; set; }
        [DataMember]
        public List<IdNamePairPos> DefaultSearchByMember { get; set; }
        [DataMember]
        public List<IdNamePairPos> AutoFillQuickCreate { get; set; }
        [DataMember]
        public List<IdNamePairPos> DefaultScreenForCashier { get; set; }
        [DataMember]
        public List<CustomerKeyInformation> CustomerKeyInformation { get; set; }
        [DataMember]
        public List<IdNamePairPos> PaymentIntegrationType { get; set; }
        [DataMember]
        public List<IdNamePairPos> PaymentIntegrationProvider { get; set; }
        [DataMember]
        public List<IdNamePairPos> Category { get; set; }
    }

    /* Sub Class PreferencesArgs */
    [Serializable]
    [DataContract]
    public class PreferencesArgs
    {
        /// <summary>
        /// Carries the inputs for preferences: the OutletId, UserId, FAMasterType, VATEnabled and
        /// PrintFormatsFilterFlag values that also appear on Preferences, plus tag names and
        /// tax-related ints. All properties default to zero, false or null.
        /// </summary>
        public PreferencesArgs()
        {
        }

        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int FAMasterType { get; set; }

        [DataMember]
        public bool VATEnabled { get; set; }

        [DataMember]
        public short PrintFormatsFilterFlag { get; set; }

        /// <summary>
        /// AccountTagName and FATagTableName are null unless set, so code that reads them must
        /// handle null.
        /// </summary>
        [DataMember]
        public string AccountTagName { get; set; }

        [DataMember]
        public string FATagTableName { get; set; }

        /// <summary>
        /// Jurisdiction, PlaceOfSupply and Taxable are plain ints with no range check here; zero is
        /// what an unset value reads as.
        /// </summary>
        [DataMember]
        public int Jurisdiction { get; set; }

        [DataMember]
        public int PlaceOfSupply { get; set; }

        [DataMember]
        public int Taxable { get; set; }

    }

    /* PreferencesDriverAndPortTab */
    [Serializable]
    [DataContract]
    public class PreferencesDriverAndPortTab : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Device and port settings, mostly stored as int codes. It inherits
        /// NotifyPropertyChangedBase, yet none of its setters call OnPropertyChanged, so changes
        /// here are silent.
        /// </summary>
        public PreferencesDriverAndPortTab() { }
        private int _iDriver;
        private int _iDrawerPort;
        private int _iPrintPort;
        private int _iLineDisPort;
        private int _iWeightMacPort;
        private int _iMacType;
        /// <summary>
        /// Unlike the tab objects in Preferences, this nested settings object is not created up
        /// front. It stays null until assigned, so readers must check before using it.
        /// </summary>
        private PreferencesPoleDisplay _poleDisplaySettins;
        [DataMember]
        public PreferencesPoleDisplay PoleDisplaySettings
        {
            get { return _poleDisplaySettins; }
            set { _poleDisplaySettins = value; }
        }

        [DataMember]
        public int Driver
        {
            get { return _iDriver; }
            set { _iDriver = value; }
        }
        [DataMember]
        public int DrawerPort
        {
            get { return _iDrawerPort; }
            set { _iDrawerPort = value; }
        }
        [DataMember]
        public int PrintPort
        {
            get { return _iPrintPort; }
            set { _iPrintPort = value; }
        }
        [DataMember]
        public int LineDisPort
        {
            get { return _iLineDisPort; }
            set { _iLineDisPort = value; }
        }
        [DataMember]
        public int WeightMacPort
        {
            get { return _iWeightMacPort; }
            set { _iWeightMacPort = value; }
        }
        [DataMember]
        public int MacType
        {
            get { return _iMacType; }
            set { _iMacType = value; }
        }
    }

    /// <summary>
    /// Pole display and cash drawer settings, all stored as strings except UsePoleDisplay. Every
    /// setter calls OnPropertyChanged with its own property name.
    /// </summary>
    [Serializable]
    public class PreferencesPoleDisplay : NotifyPropertyChangedBase
    {
        public PreferencesPoleDisplay() { }

        private string _iDriver;
        private string _iPort;
        private string _diviceName;
        /// <summary>
        /// BaudRate, Parity, DataBits and StopBits are strings, so any text can be stored. Parsing
        /// and checking them is left to whoever opens the port.
        /// </summary>
        private string _iBaudRate;
        private string _iParity;
        private string _iDataBits;
        private string _iStopBits;
        private string _iHandShake;
        private string _PrinterName;
        /// <summary>
        /// Stored exactly as given. This class neither encodes the command nor checks what it
        /// contains.
        /// </summary>
        private string _CashDrawerCommand;
        private bool _UsePoleDisplay;
        [DataMember]
        public string Driver
        {
            get { return _iDriver; }
            set { _iDriver = value; OnPropertyChanged("Driver"); }
        }
        [DataMember]
        public string Port
        {
            get { return _iPort; }
            set { _iPort = value; OnPropertyChanged("Port"); }
        }
        [DataMember]
        public string DiviceName
        {
            get { return _diviceName; }
            set { _diviceName = value; OnPropertyChanged("DiviceName"); }
        }
        [DataMember]
        public string BaudRate
        {
            get { return _iBaudRate; }
            set { _iBaudRate = value; OnPropertyChanged("BaudRate"); }
        }
        [DataMember]
        public string Parity
        {
            get { return _iParity; }
            set { _iParity = value; OnPropertyChanged("Parity"); }
        }
        [DataMember]
        public string DataBits
        {
            get { return _iDataBits; }
            set { _iDataBits = value; OnPropertyChanged("DataBits"); }
        }
        [DataMember]
        public string StopBits
        {
            get { return _iStopBits; }
            set { _iStopBits = value; OnPropertyChanged("StopBits"); }
        }
        [DataMember]
        public string HandShake
        {
            get { return _iHandShake; }
            set { _iHandShake = value; OnPropertyChanged("HandShake"); }
        }
        [DataMember]
        public string PrinterName
        {
            get { return _PrinterName; }
            set { _PrinterName = value; OnPropertyChanged("PrinterName"); }
        }
        [DataMember]
        public string CashDrawerCommand
        {
            get { return _CashDrawerCommand; }
            set { _CashDrawerCommand = value; OnPropertyChanged("CashDrawerCommand"); }
        }
        [DataMember]
        public bool UsePoleDisplay
        {
            get { return _UsePoleDisplay; }
            set { _UsePoleDisplay = value; OnPropertyChanged("UsePoleDisplay"); }
        }
    }

    /// <summary>
    /// The values to show on a pole display for one update: flags that choose the layout, message
    /// text, company name, line contents and the net amount, plus printer and drawer details. It
    /// has no base class, so nothing is notified when values change.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PoleDisplayDataStruct
    {
        [DataMember]
        public bool PoleDisplay { get; set; }
        [DataMember]
        public bool DispProdLine1AndQtyLine2 { get; set; }
        [DataMember]
        public bool BaseCurrencySymbol { get; set; }
        [DataMember]
        public string MessageToDisplay { get; set; }

        [DataMember]
        public string CompanyName { get; set; }

        /// <summary>
        /// Line1, Line2, Line3 and Nett are typed as object, so any value can be assigned. With
        /// DataContractSerializer, primitive values such as strings and numbers serialize, but
        /// other runtime types would have to be declared as known types.
        /// </summary>
        [DataMember]
        public object Line1 { get; set; }

        [DataMember]
        public object Line2 { get; set; }

        [DataMember]
        public object Line3 { get; set; }

        [DataMember]
        public object Nett { get; set; }
        /// <summary>
        /// PrinterName and CashDrawerCommand repeat the same-named settings in
        /// PreferencesPoleDisplay. Nothing here copies between them, so the caller fills these from
        /// the settings.
        /// </summary>
        [DataMember]
        public string PrinterName { get; set; }
        [DataMember]
        public string CashDrawerCommand { get; set; }
    }
    
}
