using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A value written into many masters at once: the master type, the masters, the field and its value.
    /// </summary>
    [Serializable, DataContract]
    public class MassUpdate
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public int[] MasterIds { get; set; }
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public object Value { get; set; }
        [DataMember]
        public int UserId { get; set; }
    }
}
