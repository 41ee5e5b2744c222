using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A value written into many masters at once.
    /// </summary>
    [Serializable, DataContract]
    public class MassUpdate
    {

    }
}
