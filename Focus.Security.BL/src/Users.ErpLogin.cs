/*
 * Authenticates one user against the company database and returns a LoginStruct whose Status tells
 * the caller how the attempt ended. The method picks one of four user lookups (domain user,
 * authentication code, email, or login name) and reads only the first matching row. It then
 * applies checks in a fixed order: login type, network policy, password, password expiry, disabled
 * flag, domain and computer permission, block dates, restriction dates, weekday, time window, lock
 * state, OTP, multiple login and POS outlet. Mail and SMS settings are loaded before the password
 * check, because both success and failure can send notifications. Failures count invalid attempts
 * toward a timed lock. The method shares the dbWrapper, m_strDomain, m_iOTPExpiryTime and
 * m_objCalType fields with the rest of the class, and reads m_bEMail to choose the lookup.
 */
#region Namespaces

using System;
using System.Data;
using System.Data.SqlClient;
using System.ServiceModel;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using StackExchange.Redis;
using System.Data.Sql;

using Focus.DatabaseFactory;
using Focus.DataLayer;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Session.BL;
using System.Threading;
using System.Security.Permissions;
using Focus.Pos.DataAccessLayer;
#endregion

namespace Focus.Security.BL
{
    public partial class Users : IUsers
    {
        #region Login for ERP

        /// <summary>
        /// Sentinel for iLoginType that turns off the user type check. It is the default, so
        /// callers that omit the argument accept any iUserType. Any other value must equal the
        /// stored iUserType, or the login is rejected with InvalidPermissions.
        /// </summary>
        private const byte AllLoginTypes = 99;

