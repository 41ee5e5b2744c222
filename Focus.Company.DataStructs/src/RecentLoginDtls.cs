using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// A remembered login on this machine: user, languages and POS outlet/counter per company.
    /// </summary>
    [Serializable, DataContract]
    public class RecentLoginDtls
    {
        [DataMember]
        public string CompanyCode { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string RememberPwd { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public int AlternateLanguageId { get; set; }

        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public int CounterId { get; set; }
    }
}
