/*
 * One table inside a form tab, holding its fields. FormTabs.Tables holds these, which gives the
 * tab, table and field hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormTables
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
        /// Uses the FormTableType declared in this namespace, so Header and MainTableData are the
        /// same value here.
        /// </summary>
        [DataMember]
        public FormTableType TableType { get; set; }

        [DataMember]
        public FormFields[] Fields { get; set; }
    }
}
