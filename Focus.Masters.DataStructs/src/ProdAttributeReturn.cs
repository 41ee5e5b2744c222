using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The attributes of a product (the attribute members a product is saved with).
    /// </summary>
    [Serializable, DataContract]
    public class ProdAttributeReturn
    {
        [DataMember]
        public List<ProdAttributeDtls> ProdAttributes { get; set; }
    }
}
