using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The working hours of a shift on one day; times as packed ints and as text.
    /// </summary>
    [Serializable, DataContract]
    public class ShiftDetails
    {
        [DataMember]
        public byte DayId { get; set; }

        [DataMember]
        public int intFromTime { get; set; }

        [DataMember]
        public int intToTime { get; set; }

        [DataMember]
        public string FromTime { get; set; }

        [DataMember]
        public string ToTime { get; set; }
    }
}
