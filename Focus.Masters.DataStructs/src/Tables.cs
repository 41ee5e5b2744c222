/*
 * Describes one table by id and name with three bool flags, and nests its Fields array, which is
 * null until set.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A table of a master's tab and its fields.
    /// </summary>
    [Serializable, DataContract]
    public class Tables
    {
        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool MainTable { get; set; }

        [DataMember]
        public int TableId { get; set; }

        [DataMember]
        public string TableName { get; set; }

        /// <summary>
        /// TableType is a bool, so it can tell only two kinds apart.
        /// </summary>
        [DataMember]
        public bool TableType { get; set; }

        [DataMember]
        public Fields[] Fields { get; set; }
    }
}
