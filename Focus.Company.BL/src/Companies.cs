using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Company.BL
{
    /// <summary>
    /// The companies the login and company windows list and open. The program's own database
    /// (DatabaseWrapper's company -2) keeps every company's years (tCore_Company_Details: the
    /// year's code, year id, accounting date) under its company (mCore_Company: name, calendar);
    /// each company's own database keeps its years, company row, languages
    /// (cCore_LanguageSupported), users (mSec_Users, the POS users in mSec_UsersPOS) and
    /// preferences (cCore_PreferenceVal_year). A company id is its year's code read in base 36
    /// (FConvert.CompanyIdFromCode), as the windows compute it.
    /// </summary>
    public class Companies
    {
        private const int ERP_DATABASE = -2;

        /// <summary>
        /// Every company year the program's database holds, or only the years of the code given
        /// (a restored, migrated or new company); ordered by code, so each later year follows its
        /// company's first year.
        /// </summary>
        public CompanyList[] GetAllCompanies(string strCompanyCode, ref string strErrorMsg)
        {
            try
            {
                string strSql = @"select d.sCompanyCode, d.iYearId, d.iAccountingDate, c.sCompanyName, isnull(c.iCalendarType, 1) iCalendarType
                    from tCore_Company_Details d with (ReadUncommitted) join mCore_Company c with (ReadUncommitted) on c.iCompanyId = d.iCompanyId";
                object[] arrValues = new object[0];
                if (!string.IsNullOrEmpty(strCompanyCode))
                {
                    strSql += " where d.sCompanyCode = @p0";
                    arrValues = new object[] { strCompanyCode };
                }
                DataTable dtYears = ParameterizedSql.Table(DatabaseWrapper.GetDatabase(ERP_DATABASE), null, strSql + " order by d.sCompanyCode", arrValues);
                Dictionary<string, AllLanguagues[]> dicLanguages = new Dictionary<string, AllLanguagues[]>();
                return ToCompanyList(dtYears, iCompanyId =>
                {
                    // all years of a company share its database: its languages are read once
                    string strDatabase = DatabaseWrapper.GetCompanyCode(iCompanyId);
                    if (!dicLanguages.ContainsKey(strDatabase))
                        dicLanguages[strDatabase] = GetCompanyLanguages(iCompanyId);
                    return dicLanguages[strDatabase];
                });
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The company list of the year rows (sCompanyCode, iYearId, iAccountingDate,
        /// sCompanyName, iCalendarType): each year a row whose id is its code's; a later year
        /// (year id above 0) is a child of its company's first year.
        /// </summary>
        public static CompanyList[] ToCompanyList(DataTable dtYears, Func<int, AllLanguagues[]> getLanguages)
        {
            List<CompanyList> lstCompanies = new List<CompanyList>();
            foreach (DataRow drYear in dtYears.Rows)
            {
                string strCode = Convert.ToString(drYear["sCompanyCode"]);
                int iCompanyId = FConvert.CompanyIdFromCode(strCode);
                int iYearId = ParameterizedSql.ToInt(drYear["iYearId"]);
                int iAccountingDate = ParameterizedSql.ToInt(drYear["iAccountingDate"]);
                lstCompanies.Add(new CompanyList
                {
                    Code = strCode,
                    Name = Convert.ToString(drYear["sCompanyName"]),
                    ChildCompanyId = iCompanyId,
                    ParentCompanyId = iYearId > 0 ? iCompanyId - iYearId : 0,
                    FiscalDate = iAccountingDate,
                    CalendarDate = new Date(iAccountingDate, (CalendarType)ParameterizedSql.ToInt(drYear["iCalendarType"])),
                    arrAllLanguagues = getLanguages(iCompanyId)
                });
            }
            return lstCompanies.ToArray();
        }

        /// <summary>
        /// The languages the company supports, each by its SupportedLanguages name (the windows
        /// look its caption up by that name) and culture.
        /// </summary>
        public AllLanguagues[] GetCompanyLanguages(int iCompanyId)
        {
            return ToLanguages(ParameterizedSql.Table(DatabaseWrapper.GetDatabase(iCompanyId), null,
                "select iLanguageId, bDefault from cCore_LanguageSupported with (ReadUncommitted) order by iLanguageId"));
        }

        /// <summary>
        /// The language rows (iLanguageId, bDefault) as the windows list them.
        /// </summary>
        public static AllLanguagues[] ToLanguages(DataTable dtLanguages)
        {
            return dtLanguages.Rows.Cast<DataRow>().Select(drLanguage =>
            {
                SupportedLanguages eLanguage = (SupportedLanguages)ParameterizedSql.ToInt(drLanguage["iLanguageId"]);
                return new AllLanguagues
                {
                    iLanguageId = (int)eLanguage,
                    sLanguageName = eLanguage.ToString(),
                    bDefault = drLanguage["bDefault"] != DBNull.Value && Convert.ToBoolean(drLanguage["bDefault"]),
                    sLanguageCulture = Enum.IsDefined(typeof(SupportedLanguages), eLanguage) ? EnumUtils.DescriptionOf(eLanguage) : string.Empty
                };
            }).ToArray();
        }

        /// <summary>
        /// The number of languages the company supports.
        /// </summary>
        public LanguageDetails GetLanguageDetails(int iCompanyId, ref string strErrorMsg)
        {
            try
            {
                return new LanguageDetails
                {
                    iLanguageCount = ParameterizedSql.ToInt(ParameterizedSql.Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null,
                        "select count(iLanguageId) from cCore_LanguageSupported with (ReadUncommitted)"))
                };
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The company as the login takes it over after sign-in: its row and this year's
        /// (accounting date, modules, calendar, location, logo, customer portal link, the country
        /// the transaction screens compare as GlobalPref.Country), the ids
        /// of its years and its languages (the default one as its language).
        /// </summary>
        public CompanyStruct GetCompanyDetails(int iCompanyId, ref string strErrorMsg)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                DataTable dtCompany = ParameterizedSql.Table(objDb, null, @"select c.sCompanyName, c.pLogo, isnull(c.iCalendarType, 1) iCalendarType,
                    isnull(c.iLocationId, 0) iLocationId, isnull(c.sCustomerPortalLink, '') sCustomerPortalLink, d.iAccountingDate, isnull(d.iModulesImplemented, 0) iModulesImplemented,
                    isnull((select b.sCode from mCore_Country b with (ReadUncommitted) where b.iMasterId = d.iCountryId), '') sCountry
                    from mCore_Company c with (ReadUncommitted) cross join tCore_Company_Details d with (ReadUncommitted) where d.iYearId = @p0", (int)FConvert.GetYearId(iCompanyId));
                if (dtCompany.Rows.Count == 0)
                {
                    strErrorMsg = string.Format("The company {0} is not in its database.", FConvert.CompanyCodeFromId(iCompanyId));
                    return null;
                }
                DataRow drCompany = dtCompany.Rows[0];
                AllLanguagues[] arrLanguages = GetCompanyLanguages(iCompanyId);
                AllLanguagues objDefault = arrLanguages.FirstOrDefault(p => p.bDefault);
                return new CompanyStruct
                {
                    CompanyID = iCompanyId,
                    CompanyCode = FConvert.CompanyCodeFromId(iCompanyId),
                    CompanyName = Convert.ToString(drCompany["sCompanyName"]),
                    CompanyLogo = drCompany["pLogo"] == DBNull.Value ? null : (byte[])drCompany["pLogo"],
                    CalenderType = (byte)ParameterizedSql.ToInt(drCompany["iCalendarType"]),
                    LocationId = ParameterizedSql.ToInt(drCompany["iLocationId"]),
                    CustomerPortalLink = Convert.ToString(drCompany["sCustomerPortalLink"]),
                    CountryPair = new CompanyPair { Code = Convert.ToString(drCompany["sCountry"]) },
                    FiscalPeriod = ParameterizedSql.ToInt(drCompany["iAccountingDate"]),
                    ModulesImplemented = ParameterizedSql.ToInt(drCompany["iModulesImplemented"]),
                    bIsChildCompnay = FConvert.GetYearId(iCompanyId) > 0,
                    YearIds = ParameterizedSql.Table(objDb, null, "select iYearId from tCore_Company_Details with (ReadUncommitted) order by iYearId")
                        .Rows.Cast<DataRow>().Select(p => ParameterizedSql.ToInt(p["iYearId"])).ToArray(),
                    Languages = arrLanguages,
                    LanguageId = objDefault == null ? 0 : objDefault.iLanguageId
                };
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The user the login names, before sign-in: its id, language and alternate language,
        /// whether it is a POS user (its POS rows), and this year's preference value of the
        /// category and field the window asks (whether outlet and counter come from the machine).
        /// A user not found answers an empty record (id 0).
        /// </summary>
        public AlterLanguageAndPosUser GetUserLanguageAndPos(int iCompanyId, string strUserName, int iCategory, int iFieldId, ref string strErrorMsg)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                AlterLanguageAndPosUser objUser = new AlterLanguageAndPosUser();
                DataTable dtUser = ParameterizedSql.Table(objDb, null, @"select u.iUserId, isnull(u.iLanguage, 0) iLanguage, isnull(u.iAltLanguage, 0) iAltLanguage,
                    (select count(1) from mSec_UsersPOS p with (ReadUncommitted) where p.iUserId = u.iUserId) iPosRows
                    from mSec_Users u with (ReadUncommitted) where u.sLoginName = @p0", strUserName ?? string.Empty);
                if (dtUser.Rows.Count == 0)
                    return objUser;
                DataRow drUser = dtUser.Rows[0];
                objUser.UserId = ParameterizedSql.ToInt(drUser["iUserId"]);
                objUser.UserLanguage = ParameterizedSql.ToInt(drUser["iLanguage"]);
                objUser.UserAlterLanguage = ParameterizedSql.ToInt(drUser["iAltLanguage"]);
                objUser.PosUser = ParameterizedSql.ToInt(drUser["iPosRows"]) > 0 ? 1 : 0;
                objUser.PrefValMacAddr = ParameterizedSql.ToInt(ParameterizedSql.Scalar(objDb, null,
                    string.Format("select iValue from cCore_PreferenceVal{0} with (ReadUncommitted) where iCategory = @p0 and iFieldId = @p1", FConvert.GetSuffix(iCompanyId)), iCategory, iFieldId));
                return objUser;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }
    }
}
