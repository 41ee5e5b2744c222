/*
 * Holds a customer's outstanding amounts in two parallel sets of buckets, one for amounts not yet
 * due and one for overdue amounts. Each set is split into 30, 60, 90, 180 and over-180 day ranges,
 * with its own total.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A customer's pending bills summed by days to or past their due date, in base currency.
    /// </summary>
    [Serializable, DataContract]
    public class DelinquencyMgtAegingAnalysis
    {
        [DataMember]
        public decimal Due30 { get; set; }

        [DataMember]
        public decimal Due60 { get; set; }

        [DataMember]
        public decimal Due90 { get; set; }

        [DataMember]
        public decimal Due180 { get; set; }

        [DataMember]
        public decimal DueGreaterThan180 { get; set; }

        /// <summary>
        /// Not computed here from the buckets: with buckets of 100, 50, 0, 0 and 25, the filler
        /// must set 175 itself.
        /// </summary>
        [DataMember]
        public decimal DueTotal { get; set; }

        [DataMember]
        public decimal OverDue30 { get; set; }

        [DataMember]
        public decimal OverDue60 { get; set; }

        [DataMember]
        public decimal OverDue90 { get; set; }

        [DataMember]
        public decimal OverDue180 { get; set; }

        [DataMember]
        public decimal OverDueGreaterThan180 { get; set; }

        [DataMember]
        public decimal OverDueTotal { get; set; }
    }
}
