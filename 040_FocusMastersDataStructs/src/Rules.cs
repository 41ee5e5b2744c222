using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class Rules
    {

        [DataMember]
        public RuleBody[] RuleBody { get; set; }

        [DataMember]
        public int FieldId { get; set; }
    }
}
