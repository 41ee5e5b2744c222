/*
 * Defines MRPProductsPolicyInfo, the reorder settings for one product and variant. The
 * replenishment type and reorder policy name are text, and the policy id and cycle are ints.
 * Safety stock, order limits, reorder point, maximum inventory and reorder quantity are decimal.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class MRPProductsPolicyInfo
    {
        [DataMember]
        public int iID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string sReplenishmentType { get; set; }

        [DataMember]
        public string sReorderPolicyName { get; set; }

        [DataMember]
        public int iReorderPolicy { get; set; }

        [DataMember]
        public int iReorderCycle { get; set; }

        [DataMember]
        public decimal dSafetyStock { get; set; }

        /// <summary>
        /// Nothing here checks that dMinOrderQty is not above dMaxOrderQty.
        /// </summary>
        [DataMember]
        public decimal dMaxOrderQty { get; set; }

        [DataMember]
        public decimal dMinOrderQty { get; set; }

        [DataMember]
        public decimal dReordePoint { get; set; }

        [DataMember]
        public decimal dMaxInventory { get; set; }

        [DataMember]
        public decimal dReorderQty { get; set; }

        [DataMember]
        public int iVariantID { get; set; }
    }
}
