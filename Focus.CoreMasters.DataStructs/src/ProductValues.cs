/*
 * Gives the fourteen decimal values Val0 to Val13 for one product in one price book. These are the
 * same slots that PriceBookDetails and PriceBookDetailsForIntegration carry.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class ProductValues
    {
        [DataMember]
        public Int32 PriceBookId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        /// <summary>
        /// Decimals default to 0, so an unset slot serializes as 0 and a reader cannot tell an
        /// empty slot from a real zero.
        /// </summary>
        [DataMember]
        public decimal Val0 { get; set; }

        [DataMember]
        public decimal Val1 { get; set; }

        [DataMember]
        public decimal Val2 { get; set; }

        [DataMember]
        public decimal Val3 { get; set; }

        [DataMember]
        public decimal Val4 { get; set; }

        [DataMember]
        public decimal Val5 { get; set; }

        [DataMember]
        public decimal Val6 { get; set; }

        [DataMember]
        public decimal Val7 { get; set; }

        [DataMember]
        public decimal Val8 { get; set; }

        [DataMember]
        public decimal Val9 { get; set; }

        [DataMember]
        public decimal Val10 { get; set; }

        [DataMember]
        public decimal Val11 { get; set; }

        [DataMember]
        public decimal Val12 { get; set; }

        [DataMember]
        public decimal Val13 { get; set; }
    }
}
