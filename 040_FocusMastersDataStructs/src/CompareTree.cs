using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Two trees of a master compared.
    /// </summary>
    [Serializable, DataContract]
    public class CompareTree
    {

    }
}
