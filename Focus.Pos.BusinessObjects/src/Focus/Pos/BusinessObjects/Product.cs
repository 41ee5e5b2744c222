/*
 * Defines serializable data holders for a point-of-sale product catalogue: a product record, a
 * modifier group with its modifier rows, and two wrappers that carry lists of categories or
 * products with paging values. Every class carries [DataContract], so only members marked
 * [DataMember] take part in data-contract serialization, and members such as Parent, IsSelected,
 * ItemKOTStatus and the modifier Image are left out. Product and the two wrappers derive from
 * NotifyPropertyChangedBase, and some Product setters pass their property name to its
 * OnPropertyChanged after storing the value while the rest store silently. Products nest through
 * Children and Parent, and ProductModifierIndex groups ProductModifier rows.
 */
using Focus.Masters.DataStructs;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Holds one catalogue entry, which may be a plain item or a group (IsGroup) with nested
    /// Children, together with pricing, unit, tax, stock and display state. The setters that call
    /// OnPropertyChanged are Id, Code, Name, Price, Quantity, IsGroup, Ticked, PriceS, ProductMake,
    /// UnitName, UnitCode, Children and ReturnedRMANos. Every other property changes without
    /// notification, so a binding to, say, Alias or Status does not refresh when the value is set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Product : NotifyPropertyChangedBase
    {
        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The notification name is a plain string and has to match the property name
                // exactly. If the property were renamed and the string left alone, notification
                // would go out under the old name.
                OnPropertyChanged("Id");
            }
        }

        private string sCode;
        [DataMember]
        public string Code
        {
            get { return sCode; }
            set
            {
                sCode = value;
                OnPropertyChanged("Code");
            }
        }

        private string sAlias;
        [DataMember]
        public string Alias
        {
            get { return sAlias; }
            set { sAlias = value;}
        }


        private string sName;
        [DataMember]
        public string Name
        {
            get { return sName; }
            set
            {
                sName = value;
                OnPropertyChanged("Name");
            }
        }   


        private double _price;
        [DataMember]
        public double Price
        {
            get { return _price; }
            set 
            { 
                _price = value;
                OnPropertyChanged("Price"); 
            }
        }

        private double _quantity;
        [DataMember]
        public double Quantity
        {
            get { return _quantity; }
            set 
            { 
                _quantity = value;
                OnPropertyChanged("Quantity");
            }
        }


        /// <summary>
        /// ParentId and RootParentId are plain ids kept apart from the Parent object reference.
        /// Nothing in this class keeps them in step with Parent or with the Children lists.
        /// </summary>
        private int _parentid;
        [DataMember]
        public int ParentId
        {
            get { return _parentid; }
            set { _parentid = value; }
        }

        /// <summary>
        /// The array is returned and stored as the same reference, so a caller that writes into it
        /// changes this product's image bytes.
        /// </summary>
        private byte[] _image;
        [DataMember]
        public byte[] Image
        {
            get { return _image; }
            set { _image = value;}
        }

        private bool _bIsGroup;
        [DataMember]
        public bool IsGroup
        {
            get { return _bIsGroup; }
            set
            {
                _bIsGroup = value;
                OnPropertyChanged("IsGroup");
            }
        }

        private int _date;
        [DataMember]
        public int Date
        {
            get { return _date; }
            set { _date = value; }
        }

        /// <summary>
        /// The enum-typed Make and the int property ProductMake are separate values, and nothing
        /// here derives one from the other.
        /// </summary>
        private ProductMake _make;
        [DataMember]
        public ProductMake Make
        {
            get { return _make; }
            set { _make = value; }
        }

        /// <summary>
        /// Several unit fields coexist: UnitId, BaseUnit, ProductUnitName, UnitName, UnitCode and
        /// the UnitIdNamePair list. None is computed from another here, so each holds only what was
        /// assigned to it.
        /// </summary>
        private int _iunitId;
        [DataMember]
        public int UnitId
        {
            get { return _iunitId; }
            set { _iunitId = value; }
        }

        [DataMember]
        public int BaseUnit { get; set; }

        private ProductSearchType _searchtype;
        [DataMember]
        public ProductSearchType SearchType
        {
            get { return _searchtype; }
            set { _searchtype = value; }
        }

        private int _sortby;
        [DataMember]
        public int SortBy
        {
            get { return _sortby; }
            set { _sortby = value; }
        }

        private int _languageId;
        [DataMember]
        public int LanguageId
        {
            get { return _languageId; }
            set { _languageId = value; }
        }

        private int iAlternateLanguageId;
        [DataMember]
        public int AlternateLanguageId
        {
            get { return iAlternateLanguageId; }
            set { iAlternateLanguageId = value; }
        }

        private int _RootParentId;
        [DataMember]
        public int RootParentId
        {
            get { return _RootParentId; }
            set { _RootParentId = value; }
        }

        private bool _ticked;
        [DataMember]
        public bool Ticked
        {
            get { return _ticked; }
            set
            {
                _ticked = value;
                OnPropertyChanged("Ticked");
            }
        }

        /// <summary>
        /// PriceS is a separate string with its own notification. Setting Price does not update it,
        /// and ToString reports Price rather than PriceS.
        /// </summary>
        private string _prices;
        [DataMember]
        public string PriceS
        {
            get { return _prices; }
            set
            {
                _prices = value;
                OnPropertyChanged("PriceS");
            }
        }

        /// <summary>
        /// Inside this class the bare name ProductMake in an expression resolves to this int
        /// property, not to the type. That is why ToString prints this number and not Make.
        /// </summary>
        private int _iProductMake;
        [DataMember]
        public int ProductMake
        {
            get { return _iProductMake; }
            set
            {
                _iProductMake = value;
                OnPropertyChanged("ProductMake");
            }
        }

        private short _iStatus;
        [DataMember]
        public short Status
        {
            get { return _iStatus; }
            set { _iStatus = value; }
        }

        private string sCurrencySymbol;
        [DataMember]
        public string CurrencySymbol
        {
            get { return sCurrencySymbol; }
            set { sCurrencySymbol = value;}
        }

        private int iLocationId;
        [DataMember]
        public int LocationId
        {
            get { return iLocationId; }
            set { iLocationId = value;}
        }

        private int _iRowNumber;
        [DataMember]
        public int RowNumber
        {
            get { return _iRowNumber; }
            set { _iRowNumber = value; }
        }

        [DataMember]
        public string ProductUnitName { get; set; }

        [DataMember]
        public bool HomeDeliveryNotAllowed { get; set; }

        [DataMember]
        public bool DonotMaintainStockbyBatch { get; set; }

        [DataMember]
        public bool DonotMaintainStocksbyRMA { get; set; }

        [DataMember]
        public bool CheckforWeightfromWeighingScale { get; set; }

        [DataMember]
        public bool IgnoreFractionInQty { get; set; }

        [DataMember]
        public bool IsAttribute { get; set; }

        /// <summary>
        /// No initializer, so the list is null until assigned. The Description attribute only
        /// attaches the text "Product Units" as metadata.
        /// </summary>
        [DataMember, Description("Product Units")]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }

        [DataMember]
        public bool ActualGroupFlag { get; set; }

        [DataMember]
        public bool IsUnit { get; set; }

        /// <summary>
        /// CutOffPrice is decimal here but double on ProductModifier, so copying between the two
        /// needs an explicit conversion.
        /// </summary>
        [DataMember]
        public decimal CutOffPrice { get; set; }

        private string _UnitName;
        [DataMember]
        public string UnitName
        {
            get { return _UnitName; }
            set
            {
                _UnitName = value;
                OnPropertyChanged("UnitName");
            }
        }

        private string _UnitCode;
        [DataMember]
        public string UnitCode
        {
            get { return _UnitCode; }
            set
            {
                _UnitCode = value;
                OnPropertyChanged("UnitCode");
            }
        }

        private PriceBookParams _priceBookParams;
        [DataMember]
        public PriceBookParams PriceBookParamsData
        {
            get { return _priceBookParams; }
            set { _priceBookParams = value; }
        }

        /// <summary>
        /// Starts true for objects built with new. DataContractSerializer does not run field
        /// initializers when it deserializes, so on a received object the value comes from the
        /// payload.
        /// </summary>
        private bool bIsEnabled = true;
        [DataMember]
        public bool IsEnabled
        {
            get { return bIsEnabled; }
            set { bIsEnabled = value; }
        }

        private bool _bHasModifiers;
        [DataMember]
        public bool HasModifiers
        {
            get { return _bHasModifiers; }
            set { _bHasModifiers = value; }
        }

        [DataMember]
        public bool DoNotPrintInBill { get; set; }

        /// <summary>
        /// These quantities are decimal while Quantity is double. Nothing here converts between
        /// them or relates them to Quantity.
        /// </summary>
        [DataMember]
        public decimal BarCodeQuantity { get; set; }

        [DataMember]
        public decimal SetQuantity { get; set; }
        
        [DataMember]
        public decimal DynamicSetSerialNo { get; set; }

        [DataMember]
        public int TemplateId { get; set; }

        /// <summary>
        /// Only assigning a new list notifies. Adding or removing items in the existing list does
        /// not pass through this setter, and nothing here sets each child's Parent.
        /// </summary>
        private List<Product> _Children;
        [DataMember]
        public List<Product> Children
        {
            get { return _Children; }
            set
            {
                _Children = value;
                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// Not a data member, so the data contract carries the tree only downward through Children.
        /// A product received that way has Parent null until code links it again.
        /// </summary>
        private Product _parent;
        public Product Parent { get { return _parent; } set { _parent = value; } }


        private bool _bAllowedforSodexoRedemption;
        [DataMember]
        public bool AllowedforSodexoRedemption
        {
            get { return _bAllowedforSodexoRedemption; }
            set { _bAllowedforSodexoRedemption = value; }
        }

        [DataMember]
        public string BatchNo { get; set; }

        [DataMember]
        public int TaxId { get; set; }

        [DataMember]
        public string TaxName { get; set; }

        [DataMember]
        public double Taxvalue { get; set; }

        [DataMember]
        public bool DonotAllowToChangeUnitInTransaction { get; set; }

        [DataMember]
        public int SalesAccount { get; set; }

        [DataMember]
        public int TaxCategory { get; set; }

        /// <summary>
        /// As with Children, changes made inside the existing list raise no notification. Only
        /// replacing the whole list does.
        /// </summary>
        private List<string> _ReturnedRMANos;
        [DataMember]
        public List<string> ReturnedRMANos
        {
            get { return _ReturnedRMANos; }
            set
            {
                _ReturnedRMANos = value;
                OnPropertyChanged("ReturnedRMANos");
            }
        }

        [DataMember]
        public int BodyId { get; set; }

        [DataMember]
        public ProductType ERPProductType { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Starts as a 14-element array of zeros for products built with new. PriceBookValues hands
        /// out and accepts this array itself, so writing an element through the property changes
        /// this product, and a replacement array can be any length or null.
        /// </summary>
        private decimal[] priceBookValues=new decimal[14];

        /// <summary>
        /// Neither ItemKOTStatus nor IsSelected is a data member, so after data-contract
        /// serialization both come back as their default values.
        /// </summary>
        public KOTStatus ItemKOTStatus { get; set; }

        public bool IsSelected { get; set; }

        [DataMember]
        public int POSSlNo { get; set; }

        [DataMember]
        public bool ConvertToBaseUnitWhenItemScannedPOS { get; set; }

        [DataMember]
        public int Category { get; set; }

        [DataMember]
        public string CategoryCode { get; set; }

        [DataMember]
        public decimal AveragePurchasePrice { get; set; }

        [DataMember]
        public decimal Stock { get; set; }

        [DataMember]
        public decimal LastPurchasePrice { get; set; }

        [DataMember]
        public bool IsModifier { get; set; }

        [DataMember]
        public List<KdsIdDtls> KdsDetails { get; set; }

        [DataMember]
        public double BatchRate { get; set; }

        [DataMember]
        public decimal[] PriceBookValues
        {
            get { return priceBookValues; }
            set { priceBookValues = value; }
        }

        /// <summary>
        /// Joins five values with "::" separators. With Id 5, Name "Tea", Code "T1", ProductMake 2
        /// and Price 2.5 the result is "Id:5::Name:Tea::Code:T1::ProductMake:2::Price:2.5::". A
        /// null Name or Code becomes empty text, and Price is formatted in the current culture, so
        /// the decimal separator can differ.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Id:{0}::Name:{1}::Code:{2}::ProductMake:{3}::Price:{4}::", Id, Name, Code, ProductMake, Price);
        }

        [DataMember]
        public decimal PricebookRate { get; set; }

        [DataMember]
        public bool DoNotAllowSalesReturnOrExchange { get; set; }

    }

    /// <summary>
    /// Describes one modifier group: its ModifierIndex, name, choice limits and the ProductModifier
    /// rows it offers. MasterId and ModifierIndex also appear on each row, so rows can be matched
    /// to a group by that pair, but nothing here makes them agree. MinChoices and MaxChoices are
    /// stored as given, with no range or ordering check.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductModifierIndex
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int ModifierIndex { get; set; }

        [DataMember]
        public string ModifierName { get; set; }

        [DataMember]
        public bool MultiModifier { get; set; }

        [DataMember]
        public bool RestricExtraModifier { get; set; }

        [DataMember]
        public int MaxChoices { get; set; }

        [DataMember]
        public int MinChoices { get; set; }

        [DataMember]
        public List<ProductModifier> ProductModifiers { get; set; }

    }

    /// <summary>
    /// One selectable modifier row with its own rate, unit, tax and price-book values. It holds no
    /// Product reference, only ProductId and copies of the name, code and alias.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductModifier
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int ModifierIndex { get; set; }

        [DataMember]
        public int RowIndex { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public string ProductAlias { get; set; }

        [DataMember]
        public double Rate { get; set; }

        [DataMember]
        public double CutOffPrice { get; set; }

        [DataMember]
        public int UnitId { get; set; }

        [DataMember]
        public string UnitName { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public bool Default { get; set; }

        [DataMember]
        public bool DoNotPrintInBill { get; set; }

        [DataMember]
        public bool DoNotMaintainStockByBatch { get; set; }

        [DataMember]
        public int SalesAccount { get; set; }

        [DataMember]
        public bool DoNotChargeable { get; set; }

        [DataMember]
        public int TaxCategory { get; set; }

        [DataMember]
        public int TaxId { get; set; }

        [DataMember]
        public string TaxName { get; set; }

        [DataMember]
        public double Taxvalue { get; set; }

        /// <summary>
        /// Only the raw bytes cross the data contract. Image (a WPF ImageSource) and ImageLoaded
        /// are not data members, so a received modifier has Image null and ImageLoaded false until
        /// something builds the image from ModifierImage.
        /// </summary>
        [DataMember]
        public byte[] ModifierImage { get; set; }
        public System.Windows.Media.ImageSource Image { get; set; }
        public bool ImageLoaded { get; set; }

        [DataMember]
        public bool CheckforWeightfromWeighingScale { get; set; }

        [DataMember]
        public bool ConvertToBaseUnitWhenItemScannedPOS { get; set; }

        /// <summary>
        /// Declared as object, so any value stored here must be a type the data-contract serializer
        /// knows, such as a primitive or a registered known type, or serializing the modifier
        /// fails.
        /// </summary>
        [DataMember]
        public object Tag { get; set; }
        [DataMember]
        public ModifierTypeWeb ModifierType { get; set; }

        /// <summary>
        /// This is an int, whereas Product.ERPProductType uses the ProductType type, so moving the
        /// value between them needs a cast.
        /// </summary>
        [DataMember]
        public int ERPProductType { get; set; }

        /// <summary>
        /// Works the same as Product's array: 14 zeros for instances built with new, and the
        /// property shares the array by reference.
        /// </summary>
        private decimal[] priceBookValues = new decimal[14];

        [DataMember]
        public decimal[] PriceBookValues
        {
            get { return priceBookValues; }
            set { priceBookValues = value; }
        }

        [DataMember]
        public bool AllowedforSodexoRedemption { get; set; }

        [DataMember]
        public decimal PricebookRate { get; set; }
    }

    /// <summary>
    /// Carries Category lists with a record count, row number and count. Products and Categories
    /// are both typed List&lt;Category&gt;, and none of its setters call OnPropertyChanged.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductsCategory : NotifyPropertyChangedBase
    {
        /// <summary>
        /// No initializers, so both lists are null until assigned.
        /// </summary>
        private List<Category> categories;
        private List<Category> products;
        private int iRecordCount;
        [DataMember]
        public int RecordCount
        {
            get { return iRecordCount; }
            set { iRecordCount = value; }
        }

        [DataMember]
        public List<Category> Products
        {
            get { return products; }
            set { products = value; }
        }

        [DataMember]
        public List<Category> Categories
        {
            get { return categories; }
            set { categories = value; }
        }

        private int iRowNumber;
        [DataMember]
        public int RowNumber
        {
            get { return iRowNumber; }
            set { iRowNumber = value; }
        }

        private int iCount;
        [DataMember]
        public int Count
        {
            get { return iCount; }
            set { iCount = value; }
        }
    }

    /// <summary>
    /// Bundles paging values, filter-style settings and three List&lt;Product&gt; collections
    /// (Products, Groups, Categories) in one serializable object. No setter calls OnPropertyChanged
    /// and no list is created here, so each list is null until assigned.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductsGroup : NotifyPropertyChangedBase
    {
        private List<Product> products;
        private int iRecordCount;
        [DataMember]
        public int RecordCount
        {
            get { return iRecordCount; }
            set { iRecordCount = value; }
        }

        [DataMember]
        public List<Product> Products
        {
            get { return products; }
            set { products = value; }
        }

        private int iRowNumber;
        [DataMember]
        public int RowNumber
        {
            get { return iRowNumber; }
            set { iRowNumber = value; }
        }

        /// <summary>
        /// Limit is backed by the field iCount, so that field holds Limit's value.
        /// </summary>
        private int iCount;
        [DataMember]
        public int Limit
        {
            get { return iCount; }
            set { iCount = value; }
        }


        private List<Product> _Groups;
        [DataMember]
        public List<Product> Groups
        {
            get { return _Groups; }
            set { _Groups = value; }
        }

        private List<Product> _Categories;
        [DataMember]
        public List<Product> Categories
        {
            get { return _Categories; }
            set { _Categories = value; }
        }

        private int iTreeTypeID;

        [DataMember]
        public int TreeTypeID
        {
            get { return iTreeTypeID; }
            set { iTreeTypeID = value; }
        }

        private string _symbol;
        [DataMember]
        public string Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }

        private int _outletID;
        [DataMember]
        public int OutletID
        {
            get { return _outletID; }
            set { _outletID = value; }
        }

        [DataMember]
        public int CurrencyId { get; set; }

        private bool _includeGroups;
        [DataMember]
        public bool IncludeGroups
        {
            get { return _includeGroups; }
            set { _includeGroups = value; }
        }

        private ProductMake productMakeType;
        [DataMember]
        public ProductMake ProductMakeType
        {
            get { return productMakeType; }
            set { productMakeType = value; }
        }

        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// ProductMakeTypes and LeafIds are plain strings beside the enum-typed ProductMakeType.
        /// Nothing here parses them or checks their contents.
        /// </summary>
        private string _productMakeTypes;
        [DataMember]
        public string ProductMakeTypes
        {
            get { return _productMakeTypes; }
            set { _productMakeTypes = value; }
        }

        private bool _IncludeEmptyRow;
        [DataMember]
        public bool IncludeEmptyRow
        {
            get { return _IncludeEmptyRow; }
            set { _IncludeEmptyRow = value; }
        }

        private string _leafIds;
        [DataMember]
        public string LeafIds
        {
            get { return _leafIds; }
            set { _leafIds = value; }
        }

        private bool _bFetchProductUnits;
        [DataMember]
        public bool FetchProductUnits
        {
            get { return _bFetchProductUnits; }
            set { _bFetchProductUnits = value; }
        }
        /// <summary>
        /// Same type as Product.PriceBookParamsData, but here it is an auto-property with no
        /// notification and no default.
        /// </summary>
        [DataMember]
        public PriceBookParams PriceBookParamsData { get; set; }

        /// <summary>
        /// The scheme ids, SchemeExistsInTran and FromScreen are stored as given, with no
        /// validation or defaults other than zero and false.
        /// </summary>
        [DataMember]
        public int SchemeHeaderId { get; set; }

        [DataMember]
        public int SchemeBody1Id { get; set; }

        [DataMember]
        public bool SchemeExistsInTran { get; set; }

        [DataMember]
        public int FromScreen { get; set; }
    }
}
