/*
 * Builds T-SQL script text for stored procedures: one script creates a procedure that forecasts
 * storing charges day by day for a single storer, and the other drops the pallet-wise forecast
 * procedure if it exists. The created procedure walks every day from @BillDateF to @BillDateT. For
 * each day it gathers the quantity delivered per lot up to that day, attaches a tariff to each of
 * the storer's products, and writes initial and recurring charges per lot into a temporary table.
 * Its final select joins each lot to a warehouse tag and filters the rows by charge total. The
 * methods only return text and run nothing.
 */
using System;
using System.Data.Sql;
using System.Linq;

using Focus.Security.BL;
using Focus.Security.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using System.Transactions;
using Focus.RD.DataStructs;
using Focus.Pos.DataAccessLayer;




namespace Focus.CoreMasters.BL
{
    public partial class WorkFlow:IWorkFlow
    {
        public string pWms_GetStoringCharges_StorerWiseForecast(int iYearId)
        {
            // The argument list is ignored because the script text has no format items. Any
            // literal brace added to this SQL is read by string.Format as a format item, so it
            // must be written doubled as {{ or }}.
            return string.Format(@"
            Create Procedure [dbo].[pWms_GetStoringCharges_StorerWiseForecast] 
                                    (
                                    @BillDateF int ,       
                                    @BillDateT int ,
                                    @iStorerId int ,      
                                    @bRetainPrevious bit=0,
									@TariffId Int=0         
                                    )                                                  
                                    As
                                    Begin     
	                                    if ((@iStorerId<=0) or (@iStorerId is null))    
		                                    Begin    
			                                    return    
		                                    End         
                                      Declare @DelInitial Table(lot_id bigint, DelQty decimal(18,6))  
                                      Declare @DelRecc Table(lot_id bigint, DelQty decimal(18,6),DelDate int)  
                        
                                    Create Table #tblStoringCHarges ( BillDate int, Storer Varchar(50), SKU Varchar(50), Lot Varchar(50),ChargeType Varchar(20),  
                                                                      TotalQuantity decimal(18,6), TotalCharge decimal(18,6), RecuringCHarges decimal(18,6),  
                                                                      Type int,ChargeOn int,Weight decimal(18,6),CBM decimal(18,6) default 1,SKUQty decimal(18,6),  
                                                                      IRate decimal(18,6),RRate decimal(18,6)
								                                    ) 
                                    Create Table  #TariffTable (tariffid int ,itemid int ,affctd_date int)                                      
                                    Declare @RTSItems Table (id int Identity (1, 1),itemid int)                                        
                                    Declare @rowcnt int, @Remid int, @Idx int, @Counter int,@BillDate int  
                          
                                    Set @Idx = DateDiff (Day, dbo.IntToDate(@BillDateF), dbo.IntToDate(@BillDateT))                                                  
                                    Set @Counter = 0      
      
                                    Insert  Into @RTSItems (itemid)  
									select iMasterId from vmCore_product where iStorer=@iStorerId
                                    --Select Distinct a.iProduct From 
                                    --       dbo.tCore_Indta_0 a Join dbo.tCore_Data_0 b ON a.iBodyId = b.iBodyId Join 
	                                   --    dbo.tCore_Header_0 c ON c.iHeaderId = b.iHeaderId Join 
	                                   --    dbo.tCore_Data_Tags_0 d ON d.iBodyId  = b.iBodyId  and iVoucherType in (9216,2048,512) 
                                    --Where ( c.iDate <=  @BillDateT And d.iTag1006 = @iStorerId)  
                                    set @rowcnt=@@Rowcount
                                    While @Idx >= 0                                                  
	                                    Begin                          
		                                    Set @Idx = @Idx - 1                        
		                                    Set @BillDate = dbo.DateToInt( DateADD(day, @Counter, dbo.IntToDate(@BillDateF)))
		                                    Delete From @DelInitial   
		                                    Insert Into @DelInitial (lot_id , DelQty)                    
                                            Select   e.iLotNo,SUM(e.fQuantity) Qty 
		                                    From     dbo.tCore_Indta_0 a Join dbo.tCore_Data_0 b ON a.iBodyId = b.iBodyId Join 
		                                             dbo.tCore_Header_0 c ON c.iHeaderId = b.iHeaderId Join                                                        
                                                     dbo.tCore_Data_Tags_0 d ON d.iBodyId  = b.iBodyId  join   
                                                     tCore_Bins_0 e on e.iBodyId =b.iBodyId   
                                            where    iVoucherType in (6144,11776) and iDate <= @BillDate and iTag1006 =@iStorerId  
                                            Group by e.iLotNo  
                    
		                                    Delete From @DelRecc   
		                                    Insert Into @DelRecc (lot_id , DelQty ,DelDate )  
                                            Select   e.iLotNo,SUM(e.fQuantity) Qty,iDate 
		                                    From     dbo.tCore_Indta_0 a Join dbo.tCore_Data_0 b ON a.iBodyId = b.iBodyId Join 
		                                             dbo.tCore_Header_0 c ON c.iHeaderId = b.iHeaderId Join   
                                                     dbo.tCore_Data_Tags_0 d ON d.iBodyId  = b.iBodyId join   
                                                     tCore_Bins_0 e on e.iBodyId =b.iBodyId   
                                            where    iVoucherType in (6144,11776) and iDate <= @BillDate and iTag1006 =@iStorerId  
                                            Group by e.iLotNo ,iDate                           
     
                                            Declare @iLoop int    
                                            Set @iLoop=1          
                                            while @iLoop<= @rowcnt        
			                                    Begin                                      
				                                    Insert Into #TariffTable                                   
				                                    --Select Top 1  a.iTariffCode, a.iMasterId, MAX(a.iAffectedDate) AS Expr1                                
				                                    --From      dbo.muCore_Product_Tariff_Details a                                
				                                    --Group By  a.iTariffCode, a.iMasterId                                
				                                    --Having    (a.iMasterId =  (Select itemid From @RTSItems where id =@iLoop))                                 
						                                  --    And Max(a.iAffectedDate) <= @BillDate                                
                                        --            Order By Max(a.iAffectedDate) Desc
													Select Top 1  @TariffId, a.iMasterId, MAX(a.iAffectedDate) AS Expr1   
				                                    From      dbo.muCore_Product_Tariff_Details a                                
				                                    Group By  a.iTariffCode, a.iMasterId                                
				                                    Having    (a.iMasterId =  (Select itemid From @RTSItems where id =@iLoop))                                 
						                                      And Max(a.iAffectedDate) <= @BillDate                                
                                                    Order By Max(a.iAffectedDate) Desc
				                                    Set @iLoop=@iLoop+1                              
                                                End
                                            Declare @varStorer varchar(50) =''  
                                            Select  @varStorer =scode From  mWms_Storer where imasterid=@iStorerId                          
                                            Insert Into #tblStoringCHarges                                                                           
                                            Select Distinct @BillDate AS date,@varStorer Storer, vmCore_Product.iMasterId AS SKU, e.iLotNo, 'Storing' AS ChargeType,  
                                                   ISNULL(e.fQuantity ,0) As TotalQuantity,  
                                                   Case When DATEDIFF (day, dbo.IntToDate(c.iDate) , dbo.IntToDate(@BillDate)  ) = 0 Then 
						                                    Case When dbo.mWMS_Tariff.iType = 1 Then 
								                                    Case When dbo.mWMS_StoringCharges.dICharges<>0  Then 
										                                    ISNULL((((e.fQuantity ) )* dbo.mWMS_StoringCharges.dICharges /dbo.mWMS_StoringCharges.dICBM),0)                        
                                                                         Else 0 End                                  
                                                                 When dbo.mWMS_Tariff.iType = 3 Then 0                      
                                                                 When dbo.mWMS_Tariff.iType = 0 Then 
									                                    Case When dbo.mWMS_StoringCharges.dICharges<>0  Then 
											                                    ISNULL(((((e.fQuantity )* dbo.vmCore_Product.iBinCapacity) / dbo.mWMS_StoringCharges.dICBM) * dbo.mWMS_StoringCharges.dICharges),0)                         
                                                                             Else 0 End                         
                                                                 When dbo.mWMS_Tariff.iType = 2 Then 
									                                    Case When dbo.mWMS_StoringCharges.dICharges<>0  Then 
											                                    ISNULL(((((e.fQuantity )* dbo.vmCore_Product.fWeight) / dbo.mWMS_StoringCharges.dICBM) * dbo.mWMS_StoringCharges.dICharges),0)                         
                                                                             Else 0 End                         
                                                                 Else 0 End                         
                                                        Else 0 End  As TotalCharge,            
                                            -----------Recurring Charge------------  
                                                   Case When DATEDIFF (day,DateAdd(day, (dbo.mWMS_StoringCharges.dIPeriod ),dbo.IntToDate(c.iDate)) , dbo.IntToDate(@BillDate)  )  >= 0 Then   
						                                    Case When dbo.mWMS_Tariff.iType = 1 Then 
								                                    Case When dbo.mWMS_StoringCharges.dRCharges<>0 Then 
										                                    ISNULL((((e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0))) ) * dbo.mWMS_StoringCharges.dRCharges/dbo.mWMS_StoringCharges.dRCBM),0) *                         
                                                                            Case When ((DATEDIFF (day,DateAdd(day, dbo.mWMS_StoringCharges.dIPeriod, dbo.IntToDate(c.iDate)) , dbo.IntToDate(@BillDate)  )) % Convert(int,dbo.mWMS_StoringCharges.dRPeriod)) = 0 Then 1                         
                                                                                 Else 0 End                         
                                                                         Else 0 End                                  
									                                     When dbo.mWMS_Tariff.iType = 3 Then 0                                               
                                                                         When dbo.mWMS_Tariff.iType = 0 Then  
										                                    Case When dbo.mWMS_StoringCharges.dRCharges<>0 Then  
											                                    ISNULL(((((e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0)))*dbo.vmCore_Product.iBinCapacity) / dbo.mWMS_StoringCharges.dRCBM) * dbo.mWMS_StoringCharges.dRCharges),0) *                          
                                                                            Case When ((DATEDIFF (day,DateAdd(day, dbo.mWMS_StoringCharges.dIPeriod, dbo.IntToDate(c.iDate)) , dbo.IntToDate(@BillDate)  )) % Convert(int,dbo.mWMS_StoringCharges.dRPeriod)) = 0  Then 1                         
                                                                                 Else 0 End                         
                                                                         Else 0 End                         
                                                                 When dbo.mWMS_Tariff.iType = 2 Then 
									                                    Case When dbo.mWMS_StoringCharges.dRCharges<>0  Then 
											                                    ISNULL(((((e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0)))*dbo.vmCore_Product.fWeight) / dbo.mWMS_StoringCharges.dRCBM) * dbo.mWMS_StoringCharges.dRCharges),0) * 
											                                    Case When ((DATEDIFF (day,DateAdd(day, dbo.mWMS_StoringCharges.dIPeriod, dbo.IntToDate(c.iDate)) , dbo.IntToDate(@BillDate)  )) % Convert(int,dbo.mWMS_StoringCharges.dRPeriod)) = 0 Then 1                         
                                                                                     Else 0 End                         
                                                                             Else 0  End                         
                                                                Else 0 END                         
                                                         Else 0 End  AS RecuringCharges,dbo.mWMS_Tariff.iType,0 as ChargeOn ,dbo.vmCore_Product.fWeight,dbo.vmCore_Product.iBinCapacity,  
				                                     --ISNULL(e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0)),0)  as SKUQty
													 Case When DATEDIFF (day, dbo.IntToDate(c.iDate) , dbo.IntToDate(@BillDate)  ) = 0 Then 
													 Case When dbo.mWMS_Tariff.iType = 0 Then 
														e.fQuantity* dbo.vmCore_Product.iBinCapacity
														ELSE 
														e.fQuantity END
													--Else ISNULL(e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0)),0) 

													ELSE Case When dbo.mWMS_Tariff.iType = 0 Then 
														ISNULL(e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0)),0)* dbo.vmCore_Product.iBinCapacity
														ELSE 
														ISNULL(e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0)),0) END
													
													End    
													 
													 
													 ,mWMS_StoringCharges.dICharges/dICBM as IRate,  
				                                     (mWMS_StoringCharges.dRCharges/dRCBM) as RRate  
		                                    From	 (Select distinct * From #TariffTable ) as TariffTable join                                
				                                     dbo.mWMS_Tariff ON TariffTable.tariffid = dbo.mWMS_Tariff.iId JOIN   
				                                     dbo.tCore_Indta_0 a on a.iProduct =TariffTable.itemid join  dbo.tCore_Data_0 b ON a.iBodyId = b.iBodyId Join 
				                                     dbo.tCore_Header_0 c ON c.iHeaderId = b.iHeaderId Join   
				                                     dbo.tCore_Data_Tags_0 d ON d.iBodyId  = b.iBodyId join   
				                                     tCore_Bins_0 e on e.iBodyId =b.iBodyId  and e.iLotNo = b.iTransactionId join  
				                                     dbo.mWMS_StoringCharges on dbo.mWMS_StoringCharges.iTariffId = TariffTable.tariffid left join  
				                                     @DelInitial  DeliveryNote on  DeliveryNote.lot_id = e.iLotNo  join  
				                                     vmCore_Product on  vmCore_Product.iMasterId =a.iProduct  
                                            WHERE    (dbo.mWMS_Tariff.iType IS NOT NULL) AND (d.iTag1006= @iStorerId) AND iDate <= @BillDate   
                                            GROUP BY vmCore_Product.iMasterId,e.iLotNo, e.fQuantity, a.iProduct , dbo.mWMS_StoringCharges.dICharges, dbo.mWMS_Tariff.iType,                                 
                                                     dbo.vmCore_Product.fWeight ,dbo.vmCore_Product.iBinCapacity, dbo.mWMS_StoringCharges.dICBM,          
                                                     mWMS_StoringCharges.dRCBM, C.iDate, dbo.mWMS_StoringCharges.dIPeriod,                                 
                                                     mWMS_StoringCharges.dRCharges, mWMS_StoringCharges.dRPeriod, DeliveryNote.DelQty,                                 
                                                     dbo.mWMS_Tariff.iId  

                                            --Delete From @RTSItems                                
                                            SET @Counter = @Counter + 1                                                  
	                                    END                                                  
                                           
	                                    Select BillDate , Storer , SKU , Lot ,  
		                                      Case when (TotalCharge>0 or RecuringCHarges>0) then TotalQuantity else SKUQty end * case when type=1 then cbm when type=4 then weight else 1 end as TotalQuantity,      
					                                    round(TotalCharge,5) as TotalCharge , round( RecuringCHarges,5) as RecuringCHarges , type ChargeType , ChargeOn ,round(Weight,5) as Weight,                                 
					                                    Round(case when TotalCharge<>0 then  
								                                    TotalCharge/TotalQuantity                                 
						                                       when RecuringCHarges <>0 then 
								                                    RecuringCHarges/TotalQuantity                                 
						                                       else 0                                
                                                                   end / case when type=1 then cbm when type=4 then weight else 1 end,6) as Rate ,CBM,SKUQty,IRate,RRate,WHLOT.iInvTag WhId          
                                        From #tblStoringCHarges 
										join (select iLotNo ,iInvTag   from tCore_Bins_0 a join 
										tCore_Data_0 b on a.iBodyId = b.iBodyId Join
										tCore_Header_0 c on c.iHeaderId = b.iHeaderId
										where ((iVoucherType&0xff00 =512) or (iVoucherType&0xff00 = 2048) or (iVoucherType&0xff00 = 9216)) and iLotNo >0)WHLOT on WHLOT.iLotNo=#tblStoringCHarges.Lot
                                        where TotalCharge+ RecuringCHarges > case when @bRetainPrevious=0 then 0 else -1 end      
  
                                    drop Table #tblStoringCHarges    
                                    drop Table #TariffTable                                                            
                                    end  
            ",iYearId,Convert.ToInt16(ModulesImplemented.isWms));
        }

        /// <summary>
        /// Returns the script that removes the pallet-wise forecast procedure when it is present,
        /// so it can be run again safely before a create. Object types P and PC cover both T-SQL
        /// and CLR stored procedures.
        /// </summary>
        public string IF_pWms_GetStoringCharges_PalletWiseForecast(int iYearId)
        {
            // The same brace rule applies here. A literal { or } added to this text must be
            // doubled, or string.Format will treat it as a format item.
            return string.Format(@"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[pWms_GetStoringCharges_PalletWiseForecast]') AND type in (N'P', N'PC'))
                    DROP PROCEDURE [dbo].[pWms_GetStoringCharges_PalletWiseForecast]",iYearId);
        }
    }
}
