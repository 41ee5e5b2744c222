/*
 * Holds one unit's rate for a product: the price book detail row id, the unit, the decimal rate,
 * an Int32 stock figure, and the account and tag with their names and codes.
 * ProductRateInPriceBook keeps a list of these in lstUnitWiseRate.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class ProductRate
    {
        [DataMember]
        public Int32 PriceBookDetailedId { get; set; }

        [DataMember]
        public Int32 UnitId { get; set; }

        [DataMember]
        public String UnitName { get; set; }

        [DataMember]
        public decimal Rate { get; set; }

        [DataMember]
        public Int32 Stock { get; set; }

        [DataMember]
        public Int32 AccountId { get; set; }

        [DataMember]
        public String AccountName { get; set; }

        [DataMember]
        public String AccountCode { get; set; }

        [DataMember]
        public Int32 TagId { get; set; }

        [DataMember]
        public String TagName { get; set; }

        [DataMember]
        public String TagCode { get; set; }

    }
}
