/*
 * Records and reads per-process progress for a production order, with every table name built from
 * a company-specific suffix from FConvert.GetSuffix(iCompanyId). Each method gets a Database for
 * the company from DatabaseWrapper, builds SQL text with string.Format, runs it through the
 * Enterprise Library Database object, and closes the command's connection in its finally block.
 * The read methods return routing nodes, schedule and tracker state, and assigned employees for a
 * process node; CheckPreviouseProcessStatus decides whether a node may be worked on from the state
 * of the nodes feeding it. SaveProcessTimeTracker writes header, employee and body rows, and moves
 * allocation rows between the live and temp allocation tables when a hold is placed or reverted.
 * Exceptions are caught and turned into return values (a partial list, null or -200) rather than
 * rethrown.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Common;
using System.Linq;
using Focus.DatabaseFactory;
using Focus.Common.BL;
using DravaTra.DataStructs;
using Focus.Security.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;

namespace DravaTra.BL
{
    /// <summary>
    /// Business class for all Process Tracking related functions.
    /// </summary>

    public class ProcesTracker
    {

        #region GetProcessTrackerNodes

        /// <summary>
        /// Get routing nodes and links for process tracker form.
        /// </summary>
        /// <param name="iProductionOrderId">Production order id against which the nodes are to be fetched.</param>
        /// <param name="arrImg">Product image to displayed in the backgorund.</param>
        /// <returns>nodes and from node to links.</returns>

        public List<IdNamePair> GetProcessTrackerNodes(int iProductionOrderId, ref byte[] arrImg, int iCompanyId)
        {
            Database database;
            DbCommand dbCommand = null;

            string sQry = string.Empty;
            List<IdNamePair> objNodeLinkList = new List<IdNamePair>();
            // The company id picks both the database and, through the suffix, the company's own
            // set of tMrp/tMRP tables.
            database = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // One batch returns two result sets: first the routing nodes of the order's
                // routing with their process names, ordered by node sequence; then the image of
                // the order's main product (the body line with bMainProduct=1). Placeholder {0} is
                // the table suffix and {1} the production order id.
                sQry = string.Format(@"select iBodyID,mMrp_Process.sName sProcessName,iNodeSeq from mMRP_RoutingNodes r 
                                        inner join mMrp_Process  on mMrp_Process.iMasterId=r.iProcessId
                                        Inner Join tMrp_ProdOrder{0}  m on r.iHeaderId=m.iRoutingId Where iProdOrderId={1} Order by iNodeSeq

                                        select pImage from tMrp_ProdOrder{0} ProdOrder 
                                        inner join tMrp_ProdOrderBody{0} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId and bMainProduct=1
                                        inner join muCore_Product on muCore_Product.iMasterId=ProdBody.iItem
                                        where ProdOrder.iProdOrderId={1} --and pImageName!=null and  pImageName<>'' --and pImageName!=null and  pImageName<>''", FConvert.GetSuffix(iCompanyId), iProductionOrderId);

                dbCommand = database.GetSqlStringCommand(sQry);

                // The reader keeps the connection busy until it is closed, so it is read to the
                // end and closed before returning.
                IDataReader drReader = database.ExecuteReader(dbCommand);

                // Each node row becomes one pair: ID is the routing node's iBodyID, Name the
                // process name and Tag the node sequence as text. For example, a row (12, P, 3)
                // gives ID 12, Name P, Tag "3".
                while (drReader.Read())
                {
                    objNodeLinkList.Add(new IdNamePair
                    {
                        ID = Convert.ToInt32(drReader[0]),
                        Name = Convert.ToString(drReader[1]),
                        Tag = Convert.ToString(drReader[2])
                    });
                }
                // NextResult moves to the image result set. Only its first row is used, and when
                // the order has no main product row arrImg keeps whatever the caller passed in.
                if (drReader.NextResult())
                {
                    // get product image
                    if (drReader.Read()) arrImg = (byte[])drReader[0];
                }
                // The reader is closed before the return, and the finally block then closes the
                // connection if it is still open.
                drReader.Close();
                return objNodeLinkList;
            }
            catch (Exception err)
            {
                // On any exception the caller gets the list as filled up to that point, which may
                // be empty, and arrImg may be left unchanged.
                return objNodeLinkList;
            }
            finally
            {
                // Runs on both the normal and the error path, so the connection taken for the
                // command is released either way.
                if (dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
        }

        #endregion GetProcessTrackerNodes

        #region SaveProcessTimeTracker

        /// <summary>
        /// Applies one tracker action to a production order. The action is chosen in this order:
        /// bCancel reverts a hold and returns at once; otherwise bHold false records a start or
        /// end, and bHold true places a hold. The last two then set the order's bHold. A hold also
        /// moves the allocation rows of the held node and every downstream node into the temp
        /// allocation table. The method returns "Saved  Successfully" only when the order update
        /// touched a row, and null otherwise or on any exception.
        /// </summary>
        public string SaveProcessTimeTracker(ProcessTrackerData objProcessTracker, int iUserId, int iCompanyId)
        {
            Database database;
            DbCommand dbCommand = null;
            string strOutput = "";
            string sQry = string.Empty;
            // The suffix is computed once and fills every table-name placeholder in the batches
            // below.
            string suffix = FConvert.GetSuffix(iCompanyId);
            database = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // Cancel branch: undoes an earlier hold by putting the parked allocations back and
                // clearing the hold flags.
                if (objProcessTracker.bCancel)
                {
                    // The inner string.Format fills every placeholder, and the outer call gets the
                    // finished text with no arguments. The batch order matters: the temp rows for
                    // the order's schedule are copied back into tMrp_AllocDetails before they are
                    // deleted from the temp table, so they are never lost between the two steps.
                    // In between, bHold is cleared on the order and on every tracker header row of
                    // the order.
                    sQry = string.Format(string.Format(@"insert into tMrp_AllocDetails{0} 
                    select * from  tMrp_AllocDetailsTemp{1} where iScheduleId in (select iScheduleID from tMrp_ProdOrder{2} where iProdOrderId ={3})
                    update tMrp_ProdOrder{4} set bHold=0  where iProdOrderId={5}
                    update tMRP_ProcessTrackerHeader{6} set bHold=0 where iProductionOrderId={7}
                    delete from  tMrp_AllocDetailsTemp{8} where iScheduleId in (select iScheduleId from tMrp_ProdOrder{9} where iProdOrderId ={10})
                                                ", suffix, suffix, suffix, objProcessTracker.iProductionOrderId,
                                                        suffix, objProcessTracker.iProductionOrderId, suffix, objProcessTracker.iProductionOrderId,
                                                        suffix, suffix, objProcessTracker.iProductionOrderId));
                    dbCommand = database.GetSqlStringCommand(sQry);

                    // The batch ends without a SELECT, so the scalar is null and Convert.ToInt32
                    // turns it into 0; nothing below depends on i.
                    int i = Convert.ToInt32(database.ExecuteScalar(dbCommand));
                 



                    // Finds the process of the most recent body row (highest iDetailId) for the
                    // order. If the order has no body rows, the select yields NULL,
                    // Convert.ToInt32 of DBNull throws, and the catch returns null after the
                    // allocation restore above has already run.
                    sQry = string.Format(string.Format(@"declare @iLastProcess int 
                    select top 1 @iLastProcess=iProcessId from tMRP_ProcessTrackerBody{0} where iProductionOrderId={1}
                    order by iDetailId desc
                    select @iLastProcess", suffix, objProcessTracker.iProductionOrderId));
                    dbCommand = database.GetSqlStringCommand(sQry);
                    // This overwrites the caller's iProcessId, so the employee rows below are
                    // filed under the last process that was recorded, not the one passed in.
                    objProcessTracker.iProcessId = Convert.ToInt32(database.ExecuteScalar(dbCommand));
                    // lstEmployee must be non-null. Entries read back by
                    // GetProcessTrackerscheduleDate carry their stored id, so only entries with id
                    // 0 are inserted, and saving the same list again does not duplicate stored
                    // rows.
                    for (int j = 0; j < objProcessTracker.lstEmployee.Count; j++)
                    {
                        if (objProcessTracker.lstEmployee[j].id == 0)
                        {
                            // Only the insert runs, because the lines starting with -- are SQL
                            // comments; placeholders {0} to {3} fall inside them. Operation type 4
                            // is fixed here, and GetProcessTrackerscheduleDate shows any type
                            // other than 1, 2 or 3 as 'Un Hold'.
                            sQry = string.Format(string.Format(@"--if not exists(select * from tMRP_ProcessTrackerEmployee{0} where iProductionOrderId={1} and iProcessId={2} and iEmployee={3})
                                                    --Begin
                                                     insert into tMRP_ProcessTrackerEmployee{4} (iProductionOrderId,iProcessId,iOperationType,iEmployee) values ({5},{6},4,{7}) 
                                                    --End",
                                                        suffix, objProcessTracker.iProductionOrderId,
                                                        objProcessTracker.iProcessId, objProcessTracker.lstEmployee[j].iEmployeeId,
                                                        suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId,
                                                        objProcessTracker.lstEmployee[j].iEmployeeId));
                            dbCommand = database.GetSqlStringCommand(sQry);

                            i = database.ExecuteNonQuery(dbCommand);
                        }
                    }
                    // Adds a body row for the same last process with operation type 4.
                    // iRecordedDate and iDate1 both get lCurrentDateTime and iDate2 gets 0. The
                    // remarks text goes in as the @sRemarks parameter rather than through the
                    // format string.
                    sQry = string.Format(string.Format(@"
                    declare @iLastProcess int 
                    select top 1 @iLastProcess=iProcessId from tMRP_ProcessTrackerBody{0} where iProductionOrderId={1}
                    order by iDetailId desc
                    insert into tMRP_ProcessTrackerBody{2} (iProductionOrderId,iProcessId,iOperationType,iRecordedDate,iDate1,iDate2,sRemarks)
                    values ({3},@iLastProcess,4,{4},{5},0,@sRemarks)"
                                , suffix, objProcessTracker.iProductionOrderId, suffix, objProcessTracker.iProductionOrderId
                                , objProcessTracker.lCurrentDateTime, objProcessTracker.lCurrentDateTime, objProcessTracker.sRemarks));
                    dbCommand = database.GetSqlStringCommand(sQry);
                    // A null sRemarks is sent as an empty string so the parameter never carries a
                    // null.
                    database.AddInParameter(dbCommand, "@sRemarks", DbType.String, objProcessTracker.sRemarks ?? string.Empty);

                    i = database.ExecuteNonQuery(dbCommand);
                    // The early return skips the order update and the success check below; the
                    // order's bHold was already cleared by the batch at the top of this branch.
                    strOutput = "Production Order Hold is Reverted Successfully";
                    return strOutput;
                    
                }


 
 


 
                else if (!objProcessTracker.bHold)
                {
                    // This is an upsert of the header row for (order, process), keyed on the row
                    // count. With 0 rows it inserts. With 1 row it updates. With more than one row
                    // the batch does nothing. On insert, iActualStartDate is set only when the
                    // status is 1 and iActualEndDate only when it is 2; the quantities are set
                    // only for remarks type 1 or 2, otherwise they are null. On update, the start
                    // date changes only for status 1, while the end date is set for status 2 and
                    // set to null for any other status. Remarks go to sStartRemarks for type 1,
                    // sEndRemarks for type 2 and sUnHoldRemarks for type 4. The planned dates are
                    // overwritten on every update.
                    sQry = string.Format(string.Format(@"declare @iCount Int
                                        declare @iRemarksType int={0}
                                        declare @iProcessStatus tinyint={1}
                                        select @iCount=count(iProductionOrderId) from tMRP_ProcessTrackerHeader{2} where iProductionOrderId={3} and iProcessId = {4}
                                        if(@iCount =0)
                                        Begin
                                        insert into tMRP_ProcessTrackerHeader{5}(iProductionOrderId,iProcessId,iPlannedStartDate,iPlannedEndDate,sStartRemarks,iActualStartDate,iActualEndDate,iCreatedDate,iModifiedDate,iCreatedBy,iModifiedBY,iProcessStatus,iNodesequence,bHold,dInputQty,dOutputQty) 
                                        values({6},{7},{8},{9},@sRemarks,  case when @iProcessStatus=1 then {11}  else null end ,case when @iProcessStatus=2 then {12}  else null end,{13},{14},{15},{16},{17},{18},{19},case when @iRemarksType in(1,2) then {20}  else null end,case when @iRemarksType in (1,2) then {21}  else null end) 
                                        End
                                        else if(@icount=1)
                                        Begin
                                        UPDATE tMRP_ProcessTrackerHeader{22} set iActualStartDate= case when @iProcessStatus=1 then {23}  else iActualStartDate end ,iActualEndDate=case when @iProcessStatus=2 then {24}  else null end,sStartRemarks=case when @iRemarksType=1 then @sRemarks else sStartRemarks end ,iModifiedDate={26},iModifiedBY={27},iProcessStatus={28},bHold={29},
                                        dInputQty=case when @iRemarksType in(1,2) then {30}  else dInputQty end,
                                        dOutputQty=case when @iRemarksType in(1,2) then {31} else dOutputQty end,
                                        sEndRemarks=case when @iRemarksType=2 then @sRemarks else sEndRemarks end ,
                                        sUnHoldRemarks=case when @iRemarksType=4 then @sRemarks else sUnHoldRemarks end,
                                        iPlannedStartDate={34},iPlannedEndDate={35}
                                        WHERE iProductionOrderId ={36} and iProcessId={37}
                                        End; ",
                                        objProcessTracker.iRemarksType, objProcessTracker.iProcessStatus, suffix,
                                        objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId, suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId, objProcessTracker.lScheduledStartDatetime, objProcessTracker.lScheduledEndDateTime, objProcessTracker.sRemarks, objProcessTracker.lActualStartDate, objProcessTracker.lActualEndDate,
                                        objProcessTracker.iCreatedDate, objProcessTracker.iModifiedDate, iUserId, iUserId, objProcessTracker.iProcessStatus, objProcessTracker.iNodeSeq,
                                        objProcessTracker.bHold == true ? 1 : 0, objProcessTracker.dInputQty, objProcessTracker.dOutputQty,
                                        suffix, objProcessTracker.lActualStartDate,
                                        objProcessTracker.lActualEndDate,
                                        objProcessTracker.sRemarks, objProcessTracker.iModifiedDate,
                                        iUserId, objProcessTracker.iProcessStatus, objProcessTracker.bHold == true ? 1 : 0, objProcessTracker.dInputQty, objProcessTracker.dOutputQty, objProcessTracker.sRemarks, objProcessTracker.sRemarks,
                                        objProcessTracker.lScheduledStartDatetime, objProcessTracker.lScheduledEndDateTime, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId));
                    // Example: with status 2 and remarks type 2 on an existing row, the update
                    // sets iActualEndDate, writes sEndRemarks, overwrites both quantities and
                    // keeps iActualStartDate.
                    dbCommand = database.GetSqlStringCommand(sQry);
                    database.AddInParameter(dbCommand, "@sRemarks", DbType.String, objProcessTracker.sRemarks ?? string.Empty);

                    // The affected-row count is not checked; success of the whole save is judged
                    // later only from the production order update.
                    int i = database.ExecuteNonQuery(dbCommand);



                    // New employees (id 0) are stored with the process status as their operation
                    // type, so status 1 reads back as 'Start' and 2 as 'End' in
                    // GetProcessTrackerscheduleDate.
                    for (int j = 0; j < objProcessTracker.lstEmployee.Count; j++)
                    {
                        if (objProcessTracker.lstEmployee[j].id == 0)
                        {
                            // As in the cancel branch, the existence check is commented out in the
                            // SQL, so placeholders {0} to {3} fill only comment text and the
                            // insert runs for each new entry.
                            sQry = string.Format(string.Format(@"--if not exists(select * from tMRP_ProcessTrackerEmployee{0} where iProductionOrderId={1} and iProcessId={2} and iEmployee={3})
                                        --Begin
                                         insert into tMRP_ProcessTrackerEmployee{4} (iProductionOrderId,iProcessId,iOperationType,iEmployee) values ({5},{6},{7},{8}) 
                                        --End",
                                                suffix, objProcessTracker.iProductionOrderId,
                                                objProcessTracker.iProcessId, objProcessTracker.lstEmployee[j].iEmployeeId,
                                                suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId,
                                                objProcessTracker.iProcessStatus, objProcessTracker.lstEmployee[j].iEmployeeId));
                            dbCommand = database.GetSqlStringCommand(sQry);

                            i = database.ExecuteNonQuery(dbCommand);
                        }
                    }
                    // Adds a body row with operation type 3 (passed as {6}). It first reads the
                    // iRecordedDate of the latest body row for this order and process, or 0 when
                    // there is none. For status 1, iDate1 is the current time and iDate2 is 0. For
                    // any other status, iDate1 is that earlier recorded date and iDate2 is the
                    // current time. Example: a start at T1 stores (iDate1=T1, iDate2=0); a later
                    // end at T2 finds T1 as the last recorded date and stores (T1, T2).
                    sQry = string.Format(string.Format(@"
                                        declare @id int,@iRecordedDate bigint=0
                                        select top 1 @id=iDetailId,@iRecordedDate=iRecordedDate from tMRP_ProcessTrackerBody{0} where iProductionOrderId={1} and iProcessId={2} order by iDetailId desc
                                        
                                        insert into tMRP_ProcessTrackerBody{3} (iProductionOrderId,iProcessId,iOperationType,iRecordedDate,iDate1,iDate2,sRemarks)
                                        values ({4},{5},{6},{7}, Case when {8}=1 then {9} else @iRecordedDate end,case when {10}=1 then 0 else {11} end,@sRemarks)"
                            , suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId, suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId, 3, objProcessTracker.lCurrentDateTime, objProcessTracker.iProcessStatus,
                            objProcessTracker.lCurrentDateTime, objProcessTracker.iProcessStatus, objProcessTracker.lCurrentDateTime, objProcessTracker.sRemarks));
                    dbCommand = database.GetSqlStringCommand(sQry);
                    database.AddInParameter(dbCommand, "@sRemarks", DbType.String, objProcessTracker.sRemarks ?? string.Empty);
                    i = database.ExecuteNonQuery(dbCommand);
                }
                else if (objProcessTracker.bHold)
                {
                    // Hold branch header upsert on the same count rule: with no row it inserts the
                    // header with its planned dates, status, node sequence and bHold=1. With
                    // exactly one row it changes only bHold and the modified date and user, so
                    // actual dates, quantities and remarks stay as they were.
                    sQry = string.Format(string.Format(@"declare @iCount Int
                                    declare @iRemarksType int={0}
                                    select @iCount=count(iProductionOrderId) from tMRP_ProcessTrackerHeader{1} where iProductionOrderId={2} and iProcessId = {3}
                                    if(@iCount =0)
                                    Begin
                                    insert into tMRP_ProcessTrackerHeader{4}(iProductionOrderId,iProcessId,iNodesequence,iPlannedStartDate,iPlannedEndDate,bHold,iProcessStatus,
                                    iCreatedDate,iModifiedDate,iCreatedBy,iModifiedBY) 
                                    values({5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15}) 
                                    End
                                    else if(@icount=1)
                                    Begin
                                    UPDATE tMRP_ProcessTrackerHeader{16} set bHold={17},iModifiedDate={18},iModifiedBY={19}
                                    WHERE iProductionOrderId ={20} and iProcessId={21}
                                    End; ",
                                        objProcessTracker.iRemarksType, suffix,
                                        objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId, suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId, objProcessTracker.iNodeSeq, objProcessTracker.lScheduledStartDatetime, objProcessTracker.lScheduledEndDateTime, objProcessTracker.bHold == true ? 1 : 0, objProcessTracker.iProcessStatus, objProcessTracker.iCreatedDate, objProcessTracker.iModifiedDate,
                                        iUserId, iUserId, suffix, objProcessTracker.bHold == true ? 1 : 0, objProcessTracker.iModifiedDate,
                                        iUserId,
                                        objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId));
                    dbCommand = database.GetSqlStringCommand(sQry);

                    int i = database.ExecuteNonQuery(dbCommand);
                    // New employees in a hold are stored with operation type 3, which
                    // GetProcessTrackerscheduleDate shows as 'Hold'.
                    for (int j = 0; j < objProcessTracker.lstEmployee.Count; j++)
                    {
                        if (objProcessTracker.lstEmployee[j].id == 0)
                        {
                            // Only the insert runs; the arguments for placeholders {0} to {3} land
                            // in SQL comment text.
                            sQry = string.Format(string.Format(@"--if not exists(select * from tMRP_ProcessTrackerEmployee{0} where iProductionOrderId={1} and iProcessId={2} and iEmployee={3})
                                                        --Begin
                                                        insert into tMRP_ProcessTrackerEmployee{4} (iProductionOrderId,iProcessId,iOperationType,iEmployee) values ({5},{6},3,{7}) 
                                                        --End",
                                                    suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProductionOrderId,
                                                    objProcessTracker.lstEmployee[j].iEmployeeId,
                                                    suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId,
                                                    objProcessTracker.lstEmployee[j].iEmployeeId));
                            dbCommand = database.GetSqlStringCommand(sQry);

                            i = database.ExecuteNonQuery(dbCommand);
                        }
                    }
                    // Adds a hold body row with operation type 3. iDate1 is the recorded date of
                    // the latest body row for this order and process (0 if none), and
                    // iRecordedDate and iDate2 are the current time.
                    sQry = string.Format(string.Format(@"
                                     declare @id int,@iRecordedDate bigint=0
                                     select top 1 @id=iHeaderId,@iRecordedDate=iRecordedDate from tMRP_ProcessTrackerBody{0} where iProductionOrderId={1} and iProcessId={2} order by iDetailId desc
 
                                    insert into tMRP_ProcessTrackerBody{3} (iProductionOrderId,iProcessId,iOperationType,iRecordedDate,iDate1,iDate2,sRemarks)
                                    values ({4},{5},3,{6},@iRecordedDate,{7},@sRemarks)"
                        , suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId,
                        suffix, objProcessTracker.iProductionOrderId, objProcessTracker.iProcessId,
                        objProcessTracker.lCurrentDateTime,
                        objProcessTracker.lCurrentDateTime, objProcessTracker.sRemarks));

                    dbCommand = database.GetSqlStringCommand(sQry);
                    database.AddInParameter(dbCommand, "@sRemarks", DbType.String, objProcessTracker.sRemarks ?? string.Empty);
                    i = database.ExecuteNonQuery(dbCommand);
                }

                // Sets the order's bHold to 1 in the hold branch and to 0 in the other branch. The
                // inner Format fills the text, and the extra arguments of the outer Format are
                // ignored because no placeholders are left.
                sQry = string.Format(string.Format("UPDATE tMrp_ProdOrder{0} set bHold={1} where iProdOrderId={2}",
                    suffix, objProcessTracker.bHold == true ? 1 : 0, objProcessTracker.iProductionOrderId),
                    objProcessTracker.bHold == true ? 1 : 0, objProcessTracker.iProductionOrderId);
                dbCommand = database.GetSqlStringCommand(sQry);
                // o is the number of order rows updated; it is 0 when no production order has this
                // id, and the result below depends only on it.
                int o = database.ExecuteNonQuery(dbCommand);
                // Only a hold parks allocations. Allocations for the held node and for every node
                // reachable after it are moved out of tMrp_AllocDetails.
                if (objProcessTracker.bHold)
                {

                    // The batch builds #RoutingPath with the edges of the order's routing as (from
                    // body id, to body id, from seq, to seq). It adds an edge from 0 into each
                    // start node (a node that is never an edge target), and, when the routing has
                    // no edges, an edge from 0 to every node. It then walks forward from the held
                    // node's body id ({0}, the process id): its direct successor sequences seed
                    // #SequenceTable, and each row in id order adds the successors of its
                    // sequence. The walk stops once the counter catches up with the row count.
                    // Example: edges 1→2, 2→3, 2→4, hold at node 2: the seed is {3,4}, nothing
                    // follows 3 or 4, and the batch returns 3 and 4. A node with no successors
                    // gives an empty result.
                    sQry = string.Format(string.Format(@"Declare @iBodyId int = {0}, @iProductionOrder int = {1} 
                                                --Drop Table #RoutingPath
                                                CREATE TABLE #RoutingPath (FromNodeId INT, ToNodeId INT,FromSeq INT, ToSeq INT)                
                                                DECLARE @RowCount INT                
                                                DECLARE @Loop INT               
                                                DECLARE @iNodeCount INT           
                                                SET @Loop = 0                
                                                SET @RowCount = 0   
                                                --insert data from routing path to temp table          
                                                INSERT INTO #RoutingPath SELECT FromNode.iBodyId FromNodeId,ToNode .iBodyId ToNodeId,iFrom FromSeq ,iTo ToSeq FROM mMRP_RoutingPath  RoutingPath               
                                                INNER JOIN mMRP_RoutingHeader RoutingHeader ON RoutingHeader.iRoutingId=RoutingPath.iHeaderId                
                                                INNER JOIN mMRP_RoutingNodes FromNode ON RoutingHeader.iRoutingId=FromNode.iHeaderId AND FromNode.iNodeSeq=RoutingPath.iFrom                
                                                INNER JOIN mMRP_RoutingNodes ToNode ON RoutingHeader.iRoutingId=ToNode.iHeaderId AND ToNode.iNodeSeq=RoutingPath.iTo                
                                                INNER JOIN tMrp_ProdOrder{2} ON RoutingHeader.iRoutingId=tMrp_ProdOrder{3}.iRoutingId                
                                                WHERE tMrp_ProdOrder{4}.iProdOrderId=@iProductionOrder                

                                                --insert first node whose From node not found in table          
                                                INSERT INTO #RoutingPath SELECT 0, FromNodeId,0 FromSeq,FromSeq ToSeq FROM #RoutingPath WHERE FromNodeId NOT IN(SELECT ToNodeId FROM #RoutingPath)          
                                                SELECT @RowCount = COUNT(*) FROM #RoutingPath                 

                                                 --Select * From #RoutingPath           
                                                --If No data found in Temp table          
                                                IF @RowCount = 0                
                                                BEGIN                
	                                                INSERT INTO #RoutingPath SELECT 0, iBodyId,0,0 FROM mMRP_RoutingNodes  RoutingNodes               
	                                                INNER JOIN tMrp_ProdOrder{5} ON RoutingNodes.iHeaderId=tMrp_ProdOrder{6}.iRoutingID                
	                                                WHERE tMrp_ProdOrder{7}.iProdOrderId=@iProductionOrder                
                                                END  

                                                --drop table #SequenceTable
                                                CREATE TABLE #SequenceTable (id INT identity(1,1), iSeq INT)  
                                                Declare @iseqCount int=-1,@idCount int=-1,@TempBodyId int=-1


                                                SELECT @iseqCount = COUNT(*) FROM #RoutingPath  where FromNodeId=@iBodyId
                                                set @TempBodyId=@iBodyId
                                                insert into #SequenceTable select ToSeq from #RoutingPath where FromNodeId= @TempBodyId

                                                --select * from #SequenceTable


                                                Declare @Counter int=1,@SequenceTempCout int=0
                                                while @iseqCount>0
                                                begin
                                                   insert into #SequenceTable 
                                                   select ToSeq from #RoutingPath where #RoutingPath.FromSeq in (select iSeq from  #SequenceTable where id=@Counter)
                                                   select @SequenceTempCout= count(*) from #SequenceTable
		   
		                                                   if @Counter=@SequenceTempCout
			                                                begin
			                                                  set @iseqCount=0
			                                                  break
			                                                end
			                                                set @Counter=@Counter+1
                                                end   
                                                select distinct(iSeq) from #SequenceTable", objProcessTracker.iProcessId, objProcessTracker.iProductionOrderId,
                                                    suffix, suffix, suffix, suffix, suffix, suffix));
                    dbCommand = database.GetSqlStringCommand(sQry);
                    // The reader returns the distinct downstream node sequences, one per row.
                    IDataReader drReader = database.ExecuteReader(dbCommand);
                    string stringSeq = string.Empty;
                    List<int> iList = new List<int>();
                    // The held node's own sequence is put first, so its allocations are parked
                    // along with those of the downstream nodes.
                    stringSeq = Convert.ToString(objProcessTracker.iNodeSeq) + ",";
                    while (drReader.Read())
                    {
                        stringSeq = stringSeq + Convert.ToString(drReader[0]) + ",";
                    }
                    // The reader is closed before the next command runs on the database.
                    drReader.Close();
                    if(stringSeq.Length>0)
                    {
                        // Drops the trailing comma. Example: node sequence 2 with downstream 3 and
                        // 4 builds "2,3,4," and becomes "2,3,4" for the IN list.
                        stringSeq = stringSeq.Remove(stringSeq.Length - 1, 1);
                        // The schedule is looked up from the production order itself, as the
                        // cancel branch does. "select *" relies on
                        // tMrp_AllocDetails and tMrp_AllocDetailsTemp having identical column
                        // order. The cancel branch relies on the same thing in the other
                        // direction.
                        sQry = string.Format(string.Format(@"insert into tMrp_AllocDetailsTemp{0} 
                                                 select * from tMrp_AllocDetails{1} where iScheduleId in (select iScheduleID from tMrp_ProdOrder{2} where iProdOrderId ={3}) and iNodeNo in({4}) ; ", suffix, suffix, suffix, objProcessTracker.iProductionOrderId, stringSeq),
                                             objProcessTracker.iProductionOrderId,
                                             stringSeq);
                        dbCommand = database.GetSqlStringCommand(sQry);
                        // i is the number of allocation rows copied into the temp table for the
                        // order's schedule and these node numbers.
                        int i = database.ExecuteNonQuery(dbCommand);
                        // The delete runs only after the copy inserted rows, so live allocations
                        // are not removed unless a temp copy of them exists.
                        if (i > 0)
                        {
                            // Removes the same rows that were just copied, using the same schedule
                            // and node-number filter as the insert, so the live and temp tables
                            // split the rows between them.
                            sQry = string.Format(string.Format(@"Delete from tMrp_AllocDetails{0}  where iScheduleId in (select iScheduleID from tMrp_ProdOrder{1} where iProdOrderId ={2}) and iNodeNo in({3}) ; ", suffix, suffix, objProcessTracker.iProductionOrderId, stringSeq),
                                               objProcessTracker.iProductionOrderId,
                                               stringSeq);
                            dbCommand = database.GetSqlStringCommand(sQry);
                            i = database.ExecuteNonQuery(dbCommand);
                        }
                    }
                }


                // A save counts as done only when the order's bHold update touched a row, whatever
                // the header, employee and body writes returned.
                if (o > 0)
                {
                    strOutput = "Saved  Successfully";
                }
                else
                {
                    strOutput = "Not Saved";
                    // The caller receives null here, not the "Not Saved" text.
                    return null;
                }
                return strOutput;
            }
            catch (Exception err)
            {
                // Any exception returns null. Statements that already ran are not rolled back by
                // this method, so a failure part way can leave some rows written.
                return null;
            }
            finally
            {
                if (dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }


 
        }
        #endregion SaveProcessTimeTracker

        #region GetProcessTrackerscheduleDate
        /// <summary>
        /// Loads one node's tracker view for a production order. BodyId serves both as the routing
        /// node's iBodyId and as iProcessId in the tracker tables, so tracker process ids are
        /// routing node body ids. One batch returns three result sets: the scheduled allocation
        /// totals, the header state and the employee history. The method returns a
        /// ProcessTrackerData built from them, or null on any exception.
        /// </summary>
        public ProcessTrackerData GetProcessTrackerscheduleDate(int ProductionId, int BodyId, int iCompanyId)
        {

            Database database;
            DbCommand dbCommand = null;

            ProcessTrackerData objProcessTracker = new ProcessTrackerData();
            List<ScheduleNodesDetails> objschedulenodeslis = new List<ScheduleNodesDetails>();
            database = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // The first set groups the order's allocation rows at the node sequence of this
                // body id, giving the earliest start, latest end and summed capacity and quantity
                // per schedule and node. The second set is the header row with nulls turned into
                // 0. The third set is the employee rows in insert order (by id), with type 1 shown
                // as 'Start', 2 as 'End', 3 as 'Hold' and anything else as 'Un Hold'. Placeholder
                // {2} is the table suffix throughout.
                string sQry = string.Format(@"select a.iScheduleId,a.iNodeNo,MIN(a.iStartDate) iStartDate,MAX(a.iEndDate) iEndDate,SUM(a.fCapValue) fCapValue,SUM(fQty) fQty
                                    from tMrp_AllocDetails{2} a
                                    join tMrp_ProdOrder{2} po with (ReadUncommitted) on a.iScheduleId = po.iScheduleID 
                                    where po.iProdOrderId = {0}  and a.iNodeNo =(Select max (iNodeSeq) From mMRP_RoutingNodes where iBodyId  ={1})
                                    group by a.iScheduleId,a.iNodeNo                                                
                                                
                                    select isnull(iProcessStatus,0) iProcessStatus ,iActualStartDate,iActualEndDate,
                                   -- case when iActualStartDate is null then null else dbo.Datetoint( CONVERT(VARCHAR(10), dbo.fCore_IntToDateTime((iActualStartDate)) ,10)) end ActualStartDate, 
                                    --case when iActualEndDate is null then null else dbo.Datetoint( CONVERT(VARCHAR(10), dbo.fCore_IntToDateTime((iActualEndDate)) ,10)) end ActualEndDate,
                                    --case when iActualStartDate is null then null else dbo.fCore_TimeToInt(CONVERT(time,dbo.fCore_IntToDateTime(iActualStartDate))) end ActualStartime,
                                    --case when iActualEndDate is null then null else  dbo.fCore_TimeToInt(CONVERT(time,dbo.fCore_IntToDateTime(iActualEndDate))) end ActualEndTime,
                                    isnull(bHold,0) bHold,isnull(dInputQty,0) dInputQty ,isnull( dOutputQty,0) dOutputQty 
                                    from tMRP_ProcessTrackerHeader{2} Header where Header.iProductionOrderId={0} and Header.iProcessId ={1}

                                    select iEmployee,sCode,TrackerEmployee.id,TrackerEmployee.iProductionOrderId,TrackerEmployee.iProcessId,TrackerEmployee.iOperationType,
                                    case when  TrackerEmployee.iOperationType=1 then 'Start' when TrackerEmployee.iOperationType=2 then 'End' 
                                    when TrackerEmployee.iOperationType=3 then 'Hold' else 'Un Hold' end sOperationType from tMRP_ProcessTrackerEmployee{2} TrackerEmployee 
                                    inner join vrPay_Employee on TrackerEmployee.iEmployee=vrPay_Employee.iMasterId
                                    where iProductionOrderId={0} and iProcessId={1} order by id
                                                ", ProductionId, BodyId, FConvert.GetSuffix(iCompanyId));

                dbCommand = database.GetSqlStringCommand(sQry);

                IDataReader drReader = database.ExecuteReader(dbCommand);

                // Only the schedule id, node number and the start and end dates are mapped;
                // fCapValue and fQty from the query are not read.
                while (drReader.Read())
                {
                    ScheduleNodesDetails objschedulenodes = new ScheduleNodesDetails();
                    objschedulenodes.iScheduleId = Convert.ToInt64(drReader["iScheduleId"]);
                    objschedulenodes.iNodeNo = Convert.ToInt32(drReader["iNodeNo"]);
                    objschedulenodes.lScheduleStratDate = Convert.ToInt64(drReader["iStartDate"]);
                    objschedulenodes.lScheduleEndDate = Convert.ToInt64(drReader["iEndDate"]);
                    objschedulenodeslis.Add(objschedulenodes);
                }


                // When the header set has no row, the object keeps the default values of a new
                // ProcessTrackerData.
                if (drReader.NextResult())
                {
                    if (drReader.Read())
                    {


                        // The isnull defaults in the query mean status, hold and quantities are
                        // never DBNull here.
                        objProcessTracker.iProcessStatus = Convert.ToInt16(drReader["iProcessStatus"]);
                        objProcessTracker.bHold = Convert.ToBoolean(drReader["bHold"]);

                        objProcessTracker.dInputQty = Convert.ToDecimal(drReader["dInputQty"]);
                        objProcessTracker.dOutputQty = Convert.ToDecimal(drReader["dOutputQty"]);

                        // The actual dates are not defaulted in the query because the save leaves
                        // them null until the matching status is reached, so they are copied only
                        // when present.
                        if (drReader["iActualStartDate"] != System.DBNull.Value)
                        {
                            objProcessTracker.lActualStartDate = Convert.ToInt64(drReader["iActualStartDate"]);
                        }
                        if (drReader["iActualEndDate"] != System.DBNull.Value)
                        {
                            objProcessTracker.lActualEndDate = Convert.ToInt64(drReader["iActualEndDate"]);
                        }
                    }
                }
                // An empty list here means the order has no allocation for this node.
                objProcessTracker.ScheduleNodeDtls = objschedulenodeslis;
                List<ProcessTimeTrackerEmployee> objEmployeeList = new List<ProcessTimeTrackerEmployee>();
                // The third result set is read whether or not the header set had a row.
                if (drReader.NextResult())
                {
                    while (drReader.Read())
                    {
                        ProcessTimeTrackerEmployee objEmployee = new ProcessTimeTrackerEmployee();

                        // The ordinals follow the column order of the third SELECT: employee,
                        // code, id, order, process, operation type, then its label.
                        objEmployee.iEmployeeId = Convert.ToInt32(drReader[0]);
                        objEmployee.sEmployeeCode = Convert.ToString(drReader[1]);
                        // The stored id is kept so that SaveProcessTimeTracker, which inserts only
                        // entries with id 0, does not store these rows a second time.
                        objEmployee.id = Convert.ToInt32(drReader[2]);
                        objEmployee.iProductionOrderId = Convert.ToInt32(drReader[3]);
                        objEmployee.iProcessId = Convert.ToInt32(drReader[4]);
                        objEmployee.iOperationType = Convert.ToInt32(drReader[5]);
                        objEmployee.sOperationType = Convert.ToString(drReader[6]);
                        objEmployeeList.Add(objEmployee);
                    }
                }
                // The list is always assigned, and it is empty when no employee rows exist.
                objProcessTracker.lstEmployee = objEmployeeList;
                return objProcessTracker;
            }
            catch (Exception err)
            {
                // Any failure, including a conversion error on a column, gives the caller null
                // instead of a partly filled object.
                return null;
            }
            finally
            {
                if (dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
        }
        #endregion GetProcessTrackerscheduleDate

        #region GetProcessTrackerEmployeedata
        /// <summary>
        /// Lists the employees allocated through the skill allocation tables to one production
        /// order (the header's iRecordId) and one process (the detail's iSubRecordId). It returns
        /// an empty list when none match and null on any exception.
        /// </summary>
        public List<ProcessTimeTrackerEmployee> GetProcessTrackerEmployeedata(int ProductionId, int ProcessId, int iCompanyId)
        {

            Database database;
            DbCommand dbCommand = null;
            database = DatabaseWrapper.GetDatabase(iCompanyId);
            List<ProcessTimeTrackerEmployee> objEmployeeList = new List<ProcessTimeTrackerEmployee>();
            try
            {
                // Employee name and code come from the join to vrPay_Employee, so allocation
                // details whose employee has no match there are left out.
                string sQry = string.Format(@"select Header.iRecordId iProductionOrderId,Details.iSubRecordId iProcessId,Details.iEmployee,
                                                vrPay_Employee.sName EmployeeName,vrPay_Employee.sCode EmployeeCode
                                                from tMRP_AllocationSkillHeader{0} Header
                                                inner join tMRP_AllocationSkillDetails{0} Details on Header.id = Details.iSkillHeaderId
                                                inner join vrPay_Employee on Details.iEmployee = vrPay_Employee.iMasterId
                                                where Header.iRecordId = {1} and Details.iSubRecordId = {2}", FConvert.GetSuffix(iCompanyId), ProductionId, ProcessId);

                dbCommand = database.GetSqlStringCommand(sQry);

                IDataReader drReader = database.ExecuteReader(dbCommand);

                // Columns are read by alias, so their order in the SELECT does not matter here.
                while (drReader.Read())
                {
                    ProcessTimeTrackerEmployee objEmployee = new ProcessTimeTrackerEmployee();
                    objEmployee.iProductionOrderId = Convert.ToInt32(drReader["iProductionOrderId"]);
                    objEmployee.iProcessId = Convert.ToInt32(drReader["iProcessId"]);
                    objEmployee.iEmployeeId = Convert.ToInt32(drReader["iEmployee"]);
                    objEmployee.sEmployeeName = Convert.ToString(drReader["EmployeeName"]);
                    objEmployee.sEmployeeCode = Convert.ToString(drReader["EmployeeCode"]);
                    objEmployeeList.Add(objEmployee);
                }
                return objEmployeeList;
            }
            catch (Exception err)
            {
                return null;
            }
            finally
            {
                if (dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
        }
        #endregion GetProcessTrackerEmployeedata

        /// <summary>
        /// Decides whether the process node iProcessId of an order may proceed. It returns
        /// iProcessId when every node feeding it has ended and is not on hold and the material
        /// issue check passes. It returns -1 when some feeding node is unfinished, -300 when the
        /// node needs issued material that has not been issued, and -200 on error.
        /// arrInPutOutputQty must have at least two elements; [0] receives an input quantity and
        /// [1] an output quantity.
        /// </summary>
        public int CheckPreviouseProcessStatus(int iProcessId, int iProductionOrderId, ref decimal[] arrInPutOutputQty, int iCompanyId)
        {
            Database database;
            DbCommand dbCommand = null;
            // -200 is the result unless a later branch sets another value, and the catch also uses
            // it.
            int iResult = -200;
            string sQry = string.Empty;
            int iPreviouseProcessId = 0, iHeaderId = 0;
            database = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // Builds the routing edges of the order as (from body id, to body id, routing
                // header id). It adds an edge from 0 into each start node, and when the routing
                // has no edges, an edge from 0 to every node. All rows are returned.
                sQry = string.Format(@"Declare @iBodyId int = {0}, @iProductionOrder int = {1}
                                        --Drop Table #RoutingPath
                                        CREATE TABLE #RoutingPath (FromNodeId INT, ToNodeId INT,iHeaderid int)                
                                        DECLARE @RowCount INT                
                                        DECLARE @Loop INT               
                                        DECLARE @iNodeCount INT           
                                        SET @Loop = 0                
                                        SET @RowCount = 0   
                                        --insert data from routing path to temp table          
                                        INSERT INTO #RoutingPath SELECT FromNode.iBodyId FromNodeId,ToNode.iBodyId ToNodeId,FromNode.iHeaderId iHeaderid FROM mMRP_RoutingPath  RoutingPath               
                                        INNER JOIN mMRP_RoutingHeader RoutingHeader ON RoutingHeader.iRoutingId=RoutingPath.iHeaderId                
                                        INNER JOIN mMRP_RoutingNodes FromNode ON RoutingHeader.iRoutingId=FromNode.iHeaderId AND FromNode.iNodeSeq=RoutingPath.iFrom                
                                        INNER JOIN mMRP_RoutingNodes ToNode ON RoutingHeader.iRoutingId=ToNode.iHeaderId AND ToNode.iNodeSeq=RoutingPath.iTo                
                                        INNER JOIN tMrp_ProdOrder{2} ProdOrder ON RoutingHeader.iRoutingId=ProdOrder.iRoutingId                
                                        WHERE ProdOrder.iProdOrderId=@iProductionOrder                

                                        --insert first node whose From node not found in table          
                                        INSERT INTO #RoutingPath SELECT 0, FromNodeId,iHeaderid FROM #RoutingPath WHERE FromNodeId NOT IN(SELECT ToNodeId FROM #RoutingPath)          
                                        SELECT @RowCount = COUNT(*) FROM #RoutingPath                 

                                        -- Select * From #RoutingPath           
                                        --If No data found in Temp table          
                                        IF @RowCount = 0                
                                        BEGIN                
	                                        INSERT INTO #RoutingPath SELECT 0, iBodyId,iHeaderId FROM mMRP_RoutingNodes RoutingNodes 
	                                        INNER JOIN tMrp_ProdOrder{2} ProdOrder ON RoutingNodes.iHeaderId=ProdOrder.iRoutingId                
	                                        WHERE ProdOrder.iProdOrderId=@iProductionOrder                
                                        END      
                                        
                                         select * from #RoutingPath   
                                     ", iProcessId, iProductionOrderId, FConvert.GetSuffix(iCompanyId));

                dbCommand = database.GetSqlStringCommand(sQry);
                IDataReader drReader = database.ExecuteReader(dbCommand);
                List<NodeFromTo> nodeFromTos = new List<NodeFromTo>();
                while (drReader.Read())
                {
                    // Columns are read by position in the order FromNodeId, ToNodeId, iHeaderid.
                    nodeFromTos.Add(new NodeFromTo { iFrom = Convert.ToInt32(drReader[0]), iTo = Convert.ToInt32(drReader[1]), iHeaderid = Convert.ToInt32(drReader[2]) });
                }
                drReader.Close();
                string sRouting = string.Empty;
                // The fallback in the batch makes this empty only when the order's routing yields
                // no node rows at all. The header id is then 0 from SingleOrDefault, and the node
                // is treated as having no predecessor.
                if (nodeFromTos.Count == 0)
                {

                    iHeaderId = nodeFromTos.Select(p => p.iHeaderid).SingleOrDefault();
                    iPreviouseProcessId = iProcessId;
                    // Sums the released quantity of the order. Because of the GROUP BY, an order
                    // with no partial releases returns no row; ExecuteScalar then gives null,
                    // which Convert.ToDecimal turns into 0.
                    sQry = string.Format(@"select ISNULL(sum(fQuantity),0) dProductionQty  from tMrp_ProdOrder{1} ProdOrder
					inner join tMRP_PartialReleasedProdOrd{1}  PartialReleasedPO on ProdOrder.iProdOrderId=PartialReleasedPO.iProdOrderId 
					where ProdOrder.iProdOrderId={0}
					group by PartialReleasedPO.iProdOrderId",
                                     iProductionOrderId, FConvert.GetSuffix(iCompanyId));
                    dbCommand = database.GetSqlStringCommand(sQry);
                    arrInPutOutputQty[0] = Convert.ToDecimal(database.ExecuteScalar(dbCommand));
                    // With no predecessor the released quantity serves as both input and output.
                    arrInPutOutputQty[1] = arrInPutOutputQty[0];
                }
                else
                {
                    // Every row comes from the order's one routing, so Distinct leaves a single
                    // header id; SingleOrDefault would throw if more than one were present.
                    iHeaderId = nodeFromTos.Select(p => p.iHeaderid).Distinct().SingleOrDefault();
                    // Keeps only the edges that lead into this node.
                    nodeFromTos = nodeFromTos.Where(p => p.iTo == iProcessId).ToList();
                    // This is true when every incoming edge comes from the 0 pseudo-node, and also
                    // when the node has no incoming edges (0 equals 0). Either way the node is
                    // treated as a first process. Example: a start node has only the edge 0→node,
                    // so it passes without checking any other node.
                    if (nodeFromTos.Where(p => p.iFrom == 0).Count() == nodeFromTos.Count)
                    {
                        iPreviouseProcessId = iProcessId;
                        sQry = string.Format(@"select ISNULL(sum(fQuantity),0) dProductionQty  from tMrp_ProdOrder{1} ProdOrder
					    inner join tMRP_PartialReleasedProdOrd{1}  PartialReleasedPO on ProdOrder.iProdOrderId=PartialReleasedPO.iProdOrderId 
					    where ProdOrder.iProdOrderId={0}
					    group by PartialReleasedPO.iProdOrderId",
                                        iProductionOrderId, FConvert.GetSuffix(iCompanyId));
                        dbCommand = database.GetSqlStringCommand(sQry);
                        arrInPutOutputQty[0] = Convert.ToDecimal(database.ExecuteScalar(dbCommand));
                        arrInPutOutputQty[1] = arrInPutOutputQty[0];
                    }
                    else
                    {
                        // These are the body ids of the nodes that feed this one, each taken once;
                        // they double as process ids in the tracker header table.
                        int[] iNodes = nodeFromTos.Select(p => p.iFrom).Distinct().ToArray();
                        sRouting = string.Join(",", iNodes);
                        // Counts the feeding nodes whose header shows status 2 and no hold.
                        sQry = string.Format(@"select count(*) from tMRP_ProcessTrackerHeader{2} where iProductionOrderId={0} and iProcessId  in ({1}) and iProcessStatus=2 and isnull(bHold,0)=0"
                            , iProductionOrderId, sRouting, FConvert.GetSuffix(iCompanyId));
                        dbCommand = database.GetSqlStringCommand(sQry);
                        int iReusult = Convert.ToInt32(database.ExecuteScalar(dbCommand));
                        // Example: feeding nodes 5 and 7, with 5 at status 2 and 7 at status 1,
                        // give a count of 1 against 2 nodes, so the result becomes -1.
                        if (iNodes.Length == iReusult)
                        {
                            iPreviouseProcessId = iProcessId;
                        }
                        else
                        {
                            iPreviouseProcessId = -1;
                        }
                    }
                }
                // Reached when the node has no predecessor or all its predecessors have ended; the
                // -1 case goes to the else below.
                if (iProcessId == iPreviouseProcessId)
                {
                    // If the node has product rows in the routing BOM for this routing header, at
                    // least one issue row for this sub-process and order is required. A node
                    // without BOM rows passes. The batch returns 1 for a pass and 0 otherwise.
                    sQry = string.Format(@"
                                DECLARE @COUNT INT =0
                                DECLARE @bChecked bit =0
                                SELECT @COUNT=COUNT(*) FROM mMRP_RoutingBOMProduct RoutingBOMProduct WHERE iBodyId IN ( SELECT iBodyId FROM mMRP_RoutingNodes WHERE iHeaderId={2}) and iBodyId={1}
                                IF(@COUNT>0)
                                begin 
                                SELECT @COUNT=COUNT(*) FROM  tMRP_Issues{3} Issues WHERE iSubProcess={1} AND iProductionOrderiD={0}
                                if(@COUNT>0)
                                set @bChecked=1
                                end
                                else
                                set @bChecked=1
										
                                SELECT @bChecked", iProductionOrderId, iProcessId, iHeaderId, FConvert.GetSuffix(iCompanyId));

                    dbCommand = database.GetSqlStringCommand(sQry);
                    int iIssueResult = Convert.ToInt32(database.ExecuteScalar(dbCommand));
                    if (iIssueResult == 1)
                    {
                        // sRouting is set only in the predecessor path, so first nodes keep the
                        // released quantities already placed in the array.
                        if (sRouting.Length > 0)
                        {
                            arrInPutOutputQty[1] = 0;
                            // The input becomes the largest dInputQty and the output the smallest
                            // dOutputQty among the finished predecessors, or 0 when none apply.
                            // Example: predecessor outputs of 80 and 95 give an output of 80.
                            sQry = string.Format(@"select isnull( max(dInputQty),0) maxInput, isnull( min(dOutputQty),0) minOutPut from tMRP_ProcessTrackerHeader{2} where iProductionOrderId={0} 
                                                       and iProcessId in ({1}) and iProcessStatus=2 and isnull(bHold,0)=0", iProductionOrderId, sRouting, FConvert.GetSuffix(iCompanyId));
                            dbCommand = database.GetSqlStringCommand(sQry);
                            drReader = database.ExecuteReader(dbCommand);
                            if (drReader.Read())
                            {
                                arrInPutOutputQty[0] = Convert.ToDecimal(drReader[0]);
                                arrInPutOutputQty[1] = Convert.ToDecimal(drReader[1]);
                            }
                            drReader.Close();
                        }
                        // Success is signalled by returning the node's own process id.
                        iResult = iProcessId;
                    }
                    else
                    {
                        iResult = -300;
                    }
                }
                else
                {
                    // Passes -1 through when a feeding node is unfinished.
                    if (iPreviouseProcessId == -1)
                        iResult = iPreviouseProcessId;
                    else
                        iResult = iResult;
                }
                return iResult;
            }
            catch (Exception err)
            {
                // Any exception, including one while reading a result, resets the result to -200.
                iResult = -200;
                return iResult;
            }
            finally
            {
                if (dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
        }
    }
}
