/*
 * Defines serializable transport objects for messages between outlets and counters, along with
 * outlet grouping, payment import/export, payment round-off and billing results. A
 * MessageBroadCasting header carries its text, image, sender and receiver, and lists
 * MessageBroadCastingDetails rows that each hold a counter id, read flag, status and modification
 * stamp. ViewConversationCriteria holds the outlet, counter, date and time values for selecting a
 * conversation, and MessageBroadCastingImportExport wraps a list of messages with a master string.
 * Properties simply store what is assigned with no validation, and only the setters that call
 * OnPropertyChanged report changes. Because DataMember attributes set no Name, each property name
 * is also its serialized name, so renaming one changes the data exchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;
namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// XmlRoot with no arguments makes XmlSerializer use the class name as the root element, while
    /// Serializable and DataContract cover other serializers, so a rename can affect several
    /// formats at once.
    /// </summary>
    [System.Serializable]
    [DataContract]
    [System.Xml.Serialization.XmlRoot]
    public class MessageBroadCasting : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backs SerialNo, which is declared much further down in the class.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iSerialNo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iFromOutletId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sFromOutletName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iToOutletId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sToOutletName;


        /// <summary>
        /// TimeString, DateString, Time, Date, DateInt, TimeInt, OriDate, OriTime, CreatedDate and
        /// ClosingDate each store an independent value; no setter fills one from another, so a
        /// caller must set every form it relies on.
        /// </summary>
        [DataMember]
        public string TimeString { get; set; }
        [DataMember]
        public string DateString { get; set; }

        [DataMember]
        public DateTime Time { get; set; }

        /// <summary>
        /// Date keeps an explicit field while the neighbouring Time is an auto-property; both
        /// default to DateTime.MinValue.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _dtDate;

        [DataMember]
        public DateTime Date
        {
            get { return _dtDate; }
            set { _dtDate = value; }
        }

        [DataMember]
        public int Id
        {
            get { return _iId; }
            set { _iId = value; }
        }

        [DataMember]
        public int FromOutletId
        {
            get { return _iFromOutletId; }
            set { _iFromOutletId = value; }
        }

        [DataMember]
        public string FromOutletName
        {
            get { return _sFromOutletName; }
            set { _sFromOutletName = value; }
        }

        [DataMember]
        public int ToOutletId
        {
            get { return _iToOutletId; }
            set { _iToOutletId = value; }
        }

        [DataMember]
        public string ToOutletName
        {
            get { return _sToOutletName; }
            set { _sToOutletName = value; }
        }

        /// <summary>
        /// OriDate and OriTime are separate strings from DateString and TimeString; nothing here
        /// copies between them.
        /// </summary>
        [DataMember]
        public string OriDate { get; set; }
        [DataMember]
        public string OriTime { get; set; }

        
     
        #region Message_BroadCasting Fields
        /// <summary>
        /// Backing fields for DateInt, TimeInt, Message, Image and Open.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sMessage;

        /// <summary>
        /// Image returns the stored array itself, so changes made to that array are visible through
        /// the property; ImageStr below is a separate string that is not produced from it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] _bImage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bSend;
        #endregion

        [DataMember]
        public int DateInt
        {
            get { return _iDate; }
            set { _iDate = value; }
        }

        [DataMember]
        public int TimeInt
        {
            get { return _iTime; }
            set { _iTime = value; }
        }

        [DataMember]
        public string Message
        {
            get { return _sMessage; }
            set { _sMessage = value; }
        }

        /// <summary>
        /// Open reads and writes _bSend, so searching for either name alone will not find the
        /// other.
        /// </summary>
        [DataMember]
        public bool Open
        {
            get { return _bSend; }
            set { _bSend = value; }
        }

        [DataMember]
        public byte[] Image
        {
            get { return _bImage; }
            set { _bImage = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _Print;
        /// <summary>
        /// Print is the only property in this class whose setter calls OnPropertyChanged; it raises
        /// even when the new value equals the old one, and listeners hear nothing when the other
        /// properties change.
        /// </summary>
        [DataMember]
        public bool Print
        {
            get
            {
                return _Print;
            }
            set
            {
                _Print = value;
                OnPropertyChanged("Print");

            }
        }
        /// <summary>
        /// The From counter values are auto-properties, while ToCounterId and ToCounterName use the
        /// _iCounterId and _sCounterName fields below.
        /// </summary>
        [DataMember]
        public int FromCounterId { get; set; }

        [DataMember]
        public string FromCounterName { get; set; }

        /// <summary>
        /// Despite its general name, _iCounterId backs only ToCounterId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iCounterId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sCounterName;

        [DataMember]
        public int ToCounterId
        {
            get { return _iCounterId; }
            set { _iCounterId = value; }
        }

        [DataMember]
        public string ToCounterName
        {
            get { return _sCounterName; }
            set { _sCounterName = value; }
        }

        #region Round3 New fields
        /// <summary>
        /// Backing fields for CreatedBy, LocationId, CreatedDate, ClosingDate and SourceId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CreatedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _LocationId;

        /// <summary>
        /// CreatedDate and ClosingDate are long, unlike the int DateInt and the DateTime Date;
        /// nothing here converts between these forms.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _CreatedDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _ClosingDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SourceId;

        #endregion

        #region Bullet 35 Properties

        [DataMember]
        public int CreatedBy
        {
            get { return _CreatedBy; }
            set { _CreatedBy = value; }
        }

        [DataMember]
        public int LocationId
        {
            get { return _LocationId; }
            set { _LocationId = value; }
        }

        [DataMember]
        public long CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }

        [DataMember]
        public long ClosingDate
        {
            get { return _ClosingDate; }
            set { _ClosingDate = value; }
        }
        [DataMember]
        public int SourceId
        {
            get { return _SourceId; }
            set { _SourceId = value; }
        }

        /// <summary>
        /// SerialNo is grouped here but reads the _iSerialNo field declared at the top of the
        /// class.
        /// </summary>
        [DataMember]
        public int SerialNo
        {
            get { return _iSerialNo; }
            set { _iSerialNo = value; }
        }
        #endregion

        #region Round3 2nd Enhancement Fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<MessageBroadCastingDetails> _MsgBrdCastingDetails;
        /// <summary>
        /// The property name is used as stored; since the serialized name comes from it, renaming
        /// it breaks data exchanged under the old name. It stays null until a list is assigned.
        /// </summary>
        [DataMember]
        public List<MessageBroadCastingDetails> MessageMroadCastingDetails
        {
            get
            {
                return _MsgBrdCastingDetails;
            }
            set
            {
                _MsgBrdCastingDetails = value;
            }
        }

        /// <summary>
        /// These auto-properties sit beside FromOutletName, ToOutletName and the counter names; no
        /// code keeps the combined names in step with those separate values.
        /// </summary>
        [DataMember]
        public int DetailsId { get; set; }

        [DataMember]
        public string FromOutletCounter { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public string ToOutletCounterName { get; set; }

        [DataMember]
        public string ImageStr { get; set; }
        #endregion
    }

    /// <summary>
    /// Holds one row of a message's details: a counter, whether it is read, a short status and who
    /// modified it, where and when. It does not derive from NotifyPropertyChangedBase, so its
    /// setters raise no change events.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class MessageBroadCastingDetails
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iCounterId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bIsRead;

        /// <summary>
        /// Status is a raw short with no codes defined here; any value is accepted.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _Status;

        /// <summary>
        /// ModifiedDate and SyncReceivedDate are both long, and the class keeps no ordering between
        /// them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _ModifiedDate;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ModifiedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _EditedFrom;

        [DataMember]
        public int Id
        {
            get { return _iId; }
            set { _iId = value; }
        }

        [DataMember]
        public int CounterId
        {
            get { return _iCounterId; }
            set { _iCounterId = value; }
        }

        [DataMember]
        public bool IsRead
        {
            get { return _bIsRead; }
            set { _bIsRead = value; }
        }

        [DataMember]
        public int ModifiedBy
        {
            get
            {
                return _ModifiedBy;
            }
            set
            {
                _ModifiedBy = value;
            }
        }


        /// <summary>
        /// EditingLocation is an auto-property beside the field-backed members.
        /// </summary>
        [DataMember]
        public int EditingLocation { get; set; }

        [DataMember]
        public long ModifiedDate
        {
            get
            {
                return _ModifiedDate;
            }
            set
            {
                _ModifiedDate = value;
            }
        }

        [DataMember]
        public short Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
            }
        }
        [DataMember]
        public bool EditedFrom
        {
            get
            {
                return _EditedFrom;
            }
            set
            {
                _EditedFrom = value;
            }
        }
        [DataMember]
        public long SyncReceivedDate { get; set; }
    }
    /// <summary>
    /// Carries the values that select a conversation: outlets, counters, date and time bounds and a
    /// MessageType. Dates and times are plain ints, and nothing checks that FromDate is not after
    /// ToDate; unset values stay 0.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class ViewConversationCriteria
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _FromOutletId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ToOutletId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _FromDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ToDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _FromTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ToTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CounterId;

        [DataMember]
        public int FromOutletId
        {
            get { return _FromOutletId; }
            set { _FromOutletId = value; }
        }

        /// <summary>
        /// FromCounterId is an auto-property, while CounterId below is backed by _CounterId.
        /// </summary>
        [DataMember]
        public int FromCounterId { get; set; }

        [DataMember]
        public int ToOutletId
        {
            get { return _ToOutletId; }
            set { _ToOutletId = value; }
        }

        [DataMember]
        public int FromDate
        {
            get { return _FromDate; }
            set { _FromDate = value; }
        }

        [DataMember]
        public int ToDate
        {
            get { return _ToDate; }
            set { _ToDate = value; }
        }

        [DataMember]
        public int FromTime
        {
            get { return _FromTime; }
            set { _FromTime = value; }
        }

        [DataMember]
        public int ToTime
        {
            get { return _ToTime; }
            set { _ToTime = value; }
        }

        [DataMember]
        public int CounterId
        {
            get { return _CounterId; }
            set { _CounterId = value; }
        }

        /// <summary>
        /// The property shares its type's name, which C# allows; inside this class the name
        /// MessageType refers to the property.
        /// </summary>
        [DataMember]
        public MessageType MessageType { get; set; }
    }

    /// <summary>
    /// Wraps a list of messages with a master string; the list is null until assigned.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MessageBroadCastingImportExport : ImportExportBase
    {
        [DataMember]
        public List<MessageBroadCasting> MessageBroadCastingList { get; set; }

        [DataMember]
        public string MasterDataForMessage { get; set; }
    }

    /// <summary>
    /// Carries an OldId/NewId pair, an OldBodyId/NewBodyId pair and a short FromScreen value, all
    /// stored as given.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class OldNewMasterIds
    {
        #region Variables

        /// <summary>
        /// The int fields omit the underscore prefix that _FromScreen uses.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iOldId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iNewId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iOldBodyId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iNewBodyId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _FromScreen; 
        #endregion

        #region Properties
        [DataMember]
        public int OldId
        {
            get { return iOldId; }
            set { iOldId = value; }
        }
        [DataMember]
        public int NewId
        {
            get { return iNewId; }
            set { iNewId = value; }
        }
        [DataMember]
        public int OldBodyId
        {
            get { return iOldBodyId; }
            set { iOldBodyId = value; }
        }
        [DataMember]
        public int NewBodyId
        {
            get { return iNewBodyId; }
            set { iNewBodyId = value; }
        }

        [DataMember]
        public short FromScreen
        {
            get { return _FromScreen; }
            set { _FromScreen = value; }
        } 
        #endregion
    }

    /// <summary>
    /// Groups and Leafs both hold Outlet items, so only the list an item is in tells them apart.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class OutletsGroup
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _outletID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iTreeTypeID;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<Outlet> _Groups;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<Outlet> _Leafs;

        /// <summary>
        /// RecordCount, RowNumber and Count are stored ints; none is computed from the lengths of
        /// Groups or Leafs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iRecordCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iRowNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iCount;

        [DataMember]
        public int OutletID
        {
            get { return _outletID; }
            set { _outletID = value; }
        }

        [DataMember]
        public int TreeTypeID
        {
            get { return iTreeTypeID; }
            set { iTreeTypeID = value; }
        }


        /// <summary>
        /// Backs IncludeGroups, though declared between other properties; it defaults to false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _includeGroups;

        [DataMember]
        public List<Outlet> Groups
        {
            get { return _Groups; }
            set { _Groups = value; }
        }

        [DataMember]
        public List<Outlet> Leafs
        {
            get { return _Leafs; }
            set { _Leafs = value; }
        }

        [DataMember]
        public int RecordCount
        {
            get { return iRecordCount; }
            set { iRecordCount = value; }
        }

        [DataMember]
        public int RowNumber
        {
            get { return iRowNumber; }
            set { iRowNumber = value; }
        }
        [DataMember]
        public int Count
        {
            get { return iCount; }
            set { iCount = value; }
        }
        [DataMember]
        public bool IncludeGroups
        {
            get { return _includeGroups; }
            set { _includeGroups = value; }
        }
    }

    /// <summary>
    /// Bundles payment headers with transaction ids and a sync date range for import or export.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PaymentDetailsImportExport : ImportExportBase
    {
        /// <summary>
        /// TransactionIDs is an Int64 array, while the sync dates are Int32.
        /// </summary>
        [DataMember]
        public Int64[] TransactionIDs { get; set; }
        [DataMember]
        public List<PaymentHeader> PaymentDetails { get; set; }
        /// <summary>
        /// IsPaymentDetailsExists is stored on its own and is not derived from whether
        /// PaymentDetails has items.
        /// </summary>
        [DataMember]
        public bool IsPaymentDetailsExists { get; set; }
        [DataMember]
        public Int32 SyncStartDate { get; set; }
        [DataMember]
        public Int32 SyncEndDate { get; set; }
    }

    /// <summary>
    /// Holds round-off settings for one payment type, and most setters raise change events.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PaymentRoundOff : NotifyPropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string paymentType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IdNamePairPos> roundOffs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _roundoffValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sroundoffValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _roundOffType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _roundOffTypeName;

        [DataMember]
        public string PaymentType
        {
            get
            {
                return paymentType;
            }

            set
            {
                paymentType = value;
                OnPropertyChanged("PaymentType");
            }
        }

        /// <summary>
        /// RoundOffs is the only property here whose setter does not call OnPropertyChanged, so
        /// replacing the list is not reported to listeners.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> RoundOffs
        {
            get
            {
                return roundOffs;
            }

            set
            {
                roundOffs = value;
            }
        }

        [DataMember]
        public double RoundoffValue
        {
            get
            {
                return _roundoffValue;
            }

            set
            {
                _roundoffValue = value;
                OnPropertyChanged("RoundoffValue");
            }
        }

        /// <summary>
        /// RoundoffValueString is independent of RoundoffValue: setting RoundoffValue to 0.5 leaves
        /// the string unchanged, so callers must update both.
        /// </summary>
        [DataMember]
        public string RoundoffValueString
        {
            get
            {
                return _sroundoffValue;
            }

            set
            {
                _sroundoffValue = value;
                OnPropertyChanged("RoundoffValueString");
            }
        }

        [DataMember]
        public int RoundOffType
        {
            get
            {
                return _roundOffType;
            }

            set
            {
                _roundOffType = value;
                OnPropertyChanged("RoundOffType");
            }
        }

        [DataMember]
        public string RoundOffTypeName
        {
            get
            {
                return _roundOffTypeName;
            }

            set
            {
                _roundOffTypeName = value;
                OnPropertyChanged("RoundOffTypeName");
            }
        }
    }

    /// <summary>
    /// Groups a billing result: line-wise header rows, a scheme discount amount, free items and
    /// messages; it raises no change events.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class POSBilling
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<CustLineWise> _headerList;

        /// <summary>
        /// A plain double with no rounding applied here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _schemeDiscAmt;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Product> _freeItems;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<string> _messages;


        [DataMember]
        public List<CustLineWise> HeaderList
        {
            get { return _headerList; }
            set { _headerList = value; }
        }

        [DataMember]
        public double SchemeDiscAmt
        {
            get { return _schemeDiscAmt; }
            set { _schemeDiscAmt = value; }
        }

        [DataMember]
        public List<Product> FreeItems
        {
            get { return _freeItems; }
            set { _freeItems = value; }
        }

        /// <summary>
        /// The messages list is null until assigned, so callers must create it before adding text.
        /// </summary>
        [DataMember]
        public List<string> Messages
        {
            get { return _messages; }
            set { _messages = value; }
        }
    }



}
