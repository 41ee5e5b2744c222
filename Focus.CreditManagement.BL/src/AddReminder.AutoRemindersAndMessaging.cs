/*
 * Works out when reminders fall due for pending bills, stores the generated reminders in
 * year-specific tables, and later sends them as SMS messages. GetApplicableReminderLevels turns
 * each reminder term into a reminder date relative to a bill's due date, and keeps only the levels
 * whose date is not after the given day. SaveAutoReminder writes one header, its consolidation
 * rows and their per-transaction detail rows in a single database transaction. It skips a header
 * that is already stored for the same day, templates, term, amount and transactions.
 * SendAutoReminders reads headers and consolidation rows back, fills SMS templates with the values
 * GetReminderTemplateDetails returns, and marks handled headers resolved, while the two Form
 * helpers build email or SMS content for one account. SaveAutoReminder and SendAutoReminders each
 * reassign the shared m_objDB for the company, and the date calculations use the shared
 * m_objCalType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

using Focus.Synchronization.DataStructs;
using Focus.TranSettings.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;


namespace Focus.CreditManagement.BL
{
    public partial class AddReminder : IAddReminder
    {
        //To get the Applicable Reminder Levels
        private List<ReminderLevelsNDate> GetApplicableReminderLevels(int iCompanyId, List<ReminderTermsDetailsDs> lstReminderTerms, PendingBills objPendingBill, int iToday)
        {
            // Builds one ReminderLevelsNDate per term whose computed date is on or before iToday.
            // Each one carries the term's detail id and minimum amount and the bill's voucher id.
            // A negative DueDateVal places the reminder before the due date and a zero or positive
            // one on or after it. DueDateTypeId picks days (0), weeks (1), months (2), a weekday
            // (3), a day of month (4) or the previous month end (5), and any other type id adds
            // nothing. One bill can yield several levels, one per qualifying term.
            List<ReminderLevelsNDate> lstRmdrLvlDate = new List<ReminderLevelsNDate>();
            try
            {
                // Holds the computed reminder date in the same integer date form as iToday and the
                // bill's DueDate. Every case overwrites it before the comparison with iToday, so
                // no value carries over between terms.
                int Date = 0;
                foreach (ReminderTermsDetailsDs objRmdrTermsDs in lstReminderTerms)
                {
                    // In this negative branch a future level is skipped with continue. The other
                    // branch uses break out of the switch instead, which has the same effect
                    // because nothing follows the switch inside the loop.
                    if (objRmdrTermsDs.DueDateVal < 0)
                    {
                        switch (objRmdrTermsDs.DueDateTypeId)
                        {
                            case 0:
                                {
                                    // Type 0 adds DueDateVal days, so a value of -3 gives three
                                    // days before the due date.
                                    Date = new Date(objPendingBill.DueDate, m_objCalType).Add(objRmdrTermsDs.DueDateVal, DateAdd.Day).Value;
                                    if (Date > iToday)
                                        continue;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                            case 1:
                                {
                                    // Type 1 counts in weeks: -2 becomes -14 days, two weeks
                                    // before the due date.
                                    Date = new Date(objPendingBill.DueDate, m_objCalType).Add(7 * objRmdrTermsDs.DueDateVal, DateAdd.Day).Value;
                                    if (Date > iToday)
                                        continue;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                            case 2:
                                {
                                    // Type 2 counts in calendar months, using the Date type's
                                    // month arithmetic for the calendar in m_objCalType.
                                    Date = new Date(objPendingBill.DueDate, m_objCalType).Add(objRmdrTermsDs.DueDateVal, DateAdd.Month).Value;
                                    if (Date > iToday)
                                        continue;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                            case 3:
                                {
                                    int iDays = 0;
                                    DateTime dateTime = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                    // Type 3 names a weekday through the index -DueDateVal - 1, so
                                    // -1 is Sunday, -2 Monday, up to -7 Saturday. When the due
                                    // date's weekday comes later in the week than the target, the
                                    // reminder is that many days back in the same week. For
                                    // example, a Thursday (4) due date with a Monday (1) target
                                    // gives 3 days.
                                    if (Convert.ToInt16(dateTime.DayOfWeek) > Convert.ToInt16((DayOfWeek)(-objRmdrTermsDs.DueDateVal - 1)))
                                    {
                                        dateTime = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                        iDays = Convert.ToInt16(dateTime.DayOfWeek) - Convert.ToInt16((DayOfWeek)(-objRmdrTermsDs.DueDateVal - 1));
                                    }
                                    else
                                    {
                                        // Otherwise go back into the previous week. For example, a
                                        // Sunday (0) due date with a Monday (1) target gives iDaysAfterTarget
                                        // = 5 and iDays = 5 + 0 + 1 = 6, which is the Monday six
                                        // days earlier. The same weekday as the due date also
                                        // lands here and gives a full 7 days back.
                                        int iDaysAfterTarget = 6 - Convert.ToInt16((DayOfWeek)(-objRmdrTermsDs.DueDateVal - 1));
                                        dateTime = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                        iDays = iDaysAfterTarget + Convert.ToInt16(dateTime.DayOfWeek) + 1;
                                    }

                                    // In both branches iDays ends up between 1 and 7, so the
                                    // reminder is the latest target weekday strictly before the
                                    // due date. It is never the due date itself.
                                    Date = new Date(objPendingBill.DueDate, m_objCalType).Add(-iDays, DateAdd.Day).Value;
                                    if (Date > iToday)
                                        continue;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;

                            case 4:
                                {
                                    Date objDate = new Date(objPendingBill.DueDate, m_objCalType);
                                    // Type 4 takes day -DueDateVal of the due date's month and
                                    // then steps back one month. For example, a March due date
                                    // with -5 gives the 5th of February.
                                    Date = new Date(objDate.Year, objDate.Month, -objRmdrTermsDs.DueDateVal, m_objCalType).Add(-1, DateAdd.Month).Value;
                                    if (Date > iToday)
                                        continue;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                            case 5:
                                {
                                    Date objDate = new Date(objPendingBill.DueDate, m_objCalType);
                                    // Type 5 ignores DueDateVal. Subtracting the day of month from
                                    // the due date gives the last day of the previous month: 15
                                    // March minus 15 days is the last day of February.
                                    Date = objDate.Add(-objDate.Day, DateAdd.Day);
                                    if (Date > iToday)
                                        continue;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Zero and positive values count forward from the due date. A value of 0
                        // with type 0, 1 or 2 gives the due date itself.
                        switch (objRmdrTermsDs.DueDateTypeId)
                        {
                            case 0:
                                {
                                    Date = new Date(objPendingBill.DueDate, m_objCalType).Add(objRmdrTermsDs.DueDateVal, DateAdd.Day).Value;
                                    if (Date > iToday)
                                        break;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                            case 1:
                                {
                                    // Type 1 adds whole weeks, so 2 gives the due date plus 14
                                    // days.
                                    Date = new Date(objPendingBill.DueDate, m_objCalType).Add(7 * objRmdrTermsDs.DueDateVal, DateAdd.Day).Value;
                                    if (Date > iToday)
                                        break;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;

                            case 2:
                                {
                                    // Type 2 adds DueDateVal calendar months to the due date, e.g.
                                    // 1 gives the same day in the following month.
                                    Date = new Date(objPendingBill.DueDate, m_objCalType).Add(objRmdrTermsDs.DueDateVal, DateAdd.Month).Value;
                                    if (Date > iToday)
                                        break;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                            case 3:
                                {
                                    int iDays = 0;
                                    DateTime dateTime = new Date(m_objCalType).IntToDate(iToday);
                                    // Here the target weekday index is DueDateVal - 1, so 1 is
                                    // Sunday and 7 is Saturday, and the search starts from iToday
                                    // rather than from the due date. If today is on or after the
                                    // target in the current week, the next occurrence is in the
                                    // following week. For example, Wednesday (3) with a Monday (1)
                                    // target gives 7 - 3 + 1 = 5 days ahead.
                                    if (Convert.ToInt16(dateTime.DayOfWeek) >= Convert.ToInt16((DayOfWeek)(objRmdrTermsDs.DueDateVal - 1)))
                                    {
                                        int iDaysInWeek = 7;
                                        dateTime = new Date(m_objCalType).IntToDate(iToday);
                                        iDays = iDaysInWeek - Convert.ToInt16(dateTime.DayOfWeek) + Convert.ToInt16((DayOfWeek)(objRmdrTermsDs.DueDateVal - 1));
                                    }
                                    else
                                    {
                                        dateTime = new Date(m_objCalType).IntToDate(iToday);
                                        // Otherwise the target is still ahead in this week. For
                                        // example, Monday (1) with a Friday (5) target gives 4
                                        // days.
                                        iDays = Convert.ToInt16((DayOfWeek)(objRmdrTermsDs.DueDateVal - 1)) - Convert.ToInt16(dateTime.DayOfWeek);
                                    }
                                    //iToday + iDays
                                    dateTime = new Date(m_objCalType).IntToDate(iToday);
                                    dateTime = dateTime.AddDays(iDays);
                                    // The local int named Date hides the type name, so the static
                                    // DateToInt is reached through its fully qualified name.
                                    // iIntDate is the next target weekday, 1 to 7 days after
                                    // iToday.
                                    int iIntDate = global::Focus.Common.DataStructs.Date.DateToInt(dateTime.Date);

                                    dateTime = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                    // A due date that already falls on the target weekday is used
                                    // as is. Otherwise the candidate is the next target weekday
                                    // after today.
                                    Date = ((int)dateTime.DayOfWeek == (objRmdrTermsDs.DueDateVal - 1)) ? objPendingBill.DueDate : iIntDate;
                                    // Moves forward a week at a time while the candidate is before
                                    // the due date, and stops at once when it equals it. The
                                    // result is therefore never earlier than the due date.
                                    while (Date <= objPendingBill.DueDate)
                                    {
                                        if (Date != objPendingBill.DueDate)
                                            Date = new Date(Date, m_objCalType).Add(7, DateAdd.Day).Value;
                                        else
                                            break;
                                    }

                                    // iIntDate is after iToday and the loop only moves forward. So
                                    // a level is added here only when the due date itself is on
                                    // the target weekday and is not after iToday.
                                    if (Date > iToday)
                                        break;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                            case 4:
                                {
                                    Date objDate = new Date(objPendingBill.DueDate, m_objCalType);
                                    DateTime dateTime = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                    // Type 4 reads DueDateVal as a day of month. A due date
                                    // already on that day is used as is; otherwise the code takes
                                    // that day of the due date's month and moves it one month
                                    // ahead. For example, a due date of 20 March with 10 gives 10
                                    // April.
                                    Date = ((int)dateTime.Day == objRmdrTermsDs.DueDateVal) ? objPendingBill.DueDate : new Date(objDate.Year, objDate.Month, objRmdrTermsDs.DueDateVal, m_objCalType).Add(1, DateAdd.Month).Value;
                                    // Keeps the date on or after the due date by stepping a month
                                    // at a time. The first candidate already lies in the month
                                    // after the due date, which meets this without stepping.
                                    while (Date <= objPendingBill.DueDate)
                                    {
                                        if (Date != objPendingBill.DueDate)
                                        {
                                            Date objRelDate = new Date(Date, m_objCalType);
                                            Date = new Date(objRelDate.Year, objRelDate.Month, objRmdrTermsDs.DueDateVal, m_objCalType).Add(1, DateAdd.Month).Value;
                                        }
                                        else
                                            break;
                                    }

                                    // A level is added only when the chosen date, which is on or
                                    // after the due date, has been reached by iToday.
                                    if (Date > iToday)
                                        break;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                            case 5:
                                {
                                    Date objDate = new Date(objPendingBill.DueDate, m_objCalType);
                                    // Uses the same previous-month-end rule as the negative
                                    // branch, so type 5 gives the same date whatever the sign of
                                    // DueDateVal.
                                    Date = objDate.Add(-objDate.Day, DateAdd.Day);
                                    if (Date > iToday)
                                        break;
                                    ReminderLevelsNDate objRmdrLvlDate = new ReminderLevelsNDate();
                                    objRmdrLvlDate.ReminderDetailsId = objRmdrTermsDs.ReminderDetailId;
                                    objRmdrLvlDate.ReminderDate = Date;
                                    objRmdrLvlDate.VoucherId = objPendingBill.VoucherId;
                                    objRmdrLvlDate.MinAmount = objRmdrTermsDs.MinAmount;
                                    lstRmdrLvlDate.Add(objRmdrLvlDate);
                                }
                                break;
                        }
                    }
                }

                return lstRmdrLvlDate;
            }
            catch (Exception ex)
            {
                // Any failure is logged with the company id. The levels gathered before the
                // failing term are then returned, so a caller gets a possibly shorter list rather
                // than an exception.
                FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    Error:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, ex.Message));
                return lstRmdrLvlDate;
            }
        }

        //To Save To Intermediate Tables
        private int SaveAutoReminder(int iCompanyId, Reminders objReminder, List<RemindersConsolidated> lstRmdrCons, List<PendingBills> lstPendingBills, int iReminderStatus, ref int iErrorNo, ref string strErrorMsg)
        {
            // Returns the new header id, 0 when a matching header already exists, or -1 on
            // failure. When an insert step fails, it also sets iErrorNo to -1 and puts the message
            // in strErrorMsg. Every table name carries the year id from FConvert.GetYearId for the
            // company.
            FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "Start Saving Reminders to Intermediate Table."));
            // Replaces the shared m_objDB with the company's database, so later calls on this
            // instance use it too.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection objConnection = null;
            int iReminderRmdrId = 0;
            int iReminderDetailsId = 0;
            DbTransaction objTransaction = null;

            // The duplicate check and the header query use the consolidation row with the earliest
            // due date that also has a positive term detail id. Only rows whose DueDate equals the
            // overall minimum qualify. If none of them has a term detail id, this is null, and
            // building the header query then fails inside the header step, which rolls back and
            // returns -1.
            RemindersConsolidated objRmdrConsFirst = lstRmdrCons.Where(q => q.DueDate == lstRmdrCons.Min(p => p.DueDate) && q.ReminderTermDetailId > 0).FirstOrDefault();

            //Open Connection
            try
            {
                objConnection = m_objDB.CreateConnection();
                objConnection.Open();
                 // All reads and writes below, including the document-number and duplicate
                 // lookups, run in this one read-uncommitted transaction.
                 objTransaction = objConnection.BeginTransaction(IsolationLevel.ReadUncommitted);

                //For Reminder
                try
                {
                    string strQry = string.Empty;
                    // The next document number is the sDocumentNo of the header with the highest
                    // iReminderId plus one, or 1 when the table is empty. The insert runs only
                    // when no stored header has the same sent date and email and SMS templates and
                    // also a consolidation row with the same term detail id and amount plus a
                    // detail row for any of the given transaction ids. iType is written as 0.
                    strQry = string.Format(@"
                    Declare @MaxDocNo varchar(50);
                    set @MaxDocNo = 0;
                    if exists (select * from tCore_Reminders_{0})
                        set @MaxDocNo = (select top 1 sDocumentNo from tCore_Reminders_{0} order by iReminderId desc)
                    set @MaxDocNo = @MaxDocNo+1;
                    print @MaxDocNo
                    if not exists( select * from tCore_Reminders_{0} R inner join 
                    tCore_Reminders_Consolidation_{0}  C on R.iReminderId = C.iReminderId  inner join
                    tCore_Reminders_Details_{0}  D on D.iReminderConsId= C.iReminderConsId 
                    where R.iSentDate= {1} and iEmailTemplateId = {7} and iSMSTemplateId={8} 
                    and C.iReminderTermDetailId={9} and C.mAmount = {10} and D.iTransactionId in({11}))
                    begin
                        insert into tCore_Reminders_{0}(sDocumentNo, iSentDate,iLocationId,iSequenceNo,iEmailTemplateId,
                        iSMSTemplateId,iCreatedDate,iCreatedBy,iModifiedDate,iModifiedBy,iType) 
                        values( @MaxDocNo, {1}, {2},0,{7},{8},{3},{4},{5},{6},{12}); select SCOPE_IDENTITY();
                    end", FConvert.GetYearId(iCompanyId),
                        objReminder.SentDate, objReminder.LocationId,
                        objReminder.CreatedDate, objReminder.CreatedBy, objReminder.ModifiedDate, objReminder.ModifiedBy,
                        objReminder.EmailTemplateId, objReminder.SMSTemplateId, objRmdrConsFirst.ReminderTermDetailId,objRmdrConsFirst.Amount,
                        string.Join(",", lstPendingBills.Select(p => p.TransactionId.ToString()).ToArray()), (short)0);

                    // SCOPE_IDENTITY is selected only when the insert runs. Otherwise the batch
                    // returns no value and Convert.ToInt32 turns the resulting null into 0.
                    iReminderRmdrId = Convert.ToInt32(m_objDB.ExecuteScalar(objTransaction, CommandType.Text, strQry));

                    //Perform insert only if the reminder is not generated on the same day for the same set
                    if (iReminderRmdrId <= 0)
                    {
                        FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "Already a Reminder Header details Saved to tCore_Reminders_0."));
                        // The duplicate case returns before any consolidation or detail row is
                        // written.
                        return 0;
                    }

                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "Reminder Header details Saved to tCore_Reminders_0. REMINDER ID :" + iReminderRmdrId));
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name + "(saving to tCore_Reminders_0)", iCompanyId, ex.Message));
                    strErrorMsg = ex.Message;
                    iErrorNo = -1;
                    // A failed header step is reported through both the ref parameters and the -1
                    // return.
                    objTransaction.Rollback();
                    return -1;
                }

                //For Reminder Consolidation Details table

                try
                {
                    // Each consolidation row is linked to the new header id. The identity it
                    // returns then links that row's detail rows.
                    for (int i = 0; i < lstRmdrCons.Count; i++)
                    {
                        // Voucher number and voucher type text are passed as the @VoucherNo and
                        // @VoucherType parameters, with null sent as an empty string. All other
                        // values are formatted straight into the SQL, and the format arguments at
                        // those two positions do not appear in the text.
                        string strQry = string.Format(@"
                        insert into tCore_Reminders_Consolidation_{0}(iReminderId,iVoucherHeaderId,iAccount,mAmount,iReminderTermDetailId,
                        iStatus,iDueDate,sVoucherNo,iVoucherType,sVoucherType,iVoucherYearId)
                        values({1},{2},{3},{4},{5},{6},{7},@VoucherNo,{9},@VoucherType,{11}); select SCOPE_IDENTITY();",
                            FConvert.GetYearId(iCompanyId), iReminderRmdrId, lstRmdrCons[i].VoucherHeaderId,
                            lstRmdrCons[i].AccountId, lstRmdrCons[i].Amount, lstRmdrCons[i].ReminderTermDetailId, lstRmdrCons[i].Status, lstRmdrCons[i].DueDate,
                            lstRmdrCons[i].VoucherNo, lstRmdrCons[i].VoucherTypeId, lstRmdrCons[i].VoucherType, lstRmdrCons[i].VoucherYearId);
                        DbCommand objCmd = m_objDB.GetSqlStringCommand(strQry);
                        m_objDB.AddInParameter(objCmd, "@VoucherNo", DbType.String, lstRmdrCons[i].VoucherNo ?? string.Empty);
                        m_objDB.AddInParameter(objCmd, "@VoucherType", DbType.String, lstRmdrCons[i].VoucherType ?? string.Empty);
                        iReminderDetailsId = Convert.ToInt32(m_objDB.ExecuteScalar(objCmd, objTransaction));

                        // Detail rows come from the pending bills whose VoucherId matches the
                        // consolidation row's voucher header id. iRowIndex numbers them from 1
                        // within each consolidation row, and each row stores the bill's
                        // transaction id and due amount. A consolidation row with no matching
                        // bills gets no detail rows.
                        List<PendingBills> lstPB = lstPendingBills.Where(p => p.VoucherId == lstRmdrCons[i].VoucherHeaderId).ToList();
                        for (int j = 0; j < lstPB.Count; j++)
                        {
                            strQry = string.Format(@"
                            insert into tCore_Reminders_Details_{0}(iReminderConsId,iRowIndex,iTransactionId,mAmount)
                            values({1},{2}, {3},{4})", FConvert.GetYearId(iCompanyId),
                            iReminderDetailsId, j + 1, lstPB[j].TransactionId, lstPB[j].DueAmount);
                            m_objDB.ExecuteNonQuery(objTransaction, CommandType.Text, strQry);
                        }
                    }
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "Reminder Consolidation details Saved to tCore_Reminders_Consolidation_0 AND tCore_Reminders_Details_0"));
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name + "(saving to tCore_Reminders_Consolidation_0)", iCompanyId, ex.Message));
                    strErrorMsg = ex.Message;
                    iErrorNo = -1;
                    objTransaction.Rollback();
                    // A failure on any row also rolls back the header and the earlier rows, so
                    // nothing from this call remains in the tables.
                    return -1;
                }

                // The transaction is committed only after every consolidation and detail row has
                // been written.
                objTransaction.Commit();

                FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "End Reminder Values saved to Intermediate Tables."));

                return iReminderRmdrId;
            }
            catch (Exception)
            {
                // Failures outside the two insert steps, such as opening the connection or
                // committing, return -1 but leave iErrorNo and strErrorMsg unchanged.
                return -1;
            }
            finally
            {
                // Closes the connection on every exit, including the duplicate and rollback
                // returns.
                if (objConnection.State == ConnectionState.Open) objConnection.Close();
            }
        }

        #region Reminder Email and SMS methods

        /// <summary>
        /// Sends either the single header iReminderId when it is positive, or every header that has
        /// a pending consolidation row with a term detail id. All headers and consolidation rows
        /// are read first. Each header then gets an SMS built from its template and is marked
        /// RESOLVED once that step completes. The first exception stops the remaining headers and
        /// is reported through iErrorNo and strErrorMsg.
        /// </summary>
        public void SendAutoReminders(int iCompanyId, int LogId, ActionSource ActionSrc, int iReminderId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strQry = string.Empty;
            string strRmdrQry = string.Empty;
            List<Reminders> lstReminders = new List<Reminders>();
            List<RemindersConsolidated> lstRmdrCons = new List<RemindersConsolidated>();

            IDataReader objReader = null;

            bool em = false; //To check if the Email is to be sent.
            bool sms = false;   //To check if the SMS is to be sent.

            try
            {
                using (m_objDB.CreateConnection())
                {
                    //Fetch Reminder Records
                    if (iReminderId > 0)
                        strRmdrQry = string.Format("select *, iEmailTemplateId EmailTemplate, iSMSTemplateId SMSTemplate from tCore_Reminders_{0} where iReminderId={1}", FConvert.GetYearId(iCompanyId), iReminderId);
                    else
                        strRmdrQry = string.Format(@"select R.*, RT.iEmailTemplateId EmailTemplate, RT.iSMSTemplateId SMSTemplate 
                        from tCore_Reminders_{0} R inner join 
                        tCore_Reminders_Consolidation_{0} RC on RC.iReminderId = R.iReminderId inner join
                        mCore_ReminderTermsDetails RT on RT.iRTDetailsId = RC.iReminderTermDetailId
                        where RC.iStatus in({1}) and isnull(RC.iReminderTermDetailId,0) > 0", FConvert.GetYearId(iCompanyId), (short)ReminderStatus.PENDING);

                    // With a positive iReminderId, the template ids come from the header row
                    // itself. Otherwise they come from the reminder term detail of each pending
                    // consolidation row, and because of that join a header appears once for each
                    // such row.
                    objReader = m_objDB.ExecuteReader(CommandType.Text, strRmdrQry);
                    while (objReader.Read())
                    {
                        Reminders objReminder = new Reminders();

                        objReminder.ReminderId = Convert.ToInt32(objReader["iReminderId"]);
                        objReminder.DocumentNo = objReader["sDocumentNo"].ToString();
                        objReminder.SentDate = Convert.ToInt64(objReader["iSentDate"]);
                        objReminder.LocationId = Convert.ToInt32(objReader["iLocationId"]);
                        objReminder.SequenceNo = Convert.ToInt32(objReader["iSequenceNo"]);
                        // EmailTemplate and SMSTemplate are aliases defined by both queries, so
                        // one block of reading code serves either mode.
                        objReminder.EmailTemplateId = Convert.ToInt32(objReader["EmailTemplate"]);
                        objReminder.SMSTemplateId = Convert.ToInt32(objReader["SMSTemplate"]);
                        objReminder.CreatedBy = Convert.ToInt32(objReader["iCreatedBy"]);

                        lstReminders.Add(objReminder);
                    }

                    // The reader is closed before the variable is reused for the consolidation
                    // query.
                    objReader.Close();

                    //Fetch Reminder Consilidation records
                    if (iReminderId > 0)
                        strQry = string.Format(@"
                        select * from tCore_Reminders_Consolidation_{0} where iReminderId={1}
                        ", FConvert.GetYearId(iCompanyId), iReminderId);
                    else
                        strQry = string.Format(@"
                        select RC.* from tCore_Reminders_Consolidation_{0} RC inner join 
                        tCore_Reminders_{0} R on R.iReminderId = RC.iReminderId 
                        where RC.iStatus in({1}) and isnull(RC.iReminderTermDetailId,0) >0", FConvert.GetYearId(iCompanyId), (short)ReminderStatus.PENDING);

                    // The consolidation rows are matched to the headers by reminder id below.
                    objReader = m_objDB.ExecuteReader(CommandType.Text, strQry);
                    // In single-reminder mode the consolidation rows are read regardless of status
                    // or term detail id. Otherwise only pending rows with a positive term detail
                    // id are read.
                    while (objReader.Read())
                    {
                        RemindersConsolidated objRmdrConsDs = new RemindersConsolidated();
                        objRmdrConsDs.ReminderConsId = Convert.ToInt32(objReader["iReminderConsId"]);
                        objRmdrConsDs.ReminderId = Convert.ToInt32(objReader["iReminderId"]);
                        objRmdrConsDs.VoucherHeaderId = Convert.ToInt32(objReader["iVoucherHeaderId"]); ;
                        objRmdrConsDs.AccountId = Convert.ToInt32(objReader["iAccount"]); ;
                        // Convert.ToInt32 rounds mAmount to a whole number, so Amount holds no
                        // fractional part.
                        objRmdrConsDs.Amount = Convert.ToInt32(objReader["mAmount"]); ;
                        objRmdrConsDs.ReminderTermDetailId = Convert.ToInt32(objReader["iReminderTermDetailId"]); ;
                        objRmdrConsDs.Status = Convert.ToInt16(objReader["iStatus"]);

                        lstRmdrCons.Add(objRmdrConsDs);
                    }

                    objReader.Close();
                }

                // Each header is handled with the account of the first consolidation row that has
                // its reminder id. First throws when there is none, which ends the loop through
                // the outer catch.
                for (int i = 0; i < lstReminders.Count; i++)
                {
                    // sms is reset for each header, so one header's SMS cannot mark the next
                    // header resolved.
                    sms = false;
                    //Get the Values
                    HeaderGroup[] objFields = GetReminderTemplateDetails(iCompanyId, lstReminders[i].ReminderId,
                        lstRmdrCons.First(p => p.ReminderId == lstReminders[i].ReminderId).AccountId, FConvert.GetYearId(iCompanyId), ref iErrorNo, ref strErrorMsg);

                    //Send SMS only if the SMS template selected is not-0
                    if (lstReminders[i].SMSTemplateId > 0)
                    {
                        // The template's own fields are loaded first. The header's values are then
                        // placed in front of them.
                        List<TemplateFields> lstFields = new List<TemplateFields>();
                        MasterCustomization objCustom = new MasterCustomization();

                        lstFields = objCustom.GetSMSTemplateFields(lstReminders[i].SMSTemplateId,
                                            lstReminders[i].CreatedBy, iCompanyId, false, ref strErrorMsg).ToList();

                        // Each group's fields are inserted at the front, so the last group's
                        // fields end up first, all ahead of the template fields.
                        for (int j = 0; j < objFields.Length; j++)
                        {
                            lstFields.InsertRange(0, objFields[j].Fields);
                        }
                        // The merged field list fills the SMS template. sms is set only if this
                        // call returns without throwing.
                        objCustom.GetSMSTemplateMessage(lstReminders[i].SMSTemplateId, lstFields.ToArray(), 1, iCompanyId,
                                                        ref strErrorMsg);
                        sms = true;
                    }

                    //If a reminder is sent once, just update the Reminder Status to RESOLVED.
                    if (em || sms)
                    {
                        // Only headers that went through a message step are set to RESOLVED. A
                        // header with no SMS template keeps its status for a later run.
                        UpdateReminderStatus(iCompanyId, lstReminders[i].ReminderId, ReminderStatus.RESOLVED);
                    }
                }
            }
            catch (Exception ex)
            {
                // Headers handled before the exception stay resolved and the later ones are left
                // untouched.
                strErrorMsg = ex.Message;
                iErrorNo = -1;
            }
        }

        private bool FormEmailTemplateAndSendEmail(int iCompanyId, int iReminderTermId, int iAccountId, int iEmailTemplateId,
                                                    string strEmailId, ref int iErrorNo, ref string strErrorMsg,SMTPSettings objSMTPSettings)
        {

            // Builds an email for one account from iEmailTemplateId and sends it with the given
            // SMTP settings, returning SendEmail's result. It returns false when no template
            // values are found, when GenerateTemplate gives blank text, or on any exception. The
            // last two cases are logged.
            try
            {
                FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "Start Forming the Email"));
                
                //Fetch the Subject and Message details from the Template Table
                HeaderGroup[] objFields = GetReminderTemplateDetails(iCompanyId, iReminderTermId, iAccountId, FConvert.GetYearId(iCompanyId), ref iErrorNo, ref strErrorMsg);
                // An empty value array leaves nothing to fill the template with. In that case no
                // email is attempted and false is returned without a log line.
                if (objFields.Length > 0)
                {
                    Utilities objUti = new Utilities();
                    FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    INFO:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "Calling GenerateTemplate Method"));
                    string strMessage = objUti.GenerateTemplate(iEmailTemplateId, objFields, iCompanyId);
                    // Text made only of whitespace counts as empty, so such a message is never
                    // sent.
                    if (strMessage.Trim().Length > 0)
                    {
                        return SendEmail(strMessage, strEmailId, objSMTPSettings);
                    }
                    else
                    {
                        FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, "Got Empty string from Method \"GenerateTemplate\". Email not Sent."));
                        // The dashed line separates this failure from later entries in the same
                        // log file.
                        FConvert.LogFile("RemindersLog.txt", "--------------------------------------------------------------------------------------------------------------------------------");
                        return false;
                    }
                }

                return false;

            }
            catch (Exception ex)
            {
                FConvert.LogFile("RemindersLog.txt", String.Format("Method: {0}    CompanyId:{1}    ERROR:{2} ", System.Reflection.MethodBase.GetCurrentMethod().Name, iCompanyId, ex.Message));
                return false;
            }
        }
        private bool FormSMSMessageAndSendSMS(int iCompanyId, int iReminderTermId, int iAccountId, int iSmsTemplateId, int iCreatedBy, ref int iErrorNo, ref string strErrorMsg)
        {
            // Builds an SMS for one account from iSmsTemplateId, placing the values from
            // GetReminderTemplateDetails ahead of the template's own fields. It returns true
            // whenever no exception is thrown, including when no values were found and no message
            // was built. It returns false, without logging, otherwise.
            try
            {
                HeaderGroup[] objFields = null;

                objFields = GetReminderTemplateDetails(iCompanyId, iReminderTermId, iAccountId, FConvert.GetYearId(iCompanyId), ref iErrorNo, ref strErrorMsg);

                if (objFields.Length > 0)
                {
                    List<TemplateFields> lstFields = new List<TemplateFields>();
                    MasterCustomization objCustom = new MasterCustomization();

                    lstFields = objCustom.GetSMSTemplateFields(iSmsTemplateId, iCreatedBy, iCompanyId, true, ref strErrorMsg).ToList();

                    for (int i = 0; i < objFields.Length; i++)
                    {
                        // Uses the same front insertion as SendAutoReminders, so the last group's
                        // fields come first in the list passed on.
                        lstFields.InsertRange(0, objFields[i].Fields);
                    }
                    // Passes iCreatedBy along with the merged fields when the message is produced
                    // from the template.
                    objCustom.GetSMSTemplateMessage(iSmsTemplateId, lstFields.ToArray(), iCreatedBy, iCompanyId, ref strErrorMsg);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
