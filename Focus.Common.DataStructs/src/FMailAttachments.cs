using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A file sent with a mail: its name and content.
    /// </summary>
    [Serializable, DataContract]
    public class FMailAttachments
    {
        [DataMember]
        public string AttachmentName { get; set; }

        [DataMember]
        public byte[] Attachment { get; set; }
    }
}
