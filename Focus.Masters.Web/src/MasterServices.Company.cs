using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Company.BL;
using Focus.Company.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The company codes (ServiceType.Company and, from the login window, ServiceType.Master: both
    /// take this binding) of the start path, handed to Focus.Company.BL's Companies. The login
    /// window lists and opens companies before there is a session: they name the company. Codes
    /// with no store here answer null.
    /// </summary>
    public partial class MasterServices
    {
        private static Param ServeCompany(Object[] arrParams)
        {
            string strErrorMsg = string.Empty;
            Companies objCompanies = new Companies();
            object objResult;
            switch ((CompanyMethods)arrParams[0])
            {
                // the login windows' company list (a refresh flag), or the years of one code
                // (code, …) after a restore, a migration or a new company; Window1's tree
                case CompanyMethods.GetAllCompanies:
                case CompanyMethods.GetAllCompaniesList:
                case CompanyMethods.GetAllCompanyNameAndCode:
                case CompanyMethods.GetCompanyListAfterRestore:
                case CompanyMethods.GetRestoredCompanyDetails:
                case CompanyMethods.GetCompanyListByParentCompanyId:
                    objResult = objCompanies.GetAllCompanies(arrParams.Length > 1 ? arrParams[1] as string : null, ref strErrorMsg);
                    break;

                // after sign-in: company, user; the company the login takes over
                case CompanyMethods.GetCompanyDetails:
                case CompanyMethods.GetCompanyInfo:
                    objResult = objCompanies.GetCompanyDetails(Convert.ToInt32(arrParams[1]), ref strErrorMsg);
                    break;

                // company: the number of its languages; its languages
                case CompanyMethods.GetLanguagesDetailList:
                case CompanyMethods.GetLanguageCount:
                    objResult = objCompanies.GetLanguageDetails(Convert.ToInt32(arrParams[1]), ref strErrorMsg);
                    break;
                case CompanyMethods.GetCompanyLanguages:
                    try
                    {
                        objResult = objCompanies.GetCompanyLanguages(Convert.ToInt32(arrParams[1]));
                    }
                    catch (Exception ex)
                    {
                        objResult = null;
                        strErrorMsg = ex.Message;
                    }
                    break;

                // the user name typed: company, user, the preference's category and field
                case CompanyMethods.ValidateUserLogged:
                case CompanyMethods.GetAlternateLanguageSetByUser:
                case CompanyMethods.GetLanguageAndPOSuser:
                    objResult = objCompanies.GetUserLanguageAndPos(Convert.ToInt32(arrParams[1]), (string)arrParams[2], Convert.ToInt32(arrParams[3]), Convert.ToInt32(arrParams[4]), ref strErrorMsg);
                    break;

                // the company window (edit mode): the countries and currencies a company can
                // be in and keep its accounts in, the lists the window makes itself on creation
                case CompanyMethods.GetCountryCurrencyList:
                    objResult = new object[] { new List<CompanyPair>(new CountryList()), new List<CompanyPair>(new DefaultCurrencyList()) };
                    break;

                // the login's "show companies" (user, password): the companies hidden from the
                // list that the user may see; the company list keeps no company hidden, so none
                case CompanyMethods.GetHiddenCompanyList:
                case CompanyMethods.GetProtedtedCompanies:
                    objResult = new List<CompanyList>();
                    break;

                default:
                    return null;
            }
            return Compression.Convert(new Output { ReturnData = objResult, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }
    }
}
