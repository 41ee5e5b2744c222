/*
 * A mapping entry that pairs FieldId with MapFieldId, along with ModuleId, TypeId, the byte codes
 * Type and MappingType, and a string Value. FormsExternalModule.FormsExMapping and
 * FormFields.FieldMap hold arrays of it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormsExMapping
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public int MapFieldId { get; set; }

        [DataMember]
        public byte MappingType { get; set; }

        [DataMember]
        public int ModuleId { get; set; }

        [DataMember]
        public byte Type { get; set; }

        [DataMember]
        public int TypeId { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
