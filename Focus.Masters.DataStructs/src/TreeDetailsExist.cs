using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A tree of a master type already present when masters are imported (MasterGeneration keeps the list).
    /// </summary>
    [Serializable, DataContract]
    public class TreeDetailsExist
    {

    }
}
