using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The servers the program's services run on.
    /// </summary>
    [Serializable, DataContract]
    public class ServSetting
    {
    }
}
