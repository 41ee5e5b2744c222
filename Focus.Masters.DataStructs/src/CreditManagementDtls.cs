using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An account's credit-management settings: its credit limit, the credit-limit authorization of its group, and its limits by FA tag (ID the tag, Tag the limit, Name the credit days).
    /// </summary>
    [Serializable, DataContract]
    public class CreditManagementDtls
    {
        [DataMember]
        public int AccountId { get; set; }
        [DataMember]
        public double CreditLimit { get; set; }
        [DataMember]
        public int CreditLimitAuthId { get; set; }
        [DataMember]
        public IdNamePair[] FATagLimits { get; set; }
        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
