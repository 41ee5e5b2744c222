/*
 * Holds two result shapes for MRP data. MRPSOPlannedDetails pairs a byte flag and a decimal
 * quantity with a production order number. ProductionIssued gives issued, size and production
 * quantities for each process and product, and neither type computes anything.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Focus.MRP.DataStructs
{
	/// <summary>
	/// Structure Returned from MRP SPs
	/// </summary>
    [Serializable]
    [DataContract]
    public class MRPSOPlannedDetails
    {
        [DataMember]
        public byte iRistrictionRequired { get; set ; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public string ProductionOrderNo { get; set; }
    }
    [Serializable]
    [DataContract]
    public class ProductionIssued
    {
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public decimal dIssuedQuantity { get; set; }
        [DataMember]
        public decimal dProdSize { get; set; }
        [DataMember]
        public decimal dProductionQty { get; set; }
    }
}
