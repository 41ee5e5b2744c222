/*
 * Defines serializable data-holder classes for a point-of-sale gift voucher flow: a voucher sale
 * header with its voucher lines, the voucher details used at bill settlement, a batch of
 * post-settlement updates (gift vouchers, credit notes, discount vouchers, points and payment
 * data), import/export wrappers, and descriptors for extra header fields. None of the classes
 * holds logic; every property only reads or writes a backing field or an auto-property. Id fields
 * such as GvSalesId and GvRegId on a line are plain ints that nothing here fills or checks, so any
 * link between objects rests on callers. Every class is marked both [Serializable] and
 * [DataContract], and every public property except Prompts carries DataMember.
 */
using System;
using System.Collections.Generic;

namespace Focus.Pos.BusinessObjects
{
        #region GiftVoucherSales

    /// <summary>
    /// Holds one voucher sale. The buyer is given either by MemberFlag, MemberId and MemberCode or
    /// by the non-member name, mobile and email. The header also carries outlet and location ids,
    /// audit fields, the lines in GiftVoucherBodyList, loyalty point figures and an Amount. There
    /// is no constructor, so both lists start null and numbers start at zero.
    /// DataContractSerializer does not run constructors or field initializers when it deserializes,
    /// so an initializer added later would not guard deserialized instances.
    /// </summary>
    [Serializable]
        [System.Runtime.Serialization.DataContract]
        public class GiftVoucherSales
        {
            #region Variables

            /// <summary>
            /// DebuggerBrowsable(Never) on each backing field hides it from the debugger's variable
            /// windows, so only the matching public property is listed; it has no effect at run
            /// time or on serialization.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _Id;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _OutletId;
            /// <summary>
            /// The member flag and the member and non-member fields are stored independently.
            /// Nothing in this class clears one group when the other is set, so an instance can
            /// hold values in both at once, and readers must decide which group counts.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private bool _MemberFlag;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _MemberId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string _NonMemberName;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string _NonMemberMobile;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string _NonMemberEmail;
            /// <summary>
            /// SaleDate is an int, while CreatedDate, ModifiedDate and ClosingDate are long. An int
            /// widens to long implicitly, but going back needs an explicit cast, and in an
            /// unchecked context that cast silently drops the high bits.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _SaleDate;
            /// <summary>
            /// Has no initializer, so it stays null until a caller assigns a list. Code that
            /// appends lines to a fresh sale must create the list first.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private List<GiftVoucherSalesBody> _GiftVoucherBodyList;
            /// <summary>
            /// The header keeps one voucher number string, while each GiftVoucherSalesBody line has
            /// its own GvNumber. This class does not keep the two in step.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string _sVoucherNumber;
            /// <summary>
            /// Typed long despite the i prefix. It matches UpdatePointRedem.TransactionId and
            /// CreditNoteRedemption.SalesTransactionId, so these values move between the classes
            /// without a cast.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private long _iTransactionId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _CreatedBy;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _ModifiedBy;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _LocationId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private long _CreatedDate;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private long _ModifiedDate;
            /// <summary>
            /// Status and LocalStatus are two separate short fields. This class gives their values
            /// no meaning and checks no range, so any short, including 0 and negatives, is stored
            /// as given.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private short _Status;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private long _ClosingDate;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private bool _EditedFrom;
            /// <summary>
            /// GvRegData has the same pair of LocationId and SourceId ints, so the two classes
            /// carry matching fields when sales and registrations are exported together.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _SourceId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private short _LocalStatus;
            #endregion

            #region Properties

