using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A document set of a voucher type: a named list of layouts printed together (the document
    /// set window saves and loads it through TransMethods.SaveDocumentSet/LoadDocumentSet).
    /// </summary>
    [Serializable, DataContract]
    public class DocumentSetHeader
    {
        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public string DocumentName { get; set; }

        [DataMember]
        public bool EjectPaper { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public DocumentSetBody[] DocumentBody { get; set; }
    }
}
