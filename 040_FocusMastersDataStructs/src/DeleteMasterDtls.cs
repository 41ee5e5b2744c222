using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master or scheme that still uses a master being deleted.
    /// </summary>
    [Serializable, DataContract]
    public class DeleteMasterDtls
    {

    }
}
