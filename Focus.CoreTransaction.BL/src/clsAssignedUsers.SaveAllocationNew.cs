/*
 * Saves user allocations for voucher headers and their line quantities, and saves the grid column
 * layout for each allocation screen, all in the database selected by the company id.
 * SaveAllocateUsersDetailsNew works in a fixed order inside one transaction: it writes a security
 * log entry and an upsert into tCore_AllocateUser_{year} for each header; it fills in missing line
 * quantities through GetQtyWithTransIdBinToBin; it upserts or accumulates rows in
 * tCore_AllocateUserDetails_{year}; and it purges zero-quantity detail rows before committing.
 * Both public methods reassign the class fields objDB and m_Trans, and the helper reads objDB, so
 * calls on one instance must not overlap. Both public methods return 0 on success, or -1 with the
 * exception text in strErrorMsg after a rollback.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using System.Data.Common;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        //Save the data for the body and line
        public int SaveAllocateUsersDetailsNew(int iCompanyId, List<AllocationData> objLstAssignedUsers, List<AllocationLineWise> lstLineWiseBodyDet, AllocationType AUType, bool bAllocated, ref string strErrorMsg, int CreatedBy)
        {
            // Writes header allocations and their line details as one unit. objDB is a class field
            // set here from the company id, and GetQtyWithTransIdBinToBin reads the same field
            // later in this method, so this assignment must come before any other step.
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            string strSql = "";
            Focus.Common.BL.Utilities objUtilities = new Focus.Common.BL.Utilities();
            Focus.Common.DataStructs.SecurityLog structSecurityLog = new Focus.Common.DataStructs.SecurityLog();
            // Logid is passed into every UpdateLog call and replaced by its return value, so it
            // threads through all log updates of this call.
            int Logid = 0;

            using (DbConnection conn = objDB.CreateConnection())
            {
                try
                {
                    conn.Open();
                    // The transaction is kept in the class field m_Trans, and every header and
                    // detail write below passes it, so they commit or roll back together.
                    m_Trans = conn.BeginTransaction();
                    // A single timestamp serves as both the created date ({3}) and the modified
                    // date ({4}) in the header SQL.
                    long intNowTime = new FDateTime().NowLong(m_objCalType);
                    long intCreatedDate = intNowTime;

                    // strNoLock is spliced into the SELECT parts of the detail queries. It is a
                    // single space when IsMemoryDb is true for the year id, and a ReadUncommitted
                    // table hint otherwise.
                    string strNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";

                    #region Log
                    // Picks the ScreenId recorded in the security log from the allocation type. A
                    // type not listed here leaves ScreenId at its default value.
                    if (AUType == AllocationType.iSalesOrder)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocation;
                    else if (AUType == AllocationType.iSalesInvoice)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationSI;
                    else if (AUType == AllocationType.iDelNote)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationDeliveryNote;
                    else if (AUType == AllocationType.iProdOrder)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationProdOrder;
                    else if (AUType == AllocationType.iPurOrder)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationPO;
                    else if (AUType == AllocationType.iPurIA)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationIA;
                    else if (AUType == AllocationType.iBomOT)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationBomOT;
                    else if (AUType == AllocationType.iStore)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationStore;
                    else if (AUType == AllocationType.iNpdl)
                        structSecurityLog.ScreenId = (int)FormCollection.frmNewProductDevelopment;

                    // Each header entry gets a log update, an upsert, and then a success log
                    // carrying the header id as RecordId.
                    foreach (AllocationData objItem in objLstAssignedUsers)
                    {
                        // These fields are reset on every pass because the end of the previous
                        // pass set ActionType to Successful and RecordId to a header id.
                        structSecurityLog.ActionId = LogActions.Update;
                        structSecurityLog.ActionType = AuditActionType.UpdateByUserAssigned;
                        structSecurityLog.IntVal = 0;
                        structSecurityLog.LogId = LogId;
                        structSecurityLog.ModuleId = MenuTypes.Transactions;
                        structSecurityLog.Source = iActionSource;
                        structSecurityLog.RecordId = 0;
                        Logid = objUtilities.UpdateLog(structSecurityLog, iCompanyId, Logid, m_objCalType);

                        // If the header has a row with status 0 or 2, and the requested user
                        // differs from that row's user and is above 0, every row of the header is
                        // set to status 4 and a new status-0 row is inserted for the new user.
                        // Otherwise only the 0/2 row's modifier, date, priority and group pick id
                        // are refreshed. With no 0/2 row, a status-0 row is inserted. Example:
                        // header 10 is held by user 5 and user 7 is requested, so user 5's row
                        // goes to status 4 and user 7 gets a new row. Argument {5} is never used
                        // in the text.
                        strSql = string.Format(@"
                        if(select count(*) from tCore_AllocateUser_{6} where iHeaderId={0} and iStatus in (0,2))>0
                        begin
	                        if (not({1}=(select iAllocatedUserId from tCore_AllocateUser_{6} where iHeaderId={0} and iStatus in (0,2))) and {1}>0)
							begin
	                        update tCore_AllocateUser_{6} set iModifiedBy={2}, iStatus=4, iModifiedDate={4} ,iEditingLocation=0 where iHeaderId={0} 
	                        insert into tCore_AllocateUser_{6}(iHeaderId,iAllocatedUserId,iStatus,iCreatedBy,
                                        iModifiedBy,iCreatedDate,iModifiedDate,iSyncReceivedDate,iLocationId,iEditingLocation,bEditedFrom,bLineWiseAllocation,iPriority, sGroupPickId)
                                VALUES({0},{1},0,{2},0,{3},0,0,0,0,0,{7},{8},@GroupPickId);
                            end
                            else
							begin
                                update tCore_AllocateUser_{6} set iModifiedBy={2}, iModifiedDate={4} ,iEditingLocation=0, iPriority={8},sGroupPickId=@GroupPickId where iHeaderId={0} and iStatus in (0,2)
							end
                        end
                        else
                        begin
                                insert into tCore_AllocateUser_{6}(iHeaderId,iAllocatedUserId,iStatus,iCreatedBy, 
                                        iModifiedBy,iCreatedDate,iModifiedDate,iSyncReceivedDate,iLocationId,iEditingLocation,bEditedFrom,bLineWiseAllocation,iPriority, sGroupPickId)
                                VALUES({0},{1},0,{2},0,{3},0,0,0,0,0,{7},{8},@GroupPickId);
                        end "
    , objItem.HeaderId, objItem.UserId, CreatedBy, intNowTime, intCreatedDate, 0, FConvert.GetYearId(iCompanyId), objItem.LineWiseAllocation ? 1 : 0, objItem.Priority);

                        DbCommand cmdAllocateUser = objDB.GetSqlStringCommand(strSql);
                        // A null GroupPickId is sent as an empty string, so the column receives ""
                        // rather than NULL.
                        objDB.AddInParameter(cmdAllocateUser, "@GroupPickId", DbType.String, (object)objItem.GroupPickId ?? "");
                        objDB.ExecuteNonQuery(cmdAllocateUser, m_Trans);

                        // A fresh Utilities instance writes the success entry for this header.
                        objUtilities = new Focus.Common.BL.Utilities();
                        structSecurityLog.ActionId = LogActions.Update;
                        structSecurityLog.ActionType = AuditActionType.Successful;
                        structSecurityLog.RecordId = objItem.HeaderId;
                        Logid = objUtilities.UpdateLog(structSecurityLog, iCompanyId, Logid, m_objCalType);
                    }
                    #endregion

                    // For sales invoice and store types, detail rows are matched and written with
                    // ToTransactionId and ToBinId set to 0 instead of the line's own values.
                    bool bAllocateMainBody = false;
                    if (AUType == AllocationType.iSalesInvoice || AUType == AllocationType.iStore) bAllocateMainBody = true;
                    #region Allocate User Details
                    #region Implementation

                    // First pass over the lines. A line with no quantity list and a Quantity of
                    // zero or less gets a one-entry list holding the remaining quantity read from
                    // the database and the line's AllocatedUserId. A line with a positive Quantity
                    // keeps its null or empty list and is written by the single-row branch of the
                    // second pass.
                    for (var j = 0; j < lstLineWiseBodyDet.Count; j++)
                    {
                        if (lstLineWiseBodyDet[j].lstAllocationQtyData == null || lstLineWiseBodyDet[j].lstAllocationQtyData.Count() <= 0)
                        {
                            List<AllocationQtyData> lstObjAlloc = new List<AllocationQtyData>();
                            AllocationQtyData objAllocTemp = new AllocationQtyData();
                            // This log call runs for every line without a list, including lines
                            // whose positive Quantity skips the lookup below.
                            FConvert.LogFile("SaveAutoAllocationMobile.txt", "Before GetQtyWithTransIdBinToBin  ");

                            // The negated test catches both zero and negative quantities. Example:
                            // Quantity -3 triggers the lookup, while Quantity 4 does not.
                            if (!(lstLineWiseBodyDet[j].Quantity > 0))
                            {
                                objAllocTemp.AllocatedQty = GetQtyWithTransIdBinToBin(lstLineWiseBodyDet[j].TransactionId, lstLineWiseBodyDet[j].BinId, lstLineWiseBodyDet[j].ToBinId, AUType, iCompanyId);
                                FConvert.LogFile("SaveAutoAllocationMobile.txt", "After GetQtyWithTransIdBinToBin  ");
                                objAllocTemp.AllocatedUserId = lstLineWiseBodyDet[j].AllocatedUserId;
                                lstObjAlloc.Add(objAllocTemp);
                                lstLineWiseBodyDet[j].lstAllocationQtyData = lstObjAlloc;
                            }
                        }
                    }
                    // Second pass writes the detail rows. A line with a quantity list writes one
                    // statement per entry, and a line without one writes a single statement from
                    // its own user and Quantity.
                    for (int i = 0; i <= lstLineWiseBodyDet.Count - 1; i++)
                    {
                        if (lstLineWiseBodyDet[i].lstAllocationQtyData != null && lstLineWiseBodyDet[i].lstAllocationQtyData.Count() > 0)
                        {
                            // When bAllocated is true, every detail row for this transaction, bin
                            // and to-bin is deleted whatever its status, so the entries that
                            // follow rebuild those rows instead of adding to old quantities.
                            if (bAllocated)
                            {
                                strSql = string.Format(@"
                        --Deleting All data with exsting transId BinId and ToBinId with given status before saving
                        delete tCore_AllocateUserDetails_{0} where iTransactionId={1} and iBinId = {2} and iToBinId = {3} ",
                        FConvert.GetYearId(iCompanyId), lstLineWiseBodyDet[i].TransactionId, lstLineWiseBodyDet[i].BinId, lstLineWiseBodyDet[i].ToBinId);

                                objDB.ExecuteScalar(m_Trans, CommandType.Text, strSql);
                            }
                            // One statement per entry. Two entries for the same user on the same
                            // transaction and bins end up in one row: the first inserts it and the
                            // second adds its quantity to it.
                            for (var k = 0; k < lstLineWiseBodyDet[i].lstAllocationQtyData.Count(); k++)
                            {
                                if (bAllocated)
                                {
                                    // Arguments: {0} header, {1} transaction, {2} entry user, {3}
                                    // bin, {4} unused, {5} year, {6}/{7} to-transaction and to-bin
                                    // (or 0), {8} entry quantity, {9} entry Status, used only on
                                    // insert, {10} hint. Example: an existing status-0 row with 5
                                    // and an entry of 3 becomes 8 allocated and 8 confirmed. A
                                    // status-2 row with 5/5 becomes 8 allocated and 5 confirmed.
                                    strSql = string.Format(@"
                         --If with same TranId,Bin,ToBin,Same User exists then appending Alloc and Conf Qty. And if status is suspended then appending only Allocated qty
                                if(select count(*) from tCore_AllocateUserDetails_{5} {10} where iTransactionId={1} and iBinId = {3} and iToBinId = {7} 
                                and iAllocatedUserId={2} and iStatus in (0,2))>0
                                begin              
	                                Declare @Qty decimal(18,3)
                                    set @Qty =(select dAllocatedQty from tCore_AllocateUserDetails_{5} {10}  where iTransactionId={1} and iBinId = {3} and 
                                                iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2))

                                    Declare @iStatus int
                                    set @iStatus =(select istatus from tCore_AllocateUserDetails_{5} {10}  where iTransactionId={1} and iBinId = {3} and 
                                                iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2))
                                    
                                    if(@iStatus=0)
                                    begin
	                                    update tCore_AllocateUserDetails_{5} set dAllocatedQty ={8}+@Qty,dConfirmedQty ={8}+@Qty where iTransactionId={1} and iBinId = {3} 
                                            and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2)
                                    end
                                    else
                                    begin
                                    update tCore_AllocateUserDetails_{5} set dAllocatedQty ={8}+@Qty where iTransactionId={1} and iBinId = {3} 
                                            and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2)
                                    end                                                      

                                end
                                else--If no data exists with same TransId,Bin,ToBin then inserting
                                begin
                                insert into tCore_AllocateUserDetails_{5}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                                VALUES({1},{0},{2},{9},{3},{6},{7},{8},{8});
                                end                                                
                        ",
                                    lstLineWiseBodyDet[i].HeaderId, lstLineWiseBodyDet[i].TransactionId, lstLineWiseBodyDet[i].lstAllocationQtyData[k].AllocatedUserId, lstLineWiseBodyDet[i].BinId,
                                        0, FConvert.GetYearId(iCompanyId), bAllocateMainBody ? 0 : lstLineWiseBodyDet[i].ToTransactionId, bAllocateMainBody ? 0 : lstLineWiseBodyDet[i].ToBinId, lstLineWiseBodyDet[i].lstAllocationQtyData[k].AllocatedQty, lstLineWiseBodyDet[i].lstAllocationQtyData[k].Status, strNoLock);

                                    // Runs inside m_Trans, so a failure in any entry undoes the
                                    // headers and all earlier detail writes of this call.
                                    objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSql);
                                }
                                else
                                {
                                    // Same accumulate-or-insert logic as the bAllocated branch,
                                    // with no delete before it. Inserted rows always get status 0
                                    // rather than the entry's Status, and the hint moves to {9}.
                                    strSql = string.Format(@"
                    if(select count(*) from tCore_AllocateUserDetails_{5} {9} where iTransactionId={1} and iBinId = {3} and iToBinId = {7} 
                        and iAllocatedUserId={2} and iStatus in (0,2))>0
                    begin              
	                    Declare @Qty decimal(18,3)
	                    set @Qty =(select dAllocatedQty from tCore_AllocateUserDetails_{5}  {9} where iTransactionId={1} and iBinId = {3} and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2))

                        Declare @iStatus int
                        set @iStatus =(select istatus from tCore_AllocateUserDetails_{5}  {9} where iTransactionId={1} and iBinId = {3} and 
                                    iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2))

                        if(@iStatus=0)
                        begin
                        update tCore_AllocateUserDetails_{5} set dAllocatedQty ={8}+@Qty,dConfirmedQty ={8}+@Qty where iTransactionId={1} and iBinId = {3} 
                        and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2)
                        end
                        else
                        begin
                        update tCore_AllocateUserDetails_{5} set dAllocatedQty ={8}+@Qty where iTransactionId={1} and iBinId = {3} and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2)
                        END
	                end
                    else
                    begin
                        insert into tCore_AllocateUserDetails_{5}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                        VALUES({1},{0},{2},0,{3},{6},{7},{8},{8});
                    end",
                                    lstLineWiseBodyDet[i].HeaderId, lstLineWiseBodyDet[i].TransactionId, lstLineWiseBodyDet[i].lstAllocationQtyData[k].AllocatedUserId, lstLineWiseBodyDet[i].BinId,
                                        0, FConvert.GetYearId(iCompanyId), bAllocateMainBody ? 0 : lstLineWiseBodyDet[i].ToTransactionId, bAllocateMainBody ? 0 : lstLineWiseBodyDet[i].ToBinId, lstLineWiseBodyDet[i].lstAllocationQtyData[k].AllocatedQty, strNoLock);

                                    // Because nothing was deleted first, saving the same entry
                                    // twice adds its quantity twice to a status-0 or status-2 row.
                                    objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSql);
                                }
                            }
                        }
                        else
                        {
                            // For a line without a list, the delete removes only status 0 and 2
                            // rows. The list branch above deletes every status.
                            if (bAllocated)
                            {
                                strSql = string.Format(@"
                                --Deleting All data with exsting transId BinId and ToBinId with given status before saving
                                delete tCore_AllocateUserDetails_{0} where iTransactionId={1} and iBinId = {2} and iToBinId = {3} and iStatus in (0,2) ",
                                FConvert.GetYearId(iCompanyId), lstLineWiseBodyDet[i].TransactionId, lstLineWiseBodyDet[i].BinId, lstLineWiseBodyDet[i].ToBinId);

                                objDB.ExecuteScalar(m_Trans, CommandType.Text, strSql);
                            }
                            // Writes one row from the line's AllocatedUserId and Quantity. Status
                            // 0 is passed through {9}, so a newly inserted row here always starts
                            // at status 0.
                            if (bAllocated)
                            {
                                strSql = string.Format(@"
                    --If with same TranId,Bin,ToBin,Same User exists then appending Alloc and Conf Qty. And if status is suspended then appending only Allocated qty
                    if(select count(*) from tCore_AllocateUserDetails_{5} {10} where iTransactionId={1} and iBinId = {3} and iToBinId = {7} 
                    and iAllocatedUserId={2} and iStatus in (0,2))>0
                    begin              
                        Declare @Qty decimal(18,3)
                        set @Qty =(select dAllocatedQty from tCore_AllocateUserDetails_{5}  {10} where iTransactionId={1} and iBinId = {3} and 
                        iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2))

                        Declare @iStatus int
                        set @iStatus =(select istatus from tCore_AllocateUserDetails_{5}  {10} where iTransactionId={1} and iBinId = {3} and 
                        iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2))

                        if(@iStatus=0)
                        begin
                        update tCore_AllocateUserDetails_{5} set dAllocatedQty ={8}+@Qty,dConfirmedQty ={8}+@Qty where iTransactionId={1} and iBinId = {3} 
                        and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2)
                        end
                        else
                        begin
                        update tCore_AllocateUserDetails_{5} set dAllocatedQty ={8}+@Qty where iTransactionId={1} and iBinId = {3} 
                        and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2)
                        end                         

                    end
                    else--If no data exists with same TransId,Bin,ToBin then inserting
                    begin
                        insert into tCore_AllocateUserDetails_{5}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                        VALUES({1},{0},{2},{9},{3},{6},{7},{8},{8});
                    end      ",
                                    lstLineWiseBodyDet[i].HeaderId, lstLineWiseBodyDet[i].TransactionId, lstLineWiseBodyDet[i].AllocatedUserId, lstLineWiseBodyDet[i].BinId,
                                        0, FConvert.GetYearId(iCompanyId), bAllocateMainBody ? 0 : lstLineWiseBodyDet[i].ToTransactionId, bAllocateMainBody ? 0 : lstLineWiseBodyDet[i].ToBinId,
                                        (lstLineWiseBodyDet[i].Quantity), 0, strNoLock);
                                // Runs after the delete above within the same transaction, so a
                                // status-0 or status-2 row removed there is inserted fresh rather
                                // than accumulated.
                                objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSql);
                            }
                            else
                            {
                                // Non-allocated single-row path: adds the line Quantity onto an
                                // existing 0/2 row or inserts a status-0 row. Example: saving
                                // Quantity 4 twice against a status-0 row leaves allocated and
                                // confirmed quantities both at 8.
                                strSql = string.Format(@"
                if(select count(*) from tCore_AllocateUserDetails_{5} {9} where iTransactionId={1} and iBinId = {3} and iToBinId = {7} 
                and iAllocatedUserId={2} and iStatus in (0,2))>0
                begin              
                    Declare @Qty decimal(18,3)
                    set @Qty =(select dAllocatedQty from tCore_AllocateUserDetails_{5}  {9} where iTransactionId={1} and iBinId = {3} and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2))

                    Declare @iStatus int
                    set @iStatus =(select istatus from tCore_AllocateUserDetails_{5}  {9} where iTransactionId={1} and iBinId = {3} and 
                    iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2))

                    if(@iStatus=0)
                    begin
                    update tCore_AllocateUserDetails_{5} set dAllocatedQty ={8}+@Qty,dConfirmedQty ={8}+@Qty 
                    where iTransactionId={1} and iBinId = {3} and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2)
                    end
                    else
                    begin
                    update tCore_AllocateUserDetails_{5} set dAllocatedQty ={8}+@Qty 
                    where iTransactionId={1} and iBinId = {3} and iToBinId = {7} and iAllocatedUserId={2} and iStatus in (0,2)
                    end    
                        
                end
                else
                begin
                    insert into tCore_AllocateUserDetails_{5}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                    VALUES({1},{0},{2},0,{3},{6},{7},{8},{8});
                end",
                                lstLineWiseBodyDet[i].HeaderId, lstLineWiseBodyDet[i].TransactionId, lstLineWiseBodyDet[i].AllocatedUserId, lstLineWiseBodyDet[i].BinId,
                                    0, FConvert.GetYearId(iCompanyId), bAllocateMainBody ? 0 : lstLineWiseBodyDet[i].ToTransactionId, bAllocateMainBody ? 0 : lstLineWiseBodyDet[i].ToBinId, (lstLineWiseBodyDet[i].Quantity), strNoLock);

                                // Same transaction as every other write, so this statement and the
                                // header upserts stand or fall together.
                                objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSql);
                            }
                        }
                    }
                    // Deletes every zero-quantity detail row in the year table, not only rows
                    // written by this call. Example: a line whose remaining quantity came back 0
                    // from the helper is inserted above and removed here.
                    string strSqlZero = string.Format(@" Delete tCore_AllocateUserDetails_{0} where dAllocatedQty=0 ", FConvert.GetYearId(iCompanyId));
                    objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSqlZero);

                    #endregion
                    #endregion

                    // The commit is reached only after every header and detail statement has
                    // succeeded, and 0 is returned to the caller.
                    m_Trans.Commit();
                    return 0;
                }
                catch (Exception ex)
                {
                    // Any exception from the SQL or from UpdateLog rolls back this call's writes
                    // and returns -1 with the full exception text. The log calls take no
                    // transaction argument, so whether they are undone is decided inside
                    // UpdateLog.
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    strErrorMsg = ex.ToString();
                    return -1;
                }
                finally
                {
                    // Closes the connection on both the success and failure paths; the using block
                    // also disposes it.
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                }
            }

        }

        /// <summary>
        /// Returns the quantity of a transaction line still left to allocate: the line quantity
        /// minus the summed dAllocatedQty of its detail rows not in status 4 or 5, taken as an
        /// absolute value. It runs on objDB without m_Trans, so the caller must have set objDB
        /// first. Any failure yields 0.
        /// </summary>
        private decimal GetQtyWithTransIdBinToBin(long iTransId, int iBinId, int iToBinId, AllocationType AUType, int iCompanyId)
        {
            try
            {
                string sqlTemp = "";
                string strNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                // Sales orders take the quantity from the line's Indta row and sum allocations per
                // transaction, so bins and to-bins are not used.
                if (AUType == AllocationType.iSalesOrder)
                {
                    sqlTemp =
                        string.Format(@"
                        Select distinct Abs(CI.fQuantity)- isnull(AUD.dAllocatedQty,0) fQuantity
                        from tCore_Header_0 CH 
                        inner join tCore_Data_0 CD on CH.iHeaderId=CD.iHeaderId 
                        left join tCore_Indta_0 CI on CI.iBodyId=CD.iBodyId 
                        left join (select itransactionId, sum(dAllocatedQty) dAllocatedQty from tCore_AllocateUserDetails_0 {2} where iStatus not in (4,5) group by itransactionId) AUD on AUD.itransactionId=CD.iTransactionId
                        where CD.iTransactionId={1}  ", FConvert.GetYearId(iCompanyId), iTransId, strNoLock);
                }
                else if (AUType == AllocationType.iStore)
                {
                    // Store lines join the bin rows of the line body, filter to the given bin, and
                    // sum allocations per transaction and bin. iToBinId is not used here.
                    sqlTemp = string.Format(@"
                        Select distinct Abs(CI.fQuantity)- isnull(AUD.dAllocatedQty,0) fQuantity
                        from tCore_Header_0 CH inner join 
                        tCore_Data_0 CD on CH.iHeaderId=CD.iHeaderId inner join 
                        tCore_Bins_0 B on  b.iBodyId=CD.iBodyId  left join 
                        tCore_Indta_0 CI on CI.iBodyId=CD.iBodyId                         
                        left join (select itransactionId, iBinId, sum(dAllocatedQty) dAllocatedQty from tCore_AllocateUserDetails_0 {3} where iStatus not in (4,5) group by itransactionId, iBinId) AUD on AUD.itransactionId=CD.iTransactionId and AUD.iBinId=B.iBin 
                        where CD.iTransactionId={1} and B.iBin={2} ", FConvert.GetYearId(iCompanyId), iTransId, iBinId, strNoLock);
                }
                else
                {
                    // Other types take the quantity from the bin row of the main body at the
                    // to-bin (B2) and sum allocations per transaction, bin and to-bin. Example: B2
                    // quantity -10 with 4 allocated gives Abs(-10) - 4 = 6.
                    sqlTemp = string.Format(@"
                        Select distinct Abs(B2.fQuantity)- isnull(AUD.dAllocatedQty,0) fQuantity
                        from tCore_Header_0 CH inner join 
                        tCore_Data_0 CD on CH.iHeaderId=CD.iHeaderId inner join 
                        tCore_Bins_0 B on  b.iBodyId=CD.iBodyId  left join 
                        tCore_Indta_0 CI on CI.iBodyId=CD.iBodyId inner JOIN
                        tCore_Bins_0 B2 on  B2.iBodyId=CD.iMainBodyId
                        left join (select itransactionId, iBinId, iToBinId, sum(dAllocatedQty) dAllocatedQty from tCore_AllocateUserDetails_0 {4} where iStatus not in (4,5) group by itransactionId, iBinId, iToBinId) AUD on AUD.itransactionId=CD.iTransactionId and AUD.iBinId=B.iBin and Aud.iToBinId=B2.iBin 
                        where CD.iTransactionId={1} and B.iBin={2} and B2.ibin={3} ", FConvert.GetYearId(iCompanyId)
                        , iTransId, iBinId, iToBinId, strNoLock);
                }
                // Writes the full query text to the log file before running it.
                FConvert.LogFile("SaveAutoAllocationMobile.txt", "Query: " + sqlTemp.ToString() + "  ");
                // Only the first value is taken if the DISTINCT query returns several.
                // Over-allocation is turned positive: quantity 10 with 12 allocated gives -2,
                // which is returned as 2. With no rows, ExecuteScalar gives null, which
                // Convert.ToDecimal turns into 0.
                return Math.Abs(Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, sqlTemp)));
            }
            catch (Exception)
            {
                // A NULL quantity from the left join arrives as DBNull, which Convert.ToDecimal
                // rejects, so that case also returns 0 here.
                return 0;


            }
        }


        //customized Fields of Grid and save them in AllocateUser table
        public int SaveAllocateUserCustomizationNew(int iCompanyId, List<GridCustomization> lstTreeCustomization, AllocationType AUType, bool isBody, ref string strErrorMsg)
        {
            // Replaces the stored grid column layout for one screen type. It reassigns the shared
            // objDB and m_Trans fields just like the allocation save does.
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            string strSql = "";
            // The command is built as a SqlCommand directly, and its text and parameters are
            // filled in below before it runs within m_Trans.
            DbCommand objTransSetting = null;
            Focus.Common.BL.Utilities objUtilities = new Focus.Common.BL.Utilities();
            Focus.Common.DataStructs.SecurityLog structSecurityLog = new Focus.Common.DataStructs.SecurityLog();
            int Logid = 0;
            using (DbConnection conn = objDB.CreateConnection())
            {
                try
                {
                    #region Security Log
                    // Log fields are set once, since this method makes a single pass.
                    structSecurityLog.ActionId = LogActions.Update;
                    structSecurityLog.ActionType = AuditActionType.UpdateByUserAssigned;
                    structSecurityLog.IntVal = 0;
                    structSecurityLog.LogId = LogId;
                    structSecurityLog.ModuleId = MenuTypes.Transactions;
                    structSecurityLog.Source = iActionSource;
                    structSecurityLog.RecordId = 0;
                    if (AUType == AllocationType.iSalesOrder)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocation;
                    else if (AUType == AllocationType.iSalesInvoice)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationSI;
                    else if (AUType == AllocationType.iDelNote)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationDeliveryNote;
                    else if (AUType == AllocationType.iProdOrder)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationProdOrder;
                    else if (AUType == AllocationType.iPurOrder)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationPO;
                    else if (AUType == AllocationType.iPurIA)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationIA;
                    else if (AUType == AllocationType.iBomOT)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationBomOT;
                    else if (AUType == AllocationType.iStore)
                        structSecurityLog.ScreenId = (int)FormCollection.frmVoucherAllocationStore;
                    else if (AUType == AllocationType.iNpdl)
                        structSecurityLog.ScreenId = (int)FormCollection.frmNewProductDevelopment;
                    #endregion

                    // For body screens, the header allocation type is mapped to its body
                    // counterpart. iProdOrder and any other unlisted type fall to the default,
                    // iSalesOrder.
                    AllocationTypeBody AUTypeBody = AllocationTypeBody.iSalesOrder;

                    if (isBody)
                    {
                        switch (AUType)
                        {
                            case AllocationType.iSalesOrder:
                                AUTypeBody = AllocationTypeBody.iSalesOrder;
                                break;
                            case AllocationType.iSalesInvoice:
                                AUTypeBody = AllocationTypeBody.iSalesInvoice;
                                break;
                            case AllocationType.iDelNote:
                                AUTypeBody = AllocationTypeBody.iDelNote;
                                break;
                            case AllocationType.iPurOrder:
                                AUTypeBody = AllocationTypeBody.iPurOrder;
                                break;
                            case AllocationType.iPurIA:
                                AUTypeBody = AllocationTypeBody.iPurIA;
                                break;
                            case AllocationType.iBomOT:
                                AUTypeBody = AllocationTypeBody.iBomOT;
                                break;
                            case AllocationType.iStore:
                                AUTypeBody = AllocationTypeBody.iStore;
                                break;
                            case AllocationType.iNpdl:
                                AUTypeBody = AllocationTypeBody.iNpdl;
                                break;
                            default:
                                AUTypeBody = AllocationTypeBody.iSalesOrder;
                                break;
                        }
                    }

                    // Logged before the null check, so a null list still writes this entry and
                    // then returns 0 without touching the table.
                    Logid = objUtilities.UpdateLog(structSecurityLog, iCompanyId, Logid, m_objCalType);


                    if (lstTreeCustomization != null)
                    {
                        // The connection and transaction are opened only when there is a list to
                        // save.
                        conn.Open();
                        objTransSetting = new SqlCommand();
                        m_Trans = conn.BeginTransaction();

                        #region DeleteNodes

                        // Removes all existing columns of the screen type id: the body type id
                        // when isBody is true, otherwise the header type id, both cast to Int16.
                        string strDelQuery = string.Format("Delete from cCore_AllocateUserCustomization where iScreenTypeId='{0}'",
                            isBody ? Convert.ToInt16(AUTypeBody) : Convert.ToInt16(AUType));
                        objTransSetting.CommandText = strDelQuery;

                        objDB.ExecuteNonQuery(objTransSetting, m_Trans);
                        #endregion

                        #region GridCustomizationNodes

                        StringBuilder sb = new StringBuilder();
                        // Each column adds one insert to a single batch. Parameter names carry the
                        // index i so they stay unique within the one command: the third column
                        // uses @FieldName2 and @HeaderText2 and gets iColumnIndex 2, so stored
                        // order follows list order.
                        for (var i = 0; i < lstTreeCustomization.Count; i++)
                        {
                            strSql = "";

                            strSql = strSql + string.Format(@"insert into cCore_AllocateUserCustomization
                                    (iScreenTypeId,sFieldName,sHeaderText,iWidth,iColumnIndex) 
                                    Values ({0},@FieldName{2},@HeaderText{2},{1},{2}) ;",
                                isBody ? Convert.ToInt16(AUTypeBody) : Convert.ToInt16(AUType), lstTreeCustomization[i].Width, i);
                            // Null field names and header texts are sent as empty strings.
                            objTransSetting.Parameters.Add(new SqlParameter("@FieldName" + i, (object)lstTreeCustomization[i].FieldName ?? ""));
                            objTransSetting.Parameters.Add(new SqlParameter("@HeaderText" + i, (object)lstTreeCustomization[i].HeaderText ?? ""));
                            sb.Append(strSql);

                        }

                        // The whole batch runs as one command in the same transaction as the
                        // delete, so a failed insert rolls back to the old columns.
                        objTransSetting.CommandText = sb.ToString();
                        objDB.ExecuteNonQuery(objTransSetting, m_Trans);
                        #endregion

                        // The success entry is written before the commit.
                        objUtilities = new Focus.Common.BL.Utilities();
                        structSecurityLog.ActionId = LogActions.Update;
                        structSecurityLog.ActionType = AuditActionType.Successful;
                        Logid = objUtilities.UpdateLog(structSecurityLog, iCompanyId, Logid, m_objCalType);

                        m_Trans.Commit();
                        return 0;
                    }
                    // Reached only when lstTreeCustomization is null, after the single log update.
                    return 0;
                }
                catch (Exception ex)
                {
                    // Rolls back the delete and inserts of this call and returns -1 with the
                    // exception text.
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    strErrorMsg = ex.ToString();
                    return -1;
                }
                finally
                {
                    // Closes the connection if the list branch opened it; the using block disposes
                    // it either way.
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                }

            }
        }
    }
}
