/*
 * Per-customer limit record; only CustomerAccountId and CustomerLimit are DataMembers, so the
 * other three properties are left out of data-contract serialization.
 */
using System;

namespace Focus.CoreMasters.DataStructs
{
    [System.Runtime.Serialization.DataContract, Serializable]
    public class PDCCustomerDiscount
    {
        [System.Runtime.Serialization.DataMember]
        public int CustomerAccountId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public decimal CustomerLimit { get; set; }

        public int BankAccountId { get; set; }
        public bool dontAllowCustomerLimit { get; set; }

        public int DiscountedAC { get; set; }
    }
}
