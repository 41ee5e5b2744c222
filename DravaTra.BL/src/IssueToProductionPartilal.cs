/*
 * Handles the issue of materials to production orders in an MRP module. It loads what an order
 * still needs, answers lookups for processes, quantities, batches and serial numbers, posts
 * stock-issue vouchers through the transactions layer, and records each issue in the local
 * tMRP_Issues and tMRP_IssueBatch tables. The main save path is SaveIssueToProduction: it calls
 * PostingToFocus8 to post the voucher and collect one transaction id per line, then
 * SaveIssueToProductionInternal to write the local rows inside one database transaction, and it
 * asks for the voucher to be deleted when that write fails. GetIssueToProductiondata runs the
 * batch built by GetIssueToProductionDataQuery and reads its header and body result sets in that
 * order. Company tables such as tMRP_Issues get the suffix from FConvert.GetSuffix, and every
 * local issue insert takes its date from GetDateCal, which follows the calendar type held in
 * MRPGlobal.
 */
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Focus.QC.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace DravaTra.BL
{
    public partial class IssueToProductionPartilal
    {
        #region Private Variables
        /// <summary>
        /// Decides whether diagnostic logging applies to this instance.
        /// </summary>
        private bool bWriteLog = FConvert.ContainsLog();
        /// <summary>
        /// The log file name is fixed when the instance is created. For example, the 5th of March
        /// 2024 gives MRP10503 2024.txt without the space, so one instance keeps writing to one
        /// file even past midnight.
        /// </summary>
        string strLogFile = string.Format("MRP1{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
        #endregion

        #region GetDateCallef
        /// <summary>
        /// Returns an SQL expression for today's date as an integer, for embedding in INSERT
        /// statements. A Persian calendar converts today's Gregorian date before the conversion to
        /// an integer.
        /// </summary>
        public string GetDateCal()
        {
            // MRPGlobal.m_objCalType is read through the type name, so every instance takes the
            // same branch for as long as that global holds its value. The returned text is not a
            // date but SQL that the server evaluates inside the INSERT, so the stored iDate
            // follows the database server's clock at save time. In the Persian branch, convert
            // style 23 renders today as yyyy-mm-dd text before dbo.GregorianToPersian and
            // dbo.DateToInt process it. The other branch hands getDate() to dbo.DateToInt
            // directly.
            if (MRPGlobal.m_objCalType == CalendarType.Persian)
                return string.Format("dbo.DateToInt(dbo.GregorianToPersian(convert(varchar, getdate(), 23)))");
            else
                return "dbo.DateToInt(getDate())";

        }
        #endregion

        #region GetIssueToProductiondata
        /// <summary>
        /// Loads what a production order still needs for issue to production. The result holds a
        /// header grid of the order (or its hierarchy) and a body grid of the materials per routing
        /// process. iCallingType 0 loads the whole production hierarchy, any other value only the
        /// order itself. Edited quantities are then prorated over the rows.
        /// </summary>
        public MRPIssuesData GetIssueToProductiondata(long iProductionOrderId, int iCallingType,int iCompanyId)
        {

            // The result object is returned only after both arrays are set. An exception in
            // between discards it, so this method never gives a caller a header without its body.
            MRPIssuesData objMRPIssueData = new MRPIssuesData();
            List<MRPIssuesHeaderGrid> lstMRPIssuesHeaderGrid = new List<MRPIssuesHeaderGrid>();
            List<MRPIssuesBodyGrid> lstMRPIssuesBodyGrid = new List<MRPIssuesBodyGrid>();
            // GetDatabase runs before the try block. A failure to resolve the company's database
            // therefore reaches the caller as an exception, not as the null that the catch returns
            // for later failures.
            Database objDataBase = DatabaseWrapper.GetDatabase(iCompanyId);
            // lstdQuantityToIssue keeps one need per body row, at the same index as
            // lstMRPIssuesBodyGrid. The proration reads the original dTotalQuantityToIssue of
            // every row and writes new needs only into this list, and the rows are updated
            // afterwards in a separate loop. Writing into the rows directly would let an already
            // rescaled row change the total used for later rows of the same product.
            List<decimal> lstdQuantityToIssue = new List<decimal>();
            DbCommand objDbCommand = null;
            try
            {

                // The SQL batch builds a temp table, reads two result sets and then drops the
                // table, all in one command.
                string tQuery = GetIssueToProductionDataQuery(iProductionOrderId, iCallingType, iCompanyId);


                // The command text is the whole batch, including the temp table creation and the
                // drop. The order id, calling type and suffix are already formatted into it.
                objDbCommand = objDataBase.GetSqlStringCommand(tQuery);
                IDataReader objReader1 = objDataBase.ExecuteReader(objDbCommand);

                // Header rows arrive ordered by lvl. Convert.ToInt32 and Convert.ToDecimal throw
                // on DBNull, so a header row with a null id, status, start date, material or
                // quantity column stops the load, and the catch returns null. Convert.ToString
                // turns DBNull into an empty string, so a missing product name or code only leaves
                // blanks.
                while (objReader1.Read())
                {
                    MRPIssuesHeaderGrid objGridDetailRow = new MRPIssuesHeaderGrid();
                    // The query casts a literal 0 to BIT for Select, so every header row starts
                    // unselected whatever its order status.
                    objGridDetailRow.bSelect = Convert.ToBoolean(objReader1["Select"]);
                    objGridDetailRow.Id = Convert.ToInt32(objReader1["ID"]);
                    objGridDetailRow.iParentId = Convert.ToInt32(objReader1["ParentID"]);
                    objGridDetailRow.iOrderStatus = Convert.ToInt32(objReader1["iOrderStatus"]);
                    objGridDetailRow.iStartDate = Convert.ToInt64(objReader1["iStartDate"]);
                    // ReceivedQuantity is worked out in SQL as produced minus QC rejected minus QC
                    // consumed, with each null counted as 0. For example 100 produced, 5 rejected
                    // and 3 consumed gives 92. Nothing clamps the result, so QC figures larger
                    // than production give a negative value.
                    objGridDetailRow.dReceivedQuatity = Convert.ToDecimal(objReader1["ReceivedQuantity"]);
                    objGridDetailRow.iMaterialId = Convert.ToInt32(objReader1["iMaterialID"]);
                    objGridDetailRow.iWareHouseId = Convert.ToInt32(objReader1["iWareHouseID"]);
                    objGridDetailRow.fProductionOrderQuantity = Convert.ToDecimal(objReader1["fProductionOrderQty"]);
                    // The header query selects iWIPAccount and iCanIssueOn as literal zeros, so
                    // both fields are always 0 after this load.
                    objGridDetailRow.iWIPAccount = Convert.ToInt32(objReader1["iWIPAccount"]);
                    objGridDetailRow.sName = Convert.ToString(objReader1["Name"]);
                    // Quantity is the sum of the order's tMRP_PartialReleasedProdOrd quantities,
                    // while fProductionOrderQuantity is the main product's body quantity. The
                    // header joins partial releases with an inner join, so an order with no
                    // release rows does not appear in the header at all.
                    objGridDetailRow.dQuantity = Convert.ToDecimal(objReader1["Quantity"]);
                    objGridDetailRow.sProductName = Convert.ToString(objReader1["sProductName"]);
                    objGridDetailRow.sProductCode = Convert.ToString(objReader1["sProductCode"]);
                    objGridDetailRow.iCanIssueOn = Convert.ToInt32(objReader1["iCanIssueOn"]);
                    lstMRPIssuesHeaderGrid.Add(objGridDetailRow);
                }

                // ToArray copies the list into a new array, so later changes to
                // lstMRPIssuesHeaderGrid would not show in the returned header.
                objMRPIssueData.arrHeader = lstMRPIssuesHeaderGrid.ToArray();

                // The query returns the header result set first and the body result set second.
                // The body is read only if a second result set exists, so a missing one leaves
                // arrBody empty rather than failing.
                if (objReader1.NextResult())
                {
                    // Body rows arrive ordered by iNodeSeq and then IssToProdID. The SQL groups by
                    // every selected column, so two source rows that are identical in all of them
                    // collapse into one body row.
                    while (objReader1.Read())
                    {
                        MRPIssuesBodyGrid objMRPIssuesBodyGrid = new MRPIssuesBodyGrid();

                        objMRPIssuesBodyGrid.bSelect = Convert.ToBoolean(objReader1["Select"]);
                        objMRPIssuesBodyGrid.iProcessId = Convert.ToInt32(objReader1["ProcessId"]);
                        objMRPIssuesBodyGrid.sProcessName = Convert.ToString(objReader1["ProcessName"]);
                        objMRPIssuesBodyGrid.iProductId = Convert.ToInt32(objReader1["ProductID"]);
                        objMRPIssuesBodyGrid.sProductName = Convert.ToString(objReader1["ProductName"]);
                        objMRPIssuesBodyGrid.sProductCode = Convert.ToString(objReader1["ProductCode"]);
                        // Rate is always 0.0 from the query, so every body row starts without a
                        // rate.
                        objMRPIssuesBodyGrid.dRate = Convert.ToDecimal(objReader1["Rate"]);
                        // For a non-fixed process, TotalQuantityToIssue is RoutingBOMProduct
                        // divided by the ceiling of BomInput, times the released quantity. With
                        // bRoundOff the quotient is rounded up first. For example
                        // RoutingBOMProduct 3, BomInput 2 and released 10 gives 15, or 20 with
                        // bRoundOff. A fixed-quantity process takes RoutingBOMProduct as it
                        // stands, and a not-in-BOM item that meets neither match condition takes
                        // its issued quantity.
                        objMRPIssuesBodyGrid.dTotalQuantityToIssue = Convert.ToDecimal(objReader1["TotalQuantityToIssue"]); ;
                        objMRPIssuesBodyGrid.dIssuedQuantity = Convert.ToDecimal(objReader1["IssuedQuantity"]);
                        // For in-BOM rows, the SQL sets RemainingQuantity to need minus issued, or
                        // to 0 when the unrounded need is already covered: a need of 20 with 25
                        // issued gives 0. Fixed-quantity rows skip that check, so
                        // RoutingBOMProduct 10 with 12 issued gives -2. Rows from the UNION ALL
                        // branch always carry 0.
                        objMRPIssuesBodyGrid.dRemainingQuantity = Convert.ToDecimal(objReader1["RemainingQuantity"]);
                        // StockQuantity, IssuingNow and Narration come back as 0, 0 and an empty
                        // string, so every body row starts with nothing entered for issue.
                        objMRPIssuesBodyGrid.dStockQuantity = Convert.ToDecimal(objReader1["StockQuantity"]);
                        objMRPIssuesBodyGrid.dIssuingNow = Convert.ToDecimal(objReader1["IssuingNow"]);
                        objMRPIssuesBodyGrid.sNarration = Convert.ToString(objReader1["Narration"]);
                        // iUnitId and Units come from the saved issue-to-production record. They
                        // fall back to 0 and an empty string when no record joined, as for a new
                        // row.
                        objMRPIssuesBodyGrid.iUnitId = Convert.ToInt32(objReader1["iUnitID"]);
                        objMRPIssuesBodyGrid.sUnits = Convert.ToString(objReader1["Units"]);
                        // NoRMA comes back as a byte-like value, so it goes through Convert.ToByte
                        // before it becomes a bool.
                        objMRPIssuesBodyGrid.bNoRMA = Convert.ToBoolean(Convert.ToByte(objReader1["NoRMA"]));
                        // IssueDate is a literal 0 in both branches of the body query.
                        objMRPIssuesBodyGrid.iIssueDate = Convert.ToInt32(objReader1["IssueDate"]);

                        // iProductionOrderId is the order that the routing row belongs to. When
                        // the hierarchy is loaded this can be a different order from the one
                        // passed in. iMainProdOrderId below holds the PDR's order or, failing
                        // that, the order resolved as @ProdID at the start of the batch.
                        objMRPIssuesBodyGrid.iProductionOrderId = Convert.ToInt64(objReader1["iProductionOrderId"]);
                        // When bRemoveScrapQty is 1, AllowableVariance is BOMQty times released
                        // quantity times scrap percentage over 100, rounded up with bRoundOff.
                        // Otherwise it is 0. For example BOMQty 2, released 50 and 5 percent scrap
                        // gives 5.
                        objMRPIssuesBodyGrid.dAllowableVarience = Convert.ToDecimal(objReader1["AllowableVariance"]);
                        // NewRow is true when no tMRP_IssueToProduction record joined this routing
                        // row. IssToProdID below is then 0.
                        objMRPIssuesBodyGrid.bNewRow = Convert.ToBoolean(objReader1["NewRow"]);
                        objMRPIssuesBodyGrid.iProductionType = Convert.ToInt32(objReader1["ProductionType"]);
                        // TotQty is the absolute value of reserved stock over the
                        // issue-to-production quantity, times the process quantity and the
                        // released quantity, or 0 when any part is null. For example 40 reserved
                        // against 80, process quantity 1 and 50 released gives 25. The
                        // edited-quantity proration below uses this value as the target total.
                        objMRPIssuesBodyGrid.dToQuantity = Convert.ToDecimal(objReader1["TotQty"]);
                        objMRPIssuesBodyGrid.bNoInvBatch = Convert.ToBoolean(objReader1["NoInvBatch"]);
                        objMRPIssuesBodyGrid.bNoBin = Convert.ToBoolean(objReader1["bDoNotInputBin"]);
                        // WarehouseID is the batch variable @WarehouseId, declared as 0, so it is
                        // always 0 here. The record's own warehouse arrives separately as
                        // InvTagValue.
                        objMRPIssuesBodyGrid.iWareHouseId = Convert.ToInt32(objReader1["WarehouseID"]);
                        // iSpecificVendorID falls back to -1 in SQL, not 0, when the record has no
                        // vendor.
                        objMRPIssuesBodyGrid.iSpecificVendorId = Convert.ToInt32(objReader1["iSpecificVendorID"]);
                        // ReserveID is the record's iPDRID, or 0 when there is none.
                        objMRPIssuesBodyGrid.iReserveId = Convert.ToInt32(objReader1["ReserveID"]);
                        objMRPIssuesBodyGrid.iMainProdOrderId = Convert.ToInt64(objReader1["MainProdOrderID"]);
                        objMRPIssuesBodyGrid.sRefOrderId = Convert.ToString(objReader1["RefOrderNo"]);
                        // IssToProdID is 0 for rows without a saved issue-to-production record.
                        // SaveIssueToProductionInternal creates such a record for lines flagged
                        // iNewRow 1 and stores its new identity on the line before writing the
                        // issue.
                        objMRPIssuesBodyGrid.iIssToProdId = Convert.ToInt32(objReader1["IssToProdID"]);
                        objMRPIssuesBodyGrid.sWorkCenterName = Convert.ToString(objReader1["WorkCenterName"]);
                        // IssuingWarehouse and DefaultStockAccount are literal zeros in both query
                        // branches.
                        objMRPIssuesBodyGrid.iIssueingWarehouse = Convert.ToInt32(objReader1["IssuingWarehouse"]);
                        objMRPIssuesBodyGrid.iDefaultStockAccount = Convert.ToInt32(objReader1["DefaultStockAccount"]);
                        // bDoNotIncludeScrap is the batch variable @bDoNotIncludeScrap, declared
                        // as 0, so it is false for every row.
                        objMRPIssuesBodyGrid.bDoNotIncludeScrap = Convert.ToBoolean(objReader1["bDoNotIncludeScrap"]);
                        objMRPIssuesBodyGrid.iNodeSeq = Convert.ToInt32(objReader1["iNodeSeq"]);
                        objMRPIssuesBodyGrid.iCanIssueOn = Convert.ToInt32(objReader1["CanIssueOn"]);
                        // InvTagValue carries the warehouse id of the issue-to-production record,
                        // or 0 when there is none.
                        objMRPIssuesBodyGrid.iInvTagValue = Convert.ToInt32(objReader1["InvTagValue"]);
                        // fTolerence is the routing row's tolerance or 0. Rows from the not-in-BOM
                        // branch always get 0, and the same holds for iAlternateOf and
                        // bEditedQuantity.
                        objMRPIssuesBodyGrid.fTolerencePerc = Convert.ToDecimal(objReader1["fTolerence"]);
                        objMRPIssuesBodyGrid.iWorkCenterID = Convert.ToInt32(objReader1["WorkCenterID"]);
                        // Only a positive iAlternateOf passes through. Zero or negative values
                        // become 0 in SQL.
                        objMRPIssuesBodyGrid.iAlternate = Convert.ToInt32(objReader1["iAlternateOf"]);
                        // bEditedQuantity comes from the saved record and is 0 without one, so
                        // only rows with a stored edit can switch on the recalculation below.
                        objMRPIssuesBodyGrid.bEditedQuantity = Convert.ToBoolean(objReader1["bEditedQuantity"]);
                        objMRPIssuesBodyGrid.iProductType = Convert.ToInt32(objReader1["iProductType"]);
                        //Actual Need required qnty start
                        lstdQuantityToIssue.Add(Convert.ToDecimal(objReader1["TotalQuantityToIssue"]));
                        //Actual Need required qnty stop

                        lstMRPIssuesBodyGrid.Add(objMRPIssuesBodyGrid);
                    }
                }

                //****Issued quantity Qnty of edited Qnty start

                bool EditedQntyAvailable = false;

                // An empty body leaves EditedQntyAvailable false, so nothing below changes and
                // arrBody is set to an empty array.
                if (lstMRPIssuesBodyGrid != null && lstMRPIssuesBodyGrid.Count > 0)
                {
                    // One edited row anywhere switches on the recalculation for all rows.
                    EditedQntyAvailable = lstMRPIssuesBodyGrid.Where(p => p.bEditedQuantity == true).Count() > 0 ? true : false;
                }
                if (EditedQntyAvailable)
                {

                    // With several rows the edited quantity is spread in proportion. With a single
                    // row there is nothing to share, so the edited total is taken as it stands.
                    if (lstMRPIssuesBodyGrid.Count > 1)
                    {
                        // Example with two rows of one product, both edited, with needs 30 and 10
                        // and TotQty 80: row 0 becomes 30 / 40 * 80 = 60 and row 1 becomes 10 / 40
                        // * 80 = 20, because both divide by the untouched total of 40. An edited
                        // row whose product appears only once has a share of 1 and so takes its
                        // own dToQuantity.
                        for (int i = 0; i < lstMRPIssuesBodyGrid.Count; i++)
                        {
                            // The share is taken over every row with the same product, whatever
                            // its process, so one product split across several processes is
                            // prorated by its original per-process need.
                            decimal reqdTotalQty = lstMRPIssuesBodyGrid.Where(p => p.iProductId == lstMRPIssuesBodyGrid[i].iProductId)
                                                                       .Sum(p => p.dTotalQuantityToIssue);

                            // Rows that were not edited keep the TotalQuantityToIssue value read
                            // from the query. Only edited rows are rescaled.
                            if (lstMRPIssuesBodyGrid[i].bEditedQuantity == true)
                            {
                                // Example for an edited row: the same product appears on two rows
                                // whose TotalQuantityToIssue values are 30 and 10, so reqdTotalQty
                                // is 40. If the edited row has dToQuantity 80, its new need is 30
                                // / 40 * 80 = 60. A product whose rows sum to zero makes this
                                // division throw, and the catch then returns null for the whole
                                // load.
                                lstdQuantityToIssue[i] = (lstMRPIssuesBodyGrid[i].dTotalQuantityToIssue / reqdTotalQty) * lstMRPIssuesBodyGrid[i].dToQuantity;
                            }
                        }
                    }
                    else
                    {
                        // This branch is reached only with exactly one body row: the count was
                        // above zero when the flag was set, and Count > 1 was false.
                        if (lstMRPIssuesBodyGrid != null && lstMRPIssuesBodyGrid.Count > 0)
                        {
                            if (lstMRPIssuesBodyGrid[0].bEditedQuantity == true)
                            {
                                // For a lone edited row the need becomes dToQuantity directly. For
                                // example, a TotQty of 25 replaces whatever the routing worked
                                // out.
                                lstdQuantityToIssue[0] = lstMRPIssuesBodyGrid[0].dToQuantity;
                            }
                        }
                    }

                    // Remaining is recomputed from the overridden need. For example, a need of 60
                    // with 15 already issued leaves 45. This runs only when at least one row was
                    // edited, so otherwise the query's own RemainingQuantity is kept.
                    for (int i = 0; i < lstMRPIssuesBodyGrid.Count; i++)
                    {
                        // Unedited rows get back their own value, but their remaining is still
                        // recomputed here. An unedited row with need 20 and 25 issued therefore
                        // shows -5 instead of the 0 that the query gave.
                        lstMRPIssuesBodyGrid[i].dTotalQuantityToIssue = lstdQuantityToIssue[i];
                        lstMRPIssuesBodyGrid[i].dRemainingQuantity = lstMRPIssuesBodyGrid[i].dTotalQuantityToIssue - lstMRPIssuesBodyGrid[i].dIssuedQuantity;
                    }
                }




                // ToArray copies the rows as they stand after the optional recalculation.
                objMRPIssueData.arrBody = lstMRPIssuesBodyGrid.ToArray();
                // The reader is closed only on this successful path. If an exception occurs
                // earlier, the finally block deals only with the command's connection.
                objReader1.Close();
                return objMRPIssueData;
            }
            catch (Exception ex)
            {
                // Any failure while reading or recalculating gives the caller null, not a partial
                // result.
                return null;
            }
            finally
            {
                // objDbCommand is set before the query runs, so if building the query throws, it
                // is still null at this point.
                if (objDbCommand.Connection.State == System.Data.ConnectionState.Open)
                    objDbCommand.Connection.Close();
            }
        }
        #endregion

        #region SaveIssueToProduction
        /// <summary>
        /// Posts the stock-issue voucher first and only then writes the MRP issue rows. If the
        /// local save fails, the just-posted voucher is deleted so that the accounting side and the
        /// MRP side stay in step. On success, sError is overwritten with the voucher number.
        /// </summary>
        public bool SaveIssueToProduction(IssuesSaveData objITPPostingDetails, int iCompanyId, ref string sError, string strUser, int iLogId)
        {
            // TransIds starts empty and is replaced through the ref parameter only when the
            // voucher posts, so after a refused or failed post it stays empty.
            List<long> TransIds = new List<long>();

            // TransIds is filled by the posting, one id per body line in line order.
            // SaveIssueToProductionInternal reads it by row index, so the two arrays must line up.
            int iTran = PostingToFocus8(objITPPostingDetails, ref sError, iCompanyId, iLogId, strUser, ref TransIds);

            // Only a return of 1 counts as posted. Both 0 and -1 go to the else branch.
            if (iTran > 0)
            {
                // arrIssueToProductionData and TransIds are passed as arrays matched by index. The
                // voucher type goes as text, Handle is passed as 0, and the voucher date is the
                // one the caller supplied for the post.
                bool iStatus = SaveIssueToProductionInternal(objITPPostingDetails.arrIssueToProductionData.ToArray(), objITPPostingDetails.iPostingVoucherType.ToString(),
                                        objITPPostingDetails.bEnableInvTag, objITPPostingDetails.sVoucherNo, objITPPostingDetails.bIsIssueReturn, iCompanyId, ref sError, 0, objITPPostingDetails.iJVIssueVoucher, TransIds.ToArray(), objITPPostingDetails.sProductionOrderNo, objITPPostingDetails.iVoucherDate);
                // At this point sError holds the text set by SaveIssueToProductionInternal, which
                // ends in Cannot Save Data. It stays as the message returned with false.
                if (!iStatus)
                {
                    Focus.Transactions.BL.Transactions objRepTrans = new Focus.Transactions.BL.Transactions();
                    // The delete runs with the voucher number that PostingToFocus8 wrote back onto
                    // objITPPostingDetails.
                    VoucherDeleteStatus objDeleteStatus = objRepTrans.DeleteVoucher(objITPPostingDetails.iPostingVoucherType, objITPPostingDetails.sVoucherNo, objITPPostingDetails.iLoginHandle, iCompanyId, objITPPostingDetails.iUserId);
                    // A false return after a successful post means the local rows were rolled back
                    // and a delete of the voucher was requested.
                    return false;
                }
            }
            else
            {
                // Both 0 (the post was refused) and -1 (an exception) land here. The detailed
                // message from the posting is replaced by this fixed text.
                sError = "Error in Focus Posting";
                return false;
            }
            // On success the error string carries the new voucher number back to the caller.
            sError = objITPPostingDetails.sVoucherNo;
            // True is returned only after both the post and the local save have succeeded.
            return true;
        }
        #endregion

        #region GetProcessList
        /// <summary>
        /// Lists the routing processes of a production order with status 2 or higher. ID is the
        /// routing node body id, Name is the process name, and Tag is the process id as text. A
        /// failure returns whatever was collected, possibly an empty list.
        /// </summary>
        public List<Focus.Common.DataStructs.IdNamePair> GetProcessList(int iProductionOrderId, int iCompanyId)
        {
            List<Focus.Common.DataStructs.IdNamePair> ProcessList = new List<Focus.Common.DataStructs.IdNamePair>();
            // GetDatabase is outside the try block, so an error resolving the database reaches the
            // caller instead of producing the empty list.
            Database objDataBase = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objDbCommand = null;
            try
            {
                // Only orders at status 2 or higher are listed, so orders below that give an empty
                // list.
                string strQuery = string.Format(@"select Nodes.iProcessId,Nodes.iBodyId ,Nodes.sProcessName from tMrp_ProdOrder{0} ProdOrder
                                inner join mMRP_RoutingHeader RH on ProdOrder.iRoutingId=RH.iRoutingId
                                inner join mMRP_RoutingNodes Nodes on Nodes.iHeaderId=RH.iRoutingId
                                where iProdOrderId={1} and ProdOrder.iOrderStatus>=2", Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                // The order id and suffix are formatted into the text. The routing tables
                // mMRP_RoutingHeader and mMRP_RoutingNodes carry no company suffix.
                objDbCommand = objDataBase.GetSqlStringCommand(strQuery);
                IDataReader objReader = objDataBase.ExecuteReader(objDbCommand);
                // Each routing node of the order's routing gives one entry. A routing that uses
                // the same process on two nodes therefore yields two entries with the same Tag and
                // different IDs.
                while (objReader.Read())
                {
                    // Convert.ToInt32 throws on a null body id. That ends the loop in the catch,
                    // which returns the entries gathered up to that row.
                    ProcessList.Add(new Focus.Common.DataStructs.IdNamePair { ID = Convert.ToInt32(objReader["iBodyId"]), Name = Convert.ToString(objReader["sProcessName"]), Tag = Convert.ToString(objReader["iProcessId"]) });
                }
                return ProcessList;
            }
            catch (Exception ex)
            {
                return ProcessList;
            }
        }
        #endregion

        #region GetPendingProductionQuantity
        /// <summary>
        /// Returns production size and order quantity for an order. iProcessId 0 or less matches
        /// every process. With a hit the array has two elements, [summed fProdSize, order
        /// quantity]. With no hit it has a single zero, and on an exception it is empty, so callers
        /// must check the length before reading index 1.
        /// </summary>
        public decimal[] GetPendingProductionQuantity(long iProductionOrderId, int iProcessId, int iCompanyId)
        {
            // lst ends with two values on a hit and a single zero on a miss. An exception before
            // the read leaves it empty.
            List<decimal> lst = new List<decimal>();
            try
            {
                // GetDatabase sits inside the try here, so even a failure to resolve the database
                // yields an empty array.
                Database objDataBase = DatabaseWrapper.GetDatabase(iCompanyId);
                // Only placeholders {0} to {3} are used. The arguments after 6656 are never
                // substituted. TOP 1 without ORDER BY returns an arbitrary group when several
                // process/product groups match.
                string strQuery = string.Format(string.Format(@" select top 1 iProduct, iProcessId,Sum(fProdSize)fProdSize,Max(pd.fQuantity) ProductionQty from tCore_Header{0} h  
                Inner Join tCore_Header_2{0} h2  on h.iHeaderId = h2.iHeaderId
                Inner Join tCore_Data{0} d  on d.iHeaderId = h.iHeaderId
                Inner Join tCore_Indta{0} i  on d.iBodyId= i.iBodyId
                Inner Join tMrp_ProdOrder{0} p with(readuncommitted) on p.iProdOrderId = h2.iProdOrderId
                Inner Join tMrp_ProdOrderBody{0} pd with(readuncommitted) on p.iProdOrderId = pd.iProdOrderId And  isnull(bMainProduct,1) = 1 
                where (iVoucherType & 0xff00) ={3} And bUpdateStocks =1 And bSuspendUpdateStocks = 0
                And h2.iProdOrderId = {1} And iProcessId = Case when {2} > 0 then {2} else iProcessId End 
                Group by iProcessId,iProduct
                ", Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId), iProductionOrderId, iProcessId, 6656, 1056, 1057, 1058, 1059));
                // Only headers that update stock and are not suspended are counted, and only when
                // their voucher type masked with 0xff00 equals 6656. Order bodies count only where
                // bMainProduct is 1 or null.
                DbCommand objDbCommand = objDataBase.GetSqlStringCommand(strQuery);
                IDataReader objDataReader = objDataBase.ExecuteReader(objDbCommand);
                // fProdSize is summed over every joined data row of a product group, so a header
                // with two body lines of the same product counts its size twice: a size of 10 on
                // such a header adds 20.
                if (objDataReader.Read())
                {
                    // Columns 2 and 3 are the aggregated fProdSize and ProductionQty.
                    lst.Add(Convert.ToDecimal(objDataReader[2]));
                    lst.Add(Convert.ToDecimal(objDataReader[3]));
                }
                else
                    lst.Add(decimal.Zero);
                // The reader is closed before returning. An exception skips this line.
                objDataReader.Close();
                return lst.ToArray();
            }
            catch (Exception ex)
            {
                return lst.ToArray();
            }
        }
        #endregion

        #region GetIssueToProductionDataQuery
        private string GetIssueToProductionDataQuery(long iProductionOrderId, int iCallingType, int iCompanyId)
        {
            // {1} is written into a BIT variable, so any non-zero iCallingType acts as 1 and loads
            // only the order's own main product. Hierarchy rows are limited to order statuses 2
            // and 3 in the first branch only.
            string strQuery = string.Format(@"  DECLARE  @ID INT={0}      
                                DECLARE @bCallingType BIT = {1}
                                DECLARE @ProdID int
                                 Select @ProdID = dbo.fMRP_GetMainProductionOrderId{2}(@ID)
                                if @ProdID = 0
                                BEGIN
                                SET @ProdID = @ID
                                END
                                --print @ProdID
                                DECLARE @DaysBefore INT = 0, @WarehouseId INT = 0
                                DECLARE @bWareHouseWise BIT = 0
                                DECLARE @bDoNotIncludeScrap BIT = 0
                                DECLARE @iStockAccount int = 0
                                CREATE TABLE #ProductionHierrarchy (Id int IDENTITY(1,1),master_id INT,  Quantity DECIMAL(20,9),lvl INT,iMainProductId int)
                                DECLARE @Count  INT
                                SET @Count = 0
                                if @bCallingType = 0
                                BEGIN
                                INSERT INTO #ProductionHierrarchy  SELECT Master_Id,Quantity,lvl,MaterialID FROM fMrp_GetCompleteProductionHierarchy{2}(@ProdID) WHERE OrderStatus >= 2 and  OrderStatus < 4               
                                SET @Count = @@ROWCOUNT
                                END                
                                ELSE                
                                BEGIN
                                INSERT INTO #ProductionHierrarchy  SELECT iProdOrderId, fQuantity,0,iItem FROM tMrp_ProdOrderBody{2} WHERE iProdOrderId=@ID and bMainProduct=1                
                                Set @Count = @@ROWCOUNT
                                END
                                --Create instring for masterID
                                DECLARE @sInValues VARCHAR(max)
                                DECLARE @iMasterId INT
                                SET @iMasterId = 0
                                SET @sInValues = ''
                                DECLARE @i INT
                                SET @i = 0
                                WHILE @i < @Count
                                BEGIN
                                SELECT @iMasterId = master_id FROM #ProductionHierrarchy WHERE Id = @i+1
                                IF (@i = 0)
                                BEGIN
                                 SET @sInValues = cast(@iMasterId as VARCHAR(20))
                                END
                                ELSE
                                BEGIN
                                    SET @sInValues = @sInValues + ',' + cast(@iMasterId as VARCHAR(20))
                                END
                                SET @iMasterId = 0
                                SET @i = @i + 1

                                END
                                --PRINT @sInValues

                                SELECT[Select],ID,ParentID,iOrderStatus,lvl,iStartDate,ReceivedQuantity,iMaterialID,iWareHouseID,fProductionOrderQty,0 iWIPAccount,[Name],Quantity,sProductName,sProductCode,0 iCanIssueOn--,CanIssueOn
                                FROM
                                (
                                SELECT cast(0 as BIT) [Select], ProductionHierrarchy.Master_Id AS ID,ProdOrder.iOrderStatus,ProdOrder.sProdOrderNo as [Name],ProdOrder.iMainProdId AS ParentID,ProductionHierrarchy.lvl,  ProdOrder.iStartDate,                             
                                Sum(PartialPO.fQuantity) Quantity, Product.sName sProductName, Product.sCode sProductCode,(isnull(fQtyProduced, 0) - isnull(fQCRejectedQty, 0) - isnull(fQCConsumeQty, 0)) AS ReceivedQuantity,
                                ProdBody.iItem iMaterialID, --ProdOrder.iWIPAccount,
                                ISNULL(ProdOrder.iWareHouseID, 0) iWareHouseID, vMRP_warehouse.IsGroup
                                , ProdBody.fQuantity  fProductionOrderQty
                                FROM(SELECT Master_Id, lvl FROM #ProductionHierrarchy) ProductionHierrarchy               
                                INNER JOIN tMrp_ProdOrder{2} ProdOrder ON ProductionHierrarchy.Master_Id = ProdOrder.iProdOrderId
                                INNER JOIN tMrp_ProdOrderBody{2} ProdBody ON ProdOrder.iProdOrderId = ProdBody.iProdOrderId  and  ProdBody.bMainProduct = 1
                                INNER JOIN tMRP_PartialReleasedProdOrd{2} PartialPO on ProdOrder.iProdOrderId = PartialPO.iProdOrderId
                                LEFT OUTER JOIN vMRP_warehouse on ProdOrder.iWareHouseID = vMRP_warehouse.iMasterId
                                Left Outer Join vmCore_Product Product on ProdBody.iItem = Product.iMasterId And Product.iTreeId = 0
                                --where ProdOrder.bOutSource = 0
                                Group By ProductionHierrarchy.Master_Id, ProdOrder.iOrderStatus, ProdOrder.sProdOrderNo, --ProdOrder.iWIPAccount,
                                ProdOrder.iMainProdId, ProductionHierrarchy.lvl, ProdOrder.iStartDate, ProdBody.fQuantity, Product.sName,
                                Product.sCode, isnull(fQtyProduced, 0), isnull(fQCRejectedQty, 0), isnull(fQCConsumeQty, 0),
                                ProdBody.iItem, ISNULL(ProdOrder.iWareHouseID, 0), vMRP_warehouse.IsGroup, Product.iMasterId
                                ) A
                                order by lvl


                                Select * From(
                                Select CAST(0 AS bit) AS[Select],
                                RoutingProcess.ProcessId, RoutingProcess.ProcessName,
                                RoutingProcess.iProductId ProductId, Product.sName AS ProductName, Product.sCode ProductCode,Product.iProductType, 0.0 AS Rate,
                              Case when RoutingProcess.bFixedQty = 0 then
                                                                Case when  ISNULL(bNotExistsInBOM, 0) = 0 or #ProductionHierrarchy.iMainProductId = RoutingProcess.iProductId then
                                Case when  ISNULL(RoutingProcess.bRoundOff,0) = 1 then
                                    (CEILING(Convert(float, RoutingProcess.RoutingBOMProduct)/CEILING(Convert(float, RoutingProcess.BomInput) ))
                                    * Convert(float, PartialReleasedPO.Qty))
                                Else
                                    (Convert(float, RoutingProcess.RoutingBOMProduct)/CEILING(Convert(float, RoutingProcess.BomInput) )) * Convert(float, PartialReleasedPO.Qty) End
                                Else
                                --Added for If Item Not available in BOM and added as Intermediate in Routing Process
                                    case when ISNULL(bNotExistsInBOM, 0) = 0  or (select iProductId from tMRP_IssueToProduction{2} where ISNULL(bNotExistsInBOM,0) = 1 and iIssToProdId = iIssToProdId) = RoutingProcess.iProductId then
                                        Case when  ISNULL(RoutingProcess.bRoundOff,0) = 1 then
                                            (CEILING(Convert(float, RoutingProcess.RoutingBOMProduct)/CEILING(Convert(float, RoutingProcess.BomInput) ))
                                            * Convert(float, PartialReleasedPO.Qty))
                                        Else
                                            (Convert(float, RoutingProcess.RoutingBOMProduct)/CEILING(Convert(float, RoutingProcess.BomInput) )) * Convert(float, PartialReleasedPO.Qty) 
                                        End    
                                    else
                                        Convert(float, ISNULL(issues.IssuedQty, 0.00))
                                    end    
                                End 
                                Else
                                RoutingProcess.RoutingBOMProduct
                                END
                                TotalQuantityToIssue,
                                ISNULL(issues.IssuedQty, 0) AS IssuedQuantity,
                                Case when RoutingProcess.bFixedQty = 0 then
                                Case when  ISNULL(bNotExistsInBOM, 0)  = 0 or #ProductionHierrarchy.iMainProductId = RoutingProcess.iProductId then
                                Case When((Convert(float, RoutingProcess.RoutingBOMProduct)/Convert(float, RoutingProcess.BomInput)) * Convert(float, PartialReleasedPO.Qty)) - Convert(float, ISNULL(issues.IssuedQty, 0.00)) < 0.00 then 0.00
                                Else
                                    (Case when  ISNULL(RoutingProcess.bRoundOff,0) = 1 then
                                            (CEILING(Convert(float, RoutingProcess.RoutingBOMProduct)/CEILING(Convert(float, RoutingProcess.BomInput)))
                                             * Convert(float, PartialReleasedPO.Qty))
                                        Else
                                            (Convert(float, RoutingProcess.RoutingBOMProduct)/Convert(float, RoutingProcess.BomInput)) * Convert(float, PartialReleasedPO.Qty)
                                        End) - Convert(float, ISNULL(issues.IssuedQty, 0.00))
                                    End
                                Else
                                case when ISNULL(bNotExistsInBOM, 0) = 0  or (select iProductId from tMRP_IssueToProduction{2} where ISNULL(bNotExistsInBOM,0) = 1 and iIssToProdId = iIssToProdId) = RoutingProcess.iProductId then
                                    (Case when  ISNULL(RoutingProcess.bRoundOff,0) = 1 then
                                    (CEILING(Convert(float, RoutingProcess.RoutingBOMProduct)/CEILING(Convert(float, RoutingProcess.BomInput)))
                                    * Convert(float, PartialReleasedPO.Qty))
                                    Else
                                    (Convert(float, RoutingProcess.RoutingBOMProduct)/Convert(float, RoutingProcess.BomInput)) * Convert(float, PartialReleasedPO.Qty)
                                    End) - Convert(float, ISNULL(issues.IssuedQty, 0.00))
                                    else
                                    0
                                    end
                                End

                                Else
                                RoutingProcess.RoutingBOMProduct - Convert(float, ISNULL(issues.IssuedQty, 0.00))
                                END
                                    RemainingQuantity,
                                0.00 AS StockQuantity, 0.00 AS IssuingNow,
                                '' AS Narration, isnull(IssueToProduction.iUnitId,0) AS iUnitId,
                                isnull(IssueToProduction.UnitName,'') Units,  Product.bDontMaintainStocksByRMA NoRMA,
                                0 AS IssueDate, RoutingProcess.ProductionOrderId iProductionOrderId,
                                Case when bRemoveScrapQty = 1 Then
                                isnull(Case when  ISNULL(RoutingProcess.bRoundOff,0) = 1 then
                                CEILING((Convert(float, RoutingProcess.BOMQty) * Convert(float, PartialReleasedPO.Qty)) * Convert(float, isnull(IssueToProduction.fScrapPercentage, 0)) / 100) Else
                                (Convert(float, RoutingProcess.BOMQty) * Convert(float, PartialReleasedPO.Qty)) * Convert(float, isnull(IssueToProduction.fScrapPercentage, 0)) / 100 End, 0) Else 0 End as AllowableVariance,
                                CAST(case when isnull(IssueToProduction.iIssToProdId, 0) = 0 then 1 else 0 end AS bit) AS NewRow, Product.iDefaultReplenishment ProductionType, --IsNull(Product.ReplenishmentType, 0) AS ProductionType,
                                IsNull(abs((Convert(float, SR1.Qty) / Convert(float, IssueToProduction.ActualQuantity)) * Convert(float, RoutingProcess.ProcessQuantity) * Convert(float, PartialReleasedPO.Qty)), 0.0000) as TotQty,
                                 Product.bDontMaintainStockbyBatch NoInvBatch,Product.bDoNotInputBin, --Product.NoInvBatch,
                                @WarehouseId WarehouseID, ISNULL(iSpecificVendorID, -1) iSpecificVendorID, IsNull(IssueToProduction.iPDRID, 0) ReserveID,
                                IsNull(PlannedDependentRequirements.iProdOrderId, @ProdID) as MainProdOrderID,
                                sRefOrderNo as RefOrderNo, isnull(IssueToProduction.iIssToProdId, 0) IssToProdID, RoutingProcess.WorkCenterName,WorkCenterID,
                                0 IssuingWarehouse
                                --Case when @bWareHouseWise = 0 then 0 else  IssuingWarehouse End IssuingWarehouse
                                , 0 DefaultStockAccount,
                                --, isnull(case when isnull(prdet.PurchasesAc, 0) > 0 then isnull(prdet.PurchasesAc, 0)  when isnull(prdetParent.PurchasesAc, 0) > 0 Then isnull(prdetParent.PurchasesAc, 0)  else @iStockAccount End, 0) DefaultStockAccount,
                                @bDoNotIncludeScrap bDoNotIncludeScrap, iNodeSeq, 0  CanIssueOn,isnull(IssueToProduction.iWareHouseID,0) InvTagValue,isnull(RoutingProcess.fTolerence,0) fTolerence,case when RoutingProcess.iAlternateOf > 0 then RoutingProcess.iAlternateOf else 0 end iAlternateOf,isnull(IssueToProduction.bEditedQuantity,0) bEditedQuantity
                                from
                                (SELECT SUM(fQuantity) AS Qty, iProdOrderId FROM tMRP_PartialReleasedProdOrd{2} AS PartialOrder
                                INNER JOIN #ProductionHierrarchy on PartialOrder.iProdOrderId= #ProductionHierrarchy.Master_Id 
                                WHERE PartialOrder.bOutSourced = 0
                                GROUP BY iProdOrderId) AS PartialReleasedPO
                                INNER JOIN #ProductionHierrarchy on PartialReleasedPO.iProdOrderId= #ProductionHierrarchy.Master_Id                                
                                INNER JOIN(Select * From dbo.fMRP_GetProcessWiseQuantityForITP{2}(@sInValues)) as RoutingProcess on--and
                                RoutingProcess.ProductionOrderId = PartialReleasedPO.iProdOrderId
                                LEFT JOIN(SELECT iProductId AS ProductId, SUM(ISNULL(fQuantity, 0)) AS ActualQuantity,
                                ProdOrder.iProdOrderId, ProdOrder.iRoutingID, ProdOrder.iVaraintId, fScrapPercentage,
                                iSpecificVendorID, IssueToProduction.iPDRID, IssueToProduction.iWareHouseID, IssueToProduction.iIssToProdId, 0 iSubProcess, ISNULL(bNotExistsInBOM, 0)   bNotExistsInBOM, ProdOrder.iStartDate
                                ,IssueToProduction.iUnitId,Unit.sName UnitName,ISNULL(IssueToProduction.bEditedQuantity,0) bEditedQuantity
                                FROM tMRP_IssueToProduction{2} IssueToProduction
                                INNER JOIN tMrp_ProdOrder{2} ProdOrder ON IssueToProduction.iProdOrderId = ProdOrder.iProdOrderId
                                INNER JOIN #ProductionHierrarchy on IssueToProduction.iProdOrderId= #ProductionHierrarchy.Master_Id
                                left join vmCore_Units Unit on Unit.iMasterId = IssueToProduction.iUnitId
                                GROUP BY iProductId, ProdOrder.iProdOrderId, fScrapPercentage, iSpecificVendorID, IssueToProduction.iPDRID, IssueToProduction.iWareHouseID,
                                ProdOrder.iVaraintId, ProdOrder.iRoutingID, ProdOrder.sRefOrderNo, iIssToProdId, ISNULL(bNotExistsInBOM, 0), iStartDate
                                ,IssueToProduction.iUnitId,Unit.sName,IssueToProduction.bEditedQuantity
                                )IssueToProduction ON IssueToProduction.iProdOrderId = PartialReleasedPO.iProdOrderId
                                AND IssueToProduction.ProductId = RoutingProcess.iProductId  and IssueToProduction.iVaraintId = RoutingProcess.iVariantId
                                AND RoutingProcess.iRoutingId = IssueToProduction.iRoutingID  And RoutingProcess.ProcessId =  case IssueToProduction.iSubProcess when 0 then RoutingProcess.ProcessId  else IssueToProduction.iSubProcess end
                                INNER JOIN vmCore_Product Product on Product.iMasterId = RoutingProcess.iProductId And Product.iTreeId = 0
                                LEFT OUTER JOIN
                                (Select iProductId, Sum(Res.fQuantity) Qty, PDR.iPDRId From tCore_ReservedStock{2} Res
                                    Inner Join tMRP_PDRStockReservationLink{2} PDRL On PDRL.iPDRSTRId = iReqTransactionId 
                                    Inner Join tMRP_PlannedDependentRequirement{2} PDR On PDR.iPDRId = PDRL.iPDRId
                                    where iResDocType =  3  and bReserveOrRelease = 0
                                    Group By iProductId, PDR.iPDRId) SR1 On IssueToProduction.ProductId = SR1.iProductId and IssueToProduction.iPDRID = SR1.iPDRId
                                LEFT OUTER JOIN tMRP_PlannedDependentRequirement{2} PlannedDependentRequirements ON PlannedDependentRequirements.iProdOrderId = IssueToProduction.iPDRID
                                LEFT OUTER JOIN(SELECT iProductionOrderiD, iProductId, SUM(fQuantity) AS IssuedQty, 0 IssueDate, iSubProcess, iIssToProdID
                                FROM tMRP_Issues{2} Issues
                                INNER JOIN #ProductionHierrarchy on Issues.iProductionOrderid= #ProductionHierrarchy.Master_Id
                                WHERE(bJobWorker = 0)
                                GROUP BY iProductionOrderiD, iProductId, iSubProcess, Issues.iIssToProdID) AS issues ON
                                IssueToProduction.iIssToProdId = issues.iIssToProdID and RoutingProcess.ProcessId = issues.iSubProcess
                                UNION ALL
                                SELECT
                                CAST(0 AS bit) AS[Select],
                                issues.iSubProcess ProcessId,
                                RoutingProcess.ProcessName,
                                IssueToProduction.ProductID ProductId, Product.sName AS ProductName, Product.sCode ProductCode,Product.iProductType, 0.0 AS Rate,
                                ISNULL(issues.IssuedQty, 0) TotalQuantityToIssue, ISNULL(issues.IssuedQty, 0) AS IssuedQuantity, 0 RemainingQuantity,
                                0.0 AS StockQuantity, 0.0 AS IssuingNow,
                                '' AS Narration, isnull(IssueToProduction.iUnitId,0) AS iUnitId,
                                isnull(IssueToProduction.UnitName,'') Units,  Product.bDontMaintainStocksByRMA NoRMA,
                               0 IssueDate, IssueToProduction.iProdOrderId,
                                0 as AllowableVariance,
                                0 NewRow,
                                Product.iDefaultReplenishment ProductionType,
                                0 TotQty,
                                 Product.bDontMaintainStockbyBatch NoInvBatch,Product.bDoNotInputBin,
                                @WarehouseId WarehouseID, ISNULL(iSpecificVendorID, -1) iSpecificVendorID, IsNull(PDRID, 0) ReserveID,
                                IsNull(PlannedDependentRequirements.iProdOrderId, @ProdID) as MainProdOrderID,
                                sRefOrderNo as RefOrderNo, isnull(IssueToProduction.iIssToProdId, 0) IssToProdID, RoutingProcess.WorkCenterName,WorkCenterID,
                                --Case when @bWareHouseWise = 0 then 0 else IssuingWarehouse End IssuingWarehouse
                                0 IssuingWarehouse,
                                --isnull(case when(prdet.PurchasesAc) = 0 then 0 else (prdet.PurchasesAc)End, 0) DefaultStockAccount,
                                0 DefaultStockAccount,
                                @bDoNotIncludeScrap bDoNotIncludeScrap, iNodeSeq, iStartDate,isnull(IssueToProduction.iWareHouseID,0) InvTagValue,0,0,0
                                FROM
                                (SELECT SUM(fQuantity) AS Qty, iProdOrderId FROM tMRP_PartialReleasedProdOrd{2}  PartialReleasedPO
                                inner join #ProductionHierrarchy on PartialReleasedPO.iProdOrderId= #ProductionHierrarchy.Master_Id                 
                                WHERE PartialReleasedPO.bOutSourced = 0
                                GROUP BY iProdOrderId) AS PartialReleasedPO
                                INNER JOIN #ProductionHierrarchy on PartialReleasedPO.iProdOrderId= #ProductionHierrarchy.Master_Id                                
                                INNER JOIN
                                (
                                SELECT IssueToProduction.iProductId AS ProductId, SUM(ISNULL(IssueToProduction.fQuantity, 0)) AS ActualQuantity,
                                IssueToProduction.iProdOrderId, ProdOrder.iRoutingID, ProdOrder.iVaraintId, fScrapPercentage,
                                isnull(iSpecificVendorID, -1)iSpecificVendorID, isnull(IssueToProduction.iPDRID, 0)PDRID, IssueToProduction.iWareHouseID, IssueToProduction.iIssToProdId, iSubProcess, ISNULL(bNotExistsInBOM, 0) bNotExistsInBOM, 0 iStartDate --ProdOrder.iStartDate
                                ,IssueToProduction.iUnitId,Unit.sName UnitName
                                FROM tMRP_IssueToProduction{2} IssueToProduction
                                INNER JOIN tMrp_ProdOrder{2} ProdOrder on IssueToProduction.iProdOrderId = ProdOrder.iProdOrderId
                                INNER JOIN tMRP_Issues{2} Issues on Issues.iIssToProdID = IssueToProduction.iIssToProdId
                                INNER JOIN #ProductionHierrarchy on IssueToProduction.iProdOrderId= #ProductionHierrarchy.Master_Id
                                left join vmCore_Units Unit on Unit.iMasterId = IssueToProduction.iUnitId
                                WHERE
                                ISNULL(bNotExistsInBOM, 0) = 1
                                GROUP BY IssueToProduction.iProductId, IssueToProduction.iProdOrderId, fScrapPercentage, iSpecificVendorID, IssueToProduction.iPDRID, IssueToProduction.iWareHouseID,
                                ProdOrder.iVaraintId, ProdOrder.iRoutingID, sRefOrderNo, IssueToProduction.iIssToProdId, iSubProcess, ISNULL(bNotExistsInBOM, 0)--, iStartDate
                                ,IssueToProduction.iUnitId,Unit.sName,IssueToProduction.iWareHouseID
                                )IssueToProduction On IssueToProduction.iProdOrderId = PartialReleasedPO.iProdOrderId
                                Left Join(SELECT iProdOrderId iProductionOrderId, RoutingNodes.iBodyId AS ProcessId, RoutingNodes.sProcessName AS ProcessName, sRefOrderNo, WCG.sName WorkCenterName, isnull(WCG.iMasterId, 0) WorkCenterID,--isnull(IssuingWareHouse, 0) IssuingWarehouse,
                                iNodeSeq
                                    From tMrp_ProdOrder{2} ProdOrder
                                    INNER JOIN mMRP_RoutingNodes RoutingNodes  ON RoutingNodes.iHeaderId = ProdOrder.iRoutingID
                                    INNER JOIN mMrp_WorkCenter WCG ON WCG.iMasterId = RoutingNodes.iWorkCenterId) As RoutingProcess On RoutingProcess.iProductionOrderId = IssueToProduction.iProdOrderId
                                    And RoutingProcess.ProcessId = IssueToProduction.iSubProcess
                                LEFT JOIN vmCore_Product Product on Product.iMasterId = IssueToProduction.ProductId And Product.iTreeId = 0
                                --Left Join prdet on Product.iMasterId = prdet.MasterId And ISNULL(prdet.iWareHouseId, 0) = isnull(IssueToProduction.iWareHouseID, 0)
                                LEFT OUTER JOIN
                                (Select iProductId, Sum(Res.fQuantity) Qty, PDR.iPDRId From tCore_ReservedStock{2} Res
                                    Inner Join tMRP_PDRStockReservationLink{2} PDRL On PDRL.iPDRSTRId = iReqTransactionId 
                                    Inner Join tMRP_PlannedDependentRequirement{2} PDR On PDR.iPDRId = PDRL.iPDRId
                                    where iResDocType =  3 
                                    Group By iProductId, PDR.iPDRId) SR1 On IssueToProduction.ProductId = SR1.iProductId and IssueToProduction.PDRID = SR1.iPDRId
                                LEFT OUTER JOIN tMRP_PlannedDependentRequirement{2} PlannedDependentRequirements On PlannedDependentRequirements.iPDRId = isnull(IssueToProduction.PDRID, 0)
                                LEFT OUTER JOIN(SELECT iProductionOrderiD, iProductId, SUM(fQuantity) AS IssuedQty, 0 IssueDate, iSubProcess, iIssToProdID
                                FROM tMRP_Issues{2}  Issues
                                INNER JOIN #ProductionHierrarchy on Issues.iProductionOrderiD= #ProductionHierrarchy.Master_Id
                                WHERE(bJobWorker = 0)
                                GROUP BY iProductionOrderiD, iProductId, iSubProcess, Issues.iIssToProdID) AS issues ON
                                IssueToProduction.iIssToProdId = issues.iIssToProdID and RoutingProcess.ProcessId = issues.iSubProcess
                                            ) as a
                                GROUP BY[Select], ProcessId, ProcessName, ProductId, ProductName, ProductCode,iProductType, Rate, TotalQuantityToIssue, IssuedQuantity, RemainingQuantity,
                                StockQuantity, IssuingNow, Narration, iUnitId, Units, NoRMA, IssueDate, iProductionOrderiD, AllowableVariance, NewRow, ProductionType, TotQty,
                                NoInvBatch,bDoNotInputBin, WarehouseID, iSpecificVendorID, ReserveID, MainProdOrderID, RefOrderNo, IssToProdID, WorkCenterName,WorkCenterID, IssuingWarehouse, DefaultStockAccount, bDoNotIncludeScrap, iNodeSeq, CanIssueOn,InvTagValue,fTolerence,iAlternateOf,bEditedQuantity
                                ORDER BY iNodeSeq, IssToProdID

                                DROP TABLE #ProductionHierrarchy", iProductionOrderId, iCallingType, FConvert.GetSuffix(iCompanyId));
            // The caller reads the result sets in order: header grid first, body grid second.
            // Adding a SELECT before them shifts what the reader sees.
            return strQuery;
        }
        #endregion

        #region GetBatchDetailsFromBatchNumber
        /// <summary>
        /// Looks up the first stock-in row of a product carrying the given batch number. It returns
        /// six values in this order: batch id, batch number, mfg date, expiry date, inventory tag,
        /// product id. Zero is used when a date is missing. No match or an error gives an empty
        /// array.
        /// </summary>
        public object[] GetBatchDetailsFromBatchNumber(string strBatchNumber, int iProductId, int iCompanyId)
        {
            Database objDataBase;
            List<object> StrValues = new List<object>();
            try
            {
                // The suffix and the database are resolved inside the try, so every failure,
                // including these lookups, ends in an empty array.
                string strCompanyIndicator = Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                objDataBase = DatabaseWrapper.GetDatabase(iCompanyId);
                // Only rows with a positive quantity are considered. There is no ORDER BY, so when
                // the batch appears on several such rows, the first row the server returns
                // supplies all six values.
                string strQuery = string.Format(@"Select top 1 iBatchId,Batch.sBatchNo,isnull(Batch.iMfDate,0) iMfDate,isnull(Batch.iExpiryDate,0) iExpiryDate,a.iInvTag,b.iProduct iProductId
                                From tCore_Data{0} a 
                                join tCore_Indta{0} b  on a.iBodyId = b.iBodyId
                                inner join tCore_Batch{0} Batch  on Batch.iBodyId=b.iBodyId
                                where b.fQuantity>0 and Batch.sBatchNo=@sBatchNo and b.iProduct={1}", strCompanyIndicator, iProductId);
                DbCommand objDbCommand = objDataBase.GetSqlStringCommand(strQuery);
                // The batch number goes in as a parameter. A null becomes an empty string so that
                // the parameter always has a value.
                objDataBase.AddInParameter(objDbCommand, "@sBatchNo", DbType.String, strBatchNumber ?? "");
                IDataReader objDataReader = objDataBase.ExecuteReader(objDbCommand);
                // Values are stored as the raw reader objects, so a null inventory tag comes back
                // as DBNull.Value rather than 0. Only the two dates are turned into 0 by isnull in
                // SQL.
                if (objDataReader.Read())
                {
                    StrValues.Add(objDataReader[0]);
                    StrValues.Add(objDataReader[1]);
                    StrValues.Add(objDataReader[2]);
                    StrValues.Add(objDataReader[3]);
                    StrValues.Add(objDataReader[4]);
                    StrValues.Add(objDataReader[5]);
                }
            }
            catch (Exception ex)
            {
                StrValues.ToArray();
            }
            // The same call returns the array whether the read matched, missed or failed, so a
            // length of zero is how a miss shows.
            return StrValues.ToArray();
        }
        #endregion

        #region GetIssuesForReleaseProductionOrder
        /// <summary>
        /// Returns the tMRP_IssueToProduction rows of an order. Only some of the selected columns
        /// are copied into the result. An error returns the rows read so far.
        /// </summary>
        public IssueToProductionForRelease[] GetIssuesForReleaseProductionOrder(long iProductionOrderId, int iCompanyId)
        {
            Database objDataBase;
            List<IssueToProductionForRelease> lstissueToProduction = new List<IssueToProductionForRelease>();
            try
            {
                string strCompanyIndicator = Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                objDataBase = DatabaseWrapper.GetDatabase(iCompanyId);
                string strQuery = string.Format(@"select iIssToProdId,iProdOrderId,iProductId,fQuantity,iUnitId,iDate,fScrapPercentage,fIssuedQuantity,iProcureType,iWarehouseId,iSpecificVendorId,iPDRID,bNotExistsInBOM
                                                from tMRP_IssueToProduction{0} where iProdOrderId={1}", strCompanyIndicator, iProductionOrderId);
                // This ExecuteReader overload takes the command type and text and builds and runs
                // the command in one call.
                IDataReader objDataReader = objDataBase.ExecuteReader(CommandType.Text, strQuery);
                // Convert throws on DBNull, so a record with a null iPDRID, iProcureType,
                // iWarehouseId or iUnitId ends the loop. The catch then returns the rows read
                // before it.
                while (objDataReader.Read())
                {
                    IssueToProductionForRelease objReleaseData = new IssueToProductionForRelease();
                    objReleaseData.iIssToProdId = Convert.ToInt32(objDataReader["iIssToProdId"]);
                    objReleaseData.iProdOrderId = Convert.ToInt64(objDataReader["iProdOrderId"]);
                    objReleaseData.iProductId = Convert.ToInt32(objDataReader["iProductId"]);
                    objReleaseData.fQuantity = Convert.ToDecimal(objDataReader["fQuantity"]);
                    objReleaseData.iPDRID = Convert.ToInt32(objDataReader["iPDRID"]);
                    objReleaseData.iProcureType = Convert.ToInt32(objDataReader["iProcureType"]);
                    objReleaseData.iWarehouseId = Convert.ToInt32(objDataReader["iWarehouseId"]);
                    objReleaseData.iUnitId = Convert.ToInt32(objDataReader["iUnitId"]);
                    lstissueToProduction.Add(objReleaseData);
                }
                // The reader is closed only when every row has been read.
                objDataReader.Close();
            }
            catch (Exception ex)
            {
                lstissueToProduction.ToArray();
            }
            return lstissueToProduction.ToArray();
        }
        #endregion

        #region GetBatchesForRetrurn
        /// <summary>
        /// Builds the batch grid for returning issued material. The column layout comes from a
        /// fixed 17-row header query, and the data comes from batches that were issued to this
        /// order and product.
        /// </summary>
        public Batches GetBatchesForRetrurn(long iProductionOrderId, int iProductId, int iInvTagValue, int iCompanyId)
        {
            // GetDatabase and GetSuffix run before the try block, so failures there reach the
            // caller instead of producing null.
            Database objDataBase = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objDbCommand = null;
            // Each entry is an object array of 17 slots, one per header row of the first query.
            List<object[]> objBatches = new List<object[]>();
            Batches objBatchesForRetrurn = new Batches();
            string strCompanyIndicator = Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
            // The incoming tag is overwritten with 0, so the CASE in the batch query always takes
            // the else branch and matches every inventory tag.
            iInvTagValue = 0;
            try
            {
                // UNION without ORDER BY also removes duplicate rows and leaves the row order to
                // the server, so reader order is not guaranteed. Sequence carries iSeq from 1 to
                // 17. Every header row has bDefault 1 and iMasterDataType 0.
                string sQuery = @"Select 1 iSeq,'sBatchNo' sFieldName, 'Batch No' sFieldCaption,  0 bHidden, 1 bDefault, 1 bInternalStdField,0 iMasterDataType
                        union 
                        Select 2 iSeq,'BatchQty' sFieldName, 'Base Quantity' sFieldCaption,  0 bHidden, 1 bDefault, 1 bInternalStdField,0
                        union 
                        Select 3 iSeq,'TranUnitBatchQty' sFieldName, 'Quantity' sFieldCaption,  0 bHidden, 1 bDefault, 1 bInternalStdField,0
                        union 
                        Select 4 iSeq,'AlternateQty' sFieldName, 'Alternate Quantity' sFieldCaption,  0 bHidden, 1 bDefault, 1 bInternalStdField,0
                        union 
                        Select 5 iSeq,'iMfDate' sFieldName, 'Manufacturing Date' sFieldCaption,0 bHidden, 1 bDefault, 1 bInternalStdField,0
                        union 
                        Select 6 iSeq,'iExpiryDate' sFieldName, 'Expiry Date' sFieldCaption, 0 bHidden, 1 bDefault, 1 bInternalStdField,0
                        union 
                        Select 7 iSeq,'mRate' sFieldName, 'Rate' sFieldCaption,  0 bHidden, 1 bDefault, 1 bInternalStdField,0
                        union 
                        Select 8 iSeq,'AdjBatchQty' sFieldName, 'Qty Adjusted' sFieldCaption,  0 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 9 iSeq,'iBatchId' sFieldName, 'iBatchId' sFieldCaption,  1 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 10 iSeq,'fValue1' sFieldName, 'Value1' sFieldCaption,  1 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 11 iSeq,'fValue2' sFieldName, 'Value1' sFieldCaption,  1 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 12 iSeq,'bReserved' sFieldName, 'bReserved' sFieldCaption,  1 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 13 iSeq,'ReservedQty' sFieldName, 'ReservedQty' sFieldCaption,  1 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 14 iSeq,'PurchaseDate' sFieldName, 'Purchase Date' sFieldCaption,  0 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 15 iSeq,'iReservationId' sFieldName, 'iReservationId' sFieldCaption,  1 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 16 iSeq,'bRemove' sFieldName, 'bRemove' sFieldCaption,  1 bHidden, 1 bDefault, 1 bInternalStdField,0
                        Union
                        Select 17 iSeq,'iResHeaderId' sFieldName, 'ResHeaderId' sFieldCaption,  1 bHidden, 1 bDefault, 1 bInternalStdField,0";
                objDbCommand = objDataBase.GetSqlStringCommand(sQuery);
                IDataReader objReader = objDataBase.ExecuteReader(objDbCommand);
                List<GridHeaderDetails> lstGridHeaderDetails = new List<GridHeaderDetails>();
                while (objReader.Read())
                {
                    GridHeaderDetails objGridHeaders = new GridHeaderDetails();
                    objGridHeaders.Sequence = Convert.ToInt32(objReader["iSeq"]);
                    objGridHeaders.FieldName = Convert.ToString(objReader["sFieldName"]);
                    objGridHeaders.FieldCaption = Convert.ToString(objReader["sFieldCaption"]);
                    objGridHeaders.IsHidden = Convert.ToBoolean(objReader["bHidden"]);
                    objGridHeaders.IsDefault = Convert.ToBoolean(objReader["bDefault"]);
                    objGridHeaders.IsInternalStdField = Convert.ToBoolean(objReader["bInternalStdField"]);
                    objGridHeaders.iDataType = Convert.ToInt32(objReader["iMasterDataType"]);
                    lstGridHeaderDetails.Add(objGridHeaders);
                }
                objReader.Close();
                // ColumnsHeaders is set before the batch query runs, but a later exception still
                // makes the method return null, so headers never come back without data.
                objBatchesForRetrurn.ColumnsHeaders = lstGridHeaderDetails.ToArray();
                // Issued batches are found through tMRP_IssueBatch.iTransactionID, the value that
                // SaveIssueToProductionInternal writes from TransIds, joined to
                // tCore_Data.iTransactionId. The quantity sum is negated, so data rows of -4 and
                // -6 for one batch give 10.
                sQuery = string.Format(@"select BatchData.iBatchId,BatchData.sBatchNo,BatchData.iMfDate,BatchData.iExpiryDate,
                                                BatchData.fRate, BatchData.fValue1, BatchData.fValue2, -sum(BatchData.fQuantity) fQuantity from (
                                                select  Batch.iBatchId,Batch.iBodyId,Batch.sBatchNo,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,
                                                Batch.fValue1,Batch.fValue2,INDTA.fQuantity,tData.iInvTag  from tCore_Data{0} tData
                                                inner join tCore_Batch{1} Batch on tData.iBodyId=Batch.iBodyId
                                                inner join tCore_Indta{2}  INDTA on INDTA.iBodyId=Batch.iBodyId
                                                inner join (select Issues.iProductId,sum(fQty) fQty,IssueBatch.iTransactionID,Issues.iProductionOrderId from tMRP_IssueBatch{3} IssueBatch 
                                                inner join tMRP_Issues{4} Issues on Issues.iIssueId = IssueBatch.iIssueId
                                                group by iProductionOrderId, iProductId,iTransactionID) ISS
                                                on ISS.iTransactionID=tData.iTransactionId
                                                where ISS.iProductionOrderId={5} and ISS.iProductId={6} and tData.iInvTag=case when  {7} >0 then {8} else tData.iInvTag end
                                                ) BatchData 
                                                group by iBatchId,BatchData.iBatchId,BatchData.sBatchNo,BatchData.iMfDate,BatchData.iExpiryDate,
                                                BatchData.fRate, BatchData.fValue1, BatchData.fValue2", strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, iProductionOrderId, iProductId, iInvTagValue, iInvTagValue);
                objDbCommand = objDataBase.GetSqlStringCommand(sQuery);
                objReader = objDataBase.ExecuteReader(objDbCommand);
                while (objReader.Read())
                {
                    // Each batch row has 17 slots, one per header row. Slots that the query does
                    // not supply are filled with typed zeros so the grid sees the expected types.
                    object[] obj = new object[17];
                    obj[0] = Convert.ToString(objReader["sBatchNo"]);
                    // Slot 1 takes the negated sum from the query.
                    obj[1] = Convert.ToDecimal(objReader["fQuantity"]);
                    obj[2] = Convert.ToDecimal(0);
                    // iMfDate and iExpiryDate are selected without isnull here, so a batch with a
                    // missing date makes Convert.ToInt32 throw, and the method returns null.
                    obj[3] = Convert.ToInt32(objReader["iMfDate"]);
                    obj[4] = Convert.ToInt32(objReader["iExpiryDate"]);
                    obj[5] = Convert.ToDecimal(objReader["fRate"]);
                    obj[6] = Convert.ToDecimal(0);
                    obj[7] = Convert.ToDecimal(0);
                    // Slot 8 holds the batch id, matching header iSeq 9, which is marked hidden.
                    obj[8] = Convert.ToInt32(objReader["iBatchId"]);
                    obj[9] = Convert.ToDecimal(objReader["fValue1"]);
                    obj[10] = Convert.ToDecimal(objReader["fValue2"]);
                    obj[11] = Convert.ToDecimal(0);
                    obj[12] = Convert.ToInt32(0);
                    obj[13] = Convert.ToInt32(0);
                    obj[14] = Convert.ToInt32(0);
                    obj[15] = Convert.ToInt32(0);
                    obj[16] = Convert.ToInt32(0);
                    objBatches.Add(obj);
                }
                objBatchesForRetrurn.BatchData = objBatches.ToArray();
                objReader.Close();
                return objBatchesForRetrurn;
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                // objDbCommand is always set by this point, since it is created before anything
                // that can throw inside the try.
                if (objDbCommand.Connection.State == System.Data.ConnectionState.Open)
                    objDbCommand.Connection.Close();
            }
        }
        #endregion

        #region GetRMAForRetrurn
        /// <summary>
        /// Lists the serial (RMA) numbers issued to an order and product on one inventory tag. With
        /// bBatchAdded the rows are reached through the issue batch links and carry a batch id.
        /// Without it they are found through the voucher header's production order, and the batch
        /// id is 0. An error returns null.
        /// </summary>
        public List<RMASearchData> GetRMAForRetrurn(long iProductionOrderId, int iProductId, int iInvTagValue, int iCompanyId, bool bBatchAdded = true)
        {
            // GetDatabase and the suffix run before the try, so errors there reach the caller
            // rather than producing null.
            Database objDataBase = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objDbCommand = null;
            List<RMASearchData> objRMA = new List<RMASearchData>();
            string strCompanyIndicator = Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
            try
            {
                string sQuery = string.Empty;
                // bBatchAdded is optional and true by default, so a caller that omits it gets the
                // batch-link query. That query inner-joins tCore_Batch, so serial lines without a
                // batch row are not returned. Both queries match the tag exactly, so an
                // iInvTagValue of 0 finds only lines tagged 0.
                if (bBatchAdded)
                    sQuery = string.Format(@"Select RMA.iBodyId,sRmaNo,INDTA.fQuantity,tData.iInvTag,tData.iTransactionId,dbo.IntToDate(iDate) iDate,vouchertype.sAbbr+':'+ Header.sVoucherNo as DocumentNo,Batch.iBatchId
                from tCore_Data{0} tData
                inner join tCore_Header{1} Header on Header.iHeaderId=tData.iHeaderId
                Inner Join cCore_Vouchers{2} vouchertype On vouchertype.iVoucherType = Header.iVoucherType
                inner join tCore_Rma{3} RMA on tData.iBodyId=RMA.iBodyId
                inner join tCore_Indta{4}  INDTA on INDTA.iBodyId=RMA.iBodyId
                inner join tCore_Batch{5}  Batch on Batch.iBodyId=INDTA.iBodyId
                inner join (
                select Issues.iProductId,sum(fQty) fQty,IssueBatch.iTransactionID,Issues.iProductionOrderId from tMRP_IssueBatch{6} IssueBatch 
                inner join tMRP_Issues{7} Issues on Issues.iIssueId = IssueBatch.iIssueId
                group by iProductionOrderId, iProductId,iTransactionID
                ) ISS
                on ISS.iTransactionID=tData.iTransactionId
                where ISS.iProductionOrderId={8} and ISS.iProductId={9} and tData.iInvTag={10} ",
                   strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, iProductionOrderId, iProductId, iInvTagValue);
                else
                    sQuery = string.Format(@"Select RMA.iBodyId,sRmaNo,INDTA.fQuantity,tData.iInvTag,tData.iTransactionId,dbo.IntToDate(iDate) iDate,vouchertype.sAbbr+':'+ Header.sVoucherNo as DocumentNo,0 iBatchId
                from tCore_Data{0} tData
                inner join tCore_Header{1} Header on Header.iHeaderId=tData.iHeaderId
				inner join tCore_Header_2{2} Head2 on Head2.iHeaderId=Header.iHeaderId
                Inner Join cCore_Vouchers{3} vouchertype On vouchertype.iVoucherType = Header.iVoucherType
                inner join tCore_Rma{4} RMA on tData.iBodyId=RMA.iBodyId
                inner join tCore_Indta{5}  INDTA on INDTA.iBodyId=RMA.iBodyId
                where  Head2.iProdOrderId={6} and INDTA.iProduct={7} and tData.iInvTag={8} ",
                   strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, strCompanyIndicator, iProductionOrderId, iProductId, iInvTagValue);

                objDbCommand = objDataBase.GetSqlStringCommand(sQuery);
                IDataReader objReader = objDataBase.ExecuteReader(objDbCommand);
                // Only the serial number, batch id, date and document number are copied into each
                // RMASearchData.
                while (objReader.Read())
                {
                    RMASearchData ObjRmaSearchData = new RMASearchData();
                    // sRmaNo goes through Convert.ToString, so a null serial becomes an empty
                    // string.
                    ObjRmaSearchData.SerialNo = Convert.ToString(objReader["sRmaNo"]);
                    ObjRmaSearchData.iBatchId = Convert.ToInt32(objReader["iBatchId"]);
                    // Convert.ToString renders whatever dbo.IntToDate returns. If that is a date
                    // value, the text follows the current culture of the running process.
                    ObjRmaSearchData.dDate = Convert.ToString(objReader["iDate"]);
                    // DocumentNo joins the voucher type abbreviation and the voucher number with a
                    // colon, for example ABC:15.
                    ObjRmaSearchData.DocumentNo = Convert.ToString(objReader["DocumentNo"]);
                    objRMA.Add(ObjRmaSearchData);
                }
                objReader.Close();
                return objRMA;
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                if (objDbCommand.Connection.State == System.Data.ConnectionState.Open)
                    objDbCommand.Connection.Close();
            }
        }
        #endregion

        #region GetProductionAndPendingQuantityForIssues
        /// <summary>
        /// Returns three quantities. [0] is produced size, [1] is the ordered quantity, and [2] is
        /// the released quantity. bJobOrder selects both the outsourced releases and the voucher
        /// family that production is counted against.
        /// </summary>
        public decimal[] GetProductionAndPendingQuantityForIssues(long iProductionOrderId, int iProcessId, int iProductId, bool bProcessWise, int iCompanyId, bool bJobOrder)
        {
            // No try block guards this method, so any database or conversion error reaches the
            // caller.
            Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            string strQuery = string.Empty;
            string sSuffix = FConvert.GetSuffix(iCompanyId);
            decimal[] Quantities = new decimal[3];

            // An order without body rows gives no group. ExecuteScalar then returns null, which
            // Convert.ToDecimal turns into 0.
            strQuery = string.Format(@"select isnull(sum(isnull(fQuantity,0)),0) fQuantity from tMrp_ProdOrder{0} PO
                            inner join tMrp_ProdOrderBody{1} PB on PO.iProdOrderId=pb.iProdOrderId
                            where  PO.iProdOrderId={2}
                            group by PO.iProdOrderId", sSuffix, sSuffix, iProductionOrderId);
            // Unlike GetPendingProductionQuantity, this sums every body line of the order, whether
            // it is the main product or not.
            Quantities[1] = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));

            // iModulesImplemented is a bit set of enabled modules, read for the company's current
            // year.
            int iModulesImplemented = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));

            // iModulesImplemented is tested bit by bit: 65536 sets bImpl_PartialProdRelease and
            // 131072 sets bImpl_ReworkManagement. A value of 196608 sets both, and 65536 alone
            // sets only the first.
            Boolean bImpl_PartialProdRelease = ((iModulesImplemented & 65536) > 0);
            Boolean bImpl_ReworkManagement = ((iModulesImplemented & 131072) > 0);

            // bJobOrderVal is the 0 or 1 form of bJobOrder that is formatted into the bOutSourced
            // filter.
            int bJobOrderVal = bJobOrder == true ? 1 : 0;
            // Released quantity is read from partial releases only when partial release or rework
            // is enabled. Otherwise the whole ordered quantity counts as released.
            if (bImpl_PartialProdRelease || bImpl_ReworkManagement)
            {
                // Only releases whose outsourced flag matches bJobOrder are summed.
                strQuery = string.Format(@"select sum( isnull(fQuantity,0)) ReleasedQuantity from tMRP_PartialReleasedProdOrd{0} where iProdOrderId={1}  and bOutSourced={2}
                 group by iProdOrderId", FConvert.GetSuffix(iCompanyId), iProductionOrderId, bJobOrderVal);
                // When no release row matches the outsourced flag, the scalar is null and
                // Quantities[2] becomes 0, while Quantities[1] keeps the ordered total.
                Quantities[2] = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));
            }
            else
            {
                // For example, an order whose body lines sum to 120 reports 120 both as ordered
                // and as released.
                Quantities[2] = Quantities[1];
            }
            // The two branches differ only in where the process id comes from: the routing output
            // in the first, the routing node in the second. In both, the first matching row
            // overwrites the iProcessId and iProductId that were passed in. The reader is not
            // closed here.
            if (!bImpl_ReworkManagement && bProcessWise && iProcessId == 0)
            {
                strQuery = string.Format(@"select mMRP_RoutingOutput.iProcessId,iProductId from tMrp_ProdOrder{0} PO
                            inner join tMrp_ProdOrderBody{1} PB on PO.iProdOrderId=pb.iProdOrderId
                            inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iBomId=PO.iVaraintId
                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=mMRP_RoutingHeader.iRoutingId
                            inner join mMRP_RoutingOutput on mMRP_RoutingOutput.iBodyId=mMRP_RoutingNodes.iBodyId and mMRP_RoutingOutput.iType=0 and PB.iItem=mMRP_RoutingOutput.iProductId
                            where  PO.iProdOrderId={2}", sSuffix, sSuffix, iProductionOrderId);
                // The reader opened here is left for the connection handling of the data block.
                IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery);
                if (dr.Read())
                {
                    iProcessId = Convert.ToInt32(dr["iProcessId"]);
                    iProductId = Convert.ToInt32(dr["iProductId"]);
                }
            }
            else
            {
                strQuery = string.Format(@"select mMRP_RoutingNodes.iProcessId,iProductId from tMrp_ProdOrder{0} PO
                            inner join tMrp_ProdOrderBody{1} PB on PO.iProdOrderId=pb.iProdOrderId
                            inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iBomId=PO.iVaraintId
                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=mMRP_RoutingHeader.iRoutingId
                            inner join mMRP_RoutingOutput on mMRP_RoutingOutput.iBodyId=mMRP_RoutingNodes.iBodyId and mMRP_RoutingOutput.iType=0 and PB.iItem=mMRP_RoutingOutput.iProductId
                            where  PO.iProdOrderId={2}", sSuffix, sSuffix, iProductionOrderId);
                IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery);
                if (dr.Read())
                {
                    iProcessId = Convert.ToInt32(dr["iProcessId"]);
                    iProductId = Convert.ToInt32(dr["iProductId"]);
                }
            }
            // Process-wise counting limits production to the given process. Otherwise all
            // production vouchers of the order are summed. DISTINCT on the header id counts each
            // voucher's size once, even when the voucher has several lines.
            if (bProcessWise)
            {
                // bJobOrder picks the voucher code that iVoucherType & 0x1a00 must equal: 6656
                // when false, 6912 when true.
                if (bJobOrder == false)
                {
                    strQuery = string.Format(@"select isnull(Sum(prodsize),0) prodsize from (
                                    Select distinct a.iHeaderId, (isnull(a.fProdSize,0)) prodsize From tCore_Header_2{0} a with (ReadUnCommitted)
                                    join tCore_Header{1} b on a.iHeaderId = b.iHeaderId
                                    Inner Join tCore_Data{2} d  on d.iHeaderId = b.iHeaderId
                                    Inner Join tCore_Indta{3} i on d.iBodyId= i.iBodyId
                                    where iVoucherType & 0x1a00 = {4} And iProdOrderId = {5} and a.iProcessId={6} -- and i.iProduct={7}
                                    ) x", sSuffix, sSuffix, sSuffix, sSuffix, 6656, iProductionOrderId, iProcessId, iProductId);
                    // a.iProcessId is compared with the iProcessId left by the routing lookup
                    // above, which may differ from the value passed in.
                    Quantities[0] = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));
                }
                else
                {
                    strQuery = string.Format(@"select isnull(Sum(prodsize),0) prodsize from (
                                    Select distinct a.iHeaderId, (isnull(a.fProdSize,0)) prodsize From tCore_Header_2{0} a with (ReadUnCommitted)
                                    join tCore_Header{1} b on a.iHeaderId = b.iHeaderId
                                    Inner Join tCore_Data{2} d  on d.iHeaderId = b.iHeaderId
                                    Inner Join tCore_Indta{3} i on d.iBodyId= i.iBodyId
                                    where iVoucherType & 0x1a00 = {4} And iProdOrderId = {5} and a.iProcessId={6} -- and i.iProduct={7}
                                    ) x", sSuffix,sSuffix,sSuffix,sSuffix, 6912, iProductionOrderId, iProcessId, iProductId);
                    Quantities[0] = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));
                }
            }
            else
            {
                if (bJobOrder == false)
                {
                    // Without process-wise counting, every production header of the order counts
                    // once. The product filter sits after the SQL comment marker, so headers of
                    // every product are included.
                    strQuery = string.Format(@"select isnull(Sum(prodsize),0) prodsize from (
                                    Select distinct a.iHeaderId, (isnull(a.fProdSize,0)) prodsize From tCore_Header_2{0} a with (ReadUnCommitted)
                                    join tCore_Header{1} b on a.iHeaderId = b.iHeaderId
                                    Inner Join tCore_Data{2} d  on d.iHeaderId = b.iHeaderId
                                    Inner Join tCore_Indta{3} i on d.iBodyId= i.iBodyId
                                    where iVoucherType & 0x1a00 = {4} And iProdOrderId = {5} --and i.iProduct={6} 
                                    ) x", sSuffix, sSuffix, sSuffix, sSuffix, 6656, iProductionOrderId, iProductId);
                    Quantities[0] = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));
                }
                else
                {
                    strQuery = string.Format(@"select isnull(Sum(prodsize),0) prodsize from (
                                    Select distinct a.iHeaderId, (isnull(a.fProdSize,0)) prodsize From tCore_Header_2{0} a with (ReadUnCommitted)
                                    join tCore_Header{1} b on a.iHeaderId = b.iHeaderId
                                    Inner Join tCore_Data{2} d  on d.iHeaderId = b.iHeaderId
                                    Inner Join tCore_Indta{3} i on d.iBodyId= i.iBodyId
                                    where iVoucherType & 0x1a00 = {4} And iProdOrderId = {5} --and i.iProduct={6} 
                                    ) x", sSuffix, sSuffix, sSuffix, sSuffix, 6912, iProductionOrderId, iProductId);
                    Quantities[0] = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));
                }
            }

            // Example: body lines summing to 120, partial releases of 80 with the matching flag,
            // and two distinct production headers of sizes 30 and 20 give [50, 120, 80].
            return Quantities;
        }
        #endregion
        #region SaveIssueToProductionInternal
        /// <summary>
        /// Writes the local issue records for an already-posted voucher, all in one transaction: an
        /// optional new tMRP_IssueToProduction row, one tMRP_Issues row and one tMRP_IssueBatch row
        /// per posted line. The order status is then set to 3. Any exception rolls back everything
        /// and returns false.
        /// </summary>
        private bool SaveIssueToProductionInternal(IssuesDetails[] arrPostedData, string strVocucherType, bool IsInvBatchWise,
                                       string strVocuherNo, bool bType, int iCompanyId, ref string sError, int Handle, int JVIssueVoucher, long[] TransIds, string sProdNO, int iVoucherDate)
        {
            DbTransaction objDBTransaction = null;
            DbConnection objDbConnection = null;

            Database objDB;
            DbCommand objDBCommand = null;
            // GetDatabase is called outside the using and try blocks, so a failure there reaches
            // the caller instead of producing false.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            // The using block disposes the connection on every exit, including the returns inside
            // try and catch.
            using (objDbConnection = objDB.CreateConnection())
            {
                try
                {
                    objDbConnection.Open();
                    // Every command below passes objDBTransaction, which makes the Enterprise
                    // Library Database run it on this connection inside the transaction. A command
                    // run without it would not be covered by the rollback.
                    objDBTransaction = objDbConnection.BeginTransaction();
                    string strSqlText = "";
                    // Lines are written in array order, and iCtr is also the index into TransIds.
                    for (int iCtr = 0; iCtr < arrPostedData.Length; iCtr++)
                    {

                        // A line marked new has no tMRP_IssueToProduction row yet. One is created
                        // with quantity 0, marked as not in the BOM, and its identity is used as
                        // iIssToProdId for the inserts that follow.
                        if (arrPostedData[iCtr].iNewRow == 1)
                        {
                            strSqlText = string.Format(@"INSERT INTO tMRP_IssueToProduction" +
                            FConvert.GetSuffix(iCompanyId) + "(iProdOrderId,iProductId,fQuantity,iUnitId,bNotExistsInBOM,fScrapPercentage,iWareHouseId)                    " +
                                      "VALUES ( {0},{1},{2},{3},{4},{5},{6});Select @@IDENTITY", arrPostedData[iCtr].iProductionOrderId, arrPostedData[iCtr].iProductId, 0, arrPostedData[iCtr].iUnitId, 1, 0.0, arrPostedData[iCtr].iWarehouseId, FConvert.GetSuffix(iCompanyId));

                            objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                            // The INSERT and the trailing SELECT @@IDENTITY run as one command, so
                            // ExecuteScalar returns the @@IDENTITY value after the insert,
                            // converted to int.
                            int iIssToProdId = Convert.ToInt32(objDB.ExecuteScalar(objDBCommand, objDBTransaction));

                            // Storing the id on the line makes the tMRP_Issues insert for this
                            // same line point to the record just created.
                            arrPostedData[iCtr].iIssToProdId = iIssToProdId;
                        }

                        // iDate is filled from the SQL that GetDateCal returns ({13}), so it holds
                        // the server date at save time, and the narration goes through the
                        // @sNarration parameter. With bType set, the quantity is stored negated
                        // and bType as 1: issuing 5 as a return writes -5.
                        strSqlText = string.Format(@"INSERT INTO tMRP_Issues" + FConvert.GetSuffix(iCompanyId) + @" (iProductionOrderid,iProductId,fQuantity,fRate,iDate,sNarration,
                            bType,bJobWorker,iSubProcess,iIssToProdId,sJVVoucherNo,iJVVoucherType)               
                                                        VALUES ( {0},{1},{2},{3},{13},@sNarration,{6},{7},{8},{9},'{10}',{11});SELECT @@IDENTITY",
                            arrPostedData[iCtr].iProductionOrderId, arrPostedData[iCtr].iProductId,
                            (bType) ? -arrPostedData[iCtr].dIssuingNow : arrPostedData[iCtr].dIssuingNow,
                            arrPostedData[iCtr].dRate, iVoucherDate, arrPostedData[iCtr].sNarration, (bType) ? 1 : 0, 0,
                             arrPostedData[iCtr].iProcessId, arrPostedData[iCtr].iIssToProdId, "", JVIssueVoucher, FConvert.GetSuffix(iCompanyId), GetDateCal()
                            );

                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        objDB.AddInParameter(objDBCommand, "@sNarration", DbType.String, arrPostedData[iCtr].sNarration ?? "");
                        // The identity of this issue row becomes the iIssueId of the batch row.
                        // Building that batch row indexes TransIds by iCtr, so a TransIds array
                        // shorter than arrPostedData throws there, and the catch rolls back every
                        // line already written.
                        int iIssueID = Convert.ToInt32(objDB.ExecuteScalar(objDBCommand, objDBTransaction));

                        // TransIds[iCtr] links this batch row to the posted transaction line. It
                        // assumes one transaction id per posted line in the same order.
                        strSqlText = string.Format(@"insert into tMRP_IssueBatch" + FConvert.GetSuffix(iCompanyId) + @" (iIssueId,sBatchno,fQty,fRate,iTransactionId) values 
                                    ( {0},@sBatch,{2},{3},{4});",
                                    iIssueID,
                                    arrPostedData[iCtr].sBatch,
                                    (bType) ? -arrPostedData[iCtr].dIssuingNow : arrPostedData[iCtr].dIssuingNow,
                                    arrPostedData[iCtr].dRate, TransIds[iCtr]);
                        // The batch row is written for every line, and a null sBatch is stored as
                        // an empty batch number.
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        objDB.AddInParameter(objDBCommand, "@sBatch", DbType.String, arrPostedData[iCtr].sBatch ?? "");
                        objDB.ExecuteNonQuery(objDBCommand, objDBTransaction);

                        // sError ends up holding the id of the last issue row. The catch appends
                        // its message to that, so a caller can see how far the loop got.
                        sError = iIssueID.ToString();
                    }

                    // Only the first line's production order gets its status set to 3. All lines
                    // are expected to belong to one order. Nothing is updated when there are no
                    // lines.
                    if (arrPostedData.Length > 0)
                    {
                        // iMPRProdOrderNo is set to the order's own id through the same {1}
                        // placeholder that selects the row.
                        strSqlText = string.Format("UPDATE tMrp_ProdOrder" + FConvert.GetSuffix(iCompanyId) + " SET iOrderStatus = 3,iMPRProdOrderNo={1} Where iProdOrderId = {1}", FConvert.GetSuffix(iCompanyId), arrPostedData[0].iProductionOrderId.ToString());
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        objDB.ExecuteNonQuery(objDBCommand, objDBTransaction);
                    }

                    // Nothing is committed until every line and the status update have succeeded.
                    objDBTransaction.Commit();
                    // After the commit, sError holds the id of the last issue row.
                    // SaveIssueToProduction then overwrites it with the voucher number.
                    return true;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // SqlException and any other exception are handled the same way. An empty
                    // sError becomes Cannot Save Data. Otherwise the text is appended, so after
                    // one saved line with issue id 812 the result is 812 ;Cannot Save Data.
                    if (sError == "")
                        sError = "Cannot Save Data";
                    else
                        sError = sError + " ;Cannot Save Data";
                    objDBTransaction.Rollback();
                    return false;
                }
                catch (Exception ex)
                {
                    if (sError == "")
                        sError = "Cannot Save Data";
                    else
                        sError = sError + " ;Cannot Save Data";
                    objDBTransaction.Rollback();
                    return false;
                }
                finally
                {
                    // The connection is already closed here, so the second check only closes a
                    // command connection that is still open.
                    objDbConnection.Close();
                    if (objDBCommand.Connection.State == System.Data.ConnectionState.Open)
                        objDBCommand.Connection.Close();
                }
            }
        }
        #endregion

        #region Focus8Posting
        /// <summary>
        /// Builds a stock-issue transaction from the posted details and posts it through the
        /// transactions layer. It returns 1 when posted (voucher number and TransIds filled in), 0
        /// when refused (reason logged), and -1 on an exception (message in sError).
        /// </summary>
        public int PostingToFocus8(IssuesSaveData objITPPostingDetails, ref string sError, int iCompanyId, int iLogId, string strUser, ref List<long> TransIds)
        {
            try
            {
                // A new transactions-layer object is created for each call and used only for this
                // post.
                var objRepTrans = new Focus.Transactions.BL.Transactions();
                Transaction TransRaw = new Transaction();
                TransRaw.Header = new TransHeader();
                TransRaw.Header.CreatedByUser = strUser;
                // CreatedDate is today in the global calendar type, and ModifiedDate copies it.
                // Header.Date is iVoucherDate from the caller, so a voucher can be dated
                // differently from the day it was created.
                TransRaw.Header.CreatedDate = new Date().GetToday(MRPGlobal.m_objCalType).Value;
                TransRaw.Header.CreatedTime = (int)Time.Now;
                TransRaw.Header.ModifiedDate = TransRaw.Header.CreatedDate;
                TransRaw.Header.ModifiedTime = TransRaw.Header.CreatedTime;
                TransRaw.Header.Date = objITPPostingDetails.iVoucherDate;
                // DocNo is left empty. The posted number comes back in PostStatus.VoucherNo.
                TransRaw.Header.DocNo = "";
                TransRaw.Header.EditingLocation = 0;
                TransRaw.Header.EnteredBy = objITPPostingDetails.iUserId;
                TransRaw.Header.ModifiedBy = objITPPostingDetails.iUserId;
                TransRaw.Header.ModifiedByUser = strUser;
                TransRaw.Header.ModifiedDiffLoc = false;
                TransRaw.Header.ProdOrderId = objITPPostingDetails.iProductionOrderId;
                // ProdOrderId, ProductionSize and ProcessId tie the voucher header to the
                // production order. ProcessId comes from iProcessMasterId, not from any line.
                TransRaw.Header.ProductionSize = Convert.ToDecimal(objITPPostingDetails.dProductionQuantity);
                TransRaw.Header.VoucherType = objITPPostingDetails.iPostingVoucherType;
                TransRaw.Header.ProcessId = objITPPostingDetails.iProcessMasterId;
                IdNamePair objHeaderInfo = null;
                int i = 0;
                List<IdNamePair> lstHeader = new List<IdNamePair>();
                List<IdNamePair> lstHeaderDocs = new List<IdNamePair>();
                string sFieldName = string.Empty;
                var voucherWiz = new Focus.TranSettings.BL.VoucherWiz();
                // Field definitions of the voucher type are used to resolve doc field ids to field
                // names for header and body extras.
                VWVoucherFields[] fields = voucherWiz.GetDocFields(objITPPostingDetails.iPostingVoucherType, iCompanyId, iLogId, 0);
                // Without header doc fields, HeaderExtra and HeaderDocs are left unset rather than
                // set to empty arrays.
                if (objITPPostingDetails.arrDocFields != null && objITPPostingDetails.arrDocFields.Count() > 0)
                {
                    DocFields[] arrDocFields;
                    arrDocFields = objITPPostingDetails.arrDocFields.ToArray();
                    i = 0;
                    // The variable i is reused and reset by the inner search, and the body loop
                    // resets it again later. The search is linear, so a doc field with id 5 takes
                    // the name of the first voucher field whose iFieldId is 5.
                    for (int j = 0; j < arrDocFields.Length; j++)
                    {
                        sFieldName = string.Empty;
                        // An id that is not among the voucher fields is still posted, with an
                        // empty name.
                        for (i = 0; i < fields.Length; i++)
                        {
                            if (arrDocFields[j].iFieldId == fields[i].iFieldId)
                            {
                                sFieldName = fields[i].sFieldName;
                                break;
                            }
                        }
                        objHeaderInfo = new IdNamePair();
                        objHeaderInfo.ID = arrDocFields[j].iFieldId;
                        objHeaderInfo.Name = sFieldName;
                        // In header fields a null value is posted as an empty string, unlike in
                        // body fields further down.
                        objHeaderInfo.Tag = ((arrDocFields[j].objFieldValue == null) ? "" : arrDocFields[j].objFieldValue);

                        // Data types 7 and 10 go to HeaderDocs. Every other type goes to
                        // HeaderExtra.
                        if (arrDocFields[j].iDataType == 7 || arrDocFields[j].iDataType == 10)
                        {
                            lstHeaderDocs.Add(objHeaderInfo);
                        }
                        else
                        {
                            lstHeader.Add(objHeaderInfo);
                        }
                    }
                    TransRaw.HeaderExtra = lstHeader.ToArray();
                    TransRaw.HeaderDocs = lstHeaderDocs.ToArray();
                }
                List<TransBody> lstData = new List<TransBody>();
                // Body lines are built in the order of arrIssueToProductionData.
                for (i = 0; i < objITPPostingDetails.arrIssueToProductionData.Length; i++)
                {
                    TransBody objBodyData = new TransBody();
                    List<IdNamePair> tags = new List<IdNamePair>();
                    if (objITPPostingDetails.arrFocusBodyTags != null)
                    {
                        // arrFocusBodyTags is indexed by line, so it must have at least as many
                        // entries as arrIssueToProductionData.
                        for (int j = 0; j < objITPPostingDetails.arrFocusBodyTags[i].Count; j++)
                        {
                            // Each body tag is tested in a fixed order: FA tag by master type,
                            // then inventory tag by master type, then field name compared in lower
                            // case. Stocks Account and STOCKS ACCOUNT are therefore treated alike.
                            if (objITPPostingDetails.arrFocusBodyTags[i][j].iMasterType == objITPPostingDetails.iFATag)
                            {
                                objBodyData.FATag = objITPPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                            }
                            else if (objITPPostingDetails.arrFocusBodyTags[i][j].iMasterType == objITPPostingDetails.iInvTag)
                            {
                                objBodyData.InvTag = objITPPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                            }
                            else if (Convert.ToString(objITPPostingDetails.arrFocusBodyTags[i][j].FieldName).ToLower() == "Stocks Account".ToLower())
                            {
                                // Code and DueDate from body tags go through Convert.ToInt32. A
                                // non-numeric value throws, and the whole post returns -1 with
                                // that exception's message in sError.
                                objBodyData.Code = Convert.ToInt32(objITPPostingDetails.arrFocusBodyTags[i][j].FieldValue);
                            }
                            else if (Convert.ToString(objITPPostingDetails.arrFocusBodyTags[i][j].FieldName).ToLower() == "Due Date".ToLower())
                            {
                                objBodyData.DueDate = Convert.ToInt32(objITPPostingDetails.arrFocusBodyTags[i][j].FieldValue);
                            }
                            else
                            {
                                // Any other body tag is posted as a generic tag made of master
                                // type and value.
                                IdNamePair objHeaderTag = new IdNamePair();
                                objHeaderTag.ID = objITPPostingDetails.arrFocusBodyTags[i][j].iMasterType;
                                objHeaderTag.Tag = objITPPostingDetails.arrFocusBodyTags[i][j].FieldValue;
                                tags.Add(objHeaderTag);
                            }
                        }
                    }
                    // Header tags are applied to every line after the line's own tags, so a header
                    // FA tag, inventory tag, account or due date overrides the line's value.
                    if (objITPPostingDetails.arrFocusHeaderTags != null)
                    {
                        for (int j = 0; j < objITPPostingDetails.arrFocusHeaderTags.Length; j++)
                        {
                            if (objITPPostingDetails.arrFocusHeaderTags[j].iMasterType == objITPPostingDetails.iFATag)
                            {
                                objBodyData.FATag = objITPPostingDetails.arrFocusHeaderTags[j].FieldValue;
                            }
                            else if (objITPPostingDetails.arrFocusHeaderTags[j].iMasterType == objITPPostingDetails.iInvTag)
                            {
                                objBodyData.InvTag = objITPPostingDetails.arrFocusHeaderTags[j].FieldValue;
                            }
                            else if (objITPPostingDetails.arrFocusHeaderTags[j].FieldName.ToLower() == "Work in progress".ToLower())
                            {
                                // Work in progress is recognised only among header tags, where it
                                // sets the line's Book.
                                objBodyData.Book = objITPPostingDetails.arrFocusHeaderTags[j].FieldValue;
                            }
                            else if (objITPPostingDetails.arrFocusHeaderTags[j].FieldName.ToLower() == "Stocks Account".ToLower())
                            {
                                objBodyData.Code = objITPPostingDetails.arrFocusHeaderTags[j].FieldValue;
                            }
                            else if (objITPPostingDetails.arrFocusHeaderTags[j].FieldName.ToLower() == "Due Date".ToLower())
                            {
                                objBodyData.DueDate = objITPPostingDetails.arrFocusHeaderTags[j].FieldValue;
                            }
                            else
                            {
                                IdNamePair objHeaderTag = new IdNamePair();
                                objHeaderTag.ID = objITPPostingDetails.arrFocusHeaderTags[j].iMasterType;
                                objHeaderTag.Tag = objITPPostingDetails.arrFocusHeaderTags[j].FieldValue;
                                tags.Add(objHeaderTag);
                            }
                        }
                    }
                    objBodyData.Tags = tags.ToArray();
                    // Failures while mapping body doc fields are swallowed. The line is then
                    // posted without BodyExtra.
                    try
                    {
                        List<IdNamePair> lstBodyDocs = new List<IdNamePair>();
                        // lstHeader is reused for this line's body extras. HeaderExtra already
                        // holds its own array copy, so starting a new list does not change it.
                        lstHeader = new List<IdNamePair>();
                        if (objITPPostingDetails.arrDocBodyFields != null && objITPPostingDetails.arrDocBodyFields.Count() > 0)
                        {
                            List<DocFields>[] arrDocBodyFields = objITPPostingDetails.arrDocBodyFields;
                            // arrDocBodyFields is also indexed by line.
                            for (int j = 0; j < arrDocBodyFields[i].Count(); j++)
                            {
                                sFieldName = string.Empty;
                                for (int k = 0; k < fields.Length; k++)
                                {
                                    if (arrDocBodyFields[i][j].iFieldId == fields[k].iFieldId)
                                    {
                                        sFieldName = fields[k].sFieldName;
                                        break;
                                    }
                                }
                                objHeaderInfo = new IdNamePair();
                                objHeaderInfo.ID = arrDocBodyFields[i][j].iFieldId;
                                objHeaderInfo.Name = sFieldName;
                                // Body field values are posted as they stand, null included.
                                objHeaderInfo.Tag = arrDocBodyFields[i][j].objFieldValue;
                                lstHeader.Add(objHeaderInfo);

                            }
                            // An arrDocBodyFields shorter than the line list throws at this line's
                            // index. That is one of the failures the empty catch absorbs.
                            objBodyData.BodyExtra = lstHeader.ToArray();
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    objBodyData.Sales = new TransSales();
                    objBodyData.Sales.Unit = objITPPostingDetails.arrIssueToProductionData[i].iUnitId;
                    // The line quantity is dIssuingNow cast to decimal, and the same value becomes
                    // the batch quantity below, so one line carries exactly one batch.
                    objBodyData.Sales.Quantity = (decimal)objITPPostingDetails.arrIssueToProductionData[i].dIssuingNow;
                    objBodyData.Sales.Product = objITPPostingDetails.arrIssueToProductionData[i].iProductId;
                    // OrigRate carries the line's rate into the voucher.
                    objBodyData.Sales.OrigRate = objITPPostingDetails.arrIssueToProductionData[i].dRate;
                    // Batch data is attached only when inventory tags are enabled and the product
                    // keeps stock by batch. A chosen batch from lstBatchList takes precedence over
                    // the typed batch number and id.
                    if (objITPPostingDetails.bEnableInvTag && objITPPostingDetails.arrIssueToProductionData[i].iNoInvBatch == 0)
                    {
                        objBodyData.Sales.BatchNo = new BatchData();
                        objBodyData.Sales.BatchNo.BatchNo = ((objITPPostingDetails.arrIssueToProductionData[i].lstBatchList != null) ? objITPPostingDetails.arrIssueToProductionData[i].lstBatchList.sBatchNo : ((objITPPostingDetails.arrIssueToProductionData[i].sBatch == null) ? "" : objITPPostingDetails.arrIssueToProductionData[i].sBatch));
                        objBodyData.Sales.BatchNo.BatchId = ((objITPPostingDetails.arrIssueToProductionData[i].lstBatchList != null) ? objITPPostingDetails.arrIssueToProductionData[i].lstBatchList.iBatchId : Convert.ToInt64(objITPPostingDetails.arrIssueToProductionData[i].iBatchId));
                        objBodyData.Sales.BatchNo.Qty = Convert.ToDecimal(objITPPostingDetails.arrIssueToProductionData[i].dIssuingNow);
                        // The batch's InvTagId is taken from the line's iWarehouseId.
                        objBodyData.Sales.BatchNo.InvTagId = Convert.ToInt32(objITPPostingDetails.arrIssueToProductionData[i].iWarehouseId);
                        objBodyData.Sales.BatchNo.BatchRate = Convert.ToDecimal(objITPPostingDetails.arrIssueToProductionData[i].dRate);
                        // ExpDate and MfgDate are built from integer dates in the global calendar
                        // type.
                        objBodyData.Sales.BatchNo.ExpDate = new Date(objITPPostingDetails.arrIssueToProductionData[i].iExpiryDate, MRPGlobal.m_objCalType);
                        objBodyData.Sales.BatchNo.MfgDate = new Date(objITPPostingDetails.arrIssueToProductionData[i].iMfg, MRPGlobal.m_objCalType);
                        objBodyData.Sales.BatchNo.Value1 = Convert.ToDecimal(objITPPostingDetails.arrIssueToProductionData[i].dValue1);
                        objBodyData.Sales.BatchNo.Value2 = Convert.ToDecimal(objITPPostingDetails.arrIssueToProductionData[i].dValue2);
                    }
                    // A null sRMA makes Split throw, and the whole post then returns -1.
                    if (objITPPostingDetails.bEnableRMA && objITPPostingDetails.arrIssueToProductionData[i].iNoRMA == 0)
                    {
                        // sRMA holds the serial numbers as one comma-separated string.
                        objBodyData.Sales.RMANos = objITPPostingDetails.arrIssueToProductionData[i].sRMA.Split(',');
                    }
                    // Bins are sent only when bins are enabled, the product uses bins, and at
                    // least one bin quantity is given.
                    if (objITPPostingDetails.bEnableBin && objITPPostingDetails.arrIssueToProductionData[i].iNoBin == 0)
                    {
                        if (objITPPostingDetails.arrIssueToProductionData[i].arrBinsQuantity != null && objITPPostingDetails.arrIssueToProductionData[i].arrBinsQuantity.Length > 0)
                        {
                            // ToArray hands the posting layer its own copy of the bin quantities.
                            objBodyData.Sales.BinsData = objITPPostingDetails.arrIssueToProductionData[i].arrBinsQuantity.ToArray();
                        }
                    }
                    lstData.Add(objBodyData);
                }
                TransRaw.BodyData = lstData.ToArray();
                objRepTrans.bInfPresent = true;
                // sError is passed by reference, so the posting layer can set it. On a refusal
                // this method logs the reasons but leaves sError as the posting layer left it.
                var PostStatus = objRepTrans.PostVoucherWithTrans(TransRaw, iLogId, iCompanyId, objITPPostingDetails.iUserId, ref sError, false, false);
                if (PostStatus.Posted)
                {
                    // Writing the number onto the details object is how SaveIssueToProduction
                    // learns it, both for the delete after a local failure and for the text
                    // returned on success.
                    objITPPostingDetails.sVoucherNo = PostStatus.VoucherNo;
                    // These transaction ids are what SaveIssueToProductionInternal writes into
                    // tMRP_IssueBatch, one per line.
                    TransIds = PostStatus.TransIds.ToList();
                    return 1;
                }
                else
                {
                    string message = string.Join(",", PostStatus.Messages);
                    // string.Join over the single result of Errors.ToString gives just that text.
                    string errors = PostStatus.Errors != null ? string.Join(",", PostStatus.Errors.ToString()) : "";
                    // The log goes to strLogFile, whose name was fixed when the instance was
                    // created.
                    FConvert.LogFile(strLogFile, "ISP Posting Failed " + errors + message);
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Connection and server-side service failures are reported as an expired session.
                // Any other message is passed on as it stands.
                if (ex.Message.Contains("Unable to connect to the remote server"))
                    sError = "Your session has been expired Please Relogin";
                else if (ex.Message.Contains("Server was unable to process request"))
                    sError = "Your session has been expired Please Relogin";
                else
                    sError = ex.Message;
                // Exceptions are logged with the replaced message, so the log shows the
                // expired-session text rather than the original exception message.
                FConvert.LogFile(strLogFile, "ISP Posting Failed " + sError);
                return -1;
            }
        }

        

        /// <summary>
        /// This function posts System focus8 issue voucher
        /// User define fields are also posted
        /// RMA,Batches,tags and accounting works are handled by method.
        /// </summary>
        public int IssuesPostingToFocus8(BackFlushIssuesData objPostingDetails, ref string sError, int iCompanyId, int iLogId, string strUser, ref List<long> TransIds, ref VoucherPostStatus objVoucherPostStatus)
        {
            try
            {
                var objRepTrans = new Focus.Transactions.BL.Transactions();
                Transaction TransRaw = new Transaction();
                TransRaw.Header = new TransHeader();
                TransRaw.Header.CreatedByUser = strUser;
                TransRaw.Header.CreatedDate = new Date().GetToday(MRPGlobal.m_objCalType).Value;
                TransRaw.Header.CreatedTime = (int)Time.Now;
                TransRaw.Header.ModifiedDate = TransRaw.Header.CreatedDate;
                TransRaw.Header.ModifiedTime = TransRaw.Header.CreatedTime;
                // Unlike PostingToFocus8, the voucher date here is today's date in the global
                // calendar type, not a value supplied by the caller.
                TransRaw.Header.Date = TransRaw.Header.CreatedDate;
                TransRaw.Header.DocNo = "";
                TransRaw.Header.EditingLocation = 0;
                TransRaw.Header.EnteredBy = objPostingDetails.iUserId;
                TransRaw.Header.ModifiedBy = objPostingDetails.iUserId;
                TransRaw.Header.ModifiedByUser = strUser;
                TransRaw.Header.ModifiedDiffLoc = false;
                TransRaw.Header.ProdOrderId = objPostingDetails.iProductionOrderId;
                TransRaw.Header.ProductionSize = Convert.ToDecimal(objPostingDetails.dProductionQuantity);
                // The process id is read from the first line below, so an empty
                // arrIssueToProductionData throws there and the method returns -1.
                TransRaw.Header.VoucherType = objPostingDetails.iPostingVoucherType;
                // A process id of 0 or less leaves the header's ProcessId unset.
                if (objPostingDetails.arrIssueToProductionData[0].iProcessId > 0)
                    TransRaw.Header.ProcessId = objPostingDetails.arrIssueToProductionData[0].iProcessId;
                IdNamePair objHeaderInfo = null;
                int i = 0;
                List<IdNamePair> lstHeader = new List<IdNamePair>();
                string sFieldName = string.Empty;
                var voucherWiz = new Focus.TranSettings.BL.VoucherWiz();
                VWVoucherFields[] fields = voucherWiz.GetDocFields(objPostingDetails.iPostingVoucherType, iCompanyId, iLogId, 0);
                // All header doc fields go to HeaderExtra. There is no HeaderDocs split by data
                // type here, and a null value is posted as null.
                if (objPostingDetails.arrHeaderDocFields != null && objPostingDetails.arrHeaderDocFields.Count() > 0)
                {
                    DocFields[] arrDocFields;
                    arrDocFields = objPostingDetails.arrHeaderDocFields.ToArray();
                    i = 0;
                    for (int j = 0; j < arrDocFields.Length; j++)
                    {
                        sFieldName = string.Empty;
                        for (i = 0; i < fields.Length; i++)
                        {
                            if (arrDocFields[j].iFieldId == fields[i].iFieldId)
                            {
                                sFieldName = fields[i].sFieldName;
                                break;
                            }
                        }
                        objHeaderInfo = new IdNamePair();
                        objHeaderInfo.ID = arrDocFields[j].iFieldId;
                        objHeaderInfo.Name = sFieldName;
                        objHeaderInfo.Tag = arrDocFields[j].objFieldValue;
                        lstHeader.Add(objHeaderInfo);
                    }
                    TransRaw.HeaderExtra = lstHeader.ToArray();
                }
                List<TransBody> lstData = new List<TransBody>();
                for (int j = 0; j < objPostingDetails.arrIssueToProductionData.Length; j++)
                {
                    TransBody objBodyData = new TransBody();
                    List<IdNamePair> tags = new List<IdNamePair>();
                    if (objPostingDetails.arrFocusBodyTags != null)
                    {
                        for (int l = 0; l < objPostingDetails.arrFocusBodyTags[j].Count; l++)
                        {
                            if (objPostingDetails.arrFocusBodyTags[j][l].iMasterType == objPostingDetails.iFATag)
                            {
                                objBodyData.FATag = objPostingDetails.arrFocusBodyTags[j][l].FieldValue;
                            }
                            else if (objPostingDetails.arrFocusBodyTags[j][l].iMasterType == objPostingDetails.iInvTag)
                            {
                                objBodyData.InvTag = objPostingDetails.arrFocusBodyTags[j][l].FieldValue;
                            }
                            else if (Convert.ToString(objPostingDetails.arrFocusBodyTags[j][l].FieldName) == "Stocks Account")
                            {
                                // Field names are compared exactly here, case included, so stocks
                                // account in lower case falls through to the generic tags, unlike
                                // in PostingToFocus8.
                                objBodyData.Code = Convert.ToInt32(objPostingDetails.arrFocusBodyTags[j][l].FieldValue);
                            }
                            else if (Convert.ToString(objPostingDetails.arrFocusBodyTags[j][l].FieldName) == "Due Date")
                            {
                                objBodyData.DueDate = Convert.ToInt32(objPostingDetails.arrFocusBodyTags[j][l].FieldValue);
                            }
                            else
                            {
                                IdNamePair objHeaderTag = new IdNamePair();
                                objHeaderTag.ID = objPostingDetails.arrFocusBodyTags[j][l].iMasterType;
                                objHeaderTag.Tag = objPostingDetails.arrFocusBodyTags[j][l].FieldValue;
                                tags.Add(objHeaderTag);
                            }
                        }
                    }
                    if (objPostingDetails.arrFocusHeaderTags != null)
                    {
                        for (int l = 0; l < objPostingDetails.arrFocusHeaderTags.Length; l++)
                        {
                            if (objPostingDetails.arrFocusHeaderTags[l].iMasterType == objPostingDetails.iFATag)
                            {
                                objBodyData.FATag = objPostingDetails.arrFocusHeaderTags[l].FieldValue;
                            }
                            else if (objPostingDetails.arrFocusHeaderTags[l].iMasterType == objPostingDetails.iInvTag)
                            {
                                objBodyData.InvTag = objPostingDetails.arrFocusHeaderTags[l].FieldValue;
                            }
                            else if (objPostingDetails.arrFocusHeaderTags[l].FieldName == "Work in progress")
                            {
                                // Work in progress must also match exactly here.
                                objBodyData.Book = objPostingDetails.arrFocusHeaderTags[l].FieldValue;
                            }
                            else if (objPostingDetails.arrFocusHeaderTags[l].FieldName == "Stocks Account")
                            {
                                objBodyData.Code = objPostingDetails.arrFocusHeaderTags[l].FieldValue;
                            }
                            else if (objPostingDetails.arrFocusHeaderTags[l].FieldName == "Due Date")
                            {
                                objBodyData.DueDate = objPostingDetails.arrFocusHeaderTags[l].FieldValue;
                            }
                            else
                            {
                                IdNamePair objHeaderTag = new IdNamePair();
                                objHeaderTag.ID = objPostingDetails.arrFocusHeaderTags[l].iMasterType;
                                objHeaderTag.Tag = objPostingDetails.arrFocusHeaderTags[l].FieldValue;
                                tags.Add(objHeaderTag);
                            }
                        }
                    }
                    objBodyData.Tags = tags.ToArray();

                    try
                    {
                        List<IdNamePair> lstBodyDocs = new List<IdNamePair>();
                        lstHeader = new List<IdNamePair>();
                        if (objPostingDetails.arrBodyDocFields != null && objPostingDetails.arrBodyDocFields.Count() > 0)
                        {
                            List<DocFields>[] arrDocBodyFields = objPostingDetails.arrBodyDocFields;
                            i = 0;
                            for (int l = 0; l < arrDocBodyFields[j].Count(); l++)
                            {
                                sFieldName = string.Empty;
                                for (int k = 0; k < fields.Length; k++)
                                {
                                    if (arrDocBodyFields[j][l].iFieldId == fields[k].iFieldId)
                                    {
                                        sFieldName = fields[k].sFieldName;
                                        break;
                                    }
                                }
                                objHeaderInfo = new IdNamePair();
                                objHeaderInfo.ID = arrDocBodyFields[j][l].iFieldId;
                                objHeaderInfo.Name = sFieldName;
                                objHeaderInfo.Tag = arrDocBodyFields[j][l].objFieldValue;
                                lstHeader.Add(objHeaderInfo);

                            }
                            objBodyData.BodyExtra = lstHeader.ToArray();
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    objBodyData.Sales = new TransSales();
                    objBodyData.Sales.Unit = objPostingDetails.arrIssueToProductionData[j].iUnitId;
                    objBodyData.Sales.Quantity = (decimal)objPostingDetails.arrIssueToProductionData[j].dIssuingNow;
                    objBodyData.Sales.Product = objPostingDetails.arrIssueToProductionData[j].iProductId;
                    objBodyData.Sales.OrigRate = objPostingDetails.arrIssueToProductionData[j].dRate;
                    // Batch data takes sBatch and iBatchId directly. This method has no
                    // lstBatchList override.
                    if (objPostingDetails.bEnableInvTag && objPostingDetails.arrIssueToProductionData[j].iNoInvBatch == 0)
                    {
                        objBodyData.Sales.BatchNo = new BatchData();
                        objBodyData.Sales.BatchNo.BatchNo = ((objPostingDetails.arrIssueToProductionData[j].sBatch == null) ? "" : objPostingDetails.arrIssueToProductionData[j].sBatch);
                        objBodyData.Sales.BatchNo.Qty = Convert.ToDecimal(objPostingDetails.arrIssueToProductionData[j].dIssuingNow);
                        objBodyData.Sales.BatchNo.BatchId = Convert.ToInt64(objPostingDetails.arrIssueToProductionData[j].iBatchId);
                        objBodyData.Sales.BatchNo.InvTagId = Convert.ToInt32(objPostingDetails.arrIssueToProductionData[j].iWarehouseId);
                        objBodyData.Sales.BatchNo.BatchRate = Convert.ToDecimal(objPostingDetails.arrIssueToProductionData[j].dRate);
                        objBodyData.Sales.BatchNo.ExpDate = new Date(objPostingDetails.arrIssueToProductionData[j].iExpiryDate, MRPGlobal.m_objCalType);
                        objBodyData.Sales.BatchNo.MfgDate = new Date(objPostingDetails.arrIssueToProductionData[j].iMfg, MRPGlobal.m_objCalType);
                        objBodyData.Sales.BatchNo.Value1 = Convert.ToDecimal(objPostingDetails.arrIssueToProductionData[j].dValue1);
                        objBodyData.Sales.BatchNo.Value2 = Convert.ToDecimal(objPostingDetails.arrIssueToProductionData[j].dValue2);
                    }
                    // There is no bin handling in this method, so BinsData stays unset on every
                    // line.
                    if (objPostingDetails.bEnableRMA && objPostingDetails.arrIssueToProductionData[j].iNoRMA == 0)
                    {
                        objBodyData.Sales.RMANos = objPostingDetails.arrIssueToProductionData[j].sRMA.Split(',');
                    }
                    lstData.Add(objBodyData);
                }
                TransRaw.BodyData = lstData.ToArray();
                objRepTrans.bInfPresent = true;
                // This is the same post call as in PostingToFocus8, with this method's header date
                // and without bins.
                var PostStatus = objRepTrans.PostVoucherWithTrans(TransRaw, iLogId, iCompanyId, objPostingDetails.iUserId, ref sError, false, false);
                // The raw post status goes back to the caller even on failure, so that it can show
                // the messages. Nothing is logged here.
                objVoucherPostStatus = PostStatus;
                if (PostStatus.Posted)
                {
                    objPostingDetails.sVoucherNo = PostStatus.VoucherNo;
                    TransIds = PostStatus.TransIds.ToList();
                    return 1;
                }
                else
                {
                    // A refusal is neither logged nor turned into an sError message here. The
                    // caller reads the reasons from objVoucherPostStatus.
                    return 0;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("Unable to connect to the remote server"))
                    sError = "Your session has been expired Please Relogin";
                else if (ex.Message.Contains("Server was unable to process request"))
                    sError = "Your session has been expired Please Relogin";
                else
                    sError = ex.Message;
                // Unlike PostingToFocus8, the exception path writes nothing to the log.
                return -1;
            }
        }
        #endregion

        #region SaveIssuesManual1
        /// <summary>
        /// Records issues from an external transaction into the MRP issue tables. The company id
        /// arrives in iFieldId. Each line's iIssToProdId is found by order and product, and a
        /// missing row yields 0.
        /// </summary>
        public void SaveIssuesManual1(Transaction trans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // The log name is built on each call: day, month and year follow the EXT prefix, with
            // day and month padded to two digits.
            string strExtLogFile = string.Format("EXT{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
            FConvert.LogFile(strExtLogFile, "Called Extrernal method SaveIssuesManual");
            long iProductionOrderId = trans.Header.ProdOrderId;
            int iProcessId = trans.Header.ProcessId;
            decimal dProductionSize = trans.Header.ProductionSize;
            int iCompanyId = iFieldId;
            Database objDB = null;
            DbCommand objDBCommand = null;
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbTransaction objDBTransaction = null;
            DbConnection objDbConnection = null;
            string strSqlText = string.Empty;
            using (objDbConnection = objDB.CreateConnection())
            {
                try
                {
                    objDbConnection.Open();
                    objDBTransaction = objDbConnection.BeginTransaction();
                    // The lines are read before the loop, so a line without batch data fails here,
                    // and the catch swallows it.
                    SaveIssuesManual[] arrIssues = GetIssuesManual(trans);
                    for (int iCtr = 0; iCtr < arrIssues.Length; iCtr++)
                    {
                        // The issue-to-production row is looked up by order and product only, so
                        // duplicates give the first id returned.
                        strSqlText = string.Format("select iIssToProdId from tMRP_IssueToProduction{0} where iProdOrderId={1} and iProductId= {2}", FConvert.GetSuffix(iCompanyId), arrIssues[iCtr].iProductionOrderId, arrIssues[iCtr].iProductId);
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        int iIssToProdId = Convert.ToInt32(objDB.ExecuteScalar(objDBCommand, objDBTransaction));

                        // Manual issues are stored with bType 0 and bJobWorker 0, the quantity as
                        // given, and the header's process as iSubProcess. iDate comes from the
                        // GetDateCal expression.
                        strSqlText = string.Format(@"INSERT INTO tMRP_Issues{12} (iProductionOrderid,iProductId,fQuantity,fRate,iDate,sNarration,bType,bJobWorker,iSubProcess,iIssToProdId,sJVVoucherNo,iJVVoucherType)               
                                                        VALUES ( {0},{1},{2},{3},{13},@sNarration,{6},{7},{8},{9},'{10}',{11});SELECT @@IDENTITY",
                            arrIssues[iCtr].iProductionOrderId, arrIssues[iCtr].iProductId, arrIssues[iCtr].dIssuingNow, arrIssues[iCtr].dRate, DateTime.Now.Date,
                            arrIssues[iCtr].sNarration, 0, 0, arrIssues[iCtr].iProcessId, iIssToProdId, "", "", FConvert.GetSuffix(iCompanyId), GetDateCal());
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        objDB.AddInParameter(objDBCommand, "@sNarration", DbType.String, arrIssues[iCtr].sNarration ?? "");
                        int iIssueID = Convert.ToInt32(objDB.ExecuteScalar(objDBCommand, objDBTransaction));

                        strSqlText = string.Format(@"insert into tMRP_IssueBatch{5} (iIssueId,sBatchno,fQty,fRate,iTransactionId) values 
                                    ( {0},@sBatch,{2},{3},{4});", iIssueID, arrIssues[iCtr].sBatch, arrIssues[iCtr].dIssuingNow, arrIssues[iCtr].dRate, "", FConvert.GetSuffix(iCompanyId));
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        objDB.AddInParameter(objDBCommand, "@sBatch", DbType.String, arrIssues[iCtr].sBatch ?? "");
                        objDB.ExecuteNonQuery(objDBCommand, objDBTransaction);

                        // One mExt_ProductionOrderSaving row is added per line. Its iProcessId
                        // column gets the line's product id, bFromIssues is 1, and the table name
                        // carries no company suffix.
                        strSqlText = string.Format("insert into mExt_ProductionOrderSaving (iProductionOrderId,iProcessId,bFromIssues) values({0},{1},{2})", arrIssues[iCtr].iProductionOrderId, arrIssues[iCtr].iProductId, 1);
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        objDB.ExecuteNonQuery(objDBCommand, objDBTransaction);
                    }
                    // Commit runs only after every line. An exception in any line leaves nothing
                    // committed, and the empty catch lets the method return normally either way.
                    objDBTransaction.Commit();
                }
                catch (Exception ex)
                {
                }
            }
        }
        #endregion

        #region GetIssuesManual
        /// <summary>
        /// Turns each body line of a transaction into an issue record. Order and process come from
        /// the header. Every line is expected to carry batch data.
        /// </summary>
        public SaveIssuesManual[] GetIssuesManual(Transaction trans)
        {
            List<SaveIssuesManual> lstIssues = new List<SaveIssuesManual>();
            // A null BodyData throws here before any line is read.
            for (int i = 0; i < trans.BodyData.Length; i++)
            {
                SaveIssuesManual objIssue = new SaveIssuesManual();
                // Order and process come from the header, so they are the same on every line.
                objIssue.iProductionOrderId = trans.Header.ProdOrderId;
                objIssue.iProcessId = trans.Header.ProcessId;
                objIssue.iProductId = trans.BodyData[i].Sales.Product;
                objIssue.dIssuingNow = trans.BodyData[i].Sales.Quantity;
                // The rate is read from Sales.Rate, while the posting methods above fill
                // Sales.OrigRate.
                objIssue.dRate = trans.BodyData[i].Sales.Rate;
                objIssue.sBatch = trans.BodyData[i].Sales.BatchNo.BatchNo;
                lstIssues.Add(objIssue);
            }
            return lstIssues.ToArray();
        }
        #endregion

        #region GetJobrateExternal
        /// <summary>
        /// Reads the job rate of the order's process from mExt_ProductionProcessOutSource. Missing
        /// data or an error gives 0. A timeout of 0 lets the query run without a limit.
        /// </summary>
        public decimal GetJobrateExternal(Transaction trans)
        {
            try
            {
                long iProductionOrderId = trans.Header.ProdOrderId;
                int iProcessId = trans.Header.ProcessId;
                // The company id is fixed at 0, so the rate is always read from the database that
                // GetDatabase returns for 0.
                int iCompanyId = 0;
                Database objDB;
                DbCommand objDBCommand = null;
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                // The table name has no {0} placeholder, so mExt_ProductionProcessOutSource is
                // read without a company suffix even though one is passed.
                string strSqlText = string.Format("select djobrate from mExt_ProductionProcessOutSource where iProductionOrderId={1}and iProcessId={2}", FConvert.GetSuffix(iCompanyId), iProductionOrderId, iProcessId);
                objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                objDBCommand.CommandTimeout = 0;
                // No matching row gives a null scalar, which Convert.ToDecimal turns into 0. With
                // several rows, the first one returned supplies the rate.
                decimal dJobRate = Convert.ToDecimal(objDB.ExecuteScalar(objDBCommand));
                return dJobRate;
            }
            catch (Exception ex)
            {
                return decimal.Zero;
            }
        }
        #endregion

        #region UpdateAfterReceiveToMRP2Order
        public void UpdateAfterReceiveToMRP2Order(Transaction trans)
        {
            long iTransProdOrderId = trans.Header.ProdOrderId;
            int iProcessId = trans.Header.ProcessId;
            decimal dProductionSize = trans.Header.ProductionSize;
            int iCompanyId = 0;
            long iProdOrderId = 0;
            DbCommand objDBCommand = null;
            Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            string strSqlText = string.Format(@"
                    declare  @iVal int=0

                    select @iVal=case when  iOrderStatus>=4 then 1 else 0 end from tMrp_ProdOrder{0}  where isnull(iScheduleId,0)
                    if @iVal=1 
                    begin
                    UPDATE tMrp_ProdOrder{0} SET iOrderStatus = 3,iMPRProdOrderNo={1} Where iProdOrderId = {1}
                    update tMrp_ProdOrder{0} set iMRPType = 2, bMRPOrder = 1 where iProdOrderId ={1}
                    end
                ", FConvert.GetSuffix(iCompanyId), iProdOrderId);
            objDBCommand = objDB.GetSqlStringCommand(strSqlText);
            // There is no try block here, so any database error reaches the caller.
            objDB.ExecuteNonQuery(objDBCommand);
        }
        #endregion

        #region SaveIssuesManual
        /// <summary>
        /// Records manual issues for the given lines. The first line supplies the order and
        /// process. An empty array throws before the log entry is followed by any database work,
        /// and that exception is not caught.
        /// </summary>
        public void SaveIssuesManual(SaveIssuesManual[] objSaveIssuesManual, int iCompanyId)
        {
            // As in SaveIssuesManual1, the log name is built on each call with the EXT prefix.
            string strExtLogFile = string.Format("EXT{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
            FConvert.LogFile(strExtLogFile, "Called Extrernal method SaveIssuesManual");
            long iProductionOrderId = objSaveIssuesManual[0].iProductionOrderId;
            int iProcessId = objSaveIssuesManual[0].iProcessId;
            Database objDB = null;
            DbCommand objDBCommand = null;
            // Here the company id is a parameter, unlike SaveIssuesManual1, where it arrives in
            // iFieldId.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbTransaction objDBTransaction = null;
            DbConnection objDbConnection = null;
            string strSqlText = string.Empty;
            using (objDbConnection = objDB.CreateConnection())
            {
                try
                {
                    objDbConnection.Open();
                    objDBTransaction = objDbConnection.BeginTransaction();
                    for (int iCtr = 0; iCtr < objSaveIssuesManual.Length; iCtr++)
                    {
                        strSqlText = string.Format("select iIssToProdId from tMRP_IssueToProduction{0} where iProdOrderId={1} and iProductId= {2}", FConvert.GetSuffix(iCompanyId), objSaveIssuesManual[iCtr].iProductionOrderId, objSaveIssuesManual[iCtr].iProductId);
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        // No matching tMRP_IssueToProduction row makes ExecuteScalar return null,
                        // which becomes 0.
                        int iIssToProdId = Convert.ToInt32(objDB.ExecuteScalar(objDBCommand, objDBTransaction));

                        // The JV voucher number is an empty string and the JV voucher type a
                        // literal 0. iDate comes from the GetDateCal expression, and the quantity
                        // keeps the sign it was given.
                        strSqlText = string.Format(@"INSERT INTO tMRP_Issues{12} (iProductionOrderid,iProductId,fQuantity,fRate,iDate,sNarration,
                            bType,bJobWorker,iSubProcess,iIssToProdId,sJVVoucherNo,iJVVoucherType)               
                                                        VALUES ( {0},{1},{2},{3},{13},@sNarration,{6},{7},{8},{9},'{10}',0);SELECT @@IDENTITY",
                            objSaveIssuesManual[iCtr].iProductionOrderId, objSaveIssuesManual[iCtr].iProductId, objSaveIssuesManual[iCtr].dIssuingNow, objSaveIssuesManual[iCtr].dRate, DateTime.Now.Date,
                            objSaveIssuesManual[iCtr].sNarration, 0, 0, objSaveIssuesManual[iCtr].iProcessId, iIssToProdId, "", "", FConvert.GetSuffix(iCompanyId), GetDateCal());
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        objDB.AddInParameter(objDBCommand, "@sNarration", DbType.String, objSaveIssuesManual[iCtr].sNarration ?? "");
                        int iIssueID = Convert.ToInt32(objDB.ExecuteScalar(objDBCommand, objDBTransaction));

                        // A batch row is written only when the line names a batch.
                        if (!string.IsNullOrEmpty(objSaveIssuesManual[iCtr].sBatch))
                        {
                            strSqlText = string.Format(@"insert into tMRP_IssueBatch{5} (iIssueId,sBatchno,fQty,fRate,iTransactionId) values 
                                    ( {0},@sBatch,{2},{3},{4});", iIssueID, objSaveIssuesManual[iCtr].sBatch, objSaveIssuesManual[iCtr].dIssuingNow, objSaveIssuesManual[iCtr].dRate, "", FConvert.GetSuffix(iCompanyId));
                            objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                            objDB.AddInParameter(objDBCommand, "@sBatch", DbType.String, objSaveIssuesManual[iCtr].sBatch);
                            objDB.ExecuteNonQuery(objDBCommand, objDBTransaction);
                        }

                        // As in SaveIssuesManual1, the line's product id goes into the iProcessId
                        // column of mExt_ProductionOrderSaving.
                        strSqlText = string.Format("insert into mExt_ProductionOrderSaving (iProductionOrderId,iProcessId,bFromIssues) values({0},{1},{2})", objSaveIssuesManual[iCtr].iProductionOrderId, objSaveIssuesManual[iCtr].iProductId, 1);
                        objDBCommand = objDB.GetSqlStringCommand(strSqlText);
                        objDB.ExecuteNonQuery(objDBCommand, objDBTransaction);
                    }
                    // Nothing is committed until every line succeeds. An exception in any line
                    // discards all of them, and the empty catch lets the method return normally.
                    objDBTransaction.Commit();
                }
                catch (Exception ex)
                {
                }
            }
        }
        #endregion

        #region Checking External Job Order
        /// <summary>
        /// Returns true only when the outsource table exists and holds a row for this order and
        /// process. The existence test keeps the query from failing on databases without that
        /// table.
        /// </summary>
        public bool CheckExternalJobOrder(long iProductionOrderId, int iProcessId, int iCompanyId)
        {
            Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objDBCommand = null;
            // The existence test reads sys.tables by name only, so a table of that name in any
            // schema counts. For example, order 15 and process 3 with a matching row give 1, which
            // Convert.ToBoolean turns into true. No table or no row leaves 0, which gives false.
            string strSqlText = string.Format(@"  declare @iretValue int=0
                                            if Exists(select * from sys.tables where name='mExt_ProductionProcessOutSource')
                                            begin
                                            if exists(select * from mExt_ProductionProcessOutSource where iProductionOrderId={0} and iProcessId={1})
                                            begin
                                            set @iretValue=1
                                            End
                                            end
                                            select @iretValue  ", iProductionOrderId, iProcessId);
            objDBCommand = objDB.GetSqlStringCommand(strSqlText);
            // There is no try block, so a connection or query error reaches the caller.
            return Convert.ToBoolean(objDB.ExecuteScalar(objDBCommand));
        }
        #endregion
    }
}
