/*
 * Defines a small serializable record of three integer ids, an integer count and a decimal value,
 * with no behavior. All five properties are serialized under their exact names.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable, DataContract]
    public class MoldData
    {
        [DataMember]
        public int iMoldId { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public int iWorkCenterId { get; set; }


        [DataMember]
        public int iCavity { get; set; }

        [DataMember]
        public decimal dCycleTime { get; set; }
    }
}
