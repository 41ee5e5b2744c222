/*
 * Carries one calendar's header values as a data contract with no behaviour of its own, and
 * serializers read and write it only through the DataMember properties.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The header row of a calendar (mCal_Calendar); dates are packed ints.
    /// </summary>
    [Serializable, DataContract]
    public class CalHeaderDetails
    {
        [DataMember]
        public int CalendarId { get; set; }

        [DataMember]
        public string CalendarName { get; set; }

        [DataMember]
        public int CreatedByUserId { get; set; }

        /// <summary>
        /// Being a byte, this can hold only values from 0 to 255, whatever day numbering the
        /// callers use.
        /// </summary>
        [DataMember]
        public byte WeekStartFrom { get; set; }

        [DataMember]
        public int CreatedDate { get; set; }

        [DataMember]
        public int ModifiedDate { get; set; }

        [DataMember]
        public bool IsDefaultCalendar { get; set; }
    }
}
