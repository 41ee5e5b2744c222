/*
 * Composes and reads budget SQL for the Budget class. One method builds, without running, a query
 * that returns a single Value: an approved, spent, committed, pre-committed or returned budget
 * amount, or all of them combined. A second method reads the approval trail of a budget or
 * revised-budget detail and folds its rows into display entries. A third counts budgeting
 * authorization definitions for document ids 0 and 1. GetBudgetDataset and GetBudgetAuthCount
 * share the m_objDB connection field: the first sets it only while it is null, the second replaces
 * it on each call. GetApprovalHistory uses its own local connection, and its output depends on the
 * query's row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using AprrovalStatus = Focus.RD.DataStructs.AprrovalStatus;


namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        /// <summary>
        /// Returns SQL text only; the caller runs it and reads the single column named Value. The
        /// Budget case filters budgets by the date itself, while each transaction-based case
        /// filters on the validity window of the budget found by the first query. Any DataSetType
        /// not handled by the switch returns an empty string.
        /// </summary>
        private string GetBudgetDataset(BudgetFilter objBudgetFilter, DataSetType iDataSetType, int iCompanyId)
        {
            // The connection is fetched for iCompanyId only when none is cached yet; an existing
            // m_objDB is reused as it is.
            if (m_objDB == null)
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);

            string strQuery = "";
            // A Date of zero or less counts as no date given, so today's date in integer form is
            // used.
            int iDate = objBudgetFilter.Date > 0 ? objBudgetFilter.Date : Date.DateToInt(DateTime.Today);
            int iValidFrom = 0;
            int iValidTo = 0;
            // The year id is appended to the transaction table names, so year id 3 makes the
            // queries read tCore_Data_3, tCore_Header_3 and so on.
            int iYearId = FConvert.GetYearId(iCompanyId);

            // Finds the validity window of an active budget that covers iDate and has confirmed
            // details. When several budgets match, ordering by iProductId descending picks the one
            // with the highest product id, so a product 0 budget is used only when no other
            // matches.
            String strSql = string.Format(@" Select  Top 1 a.iValidFrom,a.iValidTo   
                                                   From  mCore_Budget a with (readuncommitted) Join 
                                                   mCore_Budget_Revisions b with (readuncommitted) on b.iBudgetId =a.iBudgetId join 
                                                   mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId
                                                   where {0} between a.iValidFrom and a.iValidTo and bActive = 1  
                                                   Order By iProductId Desc", iDate);

            DbCommand Cmd = m_objDB.GetSqlStringCommand(strSql);
            IDataReader objDR = m_objDB.ExecuteReader(Cmd);
            // When no budget covers the date, both bounds stay 0, and the transaction queries
            // below then filter on dates between 0 and 0.
            if (objDR.Read())
            {
                iValidFrom = Convert.ToInt32(objDR["iValidFrom"]);
                iValidTo = Convert.ToInt32(objDR["iValidTo"]);
            }


            // Only the first row is read, and the reader is closed before the second query is
            // composed.
            objDR.Close();

            switch (iDataSetType)
            {
                // Sums confirmed values from only the newest revision of each budget
                // (Max(iRevisionId) per iBudgetId) for the filter's account and three tags. Rows
                // stored with product 0 are counted along with the given product, and IsNull turns
                // no match into 0.
                case DataSetType.Budget:
                    //Budget approved only
                    strQuery = string.Format(@" select IsNull(sum(fValue),0) Value from mCore_Budget a with (readuncommitted) Join 
                                                    (Select Max(iRevisionId) iRevisionId,iBudgetid From mCore_Budget_Revisions with (readuncommitted)
													group by iBudgetid) b on b.iBudgetId =a.iBudgetId join 
                                                    mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId
                                                Where {0} between a.iValidFrom and a.iValidTo and bActive = 1 and c.iAccountId = {1} and
                                                        c.iTag1 = {2} and c.iTag2 = {3} and c.iTag3 ={4} and iProductId in ({5},0)",
                                               iDate, objBudgetFilter.AccountId, objBudgetFilter.Tag1, objBudgetFilter.Tag2, objBudgetFilter.Tag3, objBudgetFilter.ProductId);
                    break;

                // Spent rows are made positive with abs, while return rows enter with their sign
                // flipped; rejected transactions are skipped. Example: spent dAmt -500 and -300
                // give 500 + 300, and a return of 200 adds -200, so Value is 600.
                case DataSetType.Spent:

                    strQuery = string.Format(@" Select IsNull(Sum(Value),0) Value from (Select abs(IsNull(dAmt,0)) Value 
                                                               from    tCore_SpentBudget_{0} b Join 
                                                                tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                                tCore_Header_{0} c On c.iHeaderId = a.iHeaderId 
                                                               Where  c.iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7}
                                                                --Group by a.iCode ,a.iBookNo,iDate, b.iProduct, a.iBodyId, a.iFaTag, a.iInvTag
                                                               Union All
                                                             Select -IsNull(dAmt,0) Value
                                                               from    tCore_ReturnBudget_{0} b Join 
                                                                tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                                tCore_Header_{0} c On c.iHeaderId = a.iHeaderId 
                                                               Where  c.iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7}   
                                                               -- Group by a.iCode ,a.iBookNo,iDate, b.iProduct, a.iBodyId, a.iFaTag, a.iInvTag
                                                    ) MainTable",
                                 iYearId, iValidFrom, iValidTo, objBudgetFilter.AccountId, objBudgetFilter.ProductId, objBudgetFilter.Tag1, objBudgetFilter.Tag2, objBudgetFilter.Tag3);
                    break;

                // The outstanding commitment is dAmt minus dAmtUsed, summed over matching rows,
                // and abs applies to the total rather than to each row. Example: rows (1000, 400)
                // and (-300, 0) give 600 - 300 = 300.
                case DataSetType.Committed:

                    strQuery = string.Format(@" Select abs(IsNull(Sum(dAmt-dAmtUsed),0)) Value 
                                                    from    tCore_CommittedBudget_{0} b Join 
                                                    tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                    tCore_Header_{0} c On c.iHeaderId = a.iHeaderId
                                                    where c.iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7}",
                                     iYearId, iValidFrom, iValidTo, objBudgetFilter.AccountId, objBudgetFilter.ProductId, objBudgetFilter.Tag1, objBudgetFilter.Tag2, objBudgetFilter.Tag3);
                    

                    break;


                // Same shape as the committed query, but it reads the pre-committed table.
                case DataSetType.PreCommitted:

                    strQuery = string.Format(@" Select abs(IsNull(Sum(dAmt-dAmtUsed),0)) Value
                                                    from    tCore_PreCommittedBudget_{0} b Join 
                                                    tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                    tCore_Header_{0} c On c.iHeaderId = a.iHeaderId
                                                    where iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7}",
                                    iYearId, iValidFrom, iValidTo, objBudgetFilter.AccountId, objBudgetFilter.ProductId, objBudgetFilter.Tag1, objBudgetFilter.Tag2, objBudgetFilter.Tag3);
                    break;

                // Unlike the spent case, returns here are summed with their stored sign and
                // without abs.
                case DataSetType.ReturnBudget:

                    strQuery = string.Format(@" Select IsNull(Sum(dAmt),0) Value
                                                   from    tCore_ReturnBudget_{0} b Join 
                                                    tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                    tCore_Header_{0} c On c.iHeaderId = a.iHeaderId 
                                                   Where  c.iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7}",
                                     iYearId, iValidFrom, iValidTo, objBudgetFilter.AccountId, objBudgetFilter.ProductId, objBudgetFilter.Tag1, objBudgetFilter.Tag2, objBudgetFilter.Tag3);
                    break;

                // Adds approved budget, pre-committed, committed, spent and returned amounts into
                // one total, each part summed with the sign it is stored with. The budget part
                // filters on iDate ({8}), which includes the today fallback.
                case DataSetType.BudgetAnaylysis:

                    // Each of the five parts yields one row. A part with no matching rows yields
                    // NULL or 0, and the outer IsNull(Sum) turns a result where all parts are
                    // empty into 0.
                    strQuery = string.Format(@"Select IsNull(Sum(Value),0) Value From (select sum(fValue) Value from mCore_Budget a with (readuncommitted) Join 
                                                    (Select Max(iRevisionId) iRevisionId,iBudgetid From mCore_Budget_Revisions with (readuncommitted)
													group by iBudgetid) b on b.iBudgetId =a.iBudgetId join 
                                                    mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId
                                                     Where {8} between a.iValidFrom and a.iValidTo and bActive = 1 and c.iAccountId = {3} and
                                                        c.iTag1 = {5} and c.iTag2 = {6} and c.iTag3 ={7} and iProductId in ({4},0)
                                                Union All
                                                Select IsNull(Sum(dAmt-dAmtUsed),0) Value
                                                    from    tCore_PreCommittedBudget_{0} b Join 
                                                    tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                    tCore_Header_{0} c On c.iHeaderId = a.iHeaderId
                                                    where iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7}
                                                Union All
                                                Select IsNull(Sum(dAmt-dAmtUsed),0) Value 
                                                    from    tCore_CommittedBudget_{0} b Join 
                                                    tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                    tCore_Header_{0} c On c.iHeaderId = a.iHeaderId
                                                    where c.iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7}
                                                Union All
                                                Select Sum(IsNull(dAmt,0)) Value 
                                                               from    tCore_SpentBudget_{0} b Join 
                                                                tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                                tCore_Header_{0} c On c.iHeaderId = a.iHeaderId 
                                                               Where  c.iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7}
                                                Union All
                                                Select IsNull(Sum(dAmt),0) Value
                                                   from    tCore_ReturnBudget_{0} b Join 
                                                    tCore_Data_{0} a On a.iTransactionId = b.iTransId Join 
                                                    tCore_Header_{0} c On c.iHeaderId = a.iHeaderId 
                                                   Where  c.iDate between {1} and {2} and IsNull(bRejected,0) = 0 and b.iAccountId ={3} and
	                                                                    b.iProduct in ({4},0) and b.iTag1 = {5} and b.iTag2 = {6} and b.iTag3 = {7})A",
                                               iYearId, iValidFrom, iValidTo, objBudgetFilter.AccountId, objBudgetFilter.ProductId, objBudgetFilter.Tag1, objBudgetFilter.Tag2, objBudgetFilter.Tag3, iDate);
                    break;
            }
            // When iDataSetType matches no case, this is still the empty string set at the start.
            return strQuery;
        }

        /// <summary>
        /// Builds the approval trail for a budget detail when bBudgetType is false, or for a
        /// revised-budget detail when it is true. The query returns the approver rows of every
        /// detail in the revision that shares the account, product and three tags of detail
        /// iDetailId, plus one submitter row; approver rows with iStatus 4 are left out. The values
        /// read from a row are written out as an entry only when the next row arrives or the loop
        /// ends.
        /// </summary>
        public RD.DataStructs.ApprovalHistoryDetail[] GetApprovalHistory(int iRevisionId, int iDetailId, int iCompanyId, bool bBudgetType)
        {
            // -2 marks that no row has been read yet; -1 is the level the query gives the
            // submitter row.
            int prevLevel = -2;
            int status = 0;
            string strSql = null;
            string remarks = string.Empty;
            string date = string.Empty;
            Date objDate = null;
            Database db = null;
            IDataReader objReader = null;
            List<string> lstUsers = null;
            List<RD.DataStructs.ApprovalHistoryDetail> lstAuthLevel = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);

            // The submitter row has AuthOrder 0, level -1, time 0, empty remarks and status 0.
            // Ordering by AuthOrder descending puts all approver rows first and the submitter row
            // last, with approver rows sorted by auth date ascending and then time descending, not
            // by level.
            if (bBudgetType == false)

                strSql = string.Format(@"
                select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                from (
	                SELECT distinct 1 [AuthOrder],iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName]
                    ,iAuthDate [iAuthDate], iAuthTime [iAuthTime], tCore_BudgetAuthUser.sReason [sRemarks], tCore_BudgetAuthUser.iStatus
                    FROM tCore_BudgetAuthUser WITH (READUNCOMMITTED) 
                    JOIN tCore_BudgetAuth WITH (READUNCOMMITTED) ON tCore_BudgetAuthUser.iAuthId = tCore_BudgetAuth.iAuthId
                    JOIN mCore_Budget_Details WITH (READUNCOMMITTED) ON mCore_Budget_Details.iRevisionId = tCore_BudgetAuth.iRevisonReviseId and mCore_Budget_Details.iBudgetDetailId = tCore_BudgetAuth.iDetailId
	                Join mCore_Budget_Revisions WITH (READUNCOMMITTED) ON mCore_Budget_Revisions.iRevisionId = mCore_Budget_Details.iRevisionId
                    join (select * from mCore_Budget_Details  WITH (READUNCOMMITTED) where mCore_Budget_Details.iBudgetDetailId = {0} ) A on --A.iRevisionId = mCore_Budget_Details.iRevisionId
                        mCore_Budget_Details.iAccountId = A.iAccountId and mCore_Budget_Details.iProductId = A.iProductId 
                        and mCore_Budget_Details.iTag1 = A.iTag1 
	                    and mCore_Budget_Details.iTag2 = A.iTag2 
	                    and mCore_Budget_Details.iTag3 = A.iTag3 
                    LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_BudgetAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                    LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_BudgetAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                    LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_BudgetAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                    WHERE mCore_Budget_Details.iRevisionId = {1} AND tCore_BudgetAuthUser.iStatus <> {2} 
                    --and mCore_Budget_Details.iBudgetDetailId = {0}
	                and mCore_Budget_Details.iAccountId = A.iAccountId and mCore_Budget_Details.iProductId = A.iProductId 
                    and mCore_Budget_Details.iTag1 = A.iTag1 
	                and mCore_Budget_Details.iTag2 = A.iTag2 
	                and mCore_Budget_Details.iTag3 = A.iTag3   
                    --GROUP BY bRole , sUserName,sLoginName, sRoleName ,iLevel,tCore_BudgetAuthUser.iStatus

                    UNION ALL

                    SELECT 0 [AuthOrder], -1, ISNULL(sUserName,sLoginName), mCore_Budget_Revisions.iCreatedDate,0 iCreatedTime,'',0
                    FROM mCore_Budget_Revisions WITH (READUNCOMMITTED) 
                    JOIN mSec_Users WITH (READUNCOMMITTED) ON mCore_Budget_Revisions.iCreatedBy = mSec_Users.iUserId 
                    WHERE mCore_Budget_Revisions.iRevisionId = {1}
                    --ORDER BY iLevel DESC, iStatus DESC
                ) A
                order by AuthOrder desc, iAuthDate , iAuthTime desc",iDetailId, iRevisionId, 4);
            
            else
                strSql = string.Format(@"
                select  iLevel ,[sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                from (
                    SELECT distinct 1 [AuthOrder], iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName]
                    ,iAuthDate [iAuthDate], iAuthTime [iAuthTime], tCore_BudgetAuthUser.sReason [sRemarks], tCore_BudgetAuthUser.iStatus
                    FROM tCore_BudgetAuthUser WITH (READUNCOMMITTED) 
                    JOIN tCore_BudgetAuth WITH (READUNCOMMITTED) ON tCore_BudgetAuthUser.iAuthId = tCore_BudgetAuth.iAuthId
                    JOIN mCore_ReviseBudget_Details WITH (READUNCOMMITTED) ON mCore_ReviseBudget_Details.iReviseId = tCore_BudgetAuth.iRevisonReviseId and mCore_ReviseBudget_Details.iReviseDetailId = tCore_BudgetAuth.iDetailId
                    Join mCore_ReviseBudget WITH (READUNCOMMITTED) ON mCore_ReviseBudget.iReviseId = mCore_ReviseBudget_Details.iReviseId
                    join (select * from mCore_ReviseBudget_Details WITH (READUNCOMMITTED) where mCore_ReviseBudget_Details.iReviseDetailId = {0}) A on --A.iReviseId = mCore_ReviseBudget_Details.iReviseId
                    mCore_ReviseBudget_Details.iAccountId = A.iAccountId 
                    and mCore_ReviseBudget_Details.iProductId = A.iProductId 
                    and mCore_ReviseBudget_Details.iTag1 = A.iTag1 
                    and mCore_ReviseBudget_Details.iTag2 = A.iTag2 
                    and mCore_ReviseBudget_Details.iTag3 = A.iTag3
                    LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_BudgetAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                    LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_BudgetAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                    LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_BudgetAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                    WHERE mCore_ReviseBudget_Details.iReviseId = {1} 
                    AND tCore_BudgetAuthUser.iStatus <> {2} --and mCore_ReviseBudget_Details.iReviseDetailId = {0}
                    and mCore_ReviseBudget_Details.iAccountId = A.iAccountId 
                    and mCore_ReviseBudget_Details.iProductId = A.iProductId 
                    and mCore_ReviseBudget_Details.iTag1 = A.iTag1 
                    and mCore_ReviseBudget_Details.iTag2 = A.iTag2 
                    and mCore_ReviseBudget_Details.iTag3 = A.iTag3 
                    --GROUP BY bRole , sUserName,sLoginName, sRoleName ,iLevel,tCore_BudgetAuthUser.iStatus

                    UNION ALL

                    SELECT 0 [AuthOrder],-1, ISNULL(sUserName,sLoginName), mCore_ReviseBudget.iCreatedDate,0 iCreatedTime,'',0
                    FROM mCore_ReviseBudget WITH (READUNCOMMITTED) 
                    JOIN mSec_Users WITH (READUNCOMMITTED) ON mCore_ReviseBudget.iCreatedBy = mSec_Users.iUserId 
                    WHERE mCore_ReviseBudget.iReviseId = {1}
                    --ORDER BY iLevel DESC, iStatus DESC
                ) A
                order by AuthOrder desc, iAuthDate , iAuthTime desc",iDetailId, iRevisionId, 4);


            // The reader gives the rows in the query's order, and that order becomes the order of
            // the returned array.
            objReader = db.ExecuteReader(CommandType.Text, strSql);
            lstAuthLevel = new List<RD.DataStructs.ApprovalHistoryDetail>();
            lstUsers = new List<string>();
            // Example: rows (level 1, A, status 1, dated), (level 2, B, status 0, no date) and the
            // submitter C. Row two writes Level 2, AuthPending, "Authorized by A" with A's date.
            // The submitter row writes Level 3, Unverified, "Pending with B" with no date. After
            // the loop, Level 0, Unverified, "Submitted by C" is written with the creation date.
            while (objReader.Read())
            {


                // From the second row on, the values held from the previous row are written out
                // first. Level is the previous iLevel plus one, so the submitter's -1 becomes 0
                // and is labelled "Submitted by".
                if (prevLevel > -2)
                {
                    // Status 1 maps to AuthPending with the text "Authorized by", 0 to Unverified
                    // with "Pending with", and 2 to Rejected with "Rejected by"; any other value
                    // gives Rejected with "Pending with". Date and remarks are blanked when status
                    // is 0.
                    lstAuthLevel.Add(new RD.DataStructs.ApprovalHistoryDetail()
                    {
                        Status = status == 1 ? AprrovalStatus.AuthPending : status == 0 ? AprrovalStatus.Unverified : AprrovalStatus.Rejected,
                        Date = status == 0 ? string.Empty : date,
                        Level = prevLevel + 1,
                        User = string.Format("{0} {1}", prevLevel != -1 ? (status == 2 ? "Rejected by" : status == 1 ? "Authorized by" : "Pending with") : "Submitted by", string.Join(",", lstUsers)),
                        Remarks = status == 0 ? string.Empty : remarks
                    });
                    // After this clear, each entry carries only the names, remarks and date
                    // gathered since the previous write.
                    lstUsers.Clear();
                    remarks = date = string.Empty;

                    // Status restarts from the current row's value, so a row with status 0 does
                    // not inherit the previous row's status.
                    status = Convert.ToByte(objReader["iStatus"]);
                }
                if (Convert.ToByte(objReader["iStatus"]) >= 0)
                {
                    // A zero status never replaces a non-zero one already held.
                    if (Convert.ToByte(objReader["iStatus"]) > 0)
                    {
                        status = Convert.ToByte(objReader["iStatus"]);
                    }

                    // Remarks are replaced only when the row has non-empty text.
                    if (!string.IsNullOrEmpty(Convert.ToString(objReader["sRemarks"])))
                    {
                        remarks = Convert.ToString(objReader["sRemarks"]);
                    }

                    // The date is formatted only for a positive auth date, as dd/MM/yyyy in the
                    // m_objCalType calendar followed by the time converted from iAuthTime.
                    if (Convert.ToInt32(objReader["iAuthDate"]) > 0)
                    {
                        objDate = new Date(m_objCalType);
                        objDate.Value = Convert.ToInt32(objReader["iAuthDate"]);
                        date = string.Format("{0} {1}", objDate.ToString("dd/MM/yyyy"),
                                                        FConvert.IntToStringTime(Convert.ToInt32(Convert.ToInt32(objReader["iAuthTime"]))));
                    }
                }

                // The submitter row carries its creation date in iAuthDate and 0 as its time,
                // formatted the same way.
                if (Convert.ToInt32(objReader["iLevel"]) == -1 && Convert.ToInt32(objReader["iAuthDate"]) > 0)
                {
                    objDate = new Date(m_objCalType);
                    objDate.Value = Convert.ToInt32(objReader["iAuthDate"]);
                    date = string.Format("{0} {1}", objDate.ToString("dd/MM/yyyy"),
                                                        FConvert.IntToStringTime(Convert.ToInt32(Convert.ToInt32(objReader["iAuthTime"]))));
                }

                // A name is added only once between writes; repeats are skipped.
                if (lstUsers.Where(p => p == Convert.ToString(objReader["sUserName"])).Count() == 0)
                {
                    lstUsers.Add(Convert.ToString(objReader["sUserName"]));
                }

                // Remembered so that the next row, or the final write, can label this row's entry.
                prevLevel = Convert.ToInt32(objReader["iLevel"]);
            }
            objReader.Close();
            // Writes the last held row and is skipped when no row came back, so an empty result
            // gives an empty array. Here the date is kept even at status 0, so a submitter row,
            // which the query sorts last, keeps its creation date.
            if (prevLevel > -2 && lstUsers.Count > 0)
            {
                lstAuthLevel.Add(new RD.DataStructs.ApprovalHistoryDetail()
                {
                    Status = status == 1 ? AprrovalStatus.AuthPending : status == 0 ? AprrovalStatus.Unverified : AprrovalStatus.Rejected,
                    Date = date,
                    Level = prevLevel + 1,
                    Remarks = status == 0 ? string.Empty : remarks,
                    User = string.Format("{0} {1}", prevLevel != -1 ? (status == 2 ? "Rejected by" : status == 1 ? "Authorized by" : "Pending with") : "Submitted by", string.Join(",", lstUsers))
                });
            }
            return lstAuthLevel.ToArray();
        }

        /// <summary>
        /// Returns how many budgeting authorization definitions not marked deleted exist for
        /// iDocumentId 0 and for iDocumentId 1, one count per row of the union. On success iErrorNo
        /// is 0 and strErrorMsg is left unchanged. On any exception strErrorMsg gets the message,
        /// iErrorNo is -1, and the counts read so far are returned, possibly none.
        /// </summary>
        public List<int> GetBudgetAuthCount(int iCompanyId, ref string strErrorMsg, ref int iErrorNo)
        {
            List<int> objCount = new List<int>();
            string strSql = string.Empty;
            try
            {
                // Replaces the shared m_objDB on each call, so a later GetBudgetDataset call
                // reuses this company's connection.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                strSql = string.Format(@"
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 0 and ISNULL(bMarkDeleted, 0) = 0
                    Union all
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 1 and ISNULL(bMarkDeleted, 0) = 0 ", (byte)RD.DataStructs.AuthorizationType.Budgeting);



                DbCommand objCmd = null;
                objCmd = m_objDB.GetSqlStringCommand(strSql);
                // A CommandTimeout of 0 lets the command wait with no time limit.
                objCmd.CommandTimeout = 0;
                IDataReader objReader = m_objDB.ExecuteReader(objCmd);
                while (objReader.Read())
                {
                    // Each row of the union adds one count, in the order the reader returns them.
                    objCount.Add(Convert.ToInt32(objReader["Count"]));
                }
                objReader.Close();
                iErrorNo = 0;
                return objCount;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                iErrorNo = -1;
                return objCount;
            }
        }
    }
}
