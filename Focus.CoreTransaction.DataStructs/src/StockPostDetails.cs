/*
 * Carries the options of one stock posting request as a data contract; every property is a
 * DataMember and crosses by name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;



namespace Focus.CoreTransaction.DataStructs
{ 
    [Serializable]
    [DataContract]
    public class StockPostDetails
    {
        [DataMember] public bool isFocusVoucher { get; set; }
        [DataMember] public BatchBinType iBatchBinType { get; set; }
        [DataMember] public int VoucherId { get; set; }
        [DataMember] public int UserId { get; set; }
        /// <summary>
        /// StockReconcileType and iBatchBinType travel as enum values, so ReconcileType.Voucher and
        /// FocusVoucher, or BatchBinType.BatchAndBin and BatchBin, arrive as the same value.
        /// </summary>
        [DataMember] public ReconcileType StockReconcileType { get; set; }
        [DataMember] public bool IsPhysicalStockPosting { get; set; }
        [DataMember] public int FATagId { get; set; }
        [DataMember] public int LanguageId { get; set; }
        /// <summary>
        /// PostingDate and AsonDate are ints rather than DateTime, so callers pass dates in a
        /// numeric form.
        /// </summary>
        [DataMember] public int PostingDate { get; set; }
        [DataMember] public bool IsPostAll { get; set; }
        [DataMember] public int AsonDate { get; set; }
        [DataMember] public string FilterQuery { get; set; }
        /// <summary>
        /// The list starts as null; nothing in this class creates it.
        /// </summary>
        [DataMember] public List<string> RemovedListFromConvertAll { get; set; }
        [DataMember] public bool ShowZeroStock { get; set; }
        [DataMember] public string DateFilter { get; set; }
        /// <summary>
        /// IsShortageVchr and IsExcessVchr are separate flags; this class does not keep them
        /// exclusive.
        /// </summary>
        [DataMember] public bool IsShortageVchr { get; set; }
        [DataMember] public bool IsExcessVchr { get; set; }
    }
}
