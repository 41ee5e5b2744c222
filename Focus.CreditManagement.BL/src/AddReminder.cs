/*
 * Creates, edits, soft-deletes, checks and lists reminder records for one company, in tables whose
 * names end with the year id from FConvert.GetYearId. saveAddReminder writes a header row, one
 * consolidation row and one detail row per pending bill inside a single transaction, and the other
 * methods each run one statement or batch. Each method first sets m_objDB to the company's
 * database, so that field holds whichever company was used last. The save, delete, list and
 * status-change methods bracket their work with two Utils.UpdateLog calls, an opening one and a
 * closing one in finally that reuses the id the first returned. Errors are not thrown: they come
 * back as iErrorNo -1 with the exception message, or as the first entry of lstStatus in
 * getReminders.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Text;
using Focus.Common.BL;
using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;
using System.Linq;

namespace Focus.CreditManagement.BL
{
    public partial class AddReminder : IAddReminder
    {
        #region Calendar
        /// <summary>
        /// Calendar setting that is passed to every Utils.UpdateLog call and to Date.GetToday;
        /// nothing in this class sets it, so it must be assigned before those calls.
        /// </summary>
        public CalendarType m_objCalType;
        #endregion

        /// <summary>
        /// Returns true only when all three inserts succeed and the commit runs. iErrorNo is -1 for
        /// an exception and -2 when the pending bills sum to exactly -1; in both cases the
        /// transaction is rolled back.
        /// </summary>
        public bool saveAddReminder(int iCompanyId, int LogId, ActionSource ActionSrc
            , Reminders objReminder, RemindersConsolidated objRmdrConsldDetails
            , ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objConn = null;
            int iReminderId = 0;
            int iRemConsldId = 0;
            SecurityLog SecLog = new SecurityLog();
            SecLog.ModuleId = MenuTypes.ReminderLetters;
            SecLog.ScreenId = 8;
            // iReminderId is still 0 at this point, so the log entry records 0 rather than the new
            // reminder's id.
            SecLog.RecordId = iReminderId;
            SecLog.Source = ActionSrc;
            SecLog.LogId = LogId;
            SecLog.ActionType = AuditActionType.Add;
            SecLog.ActionId = LogActions.None;
            Utilities Utils = new Utilities();
            // Opening log entry, written before any database work so that an attempt is recorded
            // even when the save fails; the id it returns is handed back to the closing call in
            // finally.
            int iUserLogLogId = Utils.UpdateLog(SecLog, iCompanyId, 0, m_objCalType);
            try
            {
                DbCommand objCmd = null;
                objConn = m_objDB.CreateConnection();
                objConn.Open();
                // All inserts share this transaction, so a failure in any of the three blocks
                // below rolls back the header row already written.
                DbTransaction objtnx = objConn.BeginTransaction(IsolationLevel.ReadUncommitted);
                try
                {
                    // Batch that computes the document number and sequence number on the server
                    // and returns the new identity. @MaxDocNo starts at 0 and takes the last
                    // sDocumentNo by highest iReminderId; adding 1 makes SQL Server convert the
                    // varchar to a number, so '41' becomes 42 and an empty table gives 1.
                    // @SequenceNo counts existing reminders for the same voucher header and sent
                    // date that have no term detail, plus one: two such reminders give 3.
                    string Query = string.Format(@"
                Declare @MaxDocNo varchar(50);
                set @MaxDocNo = 0;
                if exists (select * from tCore_Reminders_{0})
                    set @MaxDocNo = (select top 1 sDocumentNo from tCore_Reminders_{0} order by iReminderId desc)
                Declare @SequenceNo int ; set @SequenceNo =0 ;
                select  @SequenceNo = count(*) from tCore_Reminders_{0} r inner join
                tCore_Reminders_Consolidation_{0} c on c.iReminderId = r.iReminderId
                where c.iVoucherHeaderId = {9} and iSentDate={1} and isnull(c.iReminderTermDetailId,0) =0
                set @SequenceNo=@SequenceNo+1 ; 
                set @MaxDocNo = @MaxDocNo+1;
                insert into tCore_Reminders_{0}(sDocumentNo, iSentDate,iLocationId,iSequenceNo,iEmailTemplateId,
                iSMSTemplateId,iCreatedDate,iCreatedBy,iModifiedDate,iModifiedBy, iType) 
                values( @MaxDocNo, {1}, {2},@SequenceNo,{3},{4},{5},{6},{7},{8},{10}); select SCOPE_IDENTITY();", FConvert.GetYearId(iCompanyId), objReminder.SentDate, objReminder.LocationId
                , objReminder.EmailTemplateId, objReminder.SMSTemplateId, objReminder.CreatedDate, objReminder.CreatedBy
                , objReminder.ModifiedDate, objReminder.ModifiedBy, objRmdrConsldDetails.VoucherHeaderId, (short)objReminder.eReminderType);
                    objCmd = m_objDB.GetSqlStringCommand(Query);
                    // SCOPE_IDENTITY returns the new iReminderId, and the consolidation row below
                    // is keyed on it.
                    iReminderId = Convert.ToInt32(m_objDB.ExecuteScalar(objCmd, objtnx));
                }
                catch (Exception e)
                {
                    strErrorMsg = e.Message;
                    iErrorNo = -1;
                    objtnx.Rollback();
                    return false;
                }

                List<PendingBills> lstPending = new List<PendingBills>();
                try
                {
                    // The pending bills both drive the total amount stored on the consolidation
                    // row and provide one detail row each in the loop further down.
                    lstPending = GetPendingAmountBodyIdWise(iCompanyId, objRmdrConsldDetails.VoucherHeaderId);
                    decimal invAmount = lstPending.Sum(p => Convert.ToDecimal(p.DueAmount));

                    // A total of exactly -1 is the only value treated as failure here. It returns
                    // -2 instead of -1, so callers can tell it apart from an exception.
                    if (invAmount == -1)
                    {
                        objtnx.Rollback();
                        iErrorNo = -2;
                        return false;
                    }

                    // Inserts the consolidation row with status 0 and term detail 0, which
                    // getReminders reads as an added reminder rather than one from reminder terms.
                    // The due date comes from the first pending bill, or 0 when there are none.
                    string QrySaveConsldDtls = string.Format(@"
                    insert into tCore_Reminders_Consolidation_{0}(iReminderId,iVoucherHeaderId,iAccount,mAmount,iReminderTermDetailId,
                    iStatus,iDueDate,sVoucherNo,iVoucherType,sVoucherType,iVoucherYearId)
                    values({1},{2},{3},{4},{5},{6},{7},@VoucherNo,{8},@VoucherType,{9}); select SCOPE_IDENTITY();",
                        FConvert.GetYearId(iCompanyId), iReminderId, objRmdrConsldDetails.VoucherHeaderId,
                        objRmdrConsldDetails.AccountId, invAmount, 0, 0, (lstPending.Count > 0) ? lstPending[0].DueDate : 0,
                        objRmdrConsldDetails.VoucherTypeId, objRmdrConsldDetails.VoucherYearId);
                    DbCommand objConsldCmd = m_objDB.GetSqlStringCommand(QrySaveConsldDtls);
                    // Voucher number and type are passed as parameters rather than formatted into
                    // the text; null values are stored as empty strings.
                    m_objDB.AddInParameter(objConsldCmd, "@VoucherNo", DbType.String, objRmdrConsldDetails.VoucherNo ?? string.Empty);
                    m_objDB.AddInParameter(objConsldCmd, "@VoucherType", DbType.String, objRmdrConsldDetails.VoucherType ?? string.Empty);
                    iRemConsldId = Convert.ToInt32(m_objDB.ExecuteScalar(objConsldCmd, objtnx));
                }
                catch (Exception e)
                {
                    strErrorMsg = e.Message;
                    iErrorNo = -1;
                    objtnx.Rollback();
                    return false;
                }

                try
                {
                    // Writes one detail row per pending bill with a 1-based iRowIndex. With no
                    // pending bills no detail rows are written, and the save still commits.
                    for (int i = 0; i < lstPending.Count; i++)
                    {
                        string QryDtails = string.Format(@"
                        insert into tCore_Reminders_Details_{0}(iReminderConsId,iRowIndex,iTransactionId,mAmount)
                        values({1},{2}, {3},{4})", FConvert.GetYearId(iCompanyId), iRemConsldId, (i + 1), lstPending[i].TransactionId, lstPending[i].DueAmount);
                        m_objDB.ExecuteNonQuery(objtnx, CommandType.Text, QryDtails);
                    }
                }
                catch (Exception e)
                {
                    strErrorMsg = e.Message;
                    iErrorNo = -1;
                    objtnx.Rollback();
                    return false;
                }
                // Commit happens only after every detail row is inserted; any earlier return has
                // already rolled back.
                objtnx.Commit();
                if (objCmd != null)
                {
                    objCmd.Connection.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Reached for failures outside the inner blocks, such as opening the connection or
                // beginning the transaction.
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
                strErrorMsg = ex.Message;
                iErrorNo = -1;
                return false;
            }
            finally
            {
                // Closing log entry, written on success, failure and early return alike, with
                // ActionType switched to Update.
                SecLog.ActionType = AuditActionType.Update;
                SecLog.ActionId = LogActions.None;
                Utils.UpdateLog(SecLog, iCompanyId, iUserLogLogId, m_objCalType);
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
            }
        }

        /// <summary>
        /// Updates templates, sent date and modifier on an existing reminder and recomputes its
        /// sequence number for the new date. iErrorNo receives the affected row count, so 0 means
        /// no reminder had that id, and -1 means an exception.
        /// </summary>
        public void updateAddReminder(int iCompanyId, Reminders objReminder, int iVoucherHeaderId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objConn = null;
            string Query = string.Empty; ;
            try
            {
                objConn = m_objDB.CreateConnection();
                objConn.Open();
                // Unlike the count in saveAddReminder, this count has no condition on the term
                // detail. bEditedFrom is 0 when the supplied location matches the stored
                // iLocationId and 1 otherwise.
                Query = string.Format(@"
                Declare @SequenceNo int ; set @SequenceNo =0 ;
                select  @SequenceNo = count(*) from tCore_Reminders_{0} r inner join
                tCore_Reminders_Consolidation_{0} c on c.iReminderId = r.iReminderId
                where c.iVoucherHeaderId = {6} and iSentDate={3}
                set @SequenceNo=@SequenceNo+1 ; 
                update tCore_Reminders_{0} set iEmailTemplateId={1}, iSMSTemplateId={2},iSentDate={3}, 
                iModifiedDate ={4}, iModifiedBy ={5},iSequenceNo = @SequenceNo,
                bEditedFrom = (case {8} when iLocationId then 0 else 1 end) where iReminderId={7}", FConvert.GetYearId(iCompanyId)
                , objReminder.EmailTemplateId, objReminder.SMSTemplateId, objReminder.SentDate, objReminder.ModifiedDate, objReminder.ModifiedBy, iVoucherHeaderId, objReminder.ReminderId, objReminder.LocationId);
                iErrorNo = m_objDB.ExecuteNonQuery(CommandType.Text, Query);
            }
            catch (Exception e)
            {
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
                strErrorMsg = e.Message;
                iErrorNo = -1;
            }
            finally
            {
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes by status only: every consolidation row of the reminder gets
        /// ReminderStatus.Deleted and the rows stay in place. getReminders leaves out Deleted rows,
        /// so the reminder disappears from listings. iErrorNo is the number of rows changed, or -1.
        /// </summary>
        public void deleteAddReminder(int iCompanyId, int LogId, ActionSource ActionSrc, int iReminderId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objConn = null;
            string Query = string.Empty;
            SecurityLog SecLog = new SecurityLog();
            SecLog.ModuleId = MenuTypes.ReminderLetters;
            SecLog.ScreenId = 8;
            SecLog.RecordId = 0;
            SecLog.Source = ActionSrc;
            SecLog.LogId = LogId;
            SecLog.ActionType = AuditActionType.Add;
            SecLog.ActionId = LogActions.Delete;
            Utilities Utils = new Utilities();
            int iUserLogLogId = Utils.UpdateLog(SecLog, iCompanyId, 0, m_objCalType);
            try
            {
                objConn = m_objDB.CreateConnection();
                objConn.Open();

                Query = string.Format("update tCore_Reminders_Consolidation_{0} set iStatus = {1} where iReminderId={2}", FConvert.GetYearId(iCompanyId), (int)ReminderStatus.Deleted, iReminderId);
                iErrorNo = m_objDB.ExecuteNonQuery(CommandType.Text, Query);
            }
            catch (Exception e)
            {
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
                strErrorMsg = e.Message;
                iErrorNo = -1;
            }
            finally
            {
                SecLog.ActionType = AuditActionType.Update;
                SecLog.ActionId = LogActions.Delete;
                Utils.UpdateLog(SecLog, iCompanyId, iUserLogLogId, m_objCalType);

                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
            }
        }

        /// <summary>
        /// Counts reminders that are still NotYetSent for the same voucher header, sent date, email
        /// template and SMS template. A non-zero result means a matching pending reminder already
        /// exists. On error it returns 0 with iErrorNo -1, so check iErrorNo before relying on a
        /// zero.
        /// </summary>
        public int VerifyAddReminder(int iCompanyId, Reminders objReminder, int iVoucherHeaderId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objConn = null;
            int iCount = 0;
            try
            {
                using (objConn = m_objDB.CreateConnection())
                {
                    objConn.Open();
                    string Query = string.Format(@"
                    select  count(*) from tCore_Reminders_{0} r inner join
                    tCore_Reminders_Consolidation_{0} c on c.iReminderId = r.iReminderId
                    where c.iVoucherHeaderId = {1} and iSentDate={2}and c.iStatus = {3}
                    and r.iEmailTemplateId = {4} and r.iSMSTemplateId = {5}", FConvert.GetYearId(iCompanyId), iVoucherHeaderId, objReminder.SentDate, (int)ReminderStatus.NotYetSent, objReminder.EmailTemplateId, objReminder.SMSTemplateId);
                    iCount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, Query));
                }
                iErrorNo = 0;
                strErrorMsg = "";
                return iCount;
            }
            catch (Exception e)
            {
                strErrorMsg = e.Message;
                iErrorNo = -1;
                return iCount;
            }
        }

        /// <summary>
        /// Returns one page of up to 25 reminders across every year table from 0 to the current
        /// year id. lstStatus is rebuilt on each call and always ends up holding two numbers: the
        /// result code (0 or -1) and the total page count.
        /// </summary>
        public AddReminderStruct[] getReminders(int iCompanyId, int LogId, ActionSource ActionSrc, int iAccountId
            , int iAccountTypeId, int iFromDate, int iToDate, short iMsgStatus, uint iPageNo
            , ref List<int> lstStatus, ref string strErrorMsg)
        {
            lstStatus = new List<int>();
            int iPageSize = 25;
            int iPageCount = 0;
            int iResult = 0;
            int iCurrentYearId = FConvert.GetYearId(iCompanyId);
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objConn = null;
            IDataReader objDr = null;
            string Query = string.Empty;
            List<AddReminderStruct> arrStReminder = new List<AddReminderStruct>();
            AddReminderStruct objStReminder = null;

            string statuscondition = string.Empty;
            StringBuilder sbQuery = new StringBuilder();
            string reminderConstatuscondition = string.Empty;

            SecurityLog SecLog = new SecurityLog();
            SecLog.ModuleId = MenuTypes.ReminderLetters;
            SecLog.ScreenId = 8;
            SecLog.RecordId = iAccountId;
            SecLog.Source = ActionSrc;
            SecLog.LogId = LogId;
            SecLog.ActionType = AuditActionType.Add;
            SecLog.ActionId = LogActions.View;
            Utilities Utils = new Utilities();
            int iUserLogLogId = Utils.UpdateLog(SecLog, iCompanyId, 0, m_objCalType);            

            // For NotYetSent the filter also admits Replied rows. In both branches, passing 5 as
            // iMsgStatus makes the clause true for every row, so all statuses are listed.
            if (iMsgStatus == Convert.ToInt16(ReminderStatus.NotYetSent))
            {
                statuscondition = string.Format(" (RC.iStatus = {0} OR {0} = 5 OR RC.iStatus = {1}) ", iMsgStatus, Convert.ToInt16(ReminderStatus.Replied));
                reminderConstatuscondition = string.Format(" (iStatus = {0} OR {0} = 5 OR iStatus = {1}) ", iMsgStatus, Convert.ToInt16(ReminderStatus.Replied));
            }
            else
            {
                statuscondition = string.Format(" (RC.iStatus = {0} OR {0} = 5) ", iMsgStatus);
                reminderConstatuscondition = string.Format(" (iStatus = {0} OR {0} = 5) ", iMsgStatus);
            }
            
            string accTypecondition = string.Empty;
            // A positive account type restricts results to that type plus AccountTypes.Factor; 0
            // or less applies no type filter.
            if (iAccountTypeId > 0)
            {
                accTypecondition = string.Format("and AC.iAccountTypeId in ({0},{1})", iAccountTypeId, (int)AccountTypes.Factor);
            }            
            try
            {
                objConn = m_objDB.CreateConnection();
                objConn.Open();

                // Outer paging wrapper: ROW_NUMBER over the unioned rows ordered by iReminderId,
                // then the first 25 rows past the offset appended below.
                sbQuery.Append(string.Format("select top {0} * from (", iPageSize));
                sbQuery.Append(@"
                Select ROW_NUMBER() OVER( order by Tbl.iReminderId) RowNo, Tbl.iReminderId,Tbl.iAccount, Tbl.iVoucherType, Tbl.iVoucherHeaderId,Tbl.iEmailTemplateId, 
                Tbl.EmailTempName, Tbl.iSMSTemplateId, Tbl.iSentDate, Tbl.iSequenceNo, 
                Tbl.iStatus, Tbl.sName , Tbl.sVoucherType,Tbl.sVoucherNo, Tbl.sEMail,Tbl.IsAddReminder, Tbl.iType, Tbl.YearId
                from (");

                // Builds one UNION ALL block per year id, each reading that year's own tables and
                // tagging its rows with YearId, so reminders from all years appear in one list.
                for (int yearId = 0; yearId <= iCurrentYearId; yearId++)
                {
                    if (Query.Length > 0)
                    {
                        Query += " Union All ";
                    }
                    // Each year has two parts. The first takes reminders with iSequenceNo 0, joins
                    // only the lowest consolidation row of each reminder to its reminder term, and
                    // shows that term's level description as the sequence. The second takes
                    // reminders with a non-zero sequence, keeping only the highest iReminderId per
                    // account, voucher header and sent date. In the first part sVoucherNo lists
                    // every voucher of the reminder as abbreviation:number joined by commas, each
                    // entry cut to 10 characters by the char(10) conversion.
                    Query += string.Format(@"
                SELECT distinct AR.iReminderId, RC.iAccount, RC.iVoucherType, RC.iVoucherHeaderId, AR.iEmailTemplateId,
                IL.sLayout as EmailTempName,
                AR.iSMSTemplateId, AR.iSentDate, rtd.sLevelDescription iSequenceNo, RC.iStatus, 
                AC.sName , RC.sVoucherType , 
                (SELECT STUFF((SELECT ',' + rtrim(convert(char(10),c.sAbbr +':'+b.sVoucherNo)) FROM   tCore_Reminders_Consolidation_{4} b 
                left join cCore_Vouchers_{4} c on c.iVoucherType = b.iVoucherType
                WHERE  AR.iReminderId = b.iReminderId FOR XML PATH('')),1,1,'')) sVoucherNo, 
                AC.sEMail, case when isnull(RC.iReminderTermDetailId,0) > 0 then 0 else 1 end IsAddReminder,
                ISNULL(iType,case when isnull(RC.iReminderTermDetailId,0) > 0 then 0 else 1 end) as iType, {4} YearId
                FROM tCore_Reminders_{4} AR 
                left join (select * from tCore_Reminders_Consolidation_{4} where iReminderConsId in (select min(iReminderConsId) 
	                from tCore_Reminders_Consolidation_{4} where {8} group by iReminderId))RC on RC.iReminderId = AR.iReminderId                 
                JOIN vmCore_Account AC ON AC.iMasterId = RC.iAccount
                LEFT JOIN cCore_InvoiceLayout_{4} IL ON IL.iLayoutId = AR.iEmailTemplateId AND IL.iReportId = 2000 
                inner join mCore_ReminderTermsDetails rtd on rtd.iRTDetailsId = isnull(RC.iReminderTermDetailId,0)
                WHERE {1}  
                AND (RC.iStatus not in ({5},{6})) 
                and AR.iSequenceNo = 0
                AND ({0} = 0 OR RC.iAccount = {0})
                AND (AR.iSentDate >= {2} OR {2} = 0)
                AND (AR.iSentDate <= {3} OR {3} = 0) {7} 
               
                Union all
                
                SELECT distinct AR.iReminderId, RC.iAccount, isnull(RC.iVoucherType,0) iVoucherType, RC.iVoucherHeaderId, AR.iEmailTemplateId,
                IL.sLayout as EmailTempName,
                AR.iSMSTemplateId, AR.iSentDate, cast (AR.iSequenceNo as varchar(20)) iSequenceNo, RC.iStatus, 
                AC.sName , isnull(RC.sVoucherType,'') sVoucherType, isnull(RC.sVoucherNo,'') sVoucherNo, AC.sEMail,
                case when isnull(RC.iReminderTermDetailId,0) > 0 then 0 else 1 end IsAddReminder,
                ISNULL(iType,case when isnull(RC.iReminderTermDetailId,0) > 0 then 0 else 1 end) as iType, {4} YearId
                FROM tCore_Reminders_{4} AR left join 
                tCore_Reminders_Consolidation_{4} RC on RC.iReminderId = AR.iReminderId
                JOIN vmCore_Account AC ON AC.iMasterId = RC.iAccount
                LEFT JOIN cCore_InvoiceLayout_{4} IL ON IL.iLayoutId = AR.iEmailTemplateId AND IL.iReportId = 2000 
                WHERE AR.iReminderId IN 
                (   SELECT  max(AR.iReminderId) 
                    FROM tCore_Reminders_{4} AR left join 
                    tCore_Reminders_Consolidation_{4} RC on RC.iReminderId = AR.iReminderId
                    WHERE {1} --(RC.iStatus = {1} OR {1} = 5) 
                    AND (RC.iStatus not in ({5},{6})) 
                    and AR.iSequenceNo <> 0
                    AND ({0} = 0 OR RC.iAccount = {0})
                    AND (AR.iSentDate >= {2} OR {2} = 0)
                    AND (AR.iSentDate <= {3} OR {3} = 0) {7} 
                    group by RC.iAccount, RC.iVoucherHeaderId,AR.iSentDate  )", iAccountId, statuscondition, iFromDate, iToDate, yearId, (int)ReminderStatus.Deleted, (int)ReminderStatus.Moved, accTypecondition, reminderConstatuscondition);
                }

                // Offset is (iPageNo - 1) * 25, so page 3 returns rows 51 to 75. Because iPageNo
                // is uint the subtraction is done as long, and page 0 gives -25, which returns the
                // same rows as page 1.
                sbQuery.Append(string.Format(@" {0}) Tbl
                ) OuterTble where OuterTble.RowNo > {1} ", Query, (iPageNo - 1) * iPageSize));

                // Second result set in the same batch: total row count over the same union, read
                // after NextResult to compute the page count.
                sbQuery.Append(string.Format(" select count(CountTbl.iReminderId) TotalCount from ({0}) CountTbl", Query));

                objDr = m_objDB.ExecuteReader(CommandType.Text, sbQuery.ToString());
                while (objDr.Read())
                {
                    objStReminder = new AddReminderStruct();
                    objStReminder.ReminderId = Convert.ToInt32(objDr["iReminderId"]);
                    objStReminder.AccountNo = Convert.ToInt32(objDr["iAccount"]);
                    objStReminder.VoucherTypeId = Convert.ToInt32(objDr["iVoucherType"]);
                    objStReminder.VoucherId = Convert.ToInt32(objDr["iVoucherHeaderId"]);
                    objStReminder.EmailTemplateId = Convert.ToInt32(objDr["iEmailTemplateId"]);
                    objStReminder.EmailTemplate = objDr["EmailTempName"].ToString();
                    objStReminder.SMSTemplateId = Convert.ToInt32(objDr["iSMSTemplateId"]);
                    objStReminder.AccountName = objDr["sName"].ToString();
                    // DueDate is filled from iSentDate, not from a due date column.
                    objStReminder.DueDate = Convert.ToInt32(objDr["iSentDate"]);
                    objStReminder.IsAddReminder = Convert.ToBoolean(objDr["IsAddReminder"]);
                    objStReminder.EmailId = objDr["sEMail"].ToString();
                    objStReminder.VoucherNo = objDr["sVoucherNo"].ToString();
                    objStReminder.VoucherType = objDr["sVoucherType"].ToString();
                    // Read as a string because the first union part returns the term level
                    // description in this column.
                    objStReminder.SequenceNo = Convert.ToString(objDr["iSequenceNo"]);
                    objStReminder.Status = Convert.ToInt32(objDr["iStatus"]);
                    objStReminder.eReminderType = (ReminderType)Convert.ToInt16(objDr["iType"]);
                    objStReminder.ReminderType = EnumUtils.DescriptionOf((ReminderType)(Convert.ToInt16(objDr["iType"])));
                    objStReminder.YearId = Convert.ToInt32(objDr["YearId"]);
                    objStReminder.SentStatus = ((ReminderStatus)objStReminder.Status).ToString();
                    arrStReminder.Add(objStReminder);
                }
                if (objDr.NextResult())
                {
                    while (objDr.Read())
                    { iPageCount = (int)Math.Ceiling(Convert.ToDecimal(Convert.ToInt32(objDr[0])) / Convert.ToDecimal(iPageSize)); }
                }
                objDr.Close();
                objDr.Dispose();
                strErrorMsg = "";
                iResult = 0;
            }
            catch (Exception e)
            {
                strErrorMsg = e.Message;
                iResult = -1;
            }
            finally
            {
                SecLog.ActionType = AuditActionType.Update;
                SecLog.ActionId = LogActions.ViewEnd;
                Utils.UpdateLog(SecLog, iCompanyId, iUserLogLogId, m_objCalType);

                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
                // Added in finally, so both entries are present even after an exception; in that
                // case the page count stays 0 when the count query never ran.
                lstStatus.Add(iResult);
                lstStatus.Add(iPageCount);
            }

            return arrStReminder.ToArray();
        }

        /// <summary>
        /// Sets iStatus to the given Status on the consolidation rows of every reminder id in the
        /// comma-separated list. iErrorNo ends as 0 on success even though it briefly holds the row
        /// count, and -1 on error.
        /// </summary>
        public void changeStatusToSent_SendReminders(int iCompanyId, int LogId, ActionSource ActionSrc
            , string strIds, short Status, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objConn = null;
            string Query = string.Empty;
            int iToday = new Date().GetToday(m_objCalType).Value;
            SecurityLog SecLog = new SecurityLog();
            SecLog.ModuleId = MenuTypes.ReminderLetters;
            SecLog.ScreenId = 2;
            SecLog.RecordId = 0;
            SecLog.Source = ActionSrc;
            SecLog.LogId = LogId;
            SecLog.ActionType = AuditActionType.Add;
            SecLog.ActionId = LogActions.Delete;
            Utilities Utils = new Utilities();
            int iUserLogLogId = Utils.UpdateLog(SecLog, iCompanyId, 0, m_objCalType);
            try
            {
                objConn = m_objDB.CreateConnection();
                objConn.Open();
                // Ids go through GetSafeIdList, so non-numeric entries are dropped. If none remain
                // the text reads "in()", which the server rejects, and the call reports -1.
                Query = string.Format(@"UPDATE tCore_Reminders_Consolidation_{0} SET iStatus = {1}  
                    WHERE iReminderId in({2})", FConvert.GetYearId(iCompanyId), Status, GetSafeIdList(strIds));
                iErrorNo = m_objDB.ExecuteNonQuery(CommandType.Text, Query);
                strErrorMsg = "";
                iErrorNo = 0;
            }
            catch (Exception e)
            {
                strErrorMsg = e.Message;
                iErrorNo = -1;
            }
            finally
            {
                SecLog.ActionType = AuditActionType.Update;
                SecLog.ActionId = LogActions.None;
                Utils.UpdateLog(SecLog, iCompanyId, iUserLogLogId, m_objCalType);
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
            }
        }
        
        /// <summary>
        /// Returns account rows from vmCore_Account for the listed master ids: an empty array when
        /// none match and null on any error. Each reader value is converted without null checks, so
        /// a null date, number or non-numeric pin in any row throws and the whole call returns
        /// null.
        /// </summary>
        public AccountDetails[] getAccountDetails(int iCompanyId, string strAccIds,ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objConn = null;
            IDataReader objDr = null;
            string Query = string.Empty;
            List<AccountDetails> arrStAccountDetails = new List<AccountDetails>();
            try
            {
                objConn = m_objDB.CreateConnection();
                objConn.Open();
                Query = string.Format("select * from vmCore_Account where iMasterId in ({0})", GetSafeIdList(strAccIds));
                objDr = m_objDB.ExecuteReader(CommandType.Text, Query);
                while (objDr.Read())
                {
                    AccountDetails objStAccountDetails = new AccountDetails
                    {
                        AccountCode = objDr["sCode"].ToString(),
                        AccountId = Convert.ToInt32(objDr["iMasterId"]),
                        AccountName = objDr["sName"].ToString(),
                        AccountType = objDr["iAccountType"].ToString(),
                        CityName1 = objDr["iCity1Name"].ToString(),
                        CityName2 = objDr["iCity2Name"].ToString(),                                                
                        ConsolidationMethod = objDr["iConsolidationmethod"].ToString(),
                        CreatedByName = objDr["iCreatedByName"].ToString(),
                        CreatedDate = Convert.ToDateTime(objDr["iCreatedDate"]),
                        CreditDays = Convert.ToInt32(objDr["iCreditDays"]),
                        CreditLimit = Convert.ToDecimal(objDr["fCreditLimit"]),
                        DebitCreditProposal = objDr["iDebitCreditproposal"].ToString(),
                        DebitCreditRequired = objDr["iDebitCreditproposal"].ToString(),
                        DefaultCurrencyName = objDr["iDefaultcurrencyName"].ToString(),
                        DelivaryAddress1 = objDr["sDeliveryaddress"].ToString(),
                        EmailId = objDr["sEmail"].ToString(),
                        ExchangeAdjustmentGainACName = objDr["iExchangeAdjustmentGainACName"].ToString(),
                        ExchangeAdjustmentLossACName = objDr["iExchangeAdjustmentLossACName"].ToString(),
                        FinanceChargeTermsName = objDr["iFinancechargetermsName"].ToString(),                        
                        ModifiedByName = objDr["iModifiedByName"].ToString(),
                        ModifiedDate = Convert.ToDateTime(objDr["iModifiedDate"]),
                        PaymentTermsName = objDr["iPaymenttermsName"].ToString(),
                        Pin1 = Convert.ToInt32(objDr["sPin1"].ToString()),
                        Pin2 = Convert.ToInt32(objDr["sPin2"].ToString()),
                        PrimaryAccountName = objDr["iPrimaryAccountName"].ToString(),
                        ReminderTermsName = objDr["iReminderTermsName"].ToString()                        
                    };
                    arrStAccountDetails.Add(objStAccountDetails);
                }
                objDr.Close();
                objDr.Dispose();
                objConn.Close();
                return arrStAccountDetails.ToArray();
            }
            catch (Exception e)
            {
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
                strErrorMsg = e.Message;
                iErrorNo = -1;
                return null;
            }
        }        

        /// <summary>
        /// Turns a comma-separated string into a list of integers only: " 4, x,7" becomes "4,7".
        /// Entries that fail int.TryParse after trimming are dropped, duplicates are kept, and null
        /// or empty input gives an empty string.
        /// </summary>
        private static string GetSafeIdList(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
            {
                return string.Empty;
            }
            List<int> lstIds = new List<int>();
            foreach (string strId in strIds.Split(','))
            {
                int iId;
                if (int.TryParse(strId.Trim(), out iId))
                {
                    lstIds.Add(iId);
                }
            }
            return string.Join(",", lstIds);
        }
        
    }
}
