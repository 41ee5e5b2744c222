using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class DefaultCurrency
    {
        [DataMember]
        public decimal GeneralRoundOff { get; set; }

        [DataMember]
        public int RoundingType { get; set; }
    }
}
