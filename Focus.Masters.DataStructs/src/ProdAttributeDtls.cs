using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A product attribute (mCore_Product_Attrs): the product, the attribute's number, its name and code.
    /// </summary>
    [Serializable, DataContract]
    public class ProdAttributeDtls
    {
        [DataMember]
        public int MasterId { get; set; }
        [DataMember]
        public int AttrNo { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Code { get; set; }
    }
}
