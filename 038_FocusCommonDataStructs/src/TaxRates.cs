using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class TaxRates
    {
        [DataMember]
        public string EffectiveDate { get; set; }
    }
}
