/*
 * Reads budget detail rows for approval and for a consolidated view from the company database,
 * building the SQL text at run time. Both methods open the shared m_objDB connection on first use.
 * Each then resolves up to three tag master tables from the budget preferences: a preference value
 * names a master type, and that type's module and master name give the table to join. When a tag
 * is unset, the query selects a constant 0 and an empty name instead, so the reader columns are
 * present either way. GetBudgetApproveDetails picks one of three queries by revise type and keeps
 * authorization rows pending for the user or the user's role. GetConsolidatedBudgetDetails unions
 * original budget details with revise details under optional filters, and both methods return null
 * with strErrorMsg set when anything throws.
 */
#region Library

using System;
using System.Collections.Generic;
using System.Data;
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Printing;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Budgets = Focus.TranSettings.DataStructs.Budgets;
using Focus.TranSettings.BL;
using System.Data.Common;

#endregion

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {

        #region GetBudgetApproveDetails
        /// <summary>
        /// Returns the detail lines of one revision or revise document (iReviseId) that have a
        /// pending authorization entry for this user or the user's role. iTypeId chooses the
        /// source: REVISE reads the revision tables, BUDGETSPLIT and every other value read the
        /// revise tables with a.iType equal to iTypeId. bFromMail only affects the REVISE query and
        /// the last query, where it removes the link between the authorization row and a single
        /// detail line.
        /// </summary>
        public List<BudgetApproveRevisionDetails> GetBudgetApproveDetails(Int32 iCompanyId, Int32 iUserId, ref int iErrorNo, ref string strErrorMsg, int iTypeId, int iReviseId, bool bFromMail=false)
        {

            // The connection is kept in the instance field, so later calls on the same object
            // reuse it instead of opening another.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }


            List<BudgetApproveRevisionDetails> lstBudgetApproveDetails = new List<BudgetApproveRevisionDetails>();
            DbCommand dCmd = null;
            String sQuery = string.Empty;

            // Holds the log id returned by the first UpdateLog call, so the call in the finally
            // block updates that same entry instead of writing a new one.
            Int32 iSLogId = 0;
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.GET_BUDGET_APPROVE_DETAILS;
                objSecurityLog.ActionType = AuditActionType.None;
                objSecurityLog.ModuleId = MenuTypes.BUDGET;
                objSecurityLog.RecordId = iReviseId;
                objSecurityLog.ScreenId = 5;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                objSecurityLog.IntVal = iTypeId;
                iSLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iSLogId, m_objCalType);
            }
            try
            {
                // The Tag1 and Tag2 fragments end with a comma and the Tag3 fragment does not,
                // because the templates place them back to back as {3} {4} {5} and supply the
                // comma after {5} themselves.
                string strSelect_Tag1 = string.Empty;
                string strSelect_Tag2 = string.Empty;
                string strSelect_Tag3 = string.Empty;

                #region Tag Master Details
                // The preference table name carries the year id of the company. If no row exists,
                // ExecuteScalar returns null, which Convert.ToInt32 turns into 0, so the tag is
                // treated as not configured.
                string strType = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                    FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.BUDGETS), Convert.ToInt32(Budgets.TAG1));
                Int32 iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strType));
                string sTag1MstTable = string.Empty;
                string sTag2MstTable = string.Empty;
                string sTag3MstTable = string.Empty;
                string sJoin1MstTable = string.Empty;
                string sJoin2MstTable = string.Empty;
                string sJoin3MstTable = string.Empty;

                if (iMasterTypeId > 0)
                {
                    // Builds the master table name from the master definition, for example module
                    // Core and master name Account give mCore_Account.
                    strType = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sTag1MstTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strType));
                    // This is an inner join, so a detail whose tag id has no matching master row,
                    // or only one with status 5, drops out of the result. The alias Tag1 must
                    // match the one used in strSelect_Tag1.
                    sJoin1MstTable = String.Format(" join {0} Tag1 on Tag1.iMasterId = b.iTag1 and Tag1.iStatus<>5 ", sTag1MstTable);
                    strSelect_Tag1 = " b.iTag1, Tag1.sName Tag1Name , ";
                }
                else
                {
                    // Constant columns keep iTag1 and Tag1Name in the result, so the reader
                    // mapping below works whether or not the tag is configured.
                    strSelect_Tag1 = " 0 iTag1, '' Tag1Name,  ";
                }

                // Same lookup as for Tag1, now for the Tag2 preference field, reusing
                // iMasterTypeId.
                strType = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.BUDGETS), Convert.ToInt32(Budgets.TAG2));
                iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strType));

                if (iMasterTypeId > 0)
                {
                    strType = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sTag2MstTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strType));
                    sJoin2MstTable = String.Format(" join {0} Tag2 on Tag2.iMasterId = b.iTag2 and Tag2.iStatus<>5 ", sTag2MstTable);
                    strSelect_Tag2 = " b.iTag2, Tag2.sName Tag2Name , ";
                }
                else
                {
                    strSelect_Tag2 = " 0 iTag2, '' Tag2Name,  ";
                }

                // Same lookup for Tag3. Its fragments follow the same rules, except that they
                // carry no trailing comma.
                strType = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                    FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.BUDGETS), Convert.ToInt32(Budgets.TAG3));
                iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strType));

                if (iMasterTypeId > 0)
                {
                    strType = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sTag3MstTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strType));
                    sJoin3MstTable = String.Format(" join {0} Tag3 on Tag3.iMasterId = b.iTag3 and Tag3.iStatus<>5 ", sTag3MstTable);
                    strSelect_Tag3 = " b.iTag3, Tag3.sName Tag3Name";
                }
                else
                {
                    // Like the configured branch, this has no trailing comma, because the template
                    // follows {5} with its own comma.
                    strSelect_Tag3 = "0 iTag3, '' Tag3Name ";
                }
                #endregion
                // When the call does not come from mail, these conditions tie each authorization
                // row to one detail line. REVISE uses strSortByMail and the last query uses
                // sAndOr. Without them, a detail matches through any authorization row of its
                // document, and DISTINCT folds the repeated identical rows.
                string sAndOr = string.Empty;
                string strSortByMail = string.Empty;
                if (!bFromMail)
                {
                    strSortByMail = " and b.iBudgetDetailId=e.iDetailId";
                    sAndOr = "  and c.iDetailId = b.iReviseDetailId";
                }
                // The WHERE clauses compare iRoleOrUserId with the user id when bRole is 0 and
                // with this role id otherwise. That way, an authorization assigned either to the
                // user directly or to the user's role qualifies.
                Int32 iRoleId = 0;
                MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
                iRoleId = objMasterCommon.GetRoleId(iUserId);


                // The revision tables have no confirm ids or remarks, so the query selects 0 and
                // an empty string for them and the constant REVISE value as RevisionBudgetType.
                // The reader mapping stays the same for all three queries. Placeholders: {0} user,
                // {1} revision id, {2} REVISE, {3}-{5} tag selects, {6}-{8} tag joins, {9} role,
                // {10} detail link. The argument order must follow them.
                if (iTypeId == (int)ReviseBudgetType.REVISE)
                {
                    sQuery = string.Format(@"Select distinct a.iRevisionId,b.iBudgetDetailId, b.iAccountId, c.sName Account , b.iProductId, d.sName Product, b.fValue , 
                                                    b.fQuantity, {2} RevisionBudgetType, iBudgetType, {3} {4} {5}, 0 iBudgetConfirmId, 0 iMainBudgetConfirmId, b.iSplitType, 
                                                    b.iCreatedBy, IsNull(b.iSpillOver,0) iSpillOver, '' sRemarks
                                            from mCore_Budget_Revisions a Inner Join
                                                mCore_Budget_Details b On b.iRevisionId = a.iRevisionId Inner Join
                                                mCore_Account c on c.iMasterId = b.iAccountId join
                                                mCore_Product d on d.iMasterId = b.iProductId join
						                        tCore_BudgetAuth e on e.iRevisonReviseId = a.iRevisionId and e.bBudgetTypeId = 0 {10} join
						                        tCore_BudgetAuthUser f on f.iAuthId = e.iAuthId
                                                {6} {7} {8}
                                            Where f.iStatus=0 and iRoleOrUserId= Case When bRole = 0 then {0} else {9} end and a.iRevisionId = {1} and b.iStatus <> 5
                                            
                                            ", iUserId, iReviseId, (int)ReviseBudgetType.REVISE, strSelect_Tag1, strSelect_Tag2, strSelect_Tag3,
                                            sJoin1MstTable, sJoin2MstTable, sJoin3MstTable, iRoleId, strSortByMail);
                }
                else if (iTypeId == (int)ReviseBudgetType.BUDGETSPLIT)
                {
                    // Reads revise lines of the given type. Split type and spill-over come from
                    // the confirmed budget line that b.iBudgetConfirmId points to, and the inner
                    // join drops revise lines without one. Only detail status 0 is kept here. In
                    // this template {9} is the type and {10} the role, which is the reverse of the
                    // REVISE query's order.
                    sQuery = string.Format(@"Select distinct a.iReviseId iRevisionId,b.iReviseDetailId iBudgetDetailId,b.iAccountId,e.sName Account, b.iProductId,f.sName Product,b.fValue,
                                                    b.fQuantity , a.iType RevisionBudgetType,iBudgetType, {3} {4} {5},b.iBudgetConfirmId, b.iMainBudgetConfirmId, g.iSplitType, a.iCreatedBy, 
                                                    IsNull(g.iSpillOver,0) iSpillOver, IsNull(b.sRemarks,'') sRemarks
                                            From mCore_ReviseBudget a INNER JOIN  
                                                 mCore_ReviseBudget_Details b ON a.iReviseId = b.iReviseId INNER JOIN  
                                                 tCore_BudgetAuth c ON c.iRevisonReviseId = b.iReviseId and bBudgetTypeId=1 INNER JOIN  
                                                 tCore_BudgetAuthUser d ON d.iAuthId = c.iAuthId Inner Join
                                                 mCore_Account e on e.iMasterId = b.iAccountId Inner Join
                                                 mCore_Product f on f.iMasterId = b.iProductId Inner Join
                                                 mCore_ConfirmedBudget_Details g on g.iBudgetConfirmId = b.iBudgetConfirmId --or g.iBudgetConfirmId = b.iMainBudgetConfirmId
                                                 {6} {7} {8}
                                            Where d.iStatus=0 and b.iStatus = 0 and iRoleOrUserId=Case When bRole = 0 then {0} else {10} end and a.iReviseId = {1} and a.iType = {9} and b.iStatus <> 5
                                            ", iUserId, iReviseId, (int)ReviseBudgetType.REVISE, strSelect_Tag1, strSelect_Tag2, strSelect_Tag3,
                                               sJoin1MstTable, sJoin2MstTable, sJoin3MstTable, iTypeId, iRoleId);
                }
                else
                {
                    // Same shape as the split query, but it keeps any detail status except 5, and
                    // it inserts sAndOr as {11} into the authorization join when the call is not
                    // from mail.
                    sQuery = string.Format(@"Select distinct a.iReviseId iRevisionId,b.iReviseDetailId iBudgetDetailId,b.iAccountId,e.sName Account, b.iProductId,f.sName Product,b.fValue,
                                                    b.fQuantity , a.iType RevisionBudgetType,iBudgetType, {3} {4} {5},b.iBudgetConfirmId, b.iMainBudgetConfirmId, g.iSplitType, a.iCreatedBy, 
                                                    IsNull(g.iSpillOver,0) iSpillOver, IsNull(b.sRemarks,'') sRemarks
                                            From mCore_ReviseBudget a INNER JOIN  
                                                 mCore_ReviseBudget_Details b ON a.iReviseId = b.iReviseId INNER JOIN  
                                                 tCore_BudgetAuth c ON c.iRevisonReviseId = b.iReviseId and bBudgetTypeId=1 {11}  INNER JOIN  
                                                 tCore_BudgetAuthUser d ON d.iAuthId = c.iAuthId Inner Join
                                                 mCore_Account e on e.iMasterId = b.iAccountId Inner Join
                                                 mCore_Product f on f.iMasterId = b.iProductId Inner Join
                                                 mCore_ConfirmedBudget_Details g on g.iBudgetConfirmId = b.iBudgetConfirmId
                                                 {6} {7} {8}
                                            Where d.iStatus=0 and b.iStatus <>5 and iRoleOrUserId=Case When bRole = 0 then {0} else {10} end and a.iReviseId = {1} and a.iType = {9} and b.iStatus <> 5
                                            ", iUserId, iReviseId, (int)ReviseBudgetType.REVISE, strSelect_Tag1, strSelect_Tag2, strSelect_Tag3,
                                                sJoin1MstTable, sJoin2MstTable, sJoin3MstTable, iTypeId, iRoleId, sAndOr);
                }

                // The query text is executed as built. All filter values have already been
                // formatted into it as numbers or fixed fragments.
                dCmd = m_objDB.GetSqlStringCommand(sQuery);
                IDataReader dr = m_objDB.ExecuteReader(dCmd);
                while (dr.Read())
                {
                    // One DTO per row. Aliases from every query must match these column names, so
                    // a renamed alias in any template breaks this mapping for that type.
                    BudgetApproveRevisionDetails objBudgetApproveRevisionDetails = new BudgetApproveRevisionDetails();
                    objBudgetApproveRevisionDetails.RevisionId = Convert.ToInt32(dr["iRevisionId"]);
                    objBudgetApproveRevisionDetails.BudgetDetailId = Convert.ToInt32(dr["iBudgetDetailId"]);
                    objBudgetApproveRevisionDetails.AccountId = Convert.ToInt32(dr["iAccountId"]);
                    objBudgetApproveRevisionDetails.Account = dr["Account"].ToString();
                    objBudgetApproveRevisionDetails.ProductId = Convert.ToInt32(dr["iProductId"]);
                    objBudgetApproveRevisionDetails.Product = dr["Product"].ToString();
                    objBudgetApproveRevisionDetails.Tag1 = Convert.ToInt32(dr["iTag1"]);
                    objBudgetApproveRevisionDetails.Tag1Name = dr["Tag1Name"].ToString();
                    objBudgetApproveRevisionDetails.Tag2 = Convert.ToInt32(dr["iTag2"]);
                    objBudgetApproveRevisionDetails.Tag2Name = dr["Tag2Name"].ToString();
                    objBudgetApproveRevisionDetails.Tag3 = Convert.ToInt32(dr["iTag3"]);
                    objBudgetApproveRevisionDetails.Tag3Name = dr["Tag3Name"].ToString();
                    objBudgetApproveRevisionDetails.Value = Convert.ToDecimal(dr["fValue"]);
                    objBudgetApproveRevisionDetails.Quantity = Convert.ToDecimal(dr["fQuantity"]);
                    // Convert.ToByte throws OverflowException for values above 255. Budget type,
                    // split type and spill-over are read this way, and any such exception reaches
                    // the catch block.
                    objBudgetApproveRevisionDetails.BudgetType = Convert.ToByte(dr["iBudgetType"]);
                    objBudgetApproveRevisionDetails.MainBudgetConfirmId = Convert.ToInt32(dr["iMainBudgetConfirmId"]);
                    // For REVISE rows this is the constant selected in the query. For the other
                    // queries it is the stored a.iType of the revise document.
                    objBudgetApproveRevisionDetails.ReviseBudgetType = (ReviseBudgetType)Convert.ToInt32(dr["RevisionBudgetType"]);
                    objBudgetApproveRevisionDetails.BudgetConfirmId = Convert.ToInt32(dr["iBudgetConfirmId"]);
                    objBudgetApproveRevisionDetails.BudgetSplitType = Convert.ToByte(dr["iSplitType"]);
                    objBudgetApproveRevisionDetails.CreatedBy = Convert.ToInt32(dr["iCreatedBy"]);
                    // The query wraps spill-over in IsNull, so a missing value arrives as 0 rather
                    // than DBNull, which Convert.ToByte could not convert.
                    objBudgetApproveRevisionDetails.SpillOver = Convert.ToByte(dr["iSpillOver"]);
                    objBudgetApproveRevisionDetails.Remarks = Convert.ToString(dr["sRemarks"]);
                    lstBudgetApproveDetails.Add(objBudgetApproveRevisionDetails);
                }
                dr.Close();

            }
            catch (Exception exc)
            {
                // Any failure, whether in the tag lookups, the role lookup or reading rows,
                // discards the partly built list and returns null. Callers must check for null and
                // read strErrorMsg.
                strErrorMsg = exc.Message;
                return null;
            }
            finally
            {
                // The finally block runs after both the normal return and the return null in the
                // catch block. It updates the log entry created at the start with the FetchRecord
                // action type.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.FetchRecord;
                    objSecurityLog.Result = -1;
                    iSLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iSLogId, m_objCalType);
                }
            }
            return lstBudgetApproveDetails;
        }
        #endregion

        #region GetConsolidateBudgetDetails
        /// <summary>
        /// Uses the passed ConsolidatedBudget only as a filter: product, account, the three tags,
        /// validity bounds and a status choice. Returns original budget lines and revise lines in
        /// one list, each mapped to a new ConsolidatedBudget. Unlike the approve method, it writes
        /// no audit log.
        /// </summary>
        public List<ConsolidatedBudget> GetConsolidatedBudgetDetails(ConsolidatedBudget ConsolidatedBudget, Int32 iCompanyId, Int32 iUserId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Opens the shared connection on first use, as in GetBudgetApproveDetails.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }


            List<ConsolidatedBudget> lstConsolidatedBudget = new List<ConsolidatedBudget>();
            DbCommand dCmd = null;
            String sQuery = string.Empty;
            try
            {
                // Repeats the tag resolution of GetBudgetApproveDetails, so the select fragments
                // produce the same iTagN and TagNName columns. A change to one copy must be
                // mirrored in the other to keep both mappings working.
                string strSelect_Tag1 = string.Empty;
                string strSelect_Tag2 = string.Empty;
                string strSelect_Tag3 = string.Empty;

                #region Tag Master Details
                string strType = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                    FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.BUDGETS), Convert.ToInt32(Budgets.TAG1));
                Int32 iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strType));
                string sTag1MstTable = string.Empty;
                string sTag2MstTable = string.Empty;
                string sTag3MstTable = string.Empty;
                string sJoin1MstTable = string.Empty;
                string sJoin2MstTable = string.Empty;
                string sJoin3MstTable = string.Empty;

                if (iMasterTypeId > 0)
                {
                    strType = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sTag1MstTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strType));
                    sJoin1MstTable = String.Format(" join {0} Tag1 on Tag1.iMasterId = b.iTag1 and Tag1.iStatus<>5 ", sTag1MstTable);
                    strSelect_Tag1 = " b.iTag1, Tag1.sName Tag1Name , ";
                }
                else
                {
                    strSelect_Tag1 = " 0 iTag1, '' Tag1Name,  ";
                }

                strType = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.BUDGETS), Convert.ToInt32(Budgets.TAG2));
                iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strType));

                if (iMasterTypeId > 0)
                {
                    strType = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sTag2MstTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strType));
                    sJoin2MstTable = String.Format(" join {0} Tag2 on Tag2.iMasterId = b.iTag2 and Tag2.iStatus<>5 ", sTag2MstTable);
                    strSelect_Tag2 = " b.iTag2, Tag2.sName Tag2Name , ";
                }
                else
                {
                    strSelect_Tag2 = " 0 iTag2, '' Tag2Name,  ";
                }

                strType = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                    FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.BUDGETS), Convert.ToInt32(Budgets.TAG3));
                iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strType));

                if (iMasterTypeId > 0)
                {
                    strType = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sTag3MstTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strType));
                    sJoin3MstTable = String.Format(" join {0} Tag3 on Tag3.iMasterId = b.iTag3 and Tag3.iStatus<>5 ", sTag3MstTable);
                    strSelect_Tag3 = " b.iTag3, Tag3.sName Tag3Name";
                }
                else
                {
                    strSelect_Tag3 = "0 iTag3, '' Tag3Name ";
                }
                #endregion
                // Each filter fragment starts with "and" so it can follow the status condition in
                // the WHERE clause. A zero or negative id leaves the filter out, for example
                // ProductId 42 gives "and b.iProductId=42" and ProductId 0 gives nothing.
                string sProduct = string.Empty;
                string sAccount = string.Empty;
                string sTag1 = string.Empty;
                string sTag2 = string.Empty;
                string sTag3 = string.Empty;
                string sStatus = string.Empty;
                string sStatus1 = string.Empty;
                string sPeriod = "";
                string sPeriod1 = "";
                // Validity bounds are integer-encoded dates compared for exact equality. A budget
                // matches only when its stored bound equals the given value, not when it falls
                // inside the range.
                Int64 iFromDateYear = ConsolidatedBudget.FromDate;
                Int64 iToDateYear= ConsolidatedBudget.ToDate;
                if (ConsolidatedBudget.ProductId > 0)
                {
                    sProduct = "and b.iProductId=" + ConsolidatedBudget.ProductId;

                }
                else
                {
                    sProduct = "";
                }
                if (ConsolidatedBudget.AccountId > 0)
                {
                    sAccount = "and b.iAccountId =" + ConsolidatedBudget.AccountId;
                }
                else
                {
                    sAccount = "";
                }
                if (ConsolidatedBudget.Tag1 > 0)
                {
                    sTag1 = "and b.iTag1 =" + ConsolidatedBudget.Tag1;
                }
                else
                {
                    sTag1 = "";
                }
                if (ConsolidatedBudget.Tag2 > 0)
                {
                    sTag2 = "and b.iTag2 =" + ConsolidatedBudget.Tag2;
                }
                else
                {
                    sTag2 = "";
                }
                if (ConsolidatedBudget.Tag3 > 0)
                {
                    sTag3 = "and b.iTag3 =" + ConsolidatedBudget.Tag3;
                }
                else
                {
                    sTag3 = "";
                }
                // sPeriod filters g, the budget of an original revision line. sPeriod1 filters i,
                // the budget reached from a revise line through its confirmed line and that line's
                // revision. A bound of 0 means that side is not filtered.
                if (ConsolidatedBudget.FromDate > 0 && ConsolidatedBudget.ToDate > 0)
                {
                    sPeriod = String.Format("and  (g.iValidFrom = {0} AND  g.iValidTo = {1}) ", iFromDateYear, iToDateYear);
                    sPeriod1 = String.Format("and ( i.iValidFrom = {0} AND i.iValidTo = {1}) ", iFromDateYear, iToDateYear);
                }
                else if (ConsolidatedBudget.FromDate > 0 && ConsolidatedBudget.ToDate == 0)
                {
                    // String.Format ignores arguments that the format string does not reference,
                    // so only FromDate ends up in these fragments.
                    sPeriod = String.Format("and  (g.iValidFrom = {0}) ", iFromDateYear, iToDateYear);
                    sPeriod1 = String.Format("and (i.iValidFrom = {0}) ", iFromDateYear, Date.DateToInt(new Date().GetToday(CalendarType.GREGORIAN)));
                }
                else if (ConsolidatedBudget.FromDate == 0 && ConsolidatedBudget.ToDate > 0)
                {
                    sPeriod = String.Format("and  (g.iValidTo = {1}) ", iFromDateYear, iToDateYear);
                    sPeriod1 = String.Format("and (i.iValidTo = {1}) ", iFromDateYear, iToDateYear);
                }
                else
                {
                    sPeriod = "";
                    sPeriod1 = "";
                }

                // Status 0 keeps detail status 0 or 2, 1 keeps only 0, and any other value keeps
                // only 2. The same condition is applied to each half of the union.
                if (ConsolidatedBudget.Status == 0)
                {
                    sStatus = "b.iStatus in(0,2)";
                    sStatus1 = "b.iStatus in(0,2)";
                }
                else if (ConsolidatedBudget.Status == 1)
                {
                    sStatus = "b.iStatus in(0)";
                    sStatus1 = "b.iStatus in(0)";
                }
                else
                {
                    sStatus = "b.iStatus in(2)";
                    sStatus1 = "b.iStatus in(2)";
                }

                // Both halves must select the same number and order of columns. The revise half
                // supplies 0, 0 for the validity columns, which it does not have. The union takes
                // its column names from the first SELECT, so ORDER BY iReviseDetailId sorts the
                // whole result by the original detail id or the revise detail id. UNION ALL keeps
                // rows repeated across the halves, while DISTINCT removes repeats within each
                // half. {13}/{14} are the status conditions, {15}/{16} the period fragments and
                // {6} an empty string.
                sQuery = String.Format(@"Select distinct b.iAccountId, c.sName Account , b.iProductId, d.sName Product, 
                                           {7}{8}{9}, b.fQuantity,b.fValue ,b.iStatus,g.iValidFrom,g.iValidTo,iBudgetDetailId iReviseDetailId
                                            from mCore_Budget_Revisions a Inner Join
                                            mCore_Budget_Details b On b.iRevisionId = a.iRevisionId Inner Join								
                                            mCore_Account c on c.iMasterId = b.iAccountId Inner join
                                            mCore_Product d on d.iMasterId = b.iProductId Inner join
                                            tCore_BudgetAuth e on e.iRevisonReviseId = a.iRevisionId and e.bBudgetTypeId = 0 and b.iBudgetDetailId=e.iDetailId Inner join
                                            tCore_BudgetAuthUser f on f.iAuthId = e.iAuthId Inner Join
                                            mCore_Budget g on a.iBudgetId = g.iBudgetId
                                            {10}{11}{12}                                            
                                            Where  {13} {1} {2} {3} {4} {5} {6}{15}
                                            UNION All
                       Select distinct b.iAccountId,e.sName Account, b.iProductId,f.sName Product,{7} {8} {9},
                                            b.fQuantity ,b.fValue,b.iStatus,0,0,b.iReviseDetailId
                                            From mCore_ReviseBudget a INNER JOIN  
                                            mCore_ReviseBudget_Details b ON a.iReviseId = b.iReviseId INNER JOIN  
                                            tCore_BudgetAuth c ON c.iRevisonReviseId = b.iReviseId and bBudgetTypeId=1 INNER JOIN  
                                            tCore_BudgetAuthUser d ON d.iAuthId = c.iAuthId Inner Join
                                            mCore_Account e on e.iMasterId = b.iAccountId Inner Join
                                            mCore_Product f on f.iMasterId = b.iProductId Inner Join   
                                            mCore_ConfirmedBudget_Details g on g.iBudgetConfirmId = b.iBudgetConfirmId Inner Join
											mCore_Budget_Revisions h on h.iRevisionId = g.iRevisionId Inner join   
											mCore_Budget i on i.iBudgetId = h.iBudgetId 
                                             {10} {11} {12}                                           
                                             Where  {14} {1} {2} {3} {4} {5} {6} {16}  order by iReviseDetailId asc
                                                ",
                                                iUserId, sProduct, sAccount, sTag1, sTag2, sTag3, "", strSelect_Tag1, strSelect_Tag2, strSelect_Tag3,
                                                sJoin1MstTable, sJoin2MstTable, sJoin3MstTable, sStatus, sStatus1, sPeriod, sPeriod1);
                // Executes the unioned query. Inner joins to the authorization tables keep only
                // lines that have at least one authorization row.
                dCmd = m_objDB.GetSqlStringCommand(sQuery);
                IDataReader dr = m_objDB.ExecuteReader(dCmd);
                while (dr.Read())
                {
                    // Reads only the columns the DTO carries. The validity bounds and detail id
                    // selected by the query are not copied.
                    ConsolidatedBudget objConsolidatedApproveRevisionDetails = new ConsolidatedBudget();
                    objConsolidatedApproveRevisionDetails.AccountId = Convert.ToInt32(dr["iAccountId"]);
                    objConsolidatedApproveRevisionDetails.Account = dr["Account"].ToString();
                    objConsolidatedApproveRevisionDetails.ProductId = Convert.ToInt32(dr["iProductId"]);
                    objConsolidatedApproveRevisionDetails.Product = dr["Product"].ToString();
                    objConsolidatedApproveRevisionDetails.Tag1 = Convert.ToInt32(dr["iTag1"]);
                    objConsolidatedApproveRevisionDetails.Tag1Name = dr["Tag1Name"].ToString();
                    objConsolidatedApproveRevisionDetails.Tag2 = Convert.ToInt32(dr["iTag2"]);
                    objConsolidatedApproveRevisionDetails.Tag2Name = dr["Tag2Name"].ToString();
                    objConsolidatedApproveRevisionDetails.Tag3 = Convert.ToInt32(dr["iTag3"]);
                    objConsolidatedApproveRevisionDetails.Tag3Name = dr["Tag3Name"].ToString();
                    objConsolidatedApproveRevisionDetails.Value = Convert.ToDecimal(dr["fValue"]);
                    objConsolidatedApproveRevisionDetails.Quantity = Convert.ToDecimal(dr["fQuantity"]);
                    // Status here is the stored detail status of the row, not the filter choice
                    // passed in. Like the other byte fields, it throws OverflowException above
                    // 255.
                    objConsolidatedApproveRevisionDetails.Status = Convert.ToByte(dr["iStatus"]);
                    lstConsolidatedBudget.Add(objConsolidatedApproveRevisionDetails);
                }
                dr.Close();
            }
            catch (Exception exc)
            {
                // Same contract as the approve method: any exception returns null and puts its
                // message in strErrorMsg.
                strErrorMsg = exc.Message;
                return null;
            }
            return lstConsolidatedBudget;

        }
        #endregion
    }
}
