/*
 * Holds the string criteria for filtering tax codes. These are the text fields of TaxCodeDetails
 * without Vat and CountryCode, with CountryId kept as an integer.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class TaxCodeFilters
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

        [DataMember]
        public Int32 CountryId { get; set; }
    }
}
