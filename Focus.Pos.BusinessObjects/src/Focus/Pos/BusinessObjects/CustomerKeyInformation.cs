/*
 * Serializable record that pairs a provider id and an outlet (id and name) with a customer key
 * string, with no behavior of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CustomerKeyInformation
    {
        [DataMember]
        public int ProviderId { get; set; }

        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public string OutletName { get; set; }

        [DataMember]
        public string CustomerKey { get; set; }
    }
}
