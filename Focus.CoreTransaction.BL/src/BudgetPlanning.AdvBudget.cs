/*
 * Computes the budget figures a transaction is checked against for one account, product, three
 * tags and a date. The confirmed budget's amount and quantity are returned together with the
 * pre-committed, committed, spent and returned totals for the budget's period. The method first
 * reads the company's accounting date and the latest confirmed budget revision. For split budgets
 * it then narrows the period to a month, a financial quarter or part of one, and replaces the
 * figures with those from GetSplitBudget. When Budget ends as 0 or -1 it returns at once;
 * otherwise four year-specific transaction tables are summed over the period, leaving out the
 * caller's own transactions. Every query goes through the shared objDB field, and the bWriteQuery
 * field decides whether queries are logged.
 */
using System;
using System.Data;
using System.Linq;

using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.DatabaseFactory;
using System.Data.Common;
using Focus.CoreMasters.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.CoreTransaction.BL
{
    /// <Description>
    /// BLL Class to process Budget Planning.
    /// </Description>
    public partial class BudgetPlanning : IBudgetPlanning
    {
        /// <summary>
        /// Returns the filled BudgetInfo, or null if any step throws. arrBaseTransId and arrTransId
        /// list transactions whose own rows must not count against the budget, and which list a
        /// table excludes differs per table below. iDate is an integer date, compared directly with
        /// the integer iValidFrom and iValidTo columns and also turned into Date values for the
        /// period arithmetic.
        /// </summary>
        public BudgetInfo GetAdvBudget(int iAccountId, int iProductId, int iTag1Id, int iTag2Id, int iTag3Id,
               int iDate, long[] arrBaseTransId, long[] arrTransId, BudgetCheckingType objBudgetCheckingType, int iCompanyId)
        {
            try
            {
                // The year id is the suffix of the per-year tables used below: preference values,
                // pre-committed, committed, spent and return rows, and transaction data and
                // headers.
                int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                BudgetInfo objBudgetIndo = new BudgetInfo();
                // Stored in the instance field objDB, which every query in this method goes
                // through, so it must be set before the first query runs.
                objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                int iProduct = 0;
                int iValidFrom = 0;
                int iValidTo = 0;
                decimal dPendingQty = 0;
                decimal dPendingAmt = 0;
                // Both stay 0 when no confirmed budget row matches, and that sends the no-budget
                // case into the pending-budget check further down.
                short iSpillType = 0, iSpilloverParam = 0;
                // Nothing in this method sets it to true, so every transaction query below filters
                // on IsNull(bRejected,0) = 0.
                bool bValidTrans = false;

                string sQuery = "";

                sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory ={1} and iFieldId ={2};", iYearId
                                            , Convert.ToInt32(PreferenceCategories.General)
                                            , Convert.ToInt32(TranSettings.DataStructs.Budgets.BudgetsType));
                // Convert.ToBoolean on the scalar treats a stored nonzero value as true, and 0 or
                // a missing row (null) as false.
                if (Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, sQuery)))
                {
                    sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory ={1} and iFieldId ={2};", iYearId
                                               , Convert.ToInt32(PreferenceCategories.General)
                                               , Convert.ToInt32(TranSettings.DataStructs.Budgets.StrictTransFlow));
                    Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sQuery));
                }

                // The accounting date of the year is the starting point for counting financial
                // quarters in the split branches below.
                string sAccountingDateQuery = string.Format("select iAccountingDate  from tCore_Company_Details with (readuncommitted) where iYearId= {0} ;", iYearId);
                int iAccountingDate = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sAccountingDateQuery));

                // The inner select keeps only the highest revision per budget, and the join to
                // confirmed details limits rows to revisions that were confirmed. Ordering by
                // product descending first makes a product-specific budget win over the product 0
                // row when both match, whatever their revisions; among the same product the latest
                // revision wins.
                sQuery = string.Format(" Select  Top 1 iProductId, fQuantity,fValue,a.iValidFrom,a.iValidTo,iSplitType,iBudgetConfirmId,iSpillOver   \r\n                                                       From    mCore_Budget a with (readuncommitted) Join \r\n                                                               (\r\n                                                                 Select Max(iRevisionId) iRevisionId,iBudgetid \r\n                                                                 From   mCore_Budget_Revisions with (readuncommitted)\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t         group by iBudgetid\r\n                                                               ) b  on b.iBudgetId =a.iBudgetId join \r\n                                                               mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId\r\n                                                       where   iAccountId = {0} and iProductId in ({1},0) and iTag1 = {2} and iTag2 = {3} and \r\n                                                               iTag3 = {4} and {5} between a.iValidFrom and a.iValidTo and bActive = 1  \r\n                                                       Order By iProductId Desc, b.iRevisionId desc", iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iDate);

                // bWriteQuery is a field that is not set here; when it is true, each query is
                // written to BudgetQuery.log under a label.
                if (bWriteQuery)
                {
                    FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Budget-", sQuery));
                }
                DbCommand objDbCommand = objDB.GetSqlStringCommand(sQuery);
                IDataReader objReader = objDB.ExecuteReader(objDbCommand);
                bool bBudgetExists = false;
                // Only the first row of the TOP 1 result is read. Its product decides the product
                // filter for all totals, and its validity dates are the default period for them.
                if (objReader.Read())
                {
                    bBudgetExists = true;

                    //#5 iSplitType to indicate the budget period Monhwise,Quaterwise,Year Wise
                    iProduct = Convert.ToInt32(objReader["iProductId"]);
                    iValidFrom = Convert.ToInt32(objReader["iValidFrom"]);
                    iValidTo = Convert.ToInt32(objReader["iValidTo"]);

                    objBudgetIndo.BudgetQty = Convert.ToDecimal(objReader["fQuantity"]);
                    objBudgetIndo.Budget = Convert.ToDecimal(objReader["fValue"]);
                    iSpillType = Convert.ToInt16(objReader["iSplitType"]);
                    Convert.ToInt32(objReader["iBudgetConfirmId"]);
                    iSpilloverParam = Convert.ToInt16(objReader["iSpillOver"]);
                }
                // Closed at once because the same objReader variable is reused for each later
                // query on objDB.
                objReader.Close();

                //for spill below section
                if (iSpillType == 2)
                {
                    // With spillover 0 the period keeps the budget row's start and ends on the
                    // last day of iDate's Gregorian month. For example, a budget valid from 1
                    // April with iDate 15 June gives 1 April to 30 June.
                    if (iSpilloverParam == 0)
                    {
                        iValidTo = new Focus.Common.DataStructs.Date(new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).Year, new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).Month, new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).LastDayOfMonth(), CalendarType.Gregorian).Value;
                    }
                    else
                    {
                        // Spillover 2 and 3 both use the financial quarter that contains iDate,
                        // counted from the month of the accounting date.
                        if (iSpilloverParam == 2 || iSpilloverParam == 3)
                        {
                            int iMonthsFromStart = MonthDiff((DateTime)new Focus.Common.DataStructs.Date(iAccountingDate, this.m_objCalType), (DateTime)new Focus.Common.DataStructs.Date(iDate, this.m_objCalType));
                            int accMonth = new Focus.Common.DataStructs.Date(iAccountingDate, m_objCalType).Month;
                            // iMonthsFromStart / 3 is integer division before the conversion, so iQuarterNo is the
                            // 1-based quarter of the financial year. For example, 7 months after
                            // the accounting start date gives 7 / 3 = 2, so iQuarterNo = 3 and the period
                            // starts 6 months after the accounting month.
                            int iQuarterNo = Convert.ToInt32(Math.Floor(Decimal.One + Convert.ToDecimal(iMonthsFromStart / 3)));
                            // The quarter starts on the first day of the accounting month, moved
                            // forward (iQuarterNo - 1) * 3 months. With an accounting month of
                            // April and iQuarterNo = 3, this gives 1 October.
                            iValidFrom = new Focus.Common.DataStructs.Date(new Focus.Common.DataStructs.Date(iAccountingDate, this.m_objCalType).Year, new Focus.Common.DataStructs.Date(iAccountingDate, this.m_objCalType).Month,
                        1, this.m_objCalType).Add((iQuarterNo - 1) * 3, Focus.Common.DataStructs.DateAdd.Month).Value;
                            // The end is the last day of the quarter's first month moved forward
                            // two months, so the period covers three months: from 1 October, it
                            // starts at the end of October and is shifted into December.
                            iValidTo = new Focus.Common.DataStructs.Date(new Focus.Common.DataStructs.Date(iValidFrom, m_objCalType).Year, new Focus.Common.DataStructs.Date(iValidFrom, m_objCalType).Month,
                        new Focus.Common.DataStructs.Date(iValidFrom, m_objCalType).LastDayOfMonth(), m_objCalType).Add(2, Focus.Common.DataStructs.DateAdd.Month).Value;
                        }
                    }
                    // The result replaces objBudgetIndo, so Budget and BudgetQty from here on come
                    // from GetSplitBudget for the narrowed period. The same iValidFrom and
                    // iValidTo then bound every total below.
                    objBudgetIndo = GetSplitBudget(objBudgetIndo, iAccountId, iProductId, iTag1Id,
                                                     iTag2Id, iTag3Id, iValidFrom, iValidTo, iSpillType);
                }
                else if (iSpillType == 3)
                {
                    // Spillover 0 behaves as in split type 2: from the budget row's start to the
                    // end of iDate's month.
                    if (iSpilloverParam == 0)
                    {
                        iValidTo = new Focus.Common.DataStructs.Date(new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).Year, new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).Month, new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).LastDayOfMonth(), CalendarType.Gregorian).Value;
                    }
                    else
                    {
                        // Spillover 2 here runs from the start of the current financial quarter
                        // only to the end of iDate's month, not to the quarter's end. For example,
                        // a quarter from 1 October and iDate 10 November give 1 October to 30
                        // November.
                        if (iSpilloverParam == 2)
                        {
                            int iMonthsFromStart = MonthDiff((DateTime)new Focus.Common.DataStructs.Date(iAccountingDate, this.m_objCalType), (DateTime)new Focus.Common.DataStructs.Date(iDate, this.m_objCalType));
                            // The quarter number is computed as in the type 2 branch: integer
                            // division of the month count by 3, plus one.
                            int iQuarterNo = Convert.ToInt32(Math.Floor(Decimal.One + Convert.ToDecimal(iMonthsFromStart / 3)));
                            iValidFrom = new Focus.Common.DataStructs.Date(new Focus.Common.DataStructs.Date(iAccountingDate, this.m_objCalType).Year, new Focus.Common.DataStructs.Date(iAccountingDate, this.m_objCalType).Month,
                        1, this.m_objCalType).Add((iQuarterNo - 1) * 3, Focus.Common.DataStructs.DateAdd.Month).Value;
                            iValidTo = new Focus.Common.DataStructs.Date(new Focus.Common.DataStructs.Date(iDate, this.m_objCalType).Year, new Focus.Common.DataStructs.Date(iDate, this.m_objCalType).Month,
                          new Focus.Common.DataStructs.Date(iDate, this.m_objCalType).LastDayOfMonth(), this.m_objCalType).Value;
                        }
                        else if (iSpilloverParam == 3)
                        {
                            // Spillover 3 limits the period to iDate's calendar month alone, so 10
                            // November gives 1 to 30 November.
                            iValidFrom = new Focus.Common.DataStructs.Date(new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).Year, new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).Month, 1, CalendarType.Gregorian).Value;
                            iValidTo = new Focus.Common.DataStructs.Date(new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).Year, new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).Month, new Focus.Common.DataStructs.Date(iDate, CalendarType.Gregorian).LastDayOfMonth(), CalendarType.Gregorian).Value;
                        }
                    }
                    // In both split branches, a spillover value for which no case applies passes
                    // the budget row's own validity period on unchanged.
                    objBudgetIndo = GetSplitBudget(objBudgetIndo, iAccountId, iProductId, iTag1Id,
                                                     iTag2Id, iTag3Id, iValidFrom, iValidTo, iSpillType);
                }

                ////Check Pending Budget Confirm
                if (iSpillType == 0 && iSpilloverParam == 0)
                {
                    // This runs for unsplit budgets, and also when no budget row was found, since
                    // both values stay 0 in that case. Only a negative pending amount is applied,
                    // and it lowers Budget. The quantity comes back through the out parameter, and
                    // only the amount is used here.
                    dPendingAmt = GetPendingBudget(iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iDate, out dPendingQty);
                    if (dPendingAmt < 0)
                    {
                        objBudgetIndo.Budget = objBudgetIndo.Budget + dPendingAmt;
                    }
                }

                // With no confirmed budget the result becomes a flag. The count looks for matching
                // budget details that still have an authorisation user row with status 0 for
                // budget type 0.
                if (!bBudgetExists)
                {
                    sQuery = string.Format(" select Count (*) from (select distinct iDetailId   from tCore_BudgetAuth a with (readuncommitted) Join \r\n                                                        tCore_BudgetAuthUser b with (readuncommitted) on a.iAuthId =b.iAuthId\r\n                                                        where a.bBudgetTypeId = 0 and b.iStatus=0 ) Auth Join \r\n                                                        mCore_Budget_Details d with (readuncommitted) on d.iBudgetDetailId = Auth.iDetailId Join \r\n                                                        mCore_Budget_Revisions c with (readuncommitted) on c.iRevisionId =d.iRevisionId Join \r\n                                                        mCore_Budget e with (readuncommitted) on e.iBudgetId =c.iBudgetId\r\n                                                        where iAccountId = {0} and iProductId in ({1},0) and iTag1 = {2} and iTag2 = {3} and \r\n                                                              iTag3 = {4} and {5} between e.iValidFrom and e.iValidTo ", iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iDate);
                    objDbCommand = objDB.GetSqlStringCommand(sQuery);
                    short iBudgetCnt = Convert.ToInt16(objDB.ExecuteScalar(objDbCommand));
                    // This overwrites any pending adjustment made above. Budget becomes 0 when no
                    // authorisation is waiting and -1 when at least one is.
                    objBudgetIndo.Budget = iBudgetCnt == 0 ? 0 : -1;
                }
                if (!objReader.IsClosed)
                {
                    objReader.Close();
                }
                // If the count query ran, sQuery holds it. Otherwise sQuery still holds the
                // confirmed-budget query, which is then logged again under this label.
                if (bWriteQuery)
                {
                    FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "BudgetPendingQuery-", sQuery));
                }

                // Returns before any transaction total is read whenever Budget is exactly 0 or -1.
                // This also covers a found budget whose value is 0, or whose value after
                // adjustment is exactly -1.
                if (objBudgetIndo.Budget == 0 || objBudgetIndo.Budget == -1)
                    return objBudgetIndo;
                //Check Pre Committed Budget
                string sProductFilter = iProduct > 0 ? string.Format(" and  iProduct ={0} ", iProduct) : ""; //Filter only for Product level Budget
                // sProductFilter is built from iProduct of the matched budget row, not from the
                // requested iProductId. A product 0 budget therefore sums every product for the
                // account and tags, while a product-level budget sums only that product.
                // Pre-committed rows exclude arrBaseTransId when it has entries, and fall back to
                // arrTransId only when it does not. The sums are the unused remainders (dQty -
                // dQtyUsed, dAmt - dAmtUsed) for headers dated within the period.
                sQuery = string.Format(" Select  IsNull(Sum(dQty-dQtyUsed),0) Qty, IsNull(Sum(dAmt-dAmtUsed),0) Value\r\n                                            from    tCore_PreCommittedBudget_{0} b with (readuncommitted) Join \r\n                                                    tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                    tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                            where   iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} {9}",
                    iYearId, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bValidTrans ? 1 : 0, sProductFilter,
                        arrBaseTransId != null && arrBaseTransId.Length > 0 ? string.Format(" and b.iTransId not in  ({0}) ", string.Join(",", arrBaseTransId.Select(p => p.ToString()))) :
                        arrTransId != null && arrTransId.Length > 0 ? string.Format(" and b.iTransId not in  ({0}) ", string.Join(",", arrTransId.Select(p => p.ToString()))) : "");
                objDbCommand = objDB.GetSqlStringCommand(sQuery);

                if (bWriteQuery)
                {
                    FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pre Committed Budget- Base Trans Id {1} - ", sQuery));
                }
                objReader = objDB.ExecuteReader(objDbCommand);
                // The aggregate query yields one row, and its sums are added onto the values
                // already held in objBudgetIndo.
                while (objReader.Read())
                {
                    objBudgetIndo.PreCommittedQty = objBudgetIndo.PreCommittedQty + Convert.ToDecimal(objReader["Qty"]);
                    objBudgetIndo.PreCommittedBudget = objBudgetIndo.PreCommittedBudget + Convert.ToDecimal(objReader["Value"]);
                }
                // Only a negative total is kept, and a positive sum is reset to 0. For example,
                // -500 stays -500 while 200 becomes 0. The committed total below follows the same
                // rule.
                if (objBudgetIndo.PreCommittedBudget > 0)
                    objBudgetIndo.PreCommittedBudget = 0;

                objReader.Close();


                // Committed rows use a different exclusion depending on the checking type.
                // OnCommitted leaves out arrTransId, OncommitedSpent leaves out arrBaseTransId
                // when it has entries, and any other type excludes nothing.
                string validationString = "";
                if (objBudgetCheckingType == BudgetCheckingType.OnCommitted)
                {
                    if (arrTransId != null && arrTransId.Length > 0)
                        validationString = string.Format(" and b.iTransId not in  ({0}) ", string.Join(",", arrTransId.Select(p => p.ToString())));
                }
                else if (objBudgetCheckingType == BudgetCheckingType.OncommitedSpent && arrBaseTransId != null && arrBaseTransId.Length > 0)
                {
                    validationString = string.Format(" and b.iTransId not in  ({0}) ", string.Join(",", arrBaseTransId.Select(p => p.ToString())));
                }

                //Check Committed Budget
                sQuery = string.Format(" Select  IsNull(Sum(dQty-dQtyUsed),0) Qty, IsNull(Sum(dAmt-dAmtUsed),0) Value\r\n                                            from    tCore_CommittedBudget_{0} b with (readuncommitted) Join \r\n                                                    tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                    tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                            where   iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} {9}",
                iYearId, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bValidTrans ? 1 : 0, sProductFilter, validationString);


                // The committed query uses the same period, product filter and rejected flag as
                // the pre-committed one, with validationString as its only exclusion.
                objDbCommand = objDB.GetSqlStringCommand(sQuery);
                if (bWriteQuery)
                {
                    FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Committed Budget-", sQuery));
                }
                objReader = objDB.ExecuteReader(objDbCommand);
                while (objReader.Read())
                {
                    objBudgetIndo.CommittedQty = objBudgetIndo.CommittedQty + Convert.ToDecimal(objReader["Qty"]);
                    objBudgetIndo.CommittedBudget = objBudgetIndo.CommittedBudget + Convert.ToDecimal(objReader["Value"]);
                }
                if (objBudgetIndo.CommittedBudget > 0)
                    objBudgetIndo.CommittedBudget = 0;

                objReader.Close();


                //Check Spent Budget
                sQuery = string.Format(" Select  IsNull(Sum(dQty),0) Qty, IsNull(Sum(dAmt),0) Value\r\n                                            from    tCore_SpentBudget_{0} b with (readuncommitted) Join \r\n                                                    tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                    tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                            where   iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} {9} ", iYearId, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bValidTrans ? 1 : 0, sProductFilter,
                    arrTransId != null && arrTransId.Length > 0 ? string.Format(" and b.iTransId not in  ({0}) ", string.Join(",", arrTransId.Select(p => p.ToString()))) : "");
                // Spent rows are plain sums of dQty and dAmt with no used-amount offset. They
                // always exclude arrTransId when it has entries, whatever the checking type. The
                // value is not reset to 0, so its sign comes straight from the table.
                objDbCommand = objDB.GetSqlStringCommand(sQuery);
                if (bWriteQuery)
                {
                    FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Spent-", sQuery));
                }
                objReader = objDB.ExecuteReader(objDbCommand);
                if (objReader.Read())
                {
                    objBudgetIndo.SpentQty = objBudgetIndo.SpentQty + Convert.ToDecimal(objReader["Qty"]);
                    objBudgetIndo.SpentBudget = objBudgetIndo.SpentBudget + Convert.ToDecimal(objReader["Value"]);
                }
                objReader.Close();

                //Check Return Budget

                sQuery = string.Format(" Select  IsNull(Sum(dQty),0) Qty, IsNull(Sum(dAmt),0) Value\r\n                                            from    tCore_ReturnBudget_{0} b with (readuncommitted) Join \r\n                                                    tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                    tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                            where   iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and c.iDate between {5} and {6} and IsNull(bRejected,0) =  {7} {8} {9}", iYearId, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bValidTrans ? 1 : 0, sProductFilter,
                    arrTransId != null && arrTransId.Length > 0 ? string.Format(" and b.iTransId not in  ({0}) ", string.Join(",", arrTransId.Select(p => p.ToString()))) : "");
                // Return rows are summed the same way as spent rows and kept apart in ReturnQty
                // and ReturnBudget. Their query is logged under the same "Spent-" label.
                objDbCommand = objDB.GetSqlStringCommand(sQuery);
                if (bWriteQuery)
                {
                    FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Spent-", sQuery));
                }
                objReader = objDB.ExecuteReader(objDbCommand);
                if (objReader.Read())
                {
                    objBudgetIndo.ReturnQty = objBudgetIndo.ReturnQty + Convert.ToDecimal(objReader["Qty"]);
                    objBudgetIndo.ReturnBudget = objBudgetIndo.ReturnBudget + Convert.ToDecimal(objReader["Value"]);
                }
                objReader.Close();
                // The budget and the four totals are returned separately, and no remaining balance
                // is computed in this method.
                return objBudgetIndo;
            }
            catch (Exception e)
            {
                // Any exception, from a failed query to an unexpected column value in a
                // conversion, ends here and the method returns null. Null is therefore the only
                // failure signal callers receive.
                e.ToString();
            }
            return null;
        }
    }
}
