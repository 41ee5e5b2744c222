/*
 * Builds SQL Server script text for warehouse objects and adds extra warehouse fields to two
 * masters. The string methods run nothing themselves. Each one returns script text for a caller to
 * execute. Each IF_ method returns a drop-if-exists statement that has to run before its matching
 * create, because CREATE VIEW and CREATE FUNCTION fail when the object already exists.
 * UpdateWarehouseMasteronEnableWMS is the one method that touches the database. It reads master,
 * view, tab and table ids through m_db, then saves six field definitions in turn through one
 * MasterCustomization object, stopping at the first error message.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.Common.BL;
using Focus.Masters.BL;

namespace Focus.CoreMasters.BL
{
    public partial class WorkFlow : IWorkFlow
    {        
        public string pWms_GetStoringCharges_PalletWiseForecast(int iYearId)
        {
            // Before the day loop, @RTSItems numbers the storer's products from 1, and @rowcnt
            // takes @@ROWCOUNT straight after that insert, since any later statement would reset
            // it. In each pass @DelInitial is emptied and refilled with per-lot quantity totals
            // from voucher types 6144 and 11776 dated up to that day. The inner loop then adds,
            // for item rows 1 to @rowcnt, the item's latest tariff affected date on or before that
            // day, recorded under @TariffId; an item with no such date adds no row. #TariffTable
            // is never cleared between passes, so the join reads it through select distinct.
            string strQuery = string.Format(@"
            Create Procedure [dbo].[pWms_GetStoringCharges_PalletWiseForecast] 
                                   (
                                    @BillDateF Int = 0, 
                                    @BillDateT Int = 0,                                                                          
                                    @StorerId Int = 0,
									@TariffId Int=0                                                          
                                   )                                                                          
                                    AS                                                                          
                                    Begin       
                                     if ((@StorerId<=0) or (@StorerId is null))      
                                      Begin      
                                       return      
                                      End           
    
                                    Declare @DelInitial Table(lot_id bigint, DelQty decimal(18,6))    
                                    Declare @DelRecc Table(lot_id bigint, DelQty decimal(18,6),DelDate int)    
                          
                                    Create Table #tblStoringCHarges ( BillDate int, Storer Varchar(50), SKU Varchar(50), Lot Varchar(50),ChargeType Varchar(20),    
                                                                      TotalQuantity decimal(18,6), TotalCharge decimal(18,6), RecuringCHarges decimal(18,6),    
                                                                      Type int,ChargeOn int,Weight decimal(18,6),CBM decimal(18,6) default 1,SKUQty decimal(18,6),    
                                                                      IRate decimal(18,6),RRate decimal(18,6)  ,  iPalletId int
                                            )   
                                    Create Table  #TariffTable (tariffid int ,itemid int ,affctd_date int)                                        
                                    Declare @RTSItems Table (id int Identity (1, 1),itemid int)                                          
                                    Declare @rowcnt int, @Remid int, @Idx int, @Counter int,@BillDate int    
                            
                                    Set @Idx = DateDiff (Day, dbo.IntToDate(@BillDateF), dbo.IntToDate(@BillDateT))                                                    
                                    Set @Counter = 0        
        
                                    Insert  Into @RTSItems (itemid)    
									select iMasterId from vmCore_product where iStorer=@StorerId
                                    --Select Distinct a.iProduct From   
                                    --       dbo.tCore_Indta_0 a Join dbo.tCore_Data_0 b ON a.iBodyId = b.iBodyId Join   
                                    --    dbo.tCore_Header_0 c ON c.iHeaderId = b.iHeaderId Join   
                                    --    dbo.tCore_Data_Tags_0 d ON d.iBodyId  = b.iBodyId  and iVoucherType in (9216,2048,512)   
                                    --Where ( c.iDate <=  @BillDateT And d.iTag1006 = @StorerId)    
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
                                                     dbo.tCore_Data_Tags_0 d ON d.iBodyId  = b.iBodyId join     
                                                     tCore_Bins_0 e on e.iBodyId =b.iBodyId     
                                            where    iVoucherType in (6144,11776) and iDate <= @BillDate and iTag1006 =@StorerId    
                                            Group by e.iLotNo    
                      
                                      Delete From @DelRecc     
                                      Insert Into @DelRecc (lot_id , DelQty ,DelDate )    
                                            Select   e.iLotNo,SUM(e.fQuantity) Qty,iDate   
                                      From     dbo.tCore_Indta_0 a Join dbo.tCore_Data_0 b ON a.iBodyId = b.iBodyId Join   
                                               dbo.tCore_Header_0 c ON c.iHeaderId = b.iHeaderId Join     
                                                     dbo.tCore_Data_Tags_0 d ON d.iBodyId  = b.iBodyId  join     
                                                     tCore_Bins_0 e on e.iBodyId =b.iBodyId     
                                            where    iVoucherType in (6144,11776) and iDate <= @BillDate and iTag1006 =@StorerId    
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
													--
                                        Set @iLoop=@iLoop+1                                
                                                End  
                                            Declare @varStorer varchar(50) =''    
                                            Select  @varStorer =scode From  mWms_Storer where imasterid=@StorerId                            
                                            Insert Into #tblStoringCHarges                                                                             
                                            Select Distinct @BillDate AS date,@varStorer Storer, TariffTable.itemid AS SKU,  e.iLotNo iLotNo, 'Storing' AS ChargeType,    
                                                  Count(Distinct e.iSkidId) As TotalQuantity ,    
                                                   Case When DATEDIFF (day, dbo.IntToDate(c.iDate) , dbo.IntToDate(@BillDate)  ) = 0 Then   
                                          Case When dbo.mWMS_Tariff.iType = 3 Then  
                                                 Case When dbo.mWMS_StoringCharges.dICharges<>0  Then   
                                              ISNULL((Count(Distinct e.iSkidId)* dbo.mWMS_StoringCharges.dICharges /dbo.mWMS_StoringCharges.dICBM),0)                          
                                                                         Else 0 End    
                                                                 Else 0 End                           
                                                        Else 0 End  As TotalCharge,              
                                            -----------Recurring Charge------------    
                                                   Case When DATEDIFF (day,DateAdd(day, (dbo.mWMS_StoringCharges.dIPeriod ),dbo.IntToDate(c.iDate)) , dbo.IntToDate(@BillDate)  )  >= 0 Then     
                                          Case When dbo.mWMS_Tariff.iType = 3 Then   
                                            Case When dbo.mWMS_StoringCharges.dRCharges<>0  Then   
                                              ISNULL((Count(Distinct e.iSkidId)* dbo.mWMS_StoringCharges.dRCharges /dbo.mWMS_StoringCharges.dRCBM),0)      *
											  Case When ((DATEDIFF (day,DateAdd(day, dbo.mWMS_StoringCharges.dIPeriod, dbo.IntToDate(c.iDate)) , dbo.IntToDate(@BillDate)  )) % Convert(int,dbo.mWMS_StoringCharges.dRPeriod)) = 0  Then 1     else 0 end                                                                                                          
                                                                         Else 0 End      
                                                                 Else 0 END                           
                                                         Else 0 End  AS RecuringCharges,dbo.mWMS_Tariff.iType,0 as ChargeOn ,0 fWeight,0 iBinCapacity,    
                                         --Sum(ISNULL(e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0)),0))  as SKUQty
										 Case When DATEDIFF (day, dbo.IntToDate(c.iDate) , dbo.IntToDate(@BillDate)  ) = 0 Then   
										 Sum(ISNULL(e.fQuantity,0))  
										 else 
										 Sum(ISNULL(e.fQuantity - abs(ISNULL(DELIVERYNOTE.DelQty, 0)),0))   end as SKUQty
										 ,mWMS_StoringCharges.dICharges/dICBM as IRate,    
                                         (mWMS_StoringCharges.dRCharges/dRCBM) as RRate    , e.iSkidId
                                      From  (Select distinct * From #TariffTable ) as TariffTable join                                  
                                         dbo.mWMS_Tariff ON TariffTable.tariffid = dbo.mWMS_Tariff.iId JOIN     
                                         dbo.tCore_Indta_0 a on a.iProduct =TariffTable.itemid join  dbo.tCore_Data_0 b ON a.iBodyId = b.iBodyId Join   
                                         dbo.tCore_Header_0 c ON c.iHeaderId = b.iHeaderId Join     
                                         dbo.tCore_Data_Tags_0 d ON d.iBodyId  = b.iBodyId  join     
                                         tCore_Bins_0 e on e.iBodyId =b.iBodyId  and e.iLotNo = b.iTransactionId join    
                                         dbo.mWMS_StoringCharges on dbo.mWMS_StoringCharges.iTariffId = TariffTable.tariffid left join    
                                         @DelInitial  DeliveryNote on  DeliveryNote.lot_id = e.iLotNo  join    
                                         vmCore_Product on  vmCore_Product.iMasterId =a.iProduct    
                                            WHERE    (dbo.mWMS_Tariff.iType IS NOT NULL) AND (d.iTag1006 = @StorerId) AND iDate <= @BillDate     
                                            GROUP BY  e.iSkidId,dbo.mWMS_StoringCharges.dICharges, dbo.mWMS_Tariff.iType,dbo.mWMS_StoringCharges.dICBM,            
                                                     mWMS_StoringCharges.dRCBM, C.iDate, dbo.mWMS_StoringCharges.dIPeriod,                                   
                                                     mWMS_StoringCharges.dRCharges, mWMS_StoringCharges.dRPeriod, e.iSkidId--,dbo.mWMS_Tariff.iId    
													, TariffTable.itemid,  e.iLotNo
                                            --Delete From @RTSItems                                  
                                            SET @Counter = @Counter + 1                                                    
                                     END                                                    
                                             
										Select BillDate , Storer , SKU ,0 Lot ,    
                                        --Case when TotalCharge>0 then TotalQuantity else SKUQty end * case when type=1 then cbm when type=4 then weight else 1 end as TotalQuantity,        
										TotalQuantity TotalQuantity,        
                                         round(TotalCharge,5) as TotalCharge , round( RecuringCHarges,5) as RecuringCHarges , type ChargeType , ChargeOn ,round(Weight,5) as Weight,                                   
                                         Round(case when TotalCharge<>0 then    
                                             TotalCharge/TotalQuantity                                   
                                              when RecuringCHarges <>0 then   
                                             RecuringCHarges/TotalQuantity                                   
                                              else 0                                  
                                                                   end / case when type=1 then cbm when type=4 then weight else 1 end,6) as Rate ,CBM,SKUQty,IRate,RRate            ,  iPalletId
								   ,WHLOT.iInvTag WhId 
                                        From #tblStoringCHarges 
											join (select iLotNo ,iInvTag   from tCore_Bins_0 a join 
										tCore_Data_0 b on a.iBodyId = b.iBodyId Join
										tCore_Header_0 c on c.iHeaderId = b.iHeaderId
										where ((iVoucherType&0xff00 =512) or (iVoucherType&0xff00 = 2048) or (iVoucherType&0xff00 = 9216)) and iLotNo >0)WHLOT on WHLOT.iLotNo=#tblStoringCHarges.Lot                
                                        where TotalCharge+ RecuringCHarges > 0   and SKUQty>0       
    
                                    drop Table #tblStoringCHarges      
                                    drop Table #TariffTable                                                              
                                    end 
            ", iYearId, (short)ModulesImplemented.CoreWMS);

            // Each pass inserts one row per pallet, lot, item and voucher date, and TotalQuantity
            // counts distinct e.iSkidId within a group on e.iSkidId, so it is 1 for a non-null
            // pallet. Only tariff type 3 earns charges: dICharges/dICBM per pallet on the voucher
            // date, and dRCharges/dRCBM on days whose distance past dIPeriod is a non-negative
            // multiple of dRPeriod. So dIPeriod 7 with dRPeriod 30 bills days 7, 37 and 67 after
            // the voucher date. Kept rows need a positive charge total and SKUQty, so each is type
            // 3 with TotalQuantity above zero, and Rate is the charge over TotalQuantity.
            return strQuery;
        }
        /// <summary>
        /// Returns the statement that drops the year-suffixed view vmCore_Batch_{iYearId} when it
        /// exists; it has to run before the vmCore_Batch script, whose CREATE VIEW fails on an
        /// existing view.
        /// </summary>
        public static string IF_vmCore_Batch(int iYearId)
        {
            // OBJECT_ID yields null when no object has that name, so the EXISTS test is false and
            // the DROP is skipped.
            string strQuery = string.Format(@"IF EXISTS (SELECT * FROM sys.views WHERE object_id = OBJECT_ID(N'[dbo].[vmCore_Batch_{0}]'))
                     DROP VIEW [dbo].[vmCore_Batch_{0}]", iYearId);
            return strQuery;
        }

        /// <summary>
        /// Returns CREATE VIEW text for vmCore_Batch_{iYearId}, which sums bin quantities per bin,
        /// iInvTag, batch, skid, allocation tag and flag. A fixed row of zeros comes first, and
        /// UNION rather than UNION ALL merges any duplicate rows. Manufacturing and expiry dates of
        /// null or 0 become null; other values go through dbo.fCore_IntToDateTime and
        /// dbo.IntToDate. Null skid, allocation and flag values are grouped as 0, so a null and a 0
        /// land in the same row.
        /// </summary>
        public static string vmCore_Batch(int iYearId)
        {
            string strQuery = string.Format(@" Create View vmCore_Batch_{0}
                    as
                    select 0 iMasterId, '' sCode, 0 BatchQty,null iMfDate, null iExpiryDate,0 iBin , 0 iInvTag,0 iSkidId, 0 iAllocTag, 0 iFlag
                    union
                    Select   iBatchId iMasterId,sBatchNo sCode,Sum(Bins.fQuantity) BatchQty,
                    Case when B.iMfDate is null or B.iMfDate=0 then null else dbo.fCore_IntToDateTime(B.iMfDate) end iMfDate, 
					Case when B.iExpiryDate is null or B.iExpiryDate=0 then null else dbo.IntToDate(B.iExpiryDate) end iExpiryDate, 
                    iBin ,iInvTag,
                    IsNull(iSkidId,0) iSkidId,IsNull(iAllocTag,0) iAllocTag,IsNull(iFlag,0) iFlag  
                    From     tCore_Batch_0 B   Join 
                    tCore_Bins_0 Bins  On Bins.iBodyId = B.iBodyId Join
                    tCore_Data_0 D  on  D.iBodyId = B.iBodyId  Join 
                    tCore_Indta_0 I  on  I.iBodyId = B.iBodyId join
                    tCore_Header_0 H  on   H.iHeaderId = D.iHeaderId
                    Group by iBin,iInvTag,iBatchId,sBatchNo,iMfDate, iExpiryDate,IsNull(iSkidId,0),IsNull(iAllocTag,0),IsNull(iFlag,0) ", iYearId);

            return strQuery;
        }

        /// <summary>
        /// Returns the statement that drops fn_GetStrategyBinsForStorer when it exists as any
        /// function kind sys.objects lists: scalar, inline or multi-statement table-valued, or CLR
        /// scalar or table-valued.
        /// </summary>
        public string IF_fn_GetStrategyBinsForStorer()
        {
            string strQuery = string.Format(@"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'dbo.[fn_GetStrategyBinsForStorer]') AND type in (N'FN', N'IF', N'TF', N'FS', N'FT'))
            DROP function dbo.[fn_GetStrategyBinsForStorer]");

            return strQuery;
        }
        public string fn_GetStrategyBinsForStorer()
        {
            // Every branch joins mWms_Strategy to its details and keeps only details of
            // @StrategyId, so a detail with an iRefType outside 1 to 6 adds nothing. UNION ALL
            // keeps a bin once for each detail that reaches it. The READUNCOMMITTED hints let each
            // read see uncommitted rows.
            string strQuery = string.Format(@"
                Create Function [dbo].[fn_GetStrategyBinsForStorer](@Storer int)
                Returns @RecursionCTE Table (iMasterId int)
                as
                begin
                    Declare @StrategyId int
                    Select @StrategyId = iStrategy from muWms_Storer WITH(READUNCOMMITTED) Where iMasterId = @Storer
                    insert into @RecursionCTE
                    Select g.iMasterId BinId from mWms_Strategy a WITH(READUNCOMMITTED) Inner Join
                    mWms_Strategy_Details b WITH(READUNCOMMITTED) on b.iStrategyId = a.iId Inner Join 
                    muCore_Warehouse c WITH(READUNCOMMITTED) On c.iMasterId = b.iRefTypeId Inner Join
                    muWms_Area d WITH(READUNCOMMITTED) on d.iInvTag = c.iMasterId Inner Join
                    muWms_Zone e WITH(READUNCOMMITTED) on e.iArea = d.iMasterId Inner Join
                    muWms_Rack f WITH(READUNCOMMITTED) on f.iZone = e.iMasterId Inner Join 
                    muCore_Bins g WITH(READUNCOMMITTED) on g.iRack = f.iMasterId where iRefType = 1  and a.iId = @StrategyId
                    Union All
                    Select g.iMasterId BinId from mWms_Strategy a WITH(READUNCOMMITTED) Inner Join
                    mWms_Strategy_Details b WITH(READUNCOMMITTED) on b.iStrategyId = a.iId Inner Join 
                    muWms_Area d WITH(READUNCOMMITTED) on d.iMasterId = b.iRefTypeId Inner Join
                    muWms_Zone e WITH(READUNCOMMITTED) on e.iArea = d.iMasterId Inner Join
                    muWms_Rack f WITH(READUNCOMMITTED) on f.iZone = e.iMasterId Inner Join 
                    muCore_Bins g WITH(READUNCOMMITTED) on g.iRack = f.iMasterId where iRefType = 2   and a.iId = @StrategyId
                    Union All
                    Select g.iMasterId BinId from mWms_Strategy a WITH(READUNCOMMITTED) Inner Join
                    mWms_Strategy_Details b WITH(READUNCOMMITTED) on b.iStrategyId = a.iId Inner Join 
                    muWms_Zone c WITH(READUNCOMMITTED) On c.iMasterId = b.iRefTypeId Inner Join
                    muWms_Rack f WITH(READUNCOMMITTED) on f.iZone = c.iMasterId Inner Join 
                    muCore_Bins g WITH(READUNCOMMITTED) on g.iRack = f.iMasterId where iRefType = 3 and a.iId = @StrategyId
                    Union All
                    Select g.iMasterId BinId from mWms_Strategy a WITH(READUNCOMMITTED) Inner Join
                    mWms_Strategy_Details b WITH(READUNCOMMITTED) on b.iStrategyId = a.iId Inner Join 
                    muWms_Aisle c WITH(READUNCOMMITTED) On c.iMasterId = b.iRefTypeId Inner Join
                    muWms_Area d WITH(READUNCOMMITTED) on d.iMasterId = c.iArea Inner Join
                    muWms_Zone e WITH(READUNCOMMITTED) on e.iArea = d.iMasterId Inner Join
                    muWms_Rack f WITH(READUNCOMMITTED) on f.iZone = e.iMasterId Inner Join 
                    muCore_Bins g WITH(READUNCOMMITTED) on g.iRack = f.iMasterId where iRefType = 4 and a.iId = @StrategyId
                    Union All
                    Select g.iMasterId BinId from mWms_Strategy a WITH(READUNCOMMITTED) Inner Join
                    mWms_Strategy_Details b WITH(READUNCOMMITTED) on b.iStrategyId = a.iId Inner Join 
                    muWms_Rack c WITH(READUNCOMMITTED) On c.iMasterId = b.iRefTypeId Inner Join
                    muCore_Bins g WITH(READUNCOMMITTED) on g.iRack = c.iMasterId where iRefType = 5 and a.iId = @StrategyId
                    Union All
                    Select b.iRefTypeId BinId from mWms_Strategy a WITH(READUNCOMMITTED) Inner Join
                    mWms_Strategy_Details b WITH(READUNCOMMITTED) on b.iStrategyId = a.iId Where iRefType = 6 and a.iId = @StrategyId
                return
                end");

            return strQuery;
        }
        /// <summary>
        /// Adds four bin dropdowns to the master whose type id comes from the preference table,
        /// then two checkboxes to the bins master. It returns false as soon as strErrorMsg is
        /// non-empty after a save, and true after all six saves. Fields saved before a failure are
        /// not undone here. strErrorMsg must not be null, since its Length is read.
        /// </summary>
        public bool UpdateWarehouseMasteronEnableWMS(ref string strErrorMsg, int iCompanyId)
        {
            DbCommand cmd = null;
            // m_db is created only when it is not yet set; an m_db that is already set is kept
            // whatever iCompanyId is passed.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // The preference value at category 0, field 1 becomes the master type id for the first
            // four fields. ExecuteScalar gives null when no row matches, and Convert.ToInt32 turns
            // that into 0.
            string sQry = string.Format(@"Select iValue from cCore_PreferenceVal_0 With (ReadUncommitted) where iCategory = 0 and iFieldId = 1");
            cmd = m_db.GetSqlStringCommand(sQry);
            int iStandardMasterId = Convert.ToInt32(m_db.ExecuteScalar(cmd));
            // The view id and tab id are each the first row found for that master; with no row,
            // each comes back as 0.
            sQry = string.Format("select top 1 iViewId from cCore_MasterView where iMasterId=" + iStandardMasterId);
            cmd = m_db.GetSqlStringCommand(sQry);            
            int iViewId = Convert.ToInt32(m_db.ExecuteScalar(cmd));
            sQry = string.Format("select top 1 iTabId from cCore_MasterTabs where iMasterId =" + iStandardMasterId);
            cmd = m_db.GetSqlStringCommand(sQry);
            int iTabId = Convert.ToInt32(m_db.ExecuteScalar(cmd));
            int ITableID = 0;
            string sTableName = "";
            // Only rows with bTableType, bDefault and bMainTable all 0 qualify. If several match,
            // the loop leaves the last row's id and name; if none match, both keep their starting
            // values.
            sQry = string.Format("select iTableId,sTableName from cCore_MasterTables where bTableType = 0 and bDefault = 0 and bMainTable = 0 and iTabId =" + iTabId);
            cmd = m_db.GetSqlStringCommand(sQry);
            IDataReader readerDetails = m_db.ExecuteReader(cmd);
            // Columns are read by position, 0 and 1, so they must stay in the select order
            // iTableId, sTableName.
            while (readerDetails.Read())
            {
                ITableID = Convert.ToInt32(readerDetails[0]);
                sTableName = Convert.ToString(readerDetails[1]);
            }
            // The reader is closed here, before the field lookups and saves below send their own
            // commands.
            readerDetails.Close();

            // This one MasterCustomization instance handles every field-id and table-id lookup and
            // all six saves.
            MasterCustomization objAddFields = new MasterCustomization();
            AddField objAddfield = new AddField();
            // Each floor dropdown links to v_BinByWarehouse, storing iMasterId and showing sName.
            // Its filter matches iWarehouseId against a current-table field whose id GetFieldId
            // returns for iMasterId.
            objAddfield = new AddField
            {
                FieldsDetails = new Fields
                {
                     FieldCaption = "Default receiving Floor",
                    FieldName = "iDefaultreceivingFloor",
                    FieldOrder = 6,
                    DataTypeId = (short)DataStructs.MasterDataTypes.MASTER,
                    DisplayControlId = (short)DataStructs.DisplayControls.DROPDOWN,
                    IncludeGroups = 2,
                    LinkMaster = "v_BinByWarehouse",
                    IsDefault=true,
                    LinkValueField = "iMasterId",
                    LinkDisplayField = "sName",
                    MandatoryFields = "iMasterId,sName",
                    FilterCriteria = new FilterCriteria[]
                    {
                        new FilterCriteria
                        {
                            // GetFieldId also receives strErrorMsg by ref and runs while the
                            // initializer is evaluated, which is before SaveExtraField is called.
                            FilterOnColumnValue = 3,
                            FilterOnColumn = "iWarehouseId",
                            OperatorID = ((short)(DataStructs.UserMasterOperator.NONE)),
                            CompareWith = ((byte)(FilterAttributes.CURRENT_TABLE)),
                            FilterFieldID = objAddFields.GetFieldId("iMasterId",(short)(DataStructs.DisplayControls.DROPDOWN),ref strErrorMsg,iCompanyId)
                        }

                    }
                },
                MasterName = "Inv Tag",
                MasterTypeId = iStandardMasterId,
                TabId = iTabId,
                TableId = ITableID,
                ViewId = iViewId,
                TableName = sTableName,
            };
              // Each save has its own Length check, so a failure stops the method before the next
              // field is saved. The four dropdowns are saved in FieldOrder 6 to 9.
              objAddFields.SaveExtraField(objAddfield, ref strErrorMsg, iCompanyId, false); 
            if (strErrorMsg.Length > 0)
            {
                return false;
            }

            // Same settings as the receiving floor field apart from caption, name and FieldOrder
            // 7.
            objAddfield = new AddField
            {
                FieldsDetails = new Fields
                {
                     FieldCaption = "Default Shipping Floor",
                    FieldName = "iDefaultShippingFloor",
                    FieldOrder = 7,
                    DataTypeId = (short)DataStructs.MasterDataTypes.MASTER,
                    DisplayControlId = (short)DataStructs.DisplayControls.DROPDOWN,
                    IncludeGroups = 2,
                    IsDefault = true,
                    LinkMaster = "v_BinByWarehouse",
                    LinkValueField = "iMasterId",
                    LinkDisplayField = "sName",
                    MandatoryFields = "iMasterId,sName",
                    FilterCriteria = new FilterCriteria[]
                    {
                        new FilterCriteria
                        {
                            // The filter and link settings match the other three dropdowns, so a
                            // change to one must be copied to the rest to keep them alike.
                            FilterOnColumnValue = 3,
                            FilterOnColumn = "iWarehouseId",
                            OperatorID = ((short)(DataStructs.UserMasterOperator.NONE)),
                            CompareWith = ((byte)(FilterAttributes.CURRENT_TABLE)),
                            FilterFieldID = objAddFields.GetFieldId("iMasterId",(short)(DataStructs.DisplayControls.DROPDOWN),ref strErrorMsg,iCompanyId)
                        }

                    }
                },
                MasterName = "Inv Tag",
                MasterTypeId = iStandardMasterId,
                TabId = iTabId,
                TableId = ITableID,
                ViewId = iViewId,
                TableName = sTableName,
            };
            objAddFields.SaveExtraField(objAddfield, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0)
            {
                return false;
            }

            // Same settings again, with FieldOrder 8.
            objAddfield = new AddField
            {
                FieldsDetails = new Fields
                {
                     FieldCaption = "Default moving Floor",
                    FieldName = "iDefaultmovingFloor",
                    FieldOrder = 8,
                    DataTypeId = (short)DataStructs.MasterDataTypes.MASTER,
                    DisplayControlId = (short)DataStructs.DisplayControls.DROPDOWN,
                    IncludeGroups = 2,
                    IsDefault = true,
                    LinkMaster = "v_BinByWarehouse",
                    LinkValueField = "iMasterId",
                    LinkDisplayField = "sName",
                    MandatoryFields = "iMasterId,sName",
                    FilterCriteria = new FilterCriteria[]
                    {
                        new FilterCriteria
                        {
                            FilterOnColumnValue = 3,
                            FilterOnColumn = "iWarehouseId",
                            OperatorID = ((short)(DataStructs.UserMasterOperator.NONE)),
                            CompareWith = ((byte)(FilterAttributes.CURRENT_TABLE)),
                            FilterFieldID = objAddFields.GetFieldId("iMasterId",(short)(DataStructs.DisplayControls.DROPDOWN),ref strErrorMsg,iCompanyId)
                        }

                    }
                },
                MasterName = "Inv Tag",
                MasterTypeId = iStandardMasterId,
                TabId = iTabId,
                TableId = ITableID,
                ViewId = iViewId,
                TableName = sTableName,
            };
              objAddFields.SaveExtraField(objAddfield, ref strErrorMsg, iCompanyId, false); 
            if (strErrorMsg.Length > 0)
            {
                return false;
            }

             // Same settings again, with FieldOrder 9; this is the last field added to the master
             // taken from the preference table.
             objAddfield = new AddField
            {
                FieldsDetails = new Fields
                {
                     FieldCaption = "Default Return Floor",
                    FieldName = "iDefaultReturnFloor",
                    FieldOrder = 9,
                    DataTypeId = (short)DataStructs.MasterDataTypes.MASTER,
                    DisplayControlId = (short)DataStructs.DisplayControls.DROPDOWN,
                    IncludeGroups = 2,
                    IsDefault = true,
                    LinkMaster = "v_BinByWarehouse",
                    LinkValueField = "iMasterId",
                    LinkDisplayField = "sName",
                    MandatoryFields = "iMasterId,sName",
                    FilterCriteria = new FilterCriteria[]
                    {
                        new FilterCriteria
                        {
                            FilterOnColumnValue = 3,
                            FilterOnColumn = "iWarehouseId",
                            OperatorID = ((short)(DataStructs.UserMasterOperator.NONE)),
                            CompareWith = ((byte)(FilterAttributes.CURRENT_TABLE)),
                            FilterFieldID = objAddFields.GetFieldId("iMasterId",(short)(DataStructs.DisplayControls.DROPDOWN),ref strErrorMsg,iCompanyId)
                        }

                    }
                },
                MasterName = "Inv Tag",
                MasterTypeId = iStandardMasterId,
                TabId = iTabId,
                TableId = ITableID,
                ViewId = iViewId,
                TableName = sTableName,
            };
              objAddFields.SaveExtraField(objAddfield, ref strErrorMsg, iCompanyId, false); 
            if (strErrorMsg.Length > 0)
            {
                return false;
            }
            ///Add Bool Fields

            objAddfield = new AddField
            {
                FieldsDetails = new Fields
                {
                    FieldCaption = "Hold",
                    FieldName = "bHold",
                    FieldOrder = 5,
                    DataTypeId = (short)DataStructs.MasterDataTypes.BOOLEAN,
                    DisplayControlId = (short)DataStructs.DisplayControls.CHECKBOX,                    
                    IsDefault = true,                   
                },
                MasterName = "Bins",
                MasterTypeId = (int)DataStructs.DocumentType.BINS_MASTER_STRUCTURE,
                TabId = (int)DataStructs.DocumentType.BINS_MASTER_STRUCTURE,
                TableId = objAddFields.GetTableId("iCapacity",(int)DataStructs.DocumentType.BINS_MASTER_STRUCTURE,ref strErrorMsg,iCompanyId),
                ViewId = (int)DataStructs.DocumentType.BINS_MASTER_STRUCTURE,
                TableName = "muCore_Bins",
            };
          
              // Hold goes on the bins master. BINS_MASTER_STRUCTURE serves as its master type, tab
              // and view id, and its table id is the one GetTableId returns for iCapacity under
              // that master.
              objAddFields.SaveExtraField(objAddfield, ref strErrorMsg, iCompanyId, false); 
            if (strErrorMsg.Length > 0)
            {
                return false;
            }
            // Damaged has the same target as Hold, with FieldOrder 6; GetTableId is looked up
            // again rather than reused.
            objAddfield = new AddField
            {
                FieldsDetails = new Fields
                {
                    FieldCaption = "Damaged",
                    FieldName = "bDamaged",
                    FieldOrder = 6,
                    DataTypeId = (short)DataStructs.MasterDataTypes.BOOLEAN,
                    DisplayControlId = (short)DataStructs.DisplayControls.CHECKBOX,                    
                    IsDefault = true,
                },
                MasterName = "Bins",
                MasterTypeId = (int)DataStructs.DocumentType.BINS_MASTER_STRUCTURE,
                TabId = (int)DataStructs.DocumentType.BINS_MASTER_STRUCTURE,
                TableId = objAddFields.GetTableId("iCapacity", (int)DataStructs.DocumentType.BINS_MASTER_STRUCTURE, ref strErrorMsg, iCompanyId),
                ViewId = (int)DataStructs.DocumentType.BINS_MASTER_STRUCTURE,
                TableName = "muCore_Bins",
            };
              // As with every save here, a failure stops the method, and Hold stays saved.
              objAddFields.SaveExtraField(objAddfield, ref strErrorMsg, iCompanyId, false); 
            if (strErrorMsg.Length > 0)
            {
                return false;
            }
            // Reached only when none of the six saves left a message in strErrorMsg.
            return true;
        }
    }
}
