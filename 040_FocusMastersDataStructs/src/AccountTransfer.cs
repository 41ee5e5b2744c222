using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Accounts moved to another account.
    /// </summary>
    [Serializable, DataContract]
    public class AccountTransfer
    {

    }
}
