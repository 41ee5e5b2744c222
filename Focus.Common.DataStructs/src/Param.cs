using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// An object graph packed by Compression for the trip between client and service.
    /// </summary>
    [Serializable, DataContract]
    public class Param
    {
        [DataMember]
        public byte[] Data { get; set; }
    }
}
