using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A shift that an exception applies to; a new exception's rows name it by ExceptionRowId, a new shift by ShiftRowId (indexes in the saved arrays).
    /// </summary>
    [Serializable, DataContract]
    public class ExceptionShiftDetails
    {
        [DataMember]
        public int ExceptionId { get; set; }

        [DataMember]
        public int ShiftId { get; set; }

        [DataMember]
        public int ExceptionRowId { get; set; }

        [DataMember]
        public int ShiftRowId { get; set; }
    }
}
