using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A product attribute.
    /// </summary>
    [Serializable, DataContract]
    public class ProdAttributeDtls
    {

    }
}
