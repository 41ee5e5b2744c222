/*
 * Holds an account id with an array of decimal rates. The code fixes neither the array's length
 * nor its order.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class ProductRatesAccountWise
    {
        [DataMember]
        public Int32 AccountId { get; set; }

        [DataMember]
        public decimal[] Rate { get; set; }
    }
}
