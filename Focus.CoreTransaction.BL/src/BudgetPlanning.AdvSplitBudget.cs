/*
 * Builds a budget snapshot for one account, product and three tags at a given date. It finds the
 * latest confirmed budget revision that covers the date and returns early with 0 or -1 when no
 * budget can be used. Otherwise it totals pre-committed, committed, spent and return usage across
 * that budget's validity window, reading from the year-suffixed transaction tables. For quarterly
 * or monthly split budgets it first builds one row per period from the confirmed split amounts,
 * and each later usage pass fills those rows by matching the period start date, so the split list
 * must exist before those passes run. The database handle is the class field objDB, one reader
 * variable serves every query in turn, and any exception turns the whole result into null.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.RD.DataStructs;
using Focus.Common.DataStructs;
using System.Linq;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;

namespace Focus.CoreTransaction.BL
{
     public partial class BudgetPlanning:IBudgetPlanning
    {

         /// <summary>
         /// Looks up the budget for the given account, product and tag ids at the int date iDate,
         /// within the database and year picked by iCompanyId. It returns a BudgetInfo with the
         /// confirmed budget, its quantity, the usage totals and the per-period list. Budget is 0
         /// or -1 on the early-return paths, and the method returns null on any error.
         /// </summary>
         public BudgetInfo GetAdvSplitBudget(int iAccountId, int iProductId, int iTag1Id, int iTag2Id, int iTag3Id, int iDate, int iCompanyId)
         {
             // Every query, reader and conversion runs inside this try. A failure at any step
             // drops the partly filled result and goes straight to the catch.
             try
             {


                 // The year id picks the year-suffixed preference and transaction tables that
                 // every query below builds on, so all figures come from the current company year
                 // only.
                 int iCompanyYear = FConvert.GetYearId(iCompanyId);

                 // bPendingFlag stays false throughout this method. Every usage query therefore
                 // formats its rejected filter as IsNull(bRejected,0) = 0, so only rows not marked
                 // rejected are counted, and a null flag counts as not rejected.
                 bool bPendingFlag = false;

                 // On the no-budget and pending paths only Budget is set before returning. On the
                 // full path every total and the split list are filled in.
                 BudgetInfo objBudgetInfo = new BudgetInfo();
                  // objDB is a class field, and it is reassigned on every call.
                  objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                 // strQ is rebuilt before each step. That same text goes to BudgetQuery.log when
                 // bWriteQuery is set.
                 string strQ = ""; //Query string
                 // Both preference reads are dirty reads (readuncommitted), as are all budget
                 // queries here, so figures may include uncommitted data from concurrent postings.
                 strQ = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory ={1} and iFieldId ={2};", iCompanyYear, Convert.ToInt32(PreferenceCategories.TransactionSettings), Convert.ToInt32(Budgets.BudgetFlag));

                 //get Budget Flag /ExceptionFlag
                 if (Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strQ)))
                 {
                     // The exception flag is read only when the budget flag preference converts to
                     // true. When the budget flag is off, this second preference query is never
                     // sent.
                     strQ = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory ={1} and iFieldId ={2};", iCompanyYear, Convert.ToInt32(PreferenceCategories.TransactionSettings), Convert.ToInt32(Budgets.ExceptionFlag));
                     Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQ));
                 }
                 string strAccountDate;
                 int iAccountingDate;

                 strAccountDate = string.Format("select iAccountingDate  from tCore_Company_Details with (readuncommitted) where iYearId= {0} ;", iCompanyYear);
                 iAccountingDate = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strAccountDate));

                 // These defaults stay in place only when no budget row matches, and the method
                 // then returns early, so later queries always see values read from a matched row.
                 int iProductIdTrans = 0;
                 int iValidFrom = 0;
                 int iValidTo = 0;
                 // A split type of 0 means the budget has no period breakdown. Under that type
                 // every per-period pass below is skipped and the split list stays empty.
                 short iIsAdvSplit = 0;


                 // Only the latest revision of each budget is joined, and only active rows whose
                 // validity window contains iDate qualify. The product list (requested id, 0) lets
                 // a product-specific budget or a catch-all budget match. Ordering by product
                 // descending first and then revision means a specific product wins over the
                 // catch-all row, and among the same product the latest revision wins.
                 strQ = string.Format(" Select  Top 1 iProductId, fQuantity,fValue,a.iValidFrom,a.iValidTo,iSplitType,iBudgetConfirmId   \r\n                                                       From    mCore_Budget a with (readuncommitted) Join \r\n                                                               (\r\n                                                                 Select Max(iRevisionId) iRevisionId,iBudgetid \r\n                                                                 From   mCore_Budget_Revisions with (readuncommitted)\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t         group by iBudgetid\r\n                                                               ) b  on b.iBudgetId =a.iBudgetId join \r\n                                                               mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId\r\n                                                       where   iAccountId = {0} and iProductId in ({1},0) and iTag1 = {2} and iTag2 = {3} and \r\n                                                               iTag3 = {4} and {5} between a.iValidFrom and a.iValidTo and bActive = 1  \r\n                                                       Order By iProductId Desc, b.iRevisionId desc", iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iDate); //query to get the budget for the account and product for the latest revision

                 // bWriteQuery is a class field. When it is true, each query text is appended to
                 // BudgetQuery.log with a label prefix before it runs.
                 if (bWriteQuery)
                     FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Budget-", strQ));


                 // Every query is built by string formatting of integer arguments. Only ints and
                 // the fixed product clause are inserted.
                 DbCommand oBudgetCmd = objDB.GetSqlStringCommand(strQ);
                 // The variable drRead1 is reused for every query in this method. Each pass closes
                 // it before the next ExecuteReader reassigns it, so on the normal path only one
                 // reader is open on objDB at a time.
                 IDataReader drRead1 = objDB.ExecuteReader(oBudgetCmd);

                 // This flag only decides whether the pending-authorisation count runs. After
                 // that, the Budget value alone decides whether the method continues.
                 bool bBudgetExists = false;
                 // TOP 1 means at most one row is read here, so the budget totals come from a
                 // single confirmed row.
                 if (drRead1.Read())
                 {
                     // For example, if the request is for product 15 and rows exist for both
                     // product 15 and product 0, the descending order puts the product 15 row
                     // first, so its values are read here.
                     bBudgetExists = true;
                     // This keeps the product of the matched row, which is 0 when the catch-all
                     // budget won. It later decides whether usage queries filter by product at
                     // all.
                     iProductIdTrans = Convert.ToInt32(drRead1["iProductId"]);
                     // From here on, the budget's validity window replaces iDate as the date
                     // range. Every usage total sums entries dated anywhere from iValidFrom to
                     // iValidTo, including ones after iDate.
                     iValidFrom = Convert.ToInt32(drRead1["iValidFrom"]);
                     iValidTo = Convert.ToInt32(drRead1["iValidTo"]);
                     // The whole-budget quantity and value come straight from the single matched
                     // row. The per-period figures are summed separately below.
                     objBudgetInfo.BudgetQty = Convert.ToDecimal(drRead1["fQuantity"]);
                     objBudgetInfo.Budget = Convert.ToDecimal(drRead1["fValue"]);
                     // The stored split type is narrowed to short. Only the values 2 and 3 produce
                     // period rows further down.
                     iIsAdvSplit = Convert.ToInt16(drRead1["iSplitType"]);
                     Convert.ToInt32(drRead1["iBudgetConfirmId"]);

                 }
                 // The reader must be closed before objDB runs the pending count or any later
                 // command that reuses the same variable.
                 drRead1.Close();

                 //If No Budget was available
                 if (!bBudgetExists)
                 {
                     // This runs only when no confirmed budget matched. It counts authorisation
                     // entries for this account, product and tags whose window contains iDate and
                     // which are still in status 0.
                     strQ = string.Format(" select Count (*) from (select distinct iDetailId   from tCore_BudgetAuth a with (readuncommitted) Join \r\n                                                        tCore_BudgetAuthUser b with (readuncommitted) on a.iAuthId =b.iAuthId\r\n                                                        where a.bBudgetTypeId = 0 and b.iStatus=0 ) Auth Join \r\n                                                        mCore_Budget_Details d with (readuncommitted) on d.iBudgetDetailId = Auth.iDetailId Join \r\n                                                        mCore_Budget_Revisions c with (readuncommitted) on c.iRevisionId =d.iRevisionId Join \r\n                                                        mCore_Budget e with (readuncommitted) on e.iBudgetId =c.iBudgetId\r\n                                                        where iAccountId = {0} and iProductId in ({1},0) and iTag1 = {2} and iTag2 = {3} and \r\n                                                              iTag3 = {4} and {5} between e.iValidFrom and e.iValidTo ", iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iDate);

                     // The pending count is logged under its own label, so it can be told apart
                     // from the main budget query in BudgetQuery.log.
                     if (bWriteQuery)
                         FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "BudgetPendingQuery-", strQ));

                     // A fresh command is built from the count query. ExecuteScalar returns the
                     // first column of the first row, which is the count, and Int16 conversion
                     // then applies to it.
                     oBudgetCmd = objDB.GetSqlStringCommand(strQ);

                     // if any authentication is pending for the budget error will be shown as pending for the authetication
                     // else error will be shown as budget missing
                     short iPendingBudget = Convert.ToInt16(objDB.ExecuteScalar(oBudgetCmd));
                     // A value of -1 means a budget exists but is still awaiting authorisation,
                     // and 0 means there is no budget at all. Callers tell the two apart by this
                     // value alone.
                     objBudgetInfo.Budget = iPendingBudget == 0 ? 0 : -1;
                 }

                 // The reader was already closed above, so this check only matters if that close
                 // is ever moved.
                 if (!drRead1.IsClosed)
                     drRead1.Close();


                 // Both the "no budget" result (0) and the "pending authorisation" result (-1)
                 // stop here. A confirmed budget whose stored value is exactly 0 also returns
                 // here, without any usage figures and without split details.
                 if (objBudgetInfo.Budget == 0 || objBudgetInfo.Budget == -1)
                     return objBudgetInfo; //returning here as no further query execution required


                 // The product filter uses the product of the matched budget row, not the
                 // requested one. When the matched budget is the catch-all row with product 0, no
                 // product filter is added, so every product under the account and tags counts
                 // against it.
                 string strProduct = iProductIdTrans > 0 ? string.Format(" and  iProduct ={0} ", iProductIdTrans) : "";

                 //Budget-getting the sum of quantity and budget for each period of the split
                 List<BudgetInfoSplitDetails> objBudgetInfoSplitDetails = new List<BudgetInfoSplitDetails>();
                 // A split type of 2 builds one period row per quarter and 3 builds one per month.
                 // Any other value leaves the list empty, and the per-period queries further down
                 // are skipped only when the type is 0.
                 if (iIsAdvSplit == 2)
                 {
                     // Confirmed quarterly amounts in the validity window are grouped by their
                     // from-date and then folded into the quarter whose StartDate-EndDate range
                     // contains them. The StartDate of each row becomes the key that the
                     // pre-committed, committed and spent passes look up later.
                     strQ = string.Format(" Select Sum(Qty) Qty ,Sum(Amount) Amount, StartDate from \r\n                                                      ( \r\n                                                        Select   iFromDate FromDate,IsNull(Sum(b.fQuantity),0) Qty,\r\n                                                                 IsNull(Sum(b.fValue),0) Amount\r\n                                                        From     mCore_ConfirmedBudget_Details a with (readuncommitted) Join \r\n                                                                 mCore_Budget_Quarterly b with (readuncommitted) On a.iBudgetConfirmId = b.iBudgetConfirmId\r\n                                                        Where    iAccountId = {0} and iProductId in ({1},0) and iTag1 = {2} and \r\n                                                                 iTag2 = {3} and iTag3 = {4} and b.iFromDate between {5} and {6}  \r\n                                                        Group By iFromDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForQuarter('{7}-{8}-{9}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate ", iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);




                     // These confirmed-split rows are filtered by account, by the requested
                     // product or 0, by the three tags and by a from-date inside the matched
                     // budget's window. They join confirmed details to the quarterly table through
                     // iBudgetConfirmId.
                     oBudgetCmd = objDB.GetSqlStringCommand(strQ);
                     if (bWriteQuery)
                         FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pre Committed Budget- Base Trans Id {1} - ", strQ));
                     // Each row read here is one quarter that holds at least one budgeted amount.
                     // Quarters with no budgeted entries produce no row and so can never receive
                     // usage figures.
                     drRead1 = objDB.ExecuteReader(oBudgetCmd);
                     while (drRead1.Read())
                     {
                         // Every period starts with only its budget quantity and value set. The
                         // pre-committed, committed, spent and return fields are filled later, and
                         // only where a matching StartDate appears.
                         BudgetInfoSplitDetails objBudgetInfoSplitDetails1 = new BudgetInfoSplitDetails();

                         // StartDate is the key for the period, and later passes compare it with
                         // integer equality. It must therefore convert to the same int that the
                         // usage queries return for that period.
                         objBudgetInfoSplitDetails1.Date = Convert.ToInt32(drRead1["StartDate"]);
                         objBudgetInfoSplitDetails1.BudgetQty = Convert.ToDecimal(drRead1["Qty"]);
                         objBudgetInfoSplitDetails1.Budget = Convert.ToDecimal(drRead1["Amount"]);
                         objBudgetInfoSplitDetails.Add(objBudgetInfoSplitDetails1);

                     }
                     // The split reader is closed here so that the pre-committed total query can
                     // open the next one.
                     drRead1.Close();
                 }
                 else if (iIsAdvSplit == 3)
                 {
                     // This is the same folding as the quarterly case, but the date function takes
                     // both ends of the validity window and returns month ranges.
                     strQ = string.Format(" Select Sum(Qty) Qty ,Sum(Amount) Amount, StartDate from \r\n                                                      ( \r\n                                                        Select   iFromDate FromDate,IsNull(Sum(b.fQuantity),0) Qty,\r\n                                                                 IsNull(Sum(b.fValue),0) Amount\r\n                                                        From     mCore_ConfirmedBudget_Details a with (readuncommitted) Join \r\n                                                                 mCore_Budget_Monthly b with (readuncommitted) On a.iBudgetConfirmId = b.iBudgetConfirmId\r\n                                                        Where    iAccountId = {0} and iProductId in ({1},0) and iTag1 = {2} and \r\n                                                                 iTag2 = {3} and iTag3 = {4} and b.iFromDate between {5} and {6}\r\n                                                        Group By iFromDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForMonth('{7}-{8}-{9}','{10}-{11}-{12}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate ", iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);




                     // The monthly date function takes both window ends as year-month-day strings.
                     // These are built from the Year, Month and Day of Date objects made from the
                     // int dates and the calendar type field m_objCalType. For example, entries
                     // with from-dates on the first and on a later day of the same month fall into
                     // that month's StartDate-EndDate range and sum into one row.
                     oBudgetCmd = objDB.GetSqlStringCommand(strQ);
                     if (bWriteQuery)
                         FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pre Committed Budget- Base Trans Id {1} - ", strQ));
                     drRead1 = objDB.ExecuteReader(oBudgetCmd);
                     while (drRead1.Read())
                     {
                         BudgetInfoSplitDetails objBudgetInfoSplitDetails1 = new BudgetInfoSplitDetails();

                         // Monthly periods are keyed by StartDate in the same way as quarterly
                         // ones, so the shared usage loops below work for either split type.
                         objBudgetInfoSplitDetails1.Date = Convert.ToInt32(drRead1["StartDate"]);
                         objBudgetInfoSplitDetails1.BudgetQty = Convert.ToDecimal(drRead1["Qty"]);
                         objBudgetInfoSplitDetails1.Budget = Convert.ToDecimal(drRead1["Amount"]);
                         objBudgetInfoSplitDetails.Add(objBudgetInfoSplitDetails1);

                     }
                     // The reader is closed before the pre-committed total runs, which keeps the
                     // single-reader pattern on objDB.
                     drRead1.Close();
                 }

                 //Precommitted Budget 
                 strQ = string.Format(" Select  IsNull(Sum(dQty-dQtyUsed),0) Qty, IsNull(Sum(dAmt-dAmtUsed),0) Value\r\n                                            from    tCore_PreCommittedBudget_{0} b with (readuncommitted) Join \r\n                                                    tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                    tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                            where   iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and c.iDate between {5} and {6} and IsNull(bRejected,0) =  {7} {8}", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct);
                 // Pre-committed and committed usage count only the open part of each entry,
                 // quantity minus quantity used and amount minus amount used. The header date
                 // c.iDate must fall inside the budget window, and strProduct narrows the rows to
                 // the matched product when one was found.
                 oBudgetCmd = objDB.GetSqlStringCommand(strQ);
                 if (bWriteQuery)
                     FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pre Committed Budget- Base Trans Id {1} - ", strQ));
                 // The query aggregates with no GROUP BY, so it returns exactly one row, with
                 // IsNull turning an empty match into zeros.
                 drRead1 = objDB.ExecuteReader(oBudgetCmd);

                 while (drRead1.Read())
                 {
                     // Both the quantity and the value are added from that one row. Only the value
                     // is clamped afterwards, so PreCommittedQty keeps its sign.
                     objBudgetInfo.PreCommittedQty += Convert.ToDecimal(drRead1["Qty"]);
                     objBudgetInfo.PreCommittedBudget += Convert.ToDecimal(drRead1["Value"]);
                 }
                 // The pre-committed total is kept at zero or below. A positive sum is replaced by
                 // 0, while the per-period figures below are left unclamped.
                 if (objBudgetInfo.PreCommittedBudget > 0)
                     objBudgetInfo.PreCommittedBudget = 0; //assigning it to zero when there is a return entry		



                 // The reader is closed before the per-period pre-committed query reuses the
                 // variable.
                 drRead1.Close();
                 // The per-period pass runs for any nonzero split type. Types 2 and 3 choose the
                 // quarter or month grouping below.
                 if (iIsAdvSplit != 0)
                 {
                     // The inner query groups open pre-committed usage by header date. The outer
                     // join then folds each date into the quarter whose range contains it, giving
                     // one row per StartDate.
                     if (iIsAdvSplit == 2)
                     {
                         // Unlike the confirmed-split query, this usage query filters by the
                         // matched product through strProduct, not by the requested product or 0.
                         // When the catch-all budget matched, usage for every product is folded
                         // into the periods.
                         strQ = string.Format(" Select StartDate,Sum(Qty) Qty,Sum(Amount) Amount  From \r\n                                                      ( \r\n                                                        Select   iDate FromDate,IsNull(Sum(dQty-dQtyUsed),0) Qty,\r\n                                                                 IsNull(Sum(dAmt-dAmtUsed),0) Amount\r\n                                                        From     tCore_PreCommittedBudget_{0} b with (readuncommitted) Join \r\n                                                                 tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                                 tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                                        Where    iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and \r\n                                                                 c.iDate between {5} and {6} and IsNull(bRejected,0) ={7} {8} \r\n                                                        Group By iDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForQuarter('{9}-{10}-{11}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);

                     }
                     else if (iIsAdvSplit == 3)
                     {

                         // This is the monthly version of the same pre-committed fold. Both window
                         // ends are passed to the month date function, and the filters are the
                         // same as in the quarterly version.
                         strQ = string.Format(" Select StartDate,Sum(Qty) Qty,Sum(Amount) Amount  From \r\n                                                      ( \r\n                                                        Select   iDate FromDate,IsNull(Sum(dQty-dQtyUsed),0) Qty,\r\n                                                                 IsNull(Sum(dAmt-dAmtUsed),0) Amount\r\n                                                        From     tCore_PreCommittedBudget_{0} b with (readuncommitted) Join \r\n                                                                 tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                                 tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                                        Where    iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and \r\n                                                                 c.iDate between {5} and {6} and IsNull(bRejected,0) ={7} {8} \r\n                                                        Group By iDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForMonth('{9}-{10}-{11}','{12}-{13}-{14}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);

                     }
                     // The command is built from whichever split-type query was just formatted
                     // into strQ.
                     oBudgetCmd = objDB.GetSqlStringCommand(strQ);
                     if (bWriteQuery)
                         FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pre Committed Budget- Base Trans Id {1} - ", strQ));
                     // Each row carries one period's StartDate, summed open quantity and summed
                     // open amount.
                     drRead1 = objDB.ExecuteReader(oBudgetCmd);
                     while (drRead1.Read())
                     {
                         // A period row is updated only when the confirmed split already produced
                         // a row for that StartDate. Usage dated in a period with no budgeted row
                         // is dropped from the per-period figures but still counts in the totals
                         // above.
                         if (objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).Count() > 0)
                         {
                             // Each assignment replaces the value rather than adding to it. This
                             // is safe only while the query returns at most one row per StartDate,
                             // which the outer GROUP BY ensures.
                             objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).First().PreCommittedBudget = Convert.ToDecimal(drRead1["Amount"]);
                             // The quantity is set by the same lookup as the amount. A period row
                             // is searched again here, so both fields always land on the same row.
                             objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).First().PreCommittedQty = Convert.ToDecimal(drRead1["Qty"]);
                         }

                     }

                     // The reader is closed before the committed total query.
                     drRead1.Close();
                 }

                 //Committed Budget 
                 string strProductProlongBar = "";

                 // Committed usage uses the same open-minus-used formula, the same window and the
                 // same rejected and product filters as pre-committed, but reads the committed
                 // budget table.
                 strQ = string.Format(" Select  IsNull(Sum(dQty-dQtyUsed),0) Qty, IsNull(Sum(dAmt-dAmtUsed),0) Value\r\n                                            from    tCore_CommittedBudget_{0} b with (readuncommitted) Join \r\n                                                    tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                    tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                            where   iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} {9}", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, strProductProlongBar);
                 oBudgetCmd = objDB.GetSqlStringCommand(strQ);

                 if (bWriteQuery)
                     FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Committed Budget-", strQ));
                 // This is again a single aggregate row, so the loop adds the totals once.
                 drRead1 = objDB.ExecuteReader(oBudgetCmd);
                 while (drRead1.Read())
                 {
                     objBudgetInfo.CommittedQty += Convert.ToDecimal(drRead1["Qty"]);
                     objBudgetInfo.CommittedBudget += Convert.ToDecimal(drRead1["Value"]);
                 }
                 // The committed total follows the same clamp as the pre-committed one: any
                 // positive sum becomes 0, and per-period values stay as queried.
                 if (objBudgetInfo.CommittedBudget > 0)
                     objBudgetInfo.CommittedBudget = 0;//assigning it to zero when there is a return entry		

                 // The reader is closed before the per-period committed pass.
                 drRead1.Close();
                 // The per-period committed pass follows the same rule as the pre-committed one:
                 // it runs for any nonzero split type, and only periods already in the list are
                 // updated.
                 if (iIsAdvSplit != 0)
                 {
                     if (iIsAdvSplit == 2)
                     {
                         // The quarterly committed fold groups by header date and maps each date
                         // into the quarter range returned for the window start.
                         strQ = string.Format("Select StartDate,Sum(Qty) Qty,Sum(Amount) Amount from \r\n                                                      ( \r\n                                                        Select   iDate FromDate,IsNull(Sum(dQty-dQtyUsed),0) Qty,\r\n                                                                 IsNull(Sum(dAmt-dAmtUsed),0) Amount\r\n                                                        From     tCore_CommittedBudget_{0} b with (readuncommitted) Join \r\n                                                                 tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                                 tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                                        Where    iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and \r\n                                                                 c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} \r\n                                                        Group By iDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForQuarter('{9}-{10}-{11}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);

                     }
                     else if (iIsAdvSplit == 3)
                     {

                         // The monthly committed fold maps each header date into a month range
                         // between the two window ends.
                         strQ = string.Format("Select StartDate,Sum(Qty) Qty,Sum(Amount) Amount from \r\n                                                      ( \r\n                                                        Select   iDate FromDate,IsNull(Sum(dQty-dQtyUsed),0) Qty,\r\n                                                                 IsNull(Sum(dAmt-dAmtUsed),0) Amount\r\n                                                        From     tCore_CommittedBudget_{0} b with (readuncommitted) Join \r\n                                                                 tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                                 tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                                        Where    iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and \r\n                                                                 c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} \r\n                                                        Group By iDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForMonth('{9}-{10}-{11}','{12}-{13}-{14}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);

                     }
                     oBudgetCmd = objDB.GetSqlStringCommand(strQ);
                     if (bWriteQuery)
                         FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pre Committed Budget- Base Trans Id {1} - ", strQ));
                     // Each row holds one period's committed quantity and amount, keyed by
                     // StartDate.
                     drRead1 = objDB.ExecuteReader(oBudgetCmd);
                     while (drRead1.Read())
                     {
                         // A committed period with no budget row is skipped, exactly as in the
                         // pre-committed pass.
                         if (objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).Count() > 0)
                         {
                             // The period's committed amount and quantity are overwritten with
                             // this row's values. These per-period values are never clamped, even
                             // when positive.
                             objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).First().CommittedBudget = Convert.ToDecimal(drRead1["Amount"]);
                             objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).First().CommittedQty = Convert.ToDecimal(drRead1["Qty"]);
                         }

                     }

                     // The reader is closed before the spent total query.
                     drRead1.Close();
                 }
                 //Spent 

                 strQ = string.Format(" Select  IsNull(Sum(dQty),0) Qty, IsNull(Sum(dAmt),0) Value\r\n                                            from    tCore_SpentBudget_{0} b with (readuncommitted) Join \r\n                                                    tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                    tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                            where   iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8}  ", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct);

                 // Spent usage sums the raw dQty and dAmt, with no used columns subtracted. Unlike
                 // the pre-committed and committed totals, it has no clamp afterwards.
                 oBudgetCmd = objDB.GetSqlStringCommand(strQ);

                 if (bWriteQuery)
                     FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Spent-", strQ));
                 // The aggregate returns a single row, so one Read is enough.
                 drRead1 = objDB.ExecuteReader(oBudgetCmd);
                 if (drRead1.Read())
                 {
                     // With no matching spent rows, IsNull gives zeros, and these additions leave
                     // the totals unchanged.
                     objBudgetInfo.SpentQty += Convert.ToDecimal(drRead1["Qty"]);
                     objBudgetInfo.SpentBudget += Convert.ToDecimal(drRead1["Value"]);
                 }
                 // The reader is closed before the per-period spent pass.
                 drRead1.Close();
                 // The per-period spent pass uses the same fold into quarters or months. Its
                 // amount column is aliased SpentAmt, not Amount.
                 if (iIsAdvSplit != 0)
                 {

                     if (iIsAdvSplit == 2)
                     {
                         // The quarterly spent fold groups raw spent quantity and amount by header
                         // date, then sums them per quarter StartDate.
                         strQ = string.Format("Select sum(Amount) SpentAmt,sum(Qty) Qty, StartDate from \r\n                                                      ( \r\n                                                        Select   iDate FromDate,IsNull(Sum(dQty),0) Qty,\r\n                                                                 IsNull(Sum(dAmt),0) Amount\r\n                                                        From     tCore_SpentBudget_{0} b with (readuncommitted) Join \r\n                                                                 tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                                 tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                                        Where    iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and \r\n                                                                 c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} \r\n                                                        Group By iDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForQuarter('{9}-{10}-{11}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);

                     }
                     else if (iIsAdvSplit == 3)
                     {

                         // The monthly spent fold uses the month date function with both window
                         // ends, with the same filters as the quarterly version.
                         strQ = string.Format("Select sum(Amount) SpentAmt,sum(Qty) Qty,  StartDate from \r\n                                                      ( \r\n                                                        Select   iDate FromDate,IsNull(Sum(dQty),0) Qty,\r\n                                                                 IsNull(Sum(dAmt),0) Amount\r\n                                                        From     tCore_SpentBudget_{0} b with (readuncommitted) Join \r\n                                                                 tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                                 tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                                        Where    iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and \r\n                                                                 c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} \r\n                                                        Group By iDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForMonth('{9}-{10}-{11}','{12}-{13}-{14}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);

                     }
                     oBudgetCmd = objDB.GetSqlStringCommand(strQ);
                     if (bWriteQuery)
                         FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pre Committed Budget- Base Trans Id {1} - ", strQ));
                     // Each row gives a period StartDate with its summed spent amount under
                     // SpentAmt and its quantity under Qty.
                     drRead1 = objDB.ExecuteReader(oBudgetCmd);
                     while (drRead1.Read())
                     {
                         // Spent usage dated in a period with no budget row is left out of the
                         // split list but stays in SpentBudget above.
                         if (objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).Count() > 0)
                         {
                             // The per-period spent values replace whatever was in the row. A
                             // period with no spent entries keeps the value it had when created.
                             objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).First().SpentBudget = Convert.ToDecimal(drRead1["SpentAmt"]);
                             objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).First().SpentQty = Convert.ToDecimal(drRead1["Qty"]);
                         }
                     }

                     // The reader is closed before the return total query.
                     drRead1.Close();

                 }

                 // Returns are totalled into their own fields, with the same filters as spent.
                 strQ = string.Format(" Select  IsNull(Sum(dQty),0) Qty, IsNull(Sum(dAmt),0) Value\r\n                                            from    tCore_ReturnBudget_{0} b with (readuncommitted) Join \r\n                                                    tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                    tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                            where   iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} ", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct);

                 // The return total reads the return budget table and sums raw quantity and amount
                 // into ReturnQty and ReturnBudget, with no clamp applied.
                 oBudgetCmd = objDB.GetSqlStringCommand(strQ);

                 if (bWriteQuery)
                     FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Spent-", strQ));
                 // One aggregate row comes back, zero-filled by IsNull when nothing matches.
                 drRead1 = objDB.ExecuteReader(oBudgetCmd);
                 if (drRead1.Read())
                 {
                     objBudgetInfo.ReturnQty += Convert.ToDecimal(drRead1["Qty"]);
                     objBudgetInfo.ReturnBudget += Convert.ToDecimal(drRead1["Value"]);
                 }
                 // The reader is closed before the per-period return pass.
                 drRead1.Close();
                 // The per-period return pass uses the same fold and the same rule that only
                 // existing StartDate rows are updated.
                 if (iIsAdvSplit != 0)
                 {

                     if (iIsAdvSplit == 2)
                     {
                         // The column is aliased SpentAmt so that the reading loop below can share
                         // its shape with the spent pass.
                         strQ = string.Format("Select sum(Amount) SpentAmt,sum(Qty) Qty, StartDate from \r\n                                                      ( \r\n                                                        Select   iDate FromDate,IsNull(Sum(dQty),0) Qty,\r\n                                                                 IsNull(Sum(dAmt),0) Amount\r\n                                                        From     tCore_ReturnBudget_{0} b with (readuncommitted) Join \r\n                                                                 tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                                 tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                                        Where    iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and \r\n                                                                 c.iDate between {5} and {6} and IsNull(bRejected,0) = {7} {8} \r\n                                                        Group By iDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForQuarter('{9}-{10}-{11}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);

                     }
                     else if (iIsAdvSplit == 3)
                     {

                         // The monthly return fold has the same shape as the monthly spent fold
                         // but reads the return budget table.
                         strQ = string.Format("Select sum(Amount) SpentAmt,sum(Qty) Qty,  StartDate from \r\n                                                      ( \r\n                                                        Select   iDate FromDate,IsNull(Sum(dQty),0) Qty,\r\n                                                                 IsNull(Sum(dAmt),0) Amount\r\n                                                        From     tCore_ReturnBudget_{0} b with (readuncommitted) Join \r\n                                                                 tCore_Data_{0} a  On a.iTransactionId = b.iTransId Join \r\n                                                                 tCore_Header_{0} c  On c.iHeaderId = a.iHeaderId\r\n                                                        Where    iAccountId = {1} and iTag1 = {2} and iTag2 = {3} and iTag3 = {4} and \r\n                                                                 c.iDate between {5} and {6} and IsNull(bRejected,0) ={7} {8} \r\n                                                        Group By iDate\r\n                                                      ) A join \r\n                                                      dbo.fCore_GetStartEndDateForMonth('{9}-{10}-{11}','{12}-{13}-{14}') Dates on \r\n                                                      A.FromDate >=StartDate and a.FromDate<= Dates.EndDate\r\n                                               Group by  StartDate", iCompanyYear, iAccountId, iTag1Id, iTag2Id, iTag3Id, iValidFrom, iValidTo, bPendingFlag ? 1 : 0, strProduct, new Date(iValidFrom, m_objCalType).Year, new Date(iValidFrom, m_objCalType).Month, new Date(iValidFrom, m_objCalType).Day, new Date(iValidTo, m_objCalType).Year, new Date(iValidTo, m_objCalType).Month, new Date(iValidTo, m_objCalType).Day);

                     }
                     // The command is built from whichever return split query was formatted for
                     // the current split type.
                     oBudgetCmd = objDB.GetSqlStringCommand(strQ);
                     if (bWriteQuery)
                         FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pre Committed Budget- Base Trans Id {1} - ", strQ));
                     // Rows are keyed by StartDate, with SpentAmt holding the summed return
                     // amount.
                     drRead1 = objDB.ExecuteReader(oBudgetCmd);
                     while (drRead1.Read())
                     {
                         // Returns dated in a period with no budget row are skipped here, although
                         // they still count in the return totals above.
                         if (objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).Count() > 0)
                         {
                             // The return amount and quantity overwrite the period's return
                             // fields, one row per StartDate.
                             objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).First().ReturnBudget = Convert.ToDecimal(drRead1["SpentAmt"]);
                             objBudgetInfoSplitDetails.Where(p => p.Date == Convert.ToInt32(drRead1["StartDate"])).First().ReturnQty = Convert.ToDecimal(drRead1["Qty"]);
                         }

                     }

                     // The last reader is closed before the result is assembled.
                     drRead1.Close();
                 }
                 // The list is attached even when it is empty, which happens for non-split
                 // budgets, so callers get an empty list rather than null.
                 objBudgetInfo.lstBudgetInfoSplitDetails = objBudgetInfoSplitDetails;



                 // On this path the result holds the confirmed Budget and BudgetQty, the clamped
                 // pre-committed and committed totals, the unclamped spent and return totals, and
                 // the split list.
                 return objBudgetInfo;
             }
             catch (Exception exp)
             {
                 // Any failure returns null, which differs from the 0 and -1 results. Callers must
                 // treat null as a lookup error, because the exception details are not kept.
                 exp.ToString();
                 // A null result is distinct from both the 0 result and the -1 result, so callers
                 // can test for it separately.
                 return null;
             }
             finally
             {
             }
         }

    }
}
