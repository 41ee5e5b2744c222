/*
 * Describes one process at a node, with arrays of work centers, durations, quantities, cavities
 * and cycle times, plus an outsourcing flag and a job rate.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class ProcessInfo
    {
        [DataMember]
        public int iProcessId { get; set; }

        [DataMember]
        public int iNode { get; set; }

        /// <summary>
        /// Nothing here keeps the arrays the same length. Any index-by-index pairing is up to the
        /// code that fills them.
        /// </summary>
        [DataMember]
        public int[] arrWorkcenters { get; set; }

        [DataMember]
        public double[] arrDuration { get; set; }

        [DataMember]
        public decimal[] arrQuantity { get; set; }

        [DataMember]
        public bool bOutSource { get; set; }

        [DataMember]
        public decimal dJobRate { get; set; }

        [DataMember]
        public int[] arrCavity { get; set; }

        [DataMember]
        public decimal[] arrCycleTime { get; set; }
    }
}
