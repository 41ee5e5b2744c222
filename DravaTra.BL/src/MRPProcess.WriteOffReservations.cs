/*
 * Moves the quantities that written-off production orders had reserved over to sales orders, and
 * saves the result in one database transaction. SaveWriteOffReservatons first matches sales orders
 * against production orders. Each portion it assigns becomes a copy made by DeepCopy, and it then
 * cuts the sales order list down to the orders that received stock. Inside the transaction it
 * deletes or reduces the old reserved-stock rows, rewrites reference order numbers across each
 * production order hierarchy, and saves one reservation per entry built by
 * ConvertToReservationStructure. Any exception rolls every change back and returns false.
 */
#region Using Directives

using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using Focus.Masters.BL;
using Focus.Security.BL;
using Focus.Transactions.BL;
using Focus.QC.BL;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
using Focus.CoreMasters.BL;
using Focus.QC.DataStructs;
using System.Data.OleDb;
using Focus.Common.BL;
using Focus.TranSettings.BL;
#endregion

namespace DravaTra.BL
{
    public partial class MRPProcess
    {

        bool bProductExistsInBOM = false;
        /// <summary>
        /// Read once when the instance is created; FConvert.ContainsLog decides its value.
        /// </summary>
        bool bWriteLog = FConvert.ContainsLog();
        /// <summary>
        /// Built once per instance from the current day, month and year; d2 pads a single-digit day
        /// or month to two digits, and the year keeps all its digits.
        /// </summary>
        string strLogFile = string.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
        List<int> lstProductDuplicteSFGs = new List<int>();
        /// <summary>
        ///  Moves the reserved quantities of the written-off production orders to the given
        ///  sales orders in order of due date, updates the existing reservation rows and the
        ///  reference order numbers of the production orders, and saves the new reservations.
        /// </summary>
        /// <param name="lstWriteOffProductionOrders">Written-off production orders whose reservations are moved.</param>
        /// <param name="arrSalesOrdersToAdjust">Sales orders that receive the reservations.</param>
        /// <param name="iCompanyId">Company whose database is used.</param>
        /// <returns>False when nothing could be reserved or the changes could not be saved, otherwise true.</returns>
        public bool SaveWriteOffReservatons(List<WriteOffProductionOrders> lstWriteOffProductionOrders, MRPDocsData[] arrSalesOrdersToAdjust, int iCompanyId)
        {
            #region Write Off Reserve POs
            // Each production order starts with its whole reserved quantity available;
            // fVariableQuantity then serves as the running remainder while sales orders draw on
            // it.
            for (int i = 0; i < lstWriteOffProductionOrders.Count; ++i)
            {
                lstWriteOffProductionOrders[i].fOriginalQuantity = (decimal)lstWriteOffProductionOrders[i].ReservedQty;
                lstWriteOffProductionOrders[i].fQuantity = (decimal)lstWriteOffProductionOrders[i].ReservedQty;
                lstWriteOffProductionOrders[i].fVariableQuantity = (decimal)lstWriteOffProductionOrders[i].ReservedQty;
            }

            #endregion

            #region Adjust Sales Orders Starts

            // ToList gives a separate list, so RemoveAt and the later trimming leave the caller's
            // array as it was. The MRPDocsData elements are class instances shared with the
            // caller, so changes to their pending quantities do reach the caller.
            var lstSalesOrdersToAdjust = arrSalesOrdersToAdjust.ToList();


            List<WriteOffProductionOrders> lstWriteOffProductionOrdersToReserve = new List<WriteOffProductionOrders>();
            double dPendingQuantity = 0;
            // Index of the first production order that still has quantity left. It only moves
            // forward, so each sales order resumes where the previous one stopped.
            int threadstart = 0;
            // Greedy matching in list order. Example: sales orders needing 30 and 40, production
            // orders with 50 and 50. The first order takes 30 from the first production order,
            // leaving 20. The second order takes those 20 and then 20 from the second production
            // order.
            for (int i = 0; i < lstSalesOrdersToAdjust.Count; i++)
            {
                dPendingQuantity = lstSalesOrdersToAdjust[i].dPendingQuantity;
                for (int j = threadstart; j < lstWriteOffProductionOrders.Count; j++)
                {
                    WriteOffProductionOrders woposcopy = new WriteOffProductionOrders();
                    // A fresh copy per allocation, so the quantities set below belong to this
                    // allocation alone; the source entry keeps only the remaining
                    // fVariableQuantity.
                    woposcopy = DeepCopy(lstWriteOffProductionOrders[j]);


                    // Allocates only while demand remains and the production order is due no later
                    // than the sales order.
                    if (dPendingQuantity > 0 && (lstSalesOrdersToAdjust[i].iDueDate >= lstWriteOffProductionOrders[j].iDueDate))//If Production Date is within Demand Date
                    {
                        ///if the pending qunatity is less than the available qunatity in Prod
                        if (dPendingQuantity < (double)woposcopy.fVariableQuantity)
                        {
                            // Partial use, so the next sales order starts again at this same
                            // production order. Example: pending 30 against 50 available gives
                            // fQuantity 30 and fCurrentReservedQty 50. Pending drops to -20 and
                            // the source keeps 20, so the next pass goes to the else branch and
                            // stops.
                            threadstart = j;
                            woposcopy.fQuantity = (decimal)dPendingQuantity;
                            woposcopy.fCurrentReservedQty = woposcopy.fVariableQuantity;
                            woposcopy.iSalesOrderTransactionId = Convert.ToInt32(lstSalesOrdersToAdjust[i].sTransactionID);
                            dPendingQuantity = dPendingQuantity - (double)woposcopy.fVariableQuantity;
                            lstWriteOffProductionOrders[j].fVariableQuantity = -(decimal)dPendingQuantity;
                            woposcopy.sSoPrefix = lstSalesOrdersToAdjust[i].sVoucherType;
                            woposcopy.sAllRefOrderNo = woposcopy.sRefOrderNo + "," + lstSalesOrdersToAdjust[i].sDocumentNo;
                        }
                        else if (dPendingQuantity == (double)woposcopy.fVariableQuantity)///if the pending qunatity is  equal
                        {
                            // Exact match: the production order is used up, pending becomes 0 and
                            // matching moves to the next production order.
                            dPendingQuantity = dPendingQuantity - (double)woposcopy.fVariableQuantity;
                            woposcopy.fCurrentReservedQty = woposcopy.fVariableQuantity;
                            woposcopy.iSalesOrderTransactionId = Convert.ToInt32(lstSalesOrdersToAdjust[i].sTransactionID);
                            woposcopy.sSoPrefix = lstSalesOrdersToAdjust[i].sVoucherType;
                            woposcopy.fQuantity = woposcopy.fVariableQuantity;
                            lstWriteOffProductionOrders[j].fVariableQuantity = decimal.Zero;
                            woposcopy.sAllRefOrderNo = woposcopy.sRefOrderNo + "," + lstSalesOrdersToAdjust[i].sDocumentNo;
                            threadstart = j + 1;
                        }
                        else
                        {
                            // Pending exceeds what is available, so the whole remainder is taken,
                            // the source drops to zero and pending stays positive, letting the
                            // inner loop continue with the next production order.
                            woposcopy.fCurrentReservedQty = woposcopy.fVariableQuantity;
                            woposcopy.iSalesOrderTransactionId = Convert.ToInt32(lstSalesOrdersToAdjust[i].sTransactionID);
                            dPendingQuantity = dPendingQuantity - (double)woposcopy.fVariableQuantity;
                            woposcopy.sSoPrefix = lstSalesOrdersToAdjust[i].sVoucherType;
                            woposcopy.fQuantity = woposcopy.fVariableQuantity;
                            lstWriteOffProductionOrders[j].fVariableQuantity = decimal.Zero;
                            woposcopy.sAllRefOrderNo = woposcopy.sRefOrderNo + "," + lstSalesOrdersToAdjust[i].sDocumentNo;
                            threadstart = j + 1;
                        }
                        // One copy is added per allocation; a production order split across
                        // several sales orders appears once for each of them.
                        lstWriteOffProductionOrdersToReserve.Add(woposcopy);
                    }
                    else
                    {

                        // Reached when the sales order is satisfied or its due date comes before
                        // the production order's. If nothing was allocated, the order is dropped
                        // and i is stepped back so the following order is not skipped.
                        if (dPendingQuantity == lstSalesOrdersToAdjust[i].dPendingQuantity)
                        {
                            dPendingQuantity = 0;
                            lstSalesOrdersToAdjust.RemoveAt(i);
                            --i;
                        }
                        break;
                    }


                }
            }

            // dPendingQuantity now holds only the unmet demand of the last sales order processed.
            if (dPendingQuantity > 0)
            {
                var TotalPending = lstSalesOrdersToAdjust.Sum(p => p.dPendingQuantity);
                var InitialPending = TotalPending - dPendingQuantity;
                double InitialPendingqnty = 0;
                int LastIndex = -1;
                for (int i = 0; i <= lstSalesOrdersToAdjust.Count - 1; i++)
                {
                    // Example: remaining orders pending 40 and 60, leftover 10. Total 100 gives
                    // InitialPending 90. For the first order, 90-40+10=60 > 40, so it is skipped.
                    // For the second, 90-60+10=40 is not above 60, so its pending becomes
                    // 90-40=50, the amount it actually received, and LastIndex becomes 1.
                    double remainingpending = InitialPending - lstSalesOrdersToAdjust[i].dPendingQuantity + dPendingQuantity;
                    if (remainingpending > lstSalesOrdersToAdjust[i].dPendingQuantity)
                    {
                        InitialPendingqnty = InitialPendingqnty + lstSalesOrdersToAdjust[i].dPendingQuantity;
                        continue;
                    }
                    else if (remainingpending > lstSalesOrdersToAdjust[i].dPendingQuantity)
                    {
                        InitialPendingqnty = InitialPendingqnty + lstSalesOrdersToAdjust[i].dPendingQuantity;
                        LastIndex = i;
                        break;
                    }
                    else
                    {
                        InitialPendingqnty = InitialPendingqnty + lstSalesOrdersToAdjust[i].dPendingQuantity;
                        // Equals the order's own pending minus the leftover, which replaces the
                        // order's demand with the quantity it received.
                        lstSalesOrdersToAdjust[i].dPendingQuantity = InitialPending - remainingpending;
                        LastIndex = i;

                    }

                }
                List<MRPDocsData> lst = new List<MRPDocsData>();
                // Keeps the orders up to LastIndex; if LastIndex stays -1 the list ends up empty.
                for (int i = 0; i < lstSalesOrdersToAdjust.Count; i++)
                {
                    if (i > LastIndex)
                        break;
                    else
                        lst.Add(lstSalesOrdersToAdjust[i]);
                }
                lstSalesOrdersToAdjust = lst;
            }

            #endregion
            #region Reservation Section

            List<MRPOrdersToRaise> lstMRPOrdersToRaises = new List<MRPOrdersToRaise>();
            // Built from the allocation list one-to-one and in the same order, so index j in the
            // reservation loop below points at the same allocation in both lists.
            lstMRPOrdersToRaises = ConvertToReservationStructure(lstWriteOffProductionOrdersToReserve);



            DbCommand dbCommand;
            DbConnection dbConnection = null;
            DbTransaction dbTransaction = null;
            Database database = DatabaseWrapper.GetDatabase(iCompanyId);
            string strSQL = string.Empty;
            using (dbConnection = database.CreateConnection())
            {
                #region Insertion into tables
                dbConnection.Open();
                // Every write below passes this transaction, so the commit or rollback covers them
                // together.
                dbTransaction = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);

                try
                {
                    #region Write Off Reserve POs Query
                    // With no allocations the method returns false before any write and without
                    // committing.
                    if (lstWriteOffProductionOrdersToReserve != null && lstWriteOffProductionOrdersToReserve.Count > 0)
                    {
                        for (int i = 0; i < lstSalesOrdersToAdjust.Count; i++)
                        {
                            lstSalesOrdersToAdjust[i].lstExtraInfoData = new List<IdNamePair>();
                            decimal fCurrentPIOReservedQty = (decimal)lstSalesOrdersToAdjust[i].dPIOPendingQuantity;
                            decimal Qnty = lstWriteOffProductionOrdersToReserve.Where(p => p.iSalesOrderTransactionId == Convert.ToInt32(lstSalesOrdersToAdjust[i].sTransactionID)).Select(p => p.fQuantity).Sum();
                            // The first allocation's request transaction for this sales order, or
                            // 0 when it has none; it identifies the old reserved-stock rows to
                            // change.
                            Int64 fReqTransId = lstWriteOffProductionOrdersToReserve.Where(p => p.iSalesOrderTransactionId == Convert.ToInt32(lstSalesOrdersToAdjust[i].sTransactionID)).Select(p => p.iReqTransactionId).FirstOrDefault();
                            //When the ReservedQty is equal to the qnty which being reserved in this pass from the order then its a full reserved instance and reverting should be done right away.
                            //Its a partial reservation so we need to reserve for the POs also
                            var POsToReserve = lstWriteOffProductionOrdersToReserve.Where(p => p.iSalesOrderTransactionId == Convert.ToInt32(lstSalesOrdersToAdjust[i].sTransactionID)).ToArray();
                            for (int ee = 0; ee < POsToReserve.Length; ee++)
                            {
                                // The allocation moved the production order's whole current
                                // reservation, so its old row is deleted. Otherwise the row is
                                // reduced, for example 50 reserved with 30 moved leaves 20.
                                if (POsToReserve[ee].fQuantity == POsToReserve[ee].fCurrentReservedQty)
                                {
                                    dPendingQuantity += (double)POsToReserve[ee].fQuantity;
                                    strSQL = string.Format(@"delete from tCore_ReservedStock_0 where iReqTransactionId={0} and iResDocType=0 and iType=11 and iFullfillTransId in ({1}) and fQuantity={2}",
                                        fReqTransId, POsToReserve[ee].iProductionOrderBodyId, POsToReserve[ee].fCurrentReservedQty);

                                    // Records the production order body id, the sales order number
                                    // and the reserved quantity on the sales order.
                                    lstSalesOrdersToAdjust[i].lstExtraInfoData.Add(new IdNamePair() { ID = POsToReserve[ee].iProductionOrderBodyId, Name = lstSalesOrdersToAdjust[i].sDocumentNo, Tag = POsToReserve[ee].fCurrentReservedQty });
                                }
                                else
                                {
                                    strSQL = string.Format(@"update tCore_ReservedStock_0 set fQuantity= {0} where iReqTransactionId={1} and iResDocType=0 and iType=11 and iFullfillTransId={2} and fQuantity={3}",
                                        POsToReserve[ee].fCurrentReservedQty - POsToReserve[ee].fQuantity, fReqTransId, POsToReserve[ee].iProductionOrderBodyId, POsToReserve[ee].fCurrentReservedQty);

                                    lstSalesOrdersToAdjust[i].lstExtraInfoData.Add(new IdNamePair() { ID = POsToReserve[ee].iProductionOrderBodyId, Name = lstSalesOrdersToAdjust[i].sDocumentNo, Tag = POsToReserve[ee].fCurrentReservedQty });
                                }
                                dbCommand = database.GetSqlStringCommand(strSQL);
                                int iRows = database.ExecuteNonQuery(dbCommand, dbTransaction);
                            }
                        }

                        #region ADD to ProductionOrders
                        // Reference numbers are rebuilt once per production order, over all the
                        // allocations drawn from it.
                        long[] arrDistinct = lstWriteOffProductionOrdersToReserve.Select(p => p.iProdOrderId).Distinct().ToArray();
                        for (int index = 0; index < arrDistinct.Length; index++)
                        {
                            var arrSalesPendingOrdersArray = lstWriteOffProductionOrdersToReserve.Where(p => p.iProdOrderId == arrDistinct[index]).ToList();
                            string strAllRefOrderNo = string.Empty;
                            decimal fToalcurrentresQty = 0;
                            // Returns the voucher abbreviation followed by a colon. This read runs
                            // without the open transaction.
                            strSQL = string.Format("select cCore_Vouchers_0.sAbbr+':'  from cCore_Vouchers_0 where iVoucherType={0}", arrSalesPendingOrdersArray[0].iVoucherType);
                            dbCommand = database.GetSqlStringCommand(strSQL);
                            IDataReader dR = database.ExecuteReader(dbCommand);
                            string strVoucherNo = string.Empty;
                            if (dR.Read())
                            {
                                strVoucherNo = Convert.ToString(dR[0]);
                            }
                            dR.Close();
                            // Abbreviation plus voucher number: the token removed from the
                            // reference list once the production order's reservation has been
                            // fully moved.
                            strVoucherNo = strVoucherNo + arrSalesPendingOrdersArray[0].sVoucherNo;
                            for (int g = 0; g < arrSalesPendingOrdersArray.Count; g++)
                            {

                                String[] CurAllRefOrder = arrSalesPendingOrdersArray[g].sAllRefOrderNo.Split(',').ToArray();
                                string SOrdernumber = arrSalesPendingOrdersArray[g].sRefOrderNo;
                                fToalcurrentresQty += arrSalesPendingOrdersArray[g].fQuantity;
                                // Running total of moved quantity. Example: token X:1, reserved
                                // 50, allocations of 30 to S1 and 20 to S2. After the first
                                // allocation the list is X:1,S1. After the second the total
                                // reaches 50, X:1 is dropped from both parts, and the result is
                                // S1,S2.
                                if ((decimal)arrSalesPendingOrdersArray[g].ReservedQty == fToalcurrentresQty)
                                {
                                    CurAllRefOrder = CurAllRefOrder.Where(m => m != strVoucherNo).ToArray();
                                }
                                string[] PreAllRefOrder = new string[] { };
                                if (strAllRefOrderNo != "")
                                {
                                    PreAllRefOrder = strAllRefOrderNo.Split(',');
                                    PreAllRefOrder = PreAllRefOrder.Where(m => m != strVoucherNo).ToArray();
                                }
                                strAllRefOrderNo = PreAllRefOrder.Count() > 0 ? String.Join(",", PreAllRefOrder) : "";
                                var TotalAllRefOrder = String.Join(",", CurAllRefOrder);

                                strAllRefOrderNo = strAllRefOrderNo.Length > 0 ? strAllRefOrderNo + "," + TotalAllRefOrder : strAllRefOrderNo + TotalAllRefOrder;
                                // Finds the production order whose main-product body has this id,
                                // then sets the reference number on every order in its hierarchy.
                                // Later allocations overwrite earlier ones with the longer list.
                                strSQL = string.Format(@"declare @id int=0
                                                        select @id=header.iProdOrderId from tMrp_ProdOrder_0 Header
                                                        inner join tMrp_ProdOrderBody_0 Body on Header.iProdOrderId=Body.iProdOrderId and bMainProduct=1
                                                        where body.iMasterID={0}

                                                        update tMrp_ProdOrder_0 set sRefOrderNo=@sRefOrderNo
                                                        where iProdOrderId in (select master_Id from dbo.fMrp_GetCompleteProductionHierarchy_0(@id))", arrSalesPendingOrdersArray[g].iProductionOrderBodyId);
                                dbCommand = database.GetSqlStringCommand(strSQL);
                                // The reference string is passed as a parameter rather than
                                // formatted into the SQL.
                                database.AddInParameter(dbCommand, "@sRefOrderNo", DbType.String, strAllRefOrderNo);
                                int iRows = database.ExecuteNonQuery(dbCommand, dbTransaction);
                            }
                        }
                        #endregion

                        #region To Reserve
                        // One reservation is saved for each allocation, whose single TransQty
                        // carries the sales order and the quantity.
                        for (int j = 0; j < lstMRPOrdersToRaises.Count; j++)
                        {
                            int iSnord = 0;
                            if (lstMRPOrdersToRaises[j].lstTransQty != null && lstMRPOrdersToRaises[j].lstTransQty.Count() > 0)
                            {
                                int iStatus = 0;
                                Focus.Transactions.BL.Transactions objTransaction = new Focus.Transactions.BL.Transactions();
                                for (int p = 0; p < lstMRPOrdersToRaises[j].lstTransQty.Count; p++)
                                {
                                    int code = 0;
                                    string strErrorMsg = string.Empty;

                                    #region Save Reservation
                                    Reservations objReservations = new Reservations();
                                    objReservations = new StockReservationList();
                                    objReservations.ProductId = lstMRPOrdersToRaises[j].iProductID;
                                    objReservations.Quantity = (decimal)lstMRPOrdersToRaises[j].dQuantity;
                                    objReservations.ReserveType = 2;
                                    objReservations.InvTagId = 0;
                                    ((StockReservationList)objReservations).StockList = new List<StockReservationDetails>();
                                    StockReservationDetails objStockReservationDetails = new StockReservationDetails();
                                    objStockReservationDetails.DocumentId = lstMRPOrdersToRaises[j].lstTransQty[p].iTransactionID;
                                    objStockReservationDetails.IsReserveOrRelease = false;
                                    objStockReservationDetails.ReserveQty = (decimal)lstMRPOrdersToRaises[j].lstTransQty[p].iQty;
                                    // Works because lstMRPOrdersToRaises was built from this list
                                    // one-to-one and in the same order.
                                    objStockReservationDetails.FullFillTransId = (long)lstWriteOffProductionOrdersToReserve[j].iProductionOrderBodyId;
                                    objStockReservationDetails.InvTagId = 0;
                                    ((StockReservationList)objReservations).StockList.Add(objStockReservationDetails);
                                    objReservations.ReqTransactionId = lstMRPOrdersToRaises[j].lstTransQty[p].iTransactionID;
                                    objReservations.iTransactionId = lstMRPOrdersToRaises[j].lstTransQty[p].iTransactionID;
                                    // Same type value that the delete and update above filter on.
                                    objReservations.iType = 11;
                                    if (lstMRPOrdersToRaises[j].lstTransQty[p].iDocumentType == 4)//If Sales Order
                                    {
                                        List<IdNamepair> lstSOIds = new List<IdNamepair>();
                                        objReservations.ResDocType = ResDocType.PendingSO;

                                        // On success, the document and request ids are replaced
                                        // with the ids this call returns, one per stock entry.
                                        bool status = SavePDRStockReservationLink(objReservations, iCompanyId, ref database, ref dbTransaction, ref code, ref strErrorMsg, ref lstSOIds);
                                        if (status)
                                        {
                                            for (int stockIndex = 0; stockIndex < ((StockReservationList)objReservations).StockList.Count; stockIndex++)
                                            {
                                                ((StockReservationList)objReservations).StockList[stockIndex].DocumentId = lstSOIds[stockIndex].LID;
                                                objReservations.ReqTransactionId = lstSOIds[stockIndex].LID;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Example: document type 0 gives PendingPo. Otherwise the
                                        // order's own iDocumentType decides, and it holds the same
                                        // iResDocType value, so 1 gives PendingPIO and anything
                                        // else gives PendingSJoborder.
                                        objReservations.ResDocType = lstMRPOrdersToRaises[j].lstTransQty[p].iDocumentType == 0 ? ResDocType.PendingPo : lstMRPOrdersToRaises[j].iDocumentType == 1 ? ResDocType.PendingPIO : ResDocType.PendingSJoborder;
                                    }
                                    // A failed save throws so that the catch below rolls back
                                    // every change.
                                    bool bStockReservationStatus = objTransaction.SaveStockReservation(new Reservations[] { objReservations }, iCompanyId, ref database, ref dbTransaction, ref code, ref strErrorMsg);
                                    if (!bStockReservationStatus)
                                        throw new Exception(strErrorMsg);
                                    #endregion
                                }
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region "No Entries"
                        return false;
                        #endregion
                    }
                    #endregion

                    // Reached only after every delete, update and save has succeeded.
                    dbTransaction.Commit();
                }
                catch (Exception)
                {
                    // Any exception undoes every change and the method returns false.
                    dbTransaction.Rollback();
                    return false;
                }
                #endregion
            }
            #endregion

            // Reached only after a successful commit.
            return true;
        }


        /// <summary>
        /// to deep copy the Write off production orders
        /// </summary>
        /// <param name="writeOffProductionOrders"></param>
        /// <returns></returns>
        private WriteOffProductionOrders DeepCopy(WriteOffProductionOrders writeOffProductionOrders)
        {
            // Copies each listed field into a new object. fCurrentReservedQty and sAllRefOrderNo
            // are left at their defaults, and the allocation loop sets them on the copy.
            WriteOffProductionOrders woposcopy = new WriteOffProductionOrders();
            woposcopy.bMRPDone = writeOffProductionOrders.bMRPDone;
            woposcopy.fOriginalQuantity = writeOffProductionOrders.fOriginalQuantity;
            woposcopy.fQuantity = writeOffProductionOrders.fQuantity;
            woposcopy.fVariableQuantity = writeOffProductionOrders.fVariableQuantity;
            woposcopy.iDueDate = writeOffProductionOrders.iDueDate;
            woposcopy.iItem = writeOffProductionOrders.iItem;
            woposcopy.iOrderStatus = writeOffProductionOrders.iOrderStatus;
            woposcopy.iProductionOrderBodyId = writeOffProductionOrders.iProductionOrderBodyId;
            woposcopy.iProdOrderId = writeOffProductionOrders.iProdOrderId;
            woposcopy.iReqTransactionId = writeOffProductionOrders.iReqTransactionId;
            woposcopy.iResDocType = writeOffProductionOrders.iResDocType;
            woposcopy.iSalesOrderTransactionId = writeOffProductionOrders.iSalesOrderTransactionId;
            woposcopy.iVoucherType = writeOffProductionOrders.iVoucherType;
            woposcopy.ReservedQty = writeOffProductionOrders.ReservedQty;
            woposcopy.sOrderStatus = writeOffProductionOrders.sOrderStatus;
            woposcopy.sProdOrderNo = writeOffProductionOrders.sProdOrderNo;
            woposcopy.sRefOrderNo = writeOffProductionOrders.sRefOrderNo;
            woposcopy.sSoPrefix = writeOffProductionOrders.sSoPrefix;
            woposcopy.sVoucherNo = writeOffProductionOrders.sVoucherNo;
            return woposcopy;
        }

        /// <summary>
        /// to convert the write off production order functions to reservation frame work specific type.
        /// </summary>
        /// <param name="lstWriteOffProductionOrders"></param>
        /// <returns></returns>
        private List<MRPOrdersToRaise> ConvertToReservationStructure(List<WriteOffProductionOrders> lstWriteOffProductionOrders)
        {
            // A null input gives an empty list.
            List<MRPOrdersToRaise> lstOrdersToRaises = new List<MRPOrdersToRaise>();
            if (lstWriteOffProductionOrders != null)
            {
                for (int i = 0; i < lstWriteOffProductionOrders.Count; i++)
                {
                    // One entry per allocation, each holding exactly one TransQty with the sales
                    // order transaction, document type, due date, quantity and reference number.
                    MRPOrdersToRaise objOrdersToRaise = new MRPOrdersToRaise();
                    List<TransQty> lstTransQty = new List<TransQty>();
                    TransQty AddOrder = new TransQty();
                    AddOrder.iTransactionID = lstWriteOffProductionOrders[i].iSalesOrderTransactionId;
                    AddOrder.iDocumentType = lstWriteOffProductionOrders[i].iResDocType;
                    AddOrder.iDueDate = lstWriteOffProductionOrders[i].iDueDate;
                    AddOrder.iQty = Convert.ToDouble(lstWriteOffProductionOrders[i].fQuantity);
                    AddOrder.sDocumentNo = lstWriteOffProductionOrders[i].sRefOrderNo;
                    lstTransQty.Add(AddOrder);
                    objOrdersToRaise.lstTransQty = lstTransQty;
                    objOrdersToRaise.sDocumentNo = lstWriteOffProductionOrders[i].sRefOrderNo;
                    objOrdersToRaise.iProductID = lstWriteOffProductionOrders[i].iItem;
                    objOrdersToRaise.dQuantity = Convert.ToDouble(lstWriteOffProductionOrders[i].fQuantity);
                    objOrdersToRaise.iProductionStartDate = lstWriteOffProductionOrders[i].iDueDate;
                    objOrdersToRaise.iDocumentType = lstWriteOffProductionOrders[i].iResDocType;
                    lstOrdersToRaises.Add(objOrdersToRaise);
                }
            }
            return lstOrdersToRaises;
        }
    }
}
