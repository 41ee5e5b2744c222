/*
 * Holds the reminder helpers and the pending-bill queries for one company's database.
 * GetSendReminderDate works out a reminder's next send date from a frequency type, and for weekday
 * reminders it reads the company calendar's week start through GetDayOfWeek.
 * GetReminderTemplateDetails gathers account fields and the reminder's consolidated bills into
 * named HeaderGroup sets, and SendEmail mails an HTML body to each address in a semicolon list.
 * Two methods, GetPendingBillsOfAccount and GetPendingAmountsBodyIdWise, build dynamic SQL that
 * nets reference amounts across opening-balance and current-year tables to find open bills. Every
 * database method first reassigns the shared m_objDB field from the company id, so the field
 * always points at the database of the most recent call.
 */
#region NameSpaces
extern alias DataStructsUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Focus.DatabaseFactory;
using System.Data.Common;
using System.IO;
using System.Globalization;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using System.Net.Mail;
using Utilities = DataStructsUtilities::Focus.Common.DataStructs.Utilities;
#endregion

namespace Focus.CreditManagement.BL
{
    /// <summary>
    /// This class contains methods pertinent to Reminders
    /// </summary>
    public partial class AddReminder : IAddReminder
    {

        #region Private Members
        /// <summary>
        /// Shared connection source for every query in this part of the class; each method
        /// overwrites it with DatabaseWrapper.GetDatabase(iCompanyId) before use, so it never
        /// carries over a company from an earlier call.
        /// </summary>
        private Database m_objDB = null;
        #endregion        

        #region Helper Methods
        /// <summary>
        /// Copies each group's name and Fields into a new HeaderGroup, keeping the input order; an
        /// empty array gives an empty list, and a null array throws on Length.
        /// </summary>
        public static List<HeaderGroup> InitializeTemplateLayout(HeaderGroup[] arrTemplateValus)
        {
            List<HeaderGroup> objPrintTemplate = new List<HeaderGroup>();

            for (int iHeaderIndex = 0; iHeaderIndex < arrTemplateValus.Length; iHeaderIndex++)
            {
                HeaderGroup objhg = new HeaderGroup(arrTemplateValus[iHeaderIndex].GroupName, arrTemplateValus[iHeaderIndex].Fields);

                objPrintTemplate.Add(objhg);
            }

            return objPrintTemplate;
        }

