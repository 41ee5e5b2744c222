/*
 * Defines a serializable record pairing integer ids and text labels with two decimal amounts. It
 * holds data only.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable, DataContract]
    public class ProductProfit
    {
        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public int iItemCategory { get; set; }

        /// <summary>
        /// Holds a string despite the integer-style prefix used by the int ids around it.
        /// </summary>
        [DataMember]
        public string iItemCategoryName { get; set; }

        [DataMember]
        public decimal fProfitPercentage { get; set; }

        [DataMember]
        public decimal fMaxQuantity { get; set; }
    }
}
