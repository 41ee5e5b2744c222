using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// What a role may do with transactions.
    /// </summary>
    [Serializable, DataContract]
    public class TransactionRights
    {
    }
}
