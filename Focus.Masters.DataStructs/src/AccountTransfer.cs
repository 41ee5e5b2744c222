using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Accounts whose postings are moved to another account.
    /// </summary>
    [Serializable, DataContract]
    public class AccountTransfer
    {
        [DataMember]
        public int[] FromAccountIds { get; set; }
        [DataMember]
        public int ToAccountId { get; set; }
    }
}
