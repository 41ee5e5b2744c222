/*
 * Defines serializable data types that nest into one another. RFPPostingDetails holds arrays of
 * RFPBody and RFPProcessNodeInfo, each RFPProcessNodeInfo holds an array of RFPProcessNode, and
 * each RFPProcessNode holds an array of RFPToolWiseInfo. RFPProductData carries an array of Units,
 * and RPFData wraps its own RFPBody array with a few header values. None of the types have methods
 * or validation. Every property is a [DataMember], so the whole graph serializes by property name,
 * and any array or list missing from the input is left null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace DravaTra.DataStructs
{
    /// <summary>
    /// One element of RFPProcessNodeInfo.arrProcess, holding sequence and id integers, text values,
    /// counters and a nested tool array.
    /// </summary>
    [Serializable, DataContract]
    public class RFPProcessNode
    {
        [DataMember]
        public int iNodeSequence { get; set; }

        [DataMember]
        public int iBodyId { get; set; }

        [DataMember]
        public string sProcesssName { get; set; }

        [DataMember]
        public string sReceivingWarehouse { get; set; }

        [DataMember]
        public string sWorkCenter{ get; set; }

        [DataMember]
        public int iIsQC { get; set; }

        [DataMember]
        public int iQCCount { get; set; }

        [DataMember]
        public int iPRTCount { get; set; }

        /// <summary>
        /// Null when omitted from the input, and each element is itself a reference that may also
        /// be null.
        /// </summary>
        [DataMember]
        public RFPToolWiseInfo[] arrRFPToolWiseInfo { get; set; }

        [DataMember]
        public int iProcessMasterId { get; set; }
    }

    /// <summary>
    /// Pairs an integer id with a decimal amount and serves as the element type of
    /// RFPProcessNode.arrRFPToolWiseInfo.
    /// </summary>
    [Serializable, DataContract]
    public class RFPToolWiseInfo
    {
        [DataMember]
        public int iFixedAssetId { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
    }

    /// <summary>
    /// Groups flags and counters with an ordered process array and two lists of IdNamepair values.
    /// RFPPostingDetails carries an array of these.
    /// </summary>
    [Serializable, DataContract]
    public class RFPProcessNodeInfo          
    {
        [DataMember]
        public bool bPoIssued { get; set; }

        [DataMember]
        public int iLastnode { get; set; }

        [DataMember]
        public RFPProcessNode[] arrProcess { get; set; }

        [DataMember]
        public bool bIntermediateIssued { get; set; }

        [DataMember]
        public bool bBackFlush { get; set; }

        [DataMember]
        public List<IdNamepair> lstExistProcessOutputs { get; set; }

        [DataMember]
        public int iExistsOutput { get; set; }

        [DataMember]
        public List<IdNamepair> lstReceiptCount { get; set; }
    }

    /// <summary>
    /// A large flat record of times, dates, decimal quantities, flags and ids, whose only nested
    /// data is the arrUnits array.
    /// </summary>
    [Serializable, DataContract]
    public class RFPProductData
    {
        /// <summary>
        /// Times and dates here are plain ints, not DateTime, so their encoding is set by whatever
        /// code fills them, and no range check happens on deserialization.
        /// </summary>
        [DataMember]
        public int iStartTime { get; set; }

        [DataMember]
        public int iEndTime { get; set; }

        [DataMember]
        public int iStartDate { get; set; }

        [DataMember]
        public int iEndDate { get; set; }

        [DataMember]
        public decimal dDuration { get; set; }

        [DataMember]
        public decimal dTotalQty { get; set; }

        [DataMember]
        public decimal dAlreadyRecievedQty { get; set; }

        [DataMember]
        public decimal dQtyToRecieve { get; set; }

        [DataMember]
        public decimal dScrapQty { get; set; }

        [DataMember]
        public decimal dPartialReleasedQty { get; set; }

        [DataMember]
        public int iStatus { get; set; }

        [DataMember]
        public bool bNoInvBatch { get; set; }

        [DataMember]
        public int iQCTestId { get; set; }

        [DataMember]
        public int iAllotedTo { get; set; }
                  
        [DataMember]
        public int iQCType { get; set; }
                 
        [DataMember]
        public int iInvTag { get; set; }

        [DataMember]
        public string strBatchNo { get; set; }

        [DataMember]
        public int iParent { get; set; }

        [DataMember]
        public decimal dQCFrequency { get; set; }

        [DataMember]
        public bool bNoRMA { get; set; }

        [DataMember]
        public bool bRMAExists { get; set; }

        [DataMember]
        public bool bQuickQC { get; set; }

        [DataMember]
        public int iStockAccount { get; set; }

        [DataMember]
        public int Formula { get; set; }

        [DataMember]
        public decimal dToolwiseQty { get; set; }


        /// <summary>
        /// Elements are Units records, and the array is null when absent from the input.
        /// </summary>
        [DataMember]
        public Units[] arrUnits { get; set; }

        [DataMember]
        public int iWorkCenter { get; set; }

        [DataMember]
        public int iUnit { get; set; }

        [DataMember]
        public bool bMainProduct { get; set; }

        [DataMember]
        public long iFPONo { get; set; }

        [DataMember]
        public decimal dTolerancePer { get; set; }

        [DataMember]
        public int iCostingType { get; set; }

        [DataMember]
        public string sCostingvalue { get; set; }

        [DataMember]
        public int iCostingOption { get; set; }

        [DataMember]
        public int iOutPutType { get; set; }

        [DataMember]
        public int iBiProductsCount { get; set; }

        [DataMember]
        public decimal dMainOutputQty { get; set; }
    }

    /// <summary>
    /// Pairs an integer unit id and its text with a decimal factor held in Convertion.
    /// </summary>
    [Serializable, DataContract]
    public class Units
    {
        [DataMember]
        public int UnitId { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public decimal Convertion { get; set; }

    }


    /// <summary>
    /// Top-level container holding header values, boolean flags and the nested RFPBody and
    /// RFPProcessNodeInfo arrays. Nothing checks that those arrays are non-null or that their
    /// lengths match.
    /// </summary>
    [Serializable, DataContract]
    public class RFPPostingDetails
    {
        [DataMember]
        public int iShiftId { get; set; }

        [DataMember]
        public int iWorkCenterId { get; set; }

        [DataMember]
        public string sNarration { get; set; }

        [DataMember]
        public FocusTags[] arrFocusHeaderTags { get; set; }

        /// <summary>
        /// An array of lists: the array and each list inside it can independently be null or empty,
        /// so code that indexes it must check both levels.
        /// </summary>
        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags { get; set; }

        [DataMember]
        public int   iUserId { get; set; }

        [DataMember]
        public int iFATag { get; set; }

        [DataMember]
        public int iInvTag { get; set; }

        [DataMember]
        public bool bTrackDocBasedOnOrder { get; set; }

        [DataMember]
        public bool bEnableInvTag { get; set; }

        [DataMember]
        public bool bEnableRMA { get; set; }

        [DataMember]
        public bool bWarehousewiseProduction { get; set; }

        [DataMember]
        public string sProductionOrderNo { get; set; }

        /// <summary>
        /// Despite the integer-style prefix, this is a bool.
        /// </summary>
        [DataMember]
        public bool iIsIssueToProd { get; set; }

        [DataMember]
        public int iPostingVoucherType { get; set; }

        [DataMember]
        public string sVoucherSeries { get; set; }

        [DataMember]
        public RFPBody[] RececiptsFromProductionData { get; set; }

        [DataMember]
        public string sVoucherNo { get; set; }

        [DataMember]
        public int iLoginHandle { get; set; }

        [DataMember]
        public string sWarehouseTagName { get; set; }

        [DataMember]
        public bool bIsIssueReturn { get; set; }

        [DataMember]
        public bool bEnablePostingForCost { get; set; }

        [DataMember]
        public int iStockAccount { get; set; }

        [DataMember]
        public int iWipAccount { get; set; }

        [DataMember]
        public bool bPostIndividualJVForIssueAndReceipt { get; set; }

        [DataMember]
        public bool bPickStockAccountFromProduct { get; set; }

        [DataMember]
        public int iJVIssueVoucher { get; set; }

        /// <summary>
        /// Elements are RFPProcessNodeInfo objects, each with its own RFPProcessNode array, giving
        /// a three-level nesting down to RFPToolWiseInfo.
        /// </summary>
        [DataMember]
        public RFPProcessNodeInfo[] RFPProcessNodeInfo { get; set; }

        [DataMember]
        public bool bEnableBatchExpiry { get; set; }

        [DataMember]
        public bool bPostReceiptWorkCenterwise { get; set; }

        [DataMember]
        public DocFields[] arrDocFields { get; set; }

        /// <summary>
        /// Has the same array-of-lists shape as arrFocusBodyTags, with DocFields elements, so both
        /// levels may be null.
        /// </summary>
        [DataMember]
        public List<DocFields>[] arrDocBodyFields { get; set; }

        [DataMember]
        public int iProcessMasterId { get; set; }

        [DataMember]
        public bool bEnableBin { get; set; }

        /// <summary>
        /// A date held as a plain int; unlike the long dates in WorkCenterInfo, it cannot take a
        /// long value without an explicit cast.
        /// </summary>
        [DataMember]
        public int iVoucherDate { get; set; }
    }

    /// <summary>
    /// A separate wrapper with its own RFPBody array plus integer and text header values. It does
    /// not reference RFPPostingDetails.
    /// </summary>
    [Serializable, DataContract]
    public class RPFData
    {
        [DataMember]
        public RFPBody[] arrRFPBody { get; set; }

        [DataMember]
        public int iShiftId { get; set; }

        [DataMember]
        public int iWorkCenterId { get; set; }

        [DataMember]
        public int iVocucherType { get; set; }

        [DataMember]
        public string sVocuherNo { get; set; }

        [DataMember]
        public string strUser { get; set; }
    }

}
