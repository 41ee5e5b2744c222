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
        VoucherDeleted,
        // 006's DataSyncInboxOutbox: the statuses its inbox/outbox rows are read and set in (a
        // voucher changed since sent, resolved, modified, to be reposted, downloaded, failed,
        // pending, held, rejected, unconfirmed, processed, incomplete, to post); no source gives
        // the numbers: numbered on. SENT and the rejected ones are the statuses above under the
        // names its other pieces give them.
        [EnumMember]
        Dirty,
        [EnumMember]
        Resolved,
        [EnumMember]
        Modified,
        [EnumMember]
        RepostingRequired,
        [EnumMember]
        Downloaded,
        [EnumMember]
        InboxOutboxError,
        [EnumMember]
        Pending,
        [EnumMember]
        Held,
        [EnumMember]
        Rejected,
        [EnumMember]
        UNCONFIRMED,
        [EnumMember]
        PROCESSED,
        [EnumMember]
        INCOMPLETE,
        [EnumMember]
        POST,
        SENT = Sent,
        RejectedInbox = InboxRejected,
        RejectedOutbox = OutboxRejected
    }
}
