using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The fields the trees of an exported master type group by.
    /// </summary>
    [Serializable, DataContract]
    public class MDIETreeFieldData
    {
        [DataMember]
        public MDIETreeFieldDataRow[] MDIETreeFieldDataRow { get; set; }
    }
}
