using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// A company recently opened on this machine, with the login remembered for it.
    /// </summary>
    [Serializable, DataContract]
    public class RecentCompanyList
    {
        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public string CompanyCode { get; set; }

        [DataMember]
        public int AccountingDate { get; set; }

        [DataMember]
        public string AccountingPeriod { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string RememberMe { get; set; }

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

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public bool HideUnAuthorizedCompany { get; set; }

        [DataMember]
        public bool IsAccessCodeLogin { get; set; }

        /// <summary>
        /// The company the program starts with on this machine (one at most).
        /// </summary>
        [DataMember]
        public bool IsStartupDefaultCompany { get; set; }

        [DataMember]
        public CalendarType CalenderType { get; set; }

        /// <summary>
        /// The company as the recent list and the status bar name it: name and code.
        /// </summary>
        public string Caption
        {
            get { return string.Format("{0} ({1})", CompanyName, CompanyCode); }
        }
    }
}
