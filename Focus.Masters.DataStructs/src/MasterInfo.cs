using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master's caption, alias, languages and search settings as the customisation screen updates them (IMasterCustomization.UpdateMasterInfo).
    /// </summary>
    [Serializable, DataContract]
    public class MasterInfo
    {
    }
}
