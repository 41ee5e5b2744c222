/*
 * Defines serializable transfer types for discount voucher registrations: DiscountVoucherReg holds
 * a registration's definition, series, validity, outlet and audit values, and holds lists of
 * VoucherProducts entries and DiscountVoucherSale records. The types contain no logic. Every
 * property only reads or writes its own storage, so no member is computed from another and nothing
 * keeps related values such as counts and totals consistent. Each type is marked both
 * [Serializable] and [DataContract]. With DataContractSerializer only [DataMember] members travel,
 * while field-based formatters copy fields instead. Lists and strings start null until a caller
 * assigns them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// With [DataContract] present, DataContractSerializer ignores any member lacking [DataMember],
    /// so ValidFromStr, ValidToStr and Prompts exist only in memory on that path. That serializer
    /// also creates instances without running constructors, so defaults added through field
    /// initializers would not appear on deserialized objects.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DiscountVoucherReg
    {
        /// <summary>
        /// Every backing field here is hidden from the debugger's variable windows with
        /// DebuggerBrowsableState.Never, so inspecting an instance shows each value once, through
        /// its property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iAccount;

        [DataMember]
        public int Account
        {
            get { return _iAccount; }
            set { _iAccount = value; }
        }


        
        #region Default Discount Voucher


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Id;

        /// <summary>
        /// Backing field names need not match property names. This value is exposed as DefinitionId
        /// because [DataMember] without a Name takes the property's name. Renaming a property
        /// therefore changes the serialized name, while renaming a field does not.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _DvDefId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DvDefName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DefinitionVoucherCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _DefVoucherValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _IsExternal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _IsValidityApplicable;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _DefDiscountType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _SeriesNoReq;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _SelectionType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DiscountVoucherType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _StartingSeries;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _EndingSeries;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _TotalNoOfVoucher;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _TotalValueOfVoucher;

        /// <summary>
        /// Nullable, unlike ExpiryDate, so an unset start stays distinguishable from zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _ValidFrom;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _ValidTo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DiscountVoucherName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DiscountVoucherNameCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _VoucherValue;

        /// <summary>
        /// The class never creates this list, so it stays null until assigned and readers must
        /// check for null before iterating.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DiscountVoucherSale> _DiscVoucherSalesList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DelIds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<VoucherProducts> _ProductsList;

        /// <summary>
        /// Stored independently of the string _DiscountVoucherType, so setting one leaves the other
        /// unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iDiscountVoucherType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _chkForInsertion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iOutletId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sOutletName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bRedemable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iFromOutletId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iToOutletId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sFromOutletName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sToOutletName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemesPrompt> _prompts;

        [DataMember]
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        [DataMember]
        public int DefinitionId
        {
            get { return _DvDefId; }
            set { _DvDefId = value; }
        }

        [DataMember]
        public string DefinitionVoucherName
        {
            get { return _DvDefName; }
            set { _DvDefName = value; }
        }

        [DataMember]
        public string DefinitionVoucherCode
        {
            get { return _DefinitionVoucherCode; }
            set { _DefinitionVoucherCode = value; }
        }

        /// <summary>
        /// Separate from VoucherValue, and neither property reads the other.
        /// </summary>
        [DataMember]
        public decimal DefinitionDenomination
        {
            get { return _DefVoucherValue; }
            set { _DefVoucherValue = value; }
        }

        [DataMember]
        public bool IsExternal
        {
            get { return _IsExternal; }
            set { _IsExternal = value; }
        }

        [DataMember]
        public bool IsValidityApplicable
        {
            get { return _IsValidityApplicable; }
            set { _IsValidityApplicable = value; }
        }

        [DataMember]
        public int DefinitionDiscountType
        {
            get { return _DefDiscountType; }
            set { _DefDiscountType = value; }
        }

        [DataMember]
        public bool DefinitionSeriesNoRequired
        {
            get { return _SeriesNoReq; }
            set { _SeriesNoReq = value; }
        }

        [DataMember]
        public short DefinitionSelectionType
        {
            get { return _SelectionType; }
            set { _SelectionType = value; }
        }

        [DataMember]
        public string DiscountVoucherType
        {
            get { return _DiscountVoucherType; }
            set { _DiscountVoucherType = value; }
        }

        [DataMember]
        public string RegistrationCode
        {
            get { return _Code; }
            set { _Code = value; }
        }

        [DataMember]
        public string StartingSeries
        {
            get { return _StartingSeries; }
            set { _StartingSeries = value; }
        }

        [DataMember]
        public string EndingSeries
        {
            get { return _EndingSeries; }
            set { _EndingSeries = value; }
        }

        /// <summary>
        /// Not computed from StartingSeries and EndingSeries, and TotalValueOfVoucher is not
        /// computed from it. For example, a count of 10 at a DefinitionDenomination of 50 leaves
        /// TotalValueOfVoucher at whatever the caller stored, not 500.
        /// </summary>
        [DataMember]
        public int TotalNoOfVoucher
        {
            get { return _TotalNoOfVoucher; }
            set { _TotalNoOfVoucher = value; }
        }

        [DataMember]
        public decimal TotalValueOfVoucher
        {
            get { return _TotalValueOfVoucher; }
            set { _TotalValueOfVoucher = value; }
        }

        /// <summary>
        /// No conversion links this to ValidFromStr. The two are set separately, and only this one
        /// is part of the data contract.
        /// </summary>
        [DataMember]
        public int? ValidFromInt
        {
            get { return _ValidFrom; }
            set { _ValidFrom = value; }
        }

        [DataMember]
        public int? ValidToInt
        {
            get { return _ValidTo; }
            set { _ValidTo = value; }
        }

        /// <summary>
        /// Lacks [DataMember], so after a DataContractSerializer round trip it is null.
        /// </summary>
        public string ValidFromStr { get; set; }

        public string ValidToStr { get; set; }

        [DataMember]
        public string DiscountVoucherName
        {
            get { return _DiscountVoucherName; }
            set { _DiscountVoucherName = value; }
        }

        [DataMember]
        public string DiscountVoucherNameCode
        {
            get { return _DiscountVoucherNameCode; }
            set { _DiscountVoucherNameCode = value; }
        }

        [DataMember]
        public decimal VoucherValue
        {
            get { return _VoucherValue; }
            set { _VoucherValue = value; }
        }

        [DataMember]
        public List<DiscountVoucherSale> DiscVoucherSalesList
        {
            get { return _DiscVoucherSalesList; }
            set { _DiscVoucherSalesList = value; }
        }

        [DataMember]
        public string DelIds
        {
            get { return _DelIds; }
            set { _DelIds = value; }
        }

        [DataMember]
        public List<VoucherProducts> ProductsList
        {
            get { return _ProductsList; }
            set { _ProductsList = value; }
        }

        [DataMember]
        public short DiscountVoucherTypeI
        {
            get { return _iDiscountVoucherType; }
            set { _iDiscountVoucherType = value; }
        }

        [DataMember]
        public bool ChkForInsertion
        {
            get { return _chkForInsertion; }
            set { _chkForInsertion = value; }
        }

        [DataMember]
        public bool Redeemable
        {
            get { return _bRedemable; }
            set { _bRedemable = value; }
        }

        [DataMember]
        public int OutletId
        {
            get { return _iOutletId; }
            set { _iOutletId = value; }
        }

        [DataMember]
        public string OutletName
        {
            get { return _sOutletName; }
            set { _sOutletName = value; }
        }

        [DataMember]
        public int FromOutletId
        {
            get { return _iFromOutletId; }
            set { _iFromOutletId = value; }
        }

        [DataMember]
        public int ToOutletId
        {
            get { return _iToOutletId; }
            set { _iToOutletId = value; }
        }

        [DataMember]
        public string FromOutletName
        {
            get { return _sFromOutletName; }
            set { _sFromOutletName = value; }
        }

        [DataMember]
        public string ToOutletName
        {
            get { return _sToOutletName; }
            set { _sToOutletName = value; }
        }

        /// <summary>
        /// Independent of Id, since this auto-property has its own storage and assigning one does
        /// not update the other.
        /// </summary>
        [DataMember]
        public int DvRegId
        {
            get;
            set;
        }

        [DataMember]
        public int CurrencyId
        {
            get;
            set;
        }

        [DataMember]
        public string CurrencyCode
        {
            get;
            set;
        }

        [DataMember]
        public string SeriesNo
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike ValidFromInt and ValidToInt this is not nullable, so an instance that never set
        /// it reports 0.
        /// </summary>
        [DataMember]
        public int ExpiryDate
        {
            get;
            set;
        }

        [DataMember]
        public int NoOfCoupons
        {
            get;
            set;
        }

        /// <summary>
        /// Not a [DataMember], so it survives only in process or through a field-based formatter,
        /// and comes back null from DataContractSerializer.
        /// </summary>
        public List<SchemesPrompt> Prompts
        {
            get
            {
                return _prompts;
            }
            set
            {
                _prompts = value;
            }
        }
        #endregion


        #region SynchronizationBase
        /// <summary>
        /// This class has no base type, so it declares its own audit and synchronization members
        /// here, while DiscountVoucherSale below derives from SynchronizationBase instead. Edits to
        /// these members do not carry over to that base type.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _Status;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CreatedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ModifiedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Int64 _CreatedDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Int64 _ModifiedDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _LocationId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _EditedFrom;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Int64 _ClosingDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _LocalStatus;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SourceId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Int64 _SyncReceivedDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _EditingLocation;

        [DataMember]
        public short Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        [DataMember]
        public int CreatedBy
        {
            get { return _CreatedBy; }
            set { _CreatedBy = value; }
        }

        [DataMember]
        public int ModifiedBy
        {
            get { return _ModifiedBy; }
            set { _ModifiedBy = value; }
        }

        [DataMember]
        public Int64 CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }

        [DataMember]
        public Int64 ModifiedDate
        {
            get { return _ModifiedDate; }
            set { _ModifiedDate = value; }
        }

        [DataMember]
        public int LocationId
        {
            get { return _LocationId; }
            set { _LocationId = value; }
        }

        [DataMember]
        public bool EditedFrom
        {
            get { return _EditedFrom; }
            set { _EditedFrom = value; }
        }

        [DataMember]
        public Int64 ClosingDate
        {
            get { return _ClosingDate; }
            set { _ClosingDate = value; }
        }

        [DataMember]
        public int LocalStatus
        {
            get { return _LocalStatus; }
            set { _LocalStatus = value; }
        }

        [DataMember]
        public int SourceId
        {
            get { return _SourceId; }
            set { _SourceId = value; }
        }

        [DataMember]
        public Int64 SyncReceivedDate
        {
            get { return _SyncReceivedDate; }
            set { _SyncReceivedDate = value; }
        }

        [DataMember]
        public int EditingLocation
        {
            get { return _EditingLocation; }
            set { _EditingLocation = value; }
        }
        #endregion

    }

    /// <summary>
    /// Its backing fields are public but carry no [DataMember], so the contract still exposes only
    /// ProductId, Unit and Group. Writing _ProductId or _Unit directly has the same effect as using
    /// the properties, because the accessors add nothing.
    /// </summary>
    [Serializable]
    [DataContract]
    public class VoucherProducts
    {
        [DataMember]
        public int ProductId
        {
            get { return _ProductId; }
            set { _ProductId = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int _ProductId;

        [DataMember]
        public int Unit
        {
            get { return _Unit; }
            set { _Unit = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int _Unit;

        [DataMember]
        public bool Group { get; set; }
    }

    /// <summary>
    /// DVRegId is a plain int, and nothing here enforces a link to any DiscountVoucherReg's Id or
    /// DvRegId. The class also inherits members from SynchronizationBase, and whether those
    /// serialize depends on that base type's own contract attributes.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DiscountVoucherSale : SynchronizationBase
    {
        [DataMember]
        public int DVRegId { get; set; }

        [DataMember]
        public string DiscountVoucherNo { get; set; }

        [DataMember]
        public string DiscountVoucherName { get; set; }

        [DataMember]
        public int SaleDate { get; set; }

        [DataMember]
        public int RedemptionDate { get; set; }

        /// <summary>
        /// Kept separately from RedemptionDate and RedemptedTransactionId. Nothing here sets the
        /// flag when those are filled, so any agreement among the three depends on the code that
        /// fills them.
        /// </summary>
        [DataMember]
        public bool RedemptionFlag { get; set; }

        [DataMember]
        public Int64 TransactionId { get; set; }

        /// <summary>
        /// A double, while the registration's amounts are decimal. C# has no implicit conversion
        /// between the two, so comparing this with a decimal needs an explicit cast.
        /// </summary>
        [DataMember]
        public double MinBillValToRedeem { get; set; }

        [DataMember]
        public bool Result { get; set; }
        
        [DataMember]
        public Int64 RedemptedTransactionId { get; set; }
    }
}
