/*
 * Maps a field caption to a variable name and flags whether the field is a body field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FieldVariable
    {
        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public bool IsBodyField { get; set; }

        [DataMember]
        public string Variable { get; set; }
    }
}
