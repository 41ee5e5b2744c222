using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Approval state of a credit limit (iApprovalStatus) and of a user's step in its flow; stored as a byte.
    /// A limit with no authorisation level is written straight as Active (2), the limit in force, so
    /// Active and Approved share that value; New (0) and InProgress (4) are the states still waiting.
    /// </summary>
    [DataContract]
    public enum Status : byte
    {
        [EnumMember]
        New = 0,
        [EnumMember]
        Pending = 1,
        [EnumMember]
        Approved = 2,
        [EnumMember]
        Active = 2,
        [EnumMember]
        Rejected = 3,
        [EnumMember]
        InProgress = 4,
        [EnumMember]
        Aprooved = 5
    }
}
