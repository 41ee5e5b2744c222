using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The company this machine opens by default (ERPXML/DefaultStartup.xml); no code: none.
    /// </summary>
    [Serializable, DataContract]
    public class DefaultStartupDtls
    {
        [DataMember]
        public string CompanyCode { get; set; }
    }
}
