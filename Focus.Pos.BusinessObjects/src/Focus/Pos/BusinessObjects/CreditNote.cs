/*
 * Defines serializable data holders for a credit note and the records attached to it: a return, a
 * points-to-voucher conversion, a bonus, and amount and redemption objects whose types are
 * declared elsewhere. The types carry no logic. Every property reads or writes its stored value
 * with no validation, defaulting or cross-checking, so callers must keep the parent and its parts
 * consistent, for example matching CreditNoteId values. Each class is marked both [Serializable]
 * and [DataContract]. A data contract serializer therefore sees only the [DataMember] properties
 * under their property names, while a field-based serializer sees the private fields under their
 * field names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Root object of the group: scalar ids, audit values and status codes sit beside the nested
    /// Return, ConvertPointsToVoucher and Bonus objects and the two lists. No constructor creates
    /// any of these, so each stays null until a caller assigns it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CreditNote
    {

        #region Variable
        /// <summary>
        /// Hiding each backing field from debugger variable windows means every value is shown
        /// once, through its property, rather than twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _SelectType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _TransactionId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _VoucherNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _DateInt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CreditNoteStatus _CreditNoteUsed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Return _Return;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ConvertPointsToVoucher _CnvrtPointVoucher;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AmountDetail _AmountDetail;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<CreditNoteRedemption> _CreditNoteRedeemption;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CreatedBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ModifiedBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _LocationId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _CreatedDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _ModifiedDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _Status;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _ClosingDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _EditedFrom;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SourceId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _LocalStatus;
        #endregion

        #region Properties
        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        [DataMember]
        public short SelectType
        {
            get
            {
                return _SelectType;
            }
            set
            {
                _SelectType = value;
            }
        }

        /// <summary>
        /// A single id held separately from MemberIdList and from the MemberId values on Return and
        /// ConvertPointsToVoucher; nothing here keeps these in step.
        /// </summary>
        [DataMember]
        public int MemberId { get; set; }

        /// <summary>
        /// Null until assigned. The getter hands back the list itself, so a caller that adds to or
        /// removes from it changes this note's contents directly.
        /// </summary>
        [DataMember]
        public List<int> MemberIdList { get; set; }

        [DataMember]
        public long TransactionId
        {
            get
            {
                return _TransactionId;
            }
            set
            {
                _TransactionId = value;
            }
        }

        /// <summary>
        /// Stored as given, which may be null or empty; no format or uniqueness check happens here.
        /// </summary>
        [DataMember]
        public string VoucherNumber
        {
            get
            {
                return _VoucherNumber;
            }
            set
            {
                _VoucherNumber = value;
            }
        }

        /// <summary>
        /// Held as an int, apart from the long-valued CreatedDate, ModifiedDate and ClosingDate.
        /// The class converts between none of them.
        /// </summary>
        [DataMember]
        public int DateInt
        {
            get
            {
                return _DateInt;
            }
            set
            {
                _DateInt = value;
            }
        }

        [DataMember]
        public CreditNoteStatus CreditNoteUsed
        {
            get
            {
                return _CreditNoteUsed;
            }
            set
            {
                _CreditNoteUsed = value;
            }
        }

        /// <summary>
        /// Assigning a Return does not copy this note's Id into Return.CreditNoteId, so a caller
        /// that needs the link must set it.
        /// </summary>
        [DataMember]
        public Return Return
        {
            get
            {
                return _Return;
            }
            set
            {
                _Return = value;
            }
        }

        [DataMember]
        public ConvertPointsToVoucher ConvertPointsToVoucher
        {
            get
            {
                return _CnvrtPointVoucher;
            }
            set
            {
                _CnvrtPointVoucher = value;
            }
        }

        /// <summary>
        /// AmountDetail is declared elsewhere; this property only stores and returns whatever
        /// instance it is given.
        /// </summary>
        [DataMember]
        public AmountDetail AmountDetail
        {
            get
            {
                return _AmountDetail;
            }
            set
            {
                _AmountDetail = value;
            }
        }

        /// <summary>
        /// Null until assigned and returned by reference, so edits to the returned list affect this
        /// note. An empty list and a null list are different states to serializers and callers.
        /// </summary>
        [DataMember]
        public List<CreditNoteRedemption> CreditNoteRedemption
        {
            get
            {
                return _CreditNoteRedeemption;
            }
            set
            {
                _CreditNoteRedeemption = value;
            }
        }

        /// <summary>
        /// Not stamped automatically. CreatedBy, ModifiedBy, CreatedDate and ModifiedDate stay at 0
        /// unless a caller sets them.
        /// </summary>
        [DataMember]
        public int CreatedBy
        {
            get
            {
                return _CreatedBy;
            }
            set
            {
                _CreatedBy = value;
            }
        }

        [DataMember]
        public int ModifiedBy
        {
            get
            {
                return _ModifiedBy;
            }
            set
            {
                _ModifiedBy = value;
            }
        }

        [DataMember]
        public int LocationId
        {
            get
            {
                return _LocationId;
            }
            set
            {
                _LocationId = value;
            }
        }

        /// <summary>
        /// Independent of LocationId; setting one leaves the other unchanged.
        /// </summary>
        [DataMember]
        public int EditingLocationId { get; set; }

        [DataMember]
        public long CreatedDate
        {
            get
            {
                return _CreatedDate;
            }
            set
            {
                _CreatedDate = value;
            }
        }

        [DataMember]
        public long ModifiedDate
        {
            get
            {
                return _ModifiedDate;
            }
            set
            {
                _ModifiedDate = value;
            }
        }

        /// <summary>
        /// Status and LocalStatus are two separate short codes. Neither setter reads or changes the
        /// other, and no range is enforced, so any short value is accepted.
        /// </summary>
        [DataMember]
        public short Status
        {
            get
            {
                return _Status;
            }

            set
            {
                _Status = value;
            }
        }

        [DataMember]
        public long ClosingDate
        {
            get
            {
                return _ClosingDate;
            }
            set
            {
                _ClosingDate = value;
            }
        }


        /// <summary>
        /// Defaults to false until set.
        /// </summary>
        [DataMember]
        public bool EditedFrom
        {
            get
            {
                return _EditedFrom;
            }
            set
            {
                _EditedFrom = value;
            }
        }

        [DataMember]
        public int SourceId
        {
            get
            {
                return _SourceId;
            }
            set
            {
                _SourceId = value;
            }
        }

        [DataMember]
        public short LocalStatus
        {
            get
            {
                return _LocalStatus;
            }
            set
            {
                _LocalStatus = value;
            }
        }

        /// <summary>
        /// Null until assigned. Attaching a Bonus does not fill in its CreditNoteId.
        /// </summary>
        [DataMember]
        public Bonus Bonus { get; set; }

        /// <summary>
        /// Held as an int, unlike SelectType, which is a short. The two are stored separately and
        /// nothing relates them.
        /// </summary>
        [DataMember]
        public int VoucherType { get; set; }

        /// <summary>
        /// YearId, OutletId and CounterId are plain short values with no range check, so negative
        /// values are stored as given.
        /// </summary>
        [DataMember]
        public short YearId { get; set; }

        [DataMember]
        public short OutletId { get; set; }

        [DataMember]
        public short CounterId { get; set; }
        #endregion
    }

    /// <summary>
    /// Unlike the other classes here, its fields carry no DebuggerBrowsable attribute, so debugger
    /// windows can list the private fields next to their properties.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Bonus
    {
        #region Variable
        private int _Id;
        private int _CreditNoteId;
        private int _EmployeeTypeId;
        private int _EmployeeId;
        #endregion

        #region Properties
        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }

            set
            {
                _Id = value;
            }
        }

        /// <summary>
        /// An int of the same type as CreditNote.Id, but nothing here ties the two together. It
        /// keeps whatever value a caller sets, 0 by default.
        /// </summary>
        [DataMember]
        public int CreditNoteId
        {
            get
            {
                return _CreditNoteId;
            }

            set
            {
                _CreditNoteId = value;
            }
        }

        [DataMember]
        public int EmployeeTypeId
        {
            get
            {
                return _EmployeeTypeId;
            }

            set
            {
                _EmployeeTypeId = value;
            }
        }

        [DataMember]
        public int EmployeeId
        {
            get
            {
                return _EmployeeId;
            }

            set
            {
                _EmployeeId = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries its own PosTransactionId and PosVoucherNumber beside the parent's TransactionId and
    /// VoucherNumber. These are separate fields and nothing copies one pair into the other.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Return
    {
        #region Variable
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CreditNoteId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _PosTransactionId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _PosVoucherNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MemberName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _MemberId;
        #endregion

        #region Properties

        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        /// <summary>
        /// Defaults to 0 and is not set when this object is assigned to CreditNote.Return.
        /// </summary>
        [DataMember]
        public int CreditNoteId
        {
            get
            {
                return _CreditNoteId;
            }
            set
            {
                _CreditNoteId = value;
            }
        }

        /// <summary>
        /// A long, matching the type of CreditNote.TransactionId, so values can be moved between
        /// the two without narrowing.
        /// </summary>
        [DataMember]
        public long PosTransactionId
        {
            get
            {
                return _PosTransactionId;
            }
            set
            {
                _PosTransactionId = value;
            }
        }

        [DataMember]
        public string PosVoucherNumber
        {
            get
            {
                return _PosVoucherNumber;
            }
            set
            {
                _PosVoucherNumber = value;
            }
        }

        /// <summary>
        /// MemberName and MemberId are stored independently, so a name can be present with id 0, or
        /// the reverse.
        /// </summary>
        [DataMember]
        public string MemberName
        {
            get
            {
                return _MemberName;
            }
            set
            {
                _MemberName = value;
            }
        }

        [DataMember]
        public int MemberId
        {
            get
            {
                return _MemberId;
            }
            set
            {
                _MemberId = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Point figures are held as decimal, so fractional points add exactly: 0.1 plus 0.2 gives
    /// exactly 0.3, where a double would give 0.30000000000000004.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ConvertPointsToVoucher
    {
        #region Variable
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CreditNoteId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _MemberTypeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MemberTypeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _MemberId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MemberName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _CardNumber;
        /// <summary>
        /// Backs PointAccumulate under a differently spelled field name, which field-based
        /// serialization records instead of the property name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _PointAccmulate;
        /// <summary>
        /// Backs ConvertedPoint. The field and property names differ, so the two serialization
        /// styles record different member names.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _ConvertPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _BalancePoint;
        #endregion
        #region Properties
        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        [DataMember]
        public int CreditNoteId
        {
            get
            {
                return _CreditNoteId;
            }
            set
            {
                _CreditNoteId = value;
            }
        }

        /// <summary>
        /// MemberTypeId and MemberTypeName are stored separately, and setting one does not look up
        /// or change the other.
        /// </summary>
        [DataMember]
        public int MemberTypeId
        {
            get
            {
                return _MemberTypeId;
            }
            set
            {
                _MemberTypeId = value;
            }
        }

        [DataMember]
        public string MemberTypeName
        {
            get
            {
                return _MemberTypeName;
            }
            set
            {
                _MemberTypeName = value;
            }
        }

        [DataMember]
        public int MemberId
        {
            get
            {
                return _MemberId;
            }
            set
            {
                _MemberId = value;
            }
        }

        [DataMember]
        public string MemberName
        {
            get
            {
                return _MemberName;
            }
            set
            {
                _MemberName = value;
            }
        }

        /// <summary>
        /// Stored as a string as given, with no length or format check.
        /// </summary>
        [DataMember]
        public string CardNumber
        {
            get
            {
                return _CardNumber;
            }
            set
            {
                _CardNumber = value;
            }
        }

        [DataMember]
        public decimal PointAccumulate
        {
            get
            {
                return _PointAccmulate;
            }
            set
            {
                _PointAccmulate = value;
            }
        }
        [DataMember]
        public decimal ConvertedPoint
        {
            get
            {
                return _ConvertPoint;
            }
            set
            {
                _ConvertPoint = value;
            }
        }

        /// <summary>
        /// Stored as given. The class derives none of PointAccumulate, ConvertedPoint and
        /// BalancePoint from the others, so changing one leaves the rest untouched.
        /// </summary>
        [DataMember]
        public decimal BalancePoint
        {
            get
            {
                return _BalancePoint;
            }
            set
            {
                _BalancePoint = value;
            }
        }
        #endregion
    }
}
