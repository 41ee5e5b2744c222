/*
 * Re-evaluates the pending authorization stages of one quality-control or production document and
 * moves the document forward when a stage passes. The document's open stage rows are read from the
 * database, and each stage is tested against its approver-selection rule using the approval
 * counts. The result, and the alert state, are then written back through the caller's transaction.
 * A passed stage either authorizes the document through AuthorizeQualityControlStatus or, when a
 * further level is configured, creates or loads that level's stage and approver rows and sends its
 * notifications. The document id comes from the class member iQualityControlAuthId, and m_objDB,
 * m_iLevel, m_iApplicableLevel and bChkAuth are class state this code reads or sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using DravaTra.DataStructs;
using Focus.RD.DataStructs;
using Focus.TranSettings.BL;
using Focus.QC.DataStructs;
using Focus.Common.BL;
using Focus.CoreTransaction.DataStructs;

namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        #region Authorization to forward

        /// <summary>
        /// The screen is given either by iQCScreenType, when objProductionScreen is None, or by
        /// objProductionScreen. Trans is the shared transaction, and it is handed by ref to every
        /// write made below. strError and iErrorNo are ref outputs filled by the callees.
        /// strTemplateMessage is passed on only to the calls that build a new level and its
        /// notifications. iUserId is used to look up the current authorization level when the next
        /// level's rows already exist.
        /// </summary>
        private void UpdateAuthorizationDetailsStatus(int iUserId, ref DbTransaction Trans, ref int iErrorNo, ref string strError, int iCompanyId, string strTemplateMessage, QCScreen iQCScreenType, QualityControlAuth objQualityControlAuth, ProductionScreen objProductionScreen)
        {
            try
            {

                // Holds one entry per row returned by the query, which is one per pending stage
                // record and approver group. The list is filled completely, and the reader closed,
                // before any stage is evaluated or written.
                List<AutorizedCount> ListAuthorizationStage = new List<AutorizedCount>();

                AutorizedCount ObjAuthorizedCount = null;


                string strSQLCommand = string.Empty;

                // None selects the quality-control queries on tCore_QualityControlAuth and
                // tCore_QualityControlAuthUser. Any production screen selects the matching queries
                // on tCore_ProductionAuth and tCore_productionAuthUser. All of these queries
                // return the same column names, so one reading loop serves both branches.
                if (objProductionScreen == ProductionScreen.None)
                {

                    // The six QC cases run the same query. They differ only in the header table
                    // joined on iDocumentId, so a stage row is returned only while its document
                    // still has a row in that screen's header table.
                    switch (iQCScreenType)
                    {
                        case QCScreen.TestDefinition:


                            // Returns one row per pending (iStatus = 0) stage record and approver
                            // of the document, restricted to active authorizations. iRoleOrUserId
                            // is in the GROUP BY, so AuthorisedCount (approver rows with iStatus
                            // 1) and TotalCount (all approver rows) are counted within each
                            // record-and-approver group. {0} is the screen type cast to short and
                            // {2} is the member iQualityControlAuthId. The text after -- is an SQL
                            // line comment that ends at the next \r\n, so the isnull status
                            // condition is not applied, and the line breaks must stay for the rest
                            // of the query to run.
                            strSQLCommand = string.Format

                                ("Select tCore_QualityControlAuth.iAuthId, sum(case tCore_QualityControlAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_QualityControlAuth.iDetailId,\r\n                                                    COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,iAuthorizationMode, \r\n                                                    iKeepUnpostedFinalStatus, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                                    from tCore_QualityControlAuth with (ReadUncommitted)\r\n                                                    inner join mQC_TestDefinitionHeader TestHeader with (ReadUncommitted) on TestHeader.iTestDefHeaderId=tCore_QualityControlAuth.iDocumentId \r\n                                                    --and isnull(QualityControl.iStatus,0)=0\r\n                                                    inner join tCore_QualityControlAuthUser with (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                                                    inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                                    inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                                    where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId={0} and tCore_QualityControlAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                                    group by tCore_QualityControlAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,\r\n                                                    iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_QualityControlAuth.iDetailId, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                                                                        ", (short)iQCScreenType, iUserId, iQualityControlAuthId);

                            break;

                        // Same query as the test definition case, joined to the requisition header
                        // on iReqHeaderId.
                        case QCScreen.RequisitionHeader:

                            strSQLCommand = string.Format
                                ("Select tCore_QualityControlAuth.iAuthId, sum(case tCore_QualityControlAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_QualityControlAuth.iDetailId,\r\n                                                    COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,iAuthorizationMode, \r\n                                                    iKeepUnpostedFinalStatus, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                                    from tCore_QualityControlAuth with (ReadUncommitted)\r\n                                                    inner join tQC_RequisitionHeader_0  reqheader with (ReadUncommitted) on reqheader.iReqHeaderId=tCore_QualityControlAuth.iDocumentId \r\n                                                    --and isnull(reqheader.iStatus,0)=0\r\n                                                    inner join tCore_QualityControlAuthUser with (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                                                    inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                                    inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                                    where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId={0} and tCore_QualityControlAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                                    group by tCore_QualityControlAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,\r\n                                                    iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_QualityControlAuth.iDetailId, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                    ", (short)iQCScreenType, iUserId, iQualityControlAuthId);

                            break;

                        // Same query, joined to the testing header on iTestHeaderId.
                        case QCScreen.QC_Inspection:

                            strSQLCommand = string.Format
                                ("Select tCore_QualityControlAuth.iAuthId, sum(case tCore_QualityControlAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_QualityControlAuth.iDetailId,\r\n                                                    COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,iAuthorizationMode, \r\n                                                    iKeepUnpostedFinalStatus, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                                    from tCore_QualityControlAuth with (ReadUncommitted)\r\n                                                    inner join tQC_TestingHeader_0  QCInspectionHeader with (ReadUncommitted) on QCInspectionHeader.iTestHeaderId=tCore_QualityControlAuth.iDocumentId \r\n                                                    --and isnull(QCInspectionHeader.iStatus,0)=0\r\n                                                    inner join tCore_QualityControlAuthUser with (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                                                    inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                                    inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                                    where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId={0} and tCore_QualityControlAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                                    group by tCore_QualityControlAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,\r\n                                                    iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_QualityControlAuth.iDetailId, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                    ", (short)iQCScreenType, iUserId, iQualityControlAuthId);

                            break;

                        // Same query, joined to the total test header on iTotalTestHeaderId.
                        case QCScreen.TotalTest:

                            strSQLCommand = string.Format
                                ("Select tCore_QualityControlAuth.iAuthId, sum(case tCore_QualityControlAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_QualityControlAuth.iDetailId,\r\n                                                COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,iAuthorizationMode, \r\n                                                iKeepUnpostedFinalStatus, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                                from tCore_QualityControlAuth with (ReadUncommitted)\r\n                                                inner join tQC_TotalTestHeader_0  totalTestHeader with (ReadUncommitted) on totalTestHeader.iTotalTestHeaderId=tCore_QualityControlAuth.iDocumentId \r\n                                                --and isnull(totalTestHeader.iStatus,0)=0\r\n                                                inner join tCore_QualityControlAuthUser with (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                                                inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                                inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                                where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId={0} and tCore_QualityControlAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                                group by tCore_QualityControlAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,\r\n                                                iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_QualityControlAuth.iDetailId, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                    ", (short)iQCScreenType, iUserId, iQualityControlAuthId);

                            break;

                        // Same query, joined to the quantity breakup header on iBreakUpId.
                        case QCScreen.QC_Inspection_Details:

                            strSQLCommand = string.Format
                                ("Select tCore_QualityControlAuth.iAuthId, sum(case tCore_QualityControlAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_QualityControlAuth.iDetailId,\r\n                                        COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,iAuthorizationMode, \r\n                                        iKeepUnpostedFinalStatus, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                        from tCore_QualityControlAuth with (ReadUncommitted)\r\n                                        inner join tQC_QuantityBreakupHeader_0  QuantityBreakup with (ReadUncommitted) on QuantityBreakup.iBreakUpId=tCore_QualityControlAuth.iDocumentId \r\n                                        --and isnull(QuantityBreakup.iStatus,0)=0\r\n                                        inner join tCore_QualityControlAuthUser with (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                                        inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                        inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                        where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId={0} and tCore_QualityControlAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                        group by tCore_QualityControlAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,\r\n                                        iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_QualityControlAuth.iDetailId, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                    ", (short)iQCScreenType, iUserId, iQualityControlAuthId);

                            break;

                        // Same query, joined to the modify-result table on its id column.
                        case QCScreen.ModifyResult:

                            strSQLCommand = string.Format(

                            "Select tCore_QualityControlAuth.iAuthId, sum(case tCore_QualityControlAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_QualityControlAuth.iDetailId,\r\n                            COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,iAuthorizationMode, \r\n                            iKeepUnpostedFinalStatus, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                            from tCore_QualityControlAuth with (ReadUncommitted)\r\n                            inner join tQC_ModifyResult_0  ModifyResult with (ReadUncommitted) on ModifyResult.id=tCore_QualityControlAuth.iDocumentId \r\n                            --and isnull(ModifyResult.iStatus,0)=0\r\n                            inner join tCore_QualityControlAuthUser with (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId\r\n                            inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                            inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                            where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId={0} and tCore_QualityControlAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                            group by tCore_QualityControlAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_QualityControlAuth.iDocumentId,tCore_QualityControlAuth.iAuthNodeId,\r\n                            iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_QualityControlAuth.iDetailId, tCore_QualityControlAuthUser.iRoleOrUserId\r\n                                    ", (short)iQCScreenType, iUserId, iQualityControlAuthId);

                            break;

                    }
                }
                else
                {
                    // The four production cases filter on iProductionScreenTypeId with {0} set to
                    // objProductionScreen cast to short. They group exactly as the QC queries do,
                    // and each differs only in the header table joined on iDocumentId.
                    switch (objProductionScreen)
                    {
                        // Joined to tMrp_PIO_0 on iPIOId.
                        case ProductionScreen.PlanningInputOutput:

                            strSQLCommand = string.Format
                                ("Select tCore_ProductionAuth.iAuthId, sum(case tCore_productionAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_ProductionAuth.iDetailId,\r\n                                                        COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_ProductionAuth.iDocumentId,tCore_ProductionAuth.iAuthNodeId,iAuthorizationMode, \r\n                                                        iKeepUnpostedFinalStatus, tCore_productionAuthUser.iRoleOrUserId\r\n                                                        from tCore_ProductionAuth with (ReadUncommitted)\r\n                                                        inner join tMrp_PIO_0 PIO with (ReadUncommitted) on PIO.iPIOId=tCore_ProductionAuth.iDocumentId \r\n                                                        inner join tCore_productionAuthUser with (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId\r\n                                                        inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                                        inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                                        where tCore_ProductionAuth.iStatus =0 and iProductionScreenTypeId={0} and tCore_ProductionAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                                        group by tCore_ProductionAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_ProductionAuth.iDocumentId,tCore_ProductionAuth.iAuthNodeId,\r\n                                                        iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_ProductionAuth.iDetailId, tCore_productionAuthUser.iRoleOrUserId "
                                                        , (short)objProductionScreen, iUserId, iQualityControlAuthId);

                            break;
                        // Joined to mMRP_BomHeader on iBomId.
                        case ProductionScreen.BillofMaterial:

                            strSQLCommand = string.Format
                                ("Select tCore_ProductionAuth.iAuthId, sum(case tCore_productionAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_ProductionAuth.iDetailId,\r\n                                                        COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_ProductionAuth.iDocumentId,tCore_ProductionAuth.iAuthNodeId,iAuthorizationMode, \r\n                                                        iKeepUnpostedFinalStatus, tCore_productionAuthUser.iRoleOrUserId\r\n                                                        from tCore_ProductionAuth with (ReadUncommitted)\r\n                                                        inner join mMRP_BomHeader BOM with (ReadUncommitted) on BOM.iBomId=tCore_ProductionAuth.iDocumentId \r\n                                                        inner join tCore_productionAuthUser with (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId\r\n                                                        inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                                        inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                                        where tCore_ProductionAuth.iStatus =0 and iProductionScreenTypeId={0} and tCore_ProductionAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                                        group by tCore_ProductionAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_ProductionAuth.iDocumentId,tCore_ProductionAuth.iAuthNodeId,\r\n                                                        iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_ProductionAuth.iDetailId, tCore_productionAuthUser.iRoleOrUserId  "
                                                        , (short)objProductionScreen, iUserId, iQualityControlAuthId);

                            break;
                        // Joined to mMRP_RoutingHeader on iRoutingId.
                        case ProductionScreen.Routing:

                            strSQLCommand = string.Format
                                ("Select tCore_ProductionAuth.iAuthId, sum(case tCore_productionAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_ProductionAuth.iDetailId,\r\n                                                        COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_ProductionAuth.iDocumentId,tCore_ProductionAuth.iAuthNodeId,iAuthorizationMode, \r\n                                                        iKeepUnpostedFinalStatus, tCore_productionAuthUser.iRoleOrUserId\r\n                                                        from tCore_ProductionAuth with (ReadUncommitted)\r\n                                                        inner join mMRP_RoutingHeader Routing with (ReadUncommitted) on Routing.iRoutingId=tCore_ProductionAuth.iDocumentId \r\n                                                        inner join tCore_productionAuthUser with (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId\r\n                                                        inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                                        inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                                        where tCore_ProductionAuth.iStatus =0 and iProductionScreenTypeId={0} and tCore_ProductionAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                                        group by tCore_ProductionAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_ProductionAuth.iDocumentId,tCore_ProductionAuth.iAuthNodeId,\r\n                                                        iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_ProductionAuth.iDetailId, tCore_productionAuthUser.iRoleOrUserId "
                                                        , (short)objProductionScreen, iUserId, iQualityControlAuthId);

                            break;

                        // Joined to tMrp_ProdOrder_0 on iProdOrderId.
                        case ProductionScreen.PO:

                            strSQLCommand = string.Format
                                ("Select tCore_ProductionAuth.iAuthId, sum(case tCore_productionAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_ProductionAuth.iDetailId,\r\n                                                        COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_ProductionAuth.iDocumentId,tCore_ProductionAuth.iAuthNodeId,iAuthorizationMode, \r\n                                                        iKeepUnpostedFinalStatus, tCore_productionAuthUser.iRoleOrUserId\r\n                                                        from tCore_ProductionAuth with (ReadUncommitted)\r\n                                                        inner join tMrp_ProdOrder_0 PO with (ReadUncommitted) on PO.iProdOrderId=tCore_ProductionAuth.iDocumentId \r\n                                                        inner join tCore_productionAuthUser with (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId\r\n                                                        inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId\r\n                                                        inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId\r\n                                                        where tCore_ProductionAuth.iStatus =0 and iProductionScreenTypeId={0} and tCore_ProductionAuth.iDocumentId = {2}  and mCore_Authorization_0.bActive=1 \r\n                                                        group by tCore_ProductionAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_ProductionAuth.iDocumentId,tCore_ProductionAuth.iAuthNodeId,\r\n                                                        iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_ProductionAuth.iDetailId, tCore_productionAuthUser.iRoleOrUserId "
                                                        , (short)objProductionScreen, iUserId, iQualityControlAuthId);

                            break;

                    }

                }

                IDataReader oIDataReader = null;


                // The database handle is created on first use and kept in m_objDB. Later calls on
                // the same instance reuse it, whatever iCompanyId they pass.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }

                DbCommand objDbCommand = null;
                objDbCommand = null;
                objDbCommand = m_objDB.GetSqlStringCommand(strSQLCommand);
                // A CommandTimeout of 0 lets the query run with no time limit.
                objDbCommand.CommandTimeout = 0;
                // The reader runs through m_objDB without Trans, on its own connection outside the
                // shared transaction. With the ReadUncommitted table hints, it can also read rows
                // that open transactions have written but not yet committed.
                oIDataReader = m_objDB.ExecuteReader(objDbCommand);

                // Each column is read by name, and most go through ToString before Convert. A NULL
                // column therefore becomes an empty string and the conversion throws, which ends
                // in the catch block.
                while (oIDataReader.Read() == true)
                {
                    ObjAuthorizedCount = new AutorizedCount();

                    ObjAuthorizedCount.iAuthId = Convert.ToInt32(oIDataReader["iAuthId"].ToString());

                    ObjAuthorizedCount.iAuthorisedCount = Convert.ToInt32(oIDataReader["AuthorisedCount"].ToString());
                    // TotalCount is the size of the group. It is at least 1 because the rows come
                    // from inner joins.
                    ObjAuthorizedCount.iTotalCount = Convert.ToInt32(oIDataReader["TotalCount"].ToString());

                    ObjAuthorizedCount.iUserSelectionTypeId = Convert.ToInt32(oIDataReader["iUserSelectionTypeId"].ToString());
                    // Read as a decimal percentage. The Majority rule overwrites it, and the
                    // Variable rule compares against it.
                    ObjAuthorizedCount.fPercentage = Convert.ToDecimal(oIDataReader["fPercentage"].ToString());
                    // iDocumentId is kept as iMasterId and iDetailId as iSequenceNo. Together with
                    // iAuthNodeId they identify the stage in the level checks further down.
                    ObjAuthorizedCount.iMasterId = Convert.ToInt32(oIDataReader["iDocumentId"].ToString());
                    ObjAuthorizedCount.iAuthNodeId = Convert.ToInt32(oIDataReader["iAuthNodeId"].ToString());
                    ObjAuthorizedCount.iAuthorizationMode = Convert.ToInt32(oIDataReader["iAuthorizationMode"].ToString());
                    ObjAuthorizedCount.iKeepUnpostedFinalStatus = Convert.ToInt32(oIDataReader["iKeepUnpostedFinalStatus"].ToString());
                    // Converted without ToString, so a DBNull value here makes Convert throw an
                    // InvalidCastException.
                    ObjAuthorizedCount.iSequenceNo = Convert.ToInt32(oIDataReader["iDetailId"]);
                    // The approver column iRoleOrUserId is stored as iUserId and is later passed
                    // to UpdateAlertStatus for this row.
                    ObjAuthorizedCount.iUserId = Convert.ToInt32(oIDataReader["iRoleOrUserId"].ToString());


                    ListAuthorizationStage.Add(ObjAuthorizedCount);
                }

                // Closing the reader here means the writes below run only after every row has been
                // read into the list.
                oIDataReader.Close();

                // With no pending rows the method ends without writing anything.
                if (ListAuthorizationStage != null && ListAuthorizationStage.Count > 0)
                {
                    byte iStatus = 0;

                    for (int i = 0; i < ListAuthorizationStage.Count; i++)
                    {
                        // Reset for every row, so a pass on one stage never carries into the next.
                        // A value of 0 means not passed and 1 means passed.
                        iStatus = 0;
                        // The selection type decides how the two counts are compared, and a type
                        // not handled below leaves iStatus at 0. In each of the four handled
                        // rules, an iAuthorizationMode of 1 forces a pass regardless of the
                        // counts.
                        switch (ListAuthorizationStage[i].iUserSelectionTypeId)
                        {
                            case (int)AuthorizationUserSelectionTypes.Oneormore:

                                #region AuthorizationUserSelectionTypes.Oneormore

                                // Passes as soon as one approver row in the group is authorised.
                                // For example, 1 of 3 gives status 1 and 0 of 3 gives status 0.
                                if (ListAuthorizationStage[i].iAuthorisedCount > 0 || ListAuthorizationStage[i].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                #endregion

                                break;
                            case (int)AuthorizationUserSelectionTypes.All:

                                #region AuthorizationUserSelectionTypes.All

                                // Passes only when the authorised count equals the total. For
                                // example, 3 of 3 passes while 2 of 3 does not.
                                if (ListAuthorizationStage[i].iAuthorisedCount == ListAuthorizationStage[i].iTotalCount || ListAuthorizationStage[i].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                #endregion

                                break;
                            case (int)AuthorizationUserSelectionTypes.Majority:

                                #region AuthorizationUserSelectionTypes.Majority

                                // The percentage read from the database is replaced by a fixed 50
                                // before the test, so for this rule the stored fPercentage has no
                                // effect on the result.
                                ListAuthorizationStage[i].fPercentage = 50;

                                // The share must be strictly greater than 50. For example, 2 of 4
                                // gives 50 and does not pass, while 3 of 4 gives 75 and passes.
                                // TotalCount is at least 1, so the division is never by zero.
                                if (Convert.ToDecimal(ListAuthorizationStage[i].iAuthorisedCount) / Convert.ToDecimal(ListAuthorizationStage[i].iTotalCount) * 100 > ListAuthorizationStage[i].fPercentage || ListAuthorizationStage[i].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }

                                #endregion

                                break;
                            case (int)AuthorizationUserSelectionTypes.Variable:

                                #region AuthorizationUserSelectionTypes.Variable

                                // Uses the stored fPercentage with >=, so reaching the threshold
                                // exactly is enough. With fPercentage 60, 3 of 5 gives 60 and
                                // passes, while 2 of 5 gives 40 and does not.
                                if (Convert.ToDecimal(ListAuthorizationStage[i].iAuthorisedCount) / Convert.ToDecimal(ListAuthorizationStage[i].iTotalCount) * 100 >= ListAuthorizationStage[i].fPercentage || ListAuthorizationStage[i].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                #endregion

                                break;
                        }

                        // The stage status is written for every row, passed or not, inside Trans.
                        // It is written before any level handling, so the new-level code below
                        // runs after this stage is already marked.
                        UpdateAuthorizationStageStatus(iStatus, ListAuthorizationStage[i].iAuthId, ref Trans, ref strError, objQualityControlAuth, objProductionScreen);

                        // Alerts for this row's approver are updated next, also inside Trans, with
                        // the screen types used to pick the query.
                        UpdateAlertStatus(ref strError, ListAuthorizationStage[i].iUserId, iCompanyId, ref Trans, iQCScreenType, objQualityControlAuth, objProductionScreen);

                        // Mode 1 skips the level checks and authorizes the document directly with
                        // the computed status. That status is 1 for any of the four handled
                        // selection rules.
                        if (ListAuthorizationStage[i].iAuthorizationMode == 1)
                        {
                            // The objQualityControlAuth parameter is reassigned, so later
                            // iterations pass this new object, not the caller's, to
                            // UpdateAuthorizationStageStatus and UpdateAlertStatus.
                            objQualityControlAuth = new QualityControlAuth();
                            objQualityControlAuth.QCScreenType = iQCScreenType;
                            // The production screen type is taken from the member
                            // iProductionScreenType, not from the objProductionScreen parameter
                            // that chose the query.
                            objQualityControlAuth.ProductionScreenType = iProductionScreenType;
                            objQualityControlAuth.DocumentId = ListAuthorizationStage[i].iMasterId;
                            objQualityControlAuth.Status = iStatus;
                            AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                            // bChkAuth is class state, set here to show that
                            // AuthorizeQualityControlStatus was called during this pass.
                            bChkAuth = true;

                        }
                        else
                        {
                            // Only a passed stage in mode 0 moves on to the level checks. A stage
                            // that did not pass gets only the status and alert updates made above.
                            if (iStatus == 1 && ListAuthorizationStage[i].iAuthorizationMode == 0)
                            {
                                // The stage's node, document id and sequence number are checked
                                // together with the member iProductionScreenType cast to int. When
                                // the check returns false, the else branch below authorizes the
                                // document directly.
                                if (CheckCanGoToNextLevel(ListAuthorizationStage[i].iAuthNodeId, ListAuthorizationStage[i].iMasterId, ListAuthorizationStage[i].iSequenceNo, ref strError, (int)iProductionScreenType))
                                {

                                        // If no further level follows this node, the else branch
                                        // treats the passed stage as the last one and authorizes
                                        // the document.
                                        if (DoesNextLevelExists(ListAuthorizationStage[i].iAuthNodeId, ref strError))
                                        {

                                            // Describes the document and stage whose next level is
                                            // to be created or loaded. AuthNodeId is the node that
                                            // has just passed, and it is also the node the
                                            // already-inserted check is made against.
                                            objQualityControlAuth = new QualityControlAuth();

                                            objQualityControlAuth.QCScreenType = iQCScreenType;
                                            objQualityControlAuth.ProductionScreenType = iProductionScreenType;
                                            objQualityControlAuth.DocumentId = ListAuthorizationStage[i].iMasterId;
                                            objQualityControlAuth.DetailId = ListAuthorizationStage[i].iSequenceNo;

                                            objQualityControlAuth.AuthNodeId = ListAuthorizationStage[i].iAuthNodeId;                                          

                                            objQualityControlAuth.sDocumentNO = "";


                                            #region Getting Next Level Authorization

                                            // Checking whether the next level is already inserted in the qualitycontrolauth table
                                            if (!CheckNextLevelAlreadyInserted(ListAuthorizationStage[i].iAuthNodeId, objQualityControlAuth, ref strError))
                                            {

                                                // When the next level has no rows yet,
                                                // GetQualityControlAuthorization builds them. It
                                                // receives the shared transaction, the template
                                                // message and the QC screen type cast to int.
                                                GetQualityControlAuthorization(iCompanyId, objQualityControlAuth, ref Trans, ref iErrorNo, ref strError, strTemplateMessage, (int)iQCScreenType);
                                            }

                                            #endregion Getting Next Level Authorization

                                            #region Getting next Level Details
                                            else
                                            {
                                                // When the next level's rows already exist, that
                                                // level is resolved here. The current level is
                                                // looked up, the level after it is loaded from the
                                                // authorization master, and a stage record is added
                                                // per detail, with approver rows and notifications
                                                // added one by one.
                                                Authorization objAuthorization = new Authorization();

                                                // Looks up the authorization id and the current
                                                // level for iUserId, using the passed status and
                                                // this object's QC and production screen types,
                                                // inside Trans.
                                                AuthorizationLevel objAuthorizationLevel = GetAuthorizationIdBySequenceNo(iUserId, iStatus, iCompanyId, ref Trans, ref strError, objQualityControlAuth.QCScreenType, objQualityControlAuth.ProductionScreenType);

                                                // Loads the detail definition of that authorization
                                                // into objAuthorization before its level is set.
                                                objAuthorization.GetAuthorizationDetailsById(objAuthorizationLevel.iAuthId, iCompanyId, ref strError, true);


                                                AuthorizationMasterTrans objAuthorizationDetailsTrans = new AuthorizationMasterTrans();

                                                int iAuthorizationType = 7; //for QualityControl Document

                                                // m_iLevel becomes the level after the current one;
                                                // for example, current level 2 gives 3. The value is
                                                // copied onto objAuthorization before
                                                // GetAuthorization is called.
                                                m_iLevel = objAuthorizationLevel.iLevel + 1;

                                                objAuthorization.m_iLevel = m_iLevel;

                                                // GetAuthorization receives the type code 7, the QC
                                                // screen type as an int, the document id and 0. Its
                                                // AuthorizationDetails array drives both loops
                                                // below.
                                                objAuthorizationDetailsTrans = objAuthorization.GetAuthorization(iAuthorizationType, (int)objQualityControlAuth.QCScreenType, objQualityControlAuth.DocumentId, 0, iCompanyId, ref iErrorNo, ref strError);


                                                // One stage record is created for each authorization
                                                // detail of the new level.
                                                for (int j = 0; j < objAuthorizationDetailsTrans.AuthorizationDetails.Length; j++)
                                                {

                                                    // Writes a stage record for m_iLevel inside Trans
                                                    // and returns its id. This local id exists only
                                                    // within this loop body and links the approver rows
                                                    // inserted by the inner loop.
                                                    int iQualityControlAuthId = AddNewRecordforPrevLevel(m_iLevel, ref Trans, ref strError);

                                                    // One approver row and one round of notifications
                                                    // for each user selection of the detail.
                                                    for (int k = 0; k < objAuthorizationDetailsTrans.AuthorizationDetails[j].ListAuthorizationUserSelection.Count; k++)
                                                    {
                                                        int iRoleOrUserId;
                                                        // A UserSelectionFlagId of 0 takes the selection's
                                                        // UserId; any other value takes its RoleId.
                                                        if (objAuthorizationDetailsTrans.AuthorizationDetails[j].ListAuthorizationUserSelection[k].UserSelectionFlagId == 0)
                                                        {
                                                            iRoleOrUserId = objAuthorizationDetailsTrans.AuthorizationDetails[j].ListAuthorizationUserSelection[k].UserId;
                                                        }
                                                        else
                                                        {
                                                            iRoleOrUserId = objAuthorizationDetailsTrans.AuthorizationDetails[j].ListAuthorizationUserSelection[k].RoleId;
                                                        }

                                                        // Inserts the approver row under the new stage id
                                                        // inside Trans. The detail's UserSelectionFlag is
                                                        // converted to bool, so any nonzero value is true.
                                                        // The menu type is QualityControl when
                                                        // iProductionScreenType is None and Production
                                                        // otherwise.
                                                        InserQualityControlAuthUsers(iQualityControlAuthId, System.Convert.ToBoolean(objAuthorizationDetailsTrans.AuthorizationDetails[j].UserSelectionFlag), iRoleOrUserId, ref Trans, ref strError, objQualityControlAuth.Remarks, iProductionScreenType == ProductionScreen.None ? MenuTypes.QualityControl : MenuTypes.Production);

                                                        // Set to the new level on every approver insert, so
                                                        // after the loops it holds the level just created.
                                                        m_iApplicableLevel = m_iLevel;
                                                       
                                                        // UserSelectionFlag is cast to UserType to list the
                                                        // users behind iRoleOrUserId for the company's
                                                        // current year. This list is the recipient list
                                                        // given to SetEmailSMSAndAlerts.
                                                        List<Common.DataStructs.IdNamePair> UserData = objAuthorization.GetUserList((Common.DataStructs.UserType)(objAuthorizationDetailsTrans.AuthorizationDetails[j].UserSelectionFlag), iRoleOrUserId, System.Convert.ToInt32(Common.DataStructs.FConvert.GetYearId(iCompanyId)));


                                                        // Called once per approver, before the notification
                                                        // call, with the same objQualityControlAuth that
                                                        // SetEmailSMSAndAlerts receives.
                                                        GetQualityControlFieldsWithData(iCompanyId, objQualityControlAuth, ref iErrorNo, ref strError);

                                                        MasterCustomization oSOCustomization = new MasterCustomization();

                                                        // Sends the e-mail, SMS and alerts for this
                                                        // approver, passing the level detail, the user list
                                                        // and the selection index k.
                                                        SetEmailSMSAndAlerts(iCompanyId, objQualityControlAuth, ref iErrorNo, ref strError, strTemplateMessage, UserData, objAuthorizationDetailsTrans.AuthorizationDetails[j], k);

                                                    }
                                             
                                                }

                                            }

                                            #endregion    Getting next Level Details
                                        }
                                        else
                                        {
                                            // No further level exists, so the passed stage
                                            // completes the chain. The document, with this stage's
                                            // detail id, is authorized with status 1 inside Trans.
                                            objQualityControlAuth = new QualityControlAuth();
                                            objQualityControlAuth.QCScreenType = iQCScreenType;
                                            objQualityControlAuth.ProductionScreenType = iProductionScreenType;
                                            objQualityControlAuth.DocumentId = ListAuthorizationStage[i].iMasterId;
                                            objQualityControlAuth.DetailId = ListAuthorizationStage[i].iSequenceNo;
                                            objQualityControlAuth.Status = iStatus;
                                            AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                                            bChkAuth = true;
                                            
                                        }
                                }
                                else
                                {
                                    // When CheckCanGoToNextLevel returns false, the document is
                                    // still authorized directly with the passed status, in the
                                    // same way as the last-level case.
                                    objQualityControlAuth = new QualityControlAuth();
                                    objQualityControlAuth.QCScreenType = iQCScreenType;
                                    objQualityControlAuth.ProductionScreenType = iProductionScreenType;
                                    objQualityControlAuth.DocumentId = ListAuthorizationStage[i].iMasterId;
                                    objQualityControlAuth.DetailId = ListAuthorizationStage[i].iSequenceNo;
                                    objQualityControlAuth.Status = iStatus;
                                    AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                                    bChkAuth = true;
                                }

                            }

                        }
                    }
                }

            }
            catch (Exception oException)
            {
                // The exception message is copied into strError for the caller, and the bare throw
                // keeps the original stack trace. This method does not roll back Trans; writes
                // made before the failure stay in the caller's transaction.
                strError = oException.Message;
                throw;
            }

        }


        #endregion


    }
}
