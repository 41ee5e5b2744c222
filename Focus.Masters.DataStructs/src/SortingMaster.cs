using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The sort order of a master's records: the masters under a parent of a tree, put in the order of one field.
    /// </summary>
    [Serializable, DataContract]
    public class SortingMaster
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public string MasterName { get; set; }
        [DataMember]
        public string Module { get; set; }
        [DataMember]
        public int TreeId { get; set; }
        [DataMember]
        public int ParentId { get; set; }
        [DataMember]
        public string SortFieldName { get; set; }
        [DataMember]
        public bool Descending { get; set; }
    }
}
