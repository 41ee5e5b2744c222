using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    #region Kit
    /// <summary>
    /// Top-level kit record sent between services; the kit's own figures and component list sit in
    /// the nested KitHeader, not on this class.
    /// </summary>
    [Serializable]
    [DataContract]
    public class KitEntry
    {
        /// <summary>
        /// Header identification number.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _KitHeaderId;
        /// <summary>
        /// Name of the Kit.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        /// <summary>
        /// Code of the kit
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _code;
        /// <summary>
        /// Alias of the kit.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _alias;
        /// <summary>
        /// Kit details of KitHeader Object
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private KitHeader _kitheader;
        /// <summary>
        /// Kit VochType.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _VoucherType;
        /// <summary>
        /// Location Id.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _LocationId;

        /// <summary>
        /// Gets or Sets the header identification number.
        /// </summary>
        /// <value>
        /// Kit Header Id
        /// </value>
        [DataMember]
        public int KitHeaderId
        {
            // Plain field pass-through: no validation, so zero or negative ids arrive unchanged.
            get { return _KitHeaderId; }
            set { _KitHeaderId = value; }
        }

        /// <summary>
        /// Auto-property with DataMember, so it is serialized alongside the backing-field members
        /// and has no debugger-hidden field.
        /// </summary>
        [DataMember]
        public int AlternateLanguageId { get; set; }

        [DataMember]
        public int OutletId { get; set; }

        /// <summary>
        /// Gets or Sets the Kit header Name.
        /// </summary>
        /// <value>
        /// Kit Name.
        /// </value>
        [DataMember]
        public string KitName
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or Sets the kit code.
        /// </summary>
        /// <value>
        /// kit Code.
        /// </value>
        [DataMember]
        public string KitCode
        {
            get { return _code; }
            set { _code = value; }
        }

        /// <summary>
        /// Gets or Sets the alias of the kit.
        /// </summary>
        /// <value>
        /// Kit Alias.
        /// </value>
        [DataMember]
        public string KitAlias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        /// <summary>
        /// Gets or Sets the kit KitHeader object.
        /// </summary>
        /// <value>
        /// Kit KitHeader Object.
        /// </value>
        [DataMember]
        public KitHeader KitHeader
        {
            // May be null after deserialization when the sender omitted it; callers reading
            // KitHeader.KitBody must check both levels.
            get { return _kitheader; }
            set { _kitheader = value; }
        }

        /// <summary>
        /// Gets or Sets the Kit VoucherType.
        /// </summary>
        /// <value>
        /// Kit Vocueher Type
        /// </value>
        [DataMember]
        public int VoucherType
        {
            get { return _VoucherType; }
            set { _VoucherType = value; }
        }

        /// <summary>
        /// Gets or Sets Location Id
        /// </summary>
        /// <value>
        /// Location Id
        /// </value>
        [DataMember]
        public int LocationId
        {
            get { return _LocationId; }
            set { _LocationId = value; }
        }
    }

    /// <summary>
    /// Kit definition: the finished product, its quantity and price, and the component lines in
    /// KitBody.
    /// </summary>
    [Serializable]
    [DataContract]
    public class KitHeader
    {
        /// <summary>
        /// Kit details of Product ID
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _productid;
        /// <summary>
        /// Kit details of Header ID
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _headerid;
        /// <summary>
        /// Kit details of DocumentNo
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _docno;
        /// <summary>
        /// Kit details of Quantity
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _quantity;
        /// <summary>
        /// Kit details of BarCode Template ID
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _barcodetemplateid;
        /// <summary>
        /// Kit details of Kit Price
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _kitprice;
        /// <summary>
        /// Kit details of Kit details
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<KitBody> _kitbody;

        /// <summary>
        /// Gets or Sets the kit header product id.
        /// </summary>
        /// <value>
        /// Kit Product Id.
        /// </value>
        [DataMember]
        public int ProductId
        {
            // Product id of the assembled kit item, distinct from the component product ids held
            // in each KitBody entry.
            get { return _productid; }
            set { _productid = value; }
        }

        /// <summary>
        /// Gets or Sets the header identification number.
        /// </summary>
        /// <value>
        /// kit Header Id.
        /// </value>
        [DataMember]
        public int HeaderId
        {
            // Each KitBody carries its own HeaderId; nothing here keeps the two in step, so
            // callers must set them to match.
            get { return _headerid; }
            set { _headerid = value; }
        }

        /// <summary>
        /// Gets or Sets the kit header document no.
        /// </summary>
        /// <value>
        /// Kit Document number.
        /// </value>
        [DataMember]
        public string DocumentNumber
        {
            // Kept as a string, so leading zeros or prefixes in document numbers survive
            // serialization.
            get { return _docno; }
            set { _docno = value; }
        }

        /// <summary>
        /// Gets or Sets the kit header transaction Id 
        /// </summary> 
        /// <value> 
        /// Kit Transaction Id. 
        /// </value> 
        [DataMember]
        public long TransactionId { get; set; }

        /// <summary>
        /// Gets or Sets the kit header quantity
        /// </summary>
        /// <value>
        /// Kit Quanity.
        /// </value>
        [DataMember]
        public int Quantity
        {
            // Integer only, so fractional kit quantities cannot be represented; KitBody.Quantity
            // has the same limit.
            get { return _quantity; }
            set { _quantity = value; }
        }

        /// <summary>
        /// Gets or Sets the kit header barcode template id.
        /// </summary>
        /// <value>
        /// Kit BarCode Id.
        /// </value>
        [DataMember]
        public int BarCodeTemplateId
        {
            get { return _barcodetemplateid; }
            set { _barcodetemplateid = value; }
        }

        /// <summary>
        /// Gets or Sets the kit header date. 
        /// </summary> 
        /// <value> 
        /// Kit Date Int. 
        /// </value> 
        [DataMember]
        public int DateInt { get; set; }

        /// <summary>
        /// Gets or Sets the kit header price.
        /// </summary>
        /// <value>
        /// Khit Price.
        /// </value>
        [DataMember]
        public decimal Price
        {
            // Decimal keeps currency amounts exact, unlike the double point fields used on
            // MemberRecord.
            get { return _kitprice; }
            set { _kitprice = value; }
        }

        /// <summary>
        /// Gets or Sets  the kit header details list.
        /// </summary>
        /// <value>
        /// Kit Header list.
        /// </value>
        [DataMember]
        public List<KitBody> KitBody
        {
            // Not initialized here, so a new or deserialized header can hold null rather than an
            // empty list; check before iterating or adding.
            get { return _kitbody; }
            set { _kitbody = value; }
        }
    }

    /// <summary>
    /// Component line of a kit; raises change notifications only for name, alias and quantity, so
    /// bindings on the id properties will not refresh when those change.
    /// </summary>
    [Serializable]
    [DataContract]
    public class KitBody : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Body identification number.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _bodyid;
        /// <summary>
        /// Header identification number.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _headerid;
        /// <summary>
        /// Product identification number.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _productid;
        /// <summary>
        /// Product Name of the Kitbody.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _productname;
        /// <summary>
        /// Product alias
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sProductAlias;
        /// <summary>
        /// Product Quantity
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _quantity;

        /// <summary>
        /// Gets or sets the body identification number.
        /// </summary>
        /// <value>
        /// Kit Body Id.
        /// </value>
        [DataMember]
        public int BodyId
        {
            // No change notification on this setter, unlike ProductName, ProductAlias and
            // Quantity.
            get { return _bodyid; }
            set { _bodyid = value; }
        }

        /// <summary>
        /// Gets or sets the header identification number.
        /// </summary>
        /// <value>
        /// Kit Header Id.
        /// </value>
        [DataMember]
        public int HeaderId
        {
            get { return _headerid; }
            set { _headerid = value; }
        }

        /// <summary>
        /// Gets or sets the body product id.
        /// </summary>
        /// <value>
        /// Kit Product Id.
        /// </value>
        [DataMember]
        public int ProductId
        {
            get { return _productid; }
            set { _productid = value; }
        }

        /// <summary>
        /// Gets or sets the body product name.
        /// </summary>
        /// <value>
        /// Kit Product Name.
        /// </value>
        [DataMember]
        public string ProductName
        {
            get { return _productname; }
            // Notification is raised even when the new value equals the old one, since no
            // comparison is made first.
            set { _productname = value; OnPropertyChanged("ProductName"); }
        }

        /// <summary>
        /// Gets or sets the body product alias.
        /// </summary>
        /// <value>
        /// Kit ProductAlias.
        /// </value>
        [DataMember]
        public string ProductAlias
        {
            get { return _sProductAlias; }
            set { _sProductAlias = value; OnPropertyChanged("ProductAlias"); }
        }

        /// <summary>
        /// Gets or sets the body product quantity.
        /// </summary>
        /// <value>
        /// Product Quantity.
        /// </value>
        [DataMember]
        public int Quantity
        {
            get { return _quantity; }
            // Per-kit quantity of this component; for example 2 here with a header Quantity of 3
            // would mean 6 units if the caller multiplies them.
            set { _quantity = value; OnPropertyChanged("Quantity"); }
        }
    }
    #endregion
}
