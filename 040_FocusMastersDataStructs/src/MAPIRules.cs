using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A rule of a master type the API save checks.
    /// </summary>
    [Serializable, DataContract]
    public class MAPIRules
    {

    }
}
