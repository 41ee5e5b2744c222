/*
 * Reads and writes MRP data for one company: scheduled production orders, product planning
 * parameters, warehouse lists, pending order quantities, current stock and stock reservations.
 * Every method gets its Database from DatabaseWrapper.GetDatabase by company ID, and most build
 * SQL text whose table names carry the suffix from FConvert.GetSuffix. Read methods copy reader
 * rows into data structs and return them. The two methods that write reservations open one
 * connection and one transaction, then pass db and tran by ref into SavePDRStockReservationLink
 * and Transactions.SaveStockReservation, so their SQL statements and those calls commit or roll
 * back together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using DravaTra.DataStructs;
using DravaTra.BL;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Linq;
using System.Xml.Serialization;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;

namespace DravaTra.BL
{
    public partial class MRPProcess
    {

        /// <summary>
        /// Returns the main-product line of each scheduled production order whose earliest
        /// allocation start date is on or after iProductionOrderDate. The start and end dates are
        /// the minimum iStartDate and maximum iEndDate over all allocation detail rows of the
        /// order's schedule. Any exception is logged and the rows collected so far are still
        /// returned.
        /// </summary>
        public List<MRPProductionOrderDetailsForSchedule> MRPGetPODetailsforScheduling(long iProductionOrderDate, int iCompanyId)
        {
            // The database is opened outside the try block, so a failure here reaches the caller
            // instead of being logged.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand cmd = null;
            List<MRPProductionOrderDetailsForSchedule> lstProdOrderForScheduling = new List<MRPProductionOrderDetailsForSchedule>();

            try
            {
                // The query keeps orders with iMainProdId 0, iScheduleID above 0 and iOrderStatus
                // below 4. Cancelled, rolled-back and suspended flags count as false when NULL.
                // The inner join to the grouped schedule subquery drops any order whose schedule
                // has no allocation details.
                String strQ = string.Format(@"select ProdOrder.iProdOrderId,ProdOrder.iScheduleID,sProdOrderNo, vmCore_Product.sName as ProductName,vmCore_Product.sCode  as ProductCode,StartDate iStartDate,EndDate iEndDate,iDueDate
                                                from tMrp_ProdOrder{0} ProdOrder
                                                INNER JOIN tMrp_ProdOrderBody{0} Body on Body.iProdOrderId = ProdOrder.iProdOrderId and Body.bMainProduct = 1 And ProdOrder.iMainProdId = 0
                                                inner join ( select min(iStartDate) StartDate,max(iEndDate) EndDate,Header.iScheduleId from tMrp_AllocHeader{0} Header
                                                             inner join tMrp_AllocDetails{0}  Details on Header.iScheduleId=Details.iScheduleId
                                                            group by Header.iScheduleId)  Shedules
                                                on Shedules.iScheduleId=ProdOrder.iScheduleId
                                                Inner Join vmCore_Product on vmCore_Product.iMasterId = Body.iItem And vmCore_Product.iTreeId = 0
                                                where  Shedules.StartDate >= {1} and  ProdOrder.iScheduleID > 0 And  ProdOrder.iOrderStatus < 4 
                                                And isnull(ProdOrder.bCancelled,0) = 0
                                                And isnull(ProdOrder.bRollBack,0) = 0
                                                And isnull(ProdOrder.bSuspended,0) = 0
                                                ", FConvert.GetSuffix(iCompanyId), iProductionOrderDate);

                cmd = db.GetSqlStringCommand(strQ);

                // Convert.ToInt32 and Convert.ToInt64 throw on DBNull, so a NULL in a numeric
                // column such as iDueDate ends the loop at that row.
                IDataReader drReader = db.ExecuteReader(cmd);
                while (drReader.Read())
                {
                    MRPProductionOrderDetailsForSchedule objMRPProdOrd = new MRPProductionOrderDetailsForSchedule();
                    objMRPProdOrd.iProdOrderId = Convert.ToInt32(drReader["iProdOrderId"]);
                    objMRPProdOrd.ScheduleID = Convert.ToInt64(drReader["iScheduleID"]);
                    objMRPProdOrd.sProductionOrderNo = Convert.ToString(drReader["sProdOrderNo"]);
                    objMRPProdOrd.sProductName = Convert.ToString(drReader["ProductName"]);
                    objMRPProdOrd.sProductCode = Convert.ToString(drReader["ProductCode"]);
                    objMRPProdOrd.iOrderStartDate = Convert.ToInt64(drReader["iStartDate"]);
                    objMRPProdOrd.iOrderEndDate = Convert.ToInt64(drReader["iEndDate"]);
                    objMRPProdOrd.iDueDate = Convert.ToInt32(drReader["iDueDate"]);
                    lstProdOrderForScheduling.Add(objMRPProdOrd);
                }
                drReader.Close();
            }
            catch (Exception e)
            {
                // After logging, control falls through to the return, so the caller cannot tell an
                // error from a shorter list.
                FConvert.LogFile(strLogFile, e.Message);
            }
            return lstProdOrderForScheduling;
        }
        
        /// <summary>
        /// Passes every argument unchanged to PurchasePlanning. Because strErrorMessage is passed
        /// by ref, any message set by the callee reaches this method's caller.
        /// </summary>
        public bool SaveMRPPurchasePlan(List<MRPOrdersToRaise> lstOrders,
                                List<MRPPurchaseOrder> lstPurchaseOrder,
                                Int32 iLoginId,
                                Int32 iLogId,
                                ref string strErrorMessage,
                                Int32 iFaTag,
                                Int32 iInvTag ,int iCompanyId,
                                List<MRPOrdersToRaise> lstAdjustOrders,
        List<FocusTags>[] arrTags,
        DocFields[] arrDocFields = null)
        {
            return PurchasePlanning(lstOrders, lstPurchaseOrder, iLoginId,
            iLogId, ref strErrorMessage, iFaTag, iInvTag, iCompanyId ,lstAdjustOrders, arrTags, arrDocFields);

        }

        /// <summary>
        /// Loads planning parameters from fMRP_Product for the given warehouse, restricted to the
        /// comma-separated product IDs and sorted by name. Returns null instead of a list when any
        /// exception occurs, so callers must check for null as well as for an empty list.
        /// </summary>
        public List<ProductPlanData> GetProductsforMRPPurchase(string strProductIDs, int iWarehouseID, int iCompanyId)
        {
            List<ProductPlanData> lstPlan = new List<ProductPlanData>();
            string strErrorMessage = string.Empty;
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                DbCommand cmd = null;
                // A ReplenishmentType of 0 or NULL reads as 'Purchase' and any other value reads
                // as 'Production'. A warehouse-specific reorder quantity, when one exists,
                // replaces the product-level ReorderQty through isnull.
                String sQry = @"Select iMasterId ID ,szName Name,szCode Code,case isnull(f_Product.ReplenishmentType, 0) WHEN 0 THEN 'Purchase' ELSE 'Production' END AS ReplenishmentType,   
                ReorderPolicyName ,ReorderPolicy,ReorderCycle, SafetyStock,MaxOrderQty ,MinOrderQty,ReordePoint,MaxInventory,  
                isnull(WarehouseWiseReorder.ReorderQty, f_Product.ReorderQty) ReorderQty,VariantID,LeadTime
                    from dbo.fMRP_Product(";
                // The same warehouse ID is used twice: as the argument to fMRP_Product and as the
                // iInvTag filter on the reorder details.
                sQry += Convert.ToString(iWarehouseID);
                sQry += ") f_Product left outer join (Select iMasterId iProductID      , fReorderQuantity1  as ReorderQty  from muCore_Product_Reorder_Details  where iInvTag=";
                sQry += Convert.ToString(iWarehouseID);
                sQry += " ) as WarehouseWiseReorder on f_Product.iMasterId=WarehouseWiseReorder.iProductID  where iMasterId  in (";
                // Only numeric tokens reach the IN list. If strProductIDs is empty or has no
                // numeric token, the list is empty, SQL Server rejects "in ()", and the method
                // returns null.
                sQry += ToNumericIdList(strProductIDs);
                sQry += ") order by szName";
                cmd = db.GetSqlStringCommand(sQry);
                using (IDataReader drReader = db.ExecuteReader(cmd))
                {
                while (drReader.Read())
                {
                    ProductPlanData Data = new ProductPlanData();
                    Data.ID = Convert.ToInt32(drReader["ID"]);
                    Data.Name        = Convert.ToString(drReader["Name"]);
                    Data.Code = Convert.ToString(drReader["Code"]);
                    Data.ReplenishmentType = Convert.ToString(drReader["ReplenishmentType"]);
                    Data.ReorderPolicyName = Convert.ToString(drReader["ReorderPolicyName"]);
                    Data.ReorderPolicy = Convert.ToInt32(drReader["ReorderPolicy"]);
                    Data.ReorderCycle = Convert.ToInt32(drReader["ReorderCycle"]);
                    Data.SafetyStock = Convert.ToDouble(drReader["SafetyStock"]);
                    Data.MaxOrderQty = Convert.ToDecimal(drReader["MaxOrderQty"]);
                    Data.MinOrderQty = Convert.ToDecimal(drReader["MinOrderQty"]);
                    Data.ReordePoint = Convert.ToDecimal(drReader["ReordePoint"]);
                    Data.MaxInventory = Convert.ToDecimal(drReader["MaxInventory"]);
                    Data.ReorderQty = Convert.ToDecimal(drReader["ReorderQty"]);
                    Data.VariantID = Convert.ToInt32(drReader["VariantID"]);
                    Data.LeadTime = Convert.ToInt32(drReader["LeadTime"]);
                    lstPlan.Add(Data);
                }
                }
                return lstPlan ;
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                return null ;
            }
        }

        /// <summary>
        /// Rebuilds a comma-separated ID string from only those tokens that parse as long after
        /// trimming, written back in invariant form. For example " 007,+5,x" becomes "7,5".
        /// Duplicates are kept, and a null or empty input is returned unchanged.
        /// </summary>
        private static string ToNumericIdList(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
                return strIds;

            List<string> lstIds = new List<string>();
            foreach (string strId in strIds.Split(','))
            {
                long lId;
                if (long.TryParse(strId.Trim(), out lId))
                    lstIds.Add(lId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return string.Join(",", lstIds);
        }

        /// <summary>
        /// Lists inventory tags from vmCore_InvTag as IdNamePair, with the code in ExtraInfo.
        /// bHideGroup drops rows where bGroup is set. For a user ID above 1, the list is also
        /// limited to the tag IDs allowed by that user's role rights. For example, bHideGroup true
        /// with allowed tags "3,9" gives " Where bGroup = 0 And  iMasterId in (3,9)".
        /// </summary>
        public List<IdNamePair> GetWarehouseData(bool bHideGroup, int iUserId, int iInvTag, int iCompanyId)
        {
            Database db1 = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            string strTags = string.Empty;
            // User IDs of 1 or less skip the rights lookup, so they get every tag that passes the
            // group filter.
            if (iUserId > 1)
            {
                strTags = GetUserRistrictionOnTags(iUserId, iInvTag, db1, iCompanyId);
            }

            List<IdNamePair> lstLoginData = new List<IdNamePair>();
            string strWhere = bHideGroup ? " Where bGroup = 0" : "";
            // The clause is joined with " Where " when the group filter is absent and with " And "
            // when it is present, so exactly one WHERE keyword is produced.
            if (strTags != string.Empty) strWhere += ((strWhere == "") ? " Where " : " And ") + string.Format(" iMasterId in ({0})", ToNumericIdList(strTags));
            String dbSel = string.Format(@"Select iMasterId,sName,sCode From vmCore_InvTag {0}", strWhere);
            IDataReader idrLoginDetailReader = db1.ExecuteReader(CommandType.Text, dbSel);
            while (idrLoginDetailReader.Read())
            {
                IdNamePair objLoginData = new IdNamePair();
                objLoginData.ID = Convert.ToInt32(idrLoginDetailReader["iMasterId"]);
                objLoginData.Name = Convert.ToString(idrLoginDetailReader["sName"]);
                objLoginData.ExtraInfo = Convert.ToString(idrLoginDetailReader["sCode"]);
                lstLoginData.Add(objLoginData);
            }
            idrLoginDetailReader.Close();
            return lstLoginData;
        }

        /// <summary>
        /// Asks COptionbase.CheckRoleMasters for the user's master rights over the rights list
        /// "1,3,5,7". Returns the Tag of the first entry whose ID equals iMasterTypeId, or an empty
        /// string when no entry matches. The database is created here only when the caller passes
        /// null.
        /// </summary>
        private string GetUserRistrictionOnTags(int iUserId, int iMasterTypeId, Database db, int iCompanyId)
        {
            if (db == null)
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            List<Focus.Common.DataStructs.FieldData> lstRecords = new List<Focus.Common.DataStructs.FieldData>();
            Focus.Common.BL.COptionbase objCOptionbase = new Focus.Common.BL.COptionbase();

            string strUserRights = "1" + ",3" + ",5" + ",7";
            List<MasterRights> lstDefaultTypeRights = objCOptionbase.CheckRoleMasters(iUserId, strUserRights, ref lstRecords, db, iCompanyId);

            if (lstDefaultTypeRights.Count > 0)
            {
                for (int i = 0; i < lstDefaultTypeRights.Count; i++)
                {
                    if (lstDefaultTypeRights[i].ID == iMasterTypeId)
                    {
                        return Convert.ToString(lstDefaultTypeRights[i].Tag);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns iInvTagValue from the BOM input line for the product in the production order's
        /// variant. ExecuteScalar yields null when no row matches, and Convert.ToInt32(null) gives
        /// 0. If several lines match, the first row's value is used. Any exception also returns 0.
        /// </summary>
        public int GetInvTagValueBasedOnProductAndProdOrder(Int32 iProductId, Int64 iProdOrderId, int iCompanyId)
        {
            int iRetTag = 0;
            Database db = null;
            DbCommand cmd = null;
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            try
            {
                String strSql = string.Format(string.Format(@" select isnull(BB.iInvTagValue,0) iInvTagValue  from tMrp_ProdOrder{0} Prod
                                                 --inner join mMRP_BomVariantHeader BOH on BOH.iVariantId = Prod.iVaraintId
                                                inner join mMRP_BOMBody BB on BB.iVariantId = Prod.iVariantId
                                                where BB.bInput = 1 and BB.iProductId = {1} and Prod.iProdOrderId = {2}", FConvert.GetSuffix(iCompanyId), iProductId, iProdOrderId));
                cmd = db.GetSqlStringCommand(strSql);
                iRetTag = System.Convert.ToInt32(db.ExecuteScalar(cmd));
                return iRetTag;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Within one transaction, sets the production order body quantity to penQuantity and
        /// deletes the reservation rows linked to that body along with their PDR link rows. It then
        /// creates a new reservation of penQuantity through SavePDRStockReservationLink and
        /// SaveStockReservation. Returns true only after a commit.
        /// </summary>
        public bool SplitIntermediateReservation(Int64 iProdOrderId, Int32 iProductId, decimal penQuantity, long iReserveBy , int iCompanyId)
        {
            DbTransaction tran = null;
            DbConnection con = null;

            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            DbCommand cmd = null;
            IDataReader drReader;
            Int64 iProdOrderBodyId = 0;
            String strSql = string.Empty;

            using (con = db.CreateConnection())
            {
                try
                {
                    con.Open();
                    // Every statement below and both reservation saves run on this transaction, so
                    // a failed step undoes the quantity update and the deletes.
                    tran = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                    // Each of the format slots {3} through {12} receives the same company suffix.
                    // The batch finds the main order, the body row, the main order's PDR for the
                    // product and the requirement transaction of the existing reservation. After
                    // the update and deletes, it returns the body ID, which stays 0 when the order
                    // has no body row.
                    strSql = string.Format(string.Format(@" declare @iProdOrderId bigint = {0}, @iProductId int = {1}, @fQuantity decimal(18,9) = {2},
                                            @iPDRId int = 0, @iMainProdOrderId bigint =0,@iProdBodyId int = 0,@iPDRSRTId int = 0

                                            select @iMainProdOrderId = iMainProdId from tMrp_ProdOrder{3} where iProdOrderId = @iProdOrderId
                                            select @iProdBodyId = iMasterID from tMrp_ProdOrderBody{4} where iProdOrderId = @iProdOrderId
                                            select @iPDRId = iPDRId from tMRP_PlannedDependentRequirement{5} where iProdOrderId = @iMainProdOrderId 
                                            and iProductId = @iProductId
                                            select @iPDRSRTId = iReqTransactionId from tCore_ReservedStock{6} where iFullfillTransId = @iProdBodyId 
                                            and iResDocType = 3 and iType = 11

                                            update tMrp_ProdOrderBody{7} set fQuantity = @fQuantity where iProdOrderId = @iProdOrderId
                                            --update tMRP_PlannedDependentRequirement{8} set fQuantity = @fQuantity where iProdOrderId = @iMainProdOrderId and iProductId = @iProductId
                                            --update tCore_ReservedStock{9} set fQuantity = @fQuantity, fOriginalQty = @fQuantity where iFullfillTransId = @iProdBodyId and iResDocType = 3 and iType = 11
                                            --update tMRP_PDRStockReservationLink{10} set fQuantity = @fQuantity where iPDRId = @iPDRId
                                            delete from tCore_ReservedStock{11} where iFullfillTransId = @iProdBodyId and iResDocType = 3 and iType = 11
                                            delete from tMRP_PDRStockReservationLink{12} where iPDRSTRId = @iPDRSRTId

                                                select @iProdBodyId iProdOrderBodyId",
                                iProdOrderId, iProductId, penQuantity, FConvert.GetSuffix(iCompanyId)
                                , FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId)
                                , FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId)
                                , FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId)));
                    cmd = db.GetSqlStringCommand(strSql);
                    // A CommandTimeout of 0 lets the batch run without an ADO.NET time limit.
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = CommandType.Text;
                    drReader = db.ExecuteReader(cmd, tran);
                    if (drReader.Read())
                    {
                        iProdOrderBodyId = Convert.ToInt64(drReader["iProdOrderBodyId"]);
                    }
                    // The reader is closed before the reservation saves reuse the same connection
                    // and transaction.
                    drReader.Close();

                    #region Reservation

                    // The new reservation uses the same iType 11 and ResDocType 3 that the SQL
                    // deleted, and its FullFillTransId is the same body ID. The replacement
                    // therefore points at the body the removed rows pointed at.
                    Focus.Transactions.BL.Transactions tb = new Focus.Transactions.BL.Transactions();
                    Int32 Retval = 0; string ErrorMSG = string.Empty;
                    Reservations r = new Reservations();
                    r = new StockReservationList();
                    r.ProductId = iProductId;
                    r.Quantity = penQuantity;
                    r.ReserveType = (int)2;
                    r.InvTagId = 0;
                    ((StockReservationList)r).StockList = new List<StockReservationDetails>();
                    StockReservationDetails stkItem = new StockReservationDetails();
                    stkItem.DocumentId = iReserveBy;
                    stkItem.IsReserveOrRelease = false;
                    stkItem.ReserveQty = penQuantity;
                    stkItem.InvTagId = 0;
                    stkItem.FullFillTransId = iProdOrderBodyId;
                    r.iType = 11;
                    ((StockReservationList)r).StockList.Add(stkItem);
                    r.ReqTransactionId = iReserveBy;
                    r.ResDocType = (ResDocType)3;

                    bool bRetValPDR = false;
                    List<IdNamepair> lstPDRIDs = new List<IdNamepair>();
                    // lstPDRIDs is filled by SavePDRStockReservationLink. Its entries are matched
                    // by index to the StockList lines below.
                    if (r.ResDocType == ResDocType.PDR)
                    {
                        bRetValPDR = SavePDRStockReservationLink(r, iCompanyId, ref db, ref tran, ref Retval, ref ErrorMSG, ref lstPDRIDs);
                    }
                    bool bRetVal = false;
                    if (bRetValPDR)
                    {
                        // Each stock line's DocumentId becomes the LID at the same index, and
                        // ReqTransactionId ends as the last line's LID. If lstPDRIDs is shorter
                        // than StockList, indexing throws and the method returns false.
                        for (int x = 0; x < ((StockReservationList)r).StockList.Count; x++)
                        {
                            ((StockReservationList)r).StockList[x].DocumentId = lstPDRIDs[x].LID;
                            r.ReqTransactionId = lstPDRIDs[x].LID;
                        }
                        bRetVal = tb.SaveStockReservation(new Reservations[] { r }, iCompanyId, ref db, ref tran, ref Retval, ref ErrorMSG);
                    }
                    #endregion
                    // Commits only when a body row was found and the reservation save succeeded.
                    // Otherwise the transaction is rolled back.
                    if (iProdOrderBodyId > 0 & bRetVal)
                    {
                        tran.Commit();
                    }
                    else
                    {
                        tran.Rollback();
                        return false;
                    }
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For each entry, calls Transactions.GetStock with today's date as an integer, the
        /// product, warehouse, dep, batch and iUseId. dQuantity is overwritten with the dAllocStock
        /// output, and the other outputs are discarded. The input list is changed in place and the
        /// same list is returned.
        /// </summary>
        public List<StockStruct> GetStocksForBackFlushMRP1(List<StockStruct> lstStockStruct, int iCompanyId)
        {
            Focus.Transactions.BL.Transactions tbTransactions = new Focus.Transactions.BL.Transactions();
            for (int i = 0; i < lstStockStruct.Count; i++)
            {
                int iAvailabliltyDate = Focus.Common.DataStructs.Date.DateToInt(System.DateTime.Now);
                decimal dAllocStock, dBalanceQty, qtypends;
                dAllocStock = dBalanceQty = qtypends = 0;
                tbTransactions.GetStock(lstStockStruct[i].iProductId, iAvailabliltyDate, ref dAllocStock, ref dBalanceQty, false
                          , lstStockStruct[i].iWareHouseId, lstStockStruct[i].iDepId, ref qtypends, 0, 0, lstStockStruct[i].iBatchId, iCompanyId, lstStockStruct[i].iUseId, null, true, false);
                lstStockStruct[i].dQuantity = dAllocStock;
            }
            return lstStockStruct;
        }

        /// <summary>
        /// Returns the quantity still pending for one transaction line, chosen by document type.
        /// Type 4 reads a planned dependent requirement, type 2 reads a PIO line, and type 0 reads
        /// a pending sales order line. Any other type matches no row, so ExecuteScalar returns null
        /// and the result is 0. Errors are logged and also give 0.
        /// </summary>
        public decimal ValidatePendingOrderQuantityWhileRaiseOrder(long iTransactionId, int iDocumentType, int iBaseQuantityUse, int iCompanyId)
        {
            decimal iPendingQty = 0;

            Database db = null;
            DbCommand cmd = null;
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                string strQry = string.Empty;
                if (!(iDocumentType == 4))
                {
                    // Both halves of the UNION ALL are gated by a constant test on @iDocumentType,
                    // so only one of them can produce a row. In the sales-order half,
                    // @iBaseQuantityUse 0 selects Quantity and any other value selects Qty2, and
                    // summed adjustments are added. For example, Quantity 50 with adjustments
                    // totalling -20 gives 30. Lines where Quantity plus adjustments is not above 0
                    // are excluded.
                    strQry = string.Format(@"declare @iDocumentType int = {1}
                                declare @iTransactionId bigint = {0}
                                declare @iBaseQuantityUse int= {3}
                                select PIO.PendingQuantity AS PendingQuantity from tMrp_PIO{2} AS A 
                                INNER JOIN tMrp_PIODetails{2} AS b ON A.iPIOId = b.iPIOId 
                                INNER JOIN fMRP_PIO{2}(0) AS PIO ON PIO.PIODetailsID = b.iId                  
                                INNER JOIN mCore_Product ON  mCore_Product.iMasterId = ProductID and mCore_Product.iProductType<>1
                                Inner join muCore_Product_Replenishment On muCore_Product_Replenishment.iMasterId = ProductID
                                INNER JOIN muCore_Product_Replenishment_Details ON muCore_Product_Replenishment_Details.iMasterId = ProductID And irWarehouse =0
                                Inner Join muCore_Product_Units on muCore_Product_Units.iMasterId = ProductID
                                and iDefaultReplenishment=1 -- sReplishmentFilter
                                where b.iId = @iTransactionId and 2 = @iDocumentType                                                
                                UNION ALL
                                select ISNULL((case when @iBaseQuantityUse = 0 then Quantity else A.Qty2 end + (isnull(DoneQty.adjQty,0))),0)  AS PendingQuantity
                                from v_PendingSO{2} AS A
                                inner join tCore_Data{2} on  a.BodyId=tCore_Data{2}.iBodyId
                                inner join tCore_Header{2} on tCore_Header{2}.iHeaderId=tCore_Data{2}.iHeaderId  and isnull( iAuth,0) = 1                
                                INNER JOIN mCore_Product ON mCore_Product.iMasterId = ProductID and mCore_Product.iProductType<>1
                                Inner join muCore_Product_Replenishment On muCore_Product_Replenishment.iMasterId = ProductID
                                INNER JOIN muCore_Product_Replenishment_Details ON muCore_Product_Replenishment_Details.iMasterId = ProductID And irWarehouse =0
                                Inner Join muCore_Product_Units on muCore_Product_Units.iMasterId = ProductID                
                                LEFT JOIN (select sum(adjQty) adjQty,iTransactionId from  vMRP_SOAdjust{2} group by iTransactionId) DoneQty on DoneQty.iTransactionId=A.BodyId
                                where ISNULL((Quantity+(isnull(DoneQty.adjQty,0))),0) > 0 
                                and iDefaultReplenishment=1  --sReplishmentFilter
                                and a.BodyId = @iTransactionId and 0 = @iDocumentType ", iTransactionId, iDocumentType, FConvert.GetSuffix(iCompanyId), iBaseQuantityUse);
                }
                else
                {
                    // Pending equals the PDR quantity minus the sum of its reservation link
                    // quantities. For example, 10 minus links of 3 and 4 gives 3, and a PDR with
                    // no links gives its full quantity. A missing PDR yields NULL, which
                    // Convert.ToDecimal rejects, so the catch returns 0.
                    strQry = string.Format(@"select ( max(a.fQuantity) -sum( isnull( b.fQuantity,0))) PendingQuantity from tMRP_PlannedDependentRequirement{1} A 
								left join tMRP_PDRStockReservationLink{1} B on A.iPDRId=b.iPDRId
								where A.iPDRId={0}", iTransactionId, FConvert.GetSuffix(iCompanyId));
                }
                cmd = db.GetSqlStringCommand(strQry);
                iPendingQty = System.Convert.ToDecimal(db.ExecuteScalar(cmd));

                return iPendingQty;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return 0;
            }

        }

        /// <summary>
        /// For each order with transaction lines, saves one stock reservation per line. After all
        /// of that order's lines are saved, it inserts one negated row per line into
        /// mMRP_StkReserve. Everything shares one transaction that is committed after the last
        /// order. A null list commits nothing and returns true.
        /// </summary>
        public bool SaveStockReservatonFgDirect(List<MRPOrdersToRaise> lstAdjustOrders, int iCompanyId)
        {
            Database db = null;
            DbCommand cmd = null;
            DbConnection con = null;
            DbTransaction tran = null;

                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strRetVal = string.Empty;
            using (con = db.CreateConnection())
            {
                con.Open();
                // The transaction begins before the try, so a failure in opening the connection or
                // starting the transaction reaches the caller.
                tran = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                try
                {
                    if (lstAdjustOrders!=null)
                    {
                        for (int i = 0; i < lstAdjustOrders.Count(); i++)
                        {
                            int iReservType = 0;
                            if (lstAdjustOrders[i].lstTransQty != null && lstAdjustOrders[i].lstTransQty.Count() > 0)
                            {
                                int iMasterId =0;
                                Focus.Transactions.BL.Transactions tbTransactions = new Focus.Transactions.BL.Transactions();
                                for (int j = 0; j < lstAdjustOrders[i].lstTransQty.Count; j++)
                                {
                                    #region save Reservations
                                    int Retval = 0; string ErrorMSG = string.Empty;
                                    Focus.Transactions.DataStructs.Reservations r = new Focus.Transactions.DataStructs.Reservations();
                                    r = new Focus.Transactions.DataStructs.StockReservationList();
                                    r.ProductId = lstAdjustOrders[i].iProductID;
                                    // Quantity on the header is the order's whole dQuantity, while
                                    // each detail's ReserveQty is only that line's iQty.
                                    r.Quantity = (decimal)lstAdjustOrders[i].dQuantity;
                                    r.ReserveType = (int)2;
                                    r.InvTagId = 0;
                                    ((Focus.Transactions.DataStructs.StockReservationList)r).StockList = new List<Focus.Transactions.DataStructs.StockReservationDetails>();
                                    Focus.Transactions.DataStructs.StockReservationDetails stkItem = new Focus.Transactions.DataStructs.StockReservationDetails();
                                    stkItem.DocumentId = lstAdjustOrders[i].lstTransQty[j].iTransactionID;
                                    stkItem.IsReserveOrRelease = false;
                                    stkItem.ReserveQty = Convert.ToDecimal(lstAdjustOrders[i].lstTransQty[j].iQty);
                                    stkItem.FullFillTransId = 0;
                                    stkItem.InvTagId = 0;
                                    ((Focus.Transactions.DataStructs.StockReservationList)r).StockList.Add(stkItem);
                                    r.ReqTransactionId = lstAdjustOrders[i].lstTransQty[j].iTransactionID;
                                    r.iTransactionId = lstAdjustOrders[i].lstTransQty[j].iTransactionID;
                                    r.iType = 0;
                                    // Lines of document type 4 go through
                                    // SavePDRStockReservationLink, and when it succeeds their IDs
                                    // are replaced with the returned LIDs. For other lines, a line
                                    // type of 0 maps to ResDocType 0. Otherwise the order-level
                                    // iDocumentType decides: 1 maps to 2, and anything else maps
                                    // to 1.
                                    if (lstAdjustOrders[i].lstTransQty[j].iDocumentType == 4)
                                    {
                                        List<IdNamepair> lstPDRIDs= new List<IdNamepair>();
                                        r.ResDocType = (ResDocType)3;
                                        bool bRetValPDR = false;
                                        bRetValPDR = SavePDRStockReservationLink(r, iCompanyId, ref db, ref tran, ref Retval, ref ErrorMSG, ref lstPDRIDs);
                                        if(bRetValPDR)
                                        {
                                            for (int idx = 0; idx < ((Focus.Transactions.DataStructs.StockReservationList)r).StockList.Count; idx++)
                                            {
                                                ((Focus.Transactions.DataStructs.StockReservationList)r).StockList[idx].DocumentId = lstPDRIDs[idx].LID;
                                                r.ReqTransactionId = lstPDRIDs[idx].LID;
                                            }
                                        }
                                    }
                                    else
                                        r.ResDocType = lstAdjustOrders[i].lstTransQty[j].iDocumentType == 0 ?
                                            (ResDocType)0 : lstAdjustOrders[i].iDocumentType == 1 ? (ResDocType)2 : (ResDocType)1;
                                    bool bRetVal = false;
                                    // A failed save or an exception stops the batch and rolls it
                                    // back.
                                    bRetVal = tbTransactions.SaveStockReservation(new Focus.Transactions.DataStructs.Reservations[] { r }, iCompanyId, ref db, ref tran, ref Retval, ref ErrorMSG);
                                    if (!bRetVal) { tran.Rollback(); return false; }
                                    #endregion
                                }
                                // The insert values trace as follows: iReservType 1, the line's
                                // document type, the transaction ID as both iReserveBy and
                                // iReserveID, and the product. The quantity is negated, so an iQty
                                // of 5 is stored as -(5). The production start date goes in iDate,
                                // and the locals iReservType and iMasterId, both still 0, go in
                                // iReserveType and bReservationType. The warehouse is -1, the
                                // location is 0, and GetDateCal() supplies iReserveDate.
                                for (int j = 0; j < lstAdjustOrders[i].lstTransQty.Count; j++)
                                {
                                    strRetVal = string.Empty;
                                    strRetVal = string.Format(" INSERT INTO mMRP_StkReserve{10}(iReservType,iDocumentType,iReserveBy,iReserveID,iProductID,fQuantity,iDate,iReserveType,bReservationType,iWareHouseID,iLocation,iReserveDate)        " +
		                              @"VALUES (1,{0},{1},{2},{3},-({4}),{5},{6},{7},{8},{9},{11})", lstAdjustOrders[i].lstTransQty[j].iDocumentType, lstAdjustOrders[i].lstTransQty[j].iTransactionID, lstAdjustOrders[i].lstTransQty[j].iTransactionID, lstAdjustOrders[i].iProductID, lstAdjustOrders[i].lstTransQty[j].iQty, lstAdjustOrders[i].iProductionStartDate, iReservType, iMasterId, -1, 0, FConvert.GetSuffix(iCompanyId), GetDateCal());
                                    cmd = db.GetSqlStringCommand(strRetVal);
                                    cmd.CommandTimeout = 0;
                                    cmd.CommandType = CommandType.Text;
                                    int iRetVal = Convert.ToInt32(db.ExecuteNonQuery(cmd, tran));
                                }

                            }
                        }
                    }
                    // Reached only when every reservation save returned true and every insert ran
                    // without an exception.
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    // After a rollback the method returns false.
                    tran.Rollback();
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Reads one preference value from cCore_PreferenceVal_0 at category 20, field 33. The
        /// table name is fixed rather than built from the company suffix, although the database is
        /// still chosen by iCompanyId. A missing row gives 0, and exceptions are not caught here.
        /// </summary>
        public int GetDefaultSalOrdVtype(int iCompanyId)
        {
            Database db=DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            return System.Convert.ToInt32(db.ExecuteScalar(System.Data.CommandType.Text, "Select iValue From cCore_PreferenceVal_0 where iCategory = 20 And iFieldId = 33"));
        }
    }
}
