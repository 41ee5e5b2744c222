/*
 * Two data-contract classes carry product lines: Schemes_Body2 holds product, category and unit
 * details, and Schemes_Body2Exnd holds a set of quantity counts per product. Both derive from
 * NotifyPropertyChangedBase, and some of their setters call its OnPropertyChanged while others
 * only store the value. A view bound to these objects therefore sees change calls for only some of
 * the members. A DataContractSerializer writes only the members marked [DataMember], which here
 * are the public properties and not the private backing fields.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Focus.CoreMasters.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    /// <summary>
    /// [Serializable] lets field-based formatters copy the private fields, while [DataContract]
    /// limits contract serialization to the [DataMember] properties. The DebuggerBrowsable Never
    /// marks hide the fields in debugger windows, so each value appears once, under its property.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Schemes_Body2 : NotifyPropertyChangedBase
    {
        #region Members
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        short _iType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iSchemeBody1ID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iProductID;

        /// <summary>
        /// Quantity is a double here, so fractional amounts such as 2.5 are kept.
        /// Schemes_Body2Exnd.Quantity is a short, and an explicit cast of 2.5 to it gives 2.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _iQuantity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        String _iProductName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _price;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iCategoryID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        String _sCategoryName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Boolean _isselected;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        short _iStatusId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        short _iProductMake;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _UnitName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iUnit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _UnitCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _baseUnit;

        #endregion

        #region Properties
        [DataMember]
        public short Type { get { return _iType; } set { _iType = value; OnPropertyChanged("Type"); } }

        [DataMember]
        public int SchemeBody1ID { get { return _iSchemeBody1ID; } set { _iSchemeBody1ID = value; OnPropertyChanged("SchemeBody1"); } }

        [DataMember]
        public int ProductID { get { return _iProductID; } set { _iProductID = value; OnPropertyChanged("ProductID"); } }

        [DataMember]
        public double Quantity { get { return _iQuantity; } set { _iQuantity = value; OnPropertyChanged("Quantity");} }

        [DataMember]
        public String ProductName { get { return _iProductName; } set { _iProductName = value; OnPropertyChanged("ProductName"); } }

        /// <summary>
        /// Price, StatusId, ProductMake and BaseUnit store the value without calling
        /// OnPropertyChanged. A view bound to them gets no change call when they are set in code.
        /// </summary>
        [DataMember]
        public double Price { get { return _price; } set { _price = value; } }

        [DataMember]
        public int CategoryID { get { return _iCategoryID; } set { _iCategoryID = value; OnPropertyChanged("CategoryID"); } }

        [DataMember]
        public String CategoryName { get { return _sCategoryName; } set { _sCategoryName = value; OnPropertyChanged("CategoryName"); } }

        [DataMember]
        public Boolean IsSelected { get { return _isselected; } set { _isselected = value; OnPropertyChanged("IsSelected"); } }

        [DataMember]
        public short StatusId { get { return _iStatusId; } set { _iStatusId = value; } }

        [DataMember]
        public short ProductMake { get { return _iProductMake; } set { _iProductMake = value; } }

        /// <summary>
        /// The auto-properties from here down, including the three stock flags, also make no change
        /// call. They hold null or false until they are set.
        /// </summary>
        [DataMember]
        public string ProductAlias { get; set; }

        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public string UnitName { get { return _UnitName; } set { _UnitName = value; OnPropertyChanged("UnitName"); } }

        [DataMember]
        public int Unit { get { return _iUnit; } set { _iUnit = value; OnPropertyChanged("Unit"); } }

        [DataMember]
        public string UnitCode { get { return _UnitCode; } set { _UnitCode = value; OnPropertyChanged("UnitCode"); } }

        /// <summary>
        /// UnitIdNamePair has no initializer, so it stays null after construction. It is also null
        /// after deserialization when the payload omits it, so check it before iterating.
        /// </summary>
        [DataMember]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }

        [DataMember]
        public int BaseUnit { get { return _baseUnit; } set { _baseUnit = value; } }

        [DataMember]
        public bool DonotMaintainStockbyBatch { get; set; }

        [DataMember]
        public bool DonotMaintainStockbyRMA { get; set; }

        [DataMember]
        public bool IgnoreFractionInQty { get; set; }
        #endregion
    }
    /// <summary>
    /// Schemes_Body2Exnd has [DataContract] but not [Serializable], so only contract-based
    /// serializers handle it. Formatters that require [Serializable] reject it.
    /// </summary>
    [DataContract]
    public class Schemes_Body2Exnd : NotifyPropertyChangedBase
    {
        #region Members
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iProductID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        String _iProductName;

        /// <summary>
        /// Quantity is a short (-32768 to 32767), while the counts below are int. Copying one of
        /// them into Quantity needs an explicit cast, and an unchecked cast of 40000 wraps to
        /// -25536.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        short _iQuantity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _price;
        
        /// <summary>
        /// QuantityInBill, RemovedQty, FreeItemsQty and BalanceQty are independent values. No
        /// setter derives one from another, so any relation among them must be kept by the code
        /// that sets them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iQuantityInBill;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iremovedQty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _freeItemsQty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _balanceQty;
        #endregion

        #region Properties
        [DataMember]
        public int ProductID { get { return _iProductID; } set { _iProductID = value; OnPropertyChanged("ProductID"); } }

        [DataMember]
        public String ProductName { get { return _iProductName; } set { _iProductName = value; OnPropertyChanged("ProductName"); } }

        [DataMember]
        public short Quantity { get { return _iQuantity; } set { _iQuantity = value; OnPropertyChanged("Quantity"); } }

        /// <summary>
        /// Price again stores its value without calling OnPropertyChanged, unlike the count
        /// properties around it.
        /// </summary>
        [DataMember]
        public double Price { get { return _price; } set { _price = value; } }

        [DataMember]
        public int QuantityInBill { get { return _iQuantityInBill; } set { _iQuantityInBill = value; OnPropertyChanged("QuantityInBill"); } }
        [DataMember]
        public int RemovedQty { get { return _iremovedQty; } set { _iremovedQty = value; OnPropertyChanged("RemovedQty"); } }
        [DataMember]
        public int FreeItemsQty { get { return _freeItemsQty; } set { _freeItemsQty = value; OnPropertyChanged("FreeItemsQty"); } }
        [DataMember]
        public int BalanceQty { get { return _balanceQty; } set { _balanceQty = value; OnPropertyChanged("BalanceQty"); } }

        #endregion
    }

}
