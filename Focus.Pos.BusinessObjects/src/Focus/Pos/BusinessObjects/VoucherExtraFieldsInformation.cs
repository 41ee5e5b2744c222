/*
 * Gathers voucher lookup values in one data contract: a voucher type and number, several Get
 * flags, and members for an abbreviation, header and body field lists, a net amount, a VoucherData
 * array and PosInventory batch parameters. The class only stores values: no member reads a flag or
 * fills another member, so whatever links GetNetAmt to NetAmt or GetBatchParams to BatchParams
 * lies outside this type. Reference members, meaning the lists, the array, the strings and
 * BatchParams, start null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VoucherExtraFieldsInformation
    {
        #region variables
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _VoucherType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Abbrevation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IdNamePairPos> _VoucherHeaderFields;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IdNamePairPos> _VoucherBodyFields;
        /// <summary>
        /// Each Get flag, including the auto-property GetBatchParams, is false on a new instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _getHeaderExtraFields;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _getAbbrevation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _getBodyExtraFields;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _fieldId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _fieldName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _uniqueId;
        /// <summary>
        /// VoucherNumber and PosSalesVoucherNumber are independent strings; setting one leaves the
        /// other unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _VoucherNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private VoucherData[] _VoucherInfo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _GetNetAmt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _NetAmt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _PreOrderVoucherType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _PosSalesVoucherNumber;
        #endregion

        #region Properties definition
        [DataMember]
        public int VoucherType
        {
            get { return _VoucherType; }
            set { _VoucherType = value; }
        }

        [DataMember]
        public string Abbrevation
        {
            get { return _Abbrevation; }
            set { _Abbrevation = value; }
        }

        /// <summary>
        /// The lists are handed out by reference, so a caller that changes the returned list
        /// changes this object's contents.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> VoucherHeaderFields
        {
            get { return _VoucherHeaderFields; }
            set { _VoucherHeaderFields = value; }
        }

        [DataMember]
        public List<IdNamePairPos> VoucherBodyFields
        {
            get { return _VoucherBodyFields; }
            set { _VoucherBodyFields = value; }
        }

        [DataMember]
        public bool GetHeaderExtraFields
        {
            get { return _getHeaderExtraFields; }
            set { _getHeaderExtraFields = value; }
        }

        [DataMember]
        public bool GetAbbrevation
        {
            get { return _getAbbrevation; }
            set { _getAbbrevation = value; }
        }

        [DataMember]
        public bool GetBatchParams { get; set; }

        [DataMember]
        public bool GetBodyExtraFields
        {
            get { return _getBodyExtraFields; }
            set { _getBodyExtraFields = value; }
        }
        [DataMember]
        public int FieldId
        {
            get { return _fieldId; }
            set { _fieldId = value; }
        }

        [DataMember]
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        [DataMember]
        public int UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        [DataMember]
        public string VoucherNumber
        {
            get { return _VoucherNumber; }
            set { _VoucherNumber = value; }
        }

        /// <summary>
        /// VoucherInfo is an array, so its length is fixed once assigned, and a null array and an
        /// empty one are different states to readers.
        /// </summary>
        [DataMember]
        public VoucherData[] VoucherInfo
        {
            get { return _VoucherInfo; }
            set { _VoucherInfo = value; }
        }
        [DataMember]
        public bool GetNetAmt
        {
            get { return _GetNetAmt; }
            set { _GetNetAmt = value; }
        }
        /// <summary>
        /// NetAmt is zero by default, so a zero cannot show whether a value was set; GetNetAmt is a
        /// separate member.
        /// </summary>
        [DataMember]
        public decimal NetAmt
        {
            get { return _NetAmt; }
            set { _NetAmt = value; }
        }

        /// <summary>
        /// PreOrderVoucherType and CrNoteVoucherType are further int type values stored next to
        /// VoucherType, with no check between them.
        /// </summary>
        [DataMember]
        public int PreOrderVoucherType
        {
            get { return _PreOrderVoucherType; }
            set { _PreOrderVoucherType = value; }
        }

        [DataMember]
        public string PosSalesVoucherNumber
        {
            get { return _PosSalesVoucherNumber; }
            set { _PosSalesVoucherNumber = value; }
        }

        [DataMember]
        public long PosSalesTransactionId { get; set; }

        /// <summary>
        /// The nullable bool gives three states, null when unset, true or false, and serialization
        /// keeps null distinct from false.
        /// </summary>
        [DataMember]
        public bool? CreatePos_GVValuesView { get; set; }

        /// <summary>
        /// BatchParams holds a PosInventory, whose members are data-contract values too, so it
        /// serializes as a nested object when not null.
        /// </summary>
        [DataMember]
        public PosInventory BatchParams { get; set; }

        [DataMember]
        public int CrNoteVoucherType { get; set; }

        /// <summary>
        /// IsFromPreviousYear and PreviousYearId are stored separately; nothing here requires a
        /// nonzero year id when the flag is true.
        /// </summary>
        [DataMember]
        public bool IsFromPreviousYear { get; set; }

        [DataMember]
        public int PreviousYearId { get; set; }

        [DataMember]
        public int CustomerId { get; set; }
        #endregion
    }
}
