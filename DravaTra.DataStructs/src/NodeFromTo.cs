/*
 * Holds one from-to pair of int node numbers, tagged with a header id, as data only.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class NodeFromTo
    {
        [DataMember]
        public int iFrom { get; set; }

        [DataMember]
        public int iTo { get; set; }

        [DataMember]
        public int iHeaderid { get; set; }
    }
}
