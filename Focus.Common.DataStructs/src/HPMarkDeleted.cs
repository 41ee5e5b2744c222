using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A hire-purchase row removed while editing a deal (exchange, down payment, installment or
    /// external finance): the posted document it stands for, sent with the save.
    /// </summary>
    [Serializable, DataContract]
    public class HPMarkDeleted
    {
        [DataMember]
        public Int64 TransactionId { get; set; }

        [DataMember]
        public string VoucherNumber { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public Int64 iRef { get; set; }
    }
}
