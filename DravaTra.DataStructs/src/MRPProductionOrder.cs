/*
 * Describes one production order with product, pending and scrap quantities, order and due dates,
 * routing, schedule, status, variant, priority, warehouse and vendor fields. Dates appear twice:
 * as DateTime members (Date, DueDate, OrderStartDt, OrderEndDt) and as numeric ones
 * (lOrderStartDt, lOrderEndDt, iDueDate). These are independent auto-properties, so whoever fills
 * one form must also fill the other if consumers read it.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Data Structure for Production Order
    /// </summary>
    //constructed by referring MRPDetails and PPSDataStructs dlls
    [DataContract]
    [Serializable]
    public class MRPProductionOrder
    {
        #region Public Properties
        /// <summary>
        /// OrderID is an int here, while MRPPOData and MRPProductionOrderLinks hold order ids as
        /// long, so larger values do not fit.
        /// </summary>
        [DataMember]
        public int OrderID { get; set; }
        [DataMember]
        public int ProductID { get; set; }
        [DataMember]
        public double PenQuantity { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public DateTime DueDate { get; set; }
        [DataMember]
        public int MainProdID { get; set; }
        [DataMember]
        public DateTime OrderStartDt { get; set; }
        [DataMember]
        public DateTime OrderEndDt { get; set; }
        [DataMember]
        public int iRoutingID { get; set; }
        [DataMember]
        public long iScheduleId { get; set; }
        [DataMember]
        public short OrderStatus { get; set; }
        [DataMember]
        public short SchedulingType { get; set; }
        [DataMember]
        public int VariantID { get; set; }
        [DataMember]
        public bool BackFlush { get; set; }
        [DataMember]
        public int MRPDone { get; set; }
        [DataMember]
        public int Type { get; set; }
        [DataMember]
        public int Priority { get; set; }
        [DataMember]
        public double ScrapQuantity { get; set; }
        [DataMember]
        public int PDRID { get; set; }
        [DataMember]
        public double SafetyStockQty { get; set; }
        [DataMember]
        public bool TrialPO { get; set; }
        [DataMember]
        public bool OutSource { get; set; }
        [DataMember]
        public double VendorID { get; set; }
        [DataMember]
        public int WarehouseID { get; set; }
        [DataMember]
        public int iWIPAccount { get; set; }
        /// <summary>
        /// Long counterpart of OrderStartDt. An unset DateTime member holds DateTime.MinValue,
        /// while this member holds zero.
        /// </summary>
        [DataMember]
        public long lOrderStartDt { get; set; }

        [DataMember]
        public long lOrderEndDt { get; set; }

        [DataMember]
        public int iDueDate { get; set; }


        #endregion
    }

}
