using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The roles of a company carried to another in one file.
    /// </summary>
    [Serializable, DataContract]
    public class ExportRoles
    {
    }
}
