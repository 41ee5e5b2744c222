/*
 * Links a production order to another record through LinkID, with the kind of link in the short
 * LinkType, a quantity and a separate short Type; both ids are long.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
    public class MRPProductionOrderLinks
    {
        [DataMember]
        public long ProductionOrderID { get; set; }
        [DataMember]
        public short LinkType { get; set; }
        [DataMember]
        public long LinkID { get; set; }
        [DataMember]
        public double Quantity { get; set; }
        [DataMember]
        public short Type { get; set; }
    }
}
