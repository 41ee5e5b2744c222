/*
 * Stores and reads reminder terms, which are a header row in mCore_ReminderTerms plus level rows
 * in mCore_ReminderTermsDetails. The class also lists the template fields and SMS templates that
 * reminder levels can point to. Each public method fetches the company database, brackets its work
 * with Start and End audit entries through Utilities.UpdateLog, and reports failure through
 * iErrorNo and strErrorMsg. Saving writes the header and then the details on one transaction, then
 * reloads the stored term through getRemiderTermsDetailsById. Deletes only set bMarkDeleted, and
 * they are refused while accounts or the current year's reminder consolidation rows still use the
 * term.
 */
using System;
using System.Data;
using System.Net.Mail;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.ServiceModel;
using System.Collections.Generic;
using System.Data.Common;

using Focus.Common.BL;
using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CreditManagement.BL
{
    public class ReminderTerms: IReminderTerms
    {
        /// <summary>
        /// Each public method reassigns this shared field, and several of them clear it in their
        /// finally block, so it holds nothing useful between calls.
        /// </summary>
        Database objDB;
        /// <summary>
        /// Passed to every UpdateLog call. Nothing in this class assigns it, so callers set it
        /// before use.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Upserts the header, then saves the detail rows on the same transaction. On success the
        /// ref argument is replaced by a fresh read of the stored term. Error codes: -1 means a
        /// failure; otherwise the value left by the detail save and the reload, normally 0, is
        /// returned.
        /// </summary>
        public void saveReminderTerms(int iCompanyId, int LogId, ActionSource ActionSrc, ref ReminderTermsDs objReminderTerm, ref int iErrorNo, ref string strErrorMsg)
        {
            // This starting value is overwritten by saveReminderTermsDetails with 0 or -1 before
            // the result is checked.
            iErrorNo = 1;
            SecurityLog objSecurityLog = new SecurityLog();
            objSecurityLog.ModuleId = MenuTypes.CreditManagement;
            objSecurityLog.ScreenId = 2;
            objSecurityLog.RecordId = objReminderTerm.ReminderId;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.Start;
            objSecurityLog.ActionId = LogActions.CommonActions;

            Utilities objUtilities = new Utilities();
            // The id returned here ties the later End entries to this Start entry.
            int iActivityLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, 0, m_objCalType);

            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbTransaction dbTransaction = null;
            DbCommand dbCommand = null;

            // A ReminderId of 0 is sent as -1, so the existence check finds no row and the INSERT
            // branch runs. SELECT @@IDENTITY then returns the new key. For example, a ReminderId
            // of 7 that already exists takes the UPDATE branch, which returns 7 itself. The code
            // is bound through @ReminderCode.
            string strSaveQuery = string.Format(@"
            IF NOT EXISTS(SELECT iReminderTermId  FROM [mCore_ReminderTerms] WHERE iReminderTermId = {0})  
            BEGIN             
		        INSERT INTO mCore_ReminderTerms (sReminderCode, iLocationId, iCreatedDate, iModifiedDate, bMarkDeleted,iCreatedBy, iModifiedBy) 
                VALUES (@ReminderCode, {2}, {3}, {4}, '{5}',{6},{7});;  
		        SELECT @@IDENTITY;     
            END         
            ELSE  
            BEGIN     
		        UPDATE mCore_ReminderTerms SET sReminderCode = @ReminderCode, iModifiedDate = {4}, iModifiedBy = {7} WHERE iReminderTermId = {0} ;        
		        SELECT {0};
            END   ", objReminderTerm.ReminderId == 0 ? -1 : objReminderTerm.ReminderId, objReminderTerm.ReminderCode,
                objReminderTerm.LocationId, objReminderTerm.CreatedDate, objReminderTerm.ModifiedDate, objReminderTerm.MarkDeleted,
                   objReminderTerm.CreatedBy, objReminderTerm.ModifiedBy);
            using (DbConnection dbConnection = objDB.CreateConnection())
            {
                try
                {
                    dbConnection.Open();
                    // One ReadCommitted transaction covers the header and every detail row, so a
                    // failed detail can undo the header insert too.
                    dbTransaction = dbConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    dbCommand = objDB.DbProviderFactory.CreateCommand();
                    objDB.AddInParameter(dbCommand, "@ReminderCode", DbType.String, objReminderTerm.ReminderCode);
                    dbCommand.CommandText = strSaveQuery;
                    // Whichever branch ran, the scalar is the header key that the detail rows are
                    // written under.
                    int iTempReminderTermId = Convert.ToInt32(objDB.ExecuteScalar(dbCommand, dbTransaction));
                    // The detail save catches its own exceptions and signals failure only through
                    // iErrorNo, so the check below is the only place its failure leads to a
                    // rollback.
                    saveReminderTermsDetails(ref dbTransaction, iCompanyId, LogId, ActionSrc, objDB, iTempReminderTermId,
                        objReminderTerm.listReminderTermsDetails, ref iErrorNo, ref strErrorMsg);

                    if (iErrorNo == -1)
                    {
                        dbTransaction.Rollback();
                    }
                    else
                    {
                        dbTransaction.Commit();
                        objReminderTerm.ReminderId = iTempReminderTermId;
                        // The reload returns only details whose bMarkDeleted is No, and always at
                        // least one entry. It also reuses and clears objDB.
                        objReminderTerm = getRemiderTermsDetailsById(iCompanyId, LogId, ActionSrc,
                                     iTempReminderTermId, ref iErrorNo, ref strErrorMsg);

                    }
                    // The finally block writes an End entry as well, so an End record exists even
                    // when an exception skips this point.
                    objSecurityLog.ActionType = AuditActionType.End;
                    objSecurityLog.ActionId = LogActions.CommonActions;
                    objUtilities.UpdateLog(objSecurityLog, iCompanyId, iActivityLogId, m_objCalType);
                }
                catch (Exception objException)
                {
                    // Any exception here, including one from the reload, rolls the transaction
                    // back when one was opened and reports -1 with the full exception text.
                    iErrorNo = -1;
                    strErrorMsg = objException.ToString();
                    if (dbTransaction != null)
                        dbTransaction.Rollback();
                }
                finally
                {
                    objSecurityLog.ActionType = AuditActionType.End;
                    objSecurityLog.ActionId = LogActions.CommonActions;
                    objUtilities.UpdateLog(objSecurityLog, iCompanyId, iActivityLogId, m_objCalType);
                    dbCommand = null;
                    if (dbConnection.State == ConnectionState.Open)
                    {
                        dbConnection.Close();
                    }
                    objDB = null;
                }

            }

        }
        /// <summary>
        /// Runs on the caller's open transaction and does not commit or roll back itself. Rows with
        /// a positive ReminderDetailId are updated in place; all others are inserted under
        /// iReminderId. The first failing row stops the loop and sets -1.
        /// </summary>
        private void saveReminderTermsDetails(ref DbTransaction dbTransaction, int iCompanyId, int LogId, ActionSource ActionSrc,
                    Database objDB, int iReminderId, List< ReminderTermsDetailsDs> objReminderTermsDet, ref int iErrorNo, ref string strErrorMsg)
        {
            DbCommand dbCommand = null;

            SecurityLog objSecurityLog = new SecurityLog();
            objSecurityLog.ModuleId = MenuTypes.CreditManagement;
            objSecurityLog.ScreenId = 2;
            objSecurityLog.RecordId = 0;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.Start;
            objSecurityLog.ActionId = LogActions.CommonActions;

            Utilities objUtilities = new Utilities();
            int iActivityLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, 0, m_objCalType);
            try
            {
                string strQuery = string.Empty;
                // An empty list skips the loop and still reports success (0).
                for (int i = 0; i < objReminderTermsDet.Count; i++)
                {
                    if (objReminderTermsDet[i].ReminderDetailId > 0)
                    {

                        // The level description reaches SQL only through the @sLevelDescription
                        // parameter bound below; the other values are formatted into the text.
                        strQuery = string.Format(@"
                        update mCore_ReminderTermsDetails set sLevelDescription= @sLevelDescription , mMinimumAmt = {1}, 
                        iDueDateType = {2}, iDueDateValue = {3}, iRepeatType={4}, iRepeatTypeValue={5}, 
                        iEmailTemplateId={6}, iSMSTemplateId ={7}, bConfirmBeforePosting='{8}', bMarkDeleted='{9}'
                        where iRTDetailsId = {10}", SentenceValidate.GetValidatedString(Convert.ToString(objReminderTermsDet[i].LevelDescription)),
                        objReminderTermsDet[i].MinAmount,
                        objReminderTermsDet[i].DueDateTypeId, objReminderTermsDet[i].DueDateVal,
                        objReminderTermsDet[i].RepeatTypeId, objReminderTermsDet[i].RepeatTypeVal,
                        objReminderTermsDet[i].EmailTemplateId, objReminderTermsDet[i].SMSTemplateId,
                        objReminderTermsDet[i].IsConfirmBefore, objReminderTermsDet[i].MarkDeleted,
                        objReminderTermsDet[i].ReminderDetailId);

                    }
                    else
                    {

                        strQuery = string.Format(@"INSERT INTO mCore_ReminderTermsDetails 
                        (iReminderTermId, sLevelDescription, mMinimumAmt, iDueDateType, iDueDateValue,  
                        iRepeatType, iRepeatTypeValue,iEmailTemplateId, iSMSTemplateId, bConfirmBeforePosting, 
                        bMarkDeleted) VALUES ({0} ,@sLevelDescription ,{2} ,{3} ,{4},{5} ,{6},{7} ,{8},'{9}','{10}')",
                        iReminderId, SentenceValidate.GetValidatedString(Convert.ToString(objReminderTermsDet[i].LevelDescription)),
                        objReminderTermsDet[i].MinAmount, objReminderTermsDet[i].DueDateTypeId, objReminderTermsDet[i].DueDateVal,
                        objReminderTermsDet[i].RepeatTypeId, objReminderTermsDet[i].RepeatTypeVal,
                        objReminderTermsDet[i].EmailTemplateId, objReminderTermsDet[i].SMSTemplateId,
                        objReminderTermsDet[i].IsConfirmBefore, objReminderTermsDet[i].MarkDeleted);

                    }

                    // A fresh command is built for each row, so the single @sLevelDescription
                    // parameter is never added twice to one command.
                    dbCommand = objDB.DbProviderFactory.CreateCommand();
                    objDB.AddInParameter(dbCommand, "@sLevelDescription", DbType.String);
                    objDB.SetParameterValue(dbCommand, "@sLevelDescription", objReminderTermsDet[i].LevelDescription);
                    dbCommand.CommandType = CommandType.Text;
                    dbCommand.CommandText = strQuery;
                    objDB.ExecuteNonQuery(dbCommand, dbTransaction);
                }
                // Reached only after every row has executed.
                iErrorNo = 0;
                strErrorMsg = "";
            }
            catch (Exception objException)
            {
                iErrorNo = -1;
                strErrorMsg = objException.ToString();
            }
            finally
            {
                objSecurityLog.ActionType = AuditActionType.End;
                objSecurityLog.ActionId = LogActions.CommonActions;
                objUtilities.UpdateLog(objSecurityLog, iCompanyId, iActivityLogId, m_objCalType);
                dbCommand = null;
            }
        }

        /// <summary>
        /// Reads the header row, then its non-deleted detail rows. On success iErrorNo is left as
        /// the caller passed it; on failure it is set to -1 and the object built so far is still
        /// returned.
        /// </summary>
        public ReminderTermsDs getRemiderTermsDetailsById(int iCompanyID, int LogId, ActionSource ActionSrc, int iReminderId,
                                            ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyID, -1, false);
            IDataReader objIDataReader = null;
            DbConnection dbConnection = null;
            List<ReminderTermsDetailsDs> listReminderTermsDetailsDs = new List<ReminderTermsDetailsDs> ();
            string strGetQuery = string.Empty;
            ReminderTermsDs strReminderTermsDs = new ReminderTermsDs();
            ReminderTermsDetailsDs objReminderTermsDetailsDs;
            SecurityLog objSecurityLog = new SecurityLog();
            objSecurityLog.ModuleId = MenuTypes.CreditManagement;
            objSecurityLog.ScreenId = 2;
            objSecurityLog.RecordId = iReminderId;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.Start;
            objSecurityLog.ActionId = LogActions.View;

            Utilities objUtilities = new Utilities();
            int iActivityLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyID, 0, m_objCalType);
            try
            {
                dbConnection = objDB.CreateConnection();
                dbConnection.Open();

                strGetQuery = string.Format(@"select * from mCore_ReminderTerms where iReminderTermId = {0}", iReminderId);
                objIDataReader = objDB.ExecuteReader(CommandType.Text, strGetQuery);
                // If no header row matches, the returned object keeps its default header values,
                // but it still gets a detail list.
                while (objIDataReader.Read())
                {
                    strReminderTermsDs.ReminderId = Convert.ToInt32(objIDataReader["iReminderTermId"]);
                    strReminderTermsDs.ReminderCode = (objIDataReader["sReminderCode"]).ToString();
                    strReminderTermsDs.LocationId = Convert.ToInt32(objIDataReader["iLocationId"]);
                    strReminderTermsDs.CreatedDate = Convert.ToInt64(objIDataReader["iCreatedDate"]);
                    strReminderTermsDs.ModifiedDate = Convert.ToInt64(objIDataReader["iModifiedDate"]);

                }
                objIDataReader.Close();

                strGetQuery = string.Format(@" SELECT  [iRTDetailsId] ,[sLevelDescription] ,[mMinimumAmt] 
                            ,[iDueDateType] ,[iDueDateValue] ,[iRepeatType],[iRepeatTypeValue] 
                            ,[iEmailTemplateId] ,[iSMSTemplateId] ,[bConfirmBeforePosting] 
                            FROM [dbo].[mCore_ReminderTermsDetails] 
                             WHERE   [iReminderTermId] = {0} and bMarkDeleted = {1}", iReminderId, (int)YesNo.No);
                objIDataReader = objDB.ExecuteReader(CommandType.Text, strGetQuery);
                while (objIDataReader.Read())
                {
                    objReminderTermsDetailsDs = new ReminderTermsDetailsDs();
                    objReminderTermsDetailsDs.ReminderDetailId = Convert.ToInt32(objIDataReader["iRTDetailsId"]);
                    objReminderTermsDetailsDs.LevelDescription = (objIDataReader["sLevelDescription"]).ToString();
                    objReminderTermsDetailsDs.MinAmount = Convert.ToDecimal(objIDataReader["mMinimumAmt"]);
                    // Convert.ToByte throws for stored values above 255. The catch block then
                    // returns the object without its detail list.
                    objReminderTermsDetailsDs.DueDateTypeId = Convert.ToByte(objIDataReader["iDueDateType"]);
                    objReminderTermsDetailsDs.DueDateVal = Convert.ToInt32(objIDataReader["iDueDateValue"]);
                    objReminderTermsDetailsDs.RepeatTypeId = Convert.ToByte(objIDataReader["iRepeatType"]);
                    objReminderTermsDetailsDs.RepeatTypeVal = Convert.ToInt32(objIDataReader["iRepeatTypeValue"]);
                    objReminderTermsDetailsDs.EmailTemplateId = Convert.ToInt32(objIDataReader["iEmailTemplateId"]);
                    objReminderTermsDetailsDs.SMSTemplateId = Convert.ToInt32(objIDataReader["iSMSTemplateId"]);
                    objReminderTermsDetailsDs.IsConfirmBefore = Convert.ToBoolean(objIDataReader["bConfirmBeforePosting"]);
                    listReminderTermsDetailsDs.Add(objReminderTermsDetailsDs);
                }

                objIDataReader.Dispose();
                // A term with no active levels still comes back with one blank detail, so the list
                // is never empty.
                if (listReminderTermsDetailsDs.Count <= 0)
                {
                    listReminderTermsDetailsDs.Add(new ReminderTermsDetailsDs());
                }
                strReminderTermsDs.listReminderTermsDetails = listReminderTermsDetailsDs;

                objSecurityLog.ActionType = AuditActionType.End;
                objSecurityLog.ActionId = LogActions.View;
                objUtilities.UpdateLog(objSecurityLog, iCompanyID, iActivityLogId, m_objCalType);

                return strReminderTermsDs;
            }
            catch (Exception objException)
            {
                iErrorNo = -1;
                strErrorMsg = objException.ToString();
                return strReminderTermsDs;
            }
            finally
            {
                objSecurityLog.ActionType = AuditActionType.End;
                objSecurityLog.ActionId = LogActions.CommonActions;
                objUtilities.UpdateLog(objSecurityLog, iCompanyID, iActivityLogId, m_objCalType);
                // The return value was taken before the finally block runs, so clearing this local
                // does not affect what the caller receives.
                strReminderTermsDs = null;
                strGetQuery = null;
                objDB = null;
                if (dbConnection.State != ConnectionState.Closed)
                {
                    dbConnection.Close();
                }

            }
        }

        /// <summary>
        /// Soft-deletes either the whole term or only the listed detail rows. Result codes: 0 means
        /// success, 1 means accounts still use the term, 2 means consolidation rows still reference
        /// it, and -1 means an exception. The -2 start value is overwritten on every path that
        /// completes.
        /// </summary>
        public void deleteReminderTermById(int iCompanyId, int LogId, ActionSource ActionSrc, int iReminderId, List<int> lstReminderDetIds, bool bIsTotalReminderTermsDel, ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection dbConnection = null;
            string strDeleteQuery = string.Empty;
            iErrorNo = -2;
            SecurityLog objSecurityLog = new SecurityLog();
            objSecurityLog.ModuleId = MenuTypes.CreditManagement;
            objSecurityLog.ScreenId = 2;
            objSecurityLog.RecordId = iReminderId;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.Start;
            objSecurityLog.ActionId = LogActions.DeleteReminder;

            Utilities objUtilities = new Utilities();
            int iActivityLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, 0, m_objCalType);
            try
            {
                dbConnection = objDB.CreateConnection();
                dbConnection.Open();
                if (bIsTotalReminderTermsDel)
                {
                    // Any account still assigned this term blocks the whole delete, and nothing is
                    // changed.
                    strDeleteQuery = string.Format(@"select Count(*) from vmCore_Account where iReminderTerms ={0}", iReminderId);
                    if (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strDeleteQuery)) > 0)
                    {
                        iErrorNo = 1; return;
                    }
                    else
                    {
                        // Only the consolidation table for the year returned by FConvert.GetYearId
                        // is checked. Its name is built from the year id.
                        strDeleteQuery = string.Format(@"
                        select COUNT(*) from  tCore_Reminders_Consolidation_{0} where iReminderTermDetailId in(
                        select iRTDetailsId from mCore_ReminderTermsDetails where iReminderTermId={1})"
                        , FConvert.GetYearId(iCompanyId), iReminderId);
                        if (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strDeleteQuery)) > 0)
                        {
                            iErrorNo = 2; return;
                        }
                        // Details and header are flagged in one batch. The trailing select 0
                        // becomes the success code.
                        strDeleteQuery = string.Format(@"
                        update mCore_ReminderTermsDetails set  bMarkDeleted = {1} where iReminderTermId ={0};
                        update mCore_ReminderTerms set  bMarkDeleted = {1} where iReminderTermId ={0}
                        select 0;", iReminderId, (int)YesNo.Yes);
                        iErrorNo = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strDeleteQuery));
                    }
                }
                else
                {
                    int iDeleteSuccessCount = 0;
                    // Each id is checked and flagged on its own, so rows that pass stay deleted
                    // even when others are refused. For example, with 3 ids of which 1 is
                    // referenced, 2 rows are flagged, the count is 2 instead of 3, and the result
                    // is 2. An empty list gives 0 == 0 and reports success.
                    for (int i = 0; i < lstReminderDetIds.Count; i++)
                    {
                        strDeleteQuery = string.Format(@"
                        if not exists(select * from tCore_Reminders_Consolidation_{0} where iReminderTermDetailId = {1})
                        begin
                            update mCore_ReminderTermsDetails set  bMarkDeleted = {2} where iRTDetailsId ={1};select 0;
                        end
                        else
                        begin
                            select 2;
                        end", FConvert.GetYearId(iCompanyId), lstReminderDetIds[i], (int)YesNo.Yes);

                        iErrorNo = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strDeleteQuery));
                        iDeleteSuccessCount = iErrorNo == 0 ? iDeleteSuccessCount + 1 : iDeleteSuccessCount;
                    }
                    iErrorNo = lstReminderDetIds.Count == iDeleteSuccessCount ? 0 : 2;
                }

                objSecurityLog.ActionType = AuditActionType.End;
                objSecurityLog.ActionId = LogActions.DeleteReminder;
                objUtilities.UpdateLog(objSecurityLog, iCompanyId, iActivityLogId, m_objCalType);

            }
            catch (Exception objException)
            {
                iErrorNo = -1;
                strErrorMsg = objException.ToString();
            }
            finally
            {
                objSecurityLog.ActionType = AuditActionType.End;
                objSecurityLog.ActionId = LogActions.CommonActions;
                objUtilities.UpdateLog(objSecurityLog, iCompanyId, iActivityLogId, m_objCalType);

                if (dbConnection.State != ConnectionState.Closed)
                {
                    dbConnection.Close();
                }
                objDB = null;
            }
        }
        /// <summary>
        /// Returns column names that email templates can use as fields. On failure it returns null
        /// with only the exception message, and on success iErrorNo is left unchanged.
        /// </summary>
        public EmailTemplateFields GetEmailTemplateFields(int iCompanyId, int LogId, ActionSource ActionSrc, ref int iErrorNo, ref string strErrorMsg)
        {
            SecurityLog objSecurityLog = new SecurityLog();
            objSecurityLog.ModuleId = MenuTypes.CreditManagement;
            objSecurityLog.ScreenId = 2;
            objSecurityLog.RecordId = 0;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.Start;
            objSecurityLog.ActionId = LogActions.ViewVouchers;

            Utilities objUtilities = new Utilities();
            int iActivityLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, 0, m_objCalType);

            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection dbConnection = null;

            EmailTemplateFields objEmailTemplateFields = new EmailTemplateFields();
            try
            {
                List<FieldValuePair> listVoucherFieldValuePair = new List<FieldValuePair>();
                List<FieldValuePair> listAccountFieldValuePair = new List<FieldValuePair>();
                
                dbConnection = objDB.CreateConnection();
                dbConnection.Open();
                // The batch returns two result sets, account columns first and voucher columns
                // second. The table name for the voucher columns carries the year id.
                string strGetQuery = string.Format(@"select COLUMN_NAME 'AccountFields' from INFORMATION_SCHEMA.COLUMNS
                 where TABLE_NAME = 'vmCore_Account' ;                 
                 select COLUMN_NAME 'VoucherFields' from INFORMATION_SCHEMA.COLUMNS
                 where TABLE_NAME = 'cCore_Vouchers_{0}';", FConvert.GetYearId(iCompanyId));
                IDataReader objIDataReader = objDB.ExecuteReader(CommandType.Text, strGetQuery);
                // This loop walks the first result set, the vmCore_Account columns, and sets only
                // FieldName on each pair.
                while (objIDataReader.Read())
                {
                    FieldValuePair objFieldValuePair = new FieldValuePair();
                    objFieldValuePair.FieldName = objIDataReader["AccountFields"].ToString();                    
                    listAccountFieldValuePair.Add(objFieldValuePair);
                }
                objEmailTemplateFields.arrAccountFieldValuePairs = listAccountFieldValuePair.ToArray();
                objEmailTemplateFields.arrVoucherFieldValuePairs = listVoucherFieldValuePair.ToArray();
                objIDataReader.Close();
                objSecurityLog.ActionType = AuditActionType.End;
                objSecurityLog.ActionId = LogActions.ViewVouchers;
                objUtilities.UpdateLog(objSecurityLog, iCompanyId, iActivityLogId, m_objCalType);
                return objEmailTemplateFields;
            }
            catch (Exception objException)
            {
                iErrorNo = -1;
                strErrorMsg = objException.Message;
                return null;
            }
            finally
            {
                if (dbConnection.State == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// Lists id and name pairs from cCore_MasterCustomTemplate for one template screen. It
        /// returns an empty list when nothing matches and null on failure, setting iErrorNo to 0 or
        /// -1 accordingly.
        /// </summary>
        public List<IdNamePair> GetSMSTemplates(int iCompanyId, int LogId, ActionSource ActionSrc, byte iTemplateScreenId, ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection dbConnection = null;
            try
            {
                SecurityLog objSecurityLog = new SecurityLog();
                objSecurityLog.ModuleId = MenuTypes.CreditManagement;
                // The audit screen is the requested template screen, not the fixed screen 2 that
                // the other methods log.
                objSecurityLog.ScreenId = (int)iTemplateScreenId;
                objSecurityLog.RecordId = 0;
                objSecurityLog.Source = ActionSrc;
                objSecurityLog.LogId = LogId;
                objSecurityLog.ActionType = AuditActionType.Start;
                objSecurityLog.ActionId = LogActions.ViewTemplates;

                Utilities objUtilities = new Utilities();
                int iActivityLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, 0, m_objCalType);
                List<IdNamePair> listIdNamePair = new List<IdNamePair>();
                dbConnection = objDB.CreateConnection();
                dbConnection.Open();
                string strGetQuery = string.Format(@"select *  from cCore_MasterCustomTemplate where  iTemplateScreen ={0}", (int)iTemplateScreenId);
                IDataReader objIDataReader = objDB.ExecuteReader(CommandType.Text, strGetQuery);

                while (objIDataReader.Read())
                {
                    IdNamePair objIdNamePair = new IdNamePair();
                    objIdNamePair.Name = (objIDataReader["sTemplateName"]).ToString();
                    objIdNamePair.ID = Convert.ToInt32(objIDataReader["iTemplateId"]);
                    listIdNamePair.Add(objIdNamePair);
                }
                objIDataReader.Close();
                iErrorNo = 0;
                strErrorMsg = "";
                objSecurityLog.ActionType = AuditActionType.End;
                objSecurityLog.ActionId = LogActions.ViewTemplates;
                objUtilities.UpdateLog(objSecurityLog, iCompanyId, iActivityLogId, m_objCalType);
                return listIdNamePair;
            }
            catch (Exception objException)
            {
                iErrorNo = -1;
                strErrorMsg = objException.Message;
                return null;
            }
            finally
            {
                if (dbConnection.State == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
            }
        }
    }
}
