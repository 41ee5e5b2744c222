using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A logged-in session as the services keep it (by session id).
    /// </summary>
    [Serializable, DataContract]
    public class Session
    {
    }
}