            /// <summary>GetSet property for Id</summary>
            [System.Runtime.Serialization.DataMember()]
            public int Id
            {
                get { return _Id; }
                // Setters here never validate, so zero, negative or duplicate ids are stored
                // unchanged, and the object cannot refuse inconsistent input.
                set { _Id = value; }
            }
            /// <summary>GetSet property for OutletId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int OutletId
            {
                get { return _OutletId; }
                set { _OutletId = value; }
            }
            /// <summary>GetSet property for MemberFlag</summary>
            [System.Runtime.Serialization.DataMember()]
            public bool MemberFlag
            {
                get { return _MemberFlag; }
                set { _MemberFlag = value; }
            }
            /// <summary>GetSet property for MemberId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int MemberId
            {
                get { return _MemberId; }
                set { _MemberId = value; }
            }
            /// <summary>GetSet property for NonMemberName</summary>
            [System.Runtime.Serialization.DataMember()]
            public string NomMemberName
            {
                // DataMember takes the property name by default, so the serialized element is
                // called NomMemberName, not NonMemberName. Renaming the property changes the
                // contract for every peer that reads or writes it.
                get { return _NonMemberName; }
                set { _NonMemberName = value; }
            }
            /// <summary>GetSet property for NonMemberMobile</summary>
            [System.Runtime.Serialization.DataMember()]
            public string NonMemberMobile
            {
                get { return _NonMemberMobile; }
                set { _NonMemberMobile = value; }
            }
            /// <summary>GetSet property for NonMemberEmail</summary>
            [System.Runtime.Serialization.DataMember()]
            public string NonMemberEmail
            {
                get { return _NonMemberEmail; }
                set { _NonMemberEmail = value; }
            }
            /// <summary>GetSet property for SaleDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public int SaleDate
            {
                get { return _SaleDate; }
                set { _SaleDate = value; }
            }
            /// <summary>GetSet property for GiftVoucherBodyList</summary>
            [System.Runtime.Serialization.DataMember()]
            public List<GiftVoucherSalesBody> GiftVoucherBodyList
            {
                // Returns the stored list instance itself, not a copy. Adding or removing items
                // through this getter therefore changes this sale's lines for every holder of the
                // object.
                get { return _GiftVoucherBodyList; }
                set { _GiftVoucherBodyList = value; }
            }
            /// <summary>GetSet property for VoucherNumber</summary>
            [System.Runtime.Serialization.DataMember()]
            public string VoucherNumber
            {
                get { return _sVoucherNumber; }
                set { _sVoucherNumber = value; }
            }
            /// <summary>GetSet property for TransactionId</summary>
            [System.Runtime.Serialization.DataMember()]
            public long TransactionId
            {
                get { return _iTransactionId; }
                set { _iTransactionId = value; }
            }
            /// <summary>GetSet property for CreatedBy</summary>
            [System.Runtime.Serialization.DataMember()]
            public int CreatedBy
            {
                get { return _CreatedBy; }
                set { _CreatedBy = value; }
            }
            /// <summary>GetSet property for ModifiedBy</summary>
            [System.Runtime.Serialization.DataMember()]
            public int ModifiedBy
            {
                get { return _ModifiedBy; }
                set { _ModifiedBy = value; }
            }
            /// <summary>GetSet property for LocationId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int LocationId
            {
                get { return _LocationId; }
                set { _LocationId = value; }
            }
            /// <summary>GetSet property for CreatedDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public long CreatedDate
            {
                get { return _CreatedDate; }
                set { _CreatedDate = value; }
            }
            /// <summary>GetSet property for ModifiedDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public long ModifiedDate
            {
                get { return _ModifiedDate; }
                set { _ModifiedDate = value; }
            }
            /// <summary>GetSet property for Status</summary>
            [System.Runtime.Serialization.DataMember()]
            public short Status
            {
                get { return _Status; }
                set { _Status = value; }
            }
            /// <summary>GetSet property for ClosingDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public long ClosingDate
            {
                get { return _ClosingDate; }
                set { _ClosingDate = value; }
            }
            /// <summary>GetSet property for EditedFrom</summary>
            [System.Runtime.Serialization.DataMember()]
            public bool EditedFrom
            {
                get { return _EditedFrom; }
                set { _EditedFrom = value; }
            }
            /// <summary>GetSet property for SourceId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int SourceId
            {
                get { return _SourceId; }
                set { _SourceId = value; }
            }
            /// <summary>GetSet property for LocalStatus</summary>
            [System.Runtime.Serialization.DataMember()]
            public short LocalStatus
            {
                get { return _LocalStatus; }
                set { _LocalStatus = value; }
            }
            /// <summary>GetSet property for GiftVoucherList</summary>
            [System.Runtime.Serialization.DataMember()]
            public List<GvReg> GiftVoucherList { get; set; }
            /// <summary>GetSet property for PointsRedemption</summary>
            [System.Runtime.Serialization.DataMember()]
            public double PointsRedemption { get; set; }
            /// <summary>GetSet property for PointsAccumulate</summary>
            [System.Runtime.Serialization.DataMember()]
            public double PointsAccumulate { get; set; }
            /// <summary>GetSet property for PointsBalance</summary>
            [System.Runtime.Serialization.DataMember()]
            public double PointsBalance { get; set; }
            /// <summary>GetSet property for PointsExpiry</summary>
            [System.Runtime.Serialization.DataMember()]
            public int PointsExpiry { get; set; }
            /// <summary>GetSet property for PointsSavingFrom</summary>
            [System.Runtime.Serialization.DataMember()]
            public PointsSavingFrom PointsSavingFrom { get; set; }
            /// <summary>GetSet property for Amount</summary>
            [System.Runtime.Serialization.DataMember()]
            public decimal Amount { get; set; }
            /// <summary>GetSet property for MemberCode</summary>
            [System.Runtime.Serialization.DataMember()]
            public string MemberCode { get; set; }

