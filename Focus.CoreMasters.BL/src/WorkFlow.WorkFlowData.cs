/*
 * Loads one workflow definition for a company and shapes it into a WorkFlowInfo graph: the
 * workflow header, its link paths (edges between voucher-type nodes, each with its linking
 * options), the distinct nodes those paths touch, and each path's field list and field mappings.
 * Every query runs in turn on one open connection, and each reader is closed before the next
 * command executes. The database handle lives in the m_db field, which GetWorkFlowData sets before
 * any query. UpdateSequence then works on a WorkFlowInfo that is already loaded, numbering its
 * nodes by their depth from the voucher types that no path leads into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.Common.DataStructs;

using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.DataStructs;

namespace Focus.CoreMasters.BL
{
    public partial class WorkFlow: IWorkFlow
    {
        /// <summary>
        /// Assigned at the start of each GetWorkFlowData call and shared by the whole instance, so
        /// every call replaces the handle used by the previous one.
        /// </summary>
        private Database m_db;

        /// <summary>
        /// Queries run in a fixed order: the header, then the paths, then the nodes, then one field
        /// query and one mapping query per path. Any exception is caught, and the partly filled
        /// object is returned with ErrorMessege set rather than thrown.
        /// </summary>
        public WorkFlowInfo GetWorkFlowData(int iCompanyId, int iWorkFlowId)
        {
            // All table names carry this year suffix. For example, year 3 and workflow 7 query
            // mCore_WorkFlow_3 with WHERE iWorkFlowId = 7.
            int m_iYearId = FConvert.GetYearId(iCompanyId);
            m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            using (DbConnection conn = m_db.CreateConnection())
            {
                WorkFlowInfo obj = new WorkFlowInfo();
                conn.Open();
                DbCommand comm = null;
                try
                {

                    string strWorkFlowInfo = string.Format("SELECT sName, iWorkFlowId FROM mCore_WorkFlow_{0} WHERE iWorkFlowId = {1}",
                                                                   m_iYearId, iWorkFlowId);
                    comm = (DbCommand)m_db.GetSqlStringCommand(strWorkFlowInfo);
                    comm.Connection = conn;
                    DbDataReader dr = comm.ExecuteReader();

                    // Only the first row is read. If there is no row, WorkFlowId keeps its
                    // default, and the path query below filters on obj.WorkFlowId, not on the
                    // iWorkFlowId argument.
                    if (dr.Read())
                    {
                        obj.WorkFlowId = Convert.ToInt32(dr["iWorkFlowId"]);
                        obj.WorkFlowName = dr["sName"].ToString();
                    }
                    dr.Close();

                    LinkPath m_objLinkPath;
                    List<LinkPath> m_objLinkPathList = new List<LinkPath>();
                    // The node table is joined twice, once for the from end and once for the to
                    // end, so each path row carries both voucher types. The left join counts
                    // tCore_Links rows per link path id, so a path with none gets TransCount 0.
                    // The isnull defaults make the nullable option columns convertible in the loop
                    // below.
                    strWorkFlowInfo = string.Format(@"select iLinkPathId,iWorkFlowId,iFromLinkId,FV.iVoucherType FrVoucher,iToLinkId,TV.iVoucherType ToVoucher,iLinkValue,iLoadPendingDoc,
                    iLoadField,iRelatesTo,
                    isnull(fNegativeTolerance,0)fNegativeTolerance,
                    iToleranceType,
                    iAutoClose,iActions,
                    bRaiseLinkDoc,bLinkCannotExceedBaseValue,bCloseLinkAfterDueDt,
                    bLinkIsOptional,bLinkIsMandatory,bRecheckBeforeSaving,bBaseDocCannotEdited,
                    bLoadBaseDocDtlsAtLinking,bDoNotClubCommonBase,bDoNotAllowSelection,bUseLinkForLoading,isnull(bCheckStock,0) bCheckStock,
                    isnull(fTolerance,0) fTolerance,isnull(iMaintainLink,0) iMaintainLink,isnull(bDonotupdatelinkunlessQCisdone,0) bDonotupdatelinkunlessQCisdone,isnull(TL.Ct,0) TransCount,ISNULL(bAllowBackDatedLinking,0)bAllowBackDatedLinking,ISNULL(bConsolidateondocument,0)bConsolidateondocument,ISNULL(bUseItemWisetolerance,0)bUseItemWisetolerance
                    from mCore_LinkPath_{0}
                    join (select * from mCore_LinkNodes_{0}) FV on FV.iLinkId = iFromLinkId
                    join (select * from mCore_LinkNodes_{0}) TV on TV.iLinkId = iToLinkId
	                left join (select iLinkId,count(*) Ct from tCore_Links_{0} 
					group by iLinkId) TL on TL.iLinkId=mCore_LinkPath_{0}.iLinkPathId
                    WHERE iWorkFlowId={1}", m_iYearId, obj.WorkFlowId);

                    // The command from the header query is reused here with only its text
                    // replaced; later queries create new commands.
                    comm.CommandText = strWorkFlowInfo;
                    comm.Connection = conn;
                    dr = comm.ExecuteReader();

                    // Each row becomes one LinkPath. Bit columns are converted to Int16, Byte or
                    // Boolean to match the type of the property they fill.
                    while (dr.Read())
                    {
                        m_objLinkPath = new LinkPath();
                        m_objLinkPath.WorkFlowId = Convert.ToInt32(dr["iWorkFlowId"]);
                        m_objLinkPath.LinkPathId = Convert.ToInt32(dr["iLinkPathId"]);
                        m_objLinkPath.FromLinkId = Convert.ToInt32(dr["iFromLinkId"]);
                        m_objLinkPath.ToLinkId = Convert.ToInt32(dr["iToLinkId"]);
                        m_objLinkPath.LinkValue = Convert.ToByte(dr["iLinkValue"]);
                        m_objLinkPath.LoadField = Convert.ToInt32(dr["iLoadField"]);
                        m_objLinkPath.LoadPendingDoc = Convert.ToByte(dr["iLoadPendingDoc"]);
                        m_objLinkPath.RelatesTo = Convert.ToInt32(dr["iRelatesTo"]);
                        m_objLinkPath.NegativeTolerance = Convert.ToDecimal(dr["fNegativeTolerance"]);
                        m_objLinkPath.ToleranceType = Convert.ToByte(dr["iToleranceType"]);
                        m_objLinkPath.AutoClose = Convert.ToInt32(dr["iAutoClose"]);
                        m_objLinkPath.Actions = Convert.ToInt32(dr["iActions"]);
                        m_objLinkPath.RaiseLinkDoc = Convert.ToInt16(dr["bRaiseLinkDoc"]);
                        m_objLinkPath.LinkCannotExceedBase = Convert.ToInt16(dr["bLinkCannotExceedBaseValue"]);
                        m_objLinkPath.CloseLinkAfterDueDt = Convert.ToInt16(dr["bCloseLinkAfterDueDt"]);
                        m_objLinkPath.LinkIsMandatory = Convert.ToInt16(dr["bLinkIsMandatory"]);
                        m_objLinkPath.LinkIsOptional = Convert.ToInt16(dr["bLinkIsOptional"]);
                        m_objLinkPath.RecheckBeforeSaving = Convert.ToInt16(dr["bRecheckBeforeSaving"]);
                        m_objLinkPath.BaseDocCannotEdited = Convert.ToInt16(dr["bBaseDocCannotEdited"]);
                        m_objLinkPath.LoadBaseDocDtlsAtLinking = Convert.ToInt16(dr["bLoadBaseDocDtlsAtLinking"]);
                        m_objLinkPath.DoNotClubCommonBase = Convert.ToInt16(dr["bDoNotClubCommonBase"]);
                        m_objLinkPath.DoNotAllowSelection = Convert.ToInt16(dr["bDoNotAllowSelection"]);
                        m_objLinkPath.UseLinkForLoading = Convert.ToInt16(dr["bUseLinkForLoading"]);
                        m_objLinkPath.Checkstockwhilelinking = Convert.ToBoolean(dr["bCheckStock"]);
                        m_objLinkPath.PositiveTolerance = Convert.ToDecimal(dr["fTolerance"]);
                        m_objLinkPath.MaintainLink = Convert.ToByte(dr["iMaintainLink"]);
                        m_objLinkPath.DonotupdatelinkunlessQCisdone = Convert.ToByte(dr["bDonotupdatelinkunlessQCisdone"]);
                        m_objLinkPath.Allowbackdatedlinking = Convert.ToBoolean(dr["bAllowBackDatedLinking"]);
                        m_objLinkPath.Consolidateondocument = Convert.ToBoolean(dr["bConsolidateondocument"]);
                        m_objLinkPath.UseItemWisetolerance = Convert.ToBoolean(dr["bUseItemWisetolerance"]);

                        // FVoucher and TVoucher come from the two node joins. UpdateSequence walks
                        // the graph through these two values, not through the link ids.
                        m_objLinkPath.FVoucher = Convert.ToInt32(dr["FrVoucher"]);
                        m_objLinkPath.TVoucher = Convert.ToInt32(dr["ToVoucher"]);
                        m_objLinkPath.TransCount = Convert.ToInt32(dr["TransCount"]);
                        m_objLinkPathList.Add(m_objLinkPath);
                    }
                    dr.Close();

                    // Selects every node that is the from end or the to end of some path in this
                    // workflow, with the voucher abbreviation and name. A node that no path in the
                    // workflow uses is not returned.
                    strWorkFlowInfo = string.Format(@"SELECT iLinkId, iXPos, iYPos, iNodeSeq, mCore_LinkNodes_{0}.iVoucherType,cCore_Vouchers_{0}.sAbbr,cCore_Vouchers_{0}.sName FROM mCore_LinkNodes_{0} 
join cCore_Vouchers_{0} on cCore_Vouchers_{0}.iVoucherType=mCore_LinkNodes_{0}.iVoucherType                            
WHERE iLinkId in (Select distinct mCore_LinkPath_{0}.iFromLinkId from mCore_LinkPath_{0} WHERE iWorkFlowId={1}
                            union 
                            Select mCore_LinkPath_{0}.iToLinkId from mCore_LinkPath_{0} WHERE iWorkFlowId={1})", m_iYearId, iWorkFlowId);
                    comm = (DbCommand)m_db.GetSqlStringCommand(strWorkFlowInfo);
                    comm.Connection = conn;
                    dr = comm.ExecuteReader();
                    LinkNodes m_objLinkNodes;
                    List<LinkNodes> m_objLinkNodesList = new List<LinkNodes>();
                    while (dr.Read())
                    {
                        m_objLinkNodes = new LinkNodes();
                        m_objLinkNodes.LinkId = Convert.ToInt32(dr["iLinkId"]);
                        m_objLinkNodes.XPOS = Convert.ToInt32(dr["iXPos"]);
                        m_objLinkNodes.YPOS = Convert.ToInt32(dr["iYPos"]);
                        m_objLinkNodes.NodeSeq = Convert.ToInt32(dr["iNodeSeq"]);
                        m_objLinkNodes.VoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        m_objLinkNodes.Abbr = Convert.ToString(dr["sAbbr"]);
                        m_objLinkNodes.VoucherName = Convert.ToString(dr["sName"]);
                        // A row whose LinkId is already in the list is skipped, so the first row
                        // for each id is kept. The scan is linear, so the cost grows with the
                        // square of the node count.
                        bool IsExist = false;
                        for (int i = 0; i < m_objLinkNodesList.Count; i++)
                        {
                            if (m_objLinkNodes.LinkId == m_objLinkNodesList[i].LinkId)
                            {
                                IsExist = true;
                                break;
                            }
                        }
                        if (!IsExist)
                        {
                            m_objLinkNodesList.Add(m_objLinkNodes);
                        }
                    }
                    dr.Close();

                    LinkFields m_objLinkFields = null;
                    List<LinkFields> m_objLinkFieldsList = new List<LinkFields>();
                    // One query is run per path. The list is cleared and reused on each pass;
                    // ToArray gives each path its own copy of the current contents.
                    for (int i = 0; i < m_objLinkPathList.Count; i++)
                    {
                        strWorkFlowInfo = string.Format("SELECT iLinkPathId,iFieldId FROM mCore_LinkFields_{0} WHERE iLinkPathId={1}", m_iYearId, m_objLinkPathList[i].LinkPathId);
                        comm = (DbCommand)m_db.GetSqlStringCommand(strWorkFlowInfo);
                        comm.Connection = conn;
                        dr = comm.ExecuteReader();
                        m_objLinkFieldsList.Clear();
                        while (dr.Read())
                        {
                            m_objLinkFields = new LinkFields();
                            m_objLinkFields.LinkPathId = Convert.ToInt32(dr["iLinkPathId"]);
                            m_objLinkFields.FieldId = Convert.ToInt32(dr["iFieldId"]);
                            m_objLinkFieldsList.Add(m_objLinkFields);
                        }
                        dr.Close();

                        m_objLinkPathList[i].LinkFields = m_objLinkFieldsList.ToArray();

                    }


                    MapLinkFields m_objMapLinkFields = null;
                    List<MapLinkFields> m_objMapLinkFieldsList = null;
                    for (int i = 0; i < m_objLinkPathList.Count; i++)
                    {
                        // A null iBaseVoucherTypeId is read as -1.
                        strWorkFlowInfo = string.Format(@"select iLinkPathId,iBaseFieldId,iLinkFieldId,isnull(iBaseVoucherTypeId,-1)iBaseVoucherTypeId from 
                                                    mCore_MapLinkFields_{0} WHERE iLinkPathId={1}", m_iYearId, m_objLinkPathList[i].LinkPathId);
                        comm = (DbCommand)m_db.GetSqlStringCommand(strWorkFlowInfo);
                        comm.Connection = conn;
                        dr = comm.ExecuteReader();
                        // Unlike the field list above, a new list is created for each path, so
                        // ToArray takes only that path's mappings.
                        m_objMapLinkFieldsList = new List<MapLinkFields>();
                        while (dr.Read())
                        {
                            m_objMapLinkFields = new MapLinkFields();
                            m_objMapLinkFields.LinkPathId = Convert.ToInt32(dr["iLinkPathId"]);
                            m_objMapLinkFields.BaseFieldId = Convert.ToInt32(dr["iBaseFieldId"]);
                            m_objMapLinkFields.LinkFieldId = Convert.ToInt32(dr["iLinkFieldId"]);
                            m_objMapLinkFields.BaseVoucherTypeId=Convert.ToInt32(dr["iBaseVoucherTypeId"]);
                            m_objMapLinkFieldsList.Add(m_objMapLinkFields);
                        }
                        dr.Close();

                        m_objLinkPathList[i].MapLinkFields = m_objMapLinkFieldsList.ToArray();
                    }

                    // These arrays are assigned only after every query has succeeded. On failure,
                    // LinkInfo and LinkPath stay unset on the returned object.
                    obj.LinkInfo = m_objLinkNodesList.ToArray();
                    obj.LinkPath = m_objLinkPathList.ToArray();
                    dr.Close();
                }
                catch (Exception ex)
                {
                    // The error path closes the connection and disposes the current command before
                    // returning the message.
                    conn.Close();
                    comm.Dispose();
                    obj.ErrorMessege = ex.Message;
                    return obj;
                }
                finally
                {
                    // Closes the connection on every exit from the try block if it is still open.
                    // The enclosing using block also disposes it.
                    if (conn != null && conn.State == ConnectionState.Open)
                        conn.Close();
                }
                return obj;
            }
        }

        /// <summary>
        /// Sets NodeSeq level by level, breadth first. Voucher types that are no path's target get
        /// 1; the types they link to get the next number on each pass. Example with paths A→B, B→C
        /// and A→C: only A is never a target, so pass 1 sets A=1 and queues B and C. Pass 2 sets
        /// B=2 and C=2 and queues C again from B. Pass 3 sets C=3, and the queue is then empty. A
        /// node therefore ends with the depth of its longest path from a starting node.
        /// </summary>
        private void UpdateSequence(WorkFlowInfo m_objWorkFlowInfo)
        {
            int[] Touchingnodes = m_objWorkFlowInfo.LinkPath.Select(p => p.TVoucher).Distinct().ToArray();
            int[] allnodes = m_objWorkFlowInfo.LinkInfo.Select(p => p.VoucherType).ToArray();
            int[] BaseF = allnodes.Except(Touchingnodes).ToArray();

            int iCount = 1;
            // A pass runs only while there are nodes left to visit, and the pass count is capped
            // at the number of nodes. With a cycle, nodes would otherwise be queued again and
            // again; the cap stops the loop, and those nodes keep whatever level the last pass
            // gave them.
            while (BaseF.Length > 0 && iCount <= allnodes.Length)
            {
                List<int> newlist = new List<int>();
                for (int f = 0; f < BaseF.Length; f++)
                {
                    if (m_objWorkFlowInfo.LinkInfo.Where(p => p.VoucherType == BaseF[f]).Count() > 0)
                    {
                        // Only the first node with this voucher type is renumbered.
                        m_objWorkFlowInfo.LinkInfo.Where(p => p.VoucherType == BaseF[f]).First().NodeSeq = iCount;
                    }
                    if (m_objWorkFlowInfo.LinkPath.Where(p => p.FVoucher == BaseF[f]).Count() > 0)
                    {
                        // Collects the targets of every path leaving this voucher type; duplicates
                        // are removed before the next pass.
                        newlist.AddRange(m_objWorkFlowInfo.LinkPath.Where(p => p.FVoucher == BaseF[f]).ToArray().Select(p => p.TVoucher).ToArray());
                    }
                }
                BaseF = newlist.Distinct().ToArray();
                iCount = iCount + 1;
            }
        }

    }
}
