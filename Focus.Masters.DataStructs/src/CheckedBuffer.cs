using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master picked in a report's master selection and whether it is a group.
    /// </summary>
    [Serializable, DataContract]
    public class CheckedBuffer
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }
    }
}
