/*
 * Declares the data shapes passed between layers when production orders are exploded, checked,
 * released and scheduled: stock figures per product, exploded product rows, order and resource
 * rows, release-grid rows and three views of schedule timing. None of the types has behaviour.
 * Each is a set of auto-properties (one public field) that other code fills and reads, and no
 * member derives its value from another. Types marked [DataContract] serialize only their
 * [DataMember] members, under their C# names, so renaming a property changes the wire contract.
 * Types without [DataContract] fall back to DataContractSerializer's plain-type rules, where every
 * public read/write member is written and the [DataMember] marks are not consulted.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// With both attributes present, DataContractSerializer follows the [DataContract] rules and
    /// [Serializable] serves other serializers. Members without an explicit Order are written
    /// alphabetically, not in declaration order.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExplodedProductStocksWhilerelese
    {
        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public int iUnit { get; set; }

        [DataMember]
        public decimal dStocksQuantity { get; set; }

        [DataMember]
        public int iProductType { get; set; }

        /// <summary>
        /// Nothing here ties dCurrentAvailable to dStocksQuantity and this reserved amount, so the
        /// three values only agree if the code that fills them makes them agree.
        /// </summary>
        [DataMember]
        public decimal dReservedForReleasedandWIP { get; set; }

        [DataMember]
        public decimal dCurrentAvailable { get; set; }

    }

    /// <summary>
    /// No [DataContract] here, so DataContractSerializer writes every public read/write property
    /// and ignores the [DataMember] marks.
    /// </summary>
    public class GetIssueItemsByProductionOrder
    {
        [DataMember]
        public decimal fQuantity { get; set; }

        [DataMember]
        public int iProduct { get; set; }



    }

    /// <summary>
    /// ParentProductId, iParentId, iAlternateOf, iChild and IsParent are plain ints with no object
    /// references. Any parent, child or alternate relation among rows can therefore only be
    /// expressed by matching these values across a list of these objects.
    /// </summary>
    public class ReleaseExplodeByvarientId
    {
        [DataMember]
        public int iInputProductId { get; set; }

        [DataMember]
        public int inputVarientId { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public string sReplenishmentType { get; set; }


        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public decimal dQty { get; set; }

        [DataMember]
        public int ParentProductId { get; set; }

        [DataMember]
        public int iAlternateOf { get; set; }

        /// <summary>
        /// IsParent is an int rather than a bool, so values other than 0 and 1 can be held.
        /// bBIProduct in the same class is a bool.
        /// </summary>
        [DataMember]
        public int IsParent { get; set; }

        [DataMember]
        public string sProductType { get; set; }

        [DataMember]
        public int iVariantId { get; set; }

        [DataMember]
        public string sProductionType { get; set; }

        [DataMember]
        public int iParentId { get; set; }

        [DataMember]
        public int iChild { get; set; }

        [DataMember]
        public int iProcureType { get; set; }

        [DataMember]
        public int iLevel { get; set; }

        [DataMember]
        public int iUnit { get; set; }

        [DataMember]
        public int iBomBodyId { get; set; }

        [DataMember]
        public bool bBIProduct { get; set; }

        [DataMember]
        public int iRowIndex { get; set; }

        [DataMember]
        public int iInvTagValue { get; set; }

    }

    /// <summary>
    /// iProductionOrderId is Int64 while the product and variant ids are int. Copying the order id
    /// into an int needs an explicit cast, which can overflow.
    /// </summary>
    public class ProductionOrdersToValidateAndRelease
    {
        [DataMember]
        public Int64 iProductionOrderId { get; set; }

        [DataMember]
        public int iVaraintId { get; set; }

        [DataMember]
        public decimal dPOQuantity { get; set; }

        [DataMember]
        public int iOrderSatus { get; set; }

        [DataMember]
        public int iProductId { get; set; }


    }

    /// <summary>
    /// Ids and their display names travel together, so nothing keeps sWorkCenterName,
    /// sWorkCenterCode or sProcessName consistent with iWorkCenterId or iProcessId after either
    /// side changes.
    /// </summary>
    public class ProcessResources
    {
        [DataMember]
        public Int64 iProductionOrderId { get; set; }

        [DataMember]
        public int iWorkCenterId { get; set; }

        [DataMember]
        public int iProcessId { get; set; }

        [DataMember]
        public int iSkillSet { get; set; }

        [DataMember]
        public int iNoOfEmployees { get; set; }

        [DataMember]
        public string sProductionOrderNO { get; set; }

        [DataMember]
        public string sWorkCenterName { get; set; }
        
        [DataMember]
        public string sWorkCenterCode { get; set; }

        [DataMember]
        public string sProcessName { get; set; }
        
    }

    //Release Scheduling Data..
    #region
    [Serializable]
    [DataContract]
    public class ProdOrderDataRRS
    {
        /// <summary>
        /// The row carries its own selection flag, so a selection made on one side is serialized
        /// along with the row data.
        /// </summary>
        [DataMember]
        public bool bSelect { get; set; }

        [DataMember]
        public Int64 iProdOrderId { get; set; }

        [DataMember]
        public string sProdOrderNo { get; set; }

        [DataMember]
        public int iParentId { get; set; }

        [DataMember]
        public decimal fQuantity { get; set; }

        /// <summary>
        /// Start, end and order dates and CanIssueOn are ints, unlike the DateTime members of
        /// MRPScheduleReportData. This class does no conversion, so producer and consumer must
        /// agree on the encoding.
        /// </summary>
        [DataMember]
        public int iStartDate { get; set; }

        [DataMember]
        public int iEndDate { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public int iOrderDate { get; set; }

        [DataMember]
        public decimal fReceivedQuantity { get; set; }

        [DataMember]
        public bool bGroup { get; set; }

        [DataMember]
        public int CanIssueOn { get; set; }

    }


    [Serializable]
    [DataContract]
    public class RawMaterailDataRRS
    {
        [DataMember]
        public bool bSelect { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public int iUnits { get; set; }

        /// <summary>
        /// Actual, adjusted, issued, remaining and to-release quantities are independent decimals.
        /// No property computes one from the others.
        /// </summary>
        [DataMember]
        public decimal fActualQuantity { get; set; }

        [DataMember]
        public decimal fAdjAgainstStock { get; set; }

        [DataMember]
        public decimal fAdjAgainstPurchaseOrders { get; set; }

        [DataMember]
        public decimal fAdjAgainstDepReq { get; set; }

        [DataMember]
        public decimal fIssuedQuantity { get; set; }

        [DataMember]
        public decimal fRemainingQuantity { get; set; }

        [DataMember]
        public decimal fQuantityToRelease { get; set; }

        /// <summary>
        /// A row keeps two Int64 order ids, iMainProdOrderId and iProdOrderId, so one material row
        /// can refer to two different orders.
        /// </summary>
        [DataMember]
        public Int64 iMainProdOrderId { get; set; }

        [DataMember]
        public int iPDRId { get; set; }

        [DataMember]
        public Int64 iProdOrderId { get; set; }
    }
    #endregion

    //Released Materials - Scheduling Report
    #region
    [Serializable]
    [DataContract]
    public class MRPScheduleReportData
    {
        /// <summary>
        /// Holds the same order, product, work centre and quantity data as ScheduleCalData, but
        /// with DateTime times where ScheduleCalData uses long.
        /// </summary>
        [DataMember]
        public string sProductionOrderNo { get; set; }

        [DataMember]
        public Int64 iProductionOrderId { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public int iWorkCenter { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        /// <summary>
        /// A DateTime that is never set stays DateTime.MinValue, and consumers cannot tell it from
        /// a real value without a separate check.
        /// </summary>
        [DataMember]
        public DateTime dtStartDateTime { get; set; }

        [DataMember]
        public DateTime dtEndDateTime { get; set; }

        [DataMember]
        public string sWorkCenterName { get; set; }
    }
    #endregion


    //Galatt Chart
    #region

    [Serializable]
    [DataContract]
    public class SchedulingReport
    {
        /// <summary>
        /// ID, ParentID and lvl are ints, so any hierarchy among report rows is built by matching
        /// ID against ParentID across the result array.
        /// </summary>
        [DataMember]
        public string ProductionOrderNo { get; set; }

        [DataMember]
        public int WorkCenter { get; set; }

        [DataMember]
        public string WorkCenterName { get; set; }

        [DataMember]
        public int iNode { get; set; }

        [DataMember]
        public DateTime StartDateTime { get; set; }

        [DataMember]
        public DateTime EndDateTime { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public int ScheduleId { get; set; }

        [DataMember]
        public int MainProdId { get; set; }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int ParentID { get; set; }

        [DataMember]
        public int lvl { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Duration is text, so it is not computed from StartDateTime and EndDateTime here and need
        /// not match them.
        /// </summary>
        [DataMember]
        public string Duration { get; set; }

        /// <summary>
        /// arrTimeData is a public field, not a property. [DataMember] applies to fields as well,
        /// so it is serialized, and it stays null unless assigned.
        /// </summary>
        [DataMember]
        public TimeData[] arrTimeData;
    }
    #endregion

    //ScheduleCalendarData
    #region


    [Serializable]
    [DataContract]
    public class ScheduleCalData
    {
        /// <summary>
        /// Adds process and calendar id and name to the MRPScheduleReportData columns and holds
        /// start and end as long values.
        /// </summary>
        [DataMember]
        public string sProductionOrderNo { get; set; }

        [DataMember]
        public Int64 iProductionOrderId { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public int iWorkCenter { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        [DataMember]
        public long iStartDateTime { get; set; }

        [DataMember]
        public long iEndDateTime { get; set; }

        [DataMember]
        public string sWorkCenterName { get; set; }

        [DataMember]
        public string sProcessName { get; set; }

        [DataMember]
        public int iCalId { get; set; }

        [DataMember]
        public string sCalName { get; set; }
    }

   

    #endregion
    

    #region

    [Serializable]
    [DataContract]
    public class ProductionOrderData
    {
        [DataMember]
        public Int64 iProductionOrderID { get; set; }

        [DataMember]
        public string sProdOrderNo { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public decimal fQuantity { get; set; }

        [DataMember]
        public string sProductionType { get; set; }

        [DataMember]
        public string sMRPController { get; set; }

        /// <summary>
        /// bTrial and bMainProducts are bytes, so values beyond 0 and 1 can be held.
        /// </summary>
        [DataMember]
        public byte bTrial { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }

        [DataMember]
        public string sRoutingCode { get; set; }

        [DataMember]
        public Int64 iScheduleId { get; set; }

        [DataMember]
        public byte bMainProducts { get; set; }

        [DataMember]
        public string sOrderStatus { get; set; }

        /// <summary>
        /// iReleasedQty is an int while fQuantity is decimal. Assigning a decimal quantity to it
        /// needs an explicit cast, which drops the fraction.
        /// </summary>
        [DataMember]
        public int iReleasedQty { get; set; }
        
        [DataMember]
        public string sBOMDescription { get; set; }

    }

    #endregion
}
