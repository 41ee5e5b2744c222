/*
 * Auto-allocates a warehouse voucher's lines to one employee, reads and updates bin-wise
 * allocation rows, works out a product's reserved stock balance, looks up gate stages and builds
 * the data and column list for a stock-move grid. The mobile save path finds the voucher header
 * and maps the voucher type to an allocation type and a permission menu. It then checks the
 * login's actions, loads the line-wise details with GetAllocationLineWiseDetails and hands one
 * header row and its line rows to SaveAllocateUsersDetailsNew. Most methods get the company
 * database from DatabaseFactory and store it in the class field objDB, which other methods of the
 * partial class also use. The status update runs all its statements on the class field m_Trans, so
 * the statements commit or roll back together. Failures are reported by setting strErrorMsg and
 * returning -1 or null, except LoadMoveDetails, which returns null without a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Focus.Common;
using Focus.Common.DataStructs;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using System.ServiceModel;
using System.Data.OleDb;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        /// <summary>
        /// Allocates every line of one voucher to objAutoAllocationMobileSave.EmployeeId and
        /// returns 1 on success. It returns -1 with strErrorMsg set when the header is missing, the
        /// permission check fails, there are no lines or an exception occurs. A negative result
        /// from SaveAllocateUsersDetailsNew is passed back unchanged.
        /// </summary>
        public int SaveAutoAllocationMobile(AutoAllocationMobileSave objAutoAllocationMobileSave, int iLoginId, ref string strErrorMsg)
        {
            try
            {
                FConvert.LogFile("SaveAutoAllocationMobile.txt", "Started SaveAutoAllocationMobile  " + " voucher type: " + objAutoAllocationMobileSave.Vouchertype + " voucher number: " + objAutoAllocationMobileSave.sVoucherNo + " Employee Id: " + objAutoAllocationMobileSave.EmployeeId + " priority: " + objAutoAllocationMobileSave.Priority + " Group Pick Id: " + objAutoAllocationMobileSave.GroupPickId);
                // The company id picks the database, and FConvert.GetYearId for the same company
                // supplies the suffix of the year-wise tables queried below.
                Database objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(objAutoAllocationMobileSave.CompanyId);
                int iheaderId = 0;
                string strAllocatePerm = "";
                AllocationType eAllocationType = AllocationType.Order;
                using (DbConnection objconn = objDB.CreateConnection())
                {

                    // The voucher type and year are formatted into the text, while the voucher
                    // number goes in as the @sVoucherNo parameter. If several headers match, the
                    // loop keeps the last one read. If none match, iheaderId stays 0.
                    DbCommand cmd = objDB.GetSqlStringCommand(string.Format(@" select iHeaderId from tCore_Header_{0}  where 
                                iVoucherType={1} and sVoucherNo=@sVoucherNo ", FConvert.GetYearId(objAutoAllocationMobileSave.CompanyId), objAutoAllocationMobileSave.Vouchertype));
                    objDB.AddInParameter(cmd, "@sVoucherNo", DbType.String, objAutoAllocationMobileSave.sVoucherNo);
                    IDataReader dr = objDB.ExecuteReader(cmd);
                    while (dr.Read())
                    {
                        iheaderId = Convert.ToInt32(dr["iHeaderId"]);
                    }
                    dr.Close();
                    dr.Dispose();
                    // A header id of 0 or less means the voucher was not found, so nothing is
                    // allocated.
                    if (iheaderId <= 0)
                    {
                        strErrorMsg = "HeaderId not found for selected voucher type and Voucher No.";
                        FConvert.LogFile("SaveAutoAllocationMobile.txt", " HeaderId Not found with Vouchertype " + (int)objAutoAllocationMobileSave.Vouchertype + " and sVoucher:" + objAutoAllocationMobileSave.sVoucherNo);
                        return -1;
                    }
                    // The mask keeps only the high byte of the voucher type, so a type such as
                    // 0x2305 is handled like 0x2300. Each case sets the allocation type and the
                    // menu name used for the permission lookup. Any other high byte keeps Order
                    // with an empty menu name.
                    switch (objAutoAllocationMobileSave.Vouchertype & 0xFF00)
                    {
                        case 0x2300:
                            eAllocationType = AllocationType.Order;
                            strAllocatePerm = "mnuAllocateASNUsersLinewise";
                            break;
                        case 0x2F00:
                            eAllocationType = AllocationType.Count;
                            strAllocatePerm = "mnuAllocateSRUsersLinewise";
                            break;
                        case 0x2B00:
                            eAllocationType = AllocationType.Picklist;
                            strAllocatePerm = "mnuAllocatePLUsersLinewise";
                            break;
                        case 0x2500:
                            eAllocationType = AllocationType.Putaway;
                            strAllocatePerm = "mnuAllocatePAUsersLinewise";
                            break;
                        case 0x2900:
                            eAllocationType = AllocationType.Replenishment;
                            strAllocatePerm = "mnuAllocatePCUsersLinewise";
                            break;
                        case 0x2700:
                            eAllocationType = AllocationType.PackingSlip;
                            strAllocatePerm = "mnuAllocateMVUsersLinewise";
                            break;
                        case 0x2D00:
                            eAllocationType = AllocationType.DispatchRequest;
                            strAllocatePerm = "mnuAllocateDRUsersLinewise";
                            break;
                        default:
                            break;
                    }
                    // Converts the header-level allocation type into the matching body-level
                    // value, which decides below whether bin columns are read for each line. Types
                    // with no case of their own fall back to Order.
                    AllocationTypeBody eAllocationTypeBody = AllocationTypeBody.Order;
                    switch (eAllocationType)
                    {
                        case AllocationType.Count:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.Count);
                                break;
                            }
                        case AllocationType.DispatchRequest:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.DispatchRequest);
                                break;
                            }
                        case AllocationType.Movement:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.Movement);
                                break;
                            }
                        case AllocationType.Order:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.Order);
                                break;
                            }
                        case AllocationType.PackingSlip:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.PackingSlip);
                                break;
                            }
                        case AllocationType.Picklist:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.Picklist);
                                break;
                            }
                        case AllocationType.Putaway:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.Putaway);
                                break;
                            }
                        case AllocationType.Replenishment:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.Replenishment);
                                break;
                            }
                        default:
                            {
                                eAllocationTypeBody = (DataStructs.AllocationTypeBody.Order);
                                break;
                            }
                    }
                    // The permission check runs only for login ids above 1, so ids 1 and below
                    // skip it and go straight to loading the lines.
                    List<int> Actionids = new List<int>();
                    if (iLoginId > 1)
                    {
                        // Looks up the menu id by the menu name chosen above. It then collects the
                        // distinct action ids granted on that menu through every role and profile
                        // linked to the login. With an empty or unknown menu name, @iMenuId is
                        // null and no actions come back.
                        cmd = objDB.GetSqlStringCommand(string.Format(@" 
                                    Declare @iMenuId int=0
                                    set @iMenuId =(select top 1 iMenuId from mCore_Menu where sMenuName ='{1}' )
                                    select distinct iActionId from mSec_Users_Roles UR
                                    join mSec_RolesProfiles RP on RP.iRoleId=UR.iERPRole
                                    join mSec_ProfileDetails PD on PD.iProfileId=RP.iProfileId
                                    where iUserId={0} and PD.iMenuId=@iMenuId ", iLoginId, strAllocatePerm));
                        FConvert.LogFile("SaveAutoAllocationMobile.txt", " Getting ActionIds Query : " + cmd.CommandText);
                        dr = objDB.ExecuteReader(cmd);
                        while (dr.Read())
                        {
                            Actionids.Add(Convert.ToInt32(dr["iActionId"]));
                        }
                        dr.Close();
                        dr.Dispose();

                        // Both action 1 and action 75 must be present. For example, a login
                        // holding only {1, 3} is refused with "No Permissions to Allocate".
                        if (!(Actionids.Contains(1) && Actionids.Contains(75)))
                        {
                            strErrorMsg = "No Permissions to Allocate";
                            FConvert.LogFile("SaveAutoAllocationMobile.txt", " No permissions for User : " + iLoginId);
                            return -1;
                        }
                    }
                    // The filter's user, account and product ids are all set to 0 before the
                    // line-wise details of the header are requested.
                    AllocationDataFilter objAllocationDataFilter = new AllocationDataFilter();
                    objAllocationDataFilter.iUserId = 0;
                    objAllocationDataFilter.iAccountId = 0;
                    objAllocationDataFilter.iProductId = 0;
                    var dsAllocationDetails = GetAllocationLineWiseDetails(objAutoAllocationMobileSave.Vouchertype, iheaderId,
                    false, eAllocationType, false, objAllocationDataFilter, objAutoAllocationMobileSave.CompanyId, strErrorMsg, 0);
                    // Only the first element of the result is read. A null or empty DataArray
                    // means the voucher has no lines to allocate.
                    if (dsAllocationDetails[0].DataArray == null || dsAllocationDetails[0].DataArray.Count() <= 0)
                    {
                        strErrorMsg = "No Data to Allocate";
                        return -1;
                    }
                    List<AllocationLineWise> lstAllocateUsersLinewise = new List<AllocationLineWise>();
                    // Each DataArray row is read by position: column 0 is the transaction id,
                    // column 1 the header id and column 5 the quantity.
                    for (int i = 0; i < dsAllocationDetails[0].DataArray.Count(); i++)
                    {

                        AllocationLineWise objAllocationLinewise = new AllocationLineWise();
                        objAllocationLinewise.TransactionId = Convert.ToInt64(dsAllocationDetails[0].DataArray[i][0]);
                        objAllocationLinewise.HeaderId = Convert.ToInt32(dsAllocationDetails[0].DataArray[i][1]);
                        objAllocationLinewise.Quantity = Convert.ToDecimal(dsAllocationDetails[0].DataArray[i][5]);
                        switch (eAllocationTypeBody)
                        {
                            // For these body types the row also carries bins. Column 8 is the from
                            // bin, column 10 the to bin and column 12 the linked to-transaction
                            // id. Order and any other type leave BinId, ToBinId and
                            // ToTransactionId at their defaults.
                            case AllocationTypeBody.Count:
                            case AllocationTypeBody.DispatchRequest:
                            case AllocationTypeBody.Replenishment:
                            case AllocationTypeBody.PackingSlip:
                            case AllocationTypeBody.Picklist:
                            case AllocationTypeBody.Putaway:
                                {
                                    objAllocationLinewise.BinId = Convert.ToInt32(dsAllocationDetails[0].DataArray[i][8]);
                                    objAllocationLinewise.ToBinId = Convert.ToInt32(dsAllocationDetails[0].DataArray[i][10]);
                                    objAllocationLinewise.ToTransactionId = Convert.ToInt64(dsAllocationDetails[0].DataArray[i][12]);
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }

                        // Every line gets the same employee, so the whole voucher goes to one
                        // user.
                        objAllocationLinewise.AllocatedUserId = objAutoAllocationMobileSave.EmployeeId;
                        lstAllocateUsersLinewise.Add(objAllocationLinewise);
                    }
                    // A single header-level entry is built with LineWiseAllocation set. The group
                    // pick id is converted to a string and the priority to an int, so a priority
                    // that cannot be converted throws and ends in the catch below.
                    List<AllocationData> lstAssignedUsers = new List<AllocationData>();
                    AllocationData objAssignedUsers = new AllocationData();
                    objAssignedUsers.GroupPickId = Convert.ToString(objAutoAllocationMobileSave.GroupPickId);
                    objAssignedUsers.LineWiseAllocation = true;
                    objAssignedUsers.Priority = Convert.ToInt32(objAutoAllocationMobileSave.Priority);
                    objAssignedUsers.UserId = objAutoAllocationMobileSave.EmployeeId;
                    objAssignedUsers.HeaderId = iheaderId;
                    lstAssignedUsers.Add(objAssignedUsers);
                    FConvert.LogFile("SaveAutoAllocationMobile.txt", "Before SaveAllocateUsersDetailsNew  " + " voucher type: " + objAutoAllocationMobileSave.Vouchertype + " voucher number: " + objAutoAllocationMobileSave.sVoucherNo + " Employee Id: " + objAutoAllocationMobileSave.EmployeeId + " priority: " + objAutoAllocationMobileSave.Priority + " Group Pick Id: " + objAutoAllocationMobileSave.GroupPickId);
                    // The header entry, the line list and the allocation type go to
                    // SaveAllocateUsersDetailsNew, and strErrorMsg is passed by reference so its
                    // message reaches the caller.
                    int isave = SaveAllocateUsersDetailsNew(objAutoAllocationMobileSave.CompanyId, lstAssignedUsers, lstAllocateUsersLinewise, eAllocationType, false, ref strErrorMsg, iLoginId);
                    if (isave < 0)
                    {
                        return isave;
                    }
                    return 1;
                }

            }
            catch (Exception exAutoAllocation)
            {
                // Any exception, including a conversion of a DataArray cell, returns the full
                // exception text and -1.
                strErrorMsg = exAutoAllocation.ToString();

                return -1;
            }

        }
        /// <summary>
        /// Returns the allocation rows that have a user (iAllocatedUserId &gt; 0) and the given
        /// status, with from-bin and to-bin details for each. Empty filter arrays and a user id of
        /// 0 or less add no condition. It returns null with strErrorMsg set on an exception.
        /// </summary>
        public List<AllocatedLine> GetAllocatedLinesBinwise(Int32[] iVoucherTypes, string[] sVoucherNos, Int32[] iHeaderIds, Int32 iUserId, AllocationStatus iStatus, Int32 iCompanyId, ref string strErrorMsg)
        {
            try
            {
                Int32 iYearId = FConvert.GetYearId(iCompanyId);
                objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                using (DbConnection objconn = objDB.CreateConnection())
                {
                    var lstAllocatedLines = new List<AllocatedLine>();
                    StringBuilder sbQuery = new StringBuilder();
                    StringBuilder sbCond = new StringBuilder();

                    // When IsMemoryDb is true for the year, the allocation table is read without a
                    // table hint. Otherwise the ReadUncommitted hint is added after its alias.
                    string withNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                    // The inner joins to mCore_Bins and vmCore_Bins keep only rows whose from-bin
                    // and to-bin both exist. The left join on the to-transaction, together with
                    // isnull, turns a missing target line into ToBodyId 0.
                    sbQuery.Append(string.Format(@"
                        select CD.iBodyId,AUD.iAllocatedUserId,AUD.iBinId,B.sName FromBin,isnull(CD2.iBodyId,0) ToBodyId,isnull(AUD.iToBinId,0) iToBinId,B2.sName ToBin,CH.sVoucherNo
                        from tCore_AllocateUserDetails_{0} AUD {2}
                        inner join tCore_Header_{0} CH  on CH.iHeaderId=AUD.iHeaderId 
                        inner join tCore_Data_{0} CD  on AUD.iTransactionId=CD.iTransactionId
                        inner join mCore_Bins B on AUD.iBinId=B.iMasterId
                        inner join vmCore_Bins B2 on AUD.iToBinId=B2.iMasterId
                        left join tCore_Data_{0} CD2  on AUD.iToTransactionId=CD2.iTransactionId
                        where AUD.iAllocatedUserId > 0 and AUD.iStatus={1} ", iYearId, Convert.ToInt16(iStatus), withNoLock));

                    // Numeric filters are joined straight into an IN list. For example, voucher
                    // types {1, 2} become "in (1,2)".
                    if (iVoucherTypes.Count() > 0)
                    {
                        sbCond.Append(string.Format(@" and CH.iVoucherType in ({0})", string.Join(",", iVoucherTypes), (int)Vouchers.VoucherTypeMask));
                    }

                    if (iHeaderIds.Count() > 0)
                    {
                        sbCond.Append(string.Format(" and CH.iHeaderId in ({0})", string.Join(",", iHeaderIds)));
                    }

                    // Each voucher number gets a parameter named @sVoucherNo0, @sVoucherNo1 and so
                    // on. The loop after the command is built binds values under the same indexes,
                    // so the two loops must stay in step.
                    if (sVoucherNos.Length > 0)
                    {
                        List<string> lstVoucherNoParams = new List<string>();
                        for (int iIndex = 0; iIndex < sVoucherNos.Length; iIndex++)
                        {
                            lstVoucherNoParams.Add("@sVoucherNo" + iIndex);
                        }
                        sbCond.Append(string.Format(@" and CH.sVoucherNo in ({0})", string.Join(",", lstVoucherNoParams)));
                    }

                    if (iUserId > 0)
                    {
                        sbCond.Append(string.Format(@" and AUD.iAllocatedUserId={0}", iUserId));
                    }

                    // Results come back sorted by the to-bin's level and then its distance.
                    sbCond.Append(string.Format(" order by B2.ibinLevel,B2.iDistance "));

                    sbQuery.Append(sbCond.ToString());

                    objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                    DbCommand dbCmd = objDB.GetSqlStringCommand(sbQuery.ToString());
                    for (int iIndex = 0; iIndex < sVoucherNos.Length; iIndex++)
                    {
                        objDB.AddInParameter(dbCmd, "@sVoucherNo" + iIndex, DbType.String, sVoucherNos[iIndex]);
                    }
                    IDataReader objreader = objDB.ExecuteReader(dbCmd);

                    while (objreader.Read())
                    {
                        AllocatedLine objAllocatedLine = new AllocatedLine();
                        // ToBodyId and iToBinId are wrapped in isnull in the query, so these
                        // Convert.ToInt32 calls get 0 instead of DBNull. The bin names use
                        // Convert.ToString, which turns DBNull into an empty string.
                        objAllocatedLine.BodyId = Convert.ToInt32(objreader["iBodyId"]);
                        objAllocatedLine.UserId = Convert.ToInt32(objreader["iAllocatedUserId"]);
                        objAllocatedLine.BinId = Convert.ToInt32(objreader["iBinId"]);
                        objAllocatedLine.BinName = Convert.ToString(objreader["FromBin"]);
                        // The UnAllocatd fields carry the target side of the allocation: the
                        // linked to-line, the to-bin id and the to-bin name.
                        objAllocatedLine.UnAllocatdBodyId = Convert.ToInt32(objreader["ToBodyId"]);
                        objAllocatedLine.UnAllocatdBinId = Convert.ToInt32(objreader["iToBinId"]);
                        objAllocatedLine.UnAllocatdBinName = Convert.ToString(objreader["ToBin"]);
                        objAllocatedLine.VoucherNo = Convert.ToString(objreader["sVoucherNo"]);
                        lstAllocatedLines.Add(objAllocatedLine);
                    }
                    objreader.Close();

                    return lstAllocatedLines;

                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return null;
            }
        }
        /// <summary>
        /// Sets the status of allocation rows for each progress entry, all in one database
        /// transaction. It returns the sum of the values ExecuteNonQuery reports. On any exception
        /// it rolls back everything and returns -1 with the exception text.
        /// </summary>
        public int UpdateAllocatedStatusBinwise(AllocationBodyProgress[] objLstAssignedUsers, ref string strErrorMsg, Int32 iCompanyId)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            string stTransaction = "";
            using (DbConnection objconn = objDB.CreateConnection())
            {

                try
                {
                    // The transaction is kept in the class field m_Trans. Each entry's batch runs
                    // on it, and Commit only happens after every entry has run, so one failing
                    // entry undoes the earlier ones.
                    objconn.Open();
                    m_Trans = objconn.BeginTransaction();
                    int count = 0;

                    string withNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                    foreach (AllocationBodyProgress objLinewiseAssignedUsers in objLstAssignedUsers)
                    {
                        // For each entry, the batch finds the line and its header. If a row exists
                        // for that line with iBinId = BinId and iToBinId = FromBinId, it sets the
                        // status there. Otherwise it steps back half the header's line count
                        // (integer division) by serial number and updates that line instead. For
                        // example, with 10 lines and serial 7 it updates serial 2. Rows already at
                        // status 4 or 5 are never changed. A positive target header id also stamps
                        // it on every row of the given line.
                        stTransaction = string.Format(@"
                            
                        Declare  @TransactionId as bigint
                        declare @HeaderId as int
                        select @TransactionId = iTransactionId, @HeaderId=iHeaderId from tCore_Data_{0}  where iTransactionId={1}
            
                        if(select count(*) from tCore_AllocateUserDetails_{0} {6} where iTransactionId=@TransactionId and iBinId={3} and iToBinId={4} )>0
                        begin                             
		                     update tCore_AllocateUserDetails_{0} set iStatus={2} where iTransactionId=@TransactionId and iBinId={3} and iToBinId={4}
                             and  iStatus not in (4,5)                            
                        end

                        else
                        begin                            
                            declare @cnt as int
                            set @cnt=( SELECT count(*) FROM tCore_Data_{0}  where iHeaderId=@HeaderId)
                            set @cnt=@cnt/2

                            declare @index as int=(select iSerialNo from tCore_Data_{0}  where iTransactionId={1} and iHeaderId=@HeaderId)
                            set @index=@index-@cnt
                            set @TransactionId = (select iTransactionId from tCore_Data_{0}  where  iHeaderId=@HeaderId and iSerialNo=@index)

                            update tCore_AllocateUserDetails_{0} set iStatus={2} where iTransactionId=@TransactionId and iBinId={3} and iToBinId={4}
                             and  iStatus not in (4,5)
                        end

                        if({5}>0)
                            begin
                                update tCore_AllocateUserDetails_{0} set iTargetVoucherHeaderId = {5} , iStatus={2} where  iTransactionId={1} and  iStatus not in (4,5)
                            end

                        ", FConvert.GetYearId(iCompanyId), objLinewiseAssignedUsers.TransactionId, Convert.ToInt16(objLinewiseAssignedUsers.Status), objLinewiseAssignedUsers.BinId, objLinewiseAssignedUsers.FromBinId, objLinewiseAssignedUsers.iTargetVoucherHeaderId, withNoLock);


                        // The value returned for each entry's batch is added to the running total
                        // that the method returns.
                        count += objDB.ExecuteNonQuery(m_Trans, System.Data.CommandType.Text, stTransaction);
                    }
                    m_Trans.Commit();
                    return count;
                }
                catch (Exception ex)
                {
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    strErrorMsg = ex.ToString();
                    return -1;
                }
                finally
                {
                    // The connection is closed whether the commit succeeded or the rollback ran.
                    if (objconn.State == ConnectionState.Open)
                    {
                        objconn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the reserved minus released quantity of a product, narrowed by batch, bin or RMA
        /// number according to the reservation settings. It returns -1 when the product id is 0 or
        /// less, which is checked before the connection opens, or on an exception.
        /// </summary>
        public decimal ReservedStockCheck(int iProdId, int iBinId, int iBatchId, string strRMANo, ref string strErrorMsg, Int32 iCompanyId)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            using (DbConnection objConn = objDB.CreateConnection())
            {
                try
                {
                    if (iProdId <= 0)
                    {
                        strErrorMsg = "Product is Mandatory";
                        return -1;
                    }
                    objConn.Open();

                    int iReservationTypeId = 0;
                    bool bReserveByBatchId = false;
                    bool bReserveByBin = false;
                    bool bReserveByRMANo = false;
                    decimal fReservedQty = new decimal();
                    int iYearId = FConvert.GetYearId(iCompanyId);

                    // Reads the product's own reservation type and flags, where IsNull gives 0 or
                    // false when unset. If the product row is not found, all four values keep
                    // their defaults.
                    string sSQL = string.Format(@"Select iMasterId,sName,sCode,IsNull(iReserveType,0) iReservationType,IsNull(bReserveByBatch,0) bReserveByBatch,
                                                         IsNull(bReserveByBin,0) bReserveByBin, IsNull(bReserveByRMA,0) bReserveByRMA, iDefaultBaseUnitName from vmCore_Product 
                                                  Where iMasterId in ({0})  and iTreeId =0 order by sName", iProdId);
                    IDataReader objreader = objDB.ExecuteReader(System.Data.CommandType.Text, sSQL);
                    while (objreader.Read())
                    {
                        iReservationTypeId = Convert.ToInt32(objreader["iReservationType"]);
                        bReserveByBatchId = Convert.ToBoolean(objreader["bReserveByBatch"]);
                        bReserveByBin = Convert.ToBoolean(objreader["bReserveByBin"]);
                        bReserveByRMANo = Convert.ToBoolean(objreader["bReserveByRMA"]);
                    }
                    objreader.Close();

                    // A reservation type of 0 on the product falls back to the company's
                    // StockReservation preference. The batch, bin and RMA flags are read from
                    // preferences only when that preference is ProductLevel. Otherwise the values
                    // read from the product row are kept.
                    if (iReservationTypeId == 0)
                    {
                        sSQL = string.Format(" Select iValue from dbo.cCore_PreferenceVal_{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", iYearId, (int)PreferencesCategory.Inventory, (int)Preferences.StockReservation);
                        iReservationTypeId = Convert.ToInt32(objDB.ExecuteScalar(System.Data.CommandType.Text, sSQL));

                        if (iReservationTypeId == (int)StockReservationType.ProductLevel)
                        {
                            sSQL = string.Format(" Select iValue from dbo.cCore_PreferenceVal_{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", iYearId, (int)PreferencesCategory.Inventory, (int)Preferences.ReserveByBatch);
                            bReserveByBatchId = Convert.ToBoolean(objDB.ExecuteScalar(System.Data.CommandType.Text, sSQL));

                            sSQL = string.Format(" Select iValue from dbo.cCore_PreferenceVal_{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", iYearId, (int)PreferencesCategory.Inventory, (int)Preferences.ReserveByBin);
                            bReserveByBin = Convert.ToBoolean(objDB.ExecuteScalar(System.Data.CommandType.Text, sSQL));

                            sSQL = string.Format(" Select iValue from dbo.cCore_PreferenceVal_{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", iYearId, (int)PreferencesCategory.Inventory, (int)Preferences.ReserveByRMA);
                            bReserveByRMANo = Convert.ToBoolean(objDB.ExecuteScalar(System.Data.CommandType.Text, sSQL));
                        }
                    }

                    StringBuilder sbCond = new StringBuilder();
                    sbCond.Append(string.Format(" where iProduct={0} ", iProdId));
                    // For every type except VoucherLevel, each flag that is on adds one condition:
                    // the batch id is matched against iFullfillTransId, the bin against Res.iBin
                    // and the RMA number against sReferenceNo. VoucherLevel instead filters
                    // Res.iType by the reservation type.
                    if (iReservationTypeId != (int)StockReservationType.VoucherLevel)
                    {
                        if (bReserveByBatchId)
                        {
                            sbCond.Append(string.Format(" and iFullfillTransId={0}  ", iBatchId));
                        }
                        if (bReserveByBin)
                        {
                            sbCond.Append(string.Format(" and Res.iBin={0} ", iBinId));
                        }
                        if (bReserveByRMANo)
                        {
                            sbCond.Append(" and sReferenceNo=@sReferenceNo  ");
                        }
                    }
                    else
                    {
                        sbCond.Append(string.Format(" and Res.iType={0} ", iReservationTypeId));
                    }

                    // Within each product, tag and batch group, rows with bReserveOrRelease 0
                    // count as reserved and all others as released. BalanceQty is reserved minus
                    // released. For example, reserving 10 and 4 and releasing 3 gives 11.
                    sSQL = string.Format(@"Select   iProduct,iInvTag ,Sum(Case When bReserveOrRelease =0 then Res.fQuantity else 0 end) ReservedQty,
                                         Sum(case when bReserveOrRelease= 0 then 0 else Res.fQuantity end) ReleasedQty, 
                                         Sum(case when bReserveOrRelease= 0 then Res.fQuantity else -Res.fQuantity end) BalanceQty ,iSnULL(sBatchNo,'') BatchNo  
                                From     tCore_ReservedStock_{0} Res Join 
		                                 tCore_Data_{0} D On D.iTransactionId = Res.iReqTransactionId Join 
		                                 tCore_Indta_{0} I On I.iBodyId = D.iBodyId 
		                                 Left Join tCore_Batch_{0} B On B.iBatchId = Res.iFullfillTransId 
                                         {1}
                                Group by iProduct,iInvTag,iSnULL(sBatchNo,'') ", iYearId, sbCond.ToString());

                    DbCommand cmdReserved = objDB.GetSqlStringCommand(sSQL);
                    // @sReferenceNo is always bound, with a null RMA number sent as an empty
                    // string, even when the condition above did not use it.
                    objDB.AddInParameter(cmdReserved, "@sReferenceNo", DbType.String, strRMANo ?? "");
                    objreader = objDB.ExecuteReader(cmdReserved);
                    // Rows are grouped by product, tag and batch. The balance of every group is
                    // summed and returned. No rows gives 0.
                    while (objreader.Read())
                    {
                        fReservedQty += Convert.ToDecimal(objreader["BalanceQty"]);
                    }

                    objreader.Close();
                    return fReservedQty;
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.ToString();
                    return -1;
                }
                finally
                {
                    if (objConn.State == ConnectionState.Open)
                    {
                        objConn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the iStage value of each gate whose id is in iGateIds, in the order the database
        /// returns them. Ids with no gate row add nothing. The method returns null with the
        /// exception text on any error.
        /// </summary>
        public int[] GetStageForGateNo(int[] iGateIds, ref string strErrorMsg, Int32 iCompanyId)
        {
            try
            {
                List<int> lstStages = new List<int>();
                objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                using (DbConnection objconn = objDB.CreateConnection())
                {
                    var sbQuery = new StringBuilder();
                    // The gate ids are joined into the IN list. With an empty array the list is
                    // empty, which the database rejects, so the catch returns null.
                    sbQuery.Append(string.Format(" Select iStage from vmWms_Gate where iMasterId in ({0}) ", string.Join<int>(",", iGateIds)));

                    DbCommand dbCmd = objDB.GetSqlStringCommand(sbQuery.ToString());
                    IDataReader dr = objDB.ExecuteReader(dbCmd);


                    while (dr.Read())
                    {
                        lstStages.Add(Convert.ToInt32(dr["iStage"]));
                    }
                    dr.Close();
                }
                return lstStages.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Builds the data rows and the column list for a stock-move grid. Rows are read only when
        /// a from-location is given. Only the first MoveData in the returned array carries the rows
        /// and the columns. It returns null on any exception, and strErrorMsg is never set.
        /// </summary>
        public MoveData[] LoadMoveDetails(Move objMove, int iCompanyId, string strErrorMsg)
        {
            try
            {
                Database objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                List<MoveData> lstMoveData = new List<MoveData>();
                DbCommand cmd = null;
                cmd = objDB.DbProviderFactory.CreateCommand();
                using (DbConnection objconn = objDB.CreateConnection())
                {
                    var sbCond = new StringBuilder();
                    // A from-location id above 0 restricts the rows to stock held in that bin.
                    // Without one, no data query runs at all.
                    if (objMove.iFromLocationId > 0)
                    {
                        sbCond.Append(string.Format(@" where B.iBin={1} ", FConvert.GetYearId(iCompanyId), objMove.iFromLocationId));
                    }
                    MoveData objMoveData = null;
                    cmd.CommandType = CommandType.Text;
                    var sbQuery = new StringBuilder();

                    List<object[]> objdata = new List<object[]>();
                    List<GridCustomization> lstgridview2;
                    if (objMove.iFromLocationId > 0)
                    {
                        // Most columns are fixed placeholders (0 or '') for the grid to fill in.
                        // BaseQty is the absolute value of the bin quantity cast to decimal(18,0),
                        // and only lines with iAuthStatus 1 are included.
                        sbQuery.Append(string.Format(@" select 0 bSelected, iProduct iProductId,P.sCode sProductCode,0 iSkidId,'' sSkidCode,
                        abs(cast(B.fQuantity as decimal(18,0))) BaseQty, T.iUnit Unit, 0 QtyUnitwise, 0 QtyEntry, 0 QtyCalculated,
                        0 ToBin,0 EmployeeId,0 ReserveQty
                        From    tCore_Header_0 H  inner Join                         
                        tCore_Data_0 D  on  H.iHeaderId = D.iHeaderId and D.iAuthStatus=1
                        left join vCore_TranData_0 on vCore_TranData_0.iBodyId=D.iBodyId 
                        inner join tCore_Bins_0 B   on B.iBodyId=D.iBodyId
                        inner join tCore_Indta_0 T  on  T.iBodyId =D.iBodyId
                        inner join mCore_Product P on P.iMasterId=T.iProduct    
                        ", FConvert.GetYearId(iCompanyId), (int)Vouchers.VoucherTypeMask));
                        sbQuery.Append(sbCond.ToString());

                        cmd = objDB.GetSqlStringCommand(sbQuery.ToString());
                        IDataReader dr = objDB.ExecuteReader(cmd);

                        if (dr != null)
                        {
                            while (dr.Read())
                            {
                                // Each row is copied whole into an object array of the reader's
                                // field count. A blank MoveData is added for every row, so the
                                // list has as many entries as there are rows.
                                object[] objFieldValues = new object[dr.FieldCount];
                                dr.GetValues(objFieldValues);
                                objdata.Add(objFieldValues);
                                objMoveData = new MoveData();
                                lstMoveData.Add(objMoveData);
                            }
                        }
                        dr.Close();
                    }
                    // When there are no rows, including the case with no from-location, one blank
                    // MoveData is added so that index 0 exists. Its DataArray is then an empty
                    // array.
                    if (objdata == null || objdata.Count <= 0)
                    {
                        objMoveData = new MoveData();
                        lstMoveData.Add(objMoveData);
                        lstMoveData[0].DataArray = objdata.ToArray();
                    }
                    else
                    {
                        lstMoveData[0].DataArray = objdata.ToArray();
                    }
                    // add columns to second grid
                    sbQuery = new StringBuilder();
                    // Builds the 13 grid columns inline with a union of literal rows. Field ids 1
                    // to 13 and the field names match the 13 columns of the data query above, so
                    // adding or removing a column means changing both queries.
                    sbQuery = sbQuery.Append(string.Format(@" select 1 iFieldId,'bSelected' sInternalFieldName,'bSelected' sFieldName,'Select' sHeaderText								
													union
                                                    Select 2,'iProductId','iProductId','iProductId' 
													union 
                                                    Select 3,'sProductCode','sProductCode', 'Product Code'
													union 
                                                    Select 4,'iSkidId','iSkidId','iSkidId'               
                                                    union 
                                                    Select 5,'sSkidCode','sSkidCode','Skid Code'                                                                                                       
                                                    union
                                                    Select 6,'BaseQty','BaseQty','Base Qty'
                                                    union 
                                                    Select 7,'Unit','Unit','Unit'
                                                    union                                                    
                                                    Select 8,'QtyUnitwise','QtyUnitwise','Unit wise Qty'
                                                    union                                                    
                                                    Select 9,'QtyEntry','QtyEntry','Quantity'
                                                    union                                                    
                                                    Select 10,'QtyCalculated','QtyCalculated','Calculated Qty'
                                                    union 
                                                    Select 11,'ToBin','ToBin','To Bin'
                                                    union
                                                    Select 12,'EmployeeId','EmployeeId','Employee'
                                                    union                                                    
                                                    Select 13,'ReserveQty','ReserveQty','Reserved Qty' ", FConvert.GetYearId(iCompanyId)));
                    cmd = objDB.GetSqlStringCommand(sbQuery.ToString());
                    IDataReader dr1 = objDB.ExecuteReader(cmd);
                    lstgridview2 = new List<GridCustomization>();
                    if (dr1 != null)
                    {
                        while (dr1.Read())
                        {
                            GridCustomization gc = new GridCustomization();
                            // Every column is marked as existing, and the internal field name
                            // selected by the query is not copied.
                            gc.Exist = true;
                            gc.FieldId = Convert.ToInt32(dr1["iFieldId"]);
                            gc.FieldName = Convert.ToString(dr1["sFieldName"]);
                            gc.HeaderText = Convert.ToString(dr1["sHeaderText"]);
                            lstgridview2.Add(gc);
                        }
                    }
                    dr1.Close();
                    cmd.Connection.Close();
                    // The column list is attached only to the first MoveData, next to the data
                    // rows.
                    lstMoveData[0].lstTreeCustomization = lstgridview2;
                    return lstMoveData.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Any exception returns null, and the caller gets no error text.
                return null;
            }
        }
    }
}
