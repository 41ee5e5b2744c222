/*
 * Holds one field's caption, name and data type id; the data type is a plain int, not an enum.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FieldCustomize
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public string FieldName { get; set; }
    }
}
