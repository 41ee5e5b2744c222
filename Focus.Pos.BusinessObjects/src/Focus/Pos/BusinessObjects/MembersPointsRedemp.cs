/*
 * Defines the serializable data shapes for member loyalty points. They cover redemption figures,
 * balances, opening-balance documents, payment-mode flags, voucher point summaries, and points
 * definitions with nested body and product rows. Every type only holds state: there is no logic
 * beyond property accessors, and no value is derived from another. The definition types nest:
 * MemberPointsDefinition holds MemberPointsBody rows, which hold MemberPointsBodyOne rows. The two
 * row types raise change notifications from a few setters through NotifyPropertyChangedBase. Each
 * class is marked both DataContract and Serializable, and each public property carries DataMember.
 */
using Focus.Common;
using Focus.Common.BusinessObjects;
using Focus.Masters.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// One member's points and redemption amounts as doubles, so fractional points survive. Setting
    /// TotalPoints or PointToBeRedemp does not recompute BalancePoints or TotalPointsValue; each
    /// holds only what was last assigned to it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MemberPointsRedempCal
    {

        #region Declaration
        int iMemberId;
        string sMemberName;
        /// <summary>
        /// The four point fields below are doubles despite their prefix. Property names do not
        /// match them one to one, so check the accessors before renaming.
        /// </summary>
        double iTotalPoints;
        double iPointsRedemption;
        double iPointsValue;
        double iBalancePoints;
        double iTotalPointValue;
        bool _IsLoaded;

        #endregion

        #region Property Declaration

        [DataMember]
        public int MemberId
        {
            get { return iMemberId; }
            set { iMemberId = value; }
        }
        [DataMember]
        public string MemberName
        {
            get { return sMemberName; }
            set { sMemberName = value; }
        }
        [DataMember]
        public double TotalPoints
        {
            get { return iTotalPoints; }
            set { iTotalPoints = value; }
        }

        /// <summary>
        /// Reads and writes iPointsValue, not iPointsRedemption; the redemption quantity is exposed
        /// as PointToBeRedemp below.
        /// </summary>
        [DataMember]
        public double PointRedemptionValue
        {
            get { return iPointsValue; }
            set { iPointsValue = value; }
        }

        [DataMember]
        public double BalancePoints
        {
            get { return iBalancePoints; }
            set { iBalancePoints = value; }
        }

        /// <summary>
        /// Backed by iPointsRedemption, the amount of points the caller intends to redeem, stored
        /// as given.
        /// </summary>
        [DataMember]
        public double PointToBeRedemp
        {
            get { return iPointsRedemption; }
            set { iPointsRedemption = value; }
        }

        [DataMember]
        public double TotalPointsValue
        {
            get { return iTotalPointValue; }
            set { iTotalPointValue = value; }
        }

        /// <summary>
        /// A plain flag with no effect inside this class; whoever fills the object sets it.
        /// </summary>
        [DataMember]
        public bool IsLoaded
        {
            get { return _IsLoaded; }
            set { _IsLoaded = value; }
        }

        /// <summary>
        /// Auto-property with no declared backing field, unlike the members above.
        /// </summary>
        [DataMember]
        public int MemberPointsAccount { get; set; }


        #endregion

    }

    /// <summary>
    /// A flat row pairing a member's identity with a single balance; BalancePoint is a double like
    /// the figures in MemberPointsRedempCal.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MemberPointsBalance
    {
        [DataMember]
        public int MemberId { get; set; }
        [DataMember]
        public string MemberName { get; set; }
        [DataMember]
        public string MemberCode { get; set; }
        [DataMember]
        public double BalancePoint { get; set; }
    }

    /// <summary>
    /// Opening-balance document for member points. The date is carried three ways (DateStr, Date,
    /// DateInt), and setting one leaves the others unchanged, so a sender has to fill whichever
    /// form the receiver reads.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MemberPointsOpeningBal
    {
        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public string DocumentNo { get; set; }
        [DataMember]
        public string DateStr { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public int DateInt { get; set; }
        /// <summary>
        /// No initializer, so this list is null until assigned; callers adding rows must create it
        /// first.
        /// </summary>
        [DataMember]
        public List<MemberPointsBalBody> PointsBalBody { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public int CreatedBy { get; set; }
        /// <summary>
        /// Rows can also travel as a DataTable with SelectedColumn naming columns. The table and
        /// PointsBalBody are independent, and neither is filled from the other.
        /// </summary>
        [DataMember]
        public System.Data.DataTable PointsTable { get; set; }
        [DataMember]
        public string[] SelectedColumn { get; set; }
        [DataMember]
        public int Status { get; set; }
        [DataMember]
        public int LocalStatus { get; set; }
        [DataMember]
        public int SourceId { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        /// <summary>
        /// The timestamp-style members here are long while DateInt is int; keep the types when
        /// mapping to or from storage.
        /// </summary>
        [DataMember]
        public long ClosingDate { get; set; }

        [DataMember]
        public int EditingLocation { get; set; }

        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }
        /// <summary>
        /// The property shares the name of its type, which C# permits; inside this class the bare
        /// name refers to the property.
        /// </summary>
        [DataMember]
        public PointsSavingFrom PointsSavingFrom { get; set; }
        [DataMember]
        public int OutletId { get; set; }
    }

    /// <summary>
    /// One independent flag per payment mode. All default to false because the backing fields are
    /// plain bools, so an unset instance means no mode is selected.
    /// </summary>
    [DataContract]
    [Serializable]
    public class PaymentWisePoints
    {
        #region Declaration
        private bool _Cash;
        private bool _CreditCard;
        private bool _DebitCard;
        private bool _Cheque;
        private bool _GiftVoucher;
        private bool _CreditNote;
        private bool _PointsRedemption;
        private bool _CreditSale;
        private bool _EPayment;
        private bool _topuppaid;
        #endregion

        #region Property

        [DataMember]
        public bool Cash
        {
            get { return _Cash; }
            set { _Cash = value; }
        }

        [DataMember]
        public bool CreditCard
        {
            get { return _CreditCard; }
            set { _CreditCard = value; }
        }

        [DataMember]
        public bool DebitCard
        {
            get { return _DebitCard; }
            set { _DebitCard = value; }
        }

        [DataMember]
        public bool Cheque
        {
            get { return _Cheque; }
            set { _Cheque = value; }
        }

        [DataMember]
        public bool GiftVoucher
        {
            get { return _GiftVoucher; }
            set { _GiftVoucher = value; }
        }
        /// <summary>
        /// Auto-property, unlike its neighbours, but serialized the same way through DataMember.
        /// </summary>
        [DataMember]
        public bool DiscountVoucher { get; set; }

        [DataMember]
        public bool CreditNote
        {
            get { return _CreditNote; }
            set { _CreditNote = value; }
        }

        [DataMember]
        public bool PointsRedemption
        {
            get { return _PointsRedemption; }
            set { _PointsRedemption = value; }
        }

        [DataMember]
        public bool CreditSale
        {
            get { return _CreditSale; }
            set { _CreditSale = value; }
        }

        [DataMember]
        public bool EPayment
        {
            get { return _EPayment; }
            set { _EPayment = value; }
        }

        /// <summary>
        /// Backed by _topuppaid.
        /// </summary>
        [DataMember]
        public bool Topuppaid
        {
            get { return _topuppaid; }
            set { _topuppaid = value; }
        }
        #endregion
    }

    /// <summary>
    /// Points summary attached to a voucher. Amounts are decimal rather than double, so copying
    /// between this and MemberPointsRedempCal needs an explicit cast in both directions. Redemption
    /// figures, accumulation figures, PreviousPoints and BalancePoints are stored independently,
    /// with no arithmetic linking them.
    /// </summary>
    [DataContract]
    [Serializable]
    public class VoucherAbbrData
    {
        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public int PosVoucherType { get; set; }

        [DataMember]
        public string BillReferenceNo { get; set; }

        [DataMember]
        public Decimal RedemptionPoint { get; set; }

        [DataMember]
        public Decimal RedemPointsValue { get; set; }

        [DataMember]
        public Decimal TotalRedemptionValue { get; set; }

        [DataMember]
        public Decimal AccumulatedPoint { get; set; }

        [DataMember]
        public Decimal PreviousPoints { get; set; }

        [DataMember]
        public Decimal AccumulatedPointValue { get; set; }

        [DataMember]
        public Decimal TotalAccPointsValue { get; set; }

        [DataMember]
        public int MemberId { get; set; }

        [DataMember]
        public Decimal BalancePoints { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }

    /// <summary>
    /// A points rule in condensed form. OutletIds is one string rather than a list, and the
    /// validity window is two ints kept as given.
    /// </summary>
    [DataContract]
    [Serializable]
    public class PointsData
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string OutletIds { get; set; }
        [DataMember]
        public int ValidFromInt { get; set; }
        [DataMember]
        public double RedemptionValue { get; set; }
        [DataMember]
        public double AccumulationValue { get; set; }
        [DataMember]
        public int ValidToInt { get; set; }
        /// <summary>
        /// The promotional and bill-wise flags are separate booleans, so both can be true or both
        /// false at once.
        /// </summary>
        [DataMember]
        public bool IsPramotionalDefinition { get; set; }
        [DataMember]
        public bool IsBillWiseDefinition { get; set; }
        /// <summary>
        /// Null until assigned, since the property has no initializer.
        /// </summary>
        [DataMember]
        public List<CriteriaDefinition> CriteriaDefinitionList { get; set; }
    }

    /// <summary>
    /// Extra member facts keyed by MasterId; LastPurchaseDate is int while ModifiedDate is long.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MemberExtraDetails
    {
        #region Property

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int LastPurchaseDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }
        #endregion
    }

    /// <summary>
    /// Member identity plus a decimal point total, a shape separate from the double-based balance
    /// types above.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ResyncMissingRecord
    {
        #region Property

        [DataMember]
        public int MemberId { get; set; }

        [DataMember]
        public string MemberName { get; set; }

        [DataMember]
        public string MemberCode { get; set; }

        [DataMember]
        public string MemberCardNumber { get; set; }

        [DataMember]
        public decimal MemberPoints { get; set; }
        #endregion
    }

    /// <summary>
    /// Header of a points definition for one member type. It carries the expiry period in days, a
    /// product-wise switch, outlet and product selections, a validity window and bookkeeping
    /// fields. Outlets appear as both the OutletIds string and the OutletNames list, and products
    /// as both ProductIds and ProductsList. None of these pairs is kept in step here, so code that
    /// changes one must update its partner.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MemberPointsDefinition
    {
        #region Declaration
        int _iId;
        int _iMemberTypeId;
        double _fPointRedemptionValue;
        /// <summary>
        /// Whole days, held as an int, with no range check in this class.
        /// </summary>
        int _iPointExpInDays;
        bool _bIsProductWise;
        List<MemberPointsBody> _lstMemberPointBody;
        int _iHeaderId;
        int _CreatedBy;
        int _ModifiedBy;
        int _LocationId;
        #endregion

        #region Property Declaration

        [DataMember]
        public int Id
        {
            get { return _iId; }
            set { _iId = value; }
        }

        [DataMember]
        public int MemberTypeId
        {
            get { return _iMemberTypeId; }
            set { _iMemberTypeId = value; }
        }

        [DataMember]
        public double PointRedemptionValue
        {
            get { return _fPointRedemptionValue; }
            set { _fPointRedemptionValue = value; }
        }

        [DataMember]
        public int PointExpiryInDays
        {
            get { return _iPointExpInDays; }
            set { _iPointExpInDays = value; }
        }
        [DataMember]
        public bool IsProductWise
        {
            get { return _bIsProductWise; }
            set { _bIsProductWise = value; }
        }

        /// <summary>
        /// The backing field has no initializer, so this returns null until a list is assigned;
        /// adding rows without one throws NullReferenceException.
        /// </summary>
        [DataMember]
        public List<MemberPointsBody> MemberPointsBody
        {
            get { return _lstMemberPointBody; }
            set { _lstMemberPointBody = value; }
        }
        [DataMember]
        public int HeaderId
        {
            get { return _iHeaderId; }
            set { _iHeaderId = value; }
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
        public int LocationId
        {
            get { return _LocationId; }
            set { _LocationId = value; }
        }

        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        /// <summary>
        /// Declared short, unlike the int Status on MemberPointsOpeningBal, so values copied
        /// between them need a cast.
        /// </summary>
        [DataMember]
        public short Status { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        [DataMember]
        public int EditingLocation { get; set; }

        [DataMember]
        public string ProductIds { get; set; }

        [DataMember]
        public List<Product> ProductsList { get; set; }

        [DataMember]
        public string OutletIds { get; set; }

        [DataMember]
        public int ValidFromInt { get; set; }

        [DataMember]
        public int ValidToInt { get; set; }

        [DataMember]
        public bool EnableDefinition { get; set; }

        [DataMember]
        public bool IsPromotionalDefinition { get; set; }

        [DataMember]
        public string MemberTypeName { get; set; }

        [DataMember]
        public List<string> OutletNames { get; set; }

        /// <summary>
        /// Each entry pairs a DateTime with its string form through DateType.
        /// </summary>
        [DataMember]
        public List<DateType> ValidTillList { get; set; }

        [DataMember]
        public int SourceId { get; set; }

        [DataMember]
        public long ClosingDate { get; set; }

        [DataMember]
        public long SyncReceiveDate { get; set; }

        #endregion Property Declaration
    }

    /// <summary>
    /// One row of a points definition, holding outlet, product and value details plus nested
    /// product rows and criteria. Only PointsRedemptionValue and PointAccumulationValue notify
    /// listeners, so bound views see changes to those two and no others. The names passed to
    /// OnPropertyChanged are string literals; renaming either property without updating its string
    /// breaks the notification.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MemberPointsBody : NotifyPropertyChangedBase
    {
        #region Declaration
        int _iId;
        int _iMemberPointsDefId;
        string _sOutletIds;
        double _fPointsRedemValue;
        double _fPointAccValue;

        #endregion

        #region Property Declaration

        [DataMember]
        public int Id
        {
            get { return _iId; }
            set { _iId = value; }
        }

        [DataMember]
        public int MemberPointDefId
        {
            get { return _iMemberPointsDefId; }
            set { _iMemberPointsDefId = value; }
        }

        [DataMember]
        public string OutletIds
        {
            get { return _sOutletIds; }
            set { _sOutletIds = value; }
        }

        [DataMember]
        public string OutletsName { get; set; }

        [DataMember]
        public double PointsRedemptionValue
        {
            get { return _fPointsRedemValue; }
            // Assigns and notifies on every set, even when the new value equals the old one.
            set
            {
                _fPointsRedemValue = value;
                OnPropertyChanged("PointsRedemptionValue");
            }
        }

        [DataMember]
        public double PointAccumulationValue
        {
            get { return _fPointAccValue; }
            set
            {
                _fPointAccValue = value;
                OnPropertyChanged("PointAccumulationValue");
            }
        }

        [DataMember]
        public double Quantity { get; set; }

        /// <summary>
        /// Product-level rows for this body, null until assigned.
        /// </summary>
        [DataMember]
        public List<MemberPointsBodyOne> MemberPointsBodyList { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public List<CriteriaDefinition> CriteriaDefinitionList { get; set; }

        /// <summary>
        /// These two strings and CriteriaDefinitionList are stored separately, and none is built
        /// from the others here.
        /// </summary>
        [DataMember]
        public string CriteriaDefinitionAccumulate { get; set; }

        [DataMember]
        public string CriteriaDefinitionRedeemption { get; set; }

        #endregion Property Declaration
    }

    /// <summary>
    /// Product-level row under MemberPointsBody; IsProductGroup and ParentId let a row stand for a
    /// group or sit under a parent entry.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MemberPointsBodyOne : NotifyPropertyChangedBase
    {
        #region Declaration

        int _Id;
        int _MemberPointsBodyId;
        int _ProductId;
        string _ProductName;
        double _ProductAccumulateValue;
        #endregion

        #region Property Declaration

        [DataMember]
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        [DataMember]
        public int MemberPointsBodyId
        {
            get { return _MemberPointsBodyId; }
            set { _MemberPointsBodyId = value; }
        }

        [DataMember]
        public int ProductId
        {
            get { return _ProductId; }
            set { _ProductId = value; }
        }

        [DataMember]
        public string ProductName
        {
            get { return _ProductName; }
            set { _ProductName = value; }
        }

        [DataMember]
        public double ProductAccumulateValue
        {
            get { return _ProductAccumulateValue; }
            // The only notifying property in this class; as above, it raises the event on every
            // assignment and relies on the literal matching the property name.
            set 
            { 
                _ProductAccumulateValue = value;
                OnPropertyChanged("ProductAccumulateValue");
            }
        }
        [DataMember]
        public bool IsProductGroup { get; set; }
        [DataMember]
        public int ParentId { get; set; }
        #endregion
    }

    /// <summary>
    /// A date paired with its string form; the two are set independently, and neither is formatted
    /// or parsed from the other here.
    /// </summary>
    [DataContract]
    [Serializable]
    public class DateType
    {
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public string DateStr { get; set; }
    }
}
