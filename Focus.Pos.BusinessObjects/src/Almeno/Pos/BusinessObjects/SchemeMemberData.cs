/*
 * Serializable data contract with three integer auto-properties and no behaviour of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class SchemeMemberData
    {
        [DataMember]
        public int TransSchemeBody1Id { get; set; }

        [DataMember]
        public int MemberId { get; set; }

        [DataMember]
        public int AppliedDate { get; set; }
    }
}
