/*
 * Sends a set of PBGridCustomization column settings together with the screen type id they belong
 * to.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class SaveGridCustomization
    {
        [DataMember]
        public PBGridCustomization[] GridCustomization { get; set; }

        [DataMember]
        public Int32 iScreenTypeId { get; set; }
    }
}
