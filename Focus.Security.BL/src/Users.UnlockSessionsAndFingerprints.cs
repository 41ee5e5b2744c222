/*
 * Holds the Users operations that unlock and regroup users, read login history and e-mail
 * addresses, list and end Redis-held sessions, and store fingerprint and scanner settings for each
 * company. Most methods first point the shared db field at the company's database through
 * DatabaseFactory.DatabaseWrapper, so the field always reflects the last call; a few open it only
 * while it is still null. The session methods scan every key on the Redis server named by
 * FConvert.GetRedisServer, deserialize each value as a Session and filter by company.
 * TerminateUsers ends each matching session through LogoutSession and then calls
 * GetCurrentLoggedUsers to return what is left. Depending on the method, failures come back as a
 * message string, a -1 marker or null.
 */
#region Directives
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using StackExchange.Redis;
#endregion

namespace Focus.Security.BL
{
    /// <summary>
    /// Handles data access to Users table
    /// </summary>
    public partial class Users : IUsers
    {
        #region Unlock Users
        /// <summary>
        ///To unlock particular user
        /// </summary>
        /// <param name="arrUsers"></param>
        /// <returns></returns>
        public string UnLockUsers(IdNamePair[] arrUsers,int iCompId)
        {
            String strErrorDesc = String.Empty;
            // The shared db field is reassigned here, so any later method that reuses db without
            // reopening it works on this company's database.
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId,-1);
            DbCommand dbCommand = null;
            try
            {
                // Each user gets its own UPDATE and no transaction wraps them. If one update
                // throws, the users before it stay unlocked, the loop stops, and that exception's
                // message is returned.
                for (int i = 0; i < arrUsers.Length; i++)
                {
                    // Setting status, lock time and invalid-attempt count to 0 together returns
                    // the row to its unlocked values. An id with no row updates nothing and raises
                    // no error.
                    string strSQLComm = string.Format(@"UPDATE mSec_Users SET iStatus = 0, iLockedTill = 0, iNumInvalidAttempts = 0 WHERE iUserId = {0}", arrUsers[i].ID);
                    dbCommand = db.GetSqlStringCommand(strSQLComm);
                    db.ExecuteNonQuery(dbCommand);
                }

            }
            catch (Exception sqlEx)
            {
                strErrorDesc = sqlEx.Message;
            }
            // An empty string means every update ran; otherwise the string holds the first
            // exception message.
            return strErrorDesc;
        }
        #endregion
      
