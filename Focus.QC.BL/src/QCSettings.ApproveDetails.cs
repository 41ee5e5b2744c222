/*
 * Lists the documents waiting for one user's approval, either for a quality control screen or,
 * when a production screen is passed, for a production screen. The method writes a view entry to
 * the security log, looks up the user's role, picks one SQL text by screen, runs it with the user
 * and role ids as parameters, and maps each row into a QualityControlApproveDetails. Every query
 * joins a document header to its authorization record and to the authorization user rows whose
 * iStatus is 0, matching on the role id when bRole is 1 and on the user id otherwise. On an
 * exception it returns null with the message in strErrorMsg; otherwise it writes a second log
 * entry and returns the list, which may be empty.
 */
namespace Focus.QC.BL
{
    using Focus.Common.DataStructs;
    using Focus.Common.BL;
    using Focus.Masters.BL;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Data;
    using System.Data.Common;
    using Focus.DatabaseFactory;

    using Focus.CoreTransaction.DataStructs;
    using DravaTra.DataStructs;

    using System.Collections.Generic;
    using System.Linq;



using Focus.QC.DataStructs;

public partial class QCSettings
{
    // List of quality control and production documents that are pending approval
    public List<QualityControlApproveDetails> GetQualityControlApproveDetails(Focus.QC.DataStructs.QCScreen iTypeId, int iCompanyId, int iUserId, int iReviseId, ref int iErrorNo, ref string strErrorMsg, Focus.QC.DataStructs.ProductionScreen iProductionScreenId = 0)
    {
        // m_objDB is a field kept between calls, so iCompanyId only chooses the database when no
        // database has been opened yet; later calls reuse the one already held.
        if (m_objDB == null)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
        }

        // Filled one entry per returned row; with no matching rows the caller gets an empty list,
        // not null, which keeps "nothing to approve" apart from a failed query.
        List<QualityControlApproveDetails> QCList = new List<QualityControlApproveDetails>();
        DbCommand cmd = null;
        string strQuery = string.Empty;
        Focus.Common.BL.Utilities utilities = new Common.BL.Utilities();

        //** Log
        SecurityLog _objLog = new SecurityLog();
        // Holds the result of the first UpdateLog call, which is passed back into the second
        // UpdateLog call at the end so both entries go through the same log handling.
        int iRetVal = 0;

