using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Sessions by their ids, as ISessionMgmt.SetSessions hands them to a service (a dictionary on
    /// the wire).
    /// </summary>
    [Serializable]
    public class SessionDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SessionDictionary() { }

        protected SessionDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
