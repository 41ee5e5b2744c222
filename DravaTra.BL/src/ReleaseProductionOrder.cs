/*
 * Releases production orders and job orders. It reads production order hierarchies and open
 * outsourced orders, posts vouchers through the Focus.Transactions library, and records job
 * orders, partial-release rows, status changes and skill allocations in MRP tables named with the
 * company suffix. Release rows take the path SaveReleaseProductionOrderData → PostingReleaseorder
 * (one voucher per vendor group) → SaveReleaseProductionOrderDetails, which runs on the connection
 * and transaction held in the instance fields. Job orders take the path
 * SaveReleaseJobOrderAndPosting → PostingToJobOrderVoucher → SaveReleaseJobOrderDetails, which
 * opens its own connection. Both posting methods append to lstVoucherNos and
 * m_dictVoucherTransIds, which the detail saves later read by voucher and row position, so posting
 * must come first on the same instance. The remaining helpers build issue vouchers for materials
 * and compare stock with quantities already committed to released and in-progress orders.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Transactions.DataStructs;

namespace DravaTra.BL
{
    public class ReleaseProductionOrder
    {
        /// <summary>
        /// Assigned by SaveReleaseProductionOrderData and passed by reference to
        /// SaveReleaseProductionOrderDetails. Most other methods declare a local Database of the
        /// same name that hides this field.
        /// </summary>
        Database db;
        /// <summary>
        /// Connection opened by SaveReleaseProductionOrderData inside a using block. It stays open
        /// through the vendor postings and the detail save, and is closed in that method's finally.
        /// </summary>
        DbConnection dbCon = null;
        /// <summary>
        /// Transaction begun on dbCon by SaveReleaseProductionOrderData.
        /// SaveReleaseProductionOrderDetails executes its statements against it and commits it on
        /// success. On failure SaveReleaseProductionOrderData rolls it back.
        /// </summary>
        DbTransaction Trans = null;
        /// <summary>
        /// Command object reused for each statement in SaveReleaseProductionOrderDetails. Every
        /// statement replaces it, so it holds no state between steps.
        /// </summary>
        DbCommand sqlCmd = null;
        bool bWriteLog = FConvert.ContainsLog();
        /// <summary>
        /// Built once when the instance is created, from the day, month and year, each formatted
        /// with at least two digits. The 5th of March gives a name that starts "MRP10503" and ends
        /// with the four-digit year and ".txt". A long-lived instance keeps logging to the file for
        /// the day it was created.
        /// </summary>
        string strLogFile = string.Format("MRP1{0:d2}{1:d2}{2:d2}.txt", System.DateTime.Now.Day, System.DateTime.Now.Month, System.DateTime.Now.Year);
        /// <summary>
        /// Voucher numbers posted through this instance, in posting order. No method here clears
        /// the list, so each save call passes every voucher posted earlier on the same instance to
        /// its detail save and deletion loop.
        /// </summary>
        List<string> lstVoucherNos = new List<string>();
        /// <summary>
        /// Transaction ids of each voucher posted through this instance, keyed by voucher number.
        /// </summary>
        Dictionary<string, long[]> m_dictVoucherTransIds = new Dictionary<string, long[]>();
        /// <summary>
        /// Rows of the vendor group most recently selected by SaveReleaseProductionOrderData. Those
        /// rows are passed to PostingReleaseorder and then stamped with the voucher number.
        /// </summary>
        ReleaseProductionOrderData[] arrSaveReleaseProductionOrderFiltered = null;
        /// <summary>
        /// Number of the last voucher posted by PostingReleaseorder or PostingRaiseIndentToStore.
        /// SaveReleaseProductionOrderData copies it onto the rows of the group that was just
        /// posted.
        /// </summary>
        string strVchNo = "";
        /// <summary>
        /// Copied into sError when SaveReleaseProductionOrderDetails returns false.
        /// </summary>
        string strErrorMessage = string.Empty;
        /// <summary>
        /// Ids of the tMRP_JobOrder headers inserted by SaveReleaseJobOrderDetails on this
        /// instance. SaveReleaseJobOrderAndPosting returns this list, and its result is true only
        /// when the list is non-empty.
        /// </summary>
        List<int> m_lstJobOrderIds = new List<int>();
        /// <summary>
        /// Returns every order in the hierarchy rooted at iProductionOrderId, with actual, released
        /// and remaining quantities. Quantity-to-release, cost price and job rate start at zero.
        /// Any exception makes the method return null instead of an empty list, so callers must
        /// tell the two apart.
        /// </summary>
        public List<ReleaseProductionOrderData> GetReleaseProductionOrderData(long iProductionOrderId, int iCompanyId)
        {
            List<ReleaseProductionOrderData> lstReleaseProductionOrder = new List<ReleaseProductionOrderData>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            DbCommand cmd = null;
            try
            {
                string strSQL = "";
                // Reads the module flags for the company's current year. The bit tested on the
                // next line decides which of the two queries below runs and whether
                // ScheduledQuantity is read.
                int ModImplemented = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));
                // A single-bit test. Any other bits in iModulesImplemented do not change the
                // result.
                bool IndentCapacity = ((ModImplemented & 131072) > 0);
                if (IndentCapacity)
                {
                    // With the bit set, rows with bOutSource = 1 are kept, because the filter is
                    // commented out inside the SQL, and a ScheduledQuantity column is added. For
                    // each schedule, allocated fQty is first summed per node and then the largest
                    // node total is taken. Nodes summing to 10 and 6 give ScheduledQuantity 10.
                    // Partial releases are summed per order before the join, so several release
                    // rows never duplicate a hierarchy row. For example, Quantity 100 with
                    // releases of 30 and 20 gives ReleasedQuantity 50 and RemainingQty 50.
                    strSQL = string.Format(@"Select a.MaterialID,isnull( a.iMainProdID,0) as iParentId,a.Master_Id as iChildId,a.iMainProdID as MainProdId,a.Master_Id as MasterId,a.ProductionOrderNo as ProductionOrderName,
                                        a.ProductName as ProductName,a.ProductCode as ProductCode, a.Quantity as ActualQuantity,
                                        Isnull(tMRP_PartialReleasedProdOrd{0}.fQuantity,0) as ReleasedQuantity,(a.Quantity - Isnull(tMRP_PartialReleasedProdOrd{0}.fQuantity,0)) as RemainingQty,
                                        0 as QuantityToRelease,
                                        IsNULL(a.bOutSource,0) as OutSource,0.0000 CostPrice,0.0000 JobRate,
                                        a.iDueDate as DueDate,
                                        Isnull(a.iOrderStartDt,0) as OrderStartDate,
                                        Isnull(a.iOrderEndDt,0) as OrderEndDate,0 Vendor,
                                        [dbo].[fMRP_GetMainProductionOrderId{0}]({1}) as MainProdOrderID,a.iWareHouseID as WareHouseID,a.iVendorID as VendorID,a.sRefOrderNo,a.iOrderStatus,a.lvl,isnull(ScheduledQuantity,0) ScheduledQuantity From fnMR_GetCompleteProductionOrderHierarchy{0}(({1})) as a
                                         left outer join [vmCore_product] on a.MaterialID = [vmCore_product].iMasterId And vmCore_Product.iTreeId = 0
                                         left outer join (Select SUM(tMRP_PartialReleasedProdOrd{0}.fQuantity) as fQuantity,iProdOrderId from tMRP_PartialReleasedProdOrd{0} group by iProdOrderId) as tMRP_PartialReleasedProdOrd{0} on a.Master_Id=[tMRP_PartialReleasedProdOrd{0}].iProdOrderId
                                        left join(select MAX(ScheduledQuantity) ScheduledQuantity,iScheduleId 
                                        from
                                        (select ISNULL( sum(tMrp_AllocDetails{0}.fQty),0) ScheduledQuantity,tMrp_AllocDetails{0}.iScheduleId,tMrp_AllocDetails{0}.iNodeNo
                                        from tMrp_AllocHeader{0} 
                                        inner join tMrp_AllocDetails{0} on  tMrp_AllocHeader{0}.iScheduleId=tMrp_AllocDetails{0}.iScheduleId 
                                        group by tMrp_AllocDetails{0}.iScheduleId,tMrp_AllocDetails{0}.iNodeNo) ScheduleQtyDetails
                                        group by iScheduleId) SCH
                                        on SCH.iScheduleId=a.iScheduleID
                                        --where bOutSource<>1;
                                        ", FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                }
                else
                {
                    // Without the bit the query has no schedule join and keeps only rows whose
                    // bOutSource is not 1. Outsourced orders are therefore left out of this list.
                    strSQL = string.Format(@"Select a.MaterialID,isnull( a.iMainProdID,0) as iParentId,a.Master_Id as iChildId,a.iMainProdID as MainProdId,a.Master_Id as MasterId,a.ProductionOrderNo as ProductionOrderName,
                                        a.ProductName as ProductName,a.ProductCode as ProductCode, a.Quantity as ActualQuantity,
                                        Isnull(tMRP_PartialReleasedProdOrd{0}.fQuantity,0) as ReleasedQuantity,(a.Quantity - Isnull(tMRP_PartialReleasedProdOrd{0}.fQuantity,0)) as RemainingQty,
                                        0 as QuantityToRelease,
                                        IsNULL(a.bOutSource,0) as OutSource,0.0000 CostPrice,0.0000 JobRate,
                                        a.iDueDate as DueDate,
                                        Isnull(a.iOrderStartDt,0) as OrderStartDate,
                                        Isnull(a.iOrderEndDt,0) as OrderEndDate,0 Vendor,
                                        [dbo].[fMRP_GetMainProductionOrderId{0}]({1}) as MainProdOrderID,a.iWareHouseID as WareHouseID,a.iVendorID as VendorID,a.sRefOrderNo,a.iOrderStatus,a.lvl From fnMR_GetCompleteProductionOrderHierarchy{0}(({1})) as a
                                         left outer join [vmCore_product] on a.MaterialID = [vmCore_product].iMasterId And vmCore_Product.iTreeId = 0
                                         left outer join (Select SUM(tMRP_PartialReleasedProdOrd{0}.fQuantity) as fQuantity,iProdOrderId from tMRP_PartialReleasedProdOrd{0} group by iProdOrderId) as tMRP_PartialReleasedProdOrd{0} on a.Master_Id=[tMRP_PartialReleasedProdOrd{0}].iProdOrderId  where bOutSource<>1;"
                                , FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                }
                             
                cmd = db.GetSqlStringCommand(strSQL.ToString());
                IDataReader reader = db.ExecuteReader(cmd);

                while (reader.Read())
                {
                    ReleaseProductionOrderData releaseProductionOrder = new ReleaseProductionOrderData();
                    // iChildId, iMasterId and iProdOrderId are all read from Master_Id. iParentId
                    // falls back to 0 through isnull, which marks the root of the hierarchy.
                    releaseProductionOrder.iChildId = Convert.ToInt32(reader["iChildId"]);
                    releaseProductionOrder.iParentId = Convert.ToInt32(reader["iParentId"]);
                    // MainProdId is read without the isnull used for iParentId. A NULL value makes
                    // Convert.ToInt64 throw, and the catch then returns null for the whole list.
                    releaseProductionOrder.iMainProdId = Convert.ToInt64(reader["MainProdId"]);
                    releaseProductionOrder.iMasterId = Convert.ToInt32(reader["MasterId"]);
                    releaseProductionOrder.iProdOrderId = Convert.ToInt64(reader["MasterId"]);
                    releaseProductionOrder.sProductionOrder = Convert.ToString(reader["ProductionOrderName"]);
                    releaseProductionOrder.sProductName = Convert.ToString(reader["ProductName"]);
                    releaseProductionOrder.sProductcode = Convert.ToString(reader["ProductCode"]);
                    releaseProductionOrder.dActualQuantity = Convert.ToDecimal(reader["ActualQuantity"]);
                    releaseProductionOrder.dReleasedQty = Convert.ToDecimal(reader["ReleasedQuantity"]);
                    releaseProductionOrder.dRemainingQty = Convert.ToDecimal(reader["RemainingQty"]);
                    // These four values are constants in the SELECT, so every row starts with zero
                    // quantity to release, zero cost and zero job rate.
                    releaseProductionOrder.dQuantityToRelease = Convert.ToDecimal(reader["QuantityToRelease"]);
                    releaseProductionOrder.bOutSource = Convert.ToBoolean(reader["OutSource"]);
                    releaseProductionOrder.dCostPrice = Convert.ToDecimal(reader["CostPrice"]);
                    releaseProductionOrder.dJobRate = Convert.ToDecimal(reader["JobRate"]);
                    // The due date and the order start and end dates are integer-encoded dates.
                    // The start and end dates default to 0 through isnull.
                    releaseProductionOrder.dtDueDate = Convert.ToInt32(reader["DueDate"]);
                    releaseProductionOrder.sRefOrderNo = Convert.ToString(reader["sRefOrderNo"]);

                    releaseProductionOrder.OrderStartDt = Convert.ToInt64(reader["OrderStartDate"]);
                    releaseProductionOrder.OrderEndDt = Convert.ToInt64(reader["OrderEndDate"]);
                    releaseProductionOrder.iVendorId = Convert.ToInt32(reader["VendorID"]);
                    releaseProductionOrder.iProductId = Convert.ToInt32(reader["MaterialID"]);
                    releaseProductionOrder.iOrderStatus = Convert.ToInt32(reader["iOrderStatus"]);
                    releaseProductionOrder.iLevel = Convert.ToInt32(reader["lvl"]);

                    #region Capacity Planning
                    // ScheduledQuantity exists only in the query chosen when the bit is set.
                    // Reading it without that guard would throw on the other query.
                    if (IndentCapacity)
                    {
                        releaseProductionOrder.dScheduledQty = Convert.ToDecimal(reader["ScheduledQuantity"]);
                    }
                    #endregion

                    lstReleaseProductionOrder.Add(releaseProductionOrder);
                }

                // The reader is closed only on the successful path. After an exception only the
                // finally block acts on the connection.
                reader.Close();
                return lstReleaseProductionOrder;
            }
            catch (Exception)
            {
                // Any failure, including a missing column or a NULL that cannot be converted, is
                // reported as null without logging.
                return null;
            }
            finally
            {
                // Closes the connection attached to the command if the read left it open.
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns the tree position of each order in the hierarchy rooted at iProductionOrderId:
        /// its tree id, its parent's tree id, its level and its status. Any exception makes it
        /// return null.
        /// </summary>
        public List<ReleasePrefPOData> GetReleasePrefPOData(long iProductionOrderId, int iCompanyId)
        {
            List<ReleasePrefPOData> lstReleasePrefPOData = new List<ReleasePrefPOData>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            DbCommand cmd = null;
            try
            {
                string strSQL = "";

                // The root's NULL ParentTreeId becomes 0. The descending sort therefore places the
                // root after every row whose parent id is positive.
                strSQL = string.Format(@" select Master_Id iProductionOrderId,TreeId,isnull(ParentTreeId,0) ParentTreeId,lvl,iOrderStatus from fnMR_GetCompleteProductionOrderHierarchy{0}({1}) order by ParentTreeId desc"
                                , FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                cmd = db.GetSqlStringCommand(strSQL.ToString());
                IDataReader reader = db.ExecuteReader(cmd);

                while (reader.Read())
                {
                    ReleasePrefPOData objReleasePrefPOData = new ReleasePrefPOData();
                    objReleasePrefPOData.ProductionOrderId = Convert.ToInt64(reader["iProductionOrderId"]);
                    objReleasePrefPOData.TreeId = Convert.ToInt32(reader["TreeId"]);
                    objReleasePrefPOData.ParentTreeId = Convert.ToInt32(reader["ParentTreeId"]);
                    objReleasePrefPOData.OrderStatus = Convert.ToInt32(reader["iOrderStatus"]);
                    objReleasePrefPOData.level = Convert.ToInt32(reader["lvl"]);
                    lstReleasePrefPOData.Add(objReleasePrefPOData);
                }

                reader.Close();
                return lstReleasePrefPOData;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Posts one voucher per vendor among the rows, then writes job orders, status updates and
        /// partial-release rows in one database transaction. If the detail save fails, the posted
        /// vouchers are deleted, the transaction is rolled back and strErrorMessage is copied into
        /// sError. RetlstVoucherNos is set only when at least one voucher exists. The method
        /// returns true only after the detail save succeeds.
        /// </summary>
        public bool SaveReleaseProductionOrderData(RPOPosting objRPOPosting, ref string[] RetlstVoucherNos, ref string sError, int iLogId, int iLoginId, int iCompanyId)
        {
            List<long> TransIds = new List<long>();
            // Stored in the field because the detail save receives it by reference and must use
            // the same database as dbCon.
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            using (dbCon = db.CreateConnection())
            {
                dbCon.Open();


                // The whole release runs under ReadUncommitted, so reads inside Trans can see rows
                // that other sessions have not yet committed. The voucher posting call is not
                // given Trans. Vouchers are therefore undone with DeleteTransaction, not with the
                // rollback.
                Trans = dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                try
                {
                    // ToList copies references. Changes to bit, iDate and szVoucherNo below
                    // therefore also change the objects in
                    // objRPOPosting.arrReleaseProductionOrderData.
                    List<ReleaseProductionOrderData> lstSaveReleaseProductionOrder = objRPOPosting.arrReleaseProductionOrderData.ToList();

                    for (int i = 0; i < lstSaveReleaseProductionOrder.Count; i++)
                    {

                        // A row starts a new group only when it has a vendor and is not yet
                        // marked. Rows with iVendorId of 0 or less are never posted here. The
                        // detail save handles them in its capacity-planning section. Example: rows
                        // A (vendor 7), B (vendor 9), C (vendor 7). Row A posts {A, C}, row B
                        // posts {B}, and row C is skipped because it is already marked.
                        if (lstSaveReleaseProductionOrder[i].iVendorId > 0 && lstSaveReleaseProductionOrder[i].bit == 0)
                        {

                            // Every row in the whole list, not only the group, gets today's date
                            // as iDate, which is later written to the partial-release table. The
                            // filter picks all unmarked rows of row i's vendor and gives the same
                            // result on each pass.
                            for (int j = 0; j < lstSaveReleaseProductionOrder.Count; j++)
                            { lstSaveReleaseProductionOrder[j].iDate = Date.DateToInt(System.DateTime.Now);
                                arrSaveReleaseProductionOrderFiltered = lstSaveReleaseProductionOrder.Where(p => p.iVendorId == lstSaveReleaseProductionOrder[i].iVendorId && p.bit == 0).ToArray();

                            }
                         // Returns 1 on success and 0 on failure or exception. A failed posting
                         // does not stop the loop. The group is still marked, but with an empty
                         // voucher number, so its rows match no voucher in the detail save and get
                         // no partial-release row.
                         int   bVouchPos = PostingReleaseorder(objRPOPosting, arrSaveReleaseProductionOrderFiltered, ref sError, ref TransIds, iLogId, iLoginId, iCompanyId);

                            if (arrSaveReleaseProductionOrderFiltered.Length > 0)
                            {
                                // Every row in the group shares this vendor, so the first row is
                                // enough.
                                int vendor = Convert.ToInt32(arrSaveReleaseProductionOrderFiltered.Select(p => p.iVendorId).First());
                                for (int j = 0; j < lstSaveReleaseProductionOrder.Count; j++)
                                {
                                    if (lstSaveReleaseProductionOrder[j].iVendorId == vendor && lstSaveReleaseProductionOrder[j].bit == 0)
                                    {
                                        // Marking the rows stops later iterations of the outer
                                        // loop from posting the same vendor again.
                                        lstSaveReleaseProductionOrder[j].bit = 1;
                                        // strVchNo was just set by PostingReleaseorder. Rows of a
                                        // failed posting get an empty string, which matches no
                                        // entry of lstVoucherNos.
                                        lstSaveReleaseProductionOrder[j].szVoucherNo = bVouchPos > 0 ? strVchNo : "";

                                    }
                                }

                            }
                        }

                    }
                    // Rows with zero or negative quantity are dropped before the detail save. The
                    // transaction ids are indexed by row position within each voucher group, so
                    // this filter must leave each posted group's rows in the same order.
                    lstSaveReleaseProductionOrder = lstSaveReleaseProductionOrder.Where(p => p.fQuantity > 0).ToList();
                    // The detail save uses the transaction ids kept per voucher, indexed by row
                    // position within each group.
                    if (SaveReleaseProductionOrderDetails(lstSaveReleaseProductionOrder.ToArray(), objRPOPosting.iPostingVoucherType,
                        lstVoucherNos.ToArray(), objRPOPosting.sBatchNo, objRPOPosting.dTotalCost, iCompanyId, ref db, ref Trans, iLoginId))
                    {
                        // When nothing was posted, the caller's RetlstVoucherNos is left as passed
                        // in, and the method still returns true.
                        if (lstVoucherNos.Count > 0)
                        {
                            RetlstVoucherNos = lstVoucherNos.ToArray();
                        }
                    }
                    else
                    {
                        // Every voucher in lstVoucherNos is deleted, including any posted by
                        // earlier calls on the same instance.
                        if (lstVoucherNos.Count > 0)
                        {
                            for (int i = 0; i < lstVoucherNos.Count; i++)
                            {
                                // Maps to DeleteTransaction's parameters in order: voucher type,
                                // voucher number, login handle (iLogId), company, and user
                                // (iLoginId).
                                DeleteTransaction(objRPOPosting.iPostingVoucherType, lstVoucherNos[i].ToString(), iLogId, iCompanyId, iLoginId);
                            }
                        }
                        // The detail save commits only as its final step, so after it returns
                        // false Trans is still open and this rollback undoes its partial inserts
                        // and updates.
                        Trans.Rollback();
                        sError = strErrorMessage;
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Exceptions that escape the helpers are logged to strLogFile and reported as
                    // false. sError is left unchanged and no voucher is deleted on this path.
                    FConvert.LogFile(strLogFile, ex.Message);
                    return false;
                }
                finally
                {
                    // Closes the connection explicitly; the using block also disposes it.
                    if (dbCon.State == ConnectionState.Open)
                        dbCon.Close();
                }
            }
        }

        /// <summary>
        /// For each voucher number it inserts a tMRP_JobOrder header and one tMRP_JobOrderDetails
        /// row per order. It then sets each order's status to 2 and inserts a partial-release row
        /// linked to the voucher's transaction id and the new job order. Afterwards it releases
        /// in-house rows that have no vendor and reserves their skills and employees. It commits
        /// Trans and returns true. Any exception returns false, and rolling back is left to the
        /// caller.
        /// </summary>
        private bool SaveReleaseProductionOrderDetails(ReleaseProductionOrderData[] arrReleaseProductionOrderData, object postingVoucherType, string[] sVoucherNos, string strBatchNo, decimal dTotalCost, int iCompanyId, ref Database db, ref DbTransaction trans, int iLoginId)
        {
            int iPOId = 0;
           

            try
            {
                string strSQlcmd = "";
                string strSQLcmd1 = "";

                ReleaseProductionOrderData[] arrSaveReleseOrder = arrReleaseProductionOrderData.ToArray();
                for (int icount = 0; icount < sVoucherNos.Length; icount++)
                {
                    // The rows stamped with this voucher by SaveReleaseProductionOrderData. If a
                    // voucher number matches no row, for example one left from an earlier call,
                    // First throws and the method returns false.
                    var VendorRelease = arrSaveReleseOrder.Where(p => p.szVoucherNo == sVoucherNos[icount]).ToArray();
                    int iVendor = Convert.ToInt32(VendorRelease.Select(p => p.iVendorId).First());
                    // Each header's dJobCost is the request's single dTotalCost, whatever the
                    // group. The job order number is passed as a parameter. SELECT @@IDENTITY
                    // returns the new header id in the same batch.
                    strSQlcmd = string.Format(@"insert into tMRP_JobOrder{3}(sJoborderNo,iVendorId,dJobCost)
                                                values ( @sJobOrderNo,{1},{2});Select @@IDENTITY", sVoucherNos[icount].ToString(), iVendor, dTotalCost, FConvert.GetSuffix(iCompanyId));

                    sqlCmd = db.GetSqlStringCommand(strSQlcmd);
                    db.AddInParameter(sqlCmd, "@sJobOrderNo", DbType.String, sVoucherNos[icount] ?? string.Empty);
                    sqlCmd.CommandTimeout = 0;
                    // The identity comes back as a numeric scalar and is converted to the int used
                    // as iJobOrderId in the detail and partial-release rows.
                    iPOId = Convert.ToInt32(db.ExecuteScalar(sqlCmd, Trans));
                    // One detail row per order in the group. dJobRate is set to the row's
                    // dCostPrice.
                    for (int j = 0; j < VendorRelease.Length; j++)
                    {

                        strSQlcmd = string.Format(@"insert into tMRP_JobOrderDetails{0} (iJobOrderId,iProductionOrderId,dJobRate)
                                                       values({1},{2},{3})", FConvert.GetSuffix(iCompanyId), iPOId, VendorRelease[j].iProdOrderId, VendorRelease[j].dCostPrice);
                        sqlCmd = db.GetSqlStringCommand(strSQlcmd);
                        sqlCmd.CommandTimeout = 0;
                        db.ExecuteNonQuery(sqlCmd, Trans);
                    }

                    // Reselects the same group in the same order as VendorRelease. The index i
                    // below therefore lines up with both the group's rows and the voucher's
                    // transaction ids.
                    arrReleaseProductionOrderData = arrSaveReleseOrder.Where(p => p.szVoucherNo == sVoucherNos[icount]).ToArray();
                    for (int i = 0; i < arrReleaseProductionOrderData.Length; i++)
                    {
                        if (strBatchNo == "")
                        {
                            strSQlcmd = "";
                        }
                        else
                            strSQLcmd1 = strBatchNo;

                        strSQlcmd = "";

                        // Sets status 2, stamps the modified date from the MRP calendar, and
                        // copies the row's outsource flag as 1 or 0. Placeholders {1} to {5} are
                        // filled in order from the arguments.
                        strSQlcmd = string.Format(@"Update tMrp_ProdOrder{0} Set bOutSource={5}, iOrderStatus=2,iModifiedDate={2},iModifiedTime={3},iModifiedBy={4} Where iProdOrderId={1};", FConvert.GetSuffix(iCompanyId), arrReleaseProductionOrderData[i].iProdOrderId, new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, iLoginId, arrReleaseProductionOrderData[i].bOutSource == true ? 1 : 0);
                        sqlCmd = db.GetSqlStringCommand(strSQlcmd);
                        sqlCmd.CommandTimeout = 0;
                        db.ExecuteNonQuery(sqlCmd, Trans);
                        strSQlcmd = "";
                        // The i-th row of this voucher group is paired with the i-th transaction
                        // id of that voucher. A group larger than that list throws, and the
                        // method returns false.
                        strSQlcmd = string.Format(@"Insert Into tMRP_PartialReleasedProdOrd{9} (iProdOrderId,iDate,fQuantity,bOutSourced,iVendorId,sDescription,iTransactionId,iJobOrderId,fCostPrice,
                                              iCreatedDate,iCreatedTime,iCreatedBy)
                                                values ( {0},{1},{2},{3},{4},@sDescription,{6},{7},{8},{10},{11},{12})"
                                            , arrReleaseProductionOrderData[i].iProdOrderId, arrReleaseProductionOrderData[i].iDate, arrReleaseProductionOrderData[i].fQuantity, (arrReleaseProductionOrderData[i].bOutSource == true ? 1 : 0),
                                             arrReleaseProductionOrderData[i].iVendorId, arrReleaseProductionOrderData[i].sDescription, m_dictVoucherTransIds[sVoucherNos[icount]][i], iPOId, arrReleaseProductionOrderData[i].dCostPrice, FConvert.GetSuffix(iCompanyId), new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, iLoginId);
                        sqlCmd = db.GetSqlStringCommand(strSQlcmd);
                        // A null description is stored as an empty string. Passing it as a
                        // parameter keeps quotes in the text from breaking the statement.
                        db.AddInParameter(sqlCmd, "@sDescription", DbType.String, arrReleaseProductionOrderData[i].sDescription ?? string.Empty);
                        sqlCmd.CommandTimeout = 0;
                        db.ExecuteNonQuery(sqlCmd, Trans);
                    }
                }

                #region Capacity Planning
                // Rows that are not outsourced, have a positive quantity and have no vendor were
                // never part of a voucher. They are released here even when no voucher was posted
                // at all.
                var RelWithoutVendors = arrSaveReleseOrder.Where(p => p.bOutSource == false && p.fQuantity > 0 && p.iVendorId <= 0).ToArray();
                for (int i = 0; i < RelWithoutVendors.Length; i++)
                {
                        if (strBatchNo == "")
                        {
                            strSQlcmd = "";
                        }
                        else
                            strSQLcmd1 = strBatchNo;

                        strSQlcmd = "";
                        // Only the status and modified stamp change here; bOutSource is left as it
                        // is.
                        strSQlcmd = string.Format(@"Update tMrp_ProdOrder{0} Set iOrderStatus=2 ,iModifiedDate={2},iModifiedTime={3},iModifiedBy={4} Where iProdOrderId={1};", FConvert.GetSuffix(iCompanyId), RelWithoutVendors[i].iProdOrderId, new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, iLoginId);
                        sqlCmd = db.GetSqlStringCommand(strSQlcmd);
                        sqlCmd.CommandTimeout = 0;
                        db.ExecuteNonQuery(sqlCmd, Trans);

                        strSQlcmd = "";
                        // With no voucher, the transaction id is written as 0, the job order as an
                        // empty quoted literal and bOutSourced as 0. Placeholder {5} is unused
                        // because the description goes in as @sDescription.
                        strSQlcmd = string.Format(@"Insert Into tMRP_PartialReleasedProdOrd{9} (iProdOrderId,iDate,fQuantity,bOutSourced,iVendorId,sDescription,iTransactionId,iJobOrderId,fCostPrice,
                                           iCreatedDate,iCreatedTime,iCreatedBy)
                                                values ( {0},{1},{2},{3},{4},@sDescription,{6},'{7}',{8},{10},{11},{12});", 
                                                RelWithoutVendors[i].iProdOrderId, RelWithoutVendors[i].iDate, RelWithoutVendors[i].fQuantity, 0,
                                               RelWithoutVendors[i].iVendorId, RelWithoutVendors[i].sDescription, 0, "", RelWithoutVendors[i].dCostPrice, FConvert.GetSuffix(iCompanyId), new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, iLoginId); 
                        sqlCmd = db.GetSqlStringCommand(strSQlcmd);
                        db.AddInParameter(sqlCmd, "@sDescription", DbType.String, RelWithoutVendors[i].sDescription ?? string.Empty);
                        sqlCmd.CommandTimeout = 0;
                        db.ExecuteNonQuery(sqlCmd, Trans);

                        #region ReserveResource
                        // Runs only when the row carries skill and employee allocations. The
                        // header is keyed by the production order id of the first allocation entry
                        // together with the screen id in the query.
                        if (RelWithoutVendors[i].lstAllocateSkillsAndEmployees != null && RelWithoutVendors[i].lstAllocateSkillsAndEmployees.Count > 0)
                        {
                            strSQlcmd = "";
                            // Creates the header or adds to it. If a header already holds
                            // dQuantity 40, releasing 10 more makes it 50. Either branch selects
                            // the header id, so the scalar below always receives it.
                            strSQlcmd = string.Format(@"if not exists (select * from tMRP_AllocationSkillHeader{0} where iRecordId = {1} And iScreenId = {3})
                                                begin
	                                                insert into tMRP_AllocationSkillHeader{0} (iRecordId,iScreenId,dQuantity,sRemarks) values ({1},{3},{2},'')
	                                                select @@Identity
                                                end
                                                else
                                                begin
	                                                update	tMRP_AllocationSkillHeader{0} set dQuantity = dQuantity + {2},	sRemarks = '' where iRecordId = {1} And iScreenId = {3}
	                                                select id from tMRP_AllocationSkillHeader{0} where iRecordId = {1} And iScreenId = {3}
                                                end", FConvert.GetSuffix(iCompanyId), RelWithoutVendors[i].lstAllocateSkillsAndEmployees[0].iProductionOrderId, RelWithoutVendors[i].fQuantity, 5);
                            sqlCmd = db.GetSqlStringCommand(strSQlcmd);
                            sqlCmd.CommandTimeout = 0;
                            // Id of the header, new or existing, that the detail rows below attach
                            // to.
                            long RecId = Convert.ToInt64(db.ExecuteScalar(sqlCmd, Trans));
                            for (int j = 0; j < RelWithoutVendors[i].lstAllocateSkillsAndEmployees.Count; j++)
                            {

                                strSQlcmd = "";
                                // A detail row is inserted only if the same header, body id, skill
                                // type and employee is not already present. Repeated releases of
                                // the same order therefore do not duplicate allocations.
                                strSQlcmd = string.Format(@"if not exists (select * from tMRP_AllocationSkillDetails{0} where iSkillHeaderId = {1} And iSubRecordId = {2}  And iSkillType = {3}  And iEmployee = {4})
                                                begin
	                                                insert into tMRP_AllocationSkillDetails{0} (iSkillHeaderId,iSubRecordId,iSkillType,iEmployee)values ({1},{2},{3},{4})
                                                end", FConvert.GetSuffix(iCompanyId), RecId, RelWithoutVendors[i].lstAllocateSkillsAndEmployees[j].iBodyId, RelWithoutVendors[i].lstAllocateSkillsAndEmployees[j].iSkillType, RelWithoutVendors[i].lstAllocateSkillsAndEmployees[j].iEmployeeId);
                                sqlCmd = db.GetSqlStringCommand(strSQlcmd);
                                sqlCmd.CommandTimeout = 0;
                                db.ExecuteNonQuery(sqlCmd, Trans);
                            }
                        }
                        #endregion
                    }

                #endregion
                // The only commit of Trans. Every insert and update above, for both vendor groups
                // and in-house rows, becomes permanent together.
                Trans.Commit();
                return true;
            }
            catch (Exception)
            {
                // No rollback here. SaveReleaseProductionOrderData rolls back Trans when it sees
                // false.
                return false;
            }
        }


        /// <summary>
        /// Builds one voucher with a body line per row of arrReleaseOrder and posts it. On success
        /// it records the voucher number in lstVoucherNos, strVchNo and
        /// objRPOPostingDetails.VoucherNo, and stores the transaction ids both in TransIds and in
        /// m_dictVoucherTransIds under that number. It returns 1 if posted and 0 otherwise,
        /// including on any exception. sError is filled by the posting call.
        /// </summary>
        public int PostingReleaseorder(RPOPosting objRPOPostingDetails, ReleaseProductionOrderData[] arrReleaseOrder, ref string sError, ref List<long> TransIds, int iLogId, int iLoginId, int iCompanyId)
        {

            try
            {
                Focus.Transactions.BL.Transactions trans = new Focus.Transactions.BL.Transactions();
                Focus.Transactions.DataStructs.Transaction objTranData = new Focus.Transactions.DataStructs.Transaction();
                objTranData.Header = new Focus.Transactions.DataStructs.TransHeader();
                // Created, document and modified stamps all come from the local clock through
                // Date.DateToInt and Time.TimeToInt, not from the MRP calendar used elsewhere.
                objTranData.Header.CreatedDate = Date.DateToInt(System.DateTime.Now);
                objTranData.Header.CreatedTime = Time.TimeToInt(System.DateTime.Now);
                objTranData.Header.Date = Date.DateToInt(System.DateTime.Now);
                objTranData.Header.DocNo = "";
                objTranData.Header.EditingLocation = 0;
                objTranData.Header.EnteredBy = iLoginId;
                objTranData.Header.ModifiedBy = iLoginId;
                objTranData.Header.ModifiedDate = Date.DateToInt(System.DateTime.Now);
                objTranData.Header.ModifiedDiffLoc = false;
                objTranData.Header.ModifiedTime = Time.TimeToInt(System.DateTime.Now);
                objTranData.Header.ProductionSize = Convert.ToDecimal(objRPOPostingDetails.dProductionQuantity);
                objTranData.Header.VoucherType = objRPOPostingDetails.iPostingVoucherType;

                IdNamePair objTag = null;
                int iCount = 0;
                List<IdNamePair> lstTag = new List<IdNamePair>();
                string sField = string.Empty;

                //get all headertag fields for the voucher
                Focus.TranSettings.BL.VoucherWiz vw = new Focus.TranSettings.BL.VoucherWiz();
                // Field definitions of the posting voucher type. They are used only to turn field
                // ids from the screen into field names.
                Focus.TranSettings.DataStructs.VWVoucherFields[] fields = vw.GetDocFields(objRPOPostingDetails.iPostingVoucherType,
                    iCompanyId, iLogId, 0);

                //set header tags values from the screen fields
                DocFields[] arrCustomDocFields = objRPOPostingDetails.arrDocFields != null ? objRPOPostingDetails.arrDocFields.ToArray() : null;
                iCount = 0;
                // Header extras are built only when the screen supplied document fields. A field
                // id with no matching definition is still sent, with an empty name.
                if (arrCustomDocFields != null && arrCustomDocFields.Count() > 0)
                {
                    for (int i = 0; i < arrCustomDocFields.Length; i++)
                    {
                        sField = string.Empty;

                        // Linear search that stops at the first definition with the same field id.
                        for (int j = 0; j < fields.Length; j++)
                        {
                            if (arrCustomDocFields[i].iFieldId == fields[j].iFieldId)
                            {
                                sField = fields[j].sFieldName;
                                break;
                            }
                        }
                        objTag = new IdNamePair();
                        objTag.ID = arrCustomDocFields[i].iFieldId;
                        objTag.Name = sField;
                        objTag.Tag = arrCustomDocFields[i].objFieldValue;


                        lstTag.Add(objTag);

                    }
                    objTranData.HeaderExtra = lstTag.ToArray();
                }

                List<TransBody> lstTransBody = new List<TransBody>();
                for (int i = 0; i < arrReleaseOrder.Length;i++ )
                {
                    TransBody objTransBody = new TransBody();
                    List<IdNamePair> lstBodyTags = new List<IdNamePair>();

                    // Header tags are copied onto every body line. FA and inventory tags are
                    // matched by master type. "Work in progress", "Stocks Account" and "Due Date"
                    // are matched by field name. Any other tag is added to the line's tag list.
                    if (objRPOPostingDetails.arrFocusHeaderTags != null)
                    {
                        for (int j = 0; j < objRPOPostingDetails.arrFocusHeaderTags.Length; j++)
                        {
                            if (objRPOPostingDetails.arrFocusHeaderTags[j].iMasterType == objRPOPostingDetails.iFATag)
                            {
                                {
                                    objTransBody.FATag = objRPOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                                }
                            }
                            else if (objRPOPostingDetails.arrFocusHeaderTags[j].iMasterType == objRPOPostingDetails.iInvTag)
                            {
                                {
                                    objTransBody.InvTag = objRPOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                                }
                            }
                            else if (objRPOPostingDetails.arrFocusHeaderTags[j].FieldName == "Work in progress")
                            {
                                // This Book value is overwritten further down by the row's vendor.
                                objTransBody.Book = objRPOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                            }
                            else if (objRPOPostingDetails.arrFocusHeaderTags[j].FieldName == "Stocks Account")
                            {
                                objTransBody.Code = objRPOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                            }

                            else if (objRPOPostingDetails.arrFocusHeaderTags[j].FieldName == "Due Date")
                            {
                                objTransBody.DueDate = objRPOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                            }
                            else
                            {
                                IdNamePair objTags = new IdNamePair();
                                objTags.ID = objRPOPostingDetails.arrFocusHeaderTags[j].iMasterType;
                                objTags.Tag = objRPOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                                lstBodyTags.Add(objTags);
                            }
                        }

                    }
                    // Body tags are applied after header tags. A body FA or inventory tag
                    // therefore replaces the one taken from the header.
                    if (objRPOPostingDetails.arrFocusBodyTags != null)
                    {
                        if (objRPOPostingDetails.arrFocusBodyTags.Count() > 0)
                        {
                            // Body tags are indexed by row position. An array with fewer entries
                            // than rows throws, and the outer catch returns 0 without posting.
                            for (int j = 0; j < objRPOPostingDetails.arrFocusBodyTags[i].Count; j++)
                            {
                                if (objRPOPostingDetails.arrFocusBodyTags[i][j].iMasterType == objRPOPostingDetails.iFATag)
                                {
                                    {
                                        objTransBody.FATag = objRPOPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                                    }
                                }
                                else if (objRPOPostingDetails.arrFocusBodyTags[i][j].iMasterType == objRPOPostingDetails.iInvTag)
                                {
                                    {
                                        objTransBody.InvTag = objRPOPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                                    }
                                }
                                else
                                {
                                    IdNamePair objTags = new IdNamePair();
                                    objTags.ID = objRPOPostingDetails.arrFocusBodyTags[i][j].iMasterType;
                                    objTags.Tag = objRPOPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                                    lstBodyTags.Add(objTags);
                                }

                            }
                        }
                    }


                    try
                    {
                        //code for multiple bodytags
                        List<IdNamePair> multipletags = new List<IdNamePair>();
                        // lstTag is reset for each row so that body extras do not carry over from
                        // the previous line.
                        lstTag = new List<IdNamePair>();

                        //set body tags values from the screen fields
                        List<DocFields>[] arrDocBodyFields = objRPOPostingDetails.arrDocBodyFields != null ? objRPOPostingDetails.arrDocBodyFields : null;
                        // Body document fields are also indexed by row position. Any error while
                        // building them is swallowed by the empty catch, so the line is posted
                        // without BodyExtra.
                        if (arrDocBodyFields != null && arrDocBodyFields.Count() > 0)
                        {
                            for (int j = 0; j < arrDocBodyFields[i].Count(); j++)
                            {
                                sField = string.Empty;
                                for (int k = 0; k < fields.Length; k++)
                                {
                                    if (arrDocBodyFields[i][j].iFieldId == fields[k].iFieldId)
                                    {
                                        sField = fields[k].sFieldName;
                                        break;
                                    }
                                }
                                objTag = new IdNamePair();
                                objTag.ID = arrDocBodyFields[i][j].iFieldId;
                                objTag.Name = sField;
                                objTag.Tag = arrDocBodyFields[i][j].objFieldValue;

                                lstTag.Add(objTag);
                            }
                            objTransBody.BodyExtra = lstTag.ToArray();
                        }
                    }
                    catch
                    {
                    }
                    objTransBody.Tags = lstBodyTags.ToArray();
                    objTransBody.Sales = new Focus.Transactions.DataStructs.TransSales();
                    // The vendor account is the line's Book and replaces any "Work in progress"
                    // value set from the header tags.
                    objTransBody.Book = arrReleaseOrder[i].iVendorId;
                    objTransBody.Sales.Quantity = arrReleaseOrder[i].fQuantity;
                    objTransBody.Sales.Product = arrReleaseOrder[i].iProductId;
                    // Unit rate is the row's total cost divided by its quantity: cost 250 for
                    // quantity 10 gives 25. A zero quantity throws DivideByZeroException, which
                    // the outer catch turns into 0, so the whole vendor group goes unposted.
                    objTransBody.Sales.OrigRate = arrReleaseOrder[i].dCostPrice / arrReleaseOrder[i].fQuantity;

                    lstTransBody.Add(objTransBody);
                }

                if (lstTransBody != null)
                {
                    objTranData.BodyData = lstTransBody.ToArray();
                }

                // Set on the Transactions object before posting, as the other posting methods here
                // also do.
                trans.bInfPresent = true;
                Focus.Transactions.DataStructs.VoucherPostStatus VPS = trans.PostVoucherWithTrans(objTranData, iLogId, iCompanyId, iLoginId, ref sError, false, false, null, null);

                if (VPS.Posted)
                {
                    objRPOPostingDetails.VoucherNo = VPS.VoucherNo;

                    lstVoucherNos.Add(VPS.VoucherNo);
                    strVchNo = VPS.VoucherNo;
                    TransIds = VPS.TransIds.ToList();
                    // Keyed by voucher number. The detail saves read entry i of this array for the
                    // i-th row of the voucher's group.
                    m_dictVoucherTransIds[VPS.VoucherNo] = TransIds.ToArray();
                    return 1;

                }
                else
                {
                    // Not posted: nothing is recorded and sError holds whatever the posting call
                    // reported.
                    return 0;
                }


            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns one entry per requested order only when the module bit is set; otherwise the
        /// list is empty. Name is the order id as text, LID its schedule id, and ID is 1 when a
        /// schedule exists, else 0. ParentID holds the capacity check result only for scheduled
        /// orders when bCapcityPlanning is true. Example: order 501 with schedule 12 gives Name
        /// "501", LID 12, ID 1.
        /// </summary>
        public List<IdNamepair> CheckValidOrderToRelease(long[] arrProductionOrderId, int iCompanyId, bool bCapcityPlanning = false)
        {
            ProductionPlanManual objBl = new ProductionPlanManual();
            List<IdNamepair> lst = new List<IdNamepair>();
            Database dbCHk = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            // The same module flag and bit test as in GetReleaseProductionOrderData.
            int Modules = Convert.ToInt32(dbCHk.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " +
            FConvert.GetYearId(iCompanyId)));
            bool IndentCapacity = ((Modules & 131072) > 0);
            if (IndentCapacity)
            {

                for (int i = 0; i < arrProductionOrderId.Length; i++)
                {
                    IdNamepair obj = new IdNamepair();
                    // The table name uses the year id with an underscore, not the company suffix.
                    // A missing order gives 0. A NULL iScheduleId makes Convert throw, and nothing
                    // in this method catches it.
                    obj.LID = Convert.ToInt64(dbCHk.ExecuteScalar(CommandType.Text, string.Format("select iScheduleId from tMrp_ProdOrder_{0} where iProdOrderId={1}",
                        FConvert.GetYearId(iCompanyId), arrProductionOrderId[i])));
                    obj.Name = Convert.ToString(arrProductionOrderId[i]);

                    obj.ID = obj.LID > 0 ? 1 : 0;

                    if (obj.LID > 0 && bCapcityPlanning)
                    {
                        // The capacity result from ProductionPlanManual is stored as an int in
                        // ParentID. It is evaluated only for orders that have a schedule.
                        obj.ParentID = Convert.ToInt32(objBl.VerifyMinCapacititiesOfProductionOrder(arrProductionOrderId[i], iCompanyId));
                    }
                    lst.Add(obj);

                }

            }
            return lst;
        }


        /// <summary>
        /// Returns true when the order has at least one row in the year's tMRP_Issues table.
        /// Database errors propagate to the caller.
        /// </summary>
        public bool CheckHasIssues(long iProductionOrderId, int iCompanyId)
        {
            int iValue = 0;
            Database dbCHk = DatabaseWrapper.GetDatabase(iCompanyId, -1);

            iValue = Convert.ToInt32(dbCHk.ExecuteScalar(CommandType.Text, string.Format("select Count(*) from tMRP_Issues_{0}  where iProductionOrderId = {1}", FConvert.GetYearId(iCompanyId), iProductionOrderId)));

            if (iValue > 0)
                return true;
            else
                return false;

        }


        /// <summary>
        /// Lists outsourced, uncancelled orders whose main body line has bMRPDone = 1 and whose
        /// summed partial releases are still below the body quantity. Body quantity 100 with 60
        /// released is listed with remaining 40; with 100 released it is not listed. Cost, job rate
        /// and quantity to release start at zero. Exceptions are logged and give null.
        /// </summary>
        public List<MRPReleaseJobOrder> GetReleaseJobOrder(int iTransactionId, string sBaseOrder, int iJobWorker, int iCompanyId)
        {
            List<MRPReleaseJobOrder> lstMRPReleaseJob = new List<MRPReleaseJobOrder>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            DbCommand cmd = null;
            try
            {
                StringBuilder strParms = new StringBuilder();
                // The job worker filter is appended as an integer literal only when iJobWorker is
                // positive.
                strParms = strParms.Append(iJobWorker > 0 ? "and ProdOrder.iVendorID =" + iJobWorker : "");
                string strSQL = "";

                // The reference order filter is added only for a non-empty string. Its value is
                // bound as @sRefOrderNo further down, so the two checks must stay identical.
                if (sBaseOrder != null && sBaseOrder != string.Empty && sBaseOrder.Length > 0)
                {
                    strParms = strParms.Append(" and ProdOrder.sRefOrderNo=@sRefOrderNo");
                }

                // {1} receives the optional AND clauses built above. Grouping per order and body
                // line lets the HAVING compare summed releases against the body quantity.
                strSQL = string.Format(@"Select ProdOrder.iProdOrderId , sProdOrderNo, vmCore_Product.iMasterId iProductId, vmCore_Product.sName sProductName , vmCore_Product.sCode sProductCode, 
	            Body.fQuantity fActualQuantity, ISNULL(Sum(PartialReleasedPO.fQuantity),0) fReleasedQty,(Body.fQuantity - ISNULL(Sum(PartialReleasedPO.fQuantity),0)) fRemainingQty,
	            0.0000 fQuantityToRelease, 0.0000 dCostPrice, 0.0000 dJobRate,ProdOrder.iVendorId  iVendorId, ProdOrder.iDueDate, '' sRemarks, ProdOrder.iWareHouseId,   
                ProdOrder.iProdOrderId iMainProdOrderID,sRefOrderNo,v_Vendors.sName sVendorName 
	            From tMrp_ProdOrder{0} ProdOrder   with (readcommitted)
	            Inner Join tMrp_ProdOrderBody{0} Body with (readcommitted) On ProdOrder.iProdOrderId = Body.iProdOrderId  and bMainProduct = 1 and bMRPDone =1 
	            Inner Join vmCore_Product On Body.iItem = vmCore_Product.iMasterId  And vmCore_Product.iTreeId = 0  
	            left outer join vmCore_Account v_Vendors  on ProdOrder.iVendorID = v_Vendors.iMasterId and v_Vendors.iTreeId = 0 --and  v_Vendors.iAccountType in()
	            Left Outer Join tMRP_PartialReleasedProdOrd{0} PartialReleasedPO with (readcommitted) On ProdOrder.iProdOrderId = PartialReleasedPO.iProdOrderId  
	            Where ProdOrder.iVendorID =   ProdOrder.iVendorID  and ProdOrder.bOutSource =1   And isnull(ProdOrder.bCancelled,0) =0
                {1}
	            Group By ProdOrder.iProdOrderId, sProdOrderNo, vmCore_Product.iMasterId, vmCore_Product.sName, vmCore_Product.sCode, 
	            Body.fQuantity,   
	            ProdOrder.iVendorID,isnull(v_Vendors.sCode,''),ProdOrder.iDueDate, ProdOrder.iWareHouseID,v_Vendors.sName,sRefOrderNo
	            Having ISNULL(Sum(PartialReleasedPO.fQuantity),0) < Body.fQuantity", FConvert.GetSuffix(iCompanyId), strParms.Length > 0 ? strParms.ToString() : "");

                cmd = db.GetSqlStringCommand(strSQL.ToString());
                if (sBaseOrder != null && sBaseOrder != string.Empty && sBaseOrder.Length > 0)
                {
                    db.AddInParameter(cmd, "@sRefOrderNo", DbType.String, sBaseOrder);
                }
                IDataReader reader = db.ExecuteReader(cmd);

                while (reader.Read())
                {
                    MRPReleaseJobOrder releaseJobOrder = new MRPReleaseJobOrder();
                    releaseJobOrder.iProductionOrderId = Convert.ToInt64(reader["iProdOrderId"]);
                    releaseJobOrder.sProductionOrderNo = Convert.ToString(reader["sProdOrderNo"]);
                    releaseJobOrder.iProductId = Convert.ToInt32(reader["iProductId"]);
                    releaseJobOrder.sProductName = Convert.ToString(reader["sProductName"]);
                    releaseJobOrder.sProductCode = Convert.ToString(reader["sProductCode"]);
                    releaseJobOrder.sProductName = Convert.ToString(reader["sProductName"]);
                    releaseJobOrder.dActualQuantity = Convert.ToDecimal(reader["fActualQuantity"]);
                    releaseJobOrder.dReleasedQuantity = Convert.ToDecimal(reader["fReleasedQty"]);
                    releaseJobOrder.dRemainingQunatity = Convert.ToDecimal(reader["fRemainingQty"]);
                    releaseJobOrder.dQuantityToRelease = Convert.ToDecimal(reader["fQuantityToRelease"]);
                    releaseJobOrder.dCostPrice = Convert.ToDecimal(reader["dCostPrice"]);
                    releaseJobOrder.dJobRate = Convert.ToDecimal(reader["dJobRate"]);
                    releaseJobOrder.iVendorId = Convert.ToInt32(reader["iVendorId"]);
                    releaseJobOrder.sVendorName = Convert.ToString(reader["sVendorName"]);
                    releaseJobOrder.iDueDate = Convert.ToInt32(reader["iDueDate"]);
                    releaseJobOrder.sRemark = Convert.ToString(reader["sRemarks"]);
                    releaseJobOrder.sRefOrderNo = Convert.ToString(reader["sRefOrderNo"]);
                    lstMRPReleaseJob.Add(releaseJobOrder);
                }

                reader.Close();
                return lstMRPReleaseJob;
            }
            catch (Exception ex)
            {
                // Failures are written to strLogFile and the caller receives null.
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Posts one job order voucher per vendor among the rows, stamps the rows of each posted
        /// group with the new voucher number, and saves job order details for all vouchers. If the
        /// detail save fails, every voucher in lstVoucherNos is deleted and the method returns
        /// false. Otherwise lstJobOrderIds receives m_lstJobOrderIds, and the method returns true
        /// only if that list has entries.
        /// </summary>
        public bool SaveReleaseJobOrderAndPosting(MRPRJOPostingDetails objRJOPostingDetails, ref string[] RetlstVoucherNos, ref List<int> lstJobOrderIds, ref string sError, int iLogId, int iLoginId, int iCompanyId)
        {
            try
            {
                MRPReleaseJobOrder[] arrRJO = null;
                string strBatchNo = "";

                // ToList copies references, so the bit and sJobOrderNo set below also change the
                // objects supplied in SaveMRPReleaseJobOrder.
                List<MRPReleaseJobOrder> lstSaveReleaseJobOrder = objRJOPostingDetails.SaveMRPReleaseJobOrder.ToList();

                for (int i = 0; i < lstSaveReleaseJobOrder.Count; i++)
                {

                    // Rows are only marked after a successful posting. A vendor whose posting
                    // fails is tried again at its next row, because its rows keep bit 0.
                    if (lstSaveReleaseJobOrder[i].iVendorId > 0 && lstSaveReleaseJobOrder[i].bit == 0)
                    {

                        arrRJO = lstSaveReleaseJobOrder.Where(p => p.iVendorId == lstSaveReleaseJobOrder[i].iVendorId && p.bit == 0).ToArray();

                        // Returns 1 if posted, 0 if refused and -1 on exception. Only a positive
                        // value stamps the group.
                        int iPosting = PostingToJobOrderVoucher(objRJOPostingDetails, arrRJO, ref strBatchNo, ref sError, iLogId, iLoginId, iCompanyId);

                        if (iPosting > 0)
                        {
                            if (arrRJO.Length > 0)
                            {
                                // All rows of the group share this vendor.
                                int vendor = Convert.ToInt32(arrRJO.Select(p => p.iVendorId).First());
                                for (int j = 0; j < lstSaveReleaseJobOrder.Count; j++)
                                {
                                    if (lstSaveReleaseJobOrder[j].iVendorId == vendor && lstSaveReleaseJobOrder[j].bit == 0)
                                    {
                                        lstSaveReleaseJobOrder[j].bit = 1;
                                        // PostingToJobOrderVoucher has just appended its voucher,
                                        // so the last entry of lstVoucherNos is the number for
                                        // this group.
                                        lstSaveReleaseJobOrder[j].sJobOrderNo = lstVoucherNos[lstVoucherNos.Count - 1];
                                    }
                                }
                            }

                        }
                    }
                }
                // Rows whose sJobOrderNo equals the empty string are dropped. Other unstamped rows
                // pass, but the detail save matches rows only by exact voucher number.
                lstSaveReleaseJobOrder = lstSaveReleaseJobOrder.Where(p => p.sJobOrderNo != "").ToList();
                // With no vouchers on the instance the detail save is skipped, and the result then
                // depends only on m_lstJobOrderIds.
                if (lstVoucherNos.Count > 0)
                {

                    // The detail save uses the transaction ids kept per voucher, indexed per row
                    // within each voucher.
                    if (SaveReleaseJobOrderDetails(lstSaveReleaseJobOrder.ToArray(), objRJOPostingDetails.PostingVoucherType, lstVoucherNos.ToArray(), strBatchNo, objRJOPostingDetails.TotalCost, objRJOPostingDetails.PerUnit, iLogId, iLoginId, iCompanyId))
                    {
                        // Returns every voucher number posted through this instance, not only
                        // those from this call.
                        RetlstVoucherNos = lstVoucherNos.ToArray();
                    }
                    else
                    {
                        // SaveReleaseJobOrderDetails rolls back its own transaction before
                        // returning false, so deleting the vouchers is all that is left to undo.
                        for (int i = 0; i < lstVoucherNos.Count; i++)
                        {
                            DeleteTransaction(objRJOPostingDetails.PostingVoucherType, lstVoucherNos[i].ToString(), iLogId, iCompanyId, iLoginId);
                        }
                        return false;
                    }

                }

                // Because m_lstJobOrderIds is an instance field, ids from earlier calls on the
                // same instance are included and count toward a true result.
                lstJobOrderIds = m_lstJobOrderIds;
                if (lstJobOrderIds.Count > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                // An exception here returns false. Vouchers are deleted only on the path where the
                // detail save reports failure.
                return false;
            }
        }

        /// <summary>
        /// Writes the job order data in its own connection and transaction. For each voucher it
        /// inserts a header whose cost is the group's summed dCostPrice and a detail row per order.
        /// It then sets each order's status to 2 and inserts a partial-release row. The transaction
        /// is committed only after all vouchers succeed. Any update or insert that affects no row,
        /// any exception, or an empty voucher list rolls everything back and returns false.
        /// </summary>
        private bool SaveReleaseJobOrderDetails(MRPReleaseJobOrder[] arrMRPReleaseJobOrder, int postingVoucherType, string[] sVoucherNos, string strBatchNo, decimal dTotalCost, bool bPerUnit, int iLogId, int iLoginId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            DbCommand cmd = null;
            DbConnection con = null;
            DbTransaction tran = null;
            int iJobOrderId = 0;
            string strSQLcmd;

            // A separate connection from dbCon and Trans, so this save does not share the release
            // path's transaction.
            using (con = db.CreateConnection())
            {
                con.Open();
                strSQLcmd = "";
                tran = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                try
                {
                    MRPReleaseJobOrder[] arrSaveReleaseJobOrder = arrMRPReleaseJobOrder.ToArray();
                    // A null or empty voucher list skips all work and ends in a rollback with
                    // false.
                    if (sVoucherNos != null && sVoucherNos.Length > 0)
                    {
                        for (int icount = 0; icount < sVoucherNos.Length; icount++)
                        {
                            // The rows stamped with this voucher. If none match, First throws and
                            // the catch rolls back.
                            var VendorRelease = arrSaveReleaseJobOrder.Where(p => p.sJobOrderNo == sVoucherNos[icount]).ToArray();
                            int iVendor = VendorRelease.Select(p => p.iVendorId).First();
                            // The header cost is the sum over the group. Rows costing 120 and 80
                            // give dJobCost 200.
                            decimal dCost = VendorRelease.Sum(p => p.dCostPrice);
                            strSQLcmd = string.Format(@"insert into tMRP_JobOrder{3}(sJoborderNo,iVendorId,dJobCost)
                                                    values ( @sJobOrderNo,{1},{2});Select @@IDENTITY", sVoucherNos[icount].ToString(), iVendor, dCost, FConvert.GetSuffix(iCompanyId));
                            cmd = db.GetSqlStringCommand(strSQLcmd);
                            db.AddInParameter(cmd, "@sJobOrderNo", DbType.String, sVoucherNos[icount] ?? string.Empty);
                            cmd.CommandTimeout = 0;
                            // The new header id, read back with @@IDENTITY in the same batch.
                            iJobOrderId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
                            // Recorded before commit. After a later rollback the id stays in the
                            // list even though the row no longer exists.
                            m_lstJobOrderIds.Add(iJobOrderId);
                            // One detail row per order, carrying the row's own dJobRate.
                            for (int j = 0; j < VendorRelease.Length; j++)
                            {
                                strSQLcmd = string.Format(@"insert into tMRP_JobOrderDetails{0} (iJobOrderId,iProductionOrderId,dJobRate)
                                                           values({1},{2},{3})", FConvert.GetSuffix(iCompanyId), iJobOrderId, VendorRelease[j].iProductionOrderId, VendorRelease[j].dJobRate);
                                cmd = db.GetSqlStringCommand(strSQLcmd);
                                cmd.CommandTimeout = 0;
                                db.ExecuteNonQuery(cmd, tran);
                            }

                            arrMRPReleaseJobOrder = arrSaveReleaseJobOrder.Where(p => p.sJobOrderNo == sVoucherNos[icount].ToString()).ToArray();
                            for (int i = 0; i < arrMRPReleaseJobOrder.Length; i++)
                            {
                                strSQLcmd = "";
                                // Sets status 2 with the MRP calendar date, the current time and
                                // the login as modifier.
                                strSQLcmd = string.Format(@"Update tmrp_ProdOrder{0} Set iOrderStatus = 2 ,iModifiedDate={2},iModifiedTime={3},iModifiedBy={4} Where iProdOrderId={1};", FConvert.GetSuffix(iCompanyId), arrMRPReleaseJobOrder[i].iProductionOrderId, new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, iLoginId);
                                cmd.CommandTimeout = 0;
                                cmd = db.GetSqlStringCommand(strSQLcmd);
                                int iUpdated = db.ExecuteNonQuery(cmd, tran);
                                // An update that touches no row means the order id does not exist
                                // in the year table. The whole save is rolled back.
                                if (iUpdated <= 0)
                                {
                                    tran.Rollback();
                                    return false;
                                }
                                strSQLcmd = "";
                                // The due date is stored as the release date, and the description
                                // is a single space. The i-th row of this voucher is paired with
                                // the i-th transaction id of that voucher, and a shorter list
                                // throws and rolls back.
                                strSQLcmd = string.Format(@"Insert Into tMRP_PartialReleasedProdOrd{10} (iProdOrderId,iDate,fQuantity,bOutSourced,iVendorId,bStatus,sDescription,iTransactionId,iJobOrderId,fCostPrice)
                                                         values ( {0},{1},{2},{3},{4},{5},'{6}',{7},{8},{9});", arrMRPReleaseJobOrder[i].iProductionOrderId, arrMRPReleaseJobOrder[i].iDueDate, arrMRPReleaseJobOrder[i].dQuantityToRelease, 1,
                                                         arrMRPReleaseJobOrder[i].iVendorId, 1, " ", m_dictVoucherTransIds[sVoucherNos[icount]][i], iJobOrderId, arrMRPReleaseJobOrder[i].dCostPrice, FConvert.GetSuffix(iCompanyId));
                                cmd = db.GetSqlStringCommand(strSQLcmd);
                                cmd.CommandTimeout = 0;
                                int iInserted = db.ExecuteNonQuery(cmd, tran);
                                // An insert that reports no row also rolls back everything written
                                // for every voucher so far.
                                if (iInserted <= 0)
                                {
                                    tran.Rollback();
                                    return false;
                                }
                            }
                        }
                        // Commits only after every voucher's header, details, updates and release
                        // rows have been written.
                        tran.Commit();
                        return true;
                    }
                    // Reached only when sVoucherNos is null or empty; nothing has been written,
                    // and the rollback just ends the transaction.
                    tran.Rollback();
                    return false;
                }
                catch (Exception)
                {
                    // Any exception, including a missing transaction id index or a group with no
                    // rows, undoes all work of this call.
                    tran.Rollback();
                    return false;
                }
            }
        }


        /// <summary>
        /// Builds and posts one job order voucher for the given vendor group. The header dates come
        /// from the MRP calendar and the header links to the production order iFPONo. Returns 1
        /// when posted and records the voucher number and transaction ids. Returns 0 when the post
        /// is refused and -1 on any exception.
        /// </summary>
        private int PostingToJobOrderVoucher(MRPRJOPostingDetails objRJOPostingDetails, MRPReleaseJobOrder[] arrSaveReleaseJobOrderFiltered, ref string strVchNo, ref string sError, int iLogId, int iLoginId, int iCompanyId)
        {
            try
            {
                Focus.Transactions.BL.Transactions trans = new Focus.Transactions.BL.Transactions();
                Focus.Transactions.DataStructs.Transaction objTranData = new Focus.Transactions.DataStructs.Transaction();

                objTranData.Header = new Focus.Transactions.DataStructs.TransHeader();
                // Created, modified and document dates all use today from the MRP calendar given
                // by MRPGlobal.m_objCalType.
                objTranData.Header.CreatedDate = new Date().GetToday(MRPGlobal.m_objCalType).Value;
                objTranData.Header.CreatedTime = Time.Now;
                objTranData.Header.ModifiedDate = objTranData.Header.CreatedDate;
                objTranData.Header.ModifiedTime = Time.Now;
                objTranData.Header.Date = objTranData.Header.CreatedDate;
                objTranData.Header.DocNo = "";
                objTranData.Header.EditingLocation = 0;
                objTranData.Header.EnteredBy = iLoginId;
                objTranData.Header.ModifiedBy = iLoginId;
                objTranData.Header.ModifiedDiffLoc = false;
                // Links the voucher header to the production order id supplied in the request.
                objTranData.Header.ProdOrderId = objRJOPostingDetails.iFPONo;
                objTranData.Header.ProductionSize = Convert.ToDecimal(objRJOPostingDetails.dProductionQuantity);
                objTranData.Header.VoucherType = objRJOPostingDetails.PostingVoucherType;

                List<TransBody> lstTransBody = new List<TransBody>();

                // One body line per row. Quantity is dQuantityToRelease, Book is the vendor and
                // the rate is cost divided by quantity.
                for (int i = 0; i < arrSaveReleaseJobOrderFiltered.Length; i++)
                {
                    TransBody objTransBody = new TransBody();

                    List<IdNamePair> lstTag = new List<IdNamePair>();
                    
                    // Body tags are applied first here and header tags afterwards. A header FA or
                    // inventory tag therefore overrides a body one, which is the opposite order to
                    // PostingReleaseorder.
                    if (objRJOPostingDetails.arrFocusBodyTags!=null)
                    {
                        // Indexed by row position without a length check. An array shorter than
                        // the group throws and the method returns -1.
                        for (int j = 0; j < objRJOPostingDetails.arrFocusBodyTags[i].Count; j++)
                        {
                            if (objRJOPostingDetails.arrFocusBodyTags[i][j].iMasterType == objRJOPostingDetails.iFATag)
                            {
                                {
                                    objTransBody.FATag = objRJOPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                                }
                            }
                            else if (objRJOPostingDetails.arrFocusBodyTags[i][j].iMasterType == objRJOPostingDetails.iInvTag)
                            {
                                {
                                    objTransBody.InvTag = objRJOPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                                }
                            }
                            else
                            {
                                IdNamePair objTags = new IdNamePair();
                                objTags.ID = objRJOPostingDetails.arrFocusBodyTags[i][j].iMasterType;

                                objTags.Tag = objRJOPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                                lstTag.Add(objTags);
                            }

                        }
                    }
                    if (objRJOPostingDetails.arrFocusHeaderTags != null)
                    {
                        for (int j = 0; j < objRJOPostingDetails.arrFocusHeaderTags.Length; j++)
                        {
                            if (objRJOPostingDetails.arrFocusHeaderTags[j].iMasterType == objRJOPostingDetails.iFATag)
                            {
                                {
                                    objTransBody.FATag = objRJOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                                }
                            }
                            else if (objRJOPostingDetails.arrFocusHeaderTags[j].iMasterType == objRJOPostingDetails.iInvTag)
                            {
                                {
                                    objTransBody.InvTag = objRJOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                                }
                            }

                            else
                            {
                                IdNamePair objTags = new IdNamePair();
                                objTags.ID = objRJOPostingDetails.arrFocusHeaderTags[j].iMasterType;
                                objTags.Tag = objRJOPostingDetails.arrFocusHeaderTags[j].FieldValue;
                                lstTag.Add(objTags);
                            }
                        }

                    }
                    // Tags are attached only when at least one tag was collected.
                    if (lstTag != null && lstTag.Count>0)
                    {
                        objTransBody.Tags = lstTag.ToArray();
                    }
                    objTransBody.Sales = new Focus.Transactions.DataStructs.TransSales();
                    objTransBody.Book = arrSaveReleaseJobOrderFiltered[i].iVendorId;
                    objTransBody.Sales.Quantity = arrSaveReleaseJobOrderFiltered[i].dQuantityToRelease;
                    objTransBody.Sales.Product = arrSaveReleaseJobOrderFiltered[i].iProductId;
                    // Rate = cost / quantity. Cost 300 with quantity 12 gives 25. A zero quantity
                    // throws DivideByZeroException and the method returns -1.
                    objTransBody.Sales.OrigRate = arrSaveReleaseJobOrderFiltered[i].dCostPrice / arrSaveReleaseJobOrderFiltered[i].dQuantityToRelease;

                    List<BinsQuantity> binsData = new List<BinsQuantity>();

                    // Each line is sent with an empty bin list.
                    objTransBody.Sales.BinsData = binsData.ToArray();

                    lstTransBody.Add(objTransBody);

                }

                if (lstTransBody != null)
                {
                    objTranData.BodyData = lstTransBody.ToArray();
                }

                trans.bInfPresent = true;
                Focus.Transactions.DataStructs.VoucherPostStatus VPS = trans.PostVoucherWithTrans(objTranData, iLogId, iCompanyId, iLoginId, ref sError, false, false, null, null);

                if (VPS.Posted)
                {
                    objRJOPostingDetails.VoucherNo = VPS.VoucherNo;

                    lstVoucherNos.Add(VPS.VoucherNo);
                    // Keyed by voucher number, for SaveReleaseJobOrderDetails to read row by row.
                    // This method does not set the strVchNo field.
                    m_dictVoucherTransIds[VPS.VoucherNo] = VPS.TransIds.ToArray();
                    return 1;
                }
                else
                {
                    return 0;
                }



            }
            catch (Exception)
            {
                // The negative value marks an exception. The caller treats it, like 0, as not
                // posted.
                return -1;
            }
        }


        /// <summary>
        /// Deletes a posted voucher through the Transactions library. The returned status is not
        /// examined, and every exception is swallowed, so callers never learn whether the delete
        /// succeeded.
        /// </summary>
        public static void DeleteTransaction(Int32 iVoucherType, string strVoucherNo, Int32 LoginHandle, Int32 iCompanyId, Int32 iUserId)
        {
            try
            {

                Focus.Transactions.BL.Transactions trans = new Focus.Transactions.BL.Transactions();

                // LoginHandle and iUserId are passed straight through in the library's parameter
                // order.
                Focus.Transactions.DataStructs.VoucherDeleteStatus stat = trans.DeleteVoucher(iVoucherType, strVoucherNo,
                    LoginHandle, iCompanyId, iUserId);


            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// For the orders in the hierarchy of the given ids, sums allocated fQty across the
        /// schedule's allocation details. Each entry holds the order id in LID and the total as
        /// text in Name. Any exception gives null.
        /// </summary>
        public List<IdNamepair> GetProductionOrderScheduledQuantity(long[] arriProdOrderIds, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            DbCommand cmd = null;
            List<IdNamepair> lst = new List<IdNamepair>();
            try
            {
                string strSQL = "";

                // The ids are joined with commas and passed as a single quoted string to the
                // hierarchy function. Ids 10 and 11 become '10,11'; an empty array becomes ''.
                strSQL = string.Format(string.Format(@"select ProdOrders.iProdOrderId,SUM(fQty) Qty from tMrp_ProdOrder{0} ProdOrders
                                        inner join tMrp_AllocHeader{1} Header on Header.iScheduleId = ProdOrders.iScheduleId
                                        inner join tMrp_AllocDetails{2} Details on Details.iScheduleId = Header.iScheduleId
                                        where iProdOrderId in (select Master_Id from fMrp_GetCompleteProductionHierarchy{3}('{4}'))
                                        group by ProdOrders.iProdOrderId", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), string.Join(",", arriProdOrderIds)));

                cmd = db.GetSqlStringCommand(strSQL.ToString());
                IDataReader reader = db.ExecuteReader(cmd);

                while (reader.Read())
                {
                    IdNamepair obj = new IdNamepair();
                    // Orders without an allocation header or details produce no row, so they are
                    // absent from the result rather than listed with zero.
                    obj.LID = Convert.ToInt64(reader["iProdOrderId"]);
                    // The summed quantity is returned as text. Callers must parse it back into a
                    // number.
                    obj.Name = Convert.ToString(reader["Qty"]);
                    lst.Add(obj);
                }

                reader.Close();
                return lst;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns the routing nodes of the order's routing: ID is the node body id, Name the
        /// process name and Tag the process id as a string. On an exception the rows read so far
        /// are returned instead of null.
        /// </summary>
        public List<IdNamePair> GetProcessDetails(long iProductionOrderId, int iCompanyId)
        {
            List<IdNamePair> lst = new List<IdNamePair>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            DbCommand cmd = null;
            try
            {
                string strSQL = "";

                strSQL = string.Format(@"select Nodes.iProcessId,Nodes.iBodyId ,Nodes.sProcessName from tMrp_ProdOrder{0} ProdOrder
                                inner join mMRP_RoutingHeader RH on ProdOrder.iRoutingId=RH.iRoutingId
                                inner join mMRP_RoutingNodes Nodes on Nodes.iHeaderId=RH.iRoutingId
                                where iProdOrderId={1}", FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                cmd = db.GetSqlStringCommand(strSQL.ToString());
                IDataReader reader = db.ExecuteReader(cmd);

                while (reader.Read())
                {
                    // The process id is kept as text in Tag. PostingRaiseIndentToStore converts it
                    // back with Convert.ToInt32.
                    lst.Add(new IdNamePair() { ID = Convert.ToInt32(reader["iBodyId"]), Name = Convert.ToString(reader["sProcessName"]), Tag = Convert.ToString(reader["iProcessId"]) });
                }

                return lst;
            }
            catch (Exception)
            {
                return lst;
            }
        }


        /// <summary>
        /// Posts one issue voucher per production order for the materials needed at the given
        /// quantity. Service products are removed, and tags come from the screen with BOM tag
        /// values as fallbacks. Every post status is returned in order, whether posted or not. An
        /// exception stops the loop and returns the statuses collected so far.
        /// </summary>
        public List<Focus.Transactions.DataStructs.VoucherPostStatus> PostingRaiseIndentToStore(List<ReleaseProductionOrderData> lstReleaseProductionOrderData, int iPostingVoucherType, FocusTags[] arrFocusHeaderTags,
            List<FocusTags>[] arrFocusBodyTags, ref string sError, ref List<long> TransIds, int iLogId, int iLoginId, int iCompanyId,
            List<IdNamePair> lstPreferenceOptions, bool bAllowUserToIssuesAndReceiptProcessWise, int iFATag, int iInvTag)
        {

            long ProdOrderId = 0;
            decimal Qty = decimal.Zero;
            ProductionReturnData prd = new ProductionReturnData();
            Focus.Transactions.BL.Transactions objBLTransaction = new Focus.Transactions.BL.Transactions();
            List<TransBody> objCopyTransBody = new List<TransBody>();
            List<IdNamePair> lstBOMTag = new List<IdNamePair>();                      
            Focus.Transactions.DataStructs.VoucherPostStatus objVoucherPostStatusCurrent = null;
            List<Focus.Transactions.DataStructs.VoucherPostStatus> objVoucherPostStatus = null;
            List < Focus.Transactions.DataStructs.VoucherPostStatus > lstVoucherPostStatus = new List<Focus.Transactions.DataStructs.VoucherPostStatus>();

            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            // Read outside the try block, so a failure here propagates to the caller instead of
            // returning an empty list.
            int Modules = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " +
            FConvert.GetYearId(iCompanyId)));
            bool IndentCapacity = ((Modules & 131072) > 0);

            try
            {
                // Each row gives its own transaction: order id, quantity, materials and tags are
                // rebuilt for each iteration.
                for (int i = 0; i < lstReleaseProductionOrderData.Count; i++)
                {
                    #region Variable Declaration
                    List<int> lstProductIds = new List<int>();
                    List<int> lstservice = new List<int>();
                    Focus.Transactions.DataStructs.Transaction objTranData = new Focus.Transactions.DataStructs.Transaction();
                    objCopyTransBody = new List<TransBody>();
                    ProdOrderId = lstReleaseProductionOrderData[i].iProdOrderId;
                    Qty = lstReleaseProductionOrderData[i].fQuantity;
                    // Routing nodes of the order. Their Tag drives the process-wise issue below.
                    lstBOMTag = GetProcessDetails(ProdOrderId, iCompanyId);
                    #endregion

                    #region Capacity Planning
                    // With the module bit clear, materials come from the Transactions library's
                    // issue builders. With it set, they come from GetProductionDataForRelease,
                    // which reads the reservations made for the order.
                    if (!IndentCapacity)
                    {
                    #endregion

                            // Process-wise issue needs routing nodes. An order without nodes falls
                            // back to a single issue for the whole order.
                            if (bAllowUserToIssuesAndReceiptProcessWise)
                            {
                                if (lstBOMTag != null && lstBOMTag.Count > 0)
                                {
                                    for (int j = 0; j < lstBOMTag.Count; j++)
                                    {
                                        // One call per routing node, with the node's process id
                                        // parsed from Tag. The lines of every process are
                                        // concatenated into one voucher.
                                        prd = objBLTransaction.GetProductionOrderDataForIssueProcessWise(ProdOrderId,
                                            Convert.ToInt32(lstBOMTag[j].Tag), Qty, lstPreferenceOptions, iCompanyId, false, 0);


                                        objCopyTransBody.AddRange(prd.arrTransBody);

                                    }
                                }
                                else
                                {

                                    prd = objBLTransaction.GetProductionOrderDataForIssue(ProdOrderId, Qty,
                                        lstPreferenceOptions, false, iCompanyId, 0);


                                    objCopyTransBody.AddRange(prd.arrTransBody);
                                }
                            }
                            else
                            {
                                prd = objBLTransaction.GetProductionOrderDataForIssue(ProdOrderId, Qty,
                                        lstPreferenceOptions, false, iCompanyId, 0);


                                objCopyTransBody.AddRange(prd.arrTransBody);

                            }
                        }
                        #region Capacity Planning
                        else
                        {
                            prd = GetProductionDataForRelease(ProdOrderId, Qty, iPostingVoucherType, iCompanyId);
                            objCopyTransBody.AddRange(prd.arrTransBody);
                        }
                        #endregion
                    

                    // Product ids of all lines, used to find which ones are service items.
                    lstProductIds.AddRange(objCopyTransBody.Select(p => p.Sales.Product));
                    lstservice = GetserviceItemIds(lstProductIds, iCompanyId);
                    List<TransBody> lst = new List<TransBody>();
                    for (int b = 0; b < objCopyTransBody.Count; b++)
                    {
                        // Lines whose product is a service item are left out of the voucher.
                        bool blnService = lstservice.Contains(objCopyTransBody[b].Sales.Product);
                        if (!blnService)
                        {
                            lst.Add(objCopyTransBody[b]);
                        }
                    }
                    objCopyTransBody = lst;

                    objTranData.Header = new Focus.Transactions.DataStructs.TransHeader();
                    objTranData.Header.CreatedDate = Date.DateToInt(System.DateTime.Now);
                    objTranData.Header.CreatedTime = Time.TimeToInt(System.DateTime.Now);
                    objTranData.Header.Date = Date.DateToInt(System.DateTime.Now);
                    objTranData.Header.DocNo = "";
                    objTranData.Header.EditingLocation = 0;
                    objTranData.Header.EnteredBy = iLoginId;
                    objTranData.Header.ModifiedBy = iLoginId;
                    objTranData.Header.ModifiedDate = Date.DateToInt(System.DateTime.Now);
                    objTranData.Header.ModifiedDiffLoc = false;
                    objTranData.Header.ModifiedTime = Time.TimeToInt(System.DateTime.Now);
                    // The header links to the production order and uses the release quantity as
                    // the production size.
                    objTranData.Header.ProdOrderId = ProdOrderId;
                    objTranData.Header.ProductionSize = Qty;
                    objTranData.Header.VoucherType = iPostingVoucherType;
                   // The BOM tag for this order: ID is the tag value, Tag the tag id. When the BOM
                   // has no row, ID is 0 and Tag converts to 0 below.
                   IdNamePair objBOMTag= GetBOMTags(ProdOrderId, iCompanyId);

                    // Tags are rebuilt for each material line from the header tags, then from the
                    // first body tag list.
                    for (int k = 0; k < objCopyTransBody.Count; k++)
                    {
                        List<IdNamePair> lstTag = new List<IdNamePair>();

                    if (arrFocusHeaderTags != null)
                    {
                        for (int j = 0; j < arrFocusHeaderTags.Length; j++)
                        {
                            if (arrFocusHeaderTags[j].iMasterType == iFATag)
                            {
                                {
                                    // A line without an FA tag receives the BOM tag value. A line
                                    // that already has one receives the header's value instead.
                                    // Example: FATag 0 with BOM ID 14 gives 14; FATag 3 with
                                    // header value 8 gives 8.
                                    if (objCopyTransBody[k].FATag == 0)
                                        objCopyTransBody[k].FATag = Convert.ToInt32( objBOMTag.ID);
                                    else
                                    objCopyTransBody[k].FATag = arrFocusHeaderTags[j].FieldValue;
                                }
                            }
                            else if (arrFocusHeaderTags[j].iMasterType == iInvTag)
                            {
                                {
                                    // Same rule as the FA tag, applied to the inventory tag.
                                    if (objCopyTransBody[k].InvTag == 0)
                                        objCopyTransBody[k].InvTag = Convert.ToInt32(objBOMTag.ID);
                                    else
                                    objCopyTransBody[k].InvTag = arrFocusHeaderTags[j].FieldValue;
                                }
                            }
                            else if (arrFocusHeaderTags[j].FieldName == "Work in progress")
                            {
                                // The "Work in progress" value always overrides the line's Book.
                                objCopyTransBody[k].Book = arrFocusHeaderTags[j].FieldValue;
                            }
                            else if (arrFocusHeaderTags[j].FieldName == "Stocks Account")
                            {
                                // The "Stocks Account" value fills Code only when the line has
                                // none.
                                if (objCopyTransBody[k].Code == 0)
                                objCopyTransBody[k].Code = arrFocusHeaderTags[j].FieldValue;
                            }

                            else if (arrFocusHeaderTags[j].FieldName == "Due Date")
                            {
                                objCopyTransBody[k].DueDate = arrFocusHeaderTags[j].FieldValue;
                            }
                            else
                            {
                                IdNamePair objTags = new IdNamePair();
                                objTags.ID = arrFocusHeaderTags[j].iMasterType;
                                // When the BOM's tag id matches this tag's master type and the BOM
                                // value is positive, the BOM value wins. Example: BOM Tag 5 with
                                // ID 14 against a header tag of master type 5 and value 9 gives
                                // 14.
                                if (Convert.ToInt32(objBOMTag.Tag) == arrFocusHeaderTags[j].iMasterType && objBOMTag.ID>0)
                                    objTags.Tag = objBOMTag.ID;
                                else
                                    objTags.Tag = arrFocusHeaderTags[j].FieldValue;
                                
                                lstTag.Add(objTags);
                            }
                        }

                    }

                    if (arrFocusBodyTags != null)
                    {
                        if (arrFocusBodyTags.Count() > 0)
                        {
                            // Only the first body tag list is used, for every line of every order.
                            // FA and inventory tags from it fill only lines still at 0.
                            for (int j = 0; j < arrFocusBodyTags[0].Count; j++)
                            {
                                if (arrFocusBodyTags[0][j].iMasterType == iFATag)
                                {
                                    {
                                        if (objCopyTransBody[k].FATag==0)
                                        objCopyTransBody[k].FATag = arrFocusBodyTags[0][j].FieldValue;
                                    }
                                }
                                else if (arrFocusBodyTags[0][j].iMasterType == iInvTag)
                                {
                                    {
                                        if (objCopyTransBody[k].InvTag == 0)
                                        objCopyTransBody[k].InvTag = arrFocusBodyTags[0][j].FieldValue;
                                    }
                                }
                                else
                                {
                                    IdNamePair objTags = new IdNamePair();
                                    objTags.ID = arrFocusBodyTags[0][j].iMasterType;
                                    if (Convert.ToInt32(objBOMTag.Tag) == arrFocusBodyTags[0][j].iMasterType && objBOMTag.ID>0)
                                        objTags.Tag = objBOMTag.ID;
                                    else
                                        objTags.Tag = arrFocusBodyTags[0][j].FieldValue;
                                    lstTag.Add(objTags);
                                }

                            }
                        }
                    }
                      // Replaces any tags the library placed on the line with the list built
                      // above.
                      objCopyTransBody[k].Tags = lstTag.ToArray();
                    
                    }
                    

                    objTranData.BodyData = objCopyTransBody.ToArray();
                    objBLTransaction.bInfPresent = true;

                    objVoucherPostStatusCurrent = objBLTransaction.PostVoucherWithTrans(objTranData, iLogId, iCompanyId, iLoginId, ref sError, false, false, null, null);
                    // Statuses are collected whether or not the voucher posted. Callers must check
                    // Posted on each entry.
                    lstVoucherPostStatus.Add(objVoucherPostStatusCurrent);

                    // Posted vouchers are appended to lstVoucherNos and strVchNo. They are not
                    // added to m_dictVoucherTransIds.
                    if (objVoucherPostStatusCurrent.Posted)
                    {
                        lstVoucherNos.Add(objVoucherPostStatusCurrent.VoucherNo);
                        strVchNo = objVoucherPostStatusCurrent.VoucherNo;
                        // Overwritten for each posted order, so after the loop TransIds holds the
                        // ids of the last posted voucher only.
                        TransIds = objVoucherPostStatusCurrent.TransIds.ToList();
                    }

                }
                objVoucherPostStatus = lstVoucherPostStatus;
                return objVoucherPostStatus;
            }
           
           
            catch (Exception)
            {
                // The statuses of orders handled before the exception are returned; later orders
                // are not attempted.
                objVoucherPostStatus = lstVoucherPostStatus;
                return objVoucherPostStatus;

            }
        }

        /// <summary>
        /// Returns the ids, among those given, whose product type is 1. Any error returns an empty
        /// list, so nothing is treated as a service item.
        /// </summary>
        private List<int> GetserviceItemIds(List<int> lstProductIds, int iCompanyId)
        {
            try
            {
                List<int> lstservice = new List<int>();
                // Ids are inlined as a comma list. An empty input produces "in ()", which fails in
                // SQL and takes the catch path.
                string str = string.Join(",", lstProductIds);
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
                DbCommand cmd = null;

                string strSQLCommand = string.Format(string.Format(@"select iMasterId from vmCore_Product where iMasterId in ({0}) and iProductType = 1", str));
                cmd = db.GetSqlStringCommand(strSQLCommand);
                cmd.CommandTimeout = 0;
                IDataReader reader = db.ExecuteReader(cmd);
                while (reader.Read())
                {
                    lstservice.Add(Convert.ToInt32(reader["iMasterId"]));
                }
                reader.Close();
                return lstservice;
            }
            catch(Exception)
            {
                return new List<int>();
            }
        }
        /// <summary>
        /// Reads the variant and main product of one production order from its main body line. With
        /// several rows, the last one read wins. With none, or on any exception, the returned
        /// object keeps its default values.
        /// </summary>
        public ProductionOrdersToValidateAndRelease GetVariantAndProductId(long iProductionOrderId, int iCompanyId)
        {
            ProductionOrdersToValidateAndRelease objProduction = new ProductionOrdersToValidateAndRelease();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            DbCommand cmd = null;
            try
            {
                // The order header and body tables both use the company suffix.
                string strSQLCommand = string.Format(@"select  distinct a.iProdOrderId, iVaraintId,B.iItem from tMrp_ProdOrder{0} A
                    inner join tMrp_ProdOrderBody{0}  B on A.iProdOrderId=b.iProdOrderId 
                    and b.bMainProduct=1 where A.iProdOrderId={1}", FConvert.GetSuffix(iCompanyId), iProductionOrderId);

                cmd = db.GetSqlStringCommand(strSQLCommand);
                IDataReader reader = db.ExecuteReader(cmd);

                // No rows leaves the object with default values rather than returning null.
                while (reader.Read())
                {


                   objProduction.iProductId = Convert.ToInt32(reader["iItem"]);
                   objProduction.iVaraintId = Convert.ToInt32(reader["iVaraintId"]);
                    objProduction.iProductionOrderId = Convert.ToInt64(reader["iProdOrderId"]);
                }



                reader.Close();

                return objProduction;
            }
            catch (Exception)
            {
                return new ProductionOrdersToValidateAndRelease();
            }
        }

        /// <summary>
        /// Compares each raw material needed by the orders to release with the total stock minus
        /// the quantities committed to released and in-progress orders. The committed quantities
        /// are exploded BOM needs plus quantities already issued to those orders. For example,
        /// stock 100, released needs 30 and issued 10 give reserved 40 and available 60. When
        /// lstExplodedBOM is empty, the explosion of lstPO is computed and handed back through the
        /// ref parameter.
        /// </summary>
        public List<ExplodedProductStocksWhilerelese> PrepareStocksReservationforRelease(ref List<MRPExplodeBOM> lstExplodedBOM, List<ExplodedProductStocksWhilerelese> lstExplodedProductStocks, List<ProductionOrdersToValidateAndRelease> lstPO, int iCompanyId)
        {
            List<ExplodedProductStocksWhilerelese> lstreleasewhe = new List<ExplodedProductStocksWhilerelese>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            string productsString = string.Empty;
            List<MRPExplodeBOM> lstBOM = new List<MRPExplodeBOM>();
            // The caller's explosion is reused when supplied. Otherwise each order is exploded one
            // level for its quantity and the result replaces lstExplodedBOM.
            if (lstExplodedBOM == null || lstExplodedBOM.Count == 0)
            {
                for (int i = 0; i < lstPO.Count; i++)
                {

                    // dPOQuantity is passed both as the quantity and as the actual quantity, with
                    // level 0, parent and child 1, and today's date.
                    List<MRPExplodeBOM> lstbomsingeLevel1 = GetExplodeRMSByVarientSingleLevel(true, lstPO[i].iProductId, lstPO[i].iVaraintId,
                        Convert.ToDouble(lstPO[i].dPOQuantity), Convert.ToDouble(lstPO[i].dPOQuantity), 0, false, 1, 1, (int)Date.DateToInt(DateTime.Now),
                        false, false, iCompanyId);
                    lstBOM.AddRange(lstbomsingeLevel1);
                }
                lstExplodedBOM = lstBOM;
            }
            else
                lstBOM = lstExplodedBOM;

            // Every order with status 2 or 3 and at least one partial-release row, with its
            // released quantity as dPOQuantity.
            List<ProductionOrdersToValidateAndRelease> lstAllProductionOrders = GetAllProductionOrdersReleasedAndWIP(db, iCompanyId);

            // Taken before the filter below, so this array can include variants that the filter
            // later removes.
            int[] iVareintids = lstAllProductionOrders.Select(p => p.iVaraintId).Distinct().ToArray();

            int[] arrProducts = lstBOM.Select(m => m.iProduct).Distinct()
                .ToArray();

            productsString = string.Join<int>(",", arrProducts);

            // Keeps only orders whose variant's BOM contains at least one of the products being
            // released.
            lstAllProductionOrders = GetVareintsAndPOTObeConsider(lstAllProductionOrders, iVareintids, productsString, db, iCompanyId);

            List<ProductionOrdersToValidateAndRelease> lstVareintEXCVarients = new List<ProductionOrdersToValidateAndRelease>();
            // One aggregate per variant. A variant removed by the filter gets variant 0, product 0
            // and quantity 0 from FirstOrDefault and an empty Sum, and is still exploded.
            for (int i = 0; i < iVareintids.Length; i++)
            {
                ProductionOrdersToValidateAndRelease objProductionOrdersToValidateAndRelease = new ProductionOrdersToValidateAndRelease();

                objProductionOrdersToValidateAndRelease.iVaraintId = lstAllProductionOrders.Where(m => m.iVaraintId == iVareintids[i]).Select(q => q.iVaraintId).FirstOrDefault();
                objProductionOrdersToValidateAndRelease.iProductId = lstAllProductionOrders.Where(m => m.iVaraintId == iVareintids[i]).Select(q => q.iProductId).FirstOrDefault();

                // Released quantity summed over the orders of this variant. Orders with 20 and 30
                // give 50.
                decimal Poqty = lstAllProductionOrders.Where(m => m.iVaraintId == iVareintids[i]).Sum(m => m.dPOQuantity);

                objProductionOrdersToValidateAndRelease.dPOQuantity = Poqty;
                lstVareintEXCVarients.Add(objProductionOrdersToValidateAndRelease);
            }
            List<MRPExplodeBOM> lstReservedBOM = new List<MRPExplodeBOM>();
            for (int i = 0; i < lstVareintEXCVarients.Count; i++)
            {
                // Explodes each variant one level for its summed released quantity to get the
                // materials those orders still need.
                List<MRPExplodeBOM> lstbomsingeLevel1 = GetExplodeRMSByVarientSingleLevel(true, lstVareintEXCVarients[i].iProductId,
                    lstVareintEXCVarients[i].iVaraintId, Convert.ToDouble(lstVareintEXCVarients[i].dPOQuantity),
                    Convert.ToDouble(lstVareintEXCVarients[i].dPOQuantity), 0, false, 1, 1, (int)Date.DateToInt(DateTime.Now), false, false, iCompanyId);
                lstReservedBOM.AddRange(lstbomsingeLevel1);
            }
            // Holds the order ids of the filtered list, joined below for the issue lookup.
            long[] ivaraints = lstAllProductionOrders.Where(p => p.iProductionOrderId > 0).Select(q => q.iProductionOrderId).ToArray();
            string strproductionOrders = string.Join(",", ivaraints);
            List<GetIssueItemsByProductionOrder> lstissues = new List<GetIssueItemsByProductionOrder>();
            // With no orders the lookup is skipped, because an empty id list would produce "in
            // ()".
            if (strproductionOrders != "")
            {
                lstissues = GetIssueItemsByProductionOrder(strproductionOrders, db, iCompanyId);

                
                // Issued quantities are added as extra lines carrying only product and quantity.
                // They add to the reserved totals but have no unit.
                lstReservedBOM.AddRange(lstissues.Select(p => new MRPExplodeBOM()
                    {
                        iProduct = p.iProduct,
                        dTotalQuantity = p.fQuantity
                    }));
            }

            List<MRPExplodeBOM> lstBomFinal = new List<MRPExplodeBOM>();

            // Keeps only lines for the products being released, grouped product by product.
            if (lstReservedBOM != null && lstReservedBOM.Count>0)
            {
                for (int i = 0; i < arrProducts.Length; i++)
                {
                    List<MRPExplodeBOM> lstFilter = new List<MRPExplodeBOM>();

                    lstFilter = lstReservedBOM.Where(m => m.iProduct == arrProducts[i]).ToList();
                    lstBomFinal.AddRange(lstFilter);

                }
            }

            MRPGlobal mrp = new MRPGlobal();

            List<MRPExplodeBOM> lstnotconsiderWitiNoRMS = new List<MRPExplodeBOM>();

            if (lstBomFinal != null && lstBomFinal.Count > 0)
            {
                for (int i = 0; i < arrProducts.Length; i++)
                {
                    ExplodedProductStocksWhilerelese objExplodedProductStocksWhilerelese = new ExplodedProductStocksWhilerelese();

                    // Total committed quantity for one product across exploded needs and issues.
                    decimal dresr = lstBomFinal.Where(m => m.iProduct == arrProducts[i]).Sum(m => m.dTotalQuantity);
                    // The unit is taken only when something is reserved. Otherwise it stays at its
                    // default and is passed to the stock query as such.
                    if (dresr > 0)
                        objExplodedProductStocksWhilerelese.iUnit = lstBomFinal.Where(m => m.iProduct == arrProducts[i]).Select(q => q.iUnitId).FirstOrDefault();
                    objExplodedProductStocksWhilerelese.dReservedForReleasedandWIP = dresr;
                    // Total stock of the product in the chosen unit, read through MRPGlobal.
                    objExplodedProductStocksWhilerelese.dStocksQuantity = mrp.GetTotalStock(arrProducts[i], 0, iCompanyId, null, objExplodedProductStocksWhilerelese.iUnit);
                    objExplodedProductStocksWhilerelese.iProductId = arrProducts[i];
                    // Available = stock − reserved. The result can be negative when commitments
                    // exceed stock.
                    objExplodedProductStocksWhilerelese.dCurrentAvailable = objExplodedProductStocksWhilerelese.dStocksQuantity - objExplodedProductStocksWhilerelese.dReservedForReleasedandWIP;

                    lstreleasewhe.Add(objExplodedProductStocksWhilerelese);
                }
            }
            else
            {
                // Nothing is reserved for any product. The unit comes from the release explosion
                // and the whole stock counts as available.
                for (int i = 0; i < arrProducts.Length; i++)
                {
                    ExplodedProductStocksWhilerelese objExplodedProductStocksWhilerelese = new ExplodedProductStocksWhilerelese();
                    objExplodedProductStocksWhilerelese.iUnit = lstBOM.Where(m => m.iProduct == arrProducts[i]).Select(q => q.iUnitId).FirstOrDefault();
                    objExplodedProductStocksWhilerelese.dReservedForReleasedandWIP = decimal.Zero;

                    objExplodedProductStocksWhilerelese.dStocksQuantity = mrp.GetTotalStock(arrProducts[i], 0, iCompanyId, null, objExplodedProductStocksWhilerelese.iUnit);
                    objExplodedProductStocksWhilerelese.iProductId = arrProducts[i];
                    objExplodedProductStocksWhilerelese.dCurrentAvailable = objExplodedProductStocksWhilerelese.dStocksQuantity;
                    lstreleasewhe.Add(objExplodedProductStocksWhilerelese);
                }
            }

            return lstreleasewhe;

        }

        
        /// <summary>
        /// Reads reserved stock summed per production order, product and iType. It then scales each
        /// sum by dReleasePOQuantity / dProductionOrderQuantity. Reserved 40 on an order of 100
        /// with 25 released gives 10. A zero order quantity throws, and the catch rethrows.
        /// </summary>
        private void GetExplodeFromPlanning(int iProductId, int iProductionOrderId, decimal dProductionOrderQuantity, decimal dReleasePOQuantity, int iCompnayId)
        {
            Database db;
            IDataReader reader = null;
            DbCommand cmd = null;
            List<MRPExplodeBOM> lstbom = new List<MRPExplodeBOM>();
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompnayId, -1);
                string strSQL = string.Empty;
                // The reservations are reached through the link from requirement to
                // issue-to-production rows. The doc type and type filters are fixed values in the
                // query.
                strSQL = string.Format(@"select ISP.iProductId,isp.iProdOrderId,SUM(A.fQuantity) fQuantity,iType from tCore_ReservedStock{0} A
                                        inner join tMRP_PDRStockReservationLink{0} B on A.iReqTransactionId = b.iPDRSTRId
                                        inner join  tMRP_IssueToProduction{0} ISP on ISP.iPDRID = b.iPDRId
                                        where iResDocType = 3 and iType in (12, 0)
                                        group by isp.iProdOrderId, ISP.iProductId,iType", FConvert.GetSuffix(iCompnayId));
                cmd = db.GetSqlStringCommand(strSQL);
                cmd.CommandTimeout = 0;
                cmd.CommandType = CommandType.Text;
                reader = db.ExecuteReader(cmd);
                while (reader.Read())
                {
                    MRPExplodeBOM mrpexp = new MRPExplodeBOM();
                    decimal fQuantity = Convert.ToDecimal(reader["fQuantity"]);
                    decimal fQtyExpd =(fQuantity * dReleasePOQuantity) / dProductionOrderQuantity;
                }
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// Returns the orders whose variant's BOM contains at least one of the given products. The
        /// SQL walks the comma list of variant ids one by one and returns each variant that has
        /// such a BOM line. Example: variants 3 and 8 where only 8 uses product 41 keeps only the
        /// orders of variant 8.
        /// </summary>
        private List<ProductionOrdersToValidateAndRelease> GetVareintsAndPOTObeConsider(List<ProductionOrdersToValidateAndRelease> lstProductionOrderList,
          int[] arrVareintids, string strDistinctProducts, Database db, int iCompanyId)
        {
            List<ProductionOrdersToValidateAndRelease> lst = new List<ProductionOrdersToValidateAndRelease>();
            string strVarientIds = string.Join(",", arrVareintids);
            // Both lists are inlined as quoted strings and split by fCore_fnDStringToTable. The
            // loop runs once per variant inserted, reading rows by identity 1, 2, … n.
            string strSqlCOmmand = string.Format(@"declare @svarientIds nvarchar(max)='{0}'
                        declare @sProductIds nvarchar(max)='{1}'
                        declare @rowcount int =0
                        declare @idIdent int=0
                        declare @ivarientTemp int=0
                        create table  #tblVareintsRet (iVarient int )

                        create table  #tblVareints (id int identity(1,1),iVarient int )
                        insert into #tblVareints
                         SELECT value FROM dbo.fCore_fnDStringToTable(@svarientIds, ',')

                          set @rowcount=@@ROWCOUNT 

                        while @rowcount>0
                        begin
                        set @idIdent=@idIdent+1
                        select @ivarientTemp=iVarient from #tblVareints where id=@idIdent
                        insert into #tblVareintsRet
                        select top 1 iVariantId from mMRP_BOMBody where iVariantId=@ivarientTemp and 
                        iProductId in (SELECT value FROM dbo.fCore_fnDStringToTable(@sProductIds, ','))
                          set @rowcount=@rowcount-1
                        end
                        select * from #tblVareintsRet
                        drop table #tblVareintsRet
                        drop table #tblVareints", strVarientIds, strDistinctProducts);

            DbCommand cmd = null;
            cmd = db.GetSqlStringCommand(strSqlCOmmand);
            IDataReader reader = db.ExecuteReader(cmd);
            List<int> lstVarients = new List<int>();
            while (reader.Read())
            {
                lstVarients.Add(Convert.ToInt32(reader[0]));
            }
            reader.Close();
            // Orders are gathered variant by variant in the order the SQL returned the variants.
            for (int i = 0; i < lstVarients.Count; i++)
            {
                List<ProductionOrdersToValidateAndRelease> lstTemp = new List<ProductionOrdersToValidateAndRelease>();
                lstTemp = lstProductionOrderList.Where(p => p.iVaraintId == lstVarients[i]).ToList();
                lst.AddRange(lstTemp);
            }
            return lst;
        }

        /// <summary>
        /// Lists each order with status 2 or 3, its variant, main product item and summed
        /// partial-release quantity. Orders with no partial-release row are excluded by the inner
        /// join. Partial rows of 15 and 5 on a status-3 order give POQuantity 20 and status 3.
        /// </summary>
        private List<ProductionOrdersToValidateAndRelease> GetAllProductionOrdersReleasedAndWIP(Database db, int iCompanyId)
        {
            List<ProductionOrdersToValidateAndRelease> List = new List<ProductionOrdersToValidateAndRelease>();
            DbCommand cmd = null;
            string sql = string.Empty;

            // The status column is a literal in each half of the UNION ALL, so it always equals
            // the status that was filtered.
            sql = string.Format(string.Format(@" select A.iProdOrderId  iProductionOrderId, a.iVaraintId, sum(PP.fQuantity) POQuantity, 2 OrderSatus,b.iItem from tMrp_ProdOrder{0} A
                                inner
                                join tMrp_ProdOrderBody{1} B on a.iProdOrderId = b.iProdOrderId and b.bMainProduct = 1
                                inner join tMRP_PartialReleasedProdOrd{2} PP on PP.iProdOrderId=a.iProdOrderId
                                where iOrderStatus = 2
                                group by A.iProdOrderId , a.iVaraintId,b.iItem
                                union all
                                select a.iProdOrderId, a.iVaraintId, sum(PP.fQuantity) POQuantity, 3 OrderSatus,b.iItem from tMrp_ProdOrder{3} A
                                inner
                                join tMrp_ProdOrderBody{4} B on a.iProdOrderId = b.iProdOrderId and b.bMainProduct = 1 
                               inner join tMRP_PartialReleasedProdOrd{5} PP on PP.iProdOrderId=a.iProdOrderId
                                where iOrderStatus = 3
                                group by a.iProdOrderId, a.iVaraintId,b.iItem", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), 
                            FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId)));
            cmd = db.GetSqlStringCommand(sql);
            IDataReader reader = db.ExecuteReader(cmd);
            while (reader.Read())
            {
                ProductionOrdersToValidateAndRelease obj = new ProductionOrdersToValidateAndRelease();
                // POQuantity is the released quantity, not the order's body quantity.
                obj.dPOQuantity = Convert.ToDecimal(reader["POQuantity"]);
                obj.iVaraintId = Convert.ToInt32(reader["iVaraintId"]);
                obj.iProductionOrderId = Convert.ToInt64(reader["iProductionOrderId"]);

                obj.iOrderSatus = Convert.ToInt32(reader["OrderSatus"]);
                obj.iProductId = Convert.ToInt32(reader["iItem"]);

                List.Add(obj);

            }
            reader.Close();

            return List;

        }

        /// <summary>
        /// Passes every argument unchanged to GetExplodeProductsForQuantity.
        /// </summary>
        private List<MRPExplodeBOM> GetExplodeRMSByVarientSingleLevel(bool bsingleLevelRMS, long iProductId, long iVariantId, double iQuantity, double iActualQty,
            long iLevel, bool bAlternate, int iParentId, int iChildId, int iBOMDate, bool blnConsiderDate, bool bTrial, int iCompanyId)
        {
            List<MRPExplodeBOM> lstBom = GetExplodeProductsForQuantity(bsingleLevelRMS, iProductId, iVariantId, iQuantity, iActualQty, iLevel, bAlternate,
                iParentId, iChildId, iBOMDate, blnConsiderDate, bTrial, iCompanyId);

            return lstBom;
        }

        /// <summary>
        /// Returns the entries whose LID is 0. For each one it also runs
        /// GetReleaseExplodeByvarientId with ID as the product, ParentID as the variant and an
        /// actual quantity of 0.
        /// </summary>
        private List<IdNamepair> GetRMConsideredProductionOrderList(List<IdNamepair> lstAllVarients, List<int> ExplodedItems, Database db)
        {
            // LID 0 picks the entries that the caller's data marks as not released and not
            // materialised.
            List<IdNamepair> lstAllVarientsExceptReleasedAndMtl = lstAllVarients.Where(p => p.LID == 0).ToList();

            List<IdNamepair> lstallitems = new List<IdNamepair>();

            for (int n = 0; n < lstAllVarientsExceptReleasedAndMtl.Count; n++)
            {
                List<ReleaseExplodeByvarientId> lstExplodedVariant = GetReleaseExplodeByvarientId(lstAllVarientsExceptReleasedAndMtl[n].ID, lstAllVarientsExceptReleasedAndMtl[n].ParentID, 0, db);

                lstallitems.Add(lstAllVarientsExceptReleasedAndMtl[n]);
            }

            return lstAllVarientsExceptReleasedAndMtl;

        }

        /// <summary>
        /// Sums issued quantity per product across the stock-updating voucher lines of the listed
        /// orders. sProductionOrders must be a non-empty comma list of ids, since it is inlined
        /// into the IN clause. Database errors propagate to the caller.
        /// </summary>
        private List<GetIssueItemsByProductionOrder> GetIssueItemsByProductionOrder(string sProductionOrders, Database db, int iCompanyId)
        {
            DbCommand cmd = null;
            string strSql = string.Empty;
            // The family is picked by masking the voucher type with 0xff00. The WHERE clause
            // filters on the list of orders.
            strSql = string.Format(string.Format(@"select  indta.iProduct,sum(fQuantity) fQuantity from tCore_Header{0}  H1 with (readuncommitted)
            inner join tCore_Header_2{1}  H2 with (readuncommitted) on H1.iHeaderId=H2.iHeaderId and (iVoucherType & 0xff00) in (6656) 
            And bUpdateStocks = 1 
            inner join tCore_Data{2}  D on H1.iHeaderId=D.iHeaderId
            LEFT join tCore_Indta{3} indta on D.iBodyId = indta.iBodyId
            where H2.iProdOrderId in ({4})
            group by indta.iProduct", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId),
            FConvert.GetSuffix(iCompanyId), sProductionOrders));
            cmd = db.GetSqlStringCommand(strSql);
            IDataReader reader = db.ExecuteReader(cmd);
            List<GetIssueItemsByProductionOrder> lstissue = new List<GetIssueItemsByProductionOrder>();
            while (reader.Read())
            {
                GetIssueItemsByProductionOrder objlstissue = new GetIssueItemsByProductionOrder();
                // A group whose iProduct is NULL, which the left join allows, makes
                // Convert.ToInt32 throw.
                objlstissue.iProduct = Convert.ToInt32(reader["iProduct"]);
                objlstissue.fQuantity = Convert.ToDecimal(reader["fQuantity"]);

                lstissue.Add(objlstissue);
            }
            reader.Close();
            return lstissue;
        }
        /// <summary>
        /// Explodes one level of a variant's BOM inputs and returns one entry per input line, in
        /// row-index order. Each quantity is per unit of the variant's main output. Child ids are
        /// numbered from 3 upwards, and IsParent is 1 for inputs that have their own BOM.
        /// </summary>
        private List<ReleaseExplodeByvarientId> GetReleaseExplodeByvarientId(int iProductId, int ivarientId, decimal dActualQty, Database db)
        {

            DbCommand cmd = null;
            string sSql = string.Empty;
            // dQty = line quantity / main output quantity. A BOM producing 4 with an input line of
            // 10 gives 2.5. Without a main-output row @BOMSize is NULL, dQty comes back NULL and
            // Convert.ToDecimal throws.
            sSql = string.Format(@"Declare  @iProductId INT = {0} ,@varientId INT ={1} ,
                             @ActualQty DECIMAL(20,9) = {2},
                             @ParentId INT = 1,
                              @ChildId INT = 2,
                              @bTrail BIT = 0 
                            ,@iLevel INT = 0

                            CREATE  table  #BOMtable (iInputProductId int,inputVarientId int, iProductId int,	sReplenishmentType varchar(200),	sProductName varchar(200),
                            sProductCode varchar(200),	dQty decimal(18,6)	,	ParentProductId int,
                            iAlternateOf int,	IsParent int,	sProductType varchar(100),	iVariantId int,
                            sProductionType  varchar(100),	iParentId int,	iChild int,	iProcureType int,
                            iLevel int,	iUnit int,	iBomBodyId int,	bBIProduct bit,		iRowIndex int,	iInvTagValue int)  			

                             declare @BOMSize DECIMAL(20,9)
                             select @BOMSize=fQty from mMrp_BOMBody where iVariantId=@varientId and bInput=0 and bMainOutPut=1

                            insert into #BOMtable
                            Select @iProductId,@varientId ,
                            vmCore_Product.iMasterId iProductId,
                            iDefaultReplenishmentName sReplenishmentType, 
                            vmCore_Product.sName sProductName,
                            vmCore_Product.sCode sProductCode,
                            fQty/@BOMSize dQty,
                            --mMrp_BOMBody.fRate CostPrice,
                            @iProductId ParentProductId,
                            iAlternateOf,
                            CASE WHEN vmCore_Product.iBOM > 0 THEN 1 ELSE 0 End IsParent,
                            iProductTypeName sProductType,
                            vmCore_Product.iBOM iVariantId,
                            Case when vmCore_Product.iBOM > 0 Then 'Production' Else '' End sProductionType,
                            @ParentId iParentId,
                            @ChildId + (ROW_NUMBER() OVER (ORDER BY (SELECT NULL))) iChild,
                            iProcureType,
                            @iLevel+1 iLevel,
                            iUnit,
                            iBomBodyId,
                            case when mMrp_BOMBody.bInput=0 And bMainOutPut = 0 then 1 else 0 end bBIProduct,
                            --vmCore_Units.sName sUnit,
                            isnull( mMrp_BOMBody.iRowIndex,0) iRowIndex,
                            isnull(mMrp_BOMBody.iInvTagValue,0) iInvTagValue
                            FROM mMrp_BOMBody                 
                            join vmCore_Product ON vmCore_Product.iMasterId= mMrp_BOMBody.iProductId And vmCore_Product.iTreeId = 0 And bInput = 1 
                            join vmCore_Units on vmCore_Units.iMasterId=mMrp_BOMBody.iUnit     
                            where mMrp_BOMBody.iVariantId = @varientId 
                            order by mMrp_BOMBody.iVariantId, isnull( mMrp_BOMBody.iRowIndex,0)
                            select * from #BOMtable
                            drop table #BOMtable", iProductId, ivarientId, dActualQty);


            cmd = db.GetSqlStringCommand(sSql);
            IDataReader reader = db.ExecuteReader(cmd);
            List<ReleaseExplodeByvarientId> lstRprExplVarientIds = new List<ReleaseExplodeByvarientId>();
            while (reader.Read())
            {
                ReleaseExplodeByvarientId RelExpdbasedOnVar = new ReleaseExplodeByvarientId();
                RelExpdbasedOnVar.iInputProductId = Convert.ToInt32(reader["iInputProductId"]);
                RelExpdbasedOnVar.inputVarientId = Convert.ToInt32(reader["inputVarientId"]);
                RelExpdbasedOnVar.iProductId = Convert.ToInt32(reader["iProductId"]);
                RelExpdbasedOnVar.sReplenishmentType = Convert.ToString(reader["sReplenishmentType"]);
                RelExpdbasedOnVar.sProductName = Convert.ToString(reader["sProductName"]);
                RelExpdbasedOnVar.dQty = Convert.ToDecimal(reader["dQty"]);
                RelExpdbasedOnVar.ParentProductId = Convert.ToInt32(reader["ParentProductId"]);
                RelExpdbasedOnVar.iAlternateOf = Convert.ToInt32(reader["iAlternateOf"]);
                RelExpdbasedOnVar.IsParent = Convert.ToInt32(reader["IsParent"]);
                RelExpdbasedOnVar.sProductType = Convert.ToString(reader["sProductType"]);
                RelExpdbasedOnVar.iVariantId = Convert.ToInt32(reader["iVariantId"]);
                RelExpdbasedOnVar.sProductionType = Convert.ToString(reader["sProductionType"]);
                RelExpdbasedOnVar.iParentId = Convert.ToInt32(reader["iParentId"]);
                RelExpdbasedOnVar.iChild = Convert.ToInt32(reader["iChild"]);
                RelExpdbasedOnVar.iProcureType = Convert.ToInt32(reader["iProcureType"]);
                RelExpdbasedOnVar.iLevel = Convert.ToInt32(reader["iLevel"]);
                RelExpdbasedOnVar.iUnit = Convert.ToInt32(reader["iUnit"]);
                RelExpdbasedOnVar.iBomBodyId = Convert.ToInt32(reader["iBomBodyId"]);
                RelExpdbasedOnVar.bBIProduct = Convert.ToInt32(reader["bBIProduct"]) == 1 ? true : false;
                RelExpdbasedOnVar.iRowIndex = Convert.ToInt32(reader["iRowIndex"]);
                RelExpdbasedOnVar.iInvTagValue = Convert.ToInt32(reader["iInvTagValue"]);
                lstRprExplVarientIds.Add(RelExpdbasedOnVar);

            }
            reader.Close();

            return lstRprExplVarientIds;
        }

        /// <summary>
        /// Explodes the variant through MRPProcess with alternatives, using iActualQty for both
        /// quantity arguments. When bsingleLevelRMS is true, only level-1 lines that are not
        /// parents are kept, which means inputs without their own BOM. When it is false, or the
        /// explosion is null or empty, the result is an empty list.
        /// </summary>
        public List<MRPExplodeBOM> GetExplodeProductsForQuantity(bool bsingleLevelRMS,long iProductId, long iVariantId, double iQuantity, double iActualQty, long iLevel, bool bAlternate, int iParentId,int iChildId, int iBOMDate, bool blnConsiderDate, bool bTrial, int iCompanyId)
        {

            List<MRPExplodeBOM> lstExplodedBOM = new List<MRPExplodeBOM>();
            List<MRPExplodeBOM> lstExplodedBOMNew = new List<MRPExplodeBOM>();

            MRPProcess objMRPProcess = new MRPProcess();
            // The iQuantity argument is not passed on. The explosion uses iActualQty twice.
            lstExplodedBOM = objMRPProcess.MRPGetBOMExplodedWithAlternative(iProductId, iVariantId, iActualQty, iActualQty, iLevel, bAlternate, iParentId, iChildId, iBOMDate, blnConsiderDate, bTrial, iCompanyId, false);
            if (lstExplodedBOM?.Count > 0)
            {
                lstExplodedBOMNew = new List<MRPExplodeBOM>();
                // Filtering happens only in single-level mode. In the other mode the list created
                // just above stays empty.
                if (bsingleLevelRMS)
                    lstExplodedBOMNew = lstExplodedBOM.Where(p => p.iBOMLevel == 1&& p.bIsParent ==false).ToList();

                return lstExplodedBOMNew;
                
            }
            return lstExplodedBOMNew;
        }

        /// <summary>
        /// Builds the material lines for releasing dQuantity of a production order, based on the
        /// stock reserved for its requirements. Materials are scaled to the released quantity and
        /// handed to the Transactions library's GetBOMInput to produce voucher body lines. A
        /// negative id is read as a BOM variant id. Errors while reading the order header are
        /// recorded in the header and do not stop the method. Errors in the material part are
        /// rethrown.
        /// </summary>
        private Focus.MRP.DataStructs.ProductionReturnData GetProductionDataForRelease(long iProdOrderId, decimal dQuantity,
            int iPostingVoucherType, int iCompId)
        {
            Database db = null;
            IDataReader reader = null;

            Focus.MRP.DataStructs.ProductionReturnData prOut = new Focus.MRP.DataStructs.ProductionReturnData();

            Focus.MRP.DataStructs.ProductionOrderHeader po = new Focus.MRP.DataStructs.ProductionOrderHeader();
            string strAbbr = string.Empty;
            int YearId = 0;
            // A positive id carries its financial year, so the year comes from the id. Otherwise
            // the company's current year is used.
            if (iProdOrderId > 0)
                YearId = Focus.Common.DataStructs.FConvert.GetYearIdFromTransactionId(iProdOrderId);
            else
                YearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompId);
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId, -1);

                po.ProductionBody = new List<Focus.MRP.DataStructs.ProductionOrderBody>();
                // Negative id: the variant is −iProdOrderId, and the body is its main output
                // product with quantity 1.
                if (iProdOrderId < 0)
                {
                    po.BOM = Convert.ToInt32(-iProdOrderId);
                    strAbbr = string.Format(@"select Body.iProductId from mMRP_BomHeader Header with (readuncommitted)
                    inner join mMRP_BomVariantHeader variantheader with (readuncommitted) 
                    on variantheader.iBomId = Header.iBomId
                    inner join mMRP_BOMBody Body with (readuncommitted) on Body.iVariantId = variantheader.iVariantId 
                    and bInput = 0 and bMainOutPut = 1
                    where variantheader.iVariantId = {0}"
                    , po.BOM);

                    Focus.MRP.DataStructs.ProductionOrderBody objProductionBody = new Focus.MRP.DataStructs.ProductionOrderBody();
                    // The main output product of that variant, found through the BOM header,
                    // variant header and body row with bInput 0 and bMainOutPut 1.
                    objProductionBody.ProductId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strAbbr));
                    objProductionBody.Quantity = Decimal.One;
                    objProductionBody.MainProduct = true;
                    po.ProductionBody.Add(objProductionBody);

                }
                else
                {
                    // Positive id: reads the order header from the year table. Missing optional
                    // columns default through ISNULL.
                    strAbbr = string.Format(@"SELECT iProdOrderId, iDate, iDueDate, sRemarks, iOrderStatus, ISNULL(iVaraintId, 0)iVaraintId, iWareHouseId, ISNULL(sSONO, '')sSONO,  ISNULL(iCustomer, 0)iCustomer, ISNULL(sSpecialInstruction, '')sSpecialInstruction   
                                           FROM tMrp_ProdOrder_{0} with(readuncommitted) WHERE iProdOrderId = {1}"
                                            , YearId, iProdOrderId);

                    reader = db.ExecuteReader(CommandType.Text, strAbbr);
                    if (reader.Read())
                    {
                        po.ProdOrderId = Convert.ToInt64(reader["iProdOrderId"]);
                        po.Date = Convert.ToInt32(reader["iDate"]);
                        po.DueDate = Convert.ToInt32(reader["iDueDate"]);
                        po.Remarks = Convert.ToString(reader["sRemarks"]);
                        po.OrderStatus = Convert.ToInt32(reader["iOrderStatus"]);
                        po.BOM = Convert.ToInt32(reader["iVaraintId"]);

                        po.WareHouseId = Convert.ToInt32(reader["iWareHouseId"]);
                        po.SONo = Convert.ToString(reader["sSONO"]);
                        po.Customer = Convert.ToInt32(reader["iCustomer"]);
                        po.SpecialInstruction = Convert.ToString(reader["sSpecialInstruction"]);
                    }
                    reader.Close();

                    strAbbr = string.Empty;
                    strAbbr = string.Format(@"SELECT iItem, iUnit, fQuantity FROM tMrp_ProdOrderBody_{0} with(readuncommitted) 
                                           WHERE iProdOrderId = {1}"
                                           , YearId, iProdOrderId);
                    reader = db.ExecuteReader(CommandType.Text, strAbbr);
                    // Only the first body row returned is read, and it is marked as the main
                    // product. The query itself does not filter on bMainProduct.
                    if (reader.Read())
                    {
                        Focus.MRP.DataStructs.ProductionOrderBody objProductionBody = new Focus.MRP.DataStructs.ProductionOrderBody();
                        objProductionBody.ProductId = Convert.ToInt32(reader["iItem"]);
                        objProductionBody.UnitId = Convert.ToInt32(reader["iUnit"]);
                        objProductionBody.Quantity = Convert.ToDecimal(reader["fQuantity"]);
                        objProductionBody.MainProduct = true;
                        po.ProductionBody.Add(objProductionBody);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                po.ProductionOrderNo = Convert.ToString(-1);
                po.Remarks = ex.Message;
            }

            try
            {
                Focus.Transactions.DataStructs.TransBody[] arrTransBody = null;
                List<Focus.CoreMasters.DataStructs.BOMExplodedDataFirstLevel> objBOMExplodedDataFirstLevel = new List<Focus.CoreMasters.DataStructs.BOMExplodedDataFirstLevel>();
                // Quantity = issue quantity / main body quantity × released quantity. An issue of
                // 50 for an order of 200 with 40 released gives 10. The inventory tag is the
                // link's warehouse when that is non-zero. Otherwise it is the fulfilling
                // transaction's iInvTag when non-zero, and failing that the BOM line's tag. Only
                // requirements with a positive net reservation (reserved minus released) join that
                // transaction.
                strAbbr = string.Format(@"Declare @dPartialReleasedQty decimal (26,9) = {0}
                            Select 0 bFixedQty,0 dConversion,0 dStock,0 iAlternateOf,PIO.iUnitId iBaseUnit, Isnull(Case when PDL.iWarehouseId = 0 then Case when ISNULL(D.iInvTag,0) = 0 Then
                            BB.iInvTagValue Else D.iInvTag End Else PDL.iWarehouseId End, 0) iInvTagValue,0 iStocksAccount,0 iValuationMethod
                            ,ITP.iProductId ProductId, ITP.fQuantity / PB.fQuantity * @dPartialReleasedQty Quantity,0 Rate,0 Tolerence,PIO.iUnitId Unit
                            , PO.iProdOrderId,PDL.iPDRSTRId From tMRP_IssueToProduction_{1} ITP
                            Join tMRP_PlannedDependentRequirement_{2} PIO On ITP.iPDRID = PIO.iPDRId
                            Join tMRP_PDRStockReservationLink_{3} PDL On PDL.iPDRId = PIO.iPDRId
                            Join tMrp_ProdOrderBody_{4} PB on PB.iProdOrderId = ITP.iProdOrderId And bMainProduct = 1
                            Join tMrp_ProdOrder_{5} PO on PO.iProdOrderId = ITP.iProdOrderId
                            Join mMRP_BOMBody BB on BB.iVariantId = PO.iVaraintId And BB.iProductId = ITP.iProductId
                            Left Join (Select iReqTransactionId, Max(iFullfillTransId)iFullfillTransId, 
                                       Sum(Case when bReserveOrRelease = 0 then fQuantity Else - fQuantity End) fQty From tCore_ReservedStock_{6} Group by iReqTransactionId Having Sum(Case when bReserveOrRelease = 0 then fQuantity Else - fQuantity End) > 0) as Res On Res.iReqTransactionId = PDL.iPDRSTRId
                            Left Join tCore_Data_{7} D On D.iTransactionId = Res.iFullfillTransId
                            where PO.iProdOrderId = {8}"
                                        , dQuantity, YearId, YearId, YearId, YearId, YearId, YearId, YearId, iProdOrderId);
                reader = db.ExecuteReader(CommandType.Text, strAbbr);

                while (reader.Read())
                {
                    Focus.CoreMasters.DataStructs.BOMExplodedDataFirstLevel objBOMExplodedData = new Focus.CoreMasters.DataStructs.BOMExplodedDataFirstLevel();
                    objBOMExplodedData.bFixedQty = Convert.ToBoolean(reader["bFixedQty"]);
                    objBOMExplodedData.dConversion = Convert.ToDecimal(reader["dConversion"]);
                    objBOMExplodedData.dStock = Convert.ToDecimal(reader["dStock"]);
                    objBOMExplodedData.iAlternateOf = Convert.ToInt32(reader["iAlternateOf"]);
                    objBOMExplodedData.iBaseUnit = Convert.ToInt32(reader["iBaseUnit"]);
                    objBOMExplodedData.iInvTagValue = Convert.ToInt32(reader["iInvTagValue"]);
                    objBOMExplodedData.iStocksAccount = Convert.ToInt32(reader["iStocksAccount"]);
                    objBOMExplodedData.iValuationMethod = Convert.ToInt32(reader["iValuationMethod"]);
                    objBOMExplodedData.ProductId = Convert.ToInt32(reader["ProductId"]);
                    objBOMExplodedData.Quantity = Convert.ToDecimal(reader["Quantity"]);
                    objBOMExplodedData.Rate = Convert.ToDecimal(reader["Rate"]);
                    objBOMExplodedData.Tolerence = Convert.ToDecimal(reader["Tolerence"]);
                    objBOMExplodedData.Unit = Convert.ToInt32(reader["Unit"]);
                    objBOMExplodedDataFirstLevel.Add(objBOMExplodedData);
                }
                reader.Close();
                Focus.Transactions.BL.Transactions BLTran = new Focus.Transactions.BL.Transactions();
                decimal dTotalCost = decimal.Zero;
                // Converts the scaled material rows into voucher body lines for the given voucher
                // type. The total cost comes back by reference and is not used further here.
                arrTransBody = BLTran.GetBOMInput(objBOMExplodedDataFirstLevel.ToArray(), po, iPostingVoucherType, dQuantity, iCompId, ref dTotalCost);
                prOut.arrTransBody = new Focus.Transactions.DataStructs.TransBody[0];
                prOut.arrTransBody = arrTransBody;
                return prOut;
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// Returns the BOM tag for a production order: ID holds iTagValue, Tag holds iTagId, and
        /// ExtraInfo holds a body line's inventory tag value as text. With no matching row, the
        /// returned pair keeps its defaults. Database errors propagate to the caller.
        /// </summary>
        public IdNamePair GetBOMTags(long iProdOrderId, int iCompanyId)
        {
            
            int YearId = 0;
            // The year comes from a positive order id, otherwise from the company's current year.
            if (iProdOrderId > 0)
                YearId = Focus.Common.DataStructs.FConvert.GetYearIdFromTransactionId(iProdOrderId);
            else
                YearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
            IdNamePair objBOMTag = new IdNamePair();
            // TOP 1 without ORDER BY: when the variant has several body rows, which row supplies
            // ExtraInfo is not defined.
            string strSQL = string.Format(string.Format(@"Select Top 1 iTagValue,iTagId,BB.iInvTagValue From mMRP_BomHeader BH
            Join mMRP_BomVariantHeader BVH on BH.iBomId = BVH.iBomId
            Join tMrp_ProdOrder_{0} PO on PO.iVaraintId = BVH.iVariantId
            Join mMrp_BomBody BB On BB.iVariantId = BVH.iVariantId
            where PO.iProdOrderId ={1}", YearId, iProdOrderId));
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);

            IDataReader reader = db.ExecuteReader(CommandType.Text, strSQL);
            // Only the first row is read, and the reader is closed right after.
            if (reader.Read())
            {
                objBOMTag.ID = Convert.ToInt32(reader[0]);
                objBOMTag.Tag = Convert.ToInt32(reader[1]);
                objBOMTag.ExtraInfo = reader[2].ToString();
            }
            reader.Close();

            return objBOMTag;
        }

    }
}
