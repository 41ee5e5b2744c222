/*
 * Carries a role as a WCF data contract, with every property a DataMember.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A role: its profiles (by name) and password policy.
    /// </summary>
    [Serializable, DataContract]
    public class Role
    {
        [DataMember]
        public int RoleId { get; set; }

        [DataMember]
        public string RoleName { get; set; }

        /// <summary>
        /// Holds IdNamePair items rather than Profile objects, and the array stays null until
        /// assigned.
        /// </summary>
        [DataMember]
        public IdNamePair[] Profiles { get; set; }

        /// <summary>
        /// The policy id and policy name are separate properties, so nothing here keeps them
        /// consistent.
        /// </summary>
        [DataMember]
        public int PwdPolicyId { get; set; }

        [DataMember]
        public string PasswordPolicyName { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }
    }
}
