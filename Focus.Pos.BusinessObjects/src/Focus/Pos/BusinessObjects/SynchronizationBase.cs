/*
 * A concrete serializable class with a user id, location id, status and modification stamp. Each
 * property is backed by a private field and has no checks.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    /// <summary>
    /// This class does not derive from SyncBase, although both carry LocationId and a long
    /// ModifiedDate. Code that handles both types must read each type's own members.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SynchronizationBase
    {
        #region Members
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iUserId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iLocationId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        short _iStatusId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        long _iModifiedDate;
        #endregion

        #region Properties
        [DataMember]
        public int UserId { get { return _iUserId; } set { _iUserId = value; } }

        [DataMember]
        public int LocationId { get { return _iLocationId; } set { _iLocationId = value; } }

        [DataMember]
        public short StatusId { get { return _iStatusId; } set { _iStatusId = value; } }

        [DataMember]
        public long ModifiedDate { get { return _iModifiedDate; } set { _iModifiedDate = value; } }
        #endregion
    }
}
