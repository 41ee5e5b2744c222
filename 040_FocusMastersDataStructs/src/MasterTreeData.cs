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
    }
}