            #endregion
        }

        #endregion

        #region GiftVoucherSalesBody

    /// <summary>
    /// Holds one voucher line of a sale: the voucher number, redemption details (flag, date and the
    /// long RedemedTransId), the validity date ValidTill, audit fields, and sync-related values
    /// such as EditingLocation and SyncReceiveDate. GvSalesId and GvRegId are plain ints that
    /// nothing here sets from a parent object, so building a sale means copying those ids onto each
    /// line by hand.
    /// </summary>
    [Serializable]
        [System.Runtime.Serialization.DataContract]
        public class GiftVoucherSalesBody
        {
            #region Variables

            /// <summary>
            /// The line's own Id is separate from GvSalesId and GvRegId. All three default to 0 on
            /// a new instance, which stays indistinguishable from an explicitly set 0.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _Id;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _GvSalesId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string _GvNumber;
            /// <summary>
            /// RedemptionFlag, RedemptionDate and RedemedTransId are three separate values. Setting
            /// one does not touch the others, so a line can report the flag false while still
            /// holding a nonzero date or transaction id.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private bool _RedemptionFlag;
            /// <summary>
            /// Like ValidTill, RedemptionDate is an int date, whereas CreatedDate, ModifiedDate,
            /// ClosingDate and SyncReceiveDate on this class are long.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _RedemptionDate;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _CreatedBy;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _ModifiedBy;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _LocationId;
            /// <summary>
            /// The long audit dates here match the types of the same-named fields on
            /// GiftVoucherSales, so values can be copied between header and line without a cast.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private long _CreatedDate;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private long _ModifiedDate;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private short _Status;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private long _ClosingDate;
            /// <summary>
            /// Declared last among the fields, but its property sits earlier in the class. Without
            /// an Order setting, DataContractSerializer writes members alphabetically, so moving
            /// properties around in source does not change the serialized order.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _GvRegId;
           #endregion

            #region Properties

            /// <summary>GetSet property for Id</summary>
            [System.Runtime.Serialization.DataMember()]
            public int Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            /// <summary>GetSet property for GvSalesId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int GvSalesId
            {
                get { return _GvSalesId; }
                set { _GvSalesId = value; }
            }
            /// <summary>GetSet property for GvNumber</summary>
            [System.Runtime.Serialization.DataMember()]
            public string GvNumber
            {
                get { return _GvNumber; }
                set { _GvNumber = value; }
            }
            /// <summary>GetSet property for RedemptionFlag</summary>
            [System.Runtime.Serialization.DataMember()]
            public bool RedemptionFlag
            {
                get { return _RedemptionFlag; }
                set { _RedemptionFlag = value; }
            }
            /// <summary>GetSet property for RedemptionDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public int RedemptionDate
            {
                get { return _RedemptionDate; }
                set { _RedemptionDate = value; }
            }
            /// <summary>GetSet property for GvRegId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int GvRegId
            {
                // Named GvRegId here but GiftVoucherRegId on GiftVoucherForBillSettlement. Both
                // are plain ints, and no code here converts one into the other.
                get { return _GvRegId; }
                set { _GvRegId = value; }
            }
            /// <summary>GetSet property for CreatedBy</summary>
            [System.Runtime.Serialization.DataMember()]
            public int CreatedBy
            {
                get { return _CreatedBy; }
                set { _CreatedBy = value; }
            }
            /// <summary>GetSet property for ModifiedBy</summary>
            [System.Runtime.Serialization.DataMember()]
            public int ModifiedBy
            {
                get { return _ModifiedBy; }
                set { _ModifiedBy = value; }
            }
            /// <summary>GetSet property for LocationId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int LocationId
            {
                get { return _LocationId; }
                set { _LocationId = value; }
            }
            /// <summary>GetSet property for CreatedDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public long CreatedDate
            {
                get { return _CreatedDate; }
                set { _CreatedDate = value; }
            }
            /// <summary>GetSet property for ModifiedDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public long ModifiedDate
            {
                get { return _ModifiedDate; }
                set { _ModifiedDate = value; }
            }
            /// <summary>GetSet property for Status</summary>
            [System.Runtime.Serialization.DataMember()]
            public short Status
            {
                get { return _Status; }
                set { _Status = value; }
            }
            /// <summary>GetSet property for ClosingDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public long ClosingDate
            {
                get { return _ClosingDate; }
                set { _ClosingDate = value; }
            }
            /// <summary>Get set property for EditingLocation</summary>
            [System.Runtime.Serialization.DataMember()]
            public int EditingLocation { get; set; }
            /// <summary>Get set property for SyncReceiveDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public long SyncReceiveDate { get; set; }
            /// <summary>Get set property for EditedFrom</summary>
            [System.Runtime.Serialization.DataMember()]
            public bool EditedFrom { get; set; }
            /// <summary>GetSet property for RedemedTransId</summary>
            [System.Runtime.Serialization.DataMember()]
            public long RedemedTransId { get; set; }
            /// <summary>GetSet property for ValidTill</summary>
            [System.Runtime.Serialization.DataMember()]
            public int ValidTill { get; set; }
        #endregion
    }

