/*
 * Describes one segment of an auto-increment value: where it starts, how many characters it takes,
 * its place in the sequence, and its type and value.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One part of an auto-increment field's value (cCore_FieldIncrement).
    /// </summary>
    [Serializable, DataContract]
    public class FieldIncrement
    {
        [DataMember]
        public int FieldID { get; set; }

        /// <summary>
        /// NumberOfChars, Sequence and StartPosition are bytes, so each only holds 0 to 255.
        /// </summary>
        [DataMember]
        public byte NumberOfChars { get; set; }

        [DataMember]
        public int OldFieldID { get; set; }

        [DataMember]
        public byte Sequence { get; set; }

        [DataMember]
        public byte StartPosition { get; set; }

        [DataMember]
        public byte Type { get; set; }

        [DataMember]
        public int TypeID { get; set; }

        /// <summary>
        /// A string, so numeric segments are carried as text too.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }
}
