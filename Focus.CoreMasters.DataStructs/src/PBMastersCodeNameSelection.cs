/*
 * Holds a MasterSelectionType value for each of five master kinds: product, unit, currency,
 * account and tag. PBMastersFilter carries one of these as objPBMastersCodeNameSelection.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class PBMastersCodeNameSelection
    {
        [DataMember]
        public MasterSelectionType Product { get; set; }

        [DataMember]
        public MasterSelectionType Unit { get; set; }

        [DataMember]
        public MasterSelectionType Currency { get; set; }

        [DataMember]
        public MasterSelectionType Account { get; set; }

        [DataMember]
        public MasterSelectionType Tag { get; set; }
    }
}
