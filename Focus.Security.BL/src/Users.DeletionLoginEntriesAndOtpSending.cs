/*
 * Deletes a user, along with the security, audit, ribbon and log rows that depend on the user,
 * inside one database transaction. It also provides several login entry points and sends one-time
 * passwords. DeleteUserandGroup first runs a fixed series of checks that can refuse the deletion.
 * It then deletes child rows before their parents and deletes the mSec_Users row last. Every login
 * method passes its own set of arguments to LoginInternal, and LoginFromAPI also saves a session
 * record in Redis. SendOTP and SendOTPOnMobile load mail settings from year-specific preference
 * tables, generate an OTP, send it and then save it through SaveOTPData.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.ServiceModel;
using System.Net.NetworkInformation;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using StackExchange.Redis;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Focus.Security.BL
{
    public partial class Users : IUsers
    {
        #region IUsers Members

        /// <summary>
        /// Returns the status of the first check that blocks the deletion, in the fixed order
        /// below, and deletes rows only when none applies. All deletes share one transaction, which
        /// the finally block commits only when the last statement run reported a positive row
        /// count. In practice that means the final mSec_Users delete removed the user.
        /// </summary>
        public DeleteUserandGroupStatus DeleteUserandGroup(int iUserID, int iCompanyId)
        {
            // A true result here refuses the deletion with UserMasterBasedOnIt before any of the
            // other checks are run.
            if (CanUserBeDeleted(iUserID, iCompanyId))
            {
                return DeleteUserandGroupStatus.UserMasterBasedOnIt;
            }

            // Each check runs only when the ones before it were false. For example, a user with
            // both transactions and views gets UserHasTransactions, never UserHasView.
            if (IfUserHasTransactions(iUserID, iCompanyId))
            {
                return DeleteUserandGroupStatus.UserHasTransactions;
            }
            else if (IfUserHasPendingAuth(iUserID, iCompanyId))
            {
                return DeleteUserandGroupStatus.UserHasPendingAuth;
            }
            else if (IfUserHasViews(iUserID, iCompanyId))
            {
                return DeleteUserandGroupStatus.UserHasView;
            }
            else if (IfUserHasReports(iUserID, iCompanyId))
            {
                return DeleteUserandGroupStatus.UserHasReports;
            }
            else if (IfUserHasPanel(iUserID, iCompanyId))
            {
                return DeleteUserandGroupStatus.UserHasPanel;
            }
            else if (IfUserHasAuditLog(iUserID, iCompanyId))
            {
                return DeleteUserandGroupStatus.UserHasAuditLogAsSession;
            }
            // Overwrites the shared db field, so this instance now points at this company's
            // database for this call and for any later call.
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection conn = null;
            System.Data.Common.DbTransaction trans = null;
            // iOutput holds the row count of the most recent statement. The finally block decides
            // from it whether to commit, and the catch sets it to -1 so no commit can happen.
            int iOutput = 0;

            try
            {
               
                // The connection and transaction are opened explicitly so that every delete below
                // can be given the same trans object.
                conn = db.CreateConnection();
                conn.Open();
                trans = conn.BeginTransaction();
                // Removes the detail rows for every session of the user. The subquery still finds
                // those sessions because the tSec_UserLog rows are deleted only further down.
                string strSQL = string.Format("delete from tSec_UserLogDetails where iSessionId in (select iSessionId from tSec_UserLog where iUserId = {0})", iUserID);
                System.Data.Common.DbCommand objDbCommand = db.GetSqlStringCommand(strSQL);
                objDbCommand.CommandType = CommandType.Text;
                // ExecuteNonQuery returns the number of rows affected, so zero is a normal result
                // when the user has no rows in a table. That is why each step tests iOutput >= 0
                // rather than > 0.
                iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand, trans));

                if (iOutput >= 0)
                {
                    // Audit detail rows are found through their audit headers, and the headers
                    // through the user's sessions. The details must therefore go before the
                    // headers, and both before tSec_UserLog.
                    strSQL = string.Format("delete from cCore_SettingAuditLogDetails_0 where iAuditId in (select iAuditId from cCore_SettingAuditLog_0 where iSessionId in (select iSessionId from tSec_UserLog where iUserId = {0}))", iUserID);
                    System.Data.Common.DbCommand objDbCommand1 = db.GetSqlStringCommand(strSQL);
                    objDbCommand1.CommandType = CommandType.Text;
                    iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand1, trans));

                    if (iOutput >= 0)
                    {
                        // Audit headers are deleted after their details and are matched by the
                        // user's session ids.
                        strSQL = string.Format("delete  from cCore_SettingAuditLog_0 where iSessionId in (select iSessionId from tSec_UserLog where iUserId = {0})", iUserID);
                        System.Data.Common.DbCommand objDbCommand2 = db.GetSqlStringCommand(strSQL);
                        objDbCommand2.CommandType = CommandType.Text;
                        iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand2, trans));
                        if (iOutput >= 0)
                        {
                            strSQL = string.Format("delete from tSec_UserLogDetails where iSessionId in (select iSessionId from tSec_UserLog where iUserId = {0})", iUserID);
                            System.Data.Common.DbCommand objDbCommand3 = db.GetSqlStringCommand(strSQL);
                            objDbCommand3.CommandType = CommandType.Text;
                            iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand3, trans));

                            if (iOutput >= 0)
                            {
                                // Drops this user's cached menu entry for this company from
                                // lstUserMenus. A match needs both UserId and CompId, and the
                                // break stops at the first match, so the index shift caused by
                                // RemoveAt never affects the loop.
                                for (int i = 0; i < lstUserMenus.Count; i++)
                                {
                                    if (lstUserMenus[i].UserId == iUserID && lstUserMenus[i].CompId == iCompanyId)
                                    {
                                        lstUserMenus.RemoveAt(i);
                                        break;
                                    }
                                }
                                // Session rows are removed only after every table that finds its
                                // rows through a subquery on tSec_UserLog has been cleaned.
                                strSQL = string.Format("delete from tSec_UserLog where iUserId = {0}", iUserID);
                                System.Data.Common.DbCommand objDbCommand4 = db.GetSqlStringCommand(strSQL);
                                objDbCommand4.CommandType = CommandType.Text;
                                iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand4, trans));
                                //--Delete mSec_UserComputers
                                if (iOutput >= 0)
                                {
                                    // Computer entries are found through the user's domain
                                    // restriction ids, so they must go before mSec_UserDomains is
                                    // deleted in the next step.
                                    strSQL = string.Format("delete from mSec_UserComputers where iDomainResId in (select iDomainRestrictionId from mSec_UserDomains where iUserId = {0})", iUserID);
                                    System.Data.Common.DbCommand objDbCommand8 = db.GetSqlStringCommand(strSQL);
                                    objDbCommand8.CommandType = CommandType.Text;
                                    iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand8, trans));

                                    if (iOutput >= 0)
                                    {
                                        //--Delete mSec_UserDomains
                                        System.Data.Common.DbCommand objDbCommand5 = db.DbProviderFactory.CreateCommand();
                                        // This command is built from the provider factory and
                                        // bound to conn by hand instead of through
                                        // GetSqlStringCommand. It still runs in the same
                                        // transaction because trans is passed to ExecuteNonQuery.
                                        string sSQL = string.Format("Delete from mSec_UserDomains where iUserId = {0}", iUserID);
                                        objDbCommand5.Connection = conn;
                                        objDbCommand5.CommandType = CommandType.Text;
                                        objDbCommand5.CommandText = sSQL;
                                        iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand5, trans));
                                        if (iOutput >= 0)
                                        {

                                            //--Delete tSec_PasswordHistory
                                            strSQL = string.Format("delete from tSec_PasswordHistory where iUserId = {0}", iUserID);
                                            System.Data.Common.DbCommand objDbCommand20 = db.GetSqlStringCommand(strSQL);
                                            objDbCommand20.CommandType = CommandType.Text;
                                            iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand20, trans));
                                            if (iOutput >= 0)
                                            {
                                                //--Delete mSec_UsersPOS
                                                strSQL = string.Format("delete from mSec_UsersPOS where iUserId = {0}", iUserID);
                                                System.Data.Common.DbCommand objDbCommand30 = db.GetSqlStringCommand(strSQL);
                                                objDbCommand30.CommandType = CommandType.Text;
                                                iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand30, trans));
                                                if (iOutput >= 0)
                                                {
                                                    //--Delete mSec_Users_Roles
                                                    strSQL = string.Format("delete from mSec_Users_Roles where iUserId = {0}", iUserID);
                                                    System.Data.Common.DbCommand objDbCommand6 = db.GetSqlStringCommand(strSQL);
                                                    objDbCommand6.CommandType = CommandType.Text;
                                                    iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand6, trans));
                                                    if (iOutput >= 0)
                                                    {
                                                        // Master restrictions, like the password history,
                                                        // POS and role rows above, are matched directly on
                                                        // iUserId rather than through a subquery.
                                                        strSQL = string.Format("DELETE FROM mSec_UserMasterRestriction WHERE iUserId = {0}", iUserID);
                                                        System.Data.Common.DbCommand objDbCommand7 = db.GetSqlStringCommand(strSQL);
                                                        objDbCommand7.CommandType = CommandType.Text;
                                                        iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand7, trans));
                                                        if (iOutput >= 0)
                                                        {
                                                            // Ribbon data is removed from the bottom up: buttons
                                                            // through their groups, then groups through their
                                                            // ribbons, then the user's ribbons. Each level can
                                                            // only be found through the level above it, so that
                                                            // level must still exist.
                                                            strSQL = string.Format("delete from cCore_RibbonButtons where iGroupId in (select iGroupId from cCore_RibbonGroups where iRibbonId in (select iRibbonId from cCore_Ribbon where iUserId = {0}))", iUserID);
                                                            System.Data.Common.DbCommand objDbCommand11 = db.GetSqlStringCommand(strSQL);
                                                            objDbCommand11.CommandType = CommandType.Text;
                                                            iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand11, trans));
                                                            if (iOutput >= 0)
                                                            {

                                                                strSQL = string.Format("delete from cCore_RibbonGroups where iRibbonId in (select iRibbonId from cCore_Ribbon where iUserId = {0})", iUserID);
                                                                System.Data.Common.DbCommand objDbCommand9 = db.GetSqlStringCommand(strSQL);
                                                                objDbCommand9.CommandType = CommandType.Text;
                                                                iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand9, trans));
                                                                if (iOutput >= 0)
                                                                {
                                                                    strSQL = string.Format("delete from cCore_Ribbon where iUserId = {0}", iUserID);
                                                                    System.Data.Common.DbCommand objDbCommand10 = db.GetSqlStringCommand(strSQL);
                                                                    objDbCommand10.CommandType = CommandType.Text;
                                                                    iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand10, trans));
                                                                    //--Delete mCore_CrLmtAuthRestrictUser
                                                                    if (iOutput >= 0)
                                                                    {

                                                                        strSQL = string.Format("delete from mCore_CrLmtAuthRestrictUser where iUserId = {0}", iUserID);
                                                                        System.Data.Common.DbCommand objDbCommand15 = db.GetSqlStringCommand(strSQL);
                                                                        objDbCommand15.CommandType = CommandType.Text;
                                                                        iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand15, trans));
                                                                        if (iOutput >= 0)
                                                                        {

                                                                            //Delete user unauthorized data as well
                                                                            strSQL = string.Format(@"declare @iUserId int
                                                                            set @iUserId = {0}
                                                                            delete tSec_Users_RestrictionentryLogDetails where iAuditId in (select iAuditId from tSec_Users_LogHeader where iUserId = @iUserId)
                                                                            delete tSec_Users_ImagesLogDetails where iAuditId in (select iAuditId from tSec_Users_LogHeader where iUserId = @iUserId)
                                                                            delete tSec_Users_LogDetails where iAuditId in (select iAuditId from tSec_Users_LogHeader where iUserId = @iUserId)
                                                                            delete tSec_Users_LogHeader where iUserId = @iUserId
                                                                            delete tCore_OTPLogin where iUserId=@iUserId",iUserID);
                                                                            // The batch declares @iUserId once, deletes log
                                                                            // details before their log headers and then deletes
                                                                            // the user's OTP login rows. Its row count is never
                                                                            // tested, because the mSec_Users delete that follows
                                                                            // overwrites iOutput.
                                                                            System.Data.Common.DbCommand objDbCommand25 = db.GetSqlStringCommand(strSQL);
                                                                            objDbCommand25.CommandType = CommandType.Text;
                                                                            iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand25, trans));

                                                                            // The user row itself is deleted last, after every
                                                                            // dependent table.
                                                                            strSQL = string.Format("delete from mSec_Users where iUserId = {0}", iUserID);
                                                                            System.Data.Common.DbCommand objDbCommand12 = db.GetSqlStringCommand(strSQL);
                                                                            objDbCommand12.CommandType = CommandType.Text;
                                                                            iOutput = Convert.ToInt32(db.ExecuteNonQuery(objDbCommand12, trans));
                                                                            // Only a positive count here means the user existed
                                                                            // and was removed. Returning UserDeleted leaves
                                                                            // iOutput above zero, so the finally block then
                                                                            // commits the transaction.
                                                                            if (iOutput > 0)
                                                                            {
                                                                                return DeleteUserandGroupStatus.UserDeleted;
                                                                            }
                                                                            else
                                                                            {
                                                                                // A zero count, for example for an id with no
                                                                                // mSec_Users row, returns DatabaseError. With
                                                                                // iOutput at 0, the finally block does not commit.
                                                                                return DeleteUserandGroupStatus.DatabaseError;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            return DeleteUserandGroupStatus.DatabaseError;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        return DeleteUserandGroupStatus.DatabaseError;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    return DeleteUserandGroupStatus.DatabaseError;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                return DeleteUserandGroupStatus.DatabaseError;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            return DeleteUserandGroupStatus.DatabaseError;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        return DeleteUserandGroupStatus.DatabaseError;
                                                    }
                                                }
                                                else
                                                {
                                                    return DeleteUserandGroupStatus.DatabaseError;
                                                }
                                            }
                                            else
                                            {
                                                return DeleteUserandGroupStatus.DatabaseError;
                                            }
                                        }
                                        else
                                        {
                                            return DeleteUserandGroupStatus.DatabaseError;
                                        }
                                    }
                                    else
                                    {
                                        return DeleteUserandGroupStatus.DatabaseError;
                                    }
                                }
                                else
                                {
                                    return DeleteUserandGroupStatus.DatabaseError;
                                }
                            }
                            else
                            {
                                return DeleteUserandGroupStatus.DatabaseError;
                            }
                        }
                        else
                        {
                            return DeleteUserandGroupStatus.DatabaseError;
                        }
                    }
                    else
                    {
                        return DeleteUserandGroupStatus.DatabaseError;
                    }
                }
                else
                {
                    return DeleteUserandGroupStatus.DatabaseError;
                }
            }
            catch (Exception ex)
            {
                // The message is kept in the shared m_strCatchError field. iOutput is forced to -1
                // so the finally block cannot commit after the rollback.
                m_strCatchError = ex.Message;
                iOutput = -1;
                // trans is null when the failure happened before BeginTransaction, for example
                // while opening the connection, and then there is nothing to roll back.
                if (trans != null)
                {
                    trans.Rollback();
                }
                // Appends the failing user id and the error message to FSecurity.log.
                FConvert.LogFile("FSecurity.log", string.Format("User ID {0} failed while error: {1}", iUserID, ex.Message));
                return DeleteUserandGroupStatus.DatabaseError;
            }
            finally
            {
                // The commit sits here rather than at the return statements because finally still
                // runs after a return inside try. The decision rests only on the row count of the
                // last statement.
                if (iOutput > 0)
                {
                    trans.Commit();
                }
                // Closes the connection on every path, including the early DatabaseError returns
                // and the exception path.
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Reads iLanguage for the user from the company database. With no matching row,
        /// ExecuteScalar returns null and Convert.ToInt32(null) gives 0. So an unknown user, a NULL
        /// column and any exception all give 0.
        /// </summary>
        public int GetUserLanguage(int iUserId, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbCommand objDbCommand = null;
            try
            {
                string sSQL = string.Format("select iLanguage from mSec_Users where iUserId = {0}", iUserId);
                objDbCommand = db.GetSqlStringCommand(sSQL);

                object obj = db.ExecuteScalar(objDbCommand);
                return obj == DBNull.Value ? 0 : Convert.ToInt32(obj);
            }
            catch (Exception ex)
            {
                m_strCatchError = ex.Message;
                return 0;
            }

            finally
            {
                // Closes the command's connection if it was left open after the scalar query.
                if (objDbCommand.Connection.State != ConnectionState.Closed)
                {
                    objDbCommand.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Interactive login with a name and password. It passes false for the domain flag and
        /// throws away the bLastAttempt and iLoginId outputs. The call goes to the private
        /// LoginInternal overload that takes iOutlet, which adds a null code string and login type
        /// 99.
        /// </summary>
        public LoginStruct Login(string strLoginName, string strPassword, string strDomain, string strMachineName, DateTime dtCurrentDateTime, int[] arrExistingLogins, string strMachineAddress, int iCompanyId, int iOutlet = 0, int iCounter = 0, LoginFrom bLoginFrom = LoginFrom.FocusIntegrated)
        {
            #region Login

            bool bLastAttempt = false;
            int iLoginId = 0;

            return LoginInternal(false, strLoginName, strPassword, strDomain, strMachineName, dtCurrentDateTime,
                arrExistingLogins, strMachineAddress, ref bLastAttempt, ref iLoginId, iCompanyId, iOutlet, iCounter, bLoginFrom);

            #endregion
        }

        /// <summary>
        /// Logs in with only an authentication code. Every credential and machine argument is null,
        /// and AuthenticationCode goes in the string position after iCompanyId. Outlet, counter,
        /// login type and login source take the defaults of the called overload.
        /// </summary>
        public LoginStruct LoginFromCode(string AuthenticationCode, int iCompanyId)
        {
            #region Login

            bool bLastAttempt = false;
            int iLoginId = 0;

            return LoginInternal(false, null, null, null, null, DateTime.Now,
                null, null, ref bLastAttempt, ref iLoginId, iCompanyId, AuthenticationCode);

            #endregion
        }

        /// <summary>
        /// After LoginInternal returns, a login that succeeded, or whose password expired and must
        /// be changed, gets a new session saved in Redis, and the returned struct carries the
        /// session id. sMacAddress must not be null, because its Length is read.
        /// </summary>
        public LoginStruct LoginFromAPI(string strLoginName,
                                        string strPassword, string strDomain,
                                        string strMachineName, DateTime dtCurrentDateTime,
                                        string strMachineAddress, int iCompanyId,
                                        int iOutlet = 0, int iCounter = 0, Byte iLoginType = 99,
                                        String sMacAddress = "", LoginFrom bLoginFrom = LoginFrom.WebBrowser)
        {
            #region Login

            bool bLastAttempt = false;
            int iLoginId = 0;
            LoginStruct objLoginStruct = null;
            // When a MAC address is given, the login name and password come from
            // GetUserDtlsonMacAddress, at index 0 and 1. The source passed on is always
            // FocusIntegrated, and strLoginName, strPassword and bLoginFrom are not passed to
            // LoginInternal.
            if (sMacAddress.Length > 0)
            {
                String []userDetailsArr = GetUserDtlsonMacAddress(sMacAddress, iCompanyId);
                objLoginStruct = LoginInternal(false, userDetailsArr[0], userDetailsArr[1], strDomain, strMachineName, dtCurrentDateTime,
                    null, strMachineAddress, ref bLastAttempt, ref iLoginId, iCompanyId, string.Empty, iOutlet, iCounter, iLoginType, LoginFrom.FocusIntegrated);
            }
            else
            {
                objLoginStruct = LoginInternal(false, strLoginName, strPassword, strDomain, strMachineName, dtCurrentDateTime,
                 null, strMachineAddress, ref bLastAttempt, ref iLoginId, iCompanyId, string.Empty, iOutlet, iCounter, iLoginType, bLoginFrom);
            }
            
            string sSessionID = string.Empty;
            // Only these two statuses create a session. For any other status sSessionID stays
            // empty.
            if (objLoginStruct.Status == LoginStatus.LoginSuccess || objLoginStruct.Status == LoginStatus.PasswordExpiredAndMustChanged)
            {
                #region Session

                // LoginTime uses the calendar type from the login result, and ReservedUse, CalType
                // and LogId are copied from it, so the cached session matches the login.
                Focus.Common.DataStructs.Session objSess = new Focus.Common.DataStructs.Session();
                DateTime dt = DateTime.Now;

                // The session id is the 64 hex characters from GenerateSessionToken followed
                // directly by the company id and login id, with no separator. For example, company
                // 3 and login 17 give the token followed by "317".
                objSess.SessionId = GenerateSessionToken() + iCompanyId.ToString() + iLoginId.ToString();
                objLoginStruct.SessionId = objSess.SessionId;

                objSess.CompanyId = iCompanyId;

                objSess.LoginId = iLoginId;
                objSess.DomainName = strDomain;
                objSess.MachineName = strMachineName;
                objSess.LoginTime = new FDateTime().NowFDateTime(objLoginStruct.objCalType);
                objSess.IPAddress = strMachineName;
                objSess.CDIDInfo = null;
                objSess.ReservedUse = objLoginStruct.Reserved;
                objSess.CalType = objLoginStruct.objCalType;
                objSess.LogId = objLoginStruct.iLogId;
                objSess.LoginSource = bLoginFrom;

                // The session is stored as a serialized byte array under its own id, through the
                // shared Users.redis connection. No expiry is passed to StringSet.
                IDatabase cache = Users.redis.GetDatabase();
                sSessionID = objSess.SessionId;
                cache.StringSet(sSessionID, FConvert.ObjectToByteArray(objSess));
                #endregion
            }
            // Overwrites SessionId with the id stored in Redis, or with an empty string when no
            // session was created.
            objLoginStruct.SessionId = sSessionID;
            return objLoginStruct;

            #endregion
        }

        /// <summary>
        /// Sets the shared m_bEMail flag to true before the call and never resets it, so the flag
        /// stays set on this instance afterwards. The e-mail id goes in the same string position
        /// that LoginFromCode uses for its code.
        /// </summary>
        public LoginStruct LoginFromEMail(string strEMailId, int iCompanyId)
        {
            #region Login

            bool bLastAttempt = false;
            int iLoginId = 0;
            m_bEMail = true;

            return LoginInternal(false, null, null, "", "", DateTime.Now,
                null, null, ref bLastAttempt, ref iLoginId, iCompanyId, strEMailId);

            #endregion
        }

        /// <summary>
        /// Sends an OTP to the user's stored e-mail address and mobile number. Mail settings come
        /// from the preference tables, the SMS URL from the SMS OTP preferences and the contact
        /// details from mSec_Users. The OTP is then generated, sent and saved with status 0. Always
        /// returns true, and any failure surfaces as an exception.
        /// </summary>
        public bool SendOTP(int iUserId, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // The year id is appended to the preference table names. For example, year id 2 makes
            // the queries read cCore_PreferenceText_2 and cCore_PreferenceVal_2.
            var iYearID = FConvert.GetYearId(iCompanyId);
            SMTPSettings settings = new SMTPSettings();

            #region Get Mail Setting

            // Text settings come from one table and numeric settings from another. Field ids not
            // listed in the switch are ignored, and a field that never appears keeps the default
            // of a new SMTPSettings.
            string sSQL = string.Format("select iFieldId, sValue from cCore_PreferenceText_{0} WITH (READUNCOMMITTED) where iCategory = {1}", iYearID, (int)PreferenceCategory.MailSettings);
            var dr = db.ExecuteReader(CommandType.Text, sSQL);
            while (dr.Read())
            {
                switch ((MailSettings)Convert.ToInt32(dr["iFieldId"]))
                {
                    case MailSettings.SMTPAdress:
                        settings.SMTPAdress = dr["sValue"].ToString();
                        break;
                    case MailSettings.FromUserName:
                        settings.FromUserName = dr["sValue"].ToString();
                        break;
                    case MailSettings.FromPassword:
                        settings.FromPassword = dr["sValue"].ToString();
                        break;
                }
            }
            // The reader is closed before the dr variable is reused for the next query.
            dr.Close();

            sSQL = string.Format("select iFieldId, iValue from cCore_PreferenceVal_{0} WITH (READUNCOMMITTED) where iCategory = {1}", iYearID, (int)PreferenceCategory.MailSettings);
            dr = db.ExecuteReader(CommandType.Text, sSQL);
            while (dr.Read())
            {
                switch ((MailSettings)Convert.ToInt32(dr["iFieldId"]))
                {
                    case MailSettings.SMTPSettingsType:
                        settings.SettingsType = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.Port:
                        settings.Port = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.Authentication:
                        settings.AuthenticationType = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.EnableSecureConnection:
                        // Only the value 1 turns on the secure connection; any other number leaves
                        // it false.
                        settings.EnableSecureConnection = Convert.ToInt32(dr["iValue"]) == 1;
                        break;
                    case MailSettings.SecureType:
                        settings.SecureConnection = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.SSLPort:
                        settings.SSLPort = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.SecurePwd:
                        // Convert.ToBoolean on a numeric value treats any non-zero number as true,
                        // so 2 also counts as set.
                        settings.SecurePassword = Convert.ToBoolean(dr["iValue"]);
                        break;
                    case MailSettings.FullEmailId:
                        settings.FullEmailId = Convert.ToBoolean(dr["iValue"]);
                        break;
                    case MailSettings.MailServerRequires:
                        settings.MailServerRequires = Convert.ToBoolean(dr["iValue"]);
                        break;
                }
            }
            dr.Close();

            // The SMS URL is a single text preference. When the row is missing, ExecuteScalar
            // returns null and Convert.ToString turns it into an empty string.
            sSQL = string.Format("select sValue from cCore_PreferenceText_{0} WITH (READUNCOMMITTED) where iCategory = {1} AND iFieldId = {2}", iYearID, (int)FPreferenceCategory.SMSOTP, (int)FOTPPreferences.OTPUrl);
            string sSMSUrl = Convert.ToString(db.ExecuteScalar(CommandType.Text, sSQL));
            #endregion

            string email = "";
            string mobile = "";
            System.Data.Common.DbCommand sqlCommand = null;

            #region Get User Info By Id
            // The joins can return several rows for one user, for example one per role. The loop
            // keeps the values from the last row read, and with no row both email and mobile stay
            // empty.
            sSQL = string.Format(
                @"select mSec_Users.iUserId,mSec_Users.sEmail as sEmail, sMobile 
                                from mSec_Users LEFT JOIN mSec_PasswordPolicy PP on  mSec_Users.iPwdPolicyId = PP.iPwdPolicyId
                                left join mSec_Users_Roles on mSec_Users_Roles.iUserId = mSec_Users.iUserId
                                left join mSec_RoleHeader on mSec_RoleHeader.iRoleId = mSec_Users_Roles.iERPRole and iYearId = {0}
                                left join mSec_UsersPOS on mSec_Users_Roles.iUserId = mSec_UsersPOS.iUserId
                                where mSec_Users.iUserId = {1}", iYearID, iUserId);
            sqlCommand = db.GetSqlStringCommand(sSQL);
            dr = db.ExecuteReader(sqlCommand);
            while (dr.Read())
            {
                email = Convert.ToString(dr["sEmail"]);
                mobile=Convert.ToString(dr["sMobile"]);
            }
            dr.Close();
            #endregion

            #region Send OTP with email and sms
            FMailMesseges objmsg = new FMailMesseges();
            OneTimePasswordData otpData = null;
            int iOTP = 0;
            otpData = new OneTimePasswordData();
            iOTP = GenerateOTP();

            objmsg.FromEmail = settings.FromUserName;
            objmsg.TO = new String[1];
            objmsg.TO[0] = email;
            objmsg.Subject = "One time password";
            objmsg.IsNonAsync = true;
            // The expiry in minutes comes from m_iOTPExpiryTime, and the time shown is the
            // server's current local time.
            objmsg.Messege = string.Format(@"Dear User, 
                                                                                  One Time Password (OTP) to access your Login account is:   {0} 
                                                                                  Date and Time:    {1}
                                                                                  your One time password will expire after {2} minutes", iOTP, DateTime.Now, m_iOTPExpiryTime);
            // Only the expiry time is logged here; the OTP value itself is not written to the log.
            FConvert.LogFile("OnlyOTPLogin.Log", "OTP Generated and Expiry time :" + m_iOTPExpiryTime);
            // The OTP is sent before it is saved, so the record is written only if SendEmailAndSMS
            // returns without throwing.
            SendEmailAndSMS(objmsg, settings, sSMSUrl, mobile);
            FConvert.LogFile("OnlyOTPLogin.Log", "OTP send via email and sms");

            otpData.iUserId = iUserId;
            otpData.iOTPNumber = iOTP;
            otpData.sMobile = mobile;
            otpData.iStatus = 0;//Status_Inserted
            otpData.iType =0;//SMSAndEmail
            // iEmailDate and iCreatedDate are read from otpData after this call and formatted with
            // m_objCalType for the log line.
            SaveOTPData(otpData, true, iCompanyId);
            var iEmailDatestring=new FDateTime(otpData.iEmailDate, m_objCalType).DateTime.ToString();

            var iCreatedDate = new FDateTime(otpData.iCreatedDate, m_objCalType).DateTime.ToString();
            FConvert.LogFile("OnlyOTPLogin.Log", "OTP Data saved iUserId=" + otpData.iUserId + " CreatedDate=" + iCreatedDate + " EmailDate=" + iEmailDatestring);
            #endregion
            return true;
        }

        /// <summary>
        /// Sends an OTP to a bare mobile number without looking up a user. Mail settings load
        /// exactly as in SendOTP. The third argument to SendEmailAndSMS is the alert sender id read
        /// from AlertSettings, and the saved OTP record has no iUserId set.
        /// </summary>
        public bool SendOTPOnMobile(string sMobile,int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            var iYearID = FConvert.GetYearId(iCompanyId);
            SMTPSettings settings = new SMTPSettings();

            #region Get Mail Setting

            string sSQL = string.Format("select iFieldId, sValue from cCore_PreferenceText_{0} WITH (READUNCOMMITTED) where iCategory = {1}", iYearID, (int)PreferenceCategory.MailSettings);
            var dr = db.ExecuteReader(CommandType.Text, sSQL);
            while (dr.Read())
            {
                switch ((MailSettings)Convert.ToInt32(dr["iFieldId"]))
                {
                    case MailSettings.SMTPAdress:
                        settings.SMTPAdress = dr["sValue"].ToString();
                        break;
                    case MailSettings.FromUserName:
                        settings.FromUserName = dr["sValue"].ToString();
                        break;
                    case MailSettings.FromPassword:
                        settings.FromPassword = dr["sValue"].ToString();
                        break;
                }
            }
            dr.Close();

            sSQL = string.Format("select iFieldId, iValue from cCore_PreferenceVal_{0} WITH (READUNCOMMITTED) where iCategory = {1}", iYearID, (int)PreferenceCategory.MailSettings);
            dr = db.ExecuteReader(CommandType.Text, sSQL);
            while (dr.Read())
            {
                switch ((MailSettings)Convert.ToInt32(dr["iFieldId"]))
                {
                    case MailSettings.SMTPSettingsType:
                        settings.SettingsType = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.Port:
                        settings.Port = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.Authentication:
                        settings.AuthenticationType = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.EnableSecureConnection:
                        settings.EnableSecureConnection = Convert.ToInt32(dr["iValue"]) == 1;
                        break;
                    case MailSettings.SecureType:
                        settings.SecureConnection = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.SSLPort:
                        settings.SSLPort = Convert.ToInt32(dr["iValue"]);
                        break;
                    case MailSettings.SecurePwd:
                        settings.SecurePassword = Convert.ToBoolean(dr["iValue"]);
                        break;
                    case MailSettings.FullEmailId:
                        settings.FullEmailId = Convert.ToBoolean(dr["iValue"]);
                        break;
                    case MailSettings.MailServerRequires:
                        settings.MailServerRequires = Convert.ToBoolean(dr["iValue"]);
                        break;
                }
            }
            dr.Close();

            // Reads the AlertFrom text preference. A missing row gives an empty string through
            // Convert.ToString.
            sSQL = string.Format("select sValue from cCore_PreferenceText_{0} WITH (READUNCOMMITTED) where iCategory = {1} AND iFieldId = {2}", iYearID, (int)PreferenceCategory.AlertSettings, (int)PreferenceConstText.AlertFrom);
            string sEmailId = Convert.ToString(db.ExecuteScalar(CommandType.Text, sSQL));
            #endregion

            #region Send OTP with email and sms
            FMailMesseges objmsg = new FMailMesseges();
            OneTimePasswordData otpData = null;
            int iOTP = 0;
            otpData = new OneTimePasswordData();
            iOTP = GenerateOTP();

            // No From or To address is set on this message, unlike in SendOTP.
            objmsg.Subject = "One time password";
            objmsg.IsNonAsync = true;
            objmsg.Messege = string.Format(@"Dear User, 
                                                                                  One Time Password (OTP) to access your Login account is:   {0} 
                                                                                  Date and Time:    {1}
                                                                                  your One time password will expire after {2} minutes", iOTP, DateTime.Now, m_iOTPExpiryTime);
            FConvert.LogFile("SendOTPOnMobile.Log", "OTP Generated and Expiry time :" + m_iOTPExpiryTime);
            SendEmailAndSMS(objmsg, settings, sEmailId, sMobile);
            FConvert.LogFile("SendOTPOnMobile.Log", "OTP send via email and sms");

            otpData.iOTPNumber = iOTP;
            otpData.sMobile = sMobile;
            otpData.iStatus = 0;//Status_Inserted
            otpData.iType = 0;//SMSAndEmail
            // Uses the same status and type codes as SendOTP. The record carries the mobile
            // number, while iUserId keeps the default of a new OneTimePasswordData.
            SaveOTPData(otpData, true, iCompanyId);
            var iEmailDatestring = new FDateTime(otpData.iEmailDate, m_objCalType).DateTime.ToString();

            var iCreatedDate = new FDateTime(otpData.iCreatedDate, m_objCalType).DateTime.ToString();
            FConvert.LogFile("SendOTPOnMobile.Log", "OTP Data saved sMobile=" + sMobile + " CreatedDate=" + iCreatedDate + " EmailDate=" + iEmailDatestring);
            #endregion
            return true;
        }

        /// <summary>
        /// Domain login. It passes true with an empty login name and password, and forwards the
        /// caller's ref bLastAttempt and iLoginId so the caller receives whatever LoginInternal
        /// sets.
        /// </summary>
        public LoginStruct LoginFromDomain(string strDomain, string strMachineName, DateTime dtCurrentDateTime,
            string strMachineAddress, int[] arrExistingLogins, ref bool bLastAttempt, ref int iLoginId, int iCompanyId)
        {
            #region Login

            return LoginInternal(true, String.Empty, String.Empty, strDomain, strMachineName, dtCurrentDateTime,
                arrExistingLogins, strMachineAddress, ref bLastAttempt, ref iLoginId, iCompanyId);

            #endregion
        }

        #endregion

        /// <summary>
        /// Fills 32 bytes from the cryptographic random generator and hex-encodes them.
        /// BitConverter.ToString joins the byte pairs with dashes, giving 95 characters for 32
        /// bytes. Removing the dashes leaves 64 uppercase hex characters.
        /// </summary>
        private static string GenerateSessionToken()
        {
            byte[] bytes = new byte[32];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Used by Login and LoginFromDomain. It forwards every argument to the fuller
        /// LoginInternal, adding a null string argument and login type 99, the same default
        /// LoginFromAPI gives iLoginType.
        /// </summary>
        private LoginStruct LoginInternal(bool bLoginFromDomain, string strLoginName, string strPassword, string strDomain, string strMachineName,
            DateTime dtCurrentDateTime, int[] arrExistingLogins, string strMachineAddress, ref bool bLastAttempt, ref int iLoginId, int iCompanyId,
            int iOutlet = 0, int iCounter = 0,
            LoginFrom bLoginFrom = LoginFrom.FocusIntegrated)
        {
            #region Login

            return LoginInternal(bLoginFromDomain, strLoginName, strPassword, strDomain, strMachineName, dtCurrentDateTime,
                arrExistingLogins, strMachineAddress, ref bLastAttempt, ref iLoginId, iCompanyId, null, iOutlet, iCounter, 99, bLoginFrom);

            #endregion
        }
    }
}
