using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// WorkFlow's members that no piece holds: the connection and transaction of the PDC
    /// discount save, the link-chain walk's flag, the settings files' reader, and the save,
    /// update and delete of a workflow (IWorkFlow). A workflow is its row in mCore_WorkFlow, its
    /// nodes (the documents, mCore_LinkNodes), its paths between them (mCore_LinkPath, id the
    /// from voucher type times 65536 with the to type, as ImportWorkFlow numbers them), each
    /// path's link fields and mapped fields, all in the tables of the company's year.
    /// </summary>
    public partial class WorkFlow
    {
        private DbConnection m_dbCon;
        private DbTransaction m_Trans;
        private bool mFlag;

        /// <summary>
        /// A settings file read into T (null when it is missing), as the questionnaire reads its
        /// files; problems go to strErrorMessage.
        /// </summary>
        private T XMLDeSerializer<T>(string strFileName, ref string strErrorMessage)
        {
            return (T)Questionnaire.XMLDeSerializer<T>(strFileName, ref strErrorMessage);
        }

        /// <summary>
        /// Saves a new workflow: its name (which no other workflow may have), its nodes numbered
        /// by level (UpdateSequence) and its paths with their fields, then rebuilds the pending and
        /// link views. ID is the new workflow's id.
        /// </summary>
        public WFReturnMessege SaveWorkFlow(WorkFlowInfo workflow, int iCompanyId)
        {
            WFReturnMessege objMsg = RunInTransaction(iCompanyId, new WFReturnMessege(), (iYearId, trans) =>
            {
                DbCommand cmd = m_db.GetSqlStringCommand(string.Format("SELECT COUNT(*) FROM mCore_WorkFlow_{0} WHERE sName = @sName", iYearId));
                m_db.AddInParameter(cmd, "@sName", DbType.String, workflow.WorkFlowName ?? string.Empty);
                if (Convert.ToInt32(m_db.ExecuteScalar(cmd, trans)) > 0)
                    return "Workflow name already exists";
                cmd = m_db.GetSqlStringCommand(string.Format(
                    @"DECLARE @iWorkFlowId INT = (SELECT ISNULL(MAX(iWorkFlowId), 0) + 1 FROM mCore_WorkFlow_{0})
                      INSERT INTO mCore_WorkFlow_{0}(iWorkFlowId, sName) VALUES(@iWorkFlowId, @sName)
                      SELECT @iWorkFlowId", iYearId));
                m_db.AddInParameter(cmd, "@sName", DbType.String, workflow.WorkFlowName ?? string.Empty);
                workflow.WorkFlowId = Convert.ToInt32(m_db.ExecuteScalar(cmd, trans));

                SaveNodesAndPaths(workflow, iYearId, trans);
                CreateLinkViews(iYearId, trans);
                return null;
            });
            if (objMsg.Saved)
                objMsg.ID = workflow.WorkFlowId;
            return objMsg;
        }

        /// <summary>
        /// Saves an edited workflow: its name, and its nodes and paths in place of those it had
        /// when loaded (lstPreNodeId, lstPreLinkId; a path keeps its id, so the documents already
        /// linked through it stay linked), then rebuilds the pending and link views.
        /// </summary>
        public WFReturnMessege UpdateWorkFlow(WorkFlowInfo wf, List<int> lstPreLinkId, List<int> lstPreNodeId, int iCompanyId)
        {
            WFReturnMessege objMsg = RunInTransaction(iCompanyId, new WFReturnMessege(), (iYearId, trans) =>
            {
                DbCommand cmd = m_db.GetSqlStringCommand(string.Format("SELECT COUNT(*) FROM mCore_WorkFlow_{0} WHERE sName = @sName AND iWorkFlowId <> @iWorkFlowId", iYearId));
                m_db.AddInParameter(cmd, "@sName", DbType.String, wf.WorkFlowName ?? string.Empty);
                m_db.AddInParameter(cmd, "@iWorkFlowId", DbType.Int32, wf.WorkFlowId);
                if (Convert.ToInt32(m_db.ExecuteScalar(cmd, trans)) > 0)
                    return "Workflow name already exists";
                cmd = m_db.GetSqlStringCommand(string.Format("UPDATE mCore_WorkFlow_{0} SET sName = @sName WHERE iWorkFlowId = @iWorkFlowId", iYearId));
                m_db.AddInParameter(cmd, "@sName", DbType.String, wf.WorkFlowName ?? string.Empty);
                m_db.AddInParameter(cmd, "@iWorkFlowId", DbType.Int32, wf.WorkFlowId);
                m_db.ExecuteNonQuery(cmd, trans);

                DeletePaths(iYearId, lstPreLinkId ?? new List<int>(), trans);
                foreach (int iNodeId in lstPreNodeId ?? new List<int>())
                {
                    cmd = m_db.GetSqlStringCommand(string.Format("DELETE FROM mCore_LinkNodes_{0} WHERE iLinkId = @iLinkId", iYearId));
                    m_db.AddInParameter(cmd, "@iLinkId", DbType.Int32, iNodeId);
                    m_db.ExecuteNonQuery(cmd, trans);
                }
                SaveNodesAndPaths(wf, iYearId, trans);
                CreateLinkViews(iYearId, trans);
                return null;
            });
            if (objMsg.Saved)
                objMsg.ID = wf.WorkFlowId;
            return objMsg;
        }

        /// <summary>
        /// Deletes a workflow with its nodes, paths and their fields; refused while a document is
        /// linked through one of its paths.
        /// </summary>
        public WFReturnMessege DeleteWorkFlow(int iWorkFlowId, int iCompanyId)
        {
            return RunInTransaction(iCompanyId, new WFReturnMessege { ID = iWorkFlowId }, (iYearId, trans) =>
            {
                DbCommand cmd = m_db.GetSqlStringCommand(string.Format(
                    @"SELECT COUNT(*) FROM tCore_Links_{0} WHERE iLinkId IN (SELECT iLinkPathId FROM mCore_LinkPath_{0} WHERE iWorkFlowId = @iWorkFlowId)", iYearId));
                m_db.AddInParameter(cmd, "@iWorkFlowId", DbType.Int32, iWorkFlowId);
                if (Convert.ToInt32(m_db.ExecuteScalar(cmd, trans)) > 0)
                    return "Documents are linked through this workflow";
                cmd = m_db.GetSqlStringCommand(string.Format(
                    @"DECLARE @Paths TABLE(iLinkPathId INT, iFromLinkId INT, iToLinkId INT)
                      INSERT INTO @Paths SELECT iLinkPathId, iFromLinkId, iToLinkId FROM mCore_LinkPath_{0} WHERE iWorkFlowId = @iWorkFlowId
                      DELETE FROM mCore_MapLinkFields_{0} WHERE iLinkPathId IN (SELECT iLinkPathId FROM @Paths)
                      DELETE FROM mCore_LinkFields_{0} WHERE iLinkPathId IN (SELECT iLinkPathId FROM @Paths)
                      DELETE FROM mCore_LinkPath_{0} WHERE iWorkFlowId = @iWorkFlowId
                      DELETE FROM mCore_LinkNodes_{0} WHERE iLinkId IN (SELECT iFromLinkId FROM @Paths UNION SELECT iToLinkId FROM @Paths)
                      DELETE FROM mCore_WorkFlow_{0} WHERE iWorkFlowId = @iWorkFlowId", iYearId));
                m_db.AddInParameter(cmd, "@iWorkFlowId", DbType.Int32, iWorkFlowId);
                m_db.ExecuteNonQuery(cmd, trans);
                return null;
            });
        }

        /// <summary>
        /// Runs fnWork (given the company's year and the transaction) in one transaction of the
        /// company's database: committed and Saved when it returns null; rolled back with its
        /// message as ErrorMessege when it returns one (a refusal), or with the error's message.
        /// </summary>
        private WFReturnMessege RunInTransaction(int iCompanyId, WFReturnMessege objMsg, Func<int, DbTransaction, string> fnWork)
        {
            int iYearId = FConvert.GetYearId(iCompanyId);
            m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            using (DbConnection con = m_db.CreateConnection())
            {
                con.Open();
                DbTransaction trans = con.BeginTransaction();
                try
                {
                    string strRefusal = fnWork(iYearId, trans);
                    if (strRefusal != null)
                    {
                        trans.Rollback();
                        objMsg.ErrorMessege = strRefusal;
                        return objMsg;
                    }
                    trans.Commit();
                    objMsg.Saved = true;
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    objMsg.ErrorMessege = ex.Message;
                }
            }
            return objMsg;
        }

        /// <summary>
        /// Deletes paths with their link and mapped fields.
        /// </summary>
        private void DeletePaths(int iYearId, List<int> lstPathIds, DbTransaction trans)
        {
            foreach (int iPathId in lstPathIds)
            {
                DbCommand cmd = m_db.GetSqlStringCommand(string.Format(
                    @"DELETE FROM mCore_MapLinkFields_{0} WHERE iLinkPathId = @iLinkPathId
                      DELETE FROM mCore_LinkFields_{0} WHERE iLinkPathId = @iLinkPathId
                      DELETE FROM mCore_LinkPath_{0} WHERE iLinkPathId = @iLinkPathId", iYearId));
                m_db.AddInParameter(cmd, "@iLinkPathId", DbType.Int32, iPathId);
                m_db.ExecuteNonQuery(cmd, trans);
            }
        }

        /// <summary>
        /// Writes a workflow's nodes (new ids, numbered by level) and its paths between them: a
        /// path's ends are the nodes it names, found by their ids as the designer gave them (else
        /// by the voucher types), with its options, link fields and mapped fields.
        /// </summary>
        private void SaveNodesAndPaths(WorkFlowInfo wf, int iYearId, DbTransaction trans)
        {
            LinkNodes[] arrNodes = wf.LinkInfo ?? new LinkNodes[0];
            LinkPath[] arrPaths = wf.LinkPath ?? new LinkPath[0];
            if (arrNodes.Length > 0)
                UpdateSequence(wf);
            Dictionary<int, int> dicNewNodeIds = new Dictionary<int, int>();
            foreach (LinkNodes objNode in arrNodes)
            {
                DbCommand cmd = m_db.GetSqlStringCommand(string.Format(
                    @"DECLARE @iLinkId INT = (SELECT ISNULL(MAX(iLinkId), 0) + 1 FROM mCore_LinkNodes_{0})
                      INSERT INTO mCore_LinkNodes_{0}(iLinkId, iXPos, iYPos, iNodeSeq, iVoucherType) VALUES(@iLinkId, @iXPos, @iYPos, @iNodeSeq, @iVoucherType)
                      SELECT @iLinkId", iYearId));
                m_db.AddInParameter(cmd, "@iXPos", DbType.Int32, objNode.XPOS);
                m_db.AddInParameter(cmd, "@iYPos", DbType.Int32, objNode.YPOS);
                m_db.AddInParameter(cmd, "@iNodeSeq", DbType.Int32, objNode.NodeSeq);
                m_db.AddInParameter(cmd, "@iVoucherType", DbType.Int32, objNode.VoucherType);
                int iNewId = Convert.ToInt32(m_db.ExecuteScalar(cmd, trans));
                dicNewNodeIds[objNode.LinkId] = iNewId;
                objNode.LinkId = iNewId;
            }
            foreach (LinkPath objPath in arrPaths)
            {
                objPath.FromLinkId = dicNewNodeIds.ContainsKey(objPath.FromLinkId) ? dicNewNodeIds[objPath.FromLinkId]
                    : arrNodes.Where(p => p.VoucherType == objPath.FVoucher).Select(p => p.LinkId).LastOrDefault();
                objPath.ToLinkId = dicNewNodeIds.ContainsKey(objPath.ToLinkId) ? dicNewNodeIds[objPath.ToLinkId]
                    : arrNodes.Where(p => p.VoucherType == objPath.TVoucher).Select(p => p.LinkId).LastOrDefault();
                objPath.LinkPathId = (objPath.FVoucher << 16) | objPath.TVoucher;
                objPath.WorkFlowId = wf.WorkFlowId;

                DbCommand cmd = m_db.GetSqlStringCommand(string.Format(
                    @"INSERT INTO mCore_LinkPath_{0}(iLinkPathId, iWorkFlowId, iFromLinkId, iToLinkId, iLinkValue, iLoadPendingDoc, iLoadField, iRelatesTo,
                      fNegativeTolerance, iAutoClose, iActions, bRaiseLinkDoc, bLinkCannotExceedBaseValue, bBaseDocCannotEdited, bUseLinkForLoading,
                      bLoadBaseDocDtlsAtLinking, bCloseLinkAfterDueDt, bLinkIsOptional, bDoNotClubCommonBase, bDoNotAllowSelection, bRecheckBeforeSaving,
                      iToleranceType, bLinkIsMandatory, bCheckStock, fTolerance, iMaintainLink, bDonotupdatelinkunlessQCisdone, bAllowBackDatedLinking,
                      bConsolidateondocument, bUseItemWisetolerance)
                      VALUES(@iLinkPathId, @iWorkFlowId, @iFromLinkId, @iToLinkId, @iLinkValue, @iLoadPendingDoc, @iLoadField, @iRelatesTo,
                      @fNegativeTolerance, @iAutoClose, @iActions, @bRaiseLinkDoc, @bLinkCannotExceedBaseValue, @bBaseDocCannotEdited, @bUseLinkForLoading,
                      @bLoadBaseDocDtlsAtLinking, @bCloseLinkAfterDueDt, @bLinkIsOptional, @bDoNotClubCommonBase, @bDoNotAllowSelection, @bRecheckBeforeSaving,
                      @iToleranceType, @bLinkIsMandatory, @bCheckStock, @fTolerance, @iMaintainLink, @bDonotupdatelinkunlessQCisdone, @bAllowBackDatedLinking,
                      @bConsolidateondocument, @bUseItemWisetolerance)", iYearId));
                object[,] arrValues = {
                    { "@iLinkPathId", objPath.LinkPathId }, { "@iWorkFlowId", objPath.WorkFlowId }, { "@iFromLinkId", objPath.FromLinkId },
                    { "@iToLinkId", objPath.ToLinkId }, { "@iLinkValue", objPath.LinkValue }, { "@iLoadPendingDoc", objPath.LoadPendingDoc },
                    { "@iLoadField", objPath.LoadField }, { "@iRelatesTo", objPath.RelatesTo }, { "@fNegativeTolerance", objPath.NegativeTolerance },
                    { "@iAutoClose", objPath.AutoClose }, { "@iActions", objPath.Actions }, { "@bRaiseLinkDoc", objPath.RaiseLinkDoc },
                    { "@bLinkCannotExceedBaseValue", objPath.LinkCannotExceedBase }, { "@bBaseDocCannotEdited", objPath.BaseDocCannotEdited },
                    { "@bUseLinkForLoading", objPath.UseLinkForLoading }, { "@bLoadBaseDocDtlsAtLinking", objPath.LoadBaseDocDtlsAtLinking },
                    { "@bCloseLinkAfterDueDt", objPath.CloseLinkAfterDueDt }, { "@bLinkIsOptional", objPath.LinkIsOptional },
                    { "@bDoNotClubCommonBase", objPath.DoNotClubCommonBase }, { "@bDoNotAllowSelection", objPath.DoNotAllowSelection },
                    { "@bRecheckBeforeSaving", objPath.RecheckBeforeSaving }, { "@iToleranceType", objPath.ToleranceType },
                    { "@bLinkIsMandatory", objPath.LinkIsMandatory }, { "@bCheckStock", objPath.Checkstockwhilelinking ? 1 : 0 },
                    { "@fTolerance", objPath.PositiveTolerance }, { "@iMaintainLink", objPath.MaintainLink },
                    { "@bDonotupdatelinkunlessQCisdone", objPath.DonotupdatelinkunlessQCisdone }, { "@bAllowBackDatedLinking", objPath.Allowbackdatedlinking ? 1 : 0 },
                    { "@bConsolidateondocument", objPath.Consolidateondocument ? 1 : 0 }, { "@bUseItemWisetolerance", objPath.UseItemWisetolerance ? 1 : 0 } };
                for (int i = 0; i < arrValues.GetLength(0); i++)
                    m_db.AddInParameter(cmd, (string)arrValues[i, 0], arrValues[i, 1] is decimal ? DbType.Decimal : DbType.Int32, arrValues[i, 1]);
                m_db.ExecuteNonQuery(cmd, trans);

                foreach (LinkFields objField in objPath.LinkFields ?? new LinkFields[0])
                {
                    cmd = m_db.GetSqlStringCommand(string.Format("INSERT INTO mCore_LinkFields_{0}(iLinkPathId, iFieldId) VALUES(@iLinkPathId, @iFieldId)", iYearId));
                    m_db.AddInParameter(cmd, "@iLinkPathId", DbType.Int32, objPath.LinkPathId);
                    m_db.AddInParameter(cmd, "@iFieldId", DbType.Int32, objField.FieldId);
                    m_db.ExecuteNonQuery(cmd, trans);
                }
                foreach (MapLinkFields objMap in objPath.MapLinkFields ?? new MapLinkFields[0])
                {
                    cmd = m_db.GetSqlStringCommand(string.Format(
                        "INSERT INTO mCore_MapLinkFields_{0}(iLinkPathId, iBaseFieldId, iLinkFieldId, iBaseVoucherTypeId) VALUES(@iLinkPathId, @iBaseFieldId, @iLinkFieldId, @iBaseVoucherTypeId)", iYearId));
                    m_db.AddInParameter(cmd, "@iLinkPathId", DbType.Int32, objPath.LinkPathId);
                    m_db.AddInParameter(cmd, "@iBaseFieldId", DbType.Int32, objMap.BaseFieldId);
                    m_db.AddInParameter(cmd, "@iLinkFieldId", DbType.Int32, objMap.LinkFieldId);
                    m_db.AddInParameter(cmd, "@iBaseVoucherTypeId", DbType.Int32, objMap.BaseVoucherTypeId);
                    m_db.ExecuteNonQuery(cmd, trans);
                }
            }
        }

        /// <summary>
        /// Rebuilds the pending documents' views and the link views (for iRelatesTo 1 and 2), as
        /// ImportWorkFlow does after its inserts.
        /// </summary>
        private void CreateLinkViews(int iYearId, DbTransaction trans)
        {
            DbCommand cmd = m_db.GetStoredProcCommand("pCore_CreatePendingViews_" + iYearId);
            m_db.ExecuteNonQuery(cmd, trans);
            for (int iRelates = 1; iRelates <= 2; iRelates++)
            {
                cmd = m_db.GetStoredProcCommand("pCore_CreateLinksViews_" + iYearId);
                m_db.AddInParameter(cmd, "@iRelatesTo", DbType.Int32, iRelates);
                m_db.ExecuteNonQuery(cmd, trans);
            }
        }
    }
}
