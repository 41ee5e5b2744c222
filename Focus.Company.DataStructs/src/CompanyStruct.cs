/*
 * Holds a company's settings as one serializable object: identity and logo, database path, child
 * flag, fiscal, closing and creation dates, calendar type, login and security options, languages,
 * currency and country pairs, portal link, two AdFile name/content pairs, organisation and
 * location ids, and year ids.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// A company's settings: what the new-company window saves and the login takes over after sign-in.
    /// </summary>
    [Serializable, DataContract]
    public class CompanyStruct
    {
        [DataMember]
        public int CompanyID { get; set; }

        [DataMember]
        public string CompanyCode { get; set; }

        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public byte[] CompanyLogo { get; set; }

        [DataMember]
        public string DbPath { get; set; }

        [DataMember]
        public bool bIsChildCompnay { get; set; }

        [DataMember]
        public int FiscalPeriod { get; set; }

        /// <summary>
        /// ClosingDate and CreatedDate are ints like FiscalPeriod, so dates travel in an encoded
        /// numeric form that callers convert themselves.
        /// </summary>
        [DataMember]
        public int ClosingDate { get; set; }

        [DataMember]
        public int CreatedDate { get; set; }

        [DataMember]
        public byte CalenderType { get; set; }

        [DataMember]
        public bool MonthlyAcctClosing { get; set; }

        [DataMember]
        public bool DonotAllowRememberCredentials { get; set; }

        [DataMember]
        public bool HideUnauthorizedCompany { get; set; }

        [DataMember]
        public int SecurityLevel { get; set; }

        [DataMember]
        public string SUserPassword { get; set; }

        /// <summary>
        /// Languages lists all the company's languages as AllLanguagues entries, while LanguageId
        /// is a separate single id.
        /// </summary>
        [DataMember]
        public AllLanguagues[] Languages { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public CompanyPair Currency { get; set; }

        [DataMember]
        public CompanyPair CountryPair { get; set; }

        [DataMember]
        public string CustomerPortalLink { get; set; }

        /// <summary>
        /// Each AdFileName pairs with the AdFile of the same number: the name is a string and the
        /// content raw bytes, serialized whole.
        /// </summary>
        [DataMember]
        public string AdFileName1 { get; set; }

        [DataMember]
        public string AdFileName2 { get; set; }

        [DataMember]
        public byte[] AdFile1 { get; set; }

        [DataMember]
        public byte[] AdFile2 { get; set; }

        [DataMember]
        public int OrganizationId { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int ModulesImplemented { get; set; }

        [DataMember]
        public int[] YearIds { get; set; }

        [DataMember]
        public bool ShowPDCPopup { get; set; }

        [DataMember]
        public bool ShowPostRJPopup { get; set; }
    }
}
