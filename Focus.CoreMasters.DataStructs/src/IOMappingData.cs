/*
 * Groups id pairings that travel together as one unit. Account and product pairs share the
 * AccProdMapping shape, while voucher and tag pairs share DocumentTypeMapping. Each class is
 * marked both [Serializable] and [DataContract], so the data contract serializer writes only the
 * [DataMember] properties and binary serialization writes every field.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class AccProdMapping
    {
        [DataMember]
        public int CurrentMasterId { get; set; }

        [DataMember]
        public int MappedMasterId { get; set; }
    }

    [Serializable]
    [DataContract]
    public class DocumentTypeMapping
    {
        [DataMember]
        public int CurrDocTypeId { get; set; }

        [DataMember]
        public int MapDocTypeId { get; set; }

        [DataMember]
        public int CurrDocId { get; set; }

        [DataMember]
        public int MapDocId { get; set; }

        [DataMember]
        public bool IsConfirmBeforePosting { get; set; }
    }

    [Serializable]
    [DataContract]
    public class IOMappingData
    {
        [DataMember]
        public AccProdMapping[] objAccountMapping { get; set; }

        [DataMember]
        public AccProdMapping[] objProductMapping { get; set; }

        [DataMember]
        public DocumentTypeMapping[] objVoucherMapping { get; set; }

        /// <summary>
        /// Reuses DocumentTypeMapping for tags, so each tag pair also carries CurrDocId, MapDocId
        /// and IsConfirmBeforePosting.
        /// </summary>
        [DataMember]
        public DocumentTypeMapping[] objTagsMapping { get; set; }
    }
}
