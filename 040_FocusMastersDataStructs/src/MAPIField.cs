using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of a table the API save writes.
    /// </summary>
    [Serializable, DataContract]
    public class MAPIField
    {

    }
}
