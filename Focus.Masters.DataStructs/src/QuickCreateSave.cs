using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A record saved from the quick-create form: the master type, the record (0 for a new one), where it goes in the tree, and its field values (Name the field, Tag the value) as GetQuickCreateData gives them.
    /// </summary>
    [Serializable, DataContract]
    public class QuickCreateSave
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public int MasterId { get; set; }
        [DataMember]
        public int ParentId { get; set; }
        [DataMember]
        public int TreeId { get; set; }
        [DataMember]
        public bool IsGroup { get; set; }
        [DataMember]
        public int LanguageId { get; set; }
        [DataMember]
        public int AltLanguageId { get; set; }
        [DataMember]
        public IdNamePair[] Values { get; set; }
    }
}
