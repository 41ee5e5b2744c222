/*
 * Holds one pre-order record as plain state so it can be passed between layers or over a service
 * boundary. Every public property reads or writes a single value with no checks, defaults or
 * conversions, so each value is stored exactly as the caller gave it. Paired values, such as a
 * numeric code and its display name, or a date as an int and as a string, are set separately, and
 * nothing here keeps them in step. Whoever fills the object must set both halves of a pair.
 */
using System;
using Focus.Common;
using Focus.Common.MasterDataStructs;


namespace Focus.Pos.BusinessObjects
{



    /// <summary>
    /// Two serialization models apply at once. Because of Serializable, field-based formatters copy
    /// every instance field, including the hidden backing fields of the auto-properties. Because of
    /// DataContract, the data contract serializer copies only members marked DataMember. The two
    /// differ for AlreadySettledDeposit and ReturnRemarks, which only the field-based path carries.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class PreOrderDetails
    {
        #region Variables
        /// <summary>
        /// The field is hidden from debugger variable windows, so only the matching property
        /// appears there. The property adds no logic, so the shown value is the same.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _VoucherType;


        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _OrderNumber;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _Status;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _StatusName;

        /// <summary>
        /// An order start date kept as an int. Its text form lives separately in
        /// _OrderFromDateString, and neither setter updates the other.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _OrderFromDate;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _OrderFromDateString;

        /// <summary>
        /// The order end date has no text companion field, unlike the start date.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _OrderToDate;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _CollectionFromDate;

        /// <summary>
        /// Text form of the collection start date. It is set independently of _CollectionFromDate.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _CollectionFromDateString;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _CollectionToDate;

        /// <summary>
        /// A third collection date value beside the from and to dates. No code in this class
        /// relates it to them.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _CollectionDateDT;

        /// <summary>
        /// Outlet ids come in four roles: order, prepayment, collection and final payment. Each id
        /// is followed by a name field that the caller must fill to match.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _OrderOutletId;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _OrderOutletName;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _PrePaymentOutletId;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _PrePaymentOutletName;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _CollectionOutletId;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _CollectionOutletName;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _FinalPaymentOutletId;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _FinalPaymentOutletName;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _MemberId;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _MemberName;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _MemberCode;

        /// <summary>
        /// Zero until set. It is separate from AlreadySettledDeposit, and the two are never
        /// combined here.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal _Deposit;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal _TotalSales;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _NonMemberName;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _PhoneNumber;

        /// <summary>
        /// The only backing field for the later properties. ProductionOutlet, its id, is an
        /// auto-property instead.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _ProductionOutletName;
        #endregion

        #region Properties

        /// <summary>
        /// DataMember is given no Name, so the property name is the member name on the wire.
        /// Renaming the property changes the contract that peers exchange, and members without an
        /// Order are written in alphabetical order.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int VoucherType
        {
            get
            {
                return this._VoucherType;
            }
            set
            {
                this._VoucherType = value;
            }
        }


        [System.Runtime.Serialization.DataMemberAttribute]
        public string OrderNumber
        {
            get
            {
                return this._OrderNumber;
            }
            set
            {
                this._OrderNumber = value;
            }
        }

        /// <summary>
        /// A numeric status. StatusName is not derived from it, and OrderStatus further down is a
        /// separate int that this class does not link to it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int Status
        {
            get
            {
                return this._Status;
            }
            set
            {
                this._Status = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string StatusName
        {
            get
            {
                return this._StatusName;
            }
            set
            {
                this._StatusName = value;
            }
        }

        /// <summary>
        /// A date held as an int. Callers comparing or range-filtering on it depend on whatever
        /// encoding the producer used, since the class applies none.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int OrderFromDate
        {
            get
            {
                return this._OrderFromDate;
            }
            set
            {
                this._OrderFromDate = value;
            }
        }

        /// <summary>
        /// A string copy of the order start date, set by the caller. Changing OrderFromDate does
        /// not refresh it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string OrderFromDateString
        {
            get
            {
                return this._OrderFromDateString;
            }
            set
            {
                this._OrderFromDateString = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int OrderToDate
        {
            get
            {
                return this._OrderToDate;
            }
            set
            {
                this._OrderToDate = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int CollectionFromDate
        {
            get
            {
                return this._CollectionFromDate;
            }
            set
            {
                this._CollectionFromDate = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string CollectionFromDateString
        {
            get
            {
                return this._CollectionFromDateString;
            }
            set
            {
                this._CollectionFromDateString = value;
            }
        }

        /// <summary>
        /// Together with CollectionFromDate, this gives a collection range. No check enforces that
        /// the start is not after the end.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int CollectionToDate
        {
            get
            {
                return this._CollectionToDate;
            }
            set
            {
                this._CollectionToDate = value;
            }
        }

        /// <summary>
        /// Distinct from both range ends. It holds whatever single value the caller assigns.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int CollectionDateDT
        {
            get
            {
                return this._CollectionDateDT;
            }
            set
            {
                this._CollectionDateDT = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int OrderOutletId
        {
            get
            {
                return this._OrderOutletId;
            }
            set
            {
                this._OrderOutletId = value;
            }
        }

        /// <summary>
        /// The display name for OrderOutletId. It can go stale if the id is changed without it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string OrderOutletName
        {
            get
            {
                return this._OrderOutletName;
            }
            set
            {
                this._OrderOutletName = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int PrePaymentOutletId
        {
            get
            {
                return this._PrePaymentOutletId;
            }
            set
            {
                this._PrePaymentOutletId = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string PrePaymentOutletName
        {
            get
            {
                return this._PrePaymentOutletName;
            }
            set
            {
                this._PrePaymentOutletName = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int CollectionOutletId
        {
            get
            {
                return this._CollectionOutletId;
            }
            set
            {
                this._CollectionOutletId = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string CollectionOutletName
        {
            get
            {
                return this._CollectionOutletName;
            }
            set
            {
                this._CollectionOutletName = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int FinalPaymentOutletId
        {
            get
            {
                return this._FinalPaymentOutletId;
            }
            set
            {
                this._FinalPaymentOutletId = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string FinalPaymentOutletName
        {
            get
            {
                return this._FinalPaymentOutletName;
            }
            set
            {
                this._FinalPaymentOutletName = value;
            }
        }

        /// <summary>
        /// Member identity is spread over MemberId, MemberName and MemberCode. NonMemberName and
        /// PhoneNumber are separate fields, and nothing prevents both member and non-member values
        /// from being set.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int MemberId
        {
            get
            {
                return this._MemberId;
            }
            set
            {
                this._MemberId = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string MemberName
        {
            get
            {
                return this._MemberName;
            }
            set
            {
                this._MemberName = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string MemberCode
        {
            get
            {
                return this._MemberCode;
            }
            set
            {
                this._MemberCode = value;
            }
        }

        /// <summary>
        /// Stored as given, with no rounding or sign check. A negative or fractional value passes
        /// through unchanged.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public decimal Deposit
        {
            get
            {
                return this._Deposit;
            }
            set
            {
                this._Deposit = value;
            }
        }

        /// <summary>
        /// Independent of Deposit. Any balance derived from the two must be computed by the caller.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public decimal TotalSales
        {
            get
            {
                return this._TotalSales;
            }
            set
            {
                this._TotalSales = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string NonMemberName
        {
            get
            {
                return this._NonMemberName;
            }
            set
            {
                this._NonMemberName = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string PhoneNumber
        {
            get
            {
                return this._PhoneNumber;
            }
            set
            {
                this._PhoneNumber = value;
            }
        }

        /// <summary>
        /// A flag only. Nothing in this class changes behaviour on it, and it sits beside
        /// JobNumberId and JobNumberName.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public bool IsSearchByJobNumber { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int JobNumberId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string JobNumberName { get; set; }

        /// <summary>
        /// YearId and IsPreviousYearId are independent, so a caller can set one without the other.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int YearId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public bool IsPreviousYearId { get; set; }

        /// <summary>
        /// A 64-bit id, unlike the int ids elsewhere. Copying it into an int field would truncate
        /// values above 2147483647.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public Int64 TransactionId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string MessageGreetings { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string SpecialInstructions { get; set; }

        /// <summary>
        /// Separate from IsPreOrderConvertedToKOT at the end of the class. The two flags are set
        /// independently.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public bool IsKOTRaised { get; set; }

        /// <summary>
        /// CollectionTimeInt below is a separate int. Setting this TimeSpan does not update it, and
        /// the reverse is also true.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public TimeSpan CollectionTime { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int CollectionTimeInt { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int ProductionOutlet { get; set; }

        /// <summary>
        /// Has an explicit backing field, unlike its neighbouring auto-properties, but it behaves
        /// the same way: a plain read and write.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string ProductionOutletName
        {
            get
            {
                return _ProductionOutletName;
            }
            set
            {
                _ProductionOutletName = value;
            }
        }

        /// <summary>
        /// DeliveryType, DeliveryTimeInterval and DeliveryTimeIntervalName are plain values. None
        /// of them is checked against PreOrderHomeDelivery.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int DeliveryType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int DeliveryTimeInterval { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string DeliveryTimeIntervalName { get; set; }

        /// <summary>
        /// A nested object of type HomeDelivery. Its own contract governs which of its values
        /// travel with this record when it is serialized.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public HomeDelivery PreOrderHomeDelivery { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int OrderStatus { get; set; }

        /// <summary>
        /// A 16-bit code, narrower than the int codes around it. Values outside -32768 to 32767
        /// cannot be stored, and assigning a wider int needs an explicit cast.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public Int16 ModuleType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string Remarks { get; set; }

        /// <summary>
        /// A text voucher number, kept apart from the int VoucherType and the string OrderNumber.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string PosVoucherNo { get; set; }

        /// <summary>
        /// No DataMember attribute, so the data contract serializer leaves it out. After such a
        /// round trip it reads 0 on the receiving side, because that serializer does not run
        /// constructors or initializers.
        /// </summary>
        public decimal AlreadySettledDeposit { get; set; }

        /// <summary>
        /// Also has no DataMember, so it arrives as null after a data contract round trip. It is
        /// copied only by field-based serialization.
        /// </summary>
        public string ReturnRemarks { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string CollectedBy { get; set; }

        /// <summary>
        /// Separate from PhoneNumber. Both can hold different values, and neither falls back to the
        /// other.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string ContactNumber { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string CustomerAddress { get; set; }

        /// <summary>
        /// A numeric source code with its name in OrderSourceName. As with the outlets, the caller
        /// keeps the pair consistent.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int OrderSource { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string OrderSourceName { get; set; }

        /// <summary>
        /// PaymentType and PaymentTypeName form a code and label pair, set independently.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public int PaymentType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string PaymentTypeName { get; set; }

        /// <summary>
        /// Defaults to false until assigned. It is independent of IsKOTRaised, so the two flags can
        /// disagree.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public bool IsPreOrderConvertedToKOT { get; set; }
        #endregion
    }
}
