/*
 * Describes a new field to add to a form: its details and the form type, tab and table it goes
 * into.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class AddFormField
    {
        [DataMember]
        public FormFields FieldsDetails { get; set; }

        [DataMember]
        public int FormTypeId { get; set; }

        [DataMember]
        public int TabId { get; set; }

        [DataMember]
        public int TableId { get; set; }

        [DataMember]
        public string TableName { get; set; }

        /// <summary>
        /// Enum from the shared DataStructs namespace; data contract serialization writes enum
        /// values by name, so renaming an enum member changes the serialized data.
        /// </summary>
        [DataMember]
        public FormTableType TableType { get; set; }
    }
}
