/*
 * Closes a QC requisition and moves the inspected stock, either by updating the existing
 * transaction directly or by posting a stock transfer voucher, and raises alerts when a
 * requisition is created. UpdateRequisitionAndStockTransfer first closes the requisition header
 * through UpdateRequisitionClose, inside the caller's DbTransaction. With no stock transfer
 * voucher configured, it sets the row's QC status and warehouse tag and may add the quantity to
 * the stock balance table. Otherwise it posts a transfer voucher, writes the voucher's first body
 * id back to the requisition header and can raise a shortage voucher. SaveAlertRequisition maps
 * each alert user to linked login ids and saves one alert per login per test. Every table name is
 * suffixed per company with FConvert.GetSuffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Focus.Common;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Focus.MRP.DataStructs;
using Focus.Security.BL;
using Focus.QC.BL;
using Focus.QC.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using DravaTra.DataStructs;
using DravaTra.DataStructs.Utilities;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.RD.DataStructs;

namespace DravaTra.BL
{
    public partial class QCIntigration
    {
        /// <summary>
        /// Returns a RequisitionPostingStatus in every case. Exceptions are not rethrown: the catch
        /// block turns them into a not-posted status that carries the exception message. All writes
        /// go through the passed db and Trans, so they commit or roll back with the caller's
        /// transaction. bFromModifyTestResult changes both the header update and which warehouse
        /// the transfer uses.
        /// </summary>
        private RequisitionPostingStatus UpdateRequisitionAndStockTransfer(int iRequistionId, bool bReqFinalResult, long iTransactionId,
         Database db, DbTransaction Trans, int iWarehouseId, int iCompanyId, QCStockVoucherData objQCStockVoucherData, List<FocusTags> lstHeaderTags, List<List<FocusTags>> lstBodyTags,
       List<List<FocusTags>> lstBodyTagsPassed, List<IdNamePair> lstDocumentFieldsValues, int iFinalApprovedBy = 0, bool bFromModifyTestResult = false, ShortageStockData objShortageStockData = null)
        {
            try
            {
                DbCommand dbCommand = null;
                IDataReader reader = null;
                string[] temp = new string[3];
                RequisitionPostingStatus objPost = new RequisitionPostingStatus();
                string sQry = string.Empty;
                // The header is closed before any stock work. Its affected-row count only gates
                // the direct path. In the voucher path this value is overwritten by the later
                // updates and never checked.
                int iRetRequistionUpdatestatus = UpdateRequisitionClose(bFromModifyTestResult, iCompanyId, bReqFinalResult, iRequistionId, iFinalApprovedBy, iWarehouseId, ref Trans, ref db);

                // A null voucher object or a voucher id of 0 takes the direct path. A negative
                // voucher id takes the else branch but skips its inner block and ends as not
                // posted.
                if (objQCStockVoucherData == null || objQCStockVoucherData.iStockTransferVoucher == 0)
                {
                    // If closing the header touched no rows, for example because the requisition
                    // id is unknown, nothing else is written and the method returns not posted.
                    if (iRetRequistionUpdatestatus > 0)
                    {
                        //iQCStatus = case when 'Result' = 0 then 2 else 3 end
                        sQry = string.Format(@"update tCore_Indta{0} set iQCStatus = case when @iResult=1 then 3 else 2 end where iBodyId= (select iBodyId from tCore_Data{0} where iTransactionId=@iTransactionId) ", FConvert.GetSuffix(iCompanyId));
                        dbCommand = db.GetSqlStringCommand(sQry);
                        db.AddInParameter(dbCommand, "@iResult", DbType.Int32, !bReqFinalResult ? 0 : 1);
                        db.AddInParameter(dbCommand, "@iTransactionId", DbType.Int64, iTransactionId);
                        dbCommand.CommandTimeout = 0;
                        iRetRequistionUpdatestatus = db.ExecuteNonQuery(dbCommand, Trans);

                        //Update iInvTag for Stock Tranfer Screen
                        sQry = string.Format(@"update tCore_Data{0} set iInvTag = case when  @iWarehouseId>0 then @iWarehouseId else  iInvTag end where iTransactionId=@iTransactionId ", FConvert.GetSuffix(iCompanyId));
                        dbCommand = db.GetSqlStringCommand(sQry);
                        db.AddInParameter(dbCommand, "@iWarehouseId", DbType.Int32, iWarehouseId);
                        db.AddInParameter(dbCommand, "@iTransactionId", DbType.Int64, iTransactionId);
                        dbCommand.CommandTimeout = 0;
                        iRetRequistionUpdatestatus = db.ExecuteNonQuery(dbCommand, Trans);

                        // The count tested here comes from the iInvTag update just above. Stock
                        // balances are touched only when that update hit a row and the requisition
                        // passed.
                        if (iRetRequistionUpdatestatus > 0 & bReqFinalResult)
                        {
                            // Reads the transaction's quantities, value and the header's
                            // bUpdateStocks flag. Only the first row returned is used.
                            sQry = string.Format(@"select iDate, iProduct, iInvTag, fAlternateQty, mStockValue, fQuantityInBase,c.bUpdateStocks from tCore_Data{0} a join tCore_Indta{0} b on a.iBodyId = b.iBodyId
                                                   join tCore_Header{0} c on a.iHeaderId = c.iHeaderId
                                                   where iTransactionId = @iTransactionId ", FConvert.GetSuffix(iCompanyId));
                            dbCommand = db.GetSqlStringCommand(sQry);
                            db.AddInParameter(dbCommand, "@iTransactionId", DbType.Int64, iTransactionId);
                            dbCommand.CommandTimeout = 0;
                            reader = db.ExecuteReader(dbCommand, Trans);

                            decimal dStockValue = decimal.Zero;
                            decimal dQuantityinBase = decimal.Zero;
                            decimal dAlternateQty = decimal.Zero;
                            int iProduct = 0;
                            int iDate = 0;
                            int iInvTag = 0;
                            bool bUpdateStocks = false;
                            // When no row comes back, every value stays at zero and bUpdateStocks
                            // stays false, so the balance update below is skipped.
                            if (reader.Read())
                            {
                                dStockValue = Convert.ToDecimal(reader["mStockValue"]);
                                dQuantityinBase = Convert.ToDecimal(reader["fQuantityInBase"]);
                                dAlternateQty = Convert.ToDecimal(reader["fAlternateQty"]);
                                iProduct = Convert.ToInt32(reader["iProduct"]);
                                iDate = Convert.ToInt32(reader["iDate"]);
                                iInvTag = Convert.ToInt32(reader["iInvTag"]);
                                bUpdateStocks = Convert.ToBoolean(reader["bUpdateStocks"]);
                            }
                            // The reader must be closed before more commands run on the same
                            // transaction's connection.
                            if (reader != null)
                            {
                                reader.Close();
                            }

                            decimal dQiss = decimal.Zero;
                            decimal dQrec = decimal.Zero;
                            decimal dmVal = dStockValue;
                            // Negative base quantities count as issues and carry no value. For
                            // example, -5 gives fQiss=-5, fQrec=0 and mVal=0, while +5 gives
                            // fQiss=0, fQrec=5 and mVal equal to the stock value. A quantity of
                            // zero takes the receipt branch with a zero receipt.
                            if (dQuantityinBase < 0)
                            {
                                dQiss = dQuantityinBase;
                                dmVal = 0;
                            }
                            else
                            {
                                dQrec = dQuantityinBase;
                            }
                            // Balances move only for headers flagged to update stocks. Otherwise
                            // the suspend flag is also left as it is.
                            if (bUpdateStocks)
                            {
                                // Upserts the balance row keyed by product, date and warehouse
                                // tag. An existing row has the deltas added to it, a missing row
                                // is inserted with them, and fQCQty is left unchanged (0 on
                                // insert).
                                sQry = string.Format(@"if exists (select iProduct from tCore_ibals{0} where iProduct = @iProduct and iDate = @iDate and iInvTag = @iInvTag)
                                                      update tCore_ibals{0} set fQiss = fQiss + @fQiss, fQrec = fQrec + @fQrec, mVal = mVal + @mVal, fAltQty = fAltQty + @fAltQty, fQCQty = fQCQty + 0
                                                      where iProduct = @iProduct and iDate = @iDate and iInvTag = @iInvTag
                                                   else
                                                      insert into tCore_ibals{0} (iProduct, iDate, iInvTag, fQiss, fQrec, mVal, fAltQty, fQCQty) values(@iProduct, @iDate, @iInvTag, @fQiss, @fQrec, @mVal, @fAltQty, 0)", FConvert.GetSuffix(iCompanyId));

                                dbCommand = db.GetSqlStringCommand(sQry);
                                db.AddInParameter(dbCommand, "@iProduct", DbType.Int32, iProduct);
                                db.AddInParameter(dbCommand, "@iDate", DbType.Int32, iDate);
                                db.AddInParameter(dbCommand, "@iInvTag", DbType.Int32, iInvTag);
                                db.AddInParameter(dbCommand, "@fQiss", DbType.Decimal, dQiss);
                                db.AddInParameter(dbCommand, "@fQrec", DbType.Decimal, dQrec);
                                db.AddInParameter(dbCommand, "@mVal", DbType.Decimal, dmVal);
                                db.AddInParameter(dbCommand, "@fAltQty", DbType.Decimal, dAlternateQty);
                                db.ExecuteScalar(dbCommand, Trans);

                                // Once the balance is posted, the transaction's suspended stock
                                // update is cleared.
                                sQry = string.Format("update tCore_Data{0} set bSuspendUpdateStocks=0 where iTransactionId=@iTransactionId", FConvert.GetSuffix(iCompanyId));
                                dbCommand = db.GetSqlStringCommand(sQry);
                                db.AddInParameter(dbCommand, "@iTransactionId", DbType.Int64, iTransactionId);
                                iRetRequistionUpdatestatus = db.ExecuteNonQuery(dbCommand, Trans);
                            }
                        }
                        // This path reports posted with transaction id 0 whenever the header was
                        // closed, whether or not a balance row was written.
                        objPost.sStatusMessage = 0;
                        objPost.bPosted = true;
                        objPost.iTransactionId = 0;
                        return objPost;
                    }
                }
                else
                {
                    if (objQCStockVoucherData.iStockTransferVoucher > 0)
                    {
                        //Update _Data iSuspendupdate to Zero

                        sQry = string.Format("update tCore_Data{0} set bSuspendUpdateStocks=0 where iTransactionId=@iTransactionId", FConvert.GetSuffix(iCompanyId));
                        dbCommand = db.GetSqlStringCommand(sQry);
                        db.AddInParameter(dbCommand, "@iTransactionId", DbType.Int64, iTransactionId);
                        iRetRequistionUpdatestatus = db.ExecuteNonQuery(dbCommand, Trans);

                        //iQCStatus = case when 'Result' = 0 then 2 else 3 end
                        sQry = string.Format(@"update tCore_Indta{0} set iQCStatus = case when @iResult=1 then 3 else 2 end where iBodyId= (select iBodyId from tCore_Data{0} where iTransactionId=@iTransactionId) ", FConvert.GetSuffix(iCompanyId));
                        dbCommand = db.GetSqlStringCommand(sQry);
                        db.AddInParameter(dbCommand, "@iResult", DbType.Int32, !bReqFinalResult ? 0 : 1);
                        db.AddInParameter(dbCommand, "@iTransactionId", DbType.Int64, iTransactionId);
                        dbCommand.CommandTimeout = 0;
                        iRetRequistionUpdatestatus = db.ExecuteNonQuery(dbCommand, Trans);

                        // These values are copied out of the voucher data and passed to the
                        // transfer posting below.
                        QuantityBreakUpData objQuantityBreakUpData = objQCStockVoucherData.objQuantityBreakUpData;
                        BatchRMAData objBatchData = new BatchRMAData();
                        bool bInvtag = objQCStockVoucherData.bInvTag;
                        int iDate = objQCStockVoucherData.iDate;
                        bool bMaintainInventoryInAlternateUnit = objQCStockVoucherData.bMaintainInventoryInAlternateUnit;
                        int iUserId = objQCStockVoucherData.iUserId;
                        string sUser = objQCStockVoucherData.strUser;
                        int iLogId = objQCStockVoucherData.iLogId;
                        int iBodyId = objQCStockVoucherData.iBodyId;
                        int iStockTransferVoucher = objQCStockVoucherData.iStockTransferVoucher;
                        VoucherPostStatus objPostStatus;
                        // Posting by tag is turned off for products flagged not to keep stock by
                        // batch. A null flag reads as false and keeps the tag on.
                        if (bInvtag)
                        {
                            DbCommand cmdProduct = db.GetSqlStringCommand("select ISNULL(bDontMaintainStockbyBatch, 0) from vmCore_Product where iMasterId = @iMasterId");
                            db.AddInParameter(cmdProduct, "@iMasterId", DbType.Int32, objQuantityBreakUpData.iProductId);
                            bool bDontMaintainStockbyBatch = Convert.ToBoolean(db.ExecuteScalar(cmdProduct));
                            if (bDontMaintainStockbyBatch) bInvtag = false;
                        }
                        // The batch and RMA details for the body row supply the rate that the
                        // transfer is valued at.
                        objBatchData = GetQCTotalCheckBatchRMADetailsQuantityBreakup(iBodyId, iCompanyId);
                        objQuantityBreakUpData.dAverageRate = objBatchData.fRate;
                        // When a test result is modified, the transfer's warehouse comes from
                        // iWarehouseId instead of the one held in the batch details.
                        if (bFromModifyTestResult)
                        {
                            objBatchData.iInvTag = iWarehouseId;
                        }
                        objPostStatus = PostVoucherToFocus8StockTransfer(objQuantityBreakUpData, objBatchData, iStockTransferVoucher, bInvtag, iDate, bMaintainInventoryInAlternateUnit, iUserId, sUser, iLogId, iCompanyId, lstHeaderTags, lstBodyTags, lstBodyTagsPassed, lstDocumentFieldsValues);
                        // When shortage data is supplied, iStockTransferTransactionId is written to
                        // the requisition header before the shortage voucher is raised.
                        if (objPostStatus.Posted == true && objShortageStockData != null)
                        {
                            // The voucher's first body id is stored as the requisition's stock
                            // transfer transaction. This assumes BodyIds holds at least one entry
                            // when posting succeeds.
                            sQry = string.Format("update  tQC_RequisitionHeader{0} set iStockTransferTransactionId=@iStockTransferTransactionId where iReqHeaderId=@iReqHeaderId ", FConvert.GetSuffix(iCompanyId));
                            dbCommand = db.GetSqlStringCommand(sQry);
                            db.AddInParameter(dbCommand, "@iStockTransferTransactionId", DbType.Int64, objPostStatus.BodyIds[0]);
                            db.AddInParameter(dbCommand, "@iReqHeaderId", DbType.Int32, iRequistionId);
                            dbCommand.CommandTimeout = 0;
                            db.ExecuteNonQuery(dbCommand, Trans);
                            // A shortage voucher is raised only for a positive consumption
                            // quantity.
                            decimal dConsumption = CalculateRequisitionConsumptionQty(iRequistionId, iCompanyId);
                            if (dConsumption > 0)
                            {
                                // Convert.ToInt32 rounds to the nearest whole number, with halves
                                // going to the even number, to choose how many RMA numbers to
                                // take. For example, 3.7 takes the first 4 and 2.5 takes the first
                                // 2. If the list is shorter, all of it is taken.
                                List<RMAData> lstRMAData = objBatchData.lstRMAData.Take(Convert.ToInt32(dConsumption)).ToList();
                                // Only the first shortage body line is filled in, so the supplied
                                // shortage data must already contain at least one line.
                                objShortageStockData.lstShortageStocksBody[0].fQty = dConsumption;
                                objShortageStockData.lstShortageStocksBody[0].dRate = objQuantityBreakUpData.dAverageRate;
                                objShortageStockData.lstShortageStocksBody[0].sRMA = string.Join(",", lstRMAData.Select(p => p.sRMANo).ToList());
                                objShortageStockData.lstShortageStocksBody[0].iBatchId = objBatchData.iBatchId;
                                objShortageStockData.lstShortageStocksBody[0].sBatch = objBatchData.sBatchNo;
                                objShortageStockData.iTransferredWareHouse = iWarehouseId;
                                VoucherPostStatus objPostStatusShortage = this.PostVoucherToFocus8ShortageStocks(objShortageStockData, iCompanyId);
                                // A failed shortage voucher is only written to the log file. The
                                // method still reports the stock transfer as posted.
                                if (objPostStatusShortage.Posted == false)
                                {
                                    FConvert.LogFile(strLogFile, "Shortage voucher Raising failed");
                                }
                            }
                            // The first message from the posting is cast to MessagesToUI. With no
                            // messages the status is 0.
                            objPost.sStatusMessage = objPostStatus.Messages == null ? 0 : (MessagesToUI)objPostStatus.Messages[0];
                            objPost.bPosted = true;
                            objPost.iTransactionId = objPostStatus.BodyIds == null ? 0 : objPostStatus.BodyIds[0];
                            return objPost;
                        }
                        else if (objPostStatus.Posted == true)
                        {
                            // Without shortage data the header update is the same. Both outcomes
                            // of the row check below return identical fields, so the row count
                            // does not change the result.
                            sQry = string.Format("update  tQC_RequisitionHeader{0} set iStockTransferTransactionId=@iStockTransferTransactionId where iReqHeaderId=@iReqHeaderId ", FConvert.GetSuffix(iCompanyId));
                            dbCommand = db.GetSqlStringCommand(sQry);
                            db.AddInParameter(dbCommand, "@iStockTransferTransactionId", DbType.Int64, objPostStatus.BodyIds[0]);
                            db.AddInParameter(dbCommand, "@iReqHeaderId", DbType.Int32, iRequistionId);
                            dbCommand.CommandTimeout = 0;
                            int RequisitionStatus = db.ExecuteNonQuery(dbCommand, Trans);
                            if (RequisitionStatus > 0)
                            {
                                objPost.sStatusMessage = objPostStatus.Messages == null ? 0 : (MessagesToUI)objPostStatus.Messages[0];
                                objPost.bPosted = objPostStatus.Posted;
                                objPost.iTransactionId = objPostStatus.BodyIds == null ? 0 : objPostStatus.BodyIds[0];
                                return objPost;
                            }
                            else
                            {
                                objPost.sStatusMessage = objPostStatus.Messages == null ? 0 : (MessagesToUI)objPostStatus.Messages[0];
                                objPost.bPosted = objPostStatus.Posted;
                                objPost.iTransactionId = objPostStatus.BodyIds == null ? 0 : objPostStatus.BodyIds[0];
                                return objPost;
                            }
                        }
                        else
                        {
                            // When the transfer fails, the requisition header keeps no transfer
                            // id, and the failure status and messages are passed back as they are.
                            objPost.sStatusMessage = objPostStatus.Messages == null ? 0 : (MessagesToUI)objPostStatus.Messages[0];
                            objPost.bPosted = objPostStatus.Posted;
                            objPost.iTransactionId = objPostStatus.BodyIds == null ? 0 : objPostStatus.BodyIds[0];
                            return objPost;
                        }
                    }
                    // Reached only when iStockTransferVoucher is negative.
                    objPost.sStatusMessage = 0;
                    objPost.bPosted = false;
                    objPost.iTransactionId = 0;
                    return objPost;
                }
                // Reached from the direct path when closing the header affected no rows.
                objPost.sStatusMessage = 0;
                objPost.bPosted = false;
                objPost.iTransactionId = 0;
                return objPost;
            }
            catch (Exception ex)
            {
                // Errors are turned into a status rather than thrown. This method does not roll
                // back Trans.
                RequisitionPostingStatus objPostStatus = new RequisitionPostingStatus();
                objPostStatus.bPosted = false;
                objPostStatus.iTransactionId = 0;
                objPostStatus.sStatusMessage = 0;
                objPostStatus.sErrorMessage = ex.Message;
                return objPostStatus;
            }
        }

        /// <summary>
        /// Marks the requisition header closed and records the final result (1 for pass, 0 for
        /// fail) and the approving user. The transferred warehouse is written only when the call is
        /// not a test-result modification, so modifying a result keeps the stored warehouse.
        /// Returns the affected-row count, which callers use to tell whether the header exists. The
        /// ref parameters are not reassigned here.
        /// </summary>
        public int UpdateRequisitionClose(bool bFromModifyTestResult, int iCompanyId, bool bReqFinalResult, int iRequistionId, int iFinalApprovedBy, int iWarehouseId, ref DbTransaction Trans, ref Database db)
        {
            string sQry = string.Empty;
            DbCommand dbCommand = null;
            if (bFromModifyTestResult)
            {
                sQry = string.Format(@"update tQC_RequisitionHeader{0} set bClose=1 ,iFinalResult=@iFinalResult,iFinalResultUser=@iFinalResultUser where iReqHeaderId=@iReqHeaderId ", FConvert.GetSuffix(iCompanyId));
            }
            else
            {
                sQry = string.Format(@"update tQC_RequisitionHeader{0} set bClose=1 ,iFinalResult=@iFinalResult,iFinalResultUser=@iFinalResultUser,iTransferedWarehouse=@iTransferedWarehouse where iReqHeaderId=@iReqHeaderId ", FConvert.GetSuffix(iCompanyId));
            }
            dbCommand = db.GetSqlStringCommand(sQry);
            db.AddInParameter(dbCommand, "@iFinalResult", DbType.Int32, !bReqFinalResult ? 0 : 1);
            db.AddInParameter(dbCommand, "@iFinalResultUser", DbType.Int32, iFinalApprovedBy);
            db.AddInParameter(dbCommand, "@iReqHeaderId", DbType.Int32, iRequistionId);
            // The warehouse parameter is added only for the query text that references it.
            if (!bFromModifyTestResult)
            {
                db.AddInParameter(dbCommand, "@iTransferedWarehouse", DbType.Int32, iWarehouseId);
            }
            dbCommand.CommandTimeout = 0;
            int iRequistionUpdateReq = db.ExecuteNonQuery(dbCommand, Trans);
            return iRequistionUpdateReq;
        }

        /// <summary>
        /// lstAlertUsers, lstDueDates, lstRecordIds and lstTestIds are read in parallel by index,
        /// so the last three must hold at least as many entries as lstAlertUsers. Alerts are saved
        /// only for a positive RequisitionId and a non-empty user list. The lookups here run
        /// without a transaction. The method returns true unless an exception escapes.
        /// </summary>
        private bool SaveAlertRequisition(QcRequisitionHeader requisitionData, RequisitionStatus objRequisitionStatus
                                      , List<int> lstAlertUsers, List<int> lstDueDates, List<int> lstRecordIds
                                      , List<int> lstTestIds, Database db, int iCompanyId, bool bTotalCheckType = false)
        {
            List<IdNamePair> lstUsers = new List<IdNamePair>();
            for (int i = 0; i < lstAlertUsers.Count; i++)
            {
                // Finds the login ids of type-1 users linked to the alert user's id. A null login
                // id reads as 1.
                string sSql = @"select isnull(iUserId,1) iUserId from mSec_Users where iUserType=1 and iLinkId=@iLinkId";
                DbCommand cmdUsers = db.GetSqlStringCommand(sSql);
                db.AddInParameter(cmdUsers, "@iLinkId", DbType.Int32, lstAlertUsers[i]);
                IDataReader rdLinkData = db.ExecuteReader(cmdUsers);
                var userIds = new List<int>();
                while (rdLinkData.Read())
                {
                    userIds.Add(Convert.ToInt32(rdLinkData[0]));
                }
                rdLinkData.Close();
                // Each alert user gets one entry in lstUsers, so lstUsers[k] lines up with
                // lstAlertUsers[k] below.
                if (userIds.Count > 0)
                {
                    lstUsers.Add(new IdNamePair { ID = lstAlertUsers[i], Tag = userIds });
                }
                else
                {
                    // An alert user with no linked login falls back to login id 1, so the alert is
                    // still delivered somewhere.
                    userIds.Add(1);
                    lstUsers.Add(new IdNamePair { ID = lstAlertUsers[i], Tag = userIds });
                }
            }
            if (objRequisitionStatus.RequisitionId > 0 && lstAlertUsers.Count > 0)
            {
                Alert objAlert = new Alert();
                for (int k = 0; k < lstAlertUsers.Count; k++)
                {
                    IdNamePair objidlist = lstUsers[k];
                    List<int> objListidd = (List<int>)objidlist.Tag;
                    // The test name for this index is looked up once and reused in every alert for
                    // that test.
                    string strSql = "Select sTestName From mQC_TestDefinitionHeader  where iTestDefHeaderId = @iTestDefHeaderId";
                    DbCommand cmdTest = db.GetSqlStringCommand(strSql);
                    db.AddInParameter(cmdTest, "@iTestDefHeaderId", DbType.Int32, lstTestIds[k]);
                    string strTestName = (db.ExecuteScalar(cmdTest)).ToString();
                    for (int j = 0; j < objListidd.Count; j++)
                    {
                        // One alert is saved per linked login. The integer due date is converted
                        // with the MRP calendar type.
                        AlertDetailsStruct[] ad = new AlertDetailsStruct[1];
                        ad[0] = new AlertDetailsStruct
                        {
                            UserId = objListidd[j],
                            DateTime = new FDateTime(lstDueDates[k], MRPGlobal.m_objCalType).Value,
                            iUserSelectionFlag = 0,
                            RecordId = lstRecordIds[k]
                        };

                        // bTotalCheckType false targets the total check requisition screen, and
                        // true targets the batch RMA variant. Params joins product, header and
                        // test ids with commas, for example "12,45,7".
                        AlertStruct aS = new AlertStruct
                        {
                            Message = string.Format("Requisition is Raised having Requisition Number {0} And Test Name {1}", requisitionData.RequisitionNo, strTestName),
                            ModuleId = (int)NodeModules.CoreMRP,
                            ScreenId = !bTotalCheckType ? (int)NodeScreens.TotalCheckRequisition : (int)NodeScreens.TotalCheckWithBatchRMARequisition,
                            AlertPurpose = Focus.Common.DataStructs.AlertPurpose.Requisition,
                            Params = requisitionData.ProductId + "," + requisitionData.ReqHeaderId + "," + lstTestIds[k],
                            AlertDetails = ad
                        };
                        string sMsg = string.Empty;
                        int iAlertId = 0;
                        // The returned alert id and message are not used, so a failed save goes
                        // unreported.
                        objAlert.SaveAlert(aS, ref iAlertId, ref sMsg, iCompanyId);
                    }
                }
            }
            return true;
        }
    }
}
