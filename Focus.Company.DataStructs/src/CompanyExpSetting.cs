using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// What a company is duplicated from: the code of the company whose settings, users, master
    /// data and workflow authorisation the new company takes over.
    /// </summary>
    [Serializable, DataContract]
    public class CompanyExpSetting
    {
        [DataMember]
        public string OldCompanyCode { get; set; }
    }
}
