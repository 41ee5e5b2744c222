/*
 * Data holders for employee records: EmployeeRecord carries identity, designation and per-employee
 * transaction and discount limits, BillingUser pairs a user name with a counter name, and Example
 * holds an ID with a validity window. None of the types computes or checks anything, so values are
 * read back exactly as set. In EmployeeRecord only EmployeeName, DesignationName and IsSelected
 * call the inherited OnPropertyChanged, so setting any other property sends no change
 * notification. Every public property carries [DataMember], so each one is included in data
 * contract serialization.
 */
using Focus.Pos.BusinessObjects;
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class EmployeeRecord : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields are hidden from the debugger's variable view by DebuggerBrowsable(Never);
        /// inspect the matching public properties instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _MasterId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _EmployeeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _EmployeeCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _EmployeeAlias;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _DesignationId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DesignationName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _IsSelected;
        /// <summary>
        /// UserId, UserName and UserType are plain auto-properties, so setting them raises no
        /// change notification.
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public UserType UserType { get; set; }

        /// <summary>
        /// This setter stores the value silently, as do the setters of EmployeeCode, EmployeeAlias
        /// and DesignationId, so no change notification goes out when any of them is set.
        /// </summary>
        [DataMember]
        public int MasterId
        {
            get
            {
                return _MasterId;
            }
            set
            {
                _MasterId = value;
            }
        }

        [DataMember]
        public string EmployeeName
        {
            get
            {
                return _EmployeeName;
            }
            set
            {
                _EmployeeName = value;
                // The property name is passed as a string literal, so renaming EmployeeName must
                // update this literal too, or the notification will name a property that no longer
                // exists.
                OnPropertyChanged("EmployeeName");
            }
        }
        [DataMember]
        public string EmployeeCode
        {
            get
            {
                return _EmployeeCode;
            }
            set
            {
                _EmployeeCode = value;
            }
        }

        [DataMember]
        public string EmployeeAlias
        {
            get
            {
                return _EmployeeAlias;
            }
            set
            {
                _EmployeeAlias = value;
            }
        }

        [DataMember]
        public int DesignationId
        {
            get
            {
                return _DesignationId;
            }
            set
            {
                _DesignationId = value;
            }
        }

        [DataMember]
        public string DesignationName
        {
            get
            {
                return _DesignationName;
            }
            set
            {
                _DesignationName = value;
                OnPropertyChanged("DesignationName");
            }
        }
        /// <summary>
        /// These limits are stored as given, with no range check, so zero or negative values pass
        /// through unchanged and any meaning of zero is left to the code that reads them.
        /// </summary>
        [DataMember]
        public decimal MaxCrTrans { get; set; }
        [DataMember]
        public decimal MaxRetTrans { get; set; }
        [DataMember]
        public bool MaxCrTransApprovalReq { get; set; }
        [DataMember]
        public bool MaxRetTransApprovalReq { get; set; }
        [DataMember]
        public decimal MaxDiscountPerTransPercentage { get; set; }
        [DataMember]
        public decimal MaxDiscountPerTransAmt { get; set; }
        [DataMember]
        public decimal MaxDiscountPerShiftPercentage { get; set; }
        [DataMember]
        public decimal MaxDiscountPerShiftAmt { get; set; }
        [DataMember]
        public decimal MaxShortagePerEOD { get; set; }
        [DataMember]
        public bool DiscountPerDay { get; set; }
        [DataMember]
        public bool DiscountPerShift { get; set; }
        [DataMember]
        public bool DiscountPerEOD { get; set; }
        /// <summary>
        /// CutOffPrice is a short, so it holds only values from -32768 to 32767.
        /// </summary>
        [DataMember]
        public short CutOffPrice { get; set; }

        /// <summary>
        /// The setter does not compare old and new values, so it raises a notification on every
        /// set, even when the value is unchanged.
        /// </summary>
        [DataMember]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        [DataMember]
        public int CounterId { get; set; }
        [DataMember]
        public int OutletId { get; set; }
        /// <summary>
        /// This is a byte, so it holds 0 to 255, and this class gives those values no meaning.
        /// </summary>
        [DataMember]
        public byte MaximumDiscountAllowedFor { get; set; }
        [DataMember]
        public decimal MaximumDiscountAllowed { get; set; }
        /// <summary>
        /// This is null until assigned, and setting it sends no notification.
        /// </summary>
        [DataMember]
        public EmployeeDiscountDefinition MaximumDiscountRestriction { get; set; }
    }

    /// <summary>
    /// A name pair with no behaviour; both strings are null until set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BillingUser
    {
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string CounterName { get; set; }
    }

    /// <summary>
    /// Unlike the other types here, Example has [DataContract] but not [Serializable]. ValidFrom
    /// and ValidTill default to DateTime.MinValue, and nothing checks that ValidFrom is not after
    /// ValidTill.
    /// </summary>
    [DataContract]
    public class Example
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _dValidFrom;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _dValidTill;

        [DataMember]
        public int ID
        {
            get { return _iID; }
            set { _iID = value; }
        }

        [DataMember]
        public DateTime ValidFrom
        {
            get { return _dValidFrom; }
            set { _dValidFrom = value; }
        }

        [DataMember]
        public DateTime ValidTill
        {
            get { return _dValidTill; }
            set { _dValidTill = value; }
        }
    }
}
