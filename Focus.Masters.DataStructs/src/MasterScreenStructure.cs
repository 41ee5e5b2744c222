using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The structure of a master screen: the master's definition, its views and trees, and the first list page.
    /// </summary>
    [Serializable, DataContract]
    public class MasterScreenStructure
    {
        [DataMember]
        public Master Master { get; set; }
        [DataMember]
        public MasterViewDetails[] Views { get; set; }
        [DataMember]
        public IdNamePair[] Trees { get; set; }
        [DataMember]
        public MasterListData ListData { get; set; }
        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
