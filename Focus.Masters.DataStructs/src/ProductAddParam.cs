using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The product settings a master save gathers for the product cache.
    /// </summary>
    [Serializable, DataContract]
    public class ProductAddParam
    {

    }
}
