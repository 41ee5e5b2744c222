/*
 * Defines MRPOrdersToRaise, a row for an order to be raised for a product, with quantities, dates,
 * vendor, warehouse, routing and schedule data. Each row can carry a list of TransQty entries,
 * each tying a transaction id to a quantity, due date and document. It can also carry a list of
 * PIOSeriesHeaderTags, small table, master id and text entries declared below it. The types hold
 * data only; the code that uses them builds the lists and keeps the figures consistent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class MRPOrdersToRaise
    {
        [DataMember]
        public bool bSelect { get; set; }

        [DataMember]
        public bool bBackFlush { get; set; }

        [DataMember]
        public bool bTrialPO { get; set; }

        [DataMember]
        public string sProductionOrderNo { get; set; }

        [DataMember]
        public string sDocumentNo { get; set; }

        [DataMember]
        public int iProductID { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public string sVoucherNo { get; set; }

        [DataMember]
        public int iVariantID { get; set; }

        [DataMember]
        public int iWIPAccount { get; set; }

        /// <summary>
        /// A double, while dBuyingRate below is decimal, so computing a value from the two needs an
        /// explicit cast.
        /// </summary>
        [DataMember]
        public double dQuantity { get; set; }

        [DataMember]
        public string sDescription { get; set; }

        [DataMember]
        public int iDate { get; set; }

        [DataMember]
        public int iDueDate { get; set; }

        /// <summary>
        /// iDate and iDueDate are int while these production dates are long; moving a long value
        /// into an int field needs a narrowing cast.
        /// </summary>
        [DataMember]
        public long iProductionStartDate { get; set; }

        [DataMember]
        public long iProductionEndDate { get; set; }

        [DataMember]
        public long iMainProdId { get; set; }

        [DataMember]
        public int iTransactionID { get; set; }

        /// <summary>
        /// Pending Quantity
        /// </summary>
        [DataMember]
        public double dPendingQuantity { get; set; }

        /// <summary>
        /// Reserver Quantity
        /// </summary>
        [DataMember]
        public double dReserverQty { get; set; }

        /// <summary>
        /// Raised Quantity
        /// </summary>
        [DataMember]
        public double dRaisedQuantity { get; set; }

        [DataMember]
        public decimal dBuyingRate { get; set; }

        [DataMember]
        public string sStatus { get; set; }

        [DataMember]
        public bool bOutSource { get; set; }

        [DataMember]
        public int iVendorID { get; set; }

        [DataMember]
        public int iDocumentType { get; set; }

        /// <summary>
        /// Null until assigned, so an order with no transactions may carry null rather than an
        /// empty list.
        /// </summary>
        [DataMember]
        public List<TransQty> lstTransQty { get; set; }

        [DataMember]
        public int iBaseWareHouseId { get; set; }

        [DataMember]
        public int iUnitID { get; set; }

        [DataMember]
        public long ScheduleId { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }

        /// <summary>
        /// A short, so assigning an int to it needs an explicit cast.
        /// </summary>
        [DataMember]
        public short iScheduleType { get; set; }

        [DataMember]
        public int iSDate { get; set; }

        [DataMember]
        public int iEDate { get; set; }

        /// <summary>
        /// Production Order Series Reference
        /// </summary>
        [DataMember]
        public List<PIOSeriesHeaderTags> lstPIOSeriesHeaderTags { get; set; }

    }


    [Serializable]
    [DataContract]
    public class PIOSeriesHeaderTags
    {
        /// <summary>
        /// iTableId and iMasterId are plain ints with sFieldOrValue as free text; nothing here
        /// validates them.
        /// </summary>
        [DataMember]
        public int iTableId { get; set; }

        [DataMember]
        public int iMasterId { get; set; }

        [DataMember]
        public string sFieldOrValue { get; set; }
    }
}
