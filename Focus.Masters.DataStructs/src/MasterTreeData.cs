using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An entry of the masters' menu tree (IMasterCustomization.GetMastersMenuList).
    /// </summary>
    [Serializable, DataContract]
    public class MasterTreeData
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Alias { get; set; }

        /// <summary>The master's status (iStatus).</summary>
        [DataMember]
        public int Status { get; set; }

        /// <summary>The group may be selected whatever the restriction (bDoNotRestrict).</summary>
        [DataMember]
        public bool DoNotRestrictSelection { get; set; }

        /// <summary>The account's iAccountType or the item's iProductType.</summary>
        [DataMember]
        public int AccountOrProductType { get; set; }

        /// <summary>The item is an attribute (bIsAttribute).</summary>
        [DataMember]
        public bool IsAttribute { get; set; }
    }
}
