/*
 * Holds a column's Name, AliasName, double ColumnWidth, int ColumnId, GroupName and int
 * ColumnAlignment code as data contract members, with no behaviour.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FMasterLayout
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string AliasName { get; set; }

        [DataMember]
        public double ColumnWidth { get; set; }

        [DataMember]
        public int ColumnId { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public int ColumnAlignment { get; set; }
    }
}
