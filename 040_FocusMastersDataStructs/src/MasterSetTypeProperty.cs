using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master type's or property's settings as saved and read.
    /// </summary>
    [Serializable, DataContract]
    public class MasterSetTypeProperty
    {

    }
}