        /// <summary>
        /// This function gets the next date on which the reminder has to be sent
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iBaseDate"></param>
        /// <param name="iFreqTypeId"></param>
        /// <param name="iFreqValue"></param>
        /// <param name="iMultiValue"></param>
        /// <returns></returns>
        private int GetSendReminderDate(int iCompanyId, int iBaseDate, int iFreqTypeId, int iFreqValue, int iMultiValue)
        {
            
            try
            {

                // Each frequency type is tested in turn and returns at once, so at most one branch
                // runs. A type matching none of them falls through to today's date below. Example
                // for Days: base date plus iFreqValue 3 gives the date three days later.
                if (iFreqTypeId == (int)FrequencyType.Days) //Daily Reminder
                {
                    return new Date(iBaseDate, m_objCalType).Add(iFreqValue).Value;
                }
                if (iFreqTypeId == (int)FrequencyType.Weeks) //Weekly Reminder
                {
                    // Weeks are converted to days, so iFreqValue 2 adds 14 days to the base date.
                    return new Date(iBaseDate, m_objCalType).Add((7 * iFreqValue)).Value;
                }

                if (iFreqTypeId == (int)FrequencyType.Months) //Monthly Reminder
                {
                    // Months are added through the Date type's month arithmetic rather than as a
                    // fixed number of days.
                    return new Date(iBaseDate, m_objCalType).Add(iFreqValue, DateAdd.Month).Value;
                }

                if (iFreqTypeId == (int)FrequencyType.WeekDay)//WeekDay Specific Reminder
                {
                    // The week-start value shifts the base date back before the weekday offset is
                    // applied, so the chosen weekday depends on the company calendar. GetDayOfWeek
                    // returns 1 when no calendar is configured and 0 if its lookup fails.
                    Int16 iWeekStartFrom = GetDayOfWeek(iCompanyId);

                    int iTempValue = 0;
                    int iDayOfWeek = 0;

                    // A zero iMultiValue would divide by zero on the next line, so the base date
                    // is returned unchanged instead.
                    if (iMultiValue == 0)
                        return iBaseDate;
                    iDayOfWeek = iFreqValue/ iMultiValue;

                    // The weekday number is iFreqValue / iMultiValue, and the week offset is
                    // iMultiValue - 1. Example: iFreqValue 6, iMultiValue 2 and week start 1 give
                    // iDayOfWeek 3, so the date moves -1, then +2, then +7, which is 8 days after
                    // the base date.
                    return new Date(iBaseDate, m_objCalType).Add(-iWeekStartFrom).Add(iDayOfWeek - 1).Add((7 * (iMultiValue - 1))).Value;
                }

                if (iFreqTypeId == (int)FrequencyType.MonthDate)//Monthly day basedd Remainder
                {
                    Date dtBaseDate = new Date(iBaseDate, m_objCalType);
                    int iDayOfMonth = 0;
                    if (iMultiValue == 0)
                        return iBaseDate;

                    // The day of the month comes from iFreqValue / iMultiValue, so iFreqValue 62
                    // with iMultiValue 2 gives day 31, and the result is then moved forward
                    // iMultiValue - 1 months. Only the base month's length is clamped here.
                    iDayOfMonth = iFreqValue/ iMultiValue;

                    //to handle month with 28,29,30,31 Days
                    if (dtBaseDate.Month == 4 || dtBaseDate.Month == 6 || dtBaseDate.Month == 9 || dtBaseDate.Month == 11)
                        iDayOfMonth = iDayOfMonth > 30 ? 30 : iDayOfMonth;
                    // February is clamped with a divisible-by-four year test, so a requested day
                    // of 31 becomes 29 in year 2024 and 28 in 2023.
                    if (dtBaseDate.Month == 2)
                    {
                        if (dtBaseDate.Year % 4 == 0) iDayOfMonth = iDayOfMonth > 29 ? 29 : iDayOfMonth;
                        else iDayOfMonth = iDayOfMonth > 28 ? 28 : iDayOfMonth;
                    }

                    // The clamped day is placed in the base date's year and month, and iMultiValue
                    // - 1 months are added. Example: base in April, day 31 and iMultiValue 2 give
                    // 30 April moved to 30 May.
                    return new Date(dtBaseDate.Year, dtBaseDate.Month, iDayOfMonth, m_objCalType).Add((iMultiValue - 1), DateAdd.Month).Value;
                }

                if (iFreqTypeId == (int)FrequencyType.Yearly)//Yearly day basedd Remainder
                {
                    Date dtBaseDate = new Date(iBaseDate, m_objCalType);
                    if (iMultiValue == 0)
                        return iBaseDate;
                    // Adds iMultiValue years to the base date and then steps back by the base
                    // day-of-month. Example: a base of 15 March with iMultiValue 1 lands on the
                    // last day of February of the next year.
                    return (int)dtBaseDate.Add(iMultiValue, DateAdd.Year).Add(-(dtBaseDate.Day));
                }
            }
            catch (Exception ex)
            {
                // An exception is only written to the console, and control continues to the
                // fallback return below.
                Console.WriteLine(ex.Message);
            }

            // Reached for an unmatched frequency type or after an exception, so callers get
            // today's date rather than an error.
            return Date.DateToInt(DateTime.Today);
        }
        /// <summary>
        /// This function returns the start day in a week.
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public Int16 GetDayOfWeek(int iCompanyId)
        {
            try
            {
                // Rebinds the shared m_objDB to this company's database before the two lookups.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                //Calendar Id
                DbConnection objConn = null;
                Object obj = null;

                // Starts at 1 so that the default is kept when no general calendar is configured.
                Int16 iWeekStartFrom = 1;
                using (objConn = m_objDB.CreateConnection())
                {
                    objConn.Open();
                    // The preference table name carries the company's year id. The row is chosen
                    // by the accounting-preference category and the general-calendar field, and
                    // its iValue is the calendar id.
                    string sql = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId), (int)Category.AccountingPreferences, (int)AccPreferences.GeaneralCalendar);
                    obj = m_objDB.ExecuteScalar(CommandType.Text, sql);
                    // A missing preference row gives calendar id 0, which skips the calendar query
                    // and keeps the default week start.
                    int iCalId = obj != null ? Convert.ToInt16(obj) : Convert.ToInt16(0);
                    if (iCalId > 0)
                    {
                        // Reads the week-start setting of that calendar. An empty result falls
                        // back to 1 on the next line.
                        sql = string.Format("select iWeekStartFrom from mCal_Calendar where iCalId ={0}", iCalId);
                        obj = m_objDB.ExecuteScalar(CommandType.Text, sql);
                        //Monday-byDefault=1
                        iWeekStartFrom = obj != null ? Convert.ToInt16(obj) : Convert.ToInt16(1);
                    }
                }

