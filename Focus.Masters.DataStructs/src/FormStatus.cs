using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A form record's authorization state (iAuthStatus): Active is the authorized state the
    /// form list shows as "Authorized" (1), which a record of a form without authorization takes.
    /// </summary>
    [DataContract]
    public enum FormStatus
    {
        [EnumMember]
        Active = 1
    }
}
