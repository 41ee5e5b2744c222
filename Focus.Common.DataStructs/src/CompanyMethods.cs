/*
 * Each code equals the member's position because no member is given a value: CompanyDbPath is 0,
 * CreateCompany is 3 and UploadFileToServer is 43. Adding a member anywhere but the end shifts
 * every code after it, so the sender and the receiver of a code must be built from the same list.
 */
namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the Company service: element 0 of the Input's parameters.
    /// </summary>
    public enum CompanyMethods
    {
        CompanyDbPath,
        CancelSyncRegistration,
        CopyBackupFileToServer,
        CreateCompany,
        CreateCompanyCode,
        CreateCompanyfromName,
        DeleteCompany,
        GetAllCompanies,
        GetAllCompaniesList,
        GetAllCompanyNameAndCode,
        GetAlternateLanguageSetByUser,
        GetCompanyDetails,
        GetCompanyDetailsById,
        GetCompanyInfo,
        GetCompanyLanguages,
        GetCompanyListAfterRestore,
        GetCompanyListByParentCompanyId,
        GetCountryCurrencyList,
        GetDefaultCounterByMAC,
        GetDefaultDBPath,
        GetFileDownload,
        GetFileDownloadCompany,
        GetHiddenCompanyList,
        GetLanguageAndPOSuser,
        GetLanguageCount,
        GetLanguagesDetailList,
        GetOutletAndCounterByMacAddress,
        GetOutletCounterByMacAdd,
        GetPasswordByUserName,
        GetProtedtedCompanies,
        GetRestoredCompanyDetails,
        GetUserEmailAddress,
        GetUserForDomainUser,
        ImportMasterData,
        ImportUserData,
        ImportWorkflowAuth,
        InsertCompanyClosingData,
        UpdateCompany,
        UpdateCompanyLanguages,
        ValidateUserLogged,
        wsGetCloseCompanyDetails,
        wsGetStockAccNonCloseTags,
        /// <summary>
        /// The list is not strictly alphabetical, and placing a new member by name instead of at
        /// the end would renumber existing codes.
        /// </summary>
        RePublishShortLedgers,
        UploadFileToServer
    }
}