        /// <summary>
        /// To get the last login details of all the users
        /// </summary>
        /// <returns></returns>
        public IdNamePair[] GetLastLoginDetails(int iCompId)
        {
            // The reader is closed only on the normal path; on an exception the catch builds the
            // error entry without closing it.
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId,-1);
            DbCommand dbCommand = null;
            IDataReader dataReader = null;
            IdNamePair idNamePair = null;
            List<IdNamePair> arrLastLogin = new List<IdNamePair>();
            try
            {
                // Only logins whose bFailed is 0 or NULL count. Date and time are separate MAX
                // aggregates per user, so the time is the latest time of day across those logins
                // and need not belong to the same login as the date. dbo.fCore_IntToTime turns
                // that time into text.
                string strCommand = string.Format(@"SELECT iUserId, MAX(iLoginDate)[Date], dbo.fCore_IntToTime(MAX(iLoginTime))[Time] 
                                                FROM tSec_UserLog where ISNULL(bFailed, 0) = 0 
                                                GROUP BY iUserId ORDER BY iUserId");
                dbCommand = db.GetSqlStringCommand(strCommand);
                dataReader = db.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    // Each entry holds the user id in ID, the integer date in Tag and the
                    // formatted time in Name. There is one entry per user, in ascending id order.
                    idNamePair = new IdNamePair();
                    idNamePair.ID = Convert.ToInt32(dataReader["iUserId"]);
                    idNamePair.Tag = Convert.ToInt32(dataReader["Date"]);
                    idNamePair.Name = Convert.ToString(dataReader["Time"]);
                    arrLastLogin.Add(idNamePair);
                }
                dataReader.Close();
            }
            catch (Exception ex)
            {
                // Rows already read are discarded, and a single entry with ID -1 and the message
                // as Name is returned, so callers check the first element for -1.
                arrLastLogin.Clear();
                arrLastLogin.Add(new IdNamePair { ID = -1, Name = ex.Message });
            }
            return arrLastLogin.ToArray();
        }
        /// <summary>
        /// To move users to a different group
        /// </summary>
        /// <param name="iRoleId"></param>
        /// <param name="iGroupId"></param>
        /// <param name="iCompId"></param>
        /// <returns></returns>
        public string MoveUser(int iRoleId, int iGroupId, int iCompId)
        {
            String strErrorDesc = String.Empty;
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId,-1);
            try
            {
                // The value passed as iRoleId is matched against iUserId. An id with no row
                // updates nothing and still returns an empty string.
                string strSQLComm = string.Format(@"UPDATE mSec_Users SET iGroupId = {0} WHERE iUserId = {1}", iGroupId,iRoleId);
                db.ExecuteNonQuery(CommandType.Text, strSQLComm);
            }
            catch (Exception sqlEx)
            {
                strErrorDesc = sqlEx.Message;
            }
            return strErrorDesc;
        }
        /// <summary>
        /// To move role to a different group
        /// </summary>
        /// <param name="iRoleId"></param>
        /// <param name="iGroupId"></param>
        /// <param name="iCompId"></param>
        /// <returns></returns>
        public string MoveRole(int iRoleId, int iGroupId, int iCompId)
        {
            String strErrorDesc = String.Empty;
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId,-1);
            try
            {
                // Uses the same pattern as MoveUser, applied to mSec_RoleHeader: an empty string
                // means success, otherwise the exception message is returned.
                string strSQLComm = string.Format(@"UPDATE mSec_RoleHeader SET iGroupId = {0} WHERE iRoleId= {1}", iGroupId, iRoleId);
                db.ExecuteNonQuery(CommandType.Text, strSQLComm);
            }
            catch (Exception sqlEx)
            {
                strErrorDesc = sqlEx.Message;
            }
            return strErrorDesc;
        }
        /// <summary>
        /// To move profile to a different group
        /// </summary>
        /// <param name="iProfileId"></param>
        /// <param name="iGroupId"></param>
        /// <param name="iCompId"></param>
        /// <returns></returns>
        public string MoveProfile(int iProfileId, int iGroupId, int iCompId)
        {
            String strErrorDesc = String.Empty;
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId,-1);
            try
            {
                // Uses the same pattern for mSec_ProfileHeader; the group change affects only the
                // row whose iProfileId matches.
                string strSQLComm = string.Format(@"UPDATE mSec_ProfileHeader SET iGroupId = {0} WHERE iProfileId= {1}", iGroupId, iProfileId);
                db.ExecuteNonQuery(CommandType.Text, strSQLComm);
            }
            catch (Exception sqlEx)
            {
                strErrorDesc = sqlEx.Message;
            }
            return strErrorDesc;
        }
        /// <summary>
        /// To get the user details who has email ids 
        /// </summary>
        /// <returns></returns>
        public IdNamePair[] GetUserEmails(int iCompId)
        {
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId,-1);
            IDataReader dataReader = null;
            List<IdNamePair> arrUsers = new List<IdNamePair>();
            try
            {
                // Leaves out users with a NULL or zero-length e-mail and every user id of 1 or
                // below; DISTINCT removes identical rows.
                string strSQL = "SELECT DISTINCT iUserId,sEmail,sUserName FROM mSec_Users WHERE LEN(ISNULL(sEmail,'')) > 0 AND iUserId > 1";
                dataReader = db.ExecuteReader(CommandType.Text, strSQL);
                while (dataReader.Read())
                {
                    // The pair is built from the id, the user name and the e-mail address, in that
                    // order of constructor arguments.
                    arrUsers.Add(new IdNamePair(Convert.ToInt32(dataReader["iUserId"]), Convert.ToString(dataReader["sUserName"]), Convert.ToString(dataReader["sEmail"])));
                }
                dataReader.Close();
            }
            catch (Exception ex)
            {
                arrUsers.Clear();
                // Any error replaces the partial list with one pair holding -1 and the exception
                // message.
                arrUsers.Add(new IdNamePair(-1, ex.Message));
            }
            return arrUsers.ToArray();
        }

        /// <summary>
        /// To encrypt the database password
        /// </summary>
        /// <param name="strPassword"></param>
        /// <returns></returns>
        private string EncryptPassword(string strPassword)
        {
            int iter = 0;
            String retVal = String.Empty;
            List<char> lstPassword = new List<char>();
            // Copies the characters one by one into a char array for Encryption.Encrypt. A null
            // password throws on its Length before any encryption takes place.
            for (iter = 0; iter < strPassword.Length; iter++)
            {
                lstPassword.Add(strPassword[iter]);
            }
            return Encryption.Encrypt(lstPassword.ToArray());
        }

        #region login details of users

        /// <summary>
        ///To get the login details of users
        /// </summary>
        /// <param name="strSessionId"></param>
        /// <returns></returns>
        public Focus.Security.DataStructs.LoggedUsers[] GetCurrentLoggedUsers(string strSessionId, int iCompanyId)
        {
            List<Focus.Security.DataStructs.LoggedUsers> arrLoggedUsers = new List<DataStructs.LoggedUsers>();
            try
            {
                // Database -1 selects the connection's default Redis database. Keys are listed
                // from the server named by FConvert.GetRedisServer, so every key on that server is
                // read, not only session keys.
                IDatabase redisDB = redis.GetDatabase(-1);
                string strUsers = "";
                var keys = redis.GetServer(FConvert.GetRedisServer()).Keys().ToList();
                foreach (var val in keys)
                {
                    byte[] arrData = null;
                    // Keys with no stored value are skipped. Values that fail to deserialize as a
                    // Session are passed over by the continue below, so foreign data in Redis does
                    // not stop the scan.
                    arrData = (byte[])redisDB.StringGet(val, CommandFlags.None);
                    if (arrData != null)
                    {
                        Focus.Common.DataStructs.Session objSession = null;
                        try
                        {
                            objSession = (Focus.Common.DataStructs.Session)arrData.ByteArrayToObject();
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }
                        // Only sessions of the requested company are listed; strSessionId plays no
                        // part in the filtering.
                        if (objSession != null && objSession.CompanyId == iCompanyId)
                        {
                            Focus.Security.DataStructs.LoggedUsers objLoggedUsers = new DataStructs.LoggedUsers();
                            objLoggedUsers.MachineIP = objSession.IPAddress;
                            objLoggedUsers.UserID = objSession.LoginId;
                            // Builds a comma-separated id list such as "5,9,5," so that all names
                            // can be fetched with a single GetUserNames call. Duplicates are kept
                            // when a user has several sessions.
                            strUsers = strUsers + objSession.LoginId + ",";
                            objLoggedUsers.DomainName = objSession.DomainName;
                            objLoggedUsers.MachineName = objSession.MachineName;
                            objLoggedUsers.LoginTIme = objSession.LoginTime;
                            objLoggedUsers.SessionId = objSession.SessionId;
                            arrLoggedUsers.Add(objLoggedUsers);
                        }
                    }
                }
                // Removes the trailing comma. When no session matched, the string is empty, Remove
                // throws, the catch only logs it, and an empty array is returned.
                strUsers = strUsers.Remove(strUsers.Length - 1, 1);
                IdNamePair[] arrAllUsers = GetUserNames(strUsers, iCompanyId);
                for (int i = 0; i < arrLoggedUsers.Count; i++)
                {
                    // Each session is matched to a name by user id. A session whose id is missing
                    // from the lookup result keeps no UserName.
                    IdNamePair[] arrUsers = arrAllUsers.Where(p => p.ID == arrLoggedUsers[i].UserID).ToArray();
                    if (arrUsers.Length > 0)
                        arrLoggedUsers[i].UserName = arrUsers[0].Name;
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to LoggedUser.log. Sessions gathered before the
                // failure are still returned, possibly without user names.
                Focus.Common.DataStructs.FConvert.LogFile("LoggedUser.log", ex.Message);
            }
            return arrLoggedUsers.ToArray();
        }
        #endregion

        #region Terminate Users
        /// <summary>
        /// To terminate the users
        /// </summary>
        /// <param name="arrUsers"></param>
        /// <param name="strSessionId"></param>
        /// <returns></returns>
        public Focus.Security.DataStructs.LoggedUsers[] TerminateUsers(Focus.Security.DataStructs.LoggedUsers[] arrUsers, string strSessionId, int iCompanyId)
        {
            // Uses the same key scan as GetCurrentLoggedUsers, but nothing here is caught, so
            // Redis or deserialization-to-null errors outside the inner try reach the caller.
            IDatabase redisDB = redis.GetDatabase(-1);
            List<Focus.Security.DataStructs.LoggedUsers> arrLoggedUsers = new List<DataStructs.LoggedUsers>();
            var keys = redis.GetServer(FConvert.GetRedisServer()).Keys().ToList();
            foreach (var val in keys)
            {
                byte[] arrData = null;
                arrData = (byte[])redisDB.StringGet(val, CommandFlags.None);
                if (arrData != null)
                {
                    Focus.Common.DataStructs.Session objSession = null;
                    try
                    {
                        objSession = (Focus.Common.DataStructs.Session)arrData.ByteArrayToObject();
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                    // A null session, or one from another company, is skipped, because a null
                    // CompanyId never equals iCompanyId.
                    if (objSession?.CompanyId != iCompanyId)
                        continue;

                    // When no list is given, every session of the company is ended except the
                    // caller's own strSessionId.
                    if (arrUsers == null)
                    {
                        if (objSession.SessionId != strSessionId)
                            LogoutSession(objSession.SessionId);
                    }
                    else
                    {
                        for (int i = 0; i < arrUsers.Length; i++)
                        {
                            // A session ends only when its login id, machine name and login time
                            // all equal those of a listed entry. Two logins by one user on one
                            // machine are therefore told apart by login time.
                            if (objSession.LoginId == arrUsers[i].UserID && objSession.MachineName == arrUsers[i].MachineName && objSession.LoginTime == arrUsers[i].LoginTIme)
                                LogoutSession(objSession.SessionId);
                        }
                    }
                }
            }
            // Returns a fresh listing, so the sessions just ended no longer appear.
            return GetCurrentLoggedUsers(strSessionId, iCompanyId);
        }
        #endregion
        /// <summary>
        /// Deletes the session key first and then records the logout through UpdateUserLogTable,
        /// using the session's login id, domain, login time, machine and company. A session id with
        /// no stored value does nothing, and if the log update fails, the key is already gone.
        /// </summary>
        public void LogoutSession(string strSessionId)
        {
            IDatabase redisDB = redis.GetDatabase(-1);
            byte[] arrData = (byte[])redisDB.StringGet(strSessionId);
            if (arrData != RedisValue.Null)
            {
                redisDB.KeyDelete(strSessionId);
                Focus.Common.DataStructs.Session objSession = (Focus.Common.DataStructs.Session)arrData.ByteArrayToObject();
                UpdateUserLogTable(objSession.LoginId, objSession.DomainName, objSession.LoginTime, objSession.MachineName, objSession.CompanyId);
            }
        }

        #region GetUserDtlsonMacAddress
        /// <summary>
        /// Get User Credentials based  on MacAddress(Fingerprint)
        /// </summary>
        /// <param name="sMacAddress"></param>
        /// <returns></returns>
        private string[] GetUserDtlsonMacAddress(string sMacAddress, int iCompanyId)
        {
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            IdNamePair objIdNamePair = new IdNamePair();
            objIdNamePair.ID = 0;
            // Element 0 receives the login name and element 1 the decrypted password of the first
            // user holding this MAC address. Both stay null when no user matches.
            string[] UserDetails = new string[2];
            string strSQL = @"select sLoginName,sPassword from mSec_Users where sMacAddress = @sMacAddress";
            DbCommand dbCommand = db.GetSqlStringCommand(strSQL);
            // A null address is sent as an empty string, which matches users whose stored address
            // is empty.
            db.AddInParameter(dbCommand, "@sMacAddress", DbType.String, sMacAddress ?? string.Empty);
            IDataReader dataReader = db.ExecuteReader(dbCommand);
            if (dataReader.Read())
            {
                UserDetails[0] = Convert.ToString(dataReader["sLoginName"]);
                UserDetails[1] = Encryption.Decrypt(Convert.ToString(dataReader["sPassword"]));
            }
            dataReader.Close();
            return UserDetails;
        }
        #endregion

        #region IsFingerprintEnabled


        /// <summary>
        /// to get LoginName ,LoginId passedin MacAddress save at user level currently
        /// </summary>
        /// <param name="sMacAddress"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public IdNamePair IsFingerprintEnabled(string sMacAddress, int iCompanyId)
        {
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            IdNamePair objIdNamePair = new IdNamePair();
            objIdNamePair.ID = 0;
            IdNamePair objidnamepair = new IdNamePair();
            // Only the first matching row is read. With no match, the returned pair is as newly
            // constructed, without a user id or name from the table.
            string strSQL = @"select iUserId,sLoginName from mSec_Users where sMacAddress = @sMacAddress";
            DbCommand dbCommand = db.GetSqlStringCommand(strSQL);
            // A null address becomes an empty string, so it can match users whose sMacAddress is
            // stored empty.
            db.AddInParameter(dbCommand, "@sMacAddress", DbType.String, sMacAddress ?? string.Empty);
            IDataReader dataReader = db.ExecuteReader(dbCommand);
            if (dataReader.Read())
            {
                objidnamepair.ID = Convert.ToInt32(dataReader["iUserId"]);
                objidnamepair.Name = Convert.ToString(dataReader["sLoginName"]);
            }
            dataReader.Close();
            return objidnamepair;
        }

        #endregion

        #region Save User Mac Address
        /// <summary>
        /// To Save User's Fingerprint Mac Address in mSec_Users table
        /// </summary>
        /// <param name="sMacAddress"></param>
        /// <param name="iLoginId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public bool SaveUserMacAddress(string sMacAddress, int iLoginId, int iCompanyId)
        {
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            IdNamePair objIdNamePair = new IdNamePair();
            objIdNamePair.ID = 0;
            IdNamePair objidnamepair = new IdNamePair();
            // The address is first cleared from every user holding it and then given to iLoginId,
            // so one address belongs to at most one user. Both statements go out in one command.
            string strSQL = string.Format(@"update mSec_Users set sMacAddress='' where sMacAddress =@sMacAddress;
                                              update mSec_Users set sMacAddress=@sMacAddress where iUserId ={0};", iLoginId);
            DbCommand dbCommand = db.GetSqlStringCommand(strSQL);
            db.AddInParameter(dbCommand, "@sMacAddress", DbType.String, sMacAddress ?? string.Empty);
            db.ExecuteNonQuery(dbCommand);
            // Always returns true; database errors are not caught and propagate to the caller.
            return true;
        }
        #endregion


        #region FingerPrint Users

        /// <summary>
        ///  To Get Fingerprint Users, optionally for one login name
        /// </summary>
        /// <param name="sUserName"></param>
        /// <returns></returns>
        public List<FingerPrintDetails> GetFingerPrintUsers(string sUserName,string sPassword, int iCompanyId)
        {
            List<FingerPrintDetails> objFingerPrint = new List<FingerPrintDetails>();
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            FingerPrintDetails objFingerPrintDetails = new FingerPrintDetails();
            List<string> objMatchTemplates = new List<string>();
            string[] userDetails = new string[2];
            string strCondition = string.Empty;
            // The inner join restricts the result to users that have a mSec_FingerPrint row.
            string strSQLCommBase64 = string.Format(@"select users.iUserId,sLoginName,sPassword,ASCIPrint1,ASCIPrint2,ASCIPrint3   from mSec_Users users
                                            inner join mSec_FingerPrint Fing  on users.iUserId=Fing.iUserId");
            // A null or empty user name returns every fingerprint user; otherwise only rows with
            // that login name, which is passed as a parameter. The sPassword argument is not part
            // of the query.
            if (!string.IsNullOrEmpty(sUserName))
            {
                strCondition = " Where sLoginName = @sLoginName";
            }
            strSQLCommBase64 += strCondition;
            DbCommand dbCommand = db.GetSqlStringCommand(strSQLCommBase64);
            if (!string.IsNullOrEmpty(sUserName))
                db.AddInParameter(dbCommand, "@sLoginName", DbType.String, sUserName);
            IDataReader dataReader = db.ExecuteReader(dbCommand);
            while (dataReader.Read())
            {
                objFingerPrintDetails = new FingerPrintDetails();
                objFingerPrintDetails.iUserId = Convert.ToInt32(dataReader["iUserId"]);
                objFingerPrintDetails.sUserName = Convert.ToString(dataReader["sLoginName"]);
                // Passwords are returned decrypted through Encryption.Decrypt.
                objFingerPrintDetails.sPassword = Encryption.Decrypt(Convert.ToString(dataReader["sPassword"]));
                // A NULL template column becomes an empty string, since the Base64 form of an
                // empty array is empty.
                objFingerPrintDetails.ASCIPrint1 = Convert.ToBase64String(dataReader["ASCIPrint1"] as byte[] ?? new byte[0]);
                objFingerPrintDetails.ASCIPrint2 = Convert.ToBase64String(dataReader["ASCIPrint2"] as byte[] ?? new byte[0]);
                objFingerPrintDetails.ASCIPrint3 = Convert.ToBase64String(dataReader["ASCIPrint3"] as byte[] ?? new byte[0]);
                objFingerPrint.Add(objFingerPrintDetails);
            }
            dataReader.Close();
            return objFingerPrint;
        }

        #endregion

        #region Save FingerPrint
        /// <summary>
        /// Save FingerPrint in Database
        /// </summary>
        /// <param name="ObjFingerPrint"></param>
        /// <returns></returns>
        public int SaveFingerPrint(FingerPrint ObjFingerPrint,int iCompanyId)
        {
            Database oraDatabase = null;
            DbConnection oraConnection = null;
            int iResult = 0;
            DbCommand oraCmd = null;
            DbTransaction objTrans = null;

            // Both null checks always pass here, so each call opens the company database and
            // begins a new transaction on its own connection.
            if (oraDatabase == null)
                oraDatabase = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            string strSQLComm = string.Empty;
            using (oraConnection = oraDatabase.CreateConnection())
            {
                try
                {
                    oraConnection.Open();
                    string sQuery = "";
                    if (objTrans == null)
                    {
                        // The ReadUncommitted transaction covers only the UPDATE or INSERT
                        // executed below.
                        objTrans = oraConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    }

                    // The existence check runs through ExecuteScalar without objTrans, on its own
                    // connection. A count above zero selects the UPDATE; otherwise a new row is
                    // inserted for the user.
                    sQuery = string.Format(string.Format(@"select COUNT(*) from mSec_FingerPrint where iUserId={0}", ObjFingerPrint.iUserId));
                    if (Convert.ToInt32(oraDatabase.ExecuteScalar(CommandType.Text, sQuery)) > 0)
                    {
                        sQuery = String.Format(@"Update mSec_FingerPrint set FingerPrint1=@bitmap1,FingerPrint2=@bitmap2,FingerPrint3=@bitmap3,ASCIPrint1=@bitmap4,ASCIPrint2=@bitmap5,ASCIPrint3=@bitmap6, sMacAddrress=@sMacAddress where iUserId={0}", ObjFingerPrint.iUserId);
                    }
                    else
                    {
                        sQuery = String.Format(@"insert into mSec_FingerPrint(iUserId,FingerPrint1,FingerPrint2,FingerPrint3,ASCIPrint1,ASCIPrint2,ASCIPrint3,sMacAddrress) values ({0},@bitmap1,@bitmap2,@bitmap3,@bitmap4,@bitmap5,@bitmap6,@sMacAddress)", ObjFingerPrint.iUserId);
                    }
                    oraCmd = oraDatabase.GetSqlStringCommand(sQuery);

                    // All six strings must be valid Base64. A null or malformed one throws, which
                    // rolls back the transaction and returns -1. The first three fill
                    // FingerPrint1-3 and the last three fill ASCIPrint1-3.
                    oraDatabase.AddInParameter(oraCmd, "@bitmap1", DbType.Binary, Convert.FromBase64String(ObjFingerPrint.sBase64Finger1));
                    oraDatabase.AddInParameter(oraCmd, "@bitmap2", DbType.Binary, Convert.FromBase64String(ObjFingerPrint.sBase64Finger2));
                    oraDatabase.AddInParameter(oraCmd, "@bitmap3", DbType.Binary, Convert.FromBase64String(ObjFingerPrint.sBase64Finger3));
                    oraDatabase.AddInParameter(oraCmd, "@bitmap4", DbType.Binary, Convert.FromBase64String(ObjFingerPrint.sASCIFinger1));
                    oraDatabase.AddInParameter(oraCmd, "@bitmap5", DbType.Binary, Convert.FromBase64String(ObjFingerPrint.sASCIFinger2));
                    oraDatabase.AddInParameter(oraCmd, "@bitmap6", DbType.Binary, Convert.FromBase64String(ObjFingerPrint.sASCIFinger3));
                    oraDatabase.AddInParameter(oraCmd, "@sMacAddress", DbType.String, ObjFingerPrint.sMACAddress ?? string.Empty);

                    iResult = oraDatabase.ExecuteNonQuery(oraCmd, objTrans);
                    // The transaction commits only when a row was written; with zero affected rows
                    // it rolls back and the method returns 0.
                    if (iResult > 0)
                    {
                        objTrans.Commit();
                    }
                    else
                    {
                        objTrans.Rollback();
                    }
                }
                catch (Exception sqlEx)
                {
                    objTrans.Rollback();
                    // Callers therefore see -1 for an error, 0 when nothing was written and the
                    // affected row count otherwise.
                    return -1;
                }
                finally
                {
                    // The connection is closed explicitly; the using block also disposes it when
                    // the block is left.
                    oraConnection.Close();
                    if (oraConnection.State != ConnectionState.Closed)
                        oraConnection.Close();
                    if ((oraCmd != null) && (oraCmd.Connection != null) && (oraCmd.Connection.State == ConnectionState.Open))
                        oraCmd.Connection.Close();
                }
            }
            return iResult;

        }
        #endregion


        #region Get FingerPrint
        /// <summary>
        /// Get Fingerprint in Database
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public FingerPrint GetFingerPrintOnUserId(int iUserId, int iCompanyId)
        {
            Database oraDatabase = null;
            DbCommand oraCmd = null;
            FingerPrint objFp = new FingerPrint();
            if (oraDatabase == null)
                oraDatabase = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            string strSQLCommBase64 = "";
            try
            {
                // Reads every stored column for the user, with a NULL MAC address returned as an
                // empty string.
                strSQLCommBase64 = string.Format(@"select FingerPrintId,iUserId,FingerPrint1,FingerPrint2,FingerPrint3,ASCIPrint1,ASCIPrint2,ASCIPrint3,ISNULL(sMacAddrress,'') sMacAddrress from mSec_FingerPrint where iUserId={0}", iUserId);


                oraCmd = oraDatabase.GetSqlStringCommand(strSQLCommBase64);
                // A CommandTimeout of 0 lets the read wait without any time limit.
                oraCmd.CommandTimeout = 0;
                IDataReader dataReader = oraDatabase.ExecuteReader(oraCmd);
                // Every row overwrites the same object, so with several rows the last one wins.
                // With no rows, an unfilled new FingerPrint is returned rather than null.
                while (dataReader.Read())
                {

                    objFp.iFingerPrintId = Convert.ToInt32(dataReader["FingerPrintId"]);
                    objFp.iUserId = Convert.ToInt32(dataReader["iUserId"]);
                    // NULL template columns become empty Base64 strings, the same encoding
                    // SaveFingerPrint decodes on save.
                    objFp.sBase64Finger1 = Convert.ToBase64String(dataReader["FingerPrint1"] as byte[] ?? new byte[0]);
                    objFp.sBase64Finger2 = Convert.ToBase64String(dataReader["FingerPrint2"] as byte[] ?? new byte[0]); ;
                    objFp.sBase64Finger3 = Convert.ToBase64String(dataReader["FingerPrint3"] as byte[] ?? new byte[0]);
                    objFp.sASCIFinger1 = Convert.ToBase64String(dataReader["ASCIPrint1"] as byte[] ?? new byte[0]);
                    objFp.sASCIFinger2 = Convert.ToBase64String(dataReader["ASCIPrint2"] as byte[] ?? new byte[0]);
                    objFp.sASCIFinger3 = Convert.ToBase64String(dataReader["ASCIPrint3"] as byte[] ?? new byte[0]);
                    objFp.sMACAddress = Convert.ToString((dataReader["sMacAddrress"]));
                }
                dataReader.Close();

                return objFp;
            }
            catch (Exception sqlEx)
            {
                // Any failure returns null, which callers must tell apart from the unfilled object
                // returned when the user has no row.
                return null;
            }
            finally
            {
                if ((oraCmd != null) && (oraCmd.Connection.State == ConnectionState.Open))
                    oraCmd.Connection.Close();
            }
        }
        #endregion

        #region Save FingerScannerURL
        /// <summary>
        /// Replaces the scanner preference with a single row holding the script path and the
        /// initialize, capture and verify values. Null arguments are stored as empty strings.
        /// Returns the number of rows inserted, or -1 after a rollback on error.
        /// </summary>
        public int SaveFingerScanner(string sURL, string sinitialize, string sCapture, string sVerify, int iCompanyId)
        {
            Database oraDatabase = null;
            DbConnection oraConnection = null;
            int iResult = 0;
            DbCommand oraCmd = null;
            DbTransaction objTrans = null;

            if (oraDatabase == null)
                oraDatabase = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            string strSQLComm = string.Empty;
            using (oraConnection = oraDatabase.CreateConnection())
            {
                try
                {
                    oraConnection.Open();
                    string sQuery = "";
                    if (objTrans == null)
                    {
                        objTrans = oraConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    }
                    // The delete and the insert share objTrans, so the table either stays as it
                    // was or ends up holding exactly the new row.
                    sQuery = string.Format(@"delete from cSec_FingerPrintpreference ");
                    oraDatabase.ExecuteNonQuery(objTrans, CommandType.Text, sQuery);
                    sQuery = @"insert into cSec_FingerPrintpreference(sJsPath,sInitialize,sCapture,sVerify) values (@sJsPath,@sInitialize,@sCapture,@sVerify)";
                    oraCmd = oraDatabase.GetSqlStringCommand(sQuery);
                    oraDatabase.AddInParameter(oraCmd, "@sJsPath", DbType.String, sURL ?? string.Empty);
                    oraDatabase.AddInParameter(oraCmd, "@sInitialize", DbType.String, sinitialize ?? string.Empty);
                    oraDatabase.AddInParameter(oraCmd, "@sCapture", DbType.String, sCapture ?? string.Empty);
                    oraDatabase.AddInParameter(oraCmd, "@sVerify", DbType.String, sVerify ?? string.Empty);
                    iResult = oraDatabase.ExecuteNonQuery(oraCmd, objTrans);
                    // An insert that affects no row also rolls back the delete, so the old
                    // preference survives.
                    if (iResult > 0)
                    {
                        objTrans.Commit();
                    }
                    else
                    {
                        objTrans.Rollback();
                    }
                }
                catch (Exception sqlEx)
                {
                    objTrans.Rollback();
                    return -1;
                }
                finally
                {
                    oraConnection.Close();
                    if (oraConnection.State != ConnectionState.Closed)
                        oraConnection.Close();
                    if ((oraCmd != null) && (oraCmd.Connection.State == ConnectionState.Open))
                        oraCmd.Connection.Close();
                }
            }
            return iResult;

        }
        #endregion


        #region Get FingerScanner URL
        /// <summary>
        /// Reads the scanner preference with NULL columns turned into empty strings. With several
        /// rows the last one read is returned; with none, a new FingerScannerSettings. Reader
        /// errors are not caught.
        /// </summary>
        public FingerScannerSettings GetFingerPrintSacnner(int iCompanyId)
        {
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            FingerScannerSettings objFingerPrintDetails = new FingerScannerSettings();
            List<string> objMatchTemplates = new List<string>();
            string[] userDetails = new string[2];
            string strSQLComm = string.Empty;
            string strSQLCommBase64 = string.Format(@"select isnull(sJsPath,'') sJsPath,isnull(sInitialize,'')sInitialize, isnull(sCapture,'')sCapture, isnull(sVerify,'')sVerify   from cSec_FingerPrintpreference");
            IDataReader dataReader = db.ExecuteReader(CommandType.Text, strSQLCommBase64);
            while (dataReader.Read())
            {
                objFingerPrintDetails = new FingerScannerSettings();
                objFingerPrintDetails.sJSpath = Convert.ToString(dataReader["sJsPath"]);
                objFingerPrintDetails.sInitialiseDevice = Convert.ToString(dataReader["sInitialize"]);
                objFingerPrintDetails.sCapture = Convert.ToString(dataReader["sCapture"]);
                objFingerPrintDetails.sVerify = Convert.ToString(dataReader["sVerify"]);
            }
            dataReader.Close();
            return objFingerPrintDetails;
        }
        #endregion

        #region In built Finger Print
        /// <summary>
        /// Save inbuilt fingerprint settings of a user
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iUserId"></param>
        /// <param name="bEnabled"></param>
        /// <param name="sMACAddress"></param>
        /// <param name="sLoginUserName"></param>
        /// <param name="Trans"></param>
        /// <returns></returns>
        public int SaveInbuiltFingerPrintData(int iCompanyId, int iUserId, bool bEnabled, string sMACAddress, string sLoginUserName, DbTransaction Trans)
        {
            int iResult = 0;
            DbCommand oraCmd = null;

            // The db field is reused when already set, so iCompanyId chooses the database only
            // when none has been opened on this instance yet.
            if (this.db == null)
                db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            string strSQLComm = string.Empty;
            try
            {
                string sQuery = "";
                // The count and the write both run in the caller's Trans. This method never
                // commits or rolls back; that is left to the caller.
                sQuery = string.Format(string.Format(@"select COUNT(*) from mSec_FingerPrint with(ReadUnCommitted)  where iUserId={0}", iUserId));
                oraCmd = db.GetSqlStringCommand(sQuery);
                iResult = Convert.ToInt32(db.ExecuteScalar(oraCmd, Trans));
                sQuery = string.Empty;
                if (iResult > 0)
                {
                    // bEnabled is written as '1' or '0'. An existing row keeps its template
                    // columns and only gets the flag, the user name and the address.
                    sQuery = String.Format(@"Update mSec_FingerPrint set bInbuiltFingerPrint='{0}',sUserName=@sUserName,sMacAddrress=@sMacAddress where iUserId={1}", (bEnabled == true ? 1 : 0), iUserId);
                }
                else
                {
                    sQuery = String.Format(@"insert into mSec_FingerPrint(iUserId,bInbuiltFingerPrint,sUserName,sMacAddrress) 
                                            values ({0},'{1}',@sUserName,@sMacAddress)", iUserId, (bEnabled == true ? 1 : 0));
                }
                oraCmd = db.GetSqlStringCommand(sQuery);
                db.AddInParameter(oraCmd, "@sUserName", DbType.String, sLoginUserName ?? string.Empty);
                db.AddInParameter(oraCmd, "@sMacAddress", DbType.String, sMACAddress ?? string.Empty);
                oraCmd.CommandTimeout = 0;
                iResult = db.ExecuteNonQuery(oraCmd, Trans);
            }
            catch (Exception sqlEx)
            {
                // Errors return -1; otherwise the result is the number of rows the update or
                // insert affected.
                return -1;

            }
            finally
            {

            }
            return iResult;
        }
        #endregion

        #region Get Inbuilt FingerPrint
        /// <summary>
        /// To get inbuilt fingerprint settings of a user
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iUserId"></param>
        /// <returns></returns>
        public IdNamePair GetInbuiltFingerPrintData(int iCompanyId, int iUserId)
        {
            Database oraDatabase = null;
            DbCommand oraCmd = null;
            IdNamePair objIdNamePair = new IdNamePair();
            if (oraDatabase == null)
                oraDatabase = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            string strSQLCommBase64 = "";
            try
            {
                strSQLCommBase64 = string.Format(@"select iUserId,ISNULL(sMacAddrress,'') sMacAddrress,bInbuiltFingerPrint,sUserName from mSec_FingerPrint where iUserId={0}", iUserId);


                oraCmd = oraDatabase.GetSqlStringCommand(strSQLCommBase64);
                oraCmd.CommandTimeout = 0;
                IDataReader dataReader = oraDatabase.ExecuteReader(oraCmd);
                while (dataReader.Read())
                {
                    // Tag receives the flag as a bool and Name the MAC address; ID is not taken
                    // from the row. A NULL flag makes Convert.ToBoolean throw, so null is
                    // returned. With no row, the pair comes back unfilled.
                    objIdNamePair.Tag = Convert.ToBoolean(dataReader["bInbuiltFingerPrint"]);
                    objIdNamePair.Name = Convert.ToString(dataReader["sMacAddrress"]);
                }
                dataReader.Close();

                return objIdNamePair;
            }
            catch (Exception sqlEx)
            {
                return null;
            }
            finally
            {
                if ((oraCmd != null) && (oraCmd.Connection.State == ConnectionState.Open))
                    oraCmd.Connection.Close();
            }
        }
        #endregion

        #region Get Password For Inbuilt Finger Print


        public List<IdNamePair> GetPasswordForFingerPrint(int iCompanyId, int iUserId, string sUserName, string sMACAddress)
        {
            Database oraDatabase = null;
            DbCommand oraCmd = null;
            IdNamePair objIdNamePair = new IdNamePair();
            List<IdNamePair> objList = new List<IdNamePair>();
            if (oraDatabase == null)
                oraDatabase = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            string strSQLCommBase64 = "";
            try
            {
                // Only rows whose bInbuiltFingerPrint is set and non-zero qualify; the joined
                // mSec_Users row supplies the password and the login name.
                strSQLCommBase64 = string.Format(@"select FP.iUserId, sPassword,users.sLoginName,FP.sMacAddrress  from mSec_FingerPrint FP
                                        inner join mSec_Users users on users.iUserId=FP.iUserId
                                        where ISNULL(FP.bInbuiltFingerPrint,0)<>0 ");
                // Each filter is added only when given: a positive user id, a non-empty login
                // name, a non-empty MAC address. With none of them, every enabled user is
                // returned.
                if (iUserId > 0)
                    strSQLCommBase64 += string.Format(" and FP.iUserId = {0}", iUserId);
                if (!string.IsNullOrEmpty(sUserName))
                    strSQLCommBase64 += " and users.sLoginName = @sLoginName";
                if (!string.IsNullOrEmpty(sMACAddress))
                    strSQLCommBase64 += " and FP.sMacAddrress = @sMacAddress";

                oraCmd = oraDatabase.GetSqlStringCommand(strSQLCommBase64);
                if (!string.IsNullOrEmpty(sUserName))
                    oraDatabase.AddInParameter(oraCmd, "@sLoginName", DbType.String, sUserName);
                if (!string.IsNullOrEmpty(sMACAddress))
                    oraDatabase.AddInParameter(oraCmd, "@sMacAddress", DbType.String, sMACAddress);
                oraCmd.CommandTimeout = 0;
                IDataReader dataReader = oraDatabase.ExecuteReader(oraCmd);
                while (dataReader.Read())
                {
                    objIdNamePair = new IdNamePair();
                    objIdNamePair.ID = Convert.ToInt32(dataReader["iUserId"]);
                    objIdNamePair.Name = Convert.ToString(dataReader["sLoginName"]);
                    // ExtraInfo carries sPassword exactly as stored, without the
                    // Encryption.Decrypt that GetFingerPrintUsers applies, and Tag carries the MAC
                    // address.
                    objIdNamePair.ExtraInfo = Convert.ToString(dataReader["sPassword"]);
                    objIdNamePair.Tag = Convert.ToString(dataReader["sMacAddrress"]);
                    objList.Add(objIdNamePair);
                }
                dataReader.Close();
                return objList;
            }
            catch (Exception sqlEx)
            {
                // Returns null on failure and an empty list when nothing matches.
                return null;
            }
            finally
            {
                if ((oraCmd != null) && (oraCmd.Connection.State == ConnectionState.Open))
                    oraCmd.Connection.Close();
            }
        }
        #endregion
        #region DB Transaction


        #region RemovePhotoFromUser
        public bool RemovePhotoFromUser(int iUserId, int iCompanyId)
        {
            // Like SaveInbuiltFingerPrintData, this reuses an already open db, so iCompanyId
            // matters only on the first database call of the instance.
            if (db == null)
                db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            // Sets binImage to NULL for the user. The method returns true even when no row
            // matched, and errors propagate.
            string strSQL = String.Format(@"Update mSec_Users Set binImage = null Where iUserId = {0}", iUserId);
            db.ExecuteNonQuery(CommandType.Text, strSQL);
            return true;
        }
        #endregion


        #region IsSubledgerImplemented
        public bool IsSubledgerImplemented(int iCompanyId)
        {
            if (db == null)
                db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1);
            // Reads the modules value for the year that FConvert.GetYearId returns for the
            // company.
            string strSQL = String.Format(@"select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {0}",FConvert.GetYearId(iCompanyId));

            // Tests a single bit: 0x00080001 & 0x00080000 is non-zero, giving true, while
            // 0x00070000 gives false. When no row exists, ExecuteScalar yields null, which
            // converts to 0 and gives false.
            return (Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSQL)) & 0x00080000) > 0? true : false ;
        }
        #endregion
        #endregion
    }
}
