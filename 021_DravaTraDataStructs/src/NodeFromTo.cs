using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// A from/to node pair under a header id.
    /// </summary>
    [Serializable]
    [DataContract]
    public class NodeFromTo
    {
        public int iFrom { get; set; }

        public int iTo { get; set; }

        public int iHeaderid { get; set; }
    }
}
