/*
 * Runs the escalation and alert steps of master-record authorization against the company database
 * with hand-built SQL. GetEsclationForPosting loads a node's pending escalation rules for the
 * newly created master and fills user-group rules through GetUserRoleIds. SetEsclationScheduler
 * turns a rule into a recurrence schedule. UpdateEsclation, named as a string in scheduled tasks,
 * checks that the record is still pending and then changes authorization users, moves the record
 * to other users, or sends alerts, depending on the rule's selection type. RegisterEscellation
 * reads level details through GetExcellationInfo and saves a scheduled task for them. Most methods
 * share the lazily created m_db field; strMasterName, m_objCalType, objMasterCustomization and
 * m_iNewlyCreatedMasterId are other instance fields read here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.Constants;
using Focus.Masters.BL;
using System.Web;
using Focus.Common;

namespace Focus.Masters.BL
{
    public partial class Authorization
    {
        /// <summary>
        /// Sets every alert-detail row for this record to status 2, inside the caller's
        /// transaction. The screen filter takes iMasterTypeId and the record filter takes
        /// iMasterId, which is why the format placeholders appear in reverse order. m_db must
        /// already be set, because this method does not create it. Errors are not thrown: only
        /// strError is filled, so the caller has to check it.
        /// </summary>
        private void UpdateAlertStatusForAuthorization(int iMasterId, int iMasterTypeId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string query = string.Empty;
                DbCommand cmd = null;
                query = string.Format(@" update mCore_AlertDetails set iStatus=2 
                            from mCore_Alert with (readuncommitted)
                            join mCore_AlertDetails with (readuncommitted) on mCore_AlertDetails.iAlertId=mCore_Alert.iAlertId
                            where iScreenId={1} and iRecordId={0} and iStatus<>2
                             ", iMasterId, iMasterTypeId);

                cmd = m_db.GetSqlStringCommand(query);
                cmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(cmd, Trans);
            }
            catch(Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Returns true only when this user has no status-2 alert detail for the screen and record.
        /// For example, a count of 3 gives 0, and Convert.ToBoolean turns that into false. On any
        /// exception it returns false and fills strError, so a false result alone does not show
        /// whether the check ran.
        /// </summary>
        public bool IsAlertAuthorized(int iCompanyId,int iMasterTypeId, int iMasterId, int iUserid, ref string strError)
        {
            try
            {
                string query = string.Empty;
                DbCommand cmd = null;
                // Creates the company database object on first use; -1 is passed through to
                // DatabaseWrapper unchanged.
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
                }
                query = string.Format(@"Select case when count(*)>0 then 0 else 1 end
                                            from mCore_Alert 
                                            join mCore_AlertDetails on mCore_AlertDetails.iAlertId=mCore_Alert.iAlertId
                                            where iScreenId={0} and iRecordId={1} and iStatus=2 and iUserId={2}", iMasterTypeId, iMasterId, iUserid);

                cmd = m_db.GetSqlStringCommand(query);
                cmd.CommandTimeout = 0;
                return Convert.ToBoolean(m_db.ExecuteScalar(cmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Upserts the credit-limit suspension flag in the "&lt;master name&gt;_Props" table,
        /// inside the caller's transaction. strMasterName must already hold the master's table
        /// prefix, otherwise the table name is incomplete. true is written as 1 and false as 0.
        /// Failures only set strError.
        /// </summary>
        private void SuspendCreditLimit(int iMasterId, bool bSuspendCreditLimit, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string query = string.Empty;
                DbCommand cmd = null;
                // The existence check decides between update and insert, so at most one Props row
                // per iMasterId is created by this method.
                query = string.Format(@"if exists(select * from {1}_Props  with (ReadUncommitted)  where iMasterId={0})
                                begin
									update {1}_Props set bSuspendCreditLimit={2} where iMasterId={0}
                                end
                                else
                                begin
									insert into {1}_Props (iMasterId, bSuspendCreditLimit) values({0},{2})
                                end ", iMasterId, strMasterName,bSuspendCreditLimit?1:0);

                cmd = m_db.GetSqlStringCommand(query);
                cmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(cmd, Trans);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }
        
        //Escalation
        private bool IsEscalationExists(int iCompanyId, int MasterTypeId, int MasterId, int AuthNodeId, ref string strErrorMsg)
        {
            // The same lazy initialisation as the other methods, so this method can run before
            // anything else has set m_db.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            }

            string query = "";
            // Returns true when at least one non-deleted escalation rule exists for the node and
            // its master authorization row is still pending (iStatus 0) and active. The query
            // filters on AuthNodeId and MasterId. Exceptions are not caught here, so they reach the
            // caller.
            query = string.Format(@"select case count(*) when 0 then 0 else 1 end from mCore_AuthorizationEscalation_0 E
                         join mCore_AuthorizationDetails_0 D on D.iAuthorizationDetailId = E.iAuthorizationDetailId
                         join tCore_MasterAuth M with (readuncommitted) on M.iAuthNodeId = D.iAuthorizationDetailId
                         where D.iAuthorizationDetailId = {0} and ISNULL(E.bMarkDeleted, 0)= 0 and M.iStatus = 0 and M.bInActive=0 and M.iMasterId={1}",AuthNodeId,MasterId);
            // The CASE expression yields 0 or 1, which Convert.ToBoolean maps to false or true.
            return Convert.ToBoolean(m_db.ExecuteScalar(m_db.GetSqlStringCommand(query)));
             
        }

        /// <summary>
        /// Lists the live escalation rules for an authorization node whose master authorization row
        /// is pending and active. The master filter uses the field m_iNewlyCreatedMasterId, not a
        /// parameter, so that field must be set before the call. MasterTypeId is not used in the
        /// query.
        /// </summary>
        private List<AuthorizationEscalation> GetEsclationForPosting(int iCompanyId, int MasterTypeId, int AuthNodeId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            }
            List<AuthorizationEscalation> lstathesc = new List<AuthorizationEscalation>();
            AuthorizationEscalation objEsc = null;
            // Although D and M are left-joined, the WHERE conditions on M's columns drop rows with
            // no match, so only rules that have a pending, active master row for that master id
            // are returned.
            string query = string.Format(@"select E.iAuthorizationDetailId, E.iAuthorizationEscalationId,E.iEscalationLevelNo,E.tEscalationTime,E.iEscalationTimeLimitType,E.iEscalationSelectionType,E.iOrganizationTypeId,E.iSendAlertToUser from mCore_AuthorizationEscalation_0 E
                            left join mCore_AuthorizationDetails_0 D on D.iAuthorizationDetailId = E.iAuthorizationDetailId
                            left join tCore_MasterAuth M with(readuncommitted) on M.iAuthNodeId = D.iAuthorizationDetailId
                            where E.iAuthorizationDetailId = {0} and ISNULL(E.bMarkDeleted, 0)= 0 and M.iStatus = 0 and M.iMasterId={1} and M.bInActive=0 
                           --and ISNULL(M.iEsclationId,0)<>ISNULL(E.iAuthorizationEscalationId,0)",AuthNodeId,m_iNewlyCreatedMasterId);

            DbCommand cmd = m_db.GetSqlStringCommand(query);
            IDataReader result = m_db.ExecuteReader(cmd);
            while (result.Read())
            {
                objEsc = new AuthorizationEscalation();
                objEsc.AuthorizationDetailId = Convert.ToInt32(result["iAuthorizationDetailId"]);
                objEsc.AuthorizationEscalationId=Convert.ToInt32(result["iAuthorizationEscalationId"]);
                objEsc.EscalationLevelNo=Convert.ToInt32(result["iEscalationLevelNo"]);
                objEsc.EscalationTime = Convert.ToInt32(result["tEscalationTime"]);
                objEsc.EscalationTimeLimitType = Convert.ToInt32(result["iEscalationTimeLimitType"]);
                // The stored selection-type number is cast straight to EsclationType, so the
                // numbers in the table must match the enum's values.
                objEsc.EscalationSelectionType = (EsclationType)Convert.ToInt32(result["iEscalationSelectionType"]);
                objEsc.OrganizationTypeId = Convert.ToInt32(result["iOrganizationTypeId"]);
                objEsc.SendAlertToUser = Convert.ToInt32(result["iSendAlertToUser"]);       
                // Only user-group rules get their user or role list; every other rule keeps
                // AuthorizationEscalationDetails as it was after construction.
                if (objEsc.EscalationSelectionType == EsclationType.UserGroupSelection)
                {
                    objEsc.AuthorizationEscalationDetails = GetUserRoleIds(objEsc.AuthorizationEscalationId);
                }
                lstathesc.Add(objEsc);
            }
            // The reader is closed only after all rows have been read.
            result.Close();
            return lstathesc;
        }

        /// <summary>
        /// Builds a task that would call UpdateEsclation and a recurrence schedule derived from the
        /// rule's time-limit type, and returns the schedule.
        /// </summary>
        private TaskSchedule SetEsclationScheduler(int iCompanyId,int MasterId, int MasterTypeId, int AuthNodeId, AuthorizationEscalation objAuthorizationEscalationdata)
        {    
            int AuthId = 0;
            string strError = string.Empty;
            AuthorizationEscalation objAuthEscData = objAuthorizationEscalationdata;
            long lngDateNow = new FDateTime().NowLong(m_objCalType);
            // The order of these parameters must match the signature of UpdateEsclation (company,
            // node, master type, master, rule), because the task passes them by position.
            object[] parameters = new object[5]; // array for passing params to method to call
            parameters[0] = iCompanyId;
            parameters[1] = AuthNodeId;
            parameters[2] = MasterTypeId;
            parameters[3] = MasterId;
            parameters[4] = objAuthEscData;
            Task esclationTask = new Task();
            esclationTask.Type = AddressType.None;
            esclationTask.AssemblyName = "Focus.Masters.BL.dll";
            esclationTask.Id = 0;
            esclationTask.CompanyId = iCompanyId;
            esclationTask.Module = (int)Modules.MasterServices;
            // The target is found by the string "Authorization.UpdateEsclation", so renaming
            // UpdateEsclation would break this task without any compile error.
            esclationTask.Method = "Authorization.UpdateEsclation"; //Namespace.class.method
            esclationTask.Params = parameters;
            esclationTask.LastFired = new FDateTime().NowFDateTime(m_objCalType);
            esclationTask.ReccurenceCount = 0;

            TaskSchedule objTimeSchedule = new TaskSchedule();
            objTimeSchedule.TaskScheduleId = 0;
            objTimeSchedule.TaskScheduleName = "";
            // Time-limit type 0 to 4 maps to hourly, daily, weekly, monthly and yearly. For
            // example, 2 gives Weekly. Any other value, such as 7, falls back to Hourly.
            switch(objAuthEscData.EscalationTimeLimitType)
            {
                case 0:
                    objTimeSchedule.RecurrenceType = RecurrenceType.Hourly;
                    break;
                case 1:
                    objTimeSchedule.RecurrenceType = RecurrenceType.Daily;
                    break;
                case 2:
                    objTimeSchedule.RecurrenceType = RecurrenceType.Weekly;
                    break;
                case 3:
                    objTimeSchedule.RecurrenceType = RecurrenceType.Monthly;
                    break;
                case 4:
                    objTimeSchedule.RecurrenceType = RecurrenceType.Yearly;
                    break;
                default :
                    objTimeSchedule.RecurrenceType = RecurrenceType.Hourly;
                    break;
            }
            objTimeSchedule.Frequency = (byte)Frequency.SPECIFICTIME;// passing default value
            objTimeSchedule.RecurrenceFromDate = lngDateNow;
            objTimeSchedule.RecurrenceEndType = (byte)RecurrenceEndType.NoEndDate;

            Time tim = new Time(objAuthEscData.EscalationTime);
            objTimeSchedule.RecurrenceEndValue = 1;

            Scheduler objScheduler = new Scheduler();
            // The next fire time is computed from the current local time in the MultiFocus
            // calendar, using the schedule above and 0 as the last argument.
            long lngNextFire = objScheduler.GetTimeDuration(new FDateTime(DateTime.Now, CalendarType.MultiFocus), objTimeSchedule, 0);
            esclationTask.NextFire = new FDateTime(lngNextFire, CalendarType.MultiFocus);
            esclationTask.RecurrenceType = objTimeSchedule;
            return objTimeSchedule;
        }

        public void AuthEscalation(int iCompanyId, int MasterTypeId, int MasterId, int AuthNodeId, int AuthLevel, int EsclationLevel, AuthorizationEscalation objAuthorizationEscalation, ref int ErrorNo, ref string strError)
        {
            string query = string.Format(@"select E.iEscalationSelectionType from mCore_AuthorizationEscalation_0 E
                            join mCore_AuthorizationDetails_0 D on D.iAuthorizationDetailId = E.iAuthorizationDetailId
                            join tCore_MasterAuth M with(readuncommitted) on M.iAuthNodeId = D.iAuthorizationDetailId
                            where E.iAuthorizationDetailId = {0} and ISNULL(E.bMarkDeleted, 0)= 0 and M.iStatus = 0 and iEscalationLevelNo = {1} and M.bInActive=0", AuthNodeId, EsclationLevel);
            EsclationType EscalationSelectionType = EsclationType.AuthorizationLevelSelection;
            if (EscalationSelectionType == EsclationType.AuthorizationLevelSelection || EscalationSelectionType == EsclationType.OrganizationLevelSelection)
            {
                UpdateEsclation(iCompanyId, AuthNodeId, MasterTypeId, MasterId, objAuthorizationEscalation);
            }
            if (EscalationSelectionType == EsclationType.UserGroupSelection)
            {
                query = string.Format(@"select F.iUserOrRoleID, from mCore_AuthorizationEscalation_0 E
                            join mCore_AuthorizationEscalationDetails_0 F on F.iAuthorizationEscalationId=E.iAuthorizationEscalationId
                            join mCore_AuthorizationDetails_0 D on D.iAuthorizationDetailId = E.iAuthorizationDetailId
                            join tCore_MasterAuth M with(readuncommitted) on M.iAuthNodeId = D.iAuthorizationDetailId
                            where E.iAuthorizationDetailId = {0} and ISNULL(E.bMarkDeleted, 0)= 0 and M.iStatus = 0 and M.bInActive=0 and iEscalationLevelNo = {1}", AuthNodeId, EsclationLevel);
                           
            }
           
        }

        /// <summary>
        /// Entry point that the scheduled escalation task calls by name. It acts only while the
        /// record's authorization is still pending. Selection types 0 and 1 change the status for
        /// every user picked on the node. Type 2 sets the existing authorization users to status 1,
        /// then adds the rule's users and alerts them. Type 3 only sends an alert. Every step is
        /// logged to UpdateEsclation.txt.
        /// </summary>
        public void UpdateEsclation(int iCompanyId,int AuthNodeId,int MasterTypeId,int MasterId,AuthorizationEscalation objAuthorizationEscalation)
        {
            FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "starts"));
            // This local variable hides the field of the same name, so each call gets its own
            // database object from iCompanyId and does not depend on the instance's connection
            // state.
            Database m_db=null;
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            }
            try
            {

                int result = 0;
                string strError = string.Empty;
                // The year id is used as the suffix of the user-selection table queried below.
                int MasterYearId = FConvert.GetYearId(iCompanyId);
                string query = string.Empty;
                query = string.Format(@"select U.iStatus from tCore_MasterAuthUsers U with (readuncommitted)
                            join tCore_MasterAuth A with (readuncommitted) on A.iAuthId = U.iAuthId
                            where A.iAuthNodeId = {0} and A.iMasterId={1} and A.bInActive=0", AuthNodeId,MasterId);
                FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "Query-1-->" + query));
                // ExecuteScalar returns the first row's status. When no row matches it returns
                // null, and Convert.ToInt16 turns null into 0.
                int status = Convert.ToInt16(m_db.ExecuteScalar(m_db.GetSqlStringCommand(query)));
                // An escalation that fires after the record has already left the pending state
                // changes nothing.
                if (status != (int)EntityWorkflowStates.Pending)
                    return;



                // Resolves the master name once and stores it in the shared field, where
                // SuspendCreditLimit also reads it.
                if (strMasterName == string.Empty)
                {
                    MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
                    strMasterName = objMasterCommon.GetMasterNameByMasterTypeId(MasterTypeId, iCompanyId, ref strError);
                }
                int iStatus = -1;
                
                int EsclationSelectionType=(int)objAuthorizationEscalation.EscalationSelectionType; 
                if (EsclationSelectionType == 0 || EsclationSelectionType == 1)
                {
                    FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "Esclation type block-->"));
                    // Selection type 0 applies status 1 and type 1 applies status 2; later
                    // escalation steps compare only these numbers, not the enum names.
                    iStatus = EsclationSelectionType == 0 ? 1 : 2;
                    //get all the userids for an esccalation
                    query = string.Format("select iUserOrRoleOrDesignationId from mCore_AuthorizationUserSelection_{0} with (readuncommitted) where iAuthorizationDetailId={1}", MasterYearId, AuthNodeId);
                    FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "Query-2-->" + query));
                    List<int> lstUserids = new List<int>();
                    IDataReader reader = m_db.ExecuteReader(m_db.GetSqlStringCommand(query));
                    while (reader.Read())
                    {
                        lstUserids.Add(Convert.ToInt32(reader["iUserOrRoleOrDesignationId"]));
                    }
                    reader.Close();
                    // Each selected id is handled with its own call for this one master, with
                    // "From Esclation" as the reason. An error is only logged, and the loop goes
                    // on to the next id.
                    for (int i = 0; i < lstUserids.Count; i++)
                    {
                        SetAuthorizationStatus(MasterTypeId, new int[] { MasterId }, iStatus, lstUserids[i], iCompanyId, ref result, ref strError, false, "From Esclation");
                        FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "after setauthstatus--->" + strError));
                    }
                }
                if (EsclationSelectionType == 2)
                {
                    // The type-2 move runs on its own connection and transaction, so the status
                    // update and the inserted users are committed together.
                    DbConnection cn = m_db.CreateConnection();
                    cn.Open();
                    DbTransaction tran = cn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    iStatus = 1;
                    // Every user row of the active authorization for this node and master gets
                    // status 1 and the reason 'From esclation' before the new users are added.
                    query = string.Format(@"update U set U.iStatus={0},sReason='From esclation' from  tCore_MasterAuthUsers U  
                                 join tCore_MasterAuth A on A.iAuthId=U.iAuthId
                                 where A.iAuthNodeId={1} and A.iMasterId={2} and A.bInActive=0", iStatus, AuthNodeId, MasterId);
                    FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "move to  a user Query -1-->" + query));
                    m_db.ExecuteNonQuery(m_db.GetSqlStringCommand(query),tran);
                    //update authorization list table
                    for (int i = 0; i < objAuthorizationEscalation.AuthorizationEscalationDetails.Count; i++)
                    {
                        // The INSERT has no column list, so the selected values must match the
                        // column order of tCore_MasterAuthUsers. One row is added for each active
                        // authorization row of this node and master.
                        query = string.Format(@"insert into tCore_MasterAuthUsers
                                     select iAuthId,0,{0},0,0,0,null from tCore_MasterAuth with (readuncommitted)  where iAuthNodeId={1} and iMasterId={2} and bInActive=0", objAuthorizationEscalation.AuthorizationEscalationDetails[i].UserOrRoleId,AuthNodeId,MasterId);
                        FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "insert user Query -1-->" + query));
                        m_db.ExecuteNonQuery(m_db.GetSqlStringCommand(query),tran);

                        // The template for the "received" alert is read from the node's
                        // authorization details; 0 or a missing row means no alert is sent.
                        query = string.Format("select iReceivedAlertMsg from mCore_AuthorizationDetails_0 where iAuthorizationDetailId={0}", AuthNodeId);
                        int  alertTemplateId = Convert.ToInt32(m_db.ExecuteScalar(m_db.GetSqlStringCommand(query)));
                        // send alert
                        if (alertTemplateId > 0)
                        {
                            HeaderGroup[] hdGrp = objMasterCustomization.GetTemplateFields(alertTemplateId, MasterTypeId, MasterId, 1, iCompanyId, ref strError);
                            string message = objMasterCustomization.GetTemplateMessage(alertTemplateId, hdGrp, 1, iCompanyId, ref strError);
                            List<IdNamePair> AlertUserlist = new List<IdNamePair>();
                            AlertUserlist.Add(new IdNamePair(objAuthorizationEscalation.AuthorizationEscalationDetails[i].UserOrRoleId, ""));
                            // The alert goes out only when the template produced a non-empty
                            // message; a null message also skips it.
                            if (AlertUserlist != null && message?.Length > 0)
                            {
                                FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "before sending alert to the User --Message ->" + message));
                                SendEsclationAlert(message, AlertUserlist, 0, AlertPurpose.message, MasterTypeId, MasterId, iCompanyId);
                                FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "after sending alert to the user for MOve to the user block"));
                            }
                        }
                    }
                    // The commit happens only after all inserts and alerts; an exception before
                    // this point goes to the catch block without reaching the commit.
                    tran.Commit();
                    cn.Close();
                }
                if (EsclationSelectionType == 3)
                {
                    // A type-3 rule changes no authorization state; it only sends an alert when
                    // SendAlertToUser is positive.
                    if (objAuthorizationEscalation.SendAlertToUser > 0)
                    {
                        HeaderGroup[] hdGrp = objMasterCustomization.GetTemplateFields(objAuthorizationEscalation.SendAlertToUser, MasterTypeId, MasterId, 1, iCompanyId, ref strError);
                        FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "After getting template fields -1-->"));
                        string message = objMasterCustomization.GetTemplateMessage(objAuthorizationEscalation.SendAlertToUser, hdGrp, 1, iCompanyId, ref strError);
                        FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "After getting template message -1-->"+strError));
                        List<IdNamePair> AlertUserlist = new List<IdNamePair>();
                        AlertUserlist.Add(new IdNamePair(objAuthorizationEscalation.SendAlertToUser, ""));
                        if (AlertUserlist != null)
                        {
                            FConvert.LogFile("UpdateEsclation.txt", string.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", "alert sending block-->" + message));
                            if (message.Length > 0)
                            {
                                SendEsclationAlert(message, AlertUserlist, 0, AlertPurpose.message, MasterTypeId, MasterId, iCompanyId);
                            }
                        }
                    }
                }               
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller of UpdateEsclation gets no
                // error back.
                if (m_Trans != null)
                    m_Trans.Rollback();
                FConvert.LogFile("UpdateEsclation.txt", String.Format("UpdateEsclation -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "UpdateEsclation", ex.Message));
             }
            finally
            {
                
            }
        }
        /// <summary>
        /// Saves one alert for the master record, with one detail line for each user in lstUserIds.
        /// The screen id is the master type id and the record id is the master id. Failures are
        /// written to a log file named SendEsclationAlert and are not rethrown.
        /// </summary>
        private void SendEsclationAlert(string strMessage, List<IdNamePair> lstUserIds, int iUserSelectionFlag, AlertPurpose eAlertPurpose, int MasterTypeId, int MasterId, int CompanyId)
        {
            try
            {
                FConvert.LogFile("SendEsclationAlert", String.Format("SendEsclationAlert -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "SendEsclationAlert", "SendAlerts  block-->new master id " + MasterId + "masterttypid " + MasterTypeId + "companyid" + CompanyId));
                // One detail entry per recipient. For example, two users give an array of two,
                // each with the current time from m_objCalType and the same record id.
                AlertDetailsStruct[] objAlertDetailStruct = new AlertDetailsStruct[lstUserIds.Count];
                for (int count = 0; count < lstUserIds.Count; count++)
                {
                    objAlertDetailStruct[count] = new AlertDetailsStruct();
                    objAlertDetailStruct[count].UserId = lstUserIds[count].ID;
                    objAlertDetailStruct[count].DateTime = new FDateTime().NowLong(m_objCalType);
                    objAlertDetailStruct[count].iUserSelectionFlag = iUserSelectionFlag;//New alert not based on hierarchy
                    objAlertDetailStruct[count].RecordId = MasterId;
                }
                Alert objAlert = new Alert();
                AlertStruct objAlertStruct = new AlertStruct();
                objAlertStruct.Message = strMessage;
                objAlertStruct.ModuleId = (int)Modules.Masters;
                objAlertStruct.ScreenId = MasterTypeId; //Master Type id
                objAlertStruct.AlertPurpose = eAlertPurpose;
                objAlertStruct.Params = MasterId;
                int result = 0;
                objAlertStruct.AlertDetails = objAlertDetailStruct;
                string strError = string.Empty;
                objAlert.SaveAlert(objAlertStruct, ref result, ref strError,CompanyId);
                
            }
            catch (Exception ex)
            {
                FConvert.LogFile("SendEsclationAlert", String.Format("SendEsclationAlert -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "SendEsclationAlert", "SendAlerts  block-->exception"+ex.Message));
            }
        }
        /// <summary>
        /// Reads the user or role ids attached to one escalation rule. It uses m_db as it is, so
        /// m_db must already be created, as GetEsclationForPosting does before calling it.
        /// </summary>
        private List<AuthorizationEscalationDetails> GetUserRoleIds(int esclationid)
        {
            List<AuthorizationEscalationDetails> esclationuserroleids = new List<AuthorizationEscalationDetails>();
            string query = string.Format(@"select  iAuthorizationEscalationId,iUserOrRoleID from mCore_AuthorizationEscalationDetails_0 where iAuthorizationEscalationId={0}", esclationid);
            DbCommand cmd = m_db.GetSqlStringCommand(query);
            IDataReader result = m_db.ExecuteReader(cmd);
            while (result.Read())
            {
                AuthorizationEscalationDetails objEscdata=new AuthorizationEscalationDetails();
                objEscdata.AuthorizationEscalationId=Convert.ToInt32(result["iAuthorizationEscalationId"]);
                objEscdata.UserOrRoleId = Convert.ToInt32(result["iUserOrRoleID"]);
                esclationuserroleids.Add(objEscdata);
            }
            result.Close();
            return esclationuserroleids;
        }
        /// <summary>
        /// Saves a schedule that calls "Authorization.CheckEscellation" with the escalation details
        /// and m_iCompanyId, running from now until now plus the escalation time. For example, a
        /// time giving 1 hour, 30 minutes and 0 seconds sets the end 90 minutes after now.
        /// </summary>
        private void RegisterEscellation(int iAuthorizationDetailId, int iEscalationLevelNo, int iMasterTypeId, int iMasterId)
        {
            long DateTime1 = new FDateTime().NowLong(m_objCalType);
            AuthorizationEscellationDetails objEsclationDetails = new AuthorizationEscellationDetails();
            objEsclationDetails = GetExcellationInfo(iAuthorizationDetailId, iEscalationLevelNo, iMasterTypeId, iMasterId);

            // CheckEscellation receives these two values by position: the details object first,
            // then the company id.
            object[] parameters = new object[2]; // array for passing params to method to call
            parameters[0] = objEsclationDetails;
            parameters[1] = m_iCompanyId;

            Task taskEscellation = new Task();
            taskEscellation.Id = 1;
            taskEscellation.Module = (int)Modules.MasterServices;
            taskEscellation.AssemblyName = "Focus.Masters.BL.dll";
            taskEscellation.Method = "Authorization.CheckEscellation"; //Namespace.class.method
            taskEscellation.Params = parameters;

            TaskSchedule objTimeSchedule = new TaskSchedule();
            objTimeSchedule.TaskScheduleId = 0;
            objTimeSchedule.TaskScheduleName = "MasterEscellation";
            objTimeSchedule.RecurrenceFromDate = DateTime1;

            Time tim = new Time(objEsclationDetails.iEscalationTime);
            objTimeSchedule.RecurrenceEndValue = new FDateTime().NowFDateTime(m_objCalType).Add(tim.Hours, AddDateTime.Hours).Add(tim.Minutes, AddDateTime.Minutes).Add(tim.Seconds, AddDateTime.Seconds).NowLong(m_objCalType);
            // EndBy makes the end value above a date limit, so the schedule stops once that point
            // in time has passed.
            objTimeSchedule.RecurrenceEndType = (byte)RecurrenceEndType.EndBy;
            taskEscellation.RecurrenceType = objTimeSchedule;
            Focus.Common.BL.Scheduler objScheduler = new Focus.Common.BL.Scheduler();
            objScheduler.SaveSchedule(taskEscellation);
        }

        /// <summary>
        /// Loads the details of one escalation level for a master's active authorization node.
        /// iEscalationLevelCount comes from the MaxEsc subquery and holds the highest level defined
        /// for the node. For example, levels 1, 2 and 3 give 3, so a caller can tell whether this
        /// is the last level. With no rows it returns an object with default values; on any
        /// exception it returns null.
        /// </summary>
        public AuthorizationEscellationDetails GetExcellationInfo(int iAuthorizationDetailId, int iEscalationLevelNo, int iMasterTypeId, int iMasterId)
        {
            try
            {
                AuthorizationEscellationDetails objEsclationDetails = new AuthorizationEscellationDetails();
                string query = string.Empty;
                // Placeholder {4} is filled with 0, so the query always reads the tables with
                // suffix 0.
                query = string.Format(@"Select tCore_MasterAuth.iAuthId, tCore_MasterAuth.iAuthNodeId, tCore_MasterAuth.iMasterTypeId, tCore_MasterAuth.iMasterId ,
                mCore_AuthorizationDetails_{4}.iUserSelectionFlag, mCore_AuthorizationEscalation_{4}.iAuthorizationEscalationId, mCore_AuthorizationDetails_{4}.iUserSelectionTypeId,mCore_AuthorizationDetails_{4}.fPercentage,
                mCore_AuthorizationEscalation_{4}.iEscalationLevelNo, mCore_AuthorizationEscalation_{4}.iEscalationSelectionType,iEscalationLevelCount, mCore_AuthorizationEscalation_{4}.tEscalationTime
                from tCore_MasterAuth  WITH (READUNCOMMITTED) 
                inner join mCore_AuthorizationDetails_{4}   WITH (READUNCOMMITTED) on tCore_MasterAuth.iAuthNodeId=mCore_AuthorizationDetails_{4}.iAuthorizationDetailId
                inner join mCore_AuthorizationEscalation_{4}   WITH (READUNCOMMITTED) on tCore_MasterAuth.iAuthNodeId=mCore_AuthorizationEscalation_{4}.iAuthorizationDetailId
                inner join (Select iAuthorizationDetailId, max(iEscalationLevelNo) iEscalationLevelCount from mCore_AuthorizationEscalation_{4}  WITH (READUNCOMMITTED)  group by iAuthorizationDetailId)MaxEsc on tCore_MasterAuth.iAuthNodeId=MaxEsc.iAuthorizationDetailId
                where iAuthNodeId={0} and mCore_AuthorizationEscalation_{4}.iEscalationLevelNo={1} and iMasterTypeId={2} and iMasterId={3} and tCore_MasterAuth.bInActive=0 ", iAuthorizationDetailId, iEscalationLevelNo, iMasterTypeId, iMasterId,0);
                IDataReader authList = null;
                if (m_db == null)
                {
                    // This method uses the field m_iCompanyId rather than a parameter to open the
                    // database.
                    m_db = DatabaseWrapper.GetDatabase(m_iCompanyId, -1);
                }
                DbCommand cmd = null;
                cmd = null;
                cmd = m_db.GetSqlStringCommand(query);
                cmd.CommandTimeout = 0;
                authList = m_db.ExecuteReader(cmd);
                // If several rows match, each one overwrites the same object, so the values from
                // the last row are returned.
                while (authList.Read())
                {
                    // Each value goes through ToString before conversion, so a NULL column becomes
                    // an empty string, the conversion throws, and the method returns null.
                    objEsclationDetails.iAuthId = Convert.ToInt32(authList["iAuthId"].ToString());
                    objEsclationDetails.iAuthNodeId = Convert.ToInt32(authList["iAuthNodeId"].ToString());
                    objEsclationDetails.iMasterTypeId = Convert.ToInt32(authList["iMasterTypeId"].ToString());
                    objEsclationDetails.iMasterId = Convert.ToInt32(authList["iMasterId"].ToString());
                    objEsclationDetails.iUserSelectionFlag = Convert.ToInt32(authList["iUserSelectionFlag"].ToString());
                    objEsclationDetails.iAuthorizationEscalationId = Convert.ToInt32(authList["iAuthorizationEscalationId"].ToString());
                    objEsclationDetails.iUserSelectionTypeId = Convert.ToInt32(authList["iUserSelectionTypeId"].ToString());
                    objEsclationDetails.fPercentage = Convert.ToDecimal(authList["fPercentage"].ToString());
                    objEsclationDetails.iEscalationLevelNo = Convert.ToInt16(authList["iEscalationLevelNo"].ToString());
                    objEsclationDetails.iEscalationSelectionType = (EsclationType)Convert.ToInt16(authList["iEscalationSelectionType"].ToString());
                    objEsclationDetails.iEscalationLevelCount = Convert.ToInt16(authList["iEscalationLevelCount"].ToString());
                    objEsclationDetails.iEscalationTime = Convert.ToInt32(authList["tEscalationTime"].ToString());
                }
                authList.Close();
                return objEsclationDetails;
            }

            catch (Exception)
            {

                return null;
            }
        }

    }
}
