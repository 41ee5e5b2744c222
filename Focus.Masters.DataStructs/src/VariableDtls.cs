/*
 * Names one variable by VariableName, with its Caption and Code, as three strings that stay null
 * until set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class VariableDtls
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string VariableName { get; set; }
    }
}
