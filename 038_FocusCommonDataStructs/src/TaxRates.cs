using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class TaxRates
    {
        [DataMember]
        public int EffectiveDate { get; set; }
    }
}
