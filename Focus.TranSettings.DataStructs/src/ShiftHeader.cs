using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A shift of a calendar or of a work week. WorkingDays has one bit per weekday (0x01 Monday ... 0x40 Sunday); RowId is the index of a new shift (id 0) in the saved shift array.
    /// </summary>
    [Serializable, DataContract]
    public class ShiftHeader
    {
        [DataMember]
        public int ShiftId { get; set; }

        [DataMember]
        public string ShiftName { get; set; }

        [DataMember]
        public byte WorkingDays { get; set; }

        [DataMember]
        public int RowId { get; set; }

        [DataMember]
        public ShiftDetails[] ShiftDetail { get; set; }
    }
}
