using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A new master's definition (IMasterCustomization.SaveMaster).
    /// </summary>
    [Serializable, DataContract]
    public class MasterDef
    {
    }
}
