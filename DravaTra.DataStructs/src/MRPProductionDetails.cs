/*
 * Gathers what planning holds for one material line: product identity, replenishment and reorder
 * settings, quantities, vendors, warehouses, routing, order ids and dates, plus an array of
 * MRPPendingPO entries. Most quantities are decimal, but dSafetyStockQty, dRatio and dBuyingRate
 * are double and iScrapPercentage is int, so arithmetic that mixes them needs explicit conversion.
 * Dates are int (iDate, iDueDate) or long (iOrderStartDt, iOrderEndDt, iProductionStartDate), and
 * no member keeps one form in step with another.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
    public class MRPProductionDetails
    {
        [DataMember]
        public int iMaterialID { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public bool IsBOM { get; set; }
        [DataMember]
        public string sReplenishmentTypeName { get; set; }
        [DataMember]
        public int iSpecificVendorID { get; set; }
        [DataMember]
        public int iVendorID { get; set; }
        [DataMember]
        public int iRoutingId { get; set; }
        [DataMember]
        public string RoutingCode { get; set; }
        [DataMember]
        public int iDate { get; set; }  //Order Date
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public decimal dQuantityPerPiece { get; set; }
        [DataMember]
        public decimal dRequiredPieces { get; set; }
        [DataMember]
        public decimal dPendingQty { get; set; }
        [DataMember]
        public decimal dTotalOrderQty { get; set; }
        [DataMember]
        public decimal dAdjustedQty { get; set; }
        [DataMember]
        public decimal dRaisedQty { get; set; }
        [DataMember]
        public bool IsSpecificVendor { get; set; }
        [DataMember]
        public bool IsGroup { get; set; }
        [DataMember]
        public bool IsBatchRequired { get; set; }
        [DataMember]
        public string sBatch { get; set; }
        [DataMember]
        public string sProductType { get; set; }
        [DataMember]
        public int iReorderPolicy { get; set; }
        [DataMember]
        public decimal dReorderCycle { get; set; }
        [DataMember]
        public decimal dMaxOrderQty { get; set; }
        [DataMember]
        public decimal dMinOrderQty { get; set; }
        /// <summary>
        /// The contract name is dReordePoint exactly as spelled, so serialized data must use that
        /// key.
        /// </summary>
        [DataMember]
        public decimal dReordePoint { get; set; }
        [DataMember]
        public decimal dMaxInventory { get; set; }
        [DataMember]
        public decimal dReorderQty { get; set; }
        [DataMember]
        public decimal dSafetyStock { get; set; }
        /// <summary>
        /// iLotSize is an int, while the minimum, maximum and reorder quantities beside it are
        /// decimal.
        /// </summary>
        [DataMember]
        public int iLotSize { get; set; }
        [DataMember]
        public string sReserveBy { get; set; }
        [DataMember]
        public int iNoInvBatch { get; set; }
        [DataMember]
        public int iVariantID { get; set; }
        [DataMember]
        public int iWarehouseID { get; set; }
        /// <summary>
        /// The receiving warehouse is held apart from iWarehouseID, and both are zero by default.
        /// </summary>
        [DataMember]
        public int iRecievingWareHouseID { get; set; }
        [DataMember]
        public int iProcureType { get; set; }
        [DataMember]
        public string sProcureType { get; set; }
        [DataMember]
        public int iWIPAccount { get; set; }
        [DataMember]
        public int iParentID { get; set; }
        /// <summary>
        /// iMainProductID is an int and iMainProdID further down is a long. They are separate
        /// contract members, so setting one leaves the other unchanged.
        /// </summary>
        [DataMember]
        public int iMainProductID { get; set; } //MainMaterialId
        [DataMember]
        public long iProductionOrderID { get; set; }
        /// <summary>
        /// MRPDone is a short here, while MRPProductionOrder declares MRPDone as an int.
        /// </summary>
        [DataMember]
        public short MRPDone { get; set; }
        [DataMember]
        public int iDocumentType { get; set; }
        [DataMember]
        public int iUnitID { get; set; }
        [DataMember]
        public long iMainProdID { get; set; }
        [DataMember]
        public long iOrderID { get; set; }
        [DataMember]
        public int iOrderType { get; set; }
        [DataMember]
        public long iProductionStartDate { get; set; }
        [DataMember]
        public int iScrapPercentage { get; set; }
        /// <summary>
        /// The parent and child PDR ids are int, while PDRID in MRPPurchaseOrder is a long.
        /// </summary>
        [DataMember]
        public int iPDRParentID { get; set; }
        [DataMember]
        public int iPDRChildID { get; set; }
        [DataMember]
        public bool bRoundOff { get; set; }
        [DataMember]
        public long iOrderStartDt { get; set; } //Order Date
        [DataMember]
        public long iOrderEndDt { get; set; }   //Order Due Date
        [DataMember]
        public double dSafetyStockQty { get; set; }
        [DataMember]
        public double dRatio { get; set; }       //Ratio
        [DataMember]
        public int iProductionTypeID { get; set; }
        [DataMember]
        public double dBuyingRate {get; set; } //MaterialRate
        /// <summary>
        /// Nested pending orders, each an MRPPendingPO with its own decimal quantity and long
        /// dates; the array is null until a caller assigns one.
        /// </summary>
        [DataMember]
        public MRPPendingPO[] arrMRPPendingPO { get; set; }
        [DataMember]
        public bool bExtraAddedRawMaterial { get; set; }
        [DataMember]
        public string sUnit { get; set; }

        [DataMember]
        public int iLevel { get; set; } //variable to be used to consider only the required pieces pending in production process
    }
}
