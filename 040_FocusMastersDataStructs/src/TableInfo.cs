using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A table of a master whose data is read.
    /// </summary>
    [Serializable, DataContract]
    public class TableInfo
    {

    }
}
