using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// A country or currency of a company: code and name (a country also names its currency).
    /// </summary>
    [Serializable, DataContract]
    public class CompanyPair
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string CurrencyCode { get; set; }
    }
}
