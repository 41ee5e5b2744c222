/*
 * Carries what the company list needs for one company: code and name, parent and child company
 * ids, fiscal date as an int and calendar date as a Date, a hidden flag, a remember-credentials
 * flag, and the company's languages.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// A company as the company list shows it (tree of parent and child companies).
    /// </summary>
    [Serializable, DataContract]
    public class CompanyList
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int ParentCompanyId { get; set; }

        [DataMember]
        public int ChildCompanyId { get; set; }

        [DataMember]
        public int FiscalDate { get; set; }

        [DataMember]
        public Date CalendarDate { get; set; }

        [DataMember]
        public bool HiddenCompany { get; set; }

        /// <summary>
        /// The login screen copies this into bAllowRem in GetAllowRemmberSetting, so true there
        /// means remembering is not allowed.
        /// </summary>
        [DataMember]
        public bool DonotAllowRememberCredentials { get; set; }

        /// <summary>
        /// The login screen takes the entry with bDefault set as the company's default language, so
        /// at least one entry must have it.
        /// </summary>
        [DataMember]
        public AllLanguagues[] arrAllLanguagues { get; set; }
    }
}
