/*
 * Returns buyer and seller price books as two separate PriceBookHeader arrays in one serializable
 * object.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
   public class PriceBooks
    {
       [DataMember]
       public PriceBookHeader[] BuyerPriceBook { get; set; }

       [DataMember]
       public PriceBookHeader[] SellerPriceBook { get; set; }
    }
}
