/*
 * Persists and loads production routings: a header row, its nodes with their child rows, and the
 * paths; BOM process flows are stored the same way, as routings flagged bBOMProcess. Inserts and
 * edits both end in SaveRoutingBody, which inserts each node, takes its new identity and writes
 * that node's child rows under it; edits first delete every child row, so the body is always
 * rewritten whole. Saves use the caller's transaction when one is given, else their own, which
 * only they commit or roll back. GetRoutingData reads eight result sets of one batch by position
 * and joins the later sets to the nodes by iBodyId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace DravaTra.BL
{
    /// <summary>
    /// Routing save, update and load: the header in mMRP_RoutingHeader, its process nodes in
    /// mMRP_RoutingNodes (keyed by iBodyId) with the work centres of a node group
    /// (mMRP_RoutingNodesDetails), PRTs, BOM inputs, outputs and QC rows, and the paths between
    /// node sequences (mMRP_RoutingPath), in the columns the routing queries read.
    /// </summary>
    public partial class Routing
    {
        /// <summary>
        /// Evaluated once, when the instance is built, from the day, month and year at that moment,
        /// so an instance that lives past midnight keeps logging to the file named for the day it
        /// was created.
        /// </summary>
        private string strLogFile = string.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// Inserts the routing with all its rows, in Trans when given, else in its own transaction.
        /// A routing set as default takes the default from the other routings of its BOM. A
        /// routing that is a copy of one in use (iRoutingId set) is saved as the next version.
        /// Failures of an external save are told in m_strError, the others are logged.
        /// </summary>
        private bool SaveNewRouting(RoutingHeader objRoutingHeader, ref int iNewRoutingId, int iCompanyId, bool bFromExternal, Database db, DbTransaction Trans)
        {
            // A database handed in by the caller is reused (SaveRoutingExternal passes the one its
            // code check opened); otherwise one is opened for the company.
            db = db ?? DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection con = null;
            // con stays null when the caller supplies a transaction, and every commit, rollback
            // and close below is guarded on con, so a caller's transaction is never committed,
            // rolled back or closed here and the caller decides its outcome.
            DbTransaction tran = Trans;
            try
            {
                if (tran == null)
                {
                    con = db.CreateConnection();
                    con.Open();
                    tran = con.BeginTransaction();
                }
                // The BOM's other routings are cleared before the insert, so the flag the insert
                // then writes for the new row is the one that survives; run after the insert, this
                // unfiltered update would clear the new row as well.
                if (objRoutingHeader.bSetAsDefault)
                {
                    DbCommand cmdDefault = db.GetSqlStringCommand("update mMRP_RoutingHeader set bSetAsDefault=0 where iBomId=@iBomId");
                    db.AddInParameter(cmdDefault, "@iBomId", DbType.Int32, objRoutingHeader.iBomId);
                    db.ExecuteNonQuery(cmdDefault, tran);
                }
                // The batch ends with scope_identity, so ExecuteScalar returns the id generated by
                // this insert; bTemplate and bBOMProcess are fixed at 0, which keeps this routing
                // apart from the process flows written by SaveBomProcess.
                DbCommand cmd = db.GetSqlStringCommand(@"insert into mMRP_RoutingHeader (sCode,sDesc,iBomId,bSetAsDefault,fFromLotSize,fToLotSize,iChangeNo,iChange,sChangeDesc,iAuditId,
                    binDocument,sDocumentName,bActive,fSize,fQtyPlan,iVersion,bMRP,bTemplate,iValidFrom,iValidTo,bBOMProcess)
                    values (@sCode,@sDesc,@iBomId,@bSetAsDefault,@fFromLotSize,@fToLotSize,@iChangeNo,@iChange,@sChangeDesc,@iAuditId,
                    @binDocument,@sDocumentName,@bActive,@fSize,@fQtyPlan,@iVersion,@bMRP,0,@iValidFrom,@iValidTo,0)
                    select cast(scope_identity() as int)");
                // AddHeaderParameters binds every header column except @iVersion, which differs
                // between insert and update and is added on the next line.
                AddHeaderParameters(db, cmd, objRoutingHeader);
                // A copy of a saved routing (iRoutingId above zero) gets the next version, for
                // example iRoutingId 7 with iVersion 2 is inserted as version 3; a brand-new
                // routing with iRoutingId 0 keeps the version it carries.
                db.AddInParameter(cmd, "@iVersion", DbType.Int32, objRoutingHeader.iRoutingId > 0 ? objRoutingHeader.iVersion + 1 : objRoutingHeader.iVersion);
                // iNewRoutingId is set as soon as the header row exists, before the body is
                // written, so if the body fails afterwards the ref still holds the id this insert
                // returned.
                iNewRoutingId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
                // The new header id, not objRoutingHeader.iRoutingId, is passed, so a copy's nodes
                // and paths attach to the new row and the source routing's rows are left
                // untouched.
                SaveRoutingBody(db, tran, objRoutingHeader, iNewRoutingId);
                if (con != null)
                    tran.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // With a caller's transaction the rollback is left to the caller, so rows written
                // here stay pending in that transaction after false is returned.
                if (con != null)
                    tran.Rollback();
                // External and import saves append the message to m_strError, which their callers
                // copy into strError; every other save only writes it to the log.
                if (bFromExternal)
                    m_strError += ex.Message;
                else
                    WriteLog(ex);
                return false;
            }
            finally
            {
                if (con != null)
                    con.Close();
            }
        }

        /// <summary>
        /// Rewrites a routing no production order uses yet: the header row in place, its nodes
        /// and paths replaced, in Trans when given, else in its own transaction. iNewRoutingId is
        /// the routing's own id.
        /// </summary>
        private bool UpdateRouting(RoutingHeader objRoutingHeader, ref int iNewRoutingId, int iCompanyId, DbTransaction Trans)
        {
            // The routing keeps its own id on update, and the ref is set below before any
            // statement runs, so callers see that id even when false is returned.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            iNewRoutingId = objRoutingHeader.iRoutingId;
            // With a caller's transaction no connection is created; using accepts the null and
            // skips disposal, and when a connection is created, disposal closes it on every exit.
            using (DbConnection con = Trans == null ? db.CreateConnection() : null)
            {
                if (con != null)
                    con.Open();
                // con is non-null whenever Trans is null, so BeginTransaction is only reached on
                // the connection opened just above.
                DbTransaction tran = Trans ?? con.BeginTransaction();
                try
                {
                    // As in SaveNewRouting, the BOM's defaults are cleared before the header
                    // update writes @bSetAsDefault for this row, so this order is required.
                    if (objRoutingHeader.bSetAsDefault)
                    {
                        DbCommand cmdDefault = db.GetSqlStringCommand("update mMRP_RoutingHeader set bSetAsDefault=0 where iBomId=@iBomId");
                        db.AddInParameter(cmdDefault, "@iBomId", DbType.Int32, objRoutingHeader.iBomId);
                        db.ExecuteNonQuery(cmdDefault, tran);
                    }
                    // One batch updates the header and then deletes the children. The PRT, input,
                    // output, QC and work-centre rows are found through mMRP_RoutingNodes, so they
                    // have to be deleted before the nodes themselves; otherwise their subqueries
                    // would match nothing and leave those rows behind.
                    DbCommand cmd = db.GetSqlStringCommand(@"update mMRP_RoutingHeader set sCode=@sCode,sDesc=@sDesc,iBomId=@iBomId,bSetAsDefault=@bSetAsDefault,
                        fFromLotSize=@fFromLotSize,fToLotSize=@fToLotSize,iChangeNo=@iChangeNo,iChange=@iChange,sChangeDesc=@sChangeDesc,iAuditId=@iAuditId,
                        binDocument=@binDocument,sDocumentName=@sDocumentName,bActive=@bActive,fSize=@fSize,fQtyPlan=@fQtyPlan,iVersion=@iVersion,bMRP=@bMRP,
                        iValidFrom=@iValidFrom,iValidTo=@iValidTo where iRoutingId=@iRoutingId
                        delete mMRP_RoutingPRT where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                        delete mMRP_RoutingBOMProduct where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                        delete mMRP_RoutingOutput where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                        delete mMRP_RoutingQC where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                        delete mMRP_RoutingNodesDetails where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                        delete mMRP_RoutingNodes where iHeaderId=@iRoutingId
                        delete mMRP_RoutingPath where iHeaderId=@iRoutingId");
                    AddHeaderParameters(db, cmd, objRoutingHeader);
                    // The version is written unchanged here, while the insert path can increment
                    // it.
                    db.AddInParameter(cmd, "@iVersion", DbType.Int32, objRoutingHeader.iVersion);
                    db.AddInParameter(cmd, "@iRoutingId", DbType.Int32, objRoutingHeader.iRoutingId);
                    db.ExecuteNonQuery(cmd, tran);
                    // Nodes are reinserted with new identities, so any iBodyId a caller held
                    // before the update no longer exists afterwards.
                    SaveRoutingBody(db, tran, objRoutingHeader, objRoutingHeader.iRoutingId);
                    if (con != null)
                        tran.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Rolled back only when this method began the transaction; on every update
                    // failure the error goes to the log, not to m_strError.
                    if (con != null)
                        tran.Rollback();
                    WriteLog(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// A routing sent from outside: refused when its code exists, else saved as new.
        /// </summary>
        private bool SaveRoutingExternal(RoutingHeader objRoutingHeader, ref int iNewRoutingId, int iCompanyId, ref string strError, Database db, DbTransaction Trans)
        {
            // Cleared first so that strError reports only this save's failure; SaveRoutingImport
            // does not clear it.
            m_strError = string.Empty;
            // The code check runs without a transaction and stores the database it opens into db,
            // which SaveNewRouting then reuses.
            if (CheckRoutingExternal(objRoutingHeader.sCode, ref db, iCompanyId))
            {
                iNewRoutingId = -1;
                strError = "Routing already Exists with Same Name";
                return false;
            }
            // bFromExternal is passed as true, so SaveNewRouting appends any exception message to
            // m_strError instead of only logging it.
            bool bSaved = SaveNewRouting(objRoutingHeader, ref iNewRoutingId, iCompanyId, true, db, Trans);
            // After a successful save m_strError is still empty here, so strError comes back
            // empty.
            strError = m_strError;
            return bSaved;
        }

        /// <summary>
        /// True when a routing of this code exists; db is opened for the company when not given,
        /// and the lookup runs in Trans when given.
        /// </summary>
        private bool CheckRoutingExternal(string sCode, ref Database db, int iCompanyId, DbTransaction Trans = null)
        {
            // db is passed by ref, so a database opened here is handed back to the caller for
            // reuse.
            db = db ?? DatabaseWrapper.GetDatabase(iCompanyId);
            // The code must match exactly, and any count above zero counts as existing; a null
            // code is compared as an empty string.
            return Convert.ToInt32(Scalar(db, Trans, "select count(*) from mMRP_RoutingHeader where sCode=@p0", sCode ?? string.Empty)) > 0;
        }

        /// <summary>
        /// An imported routing (its code checked by the caller) saved as new.
        /// </summary>
        private bool SaveRoutingImport(RoutingHeader objRoutingHeader, ref int iNewRoutingId, int iCompanyId, ref string strError, Database db, DbTransaction dbTran)
        {
            // SaveNewRouting uses dbTran when given, so an import inside a caller's transaction
            // commits or rolls back together with it.
            bool bSaved = SaveNewRouting(objRoutingHeader, ref iNewRoutingId, iCompanyId, true, db, dbTran);
            // m_strError is not reset here, so strError also carries messages from earlier
            // failures on the same instance, such as those SaveRoutingCheck appends.
            strError = m_strError;
            return bSaved;
        }

        private static void AddHeaderParameters(Database db, DbCommand cmd, RoutingHeader h)
        {
            // Null strings here and below are stored as empty strings rather than NULL.
            db.AddInParameter(cmd, "@sCode", DbType.String, h.sCode ?? string.Empty);
            db.AddInParameter(cmd, "@sDesc", DbType.String, h.sDesc ?? string.Empty);
            db.AddInParameter(cmd, "@iBomId", DbType.Int32, h.iBomId);
            db.AddInParameter(cmd, "@bSetAsDefault", DbType.Boolean, h.bSetAsDefault);
            db.AddInParameter(cmd, "@fFromLotSize", DbType.Decimal, h.dFromLotSize);
            db.AddInParameter(cmd, "@fToLotSize", DbType.Decimal, h.dToLotSize);
            db.AddInParameter(cmd, "@iChangeNo", DbType.Int32, h.iChangeNo);
            db.AddInParameter(cmd, "@iChange", DbType.Int32, h.iChange);
            db.AddInParameter(cmd, "@sChangeDesc", DbType.String, h.sChangeDesc ?? string.Empty);
            db.AddInParameter(cmd, "@iAuditId", DbType.Int32, h.iAuditId);
            // A missing document is stored as NULL; the cast to object lets the byte array and
            // DBNull.Value share one expression.
            db.AddInParameter(cmd, "@binDocument", DbType.Binary, (object)h.Document ?? DBNull.Value);
            db.AddInParameter(cmd, "@sDocumentName", DbType.String, h.sDocumentName ?? string.Empty);
            // The integer flag becomes a bit by comparison with zero, for example iActive 2 is
            // stored as true and 0 as false; bMRP further down works the same way.
            db.AddInParameter(cmd, "@bActive", DbType.Boolean, h.iActive != 0);
            db.AddInParameter(cmd, "@fSize", DbType.Decimal, h.dSize);
            db.AddInParameter(cmd, "@fQtyPlan", DbType.Decimal, h.dQtyPlan);
            db.AddInParameter(cmd, "@bMRP", DbType.Boolean, h.bMRP != 0);
            db.AddInParameter(cmd, "@iValidFrom", DbType.Int32, h.iValidFrom);
            db.AddInParameter(cmd, "@iValidTo", DbType.Int32, h.iValidTo);
        }

        private static DbCommand Command(Database db, string sSql, params object[] arrNamesAndValues)
        {
            DbCommand cmd = db.GetSqlStringCommand(sSql);
            for (int i = 0; i < arrNamesAndValues.Length; i += 2)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = (string)arrNamesAndValues[i];
                // No DbType is set, so the provider infers each parameter's type from its value; a
                // null value becomes DBNull.Value so the parameter is still sent.
                p.Value = arrNamesAndValues[i + 1] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        /// <summary>
        /// Writes the nodes of the routing (each with its work-centre group, PRTs, BOM inputs,
        /// outputs and QC rows under the node's new iBodyId) and its paths.
        /// </summary>
        private static void SaveRoutingBody(Database db, DbTransaction tran, RoutingHeader h, int iRoutingId)
        {
            // A null node array is treated as empty, like the child and path arrays below, so a
            // header with no body saves only its header row.
            foreach (RoutingNodes n in h.arrRoutingNodes ?? new RoutingNodes[0])
            {
                DbCommand cmd = Command(db, @"insert into mMRP_RoutingNodes (iHeaderId,sProcessName,sDesc,fStdVal0,iUnit0,fStdVal1,iUnit1,fStdVal2,iUnit2,fStdVal3,iUnit3,
                    fStdVal4,iUnit4,fStdVal5,iUnit5,fStdVal6,iUnit6,iWorkCenterId,fBaseQty,iBaseQtyUnit,fSCrapPer,iXPos,iYPos,iNodeSeq,bStartNext,fTimeLimit,iTimeUnit,
                    binDocument,sDocumentName,bDoNotSchedule,fMinQty,iMultiplesOf,iProcessId)
                    values (@iHeaderId,@sProcessName,@sDesc,@fStdVal0,@iUnit0,@fStdVal1,@iUnit1,@fStdVal2,@iUnit2,@fStdVal3,@iUnit3,
                    @fStdVal4,@iUnit4,@fStdVal5,@iUnit5,@fStdVal6,@iUnit6,@iWorkCenterId,@fBaseQty,@iBaseQtyUnit,@fSCrapPer,@iXPos,@iYPos,@iNodeSeq,@bStartNext,@fTimeLimit,@iTimeUnit,
                    @binDocument,@sDocumentName,@bDoNotSchedule,@fMinQty,@iMultiplesOf,@iProcessId)
                    select cast(scope_identity() as int)",
                    "@iHeaderId", iRoutingId, "@sProcessName", n.sProcessName ?? string.Empty, "@sDesc", n.sDescription ?? string.Empty,
                    "@fStdVal0", n.dStdVal0, "@iUnit0", n.iUnit0, "@fStdVal1", n.dStdVal1, "@iUnit1", n.iUnit1, "@fStdVal2", n.dStdVal2, "@iUnit2", n.iUnit2,
                    "@fStdVal3", n.dStdVal3, "@iUnit3", n.iUnit3, "@fStdVal4", n.dStdVal4, "@iUnit4", n.iUnit4, "@fStdVal5", n.dStdVal5, "@iUnit5", n.iUnit5,
                    "@fStdVal6", n.dStdVal6, "@iUnit6", n.iUnit6, "@iWorkCenterId", n.iWorkCenterId, "@fBaseQty", n.dBaseQty, "@iBaseQtyUnit", n.iBaseQtyUnit,
                    "@fSCrapPer", n.dScrapPer, "@iXPos", n.iXPos, "@iYPos", n.iYPos, "@iNodeSeq", n.iNodeSeq, "@bStartNext", n.iStartNext != 0,
                    "@fTimeLimit", n.dTimeLimit, "@iTimeUnit", n.iTimeUnit, "@binDocument", (object)n.Document ?? DBNull.Value, "@sDocumentName", n.sDocumentName ?? string.Empty,
                    "@bDoNotSchedule", n.bDoNotSchedule, "@fMinQty", n.dMinQty, "@iMultiplesOf", n.iMultiplesOf, "@iProcessId", n.iProcessId);
                // The identity returned here is the key every child row of this node is written
                // under; the iBodyId the node carries is not used, so a reload shows new ids.
                int iBodyId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
                // Each work-centre entry of the group keeps its own standard values, minimum and
                // base quantities, separate from the node's values written above.
                foreach (GroupWorkCenter wc in n.arrGroupWorkCenter ?? new GroupWorkCenter[0])
                    db.ExecuteNonQuery(Command(db, @"insert into mMRP_RoutingNodesDetails (iBodyId,iWorkCenterId,fStdVal0,fStdVal1,fStdVal2,fStdVal3,fStdVal4,fStdVal5,fStdVal6,fMinQty,fBaseQty)
                        values (@iBodyId,@iWorkCenterId,@fStdVal0,@fStdVal1,@fStdVal2,@fStdVal3,@fStdVal4,@fStdVal5,@fStdVal6,@fMinQty,@fBaseQty)",
                        "@iBodyId", iBodyId, "@iWorkCenterId", wc.iWorkCenterId, "@fStdVal0", wc.dStdVal0, "@fStdVal1", wc.dStdVal1, "@fStdVal2", wc.dStdVal2,
                        "@fStdVal3", wc.dStdVal3, "@fStdVal4", wc.dStdVal4, "@fStdVal5", wc.dStdVal5, "@fStdVal6", wc.dStdVal6, "@fMinQty", wc.dMinQuantity,
                        "@fBaseQty", wc.dBaseQuantity), tran);
                foreach (RoutingPRT prt in n.arrRoutingPRT ?? new RoutingPRT[0])
                    db.ExecuteNonQuery(Command(db, @"insert into mMRP_RoutingPRT (iBodyId,iPRT,iPRTType,iPRTConsumable,iPRTTools,sValue)
                        values (@iBodyId,@iPRT,@iPRTType,@iPRTConsumable,@iPRTTools,@sValue)",
                        "@iBodyId", iBodyId, "@iPRT", prt.iPRT, "@iPRTType", prt.iPRTType, "@iPRTConsumable", prt.iPRTConsumable,
                        "@iPRTTools", prt.iPRTTools, "@sValue", prt.sValue ?? string.Empty), tran);
                // Inputs take the node's iProcessId as iBaseProcessId, and outputs below take it
                // as iProcessId, so each child row names the process of the node it belongs to.
                foreach (RoutingBOMProduct input in n.arrRoutingBOMProduct ?? new RoutingBOMProduct[0])
                    db.ExecuteNonQuery(Command(db, @"insert into mMRP_RoutingBOMProduct (iBodyId,iProductId,fQuantity,fTrailQuantity,bRoundOffToNextNumber,iScrapType,iBaseProcessId)
                        values (@iBodyId,@iProductId,@fQuantity,@fTrailQuantity,@bRoundOffToNextNumber,@iScrapType,@iBaseProcessId)",
                        "@iBodyId", iBodyId, "@iProductId", input.iProductId, "@fQuantity", input.dQuantity, "@fTrailQuantity", input.dTrailQuantity,
                        "@bRoundOffToNextNumber", input.bRoundOffToNextNumber, "@iScrapType", input.iScrapType, "@iBaseProcessId", n.iProcessId), tran);
                // A null sValue is saved as "0", matching GetRoutingData, which reads a NULL
                // sValue back as "0".
                foreach (RoutingOutput output in n.arrRoutingOutput ?? new RoutingOutput[0])
                    db.ExecuteNonQuery(Command(db, @"insert into mMRP_RoutingOutput (iBodyId,iProductId,fQuantity,fTrailQuantity,iType,bInventory,iCostingType,sValue,bUpdateProductionQty,iCostingOptions,iProcessId)
                        values (@iBodyId,@iProductId,@fQuantity,@fTrailQuantity,@iType,@bInventory,@iCostingType,@sValue,@bUpdateProductionQty,@iCostingOptions,@iProcessId)",
                        "@iBodyId", iBodyId, "@iProductId", output.iProductId, "@fQuantity", output.dQuantity, "@fTrailQuantity", output.dTrailQuantity,
                        "@iType", output.iType, "@bInventory", output.bInventory, "@iCostingType", output.iCostingType, "@sValue", output.sValue ?? "0",
                        "@bUpdateProductionQty", output.bUpdateProductionQty, "@iCostingOptions", output.iCostingOption, "@iProcessId", n.iProcessId), tran);
                foreach (RoutingQC qc in n.arrRoutingQC ?? new RoutingQC[0])
                    db.ExecuteNonQuery(Command(db, @"insert into mMRP_RoutingQC (iBodyId,iProductId,iType,iTestQC,iAllottedTo,iTestFrequency)
                        values (@iBodyId,@iProductId,@iType,@iTestQC,@iAllottedTo,@iTestFrequency)",
                        "@iBodyId", iBodyId, "@iProductId", qc.iProductId, "@iType", qc.iType, "@iTestQC", qc.iTestQC,
                        "@iAllottedTo", qc.iAllottedTo, "@iTestFrequency", qc.iTestFrequency), tran);
            }
            // Paths are written after all nodes, and their iFrom and iTo values are stored as
            // given, not remapped to the new iBodyId values.
            foreach (RoutingPath path in h.arrRoutingPath ?? new RoutingPath[0])
                db.ExecuteNonQuery(Command(db, "insert into mMRP_RoutingPath (iHeaderId,iFrom,iTo,fQtyAfter) values (@iHeaderId,@iFrom,@iTo,@fQtyAfter)",
                    "@iHeaderId", iRoutingId, "@iFrom", path.iFrom, "@iTo", path.iTo, "@fQtyAfter", path.dQtyAfter), tran);
        }

        /// <summary>
        /// Loads a routing: the header (iUsed counts the production orders on it), the lines of
        /// its BOM variant, the nodes in sequence (with the process's scheduling filter and the
        /// work centre's capacities), each with its work-centre group, PRTs, inputs, outputs and
        /// QC rows, and the paths. Null when it fails (logged).
        /// </summary>
        public RoutingHeader GetRoutingData(int iRoutingId, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                // The company suffix is formatted into the production-order table name because a
                // table name cannot be a parameter, while the routing id is bound as @iRoutingId.
                // The reads below take the result sets by index 0 to 7, so the order of the
                // selects must be kept.
                DbCommand cmd = db.GetSqlStringCommand(string.Format(@"select H.iRoutingId,sCode,sDesc,iBomId,bSetAsDefault,fFromLotSize,fToLotSize,iChangeNo,iChange,sChangeDesc,iAuditId,
                    binDocument,sDocumentName,bActive,fSize,fQtyPlan,iVersion,bMRP,iValidFrom,iValidTo,isnull(RoutCount,0) iUsed from mMRP_RoutingHeader H
                    left join (select count(iRoutingId) RoutCount,iRoutingId from tMrp_ProdOrder{0} with (readuncommitted) group by iRoutingId) Rout on H.iRoutingId=Rout.iRoutingId
                    where H.iRoutingId=@iRoutingId
                    select N.*,WC.sName sWorkCenter,isnull(WC.fMinCapacity,0) fMinCapacity,isnull(WC.fMaxCapacity,0) fMaxCapacity,
                    case when P.bOutSourceProcess=1 then 1 when P.bApplyMoldFilter=1 then 2 when P.bApplyCapacityFilter=1 then 3 else 0 end iFilter
                    from mMRP_RoutingNodes N inner join vmMrp_WorkCenter WC on WC.iMasterId=N.iWorkCenterId
                    left join vmMrp_Process P on P.iMasterId=N.iProcessId where N.iHeaderId=@iRoutingId order by N.iNodeSeq
                    select D.*,WC.sName sWorkCenter,isnull(WC.fMinCapacity,0) fMinCapacity,isnull(WC.fMaxCapacity,0) fMaxCapacity from mMRP_RoutingNodesDetails D
                    inner join vmMrp_WorkCenter WC on WC.iMasterId=D.iWorkCenterId where D.iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                    select * from mMRP_RoutingPRT where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                    select * from mMRP_RoutingBOMProduct where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                    select * from mMRP_RoutingOutput where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                    select * from mMRP_RoutingQC where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@iRoutingId)
                    select * from mMRP_RoutingPath where iHeaderId=@iRoutingId", FConvert.GetSuffix(iCompanyId)));
                db.AddInParameter(cmd, "@iRoutingId", DbType.Int32, iRoutingId);
                DataSet ds = db.ExecuteDataSet(cmd);

                RoutingHeader h = new RoutingHeader();
                // When the id does not exist this loop does not run, so the header keeps its
                // defaults, iBomId stays 0 and the BOM lines come back as an empty array.
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    h.iRoutingId = Convert.ToInt32(r["iRoutingId"]);
                    h.sCode = Convert.ToString(r["sCode"]);
                    h.sDesc = Convert.ToString(r["sDesc"]);
                    h.iBomId = Convert.ToInt32(r["iBomId"]);
                    h.bSetAsDefault = Convert.ToBoolean(r["bSetAsDefault"]);
                    h.dFromLotSize = Convert.ToDecimal(r["fFromLotSize"]);
                    h.dToLotSize = Convert.ToDecimal(r["fToLotSize"]);
                    h.iChangeNo = ToInt(r["iChangeNo"]);
                    h.iChange = ToInt(r["iChange"]);
                    h.sChangeDesc = Convert.ToString(r["sChangeDesc"]);
                    h.iAuditId = ToInt(r["iAuditId"]);
                    h.Document = r["binDocument"] as byte[];
                    h.sDocumentName = Convert.ToString(r["sDocumentName"]);
                    h.iActive = ToInt(r["bActive"]);
                    h.dSize = ToDec(r["fSize"]);
                    h.dQtyPlan = ToDec(r["fQtyPlan"]);
                    h.iVersion = ToInt(r["iVersion"]);
                    h.bMRP = ToInt(r["bMRP"]);
                    h.iValidFrom = ToInt(r["iValidFrom"]);
                    h.iValidTo = ToInt(r["iValidTo"]);
                    // iUsed cannot be NULL because the query wraps it in isnull; columns read with
                    // Convert, such as iBomId, throw on NULL and send the whole load to the catch,
                    // which returns null.
                    h.iUsed = Convert.ToInt32(r["iUsed"]);
                }
                // BOM lines are fetched only for a real BOM id; 0 gives an empty array without a
                // query.
                h.arrBomProduct = h.iBomId > 0 ? GetRoutingBomData(h.iBomId, iCompanyId) : new BomProduct[0];

                List<RoutingNodes> lstNodes = new List<RoutingNodes>();
                // Nodes arrive ordered by iNodeSeq, so arrRoutingNodes is in sequence order; the
                // inner join on vmMrp_WorkCenter leaves out any node whose work centre has no row
                // there.
                foreach (DataRow r in ds.Tables[1].Rows)
                {
                    RoutingNodes n = new RoutingNodes();
                    n.iBodyId = Convert.ToInt32(r["iBodyId"]);
                    n.iHeaderId = Convert.ToInt32(r["iHeaderId"]);
                    n.sProcessName = Convert.ToString(r["sProcessName"]);
                    n.sDescription = Convert.ToString(r["sDesc"]);
                    n.dStdVal0 = ToDec(r["fStdVal0"]); n.iUnit0 = ToInt(r["iUnit0"]);
                    n.dStdVal1 = ToDec(r["fStdVal1"]); n.iUnit1 = ToInt(r["iUnit1"]);
                    n.dStdVal2 = ToDec(r["fStdVal2"]); n.iUnit2 = ToInt(r["iUnit2"]);
                    n.dStdVal3 = ToDec(r["fStdVal3"]); n.iUnit3 = ToInt(r["iUnit3"]);
                    n.dStdVal4 = ToDec(r["fStdVal4"]); n.iUnit4 = ToInt(r["iUnit4"]);
                    n.dStdVal5 = ToDec(r["fStdVal5"]); n.iUnit5 = ToInt(r["iUnit5"]);
                    n.dStdVal6 = ToDec(r["fStdVal6"]); n.iUnit6 = ToInt(r["iUnit6"]);
                    n.iWorkCenterId = Convert.ToInt32(r["iWorkCenterId"]);
                    n.sWorkCenter = Convert.ToString(r["sWorkCenter"]);
                    n.dBaseQty = ToDec(r["fBaseQty"]);
                    n.iBaseQtyUnit = ToInt(r["iBaseQtyUnit"]);
                    n.dScrapPer = ToDec(r["fSCrapPer"]);
                    n.iXPos = ToInt(r["iXPos"]);
                    n.iYPos = ToInt(r["iYPos"]);
                    n.iNodeSeq = ToInt(r["iNodeSeq"]);
                    n.iStartNext = ToInt(r["bStartNext"]);
                    n.dTimeLimit = ToDec(r["fTimeLimit"]);
                    n.iTimeUnit = ToInt(r["iTimeUnit"]);
                    n.Document = r["binDocument"] as byte[];
                    n.sDocumentName = Convert.ToString(r["sDocumentName"]);
                    n.bDoNotSchedule = ToInt(r["bDoNotSchedule"]) != 0;
                    n.dMinQty = ToDec(r["fMinQty"]);
                    n.iMultiplesOf = ToInt(r["iMultiplesOf"]);
                    n.iProcessId = ToInt(r["iProcessId"]);
                    // The process join is a left join, so a node with no matching process gets
                    // filter 0; otherwise the first true flag in the case order wins, for example
                    // a process with both the outsource and mold flags set gets 1.
                    n.ProcessTypeFilter = (ProcessType)Convert.ToInt32(r["iFilter"]);
                    n.MinCapacity = Convert.ToDecimal(r["fMinCapacity"]);
                    n.MaxCapacity = Convert.ToDecimal(r["fMaxCapacity"]);

                    List<GroupWorkCenter> lstWC = new List<GroupWorkCenter>();
                    // DataTable.Select scans the child table once per node and picks rows by
                    // iBodyId; PRTs, inputs, outputs and QC rows in result sets 3 to 6 are
                    // gathered the same way.
                    foreach (DataRow d in ds.Tables[2].Select("iBodyId=" + n.iBodyId))
                        lstWC.Add(new GroupWorkCenter
                        {
                            iBodyId = n.iBodyId, iWorkCenterId = Convert.ToInt32(d["iWorkCenterId"]), sWorkCenter = Convert.ToString(d["sWorkCenter"]),
                            dStdVal0 = ToDec(d["fStdVal0"]), dStdVal1 = ToDec(d["fStdVal1"]), dStdVal2 = ToDec(d["fStdVal2"]), dStdVal3 = ToDec(d["fStdVal3"]),
                            dStdVal4 = ToDec(d["fStdVal4"]), dStdVal5 = ToDec(d["fStdVal5"]), dStdVal6 = ToDec(d["fStdVal6"]),
                            dMinQuantity = ToDec(d["fMinQty"]), dBaseQuantity = ToDec(d["fBaseQty"]),
                            MinCapacity = Convert.ToDecimal(d["fMinCapacity"]), MaxCapacity = Convert.ToDecimal(d["fMaxCapacity"])
                        });
                    n.arrGroupWorkCenter = lstWC.ToArray();

                    List<RoutingPRT> lstPRT = new List<RoutingPRT>();
                    foreach (DataRow d in ds.Tables[3].Select("iBodyId=" + n.iBodyId))
                        lstPRT.Add(new RoutingPRT
                        {
                            iBodyId = n.iBodyId, iPRT = ToInt(d["iPRT"]), iPRTType = ToInt(d["iPRTType"]), iPRTConsumable = ToInt(d["iPRTConsumable"]),
                            iPRTTools = ToInt(d["iPRTTools"]), sValue = Convert.ToString(d["sValue"])
                        });
                    n.arrRoutingPRT = lstPRT.ToArray();

                    List<RoutingBOMProduct> lstInput = new List<RoutingBOMProduct>();
                    foreach (DataRow d in ds.Tables[4].Select("iBodyId=" + n.iBodyId))
                        lstInput.Add(new RoutingBOMProduct
                        {
                            Id = ToInt(d["iId"]), iBodyId = n.iBodyId, iProductId = Convert.ToInt32(d["iProductId"]), dQuantity = ToDec(d["fQuantity"]),
                            dTrailQuantity = ToDec(d["fTrailQuantity"]), bRoundOffToNextNumber = ToInt(d["bRoundOffToNextNumber"]) != 0, iScrapType = ToInt(d["iScrapType"])
                        });
                    n.arrRoutingBOMProduct = lstInput.ToArray();

                    List<RoutingOutput> lstOutput = new List<RoutingOutput>();
                    // A NULL sValue reads as "0", and iType 0 marks the main product, the same
                    // coding SaveBomProcess uses when it writes main outputs as type 0.
                    foreach (DataRow d in ds.Tables[5].Select("iBodyId=" + n.iBodyId))
                        lstOutput.Add(new RoutingOutput
                        {
                            Id = ToInt(d["iId"]), iBodyId = n.iBodyId, iProductId = Convert.ToInt32(d["iProductId"]), dQuantity = ToDec(d["fQuantity"]),
                            dTrailQuantity = ToDec(d["fTrailQuantity"]), iType = ToInt(d["iType"]), bInventory = ToInt(d["bInventory"]) != 0,
                            iCostingType = ToInt(d["iCostingType"]), sValue = d["sValue"] == DBNull.Value ? "0" : Convert.ToString(d["sValue"]),
                            bUpdateProductionQty = ToInt(d["bUpdateProductionQty"]) != 0, iCostingOption = ToInt(d["iCostingOptions"]),
                            bMainProduct = ToInt(d["iType"]) == 0
                        });
                    n.arrRoutingOutput = lstOutput.ToArray();

                    List<RoutingQC> lstQC = new List<RoutingQC>();
                    foreach (DataRow d in ds.Tables[6].Select("iBodyId=" + n.iBodyId))
                        lstQC.Add(new RoutingQC
                        {
                            iBodyId = n.iBodyId, iProductId = ToInt(d["iProductId"]), iType = ToInt(d["iType"]), iTestQC = ToInt(d["iTestQC"]),
                            iAllottedTo = ToInt(d["iAllottedTo"]), iTestFrequency = ToInt(d["iTestFrequency"])
                        });
                    n.arrRoutingQC = lstQC.ToArray();
                    lstNodes.Add(n);
                }
                h.arrRoutingNodes = lstNodes.ToArray();

                List<RoutingPath> lstPath = new List<RoutingPath>();
                // Paths take the requested iRoutingId as their header id rather than a column of
                // the row.
                foreach (DataRow r in ds.Tables[7].Rows)
                    lstPath.Add(new RoutingPath { iHeaderId = iRoutingId, iFrom = ToInt(r["iFrom"]), iTo = ToInt(r["iTo"]), dQtyAfter = ToDec(r["fQtyAfter"]) });
                h.arrRoutingPath = lstPath.ToArray();
                return h;
            }
            catch (Exception ex)
            {
                WriteLog(ex);
                return null;
            }
        }
    

        /// <summary>
        /// Rewrites a routing in place (the routing screen's update): header, nodes and paths.
        /// </summary>
        public bool UpdateRouting(RoutingHeader objRoutingHeader, ref int iNewRoutingId, int iCompanyId)
        {
            // Passing null as the transaction makes the update open, commit and close its own
            // connection.
            return UpdateRouting(objRoutingHeader, ref iNewRoutingId, iCompanyId, null);
        }

        /// <summary>
        /// Clears the processes (with their inputs and outputs) and paths of the process flow @p0.
        /// </summary>
        private const string BomProcessBodyDelete = @"delete mMRP_RoutingBOMProduct where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@p0)
                delete mMRP_RoutingOutput where iBodyId in (select iBodyId from mMRP_RoutingNodes where iHeaderId=@p0)
                delete mMRP_RoutingNodes where iHeaderId=@p0
                delete mMRP_RoutingPath where iHeaderId=@p0";

        /// <summary>
        /// Saves the process flow of a BOM: a routing of the BOM marked bBOMProcess, its code the
        /// process code, one node per process on the process work centre with its inputs (the
        /// quantity of each BOM input the process takes) and outputs (main output as type 0, its
        /// share of the cost in sValue), and the paths between processes. New when iHeaderId is 0
        /// (iNewHeaderId gets its id), else rewritten in place. A flow set as default takes the
        /// default from the BOM's other routings. iUserId is not kept (the routing tables have no
        /// user column). False when it fails (logged).
        /// </summary>
        public bool SaveBomProcess(BOMProcess objBomProcess, ref int iNewHeaderId, int iCompanyId, int iUserId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // Copied into a local that the lambda below captures, so the id produced by an insert
            // inside the transaction is still visible after InTransaction returns and can be
            // handed to iNewHeaderId.
            int iHeaderId = objBomProcess.iHeaderId;
            // InTransaction returns an error string, and the code below treats an empty string as
            // success; the values after each statement line up with @p0, @p1 and so on in the
            // order given.
            string strError = InTransaction(db, tran =>
            {
                // Clears the default of every routing of the BOM, including the flow being edited,
                // before the update or insert below writes this flow's own flag.
                if (objBomProcess.bSetAsDefault)
                    Execute(db, tran, "update mMRP_RoutingHeader set bSetAsDefault=0 where iBomId=@p0", objBomProcess.iBomId);
                // An existing flow keeps its other header columns, has only code, BOM and default
                // flag changed, and then has its body cleared by BomProcessBodyDelete; a new flow
                // (iHeaderId 0) is inserted with fixed values, bActive 1 and bBOMProcess 1, and
                // its identity replaces iHeaderId.
                if (iHeaderId > 0)
                    Execute(db, tran, @"update mMRP_RoutingHeader set sCode=@p1,iBomId=@p2,bSetAsDefault=@p3 where iRoutingId=@p0
                        " + BomProcessBodyDelete, iHeaderId, objBomProcess.sProcessCode ?? string.Empty, objBomProcess.iBomId, objBomProcess.bSetAsDefault);
                else
                    iHeaderId = ToInt(Scalar(db, tran, @"insert into mMRP_RoutingHeader (sCode,sDesc,iBomId,bSetAsDefault,fFromLotSize,fToLotSize,iChangeNo,iChange,sChangeDesc,iAuditId,
                        sDocumentName,bActive,fSize,fQtyPlan,iVersion,bMRP,bTemplate,iValidFrom,iValidTo,bBOMProcess)
                        values (@p0,'',@p1,@p2,0,0,0,0,'',0,'',1,0,0,0,0,0,0,0,1) select cast(scope_identity() as int)",
                        objBomProcess.sProcessCode ?? string.Empty, objBomProcess.iBomId, objBomProcess.bSetAsDefault));
                // Every node gets the flow's single iProcessWorkCenter and the process's
                // iProcessSeq as its sequence; no node details, PRTs or QC rows are written, so
                // BomProcessBodyDelete has no need to clear those tables.
                foreach (BOMProcessData p in objBomProcess.lstProcessData ?? new List<BOMProcessData>())
                {
                    int iBodyId = ToInt(Scalar(db, tran, @"insert into mMRP_RoutingNodes (iHeaderId,sProcessName,sDesc,iWorkCenterId,iNodeSeq,iProcessId)
                        values (@p0,@p1,'',@p2,@p3,@p4) select cast(scope_identity() as int)",
                        iHeaderId, p.sProcessName ?? string.Empty, objBomProcess.iProcessWorkCenter, p.iProcessSeq, p.iProcessId));
                    // Each input stores only its process quantity; trail quantity, round-off and
                    // scrap type are written as 0.
                    foreach (BOMInputProcessData i in p.arrBOMInputProcessData ?? new BOMInputProcessData[0])
                        Execute(db, tran, @"insert into mMRP_RoutingBOMProduct (iBodyId,iProductId,fQuantity,fTrailQuantity,bRoundOffToNextNumber,iScrapType,iBaseProcessId)
                            values (@p0,@p1,@p2,0,0,0,@p3)", iBodyId, i.iProductId, i.dProcessQuantity, p.iProcessId);
                    // The main output gets type 0 and every other output type 1; the cost share is
                    // written with the invariant culture, so 12.5 is stored as "12.5" whatever the
                    // server culture.
                    foreach (BOMOutputProcessData o in p.arrBOMOutputProcessData ?? new BOMOutputProcessData[0])
                        Execute(db, tran, @"insert into mMRP_RoutingOutput (iBodyId,iProductId,fQuantity,fTrailQuantity,iType,bInventory,iCostingType,sValue,bUpdateProductionQty,iCostingOptions,iProcessId)
                            values (@p0,@p1,@p2,@p3,@p4,1,@p5,@p6,0,0,@p7)", iBodyId, o.iProductId, o.dQuantity, o.dTotalTrailQuantity, o.bMainOutput ? 0 : 1,
                            o.iCostingType, o.dCostPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture), p.iProcessId);
                }
                // Paths are stored with iFrom and iTo as given.
                foreach (BOMProcessPath path in objBomProcess.lstProcessPath ?? new List<BOMProcessPath>())
                    Execute(db, tran, "insert into mMRP_RoutingPath (iHeaderId,iFrom,iTo,fQtyAfter) values (@p0,@p1,@p2,@p3)", iHeaderId, path.iFrom, path.iTo, path.dQtyAfter);
            });
            // A non-empty string means the transaction failed; m_strError is replaced here, not
            // appended to, and the message is also written to strLogFile.
            if (strError != string.Empty)
            {
                m_strError = strError;
                FConvert.LogFile(strLogFile, strError);
                return false;
            }
            // iNewHeaderId is set only on success, so after a failure it keeps the caller's value.
            iNewHeaderId = iHeaderId;
            return true;
        }

        /// <summary>
        /// Loads the process flow of a BOM (the routing iHeaderId, or the BOM's when it is 0):
        /// header, processes in sequence with their inputs and outputs, the process work centre
        /// and the paths. iLanguageId is not needed (the names come from the masters). Null when
        /// the BOM has none or it fails (logged).
        /// </summary>
        public BOMProcess GetBomProcessData(int iHeaderId, int iBomId, int iLanguageId, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                // When a header id is given, the BOM is taken from that routing and the passed
                // iBomId is ignored.
                if (iHeaderId > 0)
                    iBomId = ToInt(Scalar(db, null, "select iBomId from mMRP_RoutingHeader where iRoutingId=@p0", iHeaderId));
                // A null result here ends the load with null, before any further query runs.
                BOMProcessPrint objPrint = GetBomProcessDataForPrint(iHeaderId, iBomId, iCompanyId);
                if (objPrint == null)
                    return null;
                // Inputs and outputs arrive as flat lists and are handed to each process by
                // matching iNodeId, so each list is scanned once per process.
                foreach (BOMProcessData p in objPrint.lstProcessData)
                {
                    p.arrBOMInputProcessData = objPrint.lstBOMInputProcessData.Where(i => i.iNodeId == p.iNodeId).ToArray();
                    p.arrBOMOutputProcessData = objPrint.lstBOMOutputProcessData.Where(o => o.iNodeId == p.iNodeId).ToArray();
                }
                // iHeaderId comes from the print result, so when the caller passed 0 the id found
                // for the BOM is used in the lookups below. SaveBomProcess writes the same work
                // centre to every node, so the first node by sequence gives the flow's work
                // centre.
                return new BOMProcess
                {
                    iHeaderId = objPrint.iHeaderId,
                    sProcessCode = objPrint.sProcessCode,
                    iBomId = objPrint.iBomId,
                    bSetAsDefault = objPrint.bSetAsDefault,
                    iProcessWorkCenter = ToInt(Scalar(db, null, "select top 1 iWorkCenterId from mMRP_RoutingNodes where iHeaderId=@p0 order by iNodeSeq", objPrint.iHeaderId)),
                    lstProcessData = objPrint.lstProcessData,
                    lstProcessPath = Table(db, null, "select iHeaderId,iFrom,iTo,fQtyAfter from mMRP_RoutingPath where iHeaderId=@p0", objPrint.iHeaderId).Rows.Cast<DataRow>()
                        .Select(r => new BOMProcessPath { iHeaderId = objPrint.iHeaderId, iFrom = ToInt(r["iFrom"]), iTo = ToInt(r["iTo"]), dQtyAfter = ToDec(r["fQtyAfter"]) }).ToList()
                };
            }
            catch (Exception ex)
            {
                WriteLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes the process flow of a BOM with its processes and paths; refused (strError) while
        /// a production order uses it.
        /// </summary>
        public bool DeleteBOMProcess(int iHeaderId, ref string strError, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // A flow that any production order references is refused before anything is deleted;
            // the company suffix is formatted into the table name while the id is bound as @p0.
            if (ToInt(Scalar(db, null, string.Format("select count(*) from tMrp_ProdOrder{0} where iRoutingId=@p0", FConvert.GetSuffix(iCompanyId)), iHeaderId)) > 0)
            {
                strError = "BOM process is used in production orders";
                return false;
            }
            // Body rows go first because they are found through mMRP_RoutingNodes; only a header
            // flagged bBOMProcess=1 is removed, while the body deletes run for whatever id is
            // given.
            strError = InTransaction(db, tran => Execute(db, tran, BomProcessBodyDelete + @"
                delete mMRP_RoutingHeader where iRoutingId=@p0 and bBOMProcess=1", iHeaderId));
            // An empty strError means the delete went through; any other value is logged and
            // returned to the caller through strError.
            if (strError != string.Empty)
                FConvert.LogFile(strLogFile, strError);
            return strError == string.Empty;
        }
    }
}
