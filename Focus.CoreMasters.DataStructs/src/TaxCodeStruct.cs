/*
 * Stores a tax code rule in id form: ids for product category, jurisdiction, place of supply,
 * voucher and country, an integer tax code, a decimal Vat, an AffectDate, a sequence number and
 * audit fields. TaxCodeDetails carries the same rule with text in place of most ids.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class TaxCodeStruct
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public Int32 ProductCatId { get; set; }

        [DataMember]
        public Int32 JurisdictionId { get; set; }

        [DataMember]
        public Int32 PlaceOfSupply { get; set; }

        [DataMember]
        public int TaxCode { get; set; }

        [DataMember]
        public decimal Vat { get; set; }

        [DataMember]
        public Int32 VoucherId { get; set; }

        [DataMember]
        public Int32 CountryId { get; set; }

        [DataMember]
        public Int32 AffectDate { get; set; }

        [DataMember]
        public Int32 SequenceNo { get; set; }

        /// <summary>
        /// Creation and modification are each split into separate int date and time fields, unlike
        /// the single Int64 stamps in PriceBookDetails.
        /// </summary>
        [DataMember]
        public int iUserId { get; set; }
        [DataMember]
        public int iCreatedDate { get; set; }
        [DataMember]
        public int iCreatedTime { get; set; }
        [DataMember]
        public int iModifiedDate { get; set; }
        [DataMember]
        public int iModifiedTime { get; set; }
        [DataMember]
        public int iModifiedBy { get; set; }
    }
}
