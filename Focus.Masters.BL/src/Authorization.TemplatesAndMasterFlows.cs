/*
 * Loads SMS template definitions and authorization rules for a company from its database and turns
 * the rows into nested data objects. GetAllMasterAuthorization reads rule headers and then asks
 * GetAuthorizationDetailsById for each header's details. The detail loader that takes an id fills
 * one AuthorizationDetails and calls the filter-condition, user-selection and escalation loaders
 * in turn, and each user selection then loads its own limit conditions. The field m_db is shared
 * state: entry points create it from the company id only while it is null, so later calls that
 * fall back to m_db reuse whichever database was assigned first. Failures are caught and reported
 * through ref error arguments, and any rows read before the failure are still returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Common;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    public partial class Authorization
    {
        #region SMSTemplates
        /// <summary>
        /// Builds full SMS template objects for the given ids, each carrying the field names stored
        /// for it. It does not create m_db itself, so m_db must already be set. Example: TempIds
        /// {3, 7, 9} is joined to "3,7,9" and the query reads in (3,7,9); ids with no row are
        /// simply absent from the result. An empty list gives in (), the command throws, and the
        /// catch returns an empty array. Any exception stops reading and returns the templates
        /// built so far, and strErrorMsg is not set here.
        /// </summary>
        private Focus.Masters.DataStructs.SMSTemplates[] getTemplateDetails(int iCompanyId, List<int> TempIds, ref string strErrorMsg)
        {

            List<SMSTemplates> list = new List<SMSTemplates>();
            try
            {
                DbCommand cmd = null;
                cmd = m_db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                var ids = string.Join(",", TempIds);

                var strSql = string.Format(@"select iTemplateId,sTemplateName,sTemplateText,iType,iTemplateScreen from cCore_MasterCustomTemplate where iTemplateId in ({0})
                                                 ", ids);
                cmd = m_db.GetSqlStringCommand(strSql);
                // A CommandTimeout of 0 lets the command wait with no time limit.
                cmd.CommandTimeout = 0;
                IDataReader reader = m_db.ExecuteReader(cmd);
                while (reader.Read())
                {
                    // Convert.ToByte throws OverflowException for iType or iTemplateScreen values
                    // outside 0..255, which jumps to the catch and cuts the list short. BodyFields
                    // runs a separate query for each row while this reader is still open. A
                    // failure in that query only sets strErrorMsg and gives a shorter name array,
                    // so it does not stop this loop.
                    list.Add
                    (
                        new SMSTemplates
                        {
                            ID = Convert.ToInt32(reader["iTemplateId"]),
                            Name = Convert.ToString(reader["sTemplateName"]),
                            Body = Convert.ToString(reader["sTemplateText"]),
                            Type = Convert.ToByte(reader["iType"]),
                            ScreenID = Convert.ToByte(reader["iTemplateScreen"]),
                            BodyFields = GetSMSTemplateFields(Convert.ToInt32(reader["iTemplateId"]), iCompanyId, ref strErrorMsg),
                        });


                }
                reader.Close();
            }
            catch (Exception)
            {
                return list.ToArray();
            }
            return list.ToArray();
        }
        /// <summary>
        /// Returns the sFieldName values from cCore_TemplateFields for one template id, in whatever
        /// order the server returns them, because the query has no ORDER BY. m_db is created from
        /// iCompanyId only when it is null, so an already assigned database is used even if
        /// iCompanyId differs. On failure strErrorMsg gets only ex.Message, not the full exception
        /// text the other methods store, and the names read so far are returned.
        /// </summary>
        public string[] GetSMSTemplateFields(int iTemplateId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            
            DbCommand cmd = null;
            List<string> list = new List<string>();
            try
            {
                // The ReadUncommitted hint reads without waiting on locks held by other
                // transactions, so the results can include rows from writes that are not yet
                // committed.
                var strSql = string.Format("select sFieldName from dbo.cCore_TemplateFields  With (ReadUncommitted) where iTemplateId={0}", iTemplateId);
                
                cmd = m_db.GetSqlStringCommand(strSql);
                cmd.CommandTimeout = 0;
                using (IDataReader reader = m_db.ExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        list.Add(Convert.ToString(reader[0]));
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return list.ToArray();
            }
            finally
            {
                // Runs after both the success path and the catch, and closes the command's
                // connection if it is still open.
                if (cmd != null && cmd.Connection != null && cmd.Connection.State == ConnectionState.Open) cmd.Connection.Close();
            }
            return list.ToArray();
        }

        #endregion
        #region Authorization
        /// <summary>
        /// Returns every non-deleted authorization header of the given type, each with its details
        /// attached. On failure iErrorNo is set to -1 and strErrorMsg to ex.ToString(), which holds
        /// the message and the stack trace, and the headers built so far are returned. On success
        /// neither ref argument is touched by this method, so it keeps the value the caller passed
        /// in.
        /// </summary>
        public AuthorizationMasterTrans[] GetAllMasterAuthorization(int iAuthorizationType, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {

            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbConnection conn = null;
            AuthorizationMasterTrans objAuthorizationMaster;
            List<AuthorizationMasterTrans> objListAuthorizationMaster = new List<AuthorizationMasterTrans>();
            // Only type 2 reads a year-specific table. Example: for type 2, if GetYearId returns
            // 4, the query reads mCore_Authorization_4, while any other type reads
            // mCore_Authorization_0. The same iYear is passed on to the detail loader.
            int iYear = (iAuthorizationType == 2) ? FConvert.GetYearId(iCompanyId) : 0;
            string strSql = string.Empty;
            try
            {
                objAuthorizationMaster = new AuthorizationMasterTrans();
                // This connection is opened here and disposed in finally. The query itself is
                // issued through m_db.ExecuteReader, not through this connection object.
                conn = m_db.CreateConnection();
                conn.Open();

                // isnull(bMarkDeleted,0)=0 keeps rows whose flag is 0 or NULL.
                strSql = string.Format(@"SELECT iAuthorizationId,sAuthorizationName,iAuthorizationType
                            ,iDocumentId ,bActive
                            ,iKeepUnpostedInitialStatus,bKeepUnpostedInitialSuspendCreditLimit
                            ,iKeepUnpostedFinalStatus
                            ,iKeepUnpostedInitialRejection,iEffectiveDate  
                             FROM [mCore_Authorization_{1}] WHERE isnull(bMarkDeleted,0)=0 and iAuthorizationType = {0}", iAuthorizationType, iYear);
                IDataReader reader = m_db.ExecuteReader(System.Data.CommandType.Text, strSql);
                while (reader.Read())
                {
                    objAuthorizationMaster = new AuthorizationMasterTrans();
                    // Each value goes through ToString before it is converted. A bit column
                    // becomes "True" or "False", which Convert.ToBoolean parses.
                    objAuthorizationMaster.AuthorizationId = Convert.ToInt32(reader["iAuthorizationId"].ToString());
                    objAuthorizationMaster.AuthorizationName = reader["sAuthorizationName"].ToString();
                    objAuthorizationMaster.AuthorizationType = Convert.ToByte(reader["iAuthorizationType"].ToString());
                    objAuthorizationMaster.DocumentId = Convert.ToInt32(reader["iDocumentId"].ToString());
                    objAuthorizationMaster.Active = Convert.ToBoolean(reader["bActive"].ToString());
                    objAuthorizationMaster.KeepUnpostedInitialStatus = Convert.ToInt32(reader["iKeepUnpostedInitialStatus"].ToString());
                    objAuthorizationMaster.KeepUnpostedInitialSuspendCreditLimit = Convert.ToBoolean(reader["bKeepUnpostedInitialSuspendCreditLimit"].ToString());
                    objAuthorizationMaster.KeepUnpostedFinalStatus = Convert.ToInt32(reader["iKeepUnpostedFinalStatus"].ToString());
                    objAuthorizationMaster.KeepUnpostedInitialRejection = Convert.ToInt32(reader["iKeepUnpostedInitialRejection"].ToString());
                    objAuthorizationMaster.EffectiveDate = Convert.ToInt32(reader["iEffectiveDate"].ToString());

                    // Details are fetched by a separate call for each header while the header
                    // reader is open. That call receives the same ref error arguments.
                    objAuthorizationMaster.AuthorizationDetails = GetAuthorizationDetailsById(false, objAuthorizationMaster.AuthorizationId, objAuthorizationMaster.AuthorizationType, objAuthorizationMaster.DocumentId, 0, ref iErrorNo, ref strErrorMsg, iYear, false);
                    objListAuthorizationMaster.Add(objAuthorizationMaster);
                }
                reader.Close();
                reader.Dispose();
                // The return sits inside try, so the finally block still disposes the connection.
                return objListAuthorizationMaster.ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return objListAuthorizationMaster.ToArray();
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }
        }

        /// <summary>
        /// Lists the id and name of every row in cCore_MasterCustomTemplate, with no filter, so it
        /// covers the same table that getTemplateDetails expands by id. On failure iErrorNo is set
        /// to -1 and strErrorMsg to the full exception text, and the pairs read so far are
        /// returned.
        /// </summary>
        public IdNamePair[] GetSmsTemplate(ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            List<IdNamePair> objList = new List<IdNamePair>();
            IdNamePair obj;
            string strSql = string.Empty;
            DbConnection conn = null;
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                strSql = " select iTemplateId,sTemplateName from cCore_MasterCustomTemplate  ";
                conn = m_db.CreateConnection();
                conn.Open();

                IDataReader rowd = m_db.ExecuteReader(System.Data.CommandType.Text, strSql);
                while (rowd.Read())
                {
                    obj = new IdNamePair();
                    obj.ID = Convert.ToInt32(rowd["iTemplateId"]);
                    obj.Name = Convert.ToString(rowd["sTemplateName"]);
                    objList.Add(obj);
                }
                rowd.Close();
                rowd.Dispose();
                return objList.ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return objList.ToArray();
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }
        }

        /// <summary>
        /// Lists the layouts stored for one report id as id/name pairs. The table name is
        /// cCore_InvoiceLayout followed by FConvert.GetSuffix(iCompanyId), so the suffix returned
        /// for the company picks the table that is read. Errors set iErrorNo to -1 and strErrorMsg
        /// to the full exception text, and the pairs read so far are returned.
        /// </summary>
        public IdNamePair[] GetEmailTemplate(int ReportId, ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            List<IdNamePair> objList = new List<IdNamePair>();
            IdNamePair obj;
            string strSql = string.Empty;
            DbConnection conn = null;
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                strSql = string.Format("select iLayoutId,sLayout from cCore_InvoiceLayout{1} where iReportId={0}", ReportId, FConvert.GetSuffix(iCompanyId), 0);

                IDataReader rowd = m_db.ExecuteReader(System.Data.CommandType.Text, strSql);
                while (rowd.Read())
                {
                    obj = new IdNamePair();
                    obj.ID = Convert.ToInt32(rowd["iLayoutId"]);
                    obj.Name = Convert.ToString(rowd["sLayout"]);
                    objList.Add(obj);

                }
                rowd.Close();
                rowd.Dispose();
                return objList.ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return objList.ToArray();
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }
        }

        /// <summary>
        /// Creates m_db from the company id when it is null, then hands the work to the overload
        /// that takes an explicit database, which uses m_db as its objDB.
        /// </summary>
        public AuthorizationDetails GetAuthorizationDetailsById(int iAuthorizationDetaildId, int iCompanyId, ref string strErrorMsg, bool bAuthType)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            return GetAuthorizationDetailsById(iAuthorizationDetaildId, iCompanyId, ref strErrorMsg, bAuthType, m_db);
        }
       
        /// <summary>
        /// Loads one detail row by id into a single AuthorizationDetails. bAuthType picks the
        /// table: true reads mCore_AuthorizationDetails_0, and false reads the table suffixed with
        /// FConvert.GetYearId(iCompanyId). The loop writes every matching row into the same object,
        /// so if several rows match, the last one in the ORDER BY order (highest stage, then
        /// highest level) wins. With no matching row the caller gets a new object with default
        /// values. On failure strErrorMsg gets the full exception text and the partly filled object
        /// is returned.
        /// </summary>
        public AuthorizationDetails GetAuthorizationDetailsById(int iAuthorizationDetaildId, int iCompanyId, ref string strErrorMsg, bool bAuthType, Database objDB)
        {
            AuthorizationDetails ObjAuthDetails = new AuthorizationDetails();
            int iYear = (bAuthType) ? 0 : FConvert.GetYearId(iCompanyId);
            string strSql = string.Empty;
            try
            {
                // The isnull wrappers turn NULL into 0 or '' for those columns, so their
                // conversions below always receive a value.
                strSql = string.Format(@" SELECT [iAuthorizationDetailId],[iLevel],[iStage],[bNodeType],[bLineWiseAuthoriazation]
                            ,isnull(bCreditlimitexceeded,0)bCreditlimitexceeded,isnull(bBudgetexceeded,0)bBudgetexceeded
							,isnull(bNegativeStockcheck,0)bNegativeStockcheck,isnull(bNegativecashcheck,0)bNegativecashcheck,isnull(bConditionNotReq,0)bConditionNotReq     
                            ,[sDescription],[bDateRange],[iFromDate],[iToDatae],[bTimeRange],[iFromTime],[iToTime] 
                            ,[iAuthorizationMode],[iKeepUnPosted],[iStatus],[bSuspendCreditLimit],[bReceived],[bApproved],[bRejected],[bStopped] 
                            ,[iReceivedEmailTemplateId],[iReceivedSMSTemplateId],[iReceivedRecipientId],[iReceivedAlertMsg] 
                            ,[iApprovedEmailTemplateId],[iApprovedSMSTemplateId],[iApprovedRecipientId],[iApprovedAlertMsg] 
                            ,[iRejectedEmailTemplateId],[iRejectedSMSTemplateId],[iRejectedRecipientId],[iRejectedAlertMsg] 
                            ,[iStoppedEmailTemplateId],[iStoppedSMSTemplateId],[iStoppedRecipientId],[iStoppedAlertMsg] 
                            ,[iUserSelectionTypeId],[iUserSelectionFlag],[fPercentage],isnull(bMarkDeleted,0) bMarkDeleted ,
                             isnull(iUndoAutherizationonEdit,0) iUndoAutherizationonEdit,isnull(bCreditdaysexceeded,0)bCreditdaysexceeded,isnull(sFormula,'')sFormula
                            ,isnull(bAskRemarksonapproval,0)bAskRemarksonapproval
                            ,isnull(bAskremarksonRejection,0)bAskremarksonRejection
                            ,isnull(iUndoAutherization,0)iUndoAutherization,isnull(iStatusUpdate,0)iStatusUpdate,isnull(sReason,'')sReason
                            ,isnull(iReceivedEmailHeaderTemplateId,0)iReceivedEmailHeaderTemplateId
                            ,isnull(iApprovedEmailHeaderTemplateId,0)iApprovedEmailHeaderTemplateId                            
                            ,isnull(iRejectedEmailHeaderTemplateId,0)iRejectedEmailHeaderTemplateId
                            ,isnull(iStoppedEmailHeaderTemplateId,0)iStoppedEmailHeaderTemplateId
                            ,isnull(bApprovalRemarksMandatory,0) bApprovalRemarksMandatory
                            ,isnull(bRejectionRemarksMandatory,0) bRejectionRemarksMandatory    
                            FROM [dbo].[mCore_AuthorizationDetails_{1}] 
                            where iAuthorizationDetailId={0} ORDER BY iStage asc, iLevel asc, bNodeType DESC ", iAuthorizationDetaildId,iYear);
                IDataReader reader = objDB.ExecuteReader(System.Data.CommandType.Text, strSql);
                while (reader.Read())
                {

                    ObjAuthDetails.AuthorizationDetailId = Convert.ToInt32(reader["iAuthorizationDetailId"].ToString());
                    ObjAuthDetails.Level = Convert.ToInt32(reader["iLevel"].ToString());
                    ObjAuthDetails.Stage = Convert.ToInt32(reader["iStage"].ToString());
                    ObjAuthDetails.NodeType = Convert.ToBoolean(reader["bNodeType"].ToString());
                    ObjAuthDetails.Description = reader["sDescription"].ToString();
                    ObjAuthDetails.Formula = reader["sFormula"].ToString();
                    ObjAuthDetails.LineWiseAutorization = Convert.ToBoolean(reader["bLineWiseAuthoriazation"].ToString());
                    ObjAuthDetails.Creditlimitexceeded = Convert.ToBoolean(reader["bCreditlimitexceeded"].ToString());
                    ObjAuthDetails.CreditDaysexceeded = Convert.ToBoolean(reader["bCreditdaysexceeded"].ToString());
                    ObjAuthDetails.Budgetexceeded = Convert.ToBoolean(reader["bBudgetexceeded"].ToString());
                    ObjAuthDetails.NegativeStockcheck = Convert.ToBoolean(reader["bNegativeStockcheck"].ToString());
                    ObjAuthDetails.Negativecashcheck = Convert.ToBoolean(reader["bNegativecashcheck"].ToString());
                    ObjAuthDetails.DateRange = Convert.ToBoolean(reader["bDateRange"].ToString());
                    ObjAuthDetails.FromDate = Convert.ToInt32(reader["iFromDate"].ToString());
                    ObjAuthDetails.ToDate = Convert.ToInt32(reader["iToDatae"].ToString());
                    ObjAuthDetails.TimeRange = Convert.ToBoolean(reader["bTimeRange"].ToString());
                    ObjAuthDetails.FromTime = Convert.ToInt32(reader["iFromTime"].ToString());
                    ObjAuthDetails.ToTime = Convert.ToInt32(reader["iToTime"].ToString());
                    ObjAuthDetails.Status = Convert.ToInt32(reader["iStatus"].ToString());
                    ObjAuthDetails.SuspendCreditLimit = Convert.ToBoolean(reader["bSuspendCreditLimit"].ToString());
                    ObjAuthDetails.AuthorizationMode = Convert.ToInt32(reader["iAuthorizationMode"].ToString());
                    ObjAuthDetails.KeepUnposted = Convert.ToInt32(reader["iKeepUnPosted"].ToString());
                    ObjAuthDetails.Received = Convert.ToBoolean(reader["bReceived"].ToString());
                    ObjAuthDetails.Approved = Convert.ToBoolean(reader["bApproved"].ToString());
                    ObjAuthDetails.Rejected = Convert.ToBoolean(reader["bRejected"].ToString());
                    ObjAuthDetails.Stopped = Convert.ToBoolean(reader["bStopped"].ToString());
                    ObjAuthDetails.ReceivedEmailTemplateId = Convert.ToInt32(reader["iReceivedEmailTemplateId"].ToString());
                    ObjAuthDetails.ReceivedSmsTemplateId = Convert.ToInt32(reader["iReceivedSMSTemplateId"].ToString());
                    ObjAuthDetails.ReceivedRecipientId = Convert.ToInt32(reader["iReceivedRecipientId"].ToString());
                    ObjAuthDetails.ReceivedAlertTemplateId = Convert.ToInt32(reader["iReceivedAlertMsg"]);
                    ObjAuthDetails.ApprovedEmailTemplateId = Convert.ToInt32(reader["iApprovedEmailTemplateId"].ToString());
                    ObjAuthDetails.ApprovedSmsTemplateId = Convert.ToInt32(reader["iApprovedSMSTemplateId"].ToString());
                    ObjAuthDetails.ApprovedRecipientId = Convert.ToInt32(reader["iApprovedRecipientId"].ToString());
                    ObjAuthDetails.ApprovedAlertMsg = Convert.ToInt32(reader["iApprovedAlertMsg"]);
                    ObjAuthDetails.RejectedEmailTemplateId = Convert.ToInt32(reader["iRejectedEmailTemplateId"].ToString());
                    ObjAuthDetails.RejectedSmsTemplateId = Convert.ToInt32(reader["iRejectedSMSTemplateId"].ToString());
                    ObjAuthDetails.RejectedRecipientId = Convert.ToInt32(reader["iRejectedRecipientId"].ToString());
                    ObjAuthDetails.RejectedAlertMsg = Convert.ToInt32(reader["iRejectedAlertMsg"]);
                    ObjAuthDetails.StoppedEmailTemplateId = Convert.ToInt32(reader["iStoppedEmailTemplateId"].ToString());
                    ObjAuthDetails.StoppedSmsTemplateId = Convert.ToInt32(reader["iStoppedSMSTemplateId"].ToString());
                    ObjAuthDetails.StoppedRecipientId = Convert.ToInt32(reader["iStoppedRecipientId"].ToString());
                    ObjAuthDetails.StoppedAlertMsg = Convert.ToInt32(reader["iStoppedAlertMsg"]);
                    ObjAuthDetails.UserSelectionType = Convert.ToInt32(reader["iUserSelectionTypeId"].ToString());
                    ObjAuthDetails.UserSelectionFlag = Convert.ToInt32(reader["iUserSelectionFlag"].ToString());
                    ObjAuthDetails.Percentage = Convert.ToDecimal(reader["fPercentage"].ToString());
                    ObjAuthDetails.MarkDeleted = Convert.ToBoolean(reader["bMarkDeleted"]);
                    ObjAuthDetails.UndoAutherizationOnEditing = Convert.ToByte(reader["iUndoAutherizationonEdit"]);
                    ObjAuthDetails.ConditionNotReq = Convert.ToBoolean(reader["bConditionNotReq"]);
                    ObjAuthDetails.AskRemarksonapproval = Convert.ToBoolean(reader["bAskRemarksonapproval"].ToString());
                    ObjAuthDetails.AskremarksonRejection = Convert.ToBoolean(reader["bAskremarksonRejection"].ToString());
                    // Filter conditions, user selections and escalations are loaded inside the row
                    // loop with the same objDB and iYear. They therefore read the same
                    // year-suffixed tables as this detail row. Each child loader writes its errors
                    // into the same strErrorMsg.
                    ObjAuthDetails.FilterCondition = GetAuthorizationFilterCondion(bAuthType, ObjAuthDetails.AuthorizationDetailId, ref strErrorMsg, iYear, objDB);
                    ObjAuthDetails.UndoAutherization = Convert.ToInt32(reader["iUndoAutherization"]);
                    ObjAuthDetails.StatusUpdate = Convert.ToInt32(reader["iStatusUpdate"]);
                    ObjAuthDetails.Reason = Convert.ToString(reader["sReason"]);
                    // Each user selection runs one more query for its limit conditions, so one
                    // detail row costs several round trips to the database.
                    ObjAuthDetails.ListAuthorizationUserSelection =  GetAuthorizationUserSelectionById(ObjAuthDetails.AuthorizationDetailId, ref strErrorMsg, iYear, objDB);
                    ObjAuthDetails.ListAuthorizationEscalation = GetAuthorizationEscalationById(false, ObjAuthDetails.AuthorizationDetailId, ref strErrorMsg, iYear, objDB);                    
                    ObjAuthDetails.ReceivedEmailHeaderTemplateId = Convert.ToInt32(reader["iReceivedEmailHeaderTemplateId"].ToString());
                    ObjAuthDetails.ApprovedEmailHeaderTemplateId = Convert.ToInt32(reader["iApprovedEmailHeaderTemplateId"].ToString());
                    ObjAuthDetails.RejectedEmailHeaderTemplateId = Convert.ToInt32(reader["iRejectedEmailHeaderTemplateId"].ToString());
                    ObjAuthDetails.StoppedEmailHeaderTemplateId = Convert.ToInt32(reader["iStoppedEmailHeaderTemplateId"].ToString());
                    ObjAuthDetails.ApprovalRemarksMandatory = Convert.ToBoolean(reader["bApprovalRemarksMandatory"].ToString());
                    ObjAuthDetails.RejectionRemarksMandatory = Convert.ToBoolean(reader["bRejectionRemarksMandatory"].ToString());
                   
                }
                reader.Close();
                reader.Dispose();
                return ObjAuthDetails;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();

                return ObjAuthDetails;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Returns the active user selections for one detail id, each with its limit conditions.
        /// The join to the details table supplies iUserSelectionFlag, and that flag decides which
        /// property receives the shared iUserOrRoleOrDesignationId column. The SQL leaves out rows
        /// marked deleted and rows whose id is NULL or not above 0. On failure strErrorMsg gets the
        /// full exception text and the selections built so far are returned.
        /// </summary>
        private List<AuthorizationUserSelection> GetAuthorizationUserSelectionById(int iAuthorizationDetailId, ref string strErrorMsg, int iYear, Database objDb = null)
        {
            List<AuthorizationUserSelection> list = new List<AuthorizationUserSelection>();
            AuthorizationUserSelection obj;
            string strSql = string.Empty;
            Database objDB = null;
            // Uses the database passed in when there is one; otherwise it falls back to the shared
            // m_db.
            if (objDb != null)
            {
                objDB = objDb;
            }
            else
            {
                objDB = m_db;
            }
            try
            {
                // Example: detail id 12 with iYear 0 reads mCore_AuthorizationUserSelection_0
                // joined to mCore_AuthorizationDetails_0 on that id.
                strSql = string.Format(@"SELECT AUS.iAuthorizationDetailId,iAuthorizationUserSelectionId,iUserOrRoleOrDesignationId ,dLimitValue,iLimitOn
									  ,iFrequencyId,isnull(AUS.bMarkDeleted, 0) bMarkDeleted,AD.iUserSelectionFlag
                                 FROM dbo.mCore_AuthorizationUserSelection_{1} AUS  WITH (READUNCOMMITTED) 
                                     join mCore_AuthorizationDetails_{1} AD  WITH (READUNCOMMITTED)  on AD.iAuthorizationDetailId = AUS.iAuthorizationDetailId
                                where AUS.iAuthorizationDetailId = {0} and ISNULL(AUS.bMarkDeleted, 0) = 0 and isnull(iUserOrRoleOrDesignationId,0)>0", iAuthorizationDetailId, iYear);
                IDataReader reader = objDB.ExecuteReader(System.Data.CommandType.Text, strSql);
                while (reader.Read())
                {
                    obj = new AuthorizationUserSelection();
                    obj.AuthorizationDetailId = Convert.ToInt32(reader["iAuthorizationDetailId"]);
                    obj.AuthorizationUserSelectionId = Convert.ToInt32(reader["iAuthorizationUserSelectionId"]);
                    obj.UserSelectionFlagId = Convert.ToInt32(reader["iUserSelectionFlag"].ToString());
                    // Flag 0 fills UserId, 1 fills RoleId and 2 fills DesignationId. Example: flag
                    // 1 with id 8 sets RoleId to 8 and leaves UserId and DesignationId at their
                    // defaults. Any other flag value fills none of the three.
                    if (obj.UserSelectionFlagId == 0)
                        obj.UserId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                    else if (obj.UserSelectionFlagId == 1)
                        obj.RoleId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                    else if (obj.UserSelectionFlagId == 2)
                        obj.DesignationId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                    // Limit conditions are fetched before the remaining columns are read. A
                    // failure inside that call only sets strErrorMsg and gives fewer conditions;
                    // it does not stop this loop.
                    obj.LimitCondition = GetAuthUserFilterCondion(obj.AuthorizationUserSelectionId, ref strErrorMsg, iYear, objDB).ToArray();
                    obj.LimitValue = Convert.ToDecimal(reader["dLimitValue"]);
                    obj.LimitOn = Convert.ToByte(reader["iLimitOn"]);
                    obj.FrequencyId = Convert.ToByte(reader["iFrequencyId"]);
                    // Every row here passed ISNULL(AUS.bMarkDeleted, 0) = 0 in the WHERE clause,
                    // so this value reads false.
                    obj.MarkDeleted = Convert.ToBoolean(reader["bMarkDeleted"]);
                    list.Add(obj);
                }
                reader.Close();
                reader.Dispose();
                return list;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return list;
            }
        }

        /// <summary>
        /// Returns the advanced filter rows stored for one user selection, using objDb when given
        /// and m_db otherwise. The inner join repeats the check that iUserOrRoleOrDesignationId is
        /// above 0, so a selection without such an id yields no conditions. The query has no ORDER
        /// BY, so the conditions come back in server order. On failure strErrorMsg gets the full
        /// exception text and the conditions read so far are returned.
        /// </summary>
        private AdvanceFilterQuery[] GetAuthUserFilterCondion(int iAuthorizationUserSelectionId, ref string strErrorMsg, int iYear, Database objDb = null)
        {
            List<AdvanceFilterQuery> list = new List<AdvanceFilterQuery>();
            AdvanceFilterQuery obj;
            string strSql = string.Empty;
            Database objDB = null;
            if (objDb != null)
            {
                objDB = objDb;
            }
            else
            {
                objDB = m_db;
            }
            try
            {
                // Both table names carry the iYear suffix. Example: iYear 3 joins
                // mCore_AuthorizationUserFilterCondition_3 to mCore_AuthorizationUserSelection_3.
                strSql = strSql = string.Format(@" SELECT mCore_AuthorizationUserFilterCondition_{1}.iConjunction,mCore_AuthorizationUserFilterCondition_{1}.iFieldId, 
                            '' as sCaption,mCore_AuthorizationUserFilterCondition_{1}.iOperatorId, 
                            mCore_AuthorizationUserFilterCondition_{1}.iCompareWith, mCore_AuthorizationUserFilterCondition_{1}.sValue  
                            FROM mCore_AuthorizationUserFilterCondition_{1}  With (ReadUncommitted) 
                            INNER JOIN mCore_AuthorizationUserSelection_{1}  With (ReadUncommitted) 
                            ON mCore_AuthorizationUserSelection_{1}.iAuthorizationUserSelectionId = mCore_AuthorizationUserFilterCondition_{1}.iAuthorizationUserSelectionId 
                            WHERE  mCore_AuthorizationUserSelection_{1}.iAuthorizationUserSelectionId ={0} and isnull(iUserOrRoleOrDesignationId,0)>0", iAuthorizationUserSelectionId, iYear);
                IDataReader reader = objDB.ExecuteReader(System.Data.CommandType.Text, strSql);
                while (reader.Read())
                {
                    obj = new AdvanceFilterQuery();
                    obj.Conjunction = Convert.ToInt32(reader["iConjunction"]);
                    obj.FieldId = Convert.ToInt32(reader["iFieldId"]);
                    // The query selects the constant '' as sCaption, so Name is an empty string on
                    // every row.
                    obj.Name = reader["sCaption"].ToString();
                    obj.Operator = Convert.ToInt32(reader["iOperatorId"]);
                    obj.CompareWith = Convert.ToInt32(reader["iCompareWith"]);
                    obj.CompareValue = reader["sValue"].ToString();
                    list.Add(obj);
                }
                reader.Close();
                reader.Dispose();
                return list.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return list.ToArray();
            }
        }
        #endregion
    }
}
