/*
 * Handles the authorization side of quality-control and production documents: it counts whether a
 * document satisfies an extra SQL condition, stamps an authorization status on the document's
 * header row, records user decisions on pending authorization levels, adds a fresh pending entry
 * for a given level, and raises or completes alerts. Every method chooses its table by the same
 * rule: when ProductionScreenType is NA the QC screen type picks a QC table, otherwise the
 * production screen type picks a production table. The document id comes either from the
 * QualityControlAuth argument or from the instance fields iQualityControlAuthId, iQCScreenType and
 * iProductionScreenType, so those fields must describe the same document before the private
 * helpers run. Writes go through the caller's DbTransaction, while the lookups that feed them run
 * on m_objDB outside that transaction.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Masters.BL;
using Focus.QC.DataStructs;
using System.Data.Common;
using Focus.Common.DataStructs;
using System.Data;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using DravaTra.DataStructs;
using Focus.CoreTransaction.DataStructs;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.RD.DataStructs;
using Focus.Common.BL;

#endregion

namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        /// <summary>
        /// Returns how many header rows have the document's id and also meet strConditionQuery, so
        /// a result above zero means the condition holds for that document. The query is built as
        /// text and run once with ExecuteScalar. On any exception it puts the message in strError
        /// and returns 0, so a caller cannot tell a failed query from an unmet condition unless it
        /// checks strError.
        /// </summary>
        private int EvaluateCondition(int iCompanyId, QualityControlAuth objQualityControlAuth, string strConditionQuery, ref string strError)
        {
            try
            {
                // Stays empty when the screen type matches none of the cases below, and in that
                // case no table or filter is ever added.
                string querywithdocument = "";
                {
                    // NA means the document belongs to a QC screen, so QCScreenType picks the
                    // table; any other value sends control to the production switch further down.
                    if (objQualityControlAuth.ProductionScreenType == ProductionScreen.NA)
                    {
                        switch (objQualityControlAuth.QCScreenType)
                        {
                            case QCScreen.Quality_Control:
                                // The ReadUncommitted hint lets the count see rows that are still
                                // uncommitted in other transactions, and the count is not blocked
                                // by their locks.
                                querywithdocument = string.Format("SELECT Count(*) from mQC_TestDefinitionHeader With (ReadUncommitted)  ");
                                // The condition is pasted after the id filter exactly as given, so
                                // it has to start with its own connector. For example, DocumentId
                                // 42 and " and iStatus = 1" give "... Where iTestDefHeaderId = 42
                                // and iStatus = 1".
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    // In this format {2} is DocumentId and {1} is the condition,
                                    // so the id comes first in the SQL even though it comes later
                                    // in the argument list.
                                    querywithdocument = string.Format("{0} Where iTestDefHeaderId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    // With a blank or whitespace-only condition, the count only
                                    // checks that the header row exists, giving 1 or 0 when the id
                                    // is unique.
                                    querywithdocument = string.Format("{0} where iTestDefHeaderId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                            case QCScreen.Quality_Requisition:
                                querywithdocument = string.Format("SELECT Count(*) from tQC_RequisitionHeader_0 With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where iReqHeaderId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where iReqHeaderId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                            case QCScreen.Quality_Testing:
                                querywithdocument = string.Format("SELECT Count(*) from tQC_TestingHeader_0 With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where iTestHeaderId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where iTestHeaderId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                            case QCScreen.Quality_Total_Test:
                                querywithdocument = string.Format("SELECT Count(*) from tQC_TotalTestHeader_0 With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where iTotalTestHeaderId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where iTotalTestHeaderId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                            case QCScreen.Quality_Breakup:
                                querywithdocument = string.Format("SELECT Count(*) from tQC_QuantityBreakupHeader_0 With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where iBreakUpId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where iBreakUpId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                            // Quality_Modify keys its table on a column named id rather than a
                            // header-id column, so any change to the filter must keep this case
                            // separate.
                            case QCScreen.Quality_Modify:
                                querywithdocument = string.Format("SELECT Count(*) from tQC_ModifyResult_0 With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where id = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where id = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Each production screen type maps to its own header table and id column,
                        // built the same way as the QC branch.
                        switch (objQualityControlAuth.ProductionScreenType)
                        {
                            case ProductionScreen.PIO:
                                querywithdocument = string.Format("SELECT Count(*) from tMRP_PIO_0 With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where iPIOId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where iPIOId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                            case ProductionScreen.BOM:
                                querywithdocument = string.Format("SELECT Count(*) from mMRP_BomHeader With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where iBomId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where iBomId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                            case ProductionScreen.Routing:
                                querywithdocument = string.Format("SELECT Count(*) from mMRP_RoutingHeader With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where iRoutingId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where iRoutingId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                            case ProductionScreen.Order:
                                querywithdocument = string.Format("SELECT Count(*) from tMrp_ProdOrder_0 With (ReadUncommitted)  ");
                                if (strConditionQuery.Trim().Length > 0)
                                {
                                    querywithdocument = string.Format("{0} Where iProdOrderId = {2} {1}", querywithdocument, strConditionQuery, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                else
                                {
                                    querywithdocument = string.Format("{0} where iProdOrderId = {1} ", querywithdocument, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);
                                }
                                break;
                        }

                    }                  
                    // The command runs directly on m_objDB and takes no transaction, so it does
                    // not see the caller's transaction as a unit. It relies only on the
                    // ReadUncommitted hint.
                    DbCommand dbCmd = null;
                    dbCmd = m_objDB.DbProviderFactory.CreateCommand();
                    dbCmd = m_objDB.GetSqlStringCommand(querywithdocument);
                    // A CommandTimeout of 0 makes ADO.NET wait with no time limit, so a slow
                    // condition blocks the caller rather than failing.
                    dbCmd.CommandTimeout = 0;
                    // ExecuteScalar returns the single Count(*) value, which Convert.ToInt32 turns
                    // into the method's result.
                    return Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd));
                }
            }

            catch (Exception exc)
            {
                // Only the message is kept here, not the stack trace, unlike SendAlertsToOwner,
                // which stores the full exception text.
                strError = exc.Message;
                return 0;
            }
        }

        /// <summary>
        /// Writes objQualityControlAuth.Status into the iAuthStatus column of the document's header
        /// row, inside the caller's transaction. It returns true once the update runs and false,
        /// with the message in strError, if it throws.
        /// </summary>
        private bool AuthorizeQualityControlStatus(int iCompanyId, QualityControlAuth objQualityControlAuth, ref DbTransaction Trans, ref string strError)
        {

            try
            {
                string strQuery = string.Empty;
                // Uses the same NA rule as EvaluateCondition, so the row that gets updated is the
                // same header row that the condition was counted against.
                if (objQualityControlAuth.ProductionScreenType == ProductionScreen.NA)
                {
                    switch (objQualityControlAuth.QCScreenType)
                    {
                        case QCScreen.Quality_Control:                            
                            // For example, Status 2 and DocumentId 42 give " update
                            // mQC_TestDefinitionHeader set iAuthStatus=2 where iTestDefHeaderId =
                            // 42  ".
                            strQuery = string.Format(
                                    " update mQC_TestDefinitionHeader set iAuthStatus={0} where iTestDefHeaderId = {1}  ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                        case QCScreen.Quality_Requisition:                           
                            strQuery = string.Format(
                                    " update tQC_RequisitionHeader_0 set iAuthStatus={0} where iReqHeaderId = {1}  ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                        case QCScreen.Quality_Testing:                           
                            strQuery = string.Format(
                                    " update tQC_TestingHeader_0 set iAuthStatus={0} where iTestHeaderId = {1}  ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                        case QCScreen.Quality_Total_Test:                            
                            strQuery = string.Format(
                                    " update tQC_TotalTestHeader_0 set iAuthStatus={0} where iTotalTestHeaderId = {1}  ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                        case QCScreen.Quality_Breakup:                            
                            strQuery = string.Format(
                                    " update tQC_QuantityBreakupHeader_0 set iAuthStatus={0} where iBreakUpId = {1}  ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                        case QCScreen.Quality_Modify:                            
                            strQuery = string.Format(
                                    " update tQC_ModifyResult_0 set iAuthStatus={0} where id = {1}  ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;                        
                    }
                    
                }
                else
                {
                    // The production tables mirror the QC tables: one header table per screen,
                    // keyed by its own id column.
                    switch (objQualityControlAuth.ProductionScreenType)
                    {                       
                        case ProductionScreen.PIO:
                            strQuery = string.Format(
                                    " update tMrp_PIO_0 set iAuthStatus={0} where iPIOId = {1} ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                        case ProductionScreen.BOM:
                            strQuery = string.Format(
                                    " update mMRP_BomHeader set iAuthStatus={0} where iBomId = {1} ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                        case ProductionScreen.Routing:
                            strQuery = string.Format(
                                    " update mMRP_RoutingHeader set iAuthStatus={0} where iRoutingId = {1} ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                        case ProductionScreen.Order:
                            strQuery = string.Format(
                                    " update tMrp_ProdOrder_0 set iAuthStatus={0} where iProdOrderId = {1} ",
                                                                           objQualityControlAuth.Status, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId);

                            break;
                    }
                }

                DbCommand DbCmd = null;
                // GetSqlStringCommand gets the text directly. When no case matched, strQuery is
                // still string.Empty at this point.
                DbCmd = m_objDB.GetSqlStringCommand(strQuery);
                DbCmd.CommandTimeout = 0;
                // Passing Trans enlists the update in the caller's transaction, so it commits or
                // rolls back together with the caller's other authorization writes.
                m_objDB.ExecuteNonQuery(DbCmd, Trans);
                // Success does not depend on how many rows changed: an id that matches no row
                // still returns true.
                return true;

            }
            catch (Exception exc)
            {
                // A false return signals failure, and the caller is expected to read strError and
                // roll back Trans.
                strError = exc.Message;
                return false;
            }
        }

        
        /// <summary>
        /// Used by auth plan approval or rejection
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="objQualityControlAuth"></param>
        /// <param name="Trans"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public bool SendAlertsToOwner(int iCompanyId, QualityControlAuth objQualityControlAuth, ref DbTransaction Trans, ref string strError)
        {
            // Sends one message alert to the user who created the approve/reject record, telling
            // them the document was rejected and giving the reason when one is present.
            try
            {
                // The recipient list always holds exactly one entry, the creator id taken from
                // QualityControlApproveRejectObj, with an empty name.
                List<IdNamePair> lstUserId = new List<IdNamePair>();

                lstUserId.Add(new IdNamePair(objQualityControlAuth.QualityControlApproveRejectObj.CreatedBy, ""));

                if (lstUserId != null)
                {
                    string strMessage;
                    // Enum ToString gives the member name. For example, QC screen Quality_Testing
                    // produces "Document is rejected for Quality_Testing ", and the trailing space
                    // is kept.
                    strMessage = "Document is rejected for " + (objQualityControlAuth.ProductionScreenType == ProductionScreen.NA ? objQualityControlAuth.QCScreenType.ToString() : objQualityControlAuth.ProductionScreenType.ToString()) + " ";
                    // Appending only when StatusReason has content keeps the message from ending
                    // in an empty reason. For example, "Out of spec" gives "Document is rejected
                    // for Quality_Testing . Reason for rejection -- Out of spec".
                    if (objQualityControlAuth.QualityControlApproveRejectObj.StatusReason != null && objQualityControlAuth.QualityControlApproveRejectObj.StatusReason != "")
                    {
                        strMessage = strMessage + ". Reason for rejection -- " + objQualityControlAuth.QualityControlApproveRejectObj.StatusReason;
                    }
                    // The screen types passed here come from the instance fields iQCScreenType and
                    // iProductionScreenType, not from objQualityControlAuth, so those fields must
                    // already match the document being rejected.
                    SendAlerts(iCompanyId, objQualityControlAuth, strMessage, lstUserId, 0, AlertPurpose.Message, iQCScreenType, iProductionScreenType);
                }
                return true;
            }
            catch (Exception exc)
            {
                // Unlike the other methods, this stores the whole exception text, stack trace
                // included, in strError.
                strError = exc.ToString();
                return false;
            }
        }

        /// <summary>
        /// Marks the user's message alert for this document as Complete. Alerts are addressed by a
        /// screen id together with a screen type id, and those are derived from whether the
        /// document is a QC or a production one.
        /// </summary>
        private void UpdateAlertStatus(ref string strError, int iUserId, int iCompanyId, ref DbTransaction Trans, QCScreen iQCTypeId, QualityControlAuth objQualityControlAuth, ProductionScreen objProductionScreen)
        {
            try
            {
                Alert objAlert = new Alert();
                int iScreenTypeId = 0;
                int iScreenId = 0;
                // A QC document is addressed as screen 25 with the QC type number, and a
                // production document as screen 20 with the production type number. For example,
                // QCScreen.Quality_Testing gives (25, (int)QCScreen.Quality_Testing).
                if (objProductionScreen == ProductionScreen.NA)
                {
                    iScreenTypeId = (int)iQCTypeId;
                    iScreenId = 25;
                }
                else
                {
                    iScreenTypeId = (int)objProductionScreen;
                    iScreenId = 20;
                }
                // The call goes through a new Alert object and is not given Trans, so the status
                // change does not depend on the caller's commit or rollback.
                objAlert.UpdateAlertStatus(AlertStatus.Complete, iUserId, iScreenId, iScreenTypeId, objQualityControlAuth.DocumentId, iCompanyId, AlertPurpose.Message);
            }
            catch (Exception exc)
            {
                // Failures only set strError and the method returns normally, so a caller that
                // ignores strError will not notice that the alert was left unchanged.
                strError = exc.Message;
            }

        }
        /// <summary>
        /// Creates a new pending authorization entry for the current document at level iLevel and
        /// returns its new identity. It reuses the authorization node already linked to this
        /// document at that level, so the level shows up again as awaiting action. The document and
        /// screen come from the instance fields, not from parameters.
        /// </summary>
        private int AddNewRecordforPrevLevel(int iLevel, ref DbTransaction Trans, ref string strError)
        {
            int iAuthNodeId = 0;
            string strQuery = string.Empty;
            // The NA check on the instance field decides between the QC authorization table and
            // the production authorization table, for both the lookup and the insert.
            if (iProductionScreenType == ProductionScreen.NA)
            {
                // Joins the authorization entries to the node definitions so it can filter on the
                // node's iLevel. It takes the first node id found for this document, screen type
                // and level.
                strQuery = string.Format(" select top 1 mCore_AuthorizationDetails_0.iAuthorizationDetailId from tCore_QualityControlAuth with (readuncommitted)\r\n                                join mCore_AuthorizationDetails_0 with (readuncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_QualityControlAuth.iAuthNodeId\r\n                                where iDocumentId={1} and iQualityControlScreenTypeId={0} and iLevel={2}  ", (int)iQCScreenType, iQualityControlAuthId, iLevel, 0);
            }
            else
            {
                strQuery = string.Format("select top 1 mCore_AuthorizationDetails_0.iAuthorizationDetailId from tCore_ProductionAuth with (readuncommitted)\r\n                                join mCore_AuthorizationDetails_0 with (readuncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_ProductionAuth.iAuthNodeId\r\n                                where iDocumentId={1} and iProductionScreenTypeId={0} and iLevel={2}", (int)iProductionScreenType, iQualityControlAuthId, iLevel, 0);
            }

            // This lookup runs outside Trans. When no row matches, ExecuteScalar yields null,
            // Convert.ToInt32 turns that into 0, and the insert then goes ahead with iAuthNodeId
            // 0.
            iAuthNodeId = Convert.ToInt32(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQuery));

            if (iProductionScreenType == ProductionScreen.NA)
            {
                // The new row has iDetailId 0 and iStatus 0. The Select after the insert returns
                // @@Identity, or 0 if it is null, so the caller gets the new iAuthId in the same
                // round trip.
                strQuery = string.Format("Insert Into tCore_QualityControlAuth (iAuthNodeId,iQualityControlScreenTypeId,iDocumentId,iDetailId,iStatus) \r\n                                values ({0},{1},{2},{3},{4});  Select isnull(@@Identity,0) iAuthId ", iAuthNodeId, (int)iQCScreenType, iQualityControlAuthId, 0, 0);
            }
            else
            {
                strQuery = string.Format("Insert Into tCore_ProductionAuth (iAuthNodeId,iProductionScreenTypeId,iDocumentId,iDetailId,iStatus) \r\n                                values ({0},{1},{2},{3},{4});  Select isnull(@@Identity,0) iAuthId", iAuthNodeId, (int)iProductionScreenType, iQualityControlAuthId, 0, 0);
            }

            DbCommand DbCmd = null;
            DbCmd = m_objDB.DbProviderFactory.CreateCommand();
            DbCmd = m_objDB.GetSqlStringCommand(strQuery);
            DbCmd.CommandTimeout = 0;
            // The insert runs inside Trans. There is no try/catch here, so any database error goes
            // straight to the caller, and strError is never set.
            return Convert.ToInt32(m_objDB.ExecuteScalar(DbCmd, Trans));
        }

        /// <summary>
        /// Records a decision by iUserId on every pending authorization-user row at the same level
        /// of the current document. The rows it reaches are those matched directly by user id, or
        /// by the user's role when the row is role-based. iStatus is the decision code that the SQL
        /// maps onto each row's new status. The row date and time are stamped with today's date in
        /// m_objCalType and the current time.
        /// </summary>
        private void UpdateStatusUsersofSameLevel(int iUserId, int iStatus, ref DbTransaction Trans, ref string strError, int iCompanyId)
        {
            MasterCommon oMasterCommon = new MasterCommon(iCompanyId);
            // The role id is needed because a row with bRole set stores a role id rather than a
            // user id, so the match has to use whichever id the row holds.
            int iRoleId = oMasterCommon.GetRoleId(iUserId);

            string strQury = string.Empty;
            // Reads iUserSelectionFlag from a node that still has a pending entry (status 0) and a
            // pending user (status 0) for this document. That flag decides which of the two update
            // forms below is used.
            if (iProductionScreenType == ProductionScreen.NA)
            {
                strQury = string.Format("  select top 1 [iUserSelectionFlag] from mCore_AuthorizationDetails_0 \r\n                        join tCore_QualityControlAuth on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                        inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                        where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId={1} and tCore_QualityControlAuthUser.iStatus =0\r\n                        and iDocumentId={0} ", iQualityControlAuthId, (short)iQCScreenType);
            }
            else
            {
                strQury = string.Format("  select top 1 [iUserSelectionFlag] from mCore_AuthorizationDetails_0 \r\n                        join tCore_ProductionAuth on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                        inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId\r\n                        where tCore_ProductionAuth.iStatus =0 and iProductionScreenTypeId={1} and tCore_productionAuthUser.iStatus =0\r\n                        and iDocumentId={0} ", iQualityControlAuthId, (short)iProductionScreenType);
            }


            // This read also runs outside Trans. If there are no pending rows, the null result
            // becomes 0, so the first update form is chosen.
            int iSelectionFlag = Convert.ToInt32(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQury));

            if (iProductionScreenType == ProductionScreen.NA)
            {
                #region QC

                // Both forms map the row's current status together with iStatus: 0 becomes 4 for
                // iStatus 2 or 6 for iStatus 3, and 1 becomes 5 or 7; every other current status
                // is left as it is. Only 2 and 3 are mapped, so any other iStatus gives NULL for
                // rows at 0 or 1. For example, user 15 in role 3 deciding with 2 turns a role row
                // (bRole 1, id 3, status 0) into 4 and a same-level row at status 1 into 5.
                if (iSelectionFlag == 0)
                {
                    //When levels is based on User or 
                    //Levels is based on Role and All in that Level
                    strQury = string.Format("update tCore_QualityControlAuthUser set iStatus=InnerQuery.InternalStatus,iAuthDate = {6}, iAuthTime = {7}\r\n                                    from tCore_QualityControlAuthUser  With (ReadUncommitted) inner join \r\n                                    (\r\n                                    Select case tCore_QualityControlAuthUser.iStatus \r\n                                    when 0 then case {4} when 2 then  4 when 3 then 6 end \r\n                                    when 1 then case {4} when 2 then  5 when 3 then 7 end \r\n                                    else\r\n                                    tCore_QualityControlAuthUser.iStatus end InternalStatus, tCore_QualityControlAuthUser.iRoleOrUserId, tCore_QualityControlAuthUser.iAuthId\r\n                                    from tCore_QualityControlAuth  With (ReadUncommitted) \r\n                                    inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuthUser.iAuthId=tCore_QualityControlAuth.iAuthId\r\n                                    where iDocumentId ={1} \r\n                                    and tCore_QualityControlAuth.iAuthNodeId  in (\r\n                                    Select AllNodes.iAuthorizationDetailId\r\n                                    from mCore_AuthorizationDetails_0  With (ReadUncommitted) \r\n                                    inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel\r\n                                    where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId \r\n                                    from\r\n                                    tCore_QualityControlAuth  With (ReadUncommitted) \r\n                                    inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                                    where iQualityControlScreenTypeId={0} and tCore_QualityControlAuthUser.iStatus =0 and \r\n                                    iDocumentId ={1} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end))) \r\n                                    InnerQuery on tCore_QualityControlAuthUser.iRoleOrUserId=InnerQuery.iRoleOrUserId and tCore_QualityControlAuthUser.iAuthId = InnerQuery.iAuthId",
                                                    (short)iQCScreenType, iQualityControlAuthId, iUserId, iRoleId, iStatus, 0, new Common.DataStructs.Date().GetToday(m_objCalType).Value, Focus.Common.DataStructs.Time.Now.Value);
                }
                else
                {
                    //Levels are based on Role and Any Single in that Level
                    strQury = string.Format("update tCore_QualityControlAuthUser set iStatus=InnerQuery.InternalStatus,iAuthDate = {6}, iAuthTime = {7}, bRole = 0, iRoleOrUserId = {2}\r\n                                from tCore_QualityControlAuthUser  With (ReadUncommitted) inner join \r\n                                (\r\n                                Select case tCore_QualityControlAuthUser.iStatus \r\n                                when 0 then case {4} when 2 then  4 when 3 then 6 end \r\n                                when 1 then case {4} when 2 then  5 when 3 then 7 end \r\n                                else\r\n                                tCore_QualityControlAuthUser.iStatus end InternalStatus, tCore_QualityControlAuthUser.iRoleOrUserId, tCore_QualityControlAuthUser.iAuthId\r\n                                from tCore_QualityControlAuth  With (ReadUncommitted) \r\n                                inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuthUser.iAuthId=tCore_QualityControlAuth.iAuthId\r\n                                where iDocumentId ={1} \r\n                                and tCore_QualityControlAuth.iAuthNodeId  in (\r\n                                Select AllNodes.iAuthorizationDetailId\r\n                                from mCore_AuthorizationDetails_0  With (ReadUncommitted) \r\n                                inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel\r\n                                where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId \r\n                                from\r\n                                tCore_QualityControlAuth  With (ReadUncommitted) \r\n                                inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                                where iQualityControlScreenTypeId={0} and tCore_QualityControlAuthUser.iStatus =0 and \r\n                                iDocumentId ={1} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end))) \r\n                                InnerQuery on tCore_QualityControlAuthUser.iRoleOrUserId=InnerQuery.iRoleOrUserId and tCore_QualityControlAuthUser.iAuthId = InnerQuery.iAuthId",
                                                   (short)iQCScreenType, iQualityControlAuthId, iUserId, iRoleId, iStatus, 0, new Common.DataStructs.Date().GetToday(m_objCalType).Value, Focus.Common.DataStructs.Time.Now.Value);
                }

                #endregion
            }
            else
            {
                #region Production

                // Same two forms as the QC branch, applied to tCore_ProductionAuth and
                // tCore_productionAuthUser and filtered by the production screen type, with the
                // same status mapping of 0 or 1 into 4, 5, 6 or 7.
                if (iSelectionFlag == 0)
                {
                    //When levels is based on User or 
                    //Levels is based on Role and All in that Level
                    strQury = string.Format("update tCore_productionAuthUser set iStatus=InnerQuery.InternalStatus,iAuthDate = {6}, iAuthTime = {7}\r\n                                from tCore_productionAuthUser  With (ReadUncommitted) inner join \r\n                                (\r\n                                Select case tCore_productionAuthUser.iStatus \r\n                                when 0 then case {4} when 2 then  4 when 3 then 6 end \r\n                                when 1 then case {4} when 2 then  5 when 3 then 7 end \r\n                                else\r\n                                tCore_productionAuthUser.iStatus end InternalStatus, tCore_productionAuthUser.iRoleOrUserId, tCore_productionAuthUser.iAuthId\r\n                                from tCore_ProductionAuth  With (ReadUncommitted) \r\n                                inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_productionAuthUser.iAuthId=tCore_ProductionAuth.iAuthId\r\n                                where iDocumentId ={1} \r\n                                and tCore_ProductionAuth.iAuthNodeId  in (\r\n                                Select AllNodes.iAuthorizationDetailId\r\n                                from mCore_AuthorizationDetails_0  With (ReadUncommitted) \r\n                                inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel\r\n                                where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId \r\n                                from\r\n                                tCore_ProductionAuth  With (ReadUncommitted) \r\n                                inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId\r\n                                where iProductionScreenTypeId={0} and tCore_productionAuthUser.iStatus =0 and \r\n                                iDocumentId ={1} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end))) \r\n                                InnerQuery on tCore_productionAuthUser.iRoleOrUserId=InnerQuery.iRoleOrUserId and tCore_productionAuthUser.iAuthId = InnerQuery.iAuthId",
                                                    (short)iProductionScreenType, iQualityControlAuthId, iUserId, iRoleId, iStatus, 0, new Common.DataStructs.Date().GetToday(m_objCalType).Value, Focus.Common.DataStructs.Time.Now.Value);
                }
                else
                {
                    //Levels are based on Role and Any Single in that Level
                    strQury = string.Format("update tCore_productionAuthUser set iStatus=InnerQuery.InternalStatus,iAuthDate = {6}, iAuthTime = {7}, bRole = 0, iRoleOrUserId = {2}\r\n                                from tCore_productionAuthUser  With (ReadUncommitted) inner join \r\n                                (\r\n                                Select case tCore_productionAuthUser.iStatus \r\n                                when 0 then case {4} when 2 then  4 when 3 then 6 end \r\n                                when 1 then case {4} when 2 then  5 when 3 then 7 end \r\n                                else\r\n                                tCore_productionAuthUser.iStatus end InternalStatus, tCore_productionAuthUser.iRoleOrUserId, tCore_productionAuthUser.iAuthId\r\n                                from tCore_ProductionAuth  With (ReadUncommitted) \r\n                                inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_productionAuthUser.iAuthId=tCore_ProductionAuth.iAuthId\r\n                                where iDocumentId ={1} \r\n                                and tCore_ProductionAuth.iAuthNodeId  in (\r\n                                Select AllNodes.iAuthorizationDetailId\r\n                                from mCore_AuthorizationDetails_0  With (ReadUncommitted) \r\n                                inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel\r\n                                where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId \r\n                                from\r\n                                tCore_ProductionAuth  With (ReadUncommitted) \r\n                                inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId\r\n                                where iProductionScreenTypeId={0} and tCore_productionAuthUser.iStatus =0 and \r\n                                iDocumentId ={1} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end))) \r\n                                InnerQuery on tCore_productionAuthUser.iRoleOrUserId=InnerQuery.iRoleOrUserId and tCore_productionAuthUser.iAuthId = InnerQuery.iAuthId",
                                                   (short)iProductionScreenType, iQualityControlAuthId, iUserId, iRoleId, iStatus, 0, new Common.DataStructs.Date().GetToday(m_objCalType).Value, Focus.Common.DataStructs.Time.Now.Value);
                }

                #endregion            
            }
            // A single update statement changes all the matched rows, and it runs inside Trans so
            // it lands together with the caller's other authorization writes. Exceptions are not
            // caught here and reach the caller directly.
            DbCommand DbCmd = null;
            DbCmd = m_objDB.GetSqlStringCommand(strQury);
            DbCmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(DbCmd, Trans);
        }
    }
}
