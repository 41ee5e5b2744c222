using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A menu with its value for the role screens.
    /// </summary>
    [Serializable, DataContract]
    public class MenuValues
    {
        [DataMember]
        public int MenuId { get; set; }

        [DataMember]
        public string MenuName { get; set; }

        /// <summary>
        /// The actions the menu offers (mSec_MenuTypeRights of its menu type).
        /// </summary>
        [DataMember]
        public int[] Actions { get; set; }
    }
}
