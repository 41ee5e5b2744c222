using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A document attached to a letter of credit (mCore_LCSupportingDocument).
    /// </summary>
    [Serializable, DataContract]
    public class SupportingDocument
    {
        [DataMember]
        public int SupportingDocID { get; set; }

        [DataMember]
        public DocumentData DocumentData { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
