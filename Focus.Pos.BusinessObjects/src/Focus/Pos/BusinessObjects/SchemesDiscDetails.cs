/*
 * Holds the editable data for discount schemes in a point-of-sale system, built to be bound to a
 * UI and sent over a data contract. SchemesDiscDetails is the central record for one discount
 * rule; most of its setters store the value and then raise a property-change notification. It also
 * checks itself through IDataErrorInfo: the Error property runs the column indexer once for every
 * property, and only the minimum and maximum quantity text produce messages. The two small id/name
 * classes fill its lookup lists. SchemesDiscDetailsExtnd wraps one detail record with extra
 * numbers, and SchemesDiscountDef adds payment, member, employee and recurrence settings on top of
 * SchemeHeader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Focus.Common.DataStructs;
using System.Diagnostics;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// One discount rule of a scheme, with its criteria, limits, discount type, free and mandatory
    /// items, vouchers and unit data. Members marked DataMember travel with the data contract. The
    /// computed enum views and the IDataErrorInfo members do not. Most setters call
    /// OnPropertyChanged with a property name so bound controls refresh. The list setters and the
    /// plain auto-properties do not.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    [Serializable]
    [DataContract]
    public class SchemesDiscDetails : NotifyPropertyChangedBase, IDataErrorInfo
    {

        #region Declarations

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _schemeheaderid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _criteriaid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _criteria;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemeCriteriaType> _SchemeCriteriaType;
        /// <summary>
        /// The limits are kept as text so that whatever the user typed can be held and checked by
        /// the indexer even when it is not a number. The double limits further down are separate
        /// fields, and nothing in this class copies values between the two forms.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _minqty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _maxqty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Int32 _unitId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _minvalue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _maxvalue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _BatchesExpInDays;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _disctypeid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _disctypename;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iDiscountOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _discountonName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DiscountItemType> _DiscountItemType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _freeitemtype;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _freeitemypename;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _freeitems;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _itemstobepresent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _ApplyToNewlyCreatedProducts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _groupidspresent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _itemspresentid;
        /// <summary>
        /// Unlike the fields around it, this field and _BatchExpiryType, _showFreeItems and
        /// _showMandatoryItems have no DebuggerBrowsable attribute, so they still show in the
        /// debugger's variable windows.
        /// </summary>
        private SchemeMandatoryItemType mandatoryItemSelectionType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _prodseltypename;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isselected;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _TreeID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _TreeType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bCombineWithOtherSchemes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _CriteriaType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iStatusId;
        private short _BatchExpiryType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _discount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _discountd;
        private bool _showFreeItems;

        /// <summary>
        /// Numeric forms of the quantity and value limits, held apart from the string fields.
        /// Changing MinQty does not change MinQtyI, and the reverse is also true.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iMinQty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iMaxQty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _dMinValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _dMaxValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Schemes_Body2> _MandatoryItemsList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Schemes_Body2> _FreeItemsList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _TreeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _discVouchers;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Schemes_Body3> _discVouchersList;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProductsGroup _ProductsGroupData;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int  _NoOfVouchers;
        private bool _showMandatoryItems;

        #endregion Declarations

        #region Constructor

        
        #endregion Constructors

        #region Properties
        

        [DataMember]
        public Int32 Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [DataMember]
        public Int32 SchemeheaderId
        {
            get
            {
                return _schemeheaderid;
            }
            set
            {
                _schemeheaderid = value;
                OnPropertyChanged("SchemeheaderId");
            }
        }

        [DataMember]
        public short CriteriaId
        {
            get
            {
                return _criteriaid;
            }
            set
            {
                _criteriaid = value;
                OnPropertyChanged("CriteriaId");
            }
        }

        [DataMember]
        public string Criteria
        {
            get
            {
                return _criteria;
            }
            set
            {
                _criteria = value;
                OnPropertyChanged("Criteria");

            }
        }

        /// <summary>
        /// Lookup list of SchemeCriteriaType entries. The setter only swaps the reference and
        /// raises no notification, so a bound control picks up a new list only when it reads the
        /// property again.
        /// </summary>
        [DataMember]
        public List<SchemeCriteriaType> SchemeCriteriaTypes
        {
            get { return _SchemeCriteriaType; }
            set { _SchemeCriteriaType = value; }
        }

        /// <summary>
        /// Checked by the indexer together with MaxQty. If both are non-empty and one cannot be
        /// parsed as a double in the current culture, both columns report the same error.
        /// </summary>
        [DataMember]
        public string MinQty
        {
            get
            {
                return _minqty;
            }
            set
            {
                _minqty = value;
                OnPropertyChanged("MinQty");
            }
        }

        [DataMember]
        public string MaxQty
        {
            get
            {
                return _maxqty;
            }
            set
            {
                _maxqty = value;
                OnPropertyChanged("MaxQty");
            }
        }
        [DataMember]
        public string MinValue
        {
            get
            {
                return _minvalue;
            }
            set
            {
                _minvalue = value;
                OnPropertyChanged("MinValue");
            }
        }

        [DataMember]
        public string MaxValue
        {
            get
            {
                return _maxvalue;
            }
            set
            {
                _maxvalue = value;
                OnPropertyChanged("MaxValue");
            }
        }

        [DataMember]
        public int BatchesExpInDays
        {
            get
            {
                return _BatchesExpInDays;
            }
            set
            {
                _BatchesExpInDays = value;
                OnPropertyChanged("BatchesExpInDays");
            }
        }

        [DataMember]
        public short BatchExpiryType
        {
            get { return _BatchExpiryType; }
            set
            {
                _BatchExpiryType = value;
                OnPropertyChanged("BatchExpiryType");
            }
        }
        /// <summary>
        /// Auto-property with no backing field and no change notification. It is separate from
        /// BatchExpiryType and BatchesExpInDays, and nothing here links them.
        /// </summary>
        [DataMember]
        public Byte BatchesExpiry
        {
            get;
            set;
        }

        [DataMember]
        public short DisctypeId
        {
            get
            {
                return _disctypeid;
            }
            set
            {
                _disctypeid = value;
                OnPropertyChanged("DisctypeId");
            }
        }

        /// <summary>
        /// Read-only view of DisctypeId as an enum. The cast is unchecked, so a short with no
        /// matching enum member still comes back as that raw number. Setting DisctypeId raises only
        /// "DisctypeId", not "DiscTypeIdEnum". The property has no DataMember, so it is rebuilt
        /// from DisctypeId after deserialization.
        /// </summary>
        public SchemeDiscType DiscTypeIdEnum
        {
            get
            {
               return (SchemeDiscType)_disctypeid;
            }
        }

        [DataMember]
        public string DisctypeName
        {
            get
            {
                return _disctypename;
            }
            set
            {
                _disctypename = value;
                OnPropertyChanged("DisctypeName");
            }
        }

        /// <summary>
        /// Lookup list of DiscountItemType entries. Like SchemeCriteriaTypes, replacing it raises
        /// no notification.
        /// </summary>
        [DataMember]
        public List<DiscountItemType> DiscountItemTypes
        {
            get { return _DiscountItemType; }
            set { _DiscountItemType = value; }
        }

        [DataMember]
        public short DiscountOn
        {
            get
            {
                return _iDiscountOn;
            }
            set
            {
                _iDiscountOn = value;
                OnPropertyChanged("DiscountOn");

            }

        }

        /// <summary>
        /// Enum view of DiscountOn, built by an unchecked cast in the same way as DiscTypeIdEnum.
        /// It is not serialized and raises no notification of its own.
        /// </summary>
        public SchemesDiscountOn DiscountOnEnum
        {
            get
            {
                return (SchemesDiscountOn)DiscountOn;
            }
        }

        [DataMember]
        public string DiscountOnName
        {
            get
            {
                return _discountonName;
            }
            set
            {
                _discountonName = value;
                OnPropertyChanged("DiscountOnName");
            }
        }
        

                [DataMember]
        public short FreeitemType
        {
            get
            {
                return _freeitemtype;
            }
            set
            {
                _freeitemtype = value;
                OnPropertyChanged("FreeitemType");
            }
        }

        [DataMember]
        public string FreeItemTypeName
        {
            get
            {
                return _freeitemypename;
            }
            set
            {
                _freeitemypename = value;
                OnPropertyChanged("FreeItemTypeName");
            }
        }

        [DataMember]
        public string Discount
        {
            get
            {
                return _discount;
            }
            set
            {
                _discount = value;
                OnPropertyChanged("Discount");
            }
        }
        
        /// <summary>
        /// Numeric discount kept next to the Discount text. The two are set on their own, and
        /// neither setter updates the other.
        /// </summary>
        [DataMember]
        public double DiscountD
        {
            get
            {
                return _discountd;
            }
            set
            {
                _discountd = value;
                OnPropertyChanged("DiscountD");
            }
        }

        [DataMember]
        public string FreeItems
        {
            get
            {
                return _freeitems;
            }
            set
            {
                _freeitems = value;
                OnPropertyChanged("Freeitems");
            }
        }

        [DataMember]
        public bool ShowFreeItems
        {
            get
            {
                return _showFreeItems;
            }
            set
            {
                _showFreeItems = value;
                OnPropertyChanged("ShowFreeItems");
            }
        }

        [DataMember]
        public string Itemstobepresent
        {
            get
            {
                return _itemstobepresent;
            }
            set
            {
                _itemstobepresent = value;
                OnPropertyChanged("Itemstobepresent");
            }
        }

        [DataMember]
        public bool ApplyToNewlyCreatedProducts
        {
            get
            {
                return _ApplyToNewlyCreatedProducts;
            }
            set
            {
                _ApplyToNewlyCreatedProducts = value;
                OnPropertyChanged("ApplyToNewlyCreatedProducts");
            }
        }

        [DataMember]
        public string Groupidspresent
        {
            get
            {
                return _groupidspresent;
            }
            set
            {
                _groupidspresent = value;
                OnPropertyChanged("Groupidspresent");
            }
        }

        [DataMember]
        public short Itemspresentid
        {
            get
            {
                return _itemspresentid;
            }
            set
            {
                _itemspresentid = value;
                OnPropertyChanged("Itemspresentid");
            }
        }

        [DataMember]
        public string ProdSelTypeName
        {
            get
            {
                return _prodseltypename;
            }
            set
            {
                _prodseltypename = value;
                OnPropertyChanged("ProdSelTypeName");
            }
        }

        [DataMember]
        public bool IsSelected
        {
            get
            {
                return _isselected;
            }
            set
            {
                _isselected = value;
                OnPropertyChanged("IsSelected");
            }
        }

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
                OnPropertyChanged("TreeID");
            }
        }

        [DataMember]
        public string TreeType
        {
            get
            {
                return _TreeType;
            }
            set
            {
                _TreeType = value;
                OnPropertyChanged("TreeType");
            }
        }

        /// <summary>
        /// Double form of the minimum quantity. The indexer does not check it; only the MinQty text
        /// is validated.
        /// </summary>
        [DataMember]
        public double MinQtyI
        {
            get
            {
                return _iMinQty;
            }
            set
            {
                _iMinQty = value;
                OnPropertyChanged("MinQtyI");
            }
        }

        [DataMember]
        public double MaxQtyI
        {
            get
            {
                return _iMaxQty;
            }
            set
            {
                _iMaxQty = value;
                OnPropertyChanged("MaxQtyI");
            }
        }

        [DataMember]
        public double MinValueD
        {
            get
            {
                return _dMinValue;
            }
            set
            {
                _dMinValue = value;
                OnPropertyChanged("MinValueD");
            }
        }

        [DataMember]
        public double MaxValueD
        {
            get
            {
                return _dMaxValue;
            }
            set
            {
                _dMaxValue = value;
                OnPropertyChanged("MaxValueD");
            }
        }

        [DataMember]
        public string CriteriaType
        {
            get
            {
                return _CriteriaType;
            }
            set
            {
                _CriteriaType = value;
                OnPropertyChanged("CriteriaType");
            }
        }

        /// <summary>
        /// Holds Schemes_Body2 rows for the mandatory items. Replacing the list raises no
        /// notification, and neither does adding to or removing from it, because List&lt;T&gt; does
        /// not report changes.
        /// </summary>
        [DataMember]
        public List<Schemes_Body2> MandatoryItemsList
        {
                get
                {
                    return _MandatoryItemsList;
                }
                set
                {
                    _MandatoryItemsList = value;
                }
        }

        /// <summary>
        /// Same type of list as MandatoryItemsList but for free items, and likewise silent when
        /// set.
        /// </summary>
        [DataMember]
        public List<Schemes_Body2> FreeItemsList
        {
            get
            {
                return _FreeItemsList;
            }
            set
            {
                _FreeItemsList = value;
            }
        }

        /// <summary>
        /// The setter only stores the flag and raises no change event, so a bound view does not see
        /// a change made from code until it reads the property again.
        /// </summary>
        [DataMember]
        public bool CombineWithOtherSchemes
        {
            get
            {
                return _bCombineWithOtherSchemes;
            }
            set
            {
                _bCombineWithOtherSchemes = value;
            }
        }

        [DataMember]
        public short StatusId
        {
            get
            {
                return _iStatusId;
            }
            set
            {
                _iStatusId = value;
                OnPropertyChanged("StatusId");
            }
        }

        [DataMember]
        public string TreeName
        {
            get
            {
                return _TreeName;
            }
            set
            {
                _TreeName = value;
                OnPropertyChanged("TreeName");
            }
        }

        [DataMember]
        public string DiscVouchers
        {
            get
            {
                return _discVouchers;
            }
            set
            {
                _discVouchers = value;
                OnPropertyChanged("DiscVouchers");
            }
        }
		
		 /// <summary>
		 /// Unlike the other lists in this class, replacing this one raises a notification. Changes
		 /// made inside the current list still raise none.
		 /// </summary>
		 [DataMember]
        public List<Schemes_Body3> DiscVouchersList
        {
            get
            {
                return _discVouchersList;
            }
            set
            {
                _discVouchersList = value;
                OnPropertyChanged("DiscVouchersList");
            }
        }

         /// <summary>
         /// Stores a reference to the group. Edits made through that same ProductsGroup object show
         /// up here without any notification from this class.
         /// </summary>
         [DataMember]
        public ProductsGroup ProductsGroupData
        {
            get
            {
                return _ProductsGroupData;
            }
            set
            {
                _ProductsGroupData = value;
                OnPropertyChanged("ProductsGroupData");
            }
        }

          
        [DataMember]
        public int NoOfVouchers
        {
            get
            {
                return _NoOfVouchers;
            }
            set
            {
                _NoOfVouchers = value;
                OnPropertyChanged("NoOfVouchers");
            }
        }


        /// <summary>
        /// This and the other auto-properties below (LocationId, UnitName, Quantity, BaseUnitId and
        /// the two unit pair lists) raise no notifications. Only UnitId among the unit members
        /// raises one.
        /// </summary>
        [DataMember]
        public int SourceId
        {
            get;
            set;
        }

        [DataMember]
        public int LocationId
        {
            get;
            set;
        }

        /// <summary>
        /// Raises "UnitId" on set. Changing UnitName or BaseUnitId at the same time raises nothing
        /// for those, so views bound to them need another way to refresh.
        /// </summary>
        [DataMember]
        public Int32 UnitId
        {
            get
            {
                return _unitId;
            }
            set
            {
                _unitId = value;
                OnPropertyChanged("UnitId");
            }
        }
        [DataMember]
        public string UnitName
        {
            get;
            set;
        }
        [DataMember]
        public decimal Quantity
        {
            get;
            set;
        }

        [DataMember]
        public Int32 BaseUnitId
        {
            get;
            set;
        }

        /// <summary>
        /// Candidate units as generic id/name pairs. UnitIdNamePair below holds CustUnitIdNamePair
        /// entries, and nothing here keeps the two lists in step.
        /// </summary>
        [DataMember]
        public List<IdNamePair> UnitPair
        {
            get;
            set;
        }

        [DataMember]
        public List<CustUnitIdNamePair> UnitIdNamePair
        {
            get;
            set;
        }

        /// <summary>
        /// IDataErrorInfo Members
        /// </summary>

        public string Error
        {
            // Builds the combined error by asking the indexer about every property that
            // TypeDescriptor reports for this object, Error included. Only MinQty and MaxQty can
            // add text. For example, MinQty "10" and MaxQty "5" give the greater-than message
            // twice, once for each column, joined by a comma. If either limit is empty, the result
            // is empty.
            get
            {
                // Starts empty and stays empty when no column reports a problem.
                StringBuilder error = new StringBuilder();

                // iterate over the properties in this object
                foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(this))
                {
                    // The indexer returns "" rather than null for a valid column, which this
                    // comparison relies on. A non-numeric limit is reported by the indexer as text.
                    string errorText = this[p.Name];
                    // if there's an error, add a separator if necessary, then the text
                    if (errorText != string.Empty)
                    {

                        // A comma and space go only between messages, so a single message has no
                        // leading separator.
                        error.Append((error.Length != 0 ? ", " : "") + errorText);
                    }
                }
                // return all concatenated error messages, separated by commas
                return error.ToString();
            }
        }

        public string this[string columnName]
        {
            get
            {
                // These exist only as out targets for TryParse. The parsed numbers are thrown
                // away, and the comparisons below parse the text again.
                double minQ, maxQ;
                // For example, MinQty "abc" with MaxQty "5" gives this message for both columns.
                // Because || stops early, MaxQty is not parsed once MinQty has failed.
                if ((columnName == "MinQty" || columnName == "MaxQty") &&
                   !string.IsNullOrEmpty(MinQty) && !string.IsNullOrEmpty(MaxQty) &&
                   (!double.TryParse(MinQty, out minQ) || !double.TryParse(MaxQty, out maxQ)))
                    return "Min and Max Quantity must be numbers";

                // Reached only with two parseable strings. MinQty "10" and MaxQty "5" compare as
                // 10 > 5, so the error is reported. Equal limits such as "5" and "5" pass.
                if (columnName == "MinQty" &&
                   !string.IsNullOrEmpty(MinQty) && !string.IsNullOrEmpty(MaxQty) &&
                    Convert.ToDouble(MinQty) > Convert.ToDouble(MaxQty))

                    return "Min Quantity cannot be greater than Max Quantity";
                // The same test mirrored for the MaxQty column, with the same message, so the
                // error marks both fields. MaxQty "5" below MinQty "10" fails here too.
                if (columnName == "MaxQty" &&
                   !string.IsNullOrEmpty(MinQty) && !string.IsNullOrEmpty(MaxQty) &&
                    Convert.ToDouble(MaxQty) < Convert.ToDouble(MinQty))

                    return "Min Quantity cannot be greater than Max Quantity";

                // An empty string, not null, means the column is valid. Error depends on this when
                // it compares against string.Empty.
                return "";
            }

        }

        /// <summary>
        /// An enum-typed property backed by a field with no name prefix. It raises its own
        /// notification like the scalar properties above.
        /// </summary>
        [DataMember]
        public SchemeMandatoryItemType MandatoryItemSelectionType
        {
            get
            {
                return mandatoryItemSelectionType;
            }
            set
            {
                mandatoryItemSelectionType = value;
                OnPropertyChanged("MandatoryItemSelectionType");
            }
        }

        /// <summary>
        /// Flag paired with ShowFreeItems. Each raises its own notification, and nothing in this
        /// class sets one from the other.
        /// </summary>
        [DataMember]
        public bool ShowMandatoryItems
        {
            get
            {
                return _showMandatoryItems;
            }
            set
            {
                _showMandatoryItems = value;
                OnPropertyChanged("ShowMandatoryItems");
            }
        }
        #endregion
    }

    /// <summary>
    /// Id and name entry used in SchemesDiscDetails.DiscountItemTypes. Both setters raise a
    /// notification, so a list item can be renamed while it is bound.
    /// </summary>
    [Serializable]
    public class DiscountItemType : NotifyPropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Int16 _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String _name;

        [DataMember]
        public Int16 ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("ID");
            }
        }

        [DataMember]
        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }


    }

    /// <summary>
    /// Id and name entry used in SchemesDiscDetails.SchemeCriteriaTypes. It has the same shape as
    /// DiscountItemType but is a separate type.
    /// </summary>
    [Serializable]
    public class SchemeCriteriaType : NotifyPropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Int16 _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String _name;

        [DataMember]
        public Int16 ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("ID");
            }
        }

        [DataMember]
        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }


    }

    /// <summary>
    /// Pairs one SchemesDiscDetails with extra numbers. It does not inherit
    /// NotifyPropertyChangedBase, and its properties are plain get/set with no notifications. The
    /// class does no calculation; it only carries values that other code sets.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    [Serializable]
    public class SchemesDiscDetailsExtnd
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SchemesDiscDetails _bodyData;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _multiplyValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isQtyMulitplyValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _ItemQtyToConsider;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _BillValueToConsider;

        /// <summary>
        /// Holds a reference to the detail, not a copy. Changes made through either reference are
        /// seen through the other, and this wrapper raises nothing when they happen.
        /// </summary>
        [DataMember]
        public SchemesDiscDetails BodyData
        {
            get
            {
                return _bodyData;
            }

            set
            {
                _bodyData = value;
            }
        }

        /// <summary>
        /// An int kept next to the IsQtyMulitplyValue flag. Neither value is read or checked
        /// anywhere in this class.
        /// </summary>
        [DataMember]
        public int MultiplyValue
        {
            get
            {
                return _multiplyValue;
            }

            set
            {
                _multiplyValue = value;
            }
        }

        [DataMember]
        public bool IsQtyMulitplyValue
        {
            get
            {
                return _isQtyMulitplyValue;
            }

            set
            {
                _isQtyMulitplyValue = value;
            }
        }

        /// <summary>
        /// Quantity and bill value held as doubles, separate from the limits in BodyData. Setting
        /// them does not touch the wrapped detail.
        /// </summary>
        [DataMember]
        public double ItemQtyToConsider
        {
            get
            {
                return _ItemQtyToConsider;
            }

            set
            {
                _ItemQtyToConsider = value;
            }
        }

        [DataMember]
        public double BillValueToConsider
        {
            get
            {
                return _BillValueToConsider;
            }

            set
            {
                _BillValueToConsider = value;
            }
        }
    }

    /// <summary>
    /// Extends SchemeHeader with the discount type, payment, member and employee lists, and
    /// recurrence and apply settings. Only DiscTypeID raises a change notification, through the
    /// inherited OnPropertyChanged. The other members here are silent when set.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    [Serializable]
    [DataContract]
    public class SchemesDiscountDef : SchemeHeader, INotifyPropertyChanged, IDataErrorInfo
    {

        #region Declarations
        /// <summary>
        /// Backing field for DiscTypeID, the only property in this class that notifies on change.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iDiscTypeID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemesDiscountDefPay> _payments;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemesDiscountDefMem> _members;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemesDiscountDefEmp> _employees;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iRecurrenceType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iRecurrenceApplyType;
        
        #endregion Declarations

        #region Constructor

        #endregion Constructors

        #region Properties

        [DataMember]
        public short DiscTypeID
        {
            get
            {
                return _iDiscTypeID;
            }
            set
            {
                _iDiscTypeID = value;
                OnPropertyChanged("DiscTypeID");
            }
        }

        /// <summary>
        /// Collections of payment, member and employee definitions. The setters only replace
        /// references, and a null list is stored as it is.
        /// </summary>
        [DataMember]
        public List<SchemesDiscountDefPay> Payments
        {
            get
            {
                return _payments;
            }
            set
            {
                _payments = value;
            }
        }

        [DataMember]
        public List<SchemesDiscountDefMem> Members
        {
            get
            {
                return _members;
            }
            set
            {
                _members = value;
            }
        }

        [DataMember]
        public List<SchemesDiscountDefEmp> Employees
        {
            get
            {
                return _employees;
            }
            set
            {
                _employees = value;
            }
        }

        /// <summary>
        /// Stored without notification, like RecurrenceApplyType below. A view bound to either will
        /// not refresh when code sets them.
        /// </summary>
        [DataMember]
        public short RecurrenceType
        {
            get
            {
                return _iRecurrenceType;
            }
            set
            {
                _iRecurrenceType = value;
            }
        }

        [DataMember]
        public short RecurrenceApplyType
        {
            get
            {
                return _iRecurrenceApplyType;
            }
            set
            {
                _iRecurrenceApplyType = value;
            }
        }

        /// <summary>
        /// Auto-properties with no backing field or notification. Their values are only stored and
        /// serialized here.
        /// </summary>
        [DataMember]

        public int NoOfDays
        {
            get;
            set;
        }

        [DataMember]
        public short DiscountApplyType
        {
            get;
            set;
        }

        #endregion
    }
}
