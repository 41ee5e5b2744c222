/*
 * Bundles iInvTag and bPriceBookType, as in GetGridCustomizationFields, with a
 * PBMastersCodeNameSelection in place of a screen type id.
 */
using System;
using System.Runtime.Serialization;


namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class PBMastersFilter
    {
        [DataMember]
        public int iInvTag { get; set; }

        [DataMember]
        public Boolean bPriceBookType { get; set; }

        [DataMember]
        public PBMastersCodeNameSelection objPBMastersCodeNameSelection { get; set; }
       
    }
}
