using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A customer's ageing in one currency (transaction, base or local): the column heads, the due and the overdue rows.
    /// </summary>
    [Serializable, DataContract]
    public class AgeingAnalysisDynamic
    {
        [DataMember]
        public string CurrencyName { get; set; }

        [DataMember]
        public List<object[]> Fields { get; set; }

        [DataMember]
        public List<object[]> AmountDue { get; set; }

        [DataMember]
        public List<object[]> AmountOverDue { get; set; }
    }
}
