/*
 * Walks each selected reminder level and steps through repeat dates built from that level's terms
 * until one equals today. On a match it saves a reminder header, a consolidation row and one
 * detail row per transaction in a single database transaction. Unless the terms ask for
 * confirmation first, it then looks up the account's email, sends email and/or SMS, and marks the
 * reminder successful if either one went out. SaveAutoReminders returns the new reminder id, 0
 * when a matching reminder already exists, or -1 on failure. The caller stops work on a level for
 * any result that is not positive. Table names carry the company's year id from
 * FConvert.GetYearId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CreditManagement.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CreditManagement.BL
{
    public partial class AddReminder : IAddReminder
    {
        #region Private Declarations

        #region Old_code
        /// <summary>
        /// Only the first term row matching a level's ReminderDetailsId is read. If a level has no
        /// matching row, indexing [0] throws, and the outer catch logs it and ends processing of
        /// all remaining levels. No error is rethrown or returned to the caller.
        /// </summary>
        private void CalculateReminderDatefromSelectedLevels_old(int iCompanyId, int LogId, ActionSource ActionSrc, int iToday,
            List<ReminderTermsDetailsDs> lstAllReminderLevels, List<ReminderLevelsNDate> lstSelectedReminderLevels,
            RemindersConsolidated objRmdrCons, List<ReminderDetails> lstRmdrDetails, int iLocationId, int iCreatedBy,
            SMTPSettings objSMTPSettings, bool bIsMailNow)
        {
            FConvert.LogFile("RemindersLog.txt", "Method: CalculateReminderDatefromSelectedLevels Called");
            // The save and send calls overwrite these by ref, and their values are not passed back
            // out of this method.
            int iErrNo = 0; string strErrMsg = string.Empty;
            // These flags are assigned only when a template id is positive, so otherwise they keep
            // whatever value an earlier level left in them.
            bool IsEmailSent = false, IsSMSSent = false;

            try
            {
                //Looping for each selected Remindrs.. dates in method Ex.1st Remind,2nd Remind..... 
                //this is for multireminders.
                for (int levelcount = 0; levelcount < lstSelectedReminderLevels.Count; levelcount++)
                {
                    //Each Remind may/may not have corelated ReminderTerms thats why Array of ReminderTermsDetails is used
                    ReminderTermsDetailsDs[] AutoReminders8TermsDetails = lstAllReminderLevels.Where(p => p.ReminderDetailId == Convert.ToInt32(lstSelectedReminderLevels[levelcount].ReminderDetailsId)).ToArray();

                    // j counts repeat steps, and the offset passed on is j times RepeatTypeVal.
                    // For example, with RepeatTypeVal 7, j = 0, 1, 2 gives offsets 0, 7, 14 from
                    // the level's ReminderDate.
                    int iReminderdate = 0; int j = 0;
                    // The body runs at least once, and the loop goes on while the computed date
                    // has not passed iToday.
                    do
                    {
                        //Calculate the forst reminderday from the selected ReminderDate for each level.
                        iReminderdate = GetSendReminderDate(iCompanyId, lstSelectedReminderLevels[levelcount].ReminderDate, AutoReminders8TermsDetails[0].RepeatTypeId, j * AutoReminders8TermsDetails[0].RepeatTypeVal, j);

                        // Only an exact match with today creates a reminder, so dates before today
                        // are skipped without saving anything.
                        if (iToday == iReminderdate) // Compare with Today
                        {
                            //ReminderStatus == ConfirmBefore/Auto 
                            Int16 iStatus = AutoReminders8TermsDetails[0].IsConfirmBefore == true ?
                                (Int16)ReminderStatus.ConfirmBefore : (Int16)ReminderStatus.Auto;

                            // CreatedDate and ModifiedDate both come from the current time in the
                            // m_objCalType calendar. SentDate is the matched repeat date.
                            Reminders objReminder = new Reminders
                            {
                                CreatedDate = new FDateTime().NowLong(m_objCalType),
                                ModifiedDate = new FDateTime().NowLong(m_objCalType),
                                SentDate = iReminderdate,
                                LocationId = iLocationId,
                                CreatedBy = iCreatedBy,
                                ModifiedBy = iCreatedBy,
                                EmailTemplateId = AutoReminders8TermsDetails[0].EmailTemplateId,
                                SMSTemplateId = AutoReminders8TermsDetails[0].SMSTemplateId
                            };
                            // The same consolidation object is shared by every level, so its term
                            // detail id and status are overwritten here before each save.
                            objRmdrCons.ReminderTermDetailId = AutoReminders8TermsDetails[0].ReminderDetailId;
                            objRmdrCons.Status = iStatus;

                            //Save Reminders, Reminders_Consolidation, Reminders_Detail tables in core schema.
                            int ireminderId = SaveAutoReminders(iCompanyId, objReminder, objRmdrCons, lstRmdrDetails, iStatus, ref iErrNo, ref strErrMsg);

                            //If ConfirmBefore break here and gets into confirmation mode.
                            if (ireminderId <= 0 || AutoReminders8TermsDetails[0].IsConfirmBefore == true)
                            {
                                // This leaves the repeat loop for this level and moves on to the
                                // next one. It happens when the save returned 0 (a duplicate) or
                                // -1, or when the reminder waits for confirmation.
                                break;
                            }
                            else
                            {

                                #region Mail/SmsSending Logic
                                // tQapp_Accounts iMasterId equals to vmCore_Account iMasterId
                                string strToMail = string.Empty;
                                // The account email is read from vmCore_Account by the AccountId
                                // held in the shared consolidation object.
                                Microsoft.Practices.EnterpriseLibrary.Data.Database dbObj = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                                string strEmailQuery = "select  sEMail from vmCore_Account where iMasterId=" + objRmdrCons.AccountId + "";
                                using (System.Data.Common.DbConnection connection = dbObj.CreateConnection())
                                {
                                    connection.Open();
                                    // A failure here goes to the outer catch, which ends
                                    // processing of every remaining level.
                                    strToMail = dbObj.ExecuteScalar(CommandType.Text, strEmailQuery).ToString();
                                    connection.Close();
                                }

                                // Each channel is tried only when its template id is positive, so
                                // a level can send email, SMS, both or neither.
                                if (AutoReminders8TermsDetails[0].EmailTemplateId > 0)
                                {
                                    IsEmailSent = FormEmailTemplateAndSendEmail(iCompanyId, ireminderId, objRmdrCons.AccountId, AutoReminders8TermsDetails[0].EmailTemplateId, strToMail, ref iErrNo, ref strErrMsg, objSMTPSettings);
                                }

                                if (AutoReminders8TermsDetails[0].SMSTemplateId > 0)
                                {
                                    IsSMSSent = FormSMSMessageAndSendSMS(iCompanyId, ireminderId, objRmdrCons.AccountId, AutoReminders8TermsDetails[0].SMSTemplateId, iCreatedBy, ref iErrNo, ref strErrMsg);
                                }

                                // Sending on either channel is enough to mark the reminder
                                // Success. If neither channel sent anything, the status set at
                                // save time is left unchanged.
                                if (IsSMSSent || IsEmailSent)
                                {
                                    UpdateReminderStatus(iCompanyId, ireminderId, ReminderStatus.Success);
                                }
                                else
                                {
                                    break;
                                }
                                #endregion

                            }
                            // Once a repeat date has matched today, the level is finished whatever
                            // the outcome.
                            break;
                        }//here i/p date doesn't equal iRemDate
                        // No match yet, so the next repeat offset is tried.
                        j++;

                    } while (iReminderdate <= iToday); //if iRemindeDate crossed Today's date break.
                }
            }
            catch (Exception exp)
            {
                // Any exception is logged with the method name and company id and then swallowed.
                FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ",
                    MethodBase.GetCurrentMethod().Name, iCompanyId, exp.Message));
            }
        }

        #endregion
        #endregion

        #region Overridden Methods

        #region Common

        #region SaveAutoReminders
        /// <summary>
        /// Inserts the header, then the consolidation row, then the detail rows, all under one
        /// ReadUncommitted transaction. The method returns the header id, 0 when an identical
        /// reminder already exists, or -1 on failure, with iErrorNo set to -1 and strErrorMsg
        /// holding the exception message.
        /// </summary>
        private int SaveAutoReminders(int iCompanyId, Reminders objReminder, RemindersConsolidated objRmdrCons, List<ReminderDetails> lstReminderDetails,
            int iReminderStatus, ref int iErrorNo, ref string strErrorMsg)
        {
            FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ",
                    MethodBase.GetCurrentMethod().Name, iCompanyId, "Start Saving Reminders to Intermediate Table."));

            // Assigns the shared m_objDB field, which the rest of this method uses.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            System.Data.Common.DbConnection connection = null;
            int iAutoReminderId = 0; int iAutoRemindersDetId = 0;
            System.Data.Common.DbTransaction transaction = null;

            try
            {
                connection = m_objDB.CreateConnection();
                connection.Open();
                transaction = connection.BeginTransaction(IsolationLevel.ReadUncommitted);

                try
                {
                    // The next document number is the sDocumentNo of the row with the highest
                    // iReminderId plus one, or 1 on an empty table; for example, last "41" gives
                    // 42. The header is inserted only if no reminder already has the same sent
                    // date, templates, term detail and amount together with any of these
                    // transaction ids. An empty detail list produces "in()", which fails and
                    // returns -1.
                    string sqlQry = $@"
                    Declare @MaxDocNo varchar(50);
                    set @MaxDocNo = 0;
                    if exists (select * from tCore_Reminders_{FConvert.GetYearId(iCompanyId)})
                        set @MaxDocNo = (select top 1 sDocumentNo from tCore_Reminders_{FConvert.GetYearId(iCompanyId)} order by iReminderId desc)
                    set @MaxDocNo = @MaxDocNo+1;
                    print @MaxDocNo
                    if not exists( select * from tCore_Reminders_{FConvert.GetYearId(iCompanyId)} R inner join 
                    tCore_Reminders_Consolidation_{FConvert.GetYearId(iCompanyId)}  C on R.iReminderId = C.iReminderId  inner join
                    tCore_Reminders_Details_{FConvert.GetYearId(iCompanyId)}  D on D.iReminderConsId= C.iReminderConsId 
                    where R.iSentDate= {objReminder.SentDate} and iEmailTemplateId = {objReminder.EmailTemplateId} and iSMSTemplateId={objReminder.SMSTemplateId} 
                    and C.iReminderTermDetailId={objRmdrCons.ReminderTermDetailId} and C.mAmount = { objRmdrCons.Amount} and D.iTransactionId in({string.Join(",", lstReminderDetails.Select(p => p.TransactionId.ToString()).ToArray())}))
                    begin
                        insert into tCore_Reminders_{FConvert.GetYearId(iCompanyId)}(sDocumentNo, iSentDate,iLocationId,iSequenceNo,iEmailTemplateId,
                        iSMSTemplateId,iCreatedDate,iCreatedBy,iModifiedDate,iModifiedBy) 
                        values( @MaxDocNo, {objReminder.SentDate}, {objReminder.LocationId},0,{objReminder.EmailTemplateId},{objReminder.SMSTemplateId},{objReminder.CreatedDate},{objReminder.CreatedBy},{objReminder.ModifiedDate},{objReminder.ModifiedBy}); select SCOPE_IDENTITY();
                    end";
                    // When the insert is skipped the batch selects nothing, ExecuteScalar yields
                    // null, and Convert.ToInt32(null) gives 0.
                    iAutoReminderId = Convert.ToInt32(m_objDB.ExecuteScalar(transaction, CommandType.Text, sqlQry));
                    if (iAutoReminderId <= 0)
                    {
                        FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ",
                        MethodBase.GetCurrentMethod().Name, iCompanyId, "Already a Reminder Header details Saved to tCore_Reminders_0."));
                        // Returns before any commit or rollback; the finally block closes the
                        // connection.
                        return 0;
                    }
                    else
                    {
                        FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ",
                        MethodBase.GetCurrentMethod().Name, iCompanyId, "Reminder Header details Saved to tCore_Reminders_0. REMINDER ID :" + iAutoReminderId));
                    }
                }
                catch (Exception exp)
                {
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ",
                        MethodBase.GetCurrentMethod().Name + "(saving to tCore_Reminders_0)",
                        iCompanyId, exp.Message));
                    strErrorMsg = exp.Message; iErrorNo = -1;
                    // A failed header insert undoes the transaction and returns -1.
                    transaction.Rollback();
                    return -1;
                }

                try
                {
                    // Links the consolidation row to the new header id, using the status and term
                    // detail id the caller set on objRmdrCons.
                    string sqlQryParent = string.Format(@"
                    insert into tCore_Reminders_Consolidation_{0}(iReminderId,iVoucherHeaderId,
                    iAccount,mAmount,iReminderTermDetailId,iStatus)
                    values({1},{2},{3},{4},{5},{6}); select SCOPE_IDENTITY();", FConvert.GetYearId(iCompanyId),
                                (int)iAutoReminderId, objRmdrCons.VoucherHeaderId, objRmdrCons.AccountId,
                                objRmdrCons.Amount, objRmdrCons.ReminderTermDetailId, objRmdrCons.Status);
                    // The identity returned here becomes the iReminderConsId for every detail row
                    // below.
                    iAutoRemindersDetId = Convert.ToInt32(m_objDB.ExecuteScalar(transaction, CommandType.Text, sqlQryParent));
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ",
                        MethodBase.GetCurrentMethod().Name, iCompanyId, "Reminder Consolidation details Saved to tCore_Reminders_Consolidation_0."));
                }
                catch (Exception exp)
                {
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ",
                        MethodBase.GetCurrentMethod().Name + "(saving to tCore_Reminders_Consolidation_0)",
                        iCompanyId, exp.Message));
                    strErrorMsg = exp.Message; iErrorNo = -1;
                    transaction.Rollback();
                    return -1;
                }

                try
                {
                    for (int i = 0; i < lstReminderDetails.Count; i++)
                    {
                        // iRowIndex is 1-based, following the order of lstReminderDetails.
                        string sqlQry = string.Format(@"
                        insert into tCore_Reminders_Details_{0}(iReminderConsId,iRowIndex,iTransactionId,mAmount)
                        values({1},{2}, {3},{4})", FConvert.GetYearId(iCompanyId), iAutoRemindersDetId,
                            (i + 1), lstReminderDetails[i].TransactionId, lstReminderDetails[i].Amount);
                        m_objDB.ExecuteNonQuery(transaction, CommandType.Text, sqlQry);
                    }
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ",
                        MethodBase.GetCurrentMethod().Name, iCompanyId, "Reminder Details Saved to tCore_Reminders_Details_0."));
                }
                catch (Exception exp)
                {
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ",
                        MethodBase.GetCurrentMethod().Name + "(saving to tCore_Reminders_Details_0)",
                        iCompanyId, exp.Message));
                    strErrorMsg = exp.Message; iErrorNo = -1;
                    // Unlike the two earlier catches, this one does not return, so control
                    // continues to the Commit below.
                    transaction.Rollback();
                }

                // Header, consolidation and detail rows become visible together only here.
                transaction.Commit();

                FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ",
                    MethodBase.GetCurrentMethod().Name, iCompanyId, "End Reminder Values saved to Intermediate Tables."));
                return iAutoReminderId;
            }
            catch (Exception)
            {
                // Failures outside the inner blocks, such as opening the connection or committing,
                // return -1 without logging and without setting the ref error values.
                return -1;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }
        #endregion

        #endregion


        #endregion

    }
}
