using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Raised by a service when the session id it is given is not (or no longer) valid; sent to the
    /// client as a FaultException of this type.
    /// </summary>
    [Serializable]
    public class InvalidSessionException : Exception
    {
        public InvalidSessionException(string message) : base(message) { }

        protected InvalidSessionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
