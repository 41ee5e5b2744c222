/*
 * Holds one planned order row, purchase or production as set by iType, with quantities, rates,
 * stock figures, order numbers and references to a parent row and a parent order. Quantities and
 * rates are double, dates are int (iDueDate) or long (production start and end), and row and order
 * ids are long. Values copied from decimal-based classes such as MRPProductionDetails must be
 * converted.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Data Structure for Generating Purchase Order
    /// </summary>
    [DataContract]
    [Serializable]
    public class MRPPOData
    {
        [DataMember]
        public double dSplitQty { get; set; }

        [DataMember]
        public int iDueDate { get; set; }

        [DataMember]
        public int iVendorID { get; set; }

        [DataMember]
        public double dBuyingRate { get; set; }

        [DataMember]
        public double dSafetyStockQty { get; set; }

        [DataMember]
        public double dQuantityToRaise { get; set; }

        [DataMember]
        public long RowID { get; set; }

        /// <summary>
        /// ParentRowID and ParentOrderID are plain values. Nothing here checks that they match an
        /// existing RowID or OrderID, and both are zero when unset.
        /// </summary>
        [DataMember]
        public long ParentRowID { get; set; }

        [DataMember]
        public long OrderID { get; set; }

        [DataMember]
        public long ParentOrderID { get; set; }

        [DataMember]
        public int iType { get; set; } //0 - Purchase 1-Production

        [DataMember]
        public long iProductionStartDate { get; set; }

        [DataMember]
        public long iProductionEndDate { get; set; }

        [DataMember]
        public double dStockReserveQty { get; set; }

        [DataMember]
        public double dRaisedReserveQty { get; set; }

        /// <summary>
        /// The contract name is exactly RaisedQty, without the d prefix of dRaisedReserveQty, so
        /// serialized data must use this spelling.
        /// </summary>
        [DataMember]
        public double RaisedQty { get; set; }

        [DataMember]
        public double dMinQty { get; set; }

        [DataMember]
        public double dMaxQty { get; set; }

        [DataMember]
        public double dAvailableStock { get; set; }

        [DataMember]
        public bool bOutSource { get; set; }

        [DataMember]
        public int iProcureType { get; set; }

        [DataMember]
        public string sOrderNo { get; set; }

        [DataMember]
        public string sParentOrderNo { get; set; }

        [DataMember]
        public int iSpecificVendorID { get; set; }

        [DataMember]
        public int iWIPAccount { get; set; }

        [DataMember]
        public double dITPQuantity { get; set; }

        [DataMember]
        public string sProductType { get; set; } // Stockable Non Pooling Policy
    }
}
