using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master tree to create.
    /// </summary>
    [Serializable, DataContract]
    public class Tree
    {

    }
}
