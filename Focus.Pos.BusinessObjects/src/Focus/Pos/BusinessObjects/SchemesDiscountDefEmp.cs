/*
 * Holds one employee-type entry of a discount scheme as a serializable object that a view can bind
 * to. Each public property wraps a private field. Most setters store the value and then call the
 * inherited OnPropertyChanged with the property's own name. A few, such as Id and StatusId, store
 * the value silently. No setter checks its value or compares it with the old one, so a notifying
 * property raises its event on every assignment, even when the value is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Data.SqlClient;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Both serialization routes are marked. Under [DataContract], DataContractSerializer writes
    /// only the [DataMember] properties below, while [Serializable] lets the binary formatter copy
    /// the private fields directly, including the compiler-made fields behind SourceId and
    /// LocationId. Renaming a field or a property therefore changes what either route reads and
    /// writes.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemesDiscountDefEmp : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The backing fields are hidden from the debugger's variable windows, so only the
        /// properties show there. Each name field holds display text kept beside a numeric code,
        /// and nothing in this class keeps a code and its name in step.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iHeaderID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iEmployeeType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _iEmployeeTypeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _discount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _disctype;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _discounttypename;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Remarks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isselected;
        /// <summary>
        /// _sProductIds has no DebuggerBrowsable attribute, so unlike its neighbours it still
        /// appears in the debugger beside ProductIds.
        /// </summary>
        private string _sProductIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bCombineWithOtherSchemes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _TreeID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _prodselcriteriaid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Schemes_Body2> _MandatoryItemsList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iStatusId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _TreeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _CombineType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iMndtryItemsFlag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _iMndtryItemsFlagName;


        /// <summary>
        /// The setter stores any int, including zero or a negative value, and then raises HeaderID.
        /// Every notifying setter here assigns first and notifies second, so a listener that reads
        /// the property inside its handler already sees the new value.
        /// </summary>
        [DataMember]
        public int HeaderID
        {
            get { return this._iHeaderID; }
            set
            {
                _iHeaderID = value;
                this.OnPropertyChanged("HeaderID");
            }
        }
        /// <summary>
        /// EmployeeType and EmployeeTypeName are set independently, and each raises only its own
        /// notification, so a caller that changes the code must also set the name to keep a display
        /// consistent.
        /// </summary>
        [DataMember]
        public int EmployeeType
        {
            get { return this._iEmployeeType; }
            set
            {
                _iEmployeeType = value;
                this.OnPropertyChanged("EmployeeType");
            }
        }
        [DataMember]
        public string EmployeeTypeName
        {
            get { return this._iEmployeeTypeName; }
            set
            {
                _iEmployeeTypeName = value;
                this.OnPropertyChanged("EmployeeTypeName");
            }
        }
        /// <summary>
        /// Discount is a double, and its kind is held separately in the short DiscType. Nothing
        /// here ties the two together, so how the number is applied is left to the code that reads
        /// DiscType.
        /// </summary>
        [DataMember]
        public double Discount
        {
            get { return this._discount; }
            set
            {
                _discount = value;
                this.OnPropertyChanged("Discount");
            }
        }
        [DataMember]
        public short DiscType
        {
            get { return this._disctype; }
            set
            {
                _disctype = value;
                this.OnPropertyChanged("DiscType");
            }
        }
        [DataMember]
        public string DiscTypeName
        {
            get { return this._discounttypename; }
            set
            {
                _discounttypename = value;
                this.OnPropertyChanged("DiscTypeName");
            }
        }
        [DataMember]
        public string Remarks
        {
            get { return this._Remarks; }
            set
            {
                _Remarks = value;
                this.OnPropertyChanged("Remarks");
            }
        }
        [DataMember]
        public bool IsSelected
        {
            get { return this._isselected; }
            set
            {
                _isselected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// ProductIds is a single string rather than a collection. Nothing here parses it or checks
        /// its format, so null and empty values are stored as given.
        /// </summary>
        [DataMember]
        public string ProductIds
        {
            get { return _sProductIds; }
            set
            {
                _sProductIds = value;
                this.OnPropertyChanged("ProductIds");
            }
        }

        /// <summary>
        /// Id and CombineWithOtherSchemes set their fields without raising a notification, so a
        /// bound view does not refresh when either changes after binding.
        /// </summary>
        [DataMember]
        public int Id { get { return _id; } set { _id = value; } }

        [DataMember]
        public bool CombineWithOtherSchemes { get { return _bCombineWithOtherSchemes; } set { _bCombineWithOtherSchemes = value; } }
        [DataMember]
        public short TreeID
        {
            get
            {
                return _TreeID;
            }
            set
            {
                _TreeID = value;
                this.OnPropertyChanged("TreeID");
            }
        }

        [DataMember]
        public short ProdSelCriteriaId
        {
            get { return _prodselcriteriaid; }
            set
            {
                _prodselcriteriaid = value;
                OnPropertyChanged("ProdSelCriteriaId");
            }
        }


        /// <summary>
        /// The setter keeps the reference it is given, so the caller and this object share one
        /// list. Adding or removing items changes this object's data without any notification. The
        /// list stays null until something assigns it.
        /// </summary>
        [DataMember]
        public List<Schemes_Body2> MandatoryItemsList { get { return _MandatoryItemsList; } set { _MandatoryItemsList = value; } }

        /// <summary>
        /// SourceId and LocationId are auto-properties with no notification, but they still
        /// serialize through [DataMember].
        /// </summary>
        [DataMember]
        public int SourceId { get; set; }
        [DataMember]
        public int LocationId { get; set; }

        /// <summary>
        /// StatusId is stored silently, unlike TreeName and CombineType just below it.
        /// </summary>
        [DataMember]
        public short StatusId { get { return _iStatusId; } set { _iStatusId = value; } }

        [DataMember]
        public string TreeName { get { return _TreeName; } set { _TreeName = value; this.OnPropertyChanged("TreeName"); } }

        [DataMember]
        public string CombineType { get { return _CombineType; } set { _CombineType = value; this.OnPropertyChanged("CombineType"); } }

        /// <summary>
        /// MndtryItemsFlag is stored without notification, while its display text
        /// MndtryItemsFlagName does notify. A view showing the name therefore refreshes only when
        /// the name itself is reassigned.
        /// </summary>
        [DataMember]
        public short MndtryItemsFlag { get { return _iMndtryItemsFlag; } set { _iMndtryItemsFlag = value; } }

        [DataMember]
        public string MndtryItemsFlagName
        {
            get { return _iMndtryItemsFlagName; }
            set { _iMndtryItemsFlagName = value; OnPropertyChanged("MndtryItemsFlagName"); }
        }
    }
}
