/*
 * Keeps the per-user invalid login counter, reads a password policy's lockout settings, tests
 * day-of-week restriction masks and packed date values, and exports users with their roles,
 * profiles and password policies. The export path turns the requested user ids into a comma list
 * for an IN clause. It loads users joined to their role rows for the company's year id, then
 * follows ERP role ids to role headers and the roles' profile ids to profile headers, keeping each
 * id once. Password policies come from the distinct policy ids of the exported users, read with
 * one query per policy. SQL text is built by formatting values into strings and run through the
 * Enterprise Library Database object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;

namespace Focus.Security.BL
{
    /// <summary>
    /// This is a class which implements IUsers interface and is used to manage users from database
    /// </summary>
    public partial class Users : IUsers
    {
        /// <summary>
        /// This method sets number of invalid attempts in mSec_Users table in database
        /// </summary>
        /// <param name="iUserId">Id of user</param>
        /// <param name="db">Microsoft.Practices.EnterpriseLibrary.Data.Database</param>
        /// <param name="bResetInvalidAttempt">Boolean which represents whether to reset invalid attempt</param>
        private void SetInvalidAttempts(int iUserId, Database db, bool bResetInvalidAttempt)
        {
            try
            {
                string strSql = "";
                // The increment is written as iNumInvalidAttempts+1 inside the UPDATE, so the
                // server adds to the stored value instead of writing a count computed here; the
                // reset branch writes 0.
                if (bResetInvalidAttempt)
                {
                    strSql = string.Format("Update mSec_Users Set iNumInvalidAttempts=0 where iUserId = {0}", iUserId);
                }
                else
                {
                    strSql = string.Format("Update mSec_Users Set iNumInvalidAttempts=iNumInvalidAttempts+1 where iUserId = {0}", iUserId);
                }
                System.Data.Common.DbCommand dbCmd = db.GetSqlStringCommand(strSql);
                // Any exception from building or running the command is caught and dropped, so the
                // caller cannot tell whether the counter changed. An id with no matching row
                // updates nothing and raises no error.
                db.ExecuteNonQuery(dbCmd);
            }
            catch
            {
                //do Nothing
            }
        }
        /// <summary>
        /// This method gets the lockout settings of a password policy from mSec_PasswordPolicy table in database
        /// </summary>
        /// <param name="iPolicyId">Id of password policy</param>
        /// <param name="db">Microsoft.Practices.EnterpriseLibrary.Data.Database</param>
        /// <param name="bChangePassword">Boolean which represents whether user must change password on first login</param>
        /// <param name="iNoOfInvalidAttempts">Invalid attempt limit</param>
        /// <param name="iUnit">Unit of lockout period (minute, hour, day or Infinity)</param>
        /// <param name="iPeriod">Lockout period</param>
        private void GetinvalidPasswordAttempts(int iPolicyId, Database db, ref bool bChangePassword, ref int iNoOfInvalidAttempts, ref int iUnit, ref int iPeriod)
        {
            // Declared outside the try so the finally block can close it whether or not reading
            // succeeded.
            IDataReader reader = null;
            try
            {
                string strSql = string.Format("select iNoofInvalidAttempts," +
                    "iLockoutPeriod,iLockoutUnit,bChangePwdOnFirstLogin from mSec_PasswordPolicy where iPwdPolicyId = {0}", iPolicyId);
                System.Data.Common.DbCommand dbCmd = db.GetSqlStringCommand(strSql);
                reader = db.ExecuteReader(dbCmd);
                // The result of Read is not checked. With no policy row, the first indexer access
                // throws, the catch ignores it, and the ref arguments keep the values the caller
                // passed in. Fields are assigned in order, so a failed conversion midway leaves
                // earlier ones updated and later ones unchanged.
                reader.Read();
                iNoOfInvalidAttempts = Convert.ToInt32(reader["iNoofInvalidAttempts"]);
                iPeriod = Convert.ToInt32(reader["iLockoutPeriod"]);
                iUnit = Convert.ToInt32(reader["iLockoutUnit"]);
                bChangePassword = Convert.ToBoolean(reader["bChangePwdOnFirstLogin"]);
            }
            catch
            {
                //do Nothing
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// This method checks whether particular day has been restricted for this user to login
        /// </summary>
        /// <param name="iDays">Restricted Days</param>
        /// <param name="day">System.DayOfWeek</param>
        /// <returns>true/false</returns>
        private bool CheckDay(byte iDays, DayOfWeek day)
        {
            // DayOfWeek numbers Sunday as 0 through Saturday as 6, so each day owns one bit of the
            // byte mask. Example: iDays 0x41 with Saturday gives 1<<6 = 64, and 0x41 & 64 = 64 >
            // 0, so true; with Wednesday, 1<<3 = 8 and 0x41 & 8 = 0, so false.
            int iRestrictedDay = 1 << (int)day;
            return ((iDays & iRestrictedDay) > 0);
        }
        /// <summary>
        /// This method converts value of time in ticks to date
        /// </summary>
        /// <param name="iTicksTime">Time in ticks</param>
        /// <returns></returns>
        private int ConvertToDate(long iTicksTime)
        {
            int iDate = 0;
            int iMonth = 0;
            // The value is read as three packed bytes: bits 16-23, 8-15 and 0-7. They are put back
            // in the same places, so the result equals the low 24 bits of the input. Example:
            // 0x7E0C1F splits into 0x7E, 0x0C and 0x1F and returns 0x7E0C1F; any bits above bit 23
            // are dropped.
            int iYear = (int)(iTicksTime & 0xFF0000) >> 16;
            iMonth = (int)(iTicksTime & 0xFF00) >> 8;
            iDate = (int)(iTicksTime & 0xFF);
            return (iYear << 16) | (iMonth << 8) | iDate;
        }
        /// <summary>
        /// This method merge year to table name
        /// </summary>
        /// <param name="strTable">Name of table</param>
        /// <param name="iYearId">Year id</param>
        /// <returns>Merge value</returns>
        private string GetTableName(string strTable, byte iYearId)
        {
            // Example: strTable "mSec_Users" with iYearId 3 returns "mSec_Users_3".
            return string.Format("{0}_{1}", strTable, iYearId);
        }
        /// <summary>
        /// This method exports user data
        /// </summary>
        /// <param name="arrUserId">List of users id</param>
        /// <param name="iCompanyId">Company id</param>
        /// <returns></returns>
        public Focus.Security.DataStructs.ExportSecurity ExportUserData(int[] arrUserId, int iCompanyId)
        {
            Focus.Security.DataStructs.ExportSecurity objExportSecurity = new Focus.Security.DataStructs.ExportSecurity();
            Roles objRole = new Roles();
            Focus.Security.DataStructs.PasswordPolicyData objPasswordPolicyData = new Focus.Security.DataStructs.PasswordPolicyData();
            string strUserIds = string.Empty, strSql = string.Empty;
            StringBuilder strRoleIds = new StringBuilder(), strProfileIds = new StringBuilder();
            List<Focus.Security.DataStructs.Profile> lstExportProfiles = new List<Focus.Security.DataStructs.Profile>();
            List<Focus.Security.DataStructs.PasswordPolicyData> lstPasswordPolicyData = new List<Focus.Security.DataStructs.PasswordPolicyData>();
            List<int> lstLinkedPolicies = new List<int>();
            List<int> lstLinkedRoles = new List<int>();
            try
            {
                // Only positive ids are kept, each followed by a comma. Example: [5, 0, 9] builds
                // "5,9,".
                for (int iCount = 0; iCount < arrUserId.Length; iCount++)
                {
                    //Gets list of user ids
                    if (arrUserId[iCount] > 0)
                    {
                        strUserIds += arrUserId[iCount] + ",";
                    }
                }
                // Drops the trailing comma, turning "5,9," into "5,9". If no id was positive the
                // string is empty, Remove gets -1 and throws, and the catch makes the method
                // return null.
                strUserIds = strUserIds.Remove(strUserIds.Length - 1, 1);
                // The inner join to mSec_Users_Roles for the company's year id means a user with
                // no role row for that year is left out of ArrUsers.
                strSql = string.Format(@"select users.iUserId,sLoginName,sLoginAbbr,iPwdPolicyId,sPassword,sUserName,sEmail, sPhone,sMobile,binImage,
            iGroupId,sSecurityQuestion,sSecurityAnswer,iUserType,iLinkId,sDomainName,sDomainUser,bAccountDisabled,bSendEmailNotification,
            bAllowMultipleLogin,bEmailonLoginFailure,bEmailUseronLoginSuccess,bDontLockAccount,iStatus,iLockedTill,iDays,iBlockFromDate,iBlockToDate,
            iTimeRestrictionStartDate,iTimeRestrictionEndDate,iTimeRestrictionStartTime,iTimeRestrictionEndTime,iLocation,iLanguage,iTimeZone,
            roles.iERPRole,roles.iCRMRole,iUserAccess,iNumInvalidAttempts,iAltLanguage,fVal0,fVal1,fVal2,fVal3,fVal4,iCreatedBy,iModifiedBy,iCreatedDate,
            iModifiedDate,iCreatedTime,iModifiedTime,iLocationId,sEmailPwd, bEmailAuthPermission from mSec_Users users join mSec_Users_Roles roles on roles.iUserId = users.iUserId where users.iUserId in ({0}) and roles.iYearId = {1}", strUserIds, FConvert.GetYearId(iCompanyId));
                //Gets user data
                objExportSecurity.ArrUsers = GetUsers(strSql, true, iCompanyId);
                //Gets list of password policy ids
                for (int iCount = 0; iCount < objExportSecurity.ArrUsers.Length; iCount++)
                {
                    // Contains keeps each password policy id once, however many users share it.
                    if (!lstLinkedPolicies.Contains(objExportSecurity.ArrUsers[iCount].PasswordPolicy))
                    {
                        lstLinkedPolicies.Add(objExportSecurity.ArrUsers[iCount].PasswordPolicy);
                    }
                }
                if (objExportSecurity.ArrUsers != null && objExportSecurity.ArrUsers.Length > 0)
                {
                    //Gets list of role ids
                    if (objExportSecurity.ArrUsers[0].ERPRole != null && !lstLinkedRoles.Contains(objExportSecurity.ArrUsers[0].ERPRole.ID))
                    {
                        strRoleIds.Append(string.Format("({0}", objExportSecurity.ArrUsers[0].ERPRole.ID));
                        lstLinkedRoles.Add(objExportSecurity.ArrUsers[0].ERPRole.ID);
                    }
                    for (int iCount = 1; iCount < objExportSecurity.ArrUsers.Length; iCount++)
                    {
                        if (objExportSecurity.ArrUsers[iCount].ERPRole != null && !lstLinkedRoles.Contains(objExportSecurity.ArrUsers[iCount].ERPRole.ID))
                        {
                            // The empty check covers the case where earlier users, including the
                            // first, had no ERP role, so the first role found still opens the list
                            // with "(". Only ERP role ids are gathered here, not CRM roles.
                            if (strRoleIds.Length > 0)
                            {
                                strRoleIds.Append(string.Format(",{0}", objExportSecurity.ArrUsers[iCount].ERPRole.ID));
                            }
                            else
                            {
                                strRoleIds.Append(string.Format("({0}", objExportSecurity.ArrUsers[iCount].ERPRole.ID));
                            }
                            lstLinkedRoles.Add(objExportSecurity.ArrUsers[iCount].ERPRole.ID);
                        }
                    }
                    // Closes the list, so users with ERP roles 4, 7 and 4 yield "(4,7)". That text
                    // is placed directly after IN, which is why the role query has no parentheses
                    // of its own.
                    if (strRoleIds.Length > 0)
                    {
                        strRoleIds.Append(")");
                    }
                    if (strRoleIds.Length > 0)
                    {
                        // READUNCOMMITTED reads role headers without waiting on other
                        // transactions' locks, so rows not yet committed can appear in the export.
                        strSql = string.Format(@"select iRoleId,sRoleName,iPwdPolicyId,iCreatedDate,iModifiedDate,iCreatedTime,
                                iModifiedTime,iCreatedBy,iModifiedBy,iLocationId 
                                from mSec_RoleHeader WITH (READUNCOMMITTED) where iRoleId in {0}", strRoleIds);
                        //Gets roles data
                        objExportSecurity.ArrRoles = objRole.LoadRoles(strSql, iCompanyId);
                    }
                }
                // When no roles were loaded, the profile step is skipped and ArrProfiles is never
                // set here.
                if (objExportSecurity.ArrRoles != null && objExportSecurity.ArrRoles.Length > 0)
                {
                    //Gets list of profile ids
                    lstLinkedRoles = new List<int>();
                    for (int iCount = 0; iCount < objExportSecurity.ArrRoles.Length; iCount++)
                    {
                        if (objExportSecurity.ArrRoles[iCount].Profiles != null)
                        {
                            for (int iProfileCount = 0; iProfileCount < objExportSecurity.ArrRoles[iCount].Profiles.Length; iProfileCount++)
                            {
                                if (!lstLinkedRoles.Contains(objExportSecurity.ArrRoles[iCount].Profiles[iProfileCount].ID))
                                {
                                    if (strProfileIds.Length > 0)
                                    {
                                        strProfileIds.Append(string.Format(",{0}", objExportSecurity.ArrRoles[iCount].Profiles[iProfileCount].ID));
                                    }
                                    else
                                    {
                                        strProfileIds.Append(string.Format("({0}", objExportSecurity.ArrRoles[iCount].Profiles[iProfileCount].ID));
                                    }
                                    lstLinkedRoles.Add(objExportSecurity.ArrRoles[iCount].Profiles[iProfileCount].ID);
                                }
                            }
                        }
                    }
                    // Same "(a,b)" form as the role list. A profile shared by several roles
                    // appears once.
                    if (strProfileIds.Length > 0)
                    {
                        strProfileIds.Append(")");
                    }
                    if (strProfileIds.Length > 0)
                    {
                        strSql = string.Format(@"select iProfileId, sProfileName, iLocationId, iCreatedDate,iCreatedTime,iModifiedDate,iModifiedTime,iCreatedBy,
                                iModifiedBy from mSec_ProfileHeader WITH (READUNCOMMITTED) where iProfileId in {0}", strProfileIds);
                        //Gets profiles data
                        lstExportProfiles.AddRange(objRole.GetProfiles(strSql, iCompanyId));
                        // The profile list starts empty, so ArrProfiles holds exactly the profiles
                        // from this one query.
                        objExportSecurity.ArrProfiles = lstExportProfiles.ToArray();
                    }
                }
                // Runs one query per distinct policy id gathered from the users. Policies
                // referenced by roles are not added here.
                for (int iCount = 0; iCount < lstLinkedPolicies.Count; iCount++)
                {
                    strSql = string.Format(@"select iPwdPolicyId,sPwdPolicy,iMinPwdLength,iPwdComplexity,iNoPwdtoRemember,iPwdExpiryDays,
                            iNoofInvalidAttempts,iLockoutPeriod,iLockoutUnit,bCantChangePwd,bChangePwdOnFirstLogin,bSendMail,sEMail, iCreatedDate,
                            iCreatedTime,iModifiedDate,iModifiedTime,iCreatedBy,iModifiedBy, 
                            iLocationId from mSec_PasswordPolicy where iPwdPolicyId = {0}", lstLinkedPolicies[iCount]);
                    //Gets password policy
                    System.Data.Common.DbCommand dbCmd = db.GetSqlStringCommand(strSql);
                    IDataReader reader = db.ExecuteReader(dbCmd);
                    // A policy id with no row in mSec_PasswordPolicy is left out of
                    // ArrPasswordPolicy.
                    if (reader.Read())
                    {
                        objPasswordPolicyData = new Focus.Security.DataStructs.PasswordPolicyData();
                        // Columns are read by position, so these indexes must stay in step with
                        // the select list above.
                        objPasswordPolicyData.PolicyID = Convert.ToInt32(reader[0]);
                        objPasswordPolicyData.PolicyName = reader[1].ToString();
                        objPasswordPolicyData.MinimumPwdLength = Convert.ToInt32(reader[2]);
                        objPasswordPolicyData.PwdComplexity = Convert.ToInt32(reader[3]);
                        objPasswordPolicyData.DoNotAllowPreviousPWD = Convert.ToInt32(reader[4]);
                        objPasswordPolicyData.PwdExpiryDays = Convert.ToInt32(reader[5]);
                        objPasswordPolicyData.NoOfInvalidAttempts = Convert.ToInt32(reader[6]);
                        objPasswordPolicyData.LockOutPeriod = Convert.ToInt32(reader[7]);
                        objPasswordPolicyData.LockOutUnit = Convert.ToInt32(reader[8]);
                        objPasswordPolicyData.CannotChangePwd = Convert.ToBoolean(reader[9]);
                        objPasswordPolicyData.ChangePwdAtLogin = Convert.ToBoolean(reader[10]);
                        objPasswordPolicyData.SendEmail = Convert.ToBoolean(reader[11]);
                        objPasswordPolicyData.Email = Convert.ToString(reader[12]);
                        // Audit columns may be NULL; each becomes 0 instead of making Convert
                        // throw.
                        objPasswordPolicyData.CreatedDate = reader[13] == DBNull.Value ? 0 : Convert.ToInt32(reader[13]);
                        objPasswordPolicyData.CreatedTime = reader[14] == DBNull.Value ? 0 : Convert.ToInt32(reader[14]);
                        objPasswordPolicyData.ModifiedDate = reader[15] == DBNull.Value ? 0 : Convert.ToInt32(reader[15]);
                        objPasswordPolicyData.ModifiedTime = reader[16] == DBNull.Value ? 0 : Convert.ToInt32(reader[16]);
                        objPasswordPolicyData.CreatedBy = reader[17] == DBNull.Value ? 0 : Convert.ToInt32(reader[17]);
                        objPasswordPolicyData.ModifiedBy = reader[18] == DBNull.Value ? 0 : Convert.ToInt32(reader[18]);
                        lstPasswordPolicyData.Add(objPasswordPolicyData);
                    }
                    // Each reader is closed before the next loop pass opens another on the same
                    // Database object.
                    reader.Close();
                }
                // With no users returned, the list is empty and an empty array is exported.
                objExportSecurity.ArrPasswordPolicy = lstPasswordPolicyData.ToArray();
                return objExportSecurity;
            }
            catch
            {
            }
            // Reached only through the catch, so callers get null for any failure during the
            // export.
            return null;
        }
        /// <summary>
        /// This method exports users data
        /// </summary>
        /// <param name="arrUserId">List of users id</param>
        /// <param name="iCompanyId">Company id</param>
        /// <returns></returns>
        public Focus.Security.DataStructs.UserData[] ExportUsers(int[] arrUserId, int iCompanyId)
        {
            string strUserIds = string.Empty, strSql = string.Empty;
            //Gets list of user ids
            for (int iCount = 0; iCount < arrUserId.Length; iCount++)
            {
                // Unlike ExportUserData, every id is added here, including zero and negative ones.
                strUserIds += arrUserId[iCount] + ",";
            }
            // There is no catch in this method, so an empty arrUserId makes Remove throw
            // ArgumentOutOfRangeException to the caller.
            strUserIds = strUserIds.Remove(strUserIds.Length - 1, 1);
            // The column list stops at iModifiedDate. It leaves out the created and modified
            // times, location id and email password fields that ExportUserData selects.
            strSql = string.Format(@"select users.iUserId,sLoginName,sLoginAbbr,iPwdPolicyId,sPassword,sUserName,sEmail,sPhone,sMobile,binImage,
            iGroupId,sSecurityQuestion,sSecurityAnswer,iUserType,iLinkId,sDomainName,sDomainUser,bAccountDisabled,bSendEmailNotification,
            bAllowMultipleLogin,bEmailonLoginFailure,bEmailUseronLoginSuccess,bDontLockAccount,iStatus,iLockedTill,iDays,iBlockFromDate,iBlockToDate,
            iTimeRestrictionStartDate,iTimeRestrictionEndDate,iTimeRestrictionStartTime,iTimeRestrictionEndTime,iLocation,iLanguage,iTimeZone,
            roles.iERPRole,roles.iCRMRole,iUserAccess,iNumInvalidAttempts,iAltLanguage,fVal0,fVal1,fVal2,fVal3,fVal4,iCreatedBy,iModifiedBy,iCreatedDate,
            iModifiedDate from mSec_Users users join mSec_Users_Roles roles on roles.iUserId = users.iUserId where users.iUserId in ({0}) and roles.iYearId = {1}", strUserIds, FConvert.GetYearId(iCompanyId));
            //Gets user data
            return GetUsers(strSql, true, iCompanyId);

        }
    }
}
