using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Field values of masters.
    /// </summary>
    [Serializable, DataContract]
    public class MasterValues
    {

    }
}
