/*
 * Holds one member's points-balance record as a serializable data object whose main identifying
 * and balance properties raise PropertyChanged when set, so bound views can refresh. Each
 * notifying property stores into a private backing field and then calls OnPropertyChanged with its
 * own name. Auto-implemented properties near the end carry the remaining values without any
 * notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// DataContractSerializer picks up only members marked DataMember, while the Serializable
    /// attribute lets field-based serializers work on the same type.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MemberPointsBalBody : INotifyPropertyChanged
    {
        /// <summary>
        /// Never-browsable backing fields keep the debugger view down to the public properties, so
        /// the same values are not listed twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _iId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _iOpeningBalanceId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iMemberTypeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sMemberTypeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iMemberId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sMemberName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MemberCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sCardNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _dOpeningPoints;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bIsEdited;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bDelete;
        /// <summary>
        /// Every setter calls this without comparing old and new values, so assigning an unchanged
        /// value still raises the event. If no handler is attached, the null check means nothing
        /// happens.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }
        /// <summary>
        /// Bound UI or other listeners subscribe here. The name passed in the event args must match
        /// the property name exactly for bindings to update.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public long Id
        {
            get { return _iId; }
            set { _iId = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// TransactionId has no DataMember attribute, so DataContractSerializer leaves it out. It
        /// also raises no change notification.
        /// </summary>
        public long TransactionId { get; set; }
        [DataMember]
        public long OpeningBalanceId
        {
            get { return _iOpeningBalanceId; }
            set { _iOpeningBalanceId = value; OnPropertyChanged("OpeningBalanceId"); }
        }
        [DataMember]
        public int MemberTypeId
        {
            get { return iMemberTypeId; }
            set { iMemberTypeId = value; OnPropertyChanged("MemberTypeId"); }
        }
        [DataMember]
        public string MemberTypeName
        {
            get { return sMemberTypeName; }
            set { sMemberTypeName = value; OnPropertyChanged("MemberTypeName"); }
        }
        [DataMember]
        public int MemberId
        {
            get { return _iMemberId; }
            set { _iMemberId = value; OnPropertyChanged("MemberId"); }
        }
        [DataMember]
        public string MemberName
        {
            get { return _sMemberName; }
            set { _sMemberName = value; OnPropertyChanged("MemberName"); }
        }
        [DataMember]
        public string MemberCode
        {
            get { return _MemberCode; }
            set { _MemberCode = value; OnPropertyChanged("MemberCode"); }
        }
        [DataMember]
        public string CardNumber
        {
            get { return sCardNumber; }
            set { sCardNumber = value; OnPropertyChanged("CardNumber"); }
        }
        [DataMember]
        public double OpeningBalancePoints
        {
            get { return _dOpeningPoints; }
            set { _dOpeningPoints = value; OnPropertyChanged("OpeningBalancePoints"); }
        }
        [DataMember]
        public bool IsNewEdited
        {
            get { return _bIsEdited; }
            set { _bIsEdited = value; OnPropertyChanged("IsNewEdited"); }
        }
        /// <summary>
        /// Deleted notifies listeners, but it has no DataMember attribute, so
        /// DataContractSerializer does not carry it.
        /// </summary>
        public bool Deleted
        {
            get { return _bDelete; }
            set { _bDelete = value; OnPropertyChanged("Deleted"); }
        }
        /// <summary>
        /// From here down, properties are auto-implemented and raise no PropertyChanged. If code
        /// changes one of them, bound views are not told to refresh.
        /// </summary>
        [DataMember]
        public long ExpiryDate
        {
            get;
            set;
        }

        [DataMember]
        public bool ImportedFlag { get; set; }
        [DataMember]
        public bool RedemptionFlag { get; set; }
        [DataMember]
        public bool ExpiryUpdate { get; set; }
        [DataMember]
        public int Status { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }
        [DataMember]
        public int SourceId { get; set; }
        [DataMember]
        public long SyncReceiveDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        
        [DataMember]
        public int OutletId { get; set; }
        [DataMember]
        public string VoucherNo { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        /// <summary>
        /// Fields keep their defaults: zero for numbers, false for flags and null for strings.
        /// DataContractSerializer builds instances without running this constructor, so setup
        /// placed here would be skipped on deserialization.
        /// </summary>
        public MemberPointsBalBody()
        {
        }
    }
}
