using System;
using System.Runtime.Serialization;

//***************************************************************************
// CLASS NAME       : InboxOutboxStatus
// DESCRIPTION      : For getting the details of Operations and status flag stored.
//***************************************************************************
namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// Enum members travel by name. Renaming or removing one breaks peers that still send the old
    /// name.
    /// </summary>
    [Serializable]
    [DataContract]    
    public enum InboxOutboxStatus
    {
        [EnumMember]
        Inbox,
        [EnumMember]
        Outbox,
        [EnumMember]
        Sent,
        [EnumMember]
        Posted,
        [EnumMember]
        OutboxRejected,
        [EnumMember]
        InboxRejected,
        [EnumMember]
        SentRejected,
        [EnumMember]
        DeleteRejected,
        [EnumMember]
        VoucherDeleted
    }
}