        #endregion

        #region GiftVoucherForBillSettlement

    /// <summary>
    /// Describes one voucher as used at bill settlement: registration id, number, name, face value,
    /// expiry, scheme discount, redemption and load flags, bank account, the validity settings and
    /// the minimum bill value. The class only carries these values. No method here checks expiry,
    /// grace period or minimum bill, so every such rule lives wherever the object is consumed.
    /// </summary>
    [Serializable]
        [System.Runtime.Serialization.DataContract]
        public class GiftVoucherForBillSettlement
        {
            #region Variables

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _GiftVoucherRegId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string _GiftVoucherNumber;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string _GiftVoucherName;
            /// <summary>
            /// The voucher value and scheme discount are decimal, which keeps base-10 amounts
            /// exact. The points figures on GiftVoucherSales are double, so mixing the two needs an
            /// explicit conversion.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private decimal _GiftVoucherValue;
            /// <summary>
            /// ExpiryDate is stored on its own. Nothing derives it from ValidityType,
            /// ValidityMonthFromSale, VoucherSalesDate or GracePeriodForValidity, and
            /// IsValidityApplicable does not gate it, so callers must keep these values consistent.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _ExpiryDate;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private decimal _GVSchemeDisc;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private bool _RedemptionFlag;
            /// <summary>
            /// IsLoaded and IsInternal are independent booleans, both false on a new instance.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private bool _IsLoaded;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private bool _IsInternal;
            /// <summary>
            /// BankAccountId defaults to 0 when unset.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private int _BankAccountId;
            /// <summary>
            /// Has no initializer, so Prompts is null until assigned.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private List<SchemesPrompt> _prompts;
            #endregion

            #region Properties

            /// <summary>GetSet property for GiftVoucherRegId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int GiftVoucherRegId
            {
                get { return _GiftVoucherRegId; }
                set { _GiftVoucherRegId = value; }
            }
            /// <summary>GetSet property for GiftVoucherNumber</summary>
            [System.Runtime.Serialization.DataMember()]
            public string GiftVoucherNumber
            {
                get { return _GiftVoucherNumber; }
                set { _GiftVoucherNumber = value; }
            }
            /// <summary>GetSet property for GiftVoucherName</summary>
            [System.Runtime.Serialization.DataMember()]
            public string GiftVoucherName
            {
                get { return _GiftVoucherName; }
                set { _GiftVoucherName = value; }
            }
            /// <summary>GetSet property for GiftVoucherValue</summary>
            [System.Runtime.Serialization.DataMember()]
            public decimal GiftVoucherValue
            {
                get { return _GiftVoucherValue; }
                set { _GiftVoucherValue = value; }
            }
            /// <summary>GetSet property for ExpiryDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public int ExpiryDate
            {
                get { return _ExpiryDate; }
                set { _ExpiryDate = value; }
            }
            /// <summary>GetSet property for GVSchemeDisc</summary>
            [System.Runtime.Serialization.DataMember()]
            public decimal GVSchemeDisc
            {
                get { return _GVSchemeDisc; }
                set { _GVSchemeDisc = value; }
            }
            /// <summary>GetSet property for RedemptionFlag</summary>
            [System.Runtime.Serialization.DataMember()]
            public bool RedemptionFlag
            {
                get { return _RedemptionFlag; }
                set { _RedemptionFlag = value; }
            }
            /// <summary>GetSet property for IsLoaded</summary>
            [System.Runtime.Serialization.DataMember()]
            public bool IsLoaded
            {
                get { return _IsLoaded; }
                set { _IsLoaded = value; }
            }
            /// <summary>GetSet property for IsInternal</summary>
            [System.Runtime.Serialization.DataMember()]
            public bool IsInternal
            {
                get { return _IsInternal; }
                set { _IsInternal = value; }
            }
            /// <summary>GetSet property for IsValidityApplicable</summary>
            [System.Runtime.Serialization.DataMember()]
            public bool IsValidityApplicable { get; set; }
            /// <summary>GetSet property for Prompts</summary>
            public List<SchemesPrompt> Prompts
            {
                // This property has no DataMember, so DataContractSerializer neither writes nor
                // reads it, and after such a round trip Prompts is null. Because the class is also
                // [Serializable], a field-based formatter such as BinaryFormatter would still
                // include _prompts.
                get { return _prompts; }
                set { _prompts = value; }
            }
            /// <summary>GetSet property for BankAccountId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int BankAccountId
            {
                get { return _BankAccountId; }
                set { _BankAccountId = value; }
            }
            /// <summary>GetSet property for GracePeriodForValidity</summary>
            [System.Runtime.Serialization.DataMember()]
            public int GracePeriodForValidity { get; set; }
            /// <summary>GetSet property for ValidityType</summary>
            [System.Runtime.Serialization.DataMember()]
            public VoucherValidityType ValidityType { get; set; }
            /// <summary>GetSet property for ValidityMonthFromSale</summary>
            [System.Runtime.Serialization.DataMember()]
            public short ValidityMonthFromSale { get; set; }
            /// <summary>GetSet property for VoucherSalesDate</summary>
            [System.Runtime.Serialization.DataMember()]
            public int VoucherSalesDate { get; set; }
            /// <summary>GetSet property for MemberId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int MemberId { get; set; }

