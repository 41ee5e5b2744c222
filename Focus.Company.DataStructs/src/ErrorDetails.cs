using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// One failure of a database update: the kind of object, the message and what was run.
    /// </summary>
    [Serializable, DataContract]
    public class ErrorDetails
    {
        [DataMember]
        public ErrorType Type { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
