/*
 * Describes how a rule formats or constrains one field: its looks (alignment, colours, font,
 * casing, caption, tooltip, banner) and its state flags (enabled, hidden, mandatory, spell check).
 * It also holds a regular expression with its error message, and a value whose kind is given by
 * CompareWith.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class RuleFormatting
    {
        [DataMember]
        public int Alignment { get; set; }

        [DataMember]
        public string BackColor { get; set; }

        [DataMember]
        public string BannerText { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public int CharacterCasing { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        /// <summary>
        /// Font is a raw byte array that is null until set; this class does not say how it is
        /// encoded.
        /// </summary>
        [DataMember]
        public byte[] Font { get; set; }

        [DataMember]
        public bool Hidden { get; set; }

        [DataMember]
        public int LinkID { get; set; }

        [DataMember]
        public bool Mandatory { get; set; }

        [DataMember]
        public string RegularExpression { get; set; }

        [DataMember]
        public bool Spellcheck { get; set; }

        [DataMember]
        public string ToolTip { get; set; }

        [DataMember]
        public string Value { get; set; }
    

        [DataMember]
        public CompareWith ValueType { get; set; }

        /// <summary>
        /// As in RuleCondition, OldLinkID and OldFieldId sit beside LinkID and FieldId, and a
        /// RuleCondtionId is carried as well.
        /// </summary>
        [DataMember]
        public int OldLinkID { get; set; }

        [DataMember]
        public int OldFieldId { get; set; }

        [DataMember]
        public int RuleCondtionId { get; set; }
    }
}
