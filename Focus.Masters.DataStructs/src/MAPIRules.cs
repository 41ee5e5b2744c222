using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A rule of a master type the API save checks.
    /// </summary>
    [Serializable, DataContract]
    public class MAPIRules
    {
        [DataMember]
        public int RuleId { get; set; }

        [DataMember]
        public string RuleName { get; set; }

        [DataMember]
        public bool NewRecord { get; set; }

        [DataMember]
        public bool Edit { get; set; }

        [DataMember]
        public bool BeforeSave { get; set; }
    }
}
