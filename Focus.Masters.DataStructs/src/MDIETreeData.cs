using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The trees of an exported master type.
    /// </summary>
    [Serializable, DataContract]
    public class MDIETreeData
    {
        [DataMember]
        public MDIETreeFieldNameValue[] MDIETreeRow { get; set; }
    }
}
