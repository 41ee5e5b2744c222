/*
 * Applies a batch of line-level progress records to the year's tCore_AllocateUserDetails table
 * inside one database transaction. UpdateAllocatedStatusLineWise optionally flags lines as
 * alternate moves, rejects the whole batch when any line has no employee, then merges duplicate
 * lines in two passes into the caller's own objects. For each merged line it fills in missing
 * employee and header ids and runs one update-or-insert SQL batch, picked by the line's
 * alternate-move, short-pick and alternate-pick flags. It then deletes rows with zero allocated
 * quantity and commits, rolling back on any exception. CreateAllocationCommand and
 * AddAllocationParameter build the parameterised commands, and the open transaction lives in the
 * m_Trans field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using System.Data.Common;
using Focus.CoreMasters.BL;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers :iAllocatedUsers
    {
        /// <summary>
        /// Returns true for a null or empty batch and after a successful commit. It returns false
        /// when any line has no employee, or when an exception occurs, in which case strErrorMsg
        /// gets the full exception text. VoucherType is only written to the log. objDB is optional
        /// and is resolved from iCompanyId when omitted.
        /// </summary>
        public bool UpdateAllocatedStatusLineWise(AllocationBodyProgress[] objLstAssignedUsers1, int VoucherType, ref string strErrorMsg,int iCompanyId, Database objDB = null)
        {
            // An empty or null batch counts as success: no connection is opened and nothing is
            // written.
            if (objLstAssignedUsers1 == null || objLstAssignedUsers1.Count() <= 0)
            {
                FConvert.LogFile("MobileInsertion.txt", "null or  count < 0 ");
                return true;
            }
            FConvert.LogFile("MobileInsertion.txt", "Before Filling Structure: count " + objLstAssignedUsers1[0].Status.ToString()+DateTime.Now.ToString());
            if (objDB == null)
            {
                // The database is chosen per company, so iCompanyId must be valid even when the
                // caller has no Database of its own.
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            string strQuery = "";
            using (var connection = objDB.CreateConnection())
            {

                try
                {
                    // The transaction stored in m_Trans covers every write below. Reads that are
                    // not handed m_Trans run outside it.
                    connection.Open();
                    m_Trans = connection.BeginTransaction();

                    // Reads one preference value from the year-specific preference table. The year
                    // suffix comes from GetYearId, and the category and field come from the two
                    // enum values.
                    strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                        Common.DataStructs.FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.TransfersSettings),
                        (int)TransferSettings.bAllowChangingBin2InPutAwayConfirmation);
                    // This scalar is not passed m_Trans. A missing preference row gives null,
                    // which Convert.ToBoolean turns into false, so the alternate-move detection
                    // below is skipped.
                    var ChangingBin = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strQuery));

                    FConvert.LogFile("MobileInsertion.txt", "Voucher type is : " + VoucherType.ToString());
                    // The result goes into the {1} slot right after the table name in the read
                    // parts of each allocation query below. Both choices are whitespace only.
                    var memorystring = IsMemoryDb(Common.DataStructs.FConvert.GetYearId(iCompanyId)) == true ? (" ") : ("  ");

                    // When the preference is on, each line whose transaction belongs to one of two
                    // listed voucher types is marked as an alternate move. That sends it to the
                    // alternate-move merge key and SQL path later.
                    if (ChangingBin)
                    {
                        FConvert.LogFile("MobileInsertion.txt", "Applying Alternate Move with preference " + nameof(TransferSettings.bAllowChangingBin2InPutAwayConfirmation));
                        // Runs one query per line, in array order. The flag is set on the caller's
                        // array before the deep copy below is made, so the copies carry it as
                        // well.
                        for (int i = 0; i < objLstAssignedUsers1.Count(); i++)
                        {
                            // The batch always returns 0 or 1. If the transaction id matches no
                            // header, @iVoucherType stays NULL, both comparisons fail and it
                            // returns 0.
                            strQuery = string.Format(@"  Declare @iVoucherType int
                                            set @iVoucherType  =(select top 1 iVoucherType from tCore_Header_{0} H
                                            join tCore_Data_0 D on D.iHeaderId=H.iHeaderId
                                            where iTransactionId=@TransactionId)
                                            if(@iVoucherType=9472 or @iVoucherType=9728)
                                            select 1
                                            else
                                            select  0 ", Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId));
                            using (DbCommand command = objDB.GetSqlStringCommand(strQuery))
                            {
                                AddAllocationParameter(command, "@TransactionId", objLstAssignedUsers1[i].TransactionId);
                                // Only true sets the flag. An existing AlternateMove value of true
                                // on the caller's line is never cleared here.
                                if (Convert.ToBoolean(objDB.ExecuteScalar(command)))
                                {
                                    objLstAssignedUsers1[i].AlternateMove = true;
                                }
                            }
                        }
                    }

                    if (objLstAssignedUsers1.Count() > 0)
                    {
                        // Checks every line before anything is written. One line with EmployeeId
                        // of 0 or less makes the method return false for the whole batch.
                        int iLineWithoutEmployee = 0;
                        for (int i = 0; i < objLstAssignedUsers1.Count(); i++)
                        {
                            if (objLstAssignedUsers1[i].EmployeeId <= 0)
                            {
                                iLineWithoutEmployee = 1;
                                break;
                            }
                        }
                        if (iLineWithoutEmployee == 0)
                        {
                            // Sums the rows affected by each per-line batch.
                            var TargetVoucherHeaderResult = 0;
                            var strQuery1 = "";
                            //--Below logic is created to handle duplicate transactionId,same fromBinid,same toBinid and user(=0) entries 
                            //---and net of these (0) entires should be added with current qty of tranxn..--Doesn't consider alternate pick
                            // so if duplicate entry but alternate pick=TRUE and shortpickstatus=TRUE --then also added with current transaction
                            var lstMergedLines = new List<AllocationBodyProgress>();
                            List<AllocationBodyProgress> objLstAssignedUsers = new List<AllocationBodyProgress>();
                            // Duplicate detection reads this deep copy, but the entries added to
                            // lstMergedLines below are the caller's own array elements. Confirmed quantities
                            // summed into them, and the EmployeeId and HeaderId filled in later,
                            // therefore show up in the caller's objects after the call.
                            objLstAssignedUsers = objLstAssignedUsers1.DeepCopy<AllocationBodyProgress[]>().ToList();

                            FConvert.LogFile("MobileInsertion.txt", "Before Filling Structure: count " + objLstAssignedUsers.Count().ToString() + DateTime.Now.ToString());
                            // First pass: merges only plain lines, meaning lines that are neither
                            // an alternate pick nor an alternate move. The key is TransactionId,
                            // FromBinId, BinId, Status and UserId.
                            for (int i = 0; i < objLstAssignedUsers.Count(); i++)
                            {
                                FConvert.LogFile("MobileInsertion.txt", "Alternate Pick : Alternate Bin " + objLstAssignedUsers[i].AlternatePick.ToString()+" : "+objLstAssignedUsers[i].AlternateMove.ToString() + DateTime.Now.ToString());
                                // Lines with either alternate flag are left for the second pass.
                                if (!objLstAssignedUsers[i].AlternatePick && !objLstAssignedUsers[i].AlternateMove)
                                {
                                    var iMergedIndex = lstMergedLines.FindIndex(p => p.TransactionId == objLstAssignedUsers[i].TransactionId && p.FromBinId == objLstAssignedUsers[i].FromBinId
                                        && p.BinId == objLstAssignedUsers[i].BinId && p.Status == objLstAssignedUsers[i].Status && p.UserId == objLstAssignedUsers[i].UserId);
                                    // The first occurrence of a key becomes the merged entry.
                                    // Later lines with the same key only add their quantity to it.
                                    if (iMergedIndex == -1)
                                    {
                                        FConvert.LogFile("MobileInsertion.txt", "Filling Structure -1 " + i.ToString() + DateTime.Now.ToString());
                                        // Adds the caller's element at the same index, not the
                                        // copy, so the merged entry is the caller's object.
                                        lstMergedLines.Add(objLstAssignedUsers1[i]);
                                    }
                                    else
                                    {
                                        FConvert.LogFile("MobileInsertion.txt", "Filling Structure !=-1 " + i.ToString() + DateTime.Now.ToString());
                                        // For example, two plain lines with an identical key and
                                        // ConfirmedQty 4 and 6 leave one merged entry, the
                                        // caller's first element, with ConfirmedQty 10. The second
                                        // element is not written at all.
                                        lstMergedLines[iMergedIndex].ConfirmedQty = lstMergedLines[iMergedIndex].ConfirmedQty + objLstAssignedUsers[i].ConfirmedQty;
                                    }
                                }
                            }

                            // The second pass runs only when at least one line is flagged as an
                            // alternate pick or move. Otherwise lstMergedLines already holds every plain
                            // line from the first pass.
                            if (objLstAssignedUsers.Where(p => p.AlternatePick).Count() <= 0
                                && (objLstAssignedUsers.Where(p => p.AlternateMove).Count() <= 0))
                            {
                            }
                            else
                            {
                                // Second pass: handles only alternate lines. It searches
                                // lstMergedLines, which holds the plain entries from the first
                                // pass plus any alternate entries already added in this pass.
                                FConvert.LogFile("MobileInsertion.txt", "AlternatePick or Alternate Move exists " + DateTime.Now.ToString());
                                for (int i = 0; i < objLstAssignedUsers.Count(); i++)
                                {
                                    if (!objLstAssignedUsers[i].AlternatePick && !objLstAssignedUsers[i].AlternateMove)
                                    {
                                        FConvert.LogFile("MobileInsertion.txt", "Filling Structure AlternatePick or Move Both False " + i.ToString() + DateTime.Now.ToString());
                                    }
                                    else
                                    {
                                        //Join with status for alt conf (If Tran is resume then issue will come if the tran revert
                                        //to incomplete again. So as per newly added data the status should be incomplete(status-0) for planned->resumed->suspended)
                                        // and this code would work if only AlternatePick exists
                                        //-------------------------
                                        //It is Implemente to handle following case
                                        //2-tran line
                                        //tran 1 picked at alternatebin and second one is not
                                        //then both should come as incomplete so that user is able to relocate that
                                        //(2 rows for same transactionid and fromBin is increased to 4 rows
                                        //2 rows for same transactionid and Bin--for altenate qty and done)
                                        int iMergedIndex;
                                        // An alternate pick matches on TransactionId, BinId,
                                        // Status and UserId but ignores FromBinId. So it can fold
                                        // into a plain entry for the same transaction and bin even
                                        // when the source bin differs.
                                        if (objLstAssignedUsers[i].AlternatePick)
                                        { 
                                            //As fromBinId would be assigned as user would get redirected to resumed bin
                                            //So no where tran would get missed
                                            iMergedIndex = lstMergedLines.FindIndex(p => p.TransactionId == objLstAssignedUsers[i].TransactionId &&
                                                p.BinId == objLstAssignedUsers[i].BinId && p.Status == objLstAssignedUsers[i].Status && p.UserId == objLstAssignedUsers[i].UserId);
                                        }
                                        else
                                        {
                                            // An alternate move matches on TransactionId,
                                            // FromBinId, Status and UserId but ignores BinId.
                                            iMergedIndex = lstMergedLines.FindIndex(p => p.TransactionId == objLstAssignedUsers[i].TransactionId && p.FromBinId == objLstAssignedUsers[i].FromBinId
                                                                                   && p.Status == objLstAssignedUsers[i].Status && p.UserId == objLstAssignedUsers[i].UserId);
                                        }
                                        if (iMergedIndex == -1)
                                        {
                                            FConvert.LogFile("MobileInsertion.txt", "Filling Structure AlternatePick or Move -1 " + i.ToString() + DateTime.Now.ToString());
                                            // With no match, the caller's element enters the list
                                            // as its own merged entry, keeping its alternate
                                            // flags.
                                            lstMergedLines.Add(objLstAssignedUsers1[i]);
                                        }
                                        else
                                        {
                                            FConvert.LogFile("MobileInsertion.txt", "Filling Structure AlternatePick or Move !=-1 " + i.ToString() + DateTime.Now.ToString());
                                            // On a match the quantities are summed into the
                                            // existing entry. For example, a plain entry with
                                            // quantity 5 and an alternate pick of 2 at the same
                                            // transaction and bin give 7.
                                            lstMergedLines[iMergedIndex].ConfirmedQty = lstMergedLines[iMergedIndex].ConfirmedQty + objLstAssignedUsers[i].ConfirmedQty;
                                            //Casting handles the case (If already tran is resumed then and pick through alternate
                                            //bin then it would be suspended..if this batch again comes to system then it should complete
                                            //with status 3 ..So adding casting resolves this problem)
                                            lstMergedLines[iMergedIndex].AlternatePick = objLstAssignedUsers[i].AlternatePick;
                                            // Copying both flags onto the matched entry can turn a
                                            // plain entry into an alternate one. The whole summed
                                            // quantity then goes through the alternate SQL path
                                            // rather than the normal one.
                                            lstMergedLines[iMergedIndex].AlternateMove = objLstAssignedUsers[i].AlternateMove;
                                        }
                                    }
                                }
                            }

                            FConvert.LogFile("MobileInsertion.txt", "After Filling Structure count " + lstMergedLines.Count() + " " + DateTime.Now.ToString());
                            // Each merged entry is written with exactly one SQL batch under
                            // m_Trans, in list order. Because the entries are the caller's
                            // objects, the ids filled in here remain on them afterwards.
                            foreach (var all_User in lstMergedLines)
                            {
                                // Looks up the employee linked to a user whose user type is 1.
                                // With no such link, ExecuteScalar returns null and
                                // Convert.ToInt32 gives 0, so EmployeeId stays 0.
                                if (all_User.UserId > 0 && all_User.EmployeeId <= 0)
                                {
                                    strQuery = @" Declare @iLinkId int
                            set @iLinkId=(select iLinkId from mSec_Users where 
                            iUserType=1 and iUserId=@UserId)
                            select iMasterId from mPay_Employee  where iMasterId=@iLinkId and iMasterId>0
                            ";
                                    using (DbCommand command = objDB.GetSqlStringCommand(strQuery))
                                    {
                                        AddAllocationParameter(command, "@UserId", all_User.UserId);
                                        all_User.EmployeeId = Convert.ToInt32(objDB.ExecuteScalar(command));
                                    }

                                }
                                // Fills a missing header id from the transaction's data row. The
                                // value is used only by the insert branch of each batch below.
                                // With no row, Convert.ToInt32 of null gives 0.
                                if (all_User.HeaderId <= 0 && all_User.TransactionId > 0)
                                {
                                    strQuery = @" select iHeaderId from tCore_Data_0  where iTransactionId=@TransactionId
                            ";
                                    using (DbCommand command = objDB.GetSqlStringCommand(strQuery))
                                    {
                                        AddAllocationParameter(command, "@TransactionId", all_User.TransactionId);
                                        all_User.HeaderId = Convert.ToInt32(objDB.ExecuteScalar(command));
                                    }

                                }
                                // Alternate move takes priority over the short-pick and
                                // alternate-pick flags. The remaining branches run only when
                                // AlternateMove is false.
                                if (all_User.AlternateMove) //--Alternate Move
                                {
                                    FConvert.LogFile("MobileInsertion.txt", "Alternate Move " + DateTime.Now.ToString());

                                    // An open row is one whose status is not 3, 4 or 5. Open rows
                                    // are matched on transaction, destination bin (iToBinId equal
                                    // to @FromBinId) and employee only. If none exists and @UserId
                                    // is positive, a row is inserted with status 3 and both
                                    // quantities set to @ConfirmedQty. With @Status 0, the first
                                    // update runs and then the else of the status-3 test also
                                    // runs, rewriting status and confirmed quantity with the same
                                    // values. A subquery that finds more than one open row raises
                                    // an error, which rolls back the whole batch.
                                    strQuery = string.Format(@"
                        --If with same TranId,Bin,ToBin,Same User exists then appending Alloc and Conf Qty. And if status is suspended then appending only Allocated qty
                        if(select count(*) from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iToBinId = @FromBinId 
                        and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5) )>0
                        begin              
	                        Declare @Qty decimal(18,3)
                        set @Qty =(select case when dConfirmedQty=dAllocatedQty then 0 else dConfirmedQty end from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iToBinId = @FromBinId 
                                         and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5))

                        if(@Status=0)--If Allocated then appending both allocated and confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dAllocatedQty =@ConfirmedQty+@Qty,dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iToBinId = @FromBinId 
                                     and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end
                        if(@Status=3)--If Completed then replacing both allocated and confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dAllocatedQty =@ConfirmedQty, dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iToBinId = @FromBinId 
                                     and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end
                        else--If any other status like hold then appending only confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iToBinId = @FromBinId 
                                     and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end    
                        end 
                    else if(@UserId>0)
                    begin
                        insert into tCore_AllocateUserDetails_{0}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                        VALUES(@TransactionId,@HeaderId,@EmployeeId,3,@BinId,@ToTransactionId,@FromBinId,@ConfirmedQty,@ConfirmedQty);
                    end
                        if(@TargetVoucherHeaderId>0)
                        begin
                            update tCore_AllocateUserDetails_{0} set iTargetVoucherHeaderId = @TargetVoucherHeaderId , iStatus=@Status where  iTransactionId=@TransactionId and iToBinId = @FromBinId 
                                     and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end", Common.DataStructs.FConvert.GetYearId(iCompanyId), memorystring);

                                    using (DbCommand command = CreateAllocationCommand(objDB, strQuery, all_User))
                                    {
                                        // The row count is added to the total. Passing m_Trans
                                        // keeps the write inside the batch transaction.
                                        TargetVoucherHeaderResult += objDB.ExecuteNonQuery(command, m_Trans);
                                    }
                                }
                                else //--For ShortPick,Alternate Pick or Normal
                                {
                                    // Exactly one of the four flag combinations below matches, so
                                    // strQuery is always replaced before it is executed.
                                    if (all_User.ShortPick && !all_User.AlternatePick)
                                    {
                                        FConvert.LogFile("MobileInsertion.txt", "Short pick--true , Alt Pick--false " + DateTime.Now.ToString());
                                        // Matches open rows on bin, destination bin and employee.
                                        // The incoming ConfirmedQty is not used on the update
                                        // path. Both quantities are set to the row's current
                                        // allocated quantity, and dShortPickQty comes from the
                                        // @ShortPickQty parameter. For example, with an open row
                                        // allocated 10 and ShortPickQty 2, status 3 gives
                                        // allocated 10, confirmed 10 and short pick 2. Any other
                                        // status sets only confirmed 10 and short pick 2.
                                        strQuery = string.Format(@"
                        --If with same TranId,Bin,ToBin,Same User exists then appending Alloc and Conf Qty. And if status is suspended then appending only Allocated qty
                        if(select count(*) from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId and iToBinId = @FromBinId 
                        and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5) )>0
                        begin              
	                        Declare @Qty decimal(18,3)
                            Declare @TotalQty decimal(18,3)
                            --Declare @ShortPickQty decimal(18,3)
                        set @Qty =(select case when dConfirmedQty=dAllocatedQty then 0 else dConfirmedQty end from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId and 
                                        iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5))
                        set @TotalQty =(select dAllocatedQty from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId and 
                                        iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5))
                        --set @ShortPickQty=@TotalQty-@ConfirmedQty

                        if(@Status=3)--If Completed then replacing both allocated and confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dAllocatedQty =@TotalQty, dConfirmedQty =@TotalQty,dShortPickQty=@ShortPickQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end
                        else--If any other status like hold then appending only confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dConfirmedQty =@TotalQty,dShortPickQty=@ShortPickQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end    
                        end 
                    else if(@UserId>0)
                    begin
                        insert into tCore_AllocateUserDetails_{0}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                        VALUES(@TransactionId,@HeaderId,@EmployeeId,3,@BinId,@ToTransactionId,@FromBinId,@ConfirmedQty,@ConfirmedQty);
                    end

                        if(@TargetVoucherHeaderId>0)
                        begin
                            update tCore_AllocateUserDetails_{0} set iTargetVoucherHeaderId = @TargetVoucherHeaderId , iStatus=@Status where  iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end", Common.DataStructs.FConvert.GetYearId(iCompanyId), memorystring);


                                    }
                                    else if (!all_User.ShortPick && all_User.AlternatePick)
                                    {
                                        FConvert.LogFile("MobileInsertion.txt", "Short pick--false , Alt Pick--true " + DateTime.Now.ToString());
                                        // Matches open rows on transaction, source bin and
                                        // employee, ignoring the destination bin. @Qty is 0 when
                                        // confirmed equals allocated, otherwise it is the row's
                                        // confirmed quantity. With @Status 0, allocated becomes
                                        // @ConfirmedQty plus @Qty. For example, a row allocated 10
                                        // and confirmed 4 with incoming 3 becomes allocated 7 and
                                        // confirmed 3. A row already allocated 10 and confirmed 10
                                        // becomes allocated 3 and confirmed 3.
                                        strQuery = string.Format(@"
                        --If with same TranId,Bin,ToBin,Same User exists then appending Alloc and Conf Qty. And if status is suspended then appending only Allocated qty
                        if(select count(*) from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId 
                        and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5) )>0
                        begin              
	                        Declare @Qty decimal(18,3)
                        set @Qty =(select case when dConfirmedQty=dAllocatedQty then 0 else dConfirmedQty end from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId 
                                         and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5))

                        if(@Status=0)--If Allocated then appending both allocated and confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dAllocatedQty =@ConfirmedQty+@Qty,dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                     and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end
                        if(@Status=3)--If Completed then replacing both allocated and confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dAllocatedQty =@ConfirmedQty, dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                     and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end
                        else--If any other status like hold then appending only confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                     and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end    
                        end 
                    else if(@UserId>0)
                    begin
                        insert into tCore_AllocateUserDetails_{0}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                        VALUES(@TransactionId,@HeaderId,@EmployeeId,3,@BinId,@ToTransactionId,@FromBinId,@ConfirmedQty,@ConfirmedQty);
                    end
                        if(@TargetVoucherHeaderId>0)
                        begin
                            update tCore_AllocateUserDetails_{0} set iTargetVoucherHeaderId = @TargetVoucherHeaderId , iStatus=@Status where  iTransactionId=@TransactionId and iBinId = @BinId 
                                     and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end", Common.DataStructs.FConvert.GetYearId(iCompanyId), memorystring);


                                    }
                                    else if (all_User.ShortPick && all_User.AlternatePick)
                                    {
                                        FConvert.LogFile("MobileInsertion.txt", "Short pick--true , Alt Pick--true " + DateTime.Now.ToString());
                                        // Same rules as the plain short-pick batch, but the
                                        // destination bin is ignored. Open rows are found by
                                        // transaction, source bin and employee. On update,
                                        // confirmed quantity is reset to the current allocated
                                        // quantity, and short-pick quantity is taken from the
                                        // parameter.
                                        strQuery = string.Format(@"
                        --If with same TranId,Bin,ToBin,Same User exists then appending Alloc and Conf Qty. And if status is suspended then appending only Allocated qty
                        if(select count(*) from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId 
                        and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5) )>0
                        begin              
	                        Declare @Qty decimal(18,3)
                            Declare @TotalQty decimal(18,3)
                            --Declare @ShortPickQty decimal(18,3)
                        set @Qty =(select case when dConfirmedQty=dAllocatedQty then 0 else dConfirmedQty end from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId and 
                                        iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5))
                        set @TotalQty =(select dAllocatedQty from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId  
                                        and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5))
                        --set @ShortPickQty=@TotalQty-@ConfirmedQty

                        if(@Status=3)--If Completed then replacing both allocated and confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dAllocatedQty =@TotalQty, dConfirmedQty =@TotalQty,dShortPickQty=@ShortPickQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end
                        else--If any other status like hold then appending only confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dConfirmedQty =@TotalQty,dShortPickQty=@ShortPickQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end    
                        end 
                    else if(@UserId>0)
                    begin
                        insert into tCore_AllocateUserDetails_{0}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                        VALUES(@TransactionId,@HeaderId,@EmployeeId,3,@BinId,@ToTransactionId,@FromBinId,@ConfirmedQty,@ConfirmedQty);
                    end
                        if(@TargetVoucherHeaderId>0)
                        begin
                            update tCore_AllocateUserDetails_{0} set iTargetVoucherHeaderId = @TargetVoucherHeaderId , iStatus=@Status where  iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end", Common.DataStructs.FConvert.GetYearId(iCompanyId), memorystring);


                                    }
                                    else if (!all_User.ShortPick && !all_User.AlternatePick)
                                    {
                                        FConvert.LogFile("MobileInsertion.txt", "Short pick--false , Alt Pick--false " + DateTime.Now.ToString());
                                        // Matches on transaction, source bin, destination bin and
                                        // employee. When @Status is 3 and a completed row already
                                        // exists for that key, the incoming quantity is added to
                                        // the completed row. It is then taken off the still-open
                                        // rows in status 0, or status 0 and 2, depending on
                                        // @OldStatus. For example, a completed row at 5/5, an open
                                        // status-0 row at 10/10, incoming 3 and old status 0 give
                                        // 8/8 and 7/7. With no completed row, the open row is
                                        // switched to status 3 with both quantities replaced by
                                        // @ConfirmedQty.
                                        strQuery = string.Format(@"
                        --If with same TranId,Bin,ToBin,Same User exists then appending Alloc and Conf Qty. And if status is suspended then appending only Allocated qty
                        if(select count(*) from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId and iToBinId = @FromBinId 
                        and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5) )>0
                        begin              
	                        Declare @Qty decimal(18,3)
                        set @Qty =(select case when dConfirmedQty=dAllocatedQty then 0 else dConfirmedQty end from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId and 
                                        iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5))

                        if(@Status=0)--If Allocated then appending both allocated and confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dAllocatedQty =@ConfirmedQty+@Qty,dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end
                        if(@Status=3)--If Completed then replacing both allocated and confirmed qty
                        begin  
                                if(select count(*) from tCore_AllocateUserDetails_{0} {1} where iTransactionId=@TransactionId and iBinId = @BinId and iToBinId = @FromBinId 
                                and iAllocatedUserId=@EmployeeId and  iStatus in (3) )>0
                                begin 
                                    update tCore_AllocateUserDetails_{0} set iStatus=@Status, dAllocatedQty =dAllocatedQty+@ConfirmedQty, dConfirmedQty =dConfirmedQty+@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus in (3)

                                    if(@OldStatus=0)
                                    begin
                                        update tCore_AllocateUserDetails_{0} set dAllocatedQty =dAllocatedQty-@ConfirmedQty, dConfirmedQty =dConfirmedQty-@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                        and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus in (0)
                                    end
                                    else if(@OldStatus=2)
                                    begin
                                        update tCore_AllocateUserDetails_{0} set dAllocatedQty =dAllocatedQty-@ConfirmedQty, dConfirmedQty =dConfirmedQty-@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                        and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus in (0,2)
                                    end
                                end
                                else
                                begin
	                                update tCore_AllocateUserDetails_{0} set  iStatus=@Status,  dAllocatedQty =@ConfirmedQty, dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                      and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                                end


                        end
                        else--If any other status like hold then appending only confirmed qty
                        begin
	                            update tCore_AllocateUserDetails_{0} set iStatus=@Status, dConfirmedQty =@ConfirmedQty where iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end    
                        end 
                    else if(@UserId>0)
                    begin
                        insert into tCore_AllocateUserDetails_{0}(iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToTransactionId,iToBinId,dAllocatedQty,dConfirmedQty)
                        VALUES(@TransactionId,@HeaderId,@EmployeeId,3,@BinId,@ToTransactionId,@FromBinId,@ConfirmedQty,@ConfirmedQty);
                    end
                        if(@TargetVoucherHeaderId>0)
                        begin
                            update tCore_AllocateUserDetails_{0} set iTargetVoucherHeaderId = @TargetVoucherHeaderId where  iTransactionId=@TransactionId and iBinId = @BinId 
                                    and iToBinId = @FromBinId and iAllocatedUserId=@EmployeeId and  iStatus not in (3,4,5)
                        end", Common.DataStructs.FConvert.GetYearId(iCompanyId), memorystring);
                                    }

                                    // Logs the full SQL text that is about to run, for this
                                    // per-line batch only.
                                    FConvert.LogFile("MobileInsertion.txt", "UpdateAllocatedStatusLineWise Query: " + strQuery + "  " + DateTime.Now.ToString());
                                    // Every batch receives the same twelve parameters. Ones it
                                    // does not reference, such as @OldStatus outside the normal
                                    // batch, are simply unused.
                                    using (DbCommand command = CreateAllocationCommand(objDB, strQuery, all_User))
                                    {
                                        TargetVoucherHeaderResult += objDB.ExecuteNonQuery(command, m_Trans);
                                    }
                                }
                            }


                            // Runs once after all lines are written. It removes every row in the
                            // year's table whose allocated quantity is 0, in any transaction,
                            // including open rows that the normal status-3 subtraction has taken
                            // to 0.
                            strQuery1 = string.Format(@" Delete tCore_AllocateUserDetails_{0} where dAllocatedQty=0 ", Common.DataStructs.FConvert.GetYearId(iCompanyId));
                            // Runs under m_Trans, so if a later step fails the delete is rolled
                            // back with everything else.
                            objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strQuery1);

                        }
                        else
                        {
                            // Nothing has been written at this point. The transaction is neither
                            // committed nor rolled back here, and the finally block closes the
                            // connection.
                            return false;
                        }
                    }
                    // Commit happens only after every line's batch and the cleanup delete have
                    // succeeded. A batch is applied entirely or not at all.
                    m_Trans.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // m_Trans can be null only if the failure happened before BeginTransaction,
                    // for example while opening the connection.
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    // The caller gets the full exception text, including the stack trace, rather
                    // than just the message.
                    strErrorMsg = ex.ToString();
                    return false;
                }
                finally
                {
                    // Closing here is in addition to the connection's disposal at the end of the
                    // using block.
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }

        }

        /// <summary>
        /// Builds the per-line write command from one merged entry. The caller owns the command and
        /// disposes it through its using block.
        /// </summary>
        private static DbCommand CreateAllocationCommand(Database objDB, string strQuery, AllocationBodyProgress all_User)
        {
            DbCommand command = objDB.GetSqlStringCommand(strQuery);
            AddAllocationParameter(command, "@TransactionId", all_User.TransactionId);
            // Both status values are passed as Int16 so that the SQL comparisons with 0, 2 and 3
            // are integer comparisons.
            AddAllocationParameter(command, "@Status", Convert.ToInt16(all_User.Status));
            AddAllocationParameter(command, "@BinId", all_User.BinId);
            AddAllocationParameter(command, "@FromBinId", all_User.FromBinId);
            AddAllocationParameter(command, "@ConfirmedQty", all_User.ConfirmedQty);
            AddAllocationParameter(command, "@EmployeeId", all_User.EmployeeId);
            // A positive target header id makes each batch stamp it on the matching open rows
            // after the update or insert.
            AddAllocationParameter(command, "@TargetVoucherHeaderId", all_User.iTargetVoucherHeaderId);
            AddAllocationParameter(command, "@OldStatus", Convert.ToInt16(all_User.OldStatus));
            // The short-pick batches write this value into dShortPickQty.
            AddAllocationParameter(command, "@ShortPickQty", all_User.ShortPickQty);
            AddAllocationParameter(command, "@HeaderId", all_User.HeaderId);
            AddAllocationParameter(command, "@ToTransactionId", all_User.ToTransactionId);
            AddAllocationParameter(command, "@UserId", all_User.UserId);
            return command;
        }

        /// <summary>
        /// Adds one named parameter, leaving the provider to infer its database type from the
        /// runtime value.
        /// </summary>
        private static void AddAllocationParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // A null value is sent as DBNull so that SQL receives NULL rather than a missing
            // parameter.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

    }
}
