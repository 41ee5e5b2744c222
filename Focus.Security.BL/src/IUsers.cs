/*
 * WCF service contract for user accounts and sessions in a company. It covers creating, loading,
 * exporting, importing and deleting users and groups. It handles logging in by password, by code
 * or by domain identity, along with password changes, menu rights and usage logs. It also exposes
 * cross-division security sync and listing or unlocking locked users. Most operations take a
 * company id that scopes the call.
 */
using System;
using System.Data.Common;
using System.ServiceModel;

using Focus.Common.DataStructs;
using Focus.Security.DataStructs;


namespace Focus.Security.BL
{
    [ServiceContract]
    public interface IUsers
    {
        #region User

        [OperationContract]
        void UpdateServerSettings(ServSetting objServSetting, ref string strError);

        [OperationContract]
        IdNamePair SaveUser(UserData objUserDetails, bool bPOSUser,int iCompanyId,int iLocationId);

        [OperationContract]
        bool CheckLoginName(string strLoginName,int iCompanyId);

        [OperationContract]
        bool CreateMasterUser(string strUsername, string strPassword, int iLanguage,int iCompanyId);

        /// <summary>
        /// The optional parameters keep the default of false when omitted, so existing callers get
        /// the full, non-API menu set.
        /// </summary>
        [OperationContract]
        DetailedMenuPermission[] LoadMenus(int iUserId, int iLanguageId, int iCompanyId,bool bLightVersion = false, bool bFromAPI = false);

        [OperationContract]
        bool CanUserBeDeleted(int iUserId, int iCompanyId);

        /// <summary>
        /// The previous passwords and the old password come back through the ref parameters,
        /// together with the user's policy, so a caller can check reuse.
        /// </summary>
        [OperationContract]
        PasswordPolicyData GetInforForUser(int iUserId, ref string[] arrPrvPWD, ref string strOldPWD, int iCompanyId);

        /// <summary>
        /// Outlet, counter and login source are optional, and a call that omits them is treated as
        /// a desktop login at outlet 0, counter 0. The array of existing logins is passed in with
        /// the attempt.
        /// </summary>
        [OperationContract]
        LoginStruct Login(string strLoginName, string strPassword, string strDomain, string strMachineName, DateTime dtCurrentDateTime, int[] arrExistingLogins, string strMachineAddress,int iCompanyId, int iOutlet = 0, int iCounter = 0, LoginFrom bLoginFromWeb = LoginFrom.Desktop);

        [OperationContract]
        LoginStruct LoginFromCode(string AuthenticationCode, int iCompanyId);

        /// <summary>
        /// Logs in by domain and machine without a password, and also returns a last-attempt flag
        /// and a login id by reference.
        /// </summary>
        [OperationContract]
        LoginStruct LoginFromDomain(string strDomain, string strMachineName, DateTime dtCurrentDateTime,  string strMachineAddress,
                                           int[] arrExistingLogins, ref bool bLastAttempt, ref int iLoginId,int iCompanyId);

        [OperationContract]
        UserData[] LoadAllGroupsandUsers(bool bPOSUser,int iCompanyId);

        [OperationContract]
        int SavePassword(string strOldPassword, string strNewPassword, int iLoginID, int iCompanyId);

        [OperationContract]
        byte[] LoadUserPhoto(int iUserId, int iCompanyId);

        [OperationContract]
        DeleteUserandGroupStatus DeleteUserandGroup(int iUserID, int iCompanyId);

        [OperationContract]
        IdNamePair[] GetTimeZones(double dTime, int iCompanyId);

        [OperationContract]
        IdNamePair[] GetUserIdNames(int iCompanyId);
        [OperationContract]
        IdNamePair[] GetOnlyUserIdNames(int iCompanyId);
        [OperationContract]
        IdNamePair[] GetUserIdNamesByRole(int iRoleId, int iCompanyId);
        [OperationContract]
        IdNamePair[] GetLanguages(int iCompanyId);

