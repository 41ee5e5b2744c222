using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A table of an exported master type: name, type and fields.
    /// </summary>
    [Serializable, DataContract]
    public class MDIETables
    {
        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public int TableType { get; set; }

        [DataMember]
        public MDIEFields[] MDIEFields { get; set; }
    }
}
