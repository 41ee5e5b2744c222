/*
 * Pairs a ribbon item's caption with a resource name in one serializable data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class RibbonData
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string ResourceName { get; set; }
    }
}
