/*
 * Defines one rule on a master field. It holds the rule's branches in RuleBody and bool switches
 * for the events it applies to: load, enter, leave, before save, before delete, edit, new record
 * and group creation. It also has an active switch, a DoNotCheckCondition flag and a list of
 * deleted condition ids. The nested MessageAction enum is not a data member and adds nothing to
 * the serialized form.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class Rules
    {
        /// <summary>
        /// What a rule body's message does (RuleBody.MessageType): tells, asks to go on, or stops
        /// the save; no source gives the numbers.
        /// </summary>
        public enum MessageAction : byte
        {
            /// <summary>
            /// Values are set explicitly, so reordering members keeps each number; its full name is
            /// Rules.MessageAction.
            /// </summary>
            Intimation = 1,
            Conformation = 2,
            StopSaving = 3
        }

        [DataMember]
        public RuleBody[] RuleBody { get; set; }

        [DataMember]
        public int FieldId { get; set; }


        [DataMember]
        public bool BeforeDelete { get; set; }

        [DataMember]
        public bool BeforeSave { get; set; }

        [DataMember]
        public bool CreateGroup { get; set; }

        /// <summary>
        /// Null unless set, so readers check for null before they iterate it.
        /// </summary>
        [DataMember]
        public int[] DeletedRuleConditions { get; set; }

        [DataMember]
        public bool DoNotCheckCondition { get; set; }

        [DataMember]
        public bool Edit { get; set; }

        [DataMember]
        public bool IsRuleActive { get; set; }

        [DataMember]
        public int LinkType { get; set; }

        [DataMember]
        public bool Load { get; set; }

        [DataMember]
        public bool NewRecord { get; set; }

        /// <summary>
        /// OldRuleId sits beside RuleId, in the same pattern as the Old ids on conditions and
        /// formatting.
        /// </summary>
        [DataMember]
        public int OldRuleId { get; set; }

        [DataMember]
        public int RuleId { get; set; }

        [DataMember]
        public string RuleName { get; set; }

        [DataMember]
        public bool onEnter { get; set; }

        [DataMember]
        public bool onLeave { get; set; }
    }
}
