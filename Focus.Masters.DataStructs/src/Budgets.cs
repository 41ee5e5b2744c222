using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An account's (or, when IsAccount is false, a product's) budgets: one amount a period start date.
    /// </summary>
    [Serializable, DataContract]
    public class Budgets
    {
        [DataMember]
        public int MasterId { get; set; }
        [DataMember]
        public bool IsAccount { get; set; }
        [DataMember]
        public int[] Dates { get; set; }
        [DataMember]
        public decimal[] Amounts { get; set; }
        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
