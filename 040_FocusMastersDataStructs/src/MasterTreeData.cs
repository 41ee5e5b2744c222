using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An entry of the masters' menu tree (IMasterCustomization.GetMastersMenuList).
    /// </summary>
    [Serializable, DataContract]
    public class MasterTreeData
    {
    }
}
