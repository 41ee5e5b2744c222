/*
 * Describes one field for an advanced form import: its id and name, and the form type and tab it
 * belongs to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class AdvFormImport
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int FormTypeId { get; set; }

        [DataMember]
        public int TabId { get; set; }

        /// <summary>
        /// Holds the table type as a plain int, where AddFormField uses an enum.
        /// </summary>
        [DataMember]
        public int TableType { get; set; }
    }
}
