using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The roles of a company carried to another in one file.
    /// </summary>
    [Serializable, DataContract]
    public class ExportRoles
    {
        [DataMember]
        public Role[] Roles { get; set; }

        /// <summary>
        /// The password policies the roles have, found again by name where they are imported.
        /// </summary>
        [DataMember]
        public PasswordPolicyData[] PasswordPolicies { get; set; }
    }
}
