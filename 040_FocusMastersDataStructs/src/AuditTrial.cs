using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field's audit-trail line.
    /// </summary>
    [Serializable, DataContract]
    public class AuditTrial
    {

    }
}
