/*
 * Carries one body line of a POS voucher: item, modifier or set, quantity, rate and gross, tax and
 * currency data, void state, employee, kitchen and printer details, and batch data. Nested data
 * comes from other types: a BatchData, a list of VBodyScreenPos extras, approved actions and
 * KdsIdDtls entries. Every member is an auto-property with no initializer. When a sender leaves a
 * member out, numbers default to zero, flags to false, and strings and lists to null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VBodyPos
    {
        [DataMember]
        public int iKOTId { get; set; }
        [DataMember]
        public long lTransactionId { get; set; }
        [DataMember]
        public int iItemId { get; set; }
        [DataMember]
        public int iItemType { get; set; }
        [DataMember]
        public int iModifierId { get; set; }
        [DataMember]
        public string sItemName { get; set; }
        [DataMember]
        public int iSetId { get; set; }
        [DataMember]
        public string sSetName { get; set; }
        /// <summary>
        /// dQty is decimal and iSetQty is int, so only dQty can hold fractional quantities.
        /// </summary>
        [DataMember]
        public decimal dQty { get; set; }
        [DataMember]
        public int iSetQty { get; set; }
        [DataMember]
        public int iUnit { get; set; }
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public int iBookId { get; set; }
        [DataMember]
        public int iCodeId { get; set; }
        [DataMember]
        public int iInvTag { get; set; }
        [DataMember]
        public int iFATag { get; set; }
        [DataMember]
        public int iCurrencyId { get; set; }
        [DataMember]
        public decimal dExchangeRate { get; set; }
        /// <summary>
        /// Void state is split over bVoid, iVoidRemarkId and sVoidRemark, so updating one leaves
        /// the others as they were.
        /// </summary>
        [DataMember]
        public bool bVoid { get; set; }
        [DataMember]
        public int iEmployeeId { get; set; }
        [DataMember]
        public string sEmployee { get; set; }
        [DataMember]
        public int iComboId { get; set; }
        [DataMember]
        public decimal dGross { get; set; }
        [DataMember]
        public int iProductType { get; set; }
        [DataMember]
        public int iServePriority { get; set; }
        [DataMember]
        public string sComments { get; set; }
        [DataMember]
        public short nStatus { get; set; }
        [DataMember]
        public int iVoidRemarkId { get; set; }
        [DataMember]
        public string sVoidRemark { get; set; }
        [DataMember]
        public string sCommentsImage { get; set; }
        /// <summary>
        /// A long, unlike the int date and time fields in VHeaderPos, so its scale cannot be
        /// assumed to match theirs.
        /// </summary>
        [DataMember]
        public long iOrderTime { get; set; }
        [DataMember]
        public int iChildCount { get; set; }
        [DataMember]
        public string sSplitVoucherNo { get; set; }
        [DataMember]
        public string sTaxName { get; set; }
        /// <summary>
        /// Declared decimal, so tax values keep exact decimal precision.
        /// </summary>
        [DataMember]
        public decimal fTaxValue { get; set; }
        [DataMember]
        public string sTaxCode { get; set; }
        [DataMember]
        public int iTaxCode { get; set; }
        [DataMember]
        public bool bSuspendUpdateStocks { get; set; }
        [DataMember]
        public BatchData BatchesData { get; set; }
        [DataMember]
        public string sComplimentaryRemarks { get; set; }
        /// <summary>
        /// Line-level extras as VBodyScreenPos column/value pairs, separate from
        /// VHeaderPos.arrExtras, which uses VHeaderExtrasPos.
        /// </summary>
        [DataMember]
        public List<VBodyScreenPos> arrExtras { get; set; }
        [DataMember]
        public List<ActionsApproved> lstActionsApproved { get; set; }
        [DataMember]
        public bool bDisplaykitchen { get; set; }
        [DataMember]
        public int iJurisdiction { get; set; }
        [DataMember]
        public int iPlaceofsupply { get; set; }
        [DataMember]
        public int iVATTaxCode { get; set; }
        [DataMember]
        public string sLineNarration { get; set; }
        [DataMember]
        public int iMemberId { get; set; }
        /// <summary>
        /// Declared string although it is named like the int members, so it is stored and compared
        /// as text.
        /// </summary>
        [DataMember]
        public string iPOSSlNo { get; set; }
        [DataMember]
        public List<KdsIdDtls> KdsDetails { get; set; }
        [DataMember]
        public string PrinterName { get; set; }
        [DataMember]
        public string sPosBarcode { get; set; }
    }
}
