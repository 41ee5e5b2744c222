using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What depends on a master (IMasterCustomization.GetShowDependenciesDtls).
    /// </summary>
    [Serializable, DataContract]
    public class MasterDependencies
    {
    }
}
