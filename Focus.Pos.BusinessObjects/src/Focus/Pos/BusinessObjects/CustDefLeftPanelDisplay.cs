/*
 * A serializable data contract that carries the settings for one left panel entry. These include
 * button and display values (captions, hot key, font style, background image, layout type, columns
 * and rows) together with product, unit, tax, stock, category and price values. Most of the older
 * field-backed properties store their value and then raise PropertyChanged through
 * OnPropertyChanged, so bound views are told of each assignment. ProductUnit, PriceBookValues,
 * AllowedforSodexoRedemption and every auto-property set their value without any notification.
 * Every public property except AvgPurPriceConvertedToSalesUnit is marked DataMember and so is
 * carried by data contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
 /// <summary>
 /// Main properties of Left panel display.
 /// </summary>
 [Serializable]
 [DataContract]
 public class CustDefLeftPanelDisplay : INotifyPropertyChanged
 {
     #region Variable declarations
     /// <summary>
     /// Backing fields are hidden from the debugger's variable windows; their values still show
     /// through the matching public properties.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iButtonType;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iID;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iProductID;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iParentID;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private bool _bGroup;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private bool _bIsAttribute;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iSerialNumber;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iModuleFunctionID;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sModuleFunctionName;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sHotKeyName;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sCharacter;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sCaption1;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sCaption2;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sCaption3;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sFontStyle;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private byte[] _BackGroundImage;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iType;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iColumns;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iRows;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iRowID;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iRowCount;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iTotalRecCount;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private bool _iDisplayRate;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private bool _iDisplayQuantity;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iProductMake;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iProductUnit;
        
     /// <summary>
     /// New instances start with 14 zeroed entries. The PriceBookValues setter can replace the
     /// array with one of any length or with null, so code that indexes it cannot assume 14
     /// entries.
     /// </summary>
     private decimal[] priceBookValues = new decimal[14];
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private bool _bAllowedforSodexoRedemption;
     
     #endregion
     #region Event

     /// <summary>
     /// Builds the event arguments first and then invokes the handlers synchronously on the
     /// setter's thread. With no subscribers, the arguments are built and then dropped. Callers
     /// pass the property name as a string literal, so renaming a property also means changing its
     /// string, or bindings will listen for a name that is never raised. Being protected virtual, a
     /// subclass can override it to intercept every notification.
     /// </summary>
     protected virtual void OnPropertyChanged(string propertyName)
     {
         System.ComponentModel.PropertyChangedEventArgs e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
         if (PropertyChanged != null)
             PropertyChanged(this, e);
     }
     public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
     #endregion
     #region Public properties

     /// <summary>
     /// Like each notifying setter below, this stores the value and notifies even when it equals
     /// the current one, so repeated assignments fire listeners every time.
     /// </summary>
     [DataMember]
    public int ButtonType
    {
        set
        {
            _iButtonType = value;
            OnPropertyChanged("ButtonType");
        }
        get
        {
            return _iButtonType;
        }
    }

     [DataMember]
    public int ID
    {
        set
        {
            _iID = value;
            OnPropertyChanged("ID");
        }
        get
        {
            return _iID;
        }
    }

     [DataMember]
    public int ProductID
    {
        set
        {
            _iProductID = value;
            OnPropertyChanged("ProductID");
        }
        get
        {
            return _iProductID;
        }
    }


     [DataMember]
    public int ParentID
    {
        set
        {
            _iParentID = value;
            OnPropertyChanged("ParentID");
        }
        get
        {
            return _iParentID;
        }
    }

     [DataMember]
    public bool IsGroup
    {
        set
        {
            _bGroup = value;
            OnPropertyChanged("IsGroup");
        }
        get
        {
            return _bGroup;
        }
    }


     [DataMember]
    public bool IsAttribute
    {
        set
        {
            _bIsAttribute = value;
            OnPropertyChanged("IsAttribute");
        }
        get
        {
            return _bIsAttribute;
        }
    }

     [DataMember]
    public int SerialNumber
    {
        set
        {
            _iSerialNumber = value;
            OnPropertyChanged("SerialNumber");
        }
        get
        {
            return _iSerialNumber;
        }
    }

     [DataMember]
    public int ModuleFunctionID
    {
        set
        {
            _iModuleFunctionID = value;
            OnPropertyChanged("ModuleFunctionID");
        }
        get
        {
            return _iModuleFunctionID;
        }
    }

     [DataMember]
    public string ModuleFunctionName
    {
        set
        {
            _sModuleFunctionName = value;
            OnPropertyChanged("ModuleFunctionName");
        }
        get
        {
            return _sModuleFunctionName;
        }
    }

     [DataMember]
    public string HotKeyName
    {
        set
        {
            _sHotKeyName = value;
            OnPropertyChanged("HotKeyName");
        }
        get
        {
            return _sHotKeyName;
        }
    }

     [DataMember]
    public string Character
    {
        set
        {
            _sCharacter = value;
            OnPropertyChanged("Character");
        }
        get
        {
            return _sCharacter;
        }
    }

     [DataMember]
    public string Caption1
    {
        set
        {
            _sCaption1 = value;
            OnPropertyChanged("Caption1");
        }
        get
        {
            return _sCaption1;
        }
    }

     [DataMember]
    public string Caption2
    {
        set
        {
            _sCaption2 = value;
            OnPropertyChanged("Caption2");
        }
        get
        {
            return _sCaption2;
        }
    }

     [DataMember]
    public string Caption3
    {
        set
        {
            _sCaption3 = value;
            OnPropertyChanged("Caption3");
        }
        get
        {
            return _sCaption3;
        }
    }

     [DataMember]
    public string FontStyle
    {
        set
        {
            _sFontStyle = value;
            OnPropertyChanged("FontStyle");
        }
        get
        {
            return _sFontStyle;
        }
    }

     /// <summary>
     /// The caller's array reference is stored as given. Later changes to that array's bytes alter
     /// this object's image with no PropertyChanged event; only assigning a new array notifies.
     /// </summary>
     [DataMember]
    public byte[] BackGroundImage
    {
        set
        {
            _BackGroundImage = value;
            OnPropertyChanged("BackGroundImage");
        }
        get
        {
            return _BackGroundImage;
        }
    }

     /// <summary>
     /// The property and event name are LayoutType while the backing field is _iType; the string
     /// passed to OnPropertyChanged must keep matching the property name.
     /// </summary>
     [DataMember]
    public int LayoutType
    {
        set
        {
            _iType = value;
            OnPropertyChanged("LayoutType");
        }
        get
        {
            return _iType;
        }
    }
     
     [DataMember]
    public int LayoutColumns
    {
        set
        {
            _iColumns = value;
            OnPropertyChanged("LayoutColumns");
        }
        get
        {
            return _iColumns;
        }
    }

     [DataMember]
    public int LayoutRows
    {
        set
        {
            _iRows = value;
            OnPropertyChanged("LayoutRows");
        }
        get
        {
            return _iRows;
        }
    }

     [DataMember]
    public int RowID
    {
        set
        {
            _iRowID = value;
            OnPropertyChanged("RowID");
        }
        get
        {
            return _iRowID;
        }
    }

     [DataMember]
    public int RowCount
    {
        set
        {
            _iRowCount = value;
            OnPropertyChanged("RowCount");
        }
        get
        {
            return _iRowCount;
        }
    }

     [DataMember]
    public int TotalRecCount
    {
        set
        {
            _iTotalRecCount = value;
            OnPropertyChanged("TotalRecCount");
        }
        get
        {
            return _iTotalRecCount;
        }
    }

     [DataMember]
    public bool DisplayRate
    {
        set
        {
            _iDisplayRate = value;
            OnPropertyChanged("DisplayRate");
        }
        get
        {
            return _iDisplayRate;
        }
    }

     [DataMember]
    public bool DisplayQuantity
    {
        set
        {
            _iDisplayQuantity = value;
            OnPropertyChanged("DisplayQuantity");
        }
        get
        {
            return _iDisplayQuantity;
        }
    }

     [DataMember]
    public int ProductMake
    {
        set
        {
            _iProductMake = value;
            OnPropertyChanged("ProductMake");
        }
        get
        {
            return _iProductMake;
        }
    }

     [DataMember]
    public CustUnitIdNamePair BaseUnit { get; set; }

     /// <summary>
     /// This setter only stores the value and does not call OnPropertyChanged, so a view bound to
     /// ProductUnit is not refreshed when it changes.
     /// </summary>
     [DataMember]
    public int ProductUnit
    {
        set
        {
            _iProductUnit = value;
        }
        get
        {
            return _iProductUnit;
        }
    }

     /// <summary>
     /// From here on, the auto-properties store values without raising PropertyChanged, so bound
     /// views see changes only if they are reloaded.
     /// </summary>
     [DataMember]
     public string ProductUnitName { get; set; }

     [DataMember]
     public bool HomeDeliveryNotAllowed { get; set; }

     [DataMember]
     public bool DoNotPrintInBill { get; set; }

     [DataMember]
     public bool DonotMaintainStockbyBatch { get; set; }

     [DataMember]
     public bool DonotMaintainStockbyRMA { get; set; }

     [DataMember]
     public bool IgnoreFractionInQty { get; set; }

     /// <summary>
     /// The Description attribute attaches the text "Product Units" as component-model metadata for
     /// tools that read it. It has no effect on data contract serialization.
     /// </summary>
     [DataMember]
     [Description("Product Units")]
     public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }

     [DataMember]
     public decimal CutOffPrice { get; set; }

     [DataMember]
     public string ProductCode { get; set; }

     [DataMember]
     public string ProductName { get; set; }

     [DataMember]
     public string ProductAlias { get; set; }

     [DataMember]
     public int TaxId { get; set; }

     [DataMember]
     public string TaxName { get; set; }

     [DataMember]
     public double Taxvalue { get; set; }

     [DataMember]
     public short DisplayNameAndAlias { get; set; }

     [DataMember]
     public GroupHeaderPanelDisplay GroupHeaderDisplayType { get; set; }

     [DataMember]
     public bool DonotAllowToChangeUnitInTransaction { get; set; }

     [DataMember]
     public int SalesAccount { get; set; }

     [DataMember]
     public int TaxCategory { get; set; }

     [DataMember]
     public Focus.Masters.DataStructs.ProductType ERPProductType { get; set; }

     [DataMember]
     public ProductProperties ProductProperties { get; set; }

     [DataMember]
     public bool CheckforWeightfromWeighingScale { get; set; }

     [DataMember]
     public string BarCode { get; set; }

     [DataMember]
     public decimal AveragePurchasePrice { get; set; }

     /// <summary>
     /// This has no DataMember attribute, so it is left out of data contract serialization, and a
     /// deserialized copy reads it as false.
     /// </summary>
     public bool AvgPurPriceConvertedToSalesUnit { get; set; }

     [DataMember]
     public decimal Stock { get; set; }

     [DataMember]
     public bool ConvertToBaseUnitWhenItemScannedPOS { get; set; }

     [DataMember]
     public decimal LastPurchasePrice { get; set; }

     [DataMember]
     public int Category { get; set; }

     [DataMember]
     public string CategoryCode { get; set; }

     /// <summary>
     /// The getter hands out the live array, so a write such as PriceBookValues[3] = 10m changes
     /// this instance directly and raises no event. The setter swaps in whatever reference it is
     /// given, including null or an array of a different length.
     /// </summary>
     [DataMember]
     public decimal[] PriceBookValues
     {
         get { return priceBookValues; }
         set { priceBookValues = value; }
     }

     /// <summary>
     /// The getter and setter just pass through to the backing field; no PropertyChanged is raised
     /// when this value changes.
     /// </summary>
     [DataMember]
     public bool AllowedforSodexoRedemption
     {
         get { return _bAllowedforSodexoRedemption; }
         set { _bAllowedforSodexoRedemption = value; }
     }
     [DataMember]
     public decimal PricebookRate { get; set; }
     #endregion
 }
}
