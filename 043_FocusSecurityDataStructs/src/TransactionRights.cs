using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// What a role may do with transactions.
    /// </summary>
    [Serializable, DataContract]
    public class TransactionRights
    {
        [DataMember]
        public int RoleId { get; set; }

        /// <summary>
        /// The menus and actions the role has beyond its profiles (Add) and those its profiles
        /// give that it has not (Remove): mSec_RolesExtraRights with bAdd 1 and 0.
        /// </summary>
        [DataMember]
        public MenuPermission[] Add { get; set; }

        [DataMember]
        public MenuPermission[] Remove { get; set; }
    }
}
