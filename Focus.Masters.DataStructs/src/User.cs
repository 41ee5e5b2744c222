using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Named by an alias line of ManageCredit, which reads no member of it.
    /// </summary>
    [Serializable, DataContract]
    public class User
    {
    }
}
