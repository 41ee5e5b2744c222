/*
 * Reads and updates confirmed budget detail rows, and lists budget plans and their attached file
 * names, all through the company database in m_objDB. Each public method opens that database from
 * the company id when it is still null. GetUpdateSpillOverDetails builds a filtered query whose
 * tag columns join to whichever master tables the budget preferences name.
 * SaveUpdateSpillOverDetails writes the spill-over flag for each given row, but first asks
 * IsTransactionExist whether pre-committed, committed or spent budget rows share the row's
 * account, product and tags, and skips such rows. The two plan and file lookups add an audit entry
 * before the query and update it afterwards.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.ServiceModel;
using System.Runtime.CompilerServices;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.TranSettings.DataStructs;
using Budgets = Focus.TranSettings.DataStructs.Budgets;
using Focus.CoreTransaction.DataStructs;

#endregion

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        /// <summary>
        /// Returns one UpdateSpillOverDetails per confirmed budget detail row that matches the
        /// filter fields of objUpdateSpillOverDetails. A filter field of zero or less is left out
        /// of the WHERE, except SplitType, which is always applied. If the main query fails, the
        /// message goes into strErrorMsg and null is returned, so callers must tell null (failure)
        /// apart from an empty list (no rows). The preference lookups run before the try, so their
        /// exceptions reach the caller instead.
        /// </summary>
        public List<UpdateSpillOverDetails> GetUpdateSpillOverDetails(UpdateSpillOverDetails objUpdateSpillOverDetails, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Each strTagN first holds the tag's master table name and is then overwritten with
            // its select-list fragment. Each strTagNJoin stays empty when that tag is not
            // configured, so the query gets no join for it.
            var strTag1 = string.Empty;
            var strTag2 = string.Empty;
            var strTag3 = string.Empty;
            var strTag1Join = string.Empty;
            var strTag2Join = string.Empty;
            var strTag3Join = string.Empty;

            // The database is opened once per instance and then reused by every method below.
            if (m_objDB == null)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            // The preference table is per year, so the company's year id picks the table suffix.
            // When no preference row exists, ExecuteScalar returns null, which Convert.ToInt32
            // turns into 0 and sends to the empty-name branch.
            var strSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.Tag1));
            var iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQL));
            if (iMasterTypeId > 0)
            {
                // The master table name is built from module and master name. For example, module
                // "Core" and master "Account" give "mCore_Account".
                strSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag1 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQL));
                // Because this is an inner join, detail rows whose iTag1 matches no master row
                // with iStatus other than 5 are dropped from the result.
                strTag1Join = string.Format(" join {0} Tag1 on Tag1.iMasterId = mCore_ConfirmedBudget_Details.iTag1 and Tag1.iStatus<>5 ", strTag1);
                strTag1 = " Tag1.sCode Tag1Name ";
            }
            else
            {
                // An unconfigured tag still yields a Tag1Name column, holding an empty string, so
                // the reader loop can read it either way.
                strTag1 = " '' Tag1Name ";
            }

            // Tag2 goes through the same steps as Tag1, joined on iTag2.
            strSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.Tag2));
            iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQL));
            if (iMasterTypeId > 0)
            {
                strSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag2 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQL));
                strTag2Join = string.Format(" join {0} Tag2 on Tag2.iMasterId = mCore_ConfirmedBudget_Details.iTag2 and Tag2.iStatus<>5 ", strTag2);
                strTag2 = " Tag2.sCode Tag2Name ";
            }
            else
            {
                strTag2 = " '' Tag2Name ";
            }

            // Tag3 goes through the same steps, joined on iTag3.
            strSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.Tag3));
            iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQL));
            if (iMasterTypeId > 0)
            {
                strSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag3 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQL));
                strTag3Join = string.Format(" join {0} Tag3 on Tag3.iMasterId = mCore_ConfirmedBudget_Details.iTag3 and Tag3.iStatus<>5 ", strTag3);
                strTag3 = " Tag3.sCode Tag3Name ";
            }
            else
            {
                strTag3 = " '' Tag3Name ";
            }

            var lstUpdateSpillOverDetails = new List<UpdateSpillOverDetails>();
            DbCommand objDbCommand = null;
            var strSQLCommand = string.Empty;
            var strTagsWhere = string.Empty;
            var strDateWhere = string.Empty;
            var strSplitWhere = string.Empty;
            var strPlanWhere = string.Empty;
            try
            {
                // SplitType comes first in the WHERE (placeholder {8}), so the other fragments,
                // which each start with AND, can follow it.
                strSplitWhere += string.Format("iSplitType = {0}", objUpdateSpillOverDetails.SplitType);

                // A PlanId of zero or less means every plan is included.
                if (objUpdateSpillOverDetails.PlanId > 0)
                    strPlanWhere += string.Format("AND tblBudget.iBudgetId = {0}",
                            objUpdateSpillOverDetails.PlanId);
                if (objUpdateSpillOverDetails.AccountId > 0)
                    strTagsWhere += string.Format("AND iAccountId = {0}",
                            objUpdateSpillOverDetails.AccountId);

                if (objUpdateSpillOverDetails.ProductId > 0)
                    strTagsWhere += string.Format("AND iProductId = {0}",
                            objUpdateSpillOverDetails.ProductId);

                if (objUpdateSpillOverDetails.Tag1 > 0)
                    strTagsWhere += string.Format("AND iTag1 = {0}",
                            objUpdateSpillOverDetails.Tag1);
                if (objUpdateSpillOverDetails.Tag2 > 0)
                    strTagsWhere += string.Format("AND iTag2 = {0}",
                            objUpdateSpillOverDetails.Tag2);
                if (objUpdateSpillOverDetails.Tag3 > 0)
                    strTagsWhere += string.Format("AND iTag3 = {0}",
                            objUpdateSpillOverDetails.Tag3);

                // FromDate and ToDate must equal iValidFrom and iValidTo exactly; they are not
                // used as a range.
                if (objUpdateSpillOverDetails.FromDate > 0)
                    strDateWhere += string.Format("AND tblBudget.iValidFrom = {0}",
                            objUpdateSpillOverDetails.FromDate);

                if (objUpdateSpillOverDetails.ToDate > 0)
                    strDateWhere += string.Format("AND tblBudget.iValidTo = {0}",
                            objUpdateSpillOverDetails.ToDate);

                // Placeholders {1} to {3} are the tag joins and {4} to {6} the tag name columns.
                // The WHERE order is split, date, plan, then the account, product and tag filters.
                // Account and product are also inner joins, so rows lacking either master are
                // dropped.
                strSQLCommand = string.Format(@"select iBudgetConfirmId, tblBudget.iBudgetId AS PlanId, tblBudget.sPlanName AS PlanName, iAccountId, tblAccount.sName AS Account, iProductId, tblProduct.sName AS Product, iTag1, {4}, {5}, {6}, iTag2, iTag3, fQuantity, fValue, iSplitType, iSpillOver from mCore_ConfirmedBudget_Details
                                            INNER JOIN mCore_budget_revisions AS tblrevisions ON tblrevisions.iRevisionId = mCore_ConfirmedBudget_Details.iRevisionId
                                            INNER JOIN mCore_Budget AS tblBudget ON tblBudget.iBudgetId = tblrevisions.iBudgetId 
                                            INNER JOIN mCore_Account AS tblAccount ON tblAccount.iMasterId = mCore_ConfirmedBudget_Details.iAccountId 
                                            INNER JOIN mCore_Product AS tblProduct ON tblProduct.iMasterId = mCore_ConfirmedBudget_Details.iProductId 
                                            {1}
                                            {2}
                                            {3}
                                            WHERE {8} {7} {9} {0}", strTagsWhere, strTag1Join, strTag2Join, strTag3Join,
                                            strTag1, strTag2, strTag3, strDateWhere, strSplitWhere, strPlanWhere);

                objDbCommand = m_objDB.GetSqlStringCommand(strSQLCommand);
                var reader = m_objDB.ExecuteReader(objDbCommand);
                while (reader.Read())
                {
                    var objBudgetDetailsCls = new UpdateSpillOverDetails();

                    // Every name read here must match an alias or column in the query above.
                    // Convert.ToInt32 throws on DBNull, and the catch turns that into a null
                    // return.
                    objBudgetDetailsCls.BudgetConfirmId = Convert.ToInt32(reader["iBudgetConfirmId"]);
                    objBudgetDetailsCls.PlanId = Convert.ToInt32(reader["PlanId"]);
                    objBudgetDetailsCls.PlanName = Convert.ToString(reader["PlanName"]);
                    objBudgetDetailsCls.AccountId = Convert.ToInt32(reader["iAccountId"]);
                    objBudgetDetailsCls.Account = reader["Account"].ToString();
                    objBudgetDetailsCls.ProductId = Convert.ToInt32(reader["iProductId"]);
                    objBudgetDetailsCls.Product = reader["Product"].ToString();
                    objBudgetDetailsCls.Tag1 = Convert.ToInt32(reader["iTag1"]);
                    objBudgetDetailsCls.Tag1Name = reader["Tag1Name"].ToString();
                    objBudgetDetailsCls.Tag2 = Convert.ToInt32(reader["iTag2"]);
                    objBudgetDetailsCls.Tag2Name = reader["Tag2Name"].ToString();
                    objBudgetDetailsCls.Tag3 = Convert.ToInt32(reader["iTag3"]);
                    objBudgetDetailsCls.Tag3Name = reader["Tag3Name"].ToString();
                    objBudgetDetailsCls.Value = Convert.ToDecimal(reader["fValue"]);
                    objBudgetDetailsCls.Quantity = Convert.ToDecimal(reader["fQuantity"]);
                    // Convert.ToByte throws OverflowException for values outside 0 to 255.
                    objBudgetDetailsCls.SplitType = Convert.ToByte(reader["iSplitType"]);
                    objBudgetDetailsCls.SpillOver = Convert.ToByte(reader["iSpillOver"]);

                    lstUpdateSpillOverDetails.Add(objBudgetDetailsCls);
                }

                reader.Close();

            }
            catch (Exception objException)
            {
                // iErrorNo is left unchanged on failure; only the message is reported.
                strErrorMsg = objException.Message;
                return null;
            }

            return lstUpdateSpillOverDetails;
        }

        /// <summary>
        /// Sets iSpillOver for each listed row, matched by BudgetConfirmId. arrRowIndexs supplies
        /// the row number for messages at the same position and must be at least as long as the
        /// list. Each row commits in its own transaction, so earlier rows stay saved when a later
        /// one fails. The result reflects only the last row that reached the UPDATE; skipped rows
        /// leave it unchanged, so a list of all-skipped rows returns false. strErrorMsg is not
        /// cleared first and gathers one message per row.
        /// </summary>
        public bool SaveUpdateSpillOverDetails(List<UpdateSpillOverDetails> lstUpdateSpillOverDetails, int[] arrRowIndexs, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            if (m_objDB == null)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            bool bReturn = false;

            DbCommand objDbCommand = null;
            DbTransaction objDbTransaction = null;
            DbConnection objDbConnection = null;
            string strSql = string.Empty;
            int iRowNo = 0;
            try
            {
                for (int i = 0; i < lstUpdateSpillOverDetails.Count; i++)
                {
                    iRowNo = arrRowIndexs[i];
                    
                    // IsTransactionExist returns 0 only when none of its three budget tables holds
                    // a matching row.
                    if (IsTransactionExist(lstUpdateSpillOverDetails[i], iCompanyId, ref strErrorMsg) == 0)
                    {
                        strSql = string.Format("UPDATE mCore_ConfirmedBudget_Details SET iSpillOver = {0} WHERE iBudgetConfirmId = {1}",
                                               lstUpdateSpillOverDetails[i].SpillOver,
                                               lstUpdateSpillOverDetails[i].BudgetConfirmId);

                        objDbCommand = m_objDB.GetSqlStringCommand(strSql);
                        // A CommandTimeout of 0 means the command waits without a time limit.
                        objDbCommand.CommandTimeout = 0;

                        // The previous row's connection is closed before a new one opens. The last
                        // connection is closed in the finally block.
                        if (objDbConnection != null)
                            objDbConnection.Close();
                        objDbConnection = m_objDB.CreateConnection();
                        objDbConnection.Open();
                        objDbTransaction = objDbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);

                        // ExecuteNonQuery returns the number of affected rows. Zero means no
                        // detail row had this BudgetConfirmId, so the transaction is rolled back
                        // and false is recorded.
                        if (m_objDB.ExecuteNonQuery(objDbCommand, objDbTransaction) <= 0)
                        {
                            objDbTransaction.Rollback();
                            bReturn = false;
                        }
                        else
                        {
                            // Messages are joined with a comma once strErrorMsg holds text. For
                            // example, rows 2 and 5 give "Spill Over Updated Successfully for Row
                            // No: 2. ,Spill Over Updated Successfully for Row No: 5. ".
                            if (strErrorMsg == "")
                                strErrorMsg = "Spill Over Updated Successfully for Row No: " + iRowNo + ". ";
                            else
                                strErrorMsg += ",Spill Over Updated Successfully for Row No: " + iRowNo + ". ";
                            
                            objDbTransaction.Commit();
                            bReturn = true;
                        }
                    }
                    else
                    {
                        // Rows with existing budget transactions are reported but not updated, and
                        // they leave bReturn as it was.
                        if (strErrorMsg == "")
                            strErrorMsg = "Spill Over not Updated for Row No: " + iRowNo + " because transaction exists for this row. ";
                        else
                            strErrorMsg += ",Spill Over not Updated for Row No: " + iRowNo + " because transaction exists for this row. ";

                    }
                }

            }
            catch (Exception objException)
            {
                if (objDbTransaction != null)
                    objDbTransaction.Rollback();
                // The exception message replaces all per-row messages gathered so far.
                strErrorMsg = objException.Message;
                bReturn = false;
            }
            finally
            {
                // Closes the connection opened for the last updated row, whether the loop finished
                // or failed.
                if (objDbConnection != null)
                {
                    objDbConnection.Close();
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Counts rows in the year's pre-committed, committed and spent budget tables that match
        /// the detail's account, product and tag ids. It checks the tables in that order and stops
        /// at the first nonzero count, returning that count or 0. Any id of zero or less is left
        /// out of the condition. There is no try block, so database errors surface in the caller's
        /// catch, and strErrorMsg is never written here.
        /// </summary>
        int IsTransactionExist(UpdateSpillOverDetails objUpdateSpillOverDetails, int iCompanyId, ref string strErrorMsg)
        {
            var iCount = 0;
            // The year id selects the per-year suffix of all three table names.
            var yearId = FConvert.GetYearId(iCompanyId);
            var strSQLCommand = string.Empty;
            var strTags = string.Empty;
            DbCommand objDbCommand = null;

            if (objUpdateSpillOverDetails.AccountId > 0)
                strTags += string.Format("iAccountId = {0}",
                    objUpdateSpillOverDetails.AccountId);
            if (objUpdateSpillOverDetails.ProductId > 0)
                strTags += string.Format("AND iProduct = {0}",
                    objUpdateSpillOverDetails.ProductId);
            if (objUpdateSpillOverDetails.Tag1 > 0)
                strTags += string.Format("AND iTag1 = {0}",
                    objUpdateSpillOverDetails.Tag1);
            if (objUpdateSpillOverDetails.Tag2 > 0)
                strTags += string.Format("AND iTag2 = {0}",
                    objUpdateSpillOverDetails.Tag2);
            if (objUpdateSpillOverDetails.Tag3 > 0)
                strTags += string.Format("AND iTag3 = {0}",
                    objUpdateSpillOverDetails.Tag3);

            // iCount starts at 0, so the pre-committed query always runs. Each later query runs
            // only while the count is still 0.
            if (iCount == 0)
            {
                // The readuncommitted hint reads without shared locks, so rows not yet committed
                // by other sessions are counted too.
                strSQLCommand = string.Format(@" Select Count(*) From tCore_PreCommittedBudget_{0} with (readuncommitted) 
                                                WHERE  {1}", yearId, strTags);

                objDbCommand = m_objDB.GetSqlStringCommand(strSQLCommand);
                objDbCommand.CommandTimeout = 0;

                iCount = Convert.ToInt32(m_objDB.ExecuteScalar(objDbCommand));
            }

            if (iCount == 0)
            {
                strSQLCommand = string.Format(@" Select Count(*) From tCore_CommittedBudget_{0} with (readuncommitted) 
                                                WHERE  {1}", yearId, strTags);

                objDbCommand = m_objDB.GetSqlStringCommand(strSQLCommand);
                objDbCommand.CommandTimeout = 0;

                iCount = Convert.ToInt32(m_objDB.ExecuteScalar(objDbCommand));
            }

            if (iCount == 0)
            {
                strSQLCommand = string.Format(@" Select Count(*) From tCore_SpentBudget_{0} with (readuncommitted) 
                                                WHERE  {1}", yearId, strTags);

                objDbCommand = m_objDB.GetSqlStringCommand(strSQLCommand);
                objDbCommand.CommandTimeout = 0;

                iCount = Convert.ToInt32(m_objDB.ExecuteScalar(objDbCommand));
            }

            return iCount;
        }

        /// <summary>
        /// Lists budget revisions (first half of the UNION) and revised budgets (second half) whose
        /// authorization user row has iStatus 0 for this user. An authorization row matches the
        /// user id when its bRole is 0, and the user's role id otherwise. A positive iReviseId
        /// narrows both halves to that detail. The call is wrapped in an audit entry, and null is
        /// returned on failure.
        /// </summary>
        public List<BudgetApproveDetails> GetBudgetPlanName(int iCompanyId, int iUserId, ref int iErrorNo, ref string strErrorMsg,int iReviseId)
        {
            var strAuthId = string.Empty;
            var strRevString = string.Empty;
            var iLogid = 0;

            // The first UpdateLog call receives iLogid 0 and returns the entry's id. The finally
            // block passes that id back so it updates the same entry.
            if (bAuditLog == true)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.Insert;
                objSecurityLog.ModuleId = MenuTypes.Budget;
                objSecurityLog.RecordId = iReviseId;
                objSecurityLog.ScreenId = 5;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                iLogid = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogid, m_objCalType);
            }
            if (m_objDB == null)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            var lstBudgetPlanDetails = new List<BudgetApproveDetails>();
            // For example, iReviseId 12 adds " and c.iDetailId=12" to the first half and "and
            // b.iReviseDetailId = 12" to the second.
            if(iReviseId>0)
            {
                strRevString = String.Concat(" and c.iDetailId=", iReviseId);
                strAuthId = String.Concat("and b.iReviseDetailId = ", iReviseId);
            }
            else
            {
                strAuthId = "";
                strRevString = "";
            }
            try
            {
                var intRoleId=0;
               // The role id is matched against authorization rows whose bRole is not 0.
               MasterCommon objMC=new Masters.BL.MasterCommon(iCompanyId);
                intRoleId = objMC.GetRoleId(iUserId);

                DbCommand objDbCommand = null;
                var strSQLCommand = string.Empty;

                // {0} is the user id, {1} the constant 3 returned as RevisionBudgetType for every
                // first-half row, {2} and {3} the revise filters, and {4} the role id. The first
                // half needs bBudgetTypeId 0; the second needs bBudgetTypeId 1 and a revise detail
                // with iStatus 0. DISTINCT works within each half only, since UNION ALL keeps rows
                // that appear in both.
                strSQLCommand = string.Format(@"Select distinct a.iBudgetId, sPlanName, sRevisionNo Version , a.iRevisionId, {1} RevisionBudgetType,iValidFrom,iValidTo,a.iDate,a.iCreatedBy,e.sLoginName
                                            from mCore_Budget_Revisions a Inner Join
                                            mCore_Budget b on a.iBudgetId = b.iBudgetId Inner Join
			                                tCore_BudgetAuth c on c.iRevisonReviseId = a.iRevisionId and c.bBudgetTypeId = 0 Inner Join
			                                tCore_BudgetAuthUser d on d.iAuthId = c.iAuthId Inner Join
                                            mSec_Users e on e.iUserId=a.iCreatedBy
                                            Where d.iStatus=0 and iRoleOrUserId= Case When bRole = 0 then {0} else {4} end {2}
                                            Union All
                                            Select distinct e.iBudgetId, sPlanName, a.iReviseNo Version , a.iReviseId, a.iType RevisionBudgetType,iValidFrom,iValidTo,d.iDate,a.iCreatedBy,h.sLoginName
                                            from mCore_ReviseBudget a Inner Join
			                                mCore_ReviseBudget_Details b on b.iReviseId = a.iReviseId Inner Join
			                                mCore_ConfirmedBudget_Details c on c.iBudgetConfirmId = b.iBudgetConfirmId Inner Join
			                                mCore_Budget_Revisions d on d.iRevisionId = c.iRevisionId Inner join
                                            mCore_Budget e on e.iBudgetId = d.iBudgetId Inner Join
			                                tCore_BudgetAuth f on f.iRevisonReviseId = a.iReviseId and f.bBudgetTypeId = 1 Inner Join
			                                tCore_BudgetAuthUser g on g.iAuthId = f.iAuthId Inner Join
                                            mSec_Users h on h.iUserId=a.iCreatedBy
                                            Where g.iStatus=0 and b.iStatus =0 and iRoleOrUserId= Case When bRole = 0 then {0} else {4} end {3}", 
                                            iUserId, 3, strRevString, strAuthId, intRoleId);

                objDbCommand = m_objDB.GetSqlStringCommand(strSQLCommand);

                var reader = m_objDB.ExecuteReader(objDbCommand);               

                while (reader.Read())
                {
                    var objBudgetDetailsCls = new BudgetApproveDetails();
                    objBudgetDetailsCls.BudgetId = Convert.ToInt32(reader["iBudgetId"]);
                    objBudgetDetailsCls.PlanName = Convert.ToString(reader["sPlanName"]);
                    objBudgetDetailsCls.Version = Convert.ToString(reader["Version"]);
                    objBudgetDetailsCls.RevisionId = Convert.ToInt32(reader["iRevisionId"]);
                    // This is an unboxing cast, not a conversion. It succeeds only when the
                    // column's runtime type is the enum's underlying type; otherwise
                    // InvalidCastException reaches the catch and null is returned.
                    objBudgetDetailsCls.BudgetType = (ReviseBudgetType)reader["RevisionBudgetType"];
                    objBudgetDetailsCls.ValidFrom = Convert.ToInt32(reader["iValidFrom"]);
                    objBudgetDetailsCls.ValidTo = Convert.ToInt32(reader["iValidTo"]);
                    // In both halves iDate comes from the mCore_Budget_Revisions row, not from the
                    // revise record.
                    objBudgetDetailsCls.iDate = Convert.ToInt32(reader["iDate"]);
                    objBudgetDetailsCls.UserId = Convert.ToInt32(reader["iCreatedBy"]);
                    objBudgetDetailsCls.UserName = Convert.ToString(reader["sLoginName"]);

                    lstBudgetPlanDetails.Add(objBudgetDetailsCls);
                }

                reader.Close();


            }
            catch (Exception objException)
            {
                // The audit entry is marked Error with Result -1. The finally block then writes it
                // without turning it into Success.
                strErrorMsg = objException.Message;
                if (bAuditLog == true)
                {
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.Result = -1;
                }
                    return null;
            }

            finally 
            {
                // This runs on every exit, including a successful read, and updates the entry
                // opened above.
                if (bAuditLog == true)
                {
                    // Only an entry not already marked Error becomes Success before the second
                    // UpdateLog call.
                    if (objSecurityLog.ActionType != AuditActionType.Error)
                    {
                        objSecurityLog.ActionType = AuditActionType.Success;
                    }
                    iLogid = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogid, m_objCalType);
                }
            }
            return lstBudgetPlanDetails;
           
        }

        /// <summary>
        /// Returns the FileName of each mCore_BudgetFileDetails row for the given revise id and
        /// budget type, with one BudgetFileDetails per row and only FileName filled. On failure it
        /// sets strErrorMsg and returns null. The audit pattern matches GetBudgetPlanName, with the
        /// budget type also logged in IntVal.
        /// </summary>
        public List<BudgetFileDetails> GetBudgetFileName(int iCompanyId, int iReviseId, int iBudgetTypeId, ref int iErrorNo, ref string strErrorMsg)
        { 
            var lstBudgetFileDetails = new List<BudgetFileDetails>();
            if (m_objDB == null)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            var iLogid = 0;

            if (bAuditLog == true)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.Insert;
                objSecurityLog.ModuleId = MenuTypes.Budget;
                objSecurityLog.RecordId = iReviseId;
                objSecurityLog.ScreenId = 5;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                objSecurityLog.IntVal = iBudgetTypeId;
                iLogid = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogid, m_objCalType);
            }
            try
            {
                DbCommand objDbCommand = null;
                var strSQLCommand = string.Empty;

                // Both values are formatted straight into the SQL text. The result set must
                // include a FileName column for the reader below.
                strSQLCommand = string.Format("select* from mCore_BudgetFileDetails where iReviseId={0} and iBudgetType={1}", iReviseId, iBudgetTypeId);

                objDbCommand = m_objDB.GetSqlStringCommand(strSQLCommand);

                var reader = m_objDB.ExecuteReader(objDbCommand);

                while (reader.Read())
                {
                    var objBudgetFileDetails = new BudgetFileDetails();
                    objBudgetFileDetails.FileName = Convert.ToString(reader["FileName"]);
                    lstBudgetFileDetails.Add(objBudgetFileDetails);
                }

                reader.Close();

            }
            catch (Exception objException)
            {
                strErrorMsg = objException.Message;
                if (bAuditLog == true)
                {
                    // The Error marking keeps the finally block from recording this view as a
                    // success.
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.Result = -1;
                }
                return null;
            }

            finally
            {
                if (bAuditLog == true)
                {
                    // A successful read reaches here with ActionType still Insert, so it is
                    // switched to Success before the entry is updated.
                    if (objSecurityLog.ActionType != AuditActionType.Error)
                    {
                        objSecurityLog.ActionType = AuditActionType.Success;
                    }
                    iLogid = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogid, m_objCalType);
                }
            }
            return lstBudgetFileDetails;
            
        }
    }
}
