/*
 * Carries one document type pairing between two sides, with the field-level pairs that go with it
 * held as VoucherFieldIdsCollection entries.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class DocumentMapping
    {
        [DataMember]
        public Int32 CurrDocumentTypeId { get; set; }

        [DataMember]
        public Int32 MapDocumentTypeId { get; set; }

        [DataMember]
        public VoucherFieldIdsCollection[] MappedDocumentIds { get; set; }
    }
}
