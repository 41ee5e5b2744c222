using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A numbered field whose next value is asked for.
    /// </summary>
    [Serializable, DataContract]
    public class SaveFieldIncrement
    {

    }
}