        /// <summary>
        /// Set true when minimum bill value to redemption column exist in gift voucher definition role.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public bool MinimumBillValueToRedemptionColumnExist { get; set; }
        /// <summary>
        /// Minimum bill value to redemption
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public decimal MinimumBillValueToRedemption { get; set; }
        #endregion
    }

        #endregion

        #region UpdateGvAndCreditNot
        /// <summary>
        /// This class is implemented to hold the detail of the gift voucher and credit note which will be update after 
        /// billsettlement.
        /// </summary>
        [Serializable]
        [System.Runtime.Serialization.DataContract]
        public class UpdateGvAndCreditNot
        {
            #region Variables

            /// <summary>
            /// Every list and object property on this class starts null. GiftVoucherCount and
            /// DiscountVoucherCount are int?, so null means unset and is distinct from 0. Code that
            /// consumes this batch must check each member before use, because an empty update may
            /// arrive with nulls instead of empty lists.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private List<string> _sGvIdList;
            /// <summary>
            /// Despite the field name, this list holds whole CreditNoteRedemption records, each
            /// with its own amounts and status, not bare ids.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private List<CreditNoteRedemption> _sCreditNoteIdList;
            /// <summary>
            /// Holds UpdateDiscountVoucher entries, which carry a registration id and series number
            /// on top of their SynchronizationBase members.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private List<UpdateDiscountVoucher> _sDiscVoucherIdsList;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private List<UpdatePointRedem> _lstPointRedmption;
            /// <summary>
            /// Int32 and int are the same type in C#, so these fields accept and return ordinary
            /// int values.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private Int32 _iLocationId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private Int32 _iModifiedBy;
            #endregion

            #region Properties

