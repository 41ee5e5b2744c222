/*
 * A hit is identified by MasterTypeId and RecordId together, and Code, Name and MasterName are
 * text carried with it.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A record a global search found.
    /// </summary>
    [Serializable, DataContract]
    public class GlobalSearch
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int RecordId { get; set; }
    }
}
