using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Two trees of a master compared: the main tree's rows (tree 0) beside the rows of the given tree.
    /// </summary>
    [Serializable, DataContract]
    public class CompareTree
    {
        [DataMember]
        public int TreeId { get; set; }
        [DataMember]
        public MasterTreeData[] MainTree { get; set; }
        [DataMember]
        public MasterTreeData[] Tree { get; set; }
        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
