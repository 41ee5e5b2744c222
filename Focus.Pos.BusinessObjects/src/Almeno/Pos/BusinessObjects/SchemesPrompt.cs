/*
 * Holds one scheme prompt row for the point-of-sale screen: the product and scheme it concerns,
 * quantities for free items and discounts, discount voucher details, units and batch data. Most
 * properties only store a value. A few raise PropertyChanged through NotifyPropertyChangedBase so
 * that bound views refresh. The IDataErrorInfo indexer checks only the voucher series number, and
 * only while the requirement flag is set, so set DVSeriesNoReq before a view reads the indexer.
 * DataContract serialization carries the DataMember properties, and the rest stay on the local
 * instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Prompt row shown to the cashier when a scheme applies. It covers free items, discounts and
    /// discount voucher numbers, and it validates the voucher series number through IDataErrorInfo.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemesPrompt : NotifyPropertyChangedBase, IDataErrorInfo
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _ProductId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _ProductName;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _SchemeId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _SchemeName;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short _FromScreen;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _Amount;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _PromptText;

        /// <summary>
        /// FreeQty is a double while TotalQtyToAvailFreeItem below is an int. Nothing in this class
        /// converts or rounds between them.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _FreeQty;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _TotalQtyToAvailFreeItem;

        /// <summary>
        /// FreeQtyPresent, FreeQtyToAdd and FreeQty are stored independently. No setter here
        /// derives one from another, so the caller must keep them consistent.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _freeQtyPresent;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _freeQtyToAdd;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isSelected;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _bodyId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private PaymentTypes _paymentType;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _cardId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short _iProductMake;

        /// <summary>
        /// This discount threshold is a double, unlike the int free-item threshold. The class only
        /// stores it and never compares a quantity against it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _TotalQtyToAvailDisc;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _DVSeriesNo;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _DVSeriesNoReq;

        /// <summary>
        /// A plain stored flag: the indexer neither reads nor sets it, so it can disagree with what
        /// the indexer reports for DVSeriesNo.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _DVSeriesNoIsValid;

        /// <summary>
        /// Most setters in this class raise no change notification. Only FreeQtyToAdd, IsSelected,
        /// the DVSeriesNo members, SelectedFreeQty, IsVoid and IsAssignRate update bound views.
        /// </summary>
        [DataMember]
        public int ProductId
        {
            get
            {
                return _ProductId;
            }
            set
            {
                this._ProductId = value;
            }
        }

        [DataMember]
        public string ProductName
        {
            get
            {
                return _ProductName;
            }
            set
            {
                this._ProductName = value;
            }
        }
        [DataMember]
        public string ProductAlias { get; set; }

        [DataMember]
        public int SchemeId
        {
            get
            {
                return _SchemeId;
            }
            set
            {
                this._SchemeId = value;
            }
        }

        [DataMember]
        public string SchemeName
        {
            get
            {
                return _SchemeName;
            }
            set
            {
                this._SchemeName = value;
            }
        }

        [DataMember]
        public short FromScreen
        {
            get
            {
                return _FromScreen;
            }
            set
            {
                this._FromScreen = value;
            }
        }

        [DataMember]
        public double Amount
        {
            get
            {
                return _Amount;
            }
            set
            {
                this._Amount = value;
            }
        }

        [DataMember]
        public string PromptText
        {
            get
            {
                return _PromptText;
            }
            set
            {
                this._PromptText = value;
            }
        }

        [DataMember]
        public double FreeQty
        {
            get
            {
                return _FreeQty;
            }
            set
            {
                this._FreeQty = value;
            }
        }

        [DataMember]
        public int TotalQtyToAvailFreeItem
        {
            get
            {
                return _TotalQtyToAvailFreeItem;
            }
            set
            {
                this._TotalQtyToAvailFreeItem = value;
            }
        }

        [DataMember]
        public double FreeQtyPresent
        {
            get
            {
                return _freeQtyPresent;
            }
            set
            {
                _freeQtyPresent = value;
            }
        }

        [DataMember]
        public double FreeQtyToAdd
        {
            get
            {
                return _freeQtyToAdd;
            }
            set
            {
                _freeQtyToAdd = value;
                // The setter does not compare the new value with the old one, so every assignment
                // raises the event, even when the value is the same.
                OnPropertyChanged("FreeQtyToAdd");
            }
        }

        [DataMember]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // The event fires after the field is written, so a handler that reads IsSelected
                // sees the new value.
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// LineItem, LineItemScheme, BaseItems and BaseItemsSchemes are set separately. Nothing
        /// here keeps the single line and the base lists in step.
        /// </summary>
        [DataMember]
        public CustLineWise LineItem { get; set; }

        [DataMember]
        public SchemeImplementedType SchemeImplType { get; set; }

        [DataMember]
        public int BodyId
        {
            get { return _bodyId; }
            set { _bodyId = value; }
        }

        [DataMember]
        public PaymentTypes PaymentType
        {
            get { return _paymentType; }
            set { _paymentType = value; }
        }

        [DataMember]
        public int CardId
        {
            get { return _cardId; }
            set { _cardId = value; }
        }

        [DataMember]
        public short ProductMake { get { return _iProductMake; } set { _iProductMake = value; } }

        [DataMember]
        public double TotalQtyToAvailDiscount
        {
            get { return _TotalQtyToAvailDisc; }
            set { _TotalQtyToAvailDisc = value; }
        }

        [DataMember]
        public PromoTypes PromoType { get; set; }

        /// <summary>
        /// Validation of this value happens in the indexer below, and only when DVSeriesNoReq is
        /// true.
        /// </summary>
        [DataMember]
        public string DVSeriesNo
        {
            get
            {
                return _DVSeriesNo;
            }
            set
            {
                _DVSeriesNo = value;
                // Raising the change for DVSeriesNo lets a binding with data-error validation
                // query the indexer again for this column.
                OnPropertyChanged("DVSeriesNo");
            }
        }

        [DataMember]
        public bool DVSeriesNoReq
        {
            get
            {
                return _DVSeriesNoReq;
            }
            set
            {
                _DVSeriesNoReq = value;
                OnPropertyChanged("DVSeriesNoReq");
            }
        }

        [DataMember]
        public bool DVSeriesNoIsValid
        {
            get
            {
                return _DVSeriesNoIsValid;
            }
            set
            {
                _DVSeriesNoIsValid = value;
                OnPropertyChanged("DVSeriesNoIsValid");
            }
        }

        [DataMember]
        public List<CustLineWise> BaseItems { get; set; }

        /// <summary>
        /// Stored next to TotalQtyToAvailDiscount with no check between the two. A value threshold
        /// and a quantity threshold can both be set on one prompt.
        /// </summary>
        [DataMember]
        public double TotalValueToAvailDiscount { get; set; }

        /// <summary>
        /// Always empty, so object-level error display never shows anything. Only the per-column
        /// indexer reports errors.
        /// </summary>
        public string Error { get { return ""; } }

        /// <summary>
        /// Only the column name "DVSeriesNo" is ever checked, and any other name returns an empty
        /// string. For example, with DVSeriesNoReq true, "  " fails and "A1" passes. With
        /// DVSeriesNoReq false, even null returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Changing DVSeriesNoReq does not by itself make a bound view re-check DVSeriesNo.
                // The check runs when the binding queries the indexer again.
                if (columnName == "DVSeriesNo" && DVSeriesNoReq)
                {
                    // A null, empty or whitespace-only series number fails. Trim is only reached
                    // after the null check, so it cannot throw here.
                    if (DVSeriesNo == null || string.IsNullOrEmpty(DVSeriesNo.Trim()))
                    {
                        // A fixed English message that the bound view shows beside the field.
                        // Callers can tell a failure only by a non-empty result.
                        return "Please enter discount voucher series number";
                    }
                }
                // An empty string means the column is valid.
                return "";
            }
        }

        /// <summary>
        /// TranId is 64-bit while Id is a 32-bit int. They are separate values and neither is
        /// derived from the other.
        /// </summary>
        [DataMember]
        public Int64 TranId { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int DiscVoucherRegId { get; set; }

        [DataMember]
        public bool DiscVoucherRedeemable { get; set; }

        [DataMember]
        public int PaymentTypeId { get; set; }

        [DataMember]
        public int MemberTypeId { get; set; }

        [DataMember]
        public int PODepositNo { get; set; }

        [DataMember]
        public int Unit { get; set; }

        /// <summary>
        /// Null until a caller assigns it. Nothing here fills it from Unit, SalesUnit or BaseUnit.
        /// </summary>
        [DataMember]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }

        [DataMember]
        public CustLineWiseScheme LineItemScheme { get; set; }

        [DataMember]
        public List<CustLineWiseScheme> BaseItemsSchemes { get; set; }

        /// <summary>
        /// Carries the scheme body line id, member id and int applied date for the member the
        /// scheme was applied for. It stays null unless a caller sets it.
        /// </summary>
        [DataMember]
        public SchemeMemberData SchemeMemberData { get; set; }

        [DataMember]
        public Int32 BatchExpiryInDays { get; set; }

        [DataMember]
        public Boolean DonotMaintainStockbyBatch { get; set; }

        /// <summary>
        /// Only stored here. No quantity property in this class rounds or truncates based on this
        /// flag.
        /// </summary>
        [DataMember]
        public Boolean IgnoreFractionInQty { get; set; }

        [DataMember]
        public PosProductType SchemeOnProductType { get; set; }

        /// <summary>
        /// FreeItemType and FreeGrpDtlsId have no DataMember, so they are lost when the prompt is
        /// serialized by DataContract.
        /// </summary>
        public int FreeItemType { get; set; }

        public int FreeGrpDtlsId { get; set; }

        /// <summary>
        /// DiscountInput and DiscType are kept as a raw pair. Unlike SchemeSetsBody, nothing in
        /// this class turns them into a discount amount.
        /// </summary>
        [DataMember]
        public double DiscountInput { get; set; }

        [DataMember]
        public DiscountType DiscType { get; set; }

        /// <summary>
        /// SalesUnit, BaseUnit and Unit are independent ints. No conversion factor is held or
        /// applied here.
        /// </summary>
        [DataMember]
        public int SalesUnit { get; set; }

        [DataMember]
        public int BaseUnit { get; set; }

        /// <summary>
        /// Not compared against any bill total in this class. Redemption checks must read it
        /// elsewhere.
        /// </summary>
        [DataMember]
        public double MinBillValToRedeem { get; set; }

        [DataMember]
        public double SelectedFreeQty
        {
            get
            {
                return _SelectedFreeQty;
            }
            set
            {
                // SelectedFreeQty has no bound against FreeQty or FreeQtyToAdd. A value larger
                // than either is stored as given.
                _SelectedFreeQty = value;
                OnPropertyChanged("SelectedFreeQty");
            }
        }
        /// <summary>
        /// The backing field is declared after its property. Only the position differs from the
        /// other fields.
        /// </summary>
        private double _SelectedFreeQty;

        /// <summary>
        /// IsVoid and IsAssignRate notify on change but are not DataMembers, so they exist only
        /// locally.
        /// </summary>
        private bool _IsVoid;
        /// <summary>
        /// IsVoid is not a DataMember, so a serialized copy comes back with IsVoid false.
        /// </summary>
        public bool IsVoid { get { return _IsVoid; } set { _IsVoid = value; OnPropertyChanged("IsVoid"); } }
        private bool _IsAssignRate;
        /// <summary>
        /// Setting IsAssignRate has no effect on Rate below, which is a plain auto-property with no
        /// notification.
        /// </summary>
        public bool IsAssignRate { get { return _IsAssignRate; } set { _IsAssignRate = value; OnPropertyChanged("IsAssignRate"); } }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public Double Rate { get; set; }
        [DataMember]
        public string BatchNo { get; set; }
        /// <summary>
        /// BatchNo, BatchData and BatchId are each set on their own. Nothing here checks that they
        /// describe the same batch.
        /// </summary>
        [DataMember]
        public BatchData BatchData { get; set; }
        [DataMember]
        public Int64 BatchId { get; set; }
    }
}
