/*
 * Copies workflow definitions out of a company's year-specific tables into an in-memory tree and
 * writes such a tree back in, and also holds two small helpers for vouchers and PDC discounts.
 * ExportWorkFlow reads every workflow row. For each one it then loads the link paths (with the
 * voucher type at each end), the nodes those paths touch, and each path's link fields and field
 * mappings. ImportWorkFlow takes that tree and handles each workflow on its own connection and
 * transaction: it removes a same-named workflow through DeleteWorkFlow, gives every row a new id,
 * and rebinds paths to the new node ids by voucher type. When a path carries no mappings,
 * SetDefaultMapping builds them by matching field names. Table names end in the year id from
 * FConvert.GetYearId, and the shared field m_db holds the database these methods use.
 */
namespace Focus.CoreMasters.BL
{
    #region USING DIRECTIVES
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Focus.Common.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.DatabaseFactory;
    using Focus.Pos.DataAccessLayer;
    using Focus.TranSettings.BL;
    using Focus.TranSettings.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.Masters.BL;
    using System.Text;
    #endregion
    public partial class WorkFlow : IWorkFlow
    {
        #region WORKFLOW
        /// <summary>
        /// Returns every workflow of the company's current year, each with its nodes (LinkInfo) and
        /// paths (LinkPath) filled in. If a query fails inside the connection block, iErrorNo
        /// becomes -1 and the workflows read so far are returned; those not yet reached have no
        /// link data. If the failure happens before that block, only strErrorMsg is set and null is
        /// returned, so callers must check for null as well as iErrorNo.
        /// </summary>
        public WorkFlowInfo[] ExportWorkFlow(Int32 iCompanyId, ref Int32 iErrorNo, ref string strErrorMsg)
        {

            // The year id picks the table suffix: for year id 5 the queries read mCore_WorkFlow_5,
            // mCore_LinkPath_5 and so on.
            Int32 iYearId = FConvert.GetYearId(iCompanyId);
            // m_db is an instance field, so this replaces any database an earlier call left there.
            // The helpers below only set it when it is null, so they reuse whatever this call
            // sets.
            m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                System.Data.Common.DbCommand cmd = null;
                // objWorkFlowInfo still points at the last workflow read when the loop ends, and
                // the catch block writes the error text onto that object.
                WorkFlowInfo objWorkFlowInfo = new WorkFlowInfo();
                List<WorkFlowInfo> objList = new List<WorkFlowInfo>();
                List<LinkNodes> objnodeslist = new List<LinkNodes>();
                LinkPath objLinkPathInfo = new LinkPath();
                List<LinkPath> objpathList = new List<LinkPath>();
                // One LinkFields object is created per field row inside the per-path loop. This
                // variable only holds the latest one.
                LinkFields objmapfieldsinfo = null;
                List<LinkFields> objmapfieldsList = new List<LinkFields>();
                // One connection serves every query in the export; each reader is closed before
                // the next command runs on it.
                using (System.Data.Common.DbConnection con = m_db.CreateConnection())
                {
                    try
                    {
                        con.Open();
                        {
                            string strSQl = "";
                            // Only names and ids are read in this first pass. The reader is
                            // drained and closed before any per-workflow query is issued.
                            strSQl = string.Format("SELECT sName, iWorkFlowId FROM mCore_WorkFlow_{0} ", iYearId);
                            cmd = m_db.GetSqlStringCommand(strSQl);
                            cmd.Connection = con;
                            System.Data.Common.DbDataReader reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                objWorkFlowInfo = new WorkFlowInfo();
                                objWorkFlowInfo.WorkFlowId = Convert.ToInt32(reader["iWorkFlowId"]);
                                objWorkFlowInfo.WorkFlowName = reader["sName"].ToString();
                                objList.Add(objWorkFlowInfo);
                            }
                            reader.Close();

                            WorkFlowInfo[] workflows = objList.ToArray();
                            // Second pass: for each workflow, load its paths, then the nodes at
                            // their ends, then the fields and mappings of each path, in that
                            // order.
                            for (int j = 0; j < workflows.Length; j++)
                            {
                                WorkFlowInfo objWorkFlow = workflows[j];

                                // New lists for each workflow keep nodes and paths from the
                                // previous workflow out of this one's arrays.
                                objnodeslist = new List<LinkNodes>();
                                objpathList = new List<LinkPath>();

                                objmapfieldsList = new List<LinkFields>();

                                // mCore_LinkNodes is joined twice, as FV and TV, to get the
                                // voucher type at the from and to ends. Import uses FrVoucher and
                                // ToVoucher to reconnect paths, because node ids are reassigned
                                // there. Because these are inner joins, a path whose node row is
                                // missing is not returned. Columns wrapped in isnull come back as
                                // 0 when empty.
                                strSQl = string.Format(@"select iLinkPathId,iWorkFlowId,iFromLinkId,FV.iVoucherType FrVoucher,iToLinkId,TV.iVoucherType ToVoucher,iLinkValue,iLoadPendingDoc,
                                                    iLoadField,iRelatesTo,
                                                    fNegativeTolerance,
                                                    iToleranceType,
                                                    iAutoClose,iActions,
                                                    bRaiseLinkDoc,bLinkCannotExceedBaseValue,bCloseLinkAfterDueDt,
                                                    bLinkIsOptional,bLinkIsMandatory,bRecheckBeforeSaving,bBaseDocCannotEdited,
                                                    bLoadBaseDocDtlsAtLinking,bDoNotClubCommonBase,bDoNotAllowSelection,bUseLinkForLoading,isnull(bCheckStock,0)bCheckStock,isnull(fTolerance,0)fTolerance,isnull(iMaintainLink,0)iMaintainLink,
                                                    isnull(bDonotupdatelinkunlessQCisdone,0)bDonotupdatelinkunlessQCisdone,isnull(bAllowBackDatedLinking,0)bAllowBackDatedLinking,isnull(bConsolidateondocument,0)bConsolidateondocument,isnull(bUseItemWisetolerance,0) bUseItemWisetolerance
                                                    from mCore_LinkPath_{0}
                                                    join (select * from mCore_LinkNodes_{0}) FV on FV.iLinkId=iFromLinkId
                                                    join (select * from mCore_LinkNodes_{0}) TV on TV.iLinkId=iToLinkId WHERE iWorkFlowId={1}", new object[] { iYearId, objWorkFlow.WorkFlowId });


                                // The command object from the workflow query is reused here; only
                                // its text changes.
                                cmd.CommandText = strSQl;
                                cmd.Connection = con;
                                reader = cmd.ExecuteReader();
                                while (reader.Read())
                                {
                                    objLinkPathInfo = new LinkPath();
                                    objLinkPathInfo.WorkFlowId = Convert.ToInt32(reader["iWorkFlowId"]);
                                    objLinkPathInfo.LinkPathId = Convert.ToInt32(reader["iLinkPathId"]);
                                    objLinkPathInfo.FromLinkId = Convert.ToInt32(reader["iFromLinkId"]);
                                    objLinkPathInfo.ToLinkId = Convert.ToInt32(reader["iToLinkId"]);
                                    // Convert.ToByte throws for values outside 0 to 255, and that
                                    // exception ends the export through the catch below.
                                    objLinkPathInfo.LinkValue = Convert.ToByte(reader["iLinkValue"]);
                                    objLinkPathInfo.LoadField = Convert.ToInt32(reader["iLoadField"]);
                                    objLinkPathInfo.LoadPendingDoc = Convert.ToByte(reader["iLoadPendingDoc"]);
                                    objLinkPathInfo.RelatesTo = Convert.ToInt32(reader["iRelatesTo"]);
                                    objLinkPathInfo.NegativeTolerance = Convert.ToDecimal(reader["fNegativeTolerance"]);
                                    objLinkPathInfo.ToleranceType = Convert.ToByte(reader["iToleranceType"]);
                                    objLinkPathInfo.AutoClose = Convert.ToInt32(reader["iAutoClose"]);
                                    objLinkPathInfo.Actions = Convert.ToInt32(reader["iActions"]);
                                    // The b-prefixed flags are stored as short values here. The
                                    // four read below with Convert.ToBoolean become bool
                                    // properties, and import turns those back into 1 or 0.
                                    objLinkPathInfo.RaiseLinkDoc = Convert.ToInt16(reader["bRaiseLinkDoc"]);
                                    objLinkPathInfo.LinkCannotExceedBase = Convert.ToInt16(reader["bLinkCannotExceedBaseValue"]);
                                    objLinkPathInfo.CloseLinkAfterDueDt = Convert.ToInt16(reader["bCloseLinkAfterDueDt"]);
                                    objLinkPathInfo.LinkIsMandatory = Convert.ToInt16(reader["bLinkIsMandatory"]);
                                    objLinkPathInfo.LinkIsOptional = Convert.ToInt16(reader["bLinkIsOptional"]);
                                    objLinkPathInfo.RecheckBeforeSaving = Convert.ToInt16(reader["bRecheckBeforeSaving"]);
                                    objLinkPathInfo.BaseDocCannotEdited = Convert.ToInt16(reader["bBaseDocCannotEdited"]);
                                    objLinkPathInfo.LoadBaseDocDtlsAtLinking = Convert.ToInt16(reader["bLoadBaseDocDtlsAtLinking"]);
                                    objLinkPathInfo.DoNotClubCommonBase = Convert.ToInt16(reader["bDoNotClubCommonBase"]);
                                    objLinkPathInfo.DoNotAllowSelection = Convert.ToInt16(reader["bDoNotAllowSelection"]);
                                    objLinkPathInfo.UseLinkForLoading = Convert.ToInt16(reader["bUseLinkForLoading"]);
                                    objLinkPathInfo.Allowbackdatedlinking = Convert.ToBoolean(reader["bAllowBackDatedLinking"]);
                                    objLinkPathInfo.Consolidateondocument = Convert.ToBoolean(reader["bConsolidateondocument"]);
                                    objLinkPathInfo.UseItemWisetolerance = Convert.ToBoolean(reader["bUseItemWisetolerance"]);
                                    objLinkPathInfo.Checkstockwhilelinking = Convert.ToBoolean(reader["bCheckStock"]);
                                    // fTolerance is read into PositiveTolerance, next to
                                    // fNegativeTolerance above; both default to 0 when null only
                                    // for fTolerance.
                                    objLinkPathInfo.PositiveTolerance = Convert.ToDecimal(reader["fTolerance"]);
                                    objLinkPathInfo.MaintainLink = Convert.ToByte(reader["iMaintainLink"]);
                                    objLinkPathInfo.DonotupdatelinkunlessQCisdone = Convert.ToByte(reader["bDonotupdatelinkunlessQCisdone"]);
                                    // FrVoucher and ToVoucher are the aliases defined in the query
                                    // for FV.iVoucherType and TV.iVoucherType.
                                    objLinkPathInfo.FVoucher = Convert.ToInt32(reader["FrVoucher"]);
                                    objLinkPathInfo.TVoucher = Convert.ToInt32(reader["ToVoucher"]);
                                    objpathList.Add(objLinkPathInfo);
                                }
                                reader.Close();

                                //----------------------------------------Nodes
                                strSQl = string.Format(@"SELECT iLinkId, iXPos, iYPos, iNodeSeq, iVoucherType FROM mCore_LinkNodes_{0} 
                            WHERE iLinkId in (Select distinct mCore_LinkPath_{0}.iFromLinkId from mCore_LinkPath_{0} WHERE iWorkFlowId={1}
                            union 
                            Select mCore_LinkPath_{0}.iToLinkId from mCore_LinkPath_{0}  WHERE iWorkFlowId={1})", iYearId, objWorkFlow.WorkFlowId);

                                // The node query picks every node whose id is the from or to end
                                // of any path in this workflow. A workflow with no paths therefore
                                // exports no nodes.
                                cmd = m_db.GetSqlStringCommand(strSQl);
                                cmd.Connection = con;
                                reader = cmd.ExecuteReader();
                                while (reader.Read())
                                {
                                    LinkNodes objnodes = new LinkNodes();
                                    objnodes.LinkId = Convert.ToInt32(reader["iLinkId"]);
                                    objnodes.XPOS = Convert.ToInt32(reader["iXPos"]);
                                    objnodes.YPOS = Convert.ToInt32(reader["iYPos"]);
                                    objnodes.NodeSeq = Convert.ToInt32(reader["iNodeSeq"]);
                                    objnodes.VoucherType = Convert.ToInt32(reader["iVoucherType"]);
                                    // Linear scan over the nodes already kept. Only the first row
                                    // for a given LinkId is added, so the list holds each node
                                    // once.
                                    bool bState = false;
                                    for (int k = 0; k < objnodeslist.Count; k++)
                                    {
                                        if (objnodes.LinkId == objnodeslist[k].LinkId)
                                        {
                                            bState = true;
                                            break;
                                        }
                                    }
                                    if (bState == false)
                                    {
                                        objnodeslist.Add(objnodes);
                                    }

                                }
                                reader.Close();

                                // One query per path for its link fields, issued after the path
                                // reader is closed.
                                for (int i = 0; i < objpathList.Count; i++)
                                {
                                    //------------------------------For Fields
                                    strSQl = string.Format("SELECT iLinkPathId,iFieldId FROM mCore_LinkFields_{0} WHERE iLinkPathId={1}", iYearId, objpathList[i].LinkPathId);
                                    cmd = m_db.GetSqlStringCommand(strSQl);
                                    cmd.Connection = con;
                                    reader = cmd.ExecuteReader();
                                    // objmapfieldsList is shared by all paths and emptied here.
                                    // The ToArray call below copies it into a new array, so each
                                    // path keeps its own fields after the next Clear.
                                    objmapfieldsList.Clear();
                                    while (reader.Read())
                                    {
                                        objmapfieldsinfo = new LinkFields();
                                        objmapfieldsinfo.LinkPathId = Convert.ToInt32(reader["iLinkPathId"]);
                                        objmapfieldsinfo.FieldId = Convert.ToInt32(reader["iFieldId"]);

                                        objmapfieldsList.Add(objmapfieldsinfo);
                                    }
                                    reader.Close();
                                    objpathList[i].LinkFields = objmapfieldsList.ToArray();

                                }
                                //---------------------------------Mapping Fields
                                List<MapLinkFields> objMapFieldsList = null;
                                for (int i = 0; i < objpathList.Count; i++)
                                {
                                    // A null iBaseVoucherTypeId is exported as -1, and import
                                    // writes that -1 back unchanged.
                                    strSQl = string.Format(@"select iLinkPathId,iBaseFieldId,iLinkFieldId,isnull(iBaseVoucherTypeId,-1)iBaseVoucherTypeId from 
                                                    mCore_MapLinkFields_{0} WHERE iLinkPathId={1}", iYearId, objpathList[i].LinkPathId);
                                    cmd = m_db.GetSqlStringCommand(strSQl);
                                    cmd.Connection = con;
                                    reader = cmd.ExecuteReader();
                                    // Unlike the field list, a new mapping list is made for each
                                    // path, so the arrays never share a list.
                                    objMapFieldsList = new List<MapLinkFields>();
                                    while (reader.Read())
                                    {
                                        MapLinkFields objMapField = new MapLinkFields();
                                        objMapField.LinkPathId = Convert.ToInt32(reader["iLinkPathId"]);
                                        objMapField.BaseFieldId = Convert.ToInt32(reader["iBaseFieldId"]);
                                        objMapField.LinkFieldId = Convert.ToInt32(reader["iLinkFieldId"]);
                                        objMapField.BaseVoucherTypeId = Convert.ToInt32(reader["iBaseVoucherTypeId"]);
                                        objMapFieldsList.Add(objMapField);
                                    }
                                    reader.Close();
                                    objpathList[i].MapLinkFields = objMapFieldsList.ToArray();
                                }

                                // The node and path arrays are attached to this workflow only
                                // after all of its paths have fields and mappings.
                                objWorkFlow.LinkInfo = objnodeslist.ToArray();
                                objWorkFlow.LinkPath = objpathList.ToArray();
                                reader.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Error path: the code and message go to the ref parameters and onto the
                        // last workflow object. The partially filled list is returned rather than
                        // null.
                        iErrorNo = -1;
                        strErrorMsg = ex.Message;
                        con.Close();
                        cmd.Dispose();
                        objWorkFlowInfo.ErrorMessege = ex.Message;
                        return objList.ToArray();
                    }
                    finally
                    {
                        // Closes the connection if it is still open; the using block then disposes
                        // it.
                        if (con != null && con.State == System.Data.ConnectionState.Open)
                            con.Close();
                    }
                }
                return objList.ToArray();
            }
            catch (Exception ex)
            {
                // Reached for failures outside the connection block, such as getting the year id
                // or the database. iErrorNo is left unchanged here.
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Imports each workflow in its own connection and transaction, with new ids for the
        /// workflow, its nodes and its paths. A failure inside one workflow rolls back only that
        /// workflow, sets iErrorNo to -1 and moves on, so earlier workflows stay committed and
        /// strErrorMsg holds the last failure. A null array, or a failure to open a connection, is
        /// rethrown and ends the whole import. Ids in the passed-in objects are overwritten with
        /// the new ones.
        /// </summary>
        public void ImportWorkFlow(WorkFlowInfo[] arrWorkFlowInfo, Int32 iCompanyId, ref Int32 iErrorNo, ref string strErrorMsg)
        {
            try
            {
                Int32 iYearId = FConvert.GetYearId(iCompanyId);
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                Int32 iId = 0;
                System.Data.Common.DbConnection con = null;
                System.Data.Common.DbCommand cmd = null;
                System.Data.Common.DbTransaction trans = null;

                // objNodeList is declared outside the workflow loop, so it collects the nodes of
                // every workflow imported in this call, in import order.
                CNodeIDSeq objIdSeq = new CNodeIDSeq();
                List<CNodeIDSeq> objNodeList = new List<CNodeIDSeq>();

                for (int i = 0; i < arrWorkFlowInfo.Length; i++)
                {
                    WorkFlowInfo objWNInfo = arrWorkFlowInfo[i];
                    // A fresh connection per workflow, so a rollback of one workflow cannot undo
                    // another's commit.
                    using (con = m_db.CreateConnection())
                    {
                        con.Open();
                        trans = con.BeginTransaction();
                        {

                            String strSQl;
                            try
                            {
                                //Work Flow Importing Started

                                strSQl = string.Format(@"Select iWorkFlowId  from mCore_WorkFlow_{0} where sName=@sName", iYearId);
                                // The name is passed as a parameter. If no row matches,
                                // ExecuteScalar returns null, Convert.ToInt32 gives 0, and no
                                // deletion happens.
                                cmd = m_db.GetSqlStringCommand(strSQl.ToString());
                                m_db.AddInParameter(cmd, "@sName", DbType.String, objWNInfo.WorkFlowName ?? string.Empty);
                                cmd.Connection = con;
                                cmd.Transaction = trans;
                                Int32 workFlowId = Convert.ToInt32(cmd.ExecuteScalar());
                                if (workFlowId > 0)
                                {
                                    objWNInfo.WorkFlowId = workFlowId;
                                    WFReturnMessege objMsg = new WFReturnMessege();
                                    // DeleteWorkFlow is given only the id and company id, not this
                                    // connection or transaction. If it reports not saved, continue
                                    // skips this workflow: the finally closes the connection and
                                    // nothing is inserted for it.
                                    objMsg = DeleteWorkFlow(objWNInfo.WorkFlowId, iCompanyId);
                                    if (!objMsg.Saved)
                                        continue;
                                }
                                // The new workflow id is max+1. With existing ids 1, 2 and 7 the
                                // import gets 8; an empty table gives isnull(null,0)+1 = 1. The
                                // exported WorkFlowId is not kept.
                                strSQl = string.Format("Select isnull(max(iWorkFlowId),0)+1  from mCore_WorkFlow_{0}  with (ReadUncommitted)", iYearId);
                                cmd = m_db.GetSqlStringCommand(strSQl.ToString());
                                cmd.Connection = con;
                                cmd.Transaction = trans;
                                objWNInfo.WorkFlowId = iId = Convert.ToInt32(cmd.ExecuteScalar());

                                // The numeric id is formatted into the text while the name goes in
                                // as a parameter, the same way as in the lookup above.
                                strSQl = string.Format("INSERT INTO mCore_WorkFlow_{0}(iWorkFlowId,sName) VALUES({1},@sName)", iYearId, objWNInfo.WorkFlowId);
                                cmd = m_db.GetSqlStringCommand(strSQl.ToString());
                                m_db.AddInParameter(cmd, "@sName", DbType.String, objWNInfo.WorkFlowName ?? string.Empty);
                                cmd.Connection = con;
                                cmd.Transaction = trans;
                                cmd.ExecuteNonQuery();

                                //Based on Sequence Id's are creating and doing updations
                                if (objWNInfo.LinkInfo.Length > 0)
                                    UpdateSequence(objWNInfo);

                                // UpdateSequence runs just above, only when LinkInfo has entries,
                                // and before these node ids are reassigned. A null LinkInfo throws
                                // there and rolls this workflow back.
                                for (int j = 0; j < objWNInfo.LinkInfo.Length; j++)
                                {
                                    // Each max+1 runs inside this transaction and sees the rows it
                                    // has already inserted, so nodes get consecutive ids. With a
                                    // table maximum of 40, three nodes become 41, 42 and 43.
                                    strSQl = string.Format("Select isnull(max(iLinkId),0)+1  from mCore_LinkNodes_{0} with (ReadUncommitted)", iYearId);
                                    cmd = m_db.GetSqlStringCommand(strSQl.ToString());
                                    cmd.Connection = con;
                                    cmd.Transaction = trans;
                                    // The new id is written into the caller's LinkInfo element,
                                    // replacing the exported id.
                                    objWNInfo.LinkInfo[j].LinkId = iId = Convert.ToInt32(cmd.ExecuteScalar());

                                    strSQl = string.Format("INSERT INTO mCore_LinkNodes_{0}(iLinkId,iXPos,iYPos,iNodeSeq,iVoucherType) VALUES({1},{2},{3},{4},{5})"
                                        , iYearId, objWNInfo.LinkInfo[j].LinkId, objWNInfo.LinkInfo[j].XPOS, objWNInfo.LinkInfo[j].YPOS, objWNInfo.LinkInfo[j].NodeSeq, objWNInfo.LinkInfo[j].VoucherType);
                                    cmd = m_db.GetSqlStringCommand(strSQl.ToString());
                                    cmd.Connection = con;
                                    cmd.Transaction = trans;
                                    cmd.ExecuteNonQuery();

                                    // Records each new node id with its sequence and voucher type,
                                    // so paths can be reconnected by voucher type below.
                                    objIdSeq = new CNodeIDSeq();
                                    objIdSeq.iId = objWNInfo.LinkInfo[j].LinkId;
                                    objIdSeq.iSeq = objWNInfo.LinkInfo[j].NodeSeq;
                                    objIdSeq.iVoucherId = objWNInfo.LinkInfo[j].VoucherType;

                                    objNodeList.Add(objIdSeq);

                                }
                                // Based on sequence ids and Voucher Id's we are inserting links
                                for (int j = 0; j < objWNInfo.LinkPath.Length; j++)
                                {
                                    // FVoucher and TVoucher come from the export join. FromLinkId
                                    // and ToLinkId are replaced by the id of a new node with the
                                    // same voucher type; if none matches, the id passed in is
                                    // kept.
                                    int fvoucherType = objWNInfo.LinkPath[j].FVoucher;
                                    int tvoucherType = objWNInfo.LinkPath[j].TVoucher;
                                    // The scan runs over the whole list and the last match wins.
                                    // Since the current workflow's nodes were appended last, they
                                    // take precedence over nodes from earlier workflows with the
                                    // same voucher type.
                                    for (int iNode = 0; iNode < objNodeList.Count; iNode++)
                                    {
                                        if (objNodeList[iNode].iVoucherId == fvoucherType)
                                            objWNInfo.LinkPath[j].FromLinkId = objNodeList[iNode].iId;
                                        if (objNodeList[iNode].iVoucherId == tvoucherType)
                                            objWNInfo.LinkPath[j].ToLinkId = objNodeList[iNode].iId;
                                    }

                                    // The server computes the path id as FVoucher * 2^16 OR
                                    // TVoucher. A path from voucher type 3 to voucher type 5 gets
                                    // 3*65536 | 5 = 196613, so the id depends only on the pair of
                                    // voucher types, not on the workflow.
                                    strSQl = string.Format(@"declare @linkid int 
                                       set @linkid = ({1} * power(2, 16)) | {2}
                                       select @linkid", iYearId, fvoucherType, tvoucherType);
                                    cmd = m_db.GetSqlStringCommand(strSQl.ToString());
                                    cmd.Connection = con;
                                    cmd.Transaction = trans;
                                    objWNInfo.LinkPath[j].LinkPathId = iId = Convert.ToInt32(cmd.ExecuteScalar());
                                    // Inserts the path with the new workflow id and the rebound
                                    // node ids. Short-typed flags are formatted as numbers, and
                                    // the four bool properties are written as 1 or 0 to match the
                                    // bit columns read by the export.
                                    strSQl = string.Format(@"INSERT INTO mCore_LinkPath_{0}(
                                                    iLinkPathId,iWorkFlowId,iFromLinkId,iToLinkId,iLinkValue,iLoadPendingDoc,
                                                    iLoadField,iRelatesTo,fNegativeTolerance,iAutoClose,
                                                    iActions, bRaiseLinkDoc,bLinkCannotExceedBaseValue,
                                                    bBaseDocCannotEdited ,bUseLinkForLoading,bLoadBaseDocDtlsAtLinking,
                                                    bCloseLinkAfterDueDt,bLinkIsOptional,bDoNotClubCommonBase,
                                                    bDoNotAllowSelection ,bRecheckBeforeSaving,iToleranceType,bLinkIsMandatory,bCheckStock,fTolerance,iMaintainLink,bDonotupdatelinkunlessQCisdone,bAllowBackDatedLinking,bConsolidateondocument,bUseItemWisetolerance) 
                                                            VALUES({1},{2},{3},{4},{5},{6}
                                                                    ,{7},{8},{9},{10}
                                                                    ,{11},{12},{13}
                                                                    ,{14},{15},{16}
                                                                    ,{17},{18},{19},{20},{21},{22},{23},{24},{25},{26},{27},{28},{29},{30})"
                                    , iYearId
                                    , objWNInfo.LinkPath[j].LinkPathId, objWNInfo.WorkFlowId, objWNInfo.LinkPath[j].FromLinkId, objWNInfo.LinkPath[j].ToLinkId, objWNInfo.LinkPath[j].LinkValue, objWNInfo.LinkPath[j].LoadPendingDoc, objWNInfo.LinkPath[j].LoadField, objWNInfo.LinkPath[j].RelatesTo, objWNInfo.LinkPath[j].NegativeTolerance, objWNInfo.LinkPath[j].AutoClose
                                    , objWNInfo.LinkPath[j].Actions, objWNInfo.LinkPath[j].RaiseLinkDoc, objWNInfo.LinkPath[j].LinkCannotExceedBase
                                    , objWNInfo.LinkPath[j].BaseDocCannotEdited, objWNInfo.LinkPath[j].UseLinkForLoading, objWNInfo.LinkPath[j].LoadBaseDocDtlsAtLinking
                                    , objWNInfo.LinkPath[j].CloseLinkAfterDueDt, objWNInfo.LinkPath[j].LinkIsOptional, objWNInfo.LinkPath[j].DoNotClubCommonBase
                                    , objWNInfo.LinkPath[j].DoNotAllowSelection, objWNInfo.LinkPath[j].RecheckBeforeSaving, objWNInfo.LinkPath[j].ToleranceType, objWNInfo.LinkPath[j].LinkIsMandatory
                                    , objWNInfo.LinkPath[j].Checkstockwhilelinking ? 1 : 0
                                    , objWNInfo.LinkPath[j].PositiveTolerance, objWNInfo.LinkPath[j].MaintainLink, objWNInfo.LinkPath[j].DonotupdatelinkunlessQCisdone, objWNInfo.LinkPath[j].Allowbackdatedlinking ? 1 : 0
                                    , objWNInfo.LinkPath[j].Consolidateondocument ? 1 : 0, objWNInfo.LinkPath[j].UseItemWisetolerance ? 1 : 0);
                                    cmd = m_db.GetSqlStringCommand(strSQl.ToString());
                                    cmd.Connection = con;
                                    cmd.Transaction = trans;
                                    cmd.ExecuteNonQuery();

                                    // When CloseLinkAfterDueDt is 1, voucher settings with
                                    // iDueDate 0 are set to 1. The voucher type used is that of
                                    // the first node in LinkInfo, not this path's own end types;
                                    // with no nodes it is 0.
                                    if (objWNInfo.LinkPath[j].CloseLinkAfterDueDt == 1)
                                    {
                                        int iVoucherType = 0;
                                        if (objWNInfo.LinkInfo.Length > 0)
                                            iVoucherType = objWNInfo.LinkInfo[0].VoucherType;

                                        strSQl = string.Format("update cCore_Vouchers_{0} set iDueDate=1 where iVoucherType={1} and iDueDate=0", iYearId,
                                            iVoucherType);
                                        cmd = m_db.GetSqlStringCommand(strSQl.ToString());
                                        cmd.Connection = con;
                                        cmd.Transaction = trans;
                                        cmd.ExecuteNonQuery();
                                    }

                                    //Inserting into mCore_LinkFields
                                    strSQl = "";
                                    // Every field insert for the path is joined into one
                                    // semicolon-separated batch. An empty LinkFields array
                                    // produces no command, and a null one throws and rolls the
                                    // workflow back.
                                    StringBuilder sqlBuilder = new StringBuilder();
                                    for (int iLinkField = 0; iLinkField < objWNInfo.LinkPath[j].LinkFields.Length; iLinkField++)
                                    {

                                        sqlBuilder = sqlBuilder.Append(string.Format("INSERT INTO mCore_LinkFields_{0}(iLinkPathId,iFieldId) VALUES({1},{2});",
                                            iYearId, objWNInfo.LinkPath[j].LinkPathId, objWNInfo.LinkPath[j].LinkFields[iLinkField].FieldId));
                                    }
                                    if (sqlBuilder.Length > 0)
                                    {
                                        cmd = m_db.GetSqlStringCommand(sqlBuilder.ToString());
                                        cmd.Connection = con;
                                        cmd.Transaction = trans;
                                        cmd.ExecuteNonQuery();
                                    }

                                    sqlBuilder = new StringBuilder();
                                    // Mappings come from the path's own exported mappings.
                                    // When none are found, matching field names supply a default
                                    // mapping.
                                    MapLinkFields[] mapfields = objWNInfo.LinkPath[j].MapLinkFields;
                                    // Fallback when the path brought no mappings. Base fields come
                                    // from GetDocFieldsForFilter on the from voucher, link fields
                                    // from GetDocFields on the to voucher, and SetDefaultMapping
                                    // pairs them by name. These VoucherWiz calls are not given
                                    // this transaction.
                                    if (mapfields == null || mapfields.Length == 0)
                                    {
                                        VoucherWiz voucherwizard = new Focus.TranSettings.BL.VoucherWiz();
                                        VWVoucherFields[] basevouchers = voucherwizard.GetDocFieldsForFilter(objWNInfo.LinkPath[j].FVoucher, iCompanyId, 1, 0);
                                        VWVoucherFields[] toVouchers = voucherwizard.GetDocFields(objWNInfo.LinkPath[j].TVoucher, iCompanyId, 1, 0);
                                        mapfields = SetDefaultMapping(basevouchers, toVouchers);
                                    }
                                    // SetDefaultMapping can return an empty array, in which case
                                    // no mapping rows are written for this path.
                                    if (mapfields != null && mapfields.Length > 0)
                                    {
                                        for (int iMapField = 0; iMapField < mapfields.Length; iMapField++)
                                        {

                                            // The path id computed above keys both the field rows
                                            // and the mapping rows.
                                            sqlBuilder.Append(string.Format(@"INSERT INTO mCore_MapLinkFields_{0}(iLinkPathId,iBaseFieldId,iLinkFieldId,iBaseVoucherTypeId)
                                                 VALUES({1},{2},{3},{4});", iYearId
                                            , objWNInfo.LinkPath[j].LinkPathId, mapfields[iMapField].BaseFieldId, mapfields[iMapField].LinkFieldId, mapfields[iMapField].BaseVoucherTypeId));

                                        }
                                    }
                                    // The mapping inserts go out as one batch, like the field
                                    // inserts; no command runs when there are no mappings.
                                    if (sqlBuilder.Length > 0)
                                    {
                                        cmd = m_db.GetSqlStringCommand(sqlBuilder.ToString());
                                        cmd.Transaction = trans;
                                        cmd.Connection = con;
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                #region Create Views for Pending Orders - Option 1 & 2
                                // The view procedures run once per workflow after all of its paths
                                // are in. Their errors are caught on their own and only recorded,
                                // so the workflow can still commit while iErrorNo reads -1.
                                try
                                {
                                    cmd = m_db.GetStoredProcCommand("pCore_CreatePendingViews_" + iYearId);
                                    cmd.Connection = con;
                                    cmd.Transaction = trans;
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    iErrorNo = -1;
                                    strErrorMsg = ex.ToString();
                                }

                                // pCore_CreateLinksViews runs twice, with iRelatesTo 1 and then 2.
                                for (int relates = 1; relates <= 2; relates++)
                                {
                                    try
                                    {
                                        cmd = m_db.GetStoredProcCommand("pCore_CreateLinksViews_" + iYearId);
                                        m_db.AddInParameter(cmd, "@iRelatesTo", DbType.Int32, relates);
                                        cmd.Connection = con;
                                        cmd.Transaction = trans;
                                        cmd.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        iErrorNo = -1;
                                        strErrorMsg = ex.ToString();
                                    }
                                }
                                #endregion

                                // Commit comes only after every insert for this workflow; any
                                // exception before this point jumps to the catch and rolls all of
                                // them back together.
                                trans.Commit();
                            }
                            catch (Exception Ex)
                            {
                                // The error is recorded and the loop carries on with the next
                                // workflow; a later success does not reset iErrorNo or
                                // strErrorMsg.
                                iErrorNo = -1;
                                strErrorMsg = Ex.ToString();
                                trans.Rollback(); //Work Flow Importing Fails
                            }
                            finally
                            {
                                // Closes the connection after commit, rollback or continue; the
                                // using block then disposes it.
                                if ((!(con == null)) &
                                    (con.State == System.Data.ConnectionState.Open))
                                    con.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows anything raised outside the per-workflow try, for example a null array
                // or a failure in Open or BeginTransaction. Workflows committed before that point
                // remain in the database.
                throw;
            }
        }

        /// <summary>
        /// For each base field, finds the first link field with exactly the same name
        /// (case-sensitive) and pairs their ids. Example: base Item(10), Qty(11) and unnamed(12)
        /// against link Qty(21), Item(20) gives 10→20 and 11→21. LinkPathId and BaseVoucherTypeId
        /// are left unset. Any exception outside the inner try returns the pairs collected so far,
        /// so a null input array yields an empty or partial result instead of an error.
        /// </summary>
        private MapLinkFields[] SetDefaultMapping(VWVoucherFields[] arrBaseVoucherType, VWVoucherFields[] arrLinkVoucherType)
        {
            List<MapLinkFields> objMapLnkFieldList = new List<MapLinkFields>();

            try
            {

                Int32 iBaseVouFieldCnt = 0;

                Int32 iLinkVouFieldId = 0;
                Int32 iBaseVouFieldId = 0;
                for (int iBaseCnt = 0; iBaseCnt < arrBaseVoucherType.Length; iBaseCnt++)
                {
                    string strBaseFieldName = "";
                    // A null or empty base name stays "", and link fields with empty names are
                    // skipped, so such base fields never get a mapping.
                    if (arrBaseVoucherType[iBaseCnt].sFieldName != null && arrBaseVoucherType[iBaseCnt].sFieldName.Length > 0)
                    {
                        strBaseFieldName = arrBaseVoucherType[iBaseCnt].sFieldName;
                    }

                    bool bNamesAreEqual = false;
                    for (int iLinkCnt = 0; iLinkCnt < arrLinkVoucherType.Length; iLinkCnt++)
                    {
                        try
                        {
                            // An exception while checking one link field is ignored, and the scan
                            // moves on to the next link field.
                            if ((arrLinkVoucherType[iLinkCnt].sFieldName != null && arrLinkVoucherType[iLinkCnt].sFieldName.Length > 0) && string.Compare(arrLinkVoucherType[iLinkCnt].sFieldName, strBaseFieldName) == 0)
                            {
                                iLinkVouFieldId = arrLinkVoucherType[iLinkCnt].iFieldId;
                                iBaseVouFieldId = arrBaseVoucherType[iBaseCnt].iFieldId;
                                bNamesAreEqual = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // At most one mapping per base field. Two base fields with the same name both
                    // map to the same first matching link field.
                    if (bNamesAreEqual == true)
                    {
                        MapLinkFields objMapField = new MapLinkFields();
                        // The base-side id goes into BaseFieldId and the link-side id into
                        // LinkFieldId.
                        objMapField.BaseFieldId = iBaseVouFieldId;
                        objMapField.LinkFieldId = iLinkVouFieldId;
                        objMapLnkFieldList.Add(objMapField);
                        iBaseVouFieldCnt = iBaseVouFieldCnt + 1;

                    }
                }
            }
            catch (Exception)
            {
            }


            // Pairs come out in base-field order.
            return objMapLnkFieldList.ToArray();
        }

        /// <summary>
        /// Returns iReserveStock for one voucher type as a byte. A missing row makes ExecuteScalar
        /// return null, which Convert.ToByte turns into 0. On an error it also returns 0 and sets
        /// strErrorMessage, so callers must look at the message to tell a failure from 0.
        /// </summary>
        public byte CheckReserveStockStatus(Int32 iCompanyId, Int32 iVoucherType, ref string strErrorMessage)
        {
            Int32 iYearId = FConvert.GetYearId(iCompanyId);
            // m_db is created only when null, so a database set by an earlier call on this
            // instance is reused even if iCompanyId differs.
            if (m_db == null)
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);

            System.Data.Common.DbCommand cmd = null;
            System.Data.Common.DbConnection con = null;
            using (con = m_db.CreateConnection())
            {
                try
                {
                    con.Open();

                    // The year id from iCompanyId still picks the table suffix, whichever database
                    // m_db holds.
                    string strSQl = string.Format(@"select iReserveStock from cCore_Vouchers_{0} where iVoucherType={1}", iYearId, iVoucherType);
                    cmd = m_db.GetSqlStringCommand(strSQl);

                    // m_db.ExecuteScalar receives only the command; the connection opened above is
                    // not assigned to cmd.
                    return Convert.ToByte(m_db.ExecuteScalar(cmd));
                }
                catch (Exception Ex)
                {
                    strErrorMessage = Ex.Message;
                    return 0x00;
                }
                finally
                {
                    // Closes the connection in both the success and error paths; the using block
                    // disposes it afterwards.
                    if (con.State != System.Data.ConnectionState.Closed)
                        con.Close();
                }
            }

        }

        /// <summary>
        /// Replaces the PDC discount rows of one bank account inside one ReadUncommitted
        /// transaction. The bank account and dontAllowCustomerLimit flag come from element 0 and
        /// are applied to every row; customer account and limit come from each element. Element 0
        /// is read before any length check, so a null or empty array throws, is rolled back in the
        /// catch, and returns false.
        /// </summary>
        public bool SaveAssignPDCDiscount(PDCCustomerDiscount[] arrPDCCustomerDiscount, ref string strErrorMessage, int iCompanyId)
        {
            if (m_db == null)
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);

            System.Data.Common.DbCommand cmd = null;

            // m_dbCon and m_Trans are instance fields shared with other methods of the class; the
            // using disposes the same connection that m_dbCon refers to.
            using (System.Data.Common.DbConnection con = m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    string strSQl1 = "";
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    strSQl1 = string.Format("delete tCore_AssignPDCDiscountDetails where iBankActId={0}"
                        , arrPDCCustomerDiscount[0].BankAccountId);
                    // The first delete runs on its own inside the transaction, removing every
                    // existing row for that bank account.
                    m_db.ExecuteNonQuery(m_Trans, CommandType.Text, strSQl1);

                    if (arrPDCCustomerDiscount != null && arrPDCCustomerDiscount.Length > 0)
                    {
                        for (int i = 0; i < arrPDCCustomerDiscount.Length; i++)
                        {
                            // The inserts are appended with += onto the text that still holds the
                            // delete statement, so the batch at 601 carries the delete again
                            // followed by the inserts.
                            strSQl1 += string.Format("insert into tCore_AssignPDCDiscountDetails values ({0},{1},{2},{3})"
                            , arrPDCCustomerDiscount[0].BankAccountId, arrPDCCustomerDiscount[i].CustomerAccountId
                                , arrPDCCustomerDiscount[i].CustomerLimit, (arrPDCCustomerDiscount[0].dontAllowCustomerLimit) ? 1 : 0);
                        }
                    }
                    else
                    {
                        strSQl1 += string.Format("insert into tCore_AssignPDCDiscountDetails values ({0},{1},{2},{3})"
                            , arrPDCCustomerDiscount[0].BankAccountId, 0
                                , 0, (arrPDCCustomerDiscount[0].dontAllowCustomerLimit) ? 1 : 0);
                    }

                    // The count is the number of rows affected by the whole batch. With three
                    // elements the inserts add three rows, so a non-zero count leads to commit;
                    // zero rolls back and returns false.
                    int iResult = Convert.ToInt32(m_db.ExecuteNonQuery(m_Trans, CommandType.Text, strSQl1));
                    if (iResult == 0)
                    {
                        m_Trans.Rollback();
                        m_dbCon.Close();
                        strErrorMessage = "Record Cant be inserted";
                        return false;
                    }

                    // Commit, then close; the finally below closes only if the connection is still
                    // open.
                    m_Trans.Commit();
                    m_dbCon.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception rolls back through the m_Trans field and returns false with
                    // the exception's message.
                    m_Trans.Rollback();
                    m_dbCon.Close();
                    strErrorMessage = ex.Message;
                    return false;
                }
                finally
                {
                    // cmd is never assigned in this method, so this branch does not run; only the
                    // m_dbCon check below applies.
                    if (cmd != null)
                        if (cmd.Connection.State == ConnectionState.Open)
                            cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }
        }

        #endregion

    }
}