        try
        {
            //** Log
            Focus.Common.BL.Utilities objUtil = new Focus.Common.BL.Utilities();
            // This first log entry is written before the query runs, so the view is logged even
            // when the query later fails.
            _objLog.ActionId = LogActions.View;
            _objLog.ActionType = AuditActionType.View;
            _objLog.IntVal = 0;
            _objLog.LogId = LogId;
            _objLog.ModuleId = MenuTypes.QC;
            _objLog.ScreenId = 18;
            _objLog.Source = this.iActionSource;
            _objLog.RecordId = 0;
            iRetVal = objUtil.UpdateLog(_objLog, iCompanyId, iRetVal, m_objCalType);

            int iRoleId = 0;
            // The role id is needed because each query compares iRoleOrUserId with @iRoleId for
            // role-based approvers (bRole = 1) and with @iUserId for the rest.
            iRoleId = new MasterCommon(iCompanyId).GetRoleId(iUserId);

            // When a production screen other than None is passed, the production branch runs and
            // iTypeId is not used at all.
            if (iProductionScreenId == ProductionScreen.None)
            {
                // Every case selects the same nine column aliases, so the single reading loop
                // below can map rows from any screen; the screen type id in each join keeps
                // authorization rows of other document kinds out.
                switch (iTypeId)
                {
                    // Test Definition
                    case QCScreen.TestDefinition:
                        // Test definitions come from a master table and report the sample size as
                        // the quantity; the readuncommitted hint lets the read see rows from
                        // transactions that have not committed yet.
                        strQuery = @"select iTestDefHeaderId as documentId,sDocNo as documentNo,iDate as date,iQualityControlScreenTypeId,dSampleSize as quantity,
                                                tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                from mQC_TestDefinitionHeader with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=mQC_TestDefinitionHeader.iTestDefHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=1
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                --join mFixA_FixedAsset on mFixA_FixedAsset.iMasterId=mQC_TestDefinitionHeader.iAssetId
                                                JOIN mSec_Users on mSec_Users.iUserId=mQC_TestDefinitionHeader.iUserId
                                                Where tCore_QualityControlAuthUser.iStatus=0 
                                                and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end --and mQC_TestDefinitionHeader.iStatus!=5 ";
                        break;

                    //Testing Header
                    case QCScreen.Requisition:
                        // Requisitions report the available quantity as the quantity.
                        strQuery = @"select iReqHeaderId  as documentId,sRequisitionNo as documentNo,iDate as date,iQualityControlScreenTypeId,dQtyAvailable as quantity,tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                    from tQC_RequisitionHeader_0 with (readuncommitted)
                                                    JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=tQC_RequisitionHeader_0.iReqHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=3
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId

                                                    JOIN mSec_Users on mSec_Users.iUserId=tQC_RequisitionHeader_0.iUserId
                                                    where tCore_QualityControlAuthUser.iStatus=0 
                                                    and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end --and mFixA_AssetChgValHeader_0.iStatus!=5 ";
                        break;
                    // Test Results
                    case QCScreen.TestResults:
                        // Test results report the quantity tested as the quantity.
                        strQuery = @"select iTestHeaderId as documentId,sDocNo as documentNo,iDate as date,iQualityControlScreenTypeId,dQtyTested as quantity,tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                    from tQC_TestingHeader_0 with (readuncommitted)
                                                    JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=tQC_TestingHeader_0.iTestHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=4
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    JOIN mSec_Users on mSec_Users.iUserId=tQC_TestingHeader_0.iUserId
                                                    where tCore_QualityControlAuthUser.iStatus=0 and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end --and mFixA_AssetChgValHeader_0.iStatus!=5 ";
                        break;
                    //Total Test
                    case QCScreen.TotalTest:
                        // Total tests report their available quantity, from a float column, as the
                        // quantity.
                        strQuery = @"select iTotalTestHeaderId as documentId,sDocNo  as documentNo,iDate as date,iQualityControlScreenTypeId,
                                                    fQtyAvailable  as quantity,tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 

                                                    from tQC_TotalTestHeader_0 with (readuncommitted)

                                                    JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=tQC_TotalTestHeader_0.iTotalTestHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=6
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    JOIN mSec_Users on mSec_Users.iUserId=tQC_TotalTestHeader_0.iUserId
                                                    where tCore_QualityControlAuthUser.iStatus=0 and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end --and mFixA_AssetCapitalization.iStatus!=5
                                                     ";
                        break;
                    // QtyBreakup
                    case QCScreen.QuantityBreakup:
                        // Quantity breakups report the header quantity as the quantity.
                        strQuery = @"select iBreakUpId as documentId,sDocNo as documentNo,iDate as date,iQualityControlScreenTypeId,fQuantity as quantity,tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                from tQC_QuantityBreakupHeader_0 with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=tQC_QuantityBreakupHeader_0.iBreakUpId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=7
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                JOIN mSec_Users on mSec_Users.iUserId=tQC_QuantityBreakupHeader_0.iUserId
                                                where tCore_QualityControlAuthUser.iStatus=0 and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end --and mFixA_AssetTransfer_0.iStatus!=5 ";
                        break;

                    // Modify Results
                    case QCScreen.ModifyResults:
                        // Modified results have no quantity column, so the query returns a
                        // constant 0, and the document id comes from the table's id column.
                        strQuery = @"select id as documentId,sDocNo as documentNo,iDate as date,iQualityControlScreenTypeId,0 as quantity,tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                from tQC_ModifyResult_0 with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=tQC_ModifyResult_0.id and [tCore_QualityControlAuth].iQualityControlScreenTypeId=5
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                JOIN mSec_Users on mSec_Users.iUserId=tQC_ModifyResult_0.iUserId
                                                where tCore_QualityControlAuthUser.iStatus=0 and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end --and mFixA_AssetDisposalHeader_0.iStatus!=5  ";
                        break;
                    default:

                        break;
                }
            }
            else
            {
                // The production queries read the production authorization tables and alias
                // iProductionScreenTypeId as iQualityControlScreenTypeId, so the same mapping
                // below fills QCScreenTypeId with the production screen type; each of them returns
                // 0 as quantity.
                switch (iProductionScreenId)
                {
                    // PIO List
                    case ProductionScreen.PIO:
                        strQuery = @"select iPIOId as documentId,sDocNo as documentNo,iDate as date,iProductionScreenTypeId iQualityControlScreenTypeId,0 as quantity,
                                                        [tCore_ProductionAuth].iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                        from tMrp_PIO_0 with (readuncommitted)
                                                        JOIN [tCore_ProductionAuth] ON [tCore_ProductionAuth].iDocumentId=tMrp_PIO_0.iPIOId and [tCore_ProductionAuth].iProductionScreenTypeId=14
                                                        JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = [tCore_ProductionAuth].iAuthId
                                                        JOIN mSec_Users on mSec_Users.iUserId=tMrp_PIO_0.iUserId
                                                        Where tCore_productionAuthUser.iStatus=0 
                                                        and tCore_productionAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end ";
                        break;
                    // Bom List
                    case ProductionScreen.BomHeader:
                        // Bills of material have no document number or document date here, so the
                        // code column stands in as the number and the creation date as the date.
                        strQuery = @" select iBomId as documentId,sCode as documentNo,mMRP_BomHeader.iCreatedDate as date,iProductionScreenTypeId iQualityControlScreenTypeId,0 as quantity,
                                                [tCore_ProductionAuth].iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                from mMRP_BomHeader with (readuncommitted)
                                                JOIN [tCore_ProductionAuth] ON [tCore_ProductionAuth].iDocumentId=mMRP_BomHeader.iBomId and [tCore_ProductionAuth].iProductionScreenTypeId=11
                                                JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = [tCore_ProductionAuth].iAuthId
                                                JOIN mSec_Users on mSec_Users.iUserId=mMRP_BomHeader.iUserId
                                                Where tCore_productionAuthUser.iStatus=0 
                                                and tCore_productionAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end ";
                        break;
                    // Routing List
                    case ProductionScreen.RoutingHeader:
                        // Routings use the same code and creation date columns as bills of
                        // material.
                        strQuery = @"select iRoutingId as documentId,sCode as documentNo,mMRP_RoutingHeader.iCreatedDate as date,iProductionScreenTypeId iQualityControlScreenTypeId,0 as quantity,
                                                [tCore_ProductionAuth].iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                from mMRP_RoutingHeader with (readuncommitted)
                                                JOIN [tCore_ProductionAuth] ON [tCore_ProductionAuth].iDocumentId=mMRP_RoutingHeader.iRoutingId and [tCore_ProductionAuth].iProductionScreenTypeId=21
                                                JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = [tCore_ProductionAuth].iAuthId
                                                JOIN mSec_Users on mSec_Users.iUserId=mMRP_RoutingHeader.iUserId
                                                Where tCore_productionAuthUser.iStatus=0 
                                                and tCore_productionAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end  ";
                        break;
                    //Production Order List
                    case ProductionScreen.ProductionOrder:
                        // Production orders carry a real order number and document date, qualified
                        // with the table name because the joined tables can carry columns of the
                        // same name.
                        strQuery = @"select iProdOrderId as documentId,sProdOrderNo as documentNo,tMrp_ProdOrder_0.iDate as date,iProductionScreenTypeId iQualityControlScreenTypeId,0 as quantity,
                                                [tCore_ProductionAuth].iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                from tMrp_ProdOrder_0 with (readuncommitted)
                                                JOIN [tCore_ProductionAuth] ON [tCore_ProductionAuth].iDocumentId=tMrp_ProdOrder_0.iProdOrderId and [tCore_ProductionAuth].iProductionScreenTypeId=8
                                                JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = [tCore_ProductionAuth].iAuthId
                                                JOIN mSec_Users on mSec_Users.iUserId=tMrp_ProdOrder_0.iUserId
                                                Where tCore_productionAuthUser.iStatus=0 
                                                and tCore_productionAuthUser.iRoleOrUserId= Case When bRole = 1 then @iRoleId else @iUserId end ";
                        break;
                }
            }

            // strQuery is only filled in for the listed screens; for any other QCScreen or
            // ProductionScreen it stays empty and the command is built from an empty string, so a
            // new screen must get its own case here.
            cmd = m_objDB.GetSqlStringCommand(strQuery);
            // Both parameters are added for every screen, since each query's CASE expression names
            // both @iRoleId and @iUserId.
            m_objDB.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
            m_objDB.AddInParameter(cmd, "@iRoleId", DbType.Int32, iRoleId);

            // Nothing is cached; each call reads the current pending rows straight from the
            // database.
            IDataReader reader = m_objDB.ExecuteReader(cmd);
            // Each row becomes one entry in result order; a DBNull in any converted column makes
            // Convert throw, which the catch below turns into a null result.
            while (reader.Read())
            {
                QualityControlApproveDetails objQualityControlApproveDetails = new QualityControlApproveDetails();
                objQualityControlApproveDetails.documentId = Convert.ToInt32(reader["documentId"]);
                objQualityControlApproveDetails.documentNo = reader["documentNo"].ToString();
                // The date column is read as an integer, not as a DateTime, so callers receive the
                // stored numeric date as is.
                objQualityControlApproveDetails.date = Convert.ToInt32(reader["date"]);
                // Convert.ToInt16 throws OverflowException for a screen type id above 32767, which
                // also ends in the catch.
                objQualityControlApproveDetails.QCScreenTypeId = Convert.ToInt16(reader["iQualityControlScreenTypeId"]);
                // Convert.ToInt32 rounds fractional quantities to the nearest whole number, with
                // halves going to the even number: a stored 2.5 becomes 2 and 3.7 becomes 4, so
                // the list never shows fractions.
                objQualityControlApproveDetails.quantity = Convert.ToInt32(reader["quantity"]);
                objQualityControlApproveDetails.AuthId = Convert.ToInt32(reader["iAuthId"]);
                objQualityControlApproveDetails.AuthNodeId = Convert.ToInt32(reader["iAuthNodeId"]);
                objQualityControlApproveDetails.UserId = Convert.ToInt32(reader["iUserId"]);
                objQualityControlApproveDetails.UserName = reader["sUserName"].ToString();
                QCList.Add(objQualityControlApproveDetails);
            }
            // The reader is closed after the last row, before the closing log entry is written.
            reader.Close();
        }
        catch (Exception exc)
        {
            // Only the message is passed back; the failure path returns before the second log
            // entry, so a failed call leaves just the first view entry in the log.
            strErrorMsg = exc.Message;
            return null;
        }

        //** Log
        if (_objLog != null)
        {
            // The same log object from the start is reused, with only ActionType changed to Entry,
            // so this entry keeps the module, screen, source and record ids set before the query.
            Focus.Common.BL.Utilities objUtil = new Focus.Common.BL.Utilities();
            _objLog.ActionId = LogActions.View;
            _objLog.ActionType = AuditActionType.Entry;
            iRetVal = objUtil.UpdateLog(_objLog, iCompanyId, iRetVal, m_objCalType);
        }

        // Reached only when the query and mapping succeeded; the list holds every pending document
        // found for this user or role on the chosen screen.
        return QCList;
    }
}
}
