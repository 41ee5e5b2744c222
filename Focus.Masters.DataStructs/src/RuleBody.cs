/*
 * Groups one rule branch's conditions, messages, alert channels and field formatting; the three
 * arrays stay null until set.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    /// <summary>
    /// One branch of a rule: its conditions (all stored under RuleConditionId).
    /// </summary>
    public class RuleBody
    {
        [DataMember]
        public int RuleConditionId { get; set; }

        [DataMember]
        public RuleCondition[] RuleCondition { get; set; }


        [DataMember]
        public string AlertMessage { get; set; }

        [DataMember]
        public string GeneralMessage { get; set; }

        /// <summary>
        /// Intended to hold Rules.MessageAction values 1 to 3; the default of 0 matches none of
        /// them.
        /// </summary>
        [DataMember]
        public byte MessageType { get; set; }


    

        [DataMember]
        public RuleAlertBody[] RuleAlertBody { get; set; }

        [DataMember]
        public RuleFormatting[] RuleFormatting { get; set; }
    }
}