        [OperationContract]
        MenuPermission[] LoadRights(int iUserId, int iMenuId, int iCompanyId);

        [OperationContract]
        UsageLog[] GetUsageLogData(int iCompanyId,int iFromDate, int iToDate);

        [OperationContract]
        int SavePersonalInfo(PersonalInformation objUpdatePersonalInfo, int iUserId, int iCompanyId);

        [OperationContract]
        PersonalInformation LoadDataForUsername(string strUsername, int iCompanyId);

        [OperationContract]
        IdNamePair[] GetActionIdNames(int iMenuId, int iUserId, int iCompanyId);

        [OperationContract]
        IdNamePair[] GetUserNames(string strUserId,int iCompanyId);

        [OperationContract]
        int ChangePassword(string strOldPassword, string strNewPassword, string strDomain, string strMachine, int iLoginID, int iCompanyId);

        [OperationContract]
        bool UpdateUserLogTable(int iUserId, string strDomainName, FDateTime dLoginTime, string strMachineName, int iCompanyId);

        [OperationContract]
        int SaveUsageLog(UsageLog objUsageLog, int iCompanyId);

        /// <summary>
        /// WCF needs a unique operation name for each method in a contract, so this overload of
        /// GetUserNames is published as GetUserNamesByCompany.
        /// </summary>
        [OperationContract(Name = "GetUserNamesByCompany")]
        IdNamePair[] GetUserNames(int iCompanyId);

        [OperationContract]
        UserData[] ExportUsers(int[] arrUserId, int iCompanyId);
        /// <summary>
        /// Takes the ExportSecurity object produced by ExportUserData and returns an array of
        /// strings. The login id of the importing user is passed as well.
        /// </summary>
        [OperationContract]
        string[] ImportUserData(ExportSecurity objExportSecurity, int iCompanyId, int iLoginId);

        [OperationContract]
        UserData LoadUser(int iUserId, bool bPOSUser,int iCompanyId);

        /// <summary>
        /// Returns a single byte for the user's week day.
        /// </summary>
        [OperationContract]
        Byte GetWeekDayForUser(int iUserId, int iCompanyId);

        [OperationContract]
        ExportSecurity ExportUserData(int[] arrUserId, int iCompanyId);

        [OperationContract]
        IdNamePair[] GetUserIdNameData(int[] arrUserId, int iCompanyId);

        #endregion

        #region Cross Division Synchronization
        /// <summary>
        /// Exports security changes between a source and a destination location over a start and
        /// end date and time window, writing to an export path. Status comes back per item, and
        /// errors through the by-reference message.
        /// </summary>
        [OperationContract]
        SyncStatus[] SecuritySyncExport(SyncStatus[] arrSyncStatus, int iStartDate, int iStartTime, int iEndDate, int iEndTime, int iSourceLocId, int iDestinationLocId, ref string strErrorMsg, string strExportPath, long iLastSentDate, int iCompanyId);

        /// <summary>
        /// Counterpart of SecuritySyncExport: reads the data from the import path and reports
        /// status per item in the same way.
        /// </summary>
        [OperationContract]
        SyncStatus[] SecuritySyncImport(string strImportPath, ref string strErrorMsg, int iLoginId, int iCompanyId);
        #endregion

        #region New Chages Since V5.0 Release

        /// <summary>
        /// Resolves an authentication code to the user's id and name.
        /// </summary>
        [OperationContract]
        IdNamePair Authenticate(string strAuthCode, int iCompId);

        [OperationContract]
        IdNamePair[] GetLockedUser(int iCompId);

        /// <summary>
        /// Takes the pairs returned by GetLockedUser and returns a string result.
        /// </summary>
        [OperationContract]
        string UnLockUsers(IdNamePair[] arrUsers, int iCompId);

        #endregion

        #region Changes since Enhancement Release(4-Jan-2011)
       [OperationContract]
        IdNamePair[] GetLastLoginDetails(int iCompId);

        #endregion
    }
}
