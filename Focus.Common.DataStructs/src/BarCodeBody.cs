using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// One field of a barcode template's body (tCore_BarCodeBody): which field, how many
    /// characters, and the divider after it.
    /// </summary>
    [Serializable, DataContract]
    public class BarCodeBody
    {
        [DataMember]
        public int Field { get; set; }

        [DataMember]
        public short NoOfChar { get; set; }

        [DataMember]
        public int Divider { get; set; }
    }
}
