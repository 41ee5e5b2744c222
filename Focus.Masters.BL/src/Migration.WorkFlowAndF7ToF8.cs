/*
 * Moves workflow definitions and a source company's data into the target database. SaveWorkFlow
 * writes a workflow, its nodes, its paths and their field lists in one transaction. It gives each
 * row the next id after the current maximum, points each path's ends at the new node ids and then
 * rebuilds the pending and link views. The private helpers each build one SQL batch and run it
 * through m_F8db, or m_F7db for dropping triggers. They log failures to MigrationLog.txt when
 * bWriteLog is set instead of throwing. The date-correcting helpers fall back to
 * m_iF7AccountingDate, which GeF7AccountingDate fills, so it has to run before them.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Reflection;
using System.Data.Common;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

using Focus.CoreTransaction.DataStructs;

using Focus.CoreMasters.DataStructs;

namespace Focus.Masters.BL
{
    public partial class Migration
    {
        #region Work FLow
        /// <summary>
        /// Saves one workflow graph and reports the outcome in a WFReturnMessege rather than
        /// throwing. Saved is true only after the commit succeeds. Otherwise Saved is false and
        /// ErrorMessege holds the exception message. The method writes the new ids back into objWF
        /// (WorkFlowId, LinkInfo[i].LinkId, LinkPath[j].LinkPathId and the From/To ids), so callers
        /// see the ids as stored.
        /// </summary>
        public WFReturnMessege SaveWorkFlow(WorkFlowInfo objWF)
        {
            // ErrorMessege starts empty, so a successful save returns an empty message rather than
            // null.
            WFReturnMessege objRetMess = new WFReturnMessege();
            objRetMess.ErrorMessege = "";
            try
            {
                #region Save
                // dbConn, dbCommand and dbTrans are shared by every statement below. Each command
                // must get both the connection and the transaction assigned, or it would not run
                // inside the transaction.
                int iVoucherId = 0; DbConnection dbConn; DbCommand dbCommand; DbTransaction dbTrans;
                CNodeIDSeq objNodeSeq = new CNodeIDSeq();
                List<CNodeIDSeq> objNodeSeqLst = new List<CNodeIDSeq>();
                // dbConn and dbConn1 refer to the same connection. The using block disposes it
                // even on the early return from the catch.
                using (DbConnection dbConn1 = dbConn = m_F8db.CreateConnection())
                {
                    // Every statement from here until the commit runs in this one transaction. A
                    // failure outside the inner try blocks rolls back the workflow, its nodes and
                    // its paths together.
                    dbConn.Open(); dbTrans = dbConn.BeginTransaction();
                    try
                    {
                        // The next id is the current maximum plus one. isnull turns an empty table
                        // into 0+1 = 1, and a table whose highest id is 7 gives 8. ReadUncommitted
                        // lets the read see uncommitted rows written by other sessions.
                        string strQry = string.Format("Select isnull(max(iWorkFlowId),0)+1  from mCore_WorkFlow_{0}  with (ReadUncommitted)", m_iYearId);
                        dbCommand = m_F8db.GetSqlStringCommand(strQry.ToString());
                        dbCommand.Connection = dbConn; dbCommand.Transaction = dbTrans;
                        // The new id is stored on objWF right away because the node paths below
                        // insert it as iWorkFlowId.
                        objWF.WorkFlowId = iVoucherId = Convert.ToInt32(dbCommand.ExecuteScalar());

                        // The id is formatted into the SQL text, while the name goes in as the
                        // @sName parameter. A null WorkFlowName is stored as an empty string.
                        strQry = string.Format("INSERT INTO mCore_WorkFlow_{0}(iWorkFlowId,sName) VALUES({1},@sName)", m_iYearId,
                                                            objWF.WorkFlowId);
                        dbCommand = m_F8db.GetSqlStringCommand(strQry.ToString());
                        m_F8db.AddInParameter(dbCommand, "@sName", DbType.String, objWF.WorkFlowName ?? "");
                        dbCommand.Connection = dbConn; dbCommand.Transaction = dbTrans;
                        dbCommand.ExecuteNonQuery();

                        #region Migrate Node Info and Create Nodes
                        // Each node gets its own link id, allocated the same way as the workflow
                        // id. Reading the maximum inside the transaction lets the next iteration
                        // see the row just inserted, so ids in one save increase by one per node.
                        for (int i = 0; i < objWF.LinkInfo.Length; i++)
                        {
                            // A failure for one node is logged and skipped without aborting the
                            // save. That node is then not added to objNodeSeqLst, so no path can
                            // be remapped onto it.
                            try
                            {

                                strQry = string.Format("Select isnull(max(iLinkId),0)+1  from mCore_LinkNodes_{0} with (ReadUncommitted)", m_iYearId);
                                dbCommand = m_F8db.GetSqlStringCommand(strQry.ToString());
                                dbCommand.Connection = dbConn; dbCommand.Transaction = dbTrans;
                                // The allocated id is written back to LinkInfo[i].LinkId, which
                                // the CNodeIDSeq record below copies.
                                objWF.LinkInfo[i].LinkId = iVoucherId = Convert.ToInt32(dbCommand.ExecuteScalar());

                                // All node values are numeric and are formatted straight into the
                                // INSERT text.
                                strQry = string.Format("INSERT INTO mCore_LinkNodes_{0}(iLinkId,iXPos,iYPos,iNodeSeq,iVoucherType) VALUES({1},{2},{3},{4},{5})",
                                    m_iYearId, objWF.LinkInfo[i].LinkId, objWF.LinkInfo[i].XPOS, objWF.LinkInfo[i].YPOS, objWF.LinkInfo[i].NodeSeq, objWF.LinkInfo[i].VoucherType);
                                dbCommand = m_F8db.GetSqlStringCommand(strQry.ToString());
                                dbCommand.Connection = dbConn; dbCommand.Transaction = dbTrans;
                                dbCommand.ExecuteNonQuery();
                                // Each saved node is recorded as its new id (iId), its sequence
                                // (iSeq) and its voucher type (iVoucherId). The path loop uses
                                // this list to map voucher types to node ids.
                                objNodeSeq = new CNodeIDSeq();
                                objNodeSeq.iId = objWF.LinkInfo[i].LinkId;
                                objNodeSeq.iSeq = objWF.LinkInfo[i].NodeSeq;
                                objNodeSeq.iVoucherId = objWF.LinkInfo[i].VoucherType;
                                objNodeSeqLst.Add(objNodeSeq);
                            }
                            catch (Exception ex)
                            {
                                // The log names the voucher type of the node that failed, so the
                                // skipped node can be traced.
                                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateLinks", "workflow Name :[" + objWF.WorkFlowName + "] not Created because " + Environment.NewLine + "VType : " + objWF.LinkInfo[i].VoucherType));
                            }
                        }
                        #endregion

                        #region Migrate Path Info and Links
                        // Each path goes through five steps: remap its ends, build its id, insert
                        // it, optionally flag vouchers by due date, then insert its link fields
                        // and mapped fields.
                        for (int j = 0; j < objWF.LinkPath.Length; j++)
                        {
                            try
                            {
                                int iFromid, iToId, index;
                                iFromid = objWF.LinkPath[j].FromLinkId;
                                iToId = objWF.LinkPath[j].ToLinkId;
                                // On input, FromLinkId and ToLinkId are compared with each node's
                                // voucher type and replaced by that node's new link id. If two
                                // nodes share a voucher type, the later one in the list wins. If
                                // none matches, the value is left as it was.
                                for (index = 0; index < objNodeSeqLst.Count; index++)
                                {
                                    if (objNodeSeqLst[index].iVoucherId == iFromid)
                                        objWF.LinkPath[j].FromLinkId = objNodeSeqLst[index].iId;
                                    if (objNodeSeqLst[index].iVoucherId == iToId)
                                        objWF.LinkPath[j].ToLinkId = objNodeSeqLst[index].iId;
                                }
                                // The path id packs the two values read before the remapping loop:
                                // the from value is shifted into the upper 16 bits and the to
                                // value is ORed into the lower 16. For example, from 3 and to 5
                                // give 3 * 65536 = 196608, and 196608 | 5 = 196613.
                                strQry = string.Format(@"declare @linkid int 
                                       set @linkid = ({1} * power(2, 16)) | {2}
                                       select @linkid", FConvert.GetYearId(m_iCompanyId), iFromid, iToId);
                                dbCommand = m_F8db.GetSqlStringCommand(strQry.ToString());
                                dbCommand.Connection = dbConn; dbCommand.Transaction = dbTrans;
                                // The computed value becomes LinkPathId, which the path row, its
                                // link fields and its mapped fields below all use as their key.
                                objWF.LinkPath[j].LinkPathId = iVoucherId = Convert.ToInt32(dbCommand.ExecuteScalar());

                                // The placeholders map one to one onto the column list in order.
                                // Placeholder {9} carries NegativeTolerance into fTolerance.
                                strQry = string.Format(@"INSERT INTO mCore_LinkPath_{0}(
                                                    iLinkPathId,iWorkFlowId,iFromLinkId,iToLinkId,iLinkValue,iLoadPendingDoc,
                                                    iLoadField,iRelatesTo,fTolerance,iAutoClose,
                                                    iActions, bRaiseLinkDoc,bLinkCannotExceedBaseValue,
                                                    bBaseDocCannotEdited ,bUseLinkForLoading,bLoadBaseDocDtlsAtLinking,
                                                    bCloseLinkAfterDueDt,bLinkIsOptional,bDoNotClubCommonBase,
                                                    bDoNotAllowSelection ,bRecheckBeforeSaving,iToleranceType,bLinkIsMandatory) 
                                                            VALUES({1},{2},{3},{4},{5},{6}
                                                                    ,{7},{8},{9},{10}
                                                                    ,{11},{12},{13}
                                                                    ,{14},{15},{16}
                                                                    ,{17},{18},{19},{20},{21},{22},{23})",
                                    m_iYearId, objWF.LinkPath[j].LinkPathId, objWF.WorkFlowId,
                                    objWF.LinkPath[j].FromLinkId, objWF.LinkPath[j].ToLinkId, objWF.LinkPath[j].LinkValue,
                                    objWF.LinkPath[j].LoadPendingDoc, objWF.LinkPath[j].LoadField, objWF.LinkPath[j].RelatesTo,
                                    objWF.LinkPath[j].NegativeTolerance, objWF.LinkPath[j].AutoClose,
                                    objWF.LinkPath[j].Actions, objWF.LinkPath[j].RaiseLinkDoc, objWF.LinkPath[j].LinkCannotExceedBase,
                                    objWF.LinkPath[j].BaseDocCannotEdited, objWF.LinkPath[j].UseLinkForLoading, objWF.LinkPath[j].LoadBaseDocDtlsAtLinking,
                                    objWF.LinkPath[j].CloseLinkAfterDueDt, objWF.LinkPath[j].LinkIsOptional, objWF.LinkPath[j].DoNotClubCommonBase,
                                    objWF.LinkPath[j].DoNotAllowSelection, objWF.LinkPath[j].RecheckBeforeSaving, objWF.LinkPath[j].ToleranceType,
                                    objWF.LinkPath[j].LinkIsMandatory
                                    );
                                dbCommand = m_F8db.GetSqlStringCommand(strQry.ToString());
                                dbCommand.Connection = dbConn; dbCommand.Transaction = dbTrans;
                                dbCommand.ExecuteNonQuery();

                            }
                            catch (Exception ex)
                            {
                                // A failed path insert is logged with the SQL text that failed,
                                // and the loop moves on to the path's remaining steps.
                                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateLinks", "workflow Name :[" + objWF.WorkFlowName + "] not Created because " + Environment.NewLine + "Query : " + strQry));
                            }
                            // This update sits outside the per-path try. If it fails, the outer
                            // catch rolls back the whole workflow.
                            if (objWF.LinkPath[j].CloseLinkAfterDueDt == 1)
                            {
                                int iVtype = 0;
                                // The voucher type comes from the first node in the workflow,
                                // whatever the path's own ends are. With no nodes, the update
                                // targets voucher type 0.
                                if (objWF.LinkInfo.Length > 0)
                                {
                                    iVtype = objWF.LinkInfo[0].VoucherType;
                                }
                                // This only changes vouchers whose iDueDate is 0. Running it again
                                // for a later path leaves rows that are already set unchanged.
                                strQry = string.Format("update cCore_Vouchers_{0} set iDueDate=1 where iVoucherType={1} and iDueDate=0", m_iYearId, iVtype);
                                dbCommand = m_F8db.GetSqlStringCommand(strQry.ToString());
                                dbCommand.Connection = dbConn; dbCommand.Transaction = dbTrans;
                                dbCommand.ExecuteNonQuery();
                            }
                            // The SQL text is cleared, so the log at the failed-path catch refers
                            // only to the current path's insert.
                            strQry = "";
                            StringBuilder objSB = new StringBuilder();
                            #region Link Fileds
                            // Each link field becomes one INSERT statement separated by
                            // semicolons. All of them go to the server as one batch under the
                            // current LinkPathId.
                            for (int i = 0; i < objWF.LinkPath[j].LinkFields.Length; i++)
                            {
                                objSB = objSB.Append(string.Format("INSERT INTO mCore_LinkFields_{0}(iLinkPathId,iFieldId) VALUES({1},{2});", m_iYearId, objWF.LinkPath[j].LinkPathId,
                                                                    objWF.LinkPath[j].LinkFields[i].FieldId));
                            }
                            // When there are no fields, no command is sent at all.
                            if (objSB.Length > 0)
                            {
                                dbCommand = m_F8db.GetSqlStringCommand(objSB.ToString());
                                dbCommand.Connection = dbConn; dbCommand.Transaction = dbTrans;
                                dbCommand.ExecuteNonQuery();
                            }
                            #endregion

                            #region Map Link fiels
                            // A fresh builder is used so the link-field statements are not sent a
                            // second time with the mapped fields.
                            objSB = new StringBuilder();
                            // MapLinkFields may be null or empty; both cases simply leave the
                            // builder empty. Each pair of base and link field ids becomes one
                            // INSERT.
                            if (objWF.LinkPath[j].MapLinkFields != null && objWF.LinkPath[j].MapLinkFields.Length > 0)
                            {
                                for (int j1 = 0; j1 < objWF.LinkPath[j].MapLinkFields.Length; j1++)
                                {
                                    objSB.Append(string.Format(@"INSERT INTO mCore_MapLinkFields_{0}(iLinkPathId,iBaseFieldId,iLinkFieldId)
                                                 VALUES({1},{2},{3});", m_iYearId, objWF.LinkPath[j].LinkPathId, objWF.LinkPath[j].MapLinkFields[j1].BaseFieldId, objWF.LinkPath[j].MapLinkFields[j1].LinkFieldId));
                                }
                            }
                            if (objSB.Length > 0)
                            {
                                dbCommand = m_F8db.GetSqlStringCommand(objSB.ToString());
                                dbCommand.Transaction = dbTrans; dbCommand.Connection = dbConn;
                                dbCommand.ExecuteNonQuery();
                            }
                            #endregion
                        }
                        // The pending views are rebuilt once, after all paths are written, and
                        // inside the same transaction. A failure here is only logged, and the save
                        // still commits.
                        try
                        {
                            dbCommand = m_F8db.GetStoredProcCommand(string.Format("pCore_CreatePendingViews_{0}", m_iYearId));
                            dbCommand.Connection = dbConn;
                            dbCommand.Transaction = dbTrans;
                            dbCommand.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "SaveWorkFlow", ex.ToString()));
                        }
                        #region Create Link Views
                        // The links-view procedure runs twice, with @iRelatesTo set to 1 and then
                        // 2. Each run has its own try, so one failing does not stop the other or
                        // the commit.
                        for (int i = 1; i <= 2; i++)
                        {
                            try
                            {
                                dbCommand = m_F8db.GetStoredProcCommand(string.Format("pCore_CreateLinksViews_{0}", m_iYearId));
                                m_F8db.AddInParameter(dbCommand, "@iRelatesTo", DbType.Int32, i);
                                dbCommand.Connection = dbConn;
                                dbCommand.Transaction = dbTrans;
                                dbCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "SaveWorkFlow", ex.ToString()));
                            }
                        }
                        #endregion
                        #endregion

                        // The commit is reached only if no failure escaped the per-item try
                        // blocks. Items logged and skipped there still leave the rest of the
                        // workflow committed.
                        dbTrans.Commit();
                    }
                    catch (Exception ex)
                    {
                        // This catch receives failures from the workflow row, the due-date update
                        // and the field inserts. It logs the full exception under this method's
                        // name.
                        if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()));
                        objRetMess.Saved = false;
                        objRetMess.ErrorMessege = ex.Message;
                        // The rollback discards every row written in this call. The finally still
                        // runs after this return, but the state check there avoids closing the
                        // connection twice.
                        dbTrans.Rollback(); dbConn.Close();
                        return objRetMess;
                    }
                    finally
                    {
                        // Only an open connection is closed, so the catch's earlier Close and this
                        // one do not collide.
                        if (dbConn != null && dbConn.State == ConnectionState.Open)
                        {
                            dbConn.Close();
                        }
                    }
                }
                // This is reached only after the inner try committed, because the inner catch
                // always returns before it.
                objRetMess.Saved = true;
                return objRetMess;
                #endregion
            }
            catch (Exception ex)
            {
                // This catches failures before the transaction exists, such as opening the
                // connection, which therefore have nothing to roll back.
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()));
                objRetMess.Saved = false;
                objRetMess.ErrorMessege = ex.Message;
                return objRetMess;
            }
        }
        #endregion

        #region Migrate_F7_To_F8
        /// <summary>
        /// Installs the pMig_F7toF8 procedure in the target database but does not run it. The
        /// procedure takes the source database name and a year id. It copies the non-zero Tags0 and
        /// Tags1 values of the source Data rows into temporary tables. It then sets iFaTag or
        /// iInvTag on tCore_Data_&lt;year&gt; rows with the same iBodyId, according to the bFA or
        /// bInv flag of the matching TagsMapping row. If the procedure already exists, CREATE fails
        /// and the error is only logged.
        /// </summary>
        private void pMig_F7toF8()
        {
            try
            {
                // Inside the procedure, the table names depend on @SourceDB and @YearId, so each
                // statement is built as text and run with EXEC. The temporary tables stay visible
                // to those dynamic statements because they belong to the procedure's own session
                // scope.
                string strSQL = string.Format(@"Create Procedure pMig_F7toF8(@SourceDB varchar(200), @YearId TinyInt)
                                    AS
                                    BEGIN
                                    -- EXEC pMig_F7toF8 'F7','F8',0
                                    --Begin Tran T1
                                    Declare @Query      NVARCHAR(MAX)
                                    --DECLARE @SourceDB varchar(100) = 'F7'
                                    --DECLARE @TargetDB varchar(100) = 'F8'
                                    --DECLARE @YearId TinyInt = 0
                                    -- Transactions Migration Begin
                                    

                                    CREATE TABLE #Tags0 (TagId int, iBodyId Bigint, Tagsn int)
                                    SET @Query = 'INSERT INTO #Tags0(TagId, iBodyId, Tagsn)
                                    SELECT 0 iId, BodyId, Tags0
                                    FROM '+@SourceDB+'..Data WHERE Tags0 <> 0'
                                    EXEC (@Query)

                                    SET @Query = 'UPDATE tCore_Data_'+CAST(@YearId AS VARCHAR)+' SET iFaTag = Tags.Tagsn
                                    FROM tCore_Data_'+CAST(@YearId AS VARCHAR)+' D
                                    INNER JOIN ( SELECT T.iBodyId, T.Tagsn
                                                 from #Tags0 T
                                                 INNER JOIN TagsMapping Map on Map.iF7TagId = T.TagId
                                                 WHERE Map.bFA = 1
                                               ) Tags on Tags.iBodyId = D.iBodyId'
                                    EXEC (@Query)

                                    SET @Query = 'UPDATE tCore_Data_'+CAST(@YearId AS VARCHAR)+' SET iInvTag = Tags.Tagsn
                                    FROM tCore_Data_'+CAST(@YearId AS VARCHAR)+' D
                                    INNER JOIN ( SELECT T.iBodyId, T.Tagsn
                                                 from #Tags0 T
                                                 INNER JOIN TagsMapping Map on Map.iF7TagId = T.TagId
                                                 WHERE Map.bInv = 1 ) Tags on Tags.iBodyId = D.iBodyId'
                                    EXEC (@Query)
                                    /*
                                    SET @Query = 'INSERT INTO tCore_Data_Tags_'+CAST(@YearId AS VARCHAR)+'(iBodyId, iTagId, iTagValue)
                                    SELECT T.iBodyId, Map.iF8TagId, 0 FROM #Tags0 T
                                    INNER JOIN TagsMapping Map on Map.iF7TagId = T.TagId
                                    WHERE Map.bFA = 0 AND Map.bInv = 0'
                                    EXEC (@Query)
                                    */
                                    -- For Warehousing Tags -- Tags1
                                    IF OBJECT_ID('tempdb..#Tags1', 'U') IS NOT NULL DROP TABLE #Tags1

                                    CREATE TABLE #Tags1(TagId int, iBodyId Bigint, Tagsn int)
                                    SET @Query = 'INSERT INTO #Tags1(TagId, iBodyId, Tagsn)
                                    SELECT 1 iId, BodyId, Tags1
                                    FROM '+@SourceDB+'..Data WHERE Tags1 <> 0'
                                    EXEC (@Query)

                                    SET @Query = 'UPDATE tCore_Data_'+CAST(@YearId AS VARCHAR)+' SET iFaTag = Tags.Tagsn
                                    FROM tCore_Data_'+CAST(@YearId AS VARCHAR)+' D
                                    INNER JOIN ( SELECT T.iBodyId, T.Tagsn
                                                 from #Tags1 T
                                                 INNER JOIN TagsMapping Map on Map.iF7TagId = T.TagId
                                                 WHERE Map.bFA = 1 ) Tags on Tags.iBodyId = D.iBodyId'
                                    EXEC (@Query)

                                    SET @Query = 'UPDATE tCore_Data_'+CAST(@YearId AS VARCHAR)+' SET iInvTag = Tags.Tagsn
                                    FROM tCore_Data_'+CAST(@YearId AS VARCHAR)+' D
                                    INNER JOIN ( SELECT T.iBodyId,  T.Tagsn
                                                 from #Tags1 T
                                                 INNER JOIN TagsMapping Map on Map.iF7TagId = T.TagId
                                                 WHERE Map.bInv = 1 ) Tags on Tags.iBodyId = D.iBodyId'
                                    EXEC (@Query)
                                    /*
                                    SET @Query = 'INSERT INTO tCore_Data_Tags_'+CAST(@YearId AS VARCHAR)+'(iBodyId, iTagId, iTagValue)
                                    SELECT T.iBodyId, Map.iF8TagId, 1 FROM #Tags1 T
                                    INNER JOIN TagsMapping Map on Map.iF7TagId = T.TagId
                                    WHERE Map.bFA = 0 AND Map.bInv = 0'
                                    EXEC (@Query)
                                    */
                                    END");

                DbCommand dbCmd = null;
                dbCmd = m_F8db.DbProviderFactory.CreateCommand();

                dbCmd.CommandType = CommandType.Text;

                dbCmd = m_F8db.GetSqlStringCommand(strSQL.ToString());
                // A CommandTimeout of 0 removes the ADO.NET time limit, so long migration batches
                // are not cut off. The helpers below set it the same way.
                dbCmd.CommandTimeout = 0;

                // The batch runs on its own connection without an explicit transaction, so
                // statements that completed before an error stay in place.
                m_F8db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers cannot tell from this method whether
                // the procedure was created.
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
            return;
        }


        /// <summary>
        /// Copies one header row per source header into tCore_Header_&lt;iYearId&gt;, reading from
        /// the source company database in a single INSERT ... SELECT.
        /// </summary>
        private void MigrateTransactionHeader(int iYearId, string strF7CompanyCode)
        {
            try
            {

                // The source database name is "Focus5" followed by the company code, wrapped in
                // brackets with any ']' doubled so it stays a single quoted identifier. For
                // example, code ABC gives [Focus5ABC], and A]B gives [Focus5A]]B].
                string strF7CompanyId = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";
                // Dates pass through the source database's ConvertFocusDate and then DateToInt.
                // The login is matched to a user through elnk and mSec_Users, falling back to user
                // 1. bUpdateStocks is the maximum of (flags & 0x200) / 512 over the data rows,
                // which is 1 if any row has that bit set. For example, flags 0x201 gives 0x200 /
                // 512 = 1. The voucher class keeps the high byte of VoucherType, so 0x0203 gives
                // 0x0200.
                string strSQL = string.Format(@"INSERT INTO tCore_Header_{0}(iHeaderId, iDate, iVoucherType, sVoucherNo, iUserId
	                                                                ,iModifiedBy,iCreatedDate,iCreatedTime,iModifiedDate,iModifiedTime
								                                    ,bPostCashEntry,bTDSCertPrepared,bTDSPaid,bUpdateStocks
								                                    ,bSuspended,bCancelled,iPrintCount,bModifiedDiffLoc,iSyncReceivedDate
								                                    ,iEditingLocation,bVersion,iVoucherClass,bDraft)
                                    SELECT DISTINCT H.HeaderId, dbo.DateToInt( {1}.dbo.ConvertFocusDate(D.Date_))  iDate, D.VoucherType, H.VoucherNo, ISNULL(U.iUserId ,1) iUserId, 
                                           ISNULL(U.iUserId ,1) iModifiedBy, dbo.DateToInt( {1}.dbo.ConvertFocusDate(H.Date_)) iCreatedDate, 
	                                        0 iCreatedTime, dbo.DateToInt( {1}.dbo.ConvertFocusDate(H.Date_)) iModifiedDate,  
	                                        0 iModifiedTime
	                                       ,0 bPostCashEntry, 0 bTDSCertPrepared, 0 bTDSPaid,  max((D.flags&0x200)/512) bUpdateStocks
	                                       ,0 bSuspended, 0 bCancelled, 0 iPrintCount, 0 bModifiedDiffLoc, 0 iSyncReceivedDate
	                                       ,0 iEditingLocation,0 bVersion, D.VoucherType & 0xff00,0 bDraft
                                    FROM {1}..header H JOIN {1}..data D on H.HeaderId = D.HeaderOff
                                    LEFT JOIN {1}..elnk E on E.Name = H.Login
                                    LEFT JOIN mSec_Users U on U.iUserId = E.Id
                                    group by H.HeaderId, dbo.DateToInt( {1}.dbo.ConvertFocusDate(D.Date_))  , D.VoucherType, H.VoucherNo, ISNULL(U.iUserId ,1) , 
                                    ISNULL(U.iUserId ,1) , dbo.DateToInt( {1}.dbo.ConvertFocusDate(H.Date_)) , 
                                    dbo.DateToInt( {1}.dbo.ConvertFocusDate(H.Date_)) 

", iYearId, strF7CompanyId);
                DbCommand dbCmd;
                dbCmd = m_F8db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                dbCmd = m_F8db.GetSqlStringCommand(strSQL.ToString());
                // The copy runs as one statement, so on SQL Server a failure leaves no partial set
                // of headers behind.
                dbCmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionHeader", ex.ToString()));
            }
            return;
        }

        /// <summary>
        /// Copies every row of the source ibals table into tCore_ibals_&lt;iYearId&gt;. Each row's
        /// date is converted the same way as in the header copy, and Dep, Qty2 and the other
        /// columns map one to one.
        /// </summary>
        private void MigrateIbals(int iYearId, string strF7CompanyCode)
        {
            try
            {

                // Builds the same bracket-quoted source database name as MigrateTransactionHeader.
                string strF7CompanyId = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";
                // Column order matters: Code goes into iProduct, Dep into iInvTag, Val into mVal,
                // Qty2 into fAltQty and QCQty into fQCQty.
                string strSQL = string.Format(@"insert into tCore_ibals_{0}(iProduct, iDate, iInvTag, fQiss, fQrec, mVal, fAltQty, fQCQty)
                                                select Code, dbo.DateToInt( {1}.dbo.ConvertFocusDate(Date_)),
                                                Dep, Qiss, Qrec, Val, Qty2, QCQty from {1}..ibals", iYearId, strF7CompanyId);
                DbCommand dbCmd;
                dbCmd = m_F8db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                dbCmd = m_F8db.GetSqlStringCommand(strSQL.ToString());
                dbCmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateIbals", ex.ToString()));
            }
            return;
        }

        /// <summary>
        /// Runs against the source connection m_F7db, not the target, and drops every trigger
        /// listed in that database's sys.triggers.
        /// </summary>
        private void DropTriggers()
        {
            try
            {

                // One "drop Trigger <name>" statement per trigger is staged in a table variable
                // with identity ids starting at 1. @@rowCount, read right after the insert, gives
                // the count. The loop then executes ids 1 through that count one by one. With no
                // triggers the count is 0 and the loop never runs.
                string strSQL = string.Format(@"declare @Table table (id int identity (1,1),Name varchar(500))
                                                declare @iRowIndex int
                                                declare @RowCount int
                                                declare @Query varchar(1000)
                                                Set @Query=''
                                                set @iRowIndex=1
                                                set @RowCount=0                                                                                                                 
                                                insert into @Table (Name )
                                                Select 'drop Trigger '+Name from sys.triggers
                                                Set @RowCount=@@rowCount
                                                while @iRowIndex<=@RowCount
                                                begin
                                                    Select @Query=name from @Table where id=@iRowIndex
                                                    exec(@Query)
                                                    Set @iRowIndex=@iRowIndex+1
                                                end ");
                DbCommand dbCmd;
                // The factory command is replaced two lines below. The command that actually runs
                // comes from m_F7db.GetSqlStringCommand.
                dbCmd = m_F7db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                dbCmd = m_F7db.GetSqlStringCommand(strSQL.ToString());
                dbCmd.CommandTimeout = 0;
                m_F7db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "DropTriggers", ex.ToString()));
            }
        }

        /// <summary>
        /// Reads the target company's iAccountingDate and stores it in m_iF7AccountingDate in the
        /// source's date format. The reference-date and date-fix helpers use that field as their
        /// fallback date.
        /// </summary>
        private void GeF7AccountingDate()
        {
            try
            {
                DbCommand dbCmd;
                dbCmd = m_F8db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                // The integer date becomes a date, its text form yyyy-mm-dd loses its dashes to
                // become yyyymmdd, and fCore_DateToFocusDate converts that string.
                string strSQL = string.Format("Select   [dbo].[fCore_DateToFocusDate](replace(cast(dbo.IntToDate(iAccountingDate) as date), '-','')) iAccountingDate from tCore_Company_Details");
                dbCmd = m_F8db.GetSqlStringCommand(strSQL.ToString());
                dbCmd.CommandTimeout = 0;
                object iVal = m_F8db.ExecuteScalar(dbCmd);
                // A null or missing value stores 0. If the query throws, the field keeps whatever
                // value it had before.
                m_iF7AccountingDate = (iVal == DBNull.Value || iVal == null) ? 0 : Convert.ToInt32(iVal);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "GeF7AccountingDate", ex.ToString()));

            }
        }
        /// <summary>
        /// Returns the target company's iAccountingDate unconverted. It returns 0 when the value is
        /// null, there is no row, or the query fails.
        /// </summary>
        private int GeF8AccountingDate()
        {
            try
            {
                DbCommand dbCmd;
                dbCmd = m_F8db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                string strSQL = string.Format("Select iAccountingDate from tCore_Company_Details");
                dbCmd = m_F8db.GetSqlStringCommand(strSQL.ToString());
                dbCmd.CommandTimeout = 0;
                object iVal = m_F8db.ExecuteScalar(dbCmd);
                // ExecuteScalar returns null when there is no row and DBNull when the column is
                // null; both give 0.
                return iVal == DBNull.Value || iVal == null ? 0 : Convert.ToInt32(iVal);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "GeF7AccountingDate", ex.ToString()));
                return 0;
            }
        }

        /// <summary>
        /// Rewrites DueDate on every source Refrn row that joins to a Data row through RefId =
        /// BillWiseOff. It picks the best of three candidate dates and normalizes the result
        /// against m_iF7AccountingDate.
        /// </summary>
        private void CorrectReferenceDate(string strF7CompanyCode)
        {
            try
            {
                // Builds the same bracket-quoted source database name as the other helpers.
                string strF7CompanyId = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";
                // A value of 0 or less is replaced by the accounting date {1}, and a candidate is
                // used only if it has exactly five digits. The order is the Refrn DueDate, then
                // the Data DueDate, then the Data Date_. For example, Refrn DueDate 123 with Data
                // DueDate 44000 picks 44000. The choice is converted, passed through
                // fCore_CorrectFocusDate with {1}, and converted back to the source format.
                string strSQL = string.Format(@"Update {0}..Refrn set DueDate =  
                                                    [dbo].[fCore_DateToFocusDate](dbo.[fCore_CorrectFocusDate]({0}.dbo.ConvertFocusDate(
	                                                case when len(case when  a.duedate >0 then a.duedate else {1} end)<>5  then 
	                                                case when len(case when  b.DueDate >0 then b.DueDate else {1} end )<>5  then 
	                                                case when  b.Date_ >0 then b.Date_ else {1} end	 
		                                                else 
			                                                case when  b.DueDate >0 then b.DueDate else {1} end  end  
			                                                else case when  a.DueDate >0 then a.DueDate else {1} end   end),{1}))
                                                    from {0}..Refrn a 
                                                    join {0}..data b on a.RefId=(b.BillWiseOff) ", strF7CompanyId, m_iF7AccountingDate);

                DbCommand dbCmd;
                dbCmd = m_F8db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                dbCmd = m_F8db.GetSqlStringCommand(strSQL.ToString());
                dbCmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CorrectReferenceDate", ex.ToString()));
            }
            return;
        }
        /// <summary>
        /// Replaces negative Date_ and DueDate values in the source ibals, header, data and refrn
        /// tables with m_iF7AccountingDate. This changes the dates that the header and ibals copies
        /// read.
        /// </summary>
        private void CorrectNegetiveDates(string strF7CompanyCode)
        {
            try
            {
                string strF7CompanyId = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";

                // The six UPDATE statements run as one batch. If m_iF7AccountingDate was never
                // loaded, it is 0, and negative dates become 0.
                string strSQL = string.Format(@"Update {0}..ibals set Date_ =  {1} where Date_<0 
                                                  Update {0}..header set Date_ =  {1} where Date_<0 
                                                  Update {0}..data set Date_ =  {1} where Date_<0 
                                                  Update {0}..Data set DueDate =  {1} where DueDate<0
                                                  Update {0}..refrn set Date_ =  {1} where Date_<0 
                                                  Update {0}..refrn set DueDate =  {1} where DueDate<0
                                                   
                                                  ", strF7CompanyId, m_iF7AccountingDate);

                DbCommand dbCmd;
                dbCmd = m_F8db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                dbCmd = m_F8db.GetSqlStringCommand(strSQL.ToString());
                dbCmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CorrectNegetiveDates", ex.ToString()));
            }
            return;
        }
        /// <summary>
        /// Works like CorrectNegetiveDates but targets values above the fixed bound written in the
        /// query, replacing them with m_iF7AccountingDate in the same source tables and columns.
        /// </summary>
        private void CorrectInvalidDates(string strF7CompanyCode)
        {
            try
            {
                string strF7CompanyId = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";

                // The bound is compared with a strict greater-than, so a value exactly equal to it
                // is kept.
                string strSQL = string.Format(@"Update {0}..ibals set Date_ =  {1} where Date_>54046 
                                                  Update {0}..header set Date_ =  {1} where Date_>54046 
                                                  Update {0}..data set Date_ =  {1} where Date_>54046 
                                                  Update {0}..Data set DueDate =  {1} where DueDate>54046
                                                  Update {0}..refrn set Date_ =  {1} where Date_>54046 
                                                  Update {0}..refrn set DueDate =  {1} where DueDate>54046
                                                   
                                                  ", strF7CompanyId, m_iF7AccountingDate);

                DbCommand dbCmd;
                dbCmd = m_F8db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                dbCmd = m_F8db.GetSqlStringCommand(strSQL.ToString());
                dbCmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CorrectNegetiveDates", ex.ToString()));
            }
            return;
        }


        #endregion
    }
}
