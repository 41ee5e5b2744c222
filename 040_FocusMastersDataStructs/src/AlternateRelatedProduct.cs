using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A product's alternate and related products.
    /// </summary>
    [Serializable, DataContract]
    public class AlternateRelatedProduct
    {

    }
}
