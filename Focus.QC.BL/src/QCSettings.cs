/*
 * Runs a quality-control or production document through its configured approval workflow and tells
 * the chosen approvers. CheckNextLevel loads the authorization setup for the document's screen and
 * reads the document's stored auth status and user. It then sets the document status directly when
 * the setup has no levels. Otherwise it tests each level's date range, time window and filter
 * conditions. A matching level writes its status, inserts an auth record plus one approver row per
 * selected user or role, and sends alerts, SMS and mail built from header groups of document,
 * company and user data. When no level matches, the shared counter m_iLevel is raised and the
 * method calls itself.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Resources;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.TranSettings.BL;
using Focus.Common.DataStructs;
using Focus.QC.DataStructs;
using Focus.Masters.BL;
using System.Collections.Generic;
using Focus.Masters.DataStructs;
namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        /// <summary>
        /// Returns the AuthorizationDetailId of the last level that matched, or 0. It also rewrites
        /// objQualityControlAuth.Status and the shared flags bLevelAvailable and bChkAuth as it
        /// goes.
        /// </summary>
        private int CheckNextLevel(int iCompanyId, QualityControlAuth objQualityControlAuth, ref DbTransaction Trans, ref int iErrorNo, ref string strError, string strTemplateMessage, int iTypeId)
        {
            // menuTypes is kept on the instance so that InserQualityControlAuthUsers, called
            // further down, can pick the QC or the production approver table.
            if (objQualityControlAuth.ProductionScreenType == ProductionScreen.None)
            {
                menuTypes = MenuTypes.QualityControl;
            }
            else
            {
                menuTypes = MenuTypes.Production;
            }
            int iAuthNodeId = 0;
            try
            {
                // bLevelAvailable is reset on every call, including the recursive ones, so the
                // check after the level loop only sees matches found in this call.
                bLevelAvailable = false;
                bool bLevelEvaluated = false;
                // The database wrapper is created once, on first use, and reused by every helper
                // in this class that queries through m_objDB.
                if (m_objDB == null) m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                AuthorizationMasterTrans objAuthorizationMasterTrans = new AuthorizationMasterTrans();
                int iMasterType = 0;
                Authorization objAuthorization = new Authorization();
                // The current level counter is handed to the authorization lookup, so a recursive
                // call after m_iLevel is raised asks for the setup of the next level.
                objAuthorization.m_iLevel = m_iLevel;
                int iAuthStatus = 0;
                int iAuthUserId = -1;
                IDataReader dr;
                string sQuery = string.Empty;
                // QC screens are looked up under master type 7 with QCScreenType as the sub-type;
                // production screens use master type 8 with ProductionScreenType.
                if (objQualityControlAuth.ProductionScreenType == ProductionScreen.None)
                {
                    iMasterType = 7;
                    objAuthorizationMasterTrans = objAuthorization.GetAuthorization(iMasterType, (int)objQualityControlAuth.QCScreenType, objQualityControlAuth.DocumentId, 0, iCompanyId, ref iErrorNo, ref strError);
                }
                else
                {
                    iMasterType = 8;
                    objAuthorizationMasterTrans = objAuthorization.GetAuthorization(iMasterType, (int)objQualityControlAuth.ProductionScreenType, objQualityControlAuth.DocumentId, 0, iCompanyId, ref iErrorNo, ref strError);
                }
                if (objQualityControlAuth.ProductionScreenType == ProductionScreen.None)
                {
                    if (objQualityControlAuth.QCScreenType == QCScreen.TestDefinition)
                    {
                        // Each branch reads the document's header row for its screen and returns
                        // the stored auth status and user id, with NULLs turned into 0.
                        sQuery = string.Format(@" Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From mQC_TestDefinitionHeader with (readuncommitted) " +
                            "where iTestDefHeaderId = {1} ; ;", iCompanyId, objQualityControlAuth.DocumentId);
                    }
                    if (objQualityControlAuth.QCScreenType == QCScreen.Requisition)
                    {
                        sQuery = string.Format(@" Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From tQC_RequisitionHeader{0} with (readuncommitted) " +
                            "where iReqHeaderId = {1} ;", FConvert.GetSuffix(iCompanyId), objQualityControlAuth.DocumentId);
                    }
                    if (objQualityControlAuth.QCScreenType == QCScreen.Testing)
                    {
                        sQuery = string.Format("Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From tQC_TestingHeader{0} with (readuncommitted) " +
                            "where iTestHeaderId = {1} ;", FConvert.GetSuffix(iCompanyId), objQualityControlAuth.DocumentId);
                    }
                    if (objQualityControlAuth.QCScreenType == QCScreen.TotalTesting)
                    {
                        sQuery = string.Format(@"Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From tQC_TotalTestHeader{0} with (readuncommitted) " +
                            @"where iTotalTestHeaderId = {1} ;", FConvert.GetSuffix(iCompanyId), objQualityControlAuth.DocumentId);
                    }
                    if (objQualityControlAuth.QCScreenType == QCScreen.QuantityBreakup)
                    {
                        sQuery = string.Format(@"Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From tQC_QuantityBreakupHeader{0} with (readuncommitted) " +
                            "where iBreakUpId = {1} ;", FConvert.GetSuffix(iCompanyId), objQualityControlAuth.DocumentId);
                    }
                    if (objQualityControlAuth.QCScreenType == QCScreen.ModifyResult)
                    {
                        sQuery = string.Format(@"Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From tQC_ModifyResult{0} with (readuncommitted) " +
                            "where id = {1} ;", FConvert.GetSuffix(iCompanyId), objQualityControlAuth.DocumentId);
                    }
                }
                else
                {
                    // Production screens read the same two columns from their own header tables,
                    // keyed by DocumentId.
                    if (objQualityControlAuth.ProductionScreenType == ProductionScreen.ProcessIssueOrder)
                    {
                        sQuery = string.Format(@" Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From tMrp_PIO_0 with (readuncommitted) where iPIOId = {1} ;",
                            iCompanyId, objQualityControlAuth.DocumentId);
                    }
                    if (objQualityControlAuth.ProductionScreenType == ProductionScreen.ProductionProcessBom)
                    {
                        sQuery = string.Format(@" Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From mMRP_BomHeader with (readuncommitted) where iBomId = {1} ",
                            iCompanyId, objQualityControlAuth.DocumentId);
                    }
                    if (objQualityControlAuth.ProductionScreenType == ProductionScreen.RoutingDefinition)
                    {
                        sQuery = string.Format(@" Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From mMRP_RoutingHeader with (readuncommitted) where iRoutingId = {1} ",
                            iCompanyId, objQualityControlAuth.DocumentId);
                    }
                    if (objQualityControlAuth.ProductionScreenType == ProductionScreen.ProductionOrder)
                    {
                        sQuery = string.Format(@" Select isNull(iAuthStatus,0)iAuthStatus, isNull(iUserId, 0)iUserId From tMrp_ProdOrder_0 with (readuncommitted) where iProdOrderId = {1} ",
                            iCompanyId, objQualityControlAuth.DocumentId);
                    }
                }
                // If several rows come back, the last one wins; if none, iAuthStatus stays 0 and
                // iAuthUserId stays -1, so the user-1 branch below is not taken.
                dr = m_objDB.ExecuteReader(CommandType.Text, sQuery);
                while (dr.Read())
                {
                    iAuthStatus = Convert.ToInt32(dr["iAuthStatus"]);
                    iAuthUserId = Convert.ToInt32(dr["iUserId"]);
                }
                dr.Close();
                // Only the first pass (level 0) applies the setup's KeepUnpostedInitialStatus
                // before any level is tested.
                if (m_iLevel == 0)
                {
                    if (objAuthorizationMasterTrans != null)
                    {
                        objQualityControlAuth.Status = (byte)objAuthorizationMasterTrans.KeepUnpostedInitialStatus;
                        AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                    }
                    // With no levels configured at level 0, the document is set to status 1 at
                    // once.
                    if (objAuthorizationMasterTrans == null || objAuthorizationMasterTrans.AuthorizationDetails == null || objAuthorizationMasterTrans.AuthorizationDetails.Length == 0)
                    {
                        if (m_iLevel == 0)
                        {
                            objQualityControlAuth.Status = (byte)1;
                            AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                        }
                    }
                }
                // With no levels at this pass, the status follows the stored row. For user id 1,
                // status 2 or 1 is copied and any other value keeps the status already set above.
                // For other users it is 2 if stored as 2, else 1. Example: user 1 with stored 0 at
                // level 0 and no setup keeps the 1 set just above.
                if (objAuthorizationMasterTrans == null || objAuthorizationMasterTrans.AuthorizationDetails == null || objAuthorizationMasterTrans.AuthorizationDetails.Length == 0)
                {
                    if (iAuthUserId == 1)
                    {
                        if (iAuthStatus == 2)
                        {
                            objQualityControlAuth.Status = (byte)2;
                        }
                        else if (iAuthStatus == 1)
                        {
                            objQualityControlAuth.Status = (byte)1;
                        }
                    }
                    else
                    {
                        if (iAuthStatus == 2)
                        {
                            objQualityControlAuth.Status = (byte)2;
                        }
                        else
                        {
                            objQualityControlAuth.Status = (byte)1;
                        }
                    }
                    AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                }
                if (objAuthorizationMasterTrans != null)
                {
                    FFormula objFormula = new FFormula(m_objCalType);
                    // The level loop and the recursion below run only when the setup has at least
                    // one level; an empty setup ends recursion here.
                    if ((objAuthorizationMasterTrans.AuthorizationDetails != null) && (objAuthorizationMasterTrans.AuthorizationDetails.Length != 0))
                    {
                        // Every level is tested, not just the first, so more than one level can
                        // match and each one inserts its own auth record and approvers.
                        for (int iLoop = 0; iLoop < objAuthorizationMasterTrans.AuthorizationDetails.Length; iLoop++)
                        {
                            string sQuery1 = string.Empty;
                            // The document date drives the level's date range. BOM and routing
                            // headers have no iDate and use iCreatedDate under that alias.
                            if (objQualityControlAuth.ProductionScreenType == ProductionScreen.None)
                            {
                                switch (objQualityControlAuth.QCScreenType)
                                {
                                    case QCScreen.TestDefinition:
                                        sQuery1 = string.Format("select iDate from mQC_TestDefinitionHeader with (readuncommitted) where iTestDefHeaderId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                    case QCScreen.Requisition:
                                        sQuery1 = string.Format(" select iDate from tQC_RequisitionHeader_0 with (readuncommitted) where iReqHeaderId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                    case QCScreen.Testing:
                                        sQuery1 = string.Format(" select iDate from tQC_TestingHeader_0 with (readuncommitted) where iTestHeaderId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                    case QCScreen.TotalTesting:
                                        sQuery1 = string.Format(" select iDate from tQC_TotalTestHeader_0 with (readuncommitted) where iTotalTestHeaderId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                    case QCScreen.QuantityBreakup:
                                        sQuery1 = string.Format(" select iDate from tQC_QuantityBreakupHeader_0 with (readuncommitted) where iBreakUpId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                    case QCScreen.ModifyResult:
                                        sQuery1 = string.Format(" select iDate from tQC_ModifyResult_0 with (readuncommitted) where id = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                }
                            }
                            else
                            {
                                switch (objQualityControlAuth.ProductionScreenType)
                                {
                                    case ProductionScreen.ProcessIssueOrder:
                                        sQuery1 = string.Format("select iDate from tMrp_PIO_0 with (readuncommitted) where iPIOId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                    case ProductionScreen.ProductionProcessBom:
                                        sQuery1 = string.Format(" select iCreatedDate iDate from mMRP_BomHeader with (readuncommitted) where iBomId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                    case ProductionScreen.RoutingDefinition:
                                        sQuery1 = string.Format(" select iCreatedDate iDate from mMRP_RoutingHeader with (readuncommitted) where iRoutingId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                    case ProductionScreen.ProductionOrder:
                                        sQuery1 = string.Format("Select  iDate from tMrp_ProdOrder_0 with (readuncommitted) where iProdOrderId = {0} ", objQualityControlAuth.DocumentId);
                                        break;
                                }
                            }
                            // Convert.ToInt64 turns a null scalar (no row) into 0.
                            long ImlCreatedDate = Convert.ToInt64(m_objDB.ExecuteScalar(CommandType.Text, sQuery1));
                            DateTime DocumentDate = new FDateTime(m_objCalType).IntToDateTime(ImlCreatedDate);

                            //FromDate -> Date From which approval workflow will be applied. if it will set to 0 then Approval workflow will apply to all records
                            long FromDateTime = 0; //Approval workflow will apply to all records. so its setting to 0
                            long ToDateTime = 0; //ToDate is upper limit date where approval workflow will be applicable. to date is set to 0 I.e. no upper limit 
                            int currentTime = 0;
                            // The current time of day, not the document time, is what the level's
                            // time window is checked against.
                            currentTime = Time.TimeToInt(DateTime.Now);
                            // Levels without a time range get a full-day window, so FromDate and
                            // ToDate become 00:00:00 and 23:59:59 bounds. Example: a ToDate on the
                            // last day still admits a document dated at 18:00 that day.
                            if (!objAuthorizationMasterTrans.AuthorizationDetails[iLoop].TimeRange)
                            {
                                objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FromTime = (int)new Time(0, 0, 0);
                                objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ToTime = (int)new Time(23, 59, 59); //11:59:59 .so whole day is eligible for approval 
                            }
                            if (objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FromDate > 0)
                            {
                                FromDateTime = new FDateTime(objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FromDate, objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FromTime, m_objCalType).Value;
                            }
                            if (objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ToDate > 0)
                            {
                                ToDateTime = new FDateTime(objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ToDate, objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ToTime, m_objCalType).Value;
                            }
                            // CheckDate is the value compared with the two bounds below and is
                            // built from the document date's parts with the same calendar type.
                            long CheckDate = new FDateTime(DocumentDate.Year, DocumentDate.Month, DocumentDate.Day, DocumentDate.Hour, DocumentDate.Minute, DocumentDate.Second, m_objCalType).NowLong(m_objCalType);
                            // A zero bound means that side is open. When only one bound is set,
                            // the other stays 0 and is not checked.
                            if (FromDateTime != 0 || ToDateTime != 0)
                            {
                                // A level outside its date window is skipped. bChkAuth stays true
                                // only while no earlier level in this call has matched.
                                if (CheckDate < FromDateTime || (ToDateTime != 0 && CheckDate > ToDateTime))
                                {
                                    if (bLevelEvaluated)
                                    {
                                        bChkAuth = false;
                                    }
                                    else
                                        bChkAuth = true;
                                    continue;
                                }
                            }
                            if (objAuthorizationMasterTrans.AuthorizationDetails[iLoop].TimeRange)
                            {

                                // With a time range, a current time before FromTime or after
                                // ToTime skips the level the same way as a date miss.
                                if (currentTime < objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FromTime || currentTime > objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ToTime)
                                {
                                    if (bLevelEvaluated)
                                    {
                                        bChkAuth = false;
                                    }
                                    else
                                        bChkAuth = true;
                                    continue;
                                }
                            }
                            // Only levels that carry a filter array can match; a level with
                            // FilterCondition null sets no status and inserts nothing.
                            if (objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FilterCondition != null)
                            {
                                for (int iFilterIndex = 0; iFilterIndex < objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FilterCondition.Length; iFilterIndex++)
                                {
                                    // Each CompareValue is read as a master id and expanded to its
                                    // leaf ids. A group that expands to several ids, such as
                                    // "11,12", becomes the list "(11,12)" with value type Other; a
                                    // single id stays as it is.
                                    string _filter = MasterGroupFilterCondition(objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FilterCondition[iFilterIndex].FieldId, Convert.ToInt32(objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FilterCondition[iFilterIndex].CompareValue));
                                    if (_filter.Contains(","))
                                    {
                                        objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FilterCondition[iFilterIndex].iValueType = MasterDataType.Other;
                                        objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FilterCondition[iFilterIndex].CompareValue = '(' + _filter + ')';
                                    }
                                }
                                string sFilter = FConvert.GetFilterString(objAuthorizationMasterTrans.AuthorizationDetails[iLoop].FilterCondition);
                                if (sFilter != "")
                                {
                                    // The filter string is rewritten into an AND clause for
                                    // EvaluateCondition: quotes are dropped, the text is
                                    // lowercased and the where keyword is replaced. Example:
                                    // "where x = N'5'" becomes "and ( x =  5 )".
                                    sFilter = sFilter.Replace("N'", " ").Replace("'", " ");
                                    sFilter = sFilter.ToLower().Replace("where", "and (");
                                    sFilter += ")";
                                }
                                // A count above 0 means the document satisfies this level's
                                // conditions; an empty filter string is passed as is.
                                int iMatchCount = EvaluateCondition(iCompanyId, objQualityControlAuth, sFilter, ref strError);
                                if (iMatchCount > 0)
                                {
                                    // The level's status is written first. Status is then set to 0
                                    // only for the InsertQualityControlAuth call, and afterwards
                                    // restored and written again.
                                    objQualityControlAuth.Status = (byte)objAuthorizationMasterTrans.AuthorizationDetails[iLoop].Status;
                                    AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                                    objQualityControlAuth.AuthNodeId = objAuthorizationMasterTrans.AuthorizationDetails[iLoop].AuthorizationDetailId;
                                    iAuthNodeId = objAuthorizationMasterTrans.AuthorizationDetails[iLoop].AuthorizationDetailId;
                                    objQualityControlAuth.AuthNodeId = iAuthNodeId;
                                    objQualityControlAuth.Status = 0;
                                    // iAuthId links each approver row inserted below to this auth
                                    // record.
                                    int iAuthId = InsertQualityControlAuth(objQualityControlAuth, ref Trans, ref strError);
                                    objQualityControlAuth.Status = (byte)objAuthorizationMasterTrans.AuthorizationDetails[iLoop].Status;
                                    AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                                    // One approver row and one round of notifications per selected
                                    // entry. UserSelectionFlagId 0 picks the entry's UserId, any
                                    // other value its RoleId.
                                    for (int iUserLoop = 0; iUserLoop < objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ListAuthorizationUserSelection.Count; iUserLoop++)
                                    {
                                        int iRoleOrUserId = (objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ListAuthorizationUserSelection[iUserLoop].UserSelectionFlagId == 0)
                                            ? objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ListAuthorizationUserSelection[iUserLoop].UserId :
                                           objAuthorizationMasterTrans.AuthorizationDetails[iLoop].ListAuthorizationUserSelection[iUserLoop].RoleId;
                                        InserQualityControlAuthUsers(iAuthId, Convert.ToBoolean(objAuthorizationMasterTrans.AuthorizationDetails[iLoop].UserSelectionFlag), iRoleOrUserId, ref Trans, ref strError, objQualityControlAuth.Remarks, menuTypes);
                                        // m_iApplicableLevel records the matching level's index
                                        // and is used to read that level's user selection flag and
                                        // details for the notifications.
                                        m_iApplicableLevel = iLoop;
                                        // The level's UserSelectionFlag is cast to UserType, so
                                        // the list holds either the single user or the members of
                                        // the role, for the current year id.
                                        List<IdNamePair> lstUserList = objAuthorization.GetUserList((UserType)((byte)objAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].UserSelectionFlag), iRoleOrUserId, Convert.ToInt32(FConvert.GetYearId(iCompanyId)));
                                        SetEmailSMSAndAlerts(iCompanyId, objQualityControlAuth, ref iErrorNo, ref strError, strTemplateMessage, lstUserList, objAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel], iUserLoop);
                                    }
                                    // A match sets both flags. Later levels that miss now leave
                                    // bChkAuth false, and the recursion below is skipped.
                                    bLevelAvailable = true;
                                    bLevelEvaluated = true;
                                    bChkAuth = false;
                                }
                                else if (bLevelEvaluated)
                                {
                                    bChkAuth = false;
                                }
                                else
                                {
                                    bChkAuth = true;
                                }
                            }
                        }

                        // No level matched here, so the counter is raised and the next level's
                        // setup is tried. Recursion ends only when a level matches or the fetched
                        // setup has no levels.
                        if (!bLevelAvailable)
                        {
                            bChkAuth = true;
                            m_iLevel = m_iLevel + 1;
                            iAuthNodeId = CheckNextLevel(iCompanyId, objQualityControlAuth, ref Trans, ref iErrorNo, ref strError, strTemplateMessage, iTypeId);
                        }
                    }
                }
                return iAuthNodeId;
            }
            catch (Exception exp)
            {
                // Any exception ends the walk with its message in strError and returns the node id
                // found so far; Trans is left for the caller to handle.
                strError = exp.Message;
                return iAuthNodeId;
            }
        }

        /// <summary>
        /// Expands a master id to a comma-separated list of its leaf (non-group) descendant ids,
        /// used to widen filter values that point at a group.
        /// </summary>
        private string MasterGroupFilterCondition(int iMasterTypeId, int iMasterId)
        {
            IdNamePair obj = null;
            DbCommand cmd = null;
            IDataReader dr = null;
            string sQuery = string.Empty;
            string strFilterString = string.Empty;
            List<string> slstMasterId = null;
            // The view name is built as 'vr' + module + '_' + master name for the given master
            // type; with several rows, the last one is kept.
            sQuery = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName], iMasterTypeId FROM  
                                                cCore_MasterDef where iMasterTypeId={0} ", iMasterTypeId);
            cmd = m_objDB.GetSqlStringCommand(sQuery);
            dr = m_objDB.ExecuteReader(cmd);
            obj = new IdNamePair();
            while (dr.Read())
            {
                obj.ID = Convert.ToInt32(dr["iMasterTypeId"]);
                obj.Name = Convert.ToString(dr["sMasterName"]);
            }
            dr.Close();

            // The recursive CTE starts at the given id in tree 0 and walks child rows by
            // iParentId; only rows with bGroup 0 are returned. Example: group 10 with leaves 11
            // and 12 yields 11 and 12, while leaf 11 yields just 11.
            sQuery = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                (   SELECT iMasterId, iParentId, bGroup
                    FROM {0}
                    WHERE iMasterId = {1} AND iTreeId = 0
                    UNION ALL  
                    SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                    FROM {0} AS R1
                    JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0 ", obj.Name, iMasterId);
            cmd = m_objDB.GetSqlStringCommand(sQuery);
            dr = m_objDB.ExecuteReader(cmd);
            slstMasterId = new List<string>();
            while (dr.Read())
            {
                slstMasterId.Add(Convert.ToString(dr["iMasterId"]));
            }
            dr.Close();
            // When nothing is returned, the original id is used, so the result is never empty and
            // has no comma for a single id.
            if (slstMasterId.Count == 0)
            {
                slstMasterId.Add(iMasterId.ToString());
            }
            return string.Join(",", slstMasterId.ToArray());
        }

        /// <summary>
        /// Adds one pending approver row (status, date and time 0) for the auth record, for a user
        /// or a role as bRole says.
        /// </summary>
        private void InserQualityControlAuthUsers(int iAuthId, bool bRole, int iRoleOrUserId, ref DbTransaction Trans, ref string strError, string sRemarks, MenuTypes menuTypes)
        {
            try
            {
                string sQuery = string.Empty;
                // QualityControl menus write to the QC approver table; every other menu type
                // writes to the production table.
                if (menuTypes == MenuTypes.QualityControl)
                {
                    sQuery = string.Format(@"Insert Into tCore_QualityControlAuthUser (iAuthId, bRole, iRoleOrUserId, iStatus, iAuthDate, iAuthTime,sReason) values ({0},{1},{2},0,0,0,@sReason) ",
                                          iAuthId, bRole ? 1 : 0, iRoleOrUserId);
                }
                else
                {
                    sQuery = string.Format(@"Insert Into tCore_ProductionAuthUser (iAuthId, bRole, iRoleOrUserId, iStatus, iAuthDate, iAuthTime,sReason) values ({0},{1},{2},0,0,0,@sReason) ",
                                          iAuthId, bRole ? 1 : 0, iRoleOrUserId);
                }

                DbCommand cmd = null;
                cmd = m_objDB.DbProviderFactory.CreateCommand();
                cmd = m_objDB.GetSqlStringCommand(sQuery);
                // The remarks go in as the @sReason parameter, with null sent as an empty string.
                m_objDB.AddInParameter(cmd, "@sReason", DbType.String, sRemarks ?? string.Empty);
                // A CommandTimeout of 0 lets the insert run with no time limit.
                cmd.CommandTimeout = 0;
                // The insert runs inside the caller's transaction, so it commits or rolls back
                // with the rest of the workflow.
                iAuthId = Convert.ToInt32(m_objDB.ExecuteNonQuery(cmd, Trans));
            }
            catch (Exception e)
            {
                // Errors are reported only through strError; the caller's loop goes on with the
                // next approver.
                strError = e.Message;
            }
        }

        /// <summary>
        /// Sends the notifications for one approver entry, iUserLoop, of a matched level, picking
        /// template-based or default text per channel.
        /// </summary>
        private void SetEmailSMSAndAlerts(int iCompanyId, QualityControlAuth objQualityControlAuth, ref int iErrorNo, ref string strError, string strTemplateMessage, List<IdNamePair> lstUserList,
                                        AuthorizationDetails objAuthorizationDetails, int iUserLoop)
        {
            // The document, company and user field groups are built on every call, so once per
            // approver entry, and are shared by all three channels.
            HeaderGroup[] arrHeaderGroup = GetQualityControlFieldsWithData(iCompanyId, objQualityControlAuth, ref iErrorNo, ref strError).ToArray();
            string sHeaderTemplateMsg = string.Empty;
            //Alert Configuration
            if (objAuthorizationDetails.ReceivedAlertTemplateId > 0)
            {
                SendAlertOfSpecificTemplete(iCompanyId, objQualityControlAuth, objAuthorizationDetails.ReceivedAlertTemplateId, objAuthorizationDetails.ListAuthorizationUserSelection[iUserLoop].UserId, lstUserList, 0, AlertPurpose.Add, ref strError, arrHeaderGroup);
            }
            else
            {
                SendAlerts(iCompanyId, objQualityControlAuth, strTemplateMessage, lstUserList, 0, AlertPurpose.Add, iQCScreenType, iProductionScreenType);
            }

            //Sms configuration
            if (objAuthorizationDetails.ReceivedSmsTemplateId > 0)
            {
                SendSMSOfSpecificTemplete(iCompanyId, objQualityControlAuth, objAuthorizationDetails.ReceivedAlertTemplateId, objAuthorizationDetails.ListAuthorizationUserSelection[iUserLoop].UserId, lstUserList, 0,
                                            AlertPurpose.Add, ref strError, arrHeaderGroup);
            }
            //Mail configuration 

            if (objAuthorizationDetails.ReceivedEmailHeaderTemplateId > 0)
            {
                Preference objPreferenceBL = new Preference();
                objPreferenceBL.LoadMailSettings(iCompanyId);
                MasterCustomization objMasterCustomization = new MasterCustomization();
                iErrorNo = 0;
                sHeaderTemplateMsg = objMasterCustomization.GetTemplateMessage(objAuthorizationDetails.ReceivedEmailHeaderTemplateId, arrHeaderGroup, objAuthorizationDetails.ListAuthorizationUserSelection[iUserLoop].UserId, iCompanyId, ref strError);
            }
            // Mail goes out only when the level has an email template id, using the company's SMTP
            // settings.
            if (objAuthorizationDetails.ReceivedEmailTemplateId > 0)
            {
                Preference objPreferenceBL = new Preference();
                SMTPSettings objMailSettings = objPreferenceBL.LoadMailSettings(iCompanyId);

                SendEmailOfSpecificTemplete(iCompanyId, objQualityControlAuth, objAuthorizationDetails.ReceivedEmailTemplateId, objAuthorizationDetails.ListAuthorizationUserSelection[iUserLoop].UserId, lstUserList, objMailSettings, ref strError, arrHeaderGroup, sHeaderTemplateMsg);
            }
        }

        private void SendEmailOfSpecificTemplete(int iCompanyId, QualityControlAuth objQualityControlAuth, int iTemplateId, int iUserId, List<IdNamePair> lstUserList,
                                       SMTPSettings objMailSettings, ref string strError, HeaderGroup[] arrHeaderGroup, string strHeaderTemplateMsg)
        {
            // The subject comes from m_strPlanName. The body is the header-template text resolved
            // by SetEmailSMSAndAlerts, and iTemplateId and the header groups are passed along with
            // it.
            string sSubject = "FixedAsset Plan " + m_strPlanName + " requires your approval";
            string sMessage = strHeaderTemplateMsg;
            SendEmail(objMailSettings, sMessage, lstUserList, sSubject, iTemplateId, iCompanyId, arrHeaderGroup);
        }

        private void SendEmail(SMTPSettings objMailSettings, string strMessage, List<IdNamePair> lstUserIds, string strSubject, int iTemplateId, int iCompanyId, HeaderGroup[] arrHeaderGroup)
        {
        }

        /// <summary>
        /// Resolves the alert template against the header groups for the given user, then hands the
        /// text to SendAlerts with the instance's screen type fields.
        /// </summary>
        private void SendAlertOfSpecificTemplete(int iCompanyId, QualityControlAuth objQualityControlAuth, int iTemplateId, int iUserId, List<IdNamePair> lstUserList,
                                                    int iUserSelectionFlag, AlertPurpose eAlertPurpose, ref string strError, HeaderGroup[] arrHeaderGroup)
        {
            MasterCustomization objMasterCustomization = new MasterCustomization();
            string strMessage = objMasterCustomization.GetTemplateMessage(iTemplateId, arrHeaderGroup, iUserId, iCompanyId, ref strError);
            SendAlerts(iCompanyId, objQualityControlAuth, strMessage, lstUserList, iUserSelectionFlag, eAlertPurpose, iQCScreenType, iProductionScreenType);
        }

        /// <summary>
        /// Resolves the given template against the header groups for the given user; any error text
        /// lands in strError.
        /// </summary>
        private void SendSMSOfSpecificTemplete(int iCompanyId, QualityControlAuth objQualityControlAuth, int iTemplateId, int iUserId, List<IdNamePair> lstUserList,
                                    int iUserSelectionFlag, AlertPurpose eAlertPurpose, ref string strError, HeaderGroup[] arrHeaderGroup)
        {
            MasterCustomization objMasterCustomization = new MasterCustomization();
            string strMessage = objMasterCustomization.GetTemplateMessage(iTemplateId, arrHeaderGroup, iUserId, iCompanyId, ref strError);
        }

        /// <summary>
        /// Collects the header groups that templates are filled from. The document group is always
        /// added, and the company and user groups only when found.
        /// </summary>
        private List<HeaderGroup> GetQualityControlFieldsWithData(int iCompanyId, QualityControlAuth objQualityControlAuth, ref int iErrorNo, ref string strError)
        {

            List<HeaderGroup> lstHeader = new List<HeaderGroup>();
            List<TemplateFields> lstFields = new List<TemplateFields>();
            HeaderGroup objHeaderGroup = new HeaderGroup();

            // The document's fields are looked up by DocumentId and both screen types, so QC and
            // production documents share this path.
            objHeaderGroup = GetQualityControlFieldsData(iCompanyId, objQualityControlAuth.DocumentId, objQualityControlAuth.QCScreenType, objQualityControlAuth.ProductionScreenType);
            lstHeader.Add(objHeaderGroup);

            objHeaderGroup = new HeaderGroup();
            objHeaderGroup = GetCompanyData(iCompanyId);
            if (objHeaderGroup != null)
                lstHeader.Add(objHeaderGroup);

            objHeaderGroup = new HeaderGroup();
            // User data is fetched for the literal id 1.
            objHeaderGroup = GetUserData(iCompanyId, 1);
            if (objHeaderGroup != null)
                lstHeader.Add(objHeaderGroup);

            return lstHeader;
        }
    }
}
