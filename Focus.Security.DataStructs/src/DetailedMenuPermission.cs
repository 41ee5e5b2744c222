/*
 * Carries one menu entry between tiers as a WCF data contract. Every property is a DataMember, so
 * all of them are serialized, and the class is also marked Serializable. It holds values only and
 * checks none of them.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A menu item as the user may see it, with the actions allowed on it.
    /// </summary>
    [Serializable, DataContract]
    public class DetailedMenuPermission
    {
        [DataMember]
        public int MenuId { get; set; }

        [DataMember]
        public string MenuName { get; set; }

        [DataMember]
        public string MenuText { get; set; }

        [DataMember]
        public int MenuType { get; set; }

        [DataMember]
        public int MenuIndex { get; set; }

        [DataMember]
        public int MenuGroupId { get; set; }

        [DataMember]
        public int TypeId { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }

        [DataMember]
        public byte Accessibility { get; set; }

        [DataMember]
        public bool AddDesc { get; set; }

        [DataMember]
        public bool AddIcon { get; set; }

        [DataMember]
        public bool AddSeperator { get; set; }

        [DataMember]
        public string ShortcutKey { get; set; }

        [DataMember]
        public string URL { get; set; }

        /// <summary>
        /// An array, so it is null until a caller assigns one. Nothing here stops an id from
        /// appearing twice.
        /// </summary>
        [DataMember]
        public int[] ActionId { get; set; }
    }
}
