/*
 * Handles user accounts against a per-company database: it loads users with their policy, group,
 * domain, POS and role details, reads the company calendar type, checks a machine address against
 * IP ranges, and issues and verifies numeric one-time passwords. Every database method first calls
 * DatabaseWrapper.GetDatabase and stores the result in the shared db field, so each call replaces
 * the database the previous call used. GenerateOTP and SaveOTPData in insert mode produce and
 * store a code. VerifyOTP later reads the newest stored row, checks the code and its age, and
 * calls SaveOTPData in update mode to mark the row as used or expired. Queries are built as
 * formatted SQL text, with bound parameters only for the year and the mobile number.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Net;
using System.ServiceModel;
using System.Security.Cryptography;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using System.Data.SqlClient;
using StackExchange.Redis;
using Focus.TranSettings.DataStructs;
using Focus.DataLayer;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using Focus.Pos.DataAccessLayer;

namespace Focus.Security.BL
{
    /// <summary>
    /// This class is used to handle user accounts
    /// </summary>
    public partial class Users : IUsers
    {
        /// <summary>
        /// Sends through one channel only. Email is used when a sender, a non-empty first recipient
        /// and a message body are all present. Otherwise SMS is used when the body, gateway URL and
        /// mobile number are present. If neither set of values is complete, nothing is sent and no
        /// error is raised.
        /// </summary>
        private void SendEmailAndSMS(FMailMesseges objMessage, SMTPSettings objSetting, string sSMSUrl, string sMobileNo)
        {
            Common.DataStructs.Utilities utilities = new Common.DataStructs.Utilities();

            if (!string.IsNullOrEmpty(objMessage.FromEmail) && objMessage.TO != null 
                && objMessage.TO.Length > 0 && !string.IsNullOrEmpty(objMessage.TO[0])
                && !string.IsNullOrEmpty(objMessage.Messege))
                utilities.SendEmail(objMessage, objSetting);
            else if (!string.IsNullOrEmpty(objMessage.Messege) && !string.IsNullOrEmpty(sSMSUrl) && !string.IsNullOrEmpty(sMobileNo))
                utilities.SendSMS(sSMSUrl, sMobileNo, objMessage.Messege);

        }

        /// <summary>
        /// Returns false as soon as the machine address falls inside a configured range, and true
        /// when no range matches. Any parse failure also returns false: a null array, a non-numeric
        /// octet, or an IPv6 address other than ::1 ends in the catch block rather than raising an
        /// error.
        /// </summary>
        private bool CheckNetworkPolicy(string strMachineAddress, IPRange[] arrIP)
        {
            try
            {
                // The IPv6 loopback is rewritten to its IPv4 form because the range tests below
                // split on dots and need four numeric parts.
                if (strMachineAddress == "::1")
                    strMachineAddress = "127.0.0.1";
                for (int iCount = 0; iCount < arrIP.Length; iCount++)
                {
                    string[] strIPFrom = arrIP[iCount].IPFrom.ToString().Split('.');
                    string[] strIPTo = arrIP[iCount].IPTo.ToString().Split('.');
                    string[] strHostIp = strMachineAddress.Split('.');
                    // An entry whose From or To text yields an empty first part, such as an empty
                    // string, is skipped without being tested.
                    if (strIPFrom[0] != "" && strIPTo[0] != "")
                    {
                        // Entries flagged Allowed are tested here with the comparisons reversed
                        // relative to the test below. A match returns false and a miss moves
                        // straight to the next entry, so the second test runs only for entries not
                        // flagged Allowed.
                        if (arrIP[iCount].Allowed)
                        {
                            if (Convert.ToInt32(strHostIp[0]) <= Convert.ToInt32(strIPFrom[0]) &&
                            Convert.ToInt32(strHostIp[0]) >= Convert.ToInt32(strIPTo[0]) &&
                            Convert.ToInt32(strHostIp[1]) <= Convert.ToInt32(strIPFrom[1]) &&
                            Convert.ToInt32(strHostIp[1]) >= Convert.ToInt32(strIPTo[1]) &&
                            Convert.ToInt32(strHostIp[2]) <= Convert.ToInt32(strIPFrom[2]) &&
                            Convert.ToInt32(strHostIp[2]) >= Convert.ToInt32(strIPTo[2]) &&
                            Convert.ToInt32(strHostIp[3]) <= Convert.ToInt32(strIPFrom[3]) &&
                            Convert.ToInt32(strHostIp[3]) >= Convert.ToInt32(strIPTo[3]))
                                return false;
                            else
                                continue;
                        }

                        // For entries not flagged Allowed, a host whose four octets each lie
                        // between the From and To octets inclusive makes the method return false
                        // immediately.
                        if (Convert.ToInt32(strHostIp[0]) >= Convert.ToInt32(strIPFrom[0]) &&
                           Convert.ToInt32(strHostIp[0]) <= Convert.ToInt32(strIPTo[0]) &&
                           Convert.ToInt32(strHostIp[1]) >= Convert.ToInt32(strIPFrom[1]) &&
                           Convert.ToInt32(strHostIp[1]) <= Convert.ToInt32(strIPTo[1]) &&
                           Convert.ToInt32(strHostIp[2]) >= Convert.ToInt32(strIPFrom[2]) &&
                           Convert.ToInt32(strHostIp[2]) <= Convert.ToInt32(strIPTo[2]) &&
                           Convert.ToInt32(strHostIp[3]) >= Convert.ToInt32(strIPFrom[3]) &&
                           Convert.ToInt32(strHostIp[3]) <= Convert.ToInt32(strIPTo[3]))
                            return false;
                    }
                }
                // Reached only when no entry matched, including when the range array is empty.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when tSec_UserLog holds no successful row for the user, meaning no
        /// successful login has been recorded. Returns false when such a row exists or the query
        /// fails.
        /// </summary>
        private bool CheckChangePwd(bool bChPwd, int iUserId, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, Common.DataStructs.AppType.Base, false);
            DbCommand dbCom = null;
            string strQurey = string.Empty;
            IDataReader dr = null;
            try
            {
                // ISNULL turns a null bFailed into a success, so rows written without the flag
                // also make the method return false.
                strQurey = string.Format("select iUserId from tSec_UserLog where iUserId = {0} and ISNULL(bFailed, 0) = 0", iUserId);
                dbCom = db.GetSqlStringCommand(strQurey);
                dr = db.ExecuteReader(dbCom);
                if (dr.Read())
                    return false;
                else
                    return true;
            }
            catch
            {
                return false;
            }
            finally { if (dr != null) dr.Close(); }
        }

        /// <summary>
        /// Lists users that have a role row for the company's current year, with the user id in ID,
        /// the login name in Name and the ERP role name in Tag. The inner joins leave out any user
        /// without a role in that year or whose ERP role has no header row.
        /// </summary>
        public IdNamePair[] GetUserNames(int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, Common.DataStructs.AppType.Base, false);
            DbCommand dbCom = null;
            string strQurey = string.Empty;
            List<IdNamePair> arrUserData = new List<IdNamePair>();
            try
            {
                strQurey = string.Format("select users.iUserId,sLoginName,sRoleName from mSec_Users users join mSec_Users_Roles roles on users.iUserId = roles.iUserId and roles.iYearId = @iYearId join mSec_RoleHeader on mSec_RoleHeader.iRoleId = roles.iERPRole");
                dbCom = db.GetSqlStringCommand(strQurey);
                // The year comes from FConvert.GetYearId for the same company, so the result
                // follows whichever year the company currently has.
                db.AddInParameter(dbCom, "@iYearId", DbType.Int32, FConvert.GetYearId(iCompanyId));
                IDataReader iReader = db.ExecuteReader(dbCom);
                while (iReader.Read())
                {
                    IdNamePair tempdata = new IdNamePair();
                    tempdata.ID = Convert.ToInt32(iReader["iUserId"]);
                    tempdata.Name = iReader["sLoginName"].ToString();
                    tempdata.Tag = iReader["sRoleName"].ToString();
                    arrUserData.Add(tempdata);
                }
                iReader.Close();
            }
            catch (Exception ex)
            {
                // On any failure the partial list is dropped and a single entry is returned, with
                // ID -1 and the exception message. Callers must check for ID -1 rather than expect
                // an exception.
                arrUserData.Clear();
                arrUserData.Add(new IdNamePair { ID = -1, Name = ex.Message });
            }
            finally
            {
                // Closes the command's connection whether or not reading succeeded.
                if (dbCom.Connection.State == ConnectionState.Open)
                    dbCom.Connection.Close();
            }
            return arrUserData.ToArray();
        }

        /// <summary>
        /// Reads the calendar type from the first row of mCore_Company. An empty table gives a null
        /// scalar, which Convert.ToInt32 turns into 0, and a query failure also yields 0, so both
        /// cases map to the enum member with value 0.
        /// </summary>
        private CalendarType GetCalendarType(int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, Common.DataStructs.AppType.Base, false);
            string strQuery = string.Empty;
            int iCalType = 0;
            try
            {
                strQuery = string.Format("SELECT iCalendarType FROM mCore_Company");
                iCalType = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strQuery));
            }
            catch (Exception)
            {
                iCalType = 0;
            }
            // The value passes through byte before the enum cast, so in the default unchecked
            // context a stored value above 255 keeps only its low 8 bits.
            return (CalendarType)(byte)iCalType;
        }


        /// <summary>
        /// Reads each row by column position, so LoadAllGroupsandUsers must keep its select order:
        /// 0 is the user id, 9 the image, 24 iLockedTill, 38 iNumInvalidAttempts and 52 sEmailPwd.
        /// For every user row it issues further queries for the password policy name, the group
        /// name, domain and computer restrictions, optional POS limits and the ERP role name. Round
        /// trips therefore grow with the number of rows.
        /// </summary>
        private UserData[] GetUsers(string strQuery, bool bPOSUser, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, Common.DataStructs.AppType.Base, false);
            List<UserData> arrUserData = new List<UserData>();
            DbCommand dbCom = null;
            string strQuerys = string.Empty;
            try
            {
                // dbCom is reused for the follow-up queries, so the finally block closes only the
                // connection of the last command assigned to it.
                dbCom = db.GetSqlStringCommand(strQuery);
                IDataReader iReader = db.ExecuteReader(dbCom);
                while (iReader.Read())
                {
                    UserData tempdata = new UserData();
                    tempdata.UserID = Convert.ToInt32(iReader[0]);
                    tempdata.LoginName = iReader[1].ToString();
                    tempdata.LoginAbbreviation = iReader[2].ToString();
                    // An empty policy id becomes -1. The follow-up lookup then finds no policy row
                    // and PasswordPolicyName keeps its default.
                    tempdata.PasswordPolicy = Convert.ToInt32((iReader[3].ToString() == "") ? -1 : iReader[3]);
                    
                    strQuery = string.Format("select sPwdPolicy from mSec_PasswordPolicy where iPwdPolicyId = {0}", (tempdata.PasswordPolicy));
                    dbCom = db.GetSqlStringCommand(strQuery);
                    IDataReader drPolicy = db.ExecuteReader(dbCom);
                    if(drPolicy.Read())
                        tempdata.PasswordPolicyName = Convert.ToString(drPolicy[0]);

                    drPolicy.Close();
                    tempdata.Password = iReader[4].ToString();
                    tempdata.FullName = iReader[5].ToString();
                    tempdata.Email = iReader[6].ToString();
                    tempdata.Phone = iReader[7].ToString();
                    tempdata.Mobile = iReader[8].ToString();
                    string strPhotoPath = Convert.ToString(iReader[9]);
                    // The image column is copied as raw bytes only when it is not null, so
                    // UserPhoto stays unset for users without a picture.
                    if (iReader[9] != DBNull.Value)
                        tempdata.UserPhoto = (byte[])iReader[9];

                    System.Text.Encoding encoding = System.Text.Encoding.ASCII;
                    encoding.GetBytes(strPhotoPath);

                    tempdata.GroupData = new IdNamePair();
                    // An empty group id also becomes -1. The group's name is the login name of the
                    // mSec_Users row whose id equals the group id. A missing row gives an empty
                    // name, because Convert.ToString of null returns an empty string.
                    tempdata.GroupData.ID = Convert.ToInt32((iReader[10].ToString() == "") ? -1 : iReader[10]);
                    strQuerys = string.Format("select sLoginName from mSec_Users where iUserId = {0}", tempdata.GroupData.ID);
                    dbCom = db.GetSqlStringCommand(strQuerys);
                    tempdata.GroupData.Name = (Convert.ToString(db.ExecuteScalar(dbCom)));
                    tempdata.SecurityQues = iReader[11].ToString();
                    tempdata.SecurityAnswer = iReader[12].ToString();
                    // LinkType is read from the iUserType column and LinkTypeValue from iLinkId;
                    // both become -1 when empty.
                    tempdata.LinkType = Convert.ToInt32((iReader[13].ToString() == "") ? -1 : iReader[13]);
                    tempdata.LinkTypeValue = Convert.ToInt32((iReader[14].ToString() == "") ? -1 : iReader[14]);
                    tempdata.DomainName = iReader[15].ToString();
                    tempdata.DomainUser = iReader[16].ToString();
                    // These flag and number columns are converted without a null check. A null in
                    // any of them throws and sends the whole call to the catch block.
                    tempdata.AccountDisabled = Convert.ToBoolean(iReader[17]);
                    tempdata.EmailNotification = Convert.ToBoolean(iReader[18]);
                    tempdata.MultiLogin = Convert.ToBoolean(iReader[19]);
                    tempdata.EmailOnLoginFailure = Convert.ToBoolean(iReader[20]);
                    tempdata.EmailOnLoginSucess = Convert.ToBoolean(iReader[21]);
                    tempdata.DoNotLockAcct = Convert.ToBoolean(iReader[22]);
                    tempdata.Status = Convert.ToInt32(iReader[23]);
                    // The invalid-attempt count is read from position 38, out of sequence with its
                    // neighbours, because that is where iNumInvalidAttempts sits in the select
                    // list.
                    tempdata.NoOfInvalidAttempts = Convert.ToInt32(iReader[38]);
                    tempdata.LockedTill = Convert.ToInt64(iReader[24]);
                    tempdata.Weekdays = Convert.ToByte(iReader[25]);
                    // A zero block or restriction date leaves the property at its default instead
                    // of storing 0.
                    if (Convert.ToInt32(iReader[26]) != 0)
                        tempdata.BlockFromDate = Convert.ToInt32(iReader[26]);
                    if (Convert.ToInt32(iReader[27]) != 0)
                        tempdata.BlockToDate = Convert.ToInt32(iReader[27]);
                    if (Convert.ToInt32(iReader[28]) != 0)
                        tempdata.RestrictionStartDate = Convert.ToInt32(iReader[28]);
                    if (Convert.ToInt32(iReader[29]) != 0)
                        tempdata.RestrictionEndDate = Convert.ToInt32(iReader[29]);
                    tempdata.RestrictionStartTime = Convert.ToInt32(iReader[30]);
                    tempdata.RestrictionEndTime = Convert.ToInt32(iReader[31]);
                    tempdata.Location = Convert.ToInt32(iReader[32]);

                    // From here, nullable columns fall back to 0 instead of throwing; the email
                    // password falls back to an empty string.
                    tempdata.Language = (iReader[33] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[33]);
                    tempdata.TimeZone = (iReader[34] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[34]);


                    if (tempdata.ERPRole == null)
                        tempdata.ERPRole = new IdNamePair();
                    // ERPRole starts with only the id from the user row; the role lookup further
                    // down fills in the name.
                    tempdata.ERPRole.ID = (iReader[35] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[35]);
                    tempdata.CRMRole = (iReader[36] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[36]);
                    tempdata.UserAccess = (iReader[37] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[37]);
                    tempdata.AltLanguage = (iReader[39] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[39]);
                    tempdata.UserValue0 = (iReader[40] == DBNull.Value) ? 0 : Convert.ToDecimal(iReader[40]);
                    tempdata.UserValue1 = (iReader[41] == DBNull.Value) ? 0 : Convert.ToDecimal(iReader[41]);
                    tempdata.UserValue2 = (iReader[42] == DBNull.Value) ? 0 : Convert.ToDecimal(iReader[42]);
                    tempdata.UserValue3 = (iReader[43] == DBNull.Value) ? 0 : Convert.ToDecimal(iReader[43]);
                    tempdata.UserValue4 = (iReader[44] == DBNull.Value) ? 0 : Convert.ToDecimal(iReader[44]);

                    tempdata.CreatedBy = (iReader[45] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[45]);
                    tempdata.ModifiedBy = (iReader[46] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[46]);
                    tempdata.CreatedDate = (iReader[47] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[47]);
                    tempdata.ModifiedDate = (iReader[48] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[48]);
                    tempdata.CreatedTime = (iReader[49] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[49]);
                    tempdata.ModifiedTime = (iReader[50] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[50]);
                    tempdata.LocationId = (iReader[51] == DBNull.Value) ? 0 : Convert.ToInt32(iReader[51]);
                    tempdata.EmailPwd = (iReader[52] == DBNull.Value) ? "" : Convert.ToString(iReader[52]);
                    // This flag is read by column name rather than position and is treated as
                    // false when null.
                    tempdata.IsEmailAuthPermission = (iReader["bEmailAuthPermission"] != DBNull.Value && Convert.ToBoolean(iReader["bEmailAuthPermission"]));
                    //load multiple domain restrictions
                    strQuerys = string.Format("select iDomainRestrictionId,sDomainName from mSec_UserDomains where iUserId = {0}", tempdata.UserID);
                    // Each domain restriction row triggers its own query for the computers linked
                    // through iDomainResId. The outer domain reader stays open while that query
                    // runs.
                    DbCommand dbCom1 = db.GetSqlStringCommand(strQuerys);
                    IDataReader dr = db.ExecuteReader(dbCom1);
                    List<DomainRestrictions> lstDomainRes = new List<DomainRestrictions>();
                    while (dr.Read())
                    {
                        string strQuery1 = string.Format("select sComputerName from mSec_UserComputers where iDomainResId = {0}", dr[0]);
                        DbCommand dbCom2 = db.GetSqlStringCommand(strQuery1);
                        IDataReader dr1 = db.ExecuteReader(dbCom2);

                        DomainRestrictions domainRes = new DomainRestrictions();
                        domainRes.DomainName = Convert.ToString(dr[1]);
                        List<string> lstComputers = new List<string>();
                        while (dr1.Read())
                        {
                            lstComputers.Add(dr1[0].ToString());
                        }
                        dr1.Close();
                        domainRes.DomainComputers = lstComputers.ToArray();
                        lstDomainRes.Add(domainRes);
                    }
                    tempdata.DomainRestrictions = lstDomainRes.ToArray();
                    dr.Close();
                    // Closes the connection behind the domain query once its readers have
                    // finished.
                    if (dbCom1.Connection.State == ConnectionState.Open)
                        dbCom1.Connection.Close();
                    // POS limits are loaded only when the caller asks for POS users.
                    if (bPOSUser)
                    {
                        strQuerys = string.Format("select iUserId,iUserType,iOutletId,fMaxCrTrans,fMaxRetTrans,bMaxCrTransApprovalReq,bMaxRetTransApprovalReq,fMaxDiscountPerTransPercentage,fMaxDiscountPerTransAmt ,fMaxDiscountPerShiftPercentage ,fMaxDiscountPerShiftAmt,fMaxShortagePerEOD, bDiscountPerDay, bDiscountPerShift, bDiscountPerEOD, iCutOffPrice from mSec_UsersPOS where iUserId = {0}", tempdata.UserID);
                        DbCommand dbCommand = db.GetSqlStringCommand(strQuerys);
                        IDataReader drPos = db.ExecuteReader(dbCommand);
                        UserPOSData userPos = new UserPOSData();
                        // If the user has several POS rows, the last one read wins. With no rows,
                        // POSData is still set, to a UserPOSData with default values.
                        while (drPos.Read())
                        {
                            userPos.UserId = Convert.ToInt32(drPos["iUserId"]);
                            userPos.UserType = Convert.ToInt16(drPos["iUserType"]);
                            userPos.OutletId = Convert.ToInt32(drPos["iOutletId"]);
                            userPos.MaxCrTrans = drPos["fMaxCrTrans"] == DBNull.Value ? 0 : Convert.ToDecimal(drPos["fMaxCrTrans"]);
                            userPos.MaxRetTrans = drPos["fMaxRetTrans"] == DBNull.Value ? 0 : Convert.ToDecimal(drPos["fMaxRetTrans"]);
                            userPos.MaxCrTransApprovalReq = drPos["bMaxCrTransApprovalReq"] == DBNull.Value ? false : Convert.ToBoolean((drPos["bMaxCrTransApprovalReq"]));
                            userPos.MaxRetTransApprovalReq = (drPos["bMaxRetTransApprovalReq"] == DBNull.Value ? false : Convert.ToBoolean((drPos["bMaxRetTransApprovalReq"])));
                            userPos.MaxDiscountPerTransPercentage = drPos["fMaxDiscountPerTransPercentage"] == DBNull.Value ? 0 : Convert.ToDecimal(drPos["fMaxDiscountPerTransPercentage"]);
                            userPos.MaxDiscountPerTransAmt = drPos["fMaxDiscountPerTransAmt"] == DBNull.Value ? 0 : Convert.ToDecimal(drPos["fMaxDiscountPerTransAmt"]);
                            userPos.MaxDiscountPerShiftPercentage = drPos["fMaxDiscountPerShiftPercentage"] == DBNull.Value ? 0 : Convert.ToDecimal(drPos["fMaxDiscountPerShiftPercentage"]);
                            userPos.MaxDiscountPerShiftAmt = drPos["fMaxDiscountPerShiftAmt"] == DBNull.Value ? 0 : Convert.ToDecimal(drPos["fMaxDiscountPerShiftAmt"]);
                            userPos.MaxShortagePerEOD = drPos["fMaxShortagePerEOD"] == DBNull.Value ? 0 : Convert.ToDecimal(drPos["fMaxShortagePerEOD"]);
                            userPos.DiscountPerDay = drPos["bDiscountPerDay"] == DBNull.Value ? false : Convert.ToBoolean(drPos["bDiscountPerDay"]);
                            userPos.DiscountPerShift = drPos["bDiscountPerShift"] == DBNull.Value ? false : Convert.ToBoolean(drPos["bDiscountPerShift"]);
                            userPos.DiscountPerEOD = drPos["bDiscountPerEOD"] == DBNull.Value ? false : Convert.ToBoolean(drPos["bDiscountPerEOD"]);
                            // The cut-off price is unboxed directly to byte. This requires the
                            // column to arrive as a byte value, such as SQL tinyint; any other
                            // numeric type throws.
                            userPos.CutOffPrice = (drPos["iCutOffPrice"] == DBNull.Value ? (byte)0 : (byte)drPos["iCutOffPrice"]);
                        }
                        tempdata.POSData = userPos;
                        drPos.Close();
                        if (dbCommand.Connection.State == ConnectionState.Open)
                            dbCommand.Connection.Close();
                    }
                    // The role lookup joins mSec_Users_Roles, so a name is found only when some
                    // user-role row refers to the role. Otherwise ERPRole keeps the id from the
                    // user row and has no name.
                    strQuerys = string.Format(@"select iRoleId,sRoleName from mSec_RoleHeader 
                                    join mSec_Users_Roles on mSec_Users_Roles.iERPRole = mSec_RoleHeader.iRoleId where iRoleId = {0}", tempdata.ERPRole.ID);
                    dbCom = db.GetSqlStringCommand(strQuerys);
                    IDataReader drs = db.ExecuteReader(dbCom);
                    if (drs.Read())
                    {
                        tempdata.ERPRole = new IdNamePair();
                        tempdata.ERPRole.ID = Convert.ToInt32(drs[0]);
                        tempdata.ERPRole.Name = Convert.ToString(drs[1]);
                    }
                    drs.Close();
                    
                    arrUserData.Add(tempdata);
                }
                iReader.Close();
            }
            catch (Exception ex)
            {
                // Any failure discards every user already read and returns a single entry with
                // UserID -1 and the exception message in LoginName.
                arrUserData.Clear();
                arrUserData.Add(new UserData { UserID = -1, LoginName = ex.Message });
            }
            finally
            {
                if (dbCom.Connection.State != ConnectionState.Closed)
                    dbCom.Connection.Close();
            }
            return arrUserData.ToArray();
        }

        /// <summary>
        /// Builds the user query for GetUsers with no filter and no year condition, so a user with
        /// several role rows is returned once per row. The column order must match the positions
        /// GetUsers reads.
        /// </summary>
        public UserData[] LoadAllGroupsandUsers(bool bPOSUser, int iCompanyId)
        {
            string strQuery = string.Format(@"select users.iUserId,sLoginName,sLoginAbbr,iPwdPolicyId,sPassword,sUserName,sEmail, sPhone,sMobile,binImage,iGroupId,sSecurityQuestion,sSecurityAnswer,iUserType,iLinkId,sDomainName,sDomainUser,bAccountDisabled,bSendEmailNotification,bAllowMultipleLogin,bEmailonLoginFailure,bEmailUseronLoginSuccess,bDontLockAccount,iStatus,iLockedTill,iDays,iBlockFromDate,iBlockToDate,iTimeRestrictionStartDate,iTimeRestrictionEndDate,iTimeRestrictionStartTime,iTimeRestrictionEndTime,iLocation,iLanguage,iTimeZone,roles.iERPRole,roles.iCRMRole,iUserAccess,iNumInvalidAttempts,iAltLanguage,fVal0,fVal1,fVal2,fVal3,fVal4,iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate,iCreatedTime,iModifiedTime,iLocationId,sEmailPwd,bEmailAuthPermission  from mSec_Users users join mSec_Users_Roles roles on users.iUserId = roles.iUserId ");
                return GetUsers(strQuery,bPOSUser, iCompanyId);
        }
        /// <summary>
        /// Reads four bytes from a cryptographic random generator as an unsigned integer and keeps
        /// the remainder modulo 999999, giving 0 to 999998. D6 pads the text to six digits, but the
        /// conversion back to int drops leading zeros. For example, raw value 1000123 gives 124,
        /// the text "000124", and the result 124, so callers showing the code as text must pad it
        /// again.
        /// </summary>
        private int GenerateOTP()
        {
            // Locks on the instance so concurrent calls on the same object run one at a time.
            lock (this)
            {

                int RandomMax = 999999;
                int RandomMin = 0;
                byte[] arrRandom = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    rng.GetBytes(arrRandom);
                int value = 0;
                var str = (RandomMin + (int)(BitConverter.ToUInt32(arrRandom, 0) % (uint)(RandomMax - RandomMin))).ToString("D6");
                if(str.Length<6)
                {

                    while(str.Length<6)

                        str = str + "0";
                }
                value = Convert.ToInt32(str);
                 return value;
            }
        }
        private string ConvertIntToStr(int iInput)
        {
            lock (this)
            {
                string st = "";
                while (iInput > 0)
                {
                    int iRem = iInput % 10;
                    iInput = iInput / 10;
                    if (iRem == 0)
                    {
                        iRem = 10;
                    }
                    st = Convert.ToString((char)((65 + (iRem - 1)))) + st;
                }
                return st;
            }
        }
        /// <summary>
        /// Either inserts a new OTP row or updates the status of the user's newest one. Returns the
        /// affected row count, or -1 when the database call fails.
        /// </summary>
        private int SaveOTPData(OneTimePasswordData objOTP, bool bIsInsert, int iCompId)
        {
            DbCommand dbCom = null;
            string strQuery = string.Empty;
            int iRetCode = 0;
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId, Common.DataStructs.AppType.Base, false);
                if (bIsInsert)
                {
                    // The created, SMS and email date columns all receive the current time in the
                    // instance's calendar type. VerifyOTP later measures the code's age from the
                    // email date.
                    strQuery = string.Format(@"Insert Into tCore_OTPLogin ( iUserId,  iOTPNumber, sMobile, iCreatedDate, iSMSDate, iEmailDate, iStatus, iType )
                                                Values ( {0}, {1}, @sMobile, {2}, {3}, {4}, {5}, {6} )", objOTP.iUserId, objOTP.iOTPNumber, new FDateTime().NowLong(m_objCalType),
                                            new FDateTime().NowLong(m_objCalType), new FDateTime().NowLong(m_objCalType), objOTP.iStatus, objOTP.iType);

                    dbCom = db.GetSqlStringCommand(strQuery);
                    // The mobile number is the only bound parameter, and a null value is stored as
                    // an empty string.
                    db.AddInParameter(dbCom, "@sMobile", DbType.String, objOTP.sMobile ?? "");
                    iRetCode = db.ExecuteNonQuery(dbCom);
                 
                }
                else
                {
                    // Only the row with the highest iOPTId for this user is updated, so older OTP
                    // rows for the user keep their status.
                    strQuery = string.Format("Update tCore_OTPLogin Set iStatus ='{0}' WHERE iOPTId=(SELECT MAX(iOPTId) FROM tCore_OTPLogin WHERE iUserId = {1}) and iUserId = {1}", objOTP.iStatus, objOTP.iUserId);
                    dbCom = db.GetSqlStringCommand(strQuery);
                    iRetCode = db.ExecuteNonQuery(dbCom);
                }
            }
            catch
            {
                iRetCode = -1;
            }
            finally
            {
                if (dbCom.Connection.State == ConnectionState.Open)
                    dbCom.Connection.Close();
            }
            return iRetCode;
        }
        /// <summary>
        /// Checks a submitted code against the user's most recent OTP row. Returns an IdNamePair
        /// whose Name is Success, OTP Expired or Invalid OTP, with Tag true only on success. Rows
        /// already in status 2 (used) or 3 (expired) are rejected, so a code can pass at most once.
        /// A wrong code leaves the row's status unchanged.
        /// </summary>
        public IdNamePair VerifyOTP(int iUserId, int iOTPCode, int iCompId)
        {

            string sHostIP = "";
            FDateTime logoutDt = new FDateTime().NowFDateTime(CalendarType.Gregorian);
            Database dbSession = null;
            OneTimePasswordData objOTP = null;
            objOTP = new OneTimePasswordData();
            dbSession = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId, Common.DataStructs.AppType.Base, false);
            LoginStruct objLoginData = new LoginStruct();
            TimeSpan tSpan = new TimeSpan();
            DateTime sDate=new DateTime();

            objOTP = LoadOTPData(iUserId, dbSession);//First load the last sent details
            sHostIP = Dns.GetHostName();
            // A user log entry is written with this machine's host name on every call, before the
            // code is checked.
            UpdateUserLogTable(iUserId, logoutDt, sHostIP, dbSession, m_strDomain, "", false, LoginFrom.Normal);

            objLoginData = GetUserAllData(iUserId, dbSession);

            if (objOTP != null && objOTP.iStatus != 2 && objOTP.iStatus != 3)
            {
                if (objOTP.iOTPNumber == iOTPCode)
                {
                    // The code's age runs from the stored email date, read with the instance
                    // calendar type, to the current local time.
                    sDate = (new Common.DataStructs.FDateTime(objOTP.iEmailDate, m_objCalType)).DateTime;
                    tSpan = (DateTime.Now - sDate);

                    DbCommand dbCom4 = null;
                    // The expiry in minutes comes from the user's password policy through a left
                    // join, so a user with no policy gets 0.
                    string strQueryOTP = string.Format(string.Format(@"select isnull(iOTPExpiry, 0)iOTPExpiry from mSec_Users 
                                        LEFT JOIN mSec_PasswordPolicy PP on  mSec_Users.iPwdPolicyId = PP.iPwdPolicyId
                                        left join mSec_Users_Roles on mSec_Users_Roles.iUserId = mSec_Users.iUserId
                                        where mSec_Users.iUserId = {0}", iUserId));
                    dbCom4 = dbSession.GetSqlStringCommand(strQueryOTP);
                    // The expiry is kept in the instance field m_iOTPExpiryTime, which holds the
                    // value read by the latest call.
                    m_iOTPExpiryTime = Convert.ToInt32(dbSession.ExecuteScalar(dbCom4));
                    // The log records only the minutes component of the age, so an age of 1 hour 5
                    // minutes is logged as 5.
                    FConvert.LogFile("OnlyOTPLogin.Log", "tSpan.Minutes =" + tSpan.Minutes + " OTPExpiryTime=" + m_iOTPExpiryTime);

                    // TotalMinutes compares the whole age including fractions. For example, a code
                    // sent 10.5 minutes ago passes with a 15-minute expiry. With an expiry of 0,
                    // any non-negative age fails this test and the code is reported as expired.
                    if (tSpan.TotalMinutes < m_iOTPExpiryTime)
                    {
                        // Status 2 marks the row as used, so later calls reject the same code
                        // before comparing it.
                        objOTP.iStatus = 2;
                        objOTP.iUserId = iUserId;
                        objOTP.iOTPNumber = iOTPCode;
                        SaveOTPData(objOTP, false,iCompId);


                        objLoginData = GetUserAllData(iUserId, dbSession);
                        FConvert.LogFile("OnlyOTPLogin.Log", "OTP Varification successfull");
                        return new IdNamePair { ID = iUserId, Name = "Success", Tag = true };
                    }
                    // Status 3 marks the row as expired, so later attempts with this code are also
                    // rejected before any comparison.
                    objOTP.iStatus = 3;
                    objOTP.iUserId = iUserId;
                    objOTP.iOTPNumber = iOTPCode;
                    SaveOTPData(objOTP, false,iCompId);
                    FConvert.LogFile("OnlyOTPLogin.Log", "OTP Expired");
                    return new IdNamePair { ID = iUserId, Name = "OTP Expired", Tag = false };
                }
                FConvert.LogFile("OnlyOTPLogin.Log", "Invalid OTP ,not match");
                return new IdNamePair { ID = iUserId, Name = "Invalid OTP", Tag = false };
            }
            // Reached when no OTP row was loaded or the latest row is already used or expired. The
            // response is the same as for a wrong code.
            FConvert.LogFile("OnlyOTPLogin.Log", "Invalid OTP ,data not found");
            return new IdNamePair { ID = iUserId, Name = "Invalid OTP", Tag = false };

        }

    }
}
