/*
 * Reads budget approval history, revise-budget export rows and revise-budget view details from the
 * company database for display. GetAuthorizeHistory picks one of two SQL texts by bBudgetType,
 * each joining authorization steps with a creation row, and turns every row into a labelled
 * history line. GetReviseBudgetExportDetails first reads three tag preferences to build optional
 * master-table joins, then runs one query per revise id and maps each row by column name.
 * GetReviseBudgetViewDetails fills a header from three queries and then calls
 * GetAddEditBudgetBodyDetailsForAppend and GetBudgetFileNames for the grid and attachments. All
 * three share the class fields bAuditLog, objUtilities, objSecurityLog, iLogId, iActionSource and
 * m_objCalType, writing one log entry before the work and another in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.SqlClient;
using Converter = Focus.Common.DataStructs.FConvert;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.BL;
using Focus.Common;
using Focus.TranSettings.DataStructs;
using Budgets = Focus.TranSettings.DataStructs.Budgets;
using Focus.TranSettings.BL;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Focus.Transactions.BL;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.BL;
using Focus.CoreMasters.BL;
using Focus.DatabaseFactory;
using Focus.Printing;
using Converted = Focus.Common.DataStructs.FConvert;
namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The actual business logic implementation.
    /// </summary>
    public partial class Budget : IBudget
    {

        /// <summary>
        /// Looks up the authorisation history of the provided plan/ticket.
        /// </summary>
        /// <param name="iRevisionId">Integer attribute holding the revision (to be looked up).</param>
        /// <param name="iDetailId">Integer attribute holding the budget detail id (to be looked up).</param>
        /// <param name="iCompanyId">Integer attribute holding the company id (for which the operation is being performed).</param>
        /// <param name="bBudgetType">Boolean attribute indicating the type of budget. Use true for Plan and false for Ticket.</param>
        /// <returns>An array of approval history details of the plan/ticket (operation performed by authorising users/roles).</returns>
        public ApprovalHistoryDetail[] GetAuthorizeHistory(int iRevisionId, int iDetailId, int iCompanyId, bool bBudgetType)
        {
            // The date and time are filled in inside the try block and placed into the query as
            // {3} and {4}, where they stand in for the date of authorization rows whose iStatus is
            // 0.
            int iDate = 0;
            int iTime = 0;
            string sSQL = null;
            string sDate = string.Empty;
            Database m_objDB = null;
            IDataReader dr = null;
            RDConversion objConversion = null;
            ApprovalHistoryDetail objApprovalHistoryDetail = null;
            // Holds the rows in display order: the creation row goes to index 0, approval rows are
            // appended as read, and on failure a Level -2 entry is appended, so the returned array
            // is never null.
            List<ApprovalHistoryDetail> List = null;
            // Each UpdateLog call takes iIndex and returns a new value, which the next UpdateLog
            // call receives.
            int iIndex = 0;

            // objUtilities and objSecurityLog are class fields created here and used again in
            // finally, so the finally block depends on this block having run whenever bAuditLog is
            // set.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View; //Associate the action with the data structure.
                objSecurityLog.ActionType = AuditActionType.Attempt; //Just an attempt, not actual change in state.
                objSecurityLog.ModuleId = MenuTypes.CoreTransactions; // Denotes that the function is member of Core Transactions module.
                objSecurityLog.RecordId = iDetailId;
                objSecurityLog.ScreenId = 5; // 5 denotes that it's "Item Budget Home Screen".
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                objSecurityLog.IntVal = iRevisionId; // Print the revision id as is.
                iIndex = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iIndex, m_objCalType);
            }

            // The list is created before the try so that the catch block can append its error
            // entry to it.
            List = new List<ApprovalHistoryDetail>();

            try
            {
                // Pending rows (iStatus 0) have no real authorization date yet, so the query gives
                // them today's Gregorian date and the current time, which places them last when
                // rows are sorted by date and time.
                iDate = (int)new Date().GetToday(CalendarType.Gregorian);
                iTime = new Time(DateTime.Now).Value;

                // This local m_objDB hides the class field of the same name, so this method always
                // gets a Database for iCompanyId and leaves the field untouched.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);

                #region SQL Query
                // When bBudgetType is false, the query reads mCore_Budget_Details and
                // mCore_Budget_Revisions and treats iRevisionId as a revision id; when it is true,
                // the other branch reads the revise tables and treats the same argument as a
                // revise id.
                if (!bBudgetType)
                {
                    // Derived table A holds the detail row with id {0}. Authorization rows are
                    // taken for every detail in revision {1} that shares A's account, product and
                    // three tags, so the history covers all matching lines and not only that one
                    // id. bRole 0 shows the user name, falling back to the login name; bRole 1
                    // shows the role name. Rows whose status equals Cancel ({2}) are left out.
                    // UNION ALL adds the creator as a row with level -1, time 0, empty remarks and
                    // status -1, and the whole set is sorted by date and then time.
                    sSQL = string.Format(@"
                    select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                    from (
	                    SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                         case when tCore_BudgetAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
		                 case when tCore_BudgetAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                         tCore_BudgetAuthUser.sReason [sRemarks], tCore_BudgetAuthUser.iStatus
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

                        SELECT -1, ISNULL(sUserName,sLoginName), mCore_Budget_Revisions.iCreatedDate,0 iCreatedTime,'',-1
                        FROM mCore_Budget_Revisions WITH (READUNCOMMITTED) 
                        JOIN mSec_Users WITH (READUNCOMMITTED) ON mCore_Budget_Revisions.iCreatedBy = mSec_Users.iUserId 
                        WHERE mCore_Budget_Revisions.iRevisionId = {1}
                        --ORDER BY iLevel DESC, iStatus DESC
                    ) A
                    order by iAuthDate , iAuthTime", iDetailId, iRevisionId, (int)AprrovalStatus.Cancel, iDate, iTime);
                }

                else
                {
                    // Same shape as the other branch, but it joins the authorization rows to
                    // mCore_ReviseBudget_Details through iReviseId and iReviseDetailId, and takes
                    // the creation row from mCore_ReviseBudget.
                    sSQL = string.Format(@"
                    select  iLevel ,[sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                    from (
                        SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                            case when tCore_BudgetAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
		                    case when tCore_BudgetAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                            tCore_BudgetAuthUser.sReason [sRemarks], tCore_BudgetAuthUser.iStatus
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

                        SELECT -1, ISNULL(sUserName,sLoginName), mCore_ReviseBudget.iCreatedDate,0 iCreatedTime,'',-1
                        FROM mCore_ReviseBudget WITH (READUNCOMMITTED) 
                        JOIN mSec_Users WITH (READUNCOMMITTED) ON mCore_ReviseBudget.iCreatedBy = mSec_Users.iUserId 
                        WHERE mCore_ReviseBudget.iReviseId = {1}
                        --ORDER BY iLevel DESC, iStatus DESC
                    ) A
                    order by iAuthDate , iAuthTime ", iDetailId, iRevisionId, (int)AprrovalStatus.Cancel, iDate, iTime);
                }
                #endregion

                // The SQL is plain text built with string.Format, so the integer arguments are
                // part of the command text.
                dr = m_objDB.ExecuteReader(CommandType.Text, sSQL);
                // RDConversion is built with the class's calendar type and turns the database
                // integer date into the display format used in the labels below.
                objConversion = new RDConversion(m_objCalType);

                while (dr.Read())
                {
                    objApprovalHistoryDetail = new ApprovalHistoryDetail();
                    objApprovalHistoryDetail.Level = Convert.ToInt32(dr["iLevel"]);

                    // The date string is computed once per row, before the branch, because every
                    // label that carries a date uses it.
                    sDate = objConversion.SetDateFormat(StandardDataFormat.Database, Convert.ToInt32(dr["iAuthDate"]));
                    // Level -1 comes only from the creation row of the UNION. Inserting it at
                    // index 0 keeps it first whatever its sort position; for example, rows read as
                    // Level 0, creation, Level 1 end up as creation, Level 0, Level 1.
                    if (objApprovalHistoryDetail.Level == -1)
                    {
                        objApprovalHistoryDetail.User = string.Format("Created name : {0}",
                            Convert.ToString(dr["sUserName"]));
                        objApprovalHistoryDetail.Date = string.Format("Created date : {0}",
                        sDate);
                        List.Insert(0, objApprovalHistoryDetail);
                    }
                    else
                    {                        
                        // A row with Cancel status is shown as a modification entry: its Level is
                        // forced to -1, and it gets a "Modified by" label with date and time but
                        // no status or remarks.
                        if (Convert.ToInt32(dr["iStatus"]) == (int)AprrovalStatus.Cancel)
                        {
                            objApprovalHistoryDetail.Level = -1;
                            objApprovalHistoryDetail.User = string.Format("Modified by : {0}",
                            Convert.ToString(dr["sUserName"]));
                            objApprovalHistoryDetail.Date = string.Format("Modifed date : {0} {1}",
                            sDate, Time.IntToTime(Convert.ToInt32(dr["iAuthTime"])).ToShortTimeString());
                        }
                        else
                        {
                            // Levels are stored from 0 but shown from 1, so iLevel 0 with user
                            // "abc" becomes "Level 1 : abc".
                            objApprovalHistoryDetail.User = string.Format("Level {0} : {1}",
                            (objApprovalHistoryDetail.Level + 1), Convert.ToString(dr["sUserName"]));

                            // The raw iStatus is cast straight to AprrovalStatus, and the branches
                            // below use it to choose the date label.
                            objApprovalHistoryDetail.Status = (AprrovalStatus)Convert.ToInt32(dr["iStatus"]);
                            // Remarks is set only when the reason text is non-empty, so rows
                            // without a reason leave Remarks unassigned.
                            if (!string.IsNullOrEmpty(Convert.ToString(dr["sRemarks"])))
                            {
                                objApprovalHistoryDetail.Remarks = string.Format("Remarks : {0}", Convert.ToString(dr["sRemarks"]));
                            }
                            // A rejected row gets a "Rejected date" label, any other status except
                            // None gets an "Approval date" label, and a None row is left without a
                            // Date.
                            if (objApprovalHistoryDetail.Status == AprrovalStatus.Rejected)
                            {
                                objApprovalHistoryDetail.Date = string.Format("Rejected date : {0} {1}",
                                    sDate, Time.IntToTime(Convert.ToInt32(dr["iAuthTime"])).ToShortTimeString());
                            }
                            else if (objApprovalHistoryDetail.Status != AprrovalStatus.None)
                            {
                                objApprovalHistoryDetail.Date = string.Format("Approval date : {0} {1}",
                                    sDate, Time.IntToTime(Convert.ToInt32(dr["iAuthTime"])).ToShortTimeString());
                            }
                        }
                        // Approval and modification rows are appended in query order, which is
                        // ascending by date and then time.
                        List.Add(objApprovalHistoryDetail);
                    }
                }

                // The reader is closed here on success; the finally block closes it again only if
                // an exception left it open.
                dr.Close();
            }
            catch (Exception ex)
            {
                // On any failure an entry with Level -2 and the exception message in Remarks is
                // appended after whatever rows were already read, so callers receive the partial
                // history followed by this marker.
                objApprovalHistoryDetail = new ApprovalHistoryDetail();
                objApprovalHistoryDetail.Level = -2;
                objApprovalHistoryDetail.Remarks = ex.Message;
                List.Add(objApprovalHistoryDetail);
            }
            finally
            {
                // finally runs after both success and failure, so with logging on every call
                // writes this second entry with ActionType Error and Result -1.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.Result = -1;
                    iIndex = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iIndex, m_objCalType);
                }

                // Covers the case where an exception was thrown while the reader was still open.
                if (dr != null && !dr.IsClosed)
                    dr.Close();
                dr = null;
                m_objDB = null;
                objApprovalHistoryDetail = null;

            }
            // Only the list is returned; the locals cleared above have no effect on it.
            return List.ToArray();

        }

       
        /// <summary>
        /// Gets the revise budget details to be exported to excel sheet (for given revision)
        /// </summary>
        /// <param name="ReviseID">Revise ids whose details are exported.</param>
        /// <param name="iCompanyId">Integer attributes holding the company id (for which the operation is being performed).</param>
        /// <param name="objreviseType">Specifies the module whether it is Item or Account or Expense.</param>
        /// <param name="strError">Error string.</param>
        public List<ReviseBudgetHomeScreen> GetReviseBudgetExportDetails(int[] ReviseID, int iCompanyId, ReviseBudgetType objreviseType, ref string strError)
        {
            // Unlike GetAuthorizeHistory, this uses the class field, so a Database set by an
            // earlier call on this instance is reused and iCompanyId is read only when the field
            // is still null.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            string strSQL = string.Empty;
            // This first instance is replaced by a new object for each row read, so it never
            // reaches the list.
            ReviseBudgetHomeScreen objReviseBudget = new ReviseBudgetHomeScreen();
            List<ReviseBudgetHomeScreen> objReviseBudgetList = new List<ReviseBudgetHomeScreen>();
            int iIndex = 0;

            #region Audit Log
            // RecordId is 0 because one export can cover several revise ids.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.Export; //Associate the action with the data structure.
                objSecurityLog.ActionType = AuditActionType.Attempt; //Just an attempt, not actual change in state.
                objSecurityLog.ModuleId = MenuTypes.CoreTransactions; // Denotes that the function is member of Core Transactions module.
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = 9; // 9 denotes it's "Revise Budget Grid Screen"
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                iIndex = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iIndex, m_objCalType);
            }
            #endregion

            try
            {
                // Each tag has a select fragment and a join fragment; a join fragment stays empty
                // when its tag is not configured, so the query text simply has no join for it.
                string sTag1MasterType = string.Empty, sTag2MasterType = string.Empty, sTag3MasterType = string.Empty, sTag1Table = string.Empty, sTag2Table = string.Empty, sTag3Table = string.Empty;
                // The master type chosen for export tag 1 is stored in the year-specific
                // preference table cCore_PreferenceVal_<yearId>. When no row matches,
                // ExecuteScalar returns null, which Convert.ToInt32 turns into 0, and the tag is
                // treated as not configured.
                string sLookupQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Converter.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.ExportTag1));
                int iTag1MasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sLookupQuery));
                if (iTag1MasterTypeId > 0)
                {
                    // The master table name is built as 'm' + sModule + '_' + sMasterName; for
                    // example, sModule "X" and sMasterName "Y" give mX_Y. It is joined on
                    // cd.iTag1, and rows with iStatus 5 are excluded.
                    sLookupQuery = string.Format(@"select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag1MasterTypeId);
                    sTag1Table = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sLookupQuery));
                    sTag1Table = string.Format(@" join {0} Tag1 on Tag1.iMasterId = cd.iTag1 and Tag1.iStatus<>5 ", sTag1Table);
                    // The trailing comma lets the three tag fragments be put straight in front of
                    // the Rbd columns in the select list.
                    sTag1MasterType = @"Tag1.sName Tag1Name ,";
                }
                else
                    sTag1MasterType = @"'' Tag1Name,  ";

                // Same lookup as for tag 1, using the ExportTag2 preference; the result joins on
                // cd.iTag2 and fills Tag2Name.
                sLookupQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Converter.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.ExportTag2));
                int iTag2MasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sLookupQuery));
                if (iTag2MasterTypeId > 0)
                {
                    sLookupQuery = string.Format(@"select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag2MasterTypeId);
                    sTag2Table = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sLookupQuery));
                    sTag2Table = string.Format(@" join {0} Tag2 on Tag2.iMasterId =cd.iTag2 and Tag2.iStatus<>5 ", sTag2Table);
                    sTag2MasterType = @"Tag2.sName Tag2Name ,";
                }
                else
                    sTag2MasterType = @" '' Tag2Name,  ";

                // Same lookup again for ExportTag3, joining on cd.iTag3 and filling Tag3Name.
                sLookupQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Converter.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.ExportTag3));
                int iTag3MasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sLookupQuery));
                if (iTag3MasterTypeId > 0)
                {
                    sLookupQuery = string.Format(@"select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag3MasterTypeId);
                    sTag3Table = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sLookupQuery));
                    sTag3Table = string.Format(@" join {0} Tag3 on Tag3.iMasterId = cd.iTag3 and Tag3.iStatus<>5 ", sTag3Table);
                    sTag3MasterType = @"Tag3.sName Tag3Name,";
                }
                else
                    sTag3MasterType = @"'' Tag3Name, ";

                // One query runs for each revise id, and rows are appended in array order; an
                // empty array yields an empty list rather than null.
                for (int i = 0; i < ReviseID.Length; i++)
                {
                    // Item revisions (iType 0) start from mCore_Budget and keep only confirmed
                    // detail rows with bNew = 1, while the Account and ExpenseHead queries start
                    // from mCore_ReviseBudget and have no bNew filter.
                    if (objreviseType == ReviseBudgetType.Item)
                    {
                        strSQL = @"select b.sPlanName,rb.iReviseNo,a.sName as AccountName,p.sName as ProductName,"
                          + sTag1MasterType + sTag2MasterType
                          + sTag3MasterType + @" Rbd.fQuantity,Rbd.fValue from mCore_Budget b 
                          inner join mCore_Budget_Revisions bd on bd.iBudgetId=b.iBudgetId 
                          inner join mCore_ConfirmedBudget_Details cd on cd.iRevisionId=bd.iRevisionId and cd.bNew=1
                          inner join mCore_ReviseBudget_Details Rbd on Rbd.iBudgetConfirmId=cd.iBudgetConfirmId 
                          inner join mCore_ReviseBudget rb on rb.iReviseId=Rbd.iReviseId  
                          inner join mCore_Account a on a.iMasterId=cd.iAccountId 
                          inner join mCore_Product p on cd.iProductId=p.iMasterId
                          " + sTag1Table
                          + sTag2Table
                          + sTag3Table
                          + @" where Rb.iType=0  and Rbd.iStatus<>5 and rbd.iReviseId=" + ReviseID[i] + @" ";
                    }
                    else if (objreviseType == ReviseBudgetType.Account)
                    {
                        // Account revisions use iType 1. fValue and fQuantity come back in a
                        // different order than in the Item query, which is harmless because
                        // columns are read by name.
                        strSQL = @"select b.sPlanName,rb.iReviseNo,a.sName AccountName,p.sName ProductName,"
                          + sTag1MasterType + sTag2MasterType
                          + sTag3MasterType + @" Rbd.fValue,Rbd.fQuantity from mCore_ReviseBudget Rb 
                              inner join mCore_ReviseBudget_Details Rbd on Rbd.iReviseId=Rb.iReviseId 
                              inner join mCore_ConfirmedBudget_Details cd on cd.iBudgetConfirmId=rbd.iBudgetConfirmId
                              inner join mCore_Budget_Revisions Br on Br.iRevisionId=cd.iRevisionId
                              inner Join mCore_Budget B on B.iBudgetId=Br.iBudgetId
                              inner join mCore_Account a on a.iMasterId=cd.iAccountId 
                              inner join mCore_Product P on cd.iProductId=p.iMasterId
                          " + sTag1Table
                          + sTag2Table
                          + sTag3Table
                          + @" Where Rb.iType=1 and Rbd.iStatus<>5 and rbd.iReviseId=" + ReviseID[i] + @" ";
                    }
                    else if (objreviseType == ReviseBudgetType.ExpenseHead)
                    {
                        // Expense-head revisions use iType 2, with the same joins as the Account
                        // query.
                        strSQL = @"select b.sPlanName,rb.iReviseNo,a.sName AccountName,p.sName ProductName,"
                          + sTag1MasterType + sTag2MasterType
                          + sTag3MasterType + @" Rbd.fValue,Rbd.fQuantity from mCore_ReviseBudget Rb 
                              inner join mCore_ReviseBudget_Details Rbd on Rbd.iReviseId=Rb.iReviseId 
                              inner join mCore_ConfirmedBudget_Details cd on cd.iBudgetConfirmId=rbd.iBudgetConfirmId
                              inner join mCore_Budget_Revisions Br on Br.iRevisionId=cd.iRevisionId
                              inner Join mCore_Budget B on B.iBudgetId=Br.iBudgetId
                              inner join mCore_Account a on a.iMasterId=cd.iAccountId 
                              inner join mCore_Product P on cd.iProductId=p.iMasterId
                          " + sTag1Table
                          + sTag2Table
                          + sTag3Table
                          + @" Where Rb.iType=2  and Rbd.iStatus<>5 and rbd.iReviseId=" + ReviseID[i] + @" ";
                    }

                    // Both the revise id and the tag table names are part of the query text
                    // itself.
                    dbCommand = m_objDB.GetSqlStringCommand(strSQL);
                    IDataReader dr = m_objDB.ExecuteReader(dbCommand);
                    while (dr.Read())
                    {
                        // Each column is read by name, so the differing column order between the
                        // three query shapes does not matter.
                        objReviseBudget = new ReviseBudgetHomeScreen();
                        objReviseBudget.PlanName = Convert.ToString(dr["sPlanName"]);
                        objReviseBudget.Account = Convert.ToString(dr["AccountName"]);
                        objReviseBudget.Product = Convert.ToString(dr["ProductName"]);
                        objReviseBudget.Tag1Name = Convert.ToString(dr["Tag1Name"]);
                        objReviseBudget.Tag2Name = Convert.ToString(dr["Tag2Name"]);
                        objReviseBudget.Tag3Name = Convert.ToString(dr["Tag3Name"]);
                        // Convert.ToDecimal and Convert.ToInt32 throw on DBNull, which sends
                        // control to the catch block and discards the whole export.
                        objReviseBudget.Quantity = Convert.ToDecimal(dr["fQuantity"]);
                        objReviseBudget.Value = Convert.ToDecimal(dr["fValue"]);
                        objReviseBudget.RevisionNo = Convert.ToInt32(dr["iReviseNo"]);
                        objReviseBudgetList.Add(objReviseBudget);
                    }
                    // The reader is closed at the end of each pass; an exception thrown inside the
                    // loop skips this close.
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure puts the message in strError and returns null, throwing away rows
                // already gathered; the finally block still runs before the return completes.
                strError = ex.Message;
                return null;
            }
            finally
            {
                #region Audit Log
                // As in GetAuthorizeHistory, this entry is written after both success and failure
                // whenever logging is on.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.Result = -1;
                    iIndex = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iIndex, m_objCalType);
                }
                #endregion
            }

            // Reached only on success, with rows for all requested revise ids.
            return objReviseBudgetList;
        }

        /// <summary>
        /// Gets the budget revisision details for showing in edit budget screen.
        /// </summary>
        /// <param name="iCompanyId">Integer attributes holding the company id (for which the operation is being performed).</param>
        /// <param name="iBudgetId">Budget id for specified revision.</param>
        /// <param name="iReviseId">integer ReviseId for specified header details.</param> 
        /// <param name="iUserId">Integer attributes holding the user id (for which the operation is being performed).</param>
        /// <param name="objreviseType">Revise budget type.</param>       
        public ReviseBudget GetReviseBudgetViewDetails(int iCompanyId, int iBudgetId, int iReviseId, int iUserId, ReviseBudgetType objreviseType, ref string strError)
        {
            // Uses the class field the same way as the export method, so an already-set Database
            // is reused.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            // This object is returned unchanged when either id is not positive, leaving strError
            // untouched.
            ReviseBudget objReviseBudget = new ReviseBudget();

            DbCommand dbCommand = null;
            string strSQL = string.Empty;
            int iIndex = 0;

            #region Audit Log
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View; //Associate the action with the data structure.
                objSecurityLog.ActionType = AuditActionType.Attempt; //Just an attempt, not actual change in state.
                objSecurityLog.ModuleId = MenuTypes.CoreTransactions; // Denotes that the function is member of Core Transactions module.
                objSecurityLog.RecordId = iReviseId;
                objSecurityLog.ScreenId = 9; // 9 denotes it's "Revise Budget Grid Screen"
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                iIndex = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iIndex, m_objCalType);
            }
            #endregion

            try
            {
                // Both ids must be positive; otherwise no query runs and the caller gets an empty
                // ReviseBudget.
                if (iBudgetId > 0 && iReviseId > 0)
                {
                    // The header query returns one row per matching revise detail. Each row
                    // replaces objReviseBudget, so the fields come from the last row read, which
                    // is the smallest sRevisionNo under the descending order; with no rows, the
                    // default object is kept.
                    strSQL = string.Format(@"select iValidFrom,iValidTo,iDate,sRevisionNo,rbd.iReviseId from mCore_Budget b 
                               join mCore_Budget_Revisions br on br.iBudgetId=b.iBudgetId
                               join mCore_ConfirmedBudget_Details cbd on cbd.iRevisionId=br.iRevisionId
                               join mCore_ReviseBudget_Details rbd on rbd.iBudgetConfirmId=cbd.iBudgetConfirmId

                    where b.iBudgetId={0} and Rbd.iReviseId={1}
                    order by sRevisionNo desc", iBudgetId, iReviseId);

                    dbCommand = m_objDB.GetSqlStringCommand(strSQL);
                    IDataReader dr = m_objDB.ExecuteReader(dbCommand);
                    while (dr.Read())
                    {
                        objReviseBudget = new ReviseBudget();
                        objReviseBudget.Version = Convert.ToString(dr["sRevisionNo"]);
                        objReviseBudget.LastUpdateDate = Convert.ToInt32(dr["iDate"]);
                        objReviseBudget.ValidFrom = Convert.ToInt32(dr["iValidFrom"]);
                        objReviseBudget.ValidTo = Convert.ToInt32(dr["iValidTo"]);
                        objReviseBudget.RevisionId = Convert.ToInt32(dr["iReviseId"]);
                    }
                    dr.Close();

                    strSQL = "";
                    // Picks the login name from the authorization row with the highest iAuthId
                    // among detail rows whose iStatus is 1; if nothing matches, UserName stays
                    // unassigned.
                    strSQL = string.Format(@"select top 1  U.sLoginName from mCore_Budget b 
                               join mCore_Budget_Revisions br on br.iBudgetId=b.iBudgetId
                               join mCore_ConfirmedBudget_Details cbd on cbd.iRevisionId=br.iRevisionId
                               join mCore_ReviseBudget_Details rbd on rbd.iBudgetConfirmId=cbd.iBudgetConfirmId
                              join tCore_BudgetAuth Tba on tba.iRevisonReviseId = rbd.iReviseId  and tba.iDetailId=rbd.iReviseDetailId
                               join tCore_BudgetAuthUser tbu on tbu.iAuthId = tba.iAuthId
                               join msec_users U on u.iUserId = tbu.iRoleOrUserId
							  where b.iBudgetId={0} and Rbd.iReviseId={1} and Rbd.iStatus=1
                                  order by tbu.iAuthId Desc", iBudgetId, iReviseId);

                    dbCommand = m_objDB.GetSqlStringCommand(strSQL);
                    dr = m_objDB.ExecuteReader(dbCommand);
                    while (dr.Read())
                    {
                        objReviseBudget.UserName = Convert.ToString(dr["sLoginName"]);
                    }
                    dr.Close();

                    strSQL = "";
                    // Reads one iReviseNo for the revise id that belongs to this budget; there is
                    // no ORDER BY, so SQL Server may return any matching row.
                    strSQL = string.Format(@"select top 1 iReviseNo from mCore_ReviseBudget A with(readuncommitted)
                        join mCore_ReviseBudget_Details B with (readuncommitted)on A.iReviseId = B.iReviseId
                        join mCore_ConfirmedBudget_Details C with(readuncommitted) on C.iBudgetConfirmId = B.iBudgetConfirmId
                        join mCore_Budget_Revisions D with(readuncommitted) on D.iRevisionId = C.iRevisionId
                        where D.iBudgetId = {0} and B.iReviseId={1}
                    ", iBudgetId,iReviseId);                   

                    dbCommand = m_objDB.GetSqlStringCommand(strSQL);
                    // A DBNull result becomes 1. When no row matches, ExecuteScalar returns null,
                    // which Convert.ToInt32 turns into 0.
                    objReviseBudget.ReviseNo = Convert.ToInt32(m_objDB.ExecuteScalar(dbCommand)== DBNull.Value ? 1:m_objDB.ExecuteScalar(dbCommand));
                    dr.Close();

                    //Set the Grid
                    objReviseBudget.viewGridDetails= GetAddEditBudgetBodyDetailsForAppend(iCompanyId, objReviseBudget.RevisionId, 0, 0, objreviseType, ref strError, iUserId, 0,0,0);
                    // Like the grid call above, this uses the RevisionId filled from rbd.iReviseId
                    // by the header query, so both depend on that query having returned a row.
                    objReviseBudget.AttachedFiles = GetBudgetFileNames(objReviseBudget.RevisionId, objreviseType);
                }
            }
            catch (Exception ex)
            {
                // A failure in any query, or in the grid or file-name calls, sets strError and
                // returns null.
                strError = ex.Message;
                return null;
            }
            finally
            {
                #region Audit Log
                // Written after both success and failure whenever bAuditLog is set, using the
                // objSecurityLog created at the start of this method.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.Result = -1;
                    iIndex = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iIndex, m_objCalType);
                }
                #endregion
            }

            // Returns the filled object, or the empty one when the id check at the start of the
            // try block failed.
            return objReviseBudget;
        }
    }
}
