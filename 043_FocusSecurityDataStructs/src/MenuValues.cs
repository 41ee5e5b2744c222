using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A menu with its value for the role screens.
    /// </summary>
    [Serializable, DataContract]
    public class MenuValues
    {
    }
}
