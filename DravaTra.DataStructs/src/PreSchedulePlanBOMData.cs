/*
 * Holds one product line of a plan bill of materials with its quantity, rate and total. dTotalRate
 * is stored, not computed from the other two.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
   public class PreSchedulePlanBOMData
    {
        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        [DataMember]
        public decimal dRate { get; set; }

        [DataMember]
        public decimal dTotalRate { get; set; }

        [DataMember]
        public bool bInput { get; set; }
    }
}
