/*
 * StockRate is a serializable data contract of three integer auto-properties: a product id, an
 * inventory tag and a date.
 */
namespace Focus.Transactions.DataStructs
{
    using System;
    using System.Runtime.Serialization;

    [Serializable, DataContract]
    public class StockRate
    {
        // Properties
        [DataMember]
        public int ProductId
        {
            get;
            set;
        }

        [DataMember]
        public int InventoryTag
        {
            get;
            set;
        }

        /// <summary>
        /// The date is kept as an int, like the other dates in these contracts.
        /// </summary>
        [DataMember]
        public int Date
        {
            get;
            set;
        }
}
} 
