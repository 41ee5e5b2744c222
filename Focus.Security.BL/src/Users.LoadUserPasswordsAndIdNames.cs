/*
 * Loads and updates per-company user security records: a full user profile with its domain, POS
 * and master restrictions, the weekday setting, photo and signature images, the time zone list and
 * several user id/name lists, plus a password change that is checked against the stored password.
 * Every method first resolves the company's Database from the company id and then runs plain SQL
 * text commands through it. LoadUser chains several queries in order, and later steps read the
 * user id taken from the first row. Failures come back as values rather than exceptions: an id of
 * -1 with the exception message, a null, 0 or -1.
 */
namespace Focus.Security.BL
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    using Focus.Common;
    using Focus.Common.DataStructs;
    using Focus.Security.DataStructs;

    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System.Collections.Concurrent;
    using System.Data.Common;
    using System;
    /// <summary>
    /// Holds the business logic for user operations
    /// </summary>
    public partial class Users : IUsers
    {
        /// <summary>
        /// The database of the current company.
        /// </summary>
        private Database db;
        /// <summary>
        /// This fuction gets the user data
        /// </summary>
        /// <param name="iUserId">Pass the user id</param>
        /// <param name="bPOSUser">Is the POS user</param>
        /// <param name="iCompanyId">Pass the companyid</param>
        /// <returns>Returns the user data</returns>
        public UserData LoadUser(int iUserId, bool bPOSUser, int iCompanyId)
        {

            // The db field is reassigned at the start of every public method, so one instance
            // always queries the company of its most recent call.
            var strQuery = string.Empty;
            List<MasterPermission> listUsrPerm = null;
            List<MasterNType> listteming = new List<MasterNType>();
            UserPOSData userPOSData = null;
            UserData userData = null;
            var command = default(DbCommand);
            var drUser = default(IDataReader);
            // Any exception in the steps below is caught and turned into a UserData whose UserID
            // is -1 and whose LoginName holds the exception message, so callers must check UserID
            // before using the rest of the object.
            try
            {
                this.db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // The inner join with mSec_Users_Roles means a user with no roles row gets no row
                // here, and the method then returns null instead of a UserData. Every positional
                // index read below follows the order of this select list.
                strQuery = string.Format("select users.iUserId,sLoginName,sLoginAbbr,iPwdPolicyId,sPassword,sUserName,sEmail, sPhone,sMobile,binImage,iGroupId,sSecurityQuestion,\r\n                                        sSecurityAnswer,iUserType,iLinkId,sDomainName,sDomainUser,bAccountDisabled,bSendEmailNotification,bAllowMultipleLogin,bEmailonLoginFailure,\r\n                                        bEmailUseronLoginSuccess,bDontLockAccount,iStatus,ISNULL(iLockedTill, 0) iLockedTill,iDays,iBlockFromDate,iBlockToDate,iTimeRestrictionStartDate,iTimeRestrictionEndDate,\r\n                                        iTimeRestrictionStartTime,iTimeRestrictionEndTime,iLocation,iLanguage,iTimeZone,roles.iERPRole,roles.iCRMRole,iUserAccess, isnull(iNumInvalidAttempts, 0)iNumInvalidAttempts,\r\n                                        ISNUll(iAltLanguage, 0)iAltLanguage,  ISNUll(fVal0, 0)fVal0, ISNUll(fVal1, 0)fVal1, ISNUll(fVal2, 0)fVal2, ISNUll(fVal3, 0)fVal3, ISNUll(fVal4, 0)fVal4, iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate,ISNULL(sAuthenticationCode, '') sAuthenticationCode, biSignature, sEmailPwd, bEmailAuthPermission from mSec_Users users \r\n                                        join mSec_Users_Roles roles on users.iUserId = roles.iUserId\r\n                                        where users.iUserId = {0}", iUserId);
                command = this.db.GetSqlStringCommand(strQuery);
                drUser = this.db.ExecuteReader(command);
                // Only the first row is used; all the nested restriction queries run only when the
                // user exists.
                if (drUser.Read())
                {
                    userData = new UserData();
                    userPOSData = new UserPOSData();
                    userData.UserID = Convert.ToInt32(drUser[0]);

                    userData.LoginName = drUser[1].ToString();
                    userData.LoginAbbreviation = drUser[2].ToString();
                    // A NULL column's ToString gives an empty string, so a missing password policy
                    // becomes -1 rather than failing in Convert. The group id, link type and link
                    // value use the same rule.
                    userData.PasswordPolicy = Convert.ToInt32(drUser[3].ToString() == "" ? -1 : drUser[3]);
                    userData.Password = drUser[4].ToString();
                    userData.FullName = drUser[5].ToString();
                    userData.Email = drUser[6].ToString();
                    userData.Phone = drUser[7].ToString();
                    userData.Mobile = drUser[8].ToString();
                    // A NULL image leaves UserPhoto unassigned; the direct byte[] cast needs the
                    // column to come back as binary data.
                    string strUserPhoto = Convert.ToString(drUser[9]);
                    if (drUser[9] != DBNull.Value)
                        userData.UserPhoto = (byte[])drUser[9];

                    byte[] data = System.Text.Encoding.ASCII.GetBytes(strUserPhoto);
                    userData.GroupData = new IdNamePair();
                    userData.GroupData.ID = Convert.ToInt32(drUser[10].ToString() == "" ? -1 : drUser[10]);
                    userData.SecurityQues = drUser[11].ToString();
                    userData.SecurityAnswer = drUser[12].ToString();
                    userData.LinkType = Convert.ToInt32(drUser[13].ToString() == "" ? -1 : drUser[13]);
                    userData.LinkTypeValue = Convert.ToInt32(drUser[14].ToString() == "" ? -1 : drUser[14]);
                    userData.DomainName = drUser[15].ToString();
                    userData.DomainUser = drUser[16].ToString();
                    userData.AccountDisabled = Convert.ToBoolean(drUser[17]);
                    userData.EmailNotification = Convert.ToBoolean(drUser[18]);
                    userData.MultiLogin = Convert.ToBoolean(drUser[19]);
                    userData.EmailOnLoginFailure = Convert.ToBoolean(drUser[20]);
                    userData.EmailOnLoginSucess = Convert.ToBoolean(drUser[21]);
                    userData.DoNotLockAcct = Convert.ToBoolean(drUser[22]);
                    userData.Status = Convert.ToInt32(drUser[23]);
                    // Index 38 is iNumInvalidAttempts, which comes later in the select list than
                    // the columns around it; the query wraps it in isnull, so it is never NULL.
                    userData.NoOfInvalidAttempts = Convert.ToInt32(drUser[38]);
                    userData.LockedTill = Convert.ToInt64(drUser[24]);
                    userData.Weekdays = Convert.ToByte(drUser[25]);
                    // A stored zero means no date has been set, so the block and restriction dates
                    // are assigned only when non-zero and otherwise keep the UserData default.
                    if (Convert.ToInt32(drUser[26]) != 0)
                        userData.BlockFromDate = Convert.ToInt32(drUser[26]);
                    if (Convert.ToInt32(drUser[27]) != 0)
                        userData.BlockToDate = Convert.ToInt32(drUser[27]);
                    if (Convert.ToInt32(drUser[28]) != 0)
                        userData.RestrictionStartDate = Convert.ToInt32(drUser[28]);
                    if (Convert.ToInt32(drUser[29]) != 0)
                        userData.RestrictionEndDate = Convert.ToInt32(drUser[29]);
                    userData.RestrictionStartTime = Convert.ToInt32(drUser[30]);
                    userData.RestrictionEndTime = Convert.ToInt32(drUser[31]);
                    userData.Location = Convert.ToInt32(drUser[32]);
                    // Language, time zone, roles, access and the five fVal values map NULL to 0
                    // rather than throwing; for the fVal columns the query's ISNULL already does
                    // this.
                    userData.Language = drUser[33] == DBNull.Value ? 0 : Convert.ToInt32(drUser[33]);
                    userData.TimeZone = drUser[34] == DBNull.Value ? 0 : Convert.ToInt32(drUser[34]);
                    // ERPRole is created only when UserData has not already set it, and only its
                    // ID is filled here; the role name stays empty.
                    if (userData.ERPRole == null)
                    { userData.ERPRole = new IdNamePair(); }
                    userData.ERPRole.ID = drUser[35] == DBNull.Value ? 0 : Convert.ToInt32(drUser[35]);
                    userData.CRMRole = drUser[36] == DBNull.Value ? 0 : Convert.ToInt32(drUser[36]);
                    userData.UserAccess = drUser[37] == DBNull.Value ? 0 : Convert.ToInt32(drUser[37]);

                    userData.AltLanguage = drUser[39] == DBNull.Value ? 0 : Convert.ToInt32(drUser[39]);
                    userData.UserValue0 = drUser[40] == DBNull.Value ? 0M : Convert.ToDecimal(drUser[40]);
                    userData.UserValue1 = drUser[41] == DBNull.Value ? 0M : Convert.ToDecimal(drUser[41]);
                    userData.UserValue2 = drUser[42] == DBNull.Value ? 0M : Convert.ToDecimal(drUser[42]);
                    userData.UserValue3 = drUser[43] == DBNull.Value ? 0M : Convert.ToDecimal(drUser[43]);
                    userData.UserValue4 = drUser[44] == DBNull.Value ? 0M : Convert.ToDecimal(drUser[44]);

                    userData.CreatedBy = Convert.ToInt32(drUser[45]);

                    // The authentication code comes from the users table, not from mSec_UsersPOS,
                    // so it is set even for non-POS callers, and the POS loop below never
                    // overwrites it.
                    userPOSData.AuthenticationCode = Convert.ToString(drUser[49]);

                    string strUserSig = Convert.ToString(drUser[50]);
                    if (drUser[50] != DBNull.Value)
                        userData.UserSignature = (byte[])drUser[50];

                    byte[] dataUserSig = System.Text.Encoding.ASCII.GetBytes(strUserSig);
                    // A NULL email password becomes an empty string, so EmailPwd is never null.
                    userData.EmailPwd = drUser[51] == DBNull.Value ? "" : Convert.ToString(drUser[51]);
                    userData.POSData = userPOSData;

                    // Looked up by name instead of index; it is the last column of the select.
                    // NULL counts as false.
                    userData.IsEmailAuthPermission = drUser["bEmailAuthPermission"] != DBNull.Value && Convert.ToBoolean(drUser["bEmailAuthPermission"]);

                    #region User Domain
                    // Each domain row causes one extra query for its computer names, so a user
                    // with three domains runs three computer queries while the domain reader stays
                    // open.
                    strQuery = string.Format("select iDomainRestrictionId,sDomainName from mSec_UserDomains where iUserId = {0}", userData.UserID);
                    DbCommand commUserDomain = this.db.GetSqlStringCommand(strQuery);
                    IDataReader drdUserDomain = this.db.ExecuteReader(commUserDomain);
                    List<DomainRestrictions> domainRestriction = new List<DomainRestrictions>();

                    // A user with no domain rows gets an empty DomainRestrictions array, not null.
                    while (drdUserDomain.Read())
                    {
                        strQuery = string.Format("select sComputerName from mSec_UserComputers where iDomainResId = {0}", drdUserDomain[0]);
                        DbCommand commDomainComp = this.db.GetSqlStringCommand(strQuery);
                        IDataReader drdDomainComp = this.db.ExecuteReader(commDomainComp);
                        DomainRestrictions domainRestrictions = new DomainRestrictions();
                        domainRestrictions.DomainName = Convert.ToString(drdUserDomain[1]);

                        List<string> stringValues = new List<string>();
                        while (drdDomainComp.Read())
                        {
                            stringValues.Add(drdDomainComp[0].ToString());
                        }
                        drdDomainComp.Close();

                        // Each domain gets its own list, so computer names never carry over from
                        // one domain to the next.
                        domainRestrictions.DomainComputers = stringValues.ToArray();
                        domainRestriction.Add(domainRestrictions);
                    }
                    userData.DomainRestrictions = domainRestriction.ToArray();
                    drdUserDomain.Close();
                    #endregion

                    #region POS
                    // Closes the connection used by the domain queries before the POS and
                    // master-restriction queries open their own.
                    if (commUserDomain.Connection.State == ConnectionState.Open) { commUserDomain.Connection.Close(); }
                    // POS details are loaded only when the caller asks for them; otherwise POSData
                    // holds only the authentication code read above.
                    if (bPOSUser)
                    {
                        strQuery = string.Format("select iUserId,iUserType,iOutletId,fMaxCrTrans,fMaxRetTrans,bMaxCrTransApprovalReq,bMaxRetTransApprovalReq,"
                                                 + "fMaxDiscountPerTransPercentage,fMaxDiscountPerTransAmt ," +
                                                 "fMaxDiscountPerShiftPercentage ,fMaxDiscountPerShiftAmt,fMaxShortagePerEOD, bDiscountPerDay, bDiscountPerShift, bDiscountPerEOD, iCutOffPrice "
                                                 + " from mSec_UsersPOS where iUserId = {0}", userData.UserID);
                        DbCommand commUsrPOS = this.db.GetSqlStringCommand(strQuery);
                        IDataReader drdUsrPOS = this.db.ExecuteReader(commUsrPOS);
                        // Every row overwrites the same userPOSData object, so when mSec_UsersPOS
                        // has several rows for the user the last one read wins; with no rows the
                        // object stays at its defaults.
                        while (drdUsrPOS.Read())
                        {
                            userPOSData.UserId = Convert.ToInt32(drdUsrPOS["iUserId"]);
                            userPOSData.UserType = Convert.ToInt16(drdUsrPOS["iUserType"]);
                            userPOSData.OutletId = Convert.ToInt32(drdUsrPOS["iOutletId"]);
                            userPOSData.MaxCrTrans = drdUsrPOS["fMaxCrTrans"] == DBNull.Value ? 0M : Convert.ToDecimal(drdUsrPOS["fMaxCrTrans"]);
                            userPOSData.MaxRetTrans = drdUsrPOS["fMaxRetTrans"] == DBNull.Value ? 0M : Convert.ToDecimal(drdUsrPOS["fMaxRetTrans"]);
                            // The direct (bool) casts here need a bit column. If the database
                            // returned another type, the cast would throw and the whole load would
                            // end in the error UserData.
                            userPOSData.MaxCrTransApprovalReq = drdUsrPOS["bMaxCrTransApprovalReq"] != DBNull.Value && (bool)drdUsrPOS["bMaxCrTransApprovalReq"];
                            userPOSData.MaxRetTransApprovalReq = drdUsrPOS["bMaxRetTransApprovalReq"] != DBNull.Value && Convert.ToBoolean(drdUsrPOS["bMaxRetTransApprovalReq"]);
                            userPOSData.MaxDiscountPerTransPercentage = drdUsrPOS["fMaxDiscountPerTransPercentage"] == DBNull.Value ? 0M : Convert.ToDecimal(drdUsrPOS["fMaxDiscountPerTransPercentage"]);
                            userPOSData.MaxDiscountPerTransAmt = drdUsrPOS["fMaxDiscountPerTransAmt"] == DBNull.Value ? 0M : Convert.ToDecimal(drdUsrPOS["fMaxDiscountPerTransAmt"]);
                            userPOSData.MaxDiscountPerShiftPercentage = drdUsrPOS["fMaxDiscountPerShiftPercentage"] == DBNull.Value ? 0M : Convert.ToDecimal(drdUsrPOS["fMaxDiscountPerShiftPercentage"]);
                            userPOSData.MaxDiscountPerShiftAmt = drdUsrPOS["fMaxDiscountPerShiftAmt"] == DBNull.Value ? 0M : Convert.ToDecimal(drdUsrPOS["fMaxDiscountPerShiftAmt"]);
                            userPOSData.MaxShortagePerEOD = drdUsrPOS["fMaxShortagePerEOD"] == DBNull.Value ? 0M : Convert.ToDecimal(drdUsrPOS["fMaxShortagePerEOD"]);
                            userPOSData.DiscountPerDay = drdUsrPOS["bDiscountPerDay"] != DBNull.Value && (bool)drdUsrPOS["bDiscountPerDay"];
                            userPOSData.DiscountPerShift = drdUsrPOS["bDiscountPerShift"] != DBNull.Value && (bool)drdUsrPOS["bDiscountPerShift"];
                            userPOSData.DiscountPerEOD = drdUsrPOS["bDiscountPerEOD"] != DBNull.Value && (bool)drdUsrPOS["bDiscountPerEOD"];
                            // The (Byte) unboxing needs iCutOffPrice to come back as a byte, i.e.
                            // a SQL tinyint; a wider integer type would throw here.
                            userPOSData.CutOffPrice = drdUsrPOS["iCutOffPrice"] == DBNull.Value ? (Byte)0 : (Byte)drdUsrPOS["iCutOffPrice"];

                        }
                        userData.POSData = userPOSData;
                        drdUsrPOS.Close();
                        if (commUsrPOS.Connection.State == ConnectionState.Open) { commUsrPOS.Connection.Close(); }
                    }
                    #endregion POS

                    #region Master Ntype
                    // intMasterTypeId holds the master type of the group being built; starting at
                    // 0 means the first row's type opens the first group.
                    int intMasterTypeId = 0;
                    MasterPermission masterPerm = null;
                    MasterNType masterNType = null;
                    listUsrPerm = new List<MasterPermission>();
                    strQuery = string.Format("SELECT iMasterTypeId, iMasterId, iType FROM mSec_UserMasterRestriction WHERE iUserId = {0}", userData.UserID);
                    DbCommand commUserMstNType = this.db.GetSqlStringCommand(strQuery);
                    IDataReader drdUserMstNType = this.db.ExecuteReader(commUserMstNType);
                    while (drdUserMstNType.Read())
                    {
                        // A new MasterPermission starts whenever the type id differs from the
                        // previous row. Rows for one type must therefore arrive next to each
                        // other, or that type appears as more than one entry. For example, rows
                        // with types 5, 5 and 7 give two permissions holding two masters and one
                        // master.
                        if (intMasterTypeId != Convert.ToInt32(drdUserMstNType["iMasterTypeId"]))
                        {
                            // The shared working list is cleared here only after the previous
                            // permission has already taken its own array copy, so the earlier
                            // groups keep their contents.
                            listteming.Clear();
                            masterPerm = new MasterPermission();
                            intMasterTypeId = masterPerm.MasterType = Convert.ToInt32(drdUserMstNType["iMasterTypeId"]);
                            listUsrPerm.Add(masterPerm);
                        }

                        masterNType = new MasterNType();
                        masterNType.MasterId = Convert.ToInt32(drdUserMstNType["iMasterId"]);
                        masterNType.Type = Convert.ToByte(drdUserMstNType["iType"]);
                        listteming.Add(masterNType);
                        // The array is rebuilt after each row, so the current permission always
                        // holds every master of its group read so far; ToArray makes a copy that
                        // is separate from the reused list.
                        masterPerm.Masters = listteming.ToArray();
                    }
                    userData.MasterPermission = listUsrPerm.ToArray();
                    drdUserMstNType.Close();
                    if (commUserMstNType.Connection.State == ConnectionState.Open) { commUserMstNType.Connection.Close(); }
                    #endregion Master Ntype

                }
                // The main reader is closed here on the normal path; the finally block checks
                // IsClosed, so it will not close it again.
                drUser.Close();
                if (userData != null)
                {
                    // The history flag is looked up only when a user row was found, because
                    // userData is still null otherwise.
                    userData.IsHistoryAvailable = IsUserHistoryAvailable(iUserId, iCompanyId);
                }
            }
            catch (Exception exp)
            { userData = new UserData(); userData.UserID = -1; userData.LoginName = exp.Message; }

            finally
            {
                // The finally block runs after both success and the error path, closing whatever
                // the main reader and command left open.
                if (drUser != null && !drUser.IsClosed)
                {
                    drUser.Close();
                }
                drUser = null;
                if (command != null && command.Connection.State == ConnectionState.Open)
                {
                    command.Connection.Close();
                }
                command = null;
            }
            return userData;
        }


        /// <summary>
        /// Reads the user's iDays value as a byte. Both a missing user and any failure return 0, so
        /// the caller cannot tell these apart from a stored 0.
        /// </summary>
        public byte GetWeekDayForUser(int iUserId, int iCompanyId)
        {
            this.db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand command = null;
            string strQuery = string.Empty;
            byte wkDays = 0;
            IDataReader reader = null;
            try
            {
                strQuery = string.Format("select iDays from mSec_Users where iUserId = {0}", iUserId);
                command = this.db.GetSqlStringCommand(strQuery);
                reader = this.db.ExecuteReader(command);
                if (reader.Read())
                {
                    wkDays = Convert.ToByte(reader[0]);
                }
                return wkDays;
            }
            catch
            {
                return 0;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Returns 0 whenever SavePassword does not return 1, so a wrong old password and a
        /// database failure look the same to the caller. On success the result is whatever
        /// UpdateUserLogTable returns after it logs the change as a reset from the given machine
        /// and domain.
        /// </summary>
        public int ChangePassword(string strOldPassword, string strNewPassword, string strDomain, string strMachine, int iLoginID, int iCompanyId)
        {
            int iRetVal = SavePassword(strOldPassword, strNewPassword, iLoginID, iCompanyId);
            if (iRetVal == 1)
            {
                Database dbTemp = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                iRetVal = this.UpdateUserLogTable(iLoginID, new FDateTime().NowFDateTime(CalendarType.Gregorian), strMachine,
                     dbTemp, strDomain, "", false, LoginFrom.Reset);
            }
            else
            {
                iRetVal = 0;
            }
            return iRetVal;
        }

        /// <summary>
        /// Saves the password
        /// </summary>
        public int SavePassword(string strOldPassword, string strNewPassword, int iLoginID, int iCompanyId)
        {
            // Returns 1 when the password and its history entry are both written, 0 when the old
            // password does not match, and -1 when either write changes no rows or anything
            // throws.
            this.db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbCommand dbCommand;
            string strSQL = "";
            using (DbConnection dbConnection = this.db.CreateConnection())
            {
                try
                {
                    dbConnection.Open();
                    strSQL = "select sPassword from mSec_Users where iUserId=" + iLoginID + "";
                    dbCommand = this.db.GetSqlStringCommand(strSQL);
                    dbCommand.CommandType = CommandType.Text;
                    // The stored value is decrypted before the comparison, so strOldPassword must
                    // be the plain value the user typed.
                    string sPassword = Encryption.Decrypt((string)this.db.ExecuteScalar(dbCommand));
                    // A null decrypt result is treated as an empty password, so an empty old
                    // password then matches.
                    if (sPassword == null)
                        sPassword = "";

                    // The comparison is exact and case-sensitive; any difference returns 0 without
                    // writing anything.
                    if (sPassword == strOldPassword)
                    {
                        // The change date is built from the local clock; the history row below
                        // uses Date.DateToInt for its date instead of this helper.
                        int intdate = ConvertDateToInt(DateTime.Now);
                        strSQL = string.Format("Update mSec_Users set sPassword =@sPassword,iPWDChangeDate={1} where iUserId={0}", iLoginID, intdate);
                        dbCommand = this.db.GetSqlStringCommand(strSQL);
                        dbCommand.CommandType = CommandType.Text;
                        this.db.AddInParameter(dbCommand, "@sPassword", DbType.String, strNewPassword);

                        // The history row is written only after the update has changed at least
                        // one row. A user id with no record therefore returns -1 and adds no
                        // history.
                        if (((int)this.db.ExecuteNonQuery(dbCommand)) > 0)
                        {
                            // Both the password and the history value go in as parameters, so any
                            // characters in the password reach the table unchanged.
                            strSQL = string.Format("insert into tSec_PasswordHistory (iUserId, sLastPassword, iChangeDate) values({0}, @sLastPassword, {1})", iLoginID, Date.DateToInt(DateTime.Now));
                            dbCommand = this.db.GetSqlStringCommand(strSQL);
                            dbCommand.CommandType = CommandType.Text;
                            this.db.AddInParameter(dbCommand, "@sLastPassword", DbType.String, strNewPassword);
                            if (((int)this.db.ExecuteNonQuery(dbCommand)) > 0)
                            {
                                dbConnection.Close();
                                return 1;
                            }
                            else { dbConnection.Close(); return -1; }
                        }
                        else { dbConnection.Close(); return -1; }
                    }
                    else
                    { return 0; }
                }
                catch { return -1; }
                finally { if (dbConnection.State != ConnectionState.Closed) { dbConnection.Close(); } }
            }
        }

        /// <summary>
        /// Loads user image
        /// </summary>
        public byte[] LoadUserPhoto(int iUserId, int iCompanyId)
        {
            // Returns the binImage bytes, or null when the column is NULL or the read fails.
            this.db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand command = null;
            try
            {
                byte[] bPhoto = null;
                string sql = string.Format("select binImage from mSec_Users where iUserId=" + iUserId + " ");
                command = this.db.GetSqlStringCommand(sql);
                IDataReader drEqu = this.db.ExecuteReader(command);
                // The result of Read is not checked. When no row exists, reading column 0 throws,
                // and the catch returns null, the same result as a NULL image.
                drEqu.Read();
                if (drEqu[0] != DBNull.Value)
                    bPhoto = (byte[])drEqu[0];
                drEqu.Close();
                return bPhoto;
            }
            catch
            { return null; }
            finally
            {
                if (command.Connection.State != ConnectionState.Closed)
                {
                    command.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Loads user signature
        /// </summary>
        public byte[] LoadUserSignature(int iUserId, int iCompanyId)
        {
            // Works the same way as LoadUserPhoto but reads biSignature: null covers a NULL
            // column, an unknown user and a failure.
            this.db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand command = null;
            try
            {
                byte[] bSignature = null;
                string sql = string.Format("select biSignature from mSec_Users where iUserId=" + iUserId + " ");
                command = this.db.GetSqlStringCommand(sql);
                IDataReader drEqu = this.db.ExecuteReader(command);
                drEqu.Read();
                if (drEqu[0] != DBNull.Value)
                    bSignature = (byte[])drEqu[0];
                drEqu.Close();
                return bSignature;
            }
            catch
            { return null; }
            finally
            {
                if (command.Connection.State != ConnectionState.Closed)
                {
                    command.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns every time zone as an id/description pair. The id of the first zone whose
        /// fTimeZone exactly equals dTime is stored in the Tag of the list's first entry, whichever
        /// position the match came from.
        /// </summary>
        public IdNamePair[] GetTimeZones(double dTime, int iCompanyId)
        {
            bool isMatch = false;
            // This local db hides the field, so unlike the other methods this one leaves the db
            // field unchanged.
            Database db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand command = null;
            string strQuery = null;
            IDataReader drdRoleId = null;
            List<IdNamePair> alUserIds = new List<IdNamePair>();
            try
            {
                strQuery = string.Format("select iTimeZoneId,sDescription,fTimeZone from mCore_TimeZone");
                command = db.GetSqlStringCommand(strQuery);
                drdRoleId = db.ExecuteReader(command);
                while (drdRoleId.Read())
                {
                    alUserIds.Add(new IdNamePair(Convert.ToInt32(drdRoleId[0]), Convert.ToString(drdRoleId[1])));
                    // The isMatch flag keeps the first match only. Because the offsets are
                    // compared as doubles with ==, a value such as 5.5 matches only when it is
                    // stored as exactly that number.
                    if (Convert.ToDouble(drdRoleId[2]) == dTime && !isMatch)
                    {
                        alUserIds[0].Tag = Convert.ToInt32(drdRoleId[0]);
                        isMatch = true;
                    }
                }
                drdRoleId.Close();
            }
            catch (Exception exp)
            {
                // On failure any partial list is dropped, and a single entry with ID -1 and the
                // exception message replaces it.
                command.Connection.Close();
                alUserIds.Clear();
                alUserIds.Add(new IdNamePair() { ID = -1, Name = exp.Message });
            }
            finally { if (command.Connection.State != ConnectionState.Closed) { command.Connection.Close(); } }
            return alUserIds.ToArray();
        }

        /// <summary>
        /// Gets the user ids and names
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>Returns Array of UserIdNames</returns>
        public IdNamePair[] GetUserIdNames(int iCompanyId)
        {
            // Lists every user. Each pair's Tag is an int array holding the group id at index 0
            // and the password policy id at index 1.
            this.db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> alUserIds = new List<IdNamePair>();
            DbCommand command = null;
            try
            {
                // isnull turns a missing group or policy into -1, so the Convert calls below never
                // see DBNull.
                string strQuery = string.Format("select iUserId,sLoginName,isnull(iGroupId, -1) [iGroupId],isnull(iPwdPolicyId, -1) [iPwdPolicyId] from mSec_Users");
                command = this.db.GetSqlStringCommand(strQuery);
                IDataReader drdRoleId = this.db.ExecuteReader(command);
                while (drdRoleId.Read())
                {
                    IdNamePair idNamePair = new IdNamePair();
                    idNamePair.ID = Convert.ToInt32(drdRoleId["iUserId"]);
                    idNamePair.Name = drdRoleId["sLoginName"].ToString();
                    int[] hintValue = new int[2];
                    hintValue[0] = Convert.ToInt32(drdRoleId["iGroupId"]);
                    hintValue[1] = Convert.ToInt32(drdRoleId["iPwdPolicyId"]);
                    idNamePair.Tag = hintValue;
                    alUserIds.Add(idNamePair);
                }
                drdRoleId.Close();
            }
            catch (Exception exp)
            {
                alUserIds.Clear();
                alUserIds.Add(new IdNamePair() { ID = -1, Name = exp.Message });
            }
            finally { if (command.Connection.State == ConnectionState.Open) { command.Connection.Close(); } }
            return alUserIds.ToArray();
        }
        /// <summary>
        /// Works like GetUserIdNames but lists only users that have a password policy, plus user id
        /// 1 whatever its policy; that user's Tag shows -1 for a missing policy.
        /// </summary>
        public IdNamePair[] GetOnlyUserIdNames(int iCompanyId)
        {
            this.db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> alUserIds = new List<IdNamePair>();
            DbCommand command = null;
            try
            {
                // The OR keeps user 1 even when iPwdPolicyId is NULL; in that case the isnull
                // still yields -1 in the Tag.
                string strQuery = string.Format("select iUserId,sLoginName,isnull(iGroupId, -1) [iGroupId],isnull(iPwdPolicyId, -1) [iPwdPolicyId] from mSec_Users where iPwdPolicyId is not null or iUserId=1 ");
                command = this.db.GetSqlStringCommand(strQuery);
                IDataReader drdRoleId = this.db.ExecuteReader(command);
                while (drdRoleId.Read())
                {
                    IdNamePair idNamePair = new IdNamePair();
                    idNamePair.ID = Convert.ToInt32(drdRoleId["iUserId"]);
                    idNamePair.Name = drdRoleId["sLoginName"].ToString();
                    int[] hintValue = new int[2];
                    hintValue[0] = Convert.ToInt32(drdRoleId["iGroupId"]);
                    hintValue[1] = Convert.ToInt32(drdRoleId["iPwdPolicyId"]);
                    idNamePair.Tag = hintValue;
                    alUserIds.Add(idNamePair);
                }
                drdRoleId.Close();
            }
            catch (Exception exp)
            {
                // On failure the result is a single entry with ID -1 and the exception message,
                // the same shape as GetUserIdNames returns.
                alUserIds.Clear();
                alUserIds.Add(new IdNamePair() { ID = -1, Name = exp.Message });
            }
            finally { if (command.Connection.State == ConnectionState.Open) { command.Connection.Close(); } }
            return alUserIds.ToArray();
        }

        /// <summary>
        /// Gets the user ids and names of a role
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>Returns Array of UserIdNames</returns>
        public IdNamePair[] GetUserIdNamesByRole(int iRoleId, int iCompanyId)
        {
            // Lists the users whose ERP role equals iRoleId, without a Tag. A role with no users
            // gives an empty array, and a failure gives the single -1 entry.
            this.db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> alUserIds = new List<IdNamePair>();
            DbCommand command = null;
            try
            {
                // Only iERPRole is matched, so a user linked to the role only through its CRM role
                // is not included.
                string strQuery = string.Format("select mSec_Users.iUserId, sLoginName from mSec_Users join mSec_Users_Roles on mSec_Users.iUserId = mSec_Users_Roles.iUserId where iERPRole = {0}", iRoleId);
                command = this.db.GetSqlStringCommand(strQuery);
                IDataReader drdRoleId = this.db.ExecuteReader(command);
                while (drdRoleId.Read())
                {
                    IdNamePair idNamePair = new IdNamePair();
                    idNamePair.ID = Convert.ToInt32(drdRoleId["iUserId"]);
                    idNamePair.Name = drdRoleId["sLoginName"].ToString();
                    alUserIds.Add(idNamePair);
                }
                drdRoleId.Close();
            }
            catch (Exception exp)
            {
                alUserIds.Clear();
                alUserIds.Add(new IdNamePair() { ID = -1, Name = exp.Message });
            }
            finally { if (command.Connection.State == ConnectionState.Open) { command.Connection.Close(); } }
            return alUserIds.ToArray();
        }
    }
}
