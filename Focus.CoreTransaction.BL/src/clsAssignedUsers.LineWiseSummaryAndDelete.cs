/*
 * Reads and clears per-user allocations of transaction lines, which are stored in year-specific
 * tables whose names end in the year id from FConvert.GetYearId. GetAllocationLineWise sends a
 * request to the carton or the line-detail reader. GetAllocationQtyDetails sums allocated quantity
 * for one line and bin pair, and the two Load methods build the pending-work summary per employee
 * and the document list for one employee. DeleteAllocateUserDetails removes line-level and then
 * header-level allocation rows in one database transaction and writes audit log entries. The
 * methods share the instance fields objDB, m_Connection and m_Trans, set them on each call, and
 * report failure through strErrorMsg with a null or -1 result.
 */
#region Using Directives
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Masters.BL;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.DataStructs;
#endregion

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        /// <summary>
        /// Returns the allocation lines for one header and voucher type, choosing the reader by
        /// ADF.IsCarton; every other argument is passed on unchanged, so both readers see the same
        /// voucher type, header, allocation type, filter, company and language.
        /// </summary>
        public List<AllocationLineWise> GetAllocationLineWise(int iVoucherType, int iHeaderId, bool bAllocated, AllocationType AUType, bool bCustomizationData, AllocationDataFilter ADF, int iCompanyId, ref string strErrorMsg, int iLanguageId)
        {
            // Carton data is read by its own method; every other request uses line detail.
            if (ADF.IsCarton == true)
            {
                return GetAllocationLineWiseDetailsForCarton(iVoucherType, iHeaderId, bAllocated, AUType, bCustomizationData, ADF, iCompanyId, strErrorMsg,iLanguageId);
            }
            else
            {
                return GetAllocationLineWiseDetails(iVoucherType, iHeaderId, bAllocated, AUType, bCustomizationData, ADF, iCompanyId, strErrorMsg, iLanguageId);
            }
        }

        /// <summary>
        /// Returns one object array per (allocated user, status) group for the line, source bin and
        /// target bin in objAllocationLineWise, matched on TransactionId, BinId and ToBinId; a
        /// caller that has to tell users apart gets one row per user and status.
        /// </summary>
        public object[][] GetAllocationQtyDetails(AllocationLineWise objAllocationLineWise, int iCompanyId, ref string strErrorMsg)
        {
            try
            {
                // The database for the company is stored in the objDB field, which other methods
                // of the class also set and clear.
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // The connection created here is disposed when the block ends; the query below
                // runs through objDB.ExecuteReader rather than on this connection.
                using (objDB.CreateConnection())
                {
                    // The year id selects the table suffix; for example, a year id of 5 makes the
                    // query read tCore_AllocateUserDetails_5.
                    int yId = FConvert.GetYearId(iCompanyId);
                    DbCommand objDBCommandWrapper;
                    StringBuilder strSql = new StringBuilder();
                    // The read hint is left out for a memory database and otherwise reads without
                    // taking shared locks, so results may include uncommitted rows.
                    string sReadNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                    // Sums allocated quantity per user and status for one transaction line and bin
                    // pair; only statuses 0 and 2 are included, and each row is grouped by user
                    // and status.
                    strSql.Append(String.Format(@" select isnull(sum(dAllocatedQty),0) dAllocatedQty
                    ,iAllocatedUserId,iStatus from tCore_AllocateUserDetails_{0} AUD {4}
                    where iTransactionId={1} and iBinId={2} and iToBinId={3}
                    and iStatus in (0,2) group by iAllocatedUserId,iStatus ", 
                                                yId,objAllocationLineWise.TransactionId, objAllocationLineWise.BinId, objAllocationLineWise.ToBinId,sReadNoLock));
           
                    List<object[]> lstObjects = new List<object[]>();

                    // The text is built by String.Format from the line's ids, so the ids reach the
                    // SQL as literal numbers rather than as parameters.
                    objDBCommandWrapper = objDB.GetSqlStringCommand(strSql.ToString());
                    // A timeout of 0 lets the command run with no time limit.
                    objDBCommandWrapper.CommandTimeout = 0;
                    IDataReader dataReaderGetSelectedEntity = objDB.ExecuteReader(objDBCommandWrapper); 
               
                      // Each row becomes an object array in column order: quantity, user id,
                      // status. No matching rows gives an empty array, not null.
                      while (dataReaderGetSelectedEntity.Read())
                      {
                          // The array is sized from FieldCount, which is three here for the three
                          // selected columns.
                          object[] arrObj = new object[dataReaderGetSelectedEntity.FieldCount];
                          // GetValues copies the columns in select order; the quantity is never
                          // DBNull because the query wraps the sum in isnull.
                          dataReaderGetSelectedEntity.GetValues(arrObj);
                          lstObjects.Add(arrObj);
                      }
                    
                      // The reader is closed before the array is built, so no reader is left open
                      // on the success path.
                      dataReaderGetSelectedEntity.Close();

                    return lstObjects.ToArray();
                }       
            }
            catch (Exception ex)
            {
                // Any failure is reported through strErrorMsg, and a null return tells the caller
                // it failed.
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds one LoadSummary per employee who has at least one allocation row with status 0,
        /// joining the employee view to the allocation details and to one pending-document subquery
        /// per work type; employees with no status-0 allocation do not appear.
        /// </summary>
        public Focus.CoreTransaction.DataStructs.LoadSummary[] LoadSummaryLinewise(int iCompanyId, ref string strErrorMsg)
        {
            List<Focus.CoreTransaction.DataStructs.LoadSummary> ALSummaryLinewise = new List<Focus.CoreTransaction.DataStructs.LoadSummary>();
            

            try
            {
                // The database reference is kept in objDB and cleared again in the finally block,
                // so every call fetches it anew.
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // The connection is opened into the m_Connection field and closed in finally; the
                // query itself runs through objDB.ExecuteReader, not on this connection.
                m_Connection = objDB.CreateConnection();
                m_Connection.Open();

                // Voucher type codes matched against iVoucherType masked with 65280 (0xFF00), so
                // only the high byte of the voucher type decides which pending bucket a document
                // falls into; for example 8960 is 0x2300.
                int ASNVouchType = 8960, SRAVouchType = 12032, PLVouchType = 11008, PCVouchType = 9472, PAVouchType = 10496, MVVouchType = 9984, DRVouchType= 11520,CCRVouchType=11520;
                // Same read hint rule as in GetAllocationQtyDetails: left out for a memory
                // database, ReadUncommitted otherwise.
                string sReadNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";

                IDataReader dataReaderGetSelectedEntity = null;

                // Counts distinct pending documents per employee for each work type; only
                // allocation rows with iStatus=0 are counted. Joining many subqueries can repeat
                // rows, so the Vol sums can count one line more than once while the distinct
                // counts stay correct.
                string strSQL = string.Format(@"Select tCore_AllocateUserDetails_{0}.iAllocatedUserId, vmPay_Employee.sName EmployeeName,Count(distinct PendingASN.iHeaderId) as PendingASN, 
                                                         Count(distinct PendingSRA.iHeaderId) as PendingSRA, Count(distinct PendingPL.iHeaderId) as PendingPL, 
													                               Count(distinct PendingPC.iHeaderId) as PendingPC, Count(distinct PendingPA.iHeaderId) as PendingPA,Count(distinct PendingMV.iHeaderId) as PendingMV ,
                                                         count(distinct PendingDR.iHeaderId) as PendingDR,
                                                         count(distinct PendingCCR.iHeaderId) as PendingCCR,
		                                                 (IsNull(Sum(PendingASN.Vol),0) + IsNull(Sum(PendingSRA.Vol),0) + IsNull(Sum(PendingPL.Vol),0)
													                            + IsNull(Sum(PendingPC.Vol),0) + IsNull(Sum(PendingPA.Vol),0)+IsNull(Sum(PendingMV.Vol),0)
                                                         +IsNull(Sum(PendingDR.Vol),0)
													 ) as Vol  
                                                         From vmPay_Employee Inner Join
		                                                      tCore_AllocateUserDetails_{0} {10} On tCore_AllocateUserDetails_{0}.iAllocatedUserId=vmPay_Employee.iMasterId Left Join
		                                                        (select tCore_Header_{0}.iHeaderId,abs(sum(tCore_Indta_{0}.fQuantity)) as Vol,tCore_Data_{0}.iTransactionId from tCore_Header_{0} Inner Join
					                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId 
                                                                            Where tCore_Header_{0}.iVoucherType&{6}={1} 
															                            Group By tCore_Header_{0}.iHeaderId ,tCore_Data_{0}.iTransactionId
					                                                        )PendingASN on PendingASN.iTransactionId=tCore_AllocateUserDetails_{0}.iTransactionId Left Join
		                                                        (select tCore_Header_{0}.iHeaderId,abs(sum(tCore_Indta_{0}.fQuantity)) as Vol,tCore_Data_{0}.iTransactionId from tCore_Header_{0} Inner Join
					                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId 
                                                                            Where tCore_Header_{0}.iVoucherType&{6}={2}
															                            Group By tCore_Header_{0}.iHeaderId,tCore_Data_{0}.iTransactionId
					                                                        )PendingSRA on PendingSRA.iTransactionId=tCore_AllocateUserDetails_{0}.iTransactionId Left Join
		                                                        (select tCore_Header_{0}.iHeaderId,abs(sum(B.fQuantity)) as Vol,tCore_Data_{0}.iTransactionId,B.iBin from tCore_Header_{0} Inner Join
					                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId inner join
                                                                            tCore_Bins_{0} B on tCore_Data_{0}.iBodyId=B.iBodyId
                                                                            Where tCore_Header_{0}.iVoucherType&{6}={3} and tCore_Indta_{0}.fQuantity<0
															                            Group By tCore_Header_{0}.iHeaderId ,tCore_Data_{0}.iTransactionId ,B.iBin
					                                                        )PendingPL on PendingPL.iTransactionId=tCore_AllocateUserDetails_{0}.iTransactionId and tCore_AllocateUserDetails_{0}.iBinId=PendingPL.iBin  left join
															                                (select tCore_Header_{0}.iHeaderId,sum(B.fQuantity) as Vol,tCore_Data_{0}.iTransactionId,B.iBin from tCore_Header_{0} Inner Join
					                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId inner join
                                                                            tCore_Bins_{0} B on tCore_Data_{0}.iBodyId=B.iBodyId
                                                                            Where tCore_Header_{0}.iVoucherType&{6}={4} and tCore_Indta_{0}.fQuantity>0
															                            Group By tCore_Header_{0}.iHeaderId ,tCore_Data_{0}.iTransactionId,B.iBin
					                                                        )PendingPC on PendingPC.iTransactionId=tCore_AllocateUserDetails_{0}.iTransactionId and tCore_AllocateUserDetails_{0}.iBinId=PendingPC.iBin left join
															                                (select tCore_Header_{0}.iHeaderId,sum(B.fQuantity) as Vol,tCore_Data_{0}.iTransactionId,B.iBin from tCore_Header_{0} Inner Join
					                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId inner join
                                                                            tCore_Bins_{0} B on tCore_Data_{0}.iBodyId=B.iBodyId
                                                                            Where tCore_Header_{0}.iVoucherType&{6}={5} and tCore_Indta_{0}.fQuantity>0
															                            Group By tCore_Header_{0}.iHeaderId ,tCore_Data_{0}.iTransactionId,B.iBin
					                                                        )PendingPA on PendingPA.iTransactionId=tCore_AllocateUserDetails_{0}.iTransactionId and tCore_AllocateUserDetails_{0}.iBinId=PendingPA.iBin LEFT JOIN
                                                                (select tCore_Header_{0}.iHeaderId,sum(B.fQuantity) as Vol,tCore_Data_{0}.iTransactionId,B.iBin from tCore_Header_{0} Inner Join
					                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId inner join
                                                                            tCore_Bins_{0} B on tCore_Data_{0}.iBodyId=B.iBodyId
                                                                            Where tCore_Header_{0}.iVoucherType&{6}={7} and tCore_Indta_{0}.fQuantity>0
															                            Group By tCore_Header_{0}.iHeaderId ,tCore_Data_{0}.iTransactionId,B.iBin
					                                                        )PendingMV on PendingMV.iTransactionId=tCore_AllocateUserDetails_{0}.iTransactionId and tCore_AllocateUserDetails_{0}.iBinId=PendingMV.iBin LEFT JOIN
                                                                (select tCore_Header_{0}.iHeaderId,sum(B.fQuantity) as Vol,tCore_Data_{0}.iTransactionId,B.iBin from tCore_Header_{0} Inner Join
					                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId inner join
                                                                            tCore_Bins_{0} B on tCore_Data_{0}.iBodyId=B.iBodyId
                                                                            Where tCore_Header_{0}.iVoucherType&{6}={8} and tCore_Indta_{0}.fQuantity>0
															                            Group By tCore_Header_{0}.iHeaderId ,tCore_Data_{0}.iTransactionId,B.iBin
					                                                        )PendingDR on PendingDR.iTransactionId=tCore_AllocateUserDetails_{0}.iTransactionId and tCore_AllocateUserDetails_{0}.iBinId=PendingDR.iBin LEFT JOIN
					                                      
                                                                (select tCore_Header_{0}.iHeaderId,abs(sum(tCore_Indta_{0}.fQuantity)) as Vol,tCore_Data_{0}.iTransactionId from tCore_Header_{0} Inner Join
					                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId 
                                                                            Where tCore_Header_{0}.iVoucherType&{6}={1} 
															                            Group By tCore_Header_{0}.iHeaderId ,tCore_Data_{0}.iTransactionId
					                                                        )PendingCCR on PendingCCR.iTransactionId=tCore_AllocateUserDetails_{0}.iTransactionId


Where tCore_AllocateUserDetails_{0}.iStatus=0 Group By vmPay_Employee.sName,tCore_AllocateUserDetails_{0}.iAllocatedUserId", FConvert.GetYearId(iCompanyId), ASNVouchType, SRAVouchType, PLVouchType, PAVouchType, PCVouchType, 65280, MVVouchType, DRVouchType, CCRVouchType,sReadNoLock);

                // The finished SQL string runs as plain text; the year id, the voucher codes, the
                // mask and the read hint are all placed into it by the string.Format call above.
                dataReaderGetSelectedEntity = objDB.ExecuteReader(CommandType.Text, strSQL.ToString());                   

                Focus.CoreTransaction.DataStructs.LoadSummary objAUDSummary = null;

                while (dataReaderGetSelectedEntity.Read())
                {
                    // A new LoadSummary is created for every row, so the entries in the list never
                    // share an instance.
                    objAUDSummary = new Focus.CoreTransaction.DataStructs.LoadSummary();

                    // iAllocatedUserId comes from an inner join on the allocation table, so it is
                    // present on every row and Convert.ToInt32 receives a value.
                    objAUDSummary.UserId = Convert.ToInt32(dataReaderGetSelectedEntity["iAllocatedUserId"]);
                    objAUDSummary.EmployeeName = dataReaderGetSelectedEntity["EmployeeName"].ToString();
                    // COUNT(distinct ...) never returns NULL, so these pending counts convert
                    // directly and are 0 for a work type with no matching documents.
                    objAUDSummary.PendingASN = Convert.ToInt32(dataReaderGetSelectedEntity["PendingASN"]);
                    objAUDSummary.PendingSRA = Convert.ToInt32(dataReaderGetSelectedEntity["PendingSRA"]);
                    objAUDSummary.PendingPL = Convert.ToInt32(dataReaderGetSelectedEntity["PendingPL"]);
                    // The PendingPC column is stored in PendingREP.
                    objAUDSummary.PendingREP = Convert.ToInt32(dataReaderGetSelectedEntity["PendingPC"]);
                    objAUDSummary.PendingPA = Convert.ToInt32(dataReaderGetSelectedEntity["PendingPA"]);
                    objAUDSummary.PendingMV = Convert.ToInt32(dataReaderGetSelectedEntity["PendingMV"]);
                    objAUDSummary.PendingDR = Convert.ToInt32(dataReaderGetSelectedEntity["PendingDR"]);
                    // The PendingCCR subquery filters on {1}, so this count follows the ASN
                    // documents, and its volume is not added to Vol.
                    objAUDSummary.PendingCCR = Convert.ToInt32(dataReaderGetSelectedEntity["PendingCCR"]);
                    // Vol is never null here because each summed part is wrapped in IsNull, and an
                    // employee with no matching documents gets 0.
                    objAUDSummary.Vol = Convert.ToDecimal(dataReaderGetSelectedEntity["Vol"]);
                    ALSummaryLinewise.Add(objAUDSummary);
                }
           
                // The reader is closed before the array is returned; the finally block then closes
                // m_Connection as well.
                dataReaderGetSelectedEntity.Close();
               

                // An empty array, not null, is returned when no employee has status-0 allocations;
                // null is returned only from the SqlException path.
                return ALSummaryLinewise.ToArray();
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught here; any other exception still runs the finally
                // block and then passes to the caller.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // The finally block closes m_Connection and clears objDB on success and on error
                // alike.
                if (m_Connection != null)
                {
                    m_Connection.Close();
                }
                objDB = null;
            }
        }

        /// <summary>
        /// Lists the document lines allocated to employee iEmpId that still have status 0, one
        /// LoadEmpDocDetails per matching bin row; a document with several lines or bins appears
        /// once for each, because the query does no grouping.
        /// </summary>
        public Focus.CoreTransaction.DataStructs.LoadEmpDocDetails[] LoadDetailsbyEmpIdLinewise(int iCompanyId, ref string strErrorMsg, int iEmpId)
        {
            List<Focus.CoreTransaction.DataStructs.LoadEmpDocDetails> EmpLinewiseDetails = new List<Focus.CoreTransaction.DataStructs.LoadEmpDocDetails>();
            

            try
            {
                // As in LoadSummaryLinewise, objDB and m_Connection are set here and released in
                // finally.
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                m_Connection = objDB.CreateConnection();
                m_Connection.Open();                

                IDataReader dataReaderGetSelectedEntity = null;
                // For a memory database the hint is a single space, so the table alias slot in the
                // join stays empty.
                string sReadNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";

                // Lists one row per bin line of every document line allocated to the employee with
                // status 0; Vol is the absolute bin quantity, so issues and receipts both show as
                // positive.
                string strSQL = string.Format(@"select tCore_Header_{0}.iHeaderId,tCore_Header_{0}.sVoucherNo DocNo,abs(B.fQuantity) as Vol 
                                                         From tCore_Header_{0} Inner Join
					                                          tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                          tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId Inner Join
                                                              tCore_Bins_{0} B on tCore_Data_{0}.iBodyId=B.iBodyId
					                                          inner join tCore_AllocateUserDetails_{0} {2} On tCore_AllocateUserDetails_{0}.iTransactionId=tCore_Data_{0}.iTransactionId and B.iBin=tCore_AllocateUserDetails_{0}.iBinId
					                                     Where tCore_AllocateUserDetails_{0}.iAllocatedUserId={1} and tCore_AllocateUserDetails_{0}.iStatus=0 ", FConvert.GetYearId(iCompanyId), iEmpId, sReadNoLock);

                // iEmpId is formatted into the SQL text as a number, so only rows for that user
                // with iStatus=0 come back.
                dataReaderGetSelectedEntity = objDB.ExecuteReader(CommandType.Text, strSQL.ToString());

                Focus.CoreTransaction.DataStructs.LoadEmpDocDetails objAUDDetails = null;

                while (dataReaderGetSelectedEntity.Read())
                {
                    // A fresh object is created per row, so each list entry holds its own values.
                    objAUDDetails = new Focus.CoreTransaction.DataStructs.LoadEmpDocDetails();   
                    
                    objAUDDetails.HeaderId = Convert.ToInt32(dataReaderGetSelectedEntity["iHeaderId"]);
                    // sVoucherNo is read into DocNo with ToString, so a DBNull value becomes an
                    // empty string.
                    objAUDDetails.DocNo = dataReaderGetSelectedEntity["DocNo"].ToString();
                    // Both dates are filled with the current date, not with values read from the
                    // database.
                    objAUDDetails.ReceivingDate = Convert.ToInt64(Date.DateToInt(DateTime.Now));
                    objAUDDetails.PickDate = Convert.ToInt64(Date.DateToInt(DateTime.Now));
                    // Vol is abs(B.fQuantity) from the query; for example, a bin quantity of -12
                    // is shown as 12.
                    objAUDDetails.Vol = Convert.ToDecimal(dataReaderGetSelectedEntity["Vol"]);
                    EmpLinewiseDetails.Add(objAUDDetails); 
                }

                dataReaderGetSelectedEntity.Close();

                // An employee with no status-0 allocations gets an empty array, not null.
                return EmpLinewiseDetails.ToArray();
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught; other exceptions pass to the caller after the
                // finally block runs.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (m_Connection != null)
                {
                    m_Connection.Close();
                }
                objDB = null;
            }
        }
       
        /// <summary>
        /// Deletes allocations in two passes inside one transaction: first per line in
        /// lstLineWiseBodyDet, then per header in objLstAssignedUsers. It returns 0 after the
        /// commit, or -1 on any exception, with the same -1 stored in iErrorNo and the exception
        /// text in strErrorMsg. Either list may be empty, and then its pass does nothing.
        /// </summary>
        public int DeleteAllocateUserDetails(List<AllocationData> objLstAssignedUsers, List<AllocationLineWise> lstLineWiseBodyDet, int iCompanyId, ref int iErrorNo, ref string strErrorMsg, AllocationType AUType, bool bDeleteWithTransId = false)
        {
            // objUtilities writes the audit entries; it is replaced by a new instance after each
            // header's delete, before the second log call.
            Utilities objUtilities = new Utilities();
            SecurityLog objSecLog = new SecurityLog();
            // iRowCnt starts at 0 and is passed to every UpdateLog call and updated from its
            // result, so each log call receives the previous call's value.
            int iRowCnt = 0;    
            // objDB is set here and is not cleared by this method, unlike the Load methods.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strSQL = "";

            // The using block disposes con on exit, and the finally block below also closes it
            // when it is still open.
            using (DbConnection con = objDB.CreateConnection())
            {
                try
                {
                    con.Open();
                    // The transaction is opened on con and the deletes below run in m_Trans; the
                    // log writes go through calls that are not handed m_Trans, so the commit does
                    // not cover them.
                    m_Trans = con.BeginTransaction();

                    
                    // ScreenId tags the audit log entry with the screen for this allocation type;
                    // any type not listed leaves it at its default.
                    if (AUType == AllocationType.ASN)
                    {
                        objSecLog.ScreenId = 17;
                    }
                    else if (AUType == AllocationType.VoucherReceipt)
                    {
                        objSecLog.ScreenId = 18;
                    }
                    else if (AUType == AllocationType.VoucherIssue)
                    {
                        objSecLog.ScreenId = 19;
                    }
                    else if (AUType == AllocationType.InwardOutward)
                    {
                        objSecLog.ScreenId = 6;
                    }
                    else if (AUType == AllocationType.Pickling)
                    {
                        objSecLog.ScreenId = 20;
                    }
                    else if (AUType == AllocationType.CycleCount)
                    {
                        objSecLog.ScreenId = 21;
                    }
                    else if (AUType == AllocationType.Movement)
                    {
                        objSecLog.ScreenId = 22;
                    }
                    else if (AUType == AllocationType.Bucketing)
                    {
                        objSecLog.ScreenId = 23;
                    }
                    else if (AUType == AllocationType.PutAway)
                    {
                        objSecLog.ScreenId = 29;
                    }

                    // With bDeleteWithTransId set, every allocation row where the line is either
                    // the source or the target transaction is removed, whatever its header or bin.
                    if (bDeleteWithTransId == true)
                    {
                        // The loop runs from 0 to Count-1, so an empty list runs no deletes; a
                        // null list throws, which the catch turns into a -1 return.
                        for (int i = 0; i <= lstLineWiseBodyDet.Count - 1; i++)
                        {
                            //Start (strSQL)
                            strSQL = String.Format(@" Delete tCore_AllocateUserDetails_{0} where (iTransactionId={1}  OR iToTransactionId={1})
                        Delete tCore_AllocateUser_{0} where iHeaderId not in (select iHeaderId from tCore_AllocateUserDetails_{0}) "
                                                           , FConvert.GetYearId(iCompanyId), lstLineWiseBodyDet[i].TransactionId, lstLineWiseBodyDet[i].HeaderId, lstLineWiseBodyDet[i].BinId);

                            // Each batch runs inside m_Trans, so its effect becomes permanent only
                            // at the Commit below. The second statement removes any
                            // tCore_AllocateUser header that no longer has detail rows.
                            objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSQL);
                            //END (strSQL)
                        }
                    }
                    else
                    {
                        // Without bDeleteWithTransId, a delete matches transaction, header and bin
                        // together, so only the given bin's rows for that line go, and ToBinId
                        // plays no part.
                        for (int i = 0; i <= lstLineWiseBodyDet.Count - 1; i++)
                        {
                            //Start (strSQL)
                            strSQL = String.Format(@" Delete tCore_AllocateUserDetails_{0} where iTransactionId={1} and iHeaderId={2} and iBinId={3} 
                        Delete tCore_AllocateUser_{0} where iHeaderId not in (select iHeaderId from tCore_AllocateUserDetails_{0}) "
                                                           , FConvert.GetYearId(iCompanyId), lstLineWiseBodyDet[i].TransactionId, lstLineWiseBodyDet[i].HeaderId, lstLineWiseBodyDet[i].BinId);

                            // This runs in m_Trans like the other branch and applies the same
                            // orphan-header cleanup after each line's delete.
                            objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSQL);
                            //END (strSQL)
                        }
                    }

                    // For each header, one log entry is written before the delete and one after
                    // it, and iRowCnt is carried from one UpdateLog call to the next.
                    foreach (AllocationData objAssignedUsers in objLstAssignedUsers)
                    {
                        // The fields set here are reused by the second UpdateLog call below, which
                        // changes only ActionType.
                        objSecLog.ActionId = LogActions.Modify;
                        objSecLog.ActionType = AuditActionType.Update;
                        objSecLog.IntVal = 0;
                        objSecLog.LogId = LogId;
                        objSecLog.ModuleId = MenuTypes.EMPCommon;
                        objSecLog.Source = iActionSource;
                        // RecordId ties both log entries to the header whose allocations are
                        // deleted next.
                        objSecLog.RecordId = objAssignedUsers.HeaderId;
                        // The first entry is logged with ActionType Update before the header's
                        // rows are deleted.
                        iRowCnt = objUtilities.UpdateLog(objSecLog, iCompanyId, iRowCnt, m_objCalType);

                        //Start (strSQL)
                        strSQL = String.Format(@" Delete tCore_AllocateUser_{0} where iHeaderId={1} 
                                               Delete tCore_AllocateUserDetails_{0} where iHeaderId={1}  and iStatus in (0,2)  "
                                                   , FConvert.GetYearId(iCompanyId), objAssignedUsers.HeaderId);

                        // The header row is always deleted, but only detail rows with status 0 or
                        // 2 are removed, so detail rows with other statuses stay in
                        // tCore_AllocateUserDetails for that header.
                        objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSQL);
                        //END (strSQL)
                        objUtilities = new Utilities();

                        //UpdateLog End Activity
                        objSecLog.ActionId = LogActions.Modify;
                        // The second entry keeps ModuleId, ScreenId, RecordId and the other fields
                        // from the first and differs only in ActionType, which is now Insert.
                        objSecLog.ActionType = AuditActionType.Insert;

                        // The returned row count replaces iRowCnt and is carried into the next
                        // header's first UpdateLog call.
                        iRowCnt = objUtilities.UpdateLog(objSecLog, iCompanyId, iRowCnt, m_objCalType);                        
                    }

                    // Commit happens only after both passes and all log calls have finished; an
                    // exception at any earlier step skips it, and the method returns through the
                    // catch block.
                    m_Trans.Commit();
                    // 0 is returned on success, and iErrorNo is not changed on this path.
                    return 0;

                }
                catch (Exception ex)
                {
                    // The full exception text is returned and -1 is stored in iErrorNo; the
                    // transaction is not committed on this path.
                    strErrorMsg = ex.ToString();
                    // The assignment stores -1 in iErrorNo and also returns -1 as the method
                    // result.
                    return iErrorNo = -1;
                }
                finally
                {
                    // The connection is closed here in every case, including after an error.
                    if (con.State == ConnectionState.Open)
                    {
                        // Closing the connection here runs before the using block disposes it,
                        // whether the method returns 0 or -1.
                        con.Close();
                    }
                }
            }

        }
    }
}
