using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One field of an authorization node with its value before and after a change.
    /// </summary>
    [Serializable, DataContract]
    public class AuditTrailReportDetails
    {
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string OldValue { get; set; }
        [DataMember]
        public string NewValue { get; set; }
    }
}
