using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A posted recurring journal line and the transaction id of the voucher row that posted it.
    /// </summary>
    [Serializable, DataContract]
    public class RJDetailsIdWithTransId
    {
        [DataMember]
        public int RJDetailsId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }
    }
}
