using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A role's id as listed for export.
    /// </summary>
    [Serializable, DataContract]
    public class RoleInfo
    {
        [DataMember]
        public int RoleId { get; set; }

        [DataMember]
        public string RoleName { get; set; }
    }
}
