/*
 * Reads budget figures and past transaction totals for an account from a company database, and
 * spreads them across dated periods of a year for budget planning. Each public method that queries
 * the database first points the shared objDB field at that company's database, while
 * GetSplitBudget uses objDB as it finds it. SplitDates builds the period start dates for a year
 * beginning at an accounting date. GetValuesForSplitCreateBudget returns one figure per period,
 * taken from saved budget rows or from transaction totals, and SplitValues spreads per-period
 * values over single days and regroups them into other periods. AccountingDay turns a 0–6 day
 * number into the DayOfWeek name that the weekly date walks compare against, and failures are
 * caught and returned as zero, -1 or null instead of being thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using Focus.Transactions.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using System.Data.Common;
using System.Linq.Expressions;
using System.Data.Linq;
using System.Data.Linq.SqlClient;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// An implementation of the IBudgetPlanning interface
    /// </summary>
    public partial class BudgetPlanning : IBudgetPlanning
    {
        #region --private methods

        /// <summary>
        /// Fills BudgetQty and Budget on the passed objBudgetInfo with confirmed budget sums for
        /// one account, product and three-tag combination whose iFromDate lies between iFDate and
        /// iTDate. It reads the quarterly detail table when iSplitType is 2 and the monthly table
        /// for any other value. When no row comes back both properties keep their values, and the
        /// same object it was given is returned.
        /// </summary>
        private BudgetInfo GetSplitBudget(BudgetInfo objBudgetInfo, int iAccountId, int iProductId, int iTag1Id, int iTag2Id, int iTag3Id, int iFDate, int iTDate, short iSplitType)
        {

            // iProductId in ({1},0) lets budgets kept at product 0 match any product. Ordering by
            // iProductId descending first puts the product-specific group ahead of the product-0
            // group whatever their revisions, and only the first row is read.
            string SQL = string.Format(" Select   Sum(d.fQuantity) fQuantity,Sum(d.fValue) fValue" +
                                                       "\r\n From    mCore_Budget a with (readuncommitted) Join " +
                                                                               "\r\n (" +
                                                                                 "\r\n Select Max(iRevisionId) iRevisionId,iBudgetid " +
                                                                                 "\r\n From   mCore_Budget_Revisions with (readuncommitted)" +
						                                                           "\r\n group by iBudgetid" +
                                                               "\r\n ) b  on b.iBudgetId =a.iBudgetId join " +
                                                               "\r\n mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId Join " +
                                                               "\r\n {7} d on d.iBudgetConfirmId = c.iBudgetConfirmId" +
                                                       "\r\n where   iAccountId = {0} and iProductId in ({1},0) and iTag1 = {2} and iTag2 = {3} and " +
                                                               "\r\n iTag3 = {4} and iFromDate between {5} and {6} and bActive = 1  " +
                                                       "\r\n Group By b.iRevisionId , iProductId " +
                                                       "\r\n Order By iProductId Desc, b.iRevisionId desc", iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iFDate, iTDate, (iSplitType == 2 ? "mCore_Budget_Quarterly" : "mCore_Budget_Monthly"));

            {
                // When bWriteQuery is set, the full SQL text is written to BudgetQuery.log before
                // it runs.
                if (bWriteQuery)
                    FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Budget-Split", SQL));
            }

            // This method has no catch, so a failure in the query or in the conversions goes to
            // the caller.
            DbCommand objCmd = objDB.GetSqlStringCommand(SQL);
            IDataReader dr;

            dr = objDB.ExecuteReader(objCmd);
            // Only the first row is used, which is the specific product before product 0, each at
            // its highest revision. Every later group is ignored.
            if (dr.Read())
            {
                objBudgetInfo.BudgetQty = Convert.ToDecimal(dr["fQuantity"]);
                objBudgetInfo.Budget = Convert.ToDecimal(dr["fValue"]);
            }

            dr.Close();

            return objBudgetInfo;
        }

        /// <summary>
        /// Counts calendar months between two dates in either order from year and month alone, so
        /// the result is never negative and the day of month is ignored. From November of one year
        /// to February of the next gives (2 - 11) + 12 = 3, the last day of one month to the first
        /// of the next gives 1, and equal dates give 0.
        /// </summary>
        private int MonthDiff(DateTime d1, DateTime d2)
        {
            int monthDiff;
            int yearDiffInMonths;

            if (d1 < d2)
            {
                monthDiff = d2.Month - d1.Month;
                yearDiffInMonths = (d2.Year - d1.Year) * 12;
            }
            else
            {
                monthDiff = d1.Month - d2.Month;
                yearDiffInMonths = (d1.Year - d2.Year) * 12;
            }

            return monthDiff + yearDiffInMonths;
        }

        #endregion
        #region --methods--
        /// <summary>
        /// Returns the active budget value for an account and budget tag, choosing the detail
        /// source by the company's budget-frequency preference. A preference of 1 reads the monthly
        /// rows, 2 reads the yearly mBudgetValue for the current year id, and any other value reads
        /// the weekly rows.
        /// </summary>
        public decimal GetBudget(int iAccountId, int iBudgetTagId, int iDate, int iCompanyId)
        {
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false); //Database
                // The preference table name carries the company's current year id, and the row is
                // picked by the Finance category and the BudgetFrequency field id. A missing row
                // gives null, which Convert.ToInt32 turns into 0, so it falls into the weekly
                // branch.
                string sqlString = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                                                                  Convert.ToInt32(PreferenceCategories.Finance),
                                                                  Convert.ToInt32(Focus.TranSettings.DataStructs.Budgets.BudgetFrequency));
                DbCommand objCmd = objDB.GetSqlStringCommand(sqlString);
                int iResource = Convert.ToInt32(objDB.ExecuteScalar(objCmd));
                if (iResource == 1)
                {
                    // Top 1 with Order by iBudgetDate desc picks the latest monthly row dated on
                    // or before iDate. With rows dated on the first of each month, an iDate in the
                    // middle of a month yields that month's row.
                    string sSQL = string.Format(@"Select Top 1 mValue from tCore_BudgetRevision inner join 
                                                              tCore_BPTypeDetails on tCore_BudgetRevision.iRevisionId=tCore_BPTypeDetails.iRevisionId inner join 
                                                              tCore_BPMonthlyDetails on tCore_BPMonthlyDetails.iBPDetailsId=tCore_BPTypeDetails.iBPDetailsId
                                                       Where  iBudgetDate<= {0} and bActive=1 and tCore_BPTypeDetails.iAccountId = {1} and iBudgetTagId={2} 
                                                       Order by iBudgetDate desc ;", iDate, iAccountId, iBudgetTagId);
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                }
                else if (iResource == 2)
                {
                    // The yearly branch filters by the current year id instead of by a budget
                    // date.
                    string sSQL = string.Format(@"Select Top 1 mBudgetValue from tCore_BudgetRevision inner join 
                                                              tCore_BPTypeDetails on tCore_BudgetRevision.iRevisionId=tCore_BPTypeDetails.iRevisionId                                                               
                                                       Where  bActive=1 and tCore_BPTypeDetails.iAccountId = {1} and iBudgetTagId={2} and iYearId={3} 
                                                       ;", iDate, iAccountId, iBudgetTagId, FConvert.GetYearId(iCompanyId));
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                }
                else
                {
                    // Weekly rows follow the same latest-on-or-before-iDate rule as the monthly
                    // branch.
                    string sSQL = string.Format(@"Select Top 1 mValue from tCore_BudgetRevision inner join 
                                                              tCore_BPTypeDetails on tCore_BudgetRevision.iRevisionId=tCore_BPTypeDetails.iRevisionId inner join 
                                                              tCore_BPWeeklyDetails on tCore_BPWeeklyDetails.iBPDetailsId=tCore_BPTypeDetails.iBPDetailsId
                                                       Where  iBudgetDate<= {0} and bActive=1 and tCore_BPTypeDetails.iAccountId = {1} and iBudgetTagId={2} 
                                                       Order by iBudgetDate desc ;", iDate, iAccountId, iBudgetTagId);
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                }

                object indent = objDB.ExecuteScalar(objCmd);

                // A NULL column becomes zero, and when no row matches ExecuteScalar gives null,
                // which Convert.ToDecimal also turns into zero.
                decimal iBudgetValue = Convert.ToDecimal(indent != DBNull.Value ? indent : 0);
                objCmd.Connection.Close();
                return iBudgetValue;
            }
            catch (Exception Ex)
            {
                // Any exception is swallowed and zero is returned, the same value as a missing
                // budget.
                Ex.ToString();
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Returns a monthly budget mValue for an account and tag, read at a cut-off date worked
        /// out from the previous year's accounting start. It gives 0 when nothing is found and -1
        /// on any exception.
        /// </summary>
        public decimal GetLastYearActualForConsideredMonths(int iAccountId, int iBudgetTagId, int iCompanyId)
        {
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                DbConnection con = null;
                object indent = null;
                using (con = objDB.CreateConnection())
                {
                    con.Open();
                    // When the current year id is above 0, the accounting date stored for year id
                    // minus one is read from tCore_Company_Details; otherwise yearStartsAt stays
                    // 0.
                    short iLastYear = FConvert.GetYearId(iCompanyId);
                    int yearStartsAt = 0; ;
                    if (iLastYear > 0)
                    {
                        string QRY = string.Format("select iAccountingDate  from tCore_Company_Details where iYearId= {0} ;", iLastYear - 1);
                        DbCommand yearQryCmd = objDB.GetSqlStringCommand(QRY);
                        yearStartsAt = Convert.ToInt32(objDB.ExecuteScalar(objTrans, System.Data.CommandType.Text, QRY));
                    }

                    // _MonthsPassed is the month count SqlMethods.DateDiffMonth gives from the
                    // date one year before today to the previous year's start, and LESTDate is
                    // that start shifted by the same count.
                    int _MonthsPassed = SqlMethods.DateDiffMonth((DateTime)new Date().GetToday(m_objCalType).Add(-1, DateAdd.YEAR), (DateTime)new Date(yearStartsAt, m_objCalType));
                    Date LESTDate = new Date(yearStartsAt, m_objCalType).Add(_MonthsPassed, DateAdd.MONTH);

                    // Uses the same latest-on-or-before rule as the monthly branch of GetBudget,
                    // with LESTDate as the cut-off; a tag of 0 or less is queried as tag 0.
                    string SQL = string.Format(@"Select Top 1 mValue from tCore_BudgetRevision inner join 
                                                              tCore_BPTypeDetails on tCore_BudgetRevision.iRevisionId=tCore_BPTypeDetails.iRevisionId inner join 
                                                              tCore_BPMonthlyDetails on tCore_BPMonthlyDetails.iBPDetailsId=tCore_BPTypeDetails.iBPDetailsId
                                                       Where  iBudgetDate<= {0} and bActive=1 and tCore_BPTypeDetails.iAccountId = {1} and iBudgetTagId= {2} 
                                                       Order by iBudgetDate desc ;", LESTDate.Value, iAccountId, (iBudgetTagId > 0 ? iBudgetTagId : 0));

                    indent = objDB.ExecuteScalar(CommandType.Text, SQL);
                }
                // NULL gives 0, and a missing row gives null, which Convert.ToDecimal also turns
                // into 0, so only an exception produces -1.
                return Convert.ToDecimal(indent == DBNull.Value ? 0 : indent);
            }
            catch (Exception Ex)
            {
                Ex.ToString();
                return -1;
            }
        }
        /// <summary>
        /// Builds figures for one account over the year starting at iAccountingDate, with
        /// iSplitType 1 for monthly periods and 2 for weekly ones. iMethodType picks the source: 1
        /// reads saved budget rows, 2 and 3 read transaction totals per period (absolute and
        /// signed), 4 reads one total up to today, and 5 reads two totals over matching spans a
        /// year apart. Methods 1, 2 and 5 can return null, and any exception returns null.
        /// </summary>
        public List<decimal> GetValuesForSplitCreateBudget(int iAccountId, int iBudgetTagId, short iSplitType, short iMethodType, int iAccountingDate,
            short iRevisionId, int iWeekStratFrom, short iYear, int iCompanyId)
        {
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                IDataReader dr;
                DbConnection con = null;
                object indent = null;
                // valuesList starts empty, so a method type outside 1 to 5 returns an empty list.
                List<decimal> valuesList = new List<decimal>();
                using (con = objDB.CreateConnection())
                {
                    con.Open();
                    short iSelectedYear;

                    Date dtAcctDate = new Date(iAccountingDate, m_objCalType);
                    dtAcctDate = iYear == 0 ? dtAcctDate.Add(-1, DateAdd.YEAR) : dtAcctDate;

                    // A date built from a null DateTime marks StartDate as not set, and the period
                    // loops compare against the same construction.
                    Date StartDate = new Date(Date.DateToInt(Convert.ToDateTime(null)), m_objCalType);

                    // For weekly splits, StartDate becomes the first day after the accounting
                    // date that falls on the week-start day, unless the accounting date already
                    // falls on it. The first period then runs
                    // from the accounting date up to that day. When it stays at the date built
                    // from a null DateTime, full 7-day periods are used instead.
                    if (iSplitType == 2)
                    {
                        // The comparison uses English DayOfWeek names because AccountingDay
                        // returns those names. For example, an accounting date on a Wednesday with
                        // iWeekStratFrom 1 moves StartDate to the following Monday, five days
                        // later.
                        if (dtAcctDate.IntToDate(dtAcctDate.Value).DayOfWeek.ToString() != AccountingDay(iWeekStratFrom))
                        {
                            StartDate = dtAcctDate.Add(1, DateAdd.DAY);
                            short sFlg = 0;
                            while (sFlg == 0)
                            {
                                if (StartDate.IntToDate(StartDate).DayOfWeek.ToString() == AccountingDay(iWeekStratFrom))
                                    sFlg = 1;
                                else
                                    StartDate = StartDate.Add(1, DateAdd.DAY);
                            }
                        }
                    }

                    // LstStartDate is one year after the possibly shifted start, and it is the
                    // exclusive end of the period loops in methods 2 and 3.
                    DateTime LstStartDate = (DateTime)dtAcctDate.Add(1, DateAdd.YEAR);
                    string strAct_Date = string.Empty;
                    iSelectedYear = iYear == 0 ? Convert.ToInt16(FConvert.GetYearId(iCompanyId) - 1) : FConvert.GetYearId(iCompanyId);
                    switch (iMethodType)
                    {
                        case 1:
                            decimal vMYValue = 0;
                            // A negative year id, as iYear 0 gives when the current year id is 0,
                            // falls back to the current year id.
                            if (iSelectedYear < 0)
                                iSelectedYear = Convert.ToInt16(FConvert.GetYearId(iCompanyId));
                            if (iSelectedYear >= 0)
                            {
                                // First reads the active yearly mBudgetValue for the account and
                                // tag, and only a value above zero goes on to the per-period rows;
                                // otherwise the result is null.
                                strAct_Date = string.Format(@"select mBudgetValue from tCore_BPTypeDetails inner join tCore_BudgetRevision on tCore_BPTypeDetails.iRevisionId=
                                tCore_BudgetRevision.iRevisionId where iAccountId={0} and bActive=1 and iBudgetTagId={1}", iAccountId, iBudgetTagId);
                                vMYValue = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strAct_Date));
                                if (vMYValue > 0)
                                {
                                    // The per-period mValue rows come from the monthly details for
                                    // iSplitType 1 and from the weekly details for 2.
                                    strAct_Date = string.Format(@"select isnull(mValue,0) as Value from tCore_BudgetPlanning 
                                    inner join tCore_BudgetRevision on tCore_BudgetPlanning.iBudgetPlanId=tCore_BudgetRevision.iBudgetPlanId
                                    inner join tCore_BPTypeDetails on tCore_BudgetRevision.iRevisionId=tCore_BPTypeDetails.iRevisionId");
                                    if (iSplitType == 1)
                                    {
                                        strAct_Date += string.Format(@" inner join tCore_BPMonthlyDetails on tCore_BPTypeDetails.iBPDetailsId=tCore_BPMonthlyDetails.iBPDetailsId 
                                        where iAccountId={0} and tCore_BudgetRevision.bActive=1 and iBudgetTagId={2}",
                                        iAccountId, iRevisionId, iBudgetTagId);
                                    }
                                    else if (iSplitType == 2)
                                    {
                                        strAct_Date += string.Format(@" inner join tCore_BPWeeklyDetails on tCore_BPTypeDetails.iBPDetailsId=tCore_BPWeeklyDetails.iBPDetailsId 
                                        where iAccountId={0} and tCore_BudgetRevision.bActive=1 and iBudgetTagId={2}",
                                        iAccountId, iRevisionId, iBudgetTagId);
                                    }
                                    dr = objDB.ExecuteReader(CommandType.Text, strAct_Date);
                                    while (dr.Read())
                                    {
                                        valuesList.Add(Convert.ToDecimal(dr["Value"]));
                                    }
                                    dr.Close();
                                    // If no detail rows exist, the yearly value is returned as the
                                    // only entry.
                                    if (valuesList.Count == 0)
                                        valuesList.Add(vMYValue);
                                }
                                else
                                    valuesList = null;
                            }
                            else
                                valuesList = null;
                            break;
                        case 2:
                            //[To be taken Manually]
                            if (iYear < 0)
                            {
                                valuesList = null;
                                break;
                            }
                            if (iSelectedYear < 0)
                                iSelectedYear = Convert.ToInt16(FConvert.GetYearId(iCompanyId));
                            // Each pass queries the actuals from dtAcctDate up to but not including
                            // PeriodEndDate, and the last period is clipped to the year end. After
                            // the first pass the sentinel is restored, so only the
                            // first period is shortened to reach the week-start day.
                            while (dtAcctDate < LstStartDate)
                            {
                                Date PeriodEndDate;
                                if (StartDate.Value != Date.DateToInt(Convert.ToDateTime(null)))
                                    PeriodEndDate = StartDate;
                                else
                                    PeriodEndDate = iSplitType == 1 ? dtAcctDate.Add(1, DateAdd.MONTH) : (Date)dtAcctDate.Add(7, DateAdd.DAY);
                                if (PeriodEndDate > LstStartDate)
                                    PeriodEndDate = new Date(Date.DateToInt(LstStartDate), m_objCalType);
                                // The query sums mAmount1 for the group whose iCode is the account
                                // and mAmount2 for groups that match by iBookNo. ExecuteScalar
                                // reads only the first group, and abs makes the figure positive.
                                // The table names carry iSelectedYear, so the chosen year's header
                                // and data tables are read.
                                strAct_Date = string.Format(@"select case when iCode={0} then abs(isnull(sum(mAmount1),0)) else abs(isnull(sum(mAmount2),0)) end as mAmount
                                    from tCore_Header_{3} inner join tCore_Data_{3} on tCore_Header_{3}.iHeaderId=tCore_Data_{3}.iHeaderId 
                                    where (iBookNo={0} or iCode={0}) and iDate>={1} and iDate<{2} group by iCode", iAccountId, dtAcctDate.Value,
                                    PeriodEndDate.Value, iSelectedYear);

                                indent = objDB.ExecuteScalar(CommandType.Text, strAct_Date);
                                // A NULL result becomes zero, and when no rows match ExecuteScalar
                                // gives null, which is not DBNull, so Convert.ToDecimal turns it
                                // into zero as well.
                                valuesList.Add(indent != DBNull.Value ? Convert.ToDecimal(indent) : decimal.Zero);
                                StartDate = new Date(Date.DateToInt(Convert.ToDateTime(null)), m_objCalType);
                                dtAcctDate = PeriodEndDate;
                            }

                            // A trailing zero follows the period figures, so monthly splits over a
                            // full year give 12 totals and then this zero, 13 entries.
                            valuesList.Add(decimal.Zero);
                            break;
                        // Walks the same periods as method 2, but the sums keep their sign. The
                        // marker is cleared by setting StartDate to null, which the null check in
                        // the first condition allows for.
                        case 3:
                            Date PeriodEndDate1;
                            if (iSelectedYear < 0)
                                iSelectedYear = Convert.ToInt16(FConvert.GetYearId(iCompanyId));
                            while (dtAcctDate < LstStartDate)
                            {
                                if (StartDate != null && StartDate.Value != Date.DateToInt(Convert.ToDateTime(null)))
                                    PeriodEndDate1 = StartDate;
                                else
                                    PeriodEndDate1 = iSplitType == 1 ? dtAcctDate.Add(1, DateAdd.MONTH) : dtAcctDate.Add(7, DateAdd.DAY);
                                if (PeriodEndDate1 > LstStartDate)
                                    PeriodEndDate1 = new Date(Date.DateToInt(LstStartDate), m_objCalType);
                                strAct_Date = string.Format(@"select case when iCode={0} then isnull(sum(mAmount1),0) else isnull(sum(mAmount2),0) end as mAmount
                                    from tCore_Header_{3} inner join tCore_Data_{3} on tCore_Header_{3}.iHeaderId=tCore_Data_{3}.iHeaderId 
                                    where (iBookNo={0} or iCode={0}) and iDate>={1} and iDate<{2} group by iCode", iAccountId, dtAcctDate.Value,
                                    PeriodEndDate1.Value, iSelectedYear);

                                indent = objDB.ExecuteScalar(CommandType.Text, strAct_Date);
                                valuesList.Add(indent != DBNull.Value ? Convert.ToDecimal(indent) : decimal.Zero);
                                StartDate = null;
                                dtAcctDate = PeriodEndDate1;
                            }

                            valuesList.Add(decimal.Zero);
                            break;
                        case 4:
                            // Method 4 returns one signed total from the start date up to and
                            // including today, using <= where the period methods use an exclusive
                            // end.
                            strAct_Date = string.Format(@"select case when iCode={0} then isnull(sum(mAmount1),0) else isnull(sum(mAmount2),0) end as mAmount
                                    from tCore_Header_{3} inner join tCore_Data_{3} on tCore_Header_{3}.iHeaderId=tCore_Data_{3}.iHeaderId 
                                    where (iBookNo={0} or iCode={0}) and iDate>={1} and iDate<={2} group by iCode", iAccountId, dtAcctDate.Value,
                                    new Date().GetToday(m_objCalType).Value, iSelectedYear);

                            indent = objDB.ExecuteScalar(CommandType.Text, strAct_Date);
                            valuesList.Add(indent != DBNull.Value ? Convert.ToDecimal(indent) : decimal.Zero);
                            break;
                        case 5:
                            if (iSelectedYear < 0)
                                iSelectedYear = Convert.ToInt16(FConvert.GetYearId(iCompanyId));
                            if (iSelectedYear >= 0)
                            {
                                // iMonthDiff compares only month numbers and ignores years. An
                                // accounting date in month 4 with today in month 9 gives 5, and
                                // month 9 with month 4 also gives 5.
                                int iMonthDiff = Math.Abs(new Date(iAccountingDate, m_objCalType).Month - new Date().GetToday(m_objCalType).Month);
                                Date StartDate3;
                                StartDate3 = dtAcctDate;
                                // The first total covers the year before dtAcctDate, from its
                                // start through iMonthDiff months later inclusive. The second
                                // covers the same span from dtAcctDate itself, and both read the
                                // iSelectedYear tables.
                                dtAcctDate = dtAcctDate.Add(-1, DateAdd.YEAR);
                                strAct_Date = string.Format(@"select case when iCode={0} then isnull(sum(mAmount1),0) else isnull(sum(mAmount2),0) end as mAmount
                                    from tCore_Header_{3} inner join tCore_Data_{3} on tCore_Header_{3}.iHeaderId=tCore_Data_{3}.iHeaderId 
                                    where (iBookNo={0} or iCode={0}) and iDate>={1} and iDate<={2} group by iCode", iAccountId, dtAcctDate.Value,
                                    dtAcctDate.Add(iMonthDiff, DateAdd.MONTH).Value, iSelectedYear);

                                indent = objDB.ExecuteScalar(CommandType.Text, strAct_Date);
                                valuesList.Add(indent != DBNull.Value ? Convert.ToDecimal(indent) : decimal.Zero);

                                strAct_Date = string.Format(@"select case when iCode={0} then isnull(sum(mAmount1),0) else isnull(sum(mAmount2),0) end as mAmount
                                    from tCore_Header_{3} inner join tCore_Data_{3} on tCore_Header_{3}.iHeaderId=tCore_Data_{3}.iHeaderId 
                                    where (iBookNo={0} or iCode={0}) and iDate>={1} and iDate<={2} group by iCode", iAccountId, StartDate3.Value,
                                    StartDate3.Add(iMonthDiff, DateAdd.MONTH).Value, iSelectedYear);

                                indent = objDB.ExecuteScalar(CommandType.Text, strAct_Date);
                                valuesList.Add(indent != DBNull.Value ? Convert.ToDecimal(indent) : decimal.Zero);
                            }
                            else
                                valuesList = null;
                            break;
                    }
                }
                // valuesList may be null here for methods 1, 2 and 5.
                return valuesList;
            }
            catch (Exception Ex)
            {
                Ex.ToString();
                return null;
            }
        }
        /// <summary>
        /// Reads iWeekStartFrom from mCal_Calendar for the calendar id passed in iWeekStartFrom. A
        /// missing row converts to 0, and any exception also returns 0, which AccountingDay reads
        /// as Sunday.
        /// </summary>
        public short GetDayOfWeek(int iWeekStartFrom, int iCompanyId)
        {
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                DbConnection con = null;
                object indent = null;
                using (con = objDB.CreateConnection())
                {
                    con.Open();
                    string sSQL = string.Format("Select iWeekStartFrom from mCal_Calendar where iCalId ={0}", iWeekStartFrom);

                    indent = objDB.ExecuteScalar(CommandType.Text, sSQL);
                }
                return Convert.ToInt16(indent);
            }
            catch (Exception Ex)
            {
                Ex.ToString();
                return 0;
            }
        }
        /// <summary>
        /// Maps 0 to 6, Sunday first, onto the names that DayOfWeek.ToString() produces, so callers
        /// can compare against a date's day name. Any other number gives null, which matches no day
        /// name.
        /// </summary>
        private string AccountingDay(int iDayOfWeek)
        {
            if (iDayOfWeek == 0) { return "Sunday"; }
            else if (iDayOfWeek == 1) { return "Monday"; }
            else if (iDayOfWeek == 2) { return "Tuesday"; }
            else if (iDayOfWeek == 3) { return "Wednesday"; }
            else if (iDayOfWeek == 4) { return "Thursday"; }
            else if (iDayOfWeek == 5) { return "Friday"; }
            else if (iDayOfWeek == 6) { return "Saturday"; }
            return null;
        }
        /// <summary>
        /// Lists period start dates for the year beginning at iAccountigDate. It returns an empty
        /// list for "None" or any unmatched string, and null on an exception.
        /// </summary>
        public List<int> SplitDates(string strSplitType, int iAccountigDate, short iDayOfWeek)
        {
            try
            {
                // ColStartDate is the first day of the accounting month, the base that the
                // "Weekly" branch steps from month by month.
                Date StartDate = new Date(iAccountigDate, m_objCalType);
                Date ColStartDate = new Date(StartDate.Year, (StartDate.Month), 01, m_objCalType);
                Date LestStartDate = StartDate.Add(1, DateAdd.YEAR);
                List<int> lstMnthDates = new List<int>();
                switch (strSplitType)
                {
                    case "None":
                        //Nothing is taken for None-enum                      
                        break;
                    // The "Weekly" branch lists the accounting date and then the first day of each
                    // following month that falls before the year end. An accounting date on the
                    // 1st gives 12 entries, and one on the 15th gives 13, because the 1st of the
                    // twelfth following month still falls before the year end.
                    case "Weekly":
                        while (StartDate < LestStartDate)
                        {
                            lstMnthDates.Add(StartDate.Value);
                            ColStartDate = ColStartDate.Add(1, DateAdd.MONTH);
                            StartDate = ColStartDate;
                        }
                        break;
                    case "Monthly":
                        string strAstDay = AccountingDay(iDayOfWeek);
                        string strIntDay = new Date().IntToDate(iAccountigDate).DayOfWeek.ToString();
                        Date first_Day;
                        // The first period runs from the accounting date to the next day after it
                        // that matches iDayOfWeek, and every period after that steps by 7 days.
                        if (strAstDay == strIntDay)
                        {
                            first_Day = StartDate.Add(7, DateAdd.DAY);
                        }
                        else
                        {
                            first_Day = StartDate.Add(1, DateAdd.DAY);
                            short sFlg = 0;
                            while (sFlg == 0)
                            {
                                if (strAstDay == first_Day.IntToDate(first_Day.Value).DayOfWeek.ToString())
                                    sFlg = 1;
                                else
                                    first_Day = first_Day.Add(1, DateAdd.DAY);
                            }
                        }
                        short sFirst = 0;
                        while (StartDate < LestStartDate)
                        {
                            lstMnthDates.Add(StartDate.Value);
                            if (sFirst == 0)
                                StartDate = first_Day;
                            else
                                StartDate = StartDate.Add(7, DateAdd.DAY);
                            sFirst = 1;
                        }
                        // After the loop StartDate is at or past the year end, and stepping back a
                        // day at a time lands it exactly on the year end. Both branches therefore
                        // append that date, and the list always ends with the year end.
                        if (StartDate != LestStartDate)
                        {
                            while (StartDate > LestStartDate)
                                StartDate = StartDate.Add(-1, DateAdd.DAY);
                            lstMnthDates.Add(StartDate.Value);
                        }
                        else
                        {
                            lstMnthDates.Add(StartDate.Value);
                        }
                        break;
                }
                return lstMnthDates;
            }
            catch (Exception Ex)
            {
                Ex.ToString();
                return null;
            }
        }
        /// <summary>
        /// Spreads each value in lstValue evenly over the days of its period, dating the days one
        /// by one from iAccountingDate, then sums those daily amounts into new periods. Split type
        /// 1 turns week-based values into 12 monthly totals plus a trailing zero, and split type 2
        /// turns month-based values into totals for the periods starting at lstNewDates. Any other
        /// split type returns null, as does any exception.
        /// </summary>
        private List<decimal> SplitValues(List<decimal> lstValue, List<int> lstBDate, int iSplitType, int iAccountingDate, short iCalId, List<int> lstNewDates)
        {
            try
            {
                int iStartDate = 0, iEndDate = 0;
                int iDrSum = 0;
                int iCurrIndex = 0;
                int iNewDay = 0;
                int iTotalDaysInMonth = 0;
                int iCurrDate = iAccountingDate;
                List<SplitValueDate> lstSplitValue = new List<SplitValueDate>();
                List<decimal> lstSplitedValues = null;
                switch (iSplitType)
                {
                    case 1:
                        // Day counts per entry: the first is the gap to the second date, the last
                        // is the gap from the last date to one year after iAccountingDate, and
                        // every other entry counts 7. With a single date, reading lstBDate[1]
                        // throws and the method returns null.
                        for (int ctr = 0; ctr < lstBDate.Count(); ctr++)
                        {
                            if (ctr == 0)
                            {
                                TimeSpan dateDiff = new Date(m_objCalType).IntToDate(lstBDate[ctr]) - new Date(m_objCalType).IntToDate(lstBDate[ctr + 1]);
                                iDrSum = Math.Abs(dateDiff.Days);
                                iNewDay = iDrSum;
                            }
                            else if (ctr == lstBDate.Count() - 1)
                            {
                                TimeSpan dateDiff = new Date(m_objCalType).IntToDate(lstBDate[ctr]) - new Date(m_objCalType).IntToDate(iAccountingDate).AddYears(1);
                                iDrSum = Math.Abs(dateDiff.Days);
                                iNewDay = iDrSum;
                            }
                            else
                            {
                                iDrSum = 7;
                                iNewDay = 7;
                            }
                            // iDrSum minus iCurrIndex always equals the day count, so the +1
                            // applied when moving to the next index shifts the loop bounds but not
                            // how many days are added.
                            iDrSum = iCurrIndex + iDrSum;

                            for (int ctr1 = iCurrIndex; ctr1 < iDrSum; ctr1++)
                            {
                                // Each day gets an equal share, so a 7-day period worth 70 adds
                                // seven days of 10. iCurrDate moves on one day per entry and is
                                // not reset between periods.
                                lstSplitValue.Add(new SplitValueDate
                                {
                                    Date = iCurrDate,
                                    Value = lstValue[ctr] / iNewDay
                                });

                                iCurrDate = new Date(iCurrDate, m_objCalType).Add(1, DateAdd.DAY).Value;
                            }
                            iCurrIndex = iDrSum + 1;
                        }

                        lstSplitedValues = new List<decimal>();
                        iStartDate = iAccountingDate;
                        iEndDate = 0;
                        // Twelve buckets of one month each start at iAccountingDate, and each
                        // takes the days from its start up to but not including the next month's
                        // start.
                        for (int ctr = 0; ctr < 12; ctr++)
                        {
                            iEndDate = new Date(iStartDate, m_objCalType).Add(1, DateAdd.MONTH).Value;
                            lstSplitedValues.Add(lstSplitValue.Where(s => s.Date >= iStartDate && s.Date < iEndDate).Sum(s => s.Value));
                            iStartDate = iEndDate;
                        }
                        lstSplitedValues.Add(decimal.Zero);
                        break;
                    case 2:
                        iCurrIndex = 0;
                        lstSplitedValues = new List<decimal>();
                        for (int _index = 0; _index < lstValue.Count(); _index++)
                        {
                            // Each value is spread over the number of days in the calendar month
                            // of its lstBDate entry, so 310 over a 31-day month gives 10 a day.
                            // lstBDate therefore needs at least as many entries as lstValue.
                            iTotalDaysInMonth = DateTime.DaysInMonth(new Date(lstBDate[_index], m_objCalType).Year, new Date(lstBDate[_index], m_objCalType).Month);
                            iDrSum = iCurrIndex + iTotalDaysInMonth;

                            for (int ctr1 = iCurrIndex; ctr1 < iDrSum; ctr1++)
                            {
                                lstSplitValue.Add(new SplitValueDate
                                {
                                    Date = iCurrDate,
                                    Value = lstValue[_index] / iTotalDaysInMonth
                                });
                                iCurrDate = new Date(iCurrDate, m_objCalType).Add(1, DateAdd.DAY);
                            }
                            iCurrIndex = iDrSum;
                        }

                        lstBDate = lstNewDates;
                        iStartDate = iAccountingDate;
                        // The new periods are bounded by consecutive lstNewDates entries, except
                        // that the first starts at iAccountingDate and the last ends one year
                        // after it. Daily amounts that fall outside every bucket are not counted.
                        for (int ctr = 0; ctr < lstBDate.Count; ctr++)
                        {
                            if (ctr != lstBDate.Count - 1)
                                iEndDate = lstBDate[ctr + 1];
                            else if (ctr == lstBDate.Count - 1)
                                iEndDate = new Date(iAccountingDate, m_objCalType).Add(1, DateAdd.YEAR).Value;
                            lstSplitedValues.Add(lstSplitValue.Where(s => s.Date >= iStartDate && s.Date < iEndDate).Sum(s => s.Value));
                            iStartDate = iEndDate;
                        }
                        break;
                }
                return lstSplitedValues;
            }

            catch (Exception Ex)
            {
                Ex.ToString();
                return null;
            }
        }
        #endregion
    }
}
