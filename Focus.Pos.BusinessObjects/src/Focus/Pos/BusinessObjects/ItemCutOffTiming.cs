/*
 * Data shapes describing a from/to time window for products at an outlet and counter.
 * ItemCutOffTiming holds the selection as id lists, and ItemCutOffBinding holds the same window
 * with its selections as strings. CounterInformation names a counter within an outlet, and
 * WeekDayList is a single checkable day entry. None of the classes contain logic, and
 * ItemCutOffTimingBody declares no members.
 */
using System;

using System.Collections.Generic;



using System.Xml.Serialization;


using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects

{
    /// <summary>

    /// Summary description for ItemCutOffTiming.

    /// </summary>

    [Serializable]

    [DataContract]

    public class ItemCutOffTiming

    {
        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public int CounterId { get; set; }


        /// <summary>
        /// ProductId and SelectedDayList are lists despite their names, and both are null until
        /// assigned.
        /// </summary>
        [DataMember]
        public List<int> ProductId { get; set; }

        [DataMember]
        public List<int> SelectedDayList { get; set; }

        /// <summary>
        /// FromTime and ToTime are plain ints, with no check that FromTime comes before ToTime.
        /// </summary>
        [DataMember]
        public int FromTime { get; set; }

        [DataMember]
        public int ToTime { get; set; }

    }
    [Serializable]

    [DataContract]

    public class ItemCutOffTimingBody
    {
    }

    [Serializable]

    [DataContract]

    public class CounterInformation
    {
        [DataMember]
        public int CounterId { get; set; }
        [DataMember]
        public string CounterName { get; set; }
        [DataMember]
        public int OutletId { get; set; }
    }
    [Serializable]

    [DataContract]

    public class ItemCutOffBinding
    {
        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public int CounterId { get; set; }

        [DataMember]
        public int BodyId { get; set; }

        [DataMember]
        public int FromTime { get; set; }

        [DataMember]
        public int ToTime { get; set; }

        /// <summary>
        /// The Selected strings are stored as given; nothing here keeps them consistent with
        /// FromTime, ToTime or any id list.
        /// </summary>
        [DataMember]
        public string SelectedToTime { get; set; }

        [DataMember]
        public string SelectedFromTime { get; set; }

        [DataMember]
        public string SelectedProduct { get; set; }

        [DataMember]
        public string SelectedDays { get; set; }

        [DataMember]
        public string SelectedDaysId { get; set; }

    }

    [Serializable]

    [DataContract]

    public class WeekDayList
    {

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool Checked { get; set; }

    }
}
