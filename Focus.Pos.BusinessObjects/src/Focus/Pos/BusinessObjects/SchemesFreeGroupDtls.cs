/*
 * Carries one scheme group-detail record as a serializable data contract: a product selection
 * criterion, a quantity, discount settings, an item-group string and a tree reference, plus a
 * nested Schemes_Body2 list and unit lists. Most setters store the value and then call
 * OnPropertyChanged with the property's own name. BodyList, SchemeOn, StatusId and the
 * auto-properties raise nothing. No property validates, converts or derives a value, so the code
 * that fills the object must keep related fields consistent.
 */
namespace Focus.Pos.BusinessObjects
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using Focus.Common.DataStructs;

    /// <summary>
    /// Serializable covers formatter-based serialization of the fields. DataContract limits
    /// data-contract serialization to members tagged DataMember, and every public property here
    /// carries that tag.
    /// </summary>
    [Serializable, DataContract]
    public class SchemesFreeGroupDtls : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Hiding each backing field from the debugger leaves only the public properties visible
        /// when inspecting an instance. The same attribute repeats on the backing fields below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            // The setter does not compare the old and new values, so assigning an unchanged Id
            // still raises a notification. The other notifying setters behave the same way.
            set { _id = value; OnPropertyChanged("Id"); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _FscBody1Id;
        [DataMember]
        public int FscBody1Id
        {
            get { return _FscBody1Id; }
            set { _FscBody1Id = value; OnPropertyChanged("FscBody1Id"); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _prodselcriteriaid;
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

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _prodselcriteria;
        [DataMember]
        public string ProdSelCriteria
        {
            get { return _prodselcriteria; }
            // This text and ProdSelCriteriaId are stored independently, and neither setter updates
            // the other. Whoever assigns one must assign the matching other.
            set { _prodselcriteria = value; OnPropertyChanged("ProdSelCriteria"); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _quantity;
        [DataMember]
        public double Quantity
        {
            get { return _quantity; }
            set { _quantity = value; OnPropertyChanged("Quantity"); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _disctypeid;
        [DataMember]
        public short DisctypeId
        {
            get { return _disctypeid; }
            set
            {
                _disctypeid = value;
                OnPropertyChanged("DisctypeId");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _disctypename;
        [DataMember]
        public string DisctypeName
        {
            get { return _disctypename; }
            // DisctypeName is not looked up from DisctypeId. Both must be set together to stay
            // consistent.
            set
            {
                _disctypename = value;
                OnPropertyChanged("DisctypeName");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _discount;
        /// <summary>
        /// Discount is held as text, while DiscountD holds a double. Neither setter parses or
        /// copies into the other, so the two can differ.
        /// </summary>
        [DataMember]
        public string Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;
                OnPropertyChanged("Discount");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _discounton;
        [DataMember]
        public short DiscountOn
        {
            get { return _discounton; }
            set
            {
                _discounton = value;
                OnPropertyChanged("DiscountOn");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _discountonname;
        [DataMember]
        public string DiscountOnName
        {
            get { return _discountonname; }
            // As with the other id/name pairs, DiscountOnName is not tied to DiscountOn by any
            // code here.
            set
            {
                _discountonname = value;
                OnPropertyChanged("DiscountOnName");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _groupitemids;
        /// <summary>
        /// The group's item ids are kept as one string, with no parsing or format check at
        /// assignment.
        /// </summary>
        [DataMember]
        public string GroupItemIds
        {
            get { return _groupitemids; }
            set { _groupitemids = value; OnPropertyChanged("GroupItemIds"); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _TreeID;
        [DataMember]
        public int TreeID
        {
            get { return _TreeID; }
            set
            {
                _TreeID = value;
                OnPropertyChanged("TreeID");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _freeschemecriteriaid;
        [DataMember]
        public int FreeSchemeCriteriaId
        {
            get { return _freeschemecriteriaid; }
            set
            {
                _freeschemecriteriaid = value;
                OnPropertyChanged("FreeSchemeCriteriaId");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _discountd;
        /// <summary>
        /// Assigning DiscountD leaves Discount untouched.
        /// </summary>
        [DataMember]
        public double DiscountD
        {
            get { return _discountd; }
            set
            {
                _discountd = value;
                OnPropertyChanged("DiscountD");
            }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Schemes_Body2> _Body;
        /// <summary>
        /// The list has no initializer, so it stays null until assigned. Replacing it or adding
        /// rows raises no change notification, because this setter skips OnPropertyChanged.
        /// </summary>
        [DataMember]
        public List<Schemes_Body2> BodyList
        { get { return _Body; } set { _Body = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _SchemeOn;
        /// <summary>
        /// SchemeOn and StatusId store their values silently, so bound listeners are not told when
        /// they change.
        /// </summary>
        [DataMember]
        public short SchemeOn
        { get { return _SchemeOn; } set { _SchemeOn = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iStatusId;
        [DataMember]
        public short StatusId
        { get { return _iStatusId; } set { _iStatusId = value; } }
        /// <summary>
        /// SourceId and LocationId are auto-properties with no notification and default to 0 until
        /// set.
        /// </summary>
        [DataMember]
        public int SourceId { get; set; }
        [DataMember]
        public int LocationId { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _TreeName;
        [DataMember]
        public string TreeName
        {
            get { return _TreeName; }
            set { _TreeName = value; OnPropertyChanged("TreeName"); }
        }

        [DataMember]
        public int UnitId { get; set; }

        /// <summary>
        /// UnitPair and UnitIdNamePair start null, like BodyList. Nothing here links their entries
        /// to UnitId or BaseUnitId.
        /// </summary>
        [DataMember]
        public List<IdNamePair> UnitPair { get; set; }

        [DataMember]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }

        [DataMember]
        public int BaseUnitId { get; set; }
    }
}
