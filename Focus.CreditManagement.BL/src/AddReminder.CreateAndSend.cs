/*
 * Builds and sends payment reminders for every account linked to one reminder term. It loads those
 * accounts and the term's non-deleted levels, then reads each account's outstanding references
 * from the current and earlier year tables. Each pending bill is matched to the levels whose
 * minimum amount it reaches; GetApplicableReminderLevels gives their reminder dates, and
 * CalculateReminderDatefromSelectedLevels picks the level whose repeat schedule falls on today.
 * The bill with the earliest due date sets the level, templates and status for the whole account,
 * and SaveAutoReminder stores the reminder with all its bills before email and SMS go out. Work
 * shares m_objDB and m_objCalType and is logged to RemindersLog.txt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Reflection;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;

namespace Focus.CreditManagement.BL
{
    public partial class AddReminder : IAddReminder
    {
        #region CreateAndSendReminders

        /// <summary>
        /// Returns true when at least one reminder was sent, or was saved to wait for confirmation,
        /// in this run. Returns false when no account uses the term, when nothing was sent, or when
        /// any exception stops the run.
        /// </summary>
        public bool CreateAndSendReminders(int iCompanyId, int iReminderTermId, bool bIsBillWise, int iLocationId, int iCreatedBy, bool bIsMailNow, int AuthenticationType, bool EnableSecureConnection, string FromPassword, string FromUserName, bool FullEmailId, bool MailServerRequires, int Port, int SecureConnection, bool SecurePassword, int SettingsType, string SMTPAdress, int SSLPort)
        {
            bIsBillWise = true; // Supporting Bill Wise only, no other option

            FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, DateTime.Now, MethodBase.GetCurrentMethod().Name, "Reminders Scheduler Method Called.", iCompanyId));
            m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            System.Data.IDataReader idrToExec = null;
            string sQuery = string.Empty;
            string sTempMessage = string.Empty;
            int iDelaySum = 0;
            bool IsEmailSuccess = false;
            bool IsSMSSuccess = false;
            // Today as an integer date in the calendar chosen by m_objCalType. Every send date
            // from GetSendReminderDate is compared against this exact value, so a reminder goes
            // out only on the matching day.
            int iToday = new Date().GetToday(m_objCalType).Value;
            int iSentReminders = 0;

            try
            {
                List<ReminderLevelsNDate> lstSelectedReminderLevelsNDate;

                #region CheckBranchStatus
                Database db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                Utilities objU = new Utilities();
                bool bIsCompanyClosed = objU.IsCompanyClosed(iCompanyId, db);
                // While the company is reported closed, the id moves on to the next company number
                // and a new database is fetched for it. Every later query, log line and call then
                // uses the adjusted iCompanyId, not the one passed in.
                while (bIsCompanyClosed)
                {
                    iCompanyId = iCompanyId + 1;
                    db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                    bIsCompanyClosed = objU.IsCompanyClosed(iCompanyId, db);

                }
                // m_objDB was set before the closed-company check, so it is fetched again here to
                // point at the company that was finally chosen.
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                #endregion

                SMTPSettings objSMTP = new SMTPSettings();
                objSMTP.AuthenticationType = AuthenticationType;
                objSMTP.EnableSecureConnection = EnableSecureConnection;
                objSMTP.FromPassword = FromPassword;
                objSMTP.FromUserName = FromUserName;
                objSMTP.FullEmailId = FullEmailId;
                objSMTP.MailServerRequires = MailServerRequires;
                objSMTP.Port = Port;
                objSMTP.SecureConnection = SecureConnection;
                objSMTP.SecurePassword = SecurePassword;
                objSMTP.SettingsType = SettingsType;
                objSMTP.SMTPAdress = SMTPAdress;
                objSMTP.SSLPort = SSLPort;
                FConvert.LogFile(@"RemindersLog.txt", objSMTP.FromUserName + objSMTP.SMTPAdress);

                FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, DateTime.Now, MethodBase.GetCurrentMethod().Name, "Retrieving Accounts with the given ReminderTerms Id", iCompanyId));

                // Picks accounts whose settings row carries this reminder term. The account type
                // is kept as well, because it later decides the sign test used to find outstanding
                // amounts.
                sQuery = string.Format(@"SELECT mCore_Account.iMasterId, iAccountType FROM muCore_Account_Settings
                inner join mCore_Account on mCore_Account.iMasterId = muCore_Account_Settings.iMasterId WHERE iReminderTerms = {0}", iReminderTermId);
                idrToExec = m_objDB.ExecuteReader(CommandType.Text, sQuery);

                List<IdNamePair> lstAccounts = new List<IdNamePair>();

                while (idrToExec.Read())
                {
                    // Tag holds the account type, not a name. Types 5 and 7 switch the
                    // pending-bill HAVING test to "< 0".
                    lstAccounts.Add(new IdNamePair
                    {
                        ID = Convert.ToInt32(idrToExec["iMasterId"]),
                        Tag = Convert.ToInt32(idrToExec["iAccountType"])
                    });
                }

                // With no accounts there is nothing to remind, so the run ends as unsuccessful
                // before any level is loaded.
                if (lstAccounts.Count() <= 0)
                {
                    FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, DateTime.Now, MethodBase.GetCurrentMethod().Name, "No Accounts exists with given ReminderTerms Id.", iCompanyId));
                    return false;
                }
                FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, DateTime.Now, MethodBase.GetCurrentMethod().Name, "Accounts Retrieved.", iCompanyId));

                FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, DateTime.Now, MethodBase.GetCurrentMethod().Name, "Started Retrieving ReminderTerms Details.", iCompanyId));

                lstSelectedReminderLevelsNDate = new List<ReminderLevelsNDate>();

                // Only the levels of this term that are not marked deleted are read. This list is
                // loaded once and reused for every account and every bill below.
                sQuery = string.Format(@"SELECT iReminderTermId, iRTDetailsId, sLevelDescription, 
                mMinimumAmt, iDueDateType, iDueDateValue, iRepeatType, iRepeatTypeValue, iEmailTemplateId,
                iSMSTemplateId, bConfirmBeforePosting FROM mCore_ReminderTermsDetails where iReminderTermId = {0} and bMarkDeleted = 0", iReminderTermId);

                idrToExec = m_objDB.ExecuteReader(CommandType.Text, sQuery);
                List<ReminderTermsDetailsDs> lstAllReminderLevels = new List<ReminderTermsDetailsDs>();
                while (idrToExec.Read())
                {
                    lstAllReminderLevels.Add(new ReminderTermsDetailsDs
                    {
                        ReminderId = Convert.ToInt32(idrToExec["iReminderTermId"]),
                        ReminderDetailId = Convert.ToInt32(idrToExec["iRTDetailsId"]),
                        LevelDescription = idrToExec["sLevelDescription"].ToString(),
                        MinAmount = Convert.ToDecimal(idrToExec["mMinimumAmt"]),
                        DueDateTypeId = Convert.ToByte(idrToExec["iDueDateType"]),
                        DueDateVal = Convert.ToInt32(idrToExec["iDueDateValue"]),
                        RepeatTypeId = Convert.ToByte(idrToExec["iRepeatType"]),
                        RepeatTypeVal = Convert.ToInt32(idrToExec["iRepeatTypeValue"]),
                        EmailTemplateId = Convert.ToInt32(idrToExec["iEmailTemplateId"]),
                        SMSTemplateId = Convert.ToInt32(idrToExec["iSMSTemplateId"]),
                        IsConfirmBefore = Convert.ToBoolean(idrToExec["bConfirmBeforePosting"])
                    });
                }
                // The reader is closed before the loop, because the loop runs new readers on the
                // same database for each account.
                idrToExec.Close();

                FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, DateTime.Now, MethodBase.GetCurrentMethod().Name, "ReminderTerms Details Retrieved.", iCompanyId));

                FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, DateTime.Now, MethodBase.GetCurrentMethod().Name, "Start Looping through the Accounts and retrieve pending bills of each Account.", iCompanyId));

                // Each account is handled on its own. A `continue` moves on to the next account
                // without affecting what was already saved or sent for earlier ones.
                for (int idxAccount = 0; idxAccount < lstAccounts.Count(); idxAccount++)
                {
                    FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}     Account Id : {2}", iReminderTermId, DateTime.Now.Date, lstAccounts[idxAccount].ID));
                    FConvert.LogFile(@"RemindersLog.txt", "-------------------------------------------------------------------");
                    FConvert.LogFile(@"RemindersLog.txt", "Start Retrieving PendingBill for Account Id:" + lstAccounts[idxAccount].ID);

                    string vt = string.Format("select iAccountType from mCore_Account where iMasterId={0}", lstAccounts[idxAccount].ID);
                    int vtype = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, vt));

                    // For Querying we need to add all refrn tables for all years also. So we need to run year id wise
                    
                    sQuery = string.Format(@"
                    declare @Query varchar(max)
                    declare @InnerQuery varchar(max)
                    set @Query=''
                    set @InnerQuery=''                    
                    if({0}>0)
                    begin
                        declare @Table table (id int identity(1,1), iYearId tinyint)
                        declare @iYearId tinyint,@RowCount int, @Loop int
                        Set @Loop=1
                        insert into @Table (iYearId)
                        Select distinct iYearId from tCore_RefrnOb_{0}
                        Set @RowCount=@@RowCount
                        
                        while @Loop<=@RowCount
                        begin
                        Select @iYearId =iYearId  from @Table where id =@Loop

                        Set @InnerQuery= @InnerQuery+ '
                                Select a.iBodyId,iRef,iRefType,mBaseAmount,iYearId, h.sVoucherNo sReference, h.iVoucherType,b.iDueDate DueDate ,iTransactionId, h.iHeaderId, v.sName sVoucherType
		                        from tCore_RefrnOb_'+ cast(@iYearId+1 as varchar(3))+' a
		                        join tCore_Data_'+ cast(@iYearId as varchar(3))+' b  on a.iBodyId=b.iBodyId and iAuthStatus =1 
		                        join tCore_Header_'+ cast(@iYearId as varchar(3))+' h  on h.iHeaderId= b.iHeaderId and bUpdateStocks = 1 and bUpdateFA = 1 and bSuspended = 0 and bCancelled =0
                                join cCore_Vouchers_'+ cast(@iYearId as varchar(3))+' v on v.iVoucherType= h.iVoucherType 
		                        where a.iCode={1}
		                        union all
		                        '  
                        Set @Loop=@Loop+1
                        end
                    end
                    Set @Query='
                            Select PendingRef.iTransactionId,DueDate,PendingRef.mBaseAmount mAmount, iHeaderId,PendingRef.iVoucherType,sReference,sVoucherType,iYearId
                            from (
                                SELECT     iRef , max(CASE WHEN iRefType < 2 THEN sVoucherType ELSE '''' END) AS sVoucherType,
                                SUM(CASE WHEN iRefType < 2 THEN iTransactionId ELSE 0 END) AS iTransactionId,  
                                SUM(CASE WHEN iRefType < 2 THEN iHeaderId ELSE 0 END) AS iHeaderId,
                                SUM(mBaseAmount) AS mBaseAmount, 
                                SUM(CASE WHEN iRefType < 2 THEN iRefType ELSE 0 END) AS iRefType,
                                SUM(CASE WHEN iRefType < 2 THEN iVoucherType ELSE 0 END) AS iVoucherType,
                                SUM(CASE WHEN iRefType < 2 THEN DueDate ELSE 0 END) AS DueDate,
                                max(CASE WHEN iRefType < 2 THEN sReference ELSE '''' END) AS sReference,
                                SUM(CASE WHEN iRefType < 2 THEN iYearId ELSE 0 END) AS iYearId
                                FROM  ( '+  @InnerQuery + '
        					
		                                        Select a.iBodyId,a.iRef,a.iRefType,a.mBaseAmount,0 iYearId ,h.sVoucherNo sReference, h.iVoucherType,b.iDueDate DueDate , iTransactionId,h.iHeaderId, v.sName sVoucherType
		                                        from tCore_Refrn_{0} a
		                                        join tCore_Data_{0} b  on a.iBodyId=b.iBodyId and iAuthStatus =1 
		                                        join tCore_Header_{0} h  on h.iHeaderId= b.iHeaderId  and bUpdateFA = 1 and bSuspended = 0 and bCancelled =0 --and bUpdateStocks = 1 
		                                        join cCore_Vouchers_{0} v on v.iVoucherType= h.iVoucherType 		
		                                        where a.iCode={1}
		                              )tCore_Refrn_{0}
                                GROUP BY  iRef 
                                HAVING      (SUM(mBaseAmount) {2} 0)
                            ) PendingRef
                            --inner join dbo.tCore_Refrn_{0} on PendingRef.iBodyId=dbo.tCore_Refrn_{0}.iBodyId
                            ----join cCore_Vouchers_0 v on v.iVoucherType= PendingRef.iVoucherType 		
                            --and PendingRef.iRef=dbo.tCore_Refrn_{0}.iRef 
                            ----where PendingRef.iVoucherType in(768,3328)
                            '  exec (@Query)
                        ", FConvert.GetYearId(iCompanyId), lstAccounts[idxAccount].ID, ((int)lstAccounts[idxAccount].Tag == 5 || (int)lstAccounts[idxAccount].Tag == 7) ? @"<" : @">");

                    // The result has one row per open reference. The CASE on iRefType < 2 zeroes
                    // the other rows, so the SUM and MAX return the originating row's due date,
                    // header, voucher type and year id.
                    idrToExec = m_objDB.ExecuteReader(CommandType.Text, sQuery);

                    // The full generated query goes to the log only when FConvert.ContainsRegValue
                    // reports the "writequery" setting.
                    if (FConvert.ContainsRegValue("writequery"))
                    {
                        FConvert.LogFile(@"RemindersLog.txt", "PendingBill Query-----:" + sQuery);
                    }
                    List<PendingBills> lstPendingBills = new List<PendingBills>();
                    while (idrToExec.Read())
                    {
                        // The amount is stored as its absolute value because its sign depends on
                        // the account type. For example, a summed total of -1200 for a type 5
                        // account becomes a due amount of 1200.
                        lstPendingBills.Add(new PendingBills
                        {
                            AccountId = lstAccounts[idxAccount].ID,
                            DueDate = Convert.ToInt32(idrToExec["DueDate"]),
                            DueAmount = Math.Abs(Convert.ToDecimal(idrToExec["mAmount"])),
                            VoucherNo = idrToExec["sReference"].ToString(),
                            VoucherId = Convert.ToInt32(idrToExec["iHeaderId"]),
                            TransactionId = Convert.ToInt64(idrToExec["iTransactionId"]),
                            VoucherTypeId = Convert.ToInt32(idrToExec["iVoucherType"]),
                            VoucherType = idrToExec["sVoucherType"].ToString(),
                            VoucherYearId=Convert.ToInt32(idrToExec["iYearId"])
                        });
                    }
                    idrToExec.Close();

                    FConvert.LogFile(@"RemindersLog.txt", "PendingBill Retrieved for Account Id:" + lstAccounts[idxAccount].ID);

                    // An account with no open references gets no reminder and nothing is saved for
                    // it.
                    if (lstPendingBills.Count == 0)
                    {
                        FConvert.LogFile(@"RemindersLog.txt", "No PendingBill for Account Id:" + lstAccounts[idxAccount].ID);
                        continue;
                    }

                    FConvert.LogFile(@"RemindersLog.txt", "Start Looping through each pendingBill, calculating the delay date");

                    List<ReminderTermsDetailsDs> lstReminderTerms = new List<ReminderTermsDetailsDs>();
                    List<RemindersConsolidated> lstRmdrCons = new List<RemindersConsolidated>();

                    // Bills are processed oldest due date first. The most delayed bill is still
                    // chosen later by minimum due date, so this order only affects the sequence of
                    // processing and logging.
                    lstPendingBills = lstPendingBills.OrderBy(p=>p.DueDate).ToList(); 

                    for (int idxPndngReference = 0; idxPndngReference < lstPendingBills.Count(); idxPndngReference++)
                    {
                        lstReminderTerms = new List<ReminderTermsDetailsDs>();
                        // Each bill gets its own one-item details list, which
                        // CalculateReminderDatefromSelectedLevels receives together with that
                        // bill's consolidated record.
                        List<ReminderDetails> lstRmdrDetails = new List<ReminderDetails>();

                        PendingBills objPendingBill = lstPendingBills[idxPndngReference];

                        lstRmdrDetails.Add(new ReminderDetails
                        {
                            AccountId = objPendingBill.AccountId,
                            Amount = Math.Abs(objPendingBill.DueAmount),
                            TransactionId = objPendingBill.TransactionId,
                            VoucherHeaderId = objPendingBill.VoucherId
                        });

                        // A level applies only when the bill reaches its minimum amount. For
                        // example, levels with minimums 500 and 1000 and a bill of 750 keep only
                        // the 500 level.
                        lstReminderTerms = lstAllReminderLevels.Where(p => p.MinAmount <= Math.Abs(objPendingBill.DueAmount)).ToList();
                        lstReminderTerms = lstReminderTerms.Where(delegate(ReminderTermsDetailsDs p)
                                                          {
                                                              bool bIsApplicable = true;
                                                              return bIsApplicable;
                                                          }).ToList();

                        // The result pairs each candidate level with the reminder date worked out
                        // for this bill, and can come back empty.
                        lstSelectedReminderLevelsNDate = GetApplicableReminderLevels(iCompanyId, lstReminderTerms, objPendingBill, iToday);

                        if (lstSelectedReminderLevelsNDate.Count > 1)
                        {
                            // When several levels apply, only those with the latest reminder date
                            // are kept. Ties can leave more than one, and the next step tries them
                            // in list order.
                            lstSelectedReminderLevelsNDate = lstSelectedReminderLevelsNDate.Where(p => p.ReminderDate == lstSelectedReminderLevelsNDate.Max(x => x.ReminderDate)).ToList();                            
                        }                        

                        // A bill with no applicable level is skipped and is not added to the
                        // consolidated list.
                        if (lstSelectedReminderLevelsNDate.Count <= 0)
                        {
                            FConvert.LogFile(@"RemindersLog.txt", string.Format("VoucherId:{0} -- Reminder Level: No level Aplicable", objPendingBill.VoucherId));
                            continue;
                        }

                        // Save Outstanding bills
                        RemindersConsolidated objRCDs = new RemindersConsolidated();
                        objRCDs.Amount = objPendingBill.DueAmount;
                        objRCDs.AccountId = lstAccounts[idxAccount].ID;
                        objRCDs.VoucherHeaderId = objPendingBill.VoucherId;
                        objRCDs.Status = 0;
                        objRCDs.DueDate = objPendingBill.DueDate;
                        objRCDs.VoucherNo = objPendingBill.VoucherNo;
                        objRCDs.VoucherTypeId = objPendingBill.VoucherTypeId;
                        objRCDs.VoucherType = objPendingBill.VoucherType;
                        objRCDs.VoucherYearId=objPendingBill.VoucherYearId;

                        // Returns the level detail id only when one of the selected levels has a
                        // send date equal to today, and 0 otherwise. A bill with 0 is still added
                        // to the consolidated list below.
                        objRCDs.ReminderTermDetailId = CalculateReminderDatefromSelectedLevels(iCompanyId, iToday, lstAllReminderLevels, lstSelectedReminderLevelsNDate, objRCDs, lstRmdrDetails, iLocationId, iCreatedBy, objSMTP, bIsMailNow);
                        FConvert.LogFile(@"RemindersLog.txt", string.Format("VoucherId:{0} -- Reminder Level: {1} -- Due Date: {2}", objPendingBill.VoucherId, objRCDs.ReminderTermDetailId, new Date(objPendingBill.DueDate, m_objCalType).Value));

                        lstRmdrCons.Add(objRCDs);
                    }

                    if (lstRmdrCons.Count > 0)
                    {
                        FConvert.LogFile(@"RemindersLog.txt", "Retrieved Applicable Reminder Levels.");
                    }
                    
                    // The bill with the earliest due date drives the whole account. If due dates
                    // tie, the first one in the consolidated list wins.
                    RemindersConsolidated objMostDelayedBill = lstRmdrCons.Where(p => p.DueDate == lstRmdrCons.Min(x => x.DueDate)).FirstOrDefault();

                    // If the most delayed bill has no level due today, the account gets no
                    // reminder, even when newer bills have a level due today.
                    if (objMostDelayedBill == null || (objMostDelayedBill != null && objMostDelayedBill.ReminderTermDetailId <= 0))
                    {
                        FConvert.LogFile(@"RemindersLog.txt", string.Format("No Reminder Level is applicable for Most Delayed Voucher."));
                        continue;
                    }

                    // The level record supplies the confirmation flag and both template ids for
                    // the account's single reminder.
                    ReminderTermsDetailsDs objRTDs = lstAllReminderLevels.Where(p => p.ReminderDetailId == Convert.ToInt32(objMostDelayedBill.ReminderTermDetailId)).FirstOrDefault();

                    // Status 2 marks a reminder held for confirmation, and 0 marks one to be sent
                    // now. Every consolidated bill of the account gets the same status.
                    short iStatus = objRTDs.IsConfirmBefore ? (short)2 : (short)0;
                    
                    lstRmdrCons.ForEach(delegate(RemindersConsolidated objRCDs)
                    {
                        objRCDs.Status = iStatus;
                    });

                    // Save Reminder 
                    Reminders objReminders = new Reminders()
                    {
                        CreatedDate = new FDateTime().NowLong(m_objCalType),
                        ModifiedDate = new FDateTime().NowLong(m_objCalType),
                        SentDate = iToday,
                        LocationId = iLocationId,
                        CreatedBy = iCreatedBy,
                        ModifiedBy = iCreatedBy,
                        EmailTemplateId = objRTDs.EmailTemplateId,
                        SMSTemplateId = objRTDs.SMSTemplateId
                    };

                    objMostDelayedBill.Status = iStatus;

                    // The reminder is saved with every consolidated bill and the full pending-bill
                    // list of the account. iDelaySum and sTempMessage are passed by reference and
                    // build up across all accounts in this run.
                    int iLastInsertedId = SaveAutoReminder(iCompanyId, objReminders, lstRmdrCons, lstPendingBills, iStatus, ref iDelaySum, ref sTempMessage);

                    // A non-positive id means nothing was stored, so no email or SMS is attempted
                    // for this account.
                    if (iLastInsertedId <= 0)
                    {
                        continue;
                    }

                    if (objRTDs.IsConfirmBefore == false)
                    {
                        string sEmail = string.Empty;
                        IsEmailSuccess = false;
                        IsSMSSuccess = false;
                        Database mDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                        // The address comes from the account view for the account of the most
                        // delayed bill. All the account's bills share that account, so this is the
                        // account's own email.
                        sQuery = string.Format(@"select  sEMail from vmCore_Account where iMasterId={0}", objMostDelayedBill.AccountId);
                        using (DbConnection mDBConnection = mDB.CreateConnection())
                        {
                            mDBConnection.Open();

                            sEmail = mDB.ExecuteScalar(CommandType.Text, sQuery).ToString();

                            mDBConnection.Close();
                        }

                        // Send Email
                        if (objRTDs.EmailTemplateId > 0)
                        {
                            IsEmailSuccess = FormEmailTemplateAndSendEmail(iCompanyId, iLastInsertedId, objMostDelayedBill.AccountId, objRTDs.EmailTemplateId, sEmail, ref iDelaySum, ref sTempMessage, objSMTP);
                        }

                        // Send SMS
                        if (objRTDs.SMSTemplateId > 0)
                        {
                            IsSMSSuccess = FormSMSMessageAndSendSMS(iCompanyId, iLastInsertedId, objMostDelayedBill.AccountId, objRTDs.SMSTemplateId, iCreatedBy, ref iDelaySum, ref sTempMessage);
                        }

                        // One successful channel is enough to count the reminder and mark it Sent.
                        // If both fail or neither is set up, the saved reminder keeps status 0.
                        if (IsSMSSuccess || IsEmailSuccess)
                        {
                            iSentReminders = iSentReminders + 1;
                            UpdateReminderStatus(iCompanyId, iLastInsertedId, ReminderStatus.Sent);
                        }
                    }
                    else
                    {
                        // Even though we are confirmation before posting, that's successfull Save. Hence increasing successful reminders.
                        iSentReminders = iSentReminders + 1;
                    }
                }

                FConvert.LogFile(@"RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, DateTime.Now, MethodBase.GetCurrentMethod().Name, "End of Looping through the Accounts and retrieve pending bills of each Account.", iCompanyId));
                FConvert.LogFile(@"RemindersLog.txt", "__________________________________________________________________________________________________________");
                // The overall result only says whether any account produced a reminder. It does
                // not say how many accounts were skipped or failed.
                if (iSentReminders > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                // Any exception ends the whole run with false, but reminders already saved or sent
                // for earlier accounts stay in place.
                FConvert.LogFile(@"RemindersLog.txt", string.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ", MethodBase.GetCurrentMethod().Name, iCompanyId, exc.Message));
                return false;
            }
        }
        #endregion

        #region CalculateReminderDate
        /// <summary>
        /// For each selected level it walks through the level's repeat occurrences from its
        /// reminder date and returns that level's detail id on the first occurrence that falls
        /// exactly on today. It returns 0 when none does, or on any error.
        /// </summary>
        int CalculateReminderDatefromSelectedLevels(int iCompanyId, int iToday, List<ReminderTermsDetailsDs> lstAllReminderLevels, List<ReminderLevelsNDate> lstSelectedReminderLevels, RemindersConsolidated objRmdrCons, List<ReminderDetails> lstRmdrDetails, int iLocationId, int iCreatedBy, SMTPSettings objSMTPSettings, Boolean bIsMailNow)
        {
            ReminderTermsDetailsDs[] arrReminderTerms;

            int idxReminderTerms;
            int iReminderSendDate;
            int iReminderTermId;

            try
            {
                // Levels are tried in the order given, so when several remain after the
                // latest-date filter, the first one with an occurrence today wins.
                for (int idxSelectedReminderTerms = 0; idxSelectedReminderTerms < lstSelectedReminderLevels.Count(); idxSelectedReminderTerms++)
                {
                    // The level's full record is looked up by detail id, and only the first match
                    // is used. If there is no match, indexing [0] throws, the catch below runs,
                    // and the result is 0.
                    arrReminderTerms = lstAllReminderLevels.Where(p => p.ReminderDetailId == Convert.ToInt32(lstSelectedReminderLevels[idxSelectedReminderTerms].ReminderDetailsId)).ToArray();

                    idxReminderTerms = 0;
                    iReminderSendDate = 0;
                    // A do-while is used so each level's first occurrence is always checked, even
                    // when it falls after today.
                    do
                    {
                        // A repeat value of 0 is written back as 1 on the shared level object, so
                        // later bills and accounts in the same run see 1 too. Without this, every
                        // offset would stay 0 and the loop would never move past the first date.
                        arrReminderTerms[0].RepeatTypeVal = (arrReminderTerms[0].RepeatTypeVal == 0) ? 1 : arrReminderTerms[0].RepeatTypeVal;
                        // The offset passed grows as index times the repeat value. For example, a
                        // repeat value of 7 gives offsets 0, 7, 14, … for occurrences 0, 1, 2, …,
                        // and the repeat type and index are passed on for GetSendReminderDate to
                        // use.
                        iReminderSendDate = GetSendReminderDate(iCompanyId, lstSelectedReminderLevels[idxSelectedReminderTerms].ReminderDate, arrReminderTerms[0].RepeatTypeId, (idxReminderTerms * arrReminderTerms[0].RepeatTypeVal), idxReminderTerms);

                        // Only an exact match counts. A bill whose occurrences skip over today
                        // gets no level today, even though an earlier occurrence has passed.
                        if (iToday == iReminderSendDate)
                        {
                            iReminderTermId = lstSelectedReminderLevels[idxSelectedReminderTerms].ReminderDetailsId;
                            return iReminderTermId;
                        }

                        // The loop stops once a computed send date is later than today, because no
                        // further occurrence can match today.
                        idxReminderTerms = idxReminderTerms + 1;
                    } while (iReminderSendDate <= iToday);
                }

                // No selected level has an occurrence on today, so 0 tells the caller that no
                // reminder is due for this bill.
                iReminderTermId = 0;
            }
            catch (Exception exc)
            {
                // Errors are logged and turned into 0, so one failing bill gives "no level due"
                // and the caller carries on.
                FConvert.LogFile(@"RemindersLog.txt", string.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ", MethodBase.GetCurrentMethod().Name, iCompanyId, exc.Message));

                iReminderTermId = 0;
            }

            return iReminderTermId;
        }
        #endregion
    }
}
