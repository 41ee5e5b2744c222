/*
 * Builds, for each distinct product in a request list, the quantities that can still be reserved
 * for it, split by source: stock in hand, production orders, basic and PIO production orders,
 * purchase orders, excess procurement vouchers and dependent requirements. GetStocksToReserve
 * opens the company database and runs one large SQL union per product. In that union, supply rows
 * are positive and existing reservations are negative, so summing by product, source label,
 * transaction, reserve type and warehouse leaves only the free balance. Each positive balance
 * becomes a StockReserve that carries the requesting entry's date, product and iUseId. Any
 * exception is logged, and the method then returns null instead of a list.
 */
using Focus.Common.DataStructs;
using Focus.QC.BL;
using Focus.Transactions.BL;
using System;
using Focus.Security.BL;
using Focus.CoreMasters.BL;
using Focus.MRP.DataStructs;
using Focus.Transactions.DataStructs;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using DravaTra.DataStructs;
using Focus.DatabaseFactory;
namespace DravaTra.BL
{
    public partial class MRPProcess
    {
        #region Functions Declearation

        /// <summary>
        /// Returns one StockReserve for each positive balance group found for each distinct product
        /// in lstStockStruct. An empty list gives an empty result, because no query runs and cmd
        /// stays null. A null list throws inside the try, so it is logged and gives null.
        /// </summary>
        public List<StockReserve> GetStocksToReserve(List<StockStruct> lstStockStruct, int iCompanyId)
        {
            Database oDatabase = null;
            // Declared outside the try so that the finally block can still reach the command's
            // connection when the loop fails partway.
            DbCommand cmd = null;
            try
            {
                // The -1 and false arguments are passed as they stand; the single Database
                // returned here serves every per-product query in the loop.
                oDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // One reader variable is reused for every product; it is closed at the end of each
                // pass before the next command runs.
                IDataReader oReader = null;
                string sSQL = "";
                // Company-specific suffix placed into every table and view name through the {0}
                // placeholder, so one query text works against each company's own tables.
                string sSuffix1 = FConvert.GetSuffix(iCompanyId);
                // Collects rows across all products in request order; it is returned only if the
                // whole loop finishes without an exception.
                List<StockReserve> lstStockReserve = new List<StockReserve>();
                bool Is = false;
                // Each entry supplies the due-date cutoff, product, warehouse and iUseId for one
                // query.
                for (int i = 0; i < lstStockStruct.Count; i++)
                {
                    // Skipping Duplicate product
                    Is = false;
                    // Scans only earlier entries, so the first entry for a product wins. With
                    // entries (product 5, warehouse 1) and (product 5, warehouse 2), only
                    // warehouse 1 is queried, using the first entry's date and iUseId; the second
                    // entry adds nothing to the result.
                    for (int j = 0; j < i; j++)
                    {
                        if (lstStockStruct[i].iProductId == lstStockStruct[j].iProductId)
                        {
                            Is = true;
                            break;
                        }
                    }
                    // A repeated product is skipped before any SQL is built, so each product is
                    // queried at most once.
                    if (Is == true)
                        continue;
                    // Placeholders are {0} the table suffix, {1} the entry's iDate as the due-date
                    // cutoff, {2} the product, {3} the warehouse (0 matches every warehouse) and
                    // {4} GetDateCal(), to which any earlier date is raised. Each branch yields
                    // the same eight columns. The outer select reads neither iDate nor QNo and
                    // does not group by them, so they only keep the branches aligned. The outer
                    // query sums dStock per product, label, transaction, reserve type and
                    // warehouse and keeps only sums above zero.
                    sSQL = string.Format
                    (@" Declare @iDueDate int =  {1},@iProduct int = {2}, @iInvTag int = {3},@iGetDate int ={4}
                                         Select iProduct,sStockType,Sum(dStock)fStock,iInvTag,iTransactionId,ReserveType From (
                    SELECT     iProduct, 'Stock In Hand' AS sStockType,case when iDate <= @iGetDate	then @iGetDate else iDate End iDate,
                    SUM(ISNULL(fQrec, 0) - ISNULL(ABS(fQiss), 0) - ISNULL(fQCQty, 0)) AS dStock, iInvTag,  0 iTransactionId , 0 ReserveType ,1 QNo
                    FROM         dbo.vCore_ibals{0} where iProduct=@iProduct And iInvTag = Case when @iInvTag = 0 then iInvTag else @iInvTag End
                    GROUP BY iProduct, iInvTag,case when iDate <= @iGetDate	then @iGetDate else iDate End 
                    Union All
                    Select iProduct,'Stock In Hand' sStockType,Min(H.iDate) iDate, -Sum(case when bReserveOrRelease = 0 then res.fQuantity else -res.fQuantity end) sStock,iInvTag
                    ,0,iResDocType,-2
                    From tCore_ReservedStock{0} res
                    Join tCore_Data{0} D on D.iTransactionId = res.iReqTransactionId
                    Join tCore_Indta{0} I on I.iBodyId = D.iBodyId
                    Join tCore_Header{0} H on H.iHeaderId = D.iHeaderId
                    where iResDocType =0  And res.iType in (0) And  iProduct =@iProduct
                    Group by 	iReqTransactionId,iResDocType,iProduct,iInvTag
                   Union All
                   Select E.iProductId iProduct,'Stock In Hand' ,Min(E.iDate) iDate
					,-Sum(Case when (res.fResQuantity)< res.fRelQuantity Then 0 Else (res.fResQuantity)- res.fRelQuantity End) fQuantity
					--,(res.fResQuantity), res.fRelQuantity 
					,Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End iInvTag,0, 0, -1
                    From    
					(
						Select  Sum(case when bReserveOrRelease = 0 then fQuantity else 0 end) fResQuantity,
						Sum(case when bReserveOrRelease = 1 then fQuantity else 0 end) fRelQuantity
						,iReqTransactionId,iResDocType,Min(iType)  iType,Case When bReserveOrRelease = 1 And iType = 0 then 0 else iTransactionId End  iTransactionId 
						From tCore_ReservedStock{0}
						where iResDocType =3 And iType in (0)
						Group by iReqTransactionId,iResDocType,Case When bReserveOrRelease = 1 And iType = 0 then 0 else iTransactionId End
					) Res 
					Join  tMRP_PDRStockReservationLink{0} D On D.iPDRSTRId = Res.iReqTransactionId  And res.iType = 0  And iResDocType =3
                    Join tMRP_PlannedDependentRequirement{0} E On D.iPDRId = E.iPDRId 
					Join tMRP_IssueToProduction{0} F on F.iPDRID = E.iPDRId
                    join muCore_Product_Replenishment CPR On CPR.iMasterId = F.iProductId
					Join tMrp_ProdOrder{0} Pr on Pr.iProdOrderId = F.iProdOrderId --And Pr.iOrderStatus < 4
					left Join tMrp_ProdOrder{0} MPr on MPr.iProdOrderId = Pr.iMainProdId
					Left Join tCore_Data{0} G on G.iTransactionId = Res.iTransactionId
					where E.iProductId =@iProduct And Case when iBOM > 0 And res.iResDocType = 11 then MPr.iOrderStatus Else Pr.iOrderStatus End  < 4
					And Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End =Case when @iInvTag = 0 then Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End Else  @iInvTag End
                    Group By E.iProductId,Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End,Res.iTransactionId
                    Union all
                    Select tMrp_ProdOrderBody{0}.iItem ,'Production Orders',
                    case when tMrp_ProdOrder{0}.iEndDate <=@iGetDate then @iGetDate else tMrp_ProdOrder{0}.iEndDate end ,
                    fQuantity-isnull(resQuantity,0)	Stock
                    , isnull(tMrp_ProdOrder{0}.iWareHouseId,0)iWareHouseId , tMrp_ProdOrderBody{0}.iMasterID TransactionID , 11 ReserveType, 2 QNo
                    from tMrp_ProdOrder{0}
                    inner join tMrp_ProdOrderBody{0} on tMrp_ProdOrderBody{0}.iProdOrderId= tMrp_ProdOrder{0}.iProdOrderId And iOrderStatus < 4 
                    Left Join (Select -(Sum(Case when bReserveOrRelease =1 then -fQuantity	 else fQuantity End))resQuantity, iInwardResTransId 
                    From tCore_ReservedStock{0} where bReserveOrRelease =1 And iResDocType = 3 And iType = 11
					
                    Group by iInwardResTransId,bReserveOrRelease,iResDocType) res on res.iInwardResTransId = iMasterID
                    
                    where tMrp_ProdOrderBody{0}.bMainProduct=1 and tMrp_ProdOrder{0}.bRollBack=0 and ISNULL(tMrp_ProdOrder{0}.bCancelled,0)=0  
                    And tMrp_ProdOrder{0}.iDueDate <=@iDueDate
                    and  tMrp_ProdOrderBody{0}.iItem= @iProduct
                    --and iWareHouseId in( case when @WarehouseID > 0 then (SELECT WarehouseID FROM   #WarehouseTable) else iWareHouseID end )

                    Union All

					Select tMrp_ProdOrderBody{0}.iItem ,'Basic Production Orders',
                    case when tMrp_ProdOrder{0}.iEndDate <=@iGetDate then @iGetDate else tMrp_ProdOrder{0}.iEndDate end ,
                    tMrp_ProdOrderBody{0}.fQuantity-isnull(-res.resQuantity,0)	Stock
                    , isnull(tMrp_ProdOrder{0}.iWareHouseId,0)iWareHouseId , tMrp_ProdOrderBody{0}.iMasterID TransactionID , 11 ReserveType, 2 QNo
                    from tMrp_ProdOrder{0}
                    inner join tMrp_ProdOrderBody{0} on tMrp_ProdOrderBody{0}.iProdOrderId= tMrp_ProdOrder{0}.iProdOrderId And iOrderStatus < 4 and bMRPOrder=0
					 Left Join (Select -(Sum(Case when bReserveOrRelease =1 then -fQuantity	 else fQuantity End))resQuantity, iInwardResTransId 
                    From tCore_ReservedStock{0} where bReserveOrRelease =0 And iResDocType = 3 And iType = 11
                    Group by iInwardResTransId,bReserveOrRelease,iResDocType) res on res.iInwardResTransId = tMrp_ProdOrderBody{0}.iMasterID

                     where  isnull(tMrp_ProdOrder{0}.bRollBack,0)=0 and ISNULL(tMrp_ProdOrder{0}.bCancelled,0)=0  
                    And tMrp_ProdOrder{0}.iDueDate <=@iDueDate
                    and  tMrp_ProdOrderBody{0}.iItem= @iProduct

                    Union All
                    Select b.iItem,'Production Orders',iDueDate,-(Sum(Case when bReserveOrRelease =1 then -a.fQuantity	 else a.fQuantity End))fQuantity,
                    isnull(c.iWareHouseId,0)iWareHouseId,iInwardResTransId,11, 3 QNo From tCore_ReservedStock{0} a
                    --inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRId=a.iReqTransactionId
                    Inner Join tMrp_ProdOrderBody{0} b On a.iInwardResTransId = b.iMasterID
                    Inner Join tMrp_ProdOrder{0} c on c.iProdOrderId = b.iProdOrderId And iOrderStatus < 4
                    where iDueDate <= @iDueDate And bMainProduct=1 and bRollBack=0 and ISNULL(bCancelled,0)=0  
                    and  iItem= @iProduct  And a.iType = 11 
                    Group by iReqTransactionId,iWareHouseId,iInwardResTransId,iDueDate,iItem

                    Union All

                    --              Select ProductID, sStockType,DueDate,PendingQuantity,iInvTag,TransactionID,iType,Qno From (
                    --	Select Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End iReqTransactionId ,ProductID,'Purchase Orders' sStockType
                    --	,DueDate,SUM(PendingQuantity) PendingQuantity,iInvTag,max(TransactionID)TransactionID, 1 iType,3 Qno
                    --	from v_PendingPO{0}
                    --	Left Join tCore_ReservedStock{0} on iTransactionId = TransactionID
                    --	where ProductID=@iProduct and iInvTag=  Case when  @iInvTag = 0 then iInvTag else @iInvTag end and DueDate<=@iDueDate
                    --	group by ProductID,DueDate,iInvTag,Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End
                    --) as POrder 

                    Select ProductID, sStockType,DueDate,PendingQuantity,iInvTag,TransactionID,iType,Qno From (
                    Select Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End iReqTransactionId 
                    ,ProductID,'Purchase Orders' sStockType
                    ,DueDate,SUM(tCore_ReservedStock{0}.fQuantity) PendingQuantity,iInvTag,TransactionID, 1 iType,4 Qno
                    from tCore_ReservedStock{0}
                    --inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRId=tCore_ReservedStock{0}.iReqTransactionId
                    Left Join v_PendingPO{0} on iTransactionId = TransactionID
                    where ProductID=@iProduct  and iInvTag=  Case when  @iInvTag = 0 then iInvTag else @iInvTag end and DueDate<=@iDueDate
                    group by ProductID,DueDate,iInvTag,Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End,TransactionID
                    ) as POrder 


                    Union All

					
                    --Select ProductID,sStockType, Max(DueDate) DueDate , Sum(IsNull(PendingQuantity,0)) -Sum(IsNull(fResQuantity,0)) PendingQuantity, Case when iType = 0 then iWareHouseId else iInvTag End iInvTag,TransactionID ,1 ,5 QNo
                    --From v_PendingPO{0}  
                    --Left Join (Select iProductId,'Excess Procurement voucher' sStockType, Sum(Case when bReserveOrRelease = 0 then a.fQuantity else -a.fQuantity End) fResQuantity,PDRStkLink.iWareHouseId,iType
                    --,Max(iTransactionId) iTransactionId 
                    --From tCore_ReservedStock{0} a
                    --inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRId=iReqTransactionId
                    --join tMRP_PlannedDependentRequirement{0} b on b.iPDRId = PDRStkLink.iPDRId and iResDocType = 3 And iProductId = @iProduct 
                    --and b.iWareHouseId=  Case when  @iInvTag = 0 then PDRStkLink.iWareHouseId else @iInvTag end and iDueDate<=@iDueDate
                    --Group by iProductId,PDRStkLink.iWareHouseId,iType) as res on res.iProductId = ProductID And iTransactionId = TransactionID
                    --where iProductId = @iProduct  and iInvTag=  Case when  @iInvTag = 0 then iInvTag else @iInvTag end and DueDate<=@iDueDate
                    --Group by ProductID,Case when iType = 0 then iWareHouseId else iInvTag End,TransactionID,sStockType
                    Select ProductID,'Excess Procurement voucher' sStockType, Max(DueDate) DueDate , Sum(IsNull(PendingQuantity,0)) -Sum(IsNull(fResQuantity,0)) PendingQuantity, Case when iType = 0 then iWareHouseId else iInvTag End iInvTag,TransactionID ,1 ,5 QNo
                    From v_PendingPO{0}  
                    Left Join (
                    Select iProductId,'Excess Procurement voucher' sStockType, Sum(Case when bReserveOrRelease = 0 then a.fQuantity else -a.fQuantity End) fResQuantity,PDRStkLink.iWareHouseId,iType
                    ,iTransactionId 
                    From tCore_ReservedStock{0} a
                    inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRSTRId=iReqTransactionId
                    join tMRP_PlannedDependentRequirement{0} b on b.iPDRId = PDRStkLink.iPDRId
                    where iProductId = @iProduct  And iType = 1
                    and PDRStkLink.iWareHouseId=  Case when  @iInvTag = 0 then PDRStkLink.iWareHouseId else @iInvTag end 
                    Group by iProductId,PDRStkLink.iWareHouseId,iType,iTransactionId 
							
                    ) as res on res.iProductId = ProductID And iTransactionId = TransactionID
                    where ProductID = @iProduct  and iInvTag=  Case when  @iInvTag = 0 then iInvTag else @iInvTag end and DueDate<=@iDueDate
                    Group by ProductID,Case when iType = 0 then iWareHouseId else iInvTag End,TransactionID,sStockType		
                    having Sum(IsNull(PendingQuantity,0)) -Sum(IsNull(fResQuantity,0))	>0
                    Union ALl

                    Select tMRP_DependentRequirements{0}.iProductId,'Dependent Requirements',case when tMRP_DependentRequirements{0}.iDueDate<= @iGetDate then @iGetDate else tMRP_DependentRequirements{0}.iDueDate End,
                    (SUM(tMRP_DependentRequirements{0}.fQuantity)-Sum(isnull(tMRP_DepReqLinks{0}.fQuantity,0))),tMRP_DependentRequirements{0}.iWareHouseId,tMRP_DependentRequirements{0}.iDRId TransactionID , 12 ReserveType,6 QNo
                    from tMRP_DependentRequirements{0}
                    Inner Join tMrp_ProdOrder{0} On tMrp_ProdOrder{0}.iProdOrderId = tMRP_DependentRequirements{0}.iProdOrderId and tMrp_ProdOrder{0}.iOrderStatus < 4 
                    Left Join tMRP_DepReqLinks{0} On tMRP_DepReqLinks{0}.iDRId = tMRP_DependentRequirements{0}.iDRId
                    where ISNULL(bStatus,0)=0 and iProductId=@iProduct and tMRP_DependentRequirements{0}.iDueDate<=@iDueDate
                    and Case when tMRP_DependentRequirements{0}.iWareHouseId = 0 then @iInvTag else tMRP_DependentRequirements{0}.iWareHouseId End =
                    Case when  @iInvTag = 0 then Case when tMRP_DependentRequirements{0}.iWareHouseId = 0 then @iInvTag else tMRP_DependentRequirements{0}.iWareHouseId End else @iInvTag end
                    group by tMRP_DependentRequirements{0}.iWareHouseId,tMRP_DependentRequirements{0}.iDRId, tMRP_DependentRequirements{0}.iProductId
                    ,case when tMRP_DependentRequirements{0}.iDueDate<= @iGetDate then @iGetDate else tMRP_DependentRequirements{0}.iDueDate End
                    Union All
                   Select iProductId,
                    Case when Reserve.iType = 0 then'Stock In Hand' when Reserve.iType = 1 then 'Purchase Orders'when  Reserve.iType = 12 then 'Dependent Requirements' End,
                    PDR.iDate,
                    Case when Reserve.iType = 0  And iInwardResTransId = 0  then -PDR.fQuantity else Reserve.fQuantity End fQuantity,
                    Case when Reserve.iType = 0  And iInwardResTransId = 0  then PDR.iWareHouseId when Reserve.iType =12 then PDR.iWareHouseId else Reserve.iInvTag End iInvTag, 
                    Case when Reserve.iType = 0 then 0 else Reserve.iInwardResTransId End
                    ,Reserve.iType,7 QNo  
                    From (
                    Select a.iReqTransactionId,-((Sum(Case when bReserveOrRelease =1 then -a.fQuantity else a.fQuantity End))-Case when a.itype = 12 then 0 else isnull(Sum(RelQty),0) End)fQuantity,
                    --case when a.iType = 1 then ISNULL(b.iInvTag,0) else ISNULL(d.iWareHouseId,0) End iInvTag
                    ISNULL(b.iInvTag,0) iInvTag
                    , iInwardResTransId
                    ,Case when Sum(isnull(PendingQuantity,0)) > 0 And (a.iType) = 1 then 1 when Sum(isnull(PendingQuantity,0)) = 0 And (a.iType) = 1 then 0 else (a.iType) End iType 
                    From tCore_ReservedStock{0} a
                    Left Join tCore_Data{0} b on a.iTransactionId = b.iTransactionId
                    Left Join v_PendingPO{0} c On iInwardResTransId = TransactionID ANd a.iType = 1
					Left Join (Select Sum(fQuantity)RelQty,iReqTransactionId From tCore_ReservedStock{0} where bReserveOrRelease = 1 Group by iReqTransactionId) as rel On a.iReqTransactionId = rel.iReqTransactionId
                    --Left Join tMRP_DependentRequirements{0} d on d.iDRId = a.iFullfillTransId And a.iType = 12
                    where  a.iType not in (0,11)
                    Group by a.iReqTransactionId,a.iType
                    ,ISNULL(b.iInvTag,0)
                    --,case when a.iType = 1 then ISNULL(b.iInvTag,0) else ISNULL(d.iWareHouseId,0) End
                    ,iInwardResTransId
                    having (Sum(Case when bReserveOrRelease =1 then -a.fQuantity else a.fQuantity End)) > 0
                    ) as Reserve

                    inner Join (Select PDRStkLink.iPDRSTRId,PDRStkLink.iWareHouseId,PDRStkLink.fQuantity,PDR.iProductId,PDR.iDueDate,PDR.iDate  From tMRP_PlannedDependentRequirement{0} PDR
								inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRId=PDR.iPDRId 
								Join tMRP_IssueToProduction{0} b on b.iPDRID = PDR.iPDRId
								Join tMrp_ProdOrder{0} c on c.iProdOrderId = b.iProdOrderId
								where iOrderStatus <4
								) PDR on PDR.iPDRSTRId= iReqTransactionId
                    Where iProductId=@iProduct and PDR.iDate<=@iDueDate
                    And Case when Reserve.iType = 0  And iInwardResTransId = 0  then PDR.iWareHouseId when Reserve.iType =12 then PDR.iWareHouseId else Reserve.iInvTag End
                    = Case when @iInvTag = 0 then Case when Reserve.iType = 0  And iInwardResTransId = 0  then PDR.iWareHouseId when Reserve.iType =12 then PDR.iWareHouseId else Reserve.iInvTag End
                    else @iInvTag End 

                    Union All

                    Select 
                    tMrp_ProdOrderBody{0}.iItem ,'PIO Production Orders',
                    case when tMrp_ProdOrder{0}.iEndDate <=@iGetDate then @iGetDate else tMrp_ProdOrder{0}.iEndDate end ,
                    isnull(-res.resQuantity,0)	Stock
                    , isnull(tMrp_ProdOrder{0}.iWareHouseId,0)iWareHouseId , tMrp_ProdOrderBody{0}.iMasterID TransactionID , 11 ReserveType, 200 QNo
                    from tMrp_ProdOrder{0}
                    inner join tMrp_ProdOrderBody{0} on tMrp_ProdOrderBody{0}.iProdOrderId= tMrp_ProdOrder{0}.iProdOrderId And iOrderStatus < 4 and bMRPOrder in (1,2)
                    Left Join
                    (Select -(Sum(Case when bReserveOrRelease =1 then -fQuantity	 else fQuantity End))resQuantity, iInwardResTransId 
					From tCore_ReservedStock{0} where iResDocType = 1 And iType = 11
					Group by iInwardResTransId) res
                    on res.iInwardResTransId = tMrp_ProdOrderBody{0}.iMasterID
                    where  isnull(tMrp_ProdOrder{0}.bRollBack,0)=0 and ISNULL(tMrp_ProdOrder{0}.bCancelled,0)=0  
                    And tMrp_ProdOrder{0}.iDueDate <=@iDueDate
                    and  tMrp_ProdOrderBody{0}.iItem= @iProduct

                    --Union All
                    --Select iProduct,'Stock In Hand' sStockType,f.iDate,-sum(Case when bReserveOrRelease = 0 then a.fQuantity else -a.fQuantity End),
                    --iInvTag,0,0,8 QNo
                    --From tCore_ReservedStock{0} a with (readuncommitted) 
                    --Join tCore_Data{0} b   on a.iReqTransactionId = b.iTransactionId
                    --join tCore_Indta{0} c  on b.iBodyId = c.iBodyId
                    --join tCore_Header{0} f on f.iHeaderId = b.iHeaderId
                    --join tMrp_ProdOrderBody{0} d with (readuncommitted) on d.iMasterID = a.iInwardResTransId
                    --join tMrp_ProdOrder{0} e with (readuncommitted) on e.iProdOrderId = d.iProdOrderId and iOrderStatus < 4
                    --where a.iType in (0,11) and iInvTag = Case when @iInvTag = 0 then iInvTag else @iInvTag End and f.iDate <= @iDueDate And c.iProduct = @iProduct
                    --Group by iProduct,iReqTransactionId,iInvTag,f.iDate
                    ) as a Group by iProduct,sStockType,iTransactionId,ReserveType,iInvTag
                    Having Sum(dStock) > 0

                    ", sSuffix1, lstStockStruct[i].iDate, lstStockStruct[i].iProductId, lstStockStruct[i].iWareHouseId, GetDateCal());
                    // A new command is built for each product because the values are formatted
                    // into the SQL text rather than passed as parameters.
                    cmd = oDatabase.GetSqlStringCommand(sSQL);
                    // A timeout of 0 lets ADO.NET wait without limit, so a slow union for a large
                    // product waits instead of timing out.
                    cmd.CommandTimeout = 0;
                    oReader = oDatabase.ExecuteReader(cmd);
                    // Netting works because each deduction branch reuses the grouping key of the
                    // supply branch it offsets. Reservations against stock come back as negative
                    // 'Stock In Hand' rows with transaction 0 and reserve type 0. Reservations
                    // against an order body come back as negative 'Production Orders' rows with
                    // that body's iMasterID and type 11. For example, 100 units in hand in
                    // warehouse 2 and a 30-unit reservation there sum to a single row of 70, while
                    // a fully reserved order sums to 0 and is dropped.
                    while (oReader.Read())
                    {
                        StockReserve oStockReserve = new StockReserve();
                        // Date, product and iUseId come from the request entry, not from the row,
                        // so every row for one product carries the first matching entry's values.
                        oStockReserve.iDate = lstStockStruct[i].iDate;
                        oStockReserve.iProductId = lstStockStruct[i].iProductId;
                        oStockReserve.iUseId = lstStockStruct[i].iUseId;
                        // The transaction is 0 for stock-in-hand rows; otherwise it is the order
                        // body, purchase transaction or dependent requirement id of the source. A
                        // DBNull in this or the other int and decimal columns makes Convert throw,
                        // which reaches the catch and turns the whole result into null.
                        oStockReserve.iTransactionId = Convert.ToInt32(oReader["iTransactionId"]);
                        // fStock is the group's net sum, and the HAVING clause keeps only values
                        // above zero, so dQuantity is always positive here.
                        oStockReserve.dQuantity = Convert.ToDecimal(oReader["fStock"]);
                        // One of the source labels written in the union, such as 'Stock In Hand',
                        // 'Production Orders' or 'Dependent Requirements'.
                        oStockReserve.sStockType = Convert.ToString(oReader["sStockType"]);
                        // The iInvTag column holds the warehouse. For stock in hand it is the
                        // inventory tag; for production orders and dependent requirements it is
                        // their own warehouse id, with 0 when the order has none.
                        oStockReserve.iWareHouseId = Convert.ToInt32(oReader["iInvTag"]);
                        // In the branches with fixed codes, this is 0 for stock in hand, 11 for
                        // the production-order sources, 1 for purchase and excess procurement, and
                        // 12 for dependent requirements.
                        oStockReserve.ReserveType = Convert.ToInt32(oReader["ReserveType"]);
                        lstStockReserve.Add(oStockReserve);
                    }

                    // The reader is closed before the next product's ExecuteReader so that two
                    // readers never run on the same database at once.
                    oReader.Close();
                }
                // cmd holds only the last product's command here, and an empty input leaves it
                // null, which the null check covers before any closing.
                if (cmd != null && cmd.Connection.State == ConnectionState.Open) cmd.Connection.Close();
                return lstStockReserve;
            }
            catch (Exception ex)
            {
                // Only the exception message is written to strLogFile. Rows already gathered for
                // earlier products are discarded, and the caller receives null.
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
            finally
            {
                // Repeats the close for the exception path; the state check avoids acting on a
                // connection that is already closed.
                if (cmd != null && cmd.Connection.State == ConnectionState.Open) cmd.Connection.Close();
            }
        }
        #endregion
    }
}
