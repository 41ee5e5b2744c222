/*
 * Pairs one integer id with a list of integer ids. The list is null when absent from the input and
 * may contain duplicates, since nothing checks it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable, DataContract]
    public class RotingWorkCentersData
    {
        [DataMember]
        public int iRoutingId { get; set; }

        [DataMember]
        public List<int> lstWorkCenterIds { get; set; }
    }
}
