/*
 * Reverses user allocations for a set of transactions inside a database transaction that the
 * caller supplies. It works on per-year allocation tables whose name suffix is the company's year
 * id. Order-type allocations have their detail rows deleted, then header rows left without details
 * are purged. Pick, putaway and RTO types instead reset detail rows to status 0, move quantities
 * between confirmed and open rows for one allocation type, and then purge zero-quantity rows. When
 * target ids are given, service-charge rows for the first target's header are removed too, and any
 * exception stops the work and yields false.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using System.Linq;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        /// <summary>
        /// Source ids come in iTransId and optional target ids in iToTransId. Every statement is
        /// built by string formatting and run on m_Trans, so the caller decides whether to commit
        /// or roll back. Returns true only when every statement ran without throwing; iUserId is
        /// not read here.
        /// </summary>
        public bool UpdateAllocation(long[] iTransId, AllocationType ObjAllocationType,int iUserId,int iCompanyId, Database objDB, System.Data.Common.DbTransaction m_Trans, long[] iToTransId)
        {
            string strSql = "";
            try
            {
                // Logs the joined source ids before any database work; a null iTransId throws here
                // and the method returns false.
                Common.DataStructs.FConvert.LogFile("TransactionIds", string.Join(",", iTransId));

                // The year id becomes the table suffix, for example year 5 targets
                // tCore_AllocateUserDetails_5. For a memory database the hint is a single space;
                // otherwise existence checks and subqueries read without waiting on locks. The
                // hint is never applied to the tables being deleted, updated or inserted into.
                string strNoLock = IsMemoryDb(Common.DataStructs.FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                // Order-type allocations are removed outright rather than reopened.
                if (ObjAllocationType == AllocationType.InOrder || ObjAllocationType == AllocationType.OutOrder || ObjAllocationType == AllocationType.OutDelOrder || ObjAllocationType == AllocationType.DebitNote || ObjAllocationType == AllocationType.InSchemeOrder || ObjAllocationType == AllocationType.OutSchemeOrder  || ObjAllocationType == AllocationType.InForOutOrder || ObjAllocationType == AllocationType.InReturn)
                {
                    // Each source id is cleared separately; an empty array skips the loop, but the
                    // header purge below still runs.
                    for (int i = 0; i < iTransId.ToArray().Count(); i++)
                    {
                        // Rows in status 4 or 5 survive the delete, and every other status for
                        // this transaction is removed. The count check only skips the delete when
                        // no row exists.
                        strSql = String.Format(@"
                        
                                    if(select count(*) from tCore_AllocateUserDetails_{0} {2} where iTransactionId={1})>0
                                    begin                             
                                      delete tCore_AllocateUserDetails_{0} where iTransactionId={1} and  iStatus not in (4,5)
                                    end 
                                ", Common.DataStructs.FConvert.GetYearId(iCompanyId), iTransId[i],strNoLock);

                        DatabaseFactory.ParameterizedSql.Execute(objDB, m_Trans, strSql);
                    }

                    // Runs once after the loop and covers the whole year table, not only the given
                    // ids, so any header without detail rows is deleted, including headers
                    // orphaned earlier.
                    strSql = String.Format(@"delete tCore_AllocateUser_{0} where iHeaderId not in (select distinct iHeaderId from tCore_AllocateUserDetails_{0} {1} )", Common.DataStructs.FConvert.GetYearId(iCompanyId),strNoLock);
                    DatabaseFactory.ParameterizedSql.Execute(objDB, m_Trans, strSql);
                }
                else if (ObjAllocationType == AllocationType.PickListPickStage || ObjAllocationType == AllocationType.PickList || ObjAllocationType == AllocationType.PickOrder || ObjAllocationType == AllocationType.Pick || ObjAllocationType == AllocationType.Putaway || ObjAllocationType == AllocationType.RTO)
                {
                    // Each source id gets its own batch. The target header is the first tCore_Data
                    // header among the target ids. With no targets the list becomes NULL, nothing
                    // matches and @iTargetHeaderId stays null, so the header-scoped checks fail
                    // and the unscoped branches run.
                    for (int i = 0; i < iTransId.ToArray().Count(); i++)
                    {
                        // Only the allocation type whose value is 7 moves quantity: @qty is the
                        // linked fValue sum, taken off status 3 rows and added to a status 0 row,
                        // or to a new one copying a status 3 row's header and user. Example: a
                        // status 3 row at 10/10 with links summing 4 becomes 6/6, and the status 0
                        // row gains 4; with confirmed 3 no row updates, @qty becomes 0 and the
                        // status 0 row gains 0. Other types, or no status 3 rows, just set status
                        // 0 on rows outside 4 and 5. Rows referring to this id through
                        // iToTransactionId are reopened the same way.
                        strSql = String.Format(@"  
                                    Declare @iTargetHeaderId int
                                    Declare @qty decimal(18,3)
                                    Declare @HedId as int,@UserId as int
                                    Select @iTargetHeaderId = (select top 1 iHeaderId from tCore_Data_{0}  where iTransactionId in ({2}))                      
                                    if(select count(*) from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iTargetVoucherHeaderId = @iTargetHeaderId)>0
                                    begin                             
                                        
                                        if({3}=7)
                                        begin                                            
                                            set @qty=(select ISNULL(sum(fValue),0) from tCore_Links_{0} 
                                            where iRefId={1} and iTransactionId in ({2}))
                                            
                                            if(select count(*) from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iStatus=3 and iTargetVoucherHeaderId = @iTargetHeaderId)>0
                                            begin
	                                            update tCore_AllocateUserDetails_{0} set dAllocatedQty=dAllocatedQty-@qty,
	                                            dConfirmedQty=dConfirmedQty-@qty where iTransactionId={1} and iStatus=3 and iTargetVoucherHeaderId = @iTargetHeaderId and dConfirmedQty>=@qty
	                                            if(@@ROWCOUNT=0) set @qty=0

	                                            if(select count(*) from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iStatus=0 and iTargetVoucherHeaderId = @iTargetHeaderId)>0
                                                begin
	                                                update tCore_AllocateUserDetails_{0} set dAllocatedQty=dAllocatedQty+@qty,
	                                                dConfirmedQty=dConfirmedQty+@qty where iTransactionId={1} and iStatus=0 and iTargetVoucherHeaderId = @iTargetHeaderId
                                                end
                                                else
                                                begin
	                                                set @HedId=(select top 1 iHeaderId from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iStatus=3 and iTargetVoucherHeaderId = @iTargetHeaderId)
	                                                set @UserId=(select top 1 iAllocatedUserId from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iStatus=3 and iTargetVoucherHeaderId = @iTargetHeaderId)

	                                                Insert into tCore_AllocateUserDetails_{0} (iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToBinId,iToTransactionId,dAllocatedQty,dConfirmedQty)
	                                                values ({1},@HedId,@UserId,0,0,0,0,@qty,@qty)
                                                end
                                            end
                                            else
											begin
												update tCore_AllocateUserDetails_{0} set iStatus=0 where iTransactionId={1} and iStatus not in (4,5) and iTargetVoucherHeaderId = @iTargetHeaderId
											end
                                        end
                                        else
                                        begin
                                            update tCore_AllocateUserDetails_{0} set iStatus=0 where iTransactionId={1} and iStatus not in (4,5) and iTargetVoucherHeaderId = @iTargetHeaderId
                                        end

                                    end
                                    else if(select count(*) from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1})>0
                                    begin
                                        
                                        if({3}=7)
                                        begin
                                            set @qty=(select ISNULL(sum(fValue),0) from tCore_Links_{0} 
                                            where iRefId={1} and iTransactionId in ({2}))
                                            
                                            if(select count(*) from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iStatus=3)>0
                                            begin
	                                            update tCore_AllocateUserDetails_{0} set dAllocatedQty=dAllocatedQty-@qty,
	                                            dConfirmedQty=dConfirmedQty-@qty where iTransactionId={1} and iStatus=3 and dConfirmedQty>=@qty
	                                            if(@@ROWCOUNT=0) set @qty=0

                                                if(select count(*) from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iStatus=0 )>0
                                                begin
	                                                update tCore_AllocateUserDetails_{0} set dAllocatedQty=dAllocatedQty+@qty,
	                                                dConfirmedQty=dConfirmedQty+@qty where iTransactionId={1} and iStatus=0 
                                                end
                                                else
                                                begin
	                                                set @HedId=(select top 1 iHeaderId from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iStatus=3 )
	                                                set @UserId=(select top 1 iAllocatedUserId from tCore_AllocateUserDetails_{0} {4} where iTransactionId={1} and iStatus=3 )

	                                                Insert into tCore_AllocateUserDetails_{0} (iTransactionId,iHeaderId,iAllocatedUserId,iStatus,iBinId,iToBinId,iToTransactionId,dAllocatedQty,dConfirmedQty)
	                                                values ({1},@HedId,@UserId,0,0,0,0,@qty,@qty)
                                                end            
                                            end
                                            else
											begin
												update tCore_AllocateUserDetails_{0} set iStatus=0 where iTransactionId={1} and iStatus not in (4,5) 
											end
                                        end
                                        else
                                        begin
                                            update tCore_AllocateUserDetails_{0} set iStatus=0 where iTransactionId={1} and iStatus not in (4,5)
                                        end
                                    end

                                    if(select count(*) from tCore_AllocateUserDetails_{0} {4} where iToTransactionId={1} and iTargetVoucherHeaderId = @iTargetHeaderId)>0
                                    begin                             
                                        update tCore_AllocateUserDetails_{0} set iStatus=0 where iToTransactionId={1} and  iStatus not in (4,5) and iTargetVoucherHeaderId = @iTargetHeaderId
                                    end
                                    else if(select count(*) from tCore_AllocateUserDetails_{0} {4} where iToTransactionId={1})>0
                                    begin
                                        update tCore_AllocateUserDetails_{0} set iStatus=0 where iToTransactionId={1} and iStatus not in (4,5)
                                    end", Common.DataStructs.FConvert.GetYearId(iCompanyId), iTransId[i], iToTransId.Length > 0 ? string.Join(",", iToTransId.ToArray()) : "NULL", Convert.ToInt16(ObjAllocationType), strNoLock);
                        // The full batch text goes to DeleteRTS.txt before it runs.
                        Common.DataStructs.FConvert.LogFile("DeleteRTS.txt", strSql.ToString());
                        DatabaseFactory.ParameterizedSql.Execute(objDB, m_Trans, strSql);
                        Common.DataStructs.FConvert.LogFile("DeleteRTS.txt", "Starting Delete ");
                        // Runs after every batch over the whole year table, so it also removes a
                        // status 0 row inserted with a zero @qty, as in the confirmed 3 case
                        // above.
                        string strDelSql = String.Format(" Delete tCore_AllocateUserDetails_{0} where dAllocatedQty=0 ", Common.DataStructs.FConvert.GetYearId(iCompanyId));
                        Common.DataStructs.FConvert.LogFile("DeleteRTS.txt", strDelSql.ToString());
                        DatabaseFactory.ParameterizedSql.Execute(objDB, m_Trans, strDelSql);
                    }
                }
                // Applies to every allocation type once targets exist, and only the first target
                // id is used. A null iToTransId throws either here or while formatting the pick
                // batch, and the method returns false.
                if ((iToTransId.Length > 0))
                {
                    Common.DataStructs.FConvert.LogFile("DeleteServiceCharges.txt", "Starting Delete DeleteServiceCharges ");
                    // Detail charge rows are deleted before the document-level row, both keyed by
                    // the header of that first target transaction. More than one
                    // tWms_SrvcChargesDocWise row for that header makes the equality subquery
                    // raise an error, which ends in false.
                    string strDelSql = String.Format(@" 
                Declare @iHeaderId int = (select iHeaderId from tCore_Data_{0} where iTransactionId={1})
                Delete tWms_SrvcChargesDocWiseDet where iChargeVoucherId=(select iId from  tWms_SrvcChargesDocWise where iHeaderId=@iHeaderId)
                Delete tWms_SrvcChargesDocWise where iHeaderId=@iHeaderId ", Common.DataStructs.FConvert.GetYearId(iCompanyId), iToTransId[0]);
                    Common.DataStructs.FConvert.LogFile("DeleteServiceCharges.txt", strDelSql.ToString());
                    DatabaseFactory.ParameterizedSql.Execute(objDB, m_Trans, strDelSql);
                }
                
            }
            catch (Exception ex)
            {
                // The exception is swallowed with no rollback here; statements that already ran
                // stay pending in m_Trans for the caller to commit or roll back.
                return false;
            }
            // Reached only when every formatted statement executed without an exception.
            return true;
        }
    }
}
