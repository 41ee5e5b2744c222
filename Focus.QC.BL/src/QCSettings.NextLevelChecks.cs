/*
 * Answers questions about a multi-level authorization chain and records status changes on it, for
 * quality-control and production documents. Each read query starts from one authorization detail
 * node and uses subqueries on mCore_AuthorizationDetails_0 to find that node's level and
 * authorization. The queries then look either one level up (iLevel+1) or across every node of the
 * same level. Status writes go to tCore_QualityControlAuth or tCore_ProductionAuth inside a
 * transaction the caller supplies. The methods share the m_objDB data access member and format
 * integer ids straight into SQL text. Failures are caught and reported through the ref strError
 * string, never thrown.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
#region "Focus Namespaces"
using Focus;
using DataStructs = Focus.QC.DataStructs;

#endregion
namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        /// <summary>
        /// Returns true when the next level of the same authorization (the node's iLevel plus one)
        /// already has tCore_QualityControlAuth rows for this QC document and screen type. Example:
        /// a node at level 2 of authorization 5 matches rows for level-3 nodes of authorization 5
        /// with the same iDocumentId and iQualityControlScreenTypeId. A false result can mean
        /// either that no such rows exist or that the query failed, so callers must also check
        /// strError.
        /// </summary>
        private bool CheckNextLevelAlreadyInserted(int iAuthorizationDetailId, DataStructs.QualityControlAuth objQCA, ref string strError)
        {
            try
            {
                string strQuery = "";
                // Placeholders are {0} the node id (used twice, for the level and for the
                // authorization), {1} the screen type enum cast to int, and {2} objQCA.DocumentId.
                // If the node id is not found, the level subquery yields NULL, the iLevel
                // comparison matches nothing, and the method returns false. ReadUncommitted reads
                // without taking shared locks, so rows from transactions that are still open are
                // visible too.
                strQuery = string.Format(@"Select iAuthorizationDetailId 
                                        from mCore_AuthorizationDetails_0  with (ReadUncommitted) 
                                        inner join tCore_QualityControlAuth with (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_QualityControlAuth.iAuthNodeId
                                        where iLevel=(
                                        Select iLevel+1 from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        and mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0 
                                        with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        and tCore_QualityControlAuth.iDocumentId={2} and iQualityControlScreenTypeId={1}  ", iAuthorizationDetailId, (int)objQCA.QCScreenType, objQCA.DocumentId);

                IDataReader objSqlDR = null;
                DbCommand objSqlCmd = null;
                objSqlCmd = null;
                objSqlCmd = m_objDB.GetSqlStringCommand(strQuery);
                // A CommandTimeout of 0 lets the command run with no time limit.
                objSqlCmd.CommandTimeout = 0;
                // Only the existence of rows matters for the return value, so any non-empty result
                // set makes the method return true.
                objSqlDR = m_objDB.ExecuteReader(objSqlCmd);
                string strNodeIds = string.Empty;
                bool bExists = false;
                while (objSqlDR.Read())
                {
                    // bExists also serves as the separator flag, so a comma goes only before the
                    // second and later ids. For ids 14 and 15 the string becomes "14,15".
                    if (bExists)
                        strNodeIds += ",";
                    strNodeIds += objSqlDR["iAuthorizationDetailId"];
                    bExists = true;
                }
                // The reader is closed before returning so the connection behind it is released on
                // the normal path. An exception thrown inside the loop skips this call.
                objSqlDR.Close();
                return bExists;
            }
            catch (Exception ex)
            {
                // Any exception, from building the command through reading, ends here. The message
                // goes to the caller and the result is false.
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns true when the authorization that owns the given node defines at least one node
        /// at the next level (iLevel plus one). It reads only the authorization definition, not any
        /// QC or production auth rows. A false result means the node is on the last level, the node
        /// id is unknown, or the query failed; strError tells the last case apart.
        /// </summary>
        private bool DoesNextLevelExists(int iAuthorizationDetailId, ref string strError)
        {
            try
            {
                string strQuery = "";
                // The CASE turns the count into 0 or 1. For example, if authorization 5 has two
                // level-3 nodes and the given node is at level 2, the count is 2 and the query
                // returns 1.
                strQuery = string.Format(@"Select case when count(*)>0 then 1 else 0 end  LevelExists from mCore_AuthorizationDetails_0  with (ReadUncommitted) 
                                    where iLevel=(
                                    Select iLevel+1 from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                    and mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0})
                                    ", iAuthorizationDetailId);

                DbCommand objSqlCmd = null;
                objSqlCmd = m_objDB.GetSqlStringCommand(strQuery);
                objSqlCmd.CommandTimeout = 0;
                // ExecuteScalar returns the single LevelExists value. Convert.ToBoolean maps the
                // integer 1 to true and 0 to false.
                return Convert.ToBoolean(m_objDB.ExecuteScalar(objSqlCmd));

            }
            catch (Exception ex)
            {
                // The error text is handed back and false returned, so a failure looks like "no
                // next level" unless strError is checked.
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Decides whether the node's current level is satisfied for one document line, so the item
        /// can move to the next level. iPriceBookId is matched against iDocumentId and iSequenceNo
        /// against iDetailId of the auth rows. The rows checked are those of every node at the same
        /// level and authorization as the given node, not only that node. Each query returns
        /// FlagStatus, 1 or 0, and the method converts it to bool. Failures return false and set
        /// strError.
        /// </summary>
        private bool CheckCanGoToNextLevel(int iAuthorizationDetailId, int iPriceBookId, int iSequenceNo, ref string strError, int iProdScreenType)
        {
            try
            {
                string strQuery = string.Empty;
                // A zero iProdScreenType selects the quality-control table
                // tCore_QualityControlAuth. Any other value selects tCore_ProductionAuth.
                if (iProdScreenType == 0)
                {
                    // The case is picked from the iQCScreenType member, not from a parameter. That
                    // member must therefore be set to the matching screen before this call.
                    switch (iQCScreenType)
                    {
                        case DataStructs.QCScreen.CategorywiseTestheader:
                            // bAllinLevel comes from mCore_AuthAllLevelsCheck_0 for the node and
                            // its level. When it is 0, one row with iStatus 1 is enough; when it
                            // is 1, every row must have iStatus 1. Example with three rows having
                            // statuses 1, 0 and 2: the sum is 1, so "any" mode gives 1 and "all"
                            // mode gives 0 because 1 is not 3. The inner join to
                            // mQC_TestDefinitionHeader keeps only auth rows whose document id
                            // exists as a test definition header.
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                        case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                        else 
                                        case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                        from tCore_QualityControlAuth with (ReadUncommitted)
                                        inner join mQC_TestDefinitionHeader  testDefinition with (ReadUncommitted) on testDefinition.iTestDefHeaderId=tCore_QualityControlAuth.iDocumentId --and isnull(testDefinition.iStatus,0)=0
                                        inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                        inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                        where tCore_QualityControlAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                        (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                        mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        ) and tCore_QualityControlAuth.iDocumentId = {1} and tCore_QualityControlAuth.iDetailId = {2}
                                        group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;
                        // This query is the same as the test definition case. The only difference
                        // is that the document id must exist in
                        // tQC_RequisitionHeader_0.iReqHeaderId.
                        case DataStructs.QCScreen.EOITestResult:
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                                else 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                                from tCore_QualityControlAuth with (ReadUncommitted)
                                                inner join tQC_RequisitionHeader_0  QualityControl with (ReadUncommitted) on QualityControl.iReqHeaderId=tCore_QualityControlAuth.iDocumentId --and isnull(QualityControl.iStatus,0)=0
                                                inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                                where tCore_QualityControlAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                                (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                                mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                                ) and tCore_QualityControlAuth.iDocumentId = {1} and tCore_QualityControlAuth.iDetailId = {2}
                                                group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;
                        // This query is the same rule, but the document id is checked against
                        // tQC_TestingHeader_0.iTestHeaderId.
                        case DataStructs.QCScreen.FinalTestresult:
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                                else 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                                from tCore_QualityControlAuth with (ReadUncommitted)
                                                inner join tQC_TestingHeader_0  QualityControl with (ReadUncommitted) on QualityControl.iTestHeaderId=tCore_QualityControlAuth.iDocumentId --and isnull(QualityControl.iStatus,0)=0
                                                inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                                where tCore_QualityControlAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                                (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                                mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                                ) and tCore_QualityControlAuth.iDocumentId = {1} and tCore_QualityControlAuth.iDetailId = {2}
                                                group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;
                        // This query is the same rule, but the document id is checked against
                        // tQC_TotalTestHeader_0.iTotalTestHeaderId.
                        case DataStructs.QCScreen.TotalTestResult:
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                                else 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                                from tCore_QualityControlAuth with (ReadUncommitted)
                                                inner join tQC_TotalTestHeader_0  QualityControl with (ReadUncommitted) on QualityControl.iTotalTestHeaderId=tCore_QualityControlAuth.iDocumentId --and isnull(QualityControl.iStatus,0)=0
                                                inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                                where tCore_QualityControlAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                                (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                                mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                                ) and tCore_QualityControlAuth.iDocumentId = {1} and tCore_QualityControlAuth.iDetailId = {2}
                                                group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;
                        // This query is the same rule, but the document id is checked against
                        // tQC_QuantityBreakupHeader_0.iBreakUpId.
                        case DataStructs.QCScreen.QuantityBreakup:
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                                else 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                                from tCore_QualityControlAuth with (ReadUncommitted)
                                                inner join tQC_QuantityBreakupHeader_0  QualityControl with (ReadUncommitted) on QualityControl.iBreakUpId=tCore_QualityControlAuth.iDocumentId --and isnull(QualityControl.iStatus,0)=0
                                                inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                                where tCore_QualityControlAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                                (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                                mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                                ) and tCore_QualityControlAuth.iDocumentId = {1} and tCore_QualityControlAuth.iDetailId = {2}
                                                group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;
                        // This query is the same rule, but the document id is checked against the
                        // id column of tQC_ModifyResult_0.
                        case DataStructs.QCScreen.TestResultModification:
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                                else 
                                                case when sum(case tCore_QualityControlAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                                from tCore_QualityControlAuth with (ReadUncommitted)
                                                inner join tQC_ModifyResult_0  QualityControl with (ReadUncommitted) on QualityControl.id=tCore_QualityControlAuth.iDocumentId --and isnull(QualityControl.iStatus,0)=0
                                                inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                                where tCore_QualityControlAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                                (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                                mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                                ) and tCore_QualityControlAuth.iDocumentId = {1} and tCore_QualityControlAuth.iDetailId = {2}
                                                group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;
                    }
                }
                else
                {
                    // The production branch picks its case from the iProductionScreenType member.
                    // The iProdScreenType argument only decides which branch runs.
                    switch (iProductionScreenType)
                    {
                        case DataStructs.ProductionScreen.ProductionMPP:
                            // This uses the same any/all FlagStatus rule as the QC queries,
                            // applied to tCore_ProductionAuth rows. The document id must exist in
                            // tMrp_PIO_0.iPIOId.
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                                    case when sum(case tCore_ProductionAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                                    else 
                                                    case when sum(case tCore_ProductionAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                                    from tCore_ProductionAuth with (ReadUncommitted)
                                                    inner join tMrp_PIO_0  Production with (ReadUncommitted) on Production.iPIOId=tCore_ProductionAuth.iDocumentId
                                                    inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                    inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                                    where tCore_ProductionAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                                    (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                                    mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                                    ) and tCore_ProductionAuth.iDocumentId = {1} and tCore_ProductionAuth.iDetailId = {2}
                                                    group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;

                        // This query is the same production rule, but the document id is checked
                        // against mMRP_BomHeader.iBomId.
                        case DataStructs.ProductionScreen.ProductionBOM:
                        strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                        case when sum(case tCore_ProductionAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                        else 
                                        case when sum(case tCore_ProductionAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                        from tCore_ProductionAuth with (ReadUncommitted)
                                        inner join mMRP_BomHeader  Production with (ReadUncommitted) on Production.iBomId=tCore_ProductionAuth.iDocumentId
                                        inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                        inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                        where tCore_ProductionAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                        (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                        mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        ) and tCore_ProductionAuth.iDocumentId = {1} and tCore_ProductionAuth.iDetailId = {2}
                                        group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;

                        // This query is the same production rule, but the document id is checked
                        // against mMRP_RoutingHeader.iRoutingId.
                        case DataStructs.ProductionScreen.ProductionRouting:
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                            case when sum(case tCore_ProductionAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                            else 
                                            case when sum(case tCore_ProductionAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                            from tCore_ProductionAuth with (ReadUncommitted)
                                            inner join mMRP_RoutingHeader  Production with (ReadUncommitted) on Production.iRoutingId=tCore_ProductionAuth.iDocumentId
                                            inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                            where tCore_ProductionAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                            (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                            mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                            ) and tCore_ProductionAuth.iDocumentId = {1} and tCore_ProductionAuth.iDetailId = {2}
                                            group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;

                        // This query is the same production rule, but the document id is checked
                        // against tMrp_ProdOrder_0.iProdOrderId.
                        case DataStructs.ProductionScreen.ProductionMaterial:
                            strQuery = string.Format(@"Select case bAllinLevel when 0 then 
                                            case when sum(case tCore_ProductionAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
                                            else 
                                            case when sum(case tCore_ProductionAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                            from tCore_ProductionAuth with (ReadUncommitted)
                                            inner join tMrp_ProdOrder_0  Production with (ReadUncommitted) on Production.iProdOrderId=tCore_ProductionAuth.iDocumentId
                                            inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                            where tCore_ProductionAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                            (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                            mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                            ) and tCore_ProductionAuth.iDocumentId = {1} and tCore_ProductionAuth.iDetailId = {2}
                                            group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                            break;
                    }

                }
                
                DbCommand objSqlCmd = null;
                objSqlCmd = null;
                // Whichever query was chosen runs as plain SQL text with no parameters. The ids
                // are already formatted into the string.
                objSqlCmd = m_objDB.GetSqlStringCommand(strQuery);
                objSqlCmd.CommandTimeout = 0;
                // ExecuteScalar reads only the first column of the first row. If the level's rows
                // carry different bAllinLevel values, only one group's FlagStatus decides the
                // result. When no auth rows match, there is no group and no row, so the null
                // result converts to false.
                return Convert.ToBoolean(m_objDB.ExecuteScalar(objSqlCmd));
            }
            catch (Exception ex)
            {
                // A failure is indistinguishable from "level not yet satisfied" except through
                // strError.
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Sets iStatus on every auth row with the given iAuthId, as part of the caller's
        /// transaction. The target table depends only on objProductionScreen. Errors are not
        /// rethrown, so the caller must inspect strError before committing Trans.
        /// </summary>
        private void UpdateAuthorizationStageStatus(int iStatus, int iAuthId, ref DbTransaction Trans, ref string strError, DataStructs.QualityControlAuth objQualityControlAuth, DataStructs.ProductionScreen objProductionScreen)
        {

            try
            {
                string strSQL = string.Empty;
                DbCommand objSqlCmd = null;
                // ProductionScreen.None means a quality-control item, which is updated in
                // tCore_QualityControlAuth. Any other production screen value updates
                // tCore_ProductionAuth instead.
                if (objProductionScreen == DataStructs.ProductionScreen.None)
                {
                    strSQL = string.Format(" update tCore_QualityControlAuth set iStatus={0} where iAuthId={1}", iStatus, iAuthId);
                }
                else
                {
                    strSQL = string.Format(" update tCore_ProductionAuth set iStatus={0} where iAuthId={1}",
                                        iStatus, iAuthId);
                }
                objSqlCmd = m_objDB.GetSqlStringCommand(strSQL);
                objSqlCmd.CommandTimeout = 0;
                // Passing Trans puts the update in the caller's transaction. It becomes permanent
                // only if that transaction is committed, and is undone with it on rollback.
                m_objDB.ExecuteNonQuery(objSqlCmd, Trans);

            }
            catch (Exception ex)
            {
                // The exception message is stored and the method returns normally. The transaction
                // is left open for the caller to roll back.
                strError = ex.Message;
            }
        }

    }
}
