/*
 * One alternative product for a production order: product and unit ids with a decimal quantity,
 * tied to the order by an Int64 id.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.MRP.DataStructs
{
    [Serializable]
    [DataContract]
    public class ProductionOrderAlternative
    {
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public Int64 iProductionOrderId { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
    }
}
