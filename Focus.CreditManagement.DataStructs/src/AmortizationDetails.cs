using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The part of an amortisation that goes to one tag: percentage and amount.
    /// </summary>
    [Serializable, DataContract]
    public class AmortizationDetails
    {
        [DataMember]
        public int TagId { get; set; }

        [DataMember]
        public double percentage { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
