using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The product whose alternate and related products are read.
    /// </summary>
    [Serializable, DataContract]
    public class ARProduct
    {
        [DataMember]
        public int ProductId { get; set; }
    }
}
