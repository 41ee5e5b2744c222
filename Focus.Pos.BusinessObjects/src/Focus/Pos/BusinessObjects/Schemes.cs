/*
 * Defines serializable data carriers for schemes, the lookup items they reference,
 * scheme-to-customer mappings, and product restrictions. The [DataMember] properties are what gets
 * exchanged across a WCF-style data contract. The notifying classes raise OnPropertyChanged from
 * their setters so bound views refresh, while the restriction classes are plain auto-property
 * bags. No class here computes or validates anything beyond two date getters that substitute
 * today's date; callers fill every value and keep related fields consistent themselves.
 */
namespace Focus.Pos.BusinessObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <summary>
    /// Extends SchemeHeader, and OnPropertyChanged and the remaining scheme fields come from that
    /// base chain. The three lists start as null, because the empty constructor allocates nothing,
    /// so callers must assign or null-check them before adding items.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Schemes : SchemeHeader, IDataErrorInfo
    {
        #region "Members"
        /// <summary>
        /// Every backing field is hidden from the debugger so watch windows show only the
        /// properties, which is where the date defaults and notifications live.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemeTypes> _SchemeTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<InvoiceLastType> _InvoiceLastTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iInvoiceType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sInvoiceDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iInvoiceLastNo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iInvoiceLastType;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemesDiscDetails> _schemesdiscdetails;
        #endregion

        #region Properties
        [DataMember]
        public short InvoiceType
        {
            get { return _iInvoiceType; }
            set
            {
                _iInvoiceType = value;
                OnPropertyChanged("InvoiceType");
            }
        }

        /// <summary>
        /// Unlike the neighbouring properties, this setter raises no change notification, so a
        /// bound view will not refresh when the date is replaced. It is kept as a string, and no
        /// parsing or format check happens here.
        /// </summary>
        [DataMember]
        public string InvoiceDate
        {
            get { return _sInvoiceDate; }
            set { _sInvoiceDate  = value; }
        }

        [DataMember]
        public int InvoiceLastNo
        {
            get { return _iInvoiceLastNo; }
            set
            {
                _iInvoiceLastNo = value;
                OnPropertyChanged("InvoiceLastNo");
            }
        }
        [DataMember]
        public short InvoiceLastType
        {
            get { return _iInvoiceLastType; }
            set
            {
                _iInvoiceLastType = value;
                OnPropertyChanged("InvoiceLastType");
            }
        }

        /// <summary>
        /// Setting this list raises no notification. Adding or removing items inside it never
        /// notifies either, since it is a plain List rather than an observable collection.
        /// </summary>
        [DataMember]
        public List<InvoiceLastType> InvoiceLastTypes
        {
            get { return _InvoiceLastTypes; }
            set
            {
                _InvoiceLastTypes = value;
            }
        }


        /// <summary>
        /// Exposed as SchemesBodyList but backed by _schemesdiscdetails. The notification string
        /// must stay "SchemesBodyList", because bindings match the property name, not the field.
        /// </summary>
        [DataMember]
        public List<SchemesDiscDetails> SchemesBodyList
        {
            get 
            { 
                return _schemesdiscdetails; 
            }
            set
            {
                _schemesdiscdetails = value;
                OnPropertyChanged("SchemesBodyList");
            }
        }

        /// <summary>
        /// The property shares its name with its element type SchemeTypes, which C# allows. Inside
        /// this class, a bare SchemeTypes in member-access position may bind to the property, not
        /// the type.
        /// </summary>
        [DataMember]
        public List<SchemeTypes> SchemeTypes
        {
            get { return _SchemeTypes; }
            set { _SchemeTypes = value;}
        }
        #endregion
        public Schemes()
        {
        }
    }

    /// <summary>
    /// SchemeTypes, InvoiceLastType and TreeDisplayTypes have the same shape: a short ID with a
    /// display Name, each setter notifying. This makes them suitable as list or combo items, but
    /// nothing here enforces unique IDs.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemeTypes : NotifyPropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DataMember]
        public short ID
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("ID");
            }
        }
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
    }
    [Serializable]
    [DataContract]
    public class InvoiceLastType : NotifyPropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DataMember]
        public short ID
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("ID");
            }
        }
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
    }
    [Serializable]
    [DataContract]
    public class TreeDisplayTypes : NotifyPropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DataMember]
        public short ID
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("ID");
            }
        }
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
    }


    /// <summary>
    /// Links a scheme to a customer account over a date range, with tag and location details. Dates
    /// are carried in three independent forms: DateTime, string and int. Setting one never updates
    /// the others.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemesMapping : NotifyPropertyChangedBase
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CustomerAccountId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _CustomerAccountName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _FromDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _ToDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SchemesId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _SchemesTypeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _SchemesName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _SchemesTag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SchemeTagId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean _Deleted;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String _FromDateString;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _FromDateInt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ToDateInt;
        /// <summary>
        /// Unlike the other fields, this one has no DebuggerBrowsable attribute, so it also shows
        /// in the debugger next to ToDateString.
        /// </summary>
        String _ToDateString;

        public SchemesMapping()
        {
        }

        [DataMember]
        public int Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }
        [DataMember]
        public int CustomerAccountId
        {
            get { return _CustomerAccountId; }
            set
            {
                _CustomerAccountId = value;
                OnPropertyChanged("CustomerAccountId");
            }
        }
        [DataMember]
        public string CustomerAccountName
        {
            get { return _CustomerAccountName; }
            set
            {
                _CustomerAccountName = value;
                OnPropertyChanged("CustomerAccountName");
            }
        }
        /// <summary>
        /// An unset field keeps DateTime.MinValue, and the getter then reports today's date at
        /// midnight. For example, a new mapping read at 15:30 returns today at 00:00. The field
        /// itself stays MinValue until assigned. The serializer reads through the getter, so an
        /// unset value goes out as the date of serialization, not as MinValue.
        /// </summary>
        [DataMember]
        public DateTime FromDate
        {
            get
            {
                if(_FromDate == DateTime.MinValue)
                {
                    return System.DateTime.Now.Date;
                }
                
                return _FromDate;
            }
            set
            {
                _FromDate = value;
                OnPropertyChanged("FromDate");
            }
        }
        /// <summary>
        /// Not derived from FromDate. Whoever fills the mapping must write the matching text, or
        /// the two can disagree.
        /// </summary>
        [DataMember]
        public String FromDateString
        {
            get { return _FromDateString; }
            set
            {
                _FromDateString = value;
                OnPropertyChanged("FromDateString");
            }
        }
        /// <summary>
        /// Same MinValue-to-today substitution as FromDate. With both unset, the range reads as a
        /// single day, today to today, so the getters never expose a ToDate that is MinValue.
        /// </summary>
        [DataMember]
        public DateTime ToDate
        {
            get
            {
                if (_ToDate == DateTime.MinValue)
                {
                    return System.DateTime.Now.Date;
                }

                return _ToDate;
            }
            set
            {
                _ToDate = value;
                OnPropertyChanged("ToDate");
            }
        }
        /// <summary>
        /// An integer form of the start date kept alongside FromDate. No conversion between them
        /// happens in this class.
        /// </summary>
        [DataMember]
        public int FromDateInt
        {
            get { return _FromDateInt; }
            set
            {
                _FromDateInt = value;
                OnPropertyChanged("FromDateInt");
            }
        }
        [DataMember]
        public int ToDateInt
        {
            get { return _ToDateInt; }
            set
            {
                _ToDateInt = value;
                OnPropertyChanged("ToDateInt");
            }
        }
        [DataMember]
        public string ToDateString
        {
            get { return _ToDateString; }
            set
            {
                _ToDateString = value;
                OnPropertyChanged("ToDateString");
            }
        }
        [DataMember]
        public int SchemesId
        {
            get { return _SchemesId; }
            set
            {
                _SchemesId = value;
                OnPropertyChanged("SchemesId");
            }
        }
        /// <summary>
        /// Stored as a byte, so values range from 0 to 255. SchemesTypeIdStr below is a separate
        /// auto-property, not computed from this one.
        /// </summary>
        [DataMember]
        public byte SchemesTypeId
        {
            get { return _SchemesTypeId; }
            set
            {
                _SchemesTypeId = value;
                OnPropertyChanged("SchemesTypeId");
            }
        }
        [DataMember]
        public string SchemesTypeIdStr { get; set; }
        [DataMember]
        public string SchemesName
        {
            get { return _SchemesName; }
            set
            {
                _SchemesName = value;
                OnPropertyChanged("SchemesName");
            }
        }
        /// <summary>
        /// Backed by _SchemesTag, while the property and its notification use the name
        /// SchemesTagName. Renaming the string alone would break bindings.
        /// </summary>
        [DataMember]
        public string SchemesTagName
        {
            get { return _SchemesTag; }
            set
            {
                _SchemesTag = value;
                OnPropertyChanged("SchemesTagName");
            }
        }
        [DataMember]
        public int SchemeTagId
        {
            get { return _SchemeTagId; }
            set
            {
                _SchemeTagId = value;
                OnPropertyChanged("SchemeTagId");
            }
        }

        /// <summary>
        /// Nullable, so the flag has three states: true, false, or null when never set. Consumers
        /// must handle the null case.
        /// </summary>
        [DataMember]
        public Nullable<Boolean> IsNew { get; set; }
        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public int PreviousLocationId { get; set; }
        [DataMember]
        public short StatusId { get; set; }
        /// <summary>
        /// Creation and modification times are stored as long values rather than DateTime. Their
        /// encoding is decided by whoever sets them.
        /// </summary>
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public Boolean Deleted
        {
            get { return _Deleted; }
            set
            {
                _Deleted = value;
                OnPropertyChanged("Deleted");
            }
        }
    }

    /// <summary>
    /// A plain contract with no change notification. Setting a property never refreshes a binding.
    /// The body list is null until assigned.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductRestrictionHeader
    {

        [DataMember]
        public Int32 Id { get; set; }
        [DataMember]
        public int UnitId { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public int SourceId { get; set; }
        [DataMember]
        public short Status { get; set; }
        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public Boolean EditedFrom { get; set; }
        [DataMember]
        public long SyncReceivedDate { get; set; }
        /// <summary>
        /// The property has the same name as its element type ProductRestrictionBody, which C#
        /// allows.
        /// </summary>
        [DataMember]
        public List<ProductRestrictionBody> ProductRestrictionBody { get; set; }

    }
    /// <summary>
    /// RestrictionHeaderId is a plain value. Nothing here ties it to the owning header's Id, so
    /// callers must set it when building the list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductRestrictionBody
    {
        [DataMember]
        public int RestrictionHeaderId { get; set; }
        [DataMember]
        public short Type { get; set; }
        [DataMember]
        public int ProductId { get; set; }

    }

    /// <summary>
    /// Quantity and BaseQuantity are stored side by side. No unit conversion between them happens
    /// here; the producer supplies both.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductRestriction
    {
        [DataMember]
        public Int32 Id { get; set; }
        [DataMember]
        public int UnitId { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public decimal BaseQuantity { get; set; }
        /// <summary>
        /// The property is named like its element type ProductList, which C# allows. Within this
        /// class, a bare ProductList in member-access position may resolve to the property.
        /// </summary>
        [DataMember]
        public List<ProductList> ProductList { get; set; }
        [DataMember]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }
    }

    /// <summary>
    /// Describes one product with its base unit and the other units it can be expressed in.
    /// UnitIdNamePair is null unless filled.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductList
    {
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public int BaseUnitId { get; set; }
        [DataMember]
        public string BaseUnitName { get; set; }
        [DataMember]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }
    }
}
