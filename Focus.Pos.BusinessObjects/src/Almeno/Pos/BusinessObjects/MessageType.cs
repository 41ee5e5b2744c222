/*
 * Serializable message filters; Dummy takes zero, so Read starts at one.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum MessageType
    {
        Dummy,
        Read,
        Unread,
        ReadAndUnread
    }
}
