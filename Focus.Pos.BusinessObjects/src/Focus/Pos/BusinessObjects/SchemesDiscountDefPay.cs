/*
 * Holds one payment-based entry of a discount scheme as a serializable, bindable object. It
 * carries payment type, card type, bank, gift voucher and e-payment codes, each beside a display
 * name, plus the scheme fields shared with the employee and member entries. Properties wrap
 * private fields, and most setters assign the value and then call the inherited OnPropertyChanged.
 * Some, such as Id, StatusId and MndtryItemsFlag, assign silently. No setter validates input or
 * skips an unchanged value, so notifying properties fire on every assignment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Data.SqlClient;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// [DataContract] limits DataContractSerializer to the [DataMember] properties. [Serializable]
    /// lets the binary formatter copy the private fields, including the hidden fields behind
    /// SourceId and LocationId. Renaming either a field or a property alters what those routes read
    /// and write.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemesDiscountDefPay : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The hidden backing fields appear in the debugger only through their properties. Each
        /// numeric code field sits beside a name field, and nothing here keeps a code and its name
        /// in step.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iHeaderID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _ipaymenttype;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _paymentypename;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _icardtype;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _cardypename;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _disctype;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _discounttypename;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _discount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ibank;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _bankname;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Remarks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isselected;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iGiftVoucherType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sGiftVoucherTypeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iEPaymentId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sEPaymentName;
        /// <summary>
        /// _sProductIds has no DebuggerBrowsable attribute, so it stays visible in the debugger
        /// beside ProductIds.
        /// </summary>
        private string _sProductIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bCombineWithOtherSchemes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _TreeID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _prodselcriteriaid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Schemes_Body2> _MandatoryItemsList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _CombineType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iStatusId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _TreeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iMndtryItemsFlag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _iMndtryItemsFlagName;


        /// <summary>
        /// The setter stores any int, including zero or a negative value, and then raises HeaderID.
        /// The assignment comes before the notification, so a listener reading the property inside
        /// its handler sees the new value.
        /// </summary>
        [DataMember]
        public int HeaderID
        {
            get { return this._iHeaderID; }
            set
            {
                _iHeaderID = value;
                this.OnPropertyChanged("HeaderID");
            }
        }
        /// <summary>
        /// PaymentType and CardType are short codes, each paired with a name string. Setting a code
        /// leaves its name untouched and raises only the code's own notification, so callers must
        /// set both to keep a display in step.
        /// </summary>
        [DataMember]
        public short PaymentType
        {
            get { return this._ipaymenttype; }
            set
            {
                _ipaymenttype = value;
                this.OnPropertyChanged("PaymentType");
            }
        }
        [DataMember]
        public string PaymentTypeName
        {
            get { return this._paymentypename; }
            set
            {
                _paymentypename = value;
                this.OnPropertyChanged("PaymentTypeName");
            }
        }
        [DataMember]
        public short CardType
        {
            get { return this._icardtype; }
            set
            {
                _icardtype = value;
                this.OnPropertyChanged("CardType");
            }
        }
        [DataMember]
        public string CardTypeName
        {
            get { return this._cardypename; }
            set
            {
                _cardypename = value;
                this.OnPropertyChanged("CardTypeName");
            }
        }
        /// <summary>
        /// DiscType is a short code held apart from the double Discount. How Discount is applied is
        /// left to the code that reads DiscType, since nothing here links them.
        /// </summary>
        [DataMember]
        public short DiscType
        {
            get { return this._disctype; }
            set
            {
                _disctype = value;
                this.OnPropertyChanged("DiscType");
            }
        }
        [DataMember]
        public string DiscTypeName
        {
            get { return this._discounttypename; }
            set
            {
                _discounttypename = value;
                this.OnPropertyChanged("DiscTypeName");
            }
        }
        [DataMember]
        public double Discount
        {
            get { return this._discount; }
            set
            {
                _discount = value;
                this.OnPropertyChanged("Discount");
            }
        }
        /// <summary>
        /// Bank is an int, while PaymentType and CardType are shorts. A value read from Bank cannot
        /// be assigned to those properties without an explicit cast, and the cast silently
        /// truncates values outside the short range.
        /// </summary>
        [DataMember]
        public int Bank
        {
            get { return this._ibank; }
            set
            {
                _ibank = value;
                this.OnPropertyChanged("Bank");
            }
        }
        [DataMember]
        public string BankName
        {
            get { return this._bankname; }
            set
            {
                _bankname = value;
                this.OnPropertyChanged("BankName");
            }
        }
        [DataMember]
        public string Remarks
        {
            get { return this._Remarks; }
            set
            {
                _Remarks = value;
                this.OnPropertyChanged("Remarks");
            }
        }
        [DataMember]
        public bool IsSelected
        {
            get { return this._isselected; }
            set
            {
                _isselected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// GVRegId reads and writes _iGiftVoucherType, the code that GiftVoucherTypeName pairs
        /// with. Setting it leaves that name unchanged.
        /// </summary>
        [DataMember]
        public int GVRegId
        {
            get { return this._iGiftVoucherType; }
            set
            {
                _iGiftVoucherType = value;
                this.OnPropertyChanged("GiftVoucherType");
            }
        }
        [DataMember]
        public string GiftVoucherTypeName
        {
            get { return this._sGiftVoucherTypeName; }
            set
            {
                _sGiftVoucherTypeName = value;
                this.OnPropertyChanged("GiftVoucherTypeName");
            }
        }
        /// <summary>
        /// EPaymentId and EPaymentName are independent. A caller changing the id must also set the
        /// name for a bound display to stay correct.
        /// </summary>
        [DataMember]
        public int EPaymentId
        {
            get { return this._iEPaymentId; }
            set
            {
                _iEPaymentId = value;
                this.OnPropertyChanged("EPaymentId");
            }
        }
        [DataMember]
        public string EPaymentName
        {
            get { return this._sEPaymentName; }
            set
            {
                _sEPaymentName = value;
                this.OnPropertyChanged("EPaymentName");
            }
        }        
        /// <summary>
        /// ProductIds is one unparsed string, and null and empty values are stored as given.
        /// </summary>
        [DataMember]
        public string ProductIds { get { return _sProductIds; } set { _sProductIds = value; this.OnPropertyChanged("ProductIds"); } }
        /// <summary>
        /// Id and CombineWithOtherSchemes assign without notification, so a bound view does not
        /// refresh when they change.
        /// </summary>
        [DataMember]
        public int Id { get { return _id; } set { _id = value; } }

        [DataMember]
        public bool CombineWithOtherSchemes
        { get { return _bCombineWithOtherSchemes; } set { _bCombineWithOtherSchemes = value; } }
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
                this.OnPropertyChanged("TreeID");
            }
        }

        [DataMember]
        public short ProdSelCriteriaId { get { return _prodselcriteriaid; } set { _prodselcriteriaid = value; OnPropertyChanged("ProdSelCriteriaId"); } }


        /// <summary>
        /// The setter keeps the caller's list reference, so both share one list. Changes to its
        /// items raise no notification, and the property stays null until it is assigned.
        /// </summary>
        [DataMember]
        public List<Schemes_Body2> MandatoryItemsList { get { return _MandatoryItemsList; } set { _MandatoryItemsList = value; } }

        [DataMember]
        public string CombineType { get { return _CombineType; } set { _CombineType = value; this.OnPropertyChanged("CombineType"); } }

        /// <summary>
        /// SourceId and LocationId are auto-properties without notification, and both still
        /// serialize as data members.
        /// </summary>
        [DataMember]
        public int SourceId { get; set; }
        [DataMember]
        public int LocationId { get; set; }

        /// <summary>
        /// StatusId stores its value silently, unlike TreeName and CombineType, which notify on
        /// every assignment.
        /// </summary>
        [DataMember]
        public short StatusId { get { return _iStatusId; } set { _iStatusId = value; } }

        [DataMember]
        public string TreeName { get { return _TreeName; } set { _TreeName = value; this.OnPropertyChanged("TreeName"); } }

        /// <summary>
        /// MndtryItemsFlag is stored without notification, while MndtryItemsFlagName notifies. A
        /// view showing the name updates only when the name is reassigned, not when the flag
        /// changes.
        /// </summary>
        [DataMember]
        public short MndtryItemsFlag { get { return _iMndtryItemsFlag; } set { _iMndtryItemsFlag = value; } }

        [DataMember]
        public string MndtryItemsFlagName
        {
            get { return _iMndtryItemsFlagName; }
            set { _iMndtryItemsFlagName = value; OnPropertyChanged("MndtryItemsFlagName"); }
        }
    }
}
