/*
 * Holds one scheme line for a product as a serializable data-contract object, with product, unit,
 * default-value, promo and stock-handling fields. An instance is built in one of three ways:
 * empty, as a copy of another instance by reflection over its public properties, or from a
 * CustLineWise line by copying a fixed set of that line's fields. Some explicit properties raise
 * change notification through the inherited OnPropertyChanged. The other explicit properties and
 * every auto-property only store the value. Members without DataMember are left out of
 * data-contract serialization.
 */
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CustLineWiseScheme : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Leaves every property at its default: zero numbers, false flags, and null strings, lists
        /// and arrays.
        /// </summary>
        public CustLineWiseScheme()
        {
        }

        /// <summary>
        /// Reads each public property that TypeDescriptor reports for this type from LineItem and
        /// writes it to the new instance, so properties without DataMember are copied too. Lists,
        /// arrays and BatchData are assigned by reference, so afterwards both objects share the
        /// same UnitIdNamePair list and DynamicLineFields array. SetValue goes through each setter,
        /// so the notifying ones fire once each during the copy.
        /// </summary>
        public CustLineWiseScheme(CustLineWiseScheme LineItem)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
            {
                property.SetValue(this, property.GetValue(LineItem));
            }
        }

        /// <summary>
        /// Copies a chosen subset of fields from a CustLineWise, and a null line throws
        /// NullReferenceException on the first read. SalesmanId, SalesmanName and BatchData are not
        /// set here and keep their defaults. UnitIdNamePair and DynamicLineFields take the same
        /// references as the source line.
        /// </summary>
        public CustLineWiseScheme(CustLineWise line)
        {
            this.BaseUnit = line.BaseUnit;
            this.DefaultValue1 = line.DefaultValue1;
            this.DefaultValue2 = line.DefaultValue2;
            this.DefaultValue3 = line.DefaultValue3;
            this.DefaultValue4 = line.DefaultValue4;
            this.DefaultValue5 = line.DefaultValue5;
            this.DefaultValue6 = line.DefaultValue6;
            this.DefaultValue15 = line.DefaultValue15;
            this.ParentId = line.ParentId;
            this.ProductCode = line.ProductCode;
            this.ProductAlias = line.ProductAlias;
            this.ProductMake = line.ProductMake;
            this.ProductType = line.ProductType;
            this.SetRateType = line.SetRateType;
            this.ProductUnit = line.ProductUnit;
            this.ProductUnitName = line.ProductUnitName;
            this.UnitIdNamePair = line.UnitIdNamePair;
            // SalesUnit starts equal to the source's ProductUnit, but the two are independent
            // afterwards, so a later ProductUnit change does not move SalesUnit.
            this.SalesUnit = line.ProductUnit;
            // IsPromo takes the source's IsManualDiscount flag, which matches the meaning given in
            // IsPromo's Description attribute.
            this.IsPromo = line.IsManualDiscount;
            this.PromoType = line.PromoType;
            this.TransSchemeBody1Id = line.TransSchemeBody1Id;
            this.DonotMaintainStockbyBatch = line.DonotMaintainStockbyBatch;
            this.DonotMaintainStockbyRMA = line.DonotMaintainStockbyRMA;
            this.IgnoreFractionInQty = line.IgnoreFractionInQty;
            this.DynamicLineFields = line.DynamicLineFields;
            this.DiscountTotal_UptoCurrentField = line.DiscountTotal_UptoCurrentField;
            this.HomeDeliveryNotAllowed = line.HomeDeliveryNotAllowed;
            
            this.AllowedforSodexoRedemption = line.AllowedforSodexoRedemption;
        }

        [DataMember]
        public int ProductMake
        {
            get
            {
                return _iProductMake;
            }
            set
            {
                _iProductMake = value;
                OnPropertyChanged("ProductMake");
            }
        }

        [DataMember]
        public int ParentId
        {
            get
            {
                return _iParentId;
            }
            set
            {
                _iParentId = value;
                OnPropertyChanged("ParentId");
            }
        }

        /// <summary>
        /// Unlike most explicit properties here, this setter raises no change notification, so
        /// bound views are not told of a new code.
        /// </summary>
        [DataMember]
        public string ProductCode
        {
            get
            {
                return _sProductCode;
            }
            set
            {
                _sProductCode = value;
            }
        }

        [DataMember]
        public string ProductAlias
        {
            get;
            set;
        }

        /// <summary>
        /// Notifies on every set, with no check that the value actually changed.
        /// </summary>
        [DataMember]
        public int ProductUnit
        {
            get
            {
                return _iProductUnit;
            }
            set
            {
                _iProductUnit = value;
                OnPropertyChanged("ProductUnit");
            }
        }

        [DataMember]
        public string ProductUnitName { get; set; }


        [DataMember]
        public int DefaultValue1
        {
            get
            {
                return _iDefaultValue1;
            }
            set
            {
                _iDefaultValue1 = value;
                OnPropertyChanged("DefaultValue1");
            }
        }

        /// <summary>
        /// String-valued, unlike DefaultValue1 (int) and DefaultValue3 to DefaultValue6 (double).
        /// </summary>
        [DataMember]
        public string DefaultValue2
        {
            get
            {
                return _iDefaultValue2;
            }
            set
            {
                _iDefaultValue2 = value;
                OnPropertyChanged("DefaultValue2");
            }
        }

        [DataMember]
        public double DefaultValue3
        {
            get
            {
                return _iDefaultValue3;
            }
            set
            {
                _iDefaultValue3 = value;
                OnPropertyChanged("DefaultValue3");
            }
        }

        [DataMember]
        public double DefaultValue4
        {
            get
            {
                return _iDefaultValue4;
            }
            set
            {
                _iDefaultValue4 = value;
                OnPropertyChanged("DefaultValue4");
            }
        }

        [DataMember]
        public double DefaultValue5
        {
            get
            {
                return _iDefaultValue5;
            }
            set
            {
                _iDefaultValue5 = value;
                OnPropertyChanged("DefaultValue5");
            }
        }


        [DataMember]
        public double DefaultValue6
        {
            get
            {
                return _iDefaultValue6;
            }
            set
            {
                _iDefaultValue6 = value;
                OnPropertyChanged("DefaultValue6");
            }
        }

        /// <summary>
        /// An auto-property, so it raises no change notification even though the other default
        /// values do.
        /// </summary>
        [DataMember]
        public double DefaultValue15 { get; set; }

        [DataMember]
        [Description("If true then manual discount else scheme discount")]
        public bool IsPromo
        {
            get
            {
                return _isPromo;
            }
            set
            {
                _isPromo = value;
            }
        }


        [DataMember]
        public short ProductType
        {
            get
            {
                return _iProductType;
            }
            set
            {
                _iProductType = value;
                OnPropertyChanged("ProductType");
            }
        }

        /// <summary>
        /// PromoType and TransSchemeBody1Id, like IsPromo, only store the value and notify no
        /// listener.
        /// </summary>
        [DataMember]
        public PromoTypes PromoType
        {
            get
            {
                return _iPromoType;
            }
            set
            {
                _iPromoType = value;
            }
        }

        [DataMember]
        public int TransSchemeBody1Id
        {
            get
            {
                return _iTransSchemeBody1Id;
            }
            set
            {
                _iTransSchemeBody1Id = value;
            }
        }

        [DataMember]
        public short SetRateType { get; set; }

        [DataMember]
        public int BaseUnit { get; set; }

        [DataMember]
        [Description("Product Units")]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }

        [DataMember]
        public int SalesUnit { get; set; }

        [DataMember]
        public bool DonotMaintainStockbyBatch { get; set; }
        [DataMember]
        public bool DonotMaintainStockbyRMA { get; set; }

        [DataMember]
        public bool IgnoreFractionInQty { get; set; }


        /// <summary>
        /// SalesmanId, SalesmanName and BatchData are filled only by the copy constructor or by
        /// callers, never from a CustLineWise.
        /// </summary>
        [DataMember]
        public int SalesmanId { get; set; }

        [DataMember]
        public string SalesmanName { get; set; }

        [DataMember]
        public BatchData BatchData { get; set; }

        /// <summary>
        /// The array is shared by reference with whatever instance either copying constructor read
        /// it from.
        /// </summary>
        [DataMember]
        public DynamicLineWiseFields[] DynamicLineFields { get; set; }
        /// <summary>
        /// This property and the two flags below carry no DataMember. Data-contract serialization
        /// therefore drops them, and they come back at their defaults (0 and false) after a round
        /// trip.
        /// </summary>
        public double DiscountTotal_UptoCurrentField { get; set; }

        public Boolean HomeDeliveryNotAllowed { get; set; }

        public Boolean AllowedforSodexoRedemption { get; set; }

        #region Member Variables

        /// <summary>
        /// Backing fields for the explicit properties, hidden from debugger variable windows; read
        /// them through their properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iParentId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iProductMake;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sProductCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iProductUnit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iDefaultValue1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _iDefaultValue2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue4;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue5;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue6;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isPromo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iProductType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PromoTypes _iPromoType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iTransSchemeBody1Id;
        #endregion
    }
}
