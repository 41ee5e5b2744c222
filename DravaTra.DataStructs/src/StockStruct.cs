/*
 * Holds one stock quantity, as decimal, for a product, a date, a warehouse and two further int
 * ids, with the batch id alone held as a long.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Data Structure for Stock
    /// </summary>
    [DataContract]
    [Serializable]
    public class StockStruct
    {
        [DataMember]
        public decimal dQuantity { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public int iDate { get; set; }

        [DataMember]
        public int iWareHouseId { get; set; }

        [DataMember]
        public int iDepId { get; set; }

        [DataMember]
        public int iUseId { get; set; }

        /// <summary>
        /// A long, unlike the int ids above, so batch ids beyond the int range fit.
        /// </summary>
        [DataMember]
        public long iBatchId { get; set; }

    }
}
