/*
 * Groups menu permissions under a named profile for WCF transport, with every property a
 * DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A named set of menu permissions.
    /// </summary>
    [Serializable, DataContract]
    public class Profile
    {
        [DataMember]
        public int ProfileId { get; set; }

        [DataMember]
        public string ProfileName { get; set; }

        /// <summary>
        /// An array of MenuPermission items that stays null until assigned. This class does not
        /// check it for duplicates.
        /// </summary>
        [DataMember]
        public MenuPermission[] MenuPermission { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }
    }
}
