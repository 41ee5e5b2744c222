/*
 * Reads and writes the security data of one company database: a user's menu and action rights,
 * login names, personal details, password policy and history, menu usage log, login log rows, lock
 * status and domain or computer restrictions. Each public method fetches a Database through
 * DatabaseWrapper.GetDatabase for the company and stores it in the class member db, so every call
 * replaces the database the previous call used. The private helpers take a Database from their
 * caller instead. Most failures do not throw: they come back as marker values such as an entry
 * with ID -1 carrying the message, null, -1 or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.DataLayer;
using Focus.DatabaseFactory;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Pos.DataAccessLayer;
using Focus.Session.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Security.BL
{
    public partial class Users : IUsers
    {
        /// <summary>
        /// Returns the actions the user holds on one menu for the company's current year, as action
        /// id and action name.
        /// </summary>
        public IdNamePair[] GetActionIdNames(int iMenuId, int iUserId, int iCompanyId)
        {
            List<IdNamePair> lstActData = new List<IdNamePair>();
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand cmd = null;
            try
            {
                string strCondition;
                // The rights set is built left to right: profile actions of the user's roles, plus
                // extra rights with bAdd = 1, minus extra rights with bAdd = 0, then every group
                // menu with action 0. Because the group rows are added after the EXCEPT, they
                // cannot be removed by an extra right. The year id comes from FConvert.GetYearId
                // for the company.
                strCondition = string.Format(@"Select RightsTable.iActionId,mSec_Actions.sAction 
                from
                ( select iMenuId, iActionId from mSec_ProfileDetails where iProfileId in 
                (select iProfileId from mSec_RolesProfiles a 
                join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1})
                union 
                select iMenuId, iActionId from mSec_RolesExtraRights a 
                join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1} and bAdd = 1 
                except 
                select iMenuId, iActionId from mSec_RolesExtraRights a 
                join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1} and bAdd = 0
                union 
                select iMenuId, 0 from mCore_Menu where bGroup = 1
                ) as RightsTable
                inner join mCore_Menu on mCore_Menu.iMenuId = RightsTable.iMenuId
                inner join mSec_Actions on mSec_Actions.iActionId = RightsTable.iActionId 
                where mCore_Menu.iMenuId = {2}
                order by mCore_Menu.bGroup desc,mCore_Menu.iMenuId asc, " + FDataLayer.SQL_ISNULL("mCore_Menu.iMenuGroupId", "-1"), iUserId, FConvert.GetYearId(iCompanyId), iMenuId);

                cmd = db.GetSqlStringCommand(strCondition);
                IDataReader dr = db.ExecuteReader(cmd);
                // Action 0 of a group menu only reaches the result if mSec_Actions has a row with
                // that id, because of the inner join.
                while (dr.Read())
                {
                    IdNamePair actInfo = new IdNamePair();

                    actInfo.ID = Convert.ToInt32(dr["iActionId"]);
                    actInfo.Name = dr["sAction"].ToString();

                    lstActData.Add(actInfo);
                }
                dr.Close();
            }
            catch (Exception err)
            {
                // On failure, rows already read are dropped and a single entry with ID -1 and the
                // error text is returned instead.
                lstActData.Clear();
                lstActData.Add(new IdNamePair { ID = -1, Name = err.Message });
            }
            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed) { cmd.Connection.Close(); }
            }

            return lstActData.ToArray();
        }

        /// <summary>
        /// Returns the user's rights grouped as one MenuPermission per menu, each with the action
        /// ids of that menu and no action names. Returns null on any error and an empty array when
        /// the user has no rights.
        /// </summary>
        public MenuPermission[] LoadRights(int iUserId, int iMenuID, int iCompanyId)
        {

            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            byte iYearId = FConvert.GetYearId(iCompanyId);

            DbCommand cmd = null;
            try
            {

                string strQuery = "";
                // A menu id above zero limits all three parts of the union and except to that
                // menu. Zero or a negative id loads every menu.
                if (iMenuID > 0)
                {
                    strQuery = string.Format(@"select iMenuId, iActionId from mSec_ProfileDetails where iProfileId in 
                                            (select iProfileId from mSec_RolesProfiles a 
                                            join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1}) and iMenuId = {2} 
                                            union 
                                            select iMenuId, iActionId from mSec_RolesExtraRights a 
                                            join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1} and iMenuId = {2} and bAdd = 1 
                                            except 
                                            select iMenuId, iActionId from mSec_RolesExtraRights a 
                                            join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1} and iMenuId = {2} and bAdd = 0", iUserId, iYearId, iMenuID);
                }
                else
                {
                    strQuery = string.Format(@"select iMenuId, iActionId from mSec_ProfileDetails where iProfileId in 
                                            (select iProfileId from mSec_RolesProfiles a 
                                            join mSec_Users_Roles r on r.iERPRole = a.iRoleId
                                            where r.iUserId = {0} and r.iYearId = {1})
                                            union 
                                            select iMenuId, iActionId from mSec_RolesExtraRights a 
                                            join mSec_Users_Roles r on r.iERPRole = a.iRoleId
                                            where r.iUserId = {0} and bAdd = 1 and r.iYearId = {1}
                                            except 
                                            select iMenuId, iActionId from mSec_RolesExtraRights a 
                                            join mSec_Users_Roles r on r.iERPRole = a.iRoleId
                                            where r.iUserId = {0} and bAdd = 0 and r.iYearId = {1}", iUserId, iYearId);
                }

                cmd = db.GetSqlStringCommand(strQuery);
                IDataReader dr = db.ExecuteReader(cmd);

                // The list collects finished menus, while menu and lstActionData hold the menu
                // currently being filled.
                List<MenuPermission> lstMenuPermissions = new List<MenuPermission>();

                MenuPermission menu = new MenuPermission();

                List<IdNamePair> lstActionData = new List<IdNamePair>();

                // iPrevMenuID at 0 means no menu is open yet. Rows with menu id 0 therefore never
                // start an entry of their own, and their actions are merged into the next menu's
                // entry.
                int iPrevMenuID = 0, iCurMenuId = 0;

                // The grouping only works if all rows of one menu arrive one after another. For
                // rows (5,1), (5,2), (7,3) the result is menu 5 with actions 1 and 2, then menu 7
                // with action 3.
                while (dr.Read())
                {
                    iCurMenuId = Convert.ToInt32(dr[0]);
                    // A change of menu id closes the open menu before the row's action is added to
                    // the new one.
                    if (iCurMenuId != iPrevMenuID)
                    {
                        // The list is cleared, not replaced, after ToArray has copied its items,
                        // so the stored array keeps its own actions.
                        if (iPrevMenuID != 0)
                        {
                            menu.ActionData = lstActionData.ToArray();
                            menu.MenuId = iPrevMenuID;
                            lstMenuPermissions.Add(menu);
                            
                            lstActionData.Clear();

                            menu = new MenuPermission();
                        }
                        iPrevMenuID = iCurMenuId;
                    }
                    lstActionData.Add(new IdNamePair { ID = Convert.ToInt32(dr[1]) });

                }

                // The last menu is never closed inside the loop, so it is added here if it has any
                // actions.
                if (lstActionData.Count > 0)
                {
                    menu.ActionData = lstActionData.ToArray();
                    menu.MenuId = iPrevMenuID;
                    lstMenuPermissions.Add(menu);
                }

                dr.Close();
                return lstMenuPermissions.ToArray();
            }
            catch
            {
                // Every failure gives null, with no message, unlike the other readers in this
                // class.
                return null;
            }
            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed) { cmd.Connection.Close(); }
            }
        }

        /// <summary>
        /// Takes a comma-separated text of user ids and returns the login name of each id found.
        /// </summary>
        public IdNamePair[] GetUserNames(string strUserId, int iCompanyId)
        {
            List<IdNamePair> lstUsernames = new List<IdNamePair>();
            IdNamePair idnPair = null;

            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand cmd = null;
            try
            {
                string strCondition;
                IDataReader dr;
                List<string> lstIds = new List<string>();
                // Each piece is trimmed and kept only if it parses as an int, and it is then
                // written back from that int. For example " 3, x,5" gives the list "3,5", so only
                // numbers go into the IN list. A null string is treated as empty.
                foreach (string strId in (strUserId ?? string.Empty).Split(','))
                {
                    int iId;
                    if (int.TryParse(strId.Trim(), out iId))
                        lstIds.Add(iId.ToString());
                }
                // If no piece parses, the statement ends in "in ()", which SQL Server rejects, so
                // the result is the -1 error entry.
                strCondition = string.Format("select iUserId, sLoginName from mSec_Users where iUserId in ({0})", string.Join(",", lstIds));

                cmd = db.GetSqlStringCommand(strCondition);
                dr = db.ExecuteReader(cmd);
                while ((dr.Read()))
                {
                    idnPair = new IdNamePair();
                    // The direct casts need an int id and a non-null login name. A null name
                    // raises an invalid cast, which ends in the error entry.
                    idnPair.ID = (int)dr[0];
                    idnPair.Name = (string)dr[1];
                    lstUsernames.Add(idnPair);
                }
                dr.Close();
            }
            catch (Exception err)
            {
                lstUsernames.Clear();
                lstUsernames.Add(new IdNamePair() { ID = -1, Name = err.Message });
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open)
                {
                    cmd.Connection.Close();
                }
            }
            return lstUsernames.ToArray();
        }
        /// <summary>
        /// Looks up login names one id at a time with a separate query for each id.
        /// </summary>
        public IdNamePair[] GetUserIdNameData(int[] arrUserId, int iCompanyId)
        {
            List<IdNamePair> lstUsernames = new List<IdNamePair>();
            IdNamePair idnPair = null;

            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand cmd = null;
            string strCondition = string.Empty;
            try
            {
                // The output keeps the input order. Ids with no user are skipped, and a repeated
                // id gives a repeated entry.
                for (int i = 0; i < arrUserId.Length; i++)
                {
                    strCondition = string.Format("select iUserId, sLoginName from mSec_Users where iUserId = {0}",arrUserId[i]);
                    cmd = db.GetSqlStringCommand(strCondition);
                    IDataReader dr = db.ExecuteReader(cmd);
                    // Only the first row of each query is used.
                    if ((dr.Read()))
                    {
                        idnPair = new IdNamePair();
                        idnPair.ID = (int)dr[0];
                        idnPair.Name = (string)dr[1];
                        lstUsernames.Add(idnPair);
                    }
                    dr.Close();
                }
            }
            catch (Exception err)
            {
                lstUsernames.Clear();
                lstUsernames.Add(new IdNamePair() { ID = -1, Name = err.Message });
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open)
                {
                    cmd.Connection.Close();
                }
            }
            return lstUsernames.ToArray();
        }

        /// <summary>
        /// Updates the user's name, e-mail, e-mail password, phone, mobile, security question and
        /// answer, and photo. Returns the number of rows changed, or -1 after a rollback when
        /// anything fails.
        /// </summary>
        public int SavePersonalInfo(PersonalInformation objUpdatePersonalInfo, int iUserId, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            DbTransaction dbt = null;
            DbConnection con = null;
            try
            {
                con = db.CreateConnection();
                con.Open();
                dbt = con.BeginTransaction();
                DbCommand cmd = db.DbProviderFactory.CreateCommand();
                cmd.Connection = con;
                string strQuery;


                string strStatement = "";
                // A question that contains an apostrophe is changed before binding. For example,
                // "it's" becomes "it'''+'s", and that altered text is what @ques carries.
                if (objUpdatePersonalInfo.Question.Contains("'"))
                {
                    strStatement = objUpdatePersonalInfo.Question.Replace("'", "'''+'");
                }
                // Only the {7} placeholder appears in the text, so only iUserId is formatted into
                // it. The other arguments are not used here, and all the values go through the
                // parameters below. Users whose iUserType is 0 or less are not matched, so the
                // method returns 0 for them.
                strQuery = string.Format(@"Update mSec_Users set sUserName=@name,sEmail=@email,sEmailPwd = @emailpwd,sPhone=@phone,sMobile=@mobile,sSecurityQuestion=@ques,
                sSecurityAnswer=@ans,binImage=@image where iUserId={7} and iUserType > 0", objUpdatePersonalInfo.Fullname, objUpdatePersonalInfo.Email, objUpdatePersonalInfo.EmailPwd,
                 objUpdatePersonalInfo.Phone, objUpdatePersonalInfo.Mobile, strStatement == "" ? objUpdatePersonalInfo.Question : strStatement, objUpdatePersonalInfo.Answer, iUserId);

                db.AddInParameter(cmd, "@name", DbType.String, objUpdatePersonalInfo.Fullname);
                db.AddInParameter(cmd, "@email", DbType.String, objUpdatePersonalInfo.Email);
                // A null e-mail password, phone or mobile is stored as an empty string. Name,
                // e-mail and answer are bound exactly as given.
                db.AddInParameter(cmd, "@emailpwd", DbType.String, objUpdatePersonalInfo.EmailPwd ?? string.Empty);
                db.AddInParameter(cmd, "@phone", DbType.String, objUpdatePersonalInfo.Phone ?? string.Empty);
                db.AddInParameter(cmd, "@mobile", DbType.String, objUpdatePersonalInfo.Mobile ?? string.Empty);
                db.AddInParameter(cmd, "@ques", DbType.String, strStatement == "" ? objUpdatePersonalInfo.Question : strStatement);
                db.AddInParameter(cmd, "@ans", DbType.String, objUpdatePersonalInfo.Answer);
                db.AddInParameter(cmd, "@image", DbType.Binary, objUpdatePersonalInfo.Photo);

                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;
                // Commit runs only after the update returns. Any exception before that goes to the
                // rollback branch.
                int rowsAffected = db.ExecuteNonQuery(cmd);
                dbt.Commit();
                return rowsAffected;
            }
            catch
            {
                dbt.Rollback();
                if (con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
                // -1 marks failure. 0 means no row matched the user id and type condition.
                return -1;
            }
            finally
            {
                if (con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Loads the personal details of the user whose login name matches, ignoring case, since
        /// both sides are lower-cased.
        /// </summary>
        public PersonalInformation LoadDataForUsername(string strUsername, int iCompanyId)
        {
            PersonalInformation identity = new PersonalInformation();
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbTransaction dbt = null;
            DbConnection con = null;
            IDataReader dr = null;
            try
            {
                con = db.CreateConnection();
                con.Open();
                dbt = con.BeginTransaction();
                string strQuery;
                // ISNULL makes the e-mail password an empty string instead of DBNull. The other
                // columns are turned into text by ToString, so a null becomes an empty string as
                // well.
                strQuery = string.Format(@"select sUserName,sEmail,ISNULL(sEmailPwd,'')[sEmailPwd],sPhone,sMobile,sSecurityQuestion,sSecurityAnswer,binImage from mSec_Users where LOWER(sLoginName)=@login");

                DbCommand cmd = db.GetSqlStringCommand(strQuery);
                db.AddInParameter(cmd, "@login", DbType.String, strUsername.ToLower());
                dr = db.ExecuteReader(cmd);
                // The result of Read is not checked. An unknown login name makes the first column
                // access throw, which leads to the error branch.
                dr.Read();
                identity.Fullname = dr["sUserName"].ToString();
                identity.Email = dr["sEmail"].ToString();
                identity.EmailPwd = dr["sEmailPwd"].ToString();
                identity.Phone = dr["sPhone"].ToString();
                identity.Mobile = dr["sMobile"].ToString();
                identity.Question = dr["sSecurityQuestion"].ToString();
                identity.Answer = dr["sSecurityAnswer"].ToString();
                // Photo is set only when the column holds data, so a missing image leaves it at
                // its default.
                if (dr["binImage"] != DBNull.Value)
                { 
                    identity.Photo = (byte[])dr["binImage"]; 
                }
                dr.Close();
            }
            catch (Exception err)
            {
                dr.Close();
                dbt.Rollback();
                if (con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
                // Failure is marked by Answer being "!" with the error text placed in Fullname.
                // Callers must check Answer before they trust Fullname.
                identity.Answer = "!";
                identity.Fullname = err.Message;
            }
            finally
            {
                if (con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
            }
            return identity;
        }

        /// <summary>
        /// Returns the password policy that applies to the user. Through the ref arguments it also
        /// gives the current password and a list of earlier passwords to compare against. If there
        /// is no history yet, it writes the current password into the history table.
        /// </summary>
        public PasswordPolicyData GetInforForUser(int iUserId, ref string[] arrPrvPWD, ref string strOldPWD, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            DbTransaction dbt = null;
            DbConnection conn = null;
            IDataReader dr = null;
            DbCommand cmd = null;

            PasswordPolicyData pwdPolicyData = new PasswordPolicyData();
            ArrayList historyPWD = new ArrayList();
            ArrayList lstPrvPWD = new ArrayList();

            try
            {
                conn = db.CreateConnection();
                conn.Open();
                dbt = conn.BeginTransaction();
                string strQuery;
                // A user with no policy gets id 0 through ISNULL. If the user is not found,
                // strOldPWD keeps its incoming value and PolicyID stays at its default.
                strQuery = string.Format("select " + FDataLayer.SQL_ISNULL("iPwdPolicyId", "0") + "iPwdPolicyId,sPassword from mSec_Users where iUserId={0}", iUserId);
                cmd = db.GetSqlStringCommand(strQuery);
                dr = db.ExecuteReader(cmd);
                // The current password is placed first in both lists, so the returned
                // earlier-password list always starts with it when the user exists.
                if (dr.Read())
                {
                    strOldPWD = dr["sPassword"].ToString();
                    historyPWD.Add(strOldPWD);
                    lstPrvPWD.Add(strOldPWD);
                    pwdPolicyData.PolicyID = Convert.ToInt32(dr["iPwdPolicyId"]);
                }
                dr.Close();

                // If no policy row matches, such as for id 0 with no row, every policy field keeps
                // its default value.
                strQuery = string.Format("select iMinPwdLength,iNoPwdtoRemember,iNoofInvalidAttempts,bCantChangePwd,iPwdComplexity from mSec_PasswordPolicy where iPwdPolicyId={0}", pwdPolicyData.PolicyID);
                cmd = db.GetSqlStringCommand(strQuery);
                dr = db.ExecuteReader(cmd);
                if (dr.Read())
                {
                    pwdPolicyData.MinimumPwdLength = Convert.ToInt32(dr["iMinPwdLength"]);
                    pwdPolicyData.DoNotAllowPreviousPWD = Convert.ToInt32(dr["iNoPwdtoRemember"]);
                    pwdPolicyData.NoOfInvalidAttempts = Convert.ToInt32(dr["iNoofInvalidAttempts"]);
                    pwdPolicyData.PwdComplexity = Convert.ToInt32(dr["iPwdComplexity"]);
                    pwdPolicyData.CannotChangePwd = Convert.ToBoolean(dr["bCantChangePwd"]);
                }
                dr.Close();

                // History rows are appended newest first after the current password.
                strQuery = string.Format("select sLastPassword from tSec_PasswordHistory where iUserId = {0} order by iChangeDate desc", iUserId);
                cmd = db.GetSqlStringCommand(strQuery);
                dr = db.ExecuteReader(cmd);
                while (dr.Read())
                {
                    historyPWD.Add(dr["sLastPassword"].ToString());
                }
                // The loop reads historyPWD from its end back toward index 1, that is, from the
                // oldest history entry. With current C and history H1 (newest), H2, H3, and a
                // limit of 3, the list becomes C, H3, H2.
                for (int i = 1; i < historyPWD.Count; i++)
                {
                    lstPrvPWD.Add(historyPWD[historyPWD.Count - i]);
                    // The loop stops only when the count equals the limit exactly. Because the
                    // list already holds one entry, a limit of 0 or 1 never matches, so every
                    // history entry is taken.
                    if (lstPrvPWD.Count == pwdPolicyData.DoNotAllowPreviousPWD)
                        break;
                }

                // A count of 1 means no history rows were found. The current password is then
                // stored with today's date as an int, so later calls find it in the history.
                if (historyPWD.Count == 1)
                {
                    strQuery = string.Format("insert into tSec_PasswordHistory (iUserId, sLastPassword, iChangeDate) values({0}, @lastpwd, {1})", iUserId, Date.DateToInt(DateTime.Now));
                    cmd = db.GetSqlStringCommand(strQuery);
                    db.AddInParameter(cmd, "@lastpwd", DbType.String, strOldPWD ?? string.Empty);
                    db.ExecuteScalar(cmd);
                }
                // The ArrayList is copied into a string array for the ref argument. This
                // assignment is skipped when an earlier step fails.
                arrPrvPWD = (string[])lstPrvPWD.ToArray(typeof(string));

                dr.Close();
            }
            catch (Exception err)
            {
                dr.Close();
                dbt.Rollback();
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
                // Failure is marked by PolicyID -1 with the error text in PolicyName. By then
                // strOldPWD may already have been changed.
                pwdPolicyData.PolicyID = -1;
                pwdPolicyData.PolicyName = err.Message;
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            return pwdPolicyData;
        }

        /// <summary>
        /// Records menu use. It closes the previously open menu, then either opens a row for the
        /// new menu or stamps the close time on it. Returns the row count of the second statement,
        /// or -1 on error.
        /// </summary>
        public int SaveUsageLog(UsageLog objUsageLog, int iCompanyId)
        {
            DbCommand cmd = null;
            try
            {
                string strQuery = string.Empty;
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // The old menu's rows are closed with the current date and time, as ints from
                // Date.DateToInt and Time.TimeToInt. The log object's UserID is the value matched
                // against iSessionId.
                if (objUsageLog.OldMenuId > 0)
                {
                    strQuery = string.Format("update tSec_UserLogDetails set iCloseDate = {0}, iCloseTime = {1} where iSessionId = {2} and iMenuId = {3}",
                        Date.DateToInt(DateTime.Now), Time.TimeToInt(DateTime.Now), objUsageLog.UserID, objUsageLog.OldMenuId);

                    db.ExecuteNonQuery(CommandType.Text, strQuery);
                }

                // A close date and time of both 0 together with a menu id above 0 means a menu is
                // being opened. The new row stores 0/0 as its close stamp, which marks it as still
                // open.
                if (objUsageLog.CloseDate == 0 && objUsageLog.CloseTime == 0 && objUsageLog.MenuID > 0)
                {
                    strQuery = string.Format(@"insert into tSec_UserLogDetails (iSessionId, iMenuId, iOpenDate, iOpenTime, iCloseDate, iCloseTime) 
                            values ({0}, {1}, {2}, {3}, {4}, {5})", 
                            objUsageLog.UserID, objUsageLog.MenuID, Date.DateToInt(DateTime.Now), Time.TimeToInt(DateTime.Now), 0, 0);
                }
                else
                {
                    // Otherwise the given close date and time are written to every row of that
                    // session and menu, including rows that were closed before.
                    strQuery = string.Format("update tSec_UserLogDetails set iCloseDate = {0}, iCloseTime = {1} where iSessionId = {2} and iMenuId = {3}", 
                        objUsageLog.CloseDate, objUsageLog.CloseTime, objUsageLog.UserID, objUsageLog.MenuID);
                }

                cmd = db.GetSqlStringCommand(strQuery);
                // A menu id of 0 with no close values updates rows for menu 0, which normally
                // affects nothing and returns 0.
                return db.ExecuteNonQuery(cmd);
            }
            catch
            { return -1; }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open)
                {
                    cmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns usage data as a two-level list. A header row per user has ParentId 0 and ChildId
        /// set to the user id. Detail rows per opened menu have ParentId set to the user id and
        /// ChildId 0.
        /// </summary>
        public UsageLog[] GetUsageLogData(int iCompanyId, int iFromDate, int iToDate)
        {
            List<UsageLog> lstUsageLog = new List<UsageLog>();
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand cmd = null;
            try
            {
                string strQuery;
                // The date range filters only the detail part. A user who has any log row at all
                // gets a header even with no details in the range. Headers have open date 0, so
                // the overall ORDER BY puts them first, and within each date, times run from
                // latest to earliest.
                strQuery = string.Format(@"select distinct 0 ParentId, tSec.iUserId ChildId, sLoginName, '' sMenuName, 0 iOpenDate, 0 iOpenTime,
                        0 iCloseDate, 0 iCloseTime, tSec.sDomainName,tSec.sMachineIP from tSec_UserLogDetails tCore
                inner join tSec_UserLog tSec on tCore.iSessionId=tSec.iSessionId
                inner join mSec_Users mSec on mSec.iUserId=tSec.iUserId
                join mCore_Menu on  mCore_Menu.iMenuId = tCore.iMenuId
                union all
                select tSec.iUserId ParentId, 0 ChildId, sLoginName, sMenuName, iOpenDate, iOpenTime, iCloseDate, iCloseTime, 
						tSec.sDomainName,tSec.sMachineIP from tSec_UserLogDetails tCore
                inner join tSec_UserLog tSec on tCore.iSessionId=tSec.iSessionId
                inner join mSec_Users mSec on mSec.iUserId=tSec.iUserId
                join mCore_Menu on  mCore_Menu.iMenuId = tCore.iMenuId
                where iOpenDate >= {0} and iOpenDate <= {1}
                ORDER BY iOpenDate, iOpenTime Desc", iFromDate, iToDate);

                cmd = db.GetSqlStringCommand(strQuery);
                IDataReader reader = db.ExecuteReader(cmd);
                while (reader.Read())
                {
                    UsageLog logDetails = new UsageLog();
                    logDetails.ParentId = Convert.ToInt32(reader["ParentId"]);
                    logDetails.ChildID = Convert.ToInt32(reader["ChildId"]);
                    // UserID is copied from ParentId, so header rows get UserID 0. The selected
                    // domain name is not copied into the result.
                    logDetails.UserID = Convert.ToInt32(reader["ParentId"]);
                    logDetails.LoginName = Convert.ToString(reader["sLoginName"]);
                    logDetails.MenuName = Convert.ToString(reader["sMenuName"]);
                    logDetails.OpenDate = Convert.ToInt32(reader["iOpenDate"]);
                    logDetails.OpenTime = Convert.ToInt32(reader["iOpenTime"]);
                    logDetails.CloseDate = Convert.ToInt32(reader["iCloseDate"]);
                    logDetails.CloseTime = Convert.ToInt32(reader["iCloseTime"]);
                    logDetails.IPAddress = Convert.ToString(reader["sMachineIP"]);
                    lstUsageLog.Add(logDetails);
                }
                reader.Close();
            }
            catch (Exception err)
            {
                lstUsageLog.Clear();
                // An error returns a single entry marked with MenuID -1 and the message in
                // MenuName.
                lstUsageLog.Add(new UsageLog { MenuID = -1, MenuName = err.Message });
            }
            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed) { cmd.Connection.Close(); }
            }

            return lstUsageLog.ToArray();
        }

        /// <summary>
        /// Calls the stored procedure pSec_CreateMasterUser with the name, password and language.
        /// </summary>
        public bool CreateMasterUser(string strUsername, string strPassword, int iLanguage, int iCompanyId)
        {
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                DbCommand dbCmd = db.GetStoredProcCommand("pSec_CreateMasterUser");
                db.AddInParameter(dbCmd, "sUserName", DbType.String, strUsername);
                db.AddInParameter(dbCmd, "sPassword", DbType.String, strPassword);
                db.AddInParameter(dbCmd, "iLanguage", DbType.Int32, iLanguage);
                // A count of zero or more counts as success. ADO.NET reports -1 when the command
                // gives no row count, and this reads as false.
                if (db.ExecuteNonQuery(dbCmd) >= 0)
                    return true;
                return false;
            }
            catch (Exception err)
            {
                // Failures are written to CreateMasterUser.log and returned as false, with no
                // exception.
                FConvert.LogFile("CreateMasterUser.log",err.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the iLinkId of every user in the company database as an ID, with Name left
        /// unset.
        /// </summary>
        public IdNamePair[] LoadLinkId(int iCompId)
        {
            IdNamePair idName = null;
            List<IdNamePair> lstIdName = new List<IdNamePair>();
            IDataReader dr = null;
            string strQuery = string.Empty;
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                strQuery = string.Format(@"SELECT iLinkId FROM mSec_Users");
                DbCommand cmd = db.GetSqlStringCommand(strQuery);
                dr = db.ExecuteReader(cmd);
                while (dr.Read())
                {
                    idName = new IdNamePair();
                    // A null iLinkId cannot be converted and throws, which ends the loop in the
                    // error branch.
                    idName.ID = Convert.ToInt32(dr["iLinkId"]);
                    lstIdName.Add(idName);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                // Unlike the other readers, this one does not clear the list first, so the -1
                // entry comes after any ids already read.
                idName = new IdNamePair();
                idName.ID = -1;
                idName.Name = ex.Message;
                lstIdName.Add(idName);
            }
            return lstIdName.ToArray();
        }

        /// <summary>
        /// Packs a date into one int with the year above the month and the day. Month 12 adds 12
        /// &lt;&lt; 8 = 3072, and day 31 fits in the low byte, so larger dates always give larger
        /// ints.
        /// </summary>
        int ConvertDateToInt(DateTime dtDate)
        {
            // Bit 16-31 : year
            //     8-15  : month
            //     0-7   : day

            return (dtDate.Year << 16) | (dtDate.Month << 8) | dtDate.Day;
        }
        /// <summary>
        /// Hands the login details to SessionController.CreateSession and returns the string it
        /// gives back.
        /// </summary>
        string CreateSession(int iCompId, int iUserId, string strIPAddress, string strDomainName, string strMachineName, DateTime tsLoginTime)
        {
            return SessionController.CreateSession(iCompId, iUserId, strIPAddress, strDomainName,
                strMachineName, tsLoginTime);
        }

        /// <summary>
        /// Checks a login's domain and machine against the user's restrictions, using the caller's
        /// Database.
        /// </summary>
        LoginStatus CheckDomainAndComputersPermission(int iUserID, string strDomain, string strMachineName, Database db)
        {
            IDataReader dr = null;
            try
            {
                // Computers from all of the user's domain rows go into one list, so a machine
                // listed under any of the user's domains is accepted on every allowed domain.
                ArrayList alDomains = new ArrayList();
                ArrayList alComputers = new ArrayList();

                string strQuery = string.Format("select iDomainRestrictionId,sDomainName from mSec_UserDomains where iUserId={0}", iUserID);
                DbCommand cmd = db.GetSqlStringCommand(strQuery);
                dr = db.ExecuteReader(cmd);
                while (dr.Read())
                {
                    IDataReader drComp = null;
                    string strQry = string.Format("select sComputerName from mSec_UserComputers where iDomainResId={0}",
                                              Convert.ToInt32(dr["iDomainRestrictionId"]));
                    DbCommand compCmd = db.GetSqlStringCommand(strQry);
                    compCmd.CommandText = strQry;
                    drComp = db.ExecuteReader(compCmd);
                    while (drComp.Read())
                    {
                        // A second query runs per domain row while the domain reader is still
                        // open.
                        alComputers.Add(drComp["sComputerName"].ToString());
                    }
                    alDomains.Add(dr["sDomainName"].ToString());
                    drComp.Close();
                }
                dr.Close();
                // No domain rows means any domain is allowed. Otherwise the domain must match one
                // of them exactly, compared by string equality and so case-sensitive.
                if (alDomains.Contains(strDomain) || alDomains.Count == 0)
                {
                    // The same rule applies to machines. For example, with domain D1 and machine
                    // M1 on record, a login from D1 on M2 gives UnAuthorizeComp, and one from D2
                    // on M1 gives UnAuthorizeDomain.
                    if (alComputers.Contains(strMachineName) || alComputers.Count == 0)
                    {
                        return LoginStatus.Success;
                    }
                    else if (!alComputers.Contains(strMachineName) && alComputers.Count > 0)
                    {
                        return LoginStatus.UnAuthorizeComp;
                    }
                    else
                    {
                        return LoginStatus.Error;
                    }
                }
                else if (!alDomains.Contains(strDomain) && alDomains.Count > 0)
                {
                    return LoginStatus.UnAuthorizeDomain;
                }
                else
                {
                    return LoginStatus.Error;
                }


            }
            catch
            {
                return LoginStatus.Error;
            }
            finally
            {
                dr.Close();
            }
        }

        /// <summary>
        /// Stamps the current date and time as the logout on the login row of this user, domain,
        /// machine and login time. Returns true when at least one row changes.
        /// </summary>
        public bool UpdateUserLogTable(int iUserId, string strDomainName, FDateTime dLoginTime, string strMachineName,int iCompanyId)
        {
            DbCommand cmd = null;
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // The login time is rebuilt from hours, minutes and seconds into the same Time
                // value that the insert overload below stores.
                int iTime = new Focus.Common.DataStructs.Time(dLoginTime.Hour, dLoginTime.Minutes, dLoginTime.Seconds).Value;

                // Only the login time is matched, not the login date, so rows with the same user,
                // place and time on other days are stamped as well.
                string strQry = string.Format(@"update tSec_UserLog set iLogoutDate={0}, 
                iLogoutTime={1} where iUserId={2} and sDomainName=@domain and sMachineName=@machine and iLoginTime={3}", Date.DateToInt(DateTime.Now), Time.TimeToInt(DateTime.Now),
                                                iUserId, iTime);

                cmd = db.GetSqlStringCommand(strQry);
                db.AddInParameter(cmd, "@domain", DbType.String, strDomainName ?? string.Empty);
                db.AddInParameter(cmd, "@machine", DbType.String, strMachineName ?? string.Empty);
                // Null domain and machine are bound as empty strings, which matches how the insert
                // overload stores them.
                if (Convert.ToInt32(db.ExecuteNonQuery(cmd)) <= 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (cmd.Connection?.State == ConnectionState.Open)
                {
                    cmd.Connection.Close();
                }
            }
        }

        int UpdateUserLogTable(int iUserId, FDateTime dtCurrentDateTime, string strMachineName, Database db, string strDomain,string strIP = "",bool bFailed = false, LoginFrom bLoginFrom = LoginFrom.Browser)
        {
            string strQuery = string.Empty;
            DbCommand cmd = null;
            try
            {
                // The login date is always today's Gregorian date, while the time comes from
                // dtCurrentDateTime. A logout date and time of 0 mark the session as open until
                // the public overload above fills them.
                strQuery = string.Format(@"INSERT INTO tSec_UserLog(iUserId, iLoginDate, iLoginTime, iLogoutDate, iLogoutTime, sMachineIP, sMachineName, sDomainName, bFailed, iLoginFrom)
                                                VALUES ({0}, {1}, {2}, {3}, {4}, @ip, @machine, @domain, {5}, {6});SELECT @@IDENTITY", 
                                                iUserId, new Date().GetToday(CalendarType.Gregorian).Value, new Time(dtCurrentDateTime.Hour, 
                                                dtCurrentDateTime.Minutes, dtCurrentDateTime.Seconds).Value,0,0,bFailed ? 1 : 0,(byte)bLoginFrom);
                cmd = db.GetSqlStringCommand(strQuery);
                db.AddInParameter(cmd, "@ip", DbType.String, strIP ?? string.Empty);
                db.AddInParameter(cmd, "@machine", DbType.String, strMachineName ?? string.Empty);
                db.AddInParameter(cmd, "@domain", DbType.String, strDomain ?? string.Empty);
                // ExecuteScalar returns the identity value, which is converted to int.
                return Convert.ToInt32(db.ExecuteScalar(cmd));
            }
            catch (Exception err)
            {
                // The failed query and message are written to LoginError.log, and the message is
                // kept in m_strCatchError for the caller.
                FConvert.LogFile("LoginError.log", string.Format("Failed to generate UserLog with the query:\n{0}\nwith error: {1}", strQuery, err.Message));
                m_strCatchError = err.Message;
                return -1;
            }
        }

        /// <summary>
        /// Sets a user's status and lock-until value in mSec_Users through the caller's Database.
        /// </summary>
        bool UpdateLockingTimeandStatus(long iLockedTime, int iStatus, int iUserId, Database db, bool bReset)
        {
            DbCommand cmd = null;
            try
            {
                string strQuery = "";
                // When resetting, iLockedTime is ignored and the lock is cleared to 0.
                if (bReset)
                {
                    strQuery = string.Format("update mSec_Users set iStatus = {0}, iLockedTill = 0 where iUserId = {1}",
                                            iStatus,iUserId);
                }
                else
                {
                    strQuery = string.Format("update mSec_Users set iStatus = {0}, iLockedTill = {1} where iUserId = {2}",
                                            iStatus, iLockedTime, iUserId);
                }
                cmd = db.GetSqlStringCommand(strQuery);
                // False means no user matched, or the statement failed.
                if (db.ExecuteNonQuery(cmd) > 0)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