                // Any exception in the lookups is swallowed and 0 is returned instead, which
                // GetSendReminderDate then uses as a zero shift.
                return iWeekStartFrom;
            }
            catch (Exception exp) { exp.ToString(); return 0; }
        }


        /// <summary>
        /// This function is to send messages via email.
        /// </summary>
        /// <param name="strMailMessage">Mail message body</param>
        /// <param name="EmailId">Recipient e-mail ids separated by ';'</param>
        /// <param name="objSMTPSettings">SMTP Setting Object for type SMTPSettings</param>

        private bool SendEmail(string strMailMessage, string EmailId, SMTPSettings objSMTPSettings)
        {
            // Every step of a send is appended to RemindersLog.txt, including the SMTP details
            // used for each recipient.
            FConvert.LogFile("RemindersLog.txt", string.Format("Method: {0}    INFO:{1} ", System.Reflection.MethodBase.GetCurrentMethod().Name, "Start Sending Email."));
            // bMailStatus holds the outcome of the current recipient. bFinalStatus becomes true
            // once any recipient succeeds and then stays true, so the method reports success if at
            // least one mail went out.
            bool bMailStatus = false;
            bool bFinalStatus = false;
            #region

            // The message body is also written to a fixed file name in the temp folder, so each
            // call overwrites the previous copy.
            string strFullPath = Path.GetTempPath() + "PendingBills.html";
            
            File.WriteAllText(strFullPath, strMailMessage);
            SentMessege objMailStatus = new SentMessege();
            Utilities objUtil = new Utilities();
            // Splitting on ';' sends one mail per address. An empty EmailId still yields one empty
            // entry and therefore one send attempt.
            List<string> arrEmail = EmailId.Split(';').ToList();

            // One message object is reused for every recipient; only the TO field changes between
            // iterations, and the other fields are set to the same values each time.
            FMailMesseges objMailMessage = new FMailMesseges();
            for (var i = 0; i < arrEmail.Count(); i++)
            {
                // Each mail goes to exactly one address, so one recipient's failure does not stop
                // the others.
                objMailMessage.TO = new string[] { arrEmail[i] };

                //Sender EMail ID
                objMailMessage.FromEmail = objSMTPSettings.FromUserName;
                objMailMessage.Subject = "Focus8: Reminders";

                objMailMessage.Messege = strMailMessage;
                objMailMessage.IsBodyHtml = true;
                objMailMessage.IsNonAsync = true;

                objMailStatus = objUtil.SendEmail(objMailMessage, objSMTPSettings);
                // A null status leaves both flags as they were, so that recipient counts as
                // neither success nor failure and nothing is logged for it.
                if (objMailStatus != null)
                {
                    string strMailDetails = objMailMessage.FromEmail + "--" + objMailMessage.TO.ToArray()[0] + "--" + objSMTPSettings.FromUserName +
                                 "--" + objSMTPSettings.FullEmailId + "--" + objSMTPSettings.Port + "--" + objSMTPSettings.SMTPAdress + "--" + objSMTPSettings.SSLPort;

                    FConvert.LogFile("RemindersLog.txt", string.Format("Method: {0}    INFO:{1} ", System.Reflection.MethodBase.GetCurrentMethod().Name, "Mail Credentials :" + strMailDetails));

                    // A non-empty ErrorMessege marks the send as failed. A null or empty message
                    // counts as success.
                    if (objMailStatus.ErrorMessege != null && objMailStatus.ErrorMessege.Length > 0)
                    {
                        bMailStatus = false;
                        FConvert.LogFile("RemindersLog.txt", string.Format("Method: {0}    ERROR:{1} ", System.Reflection.MethodBase.GetCurrentMethod().Name, "Email sending Failed to : " + arrEmail[i] + ":" + objMailStatus.ErrorMessege + "--"));
                    }
                    else
                    {
                        FConvert.LogFile("RemindersLog.txt", string.Format("Method: {0}    INFO:{1} ", System.Reflection.MethodBase.GetCurrentMethod().Name, "Email sent successfully to : " + arrEmail[i] + ":" + objMailStatus.ErrorMessege + "--"));
                        bMailStatus = true;
                    }

                    // Once true, bFinalStatus is never reset by a later failure. Example:
                    // recipients A ok, then B failed, returns true.
                    if (!bFinalStatus)
                    {
                        bFinalStatus = bMailStatus;
                    }
                    FConvert.LogFile("RemindersLog.txt", "---------------------------------------------------");
                }
            }
            #endregion
            return bFinalStatus;
        }

        /// <summary>
        /// To get the Filedata by giving file path
        /// </summary>
        /// <param name="filename">fileapth string</param>
        /// <returns>file data in byte[]</returns>
        private byte[] StreamFile(string filename)
        {
            // Opens the file read-only and allocates a buffer of the file's full length, which the
            // Read call below fills before the stream is closed.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            byte[] FileRead = new byte[fs.Length];
            fs.Read(FileRead, 0, Convert.ToInt32(fs.Length));
            fs.Close();
            return FileRead;
        }

        private void UpdateReminderStatus(int iCompanyId, int iReminderId, ReminderStatus Status)
        {
            // Rebinds m_objDB to this company before updating.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            string strSql = string.Empty;
            int iDate = new Date().GetToday(m_objCalType).Value;
            try
            {
                // Sets the status on every consolidation row of the reminder in the current year's
                // table, because the WHERE clause filters only on iReminderId.
                strSql = string.Format(@"UPDATE tCore_Reminders_Consolidation_{0} SET iStatus = {1} 
                    WHERE iReminderId = {2}", FConvert.GetYearId(iCompanyId), (int) Status, iReminderId);

                m_objDB.ExecuteNonQuery(CommandType.Text, strSql);
            }
            catch (Exception ex)
            {
                // Failures are logged with the reminder and company ids and are not rethrown, so
                // the caller cannot tell whether the update happened.
                FConvert.LogFile("RemindersLog.txt", string.Format("ReminderId :{0}     {1}    METHOD:{2}    Error:{3}    CompanyID:{4}",
                    iReminderId, DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, iCompanyId));
            }
        }
        #endregion

        /// <summary>
        /// Gets all Reminders specific to a Reminder ID.
        /// </summary>
        /// <param name="iCompanyId">An integer denoting current Company Id</param>
        /// <param name="iReminderId">An integer denoting Reminder Id</param>
        /// <param name="iMasterId">An integer denoting Master Id</param>
        /// <param name="iYearId">An integer denoting Year Id</param>
        /// <param name="iErrorNo">An integer denoting Error Number</param>
        /// <param name="strErrorMsg">A string denoting Error Message</param>
        /// <returns>A PrintTemplate Object just to fill the Mail MEssage while sending Mails to the customers</returns>
        public HeaderGroup[] GetReminderTemplateDetails(int iCompanyId, int iReminderId, int iMasterId, int iYearId, ref int iErrorNo, ref string strErrorMsg)
        {
            FConvert.LogFile("RemindersLog.txt", string.Format("Method: {0}    CompanyId:{1}    INFO:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "Start Retrieving the Email Template Values"));
            // Rebinds m_objDB to this company; the reader variable is shared by both queries and
            // is closed in finally.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader objReader = null;
            string strSql = string.Empty;
            List<HeaderGroup> lstTemplate = new List<HeaderGroup>();

            try
            {
                //vmCore_Account for getting the account fields based on the master Id
                strSql = string.Format(@"select * from vmCore_Account where iMasterId in ({0})", iMasterId);
                objReader = m_objDB.ExecuteReader(CommandType.Text, strSql);
                // Adds one "Accounts" group per view row for the master id. Every field is stored
                // as a single-element Values array holding the column's string form.
                while (objReader.Read())
                {
                    HeaderGroup hg = new HeaderGroup
                    {
                        GroupName = "Accounts",
                        Fields = new TemplateFields[]
                        {
                            new TemplateFields() {Name = "sName", Values = new object[] {objReader["sName"].ToString()}},
                            new TemplateFields() {Name = "sCode", Values = new object[] {objReader["sCode"].ToString()}},
                            new TemplateFields() {Name = "iAccountType", Values = new object[] {objReader["iAccountType"].ToString()}},
                            new TemplateFields() {Name = "fCreditLimit", Values = new object[] {objReader["fCreditLimit"].ToString()}},
                            new TemplateFields() {Name = "iCreditDays", Values = new object[] {objReader["iCreditDays"].ToString()}},
                            new TemplateFields() {Name = "iCreatedByName", Values = new object[] {objReader["iCreatedByName"].ToString()}},
                            new TemplateFields() {Name = "iModifiedByName", Values = new object[] {objReader["iModifiedByName"].ToString()}},
                            new TemplateFields() {Name = "iCreatedDate", Values = new object[] {objReader["iCreatedDate"].ToString()}},
                            new TemplateFields() {Name = "iModifiedDate", Values = new object[] {objReader["iModifiedDate"].ToString()}},
                            new TemplateFields() {Name = "iDebitCreditProposalName", Values = new object[] {objReader["iDebitCreditProposalName"].ToString()}},
                            new TemplateFields() {Name = "iDebitCreditRequiredName", Values = new object[] {objReader["iDebitCreditRequiredName"].ToString()}},
                            new TemplateFields() {Name = "iExchangeAdjustmentGainACName", Values = new object[] {objReader["iExchangeAdjustmentGainACName"].ToString()}},
                            new TemplateFields() {Name = "iExchangeAdjustmentLossACName", Values = new object[] {objReader["iExchangeAdjustmentLossACName"].ToString()}},
                            new TemplateFields() {Name = "iPrimaryAccountName", Values = new object[] {objReader["iPrimaryAccountName"].ToString()}},
                            new TemplateFields() {Name = "iDefaultCurrencyName", Values = new object[] {objReader["iDefaultCurrencyName"].ToString()}},
                            new TemplateFields() {Name = "iConsolidationMethodName", Values = new object[] {objReader["iConsolidationMethodName"].ToString()}},
                            new TemplateFields() {Name = "iPaymentTermsName", Values = new object[] {objReader["iPaymentTermsName"].ToString()}},
                            new TemplateFields() {Name = "iReminderTermsName", Values = new object[] {objReader["iReminderTermsName"].ToString()}},
                            new TemplateFields() {Name = "iFinanceChargeTermsName", Values = new object[] {objReader["iFinanceChargeTermsName"].ToString()}},
                            new TemplateFields() {Name = "sEMail", Values = new object[] {objReader["sEMail"].ToString()}}

                        }
                    };
                    lstTemplate.Add(hg);
                }

                //For retrieving the how many reminder to be sent to this target account based on the reminderId
                strSql = string.Format(@"
                select RC.sVoucherType, RC.mAmount Amount, RC.iDueDate, RC.sVoucherNo, RC.iVoucherHeaderId 
                from tCore_Reminders_{0} R left join
                tCore_Reminders_Consolidation_{0} RC on RC.iReminderId =  R.iReminderId 
                where R.iReminderId ={1}", iYearId, iReminderId);

                // The first reader must be closed before the same variable is reused for the
                // second query.
                objReader.Close();

                objReader = m_objDB.ExecuteReader(CommandType.Text, strSql);


                // These five lists are filled together, one entry per row, so index n across all
                // of them describes the same bill. The template relies on that alignment.
                List<object> Date = new List<object>();
                List<object> VhId=new List<object>();
                List<object> Amount = new List<object>();
                List<object> VType = new List<object>();
                List<object> sVoucherNo = new List<object>();

                while (objReader.Read())
                {
                    // Due dates are stored as integers and converted through the class calendar
                    // into text such as 05-Mar-2024.
                    Date.Add(new Date(m_objCalType).IntToDate(Convert.ToInt32(objReader["iDueDate"])).ToString("dd-MMM-yyyy"));
                    VhId.Add(objReader["iVoucherHeaderId"].ToString());
                    VType.Add(objReader["sVoucherType"].ToString());
                    // Amounts lose their sign and are converted to whole numbers, so a stored
                    // -1250.75 appears as 1251.
                    Amount.Add(Math.Abs(Convert.ToInt32(objReader["Amount"])));
                    sVoucherNo.Add(objReader["sVoucherNo"].ToString());
                }

                // Exactly one "Reminder Values" group is added whatever the row count. Each field
                // carries the whole column as its Values array.
                HeaderGroup hgTemplate = new HeaderGroup
                {
                    GroupName = "Reminder Values",
                    Fields = new TemplateFields[]{
                            new TemplateFields() {Name = "iDueDate", Values = Date.ToArray()},
                            new TemplateFields() {Name = "iVoucherHeaderId", Values = VhId.ToArray()},
                            new TemplateFields() {Name = "VoucherType", Values = VType.ToArray()},
                            new TemplateFields() {Name = "Amount", Values = Amount.ToArray()},
                                new TemplateFields() {Name = "sDocumentNo", Values =  sVoucherNo.ToArray()}
                        }
                };

                lstTemplate.Add(hgTemplate);

                FConvert.LogFile("RemindersLog.txt",
                    string.Format("Method: {0}    CompanyId:{1}    INFO:{2} ",
                        System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId,
                        "Email Template Values Retrieved."));

                return lstTemplate.ToArray();
            }
            catch (Exception ex)
            {
                // On failure the ref parameters are set to -1 and the message, and the groups
                // built so far are returned. The list may be partial, for example accounts only.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                FConvert.LogFile("RemindersLog.txt",
                    string.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ",
                        System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, strErrorMsg));

                return lstTemplate.ToArray();
            }
            finally
            {
                // Closes whichever reader is open, on success or on error.
                if (objReader != null) objReader.Close();
            }
        }
        
        /// <summary>
        /// This method gets all the pending bills of and account specified
        /// the type of pending bills is specified by iVoucherType
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iAccountId"></param>
        /// <param name="iVoucherType"></param>
        /// <returns></returns>
        public List<IdNamePair> GetPendingBillsOfAccount(int iCompanyId, int iAccountId, int iVoucherType,
            ref int iErrorNo, ref string strErrorMsg)
        {
            // The company's current year id chooses the tCore_Refrn, Data and Header tables, and
            // it also gates the opening-balance loop in the SQL.
            Byte iLeastYearId = FConvert.GetYearId(iCompanyId);
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            string sSql = string.Format("select iAccountType from mCore_Account where iMasterId = {0}", iAccountId);

            // The account type runs outside the try block, so a failure here reaches the caller.
            // Its value picks the sign used for the pending test further down.
            int iAccType = Convert.ToInt16(m_objDB.ExecuteScalar(CommandType.Text, sSql));
            List<IdNamePair> lstBills = new List<IdNamePair>();


            try
            {
                StringBuilder sb = new StringBuilder();

                // The script collects each distinct iYearId in the opening-balance table and, for
                // each one, appends a UNION ALL query over that year's tables. The current-year
                // reference rows close the union. Only authorised, posted, unsuspended and
                // uncancelled vouchers for iAccountId are included.
                sb.Append(@"
                
                declare @Query varchar(max)
                declare @InnerQuery varchar(max)
                set @Query=''
                set @InnerQuery=''
                if(" + iLeastYearId + @">0)
                begin
                    declare @Table table (id int identity(1,1), iYearId tinyint)
                    declare @iYearId tinyint,@RowCount int, @Loop int
                    Set @Loop=1
                    insert into @Table (iYearId)
                    Select distinct iYearId from tCore_RefrnOb_" + iLeastYearId + @"
                    Set @RowCount=@@RowCount
                   
                    while @Loop<=@RowCount
                    begin
                    Select @iYearId =iYearId  from @Table where id =@Loop
                    Set @InnerQuery= @InnerQuery+ 'Select iRef,iRefType,mBaseAmount,iYearId, 
                                        h.sVoucherNo  sReference, h.iVoucherType,h.iHeaderId
					                    from tCore_RefrnOb_'+ cast(@iYearId +1 as varchar(3))+' a
					                    join tCore_Data_'+ cast(@iYearId as varchar(3))+' b  on a.iBodyId=b.iBodyId and iAuthStatus =1
					                    join tCore_Header_'+ cast(@iYearId as varchar(3))+' h  on h.iHeaderId= b.iHeaderId  and bUpdateStocks = 1 and bUpdateFA = 1 and bSuspended = 0 and bCancelled =0
					                    where a.iCode=" + iAccountId + @"
					                    union all
					                    '                 					
                    Set @Loop=@Loop+1
                    end
                end
                Set @Query='
                        Select PendingRef.iYearId,sReference,PendingRef.iHeaderId
                        from (
                            SELECT     iRef , SUM(CASE WHEN iRefType < 2 THEN iYearId ELSE 0 END) AS iYearId, 
                            SUM(mBaseAmount) AS mBaseAmount, 
                            MAX( CASE WHEN iRefType < 2 THEN sReference ELSE '''' END)  sReference,
                            SUM(CASE WHEN iRefType < 2 THEN iRefType ELSE 0 END) AS iRefType,
                            SUM(CASE WHEN iRefType < 2 THEN iHeaderId ELSE 0 END) AS iHeaderId,
                            SUM(CASE WHEN iRefType < 2 THEN iVoucherType ELSE 0 END) AS iVoucherType
                            FROM ( '+  @InnerQuery + '
    					
		                            Select a.iRef,a.iRefType,a.mBaseAmount,0 iYearId ,h.sVoucherNo sReference, h.iVoucherType,h.iHeaderId
		                            from tCore_Refrn_" + iLeastYearId + @" a
		                            join tCore_Data_" + iLeastYearId + @"  b  on a.iBodyId=b.iBodyId and iAuthStatus =1
		                            join tCore_Header_" + iLeastYearId + @" h  on h.iHeaderId= b.iHeaderId  and bUpdateStocks = 1 and bUpdateFA = 1 and bSuspended = 0 and bCancelled =0
		                            where a.iCode=" + iAccountId + @"
		                            )tCore_Refrn_" + iLeastYearId + @"
                        
                            GROUP BY  iRef --,sReference
                            HAVING      (SUM(mBaseAmount) {3} 0)
                        ) PendingRef
                        where  iVoucherType=" + iVoucherType + @" 
                        --inner join dbo.tCore_Refrn_" + iLeastYearId + @" on PendingRef.iBodyId=dbo.tCore_Refrn_" + iLeastYearId + @".iBodyId 
                        --and PendingRef.iRef=dbo.tCore_Refrn_" + iLeastYearId + @".iRef '
                	exec (@Query)
                ");

                // Only the {3} placeholder occurs in the script text. It receives "<" for
                // customers and sundry debtors and ">" for other accounts. So a customer's -300
                // net counts as pending, while a supplier needs a positive net.
                string strSql = string.Format(sb.ToString(), iLeastYearId, iAccountId, iVoucherType, iAccType == (int)AccountTypes.Customer || iAccType == (int)AccountTypes.SundryDebtors ? "<" : ">");
                IDataReader objReader = m_objDB.ExecuteReader(CommandType.Text, strSql);

                while (objReader.Read())
                {
                    // Each open bill maps to an IdNamePair: ID is the header id, Name is the
                    // voucher number, and Tag is the year id from the summed originating row,
                    // which is 0 for current-year references.
                    lstBills.Add(new IdNamePair()
                    {
                        ID = Convert.ToInt32(objReader["iHeaderId"]),
                        Name = Convert.ToString(objReader["sReference"]),
                        Tag = Convert.ToInt32(objReader["iYearId"])
                    });
                }

                objReader.Close();
                objReader.Dispose();

                return lstBills;
            } catch(Exception e) //bills may fail to list when references contain special characters, so the bills collected so far are returned
            {
                return lstBills;
            }
        }

        /// <summary>
        /// This method is used to get the pending amount form the database for the iBodyId given.
        /// This should normally return a value and if none then an empty list.
        /// </summary>
        /// <param name="iCompanyId">Current Company</param>
        /// <param name="iBodyId">Body of the transaction for which the Pending Amount is to be obatained</param>
        /// <returns>A List of PendingBills</returns>
        public List<PendingBills> GetPendingAmountsBodyIdWise(int iCompanyId, int iBodyId)
        {
            // Rebinds m_objDB to this company and takes the current year id, which fills {0} in
            // the script below.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            Byte iLeastYearId = FConvert.GetYearId(iCompanyId);
            
            List<PendingBills> lstBills = new List<PendingBills>();
            try
            {
                // The script unions opening-balance references for each year found with the
                // current-year references, across all accounts. It keeps only references whose
                // summed base amount is below zero, then joins back to the current-year
                // tCore_Refrn rows that have the same body and ref. The last filter keeps the body
                // id passed in as {1}.
                string sSql = string.Format(
                    @"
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
	                Set @InnerQuery= @InnerQuery+ ' Select a.iBodyId, iTransactionId,iRef,iRefType,mBaseAmount,iYearId, sReference, h.iVoucherType
						                from tCore_RefrnOb_'+ cast(@iYearId as varchar(3))+' a
						                join tCore_Data_'+ cast(@iYearId as varchar(3))+' b  on a.iBodyId=b.iBodyId and iAuthStatus =1
						                join tCore_Header_'+ cast(@iYearId as varchar(3))+' h  on h.iHeaderId= b.iHeaderId and bUpdateStocks = 1 and bUpdateFA = 1 and bSuspended = 0 and bCancelled =0
						                union all
						                ' 	 
	                Set @Loop=@Loop+1
	                end
                end

                Set @Query='
                Select PendingRef.iTransactionId,PendingRef.mBaseAmount mAmount, PendingRef.iBodyId
                from (SELECT     iRef ,SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS  iBodyId, SUM(CASE WHEN iRefType < 2 THEN iTransactionId ELSE 0 END) AS iTransactionId, SUM(mBaseAmount) AS mBaseAmount, MAX(CASE WHEN iRefType < 2 THEN sReference ELSE '''' END) AS sReference,
                      SUM(CASE WHEN iRefType < 2 THEN iRefType ELSE 0 END) AS iRefType,SUM(CASE WHEN iRefType < 2 THEN iVoucherType ELSE 0 END) AS iVoucherType
		                FROM ( '+  @InnerQuery + '

				                Select a.iBodyId,b.iTransactionId,a.iRef,a.iRefType,a.mBaseAmount,1 iYearId ,v.sAbbr+'':''+h.sVoucherNo sReference, h.iVoucherType
				                from tCore_Refrn_{0} a
				                join tCore_Data_{0}  b  on a.iBodyId=b.iBodyId and iAuthStatus =1
				                join tCore_Header_{0} h  on h.iHeaderId= b.iHeaderId  and bUpdateStocks = 1 and bUpdateFA = 1 and bSuspended = 0 and bCancelled =0
				                join cCore_Vouchers_{0} v on v.iVoucherType= h.iVoucherType 		
			                 )tCore_Refrn_{0}
				                GROUP BY  iRef
				                HAVING      (SUM(mBaseAmount) < 0)
	                 ) PendingRef
                inner join dbo.tCore_Refrn_{0} on PendingRef.iBodyId=dbo.tCore_Refrn_{0}.iBodyId 
                and PendingRef.iRef=dbo.tCore_Refrn_{0}.iRef 
				                where  PendingRef.iBodyId={1} '			        
                exec( @Query )
                    ", iLeastYearId, iBodyId);

                IDataReader objReader = m_objDB.ExecuteReader(CommandType.Text, sSql);
                while (objReader.Read())
                {
                    // The net amount is negative by the HAVING clause, so Math.Abs turns a net of
                    // -750 into a DueAmount of 750.
                    lstBills.Add(new PendingBills()
                    {
                        TransactionId = Convert.ToInt64(objReader["iTransactionId"]),
                        DueAmount = Math.Abs(Convert.ToDecimal(objReader["mAmount"]))
                    });
                }

                objReader.Close();
                objReader.Dispose();

                return lstBills;
            }
            catch (Exception exp)
            {
                // Any failure returns the list as built so far, usually empty. An empty list
                // therefore can mean either that nothing is pending or that the query failed.
                return lstBills;
            }
        }
    }
}
