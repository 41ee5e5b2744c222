/*
 * Models one transaction line as a mutable, bindable record: product identity and unit, quantity,
 * rate and amount figures, discount and tax values, batch, RMA and approval data, nested set
 * lines, and kitchen and member details. Most properties with explicit backing fields call
 * OnPropertyChanged from the NotifyPropertyChangedBase base on every set, while auto-properties
 * and a few explicit setters notify nothing. Three serialization views coexist: DataContract
 * covers only DataMember properties, XmlSerializer writes public read/write members using the
 * XmlElement names where given, and the Serializable attribute lets binary formatters copy raw
 * fields. The copy constructor copies through the property setters, so the
 * ProductMake/PosProductMake pairing and the notifications run during a copy.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;

#endregion NameSpaces

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    [XmlRoot]
    public class CustLineWise : NotifyPropertyChangedBase
    {
        #region Constructor

        /// <summary>
        /// DataContractSerializer and binary formatters deserialize without running this
        /// constructor or any field initializer, so the fresh ActionsApprovedBy list and the
        /// string.Empty default of BatchNo hold only for objects built with new; XmlSerializer does
        /// call it. 4 is only the initial capacity, and the list grows past it.
        /// </summary>
        public CustLineWise()
        {
            ActionsApprovedBy = new List<ActionsApproved>(4);
        }

        /// <summary>
        /// Shallow copy through every public property's setter. Lists and arrays
        /// (ActionsApprovedBy, RMANos, RetailSetsDetails, DynamicLineFields, PricebookVals,
        /// KdsDetails) and BatchData end up shared with the source, not duplicated. This
        /// constructor does not run the default one, so ActionsApprovedBy is the source's list.
        /// Properties declared only on a derived type of this line are skipped when the source
        /// does not have them.
        /// </summary>
        public CustLineWise(CustLineWise LineItem)
        {
            // TypeDescriptor.GetProperties(this) lists the properties of the runtime type, in an
            // order the code does not control. No setter may rely on another having run first;
            // ProductMake and PosProductMake come out consistent only because the source already
            // holds matching values for both.
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this))
            {
                // ComponentType is the declaring type. IsInstanceOfType returns false for null, so
                // a null LineItem copies nothing and does not throw; every property keeps its
                // default, and ActionsApprovedBy stays null because the default constructor does
                // not run here.
                if (!prop.ComponentType.IsInstanceOfType(LineItem))
                    continue;
                // Push the value of the property from the source object to the destination object
                prop.SetValue(this, prop.GetValue(LineItem));
            }
        }

        #endregion Constructor

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Int64 _iTransactionId;

        [DataMember()]
        [XmlElement(Type = typeof(Int64))]
        public System.Int64 TransactionId
        {
            get { return this._iTransactionId; }
            set
            {
                this._iTransactionId = value;
                OnPropertyChanged("TransactionId");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _iProductMake;

        [DataMember()]
        [XmlElement(Type = typeof(int))]
        public int ProductMake
        {
            get { return this._iProductMake; }
            set
            {
                // Order matters: the field is written before PosProductMake is set, so the
                // PosProductMake setter sees equal values and stops. Writing it afterwards would
                // make the two setters call each other without end. Any int is accepted, because a
                // cast to an enum does not check that a named member exists.
                this._iProductMake = value;

                this.PosProductMake = (PosProductMake)value;
                OnPropertyChanged("ProductMake");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private PosProductMake _PosProductMake;

        [DataMember()]
        [XmlElement(Type = typeof(PosProductMake))]
        public PosProductMake PosProductMake
        {
            get { return this._PosProductMake; }
            set
            {
                this._PosProductMake = value;
                // Example: with _iProductMake at 1 and a new value that casts to 3, the field
                // becomes 3, and 1 differs from 3, so ProductMake = 3 runs. That writes 3,
                // reassigns PosProductMake (now equal, so no further call), and raises
                // PosProductMake and then ProductMake. This setter then raises PosProductMake a
                // second time.
                if (this._iProductMake != (int)value) this.ProductMake = (int)value;
                OnPropertyChanged("PosProductMake");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _iParentId;

        [DataMember()]
        [XmlElement(Type = typeof(int))]
        public int ParentId
        {
            get { return this._iParentId; }
            set
            {
                this._iParentId = value;
                OnPropertyChanged("ParentId");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _iItemSerialNo;

        [DataMember()]
        public int ItemSerialNo
        {
            get { return this._iItemSerialNo; }
            set
            {
                this._iItemSerialNo = value;
                OnPropertyChanged("ItemSerialNo");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sProductCode;

        [DataMember()]
        [XmlElement(Type = typeof(System.String), ElementName = "ProductCode")]
        public string ProductCode
        {
            get { return this._sProductCode; }
            // Unlike most properties here, this setter raises no PropertyChanged, so a bound view
            // does not refresh when ProductCode changes.
            set
            {
                this._sProductCode = value;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _iProductUnit;

        [DataMember()]
        [XmlElement(Type = typeof(int))]
        public int ProductUnit
        {
            get { return this._iProductUnit; }
            set
            {
                this._iProductUnit = value;
                OnPropertyChanged("ProductUnit");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sProductUnitName;

        [DataMember()]
        public string ProductUnitName
        {
            get { return this._sProductUnitName; }
            set
            {
                this._sProductUnitName = value;
                OnPropertyChanged("ProductUnitName");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _iDefaultValue1;

        /// <summary>
        /// The XML element name is ProductId while DataContract uses the property name
        /// DefaultValue1, so the two formats label this value differently; renaming either side
        /// changes only one format. The same split applies to DefaultValue2 through DefaultValue6
        /// and DefaultValue15, each with its own ElementName.
        /// </summary>
        [DataMember()]
        [XmlElement(Type = typeof(int), ElementName = "ProductId")]
        public int DefaultValue1
        {
            get { return this._iDefaultValue1; }
            set
            {
                this._iDefaultValue1 = value;
                OnPropertyChanged("DefaultValue1");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _iDefaultValue2;

        [DataMember()]
        [XmlElement(Type = typeof(System.String), ElementName = "ProductName")]
        public string DefaultValue2
        {
            get { return this._iDefaultValue2; }
            set
            {
                this._iDefaultValue2 = value;
                OnPropertyChanged("DefaultValue2");
            }
        }

        /// <summary>
        /// BatchNo has no DataMember, so DataContract serialization drops it, while XmlSerializer
        /// still writes it as a public read/write property.
        /// </summary>
        private string _BatchNo = string.Empty;

        public string BatchNo
        {
            get { return _BatchNo; }
            set
            {
                _BatchNo = value;
                OnPropertyChanged("BatchNo");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _iDefaultValue3; //Quantity

        [DataMember()]
        [XmlElement(Type = typeof(double), ElementName = "Quantity")]
        public double DefaultValue3
        {
            get { return this._iDefaultValue3; }
            set
            {
                this._iDefaultValue3 = value;
                OnPropertyChanged("DefaultValue3");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _iDefaultValue4; //Rate

        [DataMember()]
        [XmlElement(Type = typeof(double), ElementName = "Rate")]
        public double DefaultValue4
        {
            get { return this._iDefaultValue4; }
            set
            {
                this._iDefaultValue4 = value;
                OnPropertyChanged("DefaultValue4");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _iDefaultValue5; //Gross

        [DataMember()]
        [XmlElement(Type = typeof(double), ElementName = "Gross")]
        public double DefaultValue5
        {
            get { return this._iDefaultValue5; }
            set
            {
                this._iDefaultValue5 = value;
                OnPropertyChanged("DefaultValue5");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _iDefaultValue6; //Disc

        [DataMember()]
        [XmlElement(Type = typeof(double), ElementName = "Discount")]
        public double DefaultValue6
        {
            get { return this._iDefaultValue6; }
            set
            {
                this._iDefaultValue6 = value;
                OnPropertyChanged("DefaultValue6");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _iDefaultValue15;

        [DataMember()]
        [XmlElement(Type = typeof(double), ElementName = "Nett")]
        public double DefaultValue15
        {
            get { return this._iDefaultValue15; }
            set
            {
                this._iDefaultValue15 = value;
                OnPropertyChanged("DefaultValue15");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isPromo;

        [DataMember()]
        [XmlElement(Type = typeof(bool))]
        [Description("If true then manual discount else scheme discount")]
        public bool IsManualDiscount
        {
            get { return _isPromo; }
            // The property is backed by _isPromo, and like ProductCode it raises no notification;
            // PromoType and TransSchemeBody1Id below behave the same way.
            set
            {
                _isPromo = value;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Int16 _iProductType;

        [DataMember()]
        [XmlElement(Type = typeof(Int16))]
        public Int16 ProductType
        {
            get { return this._iProductType; }
            set
            {
                this._iProductType = value;
                OnPropertyChanged("ProductType");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private PromoTypes _iPromoType;

        [DataMember()]
        public PromoTypes PromoType
        {
            get { return this._iPromoType; }
            set
            {
                this._iPromoType = value;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _iTransSchemeBody1Id;

        [DataMember()]
        [XmlElement(Type = typeof(int))]
        public int TransSchemeBody1Id
        {
            get { return this._iTransSchemeBody1Id; }
            set
            {
                this._iTransSchemeBody1Id = value;
            }
        }

        [DataMember()]
        [XmlElement(Type = typeof(bool))]
        [Description("If true then not allowed else allowed")]
        public bool HomeDeliveryNotAllowed { get; set; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private BatchData _BatchData;

        [DataMember()]
        public BatchData BatchData
        {
            get { return this._BatchData; }
            set
            {
                this._BatchData = value;
                OnPropertyChanged("BatchData");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sNarration;

        /// <summary>Narration</summary>
        [DataMember()]
        [XmlElement(Type = typeof(string), ElementName = "Narration")]
        public string Narration
        {
            get { return _sNarration; }
            set
            {
                _sNarration = value;
                OnPropertyChanged("Narration");
            }
        }

        /// <summary>
        /// RMANos, RMANo and the retail set members below carry no DataMember, so a DataContract
        /// round trip loses them. RMANos starts null, so a list must be assigned before anything is
        /// added to it.
        /// </summary>
        private List<string> _RMANos;

        public List<string> RMANos
        {
            get { return _RMANos; }
            set
            {
                _RMANos = value;
                OnPropertyChanged("RMANos");
            }
        }

        private string sRMANo;

        public string RMANo
        {
            get { return sRMANo; }
            set
            {
                sRMANo = value;
                OnPropertyChanged("RMANo");
            }
        }

        private double _iOriginalQuantity;

        [DataMember()]
        public double OriginalQuantity
        {
            get { return this._iOriginalQuantity; }
            set
            {
                this._iOriginalQuantity = value;
                OnPropertyChanged("OriginalQuantity");
            }
        }

        [DataMember()]
        public short SetRateType { get; set; }

        [DataMember()]
        [Description("Product Units")]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }

        [DataMember()]
        public int BaseUnit { get; set; }

        [DataMember()]
        public decimal CutOffPrice { get; set; }

        [DataMember()]
        public DynamicLineWiseFields[] DynamicLineFields { get; set; }

        [DataMember()]
        public bool DonotMaintainStockbyBatch { get; set; }

        [DataMember()]
        public bool CheckforWeightfromWeighingScale { get; set; }

        [DataMember()]
        public bool DonotMaintainStockbyRMA { get; set; }

        [DataMember()]
        public bool IgnoreFractionInQty { get; set; }

        [DataMember()]
        public string ProductAlias { get; set; }

        public bool IsBatchSchemeApplied { get; set; }

        [DataMember()]
        public bool DoNotPrintInBill { get; set; }

        [DataMember()]
        public double LoadedQuantity { get; set; }

        /// <summary>
        /// This auto-property has a public setter, so callers can replace the list or set it to
        /// null; only the parameterless constructor supplies a list.
        /// </summary>
        [DataMember()]
        public List<ActionsApproved> ActionsApprovedBy { get; set; }

        [DataMember()]
        public bool UserVerified { get; set; }

        [DataMember()]
        public bool ManagerApproved { get; set; }

        private bool m_IsRetailSetDetailsVisible;

        public bool IsRetailSetDetailsVisible
        {
            get { return m_IsRetailSetDetailsVisible; }
            set { m_IsRetailSetDetailsVisible = value; OnPropertyChanged("IsRetailSetDetailsVisible"); }
        }

        /// <summary>
        /// The list holds child lines of this same type, so lines can nest to any depth. Because
        /// copies share the list, editing a child through a copy edits the source's child as well.
        /// </summary>
        private List<CustLineWise> m_RetailSetsDetails;

        public List<CustLineWise> RetailSetsDetails
        {
            get { return m_RetailSetsDetails; }
            set { m_RetailSetsDetails = value; OnPropertyChanged("RetailSetsDetails"); }
        }

        /// <summary>
        /// The copy constructor shares DynamicSetsDetails by reference, the same way as
        /// RetailSetsDetails, and assigning it raises no notification.
        /// </summary>
        public List<CustLineWise> DynamicSetsDetails { get; set; }

        public double SchemeDiscount { get; set; }

        public double ManualDiscountTotal { get; set; }

        public int SetQty { get; set; }

        public int ChildCount { get; set; }

        public double ServiceCharge { get; set; }

        public double DynamicSetRate { get; set; }

        #region Tax

        /// <summary>
        /// None of the tax members carries DataMember, so DataContract transfers none of them;
        /// TaxId, TaxName and TaxValue notify on set, and TaxCodePredefined does not.
        /// </summary>
        public bool TaxCodePredefined { get; set; }

        private int iTaxId;

        public int TaxId
        {
            get { return iTaxId; }
            set { iTaxId = value; OnPropertyChanged("TaxId"); }
        }

        private string sTaxName;

        public string TaxName
        {
            get { return sTaxName; }
            set { sTaxName = value; OnPropertyChanged("TaxName"); }
        }

        private double dTaxValue;

        public double TaxValue
        {
            get { return dTaxValue; }
            set { dTaxValue = value; OnPropertyChanged("TaxValue"); }
        }

        #endregion Tax

        [DataMember()]
        public bool SuspendInv { get; set; }

        [DataMember()]
        public string ComplimentaryRemarks { get; set; }

        public double DiscountTotal_UptoCurrentField { get; set; }

        public double VAT { get; set; }

        [DataMember()]
        public bool DonotAllowToChangeUnitInTransaction { get; set; }

        [DataMember()]
        public int Code { get; set; }

        [DataMember()] public int Book { get; set; }

        private int iSalesmanId;

        public int SalesmanId
        {
            get { return iSalesmanId; }
            set { iSalesmanId = value; OnPropertyChanged("SalesmanId"); }
        }

        private string sSalesmanName;

        public string SalesmanName
        {
            get { return sSalesmanName; }
            set { sSalesmanName = value; OnPropertyChanged("SalesmanName"); }
        }

        [DataMember()]
        public int VATTaxCategory { get; set; }

        [DataMember()]
        public int VATTaxCode { get; set; }

        /// <summary>
        /// In a type position C# looks up only types, so ProductType here is the imported type, not
        /// the Int16 ProductType property declared above.
        /// </summary>
        [DataMember()]
        public ProductType ERPProductType { get; set; }

        public string sKitchenRequest;

        [DataMember()]
        public string KitchenRequest { get { return sKitchenRequest; } set { sKitchenRequest = value; OnPropertyChanged("KitchenRequest"); } }

        private int iMemberId;

        [DataMember()]
        public int MemberId { get { return iMemberId; } set { iMemberId = value; OnPropertyChanged("MemberId"); } }

        private string sMemberName;

        [DataMember()]
        public string MemberName { get { return sMemberName; } set { sMemberName = value; OnPropertyChanged("MemberName"); } }

        [DataMember()]
        public string MemberCode { get; set; }

        /// <summary>
        /// These loaded flags are stored independently: nothing here sets IsPricebookValsLoaded
        /// when PricebookVals is assigned, or IsBatchValueLoaded when BatchData changes.
        /// </summary>
        public bool IsPricebookValsLoaded { get; set; }

        public bool IsBatchValueLoaded { get; set; }

        public decimal[] PricebookVals { get; set; }

        public int SalesAccount { get; set; }

        string sBarCode;

        public string BarCode
        {
            get
            {
                return sBarCode;
            }
            set
            {
                sBarCode = value;
                OnPropertyChanged("BarCode");
            }
        }

        /// <summary>
        /// Nothing here converts AveragePurchasePrice; AvgPurPriceConvertedToSalesUnit is stored
        /// beside it and is not acted on by this class.
        /// </summary>
        public decimal AveragePurchasePrice { get; set; }
        public bool AvgPurPriceConvertedToSalesUnit { get; set; }

        bool rowIndicatorVisibile;

        public bool RowIndicatorVisibile
        {
            get
            {
                return rowIndicatorVisibile;
            }
            set
            {
                rowIndicatorVisibile = value;
                OnPropertyChanged("RowIndicatorVisibile");
            }
        }

        public double TaxVATGSTValue { get; set; }
        public double CessValue { get; set; }

        public int Category { get; set; }
        public string CategoryCode { get; set; }
        public double ManualPrice { get; set; }

        [DataMember()]
        public List<KdsIdDtls> KdsDetails { get; set; }

        public string PrinterName { get; set; }
        public int ActualDefaultKDS { get; set; }
        [DataMember()]
        public bool AllowedforSodexoRedemption { get; set; }
        public bool IsManualDiscountExtraField { get; set; }

        bool hasModifiers;

        [DataMember()]
        public bool HasModifiers
        {
            get
            {
                return hasModifiers;
            }
            set
            {
                hasModifiers = value;
                OnPropertyChanged("HasModifiers");
            }
        }
        /// <summary>
        /// OrderedOn and KotId are DataMember auto-properties, so they travel in DataContract
        /// transfers, but changing them raises no notification.
        /// </summary>
        [DataMember()]
        public long OrderedOn
        {
            get;
            set;
        }
        [DataMember()]
        public int KotId
        {
            get;
            set;
        }
    }
}
