using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What a master screen asks for.
    /// </summary>
    [Serializable, DataContract]
    public class MasterRetrieval
    {

    }
}
