using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The sort order of a master's records.
    /// </summary>
    [Serializable, DataContract]
    public class SortingMaster
    {

    }
}
