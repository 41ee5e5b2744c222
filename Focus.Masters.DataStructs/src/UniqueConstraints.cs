/*
 * Describes one uniqueness constraint by id and name: the tab and byte TableType it sits on,
 * whether it is on the main table, and the ConstraintFields it spans.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A unique constraint of a master and its fields.
    /// </summary>
    [Serializable, DataContract]
    public class UniqueConstraints
    {
        [DataMember]
        public ConstraintFields[] ConstraintFields { get; set; }

        [DataMember]
        public int ConstraintId { get; set; }

        [DataMember]
        public string ConstraintName { get; set; }

        [DataMember]
        public bool IsMainTable { get; set; }

        [DataMember]
        public int TabId { get; set; }

        /// <summary>
        /// A byte here, while Tables.TableType is a bool.
        /// </summary>
        [DataMember]
        public byte TableType { get; set; }
    

        [DataMember]
        public int OldTabId { get; set; }
    }
}
