/*
 * Describes a product within one price book: its id, name, code and default sales unit, a list of
 * per-unit ProductRate entries, and a top-level copy of the ProductRate fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class ProductRateInPriceBook
    {
        [DataMember]
        public Int32 PriceBookId { get; set; }

        [DataMember]
        public Int32 ProductId { get; set; }

        [DataMember]
        public String ProductName { get; set; }

        [DataMember]
        public String ProductCode { get; set; }

        [DataMember]
        public Int32 DefaultSalesUnitId { get; set; }

        /// <summary>
        /// Null until assigned, so a new instance has no list to add to.
        /// </summary>
        [DataMember]
        public List<ProductRate> lstUnitWiseRate { get; set; }

        /// <summary>
        /// These fields repeat ProductRate's members one for one, and nothing here keeps them in
        /// step with lstUnitWiseRate.
        /// </summary>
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
