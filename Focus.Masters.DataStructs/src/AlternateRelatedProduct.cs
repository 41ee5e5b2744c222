using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A product's alternate and related products (mCore_AlternateRelatedProduct, type 1 alternate, 2 related).
    /// </summary>
    [Serializable, DataContract]
    public class AlternateRelatedProduct
    {
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public int[] AlternateProducts { get; set; }
        [DataMember]
        public int[] RelatedProducts { get; set; }
        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
