using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A document kept in a grid cell: its file name and contents.
    /// </summary>
    [Serializable, DataContract]
    public class DocumentData
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public byte[] FileData { get; set; }
    }
}
