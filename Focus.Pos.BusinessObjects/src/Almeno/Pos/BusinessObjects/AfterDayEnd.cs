/*
 * Byte-sized choice of action after day end; None holds zero, the default.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public enum AfterDayEnd : byte
    {
        None,
        ShutDown,
        Logout
    }
}
