using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An audit-log line the API save writes.
    /// </summary>
    [Serializable, DataContract]
    public class AuditLogMAPI
    {

    }
}
