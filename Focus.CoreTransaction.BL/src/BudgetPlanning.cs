/*
 * Loads budget-planning figures for one company by building SQL text at runtime and reading the
 * results into data objects. LoadBudgetPlanningDetails first collects an account subtree, then
 * picks a tag filter, then joins actual postings and active budget revisions for the current and
 * previous year, and finally rolls child actual amounts up into their parents.
 * GetBudgetPlanDetails lists a plan's revisions and fills detail lines only for the first one,
 * through GetBudgetRevisionDetail, which GetBudgetDetailByRevisionId also wraps. Every public
 * method reassigns the shared objDB field from the company id and returns null when an exception
 * escapes its body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.OleDb;
using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using Focus.TranSettings.DataStructs;
using System.Linq;

namespace Focus.CoreTransaction.BL
{
    public partial class BudgetPlanning : IBudgetPlanning
    {

        /// <summary>
        /// Calendar used to turn the company's stored accounting start date into a Date.
        /// LoadBudgetPlanningDetails reads whatever value this field holds when it runs, so it
        /// decides how the year's end date is worked out.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Set again at the start of each public method from the company id, so a later call on the
        /// same instance replaces the database that an earlier call used.
        /// </summary>
        private Database objDB = null;
        private DbTransaction objTrans = null;
        private int iSplitType = 0;
        private int iMasterId = 0;

        /// <summary>
        /// Returns one row per account in the selected subtree, with budget and actual amounts for
        /// this year and last year, ordered by tree sequence. iArrGroupId must have at least two
        /// elements; entries of zero or less are ignored. Any failure returns null.
        /// </summary>
        public List<BudgetPlanningDetails> LoadBudgetPlanningDetails(int[] iArrGroupId, int iCompanyId, short iReportType, int iBudgetTagId, int iTagId)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            using (DbConnection conn = objDB.CreateConnection())
            {
                DbCommand objCmd;
                StringBuilder sbSql = new StringBuilder();
                conn.Open();

                try
                {
                    StringBuilder sbIds = new StringBuilder();
                    // Current financial-year id. It is used as the suffix of year-split tables
                    // such as tCore_Data_{n}, tCore_Header_{n} and cCore_PreferenceVal_{n}, and
                    // minus one it names last year's tables.
                    short iYearId = FConvert.GetYearId(iCompanyId);
                    String sGrpAccId = iArrGroupId[0].ToString() + "," + iArrGroupId[1].ToString();

                    string sGrp = string.Empty;
                    // The stored accounting start date for this year is an integer that the Date
                    // type decodes using m_objCalType.
                    string sSql = string.Format("select iAccountingDate " +
                                                " from tCore_Company_Details with (readuncommitted) where iYearId= {0} ;", iYearId);

                    int iStartingDate = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql));

                    Date dtStarting = new Date(iStartingDate, m_objCalType);
                    // The year range runs from the start date to one year later minus one day, so
                    // a year that starts on the first of a month ends on the last day of the month
                    // before, one year on. Postings are filtered to this range only in the
                    // current-year block.
                    int iEndingDate = Date.DateToInt(dtStarting.Add(1, DateAdd.Year).Add(-1, DateAdd.Day));
                                        

                    // Builds the anchor filter for the tree walk. {12, 0} gives " and
                    // (mCore_Account.iMasterId = 12)", while {12, 30} ORs both ids. If neither id
                    // is positive, sGrp stays empty and the anchor takes every tree-0 account
                    // whose status is not 5.
                    if ((iArrGroupId[0] > 0) && (iArrGroupId[1] <= 0))
                    {
                        sGrp += string.Format(" and (mCore_Account.iMasterId = {0})", iArrGroupId[0]);
                    }
                    else if ((iArrGroupId[0] <= 0) && (iArrGroupId[1] > 0))
                    {
                        sGrp += string.Format(" and (mCore_Account.iMasterId = {0})", iArrGroupId[1]);
                    }
                    else if ((iArrGroupId[0] > 0) && (iArrGroupId[1] > 0))
                    {
                        sGrp += string.Format(" and (mCore_Account.iMasterId = {0} or mCore_Account.iMasterId = {1})", iArrGroupId[0], iArrGroupId[1]);
                    }

                    // The anchor selects the chosen root accounts. The recursive part adds each
                    // account whose parent is already in the set, so the result is the roots plus
                    // all their descendants in tree 0. Ids of zero or less are dropped and the
                    // rest are sorted ascending.
                    string sChildAccounts = string.Format(@"
                    WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                    (   SELECT mCore_Account.iMasterId, isnull(mCore_AccountTreeDetails.iParentId,0) iParentId, bGroup FROM mCore_Account 
	                    inner JOIN mCore_AccountTreeDetails WITH (ReadUnCommitted) on mCore_Account.iMasterId=ISNULL(mCore_AccountTreeDetails.iMasterId,0)
                        WHERE mCore_AccountTreeDetails.iTreeId = 0 and iStatus <> 5 {0}
                        UNION ALL  
                        SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                        FROM (SELECT mCore_Account.iMasterId, isnull(mCore_AccountTreeDetails.iParentId,0) iParentId, bGroup FROM mCore_Account 
	                    inner JOIN mCore_AccountTreeDetails WITH (ReadUnCommitted) on mCore_Account.iMasterId=ISNULL(mCore_AccountTreeDetails.iMasterId,0)
                        WHERE mCore_AccountTreeDetails.iTreeId = 0 and iStatus <> 5 and mCore_Account.iMasterId <> 0) R1 
                        JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                    )SELECT iMasterId  FROM RecursionCTE WHERE iMasterId > 0 Order By iMasterId", sGrp);

                    objCmd = objDB.GetSqlStringCommand(sChildAccounts);
                    objCmd.CommandTimeout = 0;

                    // Reads the id list into a comma-separated string that later goes into IN
                    // (...) clauses in both the current-year block and the final WHERE.
                    IDataReader dr = objDB.ExecuteReader(objCmd);
                    while (dr.Read())
                    {
                        sbIds.Append(dr[0].ToString());
                        sbIds.Append(",");
                    }
                    dr.Close();

                    // Removes the trailing comma, so "5,9," becomes "5,9". If the tree walk
                    // returned no rows, the length is zero, Substring(0, -1) throws, and the
                    // general catch returns null.
                    string sGrpWithChildAcc = sbIds.ToString().Substring(0, sbIds.Length - 1);

                    // Reads which tag type the year's preferences set as the FA tag. This decides
                    // which column or table the budget-tag filter uses on posted data.
                    sSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                                           Convert.ToInt32(PreferenceCategories.Tags), Convert.ToInt32(Tags.FATag));
                    int iFATagTypeId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql));
                    string sSql2 = "";
                    string sSql3 = "";
                    string ssql4="";
                    // There are three filter shapes. If iTagId is the FA tag, data rows are
                    // filtered on iFaTag. If it is the inventory tag, they are filtered on
                    // iInvTag. Otherwise tCore_Data_Tags_{year} is joined and its iTag{iTagId}
                    // column is matched. The filter is added only when iBudgetTagId is positive.
                    if (iFATagTypeId == iTagId)
                    {
                        if (iBudgetTagId > 0)
                        { sSql3 = string.Format(" where iFaTag=case {0} when -1 then 0 else {0} end  ", iBudgetTagId); }

                        // This fragment finishes the CurrentYear select list and opens its FROM
                        // clause, and the template appends "left join (Budget...)" right after it.
                        // An account matching a row as iCode takes mAmount1; when it matches as
                        // iBookNo it takes mAmount2. Example: -50 as iCode plus 20 as iBookNo sums
                        // to -30, reported as 30.
                        sSql2 = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       (Select * from tCore_Data_{0} {2}) tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", iYearId, iBudgetTagId, sSql3);

                        // Last year's fragment is built only when a previous year id can exist.
                        // The same sSql3 works here because the FA filter names only a column
                        // inside the subquery, not a year table.
                        if (iYearId > 0)
                        {
                            ssql4 = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       (Select * from tCore_Data_{0} {2}) tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", (iYearId - 1), iBudgetTagId, sSql3);
                        }
                    }
                    else
                    {
                        // The inventory tag type is read the same way as the FA tag, and the
                        // branch is taken only when it equals iTagId.
                        sSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                                                Convert.ToInt32(PreferenceCategories.Tags), Convert.ToInt32(Tags.IVTag));
                        // Compared directly against iTagId. Any tag that is neither the FA tag nor
                        // the inventory tag falls through to the tag-table join below.
                        if (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql)) == iTagId)
                        {
                            if (iBudgetTagId > 0)
                            { sSql3 = string.Format(" where iInvTag=case {0} when -1 then 0 else {0} end  ", iBudgetTagId); }

                            sSql2 = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       (Select * from tCore_Data_{0} {2}) tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", iYearId, iBudgetTagId, sSql3);

                            if (iYearId > 0)
                            {
                                ssql4 = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       (Select * from tCore_Data_{0} {2}) tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", (iYearId - 1), iBudgetTagId, sSql3);
                            }

                        }
                        else
                        {
                            if (iBudgetTagId > 0)
                            {
                                // For general tags the filter is a join on tCore_Data_Tags for the
                                // same year, matched by iBodyId. Unlike the FA and inventory
                                // cases, it is placed after the header join rather than inside a
                                // subquery.
                                sSql3 = string.Format(@" Inner Join tCore_Data_Tags_{0} on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId 
                                                                 and tCore_Data_Tags_{0}.iTag{2} = case {1} when -1 then 0 else {1} end ", iYearId, iBudgetTagId, iTagId);
                            }

                            sSql2 = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId {2}", iYearId, iBudgetTagId, sSql3);

                            if (iYearId > 0)
                            {
                                // Cleared and rebuilt because the current-year join text names
                                // tCore_Data_Tags_{iYearId}, and last year's block must join the
                                // table for iYearId - 1 instead.
                                sSql3 = "";
                                if (iBudgetTagId > 0)
                                {
                                    sSql3 = string.Format(@" Inner Join tCore_Data_Tags_{0} on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId 
                                                                    and tCore_Data_Tags_{0}.iTag{2} =case {1} when -1 then 0 else {1} end ", (iYearId - 1), iBudgetTagId, iTagId);
                                }

                                ssql4 = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId {2}", (iYearId - 1), iBudgetTagId, sSql3);
                            }
                           
                        }
                    }


                    List<BudgetPlanningDetails> lstBudgetPlanningDetails = new List<BudgetPlanningDetails>();

                    // BDetailsId, Value and iRevisionId are constants, and SplitType is always
                    // 'Yearly', so every returned row carries 0 and 'Yearly' in these fields
                    // whatever revision data exists. ThisYearBudgetQty is summed across the
                    // account's budget lines.
                    sbSql.Append(@" Select 0 As BDetailsId,vmCore_Account.iMasterId,IsNull(vmCore_Account.iParentId,0) iParentId,vmCore_Account.sName+'( '+vmCore_Account.sCode+' )' As Account,
                                                              0 As Value,Sum(IsNull(CurrentYear.ThisYearBudgetQty,0)) As ThisYearBudgetQty,
                                                              Isnull(CurrentYear.ThisYearActualQty,0) ThisYearActualQty,vmCore_Account.bGroup,iAccountTypeId,
                                                              0 As iRevisionId,'Yearly' As SplitType,");

                    // When there is no previous year id, the last-year columns are literal zeros
                    // and no LastYear join is appended, so the query never refers to a year-0
                    // table.
                    if (iYearId > 0)
                    {
                        sbSql.Append(@" Sum(Isnull(LastYear.ThisYearBudgetQty,0)) LastYearBudgetQty,Sum(Isnull(LastYear.ThisYearActualQty,0)) LastYearActualQty ,GetSequence.iLevel");
                    }
                    else
                    {
                        sbSql.Append(@" 0 As LastYearBudgetQty,0 As LastYearActualQty ,GetSequence.iLevel");
                    }

                    // The current-year block is limited to the collected accounts, to unsuspended
                    // headers, to authorised rows and to dates inside the computed year range.
                    // Budget rows come only from active revisions for this year, with a matching
                    // bReport flag and budget tag. An account with no postings keeps its row.
                    sbSql.Append(string.Format(@"  From  vmCore_Account left outer join (
                                                    Select mCore_Account.iMasterId AccountId,Isnull(ThisYearBudgetQty,0) ThisYearBudgetQty,
                                                           Isnull(BPDetailsId,0) BPDetailsId,Isnull(RevisionId,0)RevisionId,Isnull(TypeId,0) TypeId,Isnull(BudgetPlanId,0) BudgetPlanId,
                                                           {4}  left join
                                                    (
                                                    Select Isnull(tCore_BPTypeDetails.iAccountId,0) As  AccountId,Isnull(tCore_BPTypeDetails.mBudgetValue,0) As ThisYearBudgetQty,
                                                           tCore_BPTypeDetails.iBPDetailsId BPDetailsId,dbo.tCore_BPTypeDetails.iRevisionId RevisionId, dbo.tCore_BPTypeDetails.iType TypeId,
                                                           dbo.tCore_BudgetRevision.iBudgetPlanId BudgetPlanId,0 As ThisYearActualQty
                                                    from   tCore_BudgetRevision inner join 
                                                           tCore_BPTypeDetails on tCore_BPTypeDetails.iRevisionId =tCore_BudgetRevision.iRevisionId        
                                                    Where  dbo.tCore_BudgetRevision.bActive =1 and dbo.tCore_BudgetRevision.iYearId={0} and tCore_BudgetRevision.bReport={1} and 
                                                           tCore_BudgetRevision.iBudgetTagId=(case {3} when -1 then 0 else {3} end)      
                                                    ) Budget on mCore_Account.iMasterId= Budget.AccountId  
                                                    where mCore_Account.iMasterId >0 and mCore_Account.iMasterId in ({2})
                                                    and (tCore_Data_{0}.iHeaderId is null or (tCore_Header_{0}.bSuspended = 0 and tCore_Data_{0}.iAuthStatus = 1  and tCore_Header_{0}.iDate between {5} and {6}))
                                                    Group By mCore_Account.iMasterId,BPDetailsId,RevisionId,TypeId,BudgetPlanId,ThisYearBudgetQty
                                                           )CurrentYear on vmCore_Account.iMasterId =CurrentYear.AccountId join
                                                            dbo.fCore_GetAccountTreeSequence(0,0) GetSequence on vmCore_Account.iMasterId=GetSequence.iMasterId ", iYearId, iReportType, sGrpWithChildAcc, iBudgetTagId, sSql2, iStartingDate, iEndingDate));

                    // The LastYear block has the same shape as the current-year block but is built
                    // on iYearId - 1 tables. It has no account-list filter and no date range, only
                    // the suspended and authorisation checks. Its accounts are limited by the
                    // final WHERE clause instead.
                    if (iYearId > 0)
                    {
                        // Placeholders here are {0} for the previous year id, {1} for the report
                        // flag, {2} for the budget tag (where -1 maps to 0) and {3} for the
                        // last-year actual fragment built earlier.
                        sbSql.Append(string.Format(@" left outer join (Select mCore_Account.iMasterId AccountId,Isnull(ThisYearBudgetQty,0) ThisYearBudgetQty,
                                                           Isnull(BPDetailsId,0) BPDetailsId,Isnull(RevisionId,0)RevisionId,Isnull(TypeId,0) TypeId,Isnull(BudgetPlanId,0) BudgetPlanId,
                                                           {3}  left join
                                                    (
                                                    Select Isnull(tCore_BPTypeDetails.iAccountId,0) As  AccountId,Isnull(tCore_BPTypeDetails.mBudgetValue,0) As ThisYearBudgetQty,
                                                           tCore_BPTypeDetails.iBPDetailsId BPDetailsId,dbo.tCore_BPTypeDetails.iRevisionId RevisionId, dbo.tCore_BPTypeDetails.iType TypeId,
                                                           dbo.tCore_BudgetRevision.iBudgetPlanId BudgetPlanId,0 As ThisYearActualQty
                                                    from   tCore_BudgetRevision inner join 
                                                           tCore_BPTypeDetails on tCore_BPTypeDetails.iRevisionId =tCore_BudgetRevision.iRevisionId        
                                                    Where  dbo.tCore_BudgetRevision.bActive =1 and dbo.tCore_BudgetRevision.iYearId={0} and tCore_BudgetRevision.bReport={1} and 
                                                           tCore_BudgetRevision.iBudgetTagId= (case {2} when -1 then 0 else {2} end)      
                                                    ) Budget on mCore_Account.iMasterId= Budget.AccountId  
                                                    where mCore_Account.iMasterId >0
                                                    and (tCore_Data_{0}.iHeaderId is null or (tCore_Header_{0}.bSuspended = 0 and tCore_Data_{0}.iAuthStatus = 1)) --and tCore_Header_{0}.iDate between 132251905 and 132254751
                                                    Group By mCore_Account.iMasterId,BPDetailsId,RevisionId,TypeId,BudgetPlanId,ThisYearBudgetQty
                                                           )LastYear on vmCore_Account.iMasterId =LastYear.AccountId", (iYearId - 1), iReportType, iBudgetTagId, ssql4));
                    }

                    // Each account is grouped into one row. CurrentYear yields one row per account
                    // and budget line, and each of those rows carries the same actual total, so
                    // that actual is grouped rather than summed. Budget lines of 100 and 50 for
                    // one account give ThisYearBudgetQty 150. Ordering by iSeq keeps parents
                    // before their children, which the roll-up loop depends on.
                    sbSql.Append(string.Format(@" Where iTreeId=0 and vmCore_Account.iMasterId in  ({0})
                                                       Group by vmCore_Account.iMasterId,IsNull(vmCore_Account.iParentId,0), vmCore_Account.sName,vmCore_Account.sCode,
                                                                vmCore_Account.bGroup ,iAccountTypeId,CurrentYear.ThisYearActualQty, iSeq, GetSequence.iLevel
                                                       Order by  iSeq, vmCore_Account.bGroup ,GetSequence.iLevel desc ", sGrpWithChildAcc));

                    objCmd = objDB.GetSqlStringCommand(sbSql.ToString());
                    objCmd.CommandTimeout = 0;
                    // Each row is mapped by column name. The query wraps most numeric columns in
                    // IsNull, so the Convert calls receive values rather than DBNull for accounts
                    // with no budget or postings.
                    IDataReader dr1 = objDB.ExecuteReader(objCmd);

                    while (dr1.Read())
                    {
                        BudgetPlanningDetails objDet = new BudgetPlanningDetails();

                        objDet.BudgetPlanDetailsId = Convert.ToInt32(dr1["BDetailsId"]);
                        objDet.MasterId = Convert.ToInt32(dr1["iMasterId"]);
                        objDet.ParentId = Convert.ToInt32(dr1["iParentId"]);
                        objDet.IsGroup = Convert.ToBoolean(dr1["bGroup"]);
                        objDet.Account = Convert.ToString(dr1["Account"]);
                        objDet.AccountTypeId = Convert.ToInt32(dr1["iAccountTypeId"]);
                        objDet.Value = Convert.ToDecimal(dr1["Value"]);
                        objDet.LastYearBudgetValue = Convert.ToDecimal(dr1["LastYearBudgetQty"]);
                        objDet.LastYearActualValue = Convert.ToDecimal(dr1["LastYearActualQty"]);
                        objDet.ThisYearBudgetValue = Convert.ToDecimal(dr1["ThisYearBudgetQty"]);
                        objDet.ThisYearActualValue = Convert.ToDecimal(dr1["ThisYearActualQty"]);
                        objDet.RevisionId = Convert.ToInt32(dr1["iRevisionId"]);
                        objDet.SplitType = Convert.ToString(dr1["SplitType"]);
                        objDet.Level = Convert.ToInt32(dr1["iLevel"]);
                        lstBudgetPlanningDetails.Add(objDet);

                    }
                    dr1.Close();
                    // Grouping the Child Account Values to the Parent Account Node : Could not choose Grouping method in Query for the fight issue 22709. 
                    // Issue:ThisYearActualValue was not updating if we group the values from the query
                    decimal lsum = 0;
                    for (int i = lstBudgetPlanningDetails.Count - 1; i >= 0; i--)
                    {
                        // For each row, this sums ThisYearActualValue over its direct children
                        // only, and the rows are walked in reverse query order. Because a parent
                        // precedes its child groups in tree sequence, a deeper group already
                        // holds its children's total when its parent is summed. For example,
                        // children with 40 and 60 under parent 7 give parent 7 the value 100.
                        lsum = lstBudgetPlanningDetails.Where((p) => p.ParentId == lstBudgetPlanningDetails[i].MasterId).Sum((t) => t.ThisYearActualValue);
                        // A row keeps its own query value when its children sum to zero. This
                        // covers leaf accounts, which have no children, and groups whose children
                        // net to zero. Only a nonzero child total replaces the parent's actual
                        // value.
                        if (lsum != 0)
                        {
                            lstBudgetPlanningDetails[i].ThisYearActualValue = lsum;
                        }

                    }

                    // Only ThisYearActualValue is rolled up. Budget and last-year values stay
                    // exactly as the query returned them for each row.
                    return lstBudgetPlanningDetails;

                }
                catch (System.Data.SqlClient.SqlException Exp)
                {
                    // Any SQL or other failure, including an empty account list, ends here. The
                    // exception does not propagate; the caller gets null and has to check for it.
                    Exp.ToString();
                    return null;
                }
                catch (Exception Exp)
                {
                    Exp.ToString();
                    return null;
                }
                finally
                {
                    // Runs on both the return path and the error path, so the connection opened at
                    // the start is closed either way.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns the plan's revisions, ordered by iRevisionId, from one side of the current year.
        /// Only the first revision in that order gets its BPType detail lines loaded. A positive
        /// iBudgetTagId replaces the stored tag on every revision and is also passed on for the
        /// detail load. Any failure returns null.
        /// </summary>
        public BudgetPlan GetBudgetPlanDetails(int iBudgetPlanId, int[] iArrGroupId, int iAccountingDate, int iCompanyId, int iBudgetTagId = 0)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            using (DbConnection conn = objDB.CreateConnection())
            {
                conn.Open();
                DbCommand objCmd;
                string sSql = string.Empty;

                try
                {
                    string sSelect = string.Format(@"select iYearId from tCore_BudgetRevision where iBudgetPlanId={0}", iBudgetPlanId);

                    // Takes the year of the first revision row returned. If the plan has no
                    // revisions, ExecuteScalar yields null, which Convert.ToInt32 turns into 0.
                    int iYearId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSelect));

                    // Picks which revisions to list relative to the current year. With current
                    // year 5, a plan in year 7 lists revisions with iYearId >= 5, and a plan in
                    // year 3 lists revisions with iYearId <= 5.
                    if (FConvert.GetYearId(iCompanyId) <= iYearId)
                    {
                        sSql = string.Format(@"select iRevisionId,iBudgetPlanId,iRevision,bYear,bReport,iBudgetTagId,bActive,iYearId  
					                                              from   tCore_BudgetRevision where iBudgetPlanId = {0} and iYearId>={1} order by iRevisionId", iBudgetPlanId, FConvert.GetYearId(iCompanyId));
                    }
                    else
                    {
                        sSql = string.Format(@"select iRevisionId,iBudgetPlanId,iRevision,bYear,bReport,iBudgetTagId,bActive,iYearId  
					                                              from   tCore_BudgetRevision where iBudgetPlanId = {0} and iYearId<={1} order by iRevisionId", iBudgetPlanId, FConvert.GetYearId(iCompanyId));
                    }

                    objCmd = objDB.GetSqlStringCommand(sSql);

                    IDataReader dr = objDB.ExecuteReader(objCmd);
                    List<BudgetRevision> lstBudgetRevisionDetails = new List<BudgetRevision>();

                    while (dr.Read())
                    {
                        BudgetRevision objBR = new BudgetRevision();

                        objBR.RevisionId = Convert.ToInt32(dr["iRevisionId"]);
                        objBR.BudgetPlanId = Convert.ToInt32(dr["iBudgetPlanId"]);
                        objBR.Revision = Convert.ToInt32(dr["iRevision"]);
                        objBR.Year = Convert.ToBoolean(dr["bYear"]);
                        objBR.Report = Convert.ToBoolean(dr["bReport"]);
                        // A positive caller tag overrides the stored one. Zero or a negative value
                        // keeps each revision's own iBudgetTagId.
                        objBR.BudgetTagId = iBudgetTagId > 0 ? iBudgetTagId : Convert.ToInt32(dr["iBudgetTagId"]);
                        objBR.Active = Convert.ToBoolean(dr["bActive"]);
                        objBR.PlanYear = Convert.ToInt32(dr["iYearId"]);

                        lstBudgetRevisionDetails.Add(objBR);
                    }
                    dr.Close();
                    // Detail lines are loaded only when at least one revision exists. Later
                    // revisions are returned with BPType left unset.
                    if (lstBudgetRevisionDetails.Count > 0)
                    {
                        lstBudgetRevisionDetails[0].BPType = GetBudgetRevisionDetail(lstBudgetRevisionDetails[0].RevisionId, lstBudgetRevisionDetails[0].Report, iArrGroupId, iAccountingDate, lstBudgetRevisionDetails[0].BudgetTagId, iCompanyId, lstBudgetRevisionDetails[0].Year).ToArray();
                    }
                    dr.Close();
                    dr.Dispose();

                    BudgetPlan objBudgetPlan = new BudgetPlan();
                    // The plan carries the whole revision list even when it is empty, so the
                    // caller gets an empty array rather than null unless an exception occurred.
                    objBudgetPlan.BRevision = lstBudgetRevisionDetails.ToArray();
                    if (objCmd.Connection.State == System.Data.ConnectionState.Open)
                    {
                        objCmd.Connection.Close();
                    }
                    return objBudgetPlan;
                }
                catch (System.Data.SqlClient.SqlException Exp)
                {
                    Exp.ToString();
                    return null;
                }
                catch (Exception Exp)
                {
                    Exp.ToString();
                    return null;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// The result depends only on the first two elements of iArrGroupId, joined by a comma, so
        /// {3, 8} gives "3,8". The array must have at least two elements or indexing throws.
        /// </summary>
        private string GetBudgetReportId(bool bRType, int[] iArrGroupId)
        {
            String sGrpAccId = "";

            sGrpAccId = iArrGroupId[0].ToString() + "," + iArrGroupId[1].ToString();
            return sGrpAccId;
        }

        /// <summary>
        /// Sets objDB for the company, opens a connection and returns GetBudgetRevisionDetail's
        /// result for one revision. Any exception is caught without a type filter and turned into
        /// null, and the connection is closed in every case.
        /// </summary>
        public List<BudgetPlanningDetails> GetBudgetDetailByRevisionId(int iRevisionId, bool bReport, int[] iArrGroupId, int iAccountingDate, int iBudgetTagId, int iCompanyId, bool bYear)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            using (DbConnection conn = objDB.CreateConnection())
            {
                conn.Open();
                try
                {
                    return GetBudgetRevisionDetail(iRevisionId, bReport, iArrGroupId, iAccountingDate, iBudgetTagId, iCompanyId, bYear);
                }
                catch
                {
                    return null;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
