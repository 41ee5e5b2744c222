/*
 * Finds every account bound to one reminder term and loads that term's level definitions. For each
 * account it then pulls the open references, meaning those netting below zero, from the current
 * year's tables and from each year listed in the tCore_RefrnOb table. Each level's due-date rule
 * turns a bill's due date into an integer reminder date, and a level is kept only once that date
 * is on or before today. In bill-wise mode, bills are grouped by voucher and due date, and each
 * group goes separately to CalculateReminderDatefromSelectedLevels. Otherwise all of an account's
 * bills feed one consolidated call with voucher header id 0. Progress is written to
 * RemindersLog.txt, and any exception ends the run without a trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.DatabaseFactory;
using System.Data;
using Focus.Common.DataStructs;
using Focus.Common;
using System.Data.SqlClient;
using Focus.CreditManagement.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using System.Reflection;
using Focus.Transactions.DataStructs;
using System.Data.Common;

namespace Focus.CreditManagement.BL
{
    /// <summary>
    /// AddReminder class to Add Reminders in DB
    /// </summary>
    public partial class AddReminder : IAddReminder
    {
        /// <summary>
        /// Nothing is returned; reminders reach storage only through
        /// CalculateReminderDatefromSelectedLevels. iToday and every reminder date are integers
        /// produced by the Date type under m_objCalType. They are compared with plain &lt; and
        /// &lt;=, so the code relies on that integer form sorting in date order.
        /// </summary>
        public void CreateAndSendReminders_old(
            int iCompanyId,
            int iReminderTermId,
            bool bIsBillWise,
            int iLocationId,
            int iCreatedBy,
            SMTPSettings objSMTPSettings,
            bool bIsMailNow)
        {
            /// Log the information. There are no exceptions for this
            FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, System.DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Reminders Scheduler Method Called.", iCompanyId));
            /// Creating a Datbase handler for this connection, which will be used for running various queries.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);           
            // One reader variable serves every query below, so each reader is closed before the
            // next ExecuteReader reassigns it.
            IDataReader idr = null;
            string sQuery = string.Empty;
            // Today is computed once before any work, so every bill of every account is compared
            // against the same date, even in a run that passes midnight.
            int iToday = new Date().GetToday(m_objCalType).Value;
            /// This Try block will catch if there are any Environmental issues including unavailability of Database
            try
            {                
                ListStructure objListStructure = new ListStructure();     /// This object will contain the List of applicable Reminder Levels

                /// Retrieving the AccountIds corresponding to the given ReminderTerms ID
                FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, System.DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Retrieving Accounts with the given ReminderTerms Id", iCompanyId));
                // Each returned row is the master id of one account whose settings point at this
                // reminder term. Duplicate rows are not filtered out.
                sQuery = string.Format("SELECT iMasterId FROM muCore_Account_Settings WHERE iReminderTerms = {0}", iReminderTermId);
                idr = m_objDB.ExecuteReader(CommandType.Text, sQuery);
                List<int> lstAccountIds = new List<int>();
                while (idr.Read())
                {
                    lstAccountIds.Add(Convert.ToInt32(idr["iMasterId"]));
                }
                idr.Close();
                // With no accounts there is nothing to remind. The method logs and returns before
                // loading any term details.
                if (lstAccountIds.Count == 0)
                {
                    FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, System.DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "No Accounts exists with given ReminderTerms Id.", iCompanyId));
                    return;
                }
                FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, System.DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Accounts Retrieved.", iCompanyId));


                FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, System.DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Started Retrieving ReminderTerms Details.", iCompanyId));
                // Created once per run. Bill-wise processing replaces it with a new empty list
                // after each group, while consolidated processing only filters it after each
                // account.
                objListStructure.lstSelectedReminderLevelsNDate = new List<ReminderLevelsNDate>();
                // One row per level of the term, mapped column for column onto
                // ReminderTermsDetailsDs below. A DBNull in any column makes the Convert call
                // throw, and the outer catch then ends the whole run.
                sQuery = string.Format(@"SELECT iReminderTermId, iRTDetailsId, sLevelDescription, 
                mMinimumAmt, iDueDateType, iDueDateValue, iRepeatType, iRepeatTypeValue, iEmailTemplateId,
                iSMSTemplateId, bConfirmBeforePosting FROM mCore_ReminderTermsDetails where iReminderTermId = {0}", iReminderTermId);
                idr = m_objDB.ExecuteReader(CommandType.Text, sQuery);
                List<ReminderTermsDetailsDs> lstReminderTermDetails = new List<ReminderTermsDetailsDs>();
                while (idr.Read())
                {
                    // DueDateTypeId and RepeatTypeId are narrowed to bytes. The due-date switch
                    // below matches DueDateTypeId against the DueDateType constants, and a value
                    // matching none of them adds no date for that level.
                    lstReminderTermDetails.Add(new ReminderTermsDetailsDs() 
                    { 
                        ReminderId = Convert.ToInt32(idr["iReminderTermId"]),
                        ReminderDetailId = Convert.ToInt32(idr["iRTDetailsId"]),
                        LevelDescription = idr["sLevelDescription"].ToString(),
                        MinAmount = Convert.ToDecimal(idr["mMinimumAmt"]),
                        DueDateTypeId = Convert.ToByte(idr["iDueDateType"]),
                        DueDateVal = Convert.ToInt32(idr["iDueDateValue"]),
                        RepeatTypeId = Convert.ToByte(idr["iRepeatType"]),
                        RepeatTypeVal = Convert.ToInt32(idr["iRepeatTypeValue"]),
                        EmailTemplateId = Convert.ToInt32(idr["iEmailTemplateId"]),
                        SMSTemplateId = Convert.ToInt32(idr["iSMSTemplateId"]),
                        IsConfirmBefore = Convert.ToBoolean(idr["bConfirmBeforePosting"])
                    });
                }
                idr.Close();
                FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, System.DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "ReminderTerms Details Retrieved.", iCompanyId));
                FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, System.DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Start Looping through the Accounts and retrieve pending bills of each Account.", iCompanyId));
                // Accounts are handled one after another. The only catch sits outside this loop,
                // so an exception in one account also stops every account after it.
                for (int iAccountCount = 0; iAccountCount < lstAccountIds.Count; iAccountCount++)
                {
                    /// Retrieving the PendingBills corresponding to the AccountId 
                    FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}     Account Id : {2}", iReminderTermId, System.DateTime.Now.Date, lstAccountIds[iAccountCount]));
                    FConvert.LogFile("RemindersLog.txt", "-------------------------------------------------------------------");
                    FConvert.LogFile("RemindersLog.txt", "Start Retrieving PendingBill for Account Id:" + lstAccountIds[iAccountCount]);
                    // Builds dynamic SQL. {0} is the current year id from FConvert.GetYearId, used
                    // as a table-name suffix, and {1} is the account id matched against iCode.
                    // When the year id is positive, each distinct iYearId in tCore_RefrnOb_{0}
                    // adds one SELECT over that year's reference, data and header tables. Each of
                    // those SELECTs ends in UNION ALL, which is why the current-year SELECT must
                    // come straight after @InnerQuery to complete the union.
                    sQuery =
                    string.Format(@"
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
                                Select iBodyId,iTransactionId,iRef,iRefType,mBaseAmount,iYearId, sReference, h.iVoucherType,b.iDueDate DueDate ,h.iHeaderId
		                        from tCore_RefrnOb_'+ cast(@iYearId as varchar(3))+' a
		                        join tCore_Data_'+ cast(@iYearId as varchar(3))+' b  on a.iBodyId=b.iBodyId
		                        join tCore_Header_'+ cast(@iYearId as varchar(3))+' h  on h.iHeaderId= b.iHeaderId 
		                        where a.iCode={1}
		                        union all
		                        '  
                        Set @Loop=@Loop+1
                        end
                    end
                    Set @Query='
                            Select PendingRef.iTransactionId,DueDate,PendingRef.mBaseAmount mAmount, iHeaderId
                            from (SELECT     iRef , SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS iBodyId,
		                    SUM(CASE WHEN iRefType < 2 THEN iTransactionId ELSE 0 END) AS iTransactionId,  
		                    SUM(CASE WHEN iRefType < 2 THEN iHeaderId ELSE 0 END) AS iHeaderId,
		                    SUM(mBaseAmount) AS mBaseAmount, 
	                              SUM(CASE WHEN iRefType < 2 THEN iRefType ELSE 0 END) AS iRefType,SUM(CASE WHEN iRefType < 2 THEN iVoucherType ELSE 0 END) AS iVoucherType,
			                      SUM(CASE WHEN iRefType < 2 THEN DueDate ELSE 0 END) AS DueDate
                            FROM  ( '+  @InnerQuery + '
        					
		                                    Select a.iBodyId,a.iRef,a.iRefType,a.mBaseAmount,1 iYearId ,v.sAbbr+'':''+h.sVoucherNo sReference, h.iVoucherType,b.iDueDate DueDate , iTransactionId,h.iHeaderId
		                                    from tCore_Refrn_{0} a
		                                    join tCore_Data_{0} b  on a.iBodyId=b.iBodyId
		                                    join tCore_Header_{0} h  on h.iHeaderId= b.iHeaderId  
		                                    join cCore_Vouchers_{0} v on v.iVoucherType= h.iVoucherType 		
		                                    where a.iCode={1}
		                          )tCore_Refrn_{0}
                            GROUP BY  iRef 
                            HAVING      (SUM(mBaseAmount) < 0)) PendingRef
                            inner join dbo.tCore_Refrn_{0} on PendingRef.iBodyId=dbo.tCore_Refrn_{0}.iBodyId 
                            and PendingRef.iRef=dbo.tCore_Refrn_{0}.iRef '  exec (@Query)
                        ", FConvert.GetYearId(iCompanyId), lstAccountIds[iAccountCount]);
                    // The outer query groups rows by iRef and sums mBaseAmount. It takes body,
                    // transaction, header and due date only from rows with iRefType below 2.
                    // HAVING keeps references whose net sum is negative, and the final join keeps
                    // only those whose body is in the current year's reference table. Example: a
                    // -500 bill and a +200 row on the same iRef net to -300, and that reference
                    // comes back with mAmount -300.
                    idr = m_objDB.ExecuteReader(CommandType.Text, sQuery);
                    List<PendingBills> lstPendingBill = new List<PendingBills>();
                    while (idr.Read())
                    {
                        // HAVING lets through only negative sums, so Math.Abs turns each one into
                        // a positive due amount. VoucherId holds the header id, which later groups
                        // bills in bill-wise mode.
                        lstPendingBill.Add(new PendingBills()
                        {
                            AccountId = lstAccountIds[iAccountCount],
                            DueDate = Convert.ToInt32(idr["DueDate"]),
                            DueAmount = Math.Abs(Convert.ToDecimal(idr["mAmount"])),
                            VoucherId = Convert.ToInt32(idr["iHeaderId"]),
                            TransactionId = Convert.ToInt64(idr["iTransactionId"])
                        });
                    }
                    idr.Close();
                    FConvert.LogFile("RemindersLog.txt", "PendingBill Retrieved for Account Id:" + lstAccountIds[iAccountCount]);
                    // An account with no open references is skipped entirely, including the
                    // consolidated reminder below.
                    if (lstPendingBill.Count == 0)
                    {
                        FConvert.LogFile("RemindersLog.txt", "No PendingBill for Account Id:" + lstAccountIds[iAccountCount]);
                        continue;
                    }
                    FConvert.LogFile("RemindersLog.txt", "Start Looping through each pendingBill, calculating the delay date");
                    /// Looping though each of the pending bills to calculate delay date
                    List<PendingBills> lstRemainingPendingBills = new List<PendingBills>();
                    // Both variables now point at the same list object. The consolidated branch
                    // never changes lstPendingBill, so lstRemainingPendingBills still holds every
                    // bill of the account when the consolidated reminder is built after the loop.
                    lstRemainingPendingBills = lstPendingBill;
                    // The index advances only in consolidated mode. In bill-wise mode each pass
                    // removes at least the current bill, so index 0 always points at the next
                    // unprocessed group, and the loop ends when the list is empty.
                    for (int iPendingBillCount = 0; iPendingBillCount < lstPendingBill.Count; )
                    {

                        // Recreated on every pass so that one group's levels and amounts never
                        // carry into the next.
                        List<ReminderTermsDetailsDs> lstSelectedReminderLevels = new List<ReminderTermsDetailsDs>();
                        List<ReminderDetails> lstReminderDetails = new List<ReminderDetails>();

                        decimal dBillAmt = 0;
                        int iReminderDate = 0;
                        /// Retrieving minimum amounts to apply each level. Does not depend on Due Date of pending bill.
                            PendingBills objPendingBill = lstPendingBill[iPendingBillCount];
                            if (bIsBillWise)
                            {
                                // Bills sharing both header id and due date form one group.
                                // Example: rows of 300 and 200 on voucher 12, due the same day,
                                // give dBillAmt 500. Levels with MinAmount 0 or 400 then apply,
                                // and one with MinAmount 1000 does not.
                                lstReminderDetails = lstPendingBill.Where(p => p.VoucherId == objPendingBill.VoucherId && p.DueDate == objPendingBill.DueDate)
                                .Select(q => new ReminderDetails() { Amount = q.DueAmount, TransactionId = q.TransactionId }).ToList();
                                dBillAmt = lstReminderDetails.Sum(p => p.Amount);
                                dBillAmt = Math.Abs(dBillAmt);
                                lstSelectedReminderLevels = lstReminderTermDetails.Where(p => p.MinAmount <= Math.Abs(dBillAmt)).ToList();
                                // A group of several bills is dropped with Except, which builds a
                                // new list. A single bill is removed from the existing list in
                                // place.
                                if (lstReminderDetails.Count > 1)
                                    lstPendingBill = lstPendingBill.Except(lstPendingBill.Where(p => p.VoucherId == objPendingBill.VoucherId && p.DueDate == objPendingBill.DueDate).ToList()).ToList();
                                else
                                    lstPendingBill.Remove(objPendingBill);
                            }
                            else
                            {
                                decimal dConsAmount = 0;
                                // Consolidated mode compares each level's MinAmount with the
                                // account's whole outstanding total. lstPendingBill is not changed
                                // in this branch, so every pass gets the same total and the same
                                // levels; only the due date of the current bill differs between
                                // passes.
                                dConsAmount = lstPendingBill.Sum(p => p.DueAmount);
                                lstSelectedReminderLevels = lstReminderTermDetails.Where(p => p.MinAmount <= dConsAmount).ToList();
                                iPendingBillCount++;
                            }

                        // Each selected level gets a reminder date computed from the current
                        // bill's due date. A negative DueDateVal selects the first rule set, and
                        // zero or a positive value selects the second.
                        foreach (ReminderTermsDetailsDs objReminderTermsDetailsDs in lstSelectedReminderLevels)
                        {
                            if (objReminderTermsDetailsDs.DueDateVal < 0)
                            {
                                // In this branch, a date later than today makes continue move
                                // straight on to the next level, so only dates already reached are
                                // added.
                                switch (objReminderTermsDetailsDs.DueDateTypeId)
                                {
                                    /// Days
                                    case DueDateType.Days:
                                        // Example: a due date on the 20th with DueDateVal -3 gives
                                        // the 17th.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(objReminderTermsDetailsDs.DueDateVal, DateAdd.Day).Value;
                                        if (iReminderDate > iToday)
                                            continue;
                                        // Each entry records the level, its computed date and the
                                        // current bill's header id.
                                        ReminderLevelsNDate _rLvlDays = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                        objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlDays);
                                        break;
                                    /// Weeks
                                    case DueDateType.Weeks:
                                        // DueDateVal counts weeks here. -2 gives 14 days before
                                        // the due date.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add((7 * objReminderTermsDetailsDs.DueDateVal), DateAdd.Day).Value;
                                        if (iReminderDate > iToday)
                                            continue;
                                        ReminderLevelsNDate _rLvlWeeks = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                        objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlWeeks);
                                        break;
                                    /// Months
                                    case DueDateType.Months:
                                        // Adds a negative number of months. DueDateVal -1 on a
                                        // bill due 20 March gives 20 February.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(objReminderTermsDetailsDs.DueDateVal, DateAdd.Month).Value;
                                        if (iReminderDate > iToday)
                                            continue;
                                        ReminderLevelsNDate _rLvlMonths = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                        objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlMonths);
                                        break;
                                    /// Weekly @ Day
                                    case DueDateType.WeeklyAtDay:
                                        /// if the given week day is before DueDate's weekDay, WeekDay@Day = due date - given week value
                                        /// or WeekDay@Day = (Weeks from (WeekDay@Day-1) to weekday) - Weeks from (DueDateWeekday to WeekDay@Day-1)
                                        int iDays = 0;
                                        DateTime objDate;
                                        // Here -(DueDateVal + 1) is the target weekday: -1 means
                                        // Sunday (0) and -3 means Tuesday (2). If the due date
                                        // falls later in the week than the target, iDays is the
                                        // gap back to the target. Otherwise iDays is 7 minus the
                                        // target plus the due weekday.
                                        if (Convert.ToInt16(new Date(m_objCalType).IntToDate(objPendingBill.DueDate).DayOfWeek) > Convert.ToInt16(((DayOfWeek)((objReminderTermsDetailsDs.DueDateVal + 1) * (-1)))))
                                        {
                                            objDate = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                            iDays = Convert.ToInt16(objDate.DayOfWeek) - Convert.ToInt16(((DayOfWeek)((objReminderTermsDetailsDs.DueDateVal + 1) * (-1))));
                                        }
                                        else
                                        {
                                            // Example: due Monday (1) with target Tuesday (2)
                                            // gives 7 - 2 + 1 = 6, which is the Tuesday of the
                                            // week before. A due date already on the target
                                            // weekday gives 7. In the branch above, due Friday (5)
                                            // gives 5 - 2 = 3.
                                            int _daysToGetCurrentWeek = 7 - Convert.ToInt16(((DayOfWeek)((objReminderTermsDetailsDs.DueDateVal + 1) * (-1))));
                                            objDate = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                            iDays = _daysToGetCurrentWeek + Convert.ToInt16(objDate.DayOfWeek);
                                        }

                                        objDate = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                        // Steps back iDays from the due date, then converts the
                                        // DateTime back to the integer form that is compared with
                                        // today.
                                        objDate = objDate.AddDays(-iDays);
                                        iReminderDate = Date.DateToInt(objDate.Date);
                                        if (iReminderDate > iToday)
                                            continue;
                                        ReminderLevelsNDate _rLvlWeaklyAtDay = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                        objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlWeaklyAtDay);
                                        break;
                                    case DueDateType.MonthlyAtDate:
                                        // if the given month date is before DueDate's month date, MonthDate = due date - given month value
                                        // or MonthDate = (Months from (MonthDate-1) to date) - Months from (DueDateMonth2 to MonthDate-1)
                                        Date objDeltaDate = new Date(objPendingBill.DueDate, m_objCalType);
                                        // -DueDateVal is a day of the month. If the due date
                                        // already falls on that day, the due date itself is used.
                                        // Otherwise that day in the due date's month is taken and
                                        // moved back one month. Example: due 20 March with
                                        // DueDateVal -5 gives 5 February; with -20 it gives 20
                                        // March.
                                        iReminderDate = (new Date(objPendingBill.DueDate, m_objCalType).Day == (objReminderTermsDetailsDs.DueDateVal * -1)) ?
                                            objPendingBill.DueDate
                                            : new Date(objDeltaDate.Year, objDeltaDate.Month, (objReminderTermsDetailsDs.DueDateVal * -1), m_objCalType).Add(-1, DateAdd.Month).Value;
                                        if (iReminderDate > iToday)
                                            continue;
                                        ReminderLevelsNDate _rLvlMonthlyAtDate = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                        objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlMonthlyAtDate);
                                        break;
                                    case DueDateType.MonthEnd:
                                        objDeltaDate = new Date(objPendingBill.DueDate, m_objCalType);
                                        // Subtracting the due date's own day number lands on the
                                        // last day of the previous month. A bill due 20 March
                                        // gives the last day of February.
                                        iReminderDate = objDeltaDate.Add(-1 * objDeltaDate.Day, DateAdd.Day).Value;
                                        if (iReminderDate > iToday)
                                            continue;
                                        ReminderLevelsNDate _rLvlMonthEnd = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                        objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlMonthEnd);
                                        break;
                                }
                            }
                            else
                            {
                                // In this branch a date is added only when it is on or before
                                // today; a later date just falls through to break.
                                switch (objReminderTermsDetailsDs.DueDateTypeId)
                                {
                                    /// Days
                                    case DueDateType.Days:
                                        // Example: a due date on the 10th with DueDateVal 5 gives
                                        // the 15th.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(objReminderTermsDetailsDs.DueDateVal, DateAdd.Day).Value;
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate _rLvlDays = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                            objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlDays);
                                        }
                                        break;
                                    /// Weeks
                                    case DueDateType.Weeks:
                                        // DueDateVal 2 gives 14 days after the due date.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add((7 * objReminderTermsDetailsDs.DueDateVal), DateAdd.Day).Value;
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate _rLvlWeeks = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                            objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlWeeks);
                                        }
                                        break;
                                    /// Months
                                    case DueDateType.Months:
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(objReminderTermsDetailsDs.DueDateVal, DateAdd.Month).Value;
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate _rLvlMonths = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                            objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlMonths);
                                        }
                                        break;
                                    /// Weekly @ Day
                                    case DueDateType.WeeklyAtDay:
                                        /// if the given week day is before DueDate's weekDay, WeekDay@Day = due date - given week value
                                        /// or WeekDay@Day = (Weeks from (WeekDay@Day-1) to weekday) - Weeks from (DueDateWeekday to WeekDay@Day-1)
                                        int iDays = 0;
                                        // DueDateVal - 1 is the target weekday here: 1 means
                                        // Sunday (0) and 3 means Tuesday (2). iDays counts forward
                                        // from today to the next target weekday and always lies
                                        // between 1 and 7.
                                        if (Convert.ToInt16(new Date(m_objCalType).IntToDate(iToday).DayOfWeek) >= Convert.ToInt16(((DayOfWeek)((objReminderTermsDetailsDs.DueDateVal - 1)))))
                                        {
                                            int _daysToGetCurrentWeek = 7;
                                            // Example: today Wednesday (3) with target Tuesday (2)
                                            // gives 7 - 3 + 2 = 6. Today already on the target
                                            // weekday gives 7.
                                            iDays = _daysToGetCurrentWeek - Convert.ToInt16(new Date(m_objCalType).IntToDate(iToday).DayOfWeek) + Convert.ToInt16(((DayOfWeek)(objReminderTermsDetailsDs.DueDateVal - 1)));
                                        }
                                        else
                                        {
                                            // Example: today Monday (1) with target Tuesday (2)
                                            // gives 2 - 1 = 1.
                                            iDays = Convert.ToInt16(((DayOfWeek)(objReminderTermsDetailsDs.DueDateVal - 1))) - Convert.ToInt16(new Date(m_objCalType).IntToDate(iToday).DayOfWeek);
                                        }
                                        int _TempDate = (int)(new Date(iToday, m_objCalType).Add(iDays, DateAdd.Day));
                                        // The due date is used as it is when its day value equals
                                        // DueDateVal - 1. Otherwise the date iDays after today is
                                        // used.
                                        iReminderDate = (new Date(objPendingBill.DueDate, m_objCalType).Day == ((objReminderTermsDetailsDs.DueDateVal - 1))) ? 
                                            objPendingBill.DueDate
                                            : _TempDate;

                                        // Moves forward one week at a time until the date is no
                                        // earlier than the due date. The inner test always holds
                                        // whenever the loop condition does.
                                        while (iReminderDate < objPendingBill.DueDate)
                                        {
                                            if (iReminderDate != objPendingBill.DueDate)
                                            {
                                                iReminderDate = (int)(new Date(iReminderDate, m_objCalType).Add(7, DateAdd.Day));
                                            }
                                        }

                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate _rLvlWeaklyAtDay = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                            objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlWeaklyAtDay);
                                        }
                                        break;
                                    case DueDateType.MonthlyAtDate:
                                        // if the given month date is before DueDate's month date, MonthDate = due date - given month value
                                        // or MonthDate = (Months from (MonthDate-1) to date) - Months from (DueDateMonth2 to MonthDate-1)
                                        Date objDeltaDate = new Date(objPendingBill.DueDate, m_objCalType);
                                        // DueDateVal is a day of the month. If the due date falls
                                        // on that day it is used. Otherwise that day in the due
                                        // date's month is moved one month ahead. Example: due 20
                                        // March with DueDateVal 5 gives 5 April, which is already
                                        // after the due date, so the loop below leaves it
                                        // unchanged.
                                        iReminderDate = (new Date(objPendingBill.DueDate, m_objCalType).Day == objReminderTermsDetailsDs.DueDateVal) ? 
                                            objPendingBill.DueDate
                                            : new Date(objDeltaDate.Year, objDeltaDate.Month, objReminderTermsDetailsDs.DueDateVal, m_objCalType).Add(1, DateAdd.Month).Value;
                                        // Adds whole months until the date is no earlier than the
                                        // due date.
                                        while (iReminderDate < objPendingBill.DueDate)
                                        {
                                            if (iReminderDate != objPendingBill.DueDate)
                                            {
                                                iReminderDate = (int)(new Date(iReminderDate, m_objCalType).Add(1, DateAdd.Month));
                                            }
                                        }

                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate _rLvlMonthlyAtDate = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                            objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlMonthlyAtDate);
                                        }
                                        break;
                                    case DueDateType.MonthEnd:
                                        objDeltaDate = new Date(objPendingBill.DueDate, m_objCalType);
                                        // Moving one month ahead and then subtracting the original
                                        // day number gives the last day of the due date's month.
                                        // For a bill due 20 March: 20 April minus 20 days is 31
                                        // March.
                                        iReminderDate = objDeltaDate.Add(1, DateAdd.Month).Add(-1 * objDeltaDate.Day, DateAdd.Day).Value;
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate _rLvlMonthEnd = new ReminderLevelsNDate() { ReminderDetailsId = objReminderTermsDetailsDs.ReminderDetailId, ReminderDate = iReminderDate, VoucherId = objPendingBill.VoucherId };
                                            objListStructure.lstSelectedReminderLevelsNDate.Add(_rLvlMonthEnd);
                                        }
                                        break;
                                }
                            }
                        }
                        // If user choses BillWise
                        if (bIsBillWise)
                        {
                            /// if Many levels are Applicable they are eliminated accordingly
                            if (objListStructure.lstSelectedReminderLevelsNDate.Count > 1)
                                objListStructure.lstSelectedReminderLevelsNDate = objListStructure.lstSelectedReminderLevelsNDate.Where(delegate(ReminderLevelsNDate temp)
                                {
                                    // Keeps the levels whose date is on or after the first
                                    // collected level's date. The first entry always passes, so at
                                    // least one remains. Example: dates 10, 5 and 15, collected in
                                    // that order, keep 10 and 15.
                                    return temp.ReminderDate >= objListStructure.lstSelectedReminderLevelsNDate[0].ReminderDate;
                                }).ToList();
                            // If no level has been reached yet for this group, nothing is sent.
                            // The group was already removed from lstPendingBill, so the loop goes
                            // on to the next group.
                            if (objListStructure.lstSelectedReminderLevelsNDate.Count <= 0)
                            {
                                FConvert.LogFile("RemindersLog.txt", string.Format("No Reminder Level is applicable. VoucherId:{0}", objPendingBill.VoucherId));
                                continue;
                            }
                            FConvert.LogFile("RemindersLog.txt", string.Format("Retrieved Applicable Reminder Levels. VoucherId:{0}     Count:{1}", objPendingBill.VoucherId, objListStructure.lstSelectedReminderLevelsNDate.Count));

                            // Status 0 plus the group's header id mark a reminder for a single
                            // voucher. Amount equals dBillAmt, because both sum the same positive
                            // amounts.
                            RemindersConsolidated objReminderConsolidated = new RemindersConsolidated();
                            objReminderConsolidated.Amount = lstReminderDetails.Sum(p => p.Amount);
                            objReminderConsolidated.AccountId = lstAccountIds[iAccountCount];
                            objReminderConsolidated.VoucherHeaderId = objPendingBill.VoucherId;
                            objReminderConsolidated.Status = 0;
                            // Calculating the Date of the Reminder
                            CalculateReminderDatefromSelectedLevels(iCompanyId, iToday, lstReminderTermDetails, objListStructure.lstSelectedReminderLevelsNDate, objReminderConsolidated, lstReminderDetails, iLocationId, iCreatedBy, objSMTPSettings, bIsMailNow);
                            // Cleared after each group so that levels found for one voucher are
                            // not sent again with the next.
                            objListStructure.lstSelectedReminderLevelsNDate = new List<ReminderLevelsNDate>();
                        }
                    }
                    // Consolidated mode makes at most one reminder call per account, covering
                    // every pending bill, once all bills have added their level dates.
                    if (bIsBillWise == false)
                    {
                        List<ReminderDetails> lstReminderDetails = new List<ReminderDetails>();
                        // lstRemainingPendingBills still holds the account's full bill list, so
                        // each pending transaction appears once in the details.
                        lstReminderDetails = lstRemainingPendingBills.Select(q => new ReminderDetails() { Amount = q.DueAmount, TransactionId = q.TransactionId }).ToList();
                        RemindersConsolidated objReminderConsolidated = new RemindersConsolidated();
                        objReminderConsolidated.Amount = lstReminderDetails.Sum(p => p.Amount);
                        objReminderConsolidated.AccountId = lstAccountIds[iAccountCount];
                        // Header id 0 marks the reminder as not tied to any single voucher.
                        objReminderConsolidated.VoucherHeaderId = 0;

                        /// Selecting all the other levels other than status == 0
                        /// Status flag indicates that the level can be executed.
                        objListStructure.lstSelectedReminderLevelsNDate = objListStructure.lstSelectedReminderLevelsNDate.Where(p =>
                            (p.Status > 0)).ToList();
                        // CalculateReminderDatefromSelectedLevels is called only when some
                        // collected level passes the Status filter; otherwise the account gets no
                        // reminder.
                        if (objListStructure.lstSelectedReminderLevelsNDate.Count > 0)
                        {
                            // Calculating the Date of the Reminder
                            CalculateReminderDatefromSelectedLevels(iCompanyId, iToday, lstReminderTermDetails, objListStructure.lstSelectedReminderLevelsNDate, objReminderConsolidated, lstReminderDetails, iLocationId, iCreatedBy, objSMTPSettings, bIsMailNow);
                        }
                    }


                }
                // Reached only when every account finished without an exception. These closing log
                // lines mark the end of the run.
                FConvert.LogFile("RemindersLog.txt", string.Format("ReminderTermId :{0}     {1}    METHOD:{2}    INFO:{3}    CompanyID:{4}", iReminderTermId, System.DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "End of Looping through the Accounts and retrieve pending bills of each Account.", iCompanyId));
                FConvert.LogFile("RemindersLog.txt", @"__________________________________________________________________________________________________________");
            }
            catch (Exception)
            {
                /// Nothing can be done at this moment, since either the remider can run later or we cannot access the DB to log the expcetion
            }
        }
    }
}
