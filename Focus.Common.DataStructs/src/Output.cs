using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class Output
    {
        [DataMember]
        public object ReturnData { get; set; }

        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// What the call reports besides its result (a flag, a count, or more values).
        /// </summary>
        [DataMember]
        public object Status { get; set; }
    }
}
