/*
 * Works out which unpaid bills are due a payment reminder. GetPendingAmountBodyIdWise builds
 * dynamic SQL that nets reference rows across per-year tables and returns the bills of one voucher
 * header that still show an open balance. SendReminder groups bills by account and loads each
 * account's reminder levels. It turns each level's due-date rule into a reminder date and keeps
 * only the earliest date that is not after today. CalculateReminderDatefromLastRmdrDate takes such
 * level entries and checks, from either the level's start date or the last reminder sent, whether
 * a repeat falls on today. Every method first resets the shared m_objDB field for its company, and
 * dates travel as integers converted through the Date type and the m_objCalType calendar.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;

namespace Focus.CreditManagement.BL
{
    public partial class AddReminder : IAddReminder
    {
        /// <summary>
        /// Returns the bills whose reference group nets to a negative base amount and whose chosen
        /// header is iHeaderId. Each bill carries its transaction id, the open amount as a positive
        /// number and the due date. On any exception the list built so far is returned, so a caller
        /// sees a failure as fewer bills or none.
        /// </summary>
        public List<PendingBills> GetPendingAmountBodyIdWise(int iCompanyId, int iHeaderId)
        {
            // m_objDB is a shared field; each method here assigns it for its own company before
            // use, so a call for one company does not run against another company's database.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            // The year id picks the per-year tables the query reads. When it is not above zero,
            // the loop over earlier years is skipped and only the current year's references are
            // used.
            int yeardId = FConvert.GetYearId(iCompanyId);
            List<PendingBills> lstBills = new List<PendingBills>();
            try
            {
                // {0} is the year id and {1} the header id, both written straight into the text.
                // For each distinct iYearId in the current year's tCore_RefrnOb_ table, the script
                // appends a select from tCore_RefrnOb_ of that year plus one. That select is
                // joined to that year's authorised data rows and to header rows that update stocks
                // and accounts and are neither suspended nor cancelled. Each piece ends in "union
                // all", so the current-year select that follows closes the chain.
                string strSql = String.Format(@"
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
	                Set @InnerQuery= @InnerQuery+ ' Select a.iBodyId, iTransactionId,iRef,iRefType,mBaseAmount,iYearId, sReference, h.iVoucherType,h.iHeaderId, b.iDueDate
		                from tCore_RefrnOb_'+ cast(@iYearId+1 as varchar(3))+' a
		                join tCore_Data_'+ cast(@iYearId as varchar(3))+' b  on a.iBodyId=b.iBodyId and iAuthStatus =1
		                join tCore_Header_'+ cast(@iYearId as varchar(3))+' h  on h.iHeaderId= b.iHeaderId and bUpdateStocks = 1 and bUpdateFA = 1 and bSuspended = 0 and bCancelled =0
		                union all
		                ' 	 
	                Set @Loop=@Loop+1
	                end
                end

                Set @Query='
                Select PendingRef.iTransactionId,PendingRef.mBaseAmount mAmount, PendingRef.iBodyId,PendingRef.iHeaderId, PendingRef.iDueDate
                from (SELECT     iRef ,SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS  iBodyId, 
                SUM(CASE WHEN iRefType < 2 THEN iTransactionId ELSE 0 END) AS iTransactionId, SUM(mBaseAmount) AS mBaseAmount, MAX(CASE WHEN iRefType < 2 THEN sReference ELSE '''' END) AS sReference,
                SUM(CASE WHEN iRefType < 2 THEN iRefType ELSE 0 END) AS iRefType,SUM(CASE WHEN iRefType < 2 THEN iVoucherType ELSE 0 END) AS iVoucherType,
                SUM(CASE WHEN iRefType < 2 THEN iHeaderId ELSE 0 END) AS iHeaderId,
                SUM(CASE WHEN iRefType < 2 THEN iDueDate ELSE 0 END) AS iDueDate
		                FROM ( '+  @InnerQuery + '

			                Select a.iBodyId,b.iTransactionId,a.iRef,a.iRefType,a.mBaseAmount,1 iYearId ,v.sAbbr+'':''+h.sVoucherNo sReference, h.iVoucherType,h.iHeaderId, b.iDueDate
			                from tCore_Refrn_{0} a
			                join tCore_Data_{0} b  on a.iBodyId=b.iBodyId and iAuthStatus =1
			                join tCore_Header_{0} h  on h.iHeaderId= b.iHeaderId and bUpdateStocks = 1 and bUpdateFA = 1 and bSuspended = 0 and bCancelled =0 
			                join cCore_Vouchers_{0} v on v.iVoucherType= h.iVoucherType 		
		                 )tCore_Refrn_{0}
			                GROUP BY  iRef
			                HAVING      (SUM(mBaseAmount) < 0)
	                 ) PendingRef
			                where  PendingRef.iHeaderId={1} 
                --inner join dbo.tCore_Refrn_{0} on PendingRef.iBodyId=dbo.tCore_Refrn_{0}.iBodyId 
                --and PendingRef.iRef=dbo.tCore_Refrn_{0}.iRef 
                '			        
                exec( @Query )
                    ", yeardId, iHeaderId);

                // The executed query groups all those rows by iRef and keeps groups whose summed
                // mBaseAmount is below zero. iBodyId, iTransactionId, iHeaderId and iDueDate are
                // sums taken only over rows with iRefType below 2, so each equals that row's value
                // when a reference has exactly one such row. For example, rows (iRefType 0,
                // iBodyId 55) and (iRefType 2, iBodyId 80) give 55; two rows below 2 would add
                // together. The header filter is applied after grouping.
                IDataReader dr = m_objDB.ExecuteReader(CommandType.Text, strSql);
                while (dr.Read())
                {
                    // The net amount is negative for every row the HAVING clause keeps, so
                    // Math.Abs stores it as a positive due amount: -1000 offset by +400 nets -600
                    // and is stored as 600.
                    lstBills.Add(new PendingBills
                    {
                        TransactionId = Convert.ToInt64(dr["iTransactionId"]),
                        DueAmount = Math.Abs(Convert.ToDecimal(dr["mAmount"])),
                        DueDate = Convert.ToInt32(dr["iDueDate"])
                    });
                }
                dr.Close();
                dr.Dispose();
                return lstBills;
            }
            catch (Exception)
            {

                return lstBills;
            }
        }

        /// <summary>
        /// Walks the reminder level entries in order, decides whether a reminder for the bill falls
        /// on iToday, and stops at the first entry that does. Level settings are found by matching
        /// ReminderDetailsId against lstReminderLevels, and only the first match is used. Any
        /// exception is caught and ends the method quietly, including an entry with no matching
        /// level, which leaves arrLevel empty.
        /// </summary>
        private void CalculateReminderDatefromLastRmdrDate(int iCompanyId, int iToday, List<ReminderTermsDetailsDs> lstReminderLevels,
            PendingBills objPendingBill, List<ReminderLevelsNDate> lstReminderDetailsIds, ref int iErrorNo, ref string strErrorMsg)
        {
            // Set once a reminder date equal to iToday is found; it stops the outer loop after the
            // current entry.
            bool bFlag = false;
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            int iLastReminderDate = 0;
            int iReminderDate = 0;
            try
            {
                List<AddReminderStruct> AddreminderTodayList = new List<AddReminderStruct>();
                for (int i = 0; i < lstReminderDetailsIds.Count; i++)
                {
                    ReminderTermsDetailsDs[] arrLevel = lstReminderLevels.Where(p => p.ReminderDetailId == Convert.ToInt32(lstReminderDetailsIds[i].ReminderDetailsId)).ToArray();
                    // Reads the latest reminder date stored for this account, voucher and voucher
                    // type in the current year's tCore_Reminders_ table. Only rows with
                    // bIsAddReminder 0 count, and the newest date comes first.
                    String strLastReminderDate = string.Format(@"SELECT TOP 1 ISNULL(iLastReminderDate, 0) as iLastReminderDate FROM tCore_Reminders_{3} 
                    WHERE iAccountId = {0} and iVoucherId={1} and iVoucherTypeId={2} and bIsAddReminder = 0   
                    ORDER BY iLastReminderDate DESC",
                      objPendingBill.AccountId, objPendingBill.VoucherId, objPendingBill.VoucherTypeId, FConvert.GetYearId(iCompanyId));

                    // With no row, ExecuteScalar gives null and Convert.ToInt32 turns it into 0.
                    // ISNULL turns a stored NULL into 0 as well, so both cases mean no reminder
                    // sent yet.
                    iLastReminderDate = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strLastReminderDate));
                    // With no earlier reminder, the schedule is replayed from the entry's own
                    // start date to see whether any repeat lands on today.
                    if (iLastReminderDate == 0)
                    {
                        iReminderDate = lstReminderDetailsIds[i].ReminderDate;
                        AddReminderStruct AddReminderobj = new AddReminderStruct();
                        AddReminderobj.AccountNo = objPendingBill.AccountId;
                        AddReminderobj.VoucherId = objPendingBill.VoucherId;
                        AddReminderobj.VoucherTypeId = objPendingBill.VoucherTypeId;
                        AddReminderobj.DueDate = objPendingBill.DueDate;
                        AddReminderobj.EmailTemplateId = arrLevel[0].EmailTemplateId;
                        AddReminderobj.DueAmt = objPendingBill.DueAmount;
                        AddReminderobj.LastReminderDate = iToday;
                        // A negative DueDateVal marks a level that fires before the due date, so
                        // its repeats are only searched up to the bill's due date; otherwise the
                        // search runs up to today.
                        if (arrLevel[0].DueDateVal < 0)
                        {
                            // Step j asks GetSendReminderDate for a date from the entry's start
                            // date, the repeat type, an offset of j times RepeatTypeVal and the
                            // index j. The loop has no bound of its own; it ends only when a date
                            // equals today or passes the due date.
                            for (int j = 0, rDate = 0; ; j++)
                            {
                                rDate = GetSendReminderDate(iCompanyId, lstReminderDetailsIds[i].ReminderDate, arrLevel[0].RepeatTypeId,
                                    j * arrLevel[0].RepeatTypeVal, j);
                                if (iToday == rDate)
                                {
                                    bFlag = true;
                                    break;
                                }
                                if (rDate > objPendingBill.DueDate)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Same stepping as the before-due case, but the limit is today instead
                            // of the bill's due date.
                            for (int j = 0, rDate = 0; ; j++)
                            {
                                rDate = GetSendReminderDate(iCompanyId, lstReminderDetailsIds[i].ReminderDate, arrLevel[0].RepeatTypeId,
                                    j * arrLevel[0].RepeatTypeVal, j);
                                // This compares rDate with today. The
                                // loop ends once rDate passes today.
                                if (iToday == rDate)
                                {
                                    bFlag = true;
                                    break;
                                }
                                if (rDate > iToday)
                                {
                                    break;
                                }
                            }

                        }
                    }
                    else
                    {
                        // With an earlier reminder on record, no series is replayed. Only the
                        // single date GetSendReminderDate gives from the last reminder date, with
                        // offset RepeatTypeVal and index 0, is checked.
                        iReminderDate = GetSendReminderDate(iCompanyId, iLastReminderDate, arrLevel[0].RepeatTypeId,
                                  arrLevel[0].RepeatTypeVal, 0);

                        // A match records the reminder in AddreminderTodayList and leaves the loop
                        // at once; a miss moves on to the next level entry.
                        if (iToday == iReminderDate)
                        {
                            bFlag = true;
                            AddReminderStruct AddReminderobj = new AddReminderStruct();
                            AddReminderobj.AccountNo = objPendingBill.AccountId;
                            AddReminderobj.VoucherId = objPendingBill.VoucherId;
                            AddReminderobj.VoucherTypeId = objPendingBill.VoucherTypeId;
                            AddReminderobj.DueDate = objPendingBill.DueDate;
                            AddReminderobj.EmailTemplateId = arrLevel[0].EmailTemplateId;
                            AddReminderobj.DueAmt = objPendingBill.DueAmount;
                            AddReminderobj.LastReminderDate = iToday;

                            AddreminderTodayList.Add(AddReminderobj);
                            break;
                        }

                    }
                    // Picks up the flag set inside the first branch's inner loops, whose break
                    // only leaves those loops.
                    if (bFlag)
                    {
                        break;
                    }

                }

            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Goes through the pending bills one account at a time and collects every applicable
        /// reminder level whose due-date rule gives a date on or before today. It then narrows
        /// these to the earliest date. The bills come from the fixed list built below. On success
        /// iErrorNo is 0 and strErrorMsg is empty; any exception sets -1 and the exception message.
        /// </summary>
        private void SendReminder(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objCon = null;
            IDataReader objread = null;
            string strReminderLevelsQuery = String.Empty;
            try
            {
                // This connection is opened here and closed in finally; the reads below are issued
                // through m_objDB.ExecuteReader.
                objCon = m_objDB.CreateConnection();
                objCon.Open();

                // Each bill carries an account, voucher type, voucher number, an integer due date
                // and the amount due. These drive the level matching below.
                List<PendingBills> lstBills = new List<PendingBills>();
                lstBills.Add(new PendingBills() { AccountId = 14, VoucherTypeId = 3329, VoucherId = 1, DueDate = Date.DateToInt(new DateTime(2011, 3, 1).Date), DueAmount = 200 });
                lstBills.Add(new PendingBills() { AccountId = 14, VoucherTypeId = 3329, VoucherId = 2, DueDate = Date.DateToInt(new DateTime(2011, 3, 1).Date), DueAmount = 1200 });
                // Every "due by today" test in this method uses this value.
                int iToday = new Date().GetToday(m_objCalType).Value;
                List<AddReminderStruct> AddreminderTodayList = new List<AddReminderStruct>();

                // Bills are grouped by AccountId because reminder terms are read per account.
                // lstReminderDetailsIds is created anew for each account and gathers entries from
                // all of that account's bills.
                foreach (IGrouping<int, PendingBills> item in lstBills.GroupBy(p => p.AccountId))
                {

                    List<ReminderLevelsNDate> lstReminderDetailsIds = new List<ReminderLevelsNDate>();

                    // Loads every level of the reminder terms that the account's settings point
                    // to. The terms details are joined through mCore_ReminderTerms to
                    // muCore_Account_Settings, filtered on iMasterId equal to the account id.
                    strReminderLevelsQuery = String.Format(@"SELECT DET.iReminderTermId, iRTDetailsId, sLevelDescription, mMinimumAmt, iDueDateType, 
                    iDueDateValue, iRepeatType, iRepeatTypeValue, iEmailTemplateId,iSMSTemplateId, 
                    bConfirmBeforePosting FROM mCore_ReminderTermsDetails DET 
                    JOIN mCore_ReminderTerms RT ON RT.iReminderTermId = DET.iReminderTermId join
                    muCore_Account_Settings [AS] on [AS].iReminderTerms = DET.iReminderTermId 
                    WHERE [AS].iMasterId = {0}", item.Key);

                    objread = m_objDB.ExecuteReader(CommandType.Text, strReminderLevelsQuery);
                    List<ReminderTermsDetailsDs> lstReminderLevels = new List<ReminderTermsDetailsDs>();
                    while (objread.Read())
                    {
                        // Columns are converted directly. A NULL in any column other than
                        // sLevelDescription throws and sends SendReminder to its catch.
                        lstReminderLevels.Add(new ReminderTermsDetailsDs()
                        {
                            ReminderId = Convert.ToInt32(objread["iReminderTermId"]),
                            ReminderDetailId = Convert.ToInt32(objread["iRTDetailsId"]),
                            LevelDescription = objread["sLevelDescription"].ToString(),
                            MinAmount = Convert.ToDecimal(objread["mMinimumAmt"]),
                            DueDateTypeId = Convert.ToByte(objread["iDueDateType"]),
                            DueDateVal = Convert.ToInt32(objread["iDueDateValue"]),
                            RepeatTypeId = Convert.ToByte(objread["iRepeatType"]),
                            RepeatTypeVal = Convert.ToInt32(objread["iRepeatTypeValue"]),
                            EmailTemplateId = Convert.ToInt32(objread["iEmailTemplateId"]),
                            SMSTemplateId = Convert.ToInt32(objread["iSMSTemplateId"]),
                            IsConfirmBefore = Convert.ToBoolean(objread["bConfirmBeforePosting"])
                        });
                    }
                    // Closed before the next account's query reuses objread.
                    objread.Close();
                    foreach (var objPendingBill in item)
                    {

                        // Only levels whose minimum amount is at most the bill's due amount apply.
                        // A level with MinAmount 500 is skipped for a bill of 200 but used for one
                        // of 1200.
                        List<ReminderTermsDetailsDs> arrLevel = lstReminderLevels.Where(p => p.MinAmount <= objPendingBill.DueAmount).ToList<ReminderTermsDetailsDs>();
                        ReminderTermsDetailsDs objLastLevel = new ReminderTermsDetailsDs();
                        int iReminderDate = 0;

                        foreach (ReminderTermsDetailsDs objLevel in arrLevel)
                        {
                            // A negative DueDateVal counts back from the due date; zero or
                            // positive counts forward. DueDateTypeId picks the rule: 0 days, 1
                            // weeks, 2 months, 3 a weekday, 4 a day of the month, and 5 as handled
                            // in each branch.
                            if (objLevel.DueDateVal < 0)
                            {
                                switch (objLevel.DueDateTypeId)
                                {
                                    case 0:
                                        // Inside this switch, continue moves on to the next level
                                        // of the foreach, so a date after today is dropped without
                                        // an entry; break only leaves the switch. Example:
                                        // DueDateVal -3 with a due date on the 10th gives the 7th.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(objLevel.DueDateVal, DateAdd.Day).Value;
                                        if (iReminderDate > iToday)
                                        {
                                            continue;
                                        }
                                        ReminderLevelsNDate objReminderDetails = new ReminderLevelsNDate();
                                        objReminderDetails.ReminderDetailsId = objLevel.ReminderDetailId;
                                        objReminderDetails.ReminderDate = iReminderDate;
                                        objReminderDetails.VoucherId = objPendingBill.VoucherId;
                                        lstReminderDetailsIds.Add(objReminderDetails);
                                        break;
                                    case 1:
                                        // Weeks are turned into days, so DueDateVal -2 moves the
                                        // date 14 days before the due date.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(7 * objLevel.DueDateVal, DateAdd.Day).Value;
                                        if (iReminderDate > iToday)
                                        {
                                            continue;
                                        }
                                        ReminderLevelsNDate objReminderDetailsNew = new ReminderLevelsNDate();
                                        objReminderDetailsNew.ReminderDetailsId = objLevel.ReminderDetailId;
                                        objReminderDetailsNew.ReminderDate = iReminderDate;
                                        objReminderDetailsNew.VoucherId = objPendingBill.VoucherId;
                                        lstReminderDetailsIds.Add(objReminderDetailsNew);
                                        break;
                                    case 2:
                                        // Adds DueDateVal months through the Date type, so -1
                                        // gives the matching day in the month before the due date.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(objLevel.DueDateVal, DateAdd.Month).Value;
                                        if (iReminderDate > iToday)
                                        {
                                            continue;
                                        }
                                        ReminderLevelsNDate objReminderDetailsNew2 = new ReminderLevelsNDate();
                                        objReminderDetailsNew2.ReminderDetailsId = objLevel.ReminderDetailId;
                                        objReminderDetailsNew2.ReminderDate = iReminderDate;
                                        objReminderDetailsNew2.VoucherId = objPendingBill.VoucherId;
                                        lstReminderDetailsIds.Add(objReminderDetailsNew2);
                                        break;
                                    case 3:
                                        // The target weekday t is -DueDateVal - 1 as a DayOfWeek,
                                        // so -1 is Sunday and -7 is Saturday. If the due weekday w
                                        // is after t, the date goes back w - t days; otherwise it
                                        // goes back 7 - t + w days. A due Wednesday (3) with -2
                                        // (Monday, 1) goes back 2 days. A due Monday (1) with -6
                                        // (Friday, 5) goes back 7 - 5 + 1 = 3 days. A due date
                                        // already on t goes back a full 7 days.
                                        int iDifferenceInDays = 0;
                                        DateTime objDate = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);

                                        if (Convert.ToInt16(objDate.DayOfWeek) > Convert.ToInt16((DayOfWeek)(-objLevel.DueDateVal - 1)))
                                        {
                                            objDate = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                            iDifferenceInDays = (Convert.ToInt16(objDate.DayOfWeek) - Convert.ToInt16((DayOfWeek)(-objLevel.DueDateVal - 1)));
                                        }
                                        else
                                        {
                                            int iDifferenceFrom7 = 7 - Convert.ToInt16((DayOfWeek)(-objLevel.DueDateVal - 1));
                                            objDate = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                            iDifferenceInDays = iDifferenceFrom7 + Convert.ToInt16(objDate.DayOfWeek);
                                        }
                                        objDate = new Date(m_objCalType).IntToDate(objPendingBill.DueDate);
                                        objDate = objDate.AddDays(-iDifferenceInDays);

                                        iReminderDate = Date.DateToInt(objDate.Date);
                                        if (iReminderDate > iToday)
                                        {
                                            continue;
                                        }
                                        ReminderLevelsNDate objReminderDetailsPos4 = new ReminderLevelsNDate();
                                        objReminderDetailsPos4.ReminderDetailsId = objLevel.ReminderDetailId;
                                        objReminderDetailsPos4.ReminderDate = iReminderDate;
                                        objReminderDetailsPos4.VoucherId = objPendingBill.VoucherId;
                                        lstReminderDetailsIds.Add(objReminderDetailsPos4);
                                        break;
                                    case 4:
                                        // Example: DueDateVal -10 with a due date on the 25th
                                        // gives the 10th of the month before; a due date on the
                                        // 10th is used as it is.
                                        Date objDate4 = new Date(objPendingBill.DueDate, m_objCalType);
                                        // For a negative DueDateVal, -DueDateVal is used as a day
                                        // of month in the month before the due date. If the due
                                        // day already equals -DueDateVal, the due date is used.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Day == -objLevel.DueDateVal
                                                        ? objPendingBill.DueDate
                                                        : new Date(objDate4.Year, objDate4.Month, -objLevel.DueDateVal, m_objCalType).Add(-1, DateAdd.Month).Value;
                                        if (iReminderDate > iToday)
                                        {
                                            continue;
                                        }
                                        ReminderLevelsNDate objReminderDetailsPos5 = new ReminderLevelsNDate();
                                        objReminderDetailsPos5.ReminderDetailsId = objLevel.ReminderDetailId;
                                        objReminderDetailsPos5.ReminderDate = iReminderDate;
                                        objReminderDetailsPos5.VoucherId = objPendingBill.VoucherId;
                                        lstReminderDetailsIds.Add(objReminderDetailsPos5);
                                        break;
                                    case 5:
                                        // In its else branch this builds the same earlier-month
                                        // date as case 4: day -DueDateVal of the due month, moved
                                        // back one month. Like the other cases, it is kept only if
                                        // not after today.
                                        Date objDate5 = new Date(objPendingBill.DueDate, m_objCalType);
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Day == objLevel.DueDateVal
                                            ? objPendingBill.DueDate
                                            : new Date(objDate5.Year, objDate5.Month, -objLevel.DueDateVal, m_objCalType).Add(-1, DateAdd.Month).Value;
                                        if (iReminderDate > iToday)
                                        {
                                            continue;
                                        }
                                        ReminderLevelsNDate objReminderDetailsPos6 = new ReminderLevelsNDate();
                                        objReminderDetailsPos6.ReminderDetailsId = objLevel.ReminderDetailId;
                                        objReminderDetailsPos6.ReminderDate = iReminderDate;
                                        objReminderDetailsPos6.VoucherId = objPendingBill.VoucherId;
                                        lstReminderDetailsIds.Add(objReminderDetailsPos6);
                                        break;
                                    default: break;
                                }
                            }
                            else
                            {
                                switch (objLevel.DueDateTypeId)
                                {
                                    case 0:
                                        // Counting forward, the date is kept only once it has
                                        // arrived, here through an if rather than continue.
                                        // DueDateVal 5 with a due date on the 10th is added once
                                        // today reaches the 15th.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(objLevel.DueDateVal, DateAdd.Day).Value;
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate objReminderDetails0 = new ReminderLevelsNDate();
                                            objReminderDetails0.ReminderDetailsId = objLevel.ReminderDetailId;
                                            objReminderDetails0.ReminderDate = iReminderDate;
                                            objReminderDetails0.VoucherId = objPendingBill.VoucherId;
                                            lstReminderDetailsIds.Add(objReminderDetails0);
                                        }
                                        break;
                                    case 1:
                                        // DueDateVal 2 gives a date 14 days after the due date.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(7 * objLevel.DueDateVal, DateAdd.Day).Value;
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate objReminderDetails1 = new ReminderLevelsNDate();
                                            objReminderDetails1.ReminderDetailsId = objLevel.ReminderDetailId;
                                            objReminderDetails1.ReminderDate = iReminderDate;
                                            objReminderDetails1.VoucherId = objPendingBill.VoucherId;
                                            lstReminderDetailsIds.Add(objReminderDetails1);
                                        }
                                        break;
                                    case 2:
                                        // Adds DueDateVal months to the due date, so 1 gives the
                                        // matching day of the following month.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Add(objLevel.DueDateVal, DateAdd.Month).Value;
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate objReminderDetails2 = new ReminderLevelsNDate();
                                            objReminderDetails2.ReminderDetailsId = objLevel.ReminderDetailId;
                                            objReminderDetails2.ReminderDate = iReminderDate;
                                            objReminderDetails2.VoucherId = objPendingBill.VoucherId;
                                            lstReminderDetailsIds.Add(objReminderDetails2);
                                        }
                                        break;
                                    case 3:
                                        // The target weekday t is DueDateVal - 1 as a DayOfWeek,
                                        // so 1 is Sunday and 7 is Saturday, and the offset is
                                        // measured from today rather than from the due date. If
                                        // today's weekday w is at or past t, the next t is 7 - w +
                                        // t days ahead, so a match on today gives 7; otherwise it
                                        // is t - w. Example: a Thursday today (4) with DueDateVal
                                        // 2 (Monday, 1) gives 7 - 4 + 1 = 4 days.
                                        int iDifferenceInDays = 0;
                                        DateTime objDate = new Date(m_objCalType).IntToDate(iToday);
                                        if (Convert.ToInt16(objDate.DayOfWeek) >= Convert.ToInt16((DayOfWeek)(objLevel.DueDateVal - 1)))
                                        {
                                            //if requirement date day is less than today's day
                                            int day = 7;
                                            objDate = new Date(m_objCalType).IntToDate(iToday);
                                            iDifferenceInDays = (day - Convert.ToInt16(objDate.DayOfWeek) + Convert.ToInt16((DayOfWeek)(objLevel.DueDateVal - 1)));
                                        }
                                        else
                                        {
                                            //if requirement date day is greater than today's day
                                            short iDay = Convert.ToInt16((DayOfWeek)(objLevel.DueDateVal - 1));
                                            objDate = new Date(m_objCalType).IntToDate(iToday);
                                            iDifferenceInDays = (iDay - (Convert.ToInt16(objDate.DayOfWeek)));
                                        }
                                        // The weekday offset was computed from today, so it is
                                        // added to today.
                                        int iTempDate = (int)new Date(iToday, m_objCalType).Add(iDifferenceInDays, DateAdd.Day);

                                        // The due date itself is used when its day of the month
                                        // equals DueDateVal - 1; otherwise the weekday found from
                                        // today is used.
                                        iReminderDate = ((new Date(objPendingBill.DueDate, m_objCalType).Day == objLevel.DueDateVal - 1)
                                            ? objPendingBill.DueDate : iTempDate);

                                        // Steps forward a week at a time until the date passes the
                                        // due date or lands exactly on it, so the result is never
                                        // before the due date. The entry below is then added only
                                        // if that date is not after today.
                                        while (iReminderDate <= objPendingBill.DueDate)
                                        {
                                            if (iReminderDate != objPendingBill.DueDate)
                                            {
                                                objDate = new Date(m_objCalType).IntToDate(iReminderDate);
                                                objDate = objDate.AddDays(7);
                                                iReminderDate = Date.DateToInt(objDate.Date);
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }

                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate objReminderDetails3 = new ReminderLevelsNDate();
                                            objReminderDetails3.ReminderDetailsId = objLevel.ReminderDetailId;
                                            objReminderDetails3.ReminderDate = iReminderDate;
                                            objReminderDetails3.VoucherId = objPendingBill.VoucherId;
                                            lstReminderDetailsIds.Add(objReminderDetails3);
                                        }
                                        break;
                                    case 4:
                                        Date objDate4 = new Date(objPendingBill.DueDate, m_objCalType);
                                        // A due date whose day equals DueDateVal is used as it is.
                                        // Otherwise the date is day DueDateVal of the due month
                                        // plus one month: DueDateVal 10 with a due date on the
                                        // 25th gives the 10th of the next month.
                                        iReminderDate = new Date(objPendingBill.DueDate, m_objCalType).Day == objLevel.DueDateVal
                                                        ? objPendingBill.DueDate
                                                        : new Date(objDate4.Year, objDate4.Month, objLevel.DueDateVal, m_objCalType).Add(1, DateAdd.Month).Value;
                                        // Moves forward a month at a time until the date passes or
                                        // equals the due date, so the chosen date is never earlier
                                        // than the due date.
                                        while (iReminderDate <= objPendingBill.DueDate)
                                        {
                                            if (iReminderDate != objPendingBill.DueDate)
                                            {
                                                iReminderDate = (int)new Date(iReminderDate, m_objCalType).Add(1, DateAdd.Month);
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate objReminderDetails6 = new ReminderLevelsNDate();
                                            objReminderDetails6.ReminderDetailsId = objLevel.ReminderDetailId;
                                            objReminderDetails6.ReminderDate = iReminderDate;
                                            objReminderDetails6.VoucherId = objPendingBill.VoucherId;
                                            lstReminderDetailsIds.Add(objReminderDetails6);
                                        }
                                        break;
                                    case 5:
                                        // Only the due date's own month and day are used here;
                                        // DueDateVal is not read in this case, and the date is
                                        // kept once it is not after today.
                                        Date objDate5 = new Date(objPendingBill.DueDate, m_objCalType);
                                        // if Due Date Value is -1 thn Last of the Month
                                        iReminderDate = objDate5.Add(1, DateAdd.Month).Add(
                                                      -objDate5.Day, DateAdd.Day).Value;
                                        if (iReminderDate <= iToday)
                                        {
                                            ReminderLevelsNDate objReminderDetails7 = new ReminderLevelsNDate();
                                            objReminderDetails7.ReminderDetailsId = objLevel.ReminderDetailId;
                                            objReminderDetails7.ReminderDate = iReminderDate;
                                            objReminderDetails7.VoucherId = objPendingBill.VoucherId;
                                            lstReminderDetailsIds.Add(objReminderDetails7);
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    // Logic for finding the minimum date add reminders only on minimum date if send reminders daily not hit then next day send only mindate 
                    if (lstReminderDetailsIds.Count == 0)
                    {
                        // An account with no entries is skipped before the Min call below, which
                        // throws on an empty sequence.
                        continue;
                    }
                    // Keeps every entry that shares the earliest ReminderDate across all the
                    // account's bills and levels. Ties are all kept: dates 5, 3 and 3 leave the
                    // two entries dated 3.
                    lstReminderDetailsIds = lstReminderDetailsIds.Where(q => q.ReminderDate == (from r in lstReminderDetailsIds select r.ReminderDate).Min()).ToList();
                    // Picks the bill whose voucher owns the earliest due reminder.
                    PendingBills objPendingBill1 = item.Where(p => p.VoucherId == lstReminderDetailsIds[0].VoucherId).ToArray()[0];
                }
                // Reached only when every account was processed without an exception.
                iErrorNo = 0;
                strErrorMsg = "";
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
            }
            finally
            {
                // Closes the connection whether or not the work above threw.
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
            }
        }

        /// <summary>
        /// Returns the last reminder date stored for one level, voucher and account in the current
        /// year's tCore_Reminders_ table. With no row, ExecuteScalar gives null and Convert.ToInt32
        /// returns 0. A NULL column value makes Convert.ToInt32 throw on DBNull, which, like any
        /// other failure, returns -1. If several rows match, the first row returned is used, and
        /// the query sets no order.
        /// </summary>
        private int GetLastReminderSentDate(int iCompany, ReminderLevelsNDate objReminderDetails, int iAccountId)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompany);
            DbConnection objCon = null;
            try
            {
                objCon = m_objDB.CreateConnection();
                objCon.Open();

                string strSQL = string.Empty;
                strSQL = string.Format(@"select iLastReminderDate from tCore_Reminders_{3} where 
                iReminderTermsDetailsId = {0} and iVoucherId = {1} and iAccountId = {2}", objReminderDetails.ReminderDetailsId,
                  objReminderDetails.VoucherId, iAccountId, FConvert.GetYearId(iCompany));

                return Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQL));
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
            }

        }

    }

}
