/*
 * Carries one issue-to-production line with product, production order, unit, quantity, scrap
 * percentage, procurement type, warehouse, vendor, PDRID and an edit flag. The production order id
 * is a long and the other ids are int.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
    public class MRPIssToProd
    {
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public long iProductionOrderid { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
        [DataMember]
        public double dQuantity { get; set; }
        [DataMember]
        public double ScrapPercentage { get; set; }
        [DataMember]
        public int iProcureType { get; set; }
        [DataMember]
        public int WarehouseId { get; set; }
        [DataMember]
        public int SpecificVendorId { get; set; }
        [DataMember]
        public int PDRID { get; set; }
        [DataMember]
        public bool bEditedQuantity { get; set; }
    }
}
