using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The extra tabs of a master's window (the company window keeps one, unused).
    /// </summary>
    [Serializable, DataContract]
    public class OtherMasterTabs
    {
    }
}
