using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// One entry of the action log: which screen, record and action, who (the login's log id), from where, and its result.
    /// </summary>
    [Serializable, DataContract]
    public class SecurityLog
    {
        [DataMember]
        public MenuTypes ModuleId { get; set; }

        [DataMember]
        public int ScreenId { get; set; }

        [DataMember]
        public int RecordId { get; set; }

        [DataMember]
        public LogActions ActionId { get; set; }

        [DataMember]
        public AuditActionType ActionType { get; set; }

        [DataMember]
        public int LogId { get; set; }

        [DataMember]
        public ActionSource Source { get; set; }

        [DataMember]
        public int IntVal { get; set; }

        [DataMember]
        public long LongVal { get; set; }

        [DataMember]
        public int Result { get; set; }

        [DataMember]
        public string StringVal { get; set; }

        /// <summary>The outcome text of the action (the masters' delete: its error or "Record Deleted").</summary>
        [DataMember]
        public string Message { get; set; }
    }
}
