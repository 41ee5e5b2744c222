/*
 * Reads, creates, updates, deletes, closes and cancels MRP production orders. Each method builds
 * T-SQL text with string.Format against tables whose names end in the suffix FConvert.GetSuffix
 * returns for the company, and runs it through the Enterprise Library Database from
 * DatabaseWrapper.GetDatabase. Header rows (tMrp_ProdOrder) and body rows (tMrp_ProdOrderBody) are
 * joined on iProdOrderId. Hierarchy functions expand one order into its linked orders before
 * deleting, rescheduling, closing or cancelling. Only DeleteScheduleAndUpdatePODueDate and
 * CancelPO group several writes in one DbTransaction. Most methods catch every exception and
 * return null, false, zero, an empty string or an empty list, and some also write the message to
 * the log file named by strLogFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using DravaTra.DataStructs;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

namespace DravaTra.BL
{
    /// <summary>
    /// Holds no state between calls apart from the log file name, so an instance can be created per
    /// request; every method fetches its own Database object for the company id it is given.
    /// </summary>
    public class RaiseProductionOrder
    {
        /// <summary>
        /// The name is built once, when the instance is constructed, from the day, month and year,
        /// each padded to at least two digits. Day 5 and month 3 give "MRP0503" followed by the
        /// full year. An instance kept alive past midnight keeps writing to the earlier day's file.
        /// </summary>
        string strLogFile = string.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
        /// <summary>
        /// Method used to get the Max ProductionOrder Number
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <returns>Production order number</returns>
        public string GetMaxMRPProductionOrder(int iCompanyId)
        {
            // Starting from an empty string means the catch block returns "" when building or
            // running the query fails.
            string strMaxNumber = "";

            // This call sits outside the try block, so a failure to resolve the company's database
            // reaches the caller instead of turning into "".
            Database dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand dbCmd = null;
            try
            {
                strMaxNumber = "";
                string sQuery = "";
                // The seed number is passed as the SQL literal '' so that @OrderNo starts empty
                // and the script falls back to the most recent order number (highest
                // iProdOrderId). The two field names fill @MainTable(ID, OrderNo) in that order,
                // so the id column must come first.
                sQuery = GetNextOrderQuery("tMrp_ProdOrder" + FConvert.GetSuffix(iCompanyId), "''", "iProdOrderId,sProdOrderNo");
                dbCmd = dbConnection.GetSqlStringCommand(sQuery);
                // A CommandTimeout of 0 removes the ADO.NET time limit, so a slow scan of a large
                // order table waits rather than failing.
                dbCmd.CommandTimeout = 0;
                // The script can emit an earlier SELECT before its final one, and ExecuteScalar
                // keeps only the first value of the first result set. With an empty table the
                // script sets @OrderNo to '1' and selects it straight away, so the method returns
                // "1". A NULL or missing value becomes "" through Convert.ToString.
                strMaxNumber = Convert.ToString(dbConnection.ExecuteScalar(dbCmd));
                return strMaxNumber;
            }
            catch (Exception)
            {
                 return strMaxNumber;
            }
        }

        /// <summary>
        /// Method used to get the production order details
        /// </summary>
        /// <param name="iProductionOrderNo"></param>
        /// <param name="iCompnayId"></param>
        /// <returns>RaisePO object</returns>
        public RaisePO GetMRPProductionOrders(long ProductionOrderId, string ProductionOrderNo, int iCompnayId, bool bFromMRP2 = false)
        {
            // The object is created before the query runs. When no header row matches, the method
            // returns this default object, with VaraintId 0 and no lists, rather than null; null
            // comes back only from the catch blocks.
            RaisePO objRaisePO = new RaisePO();
            Database dbConnection;
            IDataReader dr = null;
            DbCommand dbCmd = null;

            try
            {
                dbConnection = DatabaseWrapper.GetDatabase(iCompnayId);
                string strQuery = string.Empty;
                // Both builders return the same three result sets with the same column names. The
                // MRP2 version takes iStartDate and iEndDate from the allocation schedule
                // (earliest start and latest end per iScheduleId), while the MRP1 version reads
                // them from the header columns.
                if (bFromMRP2)
                    strQuery = GetMRPProductionOrderQueryMRP2(ProductionOrderId, ProductionOrderNo, iCompnayId);
                else
                    strQuery = GetMRPProductionOrderQueryMRP1(ProductionOrderId, ProductionOrderNo, iCompnayId);
                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                dbCmd.CommandType = CommandType.Text;
                // Only the first two result sets (the header row and the partial releases) are
                // read here. The third, holding the roll-back, cancelled and suspended flags, is
                // left unread when the reader is closed.
                dr = dbConnection.ExecuteReader(dbCmd);
                if (dr.Read())
                {
                    // The query filters on bMainProduct, so at most one header-with-main-product
                    // row is expected; if several body rows qualified, only the first returned is
                    // mapped.
                    objRaisePO.ProductionOrderId = Convert.ToInt64(dr["iProdOrderId"]);
                    objRaisePO.ProductionOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                    objRaisePO.dDate = Convert.ToInt32(dr["iDate"]);
                    objRaisePO.DueDate = Convert.ToInt32(dr["iDueDate"]);
                    objRaisePO.OrderStartDt = Convert.ToInt64(dr["iStartDate"]);
                    objRaisePO.OrderEndDt = Convert.ToInt64(dr["iEndDate"]);
                    objRaisePO.ActualOrderStartDt = Convert.ToInt64(dr["iActualStartDate"]);
                    objRaisePO.ActualOrderEndDt = Convert.ToInt64(dr["iActualEndDate"]);
                    if (dr["sRefOrderNo"].ToString() != null)
                        objRaisePO.RefOrderNo = dr["sRefOrderNo"].ToString();
                    if(dr["OrderNo"]!=null)
                        objRaisePO.OrderNo = dr["OrderNo"].ToString();
                    objRaisePO.ScrapQuantity = Convert.ToDecimal(dr["fScrapQuantity"]);
                    objRaisePO.ProductionOrderType = Convert.ToInt32(dr["iType"]);
                    objRaisePO.SchedulingType = Convert.ToInt32(dr["iSchedulingType"]);
                    objRaisePO.Priority = Convert.ToInt32(dr["iPriority"]);
                    objRaisePO.MaterialID = Convert.ToInt32(dr["iItem"]);
                    objRaisePO.MRPController = Convert.ToInt32(dr["iMRPController"]);
                    if (dr["sBatchNo"].ToString() != null && dr["sBatchNo"].ToString() != string.Empty)
                        objRaisePO.BatchNo = dr["sBatchNo"].ToString();
                    // SQL bit values come back as bool, and Convert.ToInt32(true) is 1, so these
                    // comparisons turn the ISNULL'd bits into flags; a NULL bit is already 0 from
                    // the query.
                    objRaisePO.IsBackFlush = Convert.ToInt32(dr["bBackFlush"]) == 1 ? true : false;
                    objRaisePO.IsOutSource = Convert.ToInt32(dr["bOutSource"]) == 1 ? true : false;
                    objRaisePO.IsTrial = Convert.ToInt32(dr["bTrial"]) == 1 ? true : false;
                    objRaisePO.WIPAccount = Convert.ToInt32(dr["iWIPAccount"]);
                    objRaisePO.iProductionIncharge = Convert.ToInt32(dr["iProductionIncharge"]);
                    objRaisePO.iProcurementIncharge = Convert.ToInt32(dr["iprocurementIncharge"]);
                    objRaisePO.OrderStatus = Convert.ToInt32(dr["iOrderStatus"]);
                    objRaisePO.Quantity = Convert.ToDecimal(dr["fQuantity"]);
                    // fActualRaisedQty, fQCRejectedQty and ReleasedQty are wrapped in ISNULL by
                    // both queries, so these conversions do not meet DBNull; ReleasedQty is the
                    // sum of all partial releases for the order, or 0 when there are none.
                    objRaisePO.ActualRaisedQty = Convert.ToDecimal(dr["fActualRaisedQty"]);
                    // dQtyProduced is not the raw produced column. The query computes produced
                    // minus QC rejected minus QC consumed and floors it at zero, so 100, 5 and 10
                    // give 85, while 10, 5 and 10 give 0.
                    objRaisePO.ProducedQty = Convert.ToDecimal(dr["dQtyProduced"]);
                    objRaisePO.QCRejectedQty = Convert.ToDecimal(dr["fQCRejectedQty"]);
                    objRaisePO.ProductCode = dr["ProductCode"].ToString();
                    objRaisePO.ProductName = dr["ProductName"].ToString();
                    // bMPS and bIsRawMaterialsReserved come from the planned-dependent-requirement
                    // join; an order with no such rows gets 0 for both through ISNULL, so
                    // bRawMaterialsReserved is false.
                    objRaisePO.bMPS = Convert.ToBoolean(dr["bMPS"]);
                    objRaisePO.bMRPDone = Convert.ToBoolean(dr["bMRPDone"]);
                    objRaisePO.bRawMaterialsReserved = Convert.ToBoolean(dr["bIsRawMaterialsReserved"]);
                    objRaisePO.VaraintId = Convert.ToInt32(dr["iVariantID"]);
                    objRaisePO.ReleasedQty = Convert.ToDecimal(dr["ReleasedQty"]);
                    // Both queries already ISNULL iRoutingID and iScheduleId to 0, so these DBNull
                    // checks only matter if a query is changed to return the raw column.
                    objRaisePO.RoutingID = dr["iRoutingID"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iRoutingID"]);
                    objRaisePO.ScheduleID = dr["iScheduleId"] == DBNull.Value ? 0 : Convert.ToInt64(dr["iScheduleId"]);
                    objRaisePO.sRemarks = Convert.ToString(dr["sRemarks"]);
                    objRaisePO.sSpecialInstructions = Convert.ToString(dr["sSpecialInstruction"]);
                }
                // The second result set lists each partial release of the order. The list is
                // assigned even when it has no rows, but only when the reader reports a further
                // result set.
                if (dr.NextResult())
                {
                    List<ProductionPartialReleasedData> lstpr = new List<ProductionPartialReleasedData>();
                    while (dr.Read())
                    {
                        ProductionPartialReleasedData objpr = new ProductionPartialReleasedData();
                        // A NULL vendor or date in a partial-release row makes Convert.ToInt32
                        // throw, and the outer catch then returns null for the whole order.
                        objpr.VendorID = Convert.ToInt32(dr["VendorID"]);
                        objpr.iDate = Convert.ToInt32(dr["iDate"]);
                        objpr.Quantity = Convert.ToDecimal(dr["Quantity"]);
                        objpr.bOutSourced = Convert.ToBoolean(dr["bOutSourced"]);
                        objpr.sDescription = Convert.ToString(dr["sDescription"]);
                        lstpr.Add(objpr);
                    }
                    objRaisePO.lstProductionPartialReleasedData = lstpr;
                }
                // The reader must be closed before dbConnection runs the follow-up scalar and
                // reader commands, because it holds its own connection open until then.
                dr.Close();

                string strQry = string.Empty;
                // The BOM process lookup only runs for orders with a variant. mMRP_RoutingHeader
                // is queried without the company suffix, and the routing flagged with
                // bBOMProcess=1 for that BOM id is taken.
                if (objRaisePO.VaraintId > 0)
                {
                    try
                    {
                        strQry = string.Format("select iRoutingId from mMRP_RoutingHeader where iBomId={0} and bBOMProcess=1", objRaisePO.VaraintId);
                        dbCmd = dbConnection.GetSqlStringCommand(strQry);
                        dbCmd.CommandTimeout = 0;
                        dbCmd.CommandType = CommandType.Text;
                        object obj = dbConnection.ExecuteScalar(dbCmd);
                        // When no routing matches, iBomProcessId is set to 0 explicitly; when a
                        // row exists but its id is 0 or less, the field keeps its default.
                        if (obj != null)
                        {
                            int iBOMProcessId = Convert.ToInt32(obj);
                            if (iBOMProcessId > 0)
                                objRaisePO.iBomProcessId = iBOMProcessId;
                        }
                        else
                        { objRaisePO.iBomProcessId = 0; }
                    }
                    catch (Exception)
                    {
                        // A failure in this secondary lookup discards the header already loaded
                        // and makes the whole method return null.
                        return null;
                    }
                }
                
                // Co-products are only loaded for MRP2 orders that have a variant; MRP1 callers
                // get lstProductionBiProducts left at its default.
                if (bFromMRP2)
                {
                    strQuery = string.Empty;
                    if (objRaisePO.VaraintId > 0)
                    {
                        try
                        {
                            // Scales every other co-product of the variant to this order. @BOMQty
                            // starts at 1 and is replaced by the main product's ActualQty, and
                            // each co-product gets ActualQty * order quantity / @BOMQty. A main
                            // ActualQty of 2, a co-product ActualQty of 0.5 and an order quantity
                            // of 10 give 2.5. If the main product has no row, @BOMQty stays 1; if
                            // its ActualQty is 0, the division raises an SQL error and the catch
                            // returns null.
                            strQry = string.Format(@"declare @iProductID int={0}, @iVaraintId int={1}, @Quantity DECIMAL(20,9)={2}
                            Declare @BOMQty DECIMAL(20,9)
                            set @BOMQty=1
                            Select @BOMQty =ActualQty from vMRP_CoProducts where iVariantId=@iVaraintId and iProductId=@iProductID
                            Print @BOMQty
                            Select iProductId,Product as ProductName,ActualQty * @Quantity/@BOMQty as Quantity,@BOMQty as ActualQuantity,0 as dQtyProduced,0 as QCRejectedQty from vMRP_CoProducts 
                            where iVariantId=@iVaraintId and iProductId<>@iProductID", objRaisePO.MaterialID, objRaisePO.VaraintId, objRaisePO.Quantity);
                            dbCmd = dbConnection.GetSqlStringCommand(strQry);
                            dbCmd.CommandTimeout = 0;
                            dbCmd.CommandType = CommandType.Text;
                            dr = dbConnection.ExecuteReader(dbCmd);
                            // One ProductionBiProducts entry is made per co-product row, excluding
                            // the main product through iProductId<>@iProductID. The list is
                            // assigned even when it has no rows.
                            List<ProductionBiProducts> lstPB = new List<ProductionBiProducts>();
                            while (dr.Read())
                            {
                                ProductionBiProducts objPB = new ProductionBiProducts();
                                objPB.iProductId = Convert.ToInt32(dr["iProductId"]);
                                objPB.sProductName = Convert.ToString(dr["ProductName"]);
                                objPB.dQuantity = Convert.ToDecimal(dr["Quantity"]);
                                objPB.dActualQuantity = Convert.ToDecimal(dr["ActualQuantity"]);
                                // The query returns 0 for QCRejectedQty on every co-product, so
                                // dQCRejectedQty always starts at zero here.
                                objPB.dQCRejectedQty = Convert.ToDecimal(dr["QCRejectedQty"]);
                                lstPB.Add(objPB);
                            }
                            objRaisePO.lstProductionBiProducts = lstPB;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return objRaisePO;
        }

        /// <summary>
        /// Method used to get the ProductionOrderQuery
        /// </summary>
        /// <param name="ProductionOrderNo"></param>
        /// <param name="iCompnayId"></param>
        /// <returns></returns>
        string GetMRPProductionOrderQueryMRP2(long ProductionOrderId, string ProductionOrderNo,int iCompnayId)
        {
            // Returns one batch with three result sets for the MRP2 form. @ID keeps the passed id
            // when it is above 0; when it is 0, the SELECT assignment looks up the order whose
            // sProdOrderNo matches, and @ID stays 0 if none does. The order number is inserted as
            // a literal with each quote doubled, so a value such as O'1 stays inside the string.
            // Planned start and end come from the minimum start and maximum end in
            // tMrp_AllocDetails for the order's schedule. Cancelled orders and non-main body rows
            // are filtered out, and several columns are fixed at 0.
            string strRetYearSql = string.Format(@"  declare  @ID as int={0},   @ProductionOrderNo as varchar(50)='{1}'   
            Select @ID = iProdOrderId From tMrp_ProdOrder{2}  With (ReadUnCommitted)   
            Where iProdOrderId = case when @ID > 0 then @ID else iProdOrderId end     
            and sProdOrderNo = case when @ID = 0 then @ProductionOrderNo else sProdOrderNo end    
            Declare @ProductID int    
            Select @ProductID = iItem From tMrp_ProdOrderBody{2} With (ReadUnCommitted)  Where iProdOrderId = @ID and bMainProduct = 1 
   
            Select tMrp_ProdOrder{2}.iProdOrderId,sProdOrderNo ,isnull(sRefOrderNo,'') sRefOrderNo, iType,isnull(fScrapQuantity,0) fScrapQuantity,iDate,isnull(sch.iStartDate,0) iStartDate,isnull(sch.iEndDate,0) iEndDate,iDueDate,
            isnull(iSchedulingType,0) iSchedulingType,isnull(iPriority,0) iPriority,isnull(iMRPController,0) iMRPController,isnull(iStockType,0) iStockType,isnull(bCapacityRequirmentCheck,0) bCapacityRequirmentCheck,
            isnull(bConsiderBreak,0) bConsiderBreak , isnull(bAutoSchedule,0) bAutoSchedule,tMrp_ProdOrder{2}.sRemarks,iOrderStatus,iMainProdId,isnull(tMrp_ProdOrder{2}.iScheduleId,0) iScheduleId,isnull(iRoutingID,0) iRoutingID ,isnull(bPosted,0) bPosted ,isnull(bCancelled,0) bCancelled ,iVaraintId as iVariantID,isnull(bBackFlush,0) bBackFlush ,
            isnull(bMRPDone,0) bMRPDone ,isnull(iPDRID,0) iPDRID ,isnull(bTrial,0) bTrial,isnull(bSuspended,0) bSuspended,isnull(bOutSource,0) bOutSource,isnull(iVendorID,0) iVendorID,iItem,fQuantity,ISNULL(PartialReleasedPO.Qty,0) as ReleasedQty,  
            case When (fQtyProduced - fQCRejectedQty - fQCConsumeQty) > 0 Then (fQtyProduced - fQCRejectedQty - fQCConsumeQty) else 0.0000 end as dQtyProduced,isnull(fActualRaisedQty,0) fActualRaisedQty,isnull(fScrapQuantity,0) fScrapQuantity,
            isnull(fQCRejectedQty,0) fQCRejectedQty,isnull( fQCConsumeQty,0) fQCConsumeQty, isnull(fSafetyStockQty,0) fSafetyStockQty,isnull(vmCore_Account.iMasterId,0) iVendor,ISNULL(PDR.bMPS,0) bMPS, ISNULL(bIsRawMaterialsReserved,0) bIsRawMaterialsReserved,
            0 QtyPerLot,ISNULL(bRollBack,0) as bRollBack ,isnull(fTolerancePerc,0) fTolerancePerc , ISNULL(iWareHouseID, 0) WarehouseID ,
            vmCore_Warehouse.sName Warehouse,isnull( iActualStartDate,0) iActualStartDate,isnull( iActualEndDate,0)iActualEndDate,0 dActualRaisedQty, ISNULL(dbo.tMrp_ProdOrder{2}.sBatchNo,'') sBatchNo, 
            isnull(sRefOrderNo,'') OrderNo, vmCore_Product.sCode ProductCode ,vmCore_Product.sName ProductName,0 iWIPAccount,0 iProductionIncharge,
            0 iProcurementIncharge,isnull(sSpecialInstruction,'') sSpecialInstruction
            From tMrp_ProdOrder{2}  With (ReadUnCommitted)  
           
            inner join tMrp_ProdOrderBody{2} With (ReadUnCommitted)  on tMrp_ProdOrder{2}.iProdOrderId=tMrp_ProdOrderBody{2}.iProdOrderId    
            --left join v_QuantityPerLot on M_ProductionOrderBody.MaterialID = v_QuantityPerLot.iProduct And M_ProductionOrder.iVaraintId = v_QuantityPerLot.iVariantId    
            inner join vmCore_Product On vmCore_Product.iMasterId = tMrp_ProdOrderBody{2}.iItem   And vmCore_Product.iTreeId = 0
            left join (select min(istartdate) istartdate,max(iEndDate) iEndDate ,iScheduleId from tMrp_AllocDetails{2} group by iScheduleId ) as sch on sch.iScheduleId=tMrp_ProdOrder{2}.iScheduleId 
            left outer join (Select SUM(tMRP_PartialReleasedProdOrd{2}.fQuantity) as Qty,iProdOrderId from tMRP_PartialReleasedProdOrd{2} With (ReadUnCommitted)  group by iProdOrderId) as PartialReleasedPO  on  
            tMrp_ProdOrderBody{2}.iProdOrderId= PartialReleasedPO.iProdOrderId   
            --
            Left Outer Join vmCore_Account on tMrp_ProdOrder{2}.iVendorID = vmCore_Account.iMasterId    
            Left Outer Join (Select distinct bMPS,Case When COUNT(*) > 0 Then 1 else 0 end bIsRawMaterialsReserved,iProdOrderId    
            From tMRP_PlannedDependentRequirement{2}   With (ReadUnCommitted)   
            where ISNULL(iSubProdOrderId,0)=0    
            Group By bMPS,iProdOrderId,iSubProdOrderId    
            union    
            Select distinct bMPS,Case When COUNT(*) > 0 Then 1 else 0 end bIsRawMaterialsReserved,iProdOrderId    
            From tMRP_PlannedDependentRequirement{2}   With (ReadUnCommitted)   
            where ISNULL(iSubProdOrderId,0)>0    
            Group By bMPS,iProdOrderId,iSubProdOrderId) PDR on tMrp_ProdOrder{2}.iProdOrderId = PDR.iProdOrderId  
            Left Outer Join vmCore_Warehouse On tMrp_ProdOrder{2}.iWareHouseID = vmCore_Warehouse.iMasterId    
            Where tMrp_ProdOrder{2}.iProdOrderId = @ID and IsNull(bCancelled,0) = 0 AND isnull( bMainProduct,1)=1       
                                       
            Select iMasterID,iProdOrderId,iDate ,fQuantity as Quantity,bOutSourced,tMRP_PartialReleasedProdOrd{2}.iVendorId as VendorID , vmCore_Account.sName,
            tMRP_PartialReleasedProdOrd{2}.sDescription   
            From tMRP_PartialReleasedProdOrd{2}   With (ReadUnCommitted)   
            Left Outer Join vmCore_Account on tMRP_PartialReleasedProdOrd{2}.iVendorId = vmCore_Account.iMasterId     
            Where iProdOrderId = @ID   
            Select ISNULL(bRollBack,0) as bRollBack,IsNull(bCancelled,0) as Cancelled,IsNull(bSuspended,0) Suspended From tMrp_ProdOrder{2} where iProdOrderId = @ID"
                , ProductionOrderId, (ProductionOrderNo ?? string.Empty).Replace("'", "''"), FConvert.GetSuffix(iCompnayId));
            return strRetYearSql;
        }

        /// <summary>
        /// Method used to get the ProductionOrderQuery
        /// </summary>
        /// <param name="ProductionOrderNo"></param>
        /// <param name="iCompnayId"></param>
        /// <returns></returns>
        string GetMRPProductionOrderQueryMRP1(long ProductionOrderId, string ProductionOrderNo, int iCompnayId)
        {
            // Builds the same three result sets as the MRP2 builder, with the same @ID resolution
            // and quote doubling. The difference is that iStartDate and iEndDate come straight
            // from the order's own columns, with no allocation-schedule join, and sRemarks and
            // sBatchNo are selected a second time with ISNULL.
            string strRetYearSql = string.Format(@"  declare  @ID as int={0},   @ProductionOrderNo as varchar(50)='{1}'   
                Select @ID = iProdOrderId From tMrp_ProdOrder{2}  With (ReadUnCommitted)   
                Where iProdOrderId = case when @ID > 0 then @ID else iProdOrderId end     
                and sProdOrderNo = case when @ID = 0 then @ProductionOrderNo else sProdOrderNo end    
                Declare @ProductID int    
                Select @ProductID = iItem From tMrp_ProdOrderBody{2} With (ReadUnCommitted)  Where iProdOrderId = @ID and bMainProduct = 1 
   
            Select tMrp_ProdOrder{2}.iProdOrderId,sProdOrderNo ,sRefOrderNo,iType,isnull(fScrapQuantity,0) fScrapQuantity,iDate,isnull(iStartDate,0) iStartDate,isnull(iEndDate,0) iEndDate,iDueDate,
            isnull(iSchedulingType,0) iSchedulingType,isnull(iPriority,0) iPriority,isnull(iMRPController,0) iMRPController,isnull(iStockType,0) iStockType,isnull(bCapacityRequirmentCheck,0) bCapacityRequirmentCheck,
            isnull(bConsiderBreak,0) bConsiderBreak , isnull(bAutoSchedule,0) bAutoSchedule,tMrp_ProdOrder{2}.sRemarks,iOrderStatus,iMainProdId,isnull(tMrp_ProdOrder{2}.iScheduleId,0) iScheduleId,isnull(iRoutingID,0) iRoutingID ,isnull(bPosted,0) bPosted ,isnull(bCancelled,0) bCancelled ,iVaraintId as iVariantID,isnull(bBackFlush,0) bBackFlush ,
            isnull(bMRPDone,0) bMRPDone ,isnull(iPDRID,0) iPDRID ,isnull(bTrial,0) bTrial,isnull(bSuspended,0) bSuspended,isnull(bOutSource,0) bOutSource,isnull(iVendorID,0) iVendorID,iItem,fQuantity,ISNULL(PartialReleasedPO.Qty,0) as ReleasedQty,  
            case When (fQtyProduced - fQCRejectedQty - fQCConsumeQty) > 0 Then (fQtyProduced - fQCRejectedQty - fQCConsumeQty) else 0.0000 end as dQtyProduced,isnull(fActualRaisedQty,0) fActualRaisedQty,isnull(fScrapQuantity,0) fScrapQuantity,
            isnull(fQCRejectedQty,0) fQCRejectedQty,isnull( fQCConsumeQty,0) fQCConsumeQty, isnull(fSafetyStockQty,0) fSafetyStockQty,isnull(vmCore_Account.iMasterId,0) iVendor,ISNULL(PDR.bMPS,0) bMPS, ISNULL(bIsRawMaterialsReserved,0) bIsRawMaterialsReserved,
            0 QtyPerLot,ISNULL(bRollBack,0) as bRollBack ,isnull(fTolerancePerc,0) fTolerancePerc, ISNULL(iWareHouseID, 0) WarehouseID ,
            vmCore_Warehouse.sName Warehouse,isnull( iActualStartDate,0) iActualStartDate,isnull( iActualEndDate,0)iActualEndDate,0 dActualRaisedQty, ISNULL(dbo.tMrp_ProdOrder{2}.sBatchNo,'') sBatchNo, 
            isnull(sRefOrderNo,'') OrderNo, vmCore_Product.sCode ProductCode ,vmCore_Product.sName ProductName,0 iWIPAccount,0 iProductionIncharge,
            0 iProcurementIncharge ,isnull(tMrp_ProdOrder{2}.sRemarks,'') sRemarks,isnull(sSpecialInstruction,'') sSpecialInstruction,isnull(sBatchNo,'') sBatchNo
            From tMrp_ProdOrder{2}  With (ReadUnCommitted)   
            inner join tMrp_ProdOrderBody{2} With (ReadUnCommitted)  on tMrp_ProdOrder{2}.iProdOrderId=tMrp_ProdOrderBody{2}.iProdOrderId    
            --left join v_QuantityPerLot on M_ProductionOrderBody.MaterialID = v_QuantityPerLot.iProduct And M_ProductionOrder.iVaraintId = v_QuantityPerLot.iVariantId    
            inner join vmCore_Product On vmCore_Product.iMasterId = tMrp_ProdOrderBody{2}.iItem   And vmCore_Product.iTreeId = 0
            left outer join (Select SUM(tMRP_PartialReleasedProdOrd{2}.fQuantity) as Qty,iProdOrderId from tMRP_PartialReleasedProdOrd{2} With (ReadUnCommitted)  group by iProdOrderId) as PartialReleasedPO  on  
            tMrp_ProdOrderBody{2}.iProdOrderId= PartialReleasedPO.iProdOrderId   
            --
            Left Outer Join vmCore_Account on tMrp_ProdOrder{2}.iVendorID = vmCore_Account.iMasterId    
            Left Outer Join (Select distinct bMPS,Case When COUNT(*) > 0 Then 1 else 0 end bIsRawMaterialsReserved,iProdOrderId    
            From tMRP_PlannedDependentRequirement{2}   With (ReadUnCommitted)   
            where ISNULL(iSubProdOrderId,0)=0    
            Group By bMPS,iProdOrderId,iSubProdOrderId    
            union    
            Select distinct bMPS,Case When COUNT(*) > 0 Then 1 else 0 end bIsRawMaterialsReserved,iProdOrderId    
            From tMRP_PlannedDependentRequirement{2}   With (ReadUnCommitted)   
            where ISNULL(iSubProdOrderId,0)>0    
            Group By bMPS,iProdOrderId,iSubProdOrderId) PDR on tMrp_ProdOrder{2}.iProdOrderId = PDR.iProdOrderId  
            Left Outer Join vmCore_Warehouse On tMrp_ProdOrder{2}.iWareHouseID = vmCore_Warehouse.iMasterId    
            Where tMrp_ProdOrder{2}.iProdOrderId = @ID and IsNull(bCancelled,0) = 0 AND isnull(bMainProduct,1)=1       
                                       
            Select iMasterID,iProdOrderId,iDate ,fQuantity as Quantity,bOutSourced,tMRP_PartialReleasedProdOrd{2}.iVendorId as VendorID , vmCore_Account.sName,
            tMRP_PartialReleasedProdOrd{2}.sDescription   
            From tMRP_PartialReleasedProdOrd{2}   With (ReadUnCommitted)   
            Left Outer Join vmCore_Account on tMRP_PartialReleasedProdOrd{2}.iVendorId = vmCore_Account.iMasterId     
            Where iProdOrderId = @ID   
            Select ISNULL(bRollBack,0) as bRollBack,IsNull(bCancelled,0) as Cancelled,IsNull(bSuspended,0) Suspended From tMrp_ProdOrder{2} where iProdOrderId = @ID"
                , ProductionOrderId, (ProductionOrderNo ?? string.Empty).Replace("'", "''"), FConvert.GetSuffix(iCompnayId));
            return strRetYearSql;
        }

        /// <summary>
        /// Method used to SaveRaisePO
        /// </summary>
        /// <param name="objRaisePO"></param>
        /// <param name="iCompanyId"></param>
        /// <returns>saving status</returns>
        public string SaveRaisePO(long ProductionOrderId, bool IsBackFlush, bool IsOutSource, string sRemarks, string sSpecificInstructions, string sBatchNo,int iCompnayId)
        {
            // Updates special instructions, remarks, back-flush, out-source and batch number of
            // one header row. Returns "Update Successfully" when at least one row changed, "Not
            // Update" when no row has that id, or the exception text on failure, so callers must
            // compare these strings.
            Database dbConnection;
            string strOperation = string.Empty;
            DbConnection conn = null;
            DbCommand dbCmd = null;
            string strQuery = string.Empty;
            dbConnection = DatabaseWrapper.GetDatabase(iCompnayId);
            // The command below is executed through dbConnection.ExecuteNonQuery without this
            // opened connection; the using block only bounds the lifetime of conn itself.
            using (conn = dbConnection.CreateConnection())
            {
                try
                {
                    conn.Open();

                    // The order id and the two flags are formatted into the SQL as numbers (true
                    // becomes 1, false 0), while the three free-text values go in as parameters so
                    // their content is never parsed as SQL.
                    strQuery = string.Format(@"update tMrp_ProdOrder{0} set sSpecialInstruction=@SpecialInstruction,sRemarks=@Remarks ,bBackFlush={2},bOutSource={3},sBatchNo=@BatchNo where iProdOrderId ={1}",
                        FConvert.GetSuffix(iCompnayId),ProductionOrderId,IsBackFlush ? 1 : 0,IsOutSource ? 1 : 0);
                    dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                    // A null text argument is stored as an empty string, so these columns are
                    // cleared rather than set to NULL.
                    dbConnection.AddInParameter(dbCmd, "@SpecialInstruction", DbType.String, sSpecificInstructions ?? string.Empty);
                    dbConnection.AddInParameter(dbCmd, "@Remarks", DbType.String, sRemarks ?? string.Empty);
                    dbConnection.AddInParameter(dbCmd, "@BatchNo", DbType.String, sBatchNo ?? string.Empty);
                    dbCmd.CommandTimeout=0;
                    dbCmd.CommandType = CommandType.Text;
                    int result = dbConnection.ExecuteNonQuery(dbCmd);
                    if (result > 0)
                    {
                        strOperation = "Update Successfully";
                    }
                    else
                    {
                        strOperation = "Not Update";
                    }
                }
                catch (Exception ex)
                {
                    strOperation = ex.Message;
                }
            }

            return strOperation;
        }
        /// <summary>
        /// Method used to delete the schedule details with in the given date range
        /// </summary>
        /// <param name="objMRPLogInfo"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public bool DeleteScheduleAndUpdatePODueDate(MRPLogInfo objMRPLogInfo, int iCompanyId,bool bMRP2)
        {
            // Clears the schedules of an order and its reverse hierarchy and sets a new due date
            // on each. All writes, and the message log for each order, share dbTrans, which is
            // committed once after the loop. The hierarchy reads use ExecuteReader without the
            // transaction, so they run outside it.
            Database dbConnection;
            DbConnection conn = null;
            DbCommand dbCmd = null;
            IDataReader dr = null;
            DbTransaction dbTrans = null;
          
            string strQuery = string.Empty;
            dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
            bool bIsMessageLog = false;
            string strMessageLog = string.Empty;
            List<long> lstProdOrderIds = new List<long>();
            List<Tuple<long, long, string>> lstPOScheduleId = new List<Tuple<long, long, string>>();
            try
            {
                using (conn = dbConnection.CreateConnection())
                {
                    conn.Open();
                    // ReadUncommitted lets the writes in this transaction see rows that other
                    // sessions have not yet committed.
                    dbTrans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    //Get Production Order Hierarchy
                    string sProductionOrderHierarchy = string.Format(@"select ISNULL(Id,0) iProdOrderId from fnMRP_GetReverseHierarchyProduction{0}({1})",FConvert.GetSuffix(iCompanyId),objMRPLogInfo.iRecordId);
                    
                    dbCmd = dbConnection.GetSqlStringCommand(sProductionOrderHierarchy);
                    dbCmd.CommandTimeout = 0;
                    dr = dbConnection.ExecuteReader(dbCmd);
                    while (dr.Read())
                    {
                        lstProdOrderIds.Add(Convert.ToInt64(dr["iProdOrderId"]));
                    }
                    dr.Close();
                    // For MRP2 only orders that already have a schedule qualify, since there is an
                    // allocation to delete only when iScheduleID is above 0; MRP1 orders qualify
                    // with or without one.
                    string sOrderCraeteMode = bMRP2 ? " and ISNULL(iScheduleID,0) > 0 " : "";
                    if (lstProdOrderIds != null && lstProdOrderIds.Count > 0)
                    {
                        //Get Production Orders ScheduleID and ProductionOrderNo
                        sProductionOrderHierarchy = string.Format(@"select Header.iProdOrderId,ISNULL(iScheduleID,0) iScheduleID,ISNULL(sProdOrderNo,'') sProductionOrderNo from tMrp_ProdOrder{0} Header
                                                inner join tMrp_ProdOrderBody{1} Body on Body.iProdOrderId = Header.iProdOrderId
                                                where iOrderStatus <= 3 and ISNULL(fQtyProduced,0) <= 0 {2} and Header.iProdOrderId in ({3})", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId),sOrderCraeteMode,string.Join(",", lstProdOrderIds));
                        dbCmd = dbConnection.GetSqlStringCommand(sProductionOrderHierarchy);
                        dbCmd.CommandTimeout = 0;
                        dr = dbConnection.ExecuteReader(dbCmd);
                        while (dr.Read())
                        {
                            long lProdOrderId = Convert.ToInt64(dr["iProdOrderId"]);
                            long lScheduleId = Convert.ToInt64(dr["iScheduleID"]);
                            string sProdOrderNo = Convert.ToString(dr["sProductionOrderNo"]);
                            lstPOScheduleId.Add(new Tuple<long, long, string>(lProdOrderId, lScheduleId, sProdOrderNo));
                        }
                        dr.Close();
                    }


                    // When no order qualifies, nothing is committed; the transaction is dropped
                    // with the connection and the method returns false because bIsMessageLog was
                    // never set.
                    if (lstPOScheduleId != null && lstPOScheduleId.Count > 0)
                    {
                        // The incoming message is captured once before the loop because the loop
                        // overwrites objMRPLogInfo.sMessage for each order. A message "due date
                        // moved" and order PO7 give "PO7 due date moved".
                        string sOrderNoSuffix = " " + objMRPLogInfo.sMessage;
                        for (int i = 0; i < lstPOScheduleId.Count; i++)
                        {
                            int iResult = 0;
                            // objMRPLogInfo is the caller's object and is changed in place, so
                            // after the call it holds the id and message of the last order
                            // processed.
                            objMRPLogInfo.iRecordId = lstPOScheduleId[i].Item1;
                            objMRPLogInfo.sMessage = lstPOScheduleId[i].Item3 + sOrderNoSuffix;
                            if (bMRP2)
                            {
                                // Allocation details are deleted before the allocation header with
                                // the same schedule id. The row count of the whole batch decides
                                // whether the header update below runs.
                                strQuery = string.Format(@"delete from tMrp_AllocDetails{0} where iScheduleId = {1}
                                              delete from tMrp_AllocHeader{2} where iScheduleId = {3}",
                                              FConvert.GetSuffix(iCompanyId), lstPOScheduleId[i].Item2, FConvert.GetSuffix(iCompanyId), lstPOScheduleId[i].Item2);
                                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                                iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTrans);
                            }
                            // For MRP2 the due date is only changed when the schedule delete
                            // removed rows; for MRP1 the update runs without any delete.
                            if (iResult > 0 || !bMRP2)
                            {
                                // sChangedValue must hold the new due date as an integer string; a
                                // non-numeric value throws, which rolls back every change made so
                                // far and returns false. The schedule link is cleared at the same
                                // time by setting iScheduleId to 0.
                                strQuery = string.Format("update tMrp_ProdOrder{0} set iScheduleId = 0,iDueDate = {1} where iProdOrderId = {2} ",
                                               FConvert.GetSuffix(iCompanyId), Convert.ToInt32(objMRPLogInfo.sChangedValue), objMRPLogInfo.iRecordId);
                                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                                iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTrans);
                                if (iResult > 0)
                                {
                                    //success
                                    MRPGlobal objMRPGlobal = new MRPGlobal();
                                    // The message log is written inside the same transaction, so a
                                    // later failure also rolls back the log rows. Only the result
                                    // of the last save is returned.
                                    bIsMessageLog = objMRPGlobal.SaveMRPMessageLog(objMRPLogInfo, iCompanyId, dbTrans, dbConnection);
                                }
                            }
                        }
                        dbTrans.Commit();
                    }
                    return bIsMessageLog;
                }
            }
            catch (Exception ex)
            {
                // After a successful commit the transaction's Connection is null, so this check
                // stops a rollback from being attempted on a finished transaction.
                if (dbTrans != null && dbTrans.Connection != null)
                    dbTrans.Rollback();
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Method used to GetMainPoDueDateAndChildPOs
        /// </summary>
        /// <param name="objMRPLogInfo"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public IdNamePair GetMainPoDueDateAndChildPOs(long iProductionOrderId, int iCompanyId,bool bMRP2)
        {
            try
            {
                Database dbConnection;
                DbCommand dbCmd = null;
                IDataReader dr = null;
                string strQuery = string.Empty,sChildPOs=string.Empty;
                List<long> lProdOrderIds = new List<long>();
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                //Get MainPo DueDate
                strQuery = string.Format(@"select ISNULL(iDueDate,0) iDueDate from tMrp_ProdOrder{0} where iProdOrderId =                                             
                                            (select isnull(iMainProdId,0) iProdOrderId
                                            from fnMR_GetCompleteProductionOrderHierarchy{1}({2}) where TreeId = 1)", FConvert.GetSuffix(iCompanyId),FConvert.GetSuffix(iCompanyId),iProductionOrderId);
                // Reads the due date of the main order. The hierarchy row with TreeId 1 supplies
                // iMainProdId, and its header's iDueDate is selected. When the subquery finds no
                // row, ExecuteScalar returns null, which Convert.ToInt32 turns into 0.
                int iMainPoDueDate = Convert.ToInt32(dbConnection.ExecuteScalar(CommandType.Text, strQuery));


                //Get Production Order Hierarchy
                strQuery = string.Format(@"select ISNULL(Id,0) iProdOrderId from fnMRP_GetReverseHierarchyProduction{0}({1})",FConvert.GetSuffix(iCompanyId),iProductionOrderId);
                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                dr = dbConnection.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    lProdOrderIds.Add(Convert.ToInt64(dr["iProdOrderId"]));
                }
                dr.Close();
                // Same filter as in DeleteScheduleAndUpdatePODueDate, so the names listed here are
                // exactly the orders whose schedule that method would clear.
                string sOrderCraeteMode = bMRP2 ? "and ISNULL(iScheduleID,0) > 0 " : "";
                if (lProdOrderIds != null && lProdOrderIds.Count > 0)
                {
                    //Get Production Order ScheduleID and ProductionOrderNo
                    strQuery = string.Format(@"select ISNULL(Header.sProdOrderNo,'') sProductionOrderNo from tMrp_ProdOrder{0} Header
                                                inner join tMrp_ProdOrderBody{1} Body on Body.iProdOrderId = Header.iProdOrderId
                                                where iOrderStatus <= 3 and ISNULL(fQtyProduced,0) <= 0  {2} and Header.iProdOrderId in ({3})", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId),sOrderCraeteMode, string.Join(",", lProdOrderIds));
                    dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                    dbCmd.CommandTimeout = 0;
                    dr = dbConnection.ExecuteReader(dbCmd);
                    while (dr.Read())
                    {
                        // Each qualifying order number is added with a trailing comma, for example
                        // "PO1,PO2,"; the comma after the last name is removed once the loop ends.
                        sChildPOs = sChildPOs + Convert.ToString(dr["sProductionOrderNo"]) + ",";
                    }
                    dr.Close();
                }
                if (sChildPOs != null && sChildPOs.Length > 0)
                    sChildPOs = sChildPOs.Remove(sChildPOs.Length - 1);
                // ID carries the main order's due date, Name the comma-separated order numbers
                // (empty when none qualify), and Tag the order id that was passed in. On failure a
                // default IdNamePair is returned and the message is logged.
                return new IdNamePair { ID = iMainPoDueDate, Name = sChildPOs, Tag = iProductionOrderId };
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return new IdNamePair();
            }
        }
        /// <summary>
        /// Method for used to GetReceivedQtyBasedOnPO
        /// </summary>
        /// <param name="iProdOrderId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public decimal GetReceivedQtyBasedOnPO(long iProdOrderId, int iCompanyId)
        {
            try
            {
                Database dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                // Reads fQtyProduced from the order's body rows; ExecuteScalar keeps only the
                // first row, so with several body rows the value comes from whichever row the
                // server returns first. No row gives null, which Convert.ToDecimal turns into 0.
                string strQuery = string.Format(@"select isnull(fQtyProduced,0) fQtyProduced from tMrp_ProdOrderBody{0} where iProdOrderId = {1}",FConvert.GetSuffix(iCompanyId),iProdOrderId);
                decimal dQtyReceived = Convert.ToDecimal(dbConnection.ExecuteScalar(CommandType.Text,strQuery));
                return dQtyReceived;
            }
            catch (Exception ex)
            {

                FConvert.LogFile(strLogFile,ex.Message);
                return Decimal.Zero;
            }

        }

        /// <summary>
        /// Method used to query for getting the Production Order Number
        /// </summary>
        /// <param name="sTableName"></param>
        /// <param name="sVoucherNo"></param>
        /// <param name="sFields"></param>
        /// <returns></returns>
        private string GetNextOrderQuery(string sTableName, string sVoucherNo, string sFields)
        {
            // Builds a script that returns the next order number after the highest number sharing
            // a series. {0} is the table, {1} an SQL literal holding the seed number, and {2} the
            // id and number columns, in that order. With an empty seed, the last number by id
            // seeds the series. If dbo.fQC_GetLastNumericStartPosition gives 3 for 'PO12', the
            // series is 'PO'. Rows PO9 and PO12 are then scanned, the highest is kept, and 'PO13'
            // is returned. A seed with no digit is returned with '1' appended. Numbers longer than
            // 20 characters are cut to 20 in @tmpTable, and a numeric part above the int range
            // raises an error.
            string sRetQuery = string.Format(@"
            Declare @OrderNo as nvarchar(100) = {1}
            set @OrderNo = rtrim(ltrim(isnull(@OrderNo, '')))
            declare @MainTable table(ID int, OrderNo varchar(100))
            ---------------------------------------------------------------------------------------------------------- -
            --Region To Be Modified--
            ---------------------------------------------------------------------------------------------------------- -
            insert @MainTable Select {2} From {0}
            ---------------------------------------------------------------------------------------------------------- -
            --End of Region--
            ---------------------------------------------------------------------------------------------------------- -
            declare @StartPos as int
            set @StartPos = dbo.fQC_GetLastNumericStartPosition(@OrderNo)
            --If no numeric character is found in the table
            if @StartPos = 0
            begin
                --If series is only passed as parameter
                if isnull(@OrderNo, '') <> ''
                begin
                    --Only series is passed as parameter
                    set @StartPos = len(@OrderNo) + 1
                end
                --If empty orderno is passed as parameter
                else      
                begin
                    select top 1 @OrderNo = OrderNo from @MainTable order by ID desc
                      --If no records exists in that table
                    if isnull(@OrderNo, '') = ''
                    begin
                        Set @OrderNo = '1'
                        Select @OrderNo
                    end
                    set @StartPos = dbo.fQC_GetLastNumericStartPosition(@OrderNo)
                end
            end
            declare @Series as varchar(100)
            --Find the series of the order no
            set @Series = SubString(@OrderNo, 1, @StartPos - 1)--abs(@StartPos - 1))      
            declare @MaxID as int
            declare @MaxOrderNo as varchar(100)
            declare @rowCount as int
            --CREATE a temporary table to store the values
            declare @tmpTable Table(id int identity(1, 1), OrderID int, OrderNo varchar(20))      
            insert @tmpTable
            select ID, OrderNo from @MainTable where
             OrderNo like @Series+'%' and
             IsNumeric(Substring(OrderNo, @StartPos, len(OrderNo))) = 1 and
             Convert(int, Substring(OrderNo, @StartPos, len(OrderNo))) > 0
             select @rowCount = Count(*) from @tmpTable
             --If Series is not found in the table so return Series + 1
             if @rowCount = 0
             begin
                set @StartPos = dbo.fQC_GetLastNumericStartPosition(@OrderNo)
                if @StartPos = 0

                    set @OrderNo = @OrderNo + '1'

                Select @OrderNo

            end
            declare @Increment as int

            declare @ResultNo as int
            declare @ResultOrderNo as varchar(20)
            declare @No as int

            declare @NewResult as bit
            set @NewResult = 0
            set @Increment = 1
            --Consider that the OrderNo is the maximum order no
            set @ResultOrderNo = @OrderNo
            set @ResultNo = Convert(int, SubString(@OrderNo, @StartPos, len(@OrderNo)))
            while @Increment <= @rowCount
            begin
                select @MaxOrderNo = OrderNo from @tmpTable where id = @Increment
                if IsNumeric(@MaxOrderNo) = 1

                    set @No = Convert(int, @MaxOrderNo)    
                else    

                    set @No = Convert(int, SubString(@MaxOrderNo, @StartPos, len(@MaxOrderNo)))

                if @ResultNo <= @No
                begin
                    set @ResultNo = @No
                    set @ResultOrderNo = @MaxOrderNo
                    set @NewResult = 1
                end
                set @Increment = @Increment + 1
            end
            set @Series = SubString(@ResultOrderNo, 1, @StartPos - 1)
            set @No = Convert(int, SubString(@ResultOrderNo, @StartPos, Len(@ResultOrderNo)))
            --Check whether the passed number with the series is the maximum number
            if @NewResult = 1

                set @ResultOrderNo = IsNull(@Series, '') + Convert(varchar, IsNull(@No, 0) + 1)
            set @OrderNo = IsNull(@ResultOrderNo, '')
            Select @OrderNo", sTableName, sVoucherNo, sFields);
            return sRetQuery;
        }

        /// <summary>
        /// Method used to get the Raised Production order
        /// </summary>
        /// <param name="iProductionOrderId"></param>
        /// <param name="iCompnayId"></param>
        /// <returns></returns>
        public List<MRPOrdersToRaise> GetRaisedProductionOrder(long iProductionOrderId, int iCompnayId)
        {
            // Returns one entry per body row of the order that has a stock reservation of type 3
            // pointing at the body's iMasterID; a body row without such a reservation produces no
            // entry. Each entry is marked selected and given the status "Raised".
            List<MRPOrdersToRaise> lstMRPOrdersToRaise = new List<MRPOrdersToRaise>();
            Database dbConnection;
            IDataReader dr = null;
            DbCommand dbCmd = null;
            try
            {
                dbConnection = DatabaseWrapper.GetDatabase(iCompnayId);
                string strQuery = string.Empty;
                // The leading sName and sCode come from vCore_Product, and select * adds every
                // column of the joined header, body and reservation tables, which is where
                // iDocumentType, iReserveBy, iProductID and iVendorId are read from.
                strQuery = string.Format(@"select sName,sCode,* from tMrp_ProdOrder{0} 
                                        inner join tmrp_prodorderbody{0} on tMrp_ProdOrder{0}.iProdOrderId = tmrp_prodorderbody{0}.iProdOrderId
                                        inner join mMRP_StkReserve{0} on iReserveID = tmrp_prodorderbody{0}.iMasterID and mMRP_StkReserve{0}.iReserveType=3
                                        inner join vCore_Product as prd on prd.iMasterId = tmrp_prodorderbody{0}.iItem
                                        where tMrp_ProdOrder{0}.iProdOrderId = {1}", FConvert.GetSuffix(iCompnayId), iProductionOrderId);
                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                dbCmd.CommandType = CommandType.Text;

                dr = dbConnection.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    MRPOrdersToRaise objMRPOrdeersToRaise = new MRPOrdersToRaise();
                    objMRPOrdeersToRaise.bBackFlush = Convert.ToBoolean(dr["bBackFlush"]);
                    objMRPOrdeersToRaise.bOutSource = Convert.ToBoolean(dr["bOutSource"]);
                    objMRPOrdeersToRaise.bSelect = true;
                    objMRPOrdeersToRaise.bTrialPO = Convert.ToBoolean(dr["bTrial"]);
                    objMRPOrdeersToRaise.dQuantity = Convert.ToDouble(dr["fQuantity"]);
                    objMRPOrdeersToRaise.iDate = Convert.ToInt32(dr["iDate"]);
                    objMRPOrdeersToRaise.iDocumentType = Convert.ToInt32(dr["iDocumentType"]);
                    objMRPOrdeersToRaise.iDueDate = Convert.ToInt32(dr["iDueDate"]);
                    // iMainProdId is filled with this order's own id, and iTransactionID with the
                    // reservation's iReserveBy.
                    objMRPOrdeersToRaise.iMainProdId = Convert.ToInt64(dr["iProdOrderId"]);
                    objMRPOrdeersToRaise.iProductID = Convert.ToInt32(dr["iProductID"]);
                    objMRPOrdeersToRaise.iProductionEndDate = Convert.ToInt64(dr["iEndDate"]);
                    objMRPOrdeersToRaise.iProductionStartDate = Convert.ToInt64(dr["iStartDate"]);
                    objMRPOrdeersToRaise.iTransactionID = Convert.ToInt32(dr["iReserveBy"]);
                    objMRPOrdeersToRaise.iVariantID = Convert.ToInt32(dr["iVaraintId"]);
                    objMRPOrdeersToRaise.iVendorID = Convert.ToInt32(dr["iVendorId"]);
                    objMRPOrdeersToRaise.sProductCode = Convert.ToString(dr["sCode"]);
                    objMRPOrdeersToRaise.sDocumentNo = Convert.ToString(dr["sRefOrderNo"]);
                    objMRPOrdeersToRaise.sProductionOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                    objMRPOrdeersToRaise.sProductName = Convert.ToString(dr["sName"]);
                    objMRPOrdeersToRaise.sStatus = "Raised";
                    lstMRPOrdersToRaise.Add(objMRPOrdeersToRaise);

                }
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                if (dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
            return lstMRPOrdersToRaise;
        }
                                                     
        /// <summary>
        /// Method used to get the production order landing
        /// </summary>
        /// <param name="iStatus"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="PageId"></param>
        /// <param name="iTotalRecords"></param>
        /// <param name="bFromBasicProduction"></param>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="bfromReleaseProdOrder"></param>
        /// <returns></returns>
        public List<RaiseProdOrder> GetProductionOrderLanding(int iStatus, ref string strErrorMsg, int PageId, ref int iTotalRecords, bool bFromBasicProduction, int iUserId,int iCompanyId,bool bfromReleaseProdOrder = false)
        {
            // Returns one page of production orders for the landing grid. iTotalRecords is the
            // page size on input and, when the page has rows, is replaced by the total count from
            // the second result set. PageId counts from 0, so a PageId of 2 with a page size of 20
            // returns rows 41 to 60 of the ordering by iOrderStatus descending. On any error the
            // rows read so far are returned.
            List<RaiseProdOrder> lstRaiseProdOrder = new List<RaiseProdOrder>();

            Database dbConnection;
            IDataReader dr = null;
            DbCommand dbCmd = null;
            try
            {
                string strQuery = string.Empty;
                string sCondition1 = "";
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);

                // The warehouse restriction applies only to users with an id above 1. The
                // preference value at category 0, field 1 is read first, and the role lookup only
                // runs when it is above 2.
                if (iUserId > 1)
                {
                    strQuery = string.Format(@"select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCompanyId), 0, 1);
                    int tmpWHManupulationoption = Convert.ToInt32(dbConnection.ExecuteScalar(CommandType.Text, strQuery));
                    if (tmpWHManupulationoption > 2)
                    {
                        bool bInverseOutput = false;
                        COptionbase objCOptionbase = new COptionbase();
                        // CheckRoleMasters returns a comma list of warehouse ids and sets
                        // bInverseOutput. The list is then used as either an allow list (IN) or a
                        // block list (NOT IN) on iWareHouseId; an empty list applies no
                        // restriction.
                        string smasterid = objCOptionbase.CheckRoleMasters(iUserId, tmpWHManupulationoption.ToString(), false, 1, iCompanyId, ref bInverseOutput);
                        if (smasterid != string.Empty)
                        {
                            if (bInverseOutput)
                            {
                                sCondition1 = string.Format(" AND iWareHouseId not in ({0})", smasterid);
                            }
                            else
                            {
                                sCondition1 = string.Format(" AND iWareHouseId in ({0})", smasterid);
                            }
                        }
                    }
                }

                string sOrderStatus = string.Empty;
                if (!bfromReleaseProdOrder)
                    sOrderStatus = (iStatus == -1 ? " iOrderStatus in (0,1,2,3,4,6)" : (iStatus == 0 || iStatus == 1) ? "iOrderStatus in (0,1)" : ("iOrderStatus =" + iStatus)) + sCondition1;
                else
                {
                    // From the release screen, -1 is limited to statuses 0, 1 and 2, and
                    // out-sourced orders are always excluded.
                    sOrderStatus = (iStatus == -1 ? " iOrderStatus in (0,1,2)" : ("iOrderStatus =" + iStatus)) + sCondition1;
                    sOrderStatus = sOrderStatus + " and  bOutSource=0";

                }
                // The CTE numbers the filtered rows and the outer SELECT keeps the requested page,
                // and the second SELECT counts header rows under the same condition. Dates use
                // style 101 (mm/dd/yyyy). A start, end or order date of NULL or 0 shows as an
                // empty string, because '' converts to the integer 0 in those comparisons. A NULL
                // sRefOrderNo comes back as '0', and a NULL or -1 warehouse id is joined to tag 0.
                // iType 0 to 4 and the status values are turned into text labels; status 6 falls
                // into the 'Closed' branch, and cancelled orders show 'Cancelled' whatever their
                // status.
                strQuery = string.Format(@"with temp as(select ROW_NUMBER() over(order by  iOrderStatus desc)sequence, sProdOrderNo,Product.sName,Product.sCode, header.iProdOrderId,ISNULL(sRefOrderNo,0) sRefOrderNo,iOrderStatus,bMRPDone,
                case when isnull(iType,0)=0 then 'Production Order' when isnull(iType,0)=1 then 'Assembly' when isnull(iType,0)=2 then 'Engineering' when isnull(iType,0)=3 then 'Universal' when isnull(iType,0)=4 then ' Plant Maintenance' else '' end [Type] ,
                --iDueDate, iStartDate, iEndDate,
                CONVERT(VARCHAR(10),dbo.IntToDate(iDueDate),101) iDueDate,case when isnull(iStartDate,'') = '' then '' else CONVERT(VARCHAR(10), dbo.fCore_IntToDateTime( iStartDate), 101) end iStartDate,
                case when isnull(iDate,'') = '' then '' else CONVERT(VARCHAR(10), dbo.IntToDate(iDate), 101) end sDate,
				case when isnull(iEndDate,'') = '' then '' else CONVERT(VARCHAR(10), dbo.fCore_IntToDateTime( iEndDate), 101) end iEndDate,
                InvTag.sName Warehouse,
                case when isnull( bCancelled,0)=0 then 
                case when  isnull(iOrderStatus,0) in (0,1) then 'Not Released Order' when  isnull(iOrderStatus,0)=2 then 'Released order' when  isnull(iOrderStatus,0)=3 then 'Work In Progress' when isnull(iOrderStatus,0)=4 then 'Finished' else 'Closed' end 
                else 'Cancelled' end OrderStatus ,ISNULL(bCancelled,0) bCancelled,                 
                case when bOutSource=1 then 'Out Sourced' else 'In House' end OutSourced ,case when  bRollBack=1 then 'Roll Backed order' else '' end RollBackStatus
                from tMrp_ProdOrder{0} header
                inner join tMrp_ProdOrderBody{0} Body on header.iProdOrderId=Body.iProdOrderId
                Inner Join vmCore_InvTag InvTag on InvTag.iMasterId =case  when header.iWareHouseId IS NULL then 0  when header.iWareHouseId=-1 then 0 else header.iWareHouseId end
                inner join vmCore_Product  Product on  Body.iItem=Product.iMasterId And Product.iTreeId = 0
                and ISNULL(bMainProduct,1)=1 where 1=1 and {2}) select  * from temp  where sequence>({3}*{4})and sequence<=(({3})*{4}+{4}) select count(*) iCount from  tMrp_ProdOrder{0} where {2}", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), sOrderStatus, PageId, iTotalRecords);

                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandType = CommandType.Text;
                dr = dbConnection.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    RaiseProdOrder objRaiseProdOrder = new RaiseProdOrder();

                    objRaiseProdOrder.iProductionOrderId = Convert.ToInt64(dr["iProdOrderId"]);
                    objRaiseProdOrder.sProdOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                    objRaiseProdOrder.sRefOrderNo = Convert.ToString(dr["sRefOrderNo"]);
                    objRaiseProdOrder.sProductName = Convert.ToString(dr["sName"]);
                    objRaiseProdOrder.sProductCode = Convert.ToString(dr["sCode"]);
                    objRaiseProdOrder.sType = Convert.ToString(dr["Type"]);
                    objRaiseProdOrder.sStartDate = Convert.ToString(dr["iStartDate"]).Trim();
                    objRaiseProdOrder.sEndDate = Convert.ToString(dr["iEndDate"]).Trim();
                    objRaiseProdOrder.sDate = Convert.ToString(dr["sDate"]).Trim();
                    objRaiseProdOrder.sDueDate = Convert.ToString(dr["iDueDate"]);
                    
                    // iSequence is the row's position across all pages, not within the page, so
                    // the first row of PageId 2 with page size 20 carries 41.
                    objRaiseProdOrder.iSequence = Convert.ToInt32(dr["sequence"]);

                    objRaiseProdOrder.sOrderStatus = Convert.ToString(dr["OrderStatus"]);
                    objRaiseProdOrder.iOrderStatus = Convert.ToInt32(dr["iOrderStatus"]);
                    objRaiseProdOrder.sWarehouse = Convert.ToString(dr["Warehouse"]);
                    if (bFromBasicProduction)
                    {
                        // A NULL bMRPDone is treated as 1 and shown as "Done"; only an explicit 0
                        // shows "Not Done".
                        objRaiseProdOrder.iPlannedStatus = dr["bMRPDone"]==DBNull.Value ? 1 : Convert.ToInt32(dr["bMRPDone"]);
                        if (objRaiseProdOrder.iPlannedStatus == 1)
                        { objRaiseProdOrder.sPlannedStatus = "Done"; }
                        else { objRaiseProdOrder.sPlannedStatus = "Not Done"; }
                    }
                    else
                    {
                        objRaiseProdOrder.iPlannedStatus = dr["bMRPDone"] == DBNull.Value ? 1 : Convert.ToInt32(dr["bMRPDone"]);
                        if (objRaiseProdOrder.iPlannedStatus == 1)
                            objRaiseProdOrder.sPlannedStatus = "Done";
                        else objRaiseProdOrder.sPlannedStatus = "Not Done";
                    }
                    lstRaiseProdOrder.Add(objRaiseProdOrder);
                }
                // The total count is written only when this page has at least one row. Otherwise
                // iTotalRecords keeps the page size the caller passed, and no entry receives
                // iTotalRecord.
                if (dr.NextResult())
                {
                    while (dr.Read())
                    {
                        if (lstRaiseProdOrder.Count > 0)
                        {
                            lstRaiseProdOrder[0].iTotalRecord = Convert.ToInt32(dr["iCount"]);
                            iTotalRecords = Convert.ToInt32(dr["iCount"]);
                        }
                    }
                }
                dr.Close();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
            return lstRaiseProdOrder;
        }

        /// <summary>
        /// Method used to get the production order landing with all records
        /// </summary>
        /// <param name="iStatus"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="PageId"></param>
        /// <param name="iTotalRecords"></param>
        /// <param name="bFromBasicProduction"></param>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="bfromReleaseProdOrder"></param>
        /// <returns></returns>
        public List<RaiseProdOrder> GetProductionOrderLandingAllRecords(int iStatus, ref string strErrorMsg, int PageId, ref int iTotalRecords, bool bFromBasicProduction, int iUserId, int iCompanyId, bool bfromReleaseProdOrder = false)
        {
            // Returns every matching production order in one list with no paging; PageId and
            // iTotalRecords are accepted but not used. The status and warehouse filters match
            // GetProductionOrderLanding, except that the release-screen form does not exclude
            // out-sourced orders and the warehouse name is joined only under the warehouse option.
            List<RaiseProdOrder> lstRaiseProdOrder = new List<RaiseProdOrder>();

            Database dbConnection;
            IDataReader dr = null;
            DbCommand dbCmd = null;
            try
            {
                string strQuery = string.Empty;
                string sCondition1 = "";
                string strJoin = "";
                string strWHSelect = "''";
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);

                // The preference is read for every user here, because it also decides whether the
                // warehouse table is joined and its name selected. Below a value of 3 the
                // Warehouse column is the empty literal ''.
                strQuery = string.Format(@"select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCompanyId), 0, 1);
                int tmpWHManupulationoption = Convert.ToInt32(dbConnection.ExecuteScalar(CommandType.Text, strQuery));
                if (tmpWHManupulationoption > 2)
                {
                    // With this join active, an order whose warehouse id has no matching tag row
                    // drops out of the list entirely; a NULL or -1 id is mapped to 0 first.
                    strJoin = "Inner Join vmCore_InvTag InvTag on InvTag.iMasterId =case when header.iWareHouseId IS NULL then 0  when header.iWareHouseId=-1 then 0 else header.iWareHouseId end";
                    strWHSelect = "InvTag.sName";
                }
                if (iUserId > 1)
                {
                    if (tmpWHManupulationoption > 2)
                    {
                        bool bInverseOutput = false;
                        COptionbase objCOptionbase = new COptionbase();
                        string smasterid = objCOptionbase.CheckRoleMasters(iUserId, tmpWHManupulationoption.ToString(), false, 1, iCompanyId, ref bInverseOutput);
                        if (smasterid != string.Empty)
                        {
                            if (bInverseOutput)
                            {
                                sCondition1 = string.Format(" AND iWareHouseId not in ({0})", smasterid);
                            }
                            else
                            {
                                sCondition1 = string.Format(" AND iWareHouseId in ({0})", smasterid);
                            }
                        }
                    }
                }

                string sOrderStatus = string.Empty;
                if (!bfromReleaseProdOrder)
                    sOrderStatus = (iStatus == -1 ? " iOrderStatus in (0,1,2,3,4,6)" : (iStatus == 0 || iStatus == 1) ? "iOrderStatus in (0,1)" : ("iOrderStatus =" + iStatus)) + sCondition1;
                else
                {
                    sOrderStatus = (iStatus == -1 ? " iOrderStatus in (0,1,2)" : ("iOrderStatus =" + iStatus)) + sCondition1;
                }
                // Because + binds tighter than ??, sOrderStatus is appended to the format string
                // itself before string.Format runs. Any brace in the status condition or warehouse
                // id list would be read as a placeholder. {1} is the optional warehouse join and
                // {2} the selected warehouse column. Unlike the paged query, NULL start and end
                // dates are passed to the date function without first being turned into empty
                // strings.
                strQuery = string.Format(@"select ROW_NUMBER() over(order by  iOrderStatus desc)sequence, sProdOrderNo,Product.sName,Product.sCode, header.iProdOrderId,ISNULL(sRefOrderNo,0) sRefOrderNo,iOrderStatus,bMRPDone,
                case when isnull(iType,0)=0 then 'Production Order' when isnull(iType,0)=1 then 'Assembly' when isnull(iType,0)=2 then 'Engineering' when isnull(iType,0)=3 then 'Universal' when isnull(iType,0)=4 then ' Plant Maintenance' else '' end [Type] 
                ,CONVERT(VARCHAR(10),dbo.IntToDate(iDueDate),101) iDueDate,CONVERT(VARCHAR(10), dbo.fCore_IntToDateTime( iStartDate), 101) iStartDate,CONVERT(VARCHAR(10), dbo.fCore_IntToDateTime( iEndDate), 101) iEndDate,
                 {2} Warehouse,
                case when isnull( bCancelled,0)=0 then 
                case when  isnull(iOrderStatus,0) in (0,1) then 'Not Released Order' when  isnull(iOrderStatus,0)=2 then 'Released order' when  isnull(iOrderStatus,0)=3 then 'Work In Progress' when isnull(iOrderStatus,0)=4 then 'Finished' else 'Closed' end 
                else 'Cancelled' end OrderStatus ,ISNULL(bCancelled,0) bCancelled,                 
                case when bOutSource=1 then 'Out Sourced' else 'In House' end OutSourced ,case when  bRollBack=1 then 'Roll Backed order' else '' end RollBackStatus
	            ,isnull(header.sSpecialInstruction,'') sSpecialInstruction
                from tMrp_ProdOrder{0} header
                inner join tMrp_ProdOrderBody{0} Body on header.iProdOrderId=Body.iProdOrderId
                {1}
                inner join vmCore_Product  Product on  Body.iItem=Product.iMasterId And Product.iTreeId = 0
                and ISNULL(bMainProduct,1)=1 where 1=1 and  " + sOrderStatus??"", FConvert.GetSuffix(iCompanyId),strJoin, strWHSelect);
                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandType = CommandType.Text;
                dr = dbConnection.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    RaiseProdOrder objRaiseProdOrder = new RaiseProdOrder();

                    objRaiseProdOrder.iProductionOrderId = Convert.ToInt64(dr["iProdOrderId"]);
                    objRaiseProdOrder.sProdOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                    objRaiseProdOrder.sRefOrderNo = Convert.ToString(dr["sRefOrderNo"]);
                    objRaiseProdOrder.sProductName = Convert.ToString(dr["sName"]);
                    objRaiseProdOrder.sProductCode = Convert.ToString(dr["sCode"]);
                    objRaiseProdOrder.sType = Convert.ToString(dr["Type"]);
                    objRaiseProdOrder.sStartDate = Convert.ToString(dr["iStartDate"]).Trim();
                    objRaiseProdOrder.sEndDate = Convert.ToString(dr["iEndDate"]).Trim();
                    objRaiseProdOrder.sDueDate = Convert.ToString(dr["iDueDate"]);
                    objRaiseProdOrder.iSequence = Convert.ToInt32(dr["sequence"]);
                    objRaiseProdOrder.sOrderStatus = Convert.ToString(dr["OrderStatus"]);
                    objRaiseProdOrder.iOrderStatus = Convert.ToInt32(dr["iOrderStatus"]);
                    objRaiseProdOrder.sWarehouse = Convert.ToString(dr["Warehouse"]);
                    // Only this landing variant returns the special instructions, defaulting to an
                    // empty string when the column is NULL.
                    objRaiseProdOrder.sSpecialInstruction = Convert.ToString(dr["sSpecialInstruction"]);
                    if (bFromBasicProduction)
                    {
                        objRaiseProdOrder.iPlannedStatus = dr["bMRPDone"] == DBNull.Value ? 1 : Convert.ToInt32(dr["bMRPDone"]);
                        if (objRaiseProdOrder.iPlannedStatus == 1)
                        { objRaiseProdOrder.sPlannedStatus = "Done"; }
                        else { objRaiseProdOrder.sPlannedStatus = "Not Done"; }
                    }
                    else
                    {
                        objRaiseProdOrder.iPlannedStatus = dr["bMRPDone"] == DBNull.Value ? 1 : Convert.ToInt32(dr["bMRPDone"]);
                        if (objRaiseProdOrder.iPlannedStatus == 1)
                            objRaiseProdOrder.sPlannedStatus = "Done";
                        else objRaiseProdOrder.sPlannedStatus = "Not Done";
                    }
                    lstRaiseProdOrder.Add(objRaiseProdOrder);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
            return lstRaiseProdOrder;
        }
        /// <summary>
        /// Method used to check for the data is updated or not
        /// </summary>
        /// <param name="arrProdOrderId"></param>
        /// <param name="strError"></param>
        /// <param name="iCompnayId"></param>
        /// <returns>true or false</returns>
        public bool DeleteMRPProductionOrder(long[] arrProdOrderId, ref string strError, int iCompnayId,bool bMRP2 = false)
        {
            // Deletes each order in the array together with its full production hierarchy. It
            // returns true when at least one order was removed, and adds each id removed by the
            // full script to strError followed by a comma, for example "12,15,".
            int iRes = 0;
            Database dbConnection;
            IDataReader dr = null;
            DbCommand dbCmd = null;
            bool IsUpdated = false;
            bool bStatus = true;
            try
            {
                dbConnection = DatabaseWrapper.GetDatabase(iCompnayId);
                string strQuery = string.Empty;
                for (int j = 0; j < arrProdOrderId.Length; j++)
                {
                    bStatus = true;
                    // In MRP1 mode, an order that CheckProductionOrderPlanningStatus reports as
                    // not yet planned takes the short delete of its own rows only. IsUpdated then
                    // takes that delete's result, so it can switch back to false after an earlier
                    // success, and the id is not added to strError.
                    if (!bMRP2)
                    {
                        bool bNoSchdeules = CheckProductionOrderPlanningStatus(arrProdOrderId[j], iCompnayId);
                        if (bNoSchdeules)
                        {
                            IsUpdated = DeleteNoSchedulesProductionOrder(arrProdOrderId[j], iCompnayId);
                            bStatus = false;
                        }
                    }
                    if (bStatus)
                    {
                        strQuery = string.Empty;
                        // Runs as one T-SQL transaction per order. The hierarchy ids and the order
                        // itself are collected in #ProductionHierarchy. If any tCore_Header_2 row
                        // references one of them, the transaction is rolled back and -2 is
                        // returned. Otherwise dependent rows are deleted before the rows their
                        // subqueries read from: reserved stock and reservations first, then
                        // dependent requirements, links, planned requirements, issues, partial
                        // releases, purchase-order conversions and body rows. With @bMRP2 set,
                        // allocation shifts, details and headers go next, while the header rows
                        // still give their schedule ids, and the headers themselves go last. The
                        // script returns 1 on commit and 0 when the CATCH block rolls back.
                        strQuery = string.Format(@"Declare  @ID  int={0},@bMRP2 bit ={2}
                                              
                                        Declare @RowCount int
	
                                        BEGIN TRY								
                                        CREATE table #ProductionHierarchy (iProductionOrderID int)
                                        insert into #ProductionHierarchy
                                        Select Master_Id From fMrp_GetCompleteProductionHierarchy{1}(@ID)
                                        union 
                                        select iProdOrderId  from  tmrp_prodorder{1} where iProdOrderId =@ID
                                        begin tran PO

                                        if(Select COUNT(iHeaderId) From tCore_Header_2{1} where iProdOrderId 
                                        in (Select iProdOrderId From tmrp_prodorder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))) > 0
                                        BEGIN
                                        ROLLBACK TRAN PO
                                        Select -2 irowcount
                                        END
                                        ELSE
                                        BEGIN
                                        Delete from  tCore_ReservedStock{1} where iResDocType  in (0,1)  and itype=11 and iFullfillTransId in (Select iMasterID From tMrp_ProdOrderBody{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete from  tCore_ReservedStock{1} where iResDocType  in (3)  and itype=11 and iFullfillTransId in (Select iMasterID From tMrp_ProdOrderBody{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete from   tCore_ReservedStock{1} where iResDocType in (3,1) and itype in (12,1,0,11)   and iReqTransactionId in 
                                            (Select PDRlink.iPDRSTRId From tMRP_PlannedDependentRequirement{1}  PDR
                                            inner join tmrp_PDRStockReservationLink{1} PDRlink on PDR.iPDRId=PDRlink.iPDRId
                                            Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))								
                                        Delete From mMRP_StkReserve{1} Where iReserveType = 3 and iReserveID in (Select iMasterID From tmrp_prodorderbody{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete From mMRP_StkReserve{1} Where iDocumentType = 4 and iReserveBy in (Select iPDRId From tMRP_PlannedDependentRequirement{1} Where iProdOrderId  in (Select iProductionOrderID From #ProductionHierarchy) )
                                        Delete from mMRP_StkReserve{1} Where iDocumentType = 4 and iReserveBy in (Select iPDRID From tMRP_IssueToProduction{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy) )
                                        Delete  from mMRP_StkReserve{1} where iReservType=2
                                        and iReserveBy in (sELECT iDRId FROM tMRP_DependentRequirements{1}
                                        where iPDRId in (Select iPDRId From tMRP_PlannedDependentRequirement{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)))
                                        Delete from tMRP_DepReqLinks{1} where iDRID in (Select iDRId  From tMRP_DependentRequirements{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete From tMRP_DependentRequirements{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)

	                                    delete from tMRP_PDRStockReservationLink{1} where iPDRId in (select iPDRId from tMRP_PlannedDependentRequirement{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
										delete from tMRP_PDRStockReservationLink{1} where iPDRId in  (Select iPDRId From tMRP_IssueToProduction{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))

                                        Delete from tMRP_PlannedDependentRequirement{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        Delete from tMRP_PlannedDependentRequirement{1} Where iProdOrderId in (Select iPDRId From tMRP_IssueToProduction{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete From tMRP_IssueToProduction{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        delete from tMRP_PartialReleasedProdOrd{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)    	                   
                                        Delete From tMRP_ConvertOrderToPO{1} Where iMRPPOID in (Select iLinkID From tMRP_ProductionOrderLinks{1} Where bLinkType=1 and iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete From tMRP_ConvertOrderToPO{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        Delete From tMRP_ProductionOrderLinks{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        delete from tmrp_prodorderbody{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy) 
                                        --Need to change when MRP2 Enabled option is Added
                                       -- if Exists(select * from sys.tables where name like 'tMrp_AllocHeader%')
                                        if(@bMRP2=1)
                                        begin
                                       -- create table #ScheduleId (isheduleId bigint)
                                        --declare @sScheduleId nvarchar(max)
                                       -- insert into #ScheduleId
                                       -- select iScheduleId from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        delete  from tMRP_AllocDetailsShifts{1} where iScheduleId in( select iScheduleId from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        delete  from tMrp_AllocDetails{1} where iScheduleId in( select iScheduleId from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        delete  from tMrp_AllocHeader{1} where  iScheduleId in( select iScheduleId from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy) )
                                        end                       
                                        delete from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)  
                                       
                                        --Set @RowCount=@@ROWCOUNT  					
                                        --Select @RowCount irowcount                            
                                        COMMIT TRAN PO
                                        Select 1 irowcount
                                        END
                                        END TRY

                                        BEGIN CATCH
                                        print ERROR_MESSAGE ( )
                                        rollback tran PO
                                        select 0 irowcount
                                        END CATCH;"
                               , arrProdOrderId[j], FConvert.GetSuffix(iCompnayId), bMRP2 ? 1 : 0);
                        dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                        dbCmd.CommandType = CommandType.Text;
                        dr = dbConnection.ExecuteReader(dbCmd);
                        // Only a positive irowcount counts as deleted, so -2 (referenced by a
                        // document) and 0 (rolled back after an error) both leave the id out of
                        // strError.
                        if (dr.Read())
                        {
                            iRes = Convert.ToInt32(dr["irowcount"]);
                            if (iRes > 0)
                            {
                                strError = strError + arrProdOrderId[j].ToString() + ",";
                                IsUpdated = true;
                            }
                        }
                        dr.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                // dbCmd stays null when every id took the short delete or the array was empty, so
                // it is checked before its connection is touched.
                if (dbCmd != null)
                {
                    if (dbCmd.Connection.State == ConnectionState.Open)
                        dbCmd.Connection.Close();
                }
            }
            return IsUpdated;
        }
        /// <summary>
        /// Method used to DeleteNoSchedulesProductionOrder
        /// </summary>
        /// <param name="iProductionOrderId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public bool DeleteNoSchedulesProductionOrder(long iProductionOrderId, int iCompanyId)
        {
            // Deletes, in order, the reserved stock and the stock reservations pointing at the
            // order's body rows, then the body rows, then the header. The first two statements
            // find their rows through the body, so the body must still exist when they run. The
            // method returns true whenever the batch runs without an exception, even if no row
            // matched.
            Database dbConnection;
            DbCommand dbCmd = null;

            try
            {
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                string strQuery = "";
                strQuery = string.Format(@"declare @iProdOrderId bigint = {0}
                                                delete from tCore_ReservedStock{1} where iFullfillTransId in (select iMasterID from tMrp_ProdOrderBody{2} where iProdOrderId = @iProdOrderId)
                                                delete from mMRP_StkReserve{3} where iReserveID in (select iMasterID from tMrp_ProdOrderBody{4} where iProdOrderId = @iProdOrderId)
                                                delete from tMrp_ProdOrderBody{5} where iProdOrderId = @iProdOrderId
                                                delete from tMrp_ProdOrder{6} where iProdOrderId = @iProdOrderId",
                                                iProductionOrderId, FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId));
                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                dbConnection.ExecuteNonQuery(dbCmd);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Method used to check for the production order planning status
        /// </summary>
        /// <param name="iProductionOrderId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns>true or false</returns>
        public bool CheckProductionOrderPlanningStatus(long iProductionOrderId, int iCompanyId)
        {
            Database dbConnection;
            DbCommand dbCmd = null;
            try
            {
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                // Counts header rows for the id with bMRPDone = 0 whose bMRPOrder is 1 or NULL.
                // Any count above zero means the order exists and has not been planned. An error
                // also yields false, which sends DeleteMRPProductionOrder to the full hierarchy
                // script.
                string strQuery = string.Format("select count (*) from tMrp_ProdOrder{0} where iProdOrderId = {1} and bMRPDone = 0 and isnull(bMRPOrder,1) = 1", FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                bool bCheck = (Convert.ToInt32(dbConnection.ExecuteScalar(dbCmd)) == 0) ? false : true;
                return bCheck;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Method used to close the production order
        /// </summary>
        /// <param name="iProdOrderId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="iLogId"></param>
        /// <param name="iUserId"></param>
        /// <param name="objProdPreferences"></param>
        /// <returns>true or false</returns>
        public bool CloseMRPProductionOrder(long iProdOrderId, int iCompId, int iLogId = 0, int iUserId = 1, Focus.MRP.DataStructs.ProdPreferences objProdPreferences = null)
        {
            // Sets an order to status 6 with today's date as iCloseDate, then refreshes production
            // rates. In MRP2 companies where bit 8 or bit 65536 of iModulesImplemented is set, the
            // whole hierarchy is closed and its reserved stock released first; otherwise only this
            // order is closed.
            int iCount = 0;
            Database dbConnection;
            DbCommand dbCmd = null;
            try
            {
                dbConnection = DatabaseWrapper.GetDatabase(iCompId);
                string strQuery = string.Empty;
                FDateTime objFDate = new FDateTime(DateTime.Now, MRPGlobal.GetCalType(iCompId));
                // The close date is today's date, converted to the integer form of the company's
                // calendar type.
                int iDate = objFDate.LongToInt(objFDate.Value);
                bool bIsReserveStock = false;
                Date dCMPhase = new Date(MRPGlobal.GetCalType(iCompId));
                // iModulesImplemented is read from the company details row for the year returned
                // by FConvert.GetYearId.
                int iModulesImplemented = Convert.ToInt32(dbConnection.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompId)));
                strQuery = string.Format("select bMRPOrder from tMrp_ProdOrder{0} where iProdOrderId = {1}", FConvert.GetSuffix(iCompId), iProdOrderId);
                // bMRPOrder decides the MRP2 path; a NULL value makes Convert.ToBoolean throw, and
                // the method then returns false without closing anything.
                bool bMRP2 = Convert.ToBoolean(dbConnection.ExecuteScalar(CommandType.Text, strQuery));
                strQuery = string.Empty;
                if (bMRP2)
                    bIsReserveStock = ((iModulesImplemented & 8) > 0 || (iModulesImplemented & 65536) > 0) ? true : false;
                // With stock reservation, every order returned by
                // fMrp_GetCompleteProductionHierarchy for this id is closed in one statement; the
                // other branch closes only the given id. The landing queries show status 6 as
                // "Closed".
                if (bIsReserveStock)
                    strQuery = string.Format(@"update tMrp_ProdOrder{0} set iOrderStatus=6,iCloseDate = {2} where iProdOrderId in (Select Master_Id From fMrp_GetCompleteProductionHierarchy{0}({1}))", FConvert.GetSuffix(iCompId), iProdOrderId, iDate);
                else
                    strQuery = string.Format(@"update tMrp_ProdOrder{0} set iOrderStatus=6,iCloseDate = {2} where iProdOrderId ={1}", FConvert.GetSuffix(iCompId), iProdOrderId, iDate);
                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandType = CommandType.Text;
                iCount = dbConnection.ExecuteNonQuery(dbCmd);
                // Rates are refreshed only when the update changed at least one row, so an unknown
                // id returns false and triggers no refresh.
                if (iCount > 0)
                {
                    Focus.Transactions.BL.Transactions objTran = new Focus.Transactions.BL.Transactions();
                    Focus.Transactions.DataStructs.RefreshRatesData objrefreshRates = new Focus.Transactions.DataStructs.RefreshRatesData();
                    // The refresh covers today only: start and end are both set to today's date in
                    // the company's calendar.
                    objrefreshRates.iStartDate = (int)new Date().GetToday(MRPGlobal.GetCalType(iCompId));
                    objrefreshRates.iEndDate = (int)new Date().GetToday(MRPGlobal.GetCalType(iCompId));
                    objrefreshRates.iLogId = iLogId;
                    objrefreshRates.iUserId = iUserId;
                    if (bIsReserveStock)
                    {
                        ReleaseStocks objRRS = new ReleaseStocks();
                        string strerror = string.Empty;
                        strQuery = string.Format(@"Select Master_Id From fMrp_GetCompleteProductionHierarchy{0}({1})", FConvert.GetSuffix(iCompId), iProdOrderId);
                        dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                        dbCmd.CommandType = CommandType.Text;
                        IDataReader dr = dbConnection.ExecuteReader(dbCmd);
                        // For each order in the hierarchy, its reserved stock is released and its
                        // rates refreshed with that order's id. The release result is not used to
                        // decide the method's return value.
                        while (dr.Read())
                        {
                            bool b = ReleaseReserveStockFromClosePO(Convert.ToInt64(dr[0]), iCompId, iUserId);
                            objTran.RefreshProductionRates(objrefreshRates, objProdPreferences, iCompId, true, Convert.ToInt64(dr[0]));
                        }
                        dr.Close();
                    }
                    else
                    {
                        objTran.RefreshProductionRates(objrefreshRates, objProdPreferences, iCompId, true, iProdOrderId);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Method used to ReleaseReserveStockFromClosePO
        /// </summary>
        /// <param name="iProdOrderId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="iUserId"></param>
        /// <returns></returns>
        public bool ReleaseReserveStockFromClosePO(long iProdOrderId, int iCompanyId, int iUserId)
        {
            // Releases the reserved raw-material stock left on a closed order. It collects the
            // order details and their raw materials, keeps the lines with a remaining quantity
            // above zero, and passes each line's PDR id (as Name) and remaining quantity (as
            // ExtraInfo text) to SaveReleaseReserveStock. When no order details come back, an
            // empty list is passed to the save.
            try
            {
                string strError = string.Empty;
                string strIds = string.Empty;
                ReleaseStocks objRRS = new ReleaseStocks();
                List<ProdOrderDataRRS> lstproddata_rel = objRRS.GetProductionOrdersDetailsForRRS(iProdOrderId, 0, ref strError, iUserId, iCompanyId);
                List<RawMaterailDataRRS> RMData = new List<RawMaterailDataRRS>();
                if (lstproddata_rel != null && lstproddata_rel.Count > 0)
                {
                    strIds = string.Join(",", lstproddata_rel.Select(p => p.iProdOrderId));
                    RMData = objRRS.GetRawMaterialDeatilsForRRS(strIds, ref strError, iUserId, iCompanyId);
                }
                List<Focus.Common.DataStructs.IdNamePair> lstIdNamePair = new List<Focus.Common.DataStructs.IdNamePair>();
                // Lines already consumed in full, or over-consumed, are dropped, so only positive
                // remaining quantities are released; 5 planned with 3 used leaves 2, while 5 with
                // 5 used is skipped.
                RMData = RMData.Where(p => p.fRemainingQuantity > decimal.Zero).ToList();
                for (int i = 0; i < RMData.Count; i++)
                {
                    Focus.Common.DataStructs.IdNamePair objdata = new Focus.Common.DataStructs.IdNamePair();
                    objdata.Name = RMData[i].iPDRId.ToString();
                    objdata.ExtraInfo = RMData[i].fRemainingQuantity.ToString();
                    lstIdNamePair.Add(objdata);
                }
                bool bIsUpdate = objRRS.SaveReleaseReserveStock(lstIdNamePair, ref strError, iUserId, iCompanyId);
                return bIsUpdate;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Method used to DeleteMRPProductionOrderMRP1WhilePlaningProcess
        /// </summary>
        /// <param name="arrProdOrderId"></param>
        /// <param name="strError"></param>
        /// <param name="iCompnayId"></param>
        /// <returns></returns>
        public bool DeleteMRPProductionOrderMRP1WhilePlaningProcess(long[] arrProdOrderId, ref string strError, int iCompnayId, bool bMRP2 = false)
        {
            // Runs the same per-order hierarchy delete script as DeleteMRPProductionOrder for
            // every id, without the planning-status check, so unplanned MRP1 orders also go
            // through the full script. strError and the return value follow the same rules: ids
            // deleted get a trailing comma, and true means at least one was removed.
            int iRes = 0;
            Database dbConnection;
            IDataReader dr = null;
            DbCommand dbCmd = null;
            bool IsUpdated = false;
            try
            {
                dbConnection = DatabaseWrapper.GetDatabase(iCompnayId);
                string strQuery = string.Empty;
                for (int j = 0; j < arrProdOrderId.Length; j++)
                {
                    strQuery = string.Empty;
                    strQuery = string.Format(@"Declare  @ID  int={0},@bMRP2 bit ={2}
                                              
                                        Declare @RowCount int
	
                                        BEGIN TRY								
                                        CREATE table #ProductionHierarchy (iProductionOrderID int)
                                        insert into #ProductionHierarchy
                                        Select Master_Id From fMrp_GetCompleteProductionHierarchy{1}(@ID)
                                        union 
                                        select iProdOrderId  from  tmrp_prodorder{1} where iProdOrderId =@ID
                                        begin tran PO

                                        if(Select COUNT(iHeaderId) From tCore_Header_2{1} where iProdOrderId 
                                        in (Select iProdOrderId From tmrp_prodorder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))) > 0
                                        BEGIN
                                        ROLLBACK TRAN PO
                                        Select -2 irowcount
                                        END
                                        ELSE
                                        BEGIN
                                        Delete from  tCore_ReservedStock{1} where iResDocType  in (0,1)  and itype=11 and iFullfillTransId in (Select iMasterID From tMrp_ProdOrderBody{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete from  tCore_ReservedStock{1} where iResDocType  in (3)  and itype=11 and iFullfillTransId in (Select iMasterID From tMrp_ProdOrderBody{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete from   tCore_ReservedStock{1} where iResDocType in (3,1) and itype in (12,1,0,11)   and iReqTransactionId in 
                                            (Select PDRlink.iPDRSTRId From tMRP_PlannedDependentRequirement{1}  PDR
                                            inner join tmrp_PDRStockReservationLink{1} PDRlink on PDR.iPDRId=PDRlink.iPDRId
                                            Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))								
                                        Delete From mMRP_StkReserve{1} Where iReserveType = 3 and iReserveID in (Select iMasterID From tmrp_prodorderbody{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete From mMRP_StkReserve{1} Where iDocumentType = 4 and iReserveBy in (Select iPDRId From tMRP_PlannedDependentRequirement{1} Where iProdOrderId  in (Select iProductionOrderID From #ProductionHierarchy) )
                                        Delete from mMRP_StkReserve{1} Where iDocumentType = 4 and iReserveBy in (Select iPDRID From tMRP_IssueToProduction{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy) )
                                        Delete  from mMRP_StkReserve{1} where iReservType=2
                                        and iReserveBy in (sELECT iDRId FROM tMRP_DependentRequirements{1}
                                        where iPDRId in (Select iPDRId From tMRP_PlannedDependentRequirement{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)))
                                        Delete from tMRP_DepReqLinks{1} where iDRID in (Select iDRId  From tMRP_DependentRequirements{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete From tMRP_DependentRequirements{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)

	                                    delete from tMRP_PDRStockReservationLink{1} where iPDRId in (select iPDRId from tMRP_PlannedDependentRequirement{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
										delete from tMRP_PDRStockReservationLink{1} where iPDRId in  (Select iPDRId From tMRP_IssueToProduction{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))

                                        Delete from tMRP_PlannedDependentRequirement{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        Delete from tMRP_PlannedDependentRequirement{1} Where iProdOrderId in (Select iPDRId From tMRP_IssueToProduction{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete From tMRP_IssueToProduction{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        delete from tMRP_PartialReleasedProdOrd{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)    	                   
                                        Delete From tMRP_ConvertOrderToPO{1} Where iMRPPOID in (Select iLinkID From tMRP_ProductionOrderLinks{1} Where bLinkType=1 and iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        Delete From tMRP_ConvertOrderToPO{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        Delete From tMRP_ProductionOrderLinks{1} Where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        delete from tmrp_prodorderbody{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy) 
                                        --Need to change when MRP2 Enabled option is Added
                                       -- if Exists(select * from sys.tables where name like 'tMrp_AllocHeader%')
                                        if(@bMRP2=1)
                                        begin
                                       -- create table #ScheduleId (isheduleId bigint)
                                        --declare @sScheduleId nvarchar(max)
                                       -- insert into #ScheduleId
                                       -- select iScheduleId from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)
                                        delete  from tMRP_AllocDetailsShifts{1} where iScheduleId in( select iScheduleId from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        delete  from tMrp_AllocDetails{1} where iScheduleId in( select iScheduleId from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy))
                                        delete  from tMrp_AllocHeader{1} where  iScheduleId in( select iScheduleId from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy) )
                                        end                       
                                        delete from tMrp_ProdOrder{1} where iProdOrderId in (Select iProductionOrderID From #ProductionHierarchy)  
                                       
                                        --Set @RowCount=@@ROWCOUNT  					
                                        --Select @RowCount irowcount                            
                                        COMMIT TRAN PO
                                        Select 1 irowcount
                                        END
                                        END TRY

                                        BEGIN CATCH
                                        print ERROR_MESSAGE ( )
                                        rollback tran PO
                                        select 0 irowcount
                                        END CATCH;"
                               , arrProdOrderId[j], FConvert.GetSuffix(iCompnayId), bMRP2 ? 1 : 0);
                    dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                    dbCmd.CommandType = CommandType.Text;
                    dr = dbConnection.ExecuteReader(dbCmd);
                    if (dr.Read())
                    {
                        iRes = Convert.ToInt32(dr["irowcount"]);
                        if (iRes > 0)
                        {
                            strError = strError + arrProdOrderId[j].ToString() + ",";
                            IsUpdated = true;
                        }
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (dbCmd != null)
                {
                    if (dbCmd.Connection.State == ConnectionState.Open)
                        dbCmd.Connection.Close();
                }
            }
            return IsUpdated;
        }

        /// <summary>
        /// Method used to get the advance filer production order landing
        /// </summary>
        /// <param name="iStatus"></param>
        /// <param name="iProductid"></param>
        /// <param name="PageId"></param>
        /// <param name="iTotalRecords"></param>
        /// <param name="sProdOrder"></param>
        /// <param name="srefOrder"></param>
        /// <param name="bfromReleaseProdOrder"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="bfromBasicProdOrder"></param>
        /// <returns></returns>
        public List<RaiseProdOrder> GetAdvanceFilterProdOrderLanding(int iStatus, int iProductid, int PageId, ref int iTotalRecords, string sProdOrder, string srefOrder, bool bfromReleaseProdOrder,int iCompanyId, bool bfromBasicProdOrder = false)
        {
            // Returns one page of production orders like GetProductionOrderLanding, with optional
            // filters on product id, order-number prefix and reference-number prefix. The prefixes
            // have each quote doubled and are matched with LIKE 'value%'.
            Database dbConnection;
            IDataReader dr = null;
            DbCommand dbCmd = null;
            
            List<RaiseProdOrder> lstRaiseProdOrder = new List<RaiseProdOrder>();

            try
            {
                string StrFilter = iProductid > 0 ? " and temp.iProductId=" + iProductid : "";
                string condition = (sProdOrder != string.Empty && sProdOrder != null) ? " and temp.sProdOrderNo like '" + sProdOrder.Replace("'", "''") + "%'" : "";
                string condition1 = (srefOrder != string.Empty && srefOrder != null) ? "and temp.sRefOrderNo like '" + srefOrder.Replace("'", "''") + "%'" : "";
                string strQuery = string.Empty;
                string sOrderStatus = string.Empty;
                // The status rules differ from the other landing methods: outside the release
                // screen, status 0 matches only 0, while on the release screen 0 or 1 matches both
                // and -1 gives statuses 0 to 2. No warehouse restriction or out-source filter is
                // applied here.
                if (!bfromReleaseProdOrder)
                    sOrderStatus = iStatus == -1 ? " iOrderStatus in (0,1,2,3,4,6)" : "iOrderStatus =" + iStatus;
                else
                {
                    sOrderStatus = iStatus == -1 ? " iOrderStatus in (0,1,2)" : (iStatus == 0 || iStatus == 1) ? "iOrderStatus in (0,1)" : "iOrderStatus =" + iStatus;
                }
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                // The product and prefix filters ({6} to {8}) apply to the outer SELECT after
                // ROW_NUMBER has numbered the rows. A page is cut first and then filtered, so it
                // can hold fewer rows than the page size even when more matches exist. Dates use
                // style 1 (mm/dd/yy), and a NULL warehouse id joins tag 0. The second result set
                // is @@ROWCOUNT of the page SELECT, so iTotalRecords ends as the number of rows on
                // this page, not the total.
                strQuery = string.Format(@"with temp as(select ROW_NUMBER() over(order by  iOrderStatus desc)sequence, sProdOrderNo,Product.sName,Product.sCode,Product.iMasterId iProductId,header.iProdOrderId,ISNULL(sRefOrderNo,0) sRefOrderNo,iOrderStatus,bMRPDone,
                case when isnull(iType,0)=0 then 'Production Order' when isnull(iType,0)=1 then 'Assembly' when isnull(iType,0)=2 then 'Engineering' when isnull(iType,0)=3 then 'Universal' when isnull(iType,0)=4 then ' Plant Maintenance' else '' end [Type] ,CONVERT(VARCHAR(8),dbo.IntToDate(iDueDate),1) iDueDate, CONVERT(VARCHAR(8),dbo.IntToDate(iStartDate),1) iStartDate, CONVERT(VARCHAR(8),dbo.IntToDate(iEndDate), 1) iEndDate,
                InvTag.sName Warehouse,
                case when isnull( bCancelled,0)=0 then 
                case when  isnull(iOrderStatus,0) in (0,1) then 'Not Released Order' when  isnull(iOrderStatus,0)=2 then 'Released order' when  isnull(iOrderStatus,0)=3 then 'Work In Progress' when isnull(iOrderStatus,0)=4 then 'Finished' else 'Closed' end 
                else 'Cancelled' end OrderStatus ,ISNULL(bCancelled,0) bCancelled,                 
                case when bOutSource=1 then 'Out Sourced' else 'In House' end OutSourced ,case when  bRollBack=1 then 'Roll Backed order' else '' end RollBackStatus
                from tMrp_ProdOrder{0} header
                inner join tMrp_ProdOrderBody{0} Body on header.iProdOrderId=Body.iProdOrderId
                Inner Join vmCore_InvTag InvTag on InvTag.iMasterId = isnull(header.iWareHouseId,0)
                inner join vmCore_Product  Product on  Body.iItem=Product.iMasterId  And Product.iTreeId = 0
                and ISNULL(bMainProduct,1)=1 where 1=1 and {2}) select  * from temp  where sequence>({5}*{4})and sequence<=(({5})*{4}+{4}) {6} {7} {8} select @@ROWCOUNT icount", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), sOrderStatus, sOrderStatus,
                iTotalRecords, PageId, StrFilter != string.Empty ? StrFilter : "", condition != string.Empty ? condition : "", condition1 != string.Empty ? condition1 : "");

                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandType = CommandType.Text;
                dr = dbConnection.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    RaiseProdOrder objRaiseProdOrder = new RaiseProdOrder();

                    objRaiseProdOrder.iProductionOrderId = Convert.ToInt64(dr["iProdOrderId"]);
                    objRaiseProdOrder.sProdOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                    objRaiseProdOrder.sRefOrderNo = Convert.ToString(dr["sRefOrderNo"]);
                    objRaiseProdOrder.sProductName = Convert.ToString(dr["sName"]);
                    objRaiseProdOrder.sProductCode = Convert.ToString(dr["sCode"]);
                    objRaiseProdOrder.sType = Convert.ToString(dr["Type"]);
                    objRaiseProdOrder.sStartDate = Convert.ToString(dr["iStartDate"]).Trim();
                    objRaiseProdOrder.sEndDate = Convert.ToString(dr["iEndDate"]).Trim();
                    objRaiseProdOrder.sDueDate = Convert.ToString(dr["iDueDate"]);
                    objRaiseProdOrder.iSequence = Convert.ToInt32(dr["sequence"]);

                    objRaiseProdOrder.sOrderStatus = Convert.ToString(dr["OrderStatus"]);
                    objRaiseProdOrder.iOrderStatus = Convert.ToInt32(dr["iOrderStatus"]);
                    objRaiseProdOrder.sWarehouse = Convert.ToString(dr["Warehouse"]);
                    if (bfromBasicProdOrder)
                    {
                        // A NULL bMRPDone counts as planned and shows "Done", as in the other
                        // landing methods.
                        objRaiseProdOrder.iPlannedStatus = dr["bMRPDone"] == DBNull.Value ? 1 : Convert.ToInt32(dr["bMRPDone"]);
                        if (objRaiseProdOrder.iPlannedStatus == 1)
                        { objRaiseProdOrder.sPlannedStatus = "Done"; }
                        else { objRaiseProdOrder.sPlannedStatus = "Not Done"; }
                    }
                    else
                    {
                        objRaiseProdOrder.iPlannedStatus = dr["bMRPDone"] == DBNull.Value ? 1 : Convert.ToInt32(dr["bMRPDone"]);
                        if (objRaiseProdOrder.iPlannedStatus == 1)
                            objRaiseProdOrder.sPlannedStatus = "Done";
                        else objRaiseProdOrder.sPlannedStatus = "Not Done";
                    }
                    lstRaiseProdOrder.Add(objRaiseProdOrder);
                }
                if (dr.NextResult())
                {
                    while (dr.Read())
                    {
                        if (lstRaiseProdOrder.Count > 0)
                        {
                            lstRaiseProdOrder[0].iTotalRecord = Convert.ToInt32(dr["iCount"]);
                            iTotalRecords = Convert.ToInt32(dr["iCount"]);
                        }
                    }
                }

                dr.Close();
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                if (dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
            return lstRaiseProdOrder;
        }

        /// <summary>
        /// Method used to get the production order status
        /// </summary>
        /// <param name="arrProductionOrders"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public List<IdNamepair> GetProductionOrderStatus(long[] arrProductionOrders, int iCompanyId)
        {
            Database dbConnection;
            IDataReader dr = null;
            DbCommand dbCmd = null;
            List<IdNamepair> lstStatus = new List<IdNamepair>();
            try
            {
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                // An empty array returns an empty list without querying, which also avoids an
                // empty IN () clause.
                if (arrProductionOrders.Length > 0)
                {
                    string strProdOrderIds = string.Join(", ", arrProductionOrders);
                    string strQuery = string.Empty;
                    strQuery = string.Format("select isnull(iOrderStatus,0) iOrderStatus, iProdOrderId,sProdOrderNo from tMrp_ProdOrder{0} where iProdOrderId in ({1})", FConvert.GetSuffix(iCompanyId), strProdOrderIds);
                    dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                    dbCmd.CommandTimeout = 0;
                    dbCmd.CommandType = CommandType.Text;

                    dr = dbConnection.ExecuteReader(dbCmd);
                    while (dr.Read())
                    {
                        // ID carries the order status (NULL read as 0), LID the order id and Name
                        // the order number; rows come back in whatever order the server returns
                        // them, not the array's order.
                        lstStatus.Add(new IdNamepair { ID = Convert.ToInt32(dr[0]), LID = Convert.ToInt64(dr[1]),Name = Convert.ToString(dr[2])});
                    }
                    dr.Close();
                }
                return lstStatus;
            }
            catch (Exception ex)
            {
                // Errors return whatever rows were collected before the failure, which may be an
                // empty list.
                return lstStatus;
            }
        }

        /// <summary>
        /// Method used to get the MRPGetCloseProdOrderData
        /// </summary>
        /// <param name="PODetails"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public CloseOrCancelProductionOrder[] MRPGetCloseProdOrderData(long iProductioOrderId, int iCompanyId)
        {
            // Returns one row per order in the production hierarchy, with planned, produced and
            // remaining quantities and schedule dates, for the close or cancel screen. It returns
            // null on any error.
            Database dbConnection;
            DbCommand dbCmd = null;

            // This sits outside the try block, so a failure to resolve the company's database is
            // thrown to the caller instead of returning null.
            dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // Loads the hierarchy into #CompleteHierarchy, with the received quantity summed
                // from tMRP_WIPBody per order and product (0 when nothing was received). Unit and
                // date columns are filled with placeholders there and replaced in the final
                // SELECT. Remaining quantity is planned minus produced, floored at zero: 10
                // planned and 4 produced give 6, while 12 produced gives 0. The inner join on the
                // allocation schedule drops any order without allocation rows. The temporary table
                // is dropped at the end of the batch.
                string strQuery = String.Format(@"Create Table #CompleteHierarchy (iId int, iProductionOrderId Int, iParentTreeId int,iProductId int,dQuantity DECIMAL(20,9),iLevel Int, 
                                                dProducedQty DECIMAL(20,9),bMainProduct bit,MainProdID int,OrderStartDt int,OrderEndDt int,DueDate int,Unit int,sUnitName nvarchar(max),iRecievingWareHouseID int)
                                                Insert Into #CompleteHierarchy
                                                select TreeId,Master_Id,isnull(ParentTreeId,0),MaterialID,Quantity,lvl,
                                                isnull( QtyReceived,0) QtyReceived,
                                                bMainProduct,0 MainProdID,
                                                0 OrderStartDt,0 OrderEndDt,0 DueDate,-1 Unit,'' sUnitName,-1 iRecievingWareHouseID from dbo.fMrp_GetCompleteProductionHierarchy{0}({1}) Heirachy
                                                Inner Join tMrp_ProdOrderBody{0} On iProdOrderId = Master_Id
                                                Left Join (Select Sum(dDoneNow) QtyReceived, (Sum(dRate*dDoneNow))/Sum(dDoneNow)Rate, iProdOrder,iProductId 
															From tMRP_WIPBody{0} Group by iProdOrder,iProductId) as Receipt On Receipt.iProdOrder = Master_Id And Receipt.iProductId = MaterialID

                                                select iId,iProductionOrderId,sProdOrderNo,iParentTreeId,iProductId,sCode Code,sName Name,dQuantity dPlannedQuantity,#temp.iLevel,dProducedQty,
                                                CASE WHEN dQuantity > dProducedQty THEN dQuantity -dProducedQty ELSE 0  END dRemainingQty  ,bMainProduct ,
                                                ProdOrder.iMainProdId,schedule.iStartDate OrderStartDt,
                                                schedule.iEndDate OrderEndDt,
                                                ProdOrder.iDueDate,
                                                iDefaultBaseUnit Unit,iDefaultBaseUnitName sUnitName,ProdOrder.iRecievingWarehouseId
                                                from (Select * From #CompleteHierarchy) #temp
                                                Inner JOin tMrp_ProdOrder{0} ProdOrder on iProdOrderId=#temp.iProductionOrderId
												inner join (select  min(iStartDate) iStartDate, max(iEndDate) iEndDate,iScheduleId  from tMrp_AllocDetails{0} group by iScheduleId) as schedule
												on schedule.iScheduleId=ProdOrder.iScheduleId
                                                Inner JOin vmCore_Product on vmCore_Product.iMasterId=iProductId And vmCore_Product.iTreeId = 0
                                                Drop Table #CompleteHierarchy", FConvert.GetSuffix(iCompanyId), iProductioOrderId);
                dbCmd = dbConnection.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                IDataReader dr = dbConnection.ExecuteReader(dbCmd);

                List<CloseOrCancelProductionOrder> lst = new List<CloseOrCancelProductionOrder>();
                while (dr.Read())
                {
                    CloseOrCancelProductionOrder obj = new CloseOrCancelProductionOrder();

                    obj.ID = Convert.ToInt32(dr["iId"]);

                    obj.ProductionOrderId = Convert.ToInt64(dr["iProductionOrderId"]);
                    obj.ProductionOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                    obj.iParentTreeId = Convert.ToInt32(dr["iParentTreeId"]);
                    obj.iProductId = Convert.ToInt32(dr["iProductId"]);
                    obj.Code = Convert.ToString(dr["Code"]);
                    obj.Name = Convert.ToString(dr["Name"]);
                    obj.dPlannedQuantity = Convert.ToDecimal(dr["dPlannedQuantity"]);
                    obj.iLevel = Convert.ToInt32(dr["iLevel"]);
                    obj.dProducedQuantity = Convert.ToDecimal(dr["dProducedQty"]);
                    obj.dRemainingQuantity = Convert.ToDecimal(dr["dRemainingQty"]);
                    obj.bMainProduct = Convert.ToInt32(dr["bMainProduct"]);
                    obj.MainProdID = Convert.ToInt64(dr["iMainProdId"]);
                    obj.OrderStartDt = Convert.ToInt64(dr["OrderStartDt"]);
                    obj.OrderEndDt = Convert.ToInt64(dr["OrderEndDt"]);
                    obj.DueDate = Convert.ToInt32(dr["iDueDate"]);
                    obj.Unit = Convert.ToInt32(dr["Unit"]);
                    obj.iWareHouseID = Convert.ToInt32(dr["iRecievingWareHouseID"]);
                    // The integer start and end values are converted with the shared
                    // MRPGlobal.m_objCalType, not the calendar type looked up for iCompanyId.
                    obj.sOrderStartDt = Convert.ToString(new FDateTime(Convert.ToInt64(dr["OrderStartDt"]), MRPGlobal.m_objCalType).DateTime);
                    obj.sOrderEndDt = Convert.ToString(new FDateTime(Convert.ToInt64(dr["OrderEndDt"]), MRPGlobal.m_objCalType).DateTime);
                    obj.sUnitName = Convert.ToString(dr["sUnitName"]);
                    // Rate is always set to 1; the weighted rate computed in the query's receipt
                    // subquery is not read.
                    decimal dRate = 1;
                    obj.Rate = dRate;
                    lst.Add(obj);
                }
                dr.Close();
                return lst.ToArray();
            }
            catch (Exception ex)
            {
                return null;
            }

        }
         /// <summary>
        /// Method used to cancel the PO
        /// </summary>
        /// <param name="objPurchaseOrderPostingStruct"></param>
        /// <param name="iPOId"></param>
        /// <param name="iMainProduct"></param>
        /// <param name="dProducedQty"></param>
        /// <param name="iOptionType"></param>
        /// <param name="sError"></param>
        /// <param name="objstatus"></param>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="iLogInId"></param>
        /// <param name="lstRec"></param>
        /// <returns></returns>
        public bool CancelPO(MRPPurchaseOrderPostingStructReplan objPurchaseOrderPostingStruct, int iPOId, int iMainProduct, decimal dProducedQty, int iOptionType, ref string sError, ref POCancelStatus objstatus, int iUserId, int iCompanyId, int iLogInId,List<MRPStockReservation> lstRec = null)
        {
            // Cancels an order and its hierarchy inside one ReadUncommitted transaction. It first
            // checks that the order has a variant and that no order has issues without receipts.
            // It then archives and deletes the stock reservations and the unissued requirement
            // rows, trims planned quantities to what was issued, deletes the schedules and flags
            // the orders cancelled. Depending on iOptionType it may post a voucher and re-reserve
            // stock. Any step that affects no rows rolls back and returns false with a message in
            // sError.
            Database dbConnection = null;

            DbConnection conn = null;
            DbTransaction dbTran = null;

            DbCommand dbCmd = null;
            dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);

            try
            {
                using (conn = dbConnection.CreateConnection())
                {
                    conn.Open();
                    dbTran = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    string str = string.Empty;
                    int iResult = 0;
                    int iIsStock = 0;
                    str = string.Format(@"select IsNull(iVaraintId,0) from tMrp_ProdOrder{0} where iProdOrderId={1}", FConvert.GetSuffix(iCompanyId), iPOId);
                    dbCmd = dbConnection.GetSqlStringCommand(str);
                    // iIsStock holds the order's variant id; an order without a variant returns
                    // false straight away, with no message and no change.
                    iIsStock = Convert.ToInt32(dbConnection.ExecuteScalar(dbCmd));
                    if (iIsStock > 0)
                    {
                        List<IdNamePair> lstStr = new List<IdNamePair>();
                        // Sums issued quantity per order of the hierarchy whose status is not 4.
                        // Only orders with at least one issue appear, because the join starts from
                        // tMRP_Issues. Like the other reads here, it runs outside dbTran.
                        str = string.Format(@"select isnull(Sum (isnull(fQuantity,0)),0) cnt,iProductionOrderID,sProdOrderNo from tMRP_Issues{0}   Issues
                                                   Inner Join tMrp_ProdOrder{0} ProdOrder On ProdOrder.iProdOrderId = Issues.iProductionOrderId And iOrderStatus <> 4
                                                   where iProductionOrderID in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))
												    Group By Issues.iProductionOrderId,sProdOrderNo", FConvert.GetSuffix(iCompanyId), iPOId);
                        dbCmd = dbConnection.GetSqlStringCommand(str);
                        IDataReader dr = dbConnection.ExecuteReader(dbCmd);
                        while (dr.Read())
                        {
                            lstStr.Add(new IdNamePair { ID = Convert.ToInt32(dr[1]), Tag = Convert.ToDouble(dr[0]), Name = Convert.ToString(dr[2]) });
                        }
                        bool bIssued = false;
                        dr.Close();
                        // An order that has issues but no WIP receipt rows blocks the cancel. Its
                        // number is added to objstatus.arrPOListIssued, and after the loop the
                        // method returns false so the caller can list every blocking order.
                        for (int i = 0; i < lstStr.Count; i++)
                        {
                            str = string.Format(@"Select Count(iProdOrder) From tMRP_WIPBody{0} Where iProdOrder ={1}", FConvert.GetSuffix(iCompanyId), lstStr[i].ID);
                            dbCmd = dbConnection.GetSqlStringCommand(str);
                            int iCount = Convert.ToInt32(dbConnection.ExecuteScalar(dbCmd));
                            if (iCount == 0)
                            {
                                objstatus.bIssued = true;
                                objstatus.arrPOListIssued.Add(lstStr[i].Name);
                                bIssued = true;
                            }
                        }
                        if (bIssued)
                        {
                            return false;
                        }
                        MRPStockReservation objStkRes = null;
                        // For option 2, the first type-3 reservation on the order's body rows is
                        // read, so its document type, reserving id and warehouse can be copied
                        // into the new reservation written after the voucher is posted.
                        if (iOptionType == 2)
                        {
                            str = string.Format(@"Select iReservType,iDocumentType,iReserveBy,iReserveType,iReserveID,iProductID,fQuantity, iDate,iLocation,bReservationType,iReserveDate,iWareHouseId From mMRP_StkReserve{0} where iReserveType = 3 And iReserveId in
                                    (Select iMasterID From tMrp_ProdOrderBody{0} where iProdOrderId ={1})", FConvert.GetSuffix(iCompanyId), iPOId);
                            dbCmd = dbConnection.GetSqlStringCommand(str);
                            dr = dbConnection.ExecuteReader(dbCmd);
                            if (dr.Read())
                            {
                                objStkRes = new MRPStockReservation();
                                objStkRes.iReservationType = 0;
                                objStkRes.iDocumentType = Convert.ToInt32(dr["iDocumentType"]);
                                objStkRes.iReserveBy = Convert.ToInt32(dr["iReserveBy"]);
                                objStkRes.iReserveType = Convert.ToInt32(dr["iReserveType"]);
                                objStkRes.iReserveID = Convert.ToInt32(dr["iReserveID"]);
                                objStkRes.iProductID = Convert.ToInt32(dr["iProductID"]);
                                objStkRes.Date = new FDateTime(Convert.ToInt32(dr["iDate"]), MRPGlobal.m_objCalType).DateTime;
                                objStkRes.Date1 = new FDateTime(Convert.ToInt32(dr["iReserveDate"]), MRPGlobal.m_objCalType).DateTime;
                                objStkRes.iWarehouseID = Convert.ToInt32(dr["iWareHouseId"]);
                            }
                            dr.Close();
                        }
                        // Copies into tCore_ReservedStockDel the reserved-stock rows linked,
                        // through the PDR reservation link, to issue-to-production rows of the
                        // hierarchy that have no matching issue and have bReserveOrRelease = 0.
                        // This copy must run before the matching delete below, which uses the same
                        // condition.
                        str = string.Format(@" insert into tCore_ReservedStockDel{0}
                                    select * from tCore_ReservedStock{0} where iReqTransactionId in (
                                    select iPDRSTRId from tMRP_PDRStockReservationLink{0} where iPDRId in(Select iPDRId From tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iProdOrderId in 
                                    (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) And
                                    iIssToProdId not in (select iIssueId from tMRP_Issues{0} where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))))) and bReserveOrRelease = 0", FConvert.GetSuffix(iCompanyId), iPOId);
                        dbCmd = dbConnection.GetSqlStringCommand(str);

                        iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);

                        // Archives the document-type-4 reservations made by the hierarchy's
                        // issue-to-production rows; the next statement is appended to the same
                        // batch.
                        str = string.Format(@"insert into mMRP_StkReserveDel{0}
                        select *  From mMRP_StkReserve{0} where iDocumentType = 4 And iReserveBy in (Select iPDRID From tMRP_IssueToProduction{0}
                        where iProdOrderId in  (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}') ))", FConvert.GetSuffix(iCompanyId), iPOId);

                        // Adds the archive of the type-3 reservations on the hierarchy's body
                        // rows, so both reservation kinds are copied in one command before they
                        // are deleted.
                        str += string.Format(@"insert into mMRP_StkReserveDel{0}
                        select * From mMRP_StkReserve{0} where iReserveType = 3 And iReserveId in (Select iMasterID From tMrp_ProdOrderBody{0}
                        where iProdOrderId in  (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}') ))", FConvert.GetSuffix(iCompanyId), iPOId);
                        dbCmd = dbConnection.GetSqlStringCommand(str);
                        iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);

                        // Deletes the reserved-stock rows just archived, using the identical
                        // condition so exactly the copied rows go.
                        str = string.Format(@"delete from tCore_ReservedStock{0} where iReqTransactionId in (
                                    select iPDRSTRId from tMRP_PDRStockReservationLink{0} where iPDRId in(Select iPDRId From tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iProdOrderId in 
                                    (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) And
                                    iIssToProdId not in (select iIssueId from tMRP_Issues{0} where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))))) and bReserveOrRelease = 0", FConvert.GetSuffix(iCompanyId), iPOId);
                        dbCmd = dbConnection.GetSqlStringCommand(str);
                        iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);

                        str = string.Empty;
                        // Deletes the two reservation kinds archived above. ExecuteNonQuery
                        // returns the rows affected across both statements, and that total decides
                        // whether cancelling continues.
                        str = string.Format(@"Delete From mMRP_StkReserve{0} where iDocumentType = 4 And iReserveBy in (Select iPDRID From tMRP_IssueToProduction{0}
                         where iProdOrderId in  (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}') ))", FConvert.GetSuffix(iCompanyId), iPOId);
                        str += string.Format(@"Delete From mMRP_StkReserve{0} where iReserveType = 3 And iReserveId in (Select iMasterID From tMrp_ProdOrderBody{0}
                                       where iProdOrderId in  (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))", FConvert.GetSuffix(iCompanyId), iPOId);
                        dbCmd = dbConnection.GetSqlStringCommand(str);
                        iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);
                        // If neither reservation kind had rows, the cancel stops with "Problem in
                        // Stock Delete" and everything archived or deleted so far is rolled back.
                        if (iResult > 0)
                        {
                            // Archives, into the matching Del tables, the dependent-requirement
                            // links, dependent requirements, planned dependent requirements,
                            // issue-to-production rows and PDR reservation links that belong to
                            // issue-to-production rows with no issue. Issued rows are left alone.
                            str = string.Format(@"insert into tMRP_DepReqLinksDel{0}  
                            select *   from  tMRP_DepReqLinks{0} where iDRID in (
                            select iDRId  From tMRP_DependentRequirements{0} where  iPDRID in
                            (Select iPDRId From tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iIssToProdId not in 
                            (select iIssueId from tMRP_Issues{0} where iProdOrderId in (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))))))

                            insert into tMRP_DependentRequirementsDel{0}
                            select * from tMRP_DependentRequirements{0} where iPDRID in (Select iPDRId From tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iIssToProdId not in 
                            (select iIssueId from tMRP_Issues{0} where iProdOrderId in ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))
                            and iProdOrderId in  (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))))
                            insert into tMRP_PlannedDependentRequirementDel{0}
                            select * from tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iIssToProdId not in 
                            (select iIssueId from tMRP_Issues{0} where iProdOrderId in (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))
							and iProdOrderId in  (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))

                            insert into tMRP_IssueToProductionDel{0}
                            select * from tMRP_IssueToProduction{0} where iIssToProdId not in (select iIssueId from tMRP_Issues{0} where iProductionOrderId in (
                            Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))) 
                            and iProdOrderId in  (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))

                            insert into tMRP_PDRStockReservationLinkDel{0} 
                            select * from tMRP_PDRStockReservationLink{0} where iPDRId in(
                            Select iPDRId From tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iProdOrderId in 
                            ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) And
                            iIssToProdId not in (select iIssueId from tMRP_Issues{0} where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))))
                                   ", FConvert.GetSuffix(iCompanyId), iPOId);

                            dbCmd = dbConnection.GetSqlStringCommand(str);
                            iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);

                            // Deletes the archived requirement rows child first. Links and
                            // dependent requirements go before the planned requirements their
                            // subqueries read, and the issue-to-production rows go last because
                            // every other condition is built from them.
                            str = string.Format(@"
                            delete  from tMRP_DepReqLinks{0} where iDRID in (
                            select iDRId  From tMRP_DependentRequirements{0} where  iPDRID in
                            (Select iPDRId From tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iProdOrderId in 
                            ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) And
                            iIssToProdId not in (select iIssueId from tMRP_Issues{0} where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))))))

                            Delete From tMRP_DependentRequirements{0} where iPDRID in (Select iPDRId From tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iProdOrderId in ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) And 
                            iIssToProdId not in 
                            (select iIssToProdId from tMRP_Issues{0} where iProductionOrderiD in (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))))

                            delete from tMRP_PDRStockReservationLink{0} where iPDRId in(
                            Select iPDRId From tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iProdOrderId in 
                            ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) And
                            iIssToProdId not in (select iIssueId from tMRP_Issues{0} where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))))


                            delete from tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRID from tMRP_IssueToProduction{0} where iProdOrderId in ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) And 
                            iIssToProdId not in 
                            (select iIssToProdId from tMRP_Issues{0} where iProductionOrderiD in (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))))

                            delete from tMRP_IssueToProduction{0} where iProdOrderId  in ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) And
                            iIssToProdId not in (select iIssToProdId from tMRP_Issues{0} where iProdOrderId in (
                            Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))  ", FConvert.GetSuffix(iCompanyId), iPOId);
                            dbCmd = dbConnection.GetSqlStringCommand(str);
                            iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);

                            // Sets each remaining planned requirement to the smaller of its
                            // quantity and the quantity issued against it: planned 10 with 4
                            // issued becomes 4, and with 12 issued it stays 10. When nothing was
                            // issued, IssQty is NULL, the comparison is not true, and the quantity
                            // stays as it is.
                            str = string.Format(@"Update tMRP_PlannedDependentRequirement{5} Set fQuantity = CASE WHEN IssQty < tMRP_PlannedDependentRequirement{5}.fQuantity then IssQty ELSE tMRP_PlannedDependentRequirement{5}.fQuantity END From tMRP_IssueToProduction{5} ISP
                                                    Left join (Select  Sum(Issues.fQuantity) IssQty,iIssToProdId From tMRP_Issues{5} Issues Group By iIssToProdId) Iss On Iss.iIssToProdId = ISP.iIssToProdId
                                                    Left join (select dQty,iProductId from fMRP_GetBOMVariantWithAlternate ({1},{2},{3},1,1,2) )BOM on BOM.iProductId=ISP.iProductID
                                                    Where tMRP_PlannedDependentRequirement{5}.iPDRId =ISP.iPDRID And ISP.iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{5}('{0}'))", iPOId, iMainProduct, dProducedQty, iIsStock, DateTime.Now.ToShortDateString(), FConvert.GetSuffix(iCompanyId));
                            dbCmd = dbConnection.GetSqlStringCommand(str);
                            iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);

                            // The issue count lets an order hierarchy with no issues at all go on
                            // to the schedule delete even when the quantity update above touched
                            // no rows.
                            str = string.Format(@"select count(*) IssuesCnt from tMRP_Issues{0} where iProductionOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}') )", FConvert.GetSuffix(iCompanyId), iPOId);
                            dbCmd = dbConnection.GetSqlStringCommand(str);
                            int iIssues = Convert.ToInt32(dbConnection.ExecuteScalar(dbCmd));

                            if (iResult > 0 || iIssues == 0)
                            {
                                // Deletes the allocation details and then the allocation headers
                                // of every schedule in the hierarchy. If no allocation rows exist,
                                // nothing is deleted and the cancel stops with "Problem in
                                // Schedules Update".
                                str = string.Format(@"delete FROM tMrp_AllocDetails{0} where   iScheduleId in (select iScheduleId from tMrp_ProdOrder{0}  where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')))
                                delete FROM tMrp_AllocHeader{0} where iScheduleId in (select iScheduleId from tMrp_ProdOrder{0}  where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}')) )", FConvert.GetSuffix(iCompanyId), iPOId);
                                dbCmd = dbConnection.GetSqlStringCommand(str);
                                iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);
                                if (iResult > 0)
                                {
                                    // Marks every order in the hierarchy cancelled with status 4
                                    // and stamps iCancelDate with today's date in integer form.
                                    // The landing queries then show these orders as "Cancelled",
                                    // because bCancelled is checked before the status.
                                    str = string.Format(@"Update tMrp_ProdOrder{0} Set bCancelled =1, iOrderStatus = 4,iCancelDate ={2}  where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))
                                update tMrp_ProdOrder{0} Set bCancelled =1, iOrderStatus = 4 where  iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}'))", FConvert.GetSuffix(iCompanyId), iPOId, Date.DateToInt(DateTime.Now));
                                    dbCmd = dbConnection.GetSqlStringCommand(str);
                                    iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);
                                    if (iResult > 0)
                                    {
                                        // Option 2 posts a voucher through PostingToFocus8; option
                                        // 3 writes a new reservation from lstRec; any other option
                                        // commits the cancel without either.
                                        if (iOptionType == 2)
                                        {
                                            List<long> TransIds = new List<long>();
                                            var Vps = PostingToFocus8(objPurchaseOrderPostingStruct, ref sError, iLogInId, iCompanyId, ref TransIds);
                                            if (Vps.Posted)
                                            {
                                                // On a successful post, a reservation row is
                                                // inserted that points at the first transaction id
                                                // from the voucher and carries the product and
                                                // quantity of the first purchase line. It reuses the
                                                // document type, reserving id, dates and warehouse
                                                // taken from objStkRes.
                                                str = string.Format(@"Insert into mMRP_StkReserve{9} Values (0,{0},{1},{2},{3},{4},{5},'{6}',0,0,'{7}',{8})", objStkRes.iDocumentType, objStkRes.iReserveBy, 1, Vps.TransIds[0], objPurchaseOrderPostingStruct.arrPurchaseOrderData[0].iProductID, objPurchaseOrderPostingStruct.arrPurchaseOrderData[0].dQty, objStkRes.iDate, objStkRes.iDate1, objStkRes.iWarehouseID, FConvert.GetSuffix(iCompanyId));
                                                dbCmd = dbConnection.GetSqlStringCommand(str);
                                                iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);

                                                dbTran.Commit();
                                            }
                                            else
                                            {
                                                // A failed post rolls back the whole cancel, and
                                                // sError takes the first message from the posting
                                                // status.
                                                dbTran.Rollback();
                                                sError = Vps.Messages[0].ToString();
                                                return false;
                                            }
                                        }
                                        else if (iOptionType == 3)
                                        {
                                            // Writes a type-3 reservation from the first entry of
                                            // lstRec, naming the columns explicitly, and commits
                                            // the cancel.
                                            str = string.Format(@"Insert into mMRP_StkReserve{9}(iReservType,IDocumentType,iReserveBy,iReserveType,iReserveID,iProcuctID,fQuantity,iDate,iLocation,bReservationType,iReserveDate,iWareHouseId) Values (0,{0},{1},{2},{3},{4},{5},{6},0,0,{7},{8})", lstRec[0].iDocumentType, lstRec[0].iReserveBy, 3, lstRec[0].iReserveID, lstRec[0].iProductID, lstRec[0].dQuantity, lstRec[0].iDate, lstRec[0].iDate1, lstRec[0].iWarehouseID, FConvert.GetSuffix(iCompanyId));
                                            dbCmd = dbConnection.GetSqlStringCommand(str);
                                            iResult = dbConnection.ExecuteNonQuery(dbCmd, dbTran);
                                            dbTran.Commit();
                                        }
                                        else
                                        {
                                            dbTran.Commit();
                                        }
                                    }
                                    else
                                    {
                                        sError = "Problem in Production Order Status Update";
                                        dbTran.Rollback();
                                        return false;
                                    }
                                }
                                else
                                {
                                    sError = "Problem in Schedules Update";
                                    dbTran.Rollback();
                                    return false;
                                }
                            }
                            else
                            {
                                sError = "Problem in PDR Data Update";
                                dbTran.Rollback();
                                return false;
                            }
                        }
                        else
                        {
                            sError = "Problem in Stock Delete";
                            dbTran.Rollback();
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                // Reached after a commit in every successful path; the early returns above have
                // already rolled back or never written anything.
                return true;
            }
            catch (Exception ex)
            {
                // The rollback is skipped when the transaction has already finished (its
                // Connection is then null), for example when the failure comes after a commit.
                if (dbTran != null && dbTran.Connection != null)
                {
                    dbTran.Rollback();
                }
                sError = ex.Message;
                return false;
            }
            finally
            {
                // conn was created by the using block above, so the connection is closed here even
                // when a return or exception leaves the try early.
                conn.Close();
            }

        }

        /// <summary>
        /// Method used to post to focus8
        /// </summary>
        /// <param name="objPurchaseOrderPostingStruct"></param>
        /// <param name="sError"></param>
        /// <param name="iLogInId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="TransIds"></param>
        /// <returns></returns>
        public Focus.Transactions.DataStructs.VoucherPostStatus PostingToFocus8(MRPPurchaseOrderPostingStructReplan objPurchaseOrderPostingStruct, ref string sError, int iLogInId, int iCompanyId, ref List<long> TransIds)
        {
            // Builds one voucher from the purchase-order structure and posts it through
            // Focus.Transactions. It returns the posting status and, when posted, stores the
            // voucher number on the structure and the posted transaction ids in TransIds.
            try
            {
                Focus.Transactions.BL.Transactions tran = new Focus.Transactions.BL.Transactions();
                Focus.Transactions.DataStructs.Transaction objTransaction = new Focus.Transactions.DataStructs.Transaction();
                objTransaction.Header = new Focus.Transactions.DataStructs.TransHeader();
                objTransaction.Header.CreatedByUser = objPurchaseOrderPostingStruct.strUser;
                // Created, modified and voucher dates are all today in the shared calendar type,
                // and the created time is the current time. DocNo is left empty and the voucher
                // type comes from iPostingVoucherType.
                objTransaction.Header.CreatedDate = new Date().GetToday(MRPGlobal.m_objCalType).Value;
                objTransaction.Header.CreatedTime = (int)Time.Now;
                objTransaction.Header.ModifiedDate = objTransaction.Header.CreatedDate;
                objTransaction.Header.ModifiedTime = objTransaction.Header.CreatedTime;
                objTransaction.Header.Date = objTransaction.Header.CreatedDate;
                objTransaction.Header.DocNo = "";
                objTransaction.Header.EditingLocation = 0;
                objTransaction.Header.EnteredBy = iLogInId;
                objTransaction.Header.ModifiedBy = iLogInId;
                objTransaction.Header.ModifiedByUser = objPurchaseOrderPostingStruct.strUser;
                objTransaction.Header.ModifiedDiffLoc = false;
                objTransaction.Header.ProductionSize = 0;
                objTransaction.Header.VoucherType = objPurchaseOrderPostingStruct.iPostingVoucherType;

                List<Focus.Transactions.DataStructs.TransBody> body = new List<Focus.Transactions.DataStructs.TransBody>();
                Focus.Transactions.DataStructs.TransBody objTransBody = null;

                // One body line is made per entry in arrPurchaseOrderData. arrFocusBodyTags, when
                // present, must hold a tag list at the same index for each line.
                for (int i = 0; i < objPurchaseOrderPostingStruct.arrPurchaseOrderData.Length; i++)
                {
                    objTransBody = new Focus.Transactions.DataStructs.TransBody();

                    List<Focus.Common.DataStructs.IdNamePair> tags = new List<Focus.Common.DataStructs.IdNamePair>();
                    if (objPurchaseOrderPostingStruct.arrFocusBodyTags != null)
                        for (int j = 0; j < objPurchaseOrderPostingStruct.arrFocusBodyTags[i].Count; j++)
                        {
                            // A body tag whose master type equals iFATag or iInvTag fills the
                            // dedicated field, master type -2 supplies the line's due date, and
                            // any other tag is kept in the generic tag list.
                            if (objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].iMasterType == objPurchaseOrderPostingStruct.iFATag)
                            {
                                objTransBody.FATag = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].FieldValue;
                            }
                            else if (objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].iMasterType == objPurchaseOrderPostingStruct.iInvTag)
                            {
                                objTransBody.InvTag = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].FieldValue;
                            }
                            else if (objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].iMasterType == -2)
                            {
                                objTransBody.DueDate = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].FieldValue;
                            }
                            else
                            {
                                Focus.Common.DataStructs.IdNamePair tag = new Focus.Common.DataStructs.IdNamePair();
                                tag.ID = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].iMasterType;
                                tag.Tag = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].FieldValue;
                                tags.Add(tag);
                            }
                        }
                    if (objPurchaseOrderPostingStruct.arrFocusHeaderTags != null)
                    {

                        // Header tags are applied to every line after that line's body tags, so a
                        // header FA or inventory tag overwrites one set from the body tags. Header
                        // tags have no due-date case.
                        for (int j = 0; j < objPurchaseOrderPostingStruct.arrFocusHeaderTags.Length; j++)
                        {
                            if (objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].iMasterType == objPurchaseOrderPostingStruct.iFATag)
                            {
                                objTransBody.FATag = objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].FieldValue;
                            }
                            else if (objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].iMasterType == objPurchaseOrderPostingStruct.iInvTag)
                            {
                                objTransBody.InvTag = objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].FieldValue;
                            }
                            else
                            {
                                Focus.Common.DataStructs.IdNamePair tag = new Focus.Common.DataStructs.IdNamePair();
                                tag.ID = objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].iMasterType;
                                tag.Tag = objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].FieldValue;
                                tags.Add(tag);
                            }
                        }
                    }
                    objTransBody.Tags = tags.ToArray();
                    // The vendor goes into Book, and unit, quantity, product and original rate go
                    // into the Sales part of the line.
                    objTransBody.Book = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].iVendorID;
                    objTransBody.Sales = new Focus.Transactions.DataStructs.TransSales();
                    objTransBody.Sales.Unit = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].iUnitID;
                    objTransBody.Sales.Quantity = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].dQty;
                    objTransBody.Sales.Product = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].iProductID;
                    objTransBody.Sales.OrigRate = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].dRate;

                    body.Add(objTransBody);
                }
                objTransaction.BodyData = body.ToArray();
                tran.bInfPresent = true;
                Focus.Transactions.DataStructs.VoucherPostStatus status = tran.PostVoucherWithTrans(objTransaction, objPurchaseOrderPostingStruct.iLogId, iCompanyId, iLogInId,ref sError, false, false);

                if (status.Posted)
                {
                    objPurchaseOrderPostingStruct.sVoucherNo = status.VoucherNo;
                    TransIds = status.TransIds.ToList();
                    return status;
                }

                return status;
            }
            catch (Exception ex)
            {
                // The two connection-related failure texts are reported to the caller as an
                // expired session asking for a new login; any other exception passes its own
                // message through. In both cases a new, empty status object is returned.
                if (ex.Message.Contains("Unable to connect to the remote server"))
                    sError = "Your session has been expired Please Relogin";
                else if (ex.Message.Contains("Server was unable to process request"))
                    sError = "Your session has been expired Please Relogin";
                else
                    sError = ex.Message;
                return new Focus.Transactions.DataStructs.VoucherPostStatus();
            }
        }
        /// <summary>
        /// Method used to get the process data details
        /// </summary>
        /// <param name="iProdOrderId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public List<IdNamepair> GetProcessData(long iProdOrderId, int iCompanyId)
        {
            // Lists the processes on the routing assigned to the order, one IdNamepair per routing
            // node with the process id and name. The routing and process tables carry no company
            // suffix. An order without a routing, or any error, gives an empty list.
            try
            {
                List<IdNamepair> lstPData = new List<IdNamepair>();
                Database dbConnection;
                DbCommand dbCmd = null;
                IDataReader dr = null;
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                string strRetYearSql = string.Format(@"select RN.iProcessId,Process.sName ProcessName from tMrp_ProdOrder{0} Prod
                                            inner join mMRP_RoutingHeader RH on RH.iRoutingId = Prod.iRoutingId
                                            inner join mMRP_RoutingNodes RN on RN.iHeaderId = RH.iRoutingId
                                            inner join mMrp_Process Process on Process.iMasterId = RN.iProcessId
                                            where iProdOrderId = {1}", FConvert.GetSuffix(iCompanyId), iProdOrderId);
                dbCmd = dbConnection.GetSqlStringCommand(strRetYearSql);
                dbCmd.CommandTimeout = 0;
                dr = dbConnection.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    IdNamepair objIdNamepair = new IdNamepair();
                    objIdNamepair.ID = Convert.ToInt32(dr["iProcessId"]);
                    objIdNamepair.Name = Convert.ToString(dr["ProcessName"]);
                    lstPData.Add(objIdNamepair);
                }
                dr.Close();
                return lstPData;
            }
            catch (Exception ex)
            {
                return new List<IdNamepair>();
            }

        }
        /// <summary>
        /// Method used to Update To Basic Production
        /// </summary>
        /// <param name="iProdOrderId"></param>
        /// <param name="iProcessId"></param>
        /// <param name="dJobRate"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public bool UpdateToBasicProduction(long iProdOrderId, int iProcessId, decimal dJobRate, int iCompanyId)
        {
            // Moves an order to basic production and records a job rate for one of its processes.
            // Clearing bMRPOrder means CheckProductionOrderPlanningStatus no longer reports the
            // order, and CloseMRPProductionOrder treats it as non-MRP2.
            try
            {
                Database dbConnection;
                DbCommand dbCmd = null;
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                string strRetYearSql = string.Format(@"update tMrp_ProdOrder{1} set iMRPType=1 ,bMRPOrder=0 where iProdOrderId={0}",
                    iProdOrderId, FConvert.GetSuffix(iCompanyId));
                dbCmd = dbConnection.GetSqlStringCommand(strRetYearSql);
                dbCmd.CommandTimeout = 0;
                // The header update and the job-rate write are separate commands with no
                // transaction between them. If the second fails, the header change stays and the
                // method returns false.
                dbConnection.ExecuteNonQuery(dbCmd);
                strRetYearSql = string.Empty;
                 // Upserts the rate: the existing row for this order and process is updated if
                 // found, otherwise a new one is inserted, so each order-process pair keeps one
                 // row. mExt_ProductionProcessOutSource has no company suffix and must already
                 // exist, as created by CreateTableForConvertJobOrderScreen.
                 strRetYearSql = string.Format(@"if exists(select * from mExt_ProductionProcessOutSource where iProductionOrderId = {0} and iProcessId = {1})
                                            begin
                                            update mExt_ProductionProcessOutSource set dJobRate = {2} where iProductionOrderId = {0} and iProcessId = {1}
                                            end
                                            else 
                                            begin
                                            insert into mExt_ProductionProcessOutSource(iProductionOrderId,iProcessId,dJobRate) values ({0},{1},{2})
                                            end", iProdOrderId,iProcessId,dJobRate);
                dbCmd = dbConnection.GetSqlStringCommand(strRetYearSql);
                dbCmd.CommandTimeout = 0;
                dbConnection.ExecuteNonQuery(dbCmd);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        /// <summary>
        /// Method used to Create Table For Convert Job Order Screen
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public bool CreateTableForConvertJobOrderScreen(int iCompanyId)
        {
            try
            {
                Database dbConnection;
                DbCommand dbCmd = null;
                dbConnection = DatabaseWrapper.GetDatabase(iCompanyId);
                // Creates the two extension tables only when sys.tables does not already list
                // them, so calling this again leaves existing tables and their rows untouched.
                // Neither table name carries the company suffix, so one copy serves every company
                // in the database.
                string strRetYearSql = string.Format(@"if not exists (select name from sys.tables where name = 'mExt_ProductionOrderSaving')
                                                Begin
                                                create Table mExt_ProductionOrderSaving
                                                ( 
                                                    id int identity(1,1),
                                                    iProductionOrderId bigint,
                                                    iProcessId int,
                                                    bFromIssues bit,
                                                    dJobRate decimal(18,6)                                                    
                                                )
                                                end

                                                if not exists (select name from sys.tables where name = 'mExt_ProductionProcessOutSource')
                                                Begin
                                                create Table mExt_ProductionProcessOutSource
                                                ( 
                                                  id int identity(1,1),
                                                  iProductionOrderId bigint,
                                                  iProcessId int,
                                                  dJobRate decimal(18,6)
                                                )
                                                end ");
                dbCmd = dbConnection.GetSqlStringCommand(strRetYearSql);
                dbCmd.CommandTimeout = 0;
                dbConnection.ExecuteNonQuery(dbCmd);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
    }
}
