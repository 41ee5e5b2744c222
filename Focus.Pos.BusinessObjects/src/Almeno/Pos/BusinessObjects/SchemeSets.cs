/*
 * Serializable data contracts for scheme sets: a scheme line row with quantity, rate and discount,
 * a main container that groups header and body-header references, and master header and id/name
 * records. Most setters store the value and then call the inherited OnPropertyChanged with the
 * property's name. Some object, byte-array and auto properties skip that call. Only SchemeSetsBody
 * holds logic: setting Qty derives Gross and Net from the current Rate, Discount and DiscType, and
 * setting Rate rederives Gross. A flag raised by the serialization callbacks makes the Qty setter
 * only store its value while an instance is being deserialized.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// One scheme line row. Gross and Net are stored fields written by the Qty and Rate setters,
    /// but they can also be set directly, and then nothing keeps them in step with Qty, Rate or
    /// Discount.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class SchemeSetsBody : NotifyPropertyChangedBase
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _id;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _headerid;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _qty;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short _ratetype;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _rate;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _ratetypename;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _discount;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short _disctype;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short _prodseltype;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short _applytype;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _applytypename;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _item;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _seltype;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _discounttypename;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _itemid;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _gross;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _net;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isselected;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _TreeID;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _discountActual;
        private int _qtyActual;
        private double _FixedAmount;
        private int _CurrencyId;
        /// <summary>
        /// No DataMember and marked NonSerialized, so it is not written out with the object; it is
        /// true only between the OnDeserializing and OnDeserialized callbacks.
        /// </summary>
        [System.NonSerialized]
        private bool _deserializing;

        /// <summary>
        /// The serializer calls this before members are filled in; raising the flag makes the Qty
        /// setter skip its recalculation while Rate, Discount and DiscType may still hold default
        /// values.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializingBody(StreamingContext context) { _deserializing = true; }

        /// <summary>
        /// Called after all members are filled in; clearing the flag restores the recalculation for
        /// later Qty assignments.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedBody(StreamingContext context) { _deserializing = false; }

        [DataMember]
        public int ID
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("ID"); }
        }
        [DataMember]
        public int HeaderId
        {
            get { return _headerid; }
            set { _headerid = value; OnPropertyChanged("HeaderId"); }
        }
        [DataMember]
        public int Qty
        {
            get { return _qty; }
            // Reads the current Rate, Discount and DiscType, so set those before Qty if Net is to
            // match them. Example: Rate 50 and Qty 4 give Gross 200. With Discount 10 and DiscType
            // 1 the discount is 10 percent, which is 20, so Net is 180. With any other DiscType
            // the 10 is taken off as an amount, so Net is 190.
            set
            {
                _qty = value;
                // While deserializing, only the stored value and the notification remain, so this
                // setter does not recompute Gross or Net from fields that are still being filled
                // in.
                if (_deserializing) { OnPropertyChanged("Qty"); return; }
                // Assigns through the Gross and Net properties rather than the fields, so each
                // also calls OnPropertyChanged for its own name before Qty's call is made.
                Gross = value * Rate;
                double discAmt = 0.0;
                discAmt = Discount;
                // Only DiscType 1 treats Discount as a percentage of Gross. Every other value,
                // including 0, subtracts Discount as a fixed amount, so Net goes negative when a
                // flat Discount exceeds Gross.
                if (DiscType == 1)
                    discAmt = (Discount * Gross) / 100;
                Net = Gross - discAmt;
                OnPropertyChanged("Qty");
            }
        }
        [DataMember]
        public short RateType
        {
            get { return _ratetype; }
            set { _ratetype = value; OnPropertyChanged("RateType"); }
        }
        [DataMember]
        public double Rate
        {
            get { return _rate; }
            // Recomputes Gross from the new rate and the current Qty but leaves Net as it is; Net
            // changes only when Qty is set again. This setter has no deserializing check, so it
            // also writes Gross while an instance is being deserialized.
            set
            {
                _rate = value;
                Gross = value * Qty;
                OnPropertyChanged("Rate");
            }
        }
        [DataMember]
        public string RateTypeName
        {
            get { return _ratetypename; }
            set { _ratetypename = value; OnPropertyChanged("RateTypeName"); }
        }
        [DataMember]
        public double Discount
        {
            get { return _discount; }
            set { _discount = value; OnPropertyChanged("Discount"); }
        }
        [DataMember]
        public short DiscType
        {
            get { return _disctype; }
            set { _disctype = value; OnPropertyChanged("DiscType"); }
        }
        [DataMember]
        public short ProdSelType
        {
            get { return _prodseltype; }
            set { _prodseltype = value; OnPropertyChanged("ProdSelType"); }
        }
        [DataMember]
        public short ApplyType
        {
            get { return _applytype; }
            set { _applytype = value; OnPropertyChanged("ApplyType"); }
        }
        [DataMember]
        public string ApplyTypeName
        {
            get { return _applytypename; }
            set { _applytypename = value; OnPropertyChanged("ApplyTypeName"); }
        }
        [DataMember]
        public string Item
        {
            get { return _item; }
            set { _item = value; OnPropertyChanged("Item"); }
        }
        /// <summary>
        /// Has no DataMember attribute, so DataContract serialization leaves this name out.
        /// </summary>
        public string ProdSelectTypeName
        {
            get { return _seltype; }
            set { _seltype = value; OnPropertyChanged("ProdSelectTypeName"); }
        }
        [DataMember]
        public string DiscTypeName
        {
            get { return _discounttypename; }
            set { _discounttypename = value; OnPropertyChanged("DiscTypeName"); }
        }
        [DataMember]
        public int ItemId
        {
            get { return _itemid; }
            set { _itemid = value; OnPropertyChanged("ItemId"); }
        }
        /// <summary>
        /// Setting Gross directly does not update Net.
        /// </summary>
        [DataMember]
        public double Gross
        {
            get { return _gross; }
            set { _gross = value; OnPropertyChanged("Gross"); }
        }
        [DataMember]
        public double Net
        {
            get { return _net; }
            set { _net = value; OnPropertyChanged("Net"); }
        }
        [DataMember]
        public bool IsSelected
        {
            get { return _isselected; }
            set { _isselected = value; OnPropertyChanged("IsSelected"); }
        }
        [DataMember]
        public int TreeID
        {
            get { return _TreeID; }
            set { _TreeID = value; OnPropertyChanged("TreeID"); }
        }
        [DataMember]
        public double DiscountActual
        {
            get { return _discountActual; }
            set { _discountActual = value; OnPropertyChanged("DiscountActual"); }
        }
        [DataMember]
        public int QtyActual
        {
            get { return _qtyActual; }
            set { _qtyActual = value; OnPropertyChanged("QtyActual"); }
        }
        [DataMember]
        public double FixedAmount
        {
            get { return _FixedAmount; }
            set { _FixedAmount = value; OnPropertyChanged("FixedAmount"); }
        }
        [DataMember]
        public int CurrencyId
        {
            get { return _CurrencyId; }
            set { _CurrencyId = value; OnPropertyChanged("CurrencyId"); }
        }
    }

    /// <summary>
    /// Groups a scheme set's id/name reference, body header and list of body headers. SetHeader,
    /// BodyHeader, Header, AltLanguageId and BodyHeaderList store values without calling
    /// OnPropertyChanged, so replacing them raises no change call.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class SchemeSetsMain : NotifyPropertyChangedBase
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SetsIdNamePair _setHeader;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SchemeSetsBodyHeader _bodyHeader;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short _iStatusId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _languageId;
        /// <summary>
        /// The property named SetHeader holds a SetsIdNamePair; this field, exposed as Header, is
        /// the one of type SetHeader.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SetHeader _Header;
        
        [DataMember]
        public SetsIdNamePair SetHeader
        {
            get { return _setHeader; }
            set { _setHeader = value; }
        }
        [DataMember]
        public SchemeSetsBodyHeader BodyHeader
        {
            get { return _bodyHeader; }
            set { _bodyHeader = value; }
        }
        [DataMember]
        public short StatusId
        {
            get { return _iStatusId; }
            set { _iStatusId = value; OnPropertyChanged("StatusId"); }
        }
        [DataMember]
        public int LanguageId
        {
            get { return _languageId; }
            set { _languageId = value; OnPropertyChanged("LanguageId"); }
        }
        [DataMember]
        public int AltLanguageId { get; set; }
        [DataMember]
        public SetHeader Header
        {
            get { return _Header; }
            set { _Header = value; }
        }
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<SchemeSetsBodyHeader>
            BodyHeaderList { get; set; }
    }

    #region Master
    /// <summary>
    /// Master record for a scheme set: identity, names, image, user, location, status and date and
    /// time bounds stored as plain integers. Every setter except Image calls OnPropertyChanged.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class SetHeader : NotifyPropertyChangedBase
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int iId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string sName;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string sCode;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string sAlias;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte[] image;
       
        private int _ToDateInt;
        private int _FromDateInt;
        private int _FromTimeInt;
        private int _iToTimeInt;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _iUserId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _iLocationId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short _iStatusId;

        [DataMember]
        public int ID
        {
            get { return iId; }
            set { iId = value; OnPropertyChanged("ID"); }
        }

        [DataMember]
        public string Name
        {
            get { return sName; }
            set { sName = value; OnPropertyChanged("Name"); }
        }

        [DataMember]
        public string Code
        {
            get { return sCode; }
            set { sCode = value; OnPropertyChanged("Code"); }
        }

        [DataMember]
        public string Alias
        {
            get { return sAlias; }
            set { sAlias = value; OnPropertyChanged("Alias"); }
        }

        /// <summary>
        /// Stores the array reference it is given and makes no change call.
        /// </summary>
        [DataMember]
        public byte[] Image
        {
            get { return image; }
            set { image = value; }
        }
     
        /// <summary>
        /// The date and time bounds are independent integers; nothing here checks that a From value
        /// comes before its To value.
        /// </summary>
        [DataMember]
        public int ToDateInt
        {
            get { return _ToDateInt; }
            set { _ToDateInt = value; OnPropertyChanged("ToDateInt"); }
        }
        [DataMember]
        public int FromDateInt
        {
            get { return _FromDateInt; }
            set { _FromDateInt = value; OnPropertyChanged("FromDateInt"); }
        }
        [DataMember]
        public int FromTimeInt
        {
            get { return _FromTimeInt; }
            set { _FromTimeInt = value; OnPropertyChanged("FromTimeInt"); }
        }
        [DataMember]
        public int ToTimeInt
        {
            get { return _iToTimeInt; }
            set { _iToTimeInt = value; OnPropertyChanged("ToTimeInt"); }
        }
        [DataMember]
        public int UserId
        {
            get { return _iUserId; }
            set { _iUserId = value; OnPropertyChanged("UserId"); }
        }
        [DataMember]
        public int LocationId
        {
            get { return _iLocationId; }
            set { _iLocationId = value; OnPropertyChanged("LocationId"); }
        }
        [DataMember]
        public short StatusId
        {
            get { return _iStatusId; }
            set { _iStatusId = value; OnPropertyChanged("StatusId"); }
        }
    }
    /// <summary>
    /// Compact reference to a set by ID, with names, image, product make and VAT tax category. ID,
    /// Image, ProductMake and VATTaxCategory store values without calling OnPropertyChanged; Name,
    /// Code and Alias do call it.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class SetsIdNamePair : NotifyPropertyChangedBase
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string sName;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte[] image;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string sCode;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string sAlias;

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name
        {
            get
            {
                return sName;
            }
            set
            {
                sName = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember]
        public byte[] Image
        {
            get { return image; }
            set { image = value; }
        }

        [DataMember]
        public string Code
        {
            get { return sCode; }
            set { sCode = value; OnPropertyChanged("Code"); }
        }

        [DataMember]
        public string Alias
        {
            get { return sAlias; }
            set { sAlias = value; OnPropertyChanged("Alias"); }
        }
        [DataMember]
        public PosProductMake ProductMake { get; set; }

        [DataMember]
        public int VATTaxCategory { get; set; }
    }
    #endregion
}
