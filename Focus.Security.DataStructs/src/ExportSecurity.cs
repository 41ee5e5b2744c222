using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The users, roles, profiles and password policies carried between companies in one file.
    /// </summary>
    [Serializable, DataContract]
    public class ExportSecurity
    {
        [DataMember]
        public UserData[] ArrUsers { get; set; }

        [DataMember]
        public Role[] ArrRoles { get; set; }

        [DataMember]
        public Profile[] ArrProfiles { get; set; }

        [DataMember]
        public PasswordPolicyData[] ArrPasswordPolicy { get; set; }
    }
}
