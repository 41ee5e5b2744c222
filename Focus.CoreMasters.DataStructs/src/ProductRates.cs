/*
 * Pairs a product id with a single decimal rate, with no unit, account or tag attached.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
   public class ProductRates
    {
       [DataMember]
       public Int32 ProductId { get; set; }

       [DataMember]
       public Decimal Rate { get; set; }      

    }
}
