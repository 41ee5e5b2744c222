/*
 * Holds one member-type entry of a discount scheme as a serializable, bindable object. It carries
 * the same scheme fields as the employee-type entry, plus a recurrence code and name, a maximum
 * amount and a discount-given figure. Properties wrap private fields, and most setters assign the
 * value and then call the inherited OnPropertyChanged with their own name. Some, such as Id,
 * StatusId and DiscountGiven, assign silently. Nothing validates or compares values, so notifying
 * properties fire on every assignment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Data.SqlClient;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// With [DataContract], DataContractSerializer writes only the [DataMember] properties.
    /// [Serializable] lets the binary formatter copy every private field, including the hidden
    /// fields behind the auto-properties SourceId, LocationId and DiscountGiven. Renaming any of
    /// them changes the serialized shape.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemesDiscountDefMem : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The backing fields hidden from the debugger show up only through their properties. The
        /// code fields and their matching name fields are independent, and nothing here keeps them
        /// in step.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iHeaderID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iMemberType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _membertypename;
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
        /// _sProductIds has no DebuggerBrowsable attribute, so it remains visible in the debugger
        /// next to ProductIds.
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
        private string _CombineType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iStatusId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _TreeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iMndtryItemsFlag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _iMndtryItemsFlagName;
        /// <summary>
        /// iRecurrenceType, _recurrenceTypename and dMaxAmount also lack the DebuggerBrowsable
        /// attribute, so they appear in debugger windows alongside their properties.
        /// </summary>
        private short iRecurrenceType;
        private string _recurrenceTypename;
        private decimal dMaxAmount;

        /// <summary>
        /// The setter accepts any int, including zero or a negative value, stores it and then
        /// raises HeaderID. Because the assignment comes first, a handler that reads HeaderID sees
        /// the new value.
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
        /// MemberType and MemberTypeName are separate. Setting the code neither updates the name
        /// nor raises its notification, so the caller must set both to keep a display correct.
        /// </summary>
        [DataMember]
        public int MemberType
        {
            get { return this._iMemberType; }
            set
            {
                _iMemberType = value;
                this.OnPropertyChanged("MemberType");
            }
        }
        [DataMember]
        public string MemberTypeName
        {
            get { return this._membertypename; }
            set
            {
                _membertypename = value;
                this.OnPropertyChanged("MemberTypeName");
            }
        }
        /// <summary>
        /// Discount is a double, while MaxAmount and DiscountGiven are decimals. C# needs an
        /// explicit cast to compare or combine them. For example, (decimal)Discount must be written
        /// before subtracting it from MaxAmount.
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
        /// ProductIds is stored as one unparsed string, and null and empty values are kept exactly
        /// as given.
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
        /// Id and CombineWithOtherSchemes assign without notification, so bound views do not see
        /// later changes to them.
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
            set { _prodselcriteriaid = value; OnPropertyChanged("ProdSelCriteriaId"); }
        }


        /// <summary>
        /// The setter keeps the caller's list reference rather than a copy, so edits through either
        /// holder change the same list and raise no notification. The list stays null until it is
        /// assigned.
        /// </summary>
        [DataMember]
        public List<Schemes_Body2> MandatoryItemsList { get { return _MandatoryItemsList; } set { _MandatoryItemsList = value; } }

        [DataMember]
        public string CombineType { get { return _CombineType; } set { _CombineType = value; this.OnPropertyChanged("CombineType"); } }

        /// <summary>
        /// SourceId and LocationId are auto-properties with no notification, and both still
        /// serialize as data members.
        /// </summary>
        [DataMember]
        public int SourceId { get; set; }
        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public short StatusId { get { return _iStatusId; } set { _iStatusId = value; } }

        [DataMember]
        public string TreeName { get { return _TreeName; } set { _TreeName = value; this.OnPropertyChanged("TreeName"); } }

        [DataMember]
        public short MndtryItemsFlag { get { return _iMndtryItemsFlag; } set { _iMndtryItemsFlag = value; } }

        [DataMember]
        public string MndtryItemsFlagName
        {
            get { return _iMndtryItemsFlagName; }
            set { _iMndtryItemsFlagName = value; OnPropertyChanged("MndtryItemsFlagName"); }
        }

        /// <summary>
        /// RecurrenceType is a short code paired with RecurrenceTypeName. Each setter raises only
        /// its own name, so changing one leaves the other as it was.
        /// </summary>
        [DataMember]
        public short RecurrenceType
        {
            get { return iRecurrenceType; }
            set { iRecurrenceType = value; OnPropertyChanged("RecurrenceType"); }
        }

        [DataMember]
        public string RecurrenceTypeName
        {
            get { return _recurrenceTypename; }
            set { _recurrenceTypename = value; OnPropertyChanged("RecurrenceTypeName"); }
        }

        /// <summary>
        /// MaxAmount accepts any decimal, including zero or a negative value, unchanged. Nothing in
        /// this class relates it to Discount or DiscountGiven.
        /// </summary>
        [DataMember]
        public decimal MaxAmount
        {
            get { return dMaxAmount; }
            set { dMaxAmount = value; this.OnPropertyChanged("MaxAmount"); }
        }

        /// <summary>
        /// DiscountGiven is an auto-property with no notification. A bound view showing it
        /// refreshes only through some other trigger.
        /// </summary>
        [DataMember]
        public decimal DiscountGiven { get; set; }
    }
}
