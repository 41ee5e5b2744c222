using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The structure of a master screen.
    /// </summary>
    [Serializable, DataContract]
    public class MasterScreenStructure
    {

    }
}
