using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master type as the masters customization lists it.
    /// </summary>
    [Serializable, DataContract]
    public class MasterDetails
    {

    }
}
