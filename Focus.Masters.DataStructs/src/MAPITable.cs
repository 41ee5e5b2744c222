using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A table of a master type as the API save writes it: body (true) or header (false) and its fields.
    /// </summary>
    [Serializable, DataContract]
    public class MAPITable
    {
        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public bool TableType { get; set; }

        [DataMember]
        public MAPIField[] MAPIFields { get; set; }
    }
}
