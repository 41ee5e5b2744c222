using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One line of a product's stock back-track: the year and month (and day, when a month's days
    /// are traced) in the calendar it was built with, the opening balance, the issues and receipts.
    /// </summary>
    [Serializable, DataContract]
    public class BackTrack
    {
        public BackTrack()
        {
        }

        public BackTrack(CalendarType objCalType)
        {
            CalType = objCalType;
        }

        [DataMember]
        public CalendarType CalType { get; set; }

        [DataMember]
        public int Year { get; set; }

        [DataMember]
        public int Month { get; set; }

        [DataMember]
        public int Day { get; set; }

        [DataMember]
        public decimal OpeningBalance { get; set; }

        [DataMember]
        public decimal Issues { get; set; }

        [DataMember]
        public decimal Receipts { get; set; }
    }
}