        /// <summary>
        /// Returns a LoginStruct for every outcome except an exception inside the lookup helpers,
        /// and nothing here writes a SessionId other than an empty one. iLoginId is a ref output
        /// set to the user id as soon as a row is found, so it is set even when the login later
        /// fails. strMachineName does two jobs: for domain logins it is the value matched against
        /// sDomainUser, and in all logins it is written to the log and to notification mails.
        /// dtCurrentDateTime supplies the day and time used by the restriction checks.
        /// </summary>
        private LoginStruct LoginInternal(bool bLoginFromDomain, string strLoginName, string strPassword,
                                    string strDomain, string strMachineName, DateTime dtCurrentDateTime, int[] arrExistingLogins, string strMachineAddress,
                                    ref bool bLastAttempt, ref int iLoginId, int iCompanyId, string sAuthenticationCode, int iOutlet = 0, int iCounter = 0, byte iLoginType = AllLoginTypes, LoginFrom bLoginFrom = LoginFrom.AppSrv)
        {
            // Assigns the class-level dbWrapper before anything else runs. Every query below, and
            // every helper that receives dbWrapper as an argument, uses this same database object,
            // so this assignment must come first.
            dbWrapper = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            IDataReader drUsers = null;
            bool bDateStatus = true;
            bool bValidBlockDate = false;
            bool bValidTimeRestriction = false;
            bool bPwdChangeOnLogin = false;
            int iLogId = 0;
            int iDatabaseStatus = 0;
            string strQuery = "";
            int iUserAccess = 0;
            // iToday and iTime come from the caller's dtCurrentDateTime and feed the block-date,
            // restriction-date and time-window checks. Password expiry, lock end times and the
            // timestamps in mails use DateTime.Now instead.
            int iToday = ConvertDateToInt(dtCurrentDateTime);
            int iTime = Time.TimeToInt(dtCurrentDateTime);

            // m_strDomain is overwritten on every call, including non-domain logins and calls that
            // fail validation straight after.
            m_strDomain = strDomain;
            SqlParameter emailOrLoginName = new SqlParameter();
            SqlParameter domainUser = new SqlParameter();
            DbCommand dbc = null;

            // Domain logins need both a domain and a user value. The function returns
            // DomainException before the try block is entered, so no database query or reader
            // exists yet and the finally block does not run.
            if (bLoginFromDomain)
            {
                if ((strDomain.Trim() == "") || (strMachineName.Trim() == ""))
                {
                    return new LoginStruct { Status = LoginStatus.DomainException, SessionId = "" };
                }
            }

            try
            {
                // Exactly one of four queries is chosen, and domain login takes priority.
                // Otherwise, a non-empty sAuthenticationCode is matched either against the
                // sAuthenticationCode column (m_bEMail false) or against the user's email
                // (m_bEMail true). Only when no code is given does the function match by login
                // name. All four queries return the same column aliases, so the reader code below
                // does not depend on which branch ran.
                if (bLoginFromDomain)
                {
                    // Both sides of the domain match are lowercased, so the comparison ignores
                    // case in both directions. The year id placed into the role-header join limits
                    // role data to the current year without dropping the user row, because the
                    // join is a LEFT JOIN. This query does not wrap iPwdPolicyId or ExpiryDays in
                    // isnull, which is why DBNull checks on those columns appear later.
                    strQuery = string.Format(@"select mSec_Users.iUserId, sLoginName, {0}sLoginAbbr,sPassword,mSec_Users.sEmail as sEmail, sEmailPwd, sMobile, sDomainName,mSec_Users.iPwdPolicyId,sPassword,iStatus,iNumInvalidAttempts,bDontLockAccount,sDomainUser,bAccountDisabled,bAllowMultipleLogin,bEmailonLoginFailure,bEmailUseronLoginSuccess,iLockedTill,iDays,iBlockFromDate,iBlockToDate,iTimeRestrictionStartDate,iTimeRestrictionEndDate,iTimeRestrictionStartTime,iTimeRestrictionEndTime,iPWDChangeDate,PP.iPwdExpiryDays ExpiryDays, {1}iLanguage, {2}iAltLanguage, {3}fVal0,{4}fVal1,{5}fVal2,{6}fVal3,{7}fVal4, isnull(bOTPLogin,0)bOTPLogin, isnull(iOTPExpiry ,0)iOTPExpiry,isnull(iModulePermission, 0) iModulePermission, ISNULL(mSec_Users.iUserType, 0) iUserType, ISNULL(iLinkId, 0) iLinkId, ISNULL(mSec_UsersPOS.iUserType, 0) iPOSUserType
                                ,IsNull(PP.sEMail,'') PPEmail, IsNull(PP.sLoginEmail,'') PPLoginSuccessEmail, IsNull(PP.sLoginFailEmail,'') PPLoginFailEmail, ISNULL(iUserAccess, 0) iUserAccess
                                from mSec_Users WITH (READUNCOMMITTED) LEFT JOIN mSec_PasswordPolicy PP WITH (READUNCOMMITTED) on mSec_Users.iPwdPolicyId = PP.iPwdPolicyId 
                                left join mSec_Users_Roles WITH (READUNCOMMITTED) on mSec_Users_Roles.iUserId = mSec_Users.iUserId
                                left join mSec_RoleHeader WITH (READUNCOMMITTED) on mSec_RoleHeader.iRoleId = mSec_Users_Roles.iERPRole and iYearId = {8}
                                left join mSec_UsersPOS WITH (READUNCOMMITTED) on mSec_Users_Roles.iUserId = mSec_UsersPOS.iUserId
                                where lower(sDomainName) = @param and lower(sDomainUser) = @domainUser", FDataLayer.SQL_ISNULL("sLoginAbbr", "''"), FDataLayer.SQL_ISNULL("iLanguage", "0"), FDataLayer.SQL_ISNULL("iAltLanguage", "0"), FDataLayer.SQL_ISNULL("fVal0", "0"), FDataLayer.SQL_ISNULL("fVal1", "0"), FDataLayer.SQL_ISNULL("fVal2", "0"), FDataLayer.SQL_ISNULL("fVal3", "0"), FDataLayer.SQL_ISNULL("fVal4", "0"), FConvert.GetYearId(iCompanyId));
                    emailOrLoginName.ParameterName = "@param";
                    emailOrLoginName.DbType = DbType.String;
                    emailOrLoginName.Value = strDomain.ToLower();
                    domainUser.ParameterName = "@domainUser";
                    domainUser.DbType = DbType.String;
                    domainUser.Value = strMachineName.ToLower();
                }
                else if ((!string.IsNullOrEmpty(sAuthenticationCode)) && (!m_bEMail))
                {
                    // The code is compared as stored, with no case folding. The parameter gets no
                    // DbType, so its type is inferred from the string value assigned to it.
                    strQuery = string.Format(@"select mSec_Users.iUserId,sLoginName, {0}sLoginAbbr,sPassword,mSec_Users.sEmail as sEmail,sMobile, sDomainName,isnull(mSec_Users.iPwdPolicyId,'') iPwdPolicyId,sPassword,iStatus,iNumInvalidAttempts,bDontLockAccount,sDomainUser,bAccountDisabled,bAllowMultipleLogin,bEmailonLoginFailure,bEmailUseronLoginSuccess,iLockedTill,iDays,iBlockFromDate,iBlockToDate,iTimeRestrictionStartDate,iTimeRestrictionEndDate,iTimeRestrictionStartTime,iTimeRestrictionEndTime,iPWDChangeDate,isnull(PP.iPwdExpiryDays,'') ExpiryDays, {1}iLanguage, {2}iAltLanguage, {3}fVal0,{4}fVal1,{5}fVal2,{6}fVal3,{7}fVal4, isnull(bOTPLogin,0)bOTPLogin, isnull(iOTPExpiry ,0)iOTPExpiry,isnull(iModulePermission, 0) iModulePermission, ISNULL(mSec_Users.iUserType, 0) iUserType, ISNULL(iLinkId, 0) iLinkId, ISNULL(mSec_UsersPOS.iUserType, 0) iPOSUserType
                                ,IsNull(PP.sEMail,'') PPEmail, IsNull(PP.sLoginEmail,'') PPLoginSuccessEmail, IsNull(PP.sLoginFailEmail,'') PPLoginFailEmail, ISNULL(iUserAccess, 0) iUserAccess
                                from mSec_Users LEFT JOIN mSec_PasswordPolicy PP on  mSec_Users.iPwdPolicyId = PP.iPwdPolicyId                              
                                left join mSec_Users_Roles on mSec_Users_Roles.iUserId = mSec_Users.iUserId
                                left join mSec_RoleHeader on mSec_RoleHeader.iRoleId = mSec_Users_Roles.iERPRole and iYearId = {8}
                                left join mSec_UsersPOS on mSec_Users_Roles.iUserId = mSec_UsersPOS.iUserId
                                where sAuthenticationCode = @param", FDataLayer.SQL_ISNULL("sLoginAbbr", "''"), FDataLayer.SQL_ISNULL("iLanguage", "0"), FDataLayer.SQL_ISNULL("iAltLanguage", "0"), FDataLayer.SQL_ISNULL("fVal0", "0"), FDataLayer.SQL_ISNULL("fVal1", "0"), FDataLayer.SQL_ISNULL("fVal2", "0"), FDataLayer.SQL_ISNULL("fVal3", "0"), FDataLayer.SQL_ISNULL("fVal4", "0"), FConvert.GetYearId(iCompanyId));
                    emailOrLoginName.ParameterName = "@param";
                    emailOrLoginName.Value = sAuthenticationCode;
                }
                else if ((!string.IsNullOrEmpty(sAuthenticationCode)) && (m_bEMail))
                {
                    // Both the stored email and the supplied value are lowercased, so case does
                    // not matter. A user with no email compares as an empty string. Because this
                    // branch runs only for a non-empty code, such a user never matches.
                    strQuery = string.Format(@"select mSec_Users.iUserId,sLoginName, {0}sLoginAbbr,sPassword,mSec_Users.sEmail as sEmail,sMobile, sDomainName,isnull(mSec_Users.iPwdPolicyId,'') iPwdPolicyId,sPassword,iStatus,iNumInvalidAttempts,bDontLockAccount,sDomainUser,bAccountDisabled,bAllowMultipleLogin,bEmailonLoginFailure,bEmailUseronLoginSuccess,iLockedTill,iDays,iBlockFromDate,iBlockToDate,iTimeRestrictionStartDate,iTimeRestrictionEndDate,iTimeRestrictionStartTime,iTimeRestrictionEndTime,iPWDChangeDate,isnull(PP.iPwdExpiryDays,'') ExpiryDays, {1}iLanguage, {2}iAltLanguage, {3}fVal0,{4}fVal1,{5}fVal2,{6}fVal3,{7}fVal4, isnull(bOTPLogin,0)bOTPLogin, isnull(iOTPExpiry ,0)iOTPExpiry,isnull(iModulePermission, 0) iModulePermission, ISNULL(mSec_Users.iUserType, 0) iUserType, ISNULL(iLinkId, 0) iLinkId, ISNULL(mSec_UsersPOS.iUserType, 0) iPOSUserType
                                ,IsNull(PP.sEMail,'') PPEmail, IsNull(PP.sLoginEmail,'') PPLoginSuccessEmail, IsNull(PP.sLoginFailEmail,'') PPLoginFailEmail, ISNULL(iUserAccess, 0) iUserAccess
                                from mSec_Users WITH (READUNCOMMITTED) LEFT JOIN mSec_PasswordPolicy PP WITH (READUNCOMMITTED) on  mSec_Users.iPwdPolicyId = PP.iPwdPolicyId 
                                left join mSec_Users_Roles WITH (READUNCOMMITTED) on mSec_Users_Roles.iUserId = mSec_Users.iUserId
                                left join mSec_RoleHeader WITH (READUNCOMMITTED) on mSec_RoleHeader.iRoleId = mSec_Users_Roles.iERPRole and iYearId = {8}
                                left join mSec_UsersPOS WITH (READUNCOMMITTED) on mSec_Users_Roles.iUserId = mSec_UsersPOS.iUserId
                                where lower(isnull(mSec_Users.sEmail, '')) = @param", FDataLayer.SQL_ISNULL("sLoginAbbr", "''"), FDataLayer.SQL_ISNULL("iLanguage", "0"), FDataLayer.SQL_ISNULL("iAltLanguage", "0"), FDataLayer.SQL_ISNULL("fVal0", "0"), FDataLayer.SQL_ISNULL("fVal1", "0"), FDataLayer.SQL_ISNULL("fVal2", "0"), FDataLayer.SQL_ISNULL("fVal3", "0"), FDataLayer.SQL_ISNULL("fVal4", "0"), FConvert.GetYearId(iCompanyId));
                    emailOrLoginName.ParameterName = "@param";
                    emailOrLoginName.Value = sAuthenticationCode.ToLower();
                }
                else
                {
                    // The login name is matched by upper-casing both sides. Example: input "admin"
                    // becomes "ADMIN" and matches a stored "Admin". This is the only branch that
                    // wraps iPWDChangeDate in ISNULL, giving 0 instead of DBNull.
                    strQuery = string.Format(@"select mSec_Users.iUserId, sLoginName, {0}sLoginAbbr, sPassword, mSec_Users.sEmail as sEmail, sMobile, sDomainName, isnull(mSec_Users.iPwdPolicyId, '') iPwdPolicyId, sPassword, iStatus, iNumInvalidAttempts, bDontLockAccount, sDomainUser, bAccountDisabled, bAllowMultipleLogin, bEmailonLoginFailure, bEmailUseronLoginSuccess, iLockedTill, iDays, iBlockFromDate, iBlockToDate, iTimeRestrictionStartDate, iTimeRestrictionEndDate, iTimeRestrictionStartTime, iTimeRestrictionEndTime, ISNULL(iPWDChangeDate, 0)iPWDChangeDate, isnull(PP.iPwdExpiryDays, '') ExpiryDays, {1}iLanguage, {2}iAltLanguage, {3}fVal0, {4}fVal1, {5}fVal2, {6}fVal3, {7}fVal4, isnull(bOTPLogin, 0)bOTPLogin, isnull(iOTPExpiry, 0)iOTPExpiry, isnull(iModulePermission, 0) iModulePermission, ISNULL(mSec_Users.iUserType, 0) iUserType, ISNULL(iLinkId, 0) iLinkId, ISNULL(mSec_UsersPOS.iUserType, 0) iPOSUserType
                                ,IsNull(PP.sEMail,'') PPEmail, IsNull(PP.sLoginEmail,'') PPLoginSuccessEmail, IsNull(PP.sLoginFailEmail,'') PPLoginFailEmail, ISNULL(iUserAccess, 0) iUserAccess
                                from mSec_Users LEFT JOIN mSec_PasswordPolicy PP on  mSec_Users.iPwdPolicyId = PP.iPwdPolicyId
                                left join mSec_Users_Roles on mSec_Users_Roles.iUserId = mSec_Users.iUserId
                                left join mSec_RoleHeader on mSec_RoleHeader.iRoleId = mSec_Users_Roles.iERPRole and iYearId = {8}
                                left join mSec_UsersPOS on mSec_Users_Roles.iUserId = mSec_UsersPOS.iUserId
                                where Upper(sLoginName) = @param", FDataLayer.SQL_ISNULL("sLoginAbbr", "''"), FDataLayer.SQL_ISNULL("iLanguage", "0"), FDataLayer.SQL_ISNULL("iAltLanguage", "0"), FDataLayer.SQL_ISNULL("fVal0", "0"), FDataLayer.SQL_ISNULL("fVal1", "0"), FDataLayer.SQL_ISNULL("fVal2", "0"), FDataLayer.SQL_ISNULL("fVal3", "0"), FDataLayer.SQL_ISNULL("fVal4", "0"), FConvert.GetYearId(iCompanyId));
                    emailOrLoginName.ParameterName = "@param";
                    emailOrLoginName.Value = strLoginName.ToUpper();
                }
         
                // The @domainUser parameter is added only for the domain query, because the other
                // three query texts contain only @param.
                dbc = dbWrapper.GetSqlStringCommand(strQuery);
                dbc.Parameters.Add(emailOrLoginName);
                if (bLoginFromDomain)
                {
                    dbc.Parameters.Add(domainUser);
                }
                // Only the first row is read. The left joins to roles and POS users can yield more
                // than one row for a user, and in that case the first row supplies every value
                // used below.
                drUsers = dbWrapper.ExecuteReader(dbc);
                // lsLogin is only a holder for bChangePassword, arrUserVals and bLastAttempt while
                // checks run. The successful return statements copy those fields into a new
                // LoginStruct.
                LoginStruct lsLogin = new LoginStruct();
                FMailMesseges objMail = new FMailMesseges();
                // strMobileNo receives the OTP URL preference, not a phone number; the log lines
                // label it sSMSUrl. strMobile receives the user's sMobile. Both are passed to
                // every SendEmailAndSMS call.
                string strMobileNo = null;
                string strMobile = null;
                NetworkPolicyData networkpolicy = new NetworkPolicyData();
                List<IPRange> iPRanges = new List<IPRange>();
                // Holds the user's iStatus bit flags, tested against Logins.Locked. It is assigned
                // from the row only inside the network-policy branch, so it stays 0 for user id 1.
                int iLoginStatus = 0;
                byte yearId = FConvert.GetYearId(iCompanyId);

                if (drUsers.Read())
                {
                    int iUserId = Convert.ToInt32(drUsers["iUserId"]);
                    // The ref output is set here, before the type, network and password checks, so
                    // callers receive the id even for failed attempts.
                    iLoginId = iUserId;
                    string strAbbr = Convert.ToString(drUsers["sLoginAbbr"]);
                    // Despite its name, this variable holds bDontLockAccount. When it is true,
                    // both lock checks are skipped and no lock is written after too many failures.
                    bool bLockedAccount = Convert.ToBoolean(drUsers["bDontLockAccount"]);
                    int iNumAttempts = 0, iLockingTimeType = 0, iLockingTime = 0;
                    string sEmail = Convert.ToString(drUsers["sEmail"]);
                    strMobile = Convert.ToString(drUsers["sMobile"]);
                    string sLoginName = Convert.ToString(drUsers["sLoginName"]);
                    bool isOTPLogin = Convert.ToBoolean(drUsers["bOTPLogin"]);
                    // The OTP expiry is stored in a field, not a local, so it outlives this call.
                    // It becomes the minutes figure in the OTP mail text.
                    m_iOTPExpiryTime = Convert.ToInt32(drUsers["iOTPExpiry"]);
                    byte iModulePermission = Convert.ToByte(drUsers["iModulePermission"]);
                    string sPWD = Convert.ToString(drUsers["sPassword"]);
                    byte iUserType = Convert.ToByte(drUsers["iUserType"]);
                    int iLinkId = Convert.ToInt32(drUsers["iLinkId"]);

                    // A stored 0 (or NULL, which the query turns into 0) defaults to 2. The OTP
                    // message then reports an expiry of 2 minutes.
                    if (m_iOTPExpiryTime == 0)
                    {
                        m_iOTPExpiryTime = 2;
                    }

                    string strEmail = Convert.ToString(drUsers["sEmail"]);
                    byte iPOSUserType = Convert.ToByte(drUsers["iPOSUserType"]);
                    int iPasswordPolicyId = 0;
                    // iPwdPolicyId can be DBNull only from the domain query. It stays 0 when
                    // absent, and then no policy is read. As a result iNumAttempts stays 0, no
                    // invalid attempts are counted, and no password change is forced by policy.
                    if (drUsers["iPwdPolicyId"] != DBNull.Value)
                    {
                        iPasswordPolicyId = Convert.ToInt32(drUsers["iPwdPolicyId"]);
                    }

                    // Policy-level addresses come back as empty strings when the user has no
                    // policy, because of the IsNull wrappers. Empty means no policy recipient in
                    // the mail rules below.
                    string strPPEmail = Convert.ToString(drUsers["PPEmail"]);
                    string strPPLoginSuccessEmail = Convert.ToString(drUsers["PPLoginSuccessEmail"]);
                    string strPPLoginFailEmail = Convert.ToString(drUsers["PPLoginFailEmail"]);

                    // iUserAccess is a bit set. It is tested only by the outlet-login rule after
                    // the password is accepted.
                    iUserAccess = Convert.ToInt32(drUsers["iUserAccess"]);

                    // This check runs before the network and password checks, so a type mismatch
                    // returns InvalidPermissions whatever password was given. Example: iLoginType
                    // 2 and a stored iUserType of 1 gives InvalidPermissions; the default 99 skips
                    // the test.
                    if (iLoginType != AllLoginTypes && iLoginType != iUserType)
                    {
                        return new LoginStruct { Status = LoginStatus.InvalidPermissions };
                    }

                    if (iLoginId != 1)// excluding SetupAdmin
                    {
                        // Every network policy row is read on every login of a user other than id
                        // 1. CheckNetworkPolicy then decides from strMachineAddress and the full
                        // range list. A refusal returns RestrictedIPAccess before the password is
                        // compared.
                        strQuery = string.Format("select sFromIP,sToIP,bAllowed from mSec_NetworkPolicy WITH (READUNCOMMITTED)");
                        IDataReader irNetwork = dbWrapper.ExecuteReader(CommandType.Text, strQuery);
                        while (irNetwork.Read())
                        {
                            IPRange iprange = new IPRange();
                            iprange.IPFrom = irNetwork["sFromIP"].ToString();
                            iprange.IPTo = irNetwork["sToIP"].ToString();
                            iprange.Allowed = Convert.ToBoolean(irNetwork["bAllowed"]);
                            networkpolicy.Allowed = Convert.ToBoolean(irNetwork["bAllowed"]);
                            iPRanges.Add(iprange);
                        }
                        networkpolicy.IPRange = iPRanges.ToArray();
                        irNetwork.Close();
                        if (!CheckNetworkPolicy(strMachineAddress, iPRanges.ToArray()))
                        {
                            return new LoginStruct { Status = LoginStatus.RestrictedIPAccess, SessionId = "" };
                        }
                        else
                        {
                            // iStatus is read only after the address passes the network policy. It
                            // is later combined with the lock bit and rewritten when attempts run
                            // out.
                            iLoginStatus = Convert.ToInt32(drUsers["iStatus"]);
                        }
                    }


                    if (iPasswordPolicyId > 0)
                    {
                        // The policy fills bPwdChangeOnLogin, iNumAttempts, iLockingTimeType and
                        // iLockingTime through ref arguments. bChangePassword is set only when the
                        // policy flag and CheckChangePwd's result are both true.
                        GetinvalidPasswordAttempts(Convert.ToInt32(drUsers["iPwdPolicyId"]), dbWrapper, ref bPwdChangeOnLogin, ref iNumAttempts, ref iLockingTimeType, ref iLockingTime);
                        bool bForcePwdChange = CheckChangePwd(bPwdChangeOnLogin, iUserId, iCompanyId);
                        lsLogin.bChangePassword = bForcePwdChange && bPwdChangeOnLogin;
                    }

                    SMTPSettings objSmtpsettings = new SMTPSettings();
                    // Mail settings are read from the year-specific preference tables: text values
                    // first, numeric values second. Field ids that match no case are ignored. This
                    // happens for every user found, before the password is checked.
                    strQuery = string.Format("select iFieldId, sValue from cCore_PreferenceText_{0} WITH (READUNCOMMITTED) where iCategory = {1}", yearId, (int)FPreferenceCategory.Mail);
                    // The reader is opened here and closed right after its loop. It is not covered
                    // by the finally block, which closes only drUsers and dbc.
                    IDataReader irMail = dbWrapper.ExecuteReader(CommandType.Text, strQuery);

                    while (irMail.Read())
                    {
                        switch ((MailSettings)Convert.ToInt32(irMail["iFieldId"]))
                        {
                            case MailSettings.SMTPAdress:
                                objSmtpsettings.SMTPAdress = irMail["sValue"].ToString();
                                break;
                            case MailSettings.FromUserName:
                                objSmtpsettings.FromUserName = irMail["sValue"].ToString();
                                break;
                            case MailSettings.FromPassword:
                                objSmtpsettings.FromPassword = irMail["sValue"].ToString();
                                break;
                        }
                    }
                    irMail.Close();
                    // Numeric mail preferences are read next. EnableSecureConnection is true only
                    // for a stored value of exactly 1. SecurePassword, FullEmailId and
                    // SMTPRequiresAuthentication use Convert.ToBoolean, which is true for any
                    // nonzero value.
                    strQuery = string.Format("select iFieldId, iValue from cCore_PreferenceVal_{0} WITH (READUNCOMMITTED) where iCategory = {1}", yearId, (int)FPreferenceCategory.Mail);
                    irMail = dbWrapper.ExecuteReader(CommandType.Text, strQuery);
                    while (irMail.Read())
                    {
                        switch ((MailSettings)Convert.ToInt32(irMail["iFieldId"]))
                        {
                            case MailSettings.SettingsType:
                                objSmtpsettings.SettingsType = Convert.ToInt32(irMail["iValue"]);
                                break;
                            case MailSettings.Port:
                                objSmtpsettings.Port = Convert.ToInt32(irMail["iValue"]);
                                break;
                            case MailSettings.AuthenticationType:
                                objSmtpsettings.AuthenticationType = Convert.ToInt32(irMail["iValue"]);
                                break;
                            case MailSettings.EnableSecureConnection:
                                objSmtpsettings.EnableSecureConnection = Convert.ToInt32(irMail["iValue"]) == 1;
                                break;
                            case MailSettings.SecureConnection:
                                objSmtpsettings.SecureConnection = Convert.ToInt32(irMail["iValue"]);
                                break;
                            case MailSettings.SSLPort:
                                objSmtpsettings.SSLPort = Convert.ToInt32(irMail["iValue"]);
                                break;
                            case MailSettings.SecurePassword:
                                objSmtpsettings.SecurePassword = Convert.ToBoolean(irMail["iValue"]);
                                break;
                            case MailSettings.FullEmailId:
                                objSmtpsettings.FullEmailId = Convert.ToBoolean(irMail["iValue"]);
                                break;
                            case MailSettings.SMTPRequiresAuthentication:
                                objSmtpsettings.MailServerRequires = Convert.ToBoolean(irMail["iValue"]);
                                break;
                        }
                    }
                    irMail.Close();
                    // Get Sms Settings
                    strQuery = string.Format("select sValue from cCore_PreferenceText_{0} WITH (READUNCOMMITTED) where iCategory = {1} AND iFieldId = {2}", yearId, (int)FPreferenceCategory.SMSOTP, (int)FOTPPreferences.OTPUrl);
                    // Convert.ToString turns a null or DBNull scalar into an empty string. A
                    // missing OTP URL preference therefore reaches SendEmailAndSMS as an empty
                    // string, not as null.
                    strMobileNo = Convert.ToString(dbWrapper.ExecuteScalar(CommandType.Text, strQuery));

                    // The supplied password is passed through EncryptPassword before it is
                    // compared with the stored sPassword, so the stored value must be in that same
                    // encrypted form. A null password becomes an empty string and is compared
                    // unencrypted, so it matches only a stored empty sPassword.
                    if (strPassword != null)
                    {
                        strPassword = EncryptPassword(strPassword);
                    }
                    else
                    {
                        strPassword = string.Empty;
                    }
                    if (iOutlet == -1)
                    {
                        strPassword = sPWD;
                    }
                    // The password comparison decides the outcome only when bLoginFromDomain is
                    // false and sAuthenticationCode is empty; the other kinds of login enter this
                    // branch directly. String equality here is ordinal and case-sensitive.
                    if (bLoginFromDomain || !string.IsNullOrEmpty(sAuthenticationCode) || sPWD == strPassword)
                    {
                        // Outlet logins require the bit with value 1 in iUserAccess. Example:
                        // iUserAccess 2 gives 2 & 1 = 0 and returns IncorrectLoginMethod, while 3
                        // passes. A missing value is read as 0 and is always refused.
                        if (bLoginFrom == LoginFrom.OutletLogin && (iUserAccess & 1) == 0)
                        {
                            return new LoginStruct
                            {
                                Status = LoginStatus.IncorrectLoginMethod,
                                SessionId = ""
                            };
                        }
                        CalendarType enumCalendarType = CalendarType.Gregorian;
                        // The company calendar defaults to 1 when NULL and is cast straight to
                        // CalendarType. It is used to build log timestamps and to interpret
                        // iPWDChangeDate. It is also returned as objCalType.
                        strQuery = "select ISNULL(iCalendarType, 1) from mCore_Company WITH (READUNCOMMITTED)";
                        enumCalendarType = (CalendarType)Convert.ToByte(dbWrapper.ExecuteScalar(CommandType.Text, strQuery));

                        // The five per-user values are copied on every path that gets past the
                        // password check. Only the successful returns pass them back.
                        lsLogin.arrUserVals = new double[5];
                        lsLogin.arrUserVals[0] = Convert.ToDouble(drUsers["fVal0"]);
                        lsLogin.arrUserVals[1] = Convert.ToDouble(drUsers["fVal1"]);
                        lsLogin.arrUserVals[2] = Convert.ToDouble(drUsers["fVal2"]);
                        lsLogin.arrUserVals[3] = Convert.ToDouble(drUsers["fVal3"]);
                        lsLogin.arrUserVals[4] = Convert.ToDouble(drUsers["fVal4"]);

                        // Outside AppSrv, a success mail goes to the user's email when
                        // bEmailUseronLoginSuccess is set and an email exists, and also to the
                        // policy's success address when one is set. The outer condition guarantees
                        // at least one recipient. Example: flag off, user email set, policy
                        // address set gives the policy address only. AppSrv logins mail only the
                        // user.
                        if (bLoginFrom != LoginFrom.AppSrv)
                        {
                            if ((Convert.ToBoolean(drUsers["bEmailUseronLoginSuccess"]) && sEmail.Length > 0) || strPPLoginSuccessEmail.Length > 0)
                            {
                                objMail.FromEmail = objSmtpsettings.FromUserName;
                                if (Convert.ToBoolean(drUsers["bEmailUseronLoginSuccess"]) && sEmail.Length > 0 && strPPLoginSuccessEmail.Length > 0)
                                {
                                    objMail.TO = new string[2];
                                    objMail.TO[0] = sEmail;
                                    objMail.TO[1] = strPPLoginSuccessEmail;
                                }
                                else if (Convert.ToBoolean(drUsers["bEmailUseronLoginSuccess"]) && sEmail.Length > 0 && strPPLoginSuccessEmail.Length <= 0)
                                {
                                    objMail.TO = new string[1];
                                    objMail.TO[0] = sEmail;
                                }
                                else if (!Convert.ToBoolean(drUsers["bEmailUseronLoginSuccess"]) || sEmail.Length <= 0)
                                {
                                    if (strPPLoginSuccessEmail.Length > 0)
                                    {
                                        objMail.TO = new string[1];
                                        objMail.TO[0] = strPPLoginSuccessEmail;
                                    }
                                }

                                objMail.Subject = "Focus login successful";
                                objMail.Messege = string.Format("User {0} has logged in Focus successfully \n Date and Time: {1} \n Machine Name: {2} \n Machine Address: {3}", sLoginName, DateTime.Now, strMachineName, strMachineAddress);
                                objMail.IsNonAsync = true;
                                SendEmailAndSMS(objMail, objSmtpsettings, strMobileNo, strMobile);
                            }
                        }
                        else
                        {
                            if (Convert.ToBoolean(drUsers["bEmailUseronLoginSuccess"]) && sEmail.Length > 0)
                            {
                                objMail.FromEmail = objSmtpsettings.FromUserName;
                                objMail.TO = new string[1];
                                objMail.TO[0] = sEmail;
                                objMail.Subject = "Focus login successful";
                                objMail.Messege = string.Format("User {0} has logged in Focus successfully \n Date and Time: {1} \n Machine Name: {2} \n Machine Address: {3}", sLoginName, DateTime.Now, strMachineName, strMachineAddress);
                                SendEmailAndSMS(objMail, objSmtpsettings, strMobileNo, strMobile);
                            }
                        }
                        // iDatabaseStatus holds the current year's iAccountingDate. It is returned
                        // as AccountingDate and has no part in any check.
                        iDatabaseStatus = Convert.ToInt32(dbWrapper.ExecuteScalar(CommandType.Text, string.Format("select iAccountingDate from tCore_Company_Details where iYearId = {0}", FConvert.GetYearId(iCompanyId))));

                        int iLanguageId = Convert.ToInt32(drUsers["iLanguage"]);
                        int iAltLanguageId = Convert.ToInt32(drUsers["iAltLanguage"]);
                        // User id 1 returns here, so it skips password expiry, the disabled flag,
                        // domain and computer permission, dates, weekday, time, lock, OTP,
                        // multiple-login and POS checks. A log row is written only when no
                        // password change is pending. Otherwise iLogId stays 0.
                        if (iUserId == 1)
                        {
                            if (!lsLogin.bChangePassword)
                            {
                                iLogId = UpdateUserLogTable(iUserId, new FDateTime().NowFDateTime(enumCalendarType), strMachineName, dbWrapper, strDomain, strMachineAddress, false, bLoginFrom);
                            }
                            return new LoginStruct { iLogId = iLogId, iLanguageId = iLanguageId, iAltLanguageId = iAltLanguageId, iLoginId = iLoginId, strLoginAbbr = strAbbr, Status = LoginStatus.OK, arrUserVals = lsLogin.arrUserVals, bChangePassword = lsLogin.bChangePassword, Reserved = iModulePermission, objCalType = enumCalendarType, LoginName = sLoginName, LinkType = iUserType, LinkValue = iLinkId, AccountingDate = iDatabaseStatus };
                        }

                        // Expiry applies only when ExpiryDays is present and above 0, and the
                        // current time is past the change date plus that many days. Example: 30
                        // days with a change 31 days ago returns PasswordExpired, with
                        // bChangePassword true and the user id filled in, but no log row.
                        DateTime dtPWDChange = new Date(enumCalendarType).IntToDate(Convert.ToInt32(drUsers["iPWDChangeDate"]));
                        if (drUsers["ExpiryDays"] != DBNull.Value && Convert.ToDouble(drUsers["ExpiryDays"]) > 0 && DateTime.Now > dtPWDChange.AddDays(Convert.ToDouble(drUsers["ExpiryDays"])))
                        {
                            return new LoginStruct { Status = LoginStatus.PasswordExpired, SessionId = "", iLoginId = iLoginId, bChangePassword = true, iLogId = iLogId, objCalType = enumCalendarType };
                        }

                        // This is called with true on the accepted-password path; the failure path
                        // calls it with false. lsLogin.bLastAttempt is cleared so that successful
                        // returns report false.
                        SetInvalidAttempts(iUserId, dbWrapper, true);
                        lsLogin.bLastAttempt = false;

                        // A disabled account returns AccountDisabled only after the password has
                        // matched. Any non-OK result from CheckDomainAndComputersPermission is
                        // returned unchanged, with an empty SessionId.
                        if (!Convert.ToBoolean(drUsers["bAccountDisabled"]))
                        {
                            LoginStatus status = CheckDomainAndComputersPermission(iUserId, strDomain, strMachineName, dbWrapper);

                            if (status == LoginStatus.OK)
                            {
                                // A block date of 0 means that end is open, and bValidBlockDate
                                // starts false, so each branch must prove the day is allowed.
                                // Example: from 100, to 200 blocks today 150 and allows 99 or 201.
                                // From 0, to 200 allows only days after 200. From 100, to 0 allows
                                // only days before 100.
                                long lBlockFromDate = Convert.ToInt64(drUsers["iBlockFromDate"]);
                                long lBlockToDate = Convert.ToInt64(drUsers["iBlockToDate"]);
                                if (lBlockFromDate == 0 && lBlockToDate == 0)
                                { bValidBlockDate = true; }
                                else if (lBlockFromDate == 0 && lBlockToDate > 0)
                                {
                                    if (iToday > lBlockToDate)
                                    {
                                        bValidBlockDate = true;
                                    }
                                }
                                else if (lBlockFromDate > 0 && lBlockToDate == 0)
                                {
                                    if (iToday < lBlockFromDate)
                                    {
                                        bValidBlockDate = true;
                                    }
                                }
                                else if (lBlockFromDate > 0 && lBlockToDate > 0)
                                {
                                    if (iToday >= lBlockFromDate && iToday <= lBlockToDate)
                                    {
                                        bValidBlockDate = false;
                                    }
                                    else
                                        bValidBlockDate = true;
                                }

                                if (!bValidBlockDate)
                                {
                                    return new LoginStruct { Status = LoginStatus.BlockDate, SessionId = "" };
                                }

                                // The restriction dates define the window in which login is
                                // allowed, which is the reverse of the block range. bDateStatus
                                // starts true. Example: from 100, to 200 allows today 150 and
                                // rejects 99 or 201 with UserNotAuthorisedForExpiryDate. A 0 bound
                                // leaves that side open.
                                long lTimeRestrictionDateFrom = Convert.ToInt64(drUsers["iTimeRestrictionStartDate"]);
                                long lTimeRestrictionDateTo = Convert.ToInt64(drUsers["iTimeRestrictionEndDate"]);
                                if (lTimeRestrictionDateFrom == 0 && lTimeRestrictionDateTo == 0)
                                { bDateStatus = true; }
                                else if (lTimeRestrictionDateFrom == 0 && lTimeRestrictionDateTo > 0)
                                {
                                    if (iToday > lTimeRestrictionDateTo)
                                    {
                                        bDateStatus = false;
                                    }
                                }
                                else if (lTimeRestrictionDateFrom > 0 && lTimeRestrictionDateTo == 0)
                                {
                                    if (iToday < lTimeRestrictionDateFrom)
                                    {
                                        bDateStatus = false;
                                    }
                                }
                                else if (lTimeRestrictionDateFrom > 0 && lTimeRestrictionDateTo > 0)
                                {
                                    if (iToday < lTimeRestrictionDateFrom || iToday > lTimeRestrictionDateTo)
                                    {
                                        bDateStatus = false;
                                    }
                                }

                                if (!bDateStatus)
                                {
                                    return new LoginStruct { Status = LoginStatus.UserNotAuthorisedForExpiryDate, SessionId = "" };
                                }
                                // CheckDay tests the stored iDays value against the current
                                // weekday. A false result skips all remaining checks and returns
                                // UserNotAuthorisedForDate.
                                if (CheckDay(Convert.ToByte(drUsers["iDays"]), dtCurrentDateTime.DayOfWeek))
                                {
                                    // Both stored times pass through ConvertToDate before being
                                    // compared with iTime. Both 0 means no time limit. Otherwise
                                    // the window is inclusive: from 900 to 1700 admits 900 and
                                    // 1700 but not 1701. iToTime is also returned as
                                    // iTimeRestrictionEndTime.
                                    int iFromTime = ConvertToDate(Convert.ToInt32(drUsers["iTimeRestrictionStartTime"]));
                                    int iToTime = ConvertToDate(Convert.ToInt32(drUsers["iTimeRestrictionEndTime"]));

                                    if (iFromTime == 0 && iToTime == 0)
                                    { bValidTimeRestriction = true; }
                                    else
                                    {
                                        if (iTime >= iFromTime && iTime <= iToTime)
                                        {
                                            bValidTimeRestriction = true;
                                        }
                                    }
                                    if (!bValidTimeRestriction)
                                    {
                                        return new LoginStruct { Status = LoginStatus.UserNotAuthorisedForTime, SessionId = "" };
                                    }
                                    // The lock test needs the lock bit set in iLoginStatus and
                                    // bDontLockAccount false. A lock end that is nonzero and
                                    // earlier than the current FDateTime counts as expired and the
                                    // login continues. An end of 0, or one not yet reached,
                                    // returns AccountLocked even though the password was correct.
                                    if (((iLoginStatus & (int)Logins.Locked) == (int)Logins.Locked) && (!bLockedAccount))
                                    {
                                        long lLockedTime = Convert.ToInt64(drUsers["iLockedTill"]);

                                        if (lLockedTime != 0 && lLockedTime < new Focus.Common.DataStructs.FDateTime(dtCurrentDateTime, m_objCalType).Value)
                                        {
                                            // When the lock has expired and OTP is enabled, an OTP
                                            // is mailed and saved and ValidationRequired is
                                            // returned. This happens before the lock reset below,
                                            // so iLockedTill and istatus keep their locked values
                                            // in the database, and no log row is written.
                                            if (isOTPLogin)
                                            {
                                                OneTimePasswordData objOTPData = null;
                                                int iOneTimePassword = 0;

                                                objOTPData = new OneTimePasswordData();
                                                iOneTimePassword = GenerateOTP();

                                                objMail.FromEmail = objSmtpsettings.FromUserName;
                                                objMail.TO = new string[1];
                                                objMail.TO[0] = strEmail;
                                                objMail.Subject = "One time password";
                                                objMail.IsNonAsync = bLoginFrom != LoginFrom.AppSrv;
                                                objMail.Messege = string.Format(@"Dear User, 
                                                                                  One Time Password (OTP) to access your Login account is:   {0} 
                                                                                  Date and Time:    {1}
                                                                                  your One time password will expire after {2} minutes", iOneTimePassword, DateTime.Now, m_iOTPExpiryTime);
                                                FConvert.LogFile("OTP-SMS.Log", "OTP Generated and Expiry time :" + m_iOTPExpiryTime);
                                                SendEmailAndSMS(objMail, objSmtpsettings, strMobileNo, strMobile);
                                                FConvert.LogFile("OTP-SMS.Log", "OTP send via email and sms");

                                                // The OTP record is saved with status 0 and type 0.
                                                // Its iEmailDate and iCreatedDate are read after
                                                // SaveOTPData, only to build the log line.
                                                objOTPData.iUserId = Convert.ToInt32(drUsers["iUserId"]);

                                                objOTPData.iOTPNumber = iOneTimePassword;
                                                objOTPData.sMobile = Convert.ToString(drUsers["sMobile"]);
                                                objOTPData.iStatus = 0;
                                                objOTPData.iType = 0;

                                                SaveOTPData(objOTPData, true, iCompanyId);
                                                string strEmailDt = new FDateTime(objOTPData.iEmailDate, m_objCalType).DateTime.ToString();
                                                string strCreateDt = new FDateTime(objOTPData.iCreatedDate, m_objCalType).DateTime.ToString();
                                                FConvert.LogFile("OTP-SMS.Log", "OTP Data saved iUserId=" + objOTPData.iUserId + " CreatedDate=" + strCreateDt + " EmailDate=" + strEmailDt);
                                                return new LoginStruct { Status = LoginStatus.ValidationRequired, SessionId = "" };
                                            }

                                            LoginStatus lsStatus = LoginStatus.OK;
                                            // An existing login without bAllowMultipleLogin
                                            // changes only the returned Status. The lock reset,
                                            // the log row and the full result fields are still
                                            // produced.
                                            if (arrExistingLogins != null && arrExistingLogins.Contains(iLoginId) && !Convert.ToBoolean(drUsers["bAllowMultipleLogin"]))
                                            {
                                                lsStatus = LoginStatus.AllreadyLoggedIn;
                                            }
                                            // The expired lock is cleared by zeroing iLockedTill
                                            // and the whole istatus value, not only the lock bit.
                                            strQuery = string.Format("update msec_users set iLockedTill = 0, istatus = 0 where iuserid = {0}", iUserId);
                                            dbWrapper.ExecuteNonQuery(CommandType.Text, strQuery);
                                            iLogId = UpdateUserLogTable(iUserId, new FDateTime().NowFDateTime(enumCalendarType), strMachineName, dbWrapper, strDomain, strMachineAddress, false, bLoginFrom);

                                            return new LoginStruct { iLogId = iLogId, iLanguageId = iLanguageId, iAltLanguageId = iAltLanguageId, iLoginId = iLoginId, strLoginAbbr = strAbbr, Status = lsStatus, arrUserVals = lsLogin.arrUserVals, bChangePassword = lsLogin.bChangePassword, bLastAttempt = lsLogin.bLastAttempt, Reserved = iModulePermission, objCalType = enumCalendarType, LoginName = sLoginName, LinkType = iUserType, LinkValue = iLinkId, AccountingDate = iDatabaseStatus, iTimeRestrictionEndTime = iToTime };
                                        }
                                        else
                                        {
                                            return new LoginStruct { Status = LoginStatus.AccountLocked, SessionId = "" };
                                        }
                                    }
                                    else
                                    {
                                        // On the unlocked path, the log row is written before the
                                        // OTP and multiple-login checks. OTP requests and
                                        // AllreadyLoggedIn results therefore still leave a log
                                        // entry. The row is skipped while a password change is
                                        // pending, and iLogId stays 0 in that case.
                                        if (!lsLogin.bChangePassword)
                                        {
                                            iLogId = UpdateUserLogTable(iUserId, new FDateTime().NowFDateTime(enumCalendarType), strMachineName, dbWrapper, strDomain, strMachineAddress, false, bLoginFrom);
                                            FConvert.LogFile("OTP-SMS.Log", "IlogId=" + iLogId + " at Time:" + DateTime.Now.ToString());
                                        }
                                        // The OTP mail goes to the user's sEmail value, read
                                        // earlier into strEmail. The SMS side uses the OTP URL
                                        // preference and the user's mobile. Each step is written
                                        // to OTP-SMS.Log with the time of day.
                                        if (isOTPLogin)
                                        {
                                            OneTimePasswordData objOTPData = null;
                                            int iOneTimePassword = 0;

                                            objOTPData = new OneTimePasswordData();
                                            iOneTimePassword = GenerateOTP();
                                            FConvert.LogFile("OTP-SMS.Log", "GeneratedOTP at Time:" + DateTime.Now.ToString());

                                            objMail.FromEmail = objSmtpsettings.FromUserName;
                                            FConvert.LogFile("OTP-SMS.Log", "objMail.FromEmail='" + objMail.FromEmail + "' at Time:" + DateTime.Now.ToString());
                                            objMail.TO = new string[1];
                                            FConvert.LogFile("OTP-SMS.Log", "objMail.TO='" + objMail.TO + "' at Time:" + DateTime.Now.ToString());
                                            objMail.TO[0] = strEmail;
                                            FConvert.LogFile("OTP-SMS.Log", "objMail.To[0].sEmailId='" + strEmail + "' at Time:" + DateTime.Now.ToString());
                                            objMail.Subject = "One time password";
                                            objMail.Messege = string.Format(@"Dear User, 
                                                                              One Time Password (OTP) to access your Login account is: {0}
                                                                              Date and Time: {1}
                                                                              Your One Time Password will expire after {2} minutes", iOneTimePassword, DateTime.Now, m_iOTPExpiryTime);
                                            FConvert.LogFile("OTP-SMS.Log", "objMail.Messege prepared at Time:" + DateTime.Now.ToString());
                                            objMail.IsNonAsync = bLoginFrom != LoginFrom.AppSrv;
                                            FConvert.LogFile("OTP-SMS.Log", "sSMSUrl='" + strMobileNo + "' at Time:" + DateTime.Now.ToString());
                                            FConvert.LogFile("OTP-SMS.Log", "sMobileNo='" + strMobile + "' at Time:" + DateTime.Now.ToString());
                                            FConvert.LogFile("OTP-SMS.Log", "b4 SendEmailAndSMS() SMS at Time:" + DateTime.Now.ToString());
                                            SendEmailAndSMS(objMail, objSmtpsettings, strMobileNo, strMobile);
                                            FConvert.LogFile("OTP-SMS.Log", "after SendEmailAndSMS() SMS at Time:" + DateTime.Now.ToString());

                                            objOTPData.iUserId = Convert.ToInt32(drUsers["iUserId"]);
                                            objOTPData.iOTPNumber = iOneTimePassword;
                                            objOTPData.sMobile = Convert.ToString(drUsers["sMobile"]);
                                            objOTPData.iStatus = 0;
                                            objOTPData.iType = 0;

                                            SaveOTPData(objOTPData, true, iCompanyId);
                                            return new LoginStruct { Status = LoginStatus.ValidationRequired, SessionId = "" };
                                        }
                                        // On the unlocked path the status becomes AllreadyLoggedIn
                                        // only when arrExistingLogins is non-null, contains this
                                        // user and bAllowMultipleLogin is off. A null array skips
                                        // the test.
                                        LoginStatus lsStatus = LoginStatus.OK;
                                        if (arrExistingLogins != null && arrExistingLogins.Contains(iLoginId) && !Convert.ToBoolean(drUsers["bAllowMultipleLogin"]))
                                        {
                                            lsStatus = LoginStatus.AllreadyLoggedIn;
                                        }
                                        // The POS check runs only with a positive outlet and
                                        // counter, and only for POS user types other than 1 and 3.
                                        // A user without an mSec_UsersPOS row reads type 0 and is
                                        // checked. A non-OK result from CheckPosUserLogin is
                                        // returned as it is.
                                        if (iOutlet > 0 && iCounter > 0)
                                        {
                                            //For POS user checking that user login outlet is same as user outlet.
                                            if (iPOSUserType != 1 && iPOSUserType != 3)
                                            {
                                                LoginStruct loginResult = PosLoginDal.CheckPosUserLogin(dbWrapper, FConvert.GetYearId(iCompanyId), iUserId, iOutlet, iCounter, iPOSUserType);
                                                if (loginResult.Status != LoginStatus.OK)
                                                {
                                                    return loginResult;
                                                }
                                            }
                                        }

                                        return new LoginStruct { iLogId = iLogId, iLanguageId = iLanguageId, iAltLanguageId = iAltLanguageId, iLoginId = iLoginId, strLoginAbbr = strAbbr, Status = lsStatus, arrUserVals = lsLogin.arrUserVals, bChangePassword = lsLogin.bChangePassword, bLastAttempt = lsLogin.bLastAttempt, objCalType = enumCalendarType, LoginName = sLoginName, LinkType = iUserType, LinkValue = iLinkId, AccountingDate = iDatabaseStatus, iTimeRestrictionEndTime = iToTime };
                                    }
                                }
                                else
                                {
                                    return new LoginStruct { Status = LoginStatus.UserNotAuthorisedForDate, SessionId = "" };
                                }
                            }
                            else
                            {
                                return new LoginStruct { Status = status, SessionId = "" };
                            }
                        }
                        else
                        {
                            return new LoginStruct { Status = LoginStatus.AccountDisabled, SessionId = "" };
                        }
                    }
                    else
                    {
                        // Every wrong-password attempt writes a log row with the failure flag set.
                        // It uses a Gregorian timestamp whatever the company calendar is.
                        CalendarType objType = CalendarType.Gregorian;
                        UpdateUserLogTable(iUserId, new FDateTime().NowFDateTime(objType), strMachineName, dbWrapper, strDomain, strMachineAddress, true, bLoginFrom);
                        // If the account is still locked (end 0, or not yet reached),
                        // AccountLocked is returned with no further counting, after mailing the
                        // policy address on non-AppSrv logins. An expired lock falls through to
                        // the failure mail and attempt counting below.
                        if (((iLoginStatus & (int)Logins.Locked) == (int)Logins.Locked) && (!bLockedAccount))
                        {
                            long lLockedTime = Convert.ToInt64(drUsers["iLockedTill"]);
                            if (lLockedTime == 0 || lLockedTime >= new Focus.Common.DataStructs.FDateTime(dtCurrentDateTime, m_objCalType).Value)
                            {
                                if (bLoginFrom != LoginFrom.AppSrv && strPPEmail.Length > 0)
                                {
                                    objMail.FromEmail = objSmtpsettings.FromUserName;
                                    objMail.TO = new string[1];
                                    objMail.TO[0] = strPPEmail;
                                    objMail.Subject = "Focus invalid login attempts";
                                    objMail.Messege = string.Format("User {0} has crossed the number of invalid login attempts. The respective account is locked.", sLoginName);
                                    objMail.IsNonAsync = true;
                                    SendEmailAndSMS(objMail, objSmtpsettings, strMobileNo, strMobile);
                                }
                                return new LoginStruct { Status = LoginStatus.AccountLocked, SessionId = "" };
                            }
                        }
                        // Failure mails follow the same recipient rules as success mails, using
                        // bEmailonLoginFailure and the policy's failure address. AppSrv logins
                        // notify only the user.
                        if (bLoginFrom != LoginFrom.AppSrv)
                        {
                            if ((Convert.ToBoolean(drUsers["bEmailonLoginFailure"]) && sEmail.Length > 0) || strPPLoginFailEmail.Length > 0)
                            {
                                objMail.FromEmail = objSmtpsettings.FromUserName;
                                if (Convert.ToBoolean(drUsers["bEmailonLoginFailure"]) && sEmail.Length > 0 && strPPLoginFailEmail.Length > 0)
                                {
                                    objMail.TO = new string[2];
                                    objMail.TO[0] = sEmail;
                                    objMail.TO[1] = strPPLoginFailEmail;
                                }
                                else if (Convert.ToBoolean(drUsers["bEmailonLoginFailure"]) && sEmail.Length > 0 && strPPLoginFailEmail.Length <= 0)
                                {
                                    objMail.TO = new string[1];
                                    objMail.TO[0] = sEmail;
                                }
                                else if (!Convert.ToBoolean(drUsers["bEmailonLoginFailure"]) || sEmail.Length <= 0)
                                {
                                    if (strPPLoginFailEmail.Length > 0)
                                    {
                                        objMail.TO = new string[1];
                                        objMail.TO[0] = strPPLoginFailEmail;
                                    }
                                }

                                objMail.Subject = "Focus login failed";
                                objMail.Messege = string.Format("Focus login has been failed for the user {0} at {1} from \n Machine Name: {2} \n Machine Address: {3}", sLoginName, DateTime.Now, strMachineName, strMachineAddress);
                                objMail.IsNonAsync = true;
                                SendEmailAndSMS(objMail, objSmtpsettings, strMobileNo, strMobile);
                            }
                        }
                        else
                        {
                            if (Convert.ToBoolean(drUsers["bEmailonLoginFailure"]) && sEmail.Length > 0)
                            {
                                objMail.FromEmail = objSmtpsettings.FromUserName;
                                objMail.TO = new string[1];
                                objMail.TO[0] = sEmail;

                                objMail.Subject = "Focus login failed";
                                objMail.Messege = string.Format("Focus login has been failed for the user {0} at {1} from \n Machine Name: {2} \n Machine Address: {3}", sLoginName, DateTime.Now, strMachineName, strMachineAddress);
                                objMail.IsNonAsync = true;
                                SendEmailAndSMS(objMail, objSmtpsettings, strMobileNo, strMobile);
                            }
                        }

                        // Counting runs only when the policy sets an attempt limit. The stored
                        // count from the row read earlier, plus one, is compared with the limit.
                        // Example: with a limit of 5, a stored 3 gives 4, which sets bLastAttempt;
                        // a stored 4 gives 5, which writes a lock.
                        if (iNumAttempts > 0)
                        {
                            SetInvalidAttempts(Convert.ToInt32(drUsers["iUserId"]), dbWrapper, false);
                            int iInvalidAttempts = Convert.ToInt32(drUsers["iNumInvalidAttempts"]) + 1;
                            if (iInvalidAttempts == (iNumAttempts - 1))
                            {
                                lsLogin.bLastAttempt = true;
                            }
                            else if (iInvalidAttempts >= iNumAttempts)
                            {
                                // Login is locked set the Lock status in DB. 
                                iLoginStatus = iLoginStatus | 2;
                                // The lock end is DateTime.Now plus iLockingTime in the policy's
                                // unit. A unit matching none of the cases leaves the end at the
                                // current time.
                                DateTime dtLocked = DateTime.Now;
                                switch (iLockingTimeType)
                                {
                                    case (int)FInterval.Minutes:
                                        dtLocked = dtLocked.AddMinutes(iLockingTime);
                                        break;
                                    case (int)FInterval.Hours:
                                        dtLocked = dtLocked.AddHours(iLockingTime);
                                        break;
                                    case (int)FInterval.Days:
                                        dtLocked = dtLocked.AddDays(iLockingTime);
                                        break;
                                }

                                // m_objCalType is resolved from the company only when it is still
                                // UnSpecified. The result stays in the field for later calls and
                                // for the lock comparisons above.
                                if (m_objCalType == CalendarType.UnSpecified)
                                {
                                    m_objCalType = GetCalendarType(iCompanyId);
                                }

                                // When bDontLockAccount is set, no lock is stored even though the
                                // attempt limit was reached. The caller still gets
                                // InvalidUserNameOrPassword.
                                if (!bLockedAccount)
                                {
                                    long lLockedTill = new Focus.Common.DataStructs.FDateTime(dtLocked, m_objCalType).Value;

                                    UpdateLockingTimeandStatus(lLockedTill, iLoginStatus, iUserId, dbWrapper, false);
                                }
                            }
                        }
                        // bLastAttempt is the only field besides Status and SessionId carried back
                        // on a wrong password. It is true only when the next failure reaches the
                        // limit.
                        return new LoginStruct { Status = LoginStatus.InvalidUserNameOrPassword, SessionId = "", bLastAttempt = lsLogin.bLastAttempt };
                    }
                }
                else //if user is null, return the parameters based on the login from method value
                {
                    // No matching row gives DomainException for domain logins and InvalidUserName
                    // otherwise. iLoginId keeps whatever value the caller passed in.
                    return new LoginStruct { Status = bLoginFromDomain ? LoginStatus.DomainException : LoginStatus.InvalidUserName, SessionId = "" };
                }
            }
            catch (SqlException ex)
            {
                // SQL errors are mapped to a LoginStatus through DBStatus.Status using the
                // exception's ErrorCode. They are not logged.
                return new LoginStruct { Status = DBStatus.Status(ex.ErrorCode), SessionId = "" };
            }
            catch (Exception ex)
            {
                // Other exceptions are written to FUser.Log, and the message is kept in
                // m_strCatchError for the caller to read after Error is returned.
                FConvert.LogFile("FUser.Log", ex.Message);
                m_strCatchError = ex.Message;
                return new LoginStruct { Status = LoginStatus.Error, SessionId = "" };
            }
            finally
            {
                // The finally block closes the user reader and disposes the command on every exit
                // from the try block, including the many early returns. The network and mail
                // readers are closed right after their loops instead.
                if (drUsers != null)
                {
                    drUsers.Close();
                }

                if (dbc != null)
                {
                    dbc.Dispose();
                }
            }
        }
        #endregion
    }
}
