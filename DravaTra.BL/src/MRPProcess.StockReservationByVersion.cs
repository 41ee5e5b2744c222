/*
 * Builds and runs one SQL Server batch that reports, per product and warehouse, how much quantity
 * is available to reserve. The quantity comes from several sources: stock in hand, open production
 * orders, pending purchase orders and dependent requirements, with existing reservations and
 * releases netted in. The requested products are first written into a session temporary table.
 * Every branch of the union joins against that table to filter by product, warehouse and due date.
 * The batch creates, fills, queries and drops the table in a single command, so all steps share
 * one connection. Result rows are mapped into StockReserve objects, and any exception is logged
 * and turned into a null result.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using System.Text;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

using DravaTra.DataStructs;

namespace DravaTra.BL
{
    public partial class MRPProcess
    {
        /// <summary>
        /// Returns one StockReserve per product, stock type, transaction, reserve type and
        /// warehouse whose summed quantity is positive, or null when anything throws. An empty
        /// input list yields an empty list, because the temp table stays empty and every inner join
        /// then returns nothing. A null list throws at lstStockStruct.Count and also ends as null.
        /// Each element supplies its iProductId, iWareHouseId and iDate to the filter, but only the
        /// first element for a given product id is used.
        /// </summary>
        public List<StockReserve> GetStocksToReserveVersion(List<StockStruct> lstStockStruct, int iCompanyId)
        {
        Database objDB;
        // Declared before the try so the finally block can reach it; it starts as null so that
        // block can tell whether a command was ever created.
        DbCommand objCommand = null;
            IDataReader objReader;
        try
        {

            // The database is resolved from iCompanyId, and every table and view named in the
            // batch is read from it.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            objReader = null;
            string active = FConvert.GetSuffix(iCompanyId);
            // Filled from the reader below; it comes back empty, not null, when the query yields
            // no rows.
            List<StockReserve> lstsr = new List<StockReserve>();
            bool same = false;
            StringBuilder sq = new StringBuilder();
            // iProductTemp and iInvTagtemp are the product and warehouse filters, iDueDatetemp is
            // the latest due date accepted, and iGetDatetemp is a floor date. In the query, any
            // date on or before iGetDatetemp is reported as iGetDatetemp. The CREATE and the
            // INSERTs go into the same batch as the SELECT because a # table exists only in the
            // session that created it.
            sq.Append("CREATE TABLE #ProductTable" + " ( iProductTemp INT, iInvTagtemp INT,iDueDatetemp int,iGetDatetemp int)");
            for (int i = 0; i < lstStockStruct.Count; i++)
            {
                // Reset for every element so that a match found for an earlier i does not carry
                // over to this one.
                same = false;
                // Compares against all earlier elements by product id only. Example: for (459,
                // warehouse 0, date 100) followed by (459, warehouse 3, date 200), one row (459,
                // 0, 100) is inserted, and the second element's warehouse and date play no part in
                // the filter.
                for (int j = 0; j < i; j++)
                {
                    if (lstStockStruct[i].iProductId == lstStockStruct[j].iProductId)
                    {
                        same = true; break;
                    }

                }
                // Duplicates append nothing; only first occurrences reach the else and add an
                // INSERT with the four values formatted into the SQL text. GetDateCal() is
                // evaluated once per inserted row and supplies iGetDatetemp.
                if (same) {  }
                else
                    sq.Append( string.Format( "insert into #ProductTable (iDueDatetemp,iProductTemp,iInvTagtemp,iGetDatetemp) values ({0},{1},{2},{3})",
                        lstStockStruct[i].iDate, lstStockStruct[i].iProductId, lstStockStruct[i].iWareHouseId ,GetDateCal()));
            }

            // Each union branch yields product, stock type label, date, quantity, warehouse,
            // transaction id, reserve type and a QNo tag, and the outer SELECT drops the date and
            // QNo. A warehouse filter of 0 matches every warehouse through the Case expressions;
            // any other value matches only that warehouse. Reservation entries count positive with
            // bReserveOrRelease = 0 and negative with 1. Production order rows are limited to
            // iOrderStatus below 4. Order, purchase and requirement rows due after iDueDatetemp
            // are left out, while stock in hand has no due date limit.
            sq.Append(string.Format(" --CREATE TABLE #ProductTable" + @" ( iProductTemp INT, iInvTagtemp INT,iDueDatetemp int,iGetDatetemp int)
                    --insert into #ProductTable (iDueDatetemp,iProductTemp,iInvTagtemp,iGetDatetemp) values (132516126,459,0,dbo.DateToInt(getDate()))

                    --Declare @iDueDate int =  132516126,@iProduct int = 459, @iInvTag int = 0,@iGetDate int =dbo.DateToInt(getDate())
                 Select iProduct,sStockType,Sum(dStock)fStock,iInvTag,iTransactionId,ReserveType From (

                    SELECT     iProduct, 'Stock In Hand' AS sStockType,case when iDate <= #ProductTable.iGetDatetemp	then #ProductTable.iGetDatetemp else iDate End iDate,
                    SUM(ISNULL(fQrec, 0) - ISNULL(ABS(fQiss), 0) - ISNULL(fQCQty, 0)) AS dStock, iInvTag,  0 iTransactionId , 0 ReserveType ,1 QNo
                    FROM         dbo.vCore_ibals_0 
					             inner join #ProductTable on #ProductTable.iProductTemp=vCore_ibals_0.iProduct
					
					where iProduct=#ProductTable.iProductTemp And iInvTag = Case when #ProductTable.iInvTagtemp = 0 then iInvTag else #ProductTable.iInvTagtemp End
                    GROUP BY iProduct, iInvTag,case when iDate <= #ProductTable.iGetDatetemp	then #ProductTable.iGetDatetemp else iDate End 

                    Union All

                    Select iProduct,'Stock In Hand' sStockType,Min(H.iDate) iDate, -Sum(case when bReserveOrRelease = 0 then res.fQuantity else -res.fQuantity end) sStock,iInvTag
                    ,0,iResDocType,-2
                    From tCore_ReservedStock_0 res
                    Join tCore_Data_0 D on D.iTransactionId = res.iReqTransactionId
                    Join tCore_Indta_0 I on I.iBodyId = D.iBodyId
                    Join tCore_Header_0 H on H.iHeaderId = D.iHeaderId
					inner join #ProductTable on #ProductTable.iProductTemp=iProduct
                    where iResDocType =0  And res.iType in (0) And  iProduct =#ProductTable.iProductTemp
                    Group by 	iReqTransactionId,iResDocType,iProduct,iInvTag

                   Union All

                   Select E.iProductId iProduct,'Stock In Hand' ,Min(E.iDate) iDate
					,-Sum(Case when (res.fResQuantity)< res.fRelQuantity Then 0 Else (res.fResQuantity)- res.fRelQuantity End) fQuantity
					,Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End iInvTag,0, 0, -1
                    From    
					(
						Select  Sum(case when bReserveOrRelease = 0 then fQuantity else 0 end) fResQuantity,
						Sum(case when bReserveOrRelease = 1 then fQuantity else 0 end) fRelQuantity
						,iReqTransactionId,iResDocType,Min(iType)  iType,Case When bReserveOrRelease = 1 And iType = 0 then 0 else iTransactionId End  iTransactionId 
						From tCore_ReservedStock_0
						where iResDocType =3 And iType in (0)
						Group by iReqTransactionId,iResDocType,Case When bReserveOrRelease = 1 And iType = 0 then 0 else iTransactionId End
					) Res 
					Join  tMRP_PDRStockReservationLink_0 D On D.iPDRSTRId = Res.iReqTransactionId  And res.iType = 0  And iResDocType =3
                    Join tMRP_PlannedDependentRequirement_0 E On D.iPDRId = E.iPDRId 
					Join tMRP_IssueToProduction_0 F on F.iPDRID = E.iPDRId
                    join muCore_Product_Replenishment CPR On CPR.iMasterId = F.iProductId
					join #ProductTable on #ProductTable.iProductTemp=E.iProductId
					Join tMrp_ProdOrder_0 Pr on Pr.iProdOrderId = F.iProdOrderId --And Pr.iOrderStatus < 4
					left Join tMrp_ProdOrder_0 MPr on MPr.iProdOrderId = Pr.iMainProdId
					Left Join tCore_Data_0 G on G.iTransactionId = Res.iTransactionId
					where E.iProductId =#ProductTable.iProductTemp And Case when iBOM > 0 And res.iResDocType = 11 then MPr.iOrderStatus Else Pr.iOrderStatus End  < 4
					And Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End =Case when #ProductTable.iInvTagtemp = 0 then Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End Else  #ProductTable.iInvTagtemp End
                    Group By E.iProductId,Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End,Res.iTransactionId

                    Union all

                    Select tMrp_ProdOrderBody_0.iItem ,'Production Orders',
                    case when tMrp_ProdOrder_0.iEndDate <=#ProductTable.iGetDatetemp then #ProductTable.iGetDatetemp else tMrp_ProdOrder_0.iEndDate end ,
                    fQuantity-isnull(resQuantity,0)	Stock
                    , isnull(tMrp_ProdOrder_0.iWareHouseId,0)iWareHouseId , tMrp_ProdOrderBody_0.iMasterID TransactionID , 11 ReserveType, 2 QNo
                    from tMrp_ProdOrder_0
                    inner join tMrp_ProdOrderBody_0 on tMrp_ProdOrderBody_0.iProdOrderId= tMrp_ProdOrder_0.iProdOrderId And iOrderStatus < 4 
					inner join #ProductTable on #ProductTable.iProductTemp= tMrp_ProdOrderBody_0.iItem
                    Left Join (Select -(Sum(Case when bReserveOrRelease =1 then -fQuantity	 else fQuantity End))resQuantity, iInwardResTransId 
                    From tCore_ReservedStock_0 where bReserveOrRelease =1 And iResDocType = 3 And iType = 11
                    Group by iInwardResTransId,bReserveOrRelease,iResDocType) res on res.iInwardResTransId = iMasterID
                    where tMrp_ProdOrderBody_0.bMainProduct=1 and tMrp_ProdOrder_0.bRollBack=0 and ISNULL(tMrp_ProdOrder_0.bCancelled,0)=0  
                    And tMrp_ProdOrder_0.iDueDate <=#ProductTable.iDueDatetemp
                    and  tMrp_ProdOrderBody_0.iItem= #ProductTable.iProductTemp

                    Union All

					Select tMrp_ProdOrderBody_0.iItem ,'Basic Production Orders',
                    case when tMrp_ProdOrder_0.iEndDate <=#ProductTable.iGetDatetemp then #ProductTable.iGetDatetemp else tMrp_ProdOrder_0.iEndDate end ,
                    tMrp_ProdOrderBody_0.fQuantity-isnull(-res.resQuantity,0)	Stock
                    , isnull(tMrp_ProdOrder_0.iWareHouseId,0)iWareHouseId , tMrp_ProdOrderBody_0.iMasterID TransactionID , 11 ReserveType, 2 QNo
                    from tMrp_ProdOrder_0
                    inner join tMrp_ProdOrderBody_0 on tMrp_ProdOrderBody_0.iProdOrderId= tMrp_ProdOrder_0.iProdOrderId And iOrderStatus < 4 and bMRPOrder=0
					 Left Join (Select -(Sum(Case when bReserveOrRelease =1 then -fQuantity	 else fQuantity End))resQuantity, iInwardResTransId 
                    From tCore_ReservedStock_0 where bReserveOrRelease =0 And iResDocType = 3 And iType = 11
                    Group by iInwardResTransId,bReserveOrRelease,iResDocType) res on res.iInwardResTransId = tMrp_ProdOrderBody_0.iMasterID
					inner join #ProductTable on #ProductTable.iProductTemp=tMrp_ProdOrderBody_0.iItem
                     where  isnull(tMrp_ProdOrder_0.bRollBack,0)=0 and ISNULL(tMrp_ProdOrder_0.bCancelled,0)=0  
                    And tMrp_ProdOrder_0.iDueDate <=#ProductTable.iDueDatetemp
                    and  tMrp_ProdOrderBody_0.iItem= #ProductTable.iProductTemp

                    Union All

                    Select b.iItem,'Production Orders',iDueDate,-(Sum(Case when bReserveOrRelease =1 then -a.fQuantity	 else a.fQuantity End))fQuantity,
                    isnull(c.iWareHouseId,0)iWareHouseId,iInwardResTransId,11, 3 QNo From tCore_ReservedStock_0 a
                    Inner Join tMrp_ProdOrderBody_0 b On a.iInwardResTransId = b.iMasterID
                    Inner Join tMrp_ProdOrder_0 c on c.iProdOrderId = b.iProdOrderId And iOrderStatus < 4
					inner join #ProductTable on #ProductTable.iProductTemp=b.iItem
                    where iDueDate <= #ProductTable.iDueDatetemp And bMainProduct=1 and bRollBack=0 and ISNULL(bCancelled,0)=0  
                    and  iItem= #ProductTable.iProductTemp  And a.iType = 11
                    Group by iReqTransactionId,iWareHouseId,iInwardResTransId,iDueDate,iItem

                    Union All

                    Select ProductID, sStockType,DueDate,PendingQuantity,iInvTag,TransactionID,iType,Qno From (
                    Select Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End iReqTransactionId 
                    ,ProductID,'Purchase Orders' sStockType
                    ,DueDate,SUM(tCore_ReservedStock_0.fQuantity) PendingQuantity,iInvTag,TransactionID, 1 iType,4 Qno
                    from tCore_ReservedStock_0
                    Left Join v_PendingPO_0 on iTransactionId = TransactionID
					inner join #ProductTable on #ProductTable.iProductTemp=ProductID
                    where ProductID=#ProductTable.iProductTemp  and iInvTag=  Case when  #ProductTable.iInvTagtemp = 0 then iInvTag else #ProductTable.iInvTagtemp end and DueDate<=#ProductTable.iDueDatetemp
                    group by ProductID,DueDate,iInvTag,Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End,TransactionID
                    ) as POrder 

                    Union All

                    Select ProductID,'Excess Procurement voucher' sStockType, Max(DueDate) DueDate , Sum(IsNull(PendingQuantity,0)) -Sum(IsNull(fResQuantity,0)) PendingQuantity, Case when iType = 0 then iWareHouseId else iInvTag End iInvTag,TransactionID ,1 ,5 QNo
                    From v_PendingPO_0  
                    Left Join (
                    Select iProductId,'Excess Procurement voucher' sStockType, Sum(Case when bReserveOrRelease = 0 then a.fQuantity else -a.fQuantity End) fResQuantity,PDRStkLink.iWareHouseId,iType
                    ,iTransactionId 
                    From tCore_ReservedStock_0 a
                    inner join tmrp_PDRStockReservationLink_0 PDRStkLink on PDRStkLink.iPDRSTRId=iReqTransactionId
                    join tMRP_PlannedDependentRequirement_0 b on b.iPDRId = PDRStkLink.iPDRId
					inner join #ProductTable on #ProductTable.iProductTemp=iProductId
                    where iProductId = #ProductTable.iProductTemp  And iType = 1
                    and PDRStkLink.iWareHouseId=  Case when  #ProductTable.iInvTagtemp = 0 then PDRStkLink.iWareHouseId else #ProductTable.iInvTagtemp end 
                    Group by iProductId,PDRStkLink.iWareHouseId,iType,iTransactionId 
                    ) as res on res.iProductId = ProductID And iTransactionId = TransactionID
					inner join #ProductTable on #ProductTable.iProductTemp=ProductID
                    where ProductID = #ProductTable.iProductTemp  and iInvTag=  Case when  #ProductTable.iInvTagtemp = 0 then iInvTag else #ProductTable.iInvTagtemp end and DueDate<=#ProductTable.iDueDatetemp
                    Group by ProductID,Case when iType = 0 then iWareHouseId else iInvTag End,TransactionID,sStockType		
                    having Sum(IsNull(PendingQuantity,0)) -Sum(IsNull(fResQuantity,0))	>0

                    Union ALl

                    Select tMRP_DependentRequirements_0.iProductId,'Dependent Requirements',case when tMRP_DependentRequirements_0.iDueDate<= #ProductTable.iGetDatetemp then #ProductTable.iGetDatetemp else tMRP_DependentRequirements_0.iDueDate End,
                    (SUM(tMRP_DependentRequirements_0.fQuantity)-Sum(isnull(tMRP_DepReqLinks_0.fQuantity,0))),tMRP_DependentRequirements_0.iWareHouseId,tMRP_DependentRequirements_0.iDRId TransactionID , 12 ReserveType,6 QNo
                    from tMRP_DependentRequirements_0
                    Inner Join tMrp_ProdOrder_0 On tMrp_ProdOrder_0.iProdOrderId = tMRP_DependentRequirements_0.iProdOrderId and tMrp_ProdOrder_0.iOrderStatus < 4 
					inner join #ProductTable on #ProductTable.iProductTemp=tMRP_DependentRequirements_0.iProductId
                    Left Join tMRP_DepReqLinks_0 On tMRP_DepReqLinks_0.iDRId = tMRP_DependentRequirements_0.iDRId
                    where ISNULL(bStatus,0)=0 and iProductId=#ProductTable.iProductTemp and tMRP_DependentRequirements_0.iDueDate<=#ProductTable.iDueDatetemp
                    and Case when tMRP_DependentRequirements_0.iWareHouseId = 0 then #ProductTable.iInvTagtemp else tMRP_DependentRequirements_0.iWareHouseId End =
                    Case when  #ProductTable.iInvTagtemp = 0 then Case when tMRP_DependentRequirements_0.iWareHouseId = 0 then #ProductTable.iInvTagtemp else tMRP_DependentRequirements_0.iWareHouseId End else #ProductTable.iInvTagtemp end
                    group by tMRP_DependentRequirements_0.iWareHouseId,tMRP_DependentRequirements_0.iDRId, tMRP_DependentRequirements_0.iProductId
                    ,case when tMRP_DependentRequirements_0.iDueDate<= #ProductTable.iGetDatetemp then #ProductTable.iGetDatetemp else tMRP_DependentRequirements_0.iDueDate End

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
                    ISNULL(b.iInvTag,0) iInvTag
                    , iInwardResTransId
                    ,Case when Sum(isnull(PendingQuantity,0)) > 0 And (a.iType) = 1 then 1 when Sum(isnull(PendingQuantity,0)) = 0 And (a.iType) = 1 then 0 else (a.iType) End iType 
                    From tCore_ReservedStock_0 a
                    Left Join tCore_Data_0 b on a.iTransactionId = b.iTransactionId
                    Left Join v_PendingPO_0 c On iInwardResTransId = TransactionID ANd a.iType = 1
					Left Join (Select Sum(fQuantity)RelQty,iReqTransactionId From tCore_ReservedStock_0 where bReserveOrRelease = 1 Group by iReqTransactionId) as rel On a.iReqTransactionId = rel.iReqTransactionId
                    where  a.iType not in (0,11)
                    Group by a.iReqTransactionId,a.iType
                    ,ISNULL(b.iInvTag,0)
                    ,iInwardResTransId
                    having (Sum(Case when bReserveOrRelease =1 then -a.fQuantity else a.fQuantity End)) > 0
                    ) as Reserve

                    inner Join (Select PDRStkLink.iPDRSTRId,PDRStkLink.iWareHouseId,PDRStkLink.fQuantity,PDR.iProductId,PDR.iDueDate,PDR.iDate  From tMRP_PlannedDependentRequirement_0 PDR
								inner join tmrp_PDRStockReservationLink_0 PDRStkLink on PDRStkLink.iPDRId=PDR.iPDRId 
								Join tMRP_IssueToProduction_0 b on b.iPDRID = PDR.iPDRId
								Join tMrp_ProdOrder_0 c on c.iProdOrderId = b.iProdOrderId
								where iOrderStatus <4
								) PDR on PDR.iPDRSTRId= iReqTransactionId
					inner join #ProductTable on #ProductTable.iProductTemp=iProductId
                    Where iProductId=#ProductTable.iProductTemp and PDR.iDate<=#ProductTable.iDueDatetemp
                    And Case when Reserve.iType = 0  And iInwardResTransId = 0  then PDR.iWareHouseId when Reserve.iType =12 then PDR.iWareHouseId else Reserve.iInvTag End
                    = Case when #ProductTable.iInvTagtemp = 0 then Case when Reserve.iType = 0  And iInwardResTransId = 0  then PDR.iWareHouseId when Reserve.iType =12 then PDR.iWareHouseId else Reserve.iInvTag End
                    else #ProductTable.iInvTagtemp End 

                    Union All

					Select tMrp_ProdOrderBody_0.iItem ,'PIO Production Orders',
                    case when tMrp_ProdOrder_0.iEndDate <=#ProductTable.iGetDatetemp then #ProductTable.iGetDatetemp else tMrp_ProdOrder_0.iEndDate end ,
                    tMrp_ProdOrderBody_0.fQuantity-isnull(-res.resQuantity,0)	Stock
                    , isnull(tMrp_ProdOrder_0.iWareHouseId,0)iWareHouseId , tMrp_ProdOrderBody_0.iMasterID TransactionID , 11 ReserveType, 200 QNo
                    from tMrp_ProdOrder_0
                    inner join tMrp_ProdOrderBody_0 on tMrp_ProdOrderBody_0.iProdOrderId= tMrp_ProdOrder_0.iProdOrderId And iOrderStatus < 4 and bMRPOrder in (1,2)
					 Left Join 
					 (Select -(Sum(Case when bReserveOrRelease =1 then -fQuantity	 else fQuantity End))resQuantity, iInwardResTransId 
                    From tCore_ReservedStock_0 where bReserveOrRelease =0 And iResDocType = 3 And iType = 11
                    Group by iInwardResTransId) res on res.iInwardResTransId = tMrp_ProdOrderBody_0.iMasterID
					inner join #ProductTable on #ProductTable.iProductTemp=tMrp_ProdOrderBody_0.iItem
                     where  isnull(tMrp_ProdOrder_0.bRollBack,0)=0 and ISNULL(tMrp_ProdOrder_0.bCancelled,0)=0  
                    And tMrp_ProdOrder_0.iDueDate <=#ProductTable.iDueDatetemp
                    and  tMrp_ProdOrderBody_0.iItem= #ProductTable.iProductTemp

                    ) as a Group by iProduct,sStockType,iTransactionId,ReserveType,iInvTag
                    Having Sum(dStock) > 0

                    drop table  #ProductTable", active));
            // The outer query sums dStock per product, stock type, transaction, reserve type and
            // warehouse, and keeps only positive totals. Example: 100 units in hand in warehouse 3
            // and a reservation of 30 there both fall into the group (product, 'Stock In Hand', 0,
            // 0, 3) and give fStock 70. A reservation of 120 would make that group vanish instead
            // of going negative.
            objCommand = objDB.GetSqlStringCommand(sq.ToString());
            // A timeout of 0 lets the whole batch, temp table setup included, run without a time
            // limit.
            objCommand.CommandTimeout = 0;
            // Running the batch as one command keeps the temp table, its inserts, the SELECT and
            // the DROP on the same connection.
            objReader = objDB.ExecuteReader(objCommand);

            
            // Column names come from the first union branch (iProduct, sStockType, iInvTag,
            // iTransactionId, ReserveType, with dStock summed as fStock), so aliases in later
            // branches such as iWareHouseId or TransactionID are not visible here. A NULL in any
            // integer or decimal column makes Convert throw, which ends in the catch and a null
            // result.
            while (objReader.Read())
            {
                StockReserve sr = new StockReserve();
                // Ordinal 0 is iProduct, the first column of the outer SELECT.
                sr.iProductId = Convert.ToInt32(objReader[0]);
                sr.iTransactionId = Convert.ToInt32(objReader["iTransactionId"]);
                sr.dQuantity = Convert.ToDecimal(objReader["fStock"]);
                sr.sStockType = Convert.ToString(objReader["sStockType"]);
                // The iInvTag column carries the warehouse for every branch; production order and
                // dependent requirement rows place their own warehouse id in that column position.
                sr.iWareHouseId = Convert.ToInt32(objReader["iInvTag"]);
                // As set in the SQL, this is 0 for stock in hand, 1 for purchase orders and excess
                // procurement, 11 for production orders and 12 for dependent requirements. In the
                // final reservation branch it is the reservation's computed iType.
                sr.ReserveType = Convert.ToInt32(objReader["ReserveType"]);
                lstsr.Add(sr);
            }
            // The reader is closed before the connection; this explicit close covers the success
            // path.
            objReader.Close();
            if (objCommand.Connection.State == ConnectionState.Open)
                objCommand.Connection.Close();
            // Reached only after every row has been mapped.
            return lstsr;
        }
        catch (Exception ex)
        {
            // Only the message is logged; the stack trace and any rows already read are discarded.
            FConvert.LogFile(strLogFile, ex.Message);
            // Callers have to treat null as failure, distinct from an empty list meaning no
            // available quantity was found.
            return null;
        }
        finally
        {
            // Covers failures after the connection opened; it does nothing when no command was
            // created or when the success path has already closed the connection.
            if (objCommand != null && objCommand.Connection != null && objCommand.Connection.State == ConnectionState.Open)
                objCommand.Connection.Close();
        }

        }
      
    }
}
