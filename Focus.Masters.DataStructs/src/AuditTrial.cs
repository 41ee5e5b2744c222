using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field's audit-trail line: the master, the old and new value, who changed it and when.
    /// </summary>
    [Serializable, DataContract]
    public class AuditTrial
    {
        [DataMember]
        public int MasterId { get; set; }
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public string OldValue { get; set; }
        [DataMember]
        public string NewValue { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public DateTime ModifiedDate { get; set; }
    }
}
