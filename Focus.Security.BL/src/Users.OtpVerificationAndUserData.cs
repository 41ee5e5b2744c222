/*
 * Checks a one-time password a user typed against the newest OTP row in tCore_OTPLogin, found
 * either by mobile number or by login name, and marks that row used (iStatus 2) or expired
 * (iStatus 3) through SaveOTPData. The private readers below each run one query on the company
 * Database that the caller got from DatabaseWrapper.GetDatabase. They swallow any exception and
 * hand back null, 0 or -1, so the public methods decide their result by null and value checks
 * rather than by catching. Expiry compares the minutes since the row's iEmailDate with the field
 * m_iOTPExpiryTime, which VerifyOTP reloads from the user's password policy and
 * VerifyOTPWithMobileNo uses as it already stands.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Focus.Security.DataStructs;
using Focus.Common.DataStructs;
using Focus.DataLayer;
using Focus.DatabaseFactory;


namespace Focus.Security.BL
{
    public partial class Users : IUsers
    {
        /// <summary>
        /// Returns ID 0 in every case. Tag is true and Name "Success" only when the code matches
        /// and is inside the expiry window. Otherwise Tag is false and Name is "OTP Expired" or
        /// "Invalid OTP", and a wrong code gets the same reply as a missing row.
        /// </summary>
        public Focus.Common.DataStructs.IdNamePair VerifyOTPWithMobileNo(string sMobile, int iOTPCode, int iCompId)
        {
            FDateTime objDate = new FDateTime();
            FDateTime fdtDateTime = objDate.NowFDateTime(CalendarType.PERSIAN);
            Database objDB = null;
            OneTimePasswordData objOTP = new OneTimePasswordData();
            objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            TimeSpan tSpan = new TimeSpan();
            DateTime dtCreatedTime = new DateTime();
            OneTimePasswordData objOTPData = null;
            // Only the newest row for this number is read, and its iStatus is not checked here, so
            // a row already marked 2 or 3 is still compared.
            objOTPData = LoadOTPDataWithMobileNo(sMobile, objDB);
            System.Net.Dns.GetHostName();
            if (objOTPData != null)
            {
                if (objOTPData.iOTPNumber == iOTPCode)
                {
                    //Expire OTP when it reaches iOTPExpiryTime minute.. (m_iOTPExpiryTime To Calculate From SP in IsValidLogin)
                    dtCreatedTime = new FDateTime(objOTPData.iEmailDate, m_objCalType).DateTime;
                    // The stored iEmailDate is decoded with m_objCalType and subtracted from local
                    // DateTime.Now. For example, with an OTP sent at 10:00 and an expiry of 5, a
                    // check at 10:04 gives 4 < 5 and succeeds, while a check at 10:05 gives 5 < 5
                    // and the row is marked expired.
                    tSpan = DateTime.Now - dtCreatedTime;
                    // tSpan.Minutes is only the minutes part of the span, so a 75-minute span logs
                    // as 15; the decision below uses TotalMinutes.
                    FConvert.LogFile("OnlyOTPLogin.Log", "tSpan.Minutes =" + tSpan.Minutes + " OTPExpiryTime=" + m_iOTPExpiryTime);
                    if (tSpan.TotalMinutes < m_iOTPExpiryTime)
                    {
                        // Status 2 marks the row as consumed, and VerifyOTP refuses rows in state
                        // 2 or 3, so this save stops the same row passing VerifyOTP again.
                        objOTPData.iStatus = 2;
                        objOTPData.iOTPNumber = iOTPCode;
                        // The row is saved through iCompId rather than through objDB.
                        SaveOTPData(objOTPData, false, iCompId);
                        FConvert.LogFile("OnlyOTPLogin.Log", "OTP Varification successfull");
                        return new IdNamePair { ID = 0, Name = "Success", Tag = true };
                    }
                    else
                    {
                        objOTPData.iStatus = 3;
                        // The expired row is saved with iUserId 0, whereas VerifyOTP keeps the
                        // user's id on expiry.
                        objOTPData.iUserId = 0;
                        objOTPData.iOTPNumber = iOTPCode;
                        SaveOTPData(objOTPData, false, iCompId);
                        FConvert.LogFile("OnlyOTPLogin.Log", "OTP Expired");
                        return new IdNamePair { ID = 0, Name = "OTP Expired", Tag = false };
                    }
                }
                else
                {
                    FConvert.LogFile("OnlyOTPLogin.Log", "Invalid OTP ,not match");
                    return new IdNamePair { ID = 0, Name = "Invalid OTP", Tag = false };
                }
            }
            else
            {
                FConvert.LogFile("OnlyOTPLogin.Log", "Invalid OTP ,data not found");
                return new IdNamePair { ID = 0, Name = "Invalid OTP", Tag = false };
            }
        }

        /// <summary>
        /// Looks the user up by login name, then reads that user's newest OTP row. On a match
        /// within the policy's expiry it marks the row used and returns the user's profile with the
        /// new log id. Otherwise it returns OTP_EXPIRED, OTP_MISMATCH or INVALID_OTP with no
        /// profile.
        /// </summary>
        public LoginStruct VerifyOTP(string sUserName, int iOTPCode, int iCompId, LoginFrom bLoginFrom = LoginFrom.WEB)
        {
            int iUserId = 0;
            int iLogId = 0;
            string strRemoteHost = "";
            FDateTime objDate = new FDateTime();
            // This Persian-calendar "now" is the time written to the user log below.
            FDateTime fdtDateTime = objDate.NowFDateTime(CalendarType.PERSIAN);
            Database objDB = null;
            OneTimePasswordData objOTP = new OneTimePasswordData();
            objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            LoginStruct objLogin = new LoginStruct();
            TimeSpan tSpan = new TimeSpan();
            DateTime dtCreatedTime = new DateTime();

            // For an unknown login ExecuteScalar returns null, which Convert.ToInt32 turns into 0;
            // a database error gives -1. Either value is passed on unchanged to LoadOTPData and
            // UpdateUserLogTable.
            iUserId = GetUserId(sUserName, objDB);
            objOTP = LoadOTPData(iUserId, objDB);
            strRemoteHost = System.Net.Dns.GetHostName();
            // The user log row is written before the code is checked, so every attempt, failed
            // ones included, adds a log entry; its id is returned only on success.
            iLogId = UpdateUserLogTable(iUserId, fdtDateTime, strRemoteHost, objDB, m_strDomain, "", false, bLoginFrom);

            objLogin = GetUserAllData(sUserName, objDB);
            // Rows already used (2) or expired (3) are rejected as INVALID_OTP before the code is
            // compared, so each OTP row can succeed only once here.
            if (objOTP != null && objOTP.iStatus != 2 && objOTP.iStatus != 3)
            {
                if (objOTP.iOTPNumber == iOTPCode)
                {
                    //Expire OTP when it reaches iOTPExpiryTime minute.. (m_iOTPExpiryTime To Calculate From SP in IsValidLogin)
                    dtCreatedTime = new FDateTime(objOTP.iEmailDate, m_objCalType).DateTime;
                    tSpan = DateTime.Now - dtCreatedTime;

                    DbCommand dbCmd = null;

                    // ExecuteScalar takes the first column of the first row. The left joins to the
                    // policy and roles may yield several rows for one user, all carrying the same
                    // iOTPExpiry. A user with no policy gets 0 through isnull, and with 0 any
                    // non-negative span counts as expired.
                    string strSql = @"select isnull(iOTPExpiry, 0)iOTPExpiry from mSec_Users 
                                        LEFT JOIN mSec_PasswordPolicy PP on  mSec_Users.iPwdPolicyId = PP.iPwdPolicyId
                                        left join mSec_Users_Roles on mSec_Users_Roles.iUserId = mSec_Users.iUserId
                                        where Upper(sLoginName) = @sLoginName";

                    dbCmd = objDB.GetSqlStringCommand(Convert.ToString(strSql));
                    objDB.AddInParameter(dbCmd, "@sLoginName", System.Data.DbType.String, sUserName.ToUpper());
                    // This overwrites the shared field, so a later VerifyOTPWithMobileNo on the
                    // same instance compares against the expiry of the last user checked here.
                    m_iOTPExpiryTime = Convert.ToInt32(objDB.ExecuteScalar(dbCmd));
                    FConvert.LogFile("OTP-SMS.Log", "tSpan.Minutes =" + tSpan.Minutes + " OTPExpiryTime=" + m_iOTPExpiryTime);
                    if (tSpan.TotalMinutes < m_iOTPExpiryTime)
                    {
                        objOTP.iStatus = 2;
                        objOTP.iUserId = iUserId;
                        objOTP.iOTPNumber = iOTPCode;
                        SaveOTPData(objOTP, false, iCompId);
                        // The profile is read again after the row is saved.
                        objLogin = GetUserAllData(sUserName, objDB);
                        FConvert.LogFile("OTP-SMS.Log", "OTP not Expired objOTP mobile=" + objOTP.sMobile);
                        // Only these profile fields and iLogId are copied into a fresh
                        // LoginStruct, and Status is FIRST_LOGIN on every successful OTP check.
                        return new LoginStruct { LoginName = objLogin.LoginName, iLogId = iLogId, iLanguageId = objLogin.iLanguageId, iAltLanguageId = objLogin.iAltLanguageId, iLoginId = objLogin.iLoginId, strLoginAbbr = objLogin.strLoginAbbr, Status = LoginStatus.FIRST_LOGIN, arrUserVals = objLogin.arrUserVals, bChangePassword = objLogin.bChangePassword, bLastAttempt = objLogin.bLastAttempt, LinkType = objLogin.LinkType, LinkValue = objLogin.LinkValue };
                    }
                    else
                    {//OTP Expired
                        objOTP.iStatus = 3;
                        objOTP.iUserId = iUserId;
                        objOTP.iOTPNumber = iOTPCode;
                        SaveOTPData(objOTP, false, iCompId);
                        FConvert.LogFile("OTP-SMS.Log", "OTP Expired objOTP mobile=" + objOTP.sMobile);
                        // Failure replies carry only Status and an empty SessionId; all profile
                        // fields stay at their defaults.
                        return new LoginStruct { Status = LoginStatus.OTP_EXPIRED, SessionId = "" };
                    }
                }
                else
                {
                    return new LoginStruct { Status = LoginStatus.OTP_MISMATCH, SessionId = "" };
                }
            }
            else
            {
                return new LoginStruct { Status = LoginStatus.INVALID_OTP, SessionId = "" };
            }
        }

        #region helper functions

        /// <summary>
        /// Matches the login case-insensitively by uppercasing both sides. Returns 0 when no row
        /// matches, because the null scalar converts to 0, and -1 when the query throws.
        /// </summary>
        private int GetUserId(string sUserName, Database objDb)
        {
            DbCommand dbCmd = null;
            string sCommand = null;

            int iUserId = 0;

            try
            {
                sCommand = "select iUserId from mSec_Users  where Upper(sLoginName) = @sLoginName";
                dbCmd = objDb.GetSqlStringCommand(sCommand);
                objDb.AddInParameter(dbCmd, "@sLoginName", System.Data.DbType.String, sUserName.ToUpper());

                iUserId = Convert.ToInt32(objDb.ExecuteScalar(dbCmd));
            }
            catch
            {
                iUserId = -1;
            }
            finally
            {
                if (dbCmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    dbCmd.Connection.Close();
                }
            }

            return iUserId;
        }

        /// <summary>
        /// Builds the login profile from the mSec_Users row for this login. It returns null when
        /// there is no row or when any read fails, since the empty catch leaves objLogin as it was.
        /// </summary>
        private LoginStruct GetUserAllData(string sUserName, Database objDb)
        {
            string sCommand = null;
            LoginStruct objLogin = null;
            DbCommand dbCmd = null;
            System.Data.IDataReader dr = null;

            try
            {
                sCommand = "select iUserId, sLoginAbbr, iLanguage, iAltLanguage, fVal0,fVal1,fVal2,fVal3,fVal4, ISNULL(iUserType, 0) iUserType, ISNULL(iLinkId, 0) iLinkId,sLoginName from mSec_Users where Upper(sLoginName) = @sLoginName";
                dbCmd = objDb.GetSqlStringCommand(sCommand);
                objDb.AddInParameter(dbCmd, "@sLoginName", System.Data.DbType.String, sUserName.ToUpper());
                dr = objDb.ExecuteReader(dbCmd);
                if (dr.Read())
                {
                    objLogin = new LoginStruct();
                    // arrUserVals holds fVal0 to fVal4 in that order, converted to double.
                    objLogin.arrUserVals = new double[5];
                    objLogin.iLoginId = Convert.ToInt32(dr["iUserId"]);
                    objLogin.strLoginAbbr = Convert.ToString(dr["sLoginAbbr"]);
                    objLogin.LoginName = Convert.ToString(dr["sLoginName"]);
                    objLogin.iLanguageId = Convert.ToInt32(dr["iLanguage"]);
                    objLogin.iAltLanguageId = Convert.ToInt32(dr["iAltLanguage"]);
                    objLogin.arrUserVals[0] = Convert.ToDouble(dr["fVal0"]);
                    objLogin.arrUserVals[1] = Convert.ToDouble(dr["fVal1"]);
                    objLogin.arrUserVals[2] = Convert.ToDouble(dr["fVal2"]);
                    objLogin.arrUserVals[3] = Convert.ToDouble(dr["fVal3"]);
                    objLogin.arrUserVals[4] = Convert.ToDouble(dr["fVal4"]);

                    // iUserType and iLinkId are coalesced to 0 in the SQL, so LinkType and
                    // LinkValue are 0 for users without a link.
                    objLogin.LinkType = Convert.ToByte(dr["iUserType"]);
                    objLogin.LinkValue = Convert.ToInt32(dr["iLinkId"]);

                    // Both flags are always cleared here; this path does not compute
                    // password-change or last-attempt state.
                    objLogin.bLastAttempt = false;
                    objLogin.bChangePassword = false;
                }
                dr.Close();
            }
            catch
            {
            }
            finally
            {
                if (dbCmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    dbCmd.Connection.Close();
                }
            }
            return objLogin;
        }

        /// <summary>
        /// Same mapping and null-on-failure behaviour as the login-name overload, but it selects by
        /// iUserId, with the id formatted into the SQL text as a number.
        /// </summary>
        private LoginStruct GetUserAllData(int iUserId, Database objDb)
        {
            string sCommand = null;
            LoginStruct objLogin = null;
            DbCommand dbCmd = null;
            System.Data.IDataReader dr = null;

            try
            {
                sCommand = string.Format("select iUserId, sLoginAbbr, iLanguage, iAltLanguage, fVal0,fVal1,fVal2,fVal3,fVal4, ISNULL(iUserType, 0) iUserType, ISNULL(iLinkId, 0) iLinkId,sLoginName from mSec_Users where mSec_Users.iUserId = {0}", iUserId);
                dbCmd = objDb.GetSqlStringCommand(sCommand);
                dr = objDb.ExecuteReader(dbCmd);
                if (dr.Read())
                {
                    objLogin = new LoginStruct();
                    objLogin.arrUserVals = new double[5];
                    objLogin.iLoginId = Convert.ToInt32(dr["iUserId"]);
                    objLogin.strLoginAbbr = Convert.ToString(dr["sLoginAbbr"]);
                    objLogin.LoginName = Convert.ToString(dr["sLoginName"]);
                    objLogin.iLanguageId = Convert.ToInt32(dr["iLanguage"]);
                    objLogin.iAltLanguageId = Convert.ToInt32(dr["iAltLanguage"]);
                    objLogin.arrUserVals[0] = Convert.ToDouble(dr["fVal0"]);
                    objLogin.arrUserVals[1] = Convert.ToDouble(dr["fVal1"]);
                    objLogin.arrUserVals[2] = Convert.ToDouble(dr["fVal2"]);
                    objLogin.arrUserVals[3] = Convert.ToDouble(dr["fVal3"]);
                    objLogin.arrUserVals[4] = Convert.ToDouble(dr["fVal4"]);

                    objLogin.LinkType = Convert.ToByte(dr["iUserType"]);
                    objLogin.LinkValue = Convert.ToInt32(dr["iLinkId"]);

                    objLogin.bLastAttempt = false;
                    objLogin.bChangePassword = false;
                }
                dr.Close();
            }
            catch
            {
            }
            finally
            {
                if (dbCmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    dbCmd.Connection.Close();
                }
            }
            return objLogin;
        }

        /// <summary>
        /// Returns the newest OTP row for the user (the highest iOPTId), or null when the user has
        /// none or the read fails. Columns are read by position, so the select list must keep the
        /// order iUserId, iOTPNumber, sMobile, iCreatedDate, iSMSDate, iEmailDate, iStatus, iType.
        /// </summary>
        private OneTimePasswordData LoadOTPData(int iUserId, Database objDb)
        {
            DbCommand dbCmd = null;
            System.Data.IDataReader dr = null;
            string sCommand = null;
            OneTimePasswordData objOTP = null;
           
            try
            {
                sCommand = string.Format("Select top 1 iUserId, iOTPNumber, sMobile, iCreatedDate, iSMSDate, iEmailDate, iStatus, iType From tCore_OTPLogin where iUserId = {0} order by iOPTId desc", iUserId);
                dbCmd = objDb.GetSqlStringCommand(sCommand);
                dr = objDb.ExecuteReader(dbCmd);

                if (dr.Read())
                {
                    objOTP = new OneTimePasswordData();
                    objOTP.iUserId = Convert.ToInt32(dr[0]);
                    objOTP.iOTPNumber = Convert.ToInt32(dr[1]);
                    objOTP.sMobile = Convert.ToString(dr[2]);
                    objOTP.iCreatedDate = Convert.ToInt64(dr[3]);
                    objOTP.iSMSDate = Convert.ToInt64(dr[4]);
                    objOTP.iEmailDate = Convert.ToInt64(dr[5]);
                    objOTP.iStatus = Convert.ToInt16(dr[6]);
                    objOTP.iType = Convert.ToInt16(dr[7]);
                }
                dr.Close();
            }
            catch
            {
            }
            finally
            {
                if (dbCmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    dbCmd.Connection.Close();
                }
            }
            return objOTP;
        }

        /// <summary>
        /// Same as LoadOTPData but keyed on the exact sMobile text, passed as a parameter, so the
        /// stored number and the caller's must be written alike to match.
        /// </summary>
        private OneTimePasswordData LoadOTPDataWithMobileNo(string sMobile, Database objDb)
        {
            DbCommand dbCmd = null;
            System.Data.IDataReader dr = null;
            string sCommand = null;
            OneTimePasswordData objOTP = null;
            try
            {
                sCommand = "Select top 1 iUserId, iOTPNumber, sMobile, iCreatedDate, iSMSDate, iEmailDate, iStatus, iType From tCore_OTPLogin where sMobile = @sMobile order by iOPTId desc";
                dbCmd = objDb.GetSqlStringCommand(sCommand);
                objDb.AddInParameter(dbCmd, "@sMobile", System.Data.DbType.String, sMobile);
                dr = objDb.ExecuteReader(dbCmd);

                if (dr.Read())
                {
                    objOTP = new OneTimePasswordData();
                    objOTP.iUserId = Convert.ToInt32(dr[0]);
                    objOTP.iOTPNumber = Convert.ToInt32(dr[1]);
                    objOTP.sMobile = Convert.ToString(dr[2]);
                    objOTP.iCreatedDate = Convert.ToInt64(dr[3]);
                    objOTP.iSMSDate = Convert.ToInt64(dr[4]);
                    objOTP.iEmailDate = Convert.ToInt64(dr[5]);
                    objOTP.iStatus = Convert.ToInt16(dr[6]);
                    objOTP.iType = Convert.ToInt16(dr[7]);
                }
                dr.Close();
            }
            catch
            {
            }
            finally
            {
                if (dbCmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    dbCmd.Connection.Close();
                }
            }
            return objOTP;
        }

        /// <summary>
        /// Reports whether the user has any row in tSec_Users_LogHeader, and any error gives false.
        /// It also replaces the shared db field with this company's database, which later calls on
        /// the instance, such as SaveUser, then use.
        /// </summary>
        public bool IsUserHistoryAvailable(int iUserId, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection objConn = db.CreateConnection();
            try
            {
                objConn.Open();
                string strSQL = string.Format(string.Format("select count(*) from tSec_Users_LogHeader where iUserId={0}", iUserId));

                DbCommand cmdSQL = db.GetSqlStringCommand(strSQL);
                return Convert.ToInt32(db.ExecuteScalar(cmdSQL)) > 0;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (objConn.State != System.Data.ConnectionState.Closed)
                {
                    objConn.Close();
                }
            }
        }
        #endregion
    }
}
