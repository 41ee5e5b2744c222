using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master view (a tree filtered by a condition): its tree id, name, master type, condition text and its condition rows, whether the mobile app shows it, and the error text.
    /// </summary>
    [Serializable, DataContract]
    public class ViewCondition
    {
        [DataMember]
        public int TreeId { get; set; }

        [DataMember]
        public string ViewName { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string Condition { get; set; }

        [DataMember]
        public bool IsAvlblOnMobile { get; set; }

        [DataMember]
        public RuleCondition[] RuleCondition { get; set; }

        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
