/*
 * A table's description for a form: its name, its tab, whether it is the default, its FieldInfo
 * entries, and its kind as this namespace's FormTableType enum.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormTableInfo
    {
        [DataMember]
        public FieldInfo[] FieldInfo { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public string TabName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public FormTableType TableType { get; set; }
    }
}
