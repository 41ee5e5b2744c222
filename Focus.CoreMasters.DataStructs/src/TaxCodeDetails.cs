/*
 * Describes a tax code row in text form: voucher type, product category, jurisdiction, place of
 * supply, tax code and VAT are all strings, plus a country code and id, an AffectDate and a
 * sequence number.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class TaxCodeDetails
    {
        [DataMember]
        public String VoucherType { get; set; }

        [DataMember]
        public String ProductCat { get; set; }

        [DataMember]
        public String Jurisdiction { get; set; }

        [DataMember]
        public String PlaceOfSupply { get; set; }

        [DataMember]
        public String TaxCode { get; set; }

        /// <summary>
        /// Vat is text here, while TaxCodeStruct holds it as a decimal.
        /// </summary>
        [DataMember]
        public String Vat { get; set; }

        [DataMember]
        public String CountryCode { get; set; }

        [DataMember]
        public Int32 CountryId { get; set; }

        [DataMember]
        public Int32 AffectDate { get; set; }

        [DataMember]
        public Int32 SequenceNo { get; set; }

    }
}
