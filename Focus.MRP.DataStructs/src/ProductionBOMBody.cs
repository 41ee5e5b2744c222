/*
 * One bill-of-materials line: process, product, code and unit names with decimal quantity, rate
 * and gross, plus the unit id. Gross is stored, not derived from Quantity and Rate.
 */
using System;
using System.Runtime.Serialization;
namespace Focus.MRP.DataStructs
{
    [Serializable]
    [DataContract]
    public class ProductionBOMBody
    {
        [DataMember]
        public string Process { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public string UnitName { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public decimal Gross { get; set; }
        [DataMember]
        public int iUnit { get; set; }
    }
}
