/*
 * One table of a form entry, with its field descriptions and a flag for whether it is the main
 * table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormEntryTable
    {
        [DataMember]
        public FormFields[] FormFields { get; set; }

        [DataMember]
        public bool MainTable { get; set; }

        [DataMember]
        public string TableName { get; set; }

        /// <summary>
        /// Typed Enums.FormTableType, not the FormTableType enum declared in this namespace.
        /// </summary>
        [DataMember]
        public Enums.FormTableType TableType { get; set; }
    }
}
