using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class TaxRates
    {
        [DataMember]
        public int EffectiveDate { get; set; }

        // a rate's tags and kind, as the voucher entry screen picks a row's VAT rate by them:
        // the jurisdiction and place-of-supply tags, the tax category and code, the type (1 normal,
        // 2 reverse charge) and the rate in percent
        [DataMember]
        public int Jurisdiction { get; set; }

        [DataMember]
        public int Place { get; set; }

        [DataMember]
        public int TaxCat { get; set; }

        [DataMember]
        public int TaxCode { get; set; }

        [DataMember]
        public short Type { get; set; }

        [DataMember]
        public decimal Perc { get; set; }
    }
}
