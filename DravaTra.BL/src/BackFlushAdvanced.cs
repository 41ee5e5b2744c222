/*
 * Loads the data behind a production-order back-flush screen. It sends raw SQL through the
 * Enterprise Library Database API to the database picked for a company.
 * GetIssuesAndReceiptsBackFlush runs one batch that resolves the root of the given order, gathers
 * its in-progress order hierarchy in a temp table and returns two result sets, which it maps in
 * order into the header and body arrays of one MRP2BackFlushData. GetLastProcessInfo runs a short
 * routing query for one order and keeps the values of the final row read. Neither method holds
 * state between calls, and each opens its own reader and closes it once every row has been read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using System.Data.Common;
using System.Data;


namespace DravaTra.BL
{
   /// <summary>
   /// Loads back-flush data for production orders in one database round trip per call. Each method
   /// takes the company id to pick the database through DatabaseWrapper.
   /// </summary>
   public class BackFlushAdvanced
    {

       /// <summary>
       /// This method gets all the Back Flush Advanced's Process Details
       /// </summary>
       /// <param name="iProductionorderId"></param>
       /// <param name="iCompanyId"></param>
       /// <returns></returns>
        public MRP2BackFlushData GetIssuesAndReceiptsBackFlush(long iProductionorderId, int iCompanyId)
        {


            Database db;
            DbCommand cmd = null;
            // The database is chosen from the company id on every call, so the same batch runs
            // against whichever company database the caller names.
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string sCommandText = string.Empty;
            // The result is created up front, but its arrays are set only after both result sets
            // have been read, so a successful return carries both arrHeader and arrBody.
            MRP2BackFlushData BackFPData = new MRP2BackFlushData();
            // Despite its type name, this list holds the header rows of the first result set,
            // which end up in arrHeader.
            List<MRPReceiptsGrid> arrIssueToProductionGrid = new List<MRPReceiptsGrid>();
            // Holds the material rows read from every result set after the first, which end up in
            // arrBody.
            List<MRPIssuesBodyGrid> arrBody = new List<MRPIssuesBodyGrid>();

            // The batch first maps the given id to its root order through
            // fMRP_GetMainProductionOrderId_0 and keeps the id itself when that function returns
            // 0. Because @bCallingType is declared as 0, #ProductionHierrarchy is filled from
            // fMrp_GetCompleteProductionHierarchy_0 with orders whose status is 2 or 3, and @Count
            // holds the number of rows inserted. A WHILE loop then joins their master ids with
            // commas in identity order, so ids 10, 11 and 12 give '10,11,12'. With no rows the
            // list stays empty.
            try
            {

                // The first SELECT yields one header row per non-outsourced order in the hierarchy
                // and per routing output of its schedule, joined only to its main-product body
                // line. Quantity sums the partially released quantities. ReceivedQuantity is
                // produced minus QC rejected minus QC consumed, each null taken as 0, so produced
                // 100, rejected 5 and consumed 2 give 93. IssuingWareHouse and ReceivingWarehouse
                // are both fed by the constant 0, and so is iWIPAccount. Rows are sorted by
                // hierarchy level, and {0} becomes the production order id.
                sCommandText = string.Format(@" DECLARE  @ID INT={0}     
                                DECLARE @bCallingType BIT = 0
                                DECLARE @ProdID int
                                 Select @ProdID = dbo.fMRP_GetMainProductionOrderId_0(@ID)
                                if @ProdID = 0
                                BEGIN
                                SET @ProdID = @ID
                                END
                                --print @ProdID
                                DECLARE @DaysBefore INT = 0, @WarehouseId INT = 0
                                DECLARE @bWareHouseWise BIT = 0
                                DECLARE @bDoNotIncludeScrap BIT = 0
                                DECLARE @iStockAccount int = 0
                                CREATE TABLE #ProductionHierrarchy (Id int IDENTITY(1,1),master_id INT,  Quantity DECIMAL(20,9),lvl INT,iMainProductId int,MainProdID int)
                                DECLARE @Count  INT
                                SET @Count = 0
                                if @bCallingType = 0
                                BEGIN
                                INSERT INTO #ProductionHierrarchy  SELECT Master_Id,Quantity,lvl,MaterialID,MainProdID FROM fMrp_GetCompleteProductionHierarchy_0(@ProdID) WHERE OrderStatus >= 2 and  OrderStatus < 4               
                                SET @Count = @@ROWCOUNT
                                END                
                                ELSE                
                                BEGIN
                                INSERT INTO #ProductionHierrarchy  SELECT iProdOrderId, fQuantity,0,iItem,0 FROM tMrp_ProdOrderBody_0 WHERE iProdOrderId=@ID and bMainProduct=1                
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

       
		Select [Select],ID,ParentID,iOrderStatus,MainProdId,lvl,StartDate,ProductionOrderQty,iItem,iWareHouseID,ReceivedQuantity,iWIPAccount,iProductId,dQtyProduced,iFPONo,Name,Quantity,ProductName,ProductCode,--CanIssueOn,
		BatchNo,0 BatchExpiryDate,RMA,NoRMA                 
		,iProcessId,ReceivingWarehouse IssuingWareHouse,ReceivingWarehouse, iWorkCenter ,iProcessMasterId  
        From                  
        (                  
				select 
				cast(0 as bit) [Select], ProductionHierrarchy.Master_Id as ID,ProductionHierrarchy.MainProdId, ProdOrder.iOrderStatus,ProdOrder.sProdOrderNo as Name,ProdOrder.iMainProdId as ParentID,ProductionHierrarchy.lvl, convert(varchar, ProdOrder.iStartDate,105) StartDate,                               
				Sum(PartialReleasedPO.fQuantity) Quantity, vmCore_Product.sName ProductName, vmCore_Product.sCode ProductCode ,(isnull(ProdOrderBody.fQtyProduced,0) - isnull(ProdOrderBody.fQCRejectedQty,0) - isnull(ProdOrderBody.fQCConsumeQty,0) ) as ReceivedQuantity,                 
				ProdOrderBody.iItem ,0 iWIPAccount, vmCore_Product.iMasterId  iProductId,isnull(ProdOrderBody.fQtyProduced,0) dQtyProduced,ProdOrder.iProdOrderId iFPONo--,  DATEADD(DAY, -100 ,ProdOrder.iStartDate) as CanIssueOn      
				, ISNULL(ProdOrder.iWareHouseID,0) iWareHouseID, v_warehouse.bGroup ,'' as BatchNo,'' as RMA,'' as NoRMA                  
				,ProdOrderBody.fQuantity as ProductionOrderQty ,-1 Eoff,iProcessId,0 IssuingWareHouse,0 ReceivingWarehouse, iWorkCenter,RD.iProcessMasterId                  
				from 
				(Select Master_Id,lvl,MainProdId from #ProductionHierrarchy) ProductionHierrarchy                 
				inner join tMrp_ProdOrder_0 ProdOrder on ProductionHierrarchy.Master_Id=ProdOrder.iProdOrderId                                     
				inner join tMrp_ProdOrderBody_0 ProdOrderBody on ProdOrder.iProdOrderId=ProdOrderBody.iProdOrderId  and  ProdOrderBody.bMainProduct=1                                    
				Inner Join (Select RO.iBodyId iProcessId,iProductId ,iHeaderId RoutingId , 0 IssuingWareHouse,0 ReceivingWarehouse,RN.iWorkCenterId iWorkCenter,tMrp_AllocHeader.iScheduleId,RN.iProcessId iProcessMasterId From mMRP_RoutingNodes RN   
				Inner Join mMRP_RoutingOutput RO on RN.iBodyId = RO.iBodyId  
				Inner join tMrp_AllocHeader_0 tMrp_AllocHeader On tMrp_AllocHeader.iRoutingId = Rn.iHeaderId  
				Inner Join tMrp_AllocDetails_0 tMrp_AllocDetails On tMrp_AllocDetails.iScheduleId = tMrp_AllocHeader.iScheduleId and tMrp_AllocDetails.iNodeNo = RN.iNodeSeq  
				inner join muMrp_WorkCenter wc on wc.iMasterId=RN.iWorkCenterId  
				) as RD On RD.RoutingId = iRoutingID --And RD.iProductId = iItem 
				And RD.iScheduleId = ProdOrder.iScheduleID  
				inner join tMRP_PartialReleasedProdOrd_0 PartialReleasedPO on ProdOrder.iProdOrderId = PartialReleasedPO.iProdOrderId                          
				left outer join mCore_Warehouse v_warehouse on ProdOrder.iWareHouseID = v_warehouse.iMasterId                  
				Left Outer Join vmCore_Product on RD.iProductId = vmCore_Product.iMasterId                  
				where ProdOrder.bOutSource = 0                      
				Group By ProductionHierrarchy.Master_Id,ProductionHierrarchy.MainProdId ,ProdOrder.iOrderStatus,ProdOrder.sProdOrderNo ,iWIPAccount,                         
				ProdOrder.iMainProdId ,ProductionHierrarchy.lvl, ProdOrder.iStartDate ,ProdOrderBody.fQuantity,vmCore_Product.sName,         
				vmCore_Product.sCode ,isnull(ProdOrderBody.fQtyProduced,0),isnull(ProdOrderBody.fQCRejectedQty,0),isnull(ProdOrderBody.fQCConsumeQty,0),ProdOrder.iProdOrderId,                        
				ProdOrderBody.iItem, ISNULL(ProdOrder.iWareHouseID,0) ,v_warehouse.bGroup ,vmCore_Product.iMasterId,iProcessId ,IssuingWareHouse,ReceivingWarehouse,iWorkCenter,iProcessMasterId                  
                ) A                     
                                       
        order by lvl 

  

Select * From(
        Select CAST(0 AS bit) AS[Select],
        RoutingProcess.ProcessId, RoutingProcess.ProcessName,
        RoutingProcess.iProductId ProductId, Product.sName AS ProductName, Product.sCode ProductCode, 0.0 AS Rate,
        Case when RoutingProcess.bFixedQty = 0 then
                                        Case when  ISNULL(bNotExistsInBOM, 0) = 0 or #ProductionHierrarchy.iMainProductId = RoutingProcess.iProductId then
        Case when  ISNULL(RoutingProcess.bRoundOff,0) = 1 then
            (CEILING(Convert(float, RoutingProcess.RoutingBOMProduct)/CEILING(Convert(float, RoutingProcess.BomInput) ))
			* Convert(float, PartialReleasedPO.Qty))
        Else
            (Convert(float, RoutingProcess.RoutingBOMProduct)/CEILING(Convert(float, RoutingProcess.BomInput) )) * Convert(float, PartialReleasedPO.Qty) End
        Else
        --Added for If Item Not available in BOM and added as Intermediate in Routing Process
	        case when ISNULL(bNotExistsInBOM, 0) = 0  or (select iProductId from tMRP_IssueToProduction_0 where ISNULL(bNotExistsInBOM,0) = 1 and iIssToProdId = IssueToProduction.iIssToProdId) = RoutingProcess.iProductId then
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
        case when ISNULL(bNotExistsInBOM, 0) = 0  or (select iProductId from tMRP_IssueToProduction_0 where ISNULL(bNotExistsInBOM,0) = 1 and iIssToProdId = IssueToProduction.iIssToProdId) = RoutingProcess.iProductId then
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
        CAST(case when isnull(IssueToProduction.iIssToProdId, 0) = 0 then 1 else 0 end AS bit) AS NewRow ,CAST(case when isnull(IssueToProduction.iIssToProdId, 0) = 0 then 1 else 0 end AS bit) AS bIntermediate, Product.iDefaultReplenishment ProductionType, --IsNull(Product.ReplenishmentType, 0) AS ProductionType,
        IsNull(abs((Convert(float, SR1.Qty) / Convert(float, IssueToProduction.ActualQuantity)) * Convert(float, RoutingProcess.ProcessQuantity) * Convert(float, PartialReleasedPO.Qty)), 0.0000) as TotQty,
            Product.bDontMaintainStockbyBatch NoInvBatch,Product.bDoNotInputBin, --Product.NoInvBatch,
        @WarehouseId WarehouseID, ISNULL(iSpecificVendorID, -1) iSpecificVendorID, IsNull(IssueToProduction.iPDRID, 0) ReserveID,
        IsNull(PlannedDependentRequirements.iProdOrderId, @ProdID) as MainProdOrderID,
        sRefOrderNo as RefOrderNo, isnull(IssueToProduction.iIssToProdId, 0) IssToProdID, RoutingProcess.WorkCenterName,WorkCenterID,
        0 IssuingWarehouse
        --Case when @bWareHouseWise = 0 then 0 else  IssuingWarehouse End IssuingWarehouse
        , 0 DefaultStockAccount,
        --, isnull(case when isnull(prdet.PurchasesAc, 0) > 0 then isnull(prdet.PurchasesAc, 0)  when isnull(prdetParent.PurchasesAc, 0) > 0 Then isnull(prdetParent.PurchasesAc, 0)  else @iStockAccount End, 0) DefaultStockAccount,
        @bDoNotIncludeScrap bDoNotIncludeScrap, iNodeSeq, 0  CanIssueOn,isnull(IssueToProduction.iWareHouseID,0) InvTagValue,isnull(RoutingProcess.fTolerence,0) fTolerence,case when RoutingProcess.iAlternateOf > 0 then RoutingProcess.iAlternateOf else 0 end iAlternateOf,isnull(IssueToProduction.bEditedQuantity,0) bEditedQuantity,RoutingProcess.iProcessMasterId
        from
        (
			SELECT SUM(fQuantity) AS Qty, iProdOrderId FROM tMRP_PartialReleasedProdOrd_0 AS PartialOrder
			INNER JOIN #ProductionHierrarchy on PartialOrder.iProdOrderId= #ProductionHierrarchy.Master_Id 
			WHERE PartialOrder.bOutSourced = 0
			GROUP BY iProdOrderId
		) AS PartialReleasedPO
        INNER JOIN #ProductionHierrarchy on PartialReleasedPO.iProdOrderId= #ProductionHierrarchy.Master_Id                                
        INNER JOIN(
					Select * From dbo.fMRP_GetProcessWiseQuantityForITP_0(@sInValues)
					) as RoutingProcess on  RoutingProcess.ProductionOrderId = PartialReleasedPO.iProdOrderId
        LEFT JOIN(
					SELECT iProductId AS ProductId, SUM(ISNULL(fQuantity, 0)) AS ActualQuantity,
					ProdOrder.iProdOrderId, ProdOrder.iRoutingID, ProdOrder.iVaraintId, fScrapPercentage,
					iSpecificVendorID, IssueToProduction.iPDRID, IssueToProduction.iWareHouseID, IssueToProduction.iIssToProdId, 0 iSubProcess, ISNULL(bNotExistsInBOM, 0)   bNotExistsInBOM, ProdOrder.iStartDate
					,IssueToProduction.iUnitId,Unit.sName UnitName,ISNULL(IssueToProduction.bEditedQuantity,0) bEditedQuantity
					FROM tMRP_IssueToProduction_0 IssueToProduction
					INNER JOIN tMrp_ProdOrder_0 ProdOrder ON IssueToProduction.iProdOrderId = ProdOrder.iProdOrderId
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
		(
					Select iProductId, Sum(Res.fQuantity) Qty, PDR.iPDRId From tCore_ReservedStock_0 Res
					Inner Join tMRP_PDRStockReservationLink_0 PDRL On PDRL.iPDRSTRId = iReqTransactionId 
					Inner Join tMRP_PlannedDependentRequirement_0 PDR On PDR.iPDRId = PDRL.iPDRId
					where iResDocType =  3  and bReserveOrRelease = 0
					Group By iProductId, PDR.iPDRId
		) SR1 On IssueToProduction.ProductId = SR1.iProductId and IssueToProduction.iPDRID = SR1.iPDRId
        LEFT OUTER JOIN tMRP_PlannedDependentRequirement_0 PlannedDependentRequirements ON PlannedDependentRequirements.iPDRId = IssueToProduction.iPDRID
        LEFT OUTER JOIN(
						SELECT iProductionOrderiD, iProductId, SUM(fQuantity) AS IssuedQty, 0 IssueDate, iSubProcess, iIssToProdID
						FROM tMRP_Issues_0 Issues
						INNER JOIN #ProductionHierrarchy on Issues.iProductionOrderid= #ProductionHierrarchy.Master_Id
						WHERE(bJobWorker = 0)
						GROUP BY iProductionOrderiD, iProductId, iSubProcess, Issues.iIssToProdID
		) AS issues ON IssueToProduction.iIssToProdId = issues.iIssToProdID and RoutingProcess.ProcessId = issues.iSubProcess
UNION ALL
		SELECT
		CAST(0 AS bit) AS[Select],
		issues.iSubProcess ProcessId,
		RoutingProcess.ProcessName,
		IssueToProduction.ProductID ProductId, Product.sName AS ProductName, Product.sCode ProductCode, 0.0 AS Rate,
		ISNULL(issues.IssuedQty, 0) TotalQuantityToIssue, ISNULL(issues.IssuedQty, 0) AS IssuedQuantity, 0 RemainingQuantity,
		0.0 AS StockQuantity, 0.0 AS IssuingNow,
		'' AS Narration, isnull(IssueToProduction.iUnitId,0) AS iUnitId,
		isnull(IssueToProduction.UnitName,'') Units,  Product.bDontMaintainStocksByRMA NoRMA,
		0 IssueDate, IssueToProduction.iProdOrderId,
		0 as AllowableVariance,
		0 NewRow,0 bIntermediate,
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
		@bDoNotIncludeScrap bDoNotIncludeScrap, iNodeSeq, iStartDate,isnull(IssueToProduction.iWareHouseID,0) InvTagValue,0,0,0,RoutingProcess.iProcessMasterId
		FROM
			(
				SELECT SUM(fQuantity) AS Qty, iProdOrderId FROM tMRP_PartialReleasedProdOrd_0  PartialReleasedPO
				inner join #ProductionHierrarchy on PartialReleasedPO.iProdOrderId= #ProductionHierrarchy.Master_Id                 
				WHERE PartialReleasedPO.bOutSourced = 0
				GROUP BY iProdOrderId
			) AS PartialReleasedPO
		INNER JOIN #ProductionHierrarchy on PartialReleasedPO.iProdOrderId= #ProductionHierrarchy.Master_Id                                
		INNER JOIN
			(
					SELECT IssueToProduction.iProductId AS ProductId, SUM(ISNULL(IssueToProduction.fQuantity, 0)) AS ActualQuantity,
					IssueToProduction.iProdOrderId, ProdOrder.iRoutingID, ProdOrder.iVaraintId, fScrapPercentage,
					isnull(iSpecificVendorID, -1)iSpecificVendorID, isnull(IssueToProduction.iPDRID, 0)PDRID, IssueToProduction.iWareHouseID, IssueToProduction.iIssToProdId, iSubProcess, ISNULL(bNotExistsInBOM, 0) bNotExistsInBOM, 0 iStartDate --ProdOrder.iStartDate
					,IssueToProduction.iUnitId,Unit.sName UnitName
					FROM tMRP_IssueToProduction_0 IssueToProduction
					INNER JOIN tMrp_ProdOrder_0 ProdOrder on IssueToProduction.iProdOrderId = ProdOrder.iProdOrderId
					INNER JOIN tMRP_Issues_0 Issues on Issues.iIssToProdID = IssueToProduction.iIssToProdId
					INNER JOIN #ProductionHierrarchy on IssueToProduction.iProdOrderId= #ProductionHierrarchy.Master_Id
					left join vmCore_Units Unit on Unit.iMasterId = IssueToProduction.iUnitId
					WHERE
					ISNULL(bNotExistsInBOM, 0) = 1
					GROUP BY IssueToProduction.iProductId, IssueToProduction.iProdOrderId, fScrapPercentage, iSpecificVendorID, IssueToProduction.iPDRID, IssueToProduction.iWareHouseID,
					ProdOrder.iVaraintId, ProdOrder.iRoutingID, sRefOrderNo, IssueToProduction.iIssToProdId, iSubProcess, ISNULL(bNotExistsInBOM, 0)--, iStartDate
					,IssueToProduction.iUnitId,Unit.sName,IssueToProduction.iWareHouseID
			)IssueToProduction On IssueToProduction.iProdOrderId = PartialReleasedPO.iProdOrderId
		Left Join(
				SELECT iProdOrderId iProductionOrderId, RoutingNodes.iBodyId AS ProcessId, RoutingNodes.sProcessName AS ProcessName, sRefOrderNo, WCG.sName WorkCenterName, isnull(WCG.iMasterId, 0) WorkCenterID,--isnull(IssuingWareHouse, 0) IssuingWarehouse,
				iNodeSeq,RoutingNodes.iProcessId iProcessMasterId
				From tMrp_ProdOrder_0 ProdOrder
				INNER JOIN mMRP_RoutingNodes RoutingNodes  ON RoutingNodes.iHeaderId = ProdOrder.iRoutingID
				INNER JOIN mMrp_WorkCenter WCG ON WCG.iMasterId = RoutingNodes.iWorkCenterId
				) As RoutingProcess On RoutingProcess.iProductionOrderId = IssueToProduction.iProdOrderId
				And RoutingProcess.ProcessId = IssueToProduction.iSubProcess
			LEFT JOIN vmCore_Product Product on Product.iMasterId = IssueToProduction.ProductId And Product.iTreeId = 0
			LEFT OUTER JOIN
				(Select iProductId, Sum(Res.fQuantity) Qty, PDR.iPDRId From tCore_ReservedStock_0 Res
				Inner Join tMRP_PDRStockReservationLink_0 PDRL On PDRL.iPDRSTRId = iReqTransactionId 
				Inner Join tMRP_PlannedDependentRequirement_0 PDR On PDR.iPDRId = PDRL.iPDRId
				where iResDocType =  3 
				Group By iProductId, PDR.iPDRId
				) SR1 On IssueToProduction.ProductId = SR1.iProductId and IssueToProduction.PDRID = SR1.iPDRId
		LEFT OUTER JOIN tMRP_PlannedDependentRequirement_0 PlannedDependentRequirements On PlannedDependentRequirements.iPDRId = isnull(IssueToProduction.PDRID, 0)
		LEFT OUTER JOIN
				(SELECT iProductionOrderiD, iProductId, SUM(fQuantity) AS IssuedQty, 0 IssueDate, iSubProcess, iIssToProdID
				FROM tMRP_Issues_0  Issues
				INNER JOIN #ProductionHierrarchy on Issues.iProductionOrderiD= #ProductionHierrarchy.Master_Id
				WHERE(bJobWorker = 0)
				GROUP BY iProductionOrderiD, iProductId, iSubProcess, Issues.iIssToProdID
				) AS issues ON IssueToProduction.iIssToProdId = issues.iIssToProdID and RoutingProcess.ProcessId = issues.iSubProcess
				) as a
GROUP BY[Select], ProcessId, ProcessName, ProductId, ProductName, ProductCode, Rate, TotalQuantityToIssue, IssuedQuantity, RemainingQuantity,
StockQuantity, IssuingNow, Narration, iUnitId, Units, NoRMA, IssueDate, iProductionOrderiD, AllowableVariance, NewRow,bIntermediate, ProductionType, TotQty,
NoInvBatch,bDoNotInputBin, WarehouseID, iSpecificVendorID, ReserveID, MainProdOrderID, RefOrderNo, IssToProdID, WorkCenterName,WorkCenterID, IssuingWarehouse, DefaultStockAccount, bDoNotIncludeScrap, iNodeSeq, CanIssueOn,InvTagValue,fTolerence,iAlternateOf,bEditedQuantity,iProcessMasterId
ORDER BY iNodeSeq, IssToProdID

                                DROP TABLE #ProductionHierrarchy", iProductionorderId, FConvert.GetSuffix(iCompanyId));
                // The second SELECT builds material lines from two UNION ALL branches. The first
                // takes every routing line that fMRP_GetProcessWiseQuantityForITP_0 returns for
                // the id list, left-joined to its issue-to-production row and to its summed
                // issues. The second adds items flagged bNotExistsInBOM whose issue-to-production
                // row has at least one issue, with TotalQuantityToIssue set to the issued sum and
                // RemainingQuantity set to 0. The outer GROUP BY over every column merges
                // identical rows, the set is sorted by iNodeSeq then IssToProdID, and the temp
                // table is dropped at the end.
                cmd = db.GetSqlStringCommand(sCommandText);
                // A CommandTimeout of 0 removes the client-side time limit, so a large hierarchy
                // can run for as long as the server needs.
                cmd.CommandTimeout=0;
                IDataReader sqlReader;
                // The reader starts on the header result set, and the loop below drains it before
                // NextResult moves on to the material lines.
                sqlReader = db.ExecuteReader(cmd);
                // Each header row becomes one MRPReceiptsGrid, so an order with several routing
                // outputs yields several rows with the same ID.
                while (sqlReader.Read())
                {

                    MRPReceiptsGrid Data = new MRPReceiptsGrid();
                    // Convert.ToXxx throws on DBNull, so every column read here needs a non-null
                    // value. The query wraps the nullable ones in ISNULL or constants.
                    Data.bSelect = Convert.ToBoolean(sqlReader["Select"]);
                    // ID is the hierarchy master id, which is also the id of the production order
                    // the row describes.
                    Data.Id = Convert.ToInt32(sqlReader["ID"]);
                    // ParentID is the iMainProdId stored on the production order itself.
                    Data.iParentId = Convert.ToInt32(sqlReader["ParentID"]);
                    Data.iOrderStatus = Convert.ToInt32(sqlReader["iOrderStatus"]);
                    int MainProdID = Convert.ToInt32(sqlReader["MainProdId"]);
                    // lvl is the depth the hierarchy function gave this order, and rows arrive
                    // sorted by it in ascending order.
                    Data.ilvl = Convert.ToInt32(sqlReader["lvl"]);
                    Data.lStartDate = Convert.ToInt64(sqlReader["StartDate"]);
                    // ProductionOrderQty is the quantity on the order's main-product body line,
                    // while Quantity below is the sum of its partial releases.
                    Data.fProductionOrderQuantity = Convert.ToDecimal(sqlReader["ProductionOrderQty"]);
                    int iItem = Convert.ToInt32(sqlReader["iItem"]);
                    Data.iWareHouseId = Convert.ToInt32(sqlReader["iWareHouseID"]);
                    Data.dReceivedQuatity = Convert.ToDecimal(sqlReader["ReceivedQuantity"]);
                    // iWIPAccount is the constant 0 from the query, so this field is 0 on every
                    // header row.
                    Data.iWIPAccount = Convert.ToInt32(sqlReader["iWIPAccount"]);
                    // iMaterialId is the product of the routing output, taken from vmCore_Product,
                    // not the item on the order body.
                    Data.iMaterialId = Convert.ToInt32(sqlReader["iProductId"]);
                    int iFPONo = Convert.ToInt32(sqlReader["iFPONo"]);
                    // Name carries the production order number text.
                    Data.sName = Convert.ToString(sqlReader["Name"]);
                    Data.dQuantity = Convert.ToDecimal(sqlReader["Quantity"]);
                    // ProductName and ProductCode come through a left join on the product, so
                    // Convert.ToString gives empty strings when no product row matches.
                    Data.sProductName = Convert.ToString(sqlReader["ProductName"]);
                    Data.sProductCode = Convert.ToString(sqlReader["ProductCode"]);
                    String BatchNo = Convert.ToString(sqlReader["BatchNo"]);
                    int BatchExpiryDate = Convert.ToInt32(sqlReader["BatchExpiryDate"]);
                    String RMA = Convert.ToString(sqlReader["RMA"]);
                    String NoRMA = Convert.ToString(sqlReader["NoRMA"]);
                    // iProcessId is the body id of the routing output node, and iProcessMasterId
                    // below is that node's iProcessId.
                    Data.iProcessId = Convert.ToInt32(sqlReader["iProcessId"]);
                    int IssuingWareHouse = Convert.ToInt32(sqlReader["IssuingWareHouse"]);
                    int ReceivingWarehouse = Convert.ToInt32(sqlReader["ReceivingWarehouse"]);
                    ((RFPProductData)Data).iWorkCenter = Convert.ToInt32(sqlReader["iWorkCenter"]);
                    Data.iProcessMasterId = Convert.ToInt32(sqlReader["iProcessMasterId"]);
                    arrIssueToProductionGrid.Add(Data);
                }
                // The header rows arrive in ascending lvl, so reversing them puts the deepest
                // sub-orders first in arrHeader.
                arrIssueToProductionGrid.Reverse();
                // ToArray takes a copy of the list's current contents, so an empty first result
                // set gives an empty array rather than null.
                BackFPData.arrHeader = arrIssueToProductionGrid.ToArray();
                // Every result set after the first is read as material body rows. The batch
                // produces only one more, and its rows keep the node-sequence order.
                while (sqlReader.NextResult())
                {
                    while (sqlReader.Read())
                    {
                        // Each row is one material line. For a line not fixed in quantity,
                        // TotalQuantityToIssue is RoutingBOMProduct divided by CEILING(BomInput),
                        // times the summed released quantity, with that ratio ceiled when
                        // bRoundOff is 1. Product 3, input 2 and released 10 give 15, or 20 with
                        // round-off, and an input of 2.5 counts as 3. A fixed-quantity line takes
                        // RoutingBOMProduct as it is. A flagged not-in-BOM line whose product
                        // matches neither the main product nor its flagged row uses the issued sum
                        // instead.
                        MRPIssuesBodyGrid Data = new MRPIssuesBodyGrid();
                        Data.bSelect = Convert.ToBoolean(sqlReader["Select"]);
                        // ProcessId is null on second-branch rows that have no matching issue,
                        // because that join is a left join. Such rows get process 0.
                        Data.iProcessId = sqlReader["ProcessId"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["ProcessId"]);
                        // Convert.ToString turns a null process name, which comes from a
                        // second-branch row with no matching routing node, into an empty string.
                        Data.sProcessName = Convert.ToString(sqlReader["ProcessName"]);
                        Data.iProductId = Convert.ToInt32(sqlReader["ProductId"]);
                        Data.sProductName = Convert.ToString(sqlReader["ProductName"]);
                        Data.sProductCode = Convert.ToString(sqlReader["ProductCode"]);
                        // Rate is the constant 0.0 in both branches, so this field always starts
                        // at zero.
                        Data.dRate = Convert.ToDecimal(sqlReader["Rate"]);
                        // These decimals come from float expressions in the query, so small binary
                        // rounding residues can show up, such as 9.9999999.
                        Data.dTotalQuantityToIssue = Convert.ToDecimal(sqlReader["TotalQuantityToIssue"]);
                        // IssuedQuantity is the sum of non-job-worker issues for this
                        // issue-to-production row and process, or 0 when there are none.
                        Data.dIssuedQuantity = Convert.ToDecimal(sqlReader["IssuedQuantity"]);
                        // For a line that is in the BOM or is the main product, RemainingQuantity
                        // is the target minus issued, floored at 0 when the target computed with
                        // the raw, unceiled BomInput falls below the issued sum. A target of 15
                        // with 18 issued gives 0. Fixed-quantity lines subtract without any floor.
                        // Flagged not-in-BOM lines that fail the product match give 0, as do all
                        // rows from the second branch.
                        Data.dRemainingQuantity = Convert.ToDecimal(sqlReader["RemainingQuantity"]);
                        // StockQuantity and IssuingNow are constants 0 in the query, so they carry
                        // no stock figure here.
                        Data.dStockQuantity = Convert.ToDecimal(sqlReader["StockQuantity"]);
                        Data.dIssuingNow = Convert.ToDecimal(sqlReader["IssuingNow"]);
                        Data.sNarration = Convert.ToString(sqlReader["Narration"]);
                        // iUnitId and Units come from the issue-to-production row, so a routing
                        // line without one gets unit 0 and an empty unit name.
                        Data.iUnitId = Convert.ToInt32(sqlReader["iUnitId"]);
                        Data.sUnits = Convert.ToString(sqlReader["Units"]);
                        // NoRMA here is the product's bDontMaintainStocksByRMA flag, not the empty
                        // string that the header query returns under the same name.
                        Data.bNoRMA = Convert.ToBoolean(sqlReader["NoRMA"]);
                        // IssueDate is the constant 0 in both branches.
                        Data.iIssueDate = Convert.ToInt32(sqlReader["IssueDate"]);
                        // The column is aliased iProductionOrderId in the SELECT. Column lookup by
                        // name on the reader ignores case, so "iProductionOrderiD" still matches.
                        Data.iProductionOrderId = Convert.ToInt64(sqlReader["iProductionOrderiD"]);
                        // AllowableVariance is nonzero only on first-branch rows where
                        // bRemoveScrapQty is 1. It is BOMQty times the released quantity times the
                        // scrap percentage over 100, ceiled when round-off is on. BOMQty 2,
                        // released 10 and 3 percent give 0.6, or 1 with round-off. A missing scrap
                        // percentage counts as 0.
                        Data.dAllowableVarience = Convert.ToDecimal(sqlReader["AllowableVariance"]);
                        // NewRow and bIntermediate come from the same expression, so they are
                        // always equal, and the not-in-BOM branch sets both to 0.
                        Data.bNewRow = Convert.ToBoolean(sqlReader["NewRow"]);
                        Data.bIntermediate = Convert.ToBoolean(sqlReader["bIntermediate"]);
                        // ProductionType is the product's iDefaultReplenishment value.
                        Data.iProductionType = Convert.ToInt32(sqlReader["ProductionType"]);
                        // TotQty scales reserved stock by routing usage as the absolute value of
                        // reserved quantity divided by ActualQuantity, times ProcessQuantity,
                        // times the released quantity. Reserved 5, actual 10, process quantity 2
                        // and released 10 give 10. A missing reservation gives 0, and
                        // second-branch rows are 0.
                        Data.dToQuantity = Convert.ToDecimal(sqlReader["TotQty"]);
                        Data.bNoInvBatch = Convert.ToBoolean(sqlReader["NoInvBatch"]);
                        Data.bNoBin = Convert.ToBoolean(sqlReader["bDoNotInputBin"]);
                        // WarehouseID is the batch variable @WarehouseId, which is declared as 0
                        // and never changed, so this is 0 on every row.
                        Data.iWareHouseId = Convert.ToInt32(sqlReader["WarehouseID"]);
                        // A value of -1 means no specific vendor is set on the issue-to-production
                        // row.
                        Data.iSpecificVendorId = Convert.ToInt32(sqlReader["iSpecificVendorID"]);
                        // ReserveID is the iPDRID of the issue-to-production row, or 0 when there
                        // is none. The same id keys the reserved-stock and planned-requirement
                        // joins.
                        Data.iReserveId = Convert.ToInt32(sqlReader["ReserveID"]);
                        // MainProdOrderID falls back to the resolved root order id when no planned
                        // dependent requirement row matches.
                        Data.iMainProdOrderId = Convert.ToInt32(sqlReader["MainProdOrderID"]);
                        Data.sRefOrderId = Convert.ToString(sqlReader["RefOrderNo"]);
                        // 0 means the routing line has no issue-to-production row, and NewRow and
                        // bIntermediate are then true.
                        Data.iIssToProdId = Convert.ToInt32(sqlReader["IssToProdID"]);
                        Data.sWorkCenterName = Convert.ToString(sqlReader["WorkCenterName"]);
                        // WorkCenterID is null on second-branch rows with no matching routing
                        // node, and such rows get 0.
                        Data.iWorkCenterID = sqlReader["WorkCenterID"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["WorkCenterID"]);
                        // IssuingWarehouse and DefaultStockAccount are constants 0 in both
                        // branches of the query.
                        Data.iIssueingWarehouse = Convert.ToInt32(sqlReader["IssuingWarehouse"]);
                        Data.iDefaultStockAccount = Convert.ToInt32(sqlReader["DefaultStockAccount"]);
                        // This mirrors @bDoNotIncludeScrap, which is declared as 0 in the batch,
                        // so it reads false.
                        Data.bDoNotIncludeScrap = Convert.ToBoolean(sqlReader["bDoNotIncludeScrap"]);
                        // iNodeSeq is null on second-branch rows without a routing node, and those
                        // rows sort first under the batch's ORDER BY.
                        Data.iNodeSeq = sqlReader["iNodeSeq"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iNodeSeq"]);
                        // CanIssueOn is 0 in the first branch and a zero iStartDate in the second,
                        // so it is 0 on every row.
                        Data.iCanIssueOn = Convert.ToInt32(sqlReader["CanIssueOn"]);
                        // InvTagValue is the warehouse id on the issue-to-production row, or 0
                        // when the line has none.
                        Data.iInvTagValue = Convert.ToInt32(sqlReader["InvTagValue"]);
                        // The tolerance comes from the routing line with null taken as 0, and
                        // second-branch rows carry 0.
                        Data.fTolerencePerc = Convert.ToDecimal(sqlReader["fTolerence"]);
                        // iAlternateOf keeps only a positive alternate id and otherwise reads 0.
                        // Second-branch rows are also 0.
                        Data.iAlternate = Convert.ToInt32(sqlReader["iAlternateOf"]);
                        // bEditedQuantity is false when the line has no issue-to-production row
                        // and on every second-branch row.
                        Data.bEditedQuantity = Convert.ToBoolean(sqlReader["bEditedQuantity"]);
                        // iProcessMasterId is null when a second-branch row matches no routing
                        // node, and such rows get 0.
                        Data.iProcessMasterId = sqlReader["iProcessMasterId"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iProcessMasterId"]);
                        arrBody.Add(Data);
                    }

                }
                // An empty or missing body result set gives an empty array, not null.
                BackFPData.arrBody = arrBody.ToArray();
                // The reader is closed only after both result sets have been read completely.
                sqlReader.Close();
                // Returning from inside the try leaves the catch block unused on success.
                return BackFPData;


            }
            catch (Exception)
            {
                BackFPData = new MRP2BackFlushData();
                // A bare throw rethrows the original exception with its stack trace, so callers
                // never get a partially filled result.
                throw;
            }

        }
        /// <summary>
        /// This method gets Last Process Details
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iProductionorderId"></param>
        /// <returns></returns>
         public LastProcessDetails GetLastProcessInfo(int iCompanyId, long iProductionorderId)
        {
            Database db;
            DbCommand cmd = null;
            // The database is picked by company id for each call, the same way as in
            // GetIssuesAndReceiptsBackFlush.
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string sCommandText = string.Empty;
            // The result object is created before the query so the loop can overwrite its fields
            // row by row.
            LastProcessDetails ProcessDetails = new LastProcessDetails();
            try
            {

                // Only routing outputs with iType 0 are joined, giving one row per routing node
                // that has such an output. {0} is the production order id.
                sCommandText = string.Format(@"select b.iRoutingId,O.iBodyId,o.iProductId,N.iBodyId iProcessId from tMrp_ProdOrder_0 A
                                            inner join mMRP_RoutingHeader B on a.iRoutingId=b.iRoutingId
                                            inner join mMRP_RoutingNodes N on N.iHeaderId=b.iRoutingId
                                            inner join mMRP_RoutingOutput O on o.iBodyId=N.iBodyId and o.iType=0
                                            where A.iProdOrderId={0}", iProductionorderId);
                // An order with no routing header, or with no node that has an iType 0 output,
                // yields no rows through these inner joins.
                cmd = db.GetSqlStringCommand(sCommandText);
                // A CommandTimeout of 0 removes the client-side time limit for this query.
                cmd.CommandTimeout=0;
                IDataReader sqlReader;
                // The reader covers the single result set of the query.
                sqlReader = db.ExecuteReader(cmd);
                // Each row overwrites the previous values, so the result holds the last row the
                // reader returns. The query has no ORDER BY, so which node comes last depends on
                // the order the server returns rows in. If there are no rows, the default values
                // of a new LastProcessDetails are returned.
                while (sqlReader.Read())
                {
                    // Convert.ToInt32 throws if a value is outside the Int32 range or is DBNull.
                    ProcessDetails.iProductId = Convert.ToInt32(sqlReader["iProductId"]);
                    // iProcessId and iBodyId hold the same node body id, because the output is
                    // joined on that id, and iRoutingId is the routing of the order.
                    ProcessDetails.iProcessId = Convert.ToInt32(sqlReader["iProcessId"]);
                    ProcessDetails.iRoutingId = Convert.ToInt32(sqlReader["iRoutingId"]);
                    ProcessDetails.iBodyId = Convert.ToInt32(sqlReader["iBodyId"]);
                }
                // The reader is closed once every row has been read.
                sqlReader.Close();
                // The returned values come from whichever row the reader produced last.
                return ProcessDetails;

            }
            catch (Exception)
            {
                // The exception is passed on unchanged. Nothing is caught or logged here.
                throw;
            }
        }



    }
}