            /// <summary>
            /// Gift voucher ids travel here as strings, whereas GVRegImportExport.GVIdsList holds
            /// ints. Moving ids between the two means parsing, which throws on non-numeric text
            /// unless TryParse is used.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public List<string> GiftVoucherIds
            {
                get { return _sGvIdList; }
                set { _sGvIdList = value; }
            }
            [System.Runtime.Serialization.DataMember()]
            public List<CreditNoteRedemption> CreditNoteIds
            {
                get { return _sCreditNoteIdList; }
                set { _sCreditNoteIdList = value; }
            }
            /// <summary>
            /// Each UpdatePointRedem entry carries its own MemberId and TransactionId, so one batch
            /// can hold point redemptions for several members.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public List<UpdatePointRedem> PointsRedemption
            {
                get { return _lstPointRedmption; }
                set { _lstPointRedmption = value; }
            }
            [System.Runtime.Serialization.DataMember()]
            public Int32 LocationId
            {
                get { return _iLocationId; }
                set { _iLocationId = value; }
            }
            [System.Runtime.Serialization.DataMember()]
            public Int32 ModifiedBy
            {
                get { return _iModifiedBy; }
                set { _iModifiedBy = value; }
            }
            /// <summary>
            /// Serialized under the name DicVoucherIds, which is the property name, not the field
            /// name, and it has to stay so for peers reading this contract.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public List<UpdateDiscountVoucher> DicVoucherIds
            {
                get { return _sDiscVoucherIdsList; }
                set { _sDiscVoucherIdsList = value; }
            }
            /// <summary>GetSet property for CashPaidHeader</summary>
            [System.Runtime.Serialization.DataMember()]
            public PaymentHeader CashPaidHeader { get; set; }
            /// <summary>GetSet property for GiftVoucherCount</summary>
            [System.Runtime.Serialization.DataMember()]
            public int? GiftVoucherCount { get; set; }
            /// <summary>GetSet property for DiscountVoucherCount</summary>
            [System.Runtime.Serialization.DataMember()]
            public int? DiscountVoucherCount { get; set; }
            /// <summary>GetSet property for CreditSaleData</summary>
            [System.Runtime.Serialization.DataMember()]
            public CreditSaleHeader CreditSaleData { get; set; }
            /// <summary>GetSet property for CreditCardDetails</summary>
            [System.Runtime.Serialization.DataMember()]
            public List<CardDetails> CreditCardDetails { get; set; }
            /// <summary>GetSet property for DebitCardDetails</summary>
            [System.Runtime.Serialization.DataMember()]
            public List<CardDetails> DebitCardDetails { get; set; }
            /// <summary>GetSet property for EPaymentDetails</summary>
            [System.Runtime.Serialization.DataMember()]
            public List<CardDetails> EPaymentDetails { get; set; }
        /// <summary>
        /// Stores detail of deleted credit sale details
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public CreditSaleHeader DeletedCreditSaleData { get; set; }
		/// <summary>GetSet property for EWardAPIInformation</summary>
		[System.Runtime.Serialization.DataMember()]
        public EWardAPIInformation EWardAPIInformation { get; set; }
        /// <summary>GetSet property for ZitharaAPIInformation</summary>
        [System.Runtime.Serialization.DataMember()]
        public ZitharaAPIInformation ZitharaAPIInformation { get; set; }
        /// <summary>GetSet property for CardIntegrationResponses</summary>
        [System.Runtime.Serialization.DataMember()]
        public List<CardIntegrationResponse> CardIntegrationResponses { get; set; }
        /// <summary>GetSet property for WalletIntegrationDetails</summary>
        [System.Runtime.Serialization.DataMember()]
        public List<CardDetails> WalletIntegrationDetails { get; set; }

        #endregion
    }

    /// <summary>
    /// Holds one credit note use within a settlement. Per the existing comments, a note worth 500
    /// with 120 redeemed would carry Amount 120 and UnusedAmount 380. The class computes neither
    /// value and stores whatever pair the caller sets. IsPartialRedemptionRestricted is likewise
    /// only a flag, and no code here blocks a partial Amount when it is true.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class CreditNoteRedemption
        {
            #region Properties

            /// <summary>
            /// Id and CreditNoteId are separate ints, and the class does not relate them.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public int Id { get; set; }
            [System.Runtime.Serialization.DataMember()]
            public string VoucherNo { get; set; }
            [System.Runtime.Serialization.DataMember()]
            public int CreditNoteId { get; set; }
            /// <summary>
            /// A long, matching the long TransactionId on GiftVoucherSales and UpdatePointRedem.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public long SalesTransactionId { get; set; }
            /// <summary>
            /// Typed CreditNoteStatus, not bool, so despite the name it carries a status value
            /// chosen by the caller.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public CreditNoteStatus CreditNoteUsed { get; set; }
            /// <summary>
            /// GetSet property for Amount. This is the redeemed amount.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public decimal Amount { get; set; }
            /// <summary>
            /// GetSet property for UnusedAmount. This is total amount - redeemed amount.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public decimal UnusedAmount { get; set; }

		/// <summary>
		/// GetSet property for IsPartialRedemptionRestricted. This is the property to check the option of IsPartialRedemptionRestricted in Credit note
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		public bool IsPartialRedemptionRestricted { get; set; }

		/// <summary>GetSet property for NewAddedRedemptionIds</summary>
		[System.Runtime.Serialization.DataMember()]
		public string NewAddedRedemptionIds { get; set; }

		#endregion
	}
        /// <summary>
        /// Adds a discount voucher registration id and series number to whatever
        /// SynchronizationBase supplies. DataContractSerializer writes base-class members before
        /// the derived ones, so these two follow the inherited members in the serialized order.
        /// </summary>
        [Serializable]
        [System.Runtime.Serialization.DataContract]
        public class UpdateDiscountVoucher:SynchronizationBase
        {
            #region Properties

