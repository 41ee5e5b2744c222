/*
 * Describes one refund rule as a day range plus an allowed payment type given both by name and by
 * id, and every setter raises change notification so bound editors refresh.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class RefundAllowedCriteria : NotifyPropertyChangedBase
    {
        /// <summary>
        /// No check keeps FromDays at or below ToDays, so a pair such as 30 and 7 is stored as
        /// given, and negative values are accepted too.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _FromDays;
        [DataMember]
        public int FromDays
        {
            get { return _FromDays; }
            set { _FromDays = value; OnPropertyChanged("FromDays"); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ToDays;
        [DataMember]
        public int ToDays
        {
            get { return _ToDays; }
            set { _ToDays = value; OnPropertyChanged("ToDays"); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _AllowedPaymentType;
        [DataMember]
        public string AllowedPaymentType
        {
            get { return _AllowedPaymentType; }
            set { _AllowedPaymentType = value; OnPropertyChanged("AllowedPaymentType"); }
        }

        /// <summary>
        /// Kept as a string separate from AllowedPaymentType; setting one does not update the
        /// other.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _AllowedPaymentTypeId;
        [DataMember]
        public string AllowedPaymentTypeId
        {
            get { return _AllowedPaymentTypeId; }
            set { _AllowedPaymentTypeId = value; OnPropertyChanged("AllowedPaymentTypeId"); }
        }

    }
}
