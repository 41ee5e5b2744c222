/*
 * Plain data-contract classes carry production, scheduling and routing data between parts of the
 * program, and none of them has any logic. Most classes are marked both [Serializable] and
 * [DataContract], and every property carries [DataMember]. DataContractSerializer therefore writes
 * each auto-property under its own name, while field-based serializers write its backing field.
 * JobCardPrint bundles production header, work-center, schedule, issue and output rows into one
 * object. RoutingHeader nests BOM products, nodes, paths and restrictions, and each node in turn
 * holds its own arrays of child rows. Nothing here validates values or links rows by id, so
 * whoever fills these objects must keep ids and related values matched.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// A row of production-order process data, used by JobCardPrint for both arrWorkCenterData and
    /// arrSchedulesData. Because the class has [DataContract], only members marked [DataMember] are
    /// written, so a new property left unmarked is dropped whenever the object is serialized.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WorkCenterData
    {
        [DataMember]
        public Int64 iProdOrderId { get; set; }
        [DataMember]
        public int iNodeNo { get; set; }
        [DataMember]
        public string sProcessName { get; set; }
        [DataMember]
        public int iWorkCenterId { get; set; }
        /// <summary>
        /// Despite the i prefix, start and end are strings, so their format is whatever the
        /// producer writes. iDuration beside them is a 64-bit integer, and nothing here derives it
        /// from these two.
        /// </summary>
        [DataMember]
        public string iStartDate { get; set; }
        [DataMember]
        public string iEndDate { get; set; }
        [DataMember]
        public long iDuration { get; set; }
        [DataMember]
        public string sProdOrderNo { get; set; }
        [DataMember]
        public string sProductionCode { get; set; }
        [DataMember]
        public string sCapacityName { get; set; }
    }
    /// <summary>
    /// Quantity row for a product at a node of a production order. JobCardPrint uses this same
    /// shape for both arrIssuesData and arrOutputData, so the array a row sits in tells which list
    /// it belongs to.
    /// </summary>
    [Serializable]
    [DataContract]
    public class IssuesData
    {
        [DataMember]
        public Int64 iProdOrderId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string sUnitName { get; set; }
        /// <summary>
        /// Held as decimal, so base-ten quantities such as 2.35 are stored exactly rather than
        /// approximated.
        /// </summary>
        [DataMember]
        public decimal fQuantity { get; set; }
        [DataMember]
        public int iNodeNo { get; set; }
        [DataMember]
        public string sOutputType { get; set; }
    }
    /// <summary>
    /// Header values for a job card, carried in JobCardPrint.objProductionDatas. Its start, end and
    /// due dates are 64-bit integers, while WorkCenterData keeps start and end as strings, so any
    /// conversion between them is left to the code that fills both. The class carries [DataMember]
    /// marks but no [DataContract] or [Serializable] attribute of its own.
    /// </summary>
    public class ProductionData
    {
        [DataMember]
        public string sProdOrderNo { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        [DataMember]
        public Int64 iStartDate { get; set; }
        [DataMember]
        public Int64 iEndDate { get; set; }
        [DataMember]
        public Int64 iDueDate { get; set; }
    }
    /// <summary>
    /// Aggregate passed as one unit for a job card. Every array property is null until assigned, so
    /// a reader may see null rather than an empty array when a list was never set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class JobCardPrint
    {
        [DataMember]
        public ProductionData objProductionDatas { get; set; }
        [DataMember]
        public ProductionOrderData[] arrProductionOrderData { get; set; }//arrProductionOrderData[0] is the parent data
        [DataMember]
        public ProductionOrderData[] arrBiProductsData { get; set; }
        /// <summary>
        /// Work-center rows and schedule rows share the WorkCenterData type, so fields such as
        /// iStartDate and iDuration describe entries in both lists.
        /// </summary>
        [DataMember]
        public WorkCenterData[] arrWorkCenterData { get; set; }
        [DataMember]
        public WorkCenterData[] arrSchedulesData { get; set; }
        [DataMember]
        public IssuesData[] arrIssuesData { get; set; }
        [DataMember]
        public IssuesData[] arrOutputData { get; set; }
    }

    /// <summary>
    /// One bucket of a status breakdown: a status id, a count and a decimal share. Nothing here
    /// ties dPercentage to iCount, so the producer must compute and set both.
    /// </summary>
    [Serializable]
    [DataContract]
    public class POStatusPair
    {
        [DataMember]
        public int iStatusId { get; set; }
        [DataMember]
        public int iCount { get; set; }
        [DataMember]
        public decimal dPercentage { get; set; }
    }

    /// <summary>
    /// Reschedule row for a production order. Each schedule time appears in several forms: integers
    /// (DueDate as int, ScheduleStartDate and ScheduleEndDate as Int64), DateTime Display and Old
    /// properties, and the strings sScheduleStartDate and sScheduleEndDate. All are independent
    /// auto-properties, so changing one leaves the others as they were, and the filler must keep
    /// them consistent.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Reschedule
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int MainProductionId { get; set; }
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public string ProductionOrderNo { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        /// <summary>
        /// DueDate is a 32-bit int while the schedule start and end are Int64, so a value that fits
        /// those may not fit here.
        /// </summary>
        [DataMember]
        public int DueDate { get; set; }
        [DataMember]
        public Int64 ScheduleStartDate { get; set; }
        [DataMember]
        public Int64 ScheduleEndDate { get; set; }
        [DataMember]
        public DateTime DisplayDueDate { get; set; }
        [DataMember]
        public DateTime DisplayScheduleStartDate { get; set; }
        [DataMember]
        public DateTime DisplayScheduleEndDate { get; set; }
        [DataMember]
        public int RouteID { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public decimal QtyProduced { get; set; }
        /// <summary>
        /// bOutSource and iVendorId, like the breakdown flags below, are separate stored values
        /// that default to false and 0 when a producer leaves them unset.
        /// </summary>
        [DataMember]
        public bool bOutSource { get; set; }
        [DataMember]
        public int iVendorId { get; set; }
        [DataMember]
        public Int64 iScheduleId { get; set; }
        /// <summary>
        /// [DataMember] gives no Name anywhere in this file, so each property name, spelling
        /// included, is its serialized name, and renaming any of them changes the contract the
        /// other side sees.
        /// </summary>
        [DataMember]
        public int iVaraintId { get; set; }
        /// <summary>
        /// RemainingQuantity is a separate stored value; nothing here derives it from Quantity and
        /// QtyProduced.
        /// </summary>
        [DataMember]
        public decimal RemainingQuantity { get; set; }
        [DataMember]
        public bool bMachBrkDown { get; set; }
        [DataMember]
        public int ParentRoutingId { get; set; }
        [DataMember]
        public DateTime OldDueDate { get; set; }
        [DataMember]
        public DateTime OldScheduleStartDate { get; set; }
        [DataMember]
        public DateTime OldScheduleEndDate { get; set; }
        [DataMember]
        public bool bMachBrkInHierarchy { get; set; }
        [DataMember]
        public bool bRescheduled { get; set; }
        [DataMember]
        public bool bScheduleExeceed { get; set; }
        [DataMember]
        public string sRemarks { get; set; }
        [DataMember]
        public string sScheduleStartDate { get; set; }
        [DataMember]
        public string sScheduleEndDate { get; set; }

    }

    public class ResourceAlertsData
    {
    }

    public class RoutingStructs
    {
    }
    /// <summary>
    /// List row summarising a routing together with its BOM, variant and product names and codes.
    /// iTotalRecords and iRoutingCount are carried on each row rather than on a wrapper, so with
    /// zero rows there is no place for these counts to arrive.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingLanding
    {
        [DataMember]
        public int iRoutingId { get; set; }
        [DataMember]
        public string sRoutingCode { get; set; }
        [DataMember]
        public string sDesc { get; set; }
        [DataMember]
        public int iBomId { get; set; }
        [DataMember]
        public string sBomName { get; set; }
        [DataMember]
        public string sBOMCode { get; set; }
        [DataMember]
        public int iVariantId { get; set; }
        [DataMember]
        public string svariantName { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public bool bSetAsDefault { get; set; }
        [DataMember]
        public int iVersion { get; set; }
        /// <summary>
        /// iValidFrom and iValidTo are plain ints; how they encode a date is decided by whoever
        /// fills them.
        /// </summary>
        [DataMember]
        public int iValidFrom { get; set; }
        [DataMember]
        public int iValidTo { get; set; }
        [DataMember]
        public int iTotalRecords { get; set; }
        [DataMember]
        public string sChangeDesc { get; set; }
        [DataMember]
        public int iRoutingCount { get; set; }
    }
    /// <summary>
    /// Full routing definition: header values, child arrays for BOM products, nodes, paths and
    /// restrictions, and an optional attached document. The arrays are null by default, so a header
    /// built without them serializes with no children.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingHeader
    {
        [DataMember]
        public int iRoutingId { get; set; }
        [DataMember]
        public string sCode { get; set; }
        [DataMember]
        public string sDesc { get; set; }
        [DataMember]
        public int iBomId { get; set; }
        [DataMember]
        public bool bSetAsDefault { get; set; }
        [DataMember]
        public decimal dFromLotSize { get; set; }
        [DataMember]
        public decimal dToLotSize { get; set; }
        [DataMember]
        public int iValidFrom { get; set; }
        [DataMember]
        public int iValidTo { get; set; }
        [DataMember]
        public int iChange { get; set; }
        [DataMember]
        public int iChangeNo { get; set; }
        [DataMember]
        public string sChangeDesc { get; set; }
        [DataMember]
        public int iAuditId { get; set; }
        [DataMember]
        public int iActive { get; set; }
        [DataMember]
        public decimal dSize { get; set; }
        [DataMember]
        public decimal dQtyPlan { get; set; }
        [DataMember]
        public int iVersion { get; set; }
        /// <summary>
        /// bMRP is an int, not a bool, so values other than 0 and 1 can arrive here; iActive,
        /// iChange and iUsed are ints as well.
        /// </summary>
        [DataMember]
        public int bMRP { get; set; }
        [DataMember]
        public int iUsed { get; set; }
        [DataMember]
        public BomProduct[] arrBomProduct { get; set; }
        [DataMember]
        public RoutingNodes[] arrRoutingNodes { get; set; }
        [DataMember]
        public RoutingPath[] arrRoutingPath { get; set; }
        [DataMember]
        public RoutingRestrictions[] arrRoutingRestrictions { get; set; }
        /// <summary>
        /// Document holds raw bytes sent inline with the header, with sDocumentName and
        /// sDocumentNoBinary beside it as separate strings. A large attachment therefore enlarges
        /// every message that carries this header.
        /// </summary>
        [DataMember]
        public byte[] Document { get; set; }
        [DataMember]
        public string sDocumentName { get; set; }
        [DataMember]
        public string sDocumentNoBinary { get; set; }
    }
    /// <summary>
    /// Product line of the BOM attached to a routing. bBomAlreadyUsedInRouting and
    /// bRoutingWithMainOutputAlreadyExists are plain values set by the producer, not checks
    /// performed here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BomProduct
    {
        [DataMember]
        public bool bBomAlreadyUsedInRouting { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        /// <summary>
        /// dQuantity and dTrailQuantity are separate decimals; neither is derived from the other in
        /// this class.
        /// </summary>
        [DataMember]
        public decimal dTrailQuantity { get; set; }
        [DataMember]
        public int iInput { get; set; }
        [DataMember]
        public bool bMainProduct { get; set; }
        [DataMember]
        public bool bRoutingWithMainOutputAlreadyExists { get; set; }
        [DataMember]
        public int  iAlternateOf { get; set; }
    }
    /// <summary>
    /// One node of a routing. dStdVal0 to dStdVal6 and iUnit0 to iUnit6 are laid out as seven value
    /// and unit pairs with matching index suffixes. GroupWorkCenter repeats the seven values but
    /// without unit fields.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingNodes
    {
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public int iHeaderId { get; set; }
        [DataMember]
        public string sDescription { get; set; }
        [DataMember]
        public string sProcessName { get; set; }
        [DataMember]
        public decimal dStdVal0 { get; set; }
        [DataMember]
        public int iUnit0 { get; set; }
        [DataMember]
        public decimal dStdVal1 { get; set; }
        [DataMember]
        public int iUnit1 { get; set; }
        [DataMember]
        public decimal dStdVal2 { get; set; }
        [DataMember]
        public int iUnit2 { get; set; }
        [DataMember]
        public decimal dStdVal3 { get; set; }
        [DataMember]
        public int iUnit3 { get; set; }
        [DataMember]
        public decimal dStdVal4 { get; set; }
        [DataMember]
        public int iUnit4 { get; set; }
        [DataMember]
        public decimal dStdVal5 { get; set; }
        [DataMember]
        public int iUnit5 { get; set; }
        [DataMember]
        public decimal dStdVal6 { get; set; }
        [DataMember]
        public int iUnit6 { get; set; }
        [DataMember]
        public decimal dBaseQty { get; set; }
        [DataMember]
        public int iBaseQtyUnit { get; set; }
        [DataMember]
        public int iWorkCenterId { get; set; }
        [DataMember]
        public decimal dScrapPer { get; set; }
        [DataMember]
        public int iXPos { get; set; }
        [DataMember]
        public int iYPos { get; set; }
        [DataMember]
        public int iNodeSeq { get; set; }
        [DataMember]
        public int iStartNext { get; set; }
        [DataMember]
        public int iTimeUnit { get; set; }
        [DataMember]
        public decimal dTimeLimit { get; set; }
        [DataMember]
        public bool bDoNotSchedule { get; set; }
        [DataMember]
        public string sWorkCenter { get; set; }
        /// <summary>
        /// Each node owns its own child arrays, which default to null when unset. The child row
        /// types carry an iBodyId field with the same name as this node's, and nothing in these
        /// classes enforces that the two match.
        /// </summary>
        [DataMember]
        public RoutingPRT[] arrRoutingPRT { get; set; }
        [DataMember]
        public RoutingBOMProduct[] arrRoutingBOMProduct { get; set; }
        [DataMember]
        public RoutingOutput[] arrRoutingOutput { get; set; }
        [DataMember]
        public RoutingQC[] arrRoutingQC { get; set; }
        [DataMember]
        public decimal dMinQty { get; set; }
        [DataMember]
        public GroupWorkCenter[] arrGroupWorkCenter { get; set; }
        [DataMember]
        public int iMultiplesOf { get; set; }
        [DataMember]
        public string sFormula { get; set; }
        /// <summary>
        /// Like RoutingHeader, a node can carry document bytes inline, so a header with many nodes
        /// can repeat attachments many times in one message.
        /// </summary>
        [DataMember]
        public byte[] Document { get; set; }
        [DataMember]
        public string sDocumentName { get; set; }
        [DataMember]
        public string sDocumentNoBinary { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        /// <summary>
        /// arrSkillDef and ProcessTypeFilter use types declared outside this file; the object
        /// serializes only if those types are themselves serializable by the same serializer.
        /// </summary>
        [DataMember]
        public AllocateSkillsAndEmployees[] arrSkillDef {get;set;}
        [DataMember]
        public ProcessType ProcessTypeFilter { get; set; }
        /// <summary>
        /// MinCapacity and MaxCapacity also appear on GroupWorkCenter, so a node and each of its
        /// grouped work centers hold separate limits.
        /// </summary>
        [DataMember]
        public decimal MinCapacity { get; set; }
        [DataMember]
        public decimal MaxCapacity { get; set; }
    }
    /// <summary>
    /// Row linking an iFrom value to an iTo value under header iHeaderId, with a decimal dQtyAfter
    /// kept on the link. Nothing here rejects duplicate pairs or a row whose two ends are equal.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingPath
    {
        [DataMember]
        public decimal dQtyAfter { get; set; }
        [DataMember]
        public int iFrom { get; set; }
        [DataMember]
        public int iTo { get; set; }
        [DataMember]
        public int iHeaderId { get; set; }
        [DataMember]
        public int Id { get; set; }
    }
    /// <summary>
    /// Restriction of kind iType on iNodeNumber within header iHeaderId. iType is a bare int, so
    /// the meaning of each value lives in the code that reads it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingRestrictions
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int iType { get; set; }
        [DataMember]
        public int iHeaderId { get; set; }
        [DataMember]
        public int iNodeNumber { get; set; }
    }
    /// <summary>
    /// Row tied to a node through iBodyId. iPRT, iPRTType, iPRTConsumable and iPRTTools are
    /// independent ints, and sValue is free text.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingPRT
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int iPRT { get; set; }
        [DataMember]
        public int iPRTType { get; set; }
        [DataMember]
        public int iPRTConsumable { get; set; }
        [DataMember]
        public int iPRTTools { get; set; }
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public string sValue { get; set; }
    }
    /// <summary>
    /// Per-node material row. Planned, remaining, total and actual forms of the quantity and trail
    /// quantity sit side by side as independent decimals, and none is computed from another here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingBOMProduct
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public bool bSelect { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public decimal dTrailQuantity { get; set; }
        [DataMember]
        public decimal dRemainingQty { get; set; }
        [DataMember]
        public decimal dRemainingTrailQty { get; set; }
        [DataMember]
        public decimal dTotalTrailQty { get; set; }
        [DataMember]
        public decimal dTotalQty { get; set; }
        [DataMember]
        public int iBodyId { get; set; }
        /// <summary>
        /// bRoundOffToNextNumber is only a stored flag; no rounding happens in this class.
        /// </summary>
        [DataMember]
        public bool bRoundOffToNextNumber { get; set; }
        [DataMember]
        public int iScrapType { get; set; }
        [DataMember]
        public bool bMainProduct { get; set; }
        [DataMember]
        public decimal dActQuantity { get; set; }
        [DataMember]
        public decimal dActRemQuantity { get; set; }
        [DataMember]
        public decimal dActTrailQuantity { get; set; }
        [DataMember]
        public decimal dActRemTrailQuantity { get; set; }
        [DataMember]
        public int iAlternateOf { get; set; }
        [DataMember]
        public bool bDontUse { get; set; }
    }

    /// <summary>
    /// Output row for a node. iType, iCostingType and iCostingOption are bare ints whose values are
    /// interpreted by the code that reads them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingOutput
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public decimal dTrailQuantity { get; set; }
        [DataMember]
        public int iType { get; set; }
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public bool bInventory { get; set; }
        [DataMember]
        public int iCostingType { get; set; }
        [DataMember]
        public string sValue { get; set; }
        [DataMember]
        public bool bUpdateProductionQty { get; set; }
        /// <summary>
        /// The totals are stored next to dQuantity and dTrailQuantity rather than computed from
        /// them.
        /// </summary>
        [DataMember]
        public decimal dTotalQuantity { get; set; }
        [DataMember]
        public decimal dTotalTrailQuantity { get; set; }
        [DataMember]
        public bool bMainProduct { get; set; }

        [DataMember]
        public int iCostingOption { get; set; }
    }
    /// <summary>
    /// Quality-check row for a node, tied to it through iBodyId; every other member is also a plain
    /// int.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingQC
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public int iType { get; set; }
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public int iTestQC { get; set; }
        [DataMember]
        public int iAllottedTo { get; set; }
        [DataMember]
        public int iTestFrequency { get; set; }
    }
    /// <summary>
    /// One work center in a node's arrGroupWorkCenter. It holds seven dStdVal values and seven
    /// dStdDefVal values with matching suffixes, and no unit fields of its own.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GroupWorkCenter
    {
        [DataMember]
        public int iWorkCenterId { get; set; }
        [DataMember]
        public string sWorkCenter { get; set; }
        [DataMember]
        public decimal dBaseQuantity { get; set; }
        [DataMember]
        public decimal dMinQuantity { get; set; }
        [DataMember]
        public decimal dStdVal0 { get; set; }
        [DataMember]
        public decimal dStdVal1 { get; set; }
        [DataMember]
        public decimal dStdVal2 { get; set; }
        [DataMember]
        public decimal dStdVal3 { get; set; }
        [DataMember]
        public decimal dStdVal4 { get; set; }
        [DataMember]
        public decimal dStdVal5 { get; set; }
        [DataMember]
        public decimal dStdVal6 { get; set; }
        [DataMember]
        public int iBodyId { get; set; }        
        [DataMember]
        public int iMultiplesOf { get; set; }
        [DataMember]
        public decimal dStdDefVal0 { get; set; }
        [DataMember]
        public decimal dStdDefVal1 { get; set; }
        [DataMember]
        public decimal dStdDefVal2 { get; set; }
        [DataMember]
        public decimal dStdDefVal3 { get; set; }
        [DataMember]
        public decimal dStdDefVal4 { get; set; }
        [DataMember]
        public decimal dStdDefVal5 { get; set; }
        [DataMember]
        public decimal dStdDefVal6 { get; set; }
        /// <summary>
        /// MinCapacity and MaxCapacity are not checked against each other, so a minimum above the
        /// maximum is stored as given.
        /// </summary>
        [DataMember]
        public decimal MinCapacity { get; set; }
        [DataMember]
        public decimal MaxCapacity { get; set; }
    }
}