            [System.Runtime.Serialization.DataMember()]
            public Int32 DiscVoucherRegId { get; set; }
            /// <summary>
            /// SeriesNo is a string, while DiscVoucherRegId is an int. Both default unset (null and
            /// 0) on a new instance.
            /// </summary>
            [System.Runtime.Serialization.DataMember()]
            public string SeriesNo { get; set; }
            #endregion
        }
        /// <summary>
        /// This class will hold the point reedemption detal which we are updating after settlement
        /// </summary>
        [Serializable]
        [System.Runtime.Serialization.DataContract]
        public class UpdatePointRedem
        {
            /// <summary>
            /// The member whose points are to be redeemed, with 0 on a new instance.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private Int32 _iMemberId;
            /// <summary>
            /// A double despite the i prefix, the same type as the points fields on
            /// GiftVoucherSales. Binary floating point is inexact, for example 0.1 + 0.2 gives
            /// 0.30000000000000004, so comparisons of point totals need a tolerance.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private double _iPointToBeRedem;

            #region Properties

            /// <summary>GetSet property for MemberId</summary>
            [System.Runtime.Serialization.DataMember()]
            public int MemberId
            {
                get { return _iMemberId; }
                set { _iMemberId = value; }
            }
            /// <summary>GetSet property for PointToBeRedem</summary>
            [System.Runtime.Serialization.DataMember()]
            public double PointToBeRedem
            {
                get { return _iPointToBeRedem; }
                set { _iPointToBeRedem = value; }
            }
            /// <summary>GetSet property for TransactionId</summary>
            [System.Runtime.Serialization.DataMember()]
            public long TransactionId { get; set; }

            #endregion
        }

        #endregion

    #region GiftVoucherSalesImportExport

    /// <summary>
    /// Carries voucher sales together with GvRegData rows for import or export, plus whatever
    /// ImportExportBase adds. Both lists start null, and nothing here ties a GvRegData row to a
    /// particular sale.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class GiftVoucherSalesImportExport: ImportExportBase
    {
        /// <summary>
        /// GetSet property for GiftVoucherSaleList
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public List<GiftVoucherSales> GiftVoucherSaleList { get; set; }
        /// <summary>
        /// GetSet property for GvRegList
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public List<GvRegData> GvRegList { get; set; }
    }

    #endregion

    /// <summary>
    /// Holds one voucher registration row for import/export: Id and NewId, a Code, LocationId,
    /// SourceId and GvDefId. The code only stores Id and NewId side by side, and gives no rule for
    /// how either is assigned.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class GvRegData
    {
        /// <summary>
        /// GetSet property for Id
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int Id { get; set; }
        /// <summary>
        /// GetSet property for NewId
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int NewId { get; set; }
        /// <summary>
        /// GetSet property for Code
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public string Code { get; set; }
        /// <summary>
        /// GetSet property for LocationId
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int LocationId { get; set; }
        /// <summary>
        /// GetSet property for SourceId
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int SourceId { get; set; }
        /// <summary>
        /// GetSet property for GvDefId
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int GvDefId { get; set; }
    }

