/*
 * Persists and checks authorization workflow data in SQL Server tables whose names end in a year
 * suffix, such as mCore_AuthorizationDetails_{year}. The save and update methods build SQL text
 * with string.Format and run it on the shared m_db within the m_Trans transaction, so every write
 * in one save either lands together or is left to the caller to roll back.
 * SaveAuthorizationFlowDetails writes each level row first and then chains its level flag,
 * conditions, user selections and escalations. The validation and lookup methods read counts with
 * ExecuteScalar and turn failures into false or an error string rather than throwing.
 */
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Focus.Masters.BL
{
    public partial class Authorization
    {
        /// <summary>
        /// For each existing authorization level, rewrites the notification template, alert,
        /// recipient and flag columns, then inserts or updates each of its user selections, and for
        /// Customer or Vendor authorizations appends an audit row. Levels with
        /// AuthorizationDetailId 0 are skipped entirely, along with their selections. Returns true
        /// after the last statement, or false on any exception with no message kept.
        /// </summary>
        private bool UpdateTemplateandUserDetails(AuthorizationMasterTrans objAuthorization,int iYear)
        {
            try
            {
                string strSqlInsert = string.Empty;
                DbCommand cmd = null;
                // One command object is reused for every statement in this method, which is why
                // its parameter collection is cleared around each selection statement.
                cmd = m_db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;


                if (objAuthorization.AuthorizationDetails != null)
                {
                    // A null or empty detail array writes nothing, but the audit step below still
                    // runs.
                    if (objAuthorization.AuthorizationDetails.Length > 0)
                    {


                        for (int i = 0; i < objAuthorization.AuthorizationDetails.Length; i++)
                        {
                            if (objAuthorization.AuthorizationDetails[i].AuthorizationDetailId > 0)
                            {
                                // Placeholders are not in column order: {17} is the detail id used
                                // in WHERE, {18} to {21} are the four status flags written as 1 or
                                // 0, and {22} to {25} are the recipient ids and the selection
                                // flag. Adding a column means keeping the argument list aligned
                                // with these indexes.
                                strSqlInsert = string.Format(@"UPDATE mCore_AuthorizationDetails_{0}  
                                                        SET  iReceivedEmailTemplateId = {1}, iReceivedSMSTemplateId = {2}, iReceivedAlertMsg = {3},
                                                        iApprovedEmailTemplateId = {4}, iApprovedSMSTemplateId = {5}, iApprovedAlertMsg = {6},
                                                        iRejectedEmailTemplateId = {7}, iRejectedSMSTemplateId = {8}, iRejectedAlertMsg = {9},
                                                        iStoppedEmailTemplateId = {10}, iStoppedSMSTemplateId = {11}, iStoppedAlertMsg = {12},
                                                        iReceivedEmailHeaderTemplateId={13},iApprovedEmailHeaderTemplateId={14}, iRejectedEmailHeaderTemplateId={15},
                                                        iStoppedEmailHeaderTemplateId={16}, bReceived = {18}, bApproved = {19}, bRejected = {20}, bStopped = {21},iApprovedRecipientId={22},
                                                        iRejectedRecipientId={23},iStoppedRecipientId={24},iUserSelectionFlag={25}
                                                        WHERE  iAuthorizationDetailId = {17}", iYear, objAuthorization.AuthorizationDetails[i].ReceivedEmailTemplateId, objAuthorization.AuthorizationDetails[i].ReceivedSmsTemplateId, objAuthorization.AuthorizationDetails[i].ReceivedAlertTemplateId, objAuthorization.AuthorizationDetails[i].ApprovedEmailTemplateId,
                                                                                                        objAuthorization.AuthorizationDetails[i].ApprovedSmsTemplateId, objAuthorization.AuthorizationDetails[i].ApprovedAlertMsg, objAuthorization.AuthorizationDetails[i].RejectedEmailTemplateId,
                                                                                                                objAuthorization.AuthorizationDetails[i].RejectedSmsTemplateId,
                                                                                                                objAuthorization.AuthorizationDetails[i].RejectedAlertMsg,
                                                                                                                objAuthorization.AuthorizationDetails[i].StoppedEmailTemplateId,
                                                                                                                objAuthorization.AuthorizationDetails[i].StoppedSmsTemplateId,
                                                                                                                objAuthorization.AuthorizationDetails[i].StoppedAlertMsg, objAuthorization.AuthorizationDetails[i].ReceivedEmailHeaderTemplateId, objAuthorization.AuthorizationDetails[i].ApprovedEmailHeaderTemplateId, objAuthorization.AuthorizationDetails[i].RejectedEmailHeaderTemplateId, objAuthorization.AuthorizationDetails[i].StoppedEmailHeaderTemplateId,
                                                                                                                objAuthorization.AuthorizationDetails[i].AuthorizationDetailId,
                                                                                                                objAuthorization.AuthorizationDetails[i].Received ? 1 : 0, objAuthorization.AuthorizationDetails[i].Approved ? 1 : 0, objAuthorization.AuthorizationDetails[i].Rejected ? 1 : 0, objAuthorization.AuthorizationDetails[i].Stopped ? 1 : 0, objAuthorization.AuthorizationDetails[i].ApprovedRecipientId, objAuthorization.AuthorizationDetails[i].RejectedRecipientId,
                                                                                                                objAuthorization.AuthorizationDetails[i].StoppedRecipientId, objAuthorization.AuthorizationDetails[i].UserSelectionFlag);

                                cmd.CommandText = strSqlInsert.ToString();
                                // Runs inside m_Trans, so the change is only final when the caller
                                // commits.
                                m_db.ExecuteNonQuery(cmd, m_Trans);

                                List<AuthorizationUserSelection> objUserSelectionLst = new List<AuthorizationUserSelection>();
                                // The selection list comes straight from the level object; a null
                                // list throws on Count below, which the catch turns into a false
                                // result.
                                objUserSelectionLst = objAuthorization.AuthorizationDetails[i].ListAuthorizationUserSelection;

                                for (int j = 0; j < objUserSelectionLst.Count; j++)
                                {
                                    // The limit value is sent as the @LimitValue string parameter,
                                    // not spliced into the text; the limitval argument at index
                                    // {2} of the format calls is not referenced by either
                                    // statement.
                                    string limitval = Convert.ToString(objUserSelectionLst[j].LimitValue);
                                    limitval = limitval.Trim();

                                    if (objUserSelectionLst[j].AuthorizationUserSelectionId == 0)
                                    {
                                        // Chooses which id is stored in iUserOrRoleOrDesignationId
                                        // from UserSelectionFlagId: 0 takes UserId, 1 takes
                                        // RoleId, any other value takes DesignationId. For
                                        // example, flag 1 with RoleId 7 stores 7.
                                        int id = objUserSelectionLst[j].UserSelectionFlagId == 0 ? objUserSelectionLst[j].UserId : objUserSelectionLst[j].UserSelectionFlagId == 1 ? objUserSelectionLst[j].RoleId : objUserSelectionLst[j].DesignationId;
                                        // A selection id of 0 marks a new row. The trailing
                                        // identity SELECT returns a row, but ExecuteNonQuery does
                                        // not read it, so the object keeps id 0 after the insert.
                                        strSqlInsert = string.Format(@"  INSERT INTO mCore_AuthorizationUserSelection_{5}     
                                                                    ([iAuthorizationDetailId],[iUserOrRoleOrDesignationId] ,dLimitValue,iLimitOn ,[iFrequencyId])      
                                                                     VALUES      
                                                                     ({0} ,{1} ,@LimitValue, {3},{4}) ;  Select isnull(@@Identity,0) MasterId ; ", objAuthorization.AuthorizationDetails[i].AuthorizationDetailId, id,
                                                                                                                                           limitval, objUserSelectionLst[j].LimitOn, objUserSelectionLst[j].FrequencyId,iYear);

                                        cmd.CommandText = strSqlInsert.ToString();
                                        // Clearing before adding keeps @LimitValue from being
                                        // declared twice on the reused command.
                                        cmd.Parameters.Clear();
                                        m_db.AddInParameter(cmd, "@LimitValue", DbType.String, limitval);
                                        m_db.ExecuteNonQuery(cmd, m_Trans);
                                        // Clearing again after execution leaves the next level's
                                        // UPDATE, which has no parameters, with an empty
                                        // collection.
                                        cmd.Parameters.Clear();
                                    }

                                    else
                                    {
                                        int id = objUserSelectionLst[j].UserSelectionFlagId == 0 ? objUserSelectionLst[j].UserId : objUserSelectionLst[j].UserSelectionFlagId == 1 ? objUserSelectionLst[j].RoleId : objUserSelectionLst[j].DesignationId;
                                        // In this statement {6} is the year suffix and {5} is the
                                        // selection row id in WHERE; the row may also be moved to
                                        // the current level through iAuthorizationDetailId.
                                        strSqlInsert = string.Format(@"  UPDATE mCore_AuthorizationUserSelection_{6}     
                                                                                    SET iAuthorizationDetailId = {0}      
                                                                                    ,iUserOrRoleOrDesignationId = {1}     
                                                                                    ,dLimitValue = @LimitValue ,
                                                                                    iLimitOn = {3}, iFrequencyId = {4}
                                                                                    WHERE iAuthorizationUserSelectionId = {5}",
                                                                                         objAuthorization.AuthorizationDetails[i].AuthorizationDetailId, id,
                                                                                         limitval, objUserSelectionLst[j].LimitOn, objUserSelectionLst[j].FrequencyId,
                                                                                         objUserSelectionLst[j].AuthorizationUserSelectionId, iYear);

                                        cmd.CommandText = strSqlInsert.ToString();
                                        cmd.Parameters.Clear();
                                        m_db.AddInParameter(cmd, "@LimitValue", DbType.String, limitval);
                                        m_db.ExecuteNonQuery(cmd, m_Trans);
                                        cmd.Parameters.Clear();
                                    }
                                }
                            }
                        }
                    }
                }
                // Only Customer and Vendor authorization types get an audit entry here, recorded
                // with type 1.
                if (objAuthorization.AuthorizationType == (byte)Authorizationtype.Customer || objAuthorization.AuthorizationType == (byte)Authorizationtype.Vendor)
                {
                    string strError = string.Empty;
                    // iYear is passed as the iCompanyId argument, so the audit table suffix is
                    // whatever FConvert.GetYearId returns for it; any audit error text is
                    // discarded and does not change the true result.
                    InsertAuthorizationAuditDetails(ref m_db, objAuthorization.AuthorizationId, 1, objAuthorization.CreatedBy, ref strError, iYear);
                }
                return true;
            }
            catch (Exception)
            {

                // The exception is swallowed, so callers see only false and cannot tell which
                // statement failed.
                return false;
            }
        }

        /// <summary>
        /// Returns true when active master authorization rows (tCore_MasterAuth with iStatus 0 and
        /// bInActive 0) still refer to the given authorization nodes, and false otherwise or on any
        /// error. The m_db parameter replaces the instance field here, and none of these reads use
        /// m_Trans.
        /// </summary>
        private bool DeleteMasterAuthValidation(ref Database m_db, int AuthId, int[] arrAuthorizationsIds, int YearId, bool IsFromDelete)
        {
            string strSql = string.Empty;
            List<int> authnodeids = new List<int>();
            int count = 0;
            string Table = string.Empty;
            IDataReader dr = null;
            try
            {
                // In delete mode the nodes are found from AuthId; otherwise the caller's array is
                // taken directly as node ids.
                if (IsFromDelete)
                {
                    // Collects every level id of the authorization in the year table; ISNULL maps
                    // a null id to 0.
                    strSql = string.Format(@"select  isnull(iAuthorizationDetailId,0) iAuthorizationDetailId from mCore_AuthorizationDetails_{1} with (ReadUncommitted) where iAuthorizationId={0}", AuthId, YearId);
                    dr = m_db.ExecuteReader(CommandType.Text, strSql);
                    while (dr.Read())
                    {
                        authnodeids.Add(Convert.ToInt32(dr["iAuthorizationDetailId"]));
                    }
                    // The reader is closed before the next queries, which run on the same database
                    // object.
                    dr.Close();
                    if (authnodeids != null && authnodeids.Count > 0)
                    {
                        // The below sql is to get the table name based on AuthId
                        strSql = string.Format(@"declare @TableName varchar(100)
                                                   select @TableName='m'+sModule+'_'+sMasterName from cCore_MasterDef with (ReadUncommitted) where iMasterTypeId =(select top 1 iMasterTypeId from tCore_MasterAuth with (ReadUncommitted) where iAuthNodeId in ({0}) and iStatus=0 and bInActive=0)
                                                   select  @TableName"
                                        , string.Join(",", authnodeids.ToArray()));
                        // Derives the master table name as 'm' plus sModule, '_' and sMasterName,
                        // using the master type of the first matching active row. A NULL name
                        // comes back as DBNull and becomes "". The scalar query runs twice, once
                        // for the DBNull test and once for the value.
                        Table = Convert.ToString(m_db.ExecuteScalar(CommandType.Text, strSql) == DBNull.Value ? "" : m_db.ExecuteScalar(CommandType.Text, strSql));
                        // Without a table name the count stays 0 and the method returns false, so
                        // levels with no active master rows are reported as unused.
                        if (Table?.Length > 0)
                        {
                            // Counts active master authorizations on these nodes whose joined
                            // master row has iStatus other than 5. For node ids 12 and 15 the IN
                            // list is "12,15". The text after the alias comes from
                            // NonReadUncommited(0, Table).
                            strSql = string.Format(@"select count(iAuthId) from tCore_MasterAuth with (ReadUncommitted)
                                                   join {1} A  {2}  on A.iMasterId=tCore_MasterAuth.iMasterId                                                                      
                                                   where iAuthNodeId in ({0}) and tCore_MasterAuth.iStatus=0 and A.iStatus<>5 and tCore_MasterAuth.bInActive=0", string.Join(",", authnodeids.ToArray()), Table, NonReadUncommited(0, Table));
                            count = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSql) == DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, strSql));
                        }
                    }
                    if (count > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    // A null array leaves the list empty, no query runs, count stays 0, and the
                    // result is false.
                    if (arrAuthorizationsIds != null)
                        authnodeids.AddRange(arrAuthorizationsIds);
                    if (authnodeids != null && authnodeids.Count > 0)
                    {
                        // Unlike the delete branch, this count has no join to a master table, so
                        // master row status is not checked.
                        strSql = string.Format(@"select count(iAuthId) from tCore_MasterAuth with (ReadUncommitted) where iAuthNodeId in ({0}) and iStatus=0 and tCore_MasterAuth.bInActive=0", string.Join(",", authnodeids.ToArray()));
                        count = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSql) == DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, strSql));
                    }
                    if (count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                // An error here also yields false, which callers cannot tell apart from "not in
                // use".
                return false;
            }
        }

        /// <summary>
        /// Reports whether a user id (IsUser true) or role id (IsUser false) appears in any user
        /// selection of the year's tables, on levels whose iUserSelectionFlag matches the kind: 0
        /// for users, 1 for roles. Designation selections cannot be checked through this method. On
        /// error, strError gets the message and the result is false.
        /// </summary>
        public bool CheckUserOrRoleExistInAuthorization(ref Database m_db, int iUserorRoleId, bool IsUser, int YearId, ref string strError)
        {
            try
            {
                string strSql = string.Empty;
                if (IsUser)
                {
                    // The id is matched only inside levels flagged for users, so the same number
                    // used as a role id elsewhere is not counted.
                    strSql = String.Format("select count(iAuthorizationUserSelectionId) from mCore_AuthorizationUserSelection_{0} where iUserOrRoleOrDesignationId={1} and iAuthorizationDetailId in (select iAuthorizationDetailId from mCore_AuthorizationDetails_{0} where iUserSelectionFlag=0)", YearId, iUserorRoleId);
                }
                else
                {
                    strSql = String.Format("select count(iAuthorizationUserSelectionId) from mCore_AuthorizationUserSelection_{0} where iUserOrRoleOrDesignationId={1} and iAuthorizationDetailId in (select iAuthorizationDetailId from mCore_AuthorizationDetails_{0} where iUserSelectionFlag=1)", YearId, iUserorRoleId);
                }

                object objCount = m_db.ExecuteScalar(CommandType.Text, strSql);
                // COUNT always returns a row, but a null scalar is still mapped to 0 before the
                // comparison.
                int iCount = objCount == null ? 0 : Convert.ToInt32(objCount);
                if (iCount > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Only the message is kept, so the caller gets the text without the stack.
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Appends one audit row recording the authorization id, user, action type and the current
        /// time. It runs on the passed database object with the instance transaction m_Trans, and
        /// returns false with strError set if the insert fails.
        /// </summary>
        public bool InsertAuthorizationAuditDetails(ref Database m_db, int iAuthorizationId, byte iType, int iUserId, ref string strError, int iCompanyId)
        {
            try
            {
                DbCommand cmd = null;
                cmd = m_db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;

                FDateTime _objFDt = new FDateTime();
                // The timestamp is a long produced by FDateTime.NowLong for the calendar type in
                // m_objCalType.
                long iDate = _objFDt.NowLong(m_objCalType);

                // The table suffix is derived from iCompanyId through FConvert.GetYearId rather
                // than used as given.
                string strSqlInsert = string.Format(@"INSERT INTO mCore_Authorization_AuditTrial_{0}
                                                (iAuthorizationId,	iUserId, iType,	iDate)                    
                                                VALUES({1},{2},{3},{4});",
                                                FConvert.GetYearId(iCompanyId), iAuthorizationId, iUserId, iType, iDate);

                cmd.CommandText = strSqlInsert.ToString();
                m_db.ExecuteNonQuery(cmd, m_Trans);

                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Saves every authorization level in order: it inserts or updates the level row, then
        /// writes its all-in-level flag, conditions, user selections and escalations. It stops at
        /// the first step that leaves strErrorMsg non-empty, and earlier levels stay written within
        /// m_Trans. strErrorMsg must be non-null on entry, since it is trimmed; a null makes Trim
        /// throw, and the catch then puts the exception text into it.
        /// </summary>
        private void SaveAuthorizationFlowDetails(int iAuthorizationId, AuthorizationDetails[] lstAuthorizationDet, int iYear, ref string strErrorMsg, int AuthorizationType, bool isFromWeb = false)
        {
            DbCommand cmd = null;
            try
            {
                string strSqlInsert = "";
                for (int i = 0; i < lstAuthorizationDet.Length; i++)
                {
                    // A fresh command for each level keeps the three named parameters from piling
                    // up across iterations.
                    cmd = m_db.DbProviderFactory.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    int authdetid = 0;
                    bool isinsert = false;
                    authdetid = lstAuthorizationDet[i].AuthorizationDetailId;
                    // if no authdettali id is present that means it is a new authorization level then make isinsert =true so that we will perform delete operation on existing task in user selection and user escalation.
                    if (authdetid == 0)
                    {
                        // A new level has no stored selections or escalations yet, so the flag is
                        // used later to skip the mark-delete calls for it.
                        isinsert = true;
                        // Argument index 40 is the year suffix, so value placeholders jump from
                        // {39} to {41}. Indexes {4}, {47} and {52} (Description, Formula, Reason)
                        // are not used in the text; those values go in as @Param0, @Param1 and
                        // @Param2.
                        strSqlInsert = string.Format(@"  INSERT INTO mCore_AuthorizationDetails_{40}      
                         (
                          [iAuthorizationId],[iLevel],iStage,[bNodeType],[sDescription],
                          [bLineWiseAuthoriazation],[bDateRange],[iFromDate],[iToDatae],[bTimeRange],
                          [iFromTime],[iToTime],iStatus,bSuspendCreditLimit,[iAuthorizationMode],
                          [iKeepUnPosted],[bReceived],[bApproved],[bRejected],[bStopped],
                          [iReceivedEmailTemplateId],[iReceivedSMSTemplateId],[iReceivedRecipientId],[iReceivedAlertMsg],[iApprovedEmailTemplateId],
                          [iApprovedSMSTemplateId],[iApprovedRecipientId],[iApprovedAlertMsg],[iRejectedEmailTemplateId],[iRejectedSMSTemplateId],
                          [iRejectedRecipientId],[iRejectedAlertMsg],[iStoppedEmailTemplateId],[iStoppedSMSTemplateId],[iStoppedRecipientId],      
                          [iStoppedAlertMsg],[iUserSelectionTypeId],[iUserSelectionFlag],[fPercentage],[iUndoAutherizationonEdit],
                          bCreditlimitexceeded,bBudgetexceeded,bNegativeStockcheck,bNegativecashcheck,bConditionNotReq,bCreditdaysexceeded,sFormula
                          ,bAskRemarksonapproval,bAskremarksonRejection
                          ,iUndoAutherization,iStatusUpdate,sReason
                            ,iReceivedEmailHeaderTemplateId
                            ,iApprovedEmailHeaderTemplateId
                            ,iRejectedEmailHeaderTemplateId
                            ,iStoppedEmailHeaderTemplateId
                            ,bApprovalRemarksMandatory
                            ,bRejectionRemarksMandatory
                         )      
                         VALUES 
                         (
                             {0},{1} ,{2},{3},@Param0,
                             {5}, {6},{7},{8},{9},
                             {10},{11},{12}, {13}, {14},
                             {15},{16},{17},{18},{19},
                             {20},{21},{22},{23},{24},
                             {25},{26},{27},{28},{29},
                             {30},{31},{32},{33},{34},
                             {35},{36},{37},{38},{39},{41},{42},{43},{44},{45},{46},@Param1,{48},{49},{50},{51},@Param2
                            ,{53},{54},{55},{56},{57},{58}) ;  Select isnull(@@Identity,0) MasterId"
                            , iAuthorizationId, lstAuthorizationDet[i].Level, lstAuthorizationDet[i].Stage, lstAuthorizationDet[i].NodeType ? 1 : 0, lstAuthorizationDet[i].Description,
                            lstAuthorizationDet[i].LineWiseAutorization ? 1 : 0, lstAuthorizationDet[i].DateRange ? 1 : 0, lstAuthorizationDet[i].FromDate, lstAuthorizationDet[i].ToDate, lstAuthorizationDet[i].TimeRange ? 1 : 0,
                            lstAuthorizationDet[i].FromTime, lstAuthorizationDet[i].ToTime, lstAuthorizationDet[i].Status, lstAuthorizationDet[i].SuspendCreditLimit ? 1 : 0, lstAuthorizationDet[i].AuthorizationMode,
                            lstAuthorizationDet[i].KeepUnposted, lstAuthorizationDet[i].Received ? 1 : 0, lstAuthorizationDet[i].Approved ? 1 : 0, lstAuthorizationDet[i].Rejected ? 1 : 0, lstAuthorizationDet[i].Stopped ? 1 : 0,
                            lstAuthorizationDet[i].ReceivedEmailTemplateId, lstAuthorizationDet[i].ReceivedSmsTemplateId, lstAuthorizationDet[i].ReceivedRecipientId, lstAuthorizationDet[i].ReceivedAlertTemplateId, lstAuthorizationDet[i].ApprovedEmailTemplateId,
                            lstAuthorizationDet[i].ApprovedSmsTemplateId, lstAuthorizationDet[i].ApprovedRecipientId, lstAuthorizationDet[i].ApprovedAlertMsg, lstAuthorizationDet[i].RejectedEmailTemplateId, lstAuthorizationDet[i].RejectedSmsTemplateId,
                            lstAuthorizationDet[i].RejectedRecipientId, lstAuthorizationDet[i].RejectedAlertMsg, lstAuthorizationDet[i].StoppedEmailTemplateId, lstAuthorizationDet[i].StoppedSmsTemplateId, lstAuthorizationDet[i].StoppedRecipientId,
                            lstAuthorizationDet[i].StoppedAlertMsg, lstAuthorizationDet[i].UserSelectionType, lstAuthorizationDet[i].UserSelectionFlag, lstAuthorizationDet[i].Percentage, lstAuthorizationDet[i].UndoAutherizationOnEditing,
                            iYear, lstAuthorizationDet[i].Creditlimitexceeded ? 1 : 0, lstAuthorizationDet[i].Budgetexceeded ? 1 : 0, lstAuthorizationDet[i].NegativeStockcheck ? 1 : 0,
                            lstAuthorizationDet[i].Negativecashcheck ? 1 : 0, lstAuthorizationDet[i].ConditionNotReq ? 1 : 0, lstAuthorizationDet[i].CreditDaysexceeded ? 1 : 0, lstAuthorizationDet[i].Formula, lstAuthorizationDet[i].AskRemarksonapproval ? 1 : 0,
                            lstAuthorizationDet[i].AskremarksonRejection ? 1 : 0, lstAuthorizationDet[i].UndoAutherization, lstAuthorizationDet[i].StatusUpdate, lstAuthorizationDet[i].Reason, lstAuthorizationDet[i].ReceivedEmailHeaderTemplateId,
                            lstAuthorizationDet[i].ApprovedEmailHeaderTemplateId, lstAuthorizationDet[i].RejectedEmailHeaderTemplateId, lstAuthorizationDet[i].StoppedEmailHeaderTemplateId, lstAuthorizationDet[i].ApprovalRemarksMandatory ? 1 : 0,
                             lstAuthorizationDet[i].RejectionRemarksMandatory ? 1 : 0);

                        cmd.CommandText = strSqlInsert.ToString();
                        // These three free-text fields are bound as string parameters, in the same
                        // order as @Param0 to @Param2 in the text.
                        m_db.AddInParameter(cmd, "@Param0", DbType.String, lstAuthorizationDet[i].Description);
                        m_db.AddInParameter(cmd, "@Param1", DbType.String, lstAuthorizationDet[i].Formula);
                        m_db.AddInParameter(cmd, "@Param2", DbType.String, lstAuthorizationDet[i].Reason);

                        // ExecuteScalar reads the identity SELECT, giving the new level id, or 0
                        // when ISNULL finds no identity. That 0 is handled as a save failure
                        // below.
                        authdetid = Convert.ToInt32(m_db.ExecuteScalar(cmd, m_Trans));

                    }
                        // if the task is update - make update query
                    else
                    {
                        // This template has one more argument than the insert: {40} is the level
                        // id for WHERE and {41} is the year suffix. Every later placeholder is
                        // therefore one higher than in the insert, for example sFormula is index
                        // 48 here and 47 there.
                        string strSqlUpdate = @"  UPDATE mCore_AuthorizationDetails_{41}  
                            SET  [iAuthorizationId] = {0},[iLevel] = {1},iStage = {2},[bNodeType] = {3},[sDescription] = @Param0
                        , [bLineWiseAuthoriazation] = {5},[bDateRange] = {6},[iFromDate] = {7},[iToDatae] = {8},[bTimeRange] = {9}
                        , [iFromTime] = {10},[iToTime] = {11},iStatus = {12},bSuspendCreditLimit = {13},[iAuthorizationMode] = {14}
                        ,[iKeepUnPosted] = {15},[bReceived] = {16} ,[bApproved] = {17},[bRejected] = {18},[bStopped] = {19}
                        ,[iReceivedEmailTemplateId] = {20},[iReceivedSMSTemplateId] = {21},[iReceivedRecipientId] = {22},[iReceivedAlertMsg] = {23},[iApprovedEmailTemplateId] = {24}
                        ,[iApprovedSMSTemplateId] = {25},[iApprovedRecipientId] = {26},[iApprovedAlertMsg] = {27},[iRejectedEmailTemplateId] = {28} ,[iRejectedSMSTemplateId] = {29}
                        ,[iRejectedRecipientId] = {30} ,[iRejectedAlertMsg] = {31},[iStoppedEmailTemplateId] = {32},[iStoppedSMSTemplateId] = {33},[iStoppedRecipientId] = {34}
                        ,[iStoppedAlertMsg] = {35},[iUserSelectionTypeId] = {36},[iUserSelectionFlag] = {37} ,[fPercentage] = {38},iUndoAutherizationonEdit={39}
                        ,bCreditlimitexceeded={42},bBudgetexceeded={43},bNegativeStockcheck={44},bNegativecashcheck={45},bConditionNotReq={46},bCreditdaysexceeded={47},sFormula=@Param1,bAskRemarksonapproval={49},bAskremarksonRejection={50}
                        ,iUndoAutherization={51},iStatusUpdate={52},sReason=@Param2
                        ,iReceivedEmailHeaderTemplateId={54},iApprovedEmailHeaderTemplateId={55}
                        ,iRejectedEmailHeaderTemplateId={56},iStoppedEmailHeaderTemplateId={57},bApprovalRemarksMandatory={58},bRejectionRemarksMandatory={59}
                        WHERE  iAuthorizationDetailId = {40}";
                        strSqlInsert = string.Format(strSqlUpdate, iAuthorizationId, lstAuthorizationDet[i].Level, lstAuthorizationDet[i].Stage, lstAuthorizationDet[i].NodeType ? 1 : 0, lstAuthorizationDet[i].Description,
                           lstAuthorizationDet[i].LineWiseAutorization ? 1 : 0, lstAuthorizationDet[i].DateRange ? 1 : 0, lstAuthorizationDet[i].FromDate, lstAuthorizationDet[i].ToDate, lstAuthorizationDet[i].TimeRange ? 1 : 0,
                           lstAuthorizationDet[i].FromTime, lstAuthorizationDet[i].ToTime, lstAuthorizationDet[i].Status, lstAuthorizationDet[i].SuspendCreditLimit ? 1 : 0, lstAuthorizationDet[i].AuthorizationMode,
                           lstAuthorizationDet[i].KeepUnposted, lstAuthorizationDet[i].Received ? 1 : 0, lstAuthorizationDet[i].Approved ? 1 : 0, lstAuthorizationDet[i].Rejected ? 1 : 0, lstAuthorizationDet[i].Stopped ? 1 : 0,
                           lstAuthorizationDet[i].ReceivedEmailTemplateId, lstAuthorizationDet[i].ReceivedSmsTemplateId, lstAuthorizationDet[i].ReceivedRecipientId, lstAuthorizationDet[i].ReceivedAlertTemplateId, lstAuthorizationDet[i].ApprovedEmailTemplateId,
                           lstAuthorizationDet[i].ApprovedSmsTemplateId, lstAuthorizationDet[i].ApprovedRecipientId, lstAuthorizationDet[i].ApprovedAlertMsg, lstAuthorizationDet[i].RejectedEmailTemplateId, lstAuthorizationDet[i].RejectedSmsTemplateId,
                           lstAuthorizationDet[i].RejectedRecipientId, lstAuthorizationDet[i].RejectedAlertMsg, lstAuthorizationDet[i].StoppedEmailTemplateId, lstAuthorizationDet[i].StoppedSmsTemplateId, lstAuthorizationDet[i].StoppedRecipientId,
                           lstAuthorizationDet[i].StoppedAlertMsg, lstAuthorizationDet[i].UserSelectionType, lstAuthorizationDet[i].UserSelectionFlag, lstAuthorizationDet[i].Percentage, lstAuthorizationDet[i].UndoAutherizationOnEditing,
                           authdetid, iYear, lstAuthorizationDet[i].Creditlimitexceeded ? 1 : 0, lstAuthorizationDet[i].Budgetexceeded ? 1 : 0, lstAuthorizationDet[i].NegativeStockcheck ? 1 : 0,
                           lstAuthorizationDet[i].Negativecashcheck ? 1 : 0, lstAuthorizationDet[i].ConditionNotReq ? 1 : 0, lstAuthorizationDet[i].CreditDaysexceeded ? 1 : 0, lstAuthorizationDet[i].Formula, lstAuthorizationDet[i].AskRemarksonapproval ? 1 : 0,
                           lstAuthorizationDet[i].AskremarksonRejection ? 1 : 0, lstAuthorizationDet[i].UndoAutherization, lstAuthorizationDet[i].StatusUpdate, lstAuthorizationDet[i].Reason, lstAuthorizationDet[i].ReceivedEmailHeaderTemplateId,
                           lstAuthorizationDet[i].ApprovedEmailHeaderTemplateId, lstAuthorizationDet[i].RejectedEmailHeaderTemplateId, lstAuthorizationDet[i].StoppedEmailHeaderTemplateId, lstAuthorizationDet[i].ApprovalRemarksMandatory ? 1 : 0,
                           lstAuthorizationDet[i].RejectionRemarksMandatory ? 1 : 0);
                        cmd.CommandText = strSqlInsert.ToString();
                        m_db.AddInParameter(cmd, "@Param0", DbType.String, lstAuthorizationDet[i].Description);
                        m_db.AddInParameter(cmd, "@Param1", DbType.String, lstAuthorizationDet[i].Formula);
                        m_db.AddInParameter(cmd, "@Param2", DbType.String, lstAuthorizationDet[i].Reason);

                        // Runs in m_Trans; the number of affected rows is not checked, so an id
                        // that matches no row still counts as a success.
                        m_db.ExecuteNonQuery(cmd, m_Trans);
                    }
                    // Runs before the conditions, so the flag row exists even if a later step
                    // fails.
                    if (authdetid > 0)
                    {
                        InsertAllinLevel(authdetid, lstAuthorizationDet[i].Level, lstAuthorizationDet[i].AllinLevel, iYear);
                    }
                   
                    if (authdetid > 0)
                    {
                        // Conditions are saved first, and an error from them prevents selections
                        // and escalations for this level.
                        SaveAuthorizationFlowCondition(authdetid, lstAuthorizationDet[i].FilterCondition, iYear, ref strErrorMsg, AuthorizationType, isFromWeb);
                        if (strErrorMsg.Trim().Length == 0)
                        {
                            if (!isinsert)
                            {
                                // Existing levels first mark removed selections as deleted, then
                                // write the current list, so removals and additions happen in one
                                // pass.
                                MarkDeleteAuthorizationUserSelection(authdetid, lstAuthorizationDet[i].DeletedUserSelection, iYear, ref strErrorMsg);
                            }
                            SaveAuthorizationFlowUserSelection(authdetid, lstAuthorizationDet[i].ListAuthorizationUserSelection, iYear, ref strErrorMsg);
                        }
                        else
                        {
                            return;
                        }
                        if (strErrorMsg.Trim().Length == 0)
                        {
                            if (!isinsert)
                            {
                                // The deleted escalation ids are passed without the level id. An
                                // error from this or the next call is only checked at the next
                                // level's condition step, or not at all after the last level.
                                MarkDeleteAuthorizationUserEscalation(lstAuthorizationDet[i].DeletedEscalation, ref strErrorMsg, iYear);
                     
                            }
                            SaveAuthorizationFlowEscalation(authdetid, lstAuthorizationDet[i].ListAuthorizationEscalation, ref strErrorMsg, iYear);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Sets a resource key, not readable text, when the level id is 0 after the
                        // insert.
                        strErrorMsg = "msgBL_ErrorinSavingmaster";
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
               
                // ToString keeps the type and stack trace, unlike the methods above that store
                // only Message.
                strErrorMsg = ex.ToString();
            }
            finally
            {
                cmd = null;
            }
        }

        /// <summary>
        /// Replaces the all-in-level flag row for one level: it deletes any row with that id, then
        /// inserts one with the level number and the flag as 1 or 0. On success exactly one row
        /// remains per id. Errors are swallowed, so a failed insert after the delete leaves no row,
        /// and the caller is not told.
        /// </summary>
        private void InsertAllinLevel(int iAuthId, int iLevel, bool bAllinLevel, int iYear)
        {
            DbCommand cmd;
            string strSql = "";
            try
            {
                // Deleting first makes repeated saves idempotent instead of adding duplicate rows
                // for the same level.
                strSql = string.Format(" delete from mCore_AuthAllLevelsCheck_{1} where iAuthId={0}", iAuthId, iYear);
                m_db.ExecuteNonQuery(m_Trans, CommandType.Text, strSql);

                cmd = m_db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                strSql = "";
                //now insert to show the level user selection or adduser or addrole is available to all users or not
                strSql = string.Format(@" 
                        INSERT INTO mCore_AuthAllLevelsCheck_{3}   
                        (iAuthId,iLevel,bAllinLevel)  
                        VALUES ({0},{1},{2})", iAuthId, iLevel, bAllinLevel ? 1 : 0, iYear);
                cmd.CommandText = strSql.ToString();
                // Both statements use m_Trans, so the delete and the insert commit or roll back
                // with the rest of the save.
                m_db.ExecuteNonQuery(cmd, m_Trans);


            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Soft-deletes levels by setting bMarkDeleted to 1 for the given level ids; rows stay in
        /// the table. A null or empty array issues no statement. On failure, only the exception
        /// message goes into strError.
        /// </summary>
        private void MarkDeleteAuthorizationDetails(int[] arrAuthorizationsIds, ref string strError, int iYear)
        {
            DbCommand cmd = null;
            try
            {
                if (arrAuthorizationsIds != null)
                {
                    if (arrAuthorizationsIds.Length > 0)
                    {
                        cmd = m_db.DbProviderFactory.CreateCommand();
                        string strSql = "";
                        // The ids are turned into the text placed inside IN (...) by
                        // GetSelectedRowsValues.
                        string strRow = GetSelectedRowsValues(arrAuthorizationsIds);
                        strSql = string.Format(@" Update mCore_AuthorizationDetails_{1} set bMarkDeleted=1 
                                            where iAuthorizationDetailId in ({0}) ", strRow, iYear);
                        cmd.CommandText = strSql.ToString();
                        m_db.ExecuteNonQuery(cmd, m_Trans);
                    }
                }
            }
            catch (Exception ex)
            {

                strError = ex.Message;
            }



        }
        /// <summary>
        /// Soft-deletes user selections of one level by setting bMarkDeleted. The array holds user,
        /// role or designation ids matched against iUserOrRoleOrDesignationId, not selection row
        /// ids. A null or empty array does nothing, and errors go to strError.
        /// </summary>
        private void MarkDeleteAuthorizationUserSelection(int AuthDetails, int[] arrAuthorizationsIds, int iYear, ref string strError)
        {
            DbCommand cmd = null;
            try
            {
                if (arrAuthorizationsIds != null)
                {
                    if (arrAuthorizationsIds.Length > 0)
                    {
                        cmd = m_db.DbProviderFactory.CreateCommand();
                        string strSql = "";
                        string strRow = GetSelectedRowsValues(arrAuthorizationsIds);
                        // The AuthDetails filter limits the update to one level, so the same user
                        // or role in other levels keeps its rows.
                        strSql = string.Format(@" Update mCore_AuthorizationUserSelection_{1} set bMarkDeleted=1 
                                            where iUserOrRoleOrDesignationId in ({0}) and iAuthorizationDetailId={2} ", strRow, iYear, AuthDetails);
                        cmd.CommandText = strSql.ToString();
                        m_db.ExecuteNonQuery(cmd, m_Trans);
                    }
                }
            }
            catch (Exception ex)
            {

                strError = ex.Message;
            }


        }
    }
}