    #region GVRegImportExport
    /// <summary>
    /// Carries voucher registrations for import or export in two GvReg lists plus a list of int
    /// ids, on top of the ImportExportBase members. All three lists start null.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class GVRegImportExport: ImportExportBase
    {
        /// <summary>
        /// Exposed as GVRegList. The property and field names differ, and the serialized name
        /// follows the property.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<GvReg> _GvRegistration;
        /// <summary>
        /// A second, independent GvReg list. The same GvReg object may appear in both lists, since
        /// nothing here prevents it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<GvReg> _TransferredGvList;
        /// <summary>
        /// Int ids, unlike the string ids in UpdateGvAndCreditNot.GiftVoucherIds.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<int> _GVIdsList;

        #region Properties
        /// <summary>GetSet property for GVRegList</summary>
        [System.Runtime.Serialization.DataMember]
        public List<GvReg> GVRegList
        {
            get { return _GvRegistration; }
            set { _GvRegistration = value; }
        }
        /// <summary>
        /// DataMember without parentheses is the same attribute as DataMember(), so these members
        /// serialize the same way as the others in this file.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<GvReg> TransferredGvList
        {
            get { return _TransferredGvList; }
            set { _TransferredGvList = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public List<int> GVIdsList
        {
            get { return _GVIdsList; }
            set { _GVIdsList = value; }
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Describes one extra field on a voucher header: its template, voucher type, id, caption and
    /// name, data type, display control, default value, length and range limits, and a set of
    /// b-prefixed flags. Id and name pairs such as DataType and DataTypeName are separate
    /// properties, and nothing keeps them in step or checks DefaultValue against MaxLength,
    /// MinimumValue or MaximumValue. OrderTypeId is a string, unlike the int ids. The serialized
    /// names are the b-prefixed property names. Visibility uses WPF's System.Windows.Visibility,
    /// whose default, Visible (0), is what a new instance holds.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class HeaderExtraFields
    {
        /// <summary>GetSet property for TemplateId</summary>
        [System.Runtime.Serialization.DataMember()]
        public int TemplateId { get; set; }
        /// <summary>GetSet property for TemplateName</summary>
        [System.Runtime.Serialization.DataMember()]
        public string TemplateName { get; set; }
        /// <summary>GetSet property for VoucherType</summary>
        [System.Runtime.Serialization.DataMember()]
        public int VoucherType { get; set; }
        /// <summary>GetSet property for VoucherTypeName</summary>
        [System.Runtime.Serialization.DataMember()]
        public string VoucherTypeName { get; set; }
        /// <summary>GetSet property for FieldId</summary>
        [System.Runtime.Serialization.DataMember()]
        public int FieldId { get; set; }
        /// <summary>GetSet property for FieldCaption</summary>
        [System.Runtime.Serialization.DataMember()]
        public string FieldCaption { get; set; }
        /// <summary>GetSet property for FieldName</summary>
        [System.Runtime.Serialization.DataMember()]
        public string FieldName { get; set; }
        /// <summary>GetSet property for DataType</summary>
        [System.Runtime.Serialization.DataMember()]
        public int DataType { get; set; }
        /// <summary>GetSet property for DataTypeName</summary>
        [System.Runtime.Serialization.DataMember()]
        public string DataTypeName { get; set; }
        /// <summary>GetSet property for DisplayControlType</summary>
        [System.Runtime.Serialization.DataMember()]
        public int DisplayControlType { get; set; }
        /// <summary>GetSet property for DisplayControlTypeName</summary>
        [System.Runtime.Serialization.DataMember()]
        public string DisplayControlTypeName { get; set; }
        /// <summary>GetSet property for DefaultValue</summary>
        [System.Runtime.Serialization.DataMember()]
        public string DefaultValue { get; set; }
        /// <summary>GetSet property for MaxLength</summary>
        [System.Runtime.Serialization.DataMember()]
        public int MaxLength { get; set; }
        /// <summary>GetSet property for MasterTypeId</summary>
        [System.Runtime.Serialization.DataMember()]
        public int MasterTypeId { get; set; }
        /// <summary>GetSet property for MinimumValue</summary>
        [System.Runtime.Serialization.DataMember()]
        public double MinimumValue { get; set; }
        /// <summary>GetSet property for MaximumValue</summary>
        [System.Runtime.Serialization.DataMember()]
        public double MaximumValue { get; set; }
        /// <summary>GetSet property for AuditTrail</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bAuditTrail { get; set; }
        /// <summary>GetSet property for Hidden</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bHidden { get; set; }
        /// <summary>GetSet property for IsHeader</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bHeader { get; set; }
        /// <summary>GetSet property for IsMergeField</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bMergeField { get; set; }
        /// <summary>GetSet property for IsNotAvailableForReport</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bNotAvailableForReport { get; set; }
        /// <summary>GetSet property for IsInformationField</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bInformationField { get; set; }
        /// <summary>GetSet property for IsReadOnly</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bReadOnly { get; set; }
        /// <summary>GetSet property for CannotExport</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bCannotExport { get; set; }
        /// <summary>GetSet property for Mandatory</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bMandatory { get; set; }
        /// <summary>GetSet property for QRCodeField</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bQRCodeField { get; set; }
        /// <summary>GetSet property for SpellCheck</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bSpellCheck { get; set; }
        /// <summary>GetSet property for CannotImport</summary>
        [System.Runtime.Serialization.DataMember()]
        public bool bCannotImport { get; set; }
        /// <summary>GetSet property for MassUpdate</summary>         
        [System.Runtime.Serialization.DataMember()]
        public bool bMassUpdate { get; set; }
        /// <summary>GetSet property for OrderTypeId</summary>         
        [System.Runtime.Serialization.DataMember()]
        public string OrderTypeId { get; set; }
        /// <summary>GetSetProperty for OrderTypeName</summary>
        [System.Runtime.Serialization.DataMember()]
        public string OrderTypeName { get; set; }
        /// <summary>GetSet property for Visibility</summary>
        [System.Runtime.Serialization.DataMember()]
        public System.Windows.Visibility Visibility { get; set; }
    }
}
