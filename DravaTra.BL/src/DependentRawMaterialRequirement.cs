/*
 * Reads a product's dependent raw-material requirements, their staged stock reservations, reorder
 * policies and recent vendor purchases from the company's MRP tables, and turns the selected
 * requirements into posted purchase vouchers. GetDependentRequirementData runs one SQL batch with
 * three result sets and packs them, plus vendor history, into a DPRDetails. GetProcurementPosting
 * takes lists of the same requirement and reservation types and posts vouchers through
 * PostingToFocus8New: one per row, per vendor, per BOM tag value, or all rows together. It then
 * writes link rows, moves reservations and saves releases inside one database transaction. Each
 * method gets its Database and table suffix from the company id, reads packed integer dates in the
 * calendar set by the static MRPGlobal.m_objCalType, and logs failures to the instance's
 * day-stamped file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Focus.Common.DataStructs;
using System.Data.Common;
using Focus.DatabaseFactory;
using Focus.QC.DataStructs;
using DravaTra.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Transactions.BL;
using Focus.CoreMasters.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreTransaction.BL;


namespace DravaTra.BL
{
    /// <summary>
    /// Its only state is the log file name. Each method opens its own Database for the company id
    /// it is given, so one instance can serve calls for different companies.
    /// </summary>
    public class DependentRawMaterialRequirement
    {
        /// <summary>
        /// The file name is fixed when the instance is created. Day and month are padded to two
        /// digits; d2 never shortens the year, so the year stays four digits, giving "MRP" + DD +
        /// MM + YYYY + ".txt".
        /// </summary>
        private string strLogFile = String.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// Reads requirements for a product hierarchy, production order hierarchy and warehouse. A
        /// value of 0 or less for any of the three drops that filter. It then looks up a buying
        /// rate per row, reads recent vendors, and fetches item history for the first vendor. It
        /// returns a filled DPRDetails, or null after any exception.
        /// </summary>
        public DPRDetails GetDependentRequirementData(int iProductID,long iProdOrderID, int iWareHouseId, int iCompanyId, int iUserId)
        {
            // The result object gets its four lists only at the end of the try block, so a failure
            // part-way never hands back half-filled data.
            DPRDetails objMRPData = new DPRDetails();
            List<MRPOrderToRaiseDPR> m_lstMRPData = new List<MRPOrderToRaiseDPR>();
            List<MRPStockReservation> m_lstStockReservation = new List<MRPStockReservation>();
            List<MRPProductsPolicyInfo> m_lstMRPProductsPolicy = new List<MRPProductsPolicyInfo>();
            List<VendorsHistory> m_lstRecentVendorHistory = new List<VendorsHistory>();
            // Connection details come from the company id. FConvert.GetSuffix with the same id
            // selects that company's set of tables in every query below.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;
            IDataReader dr = null;
            string s = string.Empty;
            // mrpGlb supplies both the average rate and the vendor buying-rate lookups for each
            // requirement row.
            MRPGlobal mrpGlb = new MRPGlobal();
            // strErrorMsg is passed by ref to GeBuyingRate, which may write into it.
            string strErrorMsg = string.Empty;
            // wipstrno is empty and fills the {6} slot of the batch, so no extra join text is
            // placed between the production order join and the vendor join.
            string wipstrno = string.Empty;
            // This holds SQL expression text rather than a date. It is placed into the batch as
            // {5} and evaluated per row as ProcurementDueDate.
            string strOrderDueDate = string.Empty;
            MRPGlobal mprglb = new MRPGlobal();
            string strRefOrdNo = string.Empty;

            
            

           // The calendar choice comes from the static, shared MRPGlobal.m_objCalType, the same
           // setting every GetToday call in this class uses.
           if(MRPGlobal.m_objCalType==CalendarType.Persian)
                   {
                     // For the Persian calendar, the integer due date is turned into a Gregorian
                     // date, moved back by the safety lead time and converted to Persian before
                     // being packed back into an integer.
                     strOrderDueDate="dbo.DateToInt(dbo.GregorianToPersian(((Convert(varchar, DATEADD(day,-(isnull(SaftyLeadTime,0)), dbo.IntToGregDate(DepReq.iDueDate)),23)))))";
                   }
           else
                   {
                     // This moves the due date back by SaftyLeadTime days, with null treated as 0.
                     // Example: a due date on day 20 with a safety lead time of 3 gives a
                     // procurement due date on day 17 of the same month.
                     strOrderDueDate="dbo.DateToInt(DATEADD(DAY,-(ISNULL(SaftyLeadTime,0)),(dbo.IntToDate(DepReq.iDueDate))))";
                   }
            
           // The placeholders are: {0} the company suffix, {1} the product id, {2} the calling
           // type, {3} the production order id, {4} the warehouse id, {5} the due date expression
           // and {6} wipstrno. The calling type is fixed at 2, so the product filter matches
           // iProductId. The condition is built in stages: product hierarchy, then production
           // order hierarchy, then warehouse. Each stage starts with Where, or appends with and if
           // a condition already exists. Example: product 5, order 0 and warehouse 3 give
           // iProductId in the hierarchy of 5 and iWareHouseID =3.
           try
            {
                    // The three SELECTs at the end must stay in this order, because the reader
                    // loop maps result set 0 to requirements, 1 to stock reservations and 2 to
                    // reorder policies.
                    s = string.Format(@"declare  @ProductId INT={1}         
                declare  @CallingType INT={2}   
                declare  @ProdOrderID INT = {3}
                declare  @WareHouseID INT={4}
                SET NOCOUNT ON                  
                DECLARE @Query VARCHAR(MAX)        
                SET @Query=''        
                DECLARE @Cond VARCHAR(MAX)        
                SET @Cond=''    
                DECLARE @ProdCnt INT        
                SET @ProdCnt=0        
                CREATE  TABLE  #ProductTable (ProductID VARCHAR(10))     
                IF @ProductId>0    
                BEGIN    
                INSERT INTO #ProductTable (ProductID)  
                SELECT Master_Id FROM dbo.[fMRP_GetProductHierarchy](CASE @ProductId WHEN 0 THEN '' ELSE cast( @ProductId AS VARCHAR(10)) END)        
                IF @CallingType=0         
                BEGIN        
                SET @Cond=' Where     (dbo.vMRP_DependentRequirements{0}.iMainProductID in (SELECT ProductID FROM   #ProductTable))'  
                END        
                ELSE IF @CallingType=1         
                    BEGIN        
                SET @Cond=' Where    (dbo.vMRP_DependentRequirements{0}.iParentProductId in (SELECT ProductID FROM   #ProductTable))'         
                END        
                IF @CallingType=2         
                BEGIN        
                SET @Cond=' Where    (dbo.vMRP_DependentRequirements{0}.iProductId in (SELECT ProductID FROM   #ProductTable))'         
                END        
                END        
                CREATE TABLE #DR (ReplenishmentType VARCHAR(20), DocumentNo VARCHAR(100), ProductName VARCHAR(400),ProductCode VARCHAR(200),      
                ProductID INT,Date int ,ProductionDueDate int,ProcurementDueDate int,  Quantity DECIMAL(20,9), Unit VARCHAR(200), VendorID INT,VendorName VARCHAR(100),        
                TransactionID BIGINT, DocumentType TINYINT,  UnitID INT,  BuyingRate DECIMAL(20,9), iWareHouseID INT, ProductionOrderNo VARCHAR(60), ProdOrderID INT,  
                MainProdOrderID INT,RefOrderNo VARCHAR(255),iDefaultCurrency INT,SaftyLeadTime INT,iParentProductId int,ParentProductName VARCHAR(400),ParentProductCode VARCHAR(200),iTagFilterId int ,iTagFilterValue int)         
                IF @Cond = ''  
                BEGIN
                    SET @Cond = CASE WHEN @ProdOrderID > 0 THEN ' Where ProdOrderID in (Select Master_Id From fnMR_GetCompleteProductionOrderHierarchy{0}(' +   
                    cast(@ProdOrderID AS VARCHAR(20)) + '))' ELSE '' END   
                END  
                ELSE  
                BEGIN  
                    SET @Cond = @Cond + CASE WHEN @ProdOrderID > 0 THEN ' and ProdOrderID in (Select Master_Id From fnMR_GetCompleteProductionOrderHierarchy{0}(' +   
                    cast(@ProdOrderID AS VARCHAR(20)) + '))' ELSE '' END  
                END  
                     
                IF @Cond=''
                BEGIN
                SET @Cond = CASE WHEN @WareHouseID > 0 THEN ' Where iWareHouseID ='+   
                cast(@WareHouseID AS VARCHAR(20)) ELSE '' END  
                END
                ELSE
                BEGIN
                SET @Cond = @Cond + CASE WHEN @WareHouseID > 0 THEN ' and iWareHouseID ='+   
                cast(@WareHouseID AS VARCHAR(20)) ELSE '' END  
                END
    
                SET @Query='INSERT INTO #DR                  
                Select ReplenishmentType , DocumentNo , ProductName ,ProductCode , ProductID ,
				DepReq.iDate as Date ,DepReq.iDueDate AS ProductionDueDate, {5}  as ProcurementDueDate, 
                Quantity , DepReq.Unit , case when VendorID =0 then rr.iDefaultVendor else VendorID End VendorID ,case when VendorID =0 then sVendorName else  VendorName end VendorName,TransactionID , DocumentType , 
                case when DepReq.UnitID =0 then iDefaultPurchaseUnit else DepReq.UnitID end UnitID,ISNULL(mRate,1),DepReq.iWareHouseID,ProductionOrderNo,ProdOrderID,iMainProductID,  
                (Select sRefOrderNo From tmrp_prodorder{0}  Where iProdOrderId = ProdOrderID) as RefOrderNo,iDefaultCurrency,isnull(SaftyLeadTime,0) SaftyLeadTime,
                DepReq.iParentProductId,vMRP_Products.Name ParentProductName,vMRP_Products.Code ParentProductCode ,isnull(ProdOrder.iTagFilterId,0) iTagFilterId,isnull(ProdOrder.iTagFilterValue,0) iTagFilterValue
                FROM vMRP_DependentRequirements{0}   DepReq
                inner join vMRP_Products on vMRP_Products.MasterId=DepReq.iParentProductId
                inner join tMrp_ProdOrder_0 ProdOrder on ProdOrder.iProdOrderId=DepReq.ProdOrderID
                {6}
                Left join (Select iDefaultVendor,r.iMasterId,irWarehouse,sName sVendorName,iDefaultPurchaseUnit,a.iDefaultCurrency From muCore_Product_Replenishment_Details  r
			                Inner Join vmCore_Account a On a.iMasterId = r.iDefaultVendor and iTreeid=1
			                Inner Join muCore_Product_Units u On u.iMasterId = r.iMasterId) rr on iMasterId =ProductID And irWarehouse = case when DepReq.iWareHouseID =-1 
							then 0 else DepReq.iWareHouseID ENd'+ @Cond        
                EXEC (@Query)        
                PRINT @Query  
				--select * from #DR
                SELECT CAST(0 AS BIT ) [Select],DATE DATE ,  ProductionDueDate , ProcurementDueDate ,            
                ReplenishmentType ReplenishmentType ,DocumentNo  DocumentNo ,ProductID ProductID ,ProductName  ProductName , ProductCode ProductCode,           
                ABS(Quantity) Quantity ,Unit Unit,Isnull(VendorID,-1) VendorID,  VendorName, TransactionID, DocumentType ,isnull(UnitID,-1) UnitID , BuyingRate , iWareHouseID, v_Warehouse.sName WarehouseName,   
                v_Warehouse.bGroup IsGroup, ProductionOrderNo, ProdOrderID, MainProdOrderID, RefOrderNo,isnull(iDefaultCurrency,-1) iDefaultCurrency,SaftyLeadTime--, vMCore_Product.*  
                ,isnull(a.iReqTransactionId,0)  SalesOrderOrPIOId  ,case when a.iResDocType=0 then 0 else 1 end bSalesOrder,iParentProductId,ParentProductName,ParentProductCode,iTagFilterId,iTagFilterValue
                FROM #DR   
                LEFT OUTER JOIN vmCore_InvTag v_Warehouse ON #DR.iWareHouseID = v_Warehouse.iMasterId    
                left join  (
                            select top 1 tMrp_ProdOrder{0}.iProdOrderId,tCore_ReservedStock{0}.iReqTransactionId,tCore_ReservedStock{0}.iResDocType from tMrp_ProdOrder{0}
                            inner join tMrp_ProdOrderBody{0} on tMrp_ProdOrderBody{0}.iProdOrderId=tMrp_ProdOrder{0}.iProdOrderId
                            inner join tCore_ReservedStock{0} on tCore_ReservedStock{0}.iFullfillTransId=tMrp_ProdOrderBody{0}.iMasterID and tCore_ReservedStock{0}.iType=11
                            ) as a
                            on a.iProdOrderId  in ( dbo.fMRP_GetMainProductionOrderId{0}(#DR.ProdOrderID)) 
                            --inner join tMrp_ProdOrder{0} on tMrp_ProdOrder{0}.iProdOrderId= dbo.fMRP_GetMainProductionOrderId{0}(#DR.ProdOrderID)
                            --inner join tMrp_ProdOrderBody{0}  on tMrp_ProdOrderBody{0}.iProdOrderId=tMrp_ProdOrder{0}.iProdOrderId 
                            --inner join tCore_ReservedStock{0} on tCore_ReservedStock{0}.iFullfillTransId=tMrp_ProdOrderBody{0}.iMasterID and tCore_ReservedStock{0}.iType=11       
                ORDER BY ProcurementDueDate ,ProductID  ,TransactionID            
   
                SELECT iDocumentType,iReserveBy,iReserveID,iProductID,fQuantity,iDate    
                FROM dbo.mMRP_StkReserve{0}    
                WHERE iReserveType=2 AND iReserveID IN (SELECT DocumentNo  FROM #DR)    
  
                SELECT iMasterId ID ,szName Name,szCode Code,ReorderPolicyName ,isnull(ReorderPolicy,0) ReorderPolicy,isnull(ReorderCycle,0) ReorderCycle, isnull(SafetyStock,0) SafetyStock,MaxOrderQty ,MinOrderQty,ReordePoint,MaxInventory,ReorderQty      
                FROM dbo.fMRP_Product(@WareHouseID)  WHERE iMasterId  IN ( SELECT ProductID  FROM #DR) ORDER BY szName      
                                       
                drop table	#DR
                drop table #ProductTable", FConvert.GetSuffix(iCompanyId), iProductID, 2, iProdOrderID, iWareHouseId,strOrderDueDate,wipstrno); 

                // The rows come back ordered by procurement due date, then product, then
                // transaction id, and the list keeps that order.
                cmd = db.GetSqlStringCommand(s);
                // One reader covers all three result sets. It is closed before dr and cmd are
                // reused for the vendor query.
                dr = db.ExecuteReader(cmd);
                // BaseBuyingRate is reassigned for every row, so no rate carries over from the
                // previous product.
                decimal BaseBuyingRate = 0;
                // The first result set is read without calling NextResult. Later passes advance
                // only while NextResult reports another set, so a batch with fewer sets simply
                // stops.
                for (int i = 0; i == 0 || dr.NextResult(); ++i)
                {
                    // Result set numbering starts at 0, in the order the batch issues its three
                    // SELECTs.
                    switch (i)
                    {
                        // Requirement rows. In SQL, VendorID and UnitID fall back first to the
                        // replenishment defaults and then to -1, and Quantity is made absolute.
                        case 0:
                            while (dr.Read())
                            {
                                MRPOrderToRaiseDPR m_objMRPTemp = new MRPOrderToRaiseDPR();
                                // The Select column is a constant cast to bit 0, so every row
                                // starts unselected.
                                m_objMRPTemp.bSelect = Convert.ToBoolean(dr["Select"]);
                                m_objMRPTemp.iDate = Convert.ToInt32(dr["Date"]);
                                // The raw production due date is kept as iCustomerDueDate.
                                // iDueDate gets the procurement date, which is already moved back
                                // by the safety lead time.
                                m_objMRPTemp.iCustomerDueDate = Convert.ToInt32(dr["ProductionDueDate"]);
                                m_objMRPTemp.iDueDate = Convert.ToInt32(dr["ProcurementDueDate"]);
                                m_objMRPTemp.sReplenishmentType = Convert.ToString(dr["ReplenishmentType"]);
                                m_objMRPTemp.sDocumentNo = Convert.ToString(dr["DocumentNo"]);
                                m_objMRPTemp.iProductID = Convert.ToInt32(dr["ProductID"]);
                                m_objMRPTemp.sProductName = Convert.ToString(dr["ProductName"]);
                                m_objMRPTemp.sProductCode = Convert.ToString(dr["ProductCode"]);
                                // Quantity is ABS of the stored value, so dQuantity is not
                                // negative here even where the requirement is stored negative.
                                m_objMRPTemp.dQuantity = Convert.ToDouble(dr["Quantity"]);
                                m_objMRPTemp.sUnit = Convert.ToString(dr["Unit"]);
                                // This is the requirement's vendor, or the product's default
                                // replenishment vendor when the requirement has 0, or -1 when the
                                // vendor join finds nothing.
                                m_objMRPTemp.iVendorID = Convert.ToInt32(dr["VendorID"]);                                
                                m_objMRPTemp.lTransactionID = Convert.ToInt64(dr["TransactionID"]);
                                m_objMRPTemp.iDocumentType = Convert.ToInt32(dr["DocumentType"]);
                                // The unit is the requirement's own unit, or the default purchase
                                // unit when it is 0, or -1 when both are missing.
                                m_objMRPTemp.iUnitID = Convert.ToInt32(dr["UnitID"]);
                                m_objMRPTemp.iWareHouseID = Convert.ToInt32(dr["iWareHouseID"]);
                                m_objMRPTemp.sWarehouseName = Convert.ToString(dr["WarehouseName"]);
                                // The warehouse tag comes through a left join. A warehouse with no
                                // tag row has a null IsGroup, which is stored as 0.
                                m_objMRPTemp.iIsGroup = dr["IsGroup"] == DBNull.Value ? 0 : Convert.ToInt32(dr["IsGroup"]);
                                m_objMRPTemp.sProductionOrderNo = Convert.ToString(dr["ProductionOrderNo"]);
                                // ProdOrderID can be null in the view; a null is stored as 0 here.
                                m_objMRPTemp.iProdOrderID = dr["ProdOrderID"] == DBNull.Value ?0 :Convert.ToInt64(dr["ProdOrderID"]);
                                // In the batch, the MainProdOrderID column is filled from the
                                // view's iMainProductID column.
                                m_objMRPTemp.iMainProdOrderID = Convert.ToInt64(dr["MainProdOrderID"]);
                                m_objMRPTemp.sRefOrderNo = Convert.ToString(dr["RefOrderNo"]);
                                // Each row starts with an empty status and not raised; posting
                                // later fills the order fields.
                                m_objMRPTemp.sStatus = "";
                                m_objMRPTemp.bRaised = false;
                                // The sales order or PIO id comes from a left join, with a null
                                // turned into 0. bSalesOrder is 0 only when iResDocType is 0. A
                                // row with no joined reservation gets 1, because the null
                                // comparison falls to the else branch.
                                m_objMRPTemp.lSalesOrderOrPIOId = Convert.ToInt64(dr["SalesOrderOrPIOId"]);
                                m_objMRPTemp.iSalesOrder = Convert.ToInt32(dr["bSalesOrder"]);
                                m_objMRPTemp.iParentProductId = Convert.ToInt32(dr["iParentProductId"]);
                                m_objMRPTemp.sParentProductName = Convert.ToString(dr["ParentProductName"]);
                                m_objMRPTemp.sParentProductCode = Convert.ToString(dr["ParentProductCode"]);
                                // The production order's tag filter id and value become the BOM
                                // tag id and value, with null turned into 0. GetProcurementPosting
                                // groups vouchers by these values when BOM tags are passed.
                                m_objMRPTemp.iBOMTagId = Convert.ToInt32(dr["iTagFilterId"]);
                                m_objMRPTemp.iBOMTagValue = Convert.ToInt32(dr["iTagFilterValue"]);

                                // The average rate takes precedence. The vendor buying-rate lookup
                                // is used only when the average is zero or negative, and the rate
                                // stays 0 when neither source gives a positive value.
                                BaseBuyingRate = mrpGlb.GetAveragerate(m_objMRPTemp.iProductID, m_objMRPTemp.iWareHouseID, 0, db, iCompanyId,0,0);
                                if (BaseBuyingRate <= 0)
                                {
                                    // The fallback lookup uses the row's vendor, product,
                                    // warehouse and unit, priced as of today in the configured
                                    // calendar.
                                    decimal[] dBuyingRate = mrpGlb.GeBuyingRate(m_objMRPTemp.iVendorID, m_objMRPTemp.iProductID, m_objMRPTemp.iWareHouseID, new Date().GetToday(MRPGlobal.m_objCalType).Value, 0, m_objMRPTemp.iUnitID, ref strErrorMsg, 0, iCompanyId);
                                    if (dBuyingRate != null && dBuyingRate.Count() > 0)
                                    {
                                        // BaseBuyingRate is at most 0 on this path, so the first
                                        // vendor rate is used when positive and 0 otherwise.
                                        // Example: an average of 0 and a vendor rate of 12.5 give
                                        // 12.5; a vendor rate of -3 gives 0.
                                        m_objMRPTemp.dBuyingRate = BaseBuyingRate>0?BaseBuyingRate: (dBuyingRate[0] > 0 ? dBuyingRate[0] : 0);
                                    }
                                    else
                                    {
                                        m_objMRPTemp.dBuyingRate = 0;
                                    }
                                }
                                else
                                {
                                    m_objMRPTemp.dBuyingRate = BaseBuyingRate;
                                }

                                // SQL has already turned a null SaftyLeadTime into 0, so this
                                // conversion gets an integer.
                                m_objMRPTemp.iSafetyLeadTime = Convert.ToInt32(dr["SaftyLeadTime"]);
                                m_lstMRPData.Add(m_objMRPTemp);
                            }
                            break;

                        // Stock reservations with iReserveType 2 whose iReserveID appears among
                        // the DocumentNo values of the requirement rows.
                        case 1:
                            while (dr.Read())
                            {
                                MRPStockReservation m_objMRPTemp = new MRPStockReservation();
                                m_objMRPTemp.iDocumentType = Convert.ToInt32(dr["iDocumentType"]);
                                m_objMRPTemp.iReserveBy = Convert.ToInt64(dr["iReserveBy"]);
                                m_objMRPTemp.iReserveID = Convert.ToInt64(dr["iReserveID"]);
                                m_objMRPTemp.iProductID = Convert.ToInt32(dr["iProductID"]);
                                // fQuantity is kept as stored here. The move batch in
                                // GetProcurementPosting applies ABS itself.
                                m_objMRPTemp.dQuantity = Convert.ToDouble(dr["fQuantity"]);
                                m_objMRPTemp.iDate = Convert.ToInt32(dr["iDate"]);

                                m_lstStockReservation.Add(m_objMRPTemp);
                            }
                            break;
                        // Reorder policy rows from fMRP_Product for the requested warehouse,
                        // limited to products in the requirement rows and ordered by name. SQL
                        // defaults only policy, cycle and safety stock to 0.
                        case 2:
                            while (dr.Read())
                            {
                                MRPProductsPolicyInfo m_objMRPTemp = new MRPProductsPolicyInfo();

                                m_objMRPTemp.iID = Convert.ToInt32(dr["ID"]);
                                m_objMRPTemp.Name = Convert.ToString(dr["Name"]);
                                m_objMRPTemp.Code = Convert.ToString(dr["Code"]);
                                m_objMRPTemp.sReorderPolicyName = Convert.ToString(dr["ReorderPolicyName"]);
                                m_objMRPTemp.iReorderPolicy = Convert.ToInt32(dr["ReorderPolicy"]);
                                m_objMRPTemp.iReorderCycle = Convert.ToInt32(dr["ReorderCycle"]);
                                m_objMRPTemp.dSafetyStock = Convert.ToDecimal(dr["SafetyStock"]);
                                m_objMRPTemp.dMaxOrderQty = Convert.ToDecimal(dr["MaxOrderQty"]);
                                m_objMRPTemp.dMinOrderQty = Convert.ToDecimal(dr["MinOrderQty"]);
                                m_objMRPTemp.dReordePoint = Convert.ToDecimal(dr["ReordePoint"]);
                                m_objMRPTemp.dMaxInventory = Convert.ToDecimal(dr["MaxInventory"]);
                                m_objMRPTemp.dReorderQty = Convert.ToDecimal(dr["ReorderQty"]);

                                m_lstMRPProductsPolicy.Add(m_objMRPTemp);
                            }
                            break;

                    }
                }
                // The first reader must be closed before dr and cmd are reassigned for the vendor
                // query.
                dr.Close();

                s = string.Empty;

                // This lists up to five distinct vendor and voucher rows for purchase-type
                // vouchers, selected by the high byte of ivouchertype. They are ordered by the
                // largest body id, so the most recently entered rows come first.
                s = string.Format(@"select distinct top 5 ibookNO VendorID, sName VendorName, mCore_Account.sCode VendorCode,sVoucherNo RecentVoucherNumber, tCore_Header{0}.iCreatedDate RecentVoucherDate
                                          ,max( abs(mAmount1))   dReceentPurchaseRate,max(ibodyid) ibodyid  from  tCore_Header{0}
                                            inner join tCore_Data{0} on tCore_Data{0}.iheaderid=tCore_Header{0}.iHeaderId 
                                            inner join mCore_Account on mCore_Account.iMasterId=tCore_Data{0}.ibookNO 
                                             where ibookNO>0 AND (ivouchertype & 0xff00 in (0x300, 0xa00, 0x1f00))
                                            group by ibookNO, sName,sVoucherNo,sCode, tCore_Header{0}.iCreatedDate order by ibodyid desc", FConvert.GetSuffix(iCompanyId));
                // The command object is replaced, so any setting on the previous command does not
                // carry over.
                cmd = db.GetSqlStringCommand(s);
                // A CommandTimeout of 0 lets the query run without a time limit.
                cmd.CommandTimeout = 0;
                dr = db.ExecuteReader(cmd);
                // Rows come in order of the newest body id. Each one becomes a VendorsHistory with
                // the vendor, its latest voucher and the largest absolute amount on it.
                while (dr.Read())
                {
                    VendorsHistory m_objMRPTemp = new VendorsHistory();
                    m_objMRPTemp.iVendorID = Convert.ToInt32(dr["VendorID"]);
                    m_objMRPTemp.sVoucherNo = Convert.ToString(dr["RecentVoucherNumber"]);
                    // iCreatedDate is a packed integer date and is copied as is.
                    m_objMRPTemp.iVoucherDate = Convert.ToInt32(dr["RecentVoucherDate"]);
                    m_objMRPTemp.sVendorName = Convert.ToString(dr["VendorName"]);
                    // The rate is the largest absolute mAmount1 in the vendor and voucher group,
                    // not an average.
                    m_objMRPTemp.dRate =Convert.ToDecimal(dr["dReceentPurchaseRate"]);
                    m_objMRPTemp.sVendorCode = Convert.ToString(dr["VendorCode"]);
                    m_lstRecentVendorHistory.Add(m_objMRPTemp);
                }
                dr.Close();

                // The four lists are attached only after both readers finished without an
                // exception.
                objMRPData.lstMRPOrderToRaiseDPR = m_lstMRPData;
                objMRPData.lstMRPStockReservation = m_lstStockReservation;
                objMRPData.lstMRPProductDetails = m_lstMRPProductsPolicy;
                objMRPData.lstVendorsHistory = m_lstRecentVendorHistory;

                // Item-level purchase history is fetched only for the first vendor in the list,
                // which is the most recent one by body id.
                if (m_lstRecentVendorHistory.Count > 0)
                    objMRPData.lstVendorDetailsHistory = GetRecentVendorHistory(m_lstRecentVendorHistory[0].iVendorID, iCompanyId);
            }
            catch (Exception ex)
            {
                // The reader is closed here and again in finally. Finally runs even though this
                // block returns.
                dr.Close();
                dr.Dispose();
                // Only the exception message goes to the day-stamped log; the stack trace is not
                // kept.
                FConvert.LogFile(strLogFile, ex.Message);
                // Any failure is logged and yields null rather than a partial DPRDetails, so
                // callers must handle null.
                return null;
            }
            finally
            {
                // Finally runs on both success and failure, so this is the single place the reader
                // is closed after the catch has returned.
                dr.Close();
                dr.Dispose();
                // The connection is closed here because the reader was opened from the Database
                // object without an explicit connection.
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }

            // Reached only when no exception occurred. Each list may be empty but is never null.
            return objMRPData;
        }

        /// <summary>
        /// This returns up to ten distinct purchase lines for one vendor with product, quantity and
        /// absolute original amount. It returns null on failure.
        /// </summary>
        public List<VendorsHistory> GetRecentVendorHistory(int iVendorId, int iCompanyId)
        {
            // The list is filled row by row and returned from inside the try. Finally still closes
            // the reader afterwards.
            List<VendorsHistory> m_lstRecentVendorHistory = new List<VendorsHistory>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;
            IDataReader dr = null;
            try
            {
                // {0} is the company suffix and {1} the vendor id. Each row joins a voucher line
                // to its inventory line and product. With no ORDER BY, which ten distinct rows
                // come back and in what order is left to the database.
                string s = string.Format(@"select distinct top 10 ibookNO VendorID, mCore_Account.sName VendorName, mCore_Account.sCode VendorCode,sVoucherNo RecentVoucherNumber, tCore_Header{0}.iCreatedDate RecentVoucherDate,abs(mOriginalAmount)   dReceentPurchaseRate,
                                                mcore_product.sName ProductName ,mcore_product.sCode ProductCode,tCore_Indta{0}.fQuantity Quantity  from  tCore_Header{0}
                                                inner join tCore_Data{0} on tCore_Data{0}.iheaderid=tCore_Header{0}.iHeaderId 
                                                inner join mCore_Account on mCore_Account.iMasterId=tCore_Data{0}.ibookNO 
                                                inner join tCore_Indta{0} on  tCore_Indta{0}.iBodyId=tCore_Data{0}.iBodyId
                                                inner join mcore_product on mcore_product.iMasterId=tCore_Indta{0}.iProduct
                                                where ibookNO={1}", FConvert.GetSuffix(iCompanyId), iVendorId);
                cmd = db.GetSqlStringCommand(s.ToString());
                // The reader is opened on the command without an explicit connection. The catch
                // closes cmd.Connection when it is still open.
                dr = db.ExecuteReader(cmd);
                while (dr.Read())
                {
                    VendorsHistory m_objMRPTemp = new VendorsHistory();
                    m_objMRPTemp.iVendorID = Convert.ToInt32(dr["VendorID"]);
                    m_objMRPTemp.sVoucherNo = Convert.ToString(dr["RecentVoucherNumber"]);
                    m_objMRPTemp.iVoucherDate = Convert.ToInt32(dr["RecentVoucherDate"]);
                    m_objMRPTemp.sVendorName = Convert.ToString(dr["VendorName"]);
                    // Here the rate is the absolute original amount of the single line, not a
                    // grouped maximum as in the first vendor query.
                    m_objMRPTemp.dRate = Convert.ToDecimal(dr["dReceentPurchaseRate"]);
                    m_objMRPTemp.sVendorCode = Convert.ToString(dr["VendorCode"]);
                    m_objMRPTemp.sProductName = Convert.ToString(dr["ProductName"]);
                    m_objMRPTemp.sProductCode = Convert.ToString(dr["ProductCode"]);
                    // Quantity comes from the inventory body row joined on iBodyId.
                    m_objMRPTemp.dQty = Convert.ToDecimal(dr["Quantity"]);
                    m_lstRecentVendorHistory.Add(m_objMRPTemp);
                }
                // The return value is computed before finally runs. Closing the reader afterwards
                // does not change the list.
                return m_lstRecentVendorHistory;

            }
            catch(Exception ex)
            {
                // On failure the reader is closed and the connection shut before logging, and null
                // is returned to the caller.
                dr.Close();
                dr.Dispose();
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
            finally
            {
                // Runs after both the normal return and the null return from catch.
                dr.Close();
                dr.Dispose();
            }
        }

        /// <summary>
        /// This raises purchase vouchers from the selected requirements and writes the MRP link
        /// rows and stock reservation moves inside one transaction. It returns -1 when a voucher
        /// fails to post and 0 after an exception. Otherwise it returns the last affected-row
        /// count.
        /// </summary>
        public int GetProcurementPosting(ref List<MRPOrderToRaiseDPR> lstMRPData, List<MRPStockReservation> m_lstStockReservation, int iVoucherType, string[] sVendors, int iPostSingelOrder, FocusTagStruct objFocusTags, int iFATag, int iInvTag, int iLogId, int iLoginId, int iCompanyId, DocFields[] arrHeaderDocFields = null, string[] arrBOMTags = null)
        {
            // Created inside the using block below, so the connection is disposed however the
            // block exits, including the early returns of -1.
            DbConnection cnnTrans = null;
            DbTransaction trnsReserve = null;
            bool bIsLocalTrans = false;
            // sResaveStatus holds the SaveStockReservation result and is one of the two conditions
            // for the commit.
            Boolean sResaveStatus;
            // One Transactions object serves both the reservation save and, in the catch block,
            // the deletion of vouchers already posted.
            Focus.Transactions.BL.Transactions objTransacSave = new Focus.Transactions.BL.Transactions();
            try
            {
                DbCommand cmd = null;
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                // The connection is opened explicitly because the transaction must begin on an
                // open connection. All link and reservation commands run on this transaction.
                using (cnnTrans = db.CreateConnection())
                {
                    List<long> sTransID;
                    sResaveStatus = false;
                    cnnTrans.Open();
                    if (trnsReserve == null)
                    {
                        // Vouchers are posted through PostingToFocus8New, which does not use this
                        // transaction. A rollback here therefore leaves them in place, and the
                        // catch block deletes them by voucher number instead.
                        trnsReserve = cnnTrans.BeginTransaction(IsolationLevel.ReadUncommitted);
                        bIsLocalTrans = true;
                    }
                    // iRowAffetced holds only the count of the most recent non-query. The
                    // reservation loop below resets it to 1 after each requirement.
                    int iRowAffetced = 0;
                    int iRowAffetce = 0;
                    // A null tag struct is replaced with an empty one. PostingToFocus8New reads
                    // arrFocusTags through it and skips a null array.
                    if (objFocusTags == null)
                        objFocusTags = new FocusTagStruct();
                    int PostingDate = 0;
                    // Today's packed date in the configured calendar. Each branch uses it as the
                    // earliest allowed document date.
                    PostingDate = new Date().GetToday(MRPGlobal.m_objCalType).Value;
                    List<string> lstOrderIdsString = lstMRPData.Select(S => S.sOrderID).ToList();
                    // A value of 1 posts one voucher per row. Any other value groups rows by BOM
                    // tag value when arrBOMTags is given, otherwise by vendor when sVendors is
                    // given, and otherwise puts every row in one voucher.
                    if (iPostSingelOrder == 1)
                    {
                        for (int R = 0; R < lstMRPData.Count; R++)
                        {
                            MRPOrderToRaiseDPR objMRPDataTemp = lstMRPData[R];
                            List<Focus8PostingBody> lstPostingData = new List<Focus8PostingBody>();
                            Focus8PostingBody objPostDataTemp = new Focus8PostingBody();
                            // A vendor id of 0 or below becomes book 0, so the -1 placeholder from
                            // the read is never posted as a vendor.
                            objPostDataTemp.iBook = Convert.ToInt32(Convert.ToInt32(objMRPDataTemp.iVendorID) <= 0 ? 0 : objMRPDataTemp.iVendorID);
                            objPostDataTemp.iCode = 0;
                            objPostDataTemp.iProductId = Convert.ToInt32(objMRPDataTemp.iProductID);
                            objPostDataTemp.dQuantity = Convert.ToDecimal(objMRPDataTemp.dQuantity);
                            objPostDataTemp.dRate = Convert.ToDecimal(objMRPDataTemp.dBuyingRate);
                            // Single-row vouchers carry the procurement due date. The vendor and
                            // all-rows branches use iCustomerDueDate, and the BOM branch also uses
                            // iDueDate.
                            objPostDataTemp.iDueDate = objMRPDataTemp.iDueDate;
                            objPostDataTemp.Tags = objMRPDataTemp.lstBodyTags;
                            objPostDataTemp.ExtraTags = lstMRPData[R].arrDocBodyFields; 
                            lstPostingData.Add(objPostDataTemp);
                            var MinDueDate = lstMRPData.Min(p => p.iCustomerDueDate);
                            var MaxSaftyLeadTime = lstMRPData.Max(p => p.iSafetyLeadTime);
                            // The document date is the later of today and the earliest customer
                            // due date less the largest safety lead time. The values are taken
                            // over the whole list, and the subtraction is plain integer arithmetic
                            // on packed dates. Example: 100 - 7 = 93 is used only if 93 is after
                            // today.
                            int iPostingDocDate = ((MinDueDate - MaxSaftyLeadTime) > PostingDate ? (MinDueDate - MaxSaftyLeadTime) : PostingDate);

                            // Each row gets its own voucher. A null result means the post did not
                            // report Posted, and the method stops at the next else.
                            Focus.Transactions.DataStructs.VoucherPostStatus SavedVoucherInfo = PostingToFocus8New(lstPostingData.ToArray(), iPostingDocDate, iVoucherType, objFocusTags, iFATag, iInvTag, iLogId, iLoginId, iCompanyId,arrHeaderDocFields, lstMRPData[R].arrDocBodyFields);
                            if (SavedVoucherInfo != null)
                            {
                                // A non-empty sOrderID is what later makes a row get a
                                // tMRP_ConvertOrderToPO insert.
                                objMRPDataTemp.sOrderID = System.Convert.ToString(SavedVoucherInfo.VoucherNo);
                                objMRPDataTemp.sVoucherNo = SavedVoucherInfo.VoucherNo;
                                // The voucher has a single line, so its first transaction id
                                // belongs to this row.
                                objMRPDataTemp.lPurchaseOrderID = SavedVoucherInfo.TransIds[0];
                            }
                            else
                            {
                                // Returning here skips both commit and rollback, and vouchers
                                // already posted for earlier rows stay posted. The deletion loop
                                // runs only when an exception reaches the catch block.
                                return -1;
                            }
                        }
                        
                    }
                    else
                    {
                        // With no BOM tags, rows are grouped by the vendor ids the caller lists.
                        // Rows whose vendor is not listed get no voucher.
                        if (arrBOMTags == null || arrBOMTags.Length==0)
                        {
                            if(sVendors != null && sVendors.Length > 0 )
                            { 
                                // Each listed vendor gets at most one voucher that holds all of
                                // its rows.
                                for (int K = 0; K < sVendors.Length;K++)
                                {
                                   // The vendor id "0" selects rows with no vendor. Every other
                                   // entry must parse as an integer.
                                   List<MRPOrderToRaiseDPR> lstTempData = lstMRPData.Where(S => S.iVendorID == (sVendors[K] == "0" ? 0 : Convert.ToInt32(sVendors[K]))).ToList<MRPOrderToRaiseDPR>();
                                    List <Focus8PostingBody> lstPostingData= new List<Focus8PostingBody>();
                                    // A vendor with no matching rows is skipped without posting
                                    // anything.
                                    if (lstTempData.Count()>0)
                                    {
                                       
                                        for (int R = 0; R < lstTempData.Count; R++)
                                        {
                                            MRPOrderToRaiseDPR objMRPDataTemp = lstTempData[R];
                                            Focus8PostingBody objPostDataTemp = new Focus8PostingBody();
                                            objPostDataTemp.iBook = Convert.ToInt32(Convert.ToInt32(objMRPDataTemp.iVendorID) <= 0 ? 0 : objMRPDataTemp.iVendorID);
                                            objPostDataTemp.iCode = 0;
                                            // Only the vendor and BOM branches pass the row's
                                            // unit. The single-row and all-rows branches leave
                                            // iUnitId at its default.
                                            objPostDataTemp.iUnitId = Convert.ToInt32(objMRPDataTemp.iUnitID);
                                            objPostDataTemp.iProductId = Convert.ToInt32(objMRPDataTemp.iProductID);
                                            objPostDataTemp.dQuantity = Convert.ToDecimal(objMRPDataTemp.dQuantity);
                                            objPostDataTemp.dRate = Convert.ToDecimal(objMRPDataTemp.dBuyingRate);
                                            // Grouped vendor vouchers carry the customer due date
                                            // on each line, not the procurement due date.
                                            objPostDataTemp.iDueDate = objMRPDataTemp.iCustomerDueDate;
                                            objPostDataTemp.Tags = objMRPDataTemp.lstBodyTags;

                                            objPostDataTemp.ExtraTags = lstMRPData[R].arrDocBodyFields;

                                            lstPostingData.Add(objPostDataTemp);
                                        }

                                        // The earliest customer due date in this vendor group
                                        // anchors the document date.
                                        var MinDueDate = lstTempData.Min(p => p.iCustomerDueDate);
                                        // The packed integer is converted to a DateTime in the
                                        // configured calendar so that days can be subtracted with
                                        // real date arithmetic.
                                        DateTime dtPostingDocDate = (DateTime)(new Date(MinDueDate, MRPGlobal.m_objCalType));
                                        var MaxSaftyLeadTime = lstTempData.Max(p => p.iSafetyLeadTime);
                                        // This branch subtracts the lead time through calendar
                                        // dates, so it crosses month ends correctly. The other
                                        // branches subtract integers.
                                        int iPostingDocDate = Date.DateToInt(dtPostingDocDate.AddDays(-MaxSaftyLeadTime)) > PostingDate ? Date.DateToInt(dtPostingDocDate.AddDays(-MaxSaftyLeadTime)) : PostingDate;

                                        // One voucher per vendor group, dated from that group's
                                        // earliest customer due date and largest safety lead time.
                                        Focus.Transactions.DataStructs.VoucherPostStatus SavedVoucherInfo = PostingToFocus8New(lstPostingData.ToArray(), iPostingDocDate, iVoucherType, objFocusTags, iFATag, iInvTag, iLogId, iLoginId, iCompanyId,arrHeaderDocFields , lstMRPData[K].arrDocBodyFields);
                                        if (SavedVoucherInfo != null)
                                        {
                                            // Group rows get the voucher number. A row also gets
                                            // the transaction id at its own position when the
                                            // posting line at that position has the same product.
                                            for (int R = 0; R < lstTempData.Count; R++)
                                            {
                                                if (lstTempData[R].iVendorID == (sVendors[K] == "" ? 0 : Convert.ToInt32(sVendors[K])))
                                                {
                                                    lstTempData[R].sOrderID = System.Convert.ToString(SavedVoucherInfo.VoucherNo);

                                                    if (lstPostingData[R].iProductId == lstTempData[R].iProductID)
                                                        lstTempData[R].lPurchaseOrderID = SavedVoucherInfo.TransIds[R];
                                                }
                                            }

                                            // The results are copied back to the caller's list by
                                            // matching vendor. Every full-list row with that
                                            // vendor gets the voucher number, and the purchase
                                            // order id is copied only where the product also
                                            // matches. With several matches, the last group row
                                            // wins.
                                            for (int C = 0; C < lstMRPData.Count(); C++)
                                            {
                                                for (int R = 0; R < lstTempData.Count(); R++)
                                                {
                                                    if (lstMRPData[C].iVendorID == lstTempData[R].iVendorID)
                                                    {
                                                        lstMRPData[C].sOrderID = lstTempData[R].sOrderID;
                                                        lstMRPData[C].sVoucherNo = lstTempData[R].sVoucherNo;
                                                        if (lstMRPData[C].iProductID == lstTempData[R].iProductID)
                                                            lstMRPData[C].lPurchaseOrderID = lstTempData[R].lPurchaseOrderID;
                                                    }

                                                }

                                            }
                                        }
                                        else
                                        {
                                            return -1;
                                        }
                                    }
                                }
                                
                            }
                            else{
                                
                                    // All rows go into one voucher, with no grouping and no check
                                    // on vendor.
                                    List<Focus8PostingBody> lstPostingData = new List<Focus8PostingBody>();
                                    for (int R = 0; R < lstMRPData.Count; R++)
                                    {
                                        MRPOrderToRaiseDPR objMRPDataTemp = lstMRPData[R];
                                        Focus8PostingBody objPostDataTemp = new Focus8PostingBody();
                                        objPostDataTemp.iBook = Convert.ToInt32(Convert.ToInt32(objMRPDataTemp.iVendorID) <= 0 ? 0 : objMRPDataTemp.iVendorID);
                                        objPostDataTemp.iCode = 0;
                                        objPostDataTemp.iProductId = Convert.ToInt32(objMRPDataTemp.iProductID);
                                        objPostDataTemp.dQuantity = Convert.ToDecimal(objMRPDataTemp.dQuantity);
                                        objPostDataTemp.dRate = Convert.ToDecimal(objMRPDataTemp.dBuyingRate);
                                        objPostDataTemp.iDueDate = objMRPDataTemp.iCustomerDueDate;
                                        objPostDataTemp.Tags = objMRPDataTemp.lstBodyTags;
                                        objPostDataTemp.ExtraTags = lstMRPData[R].arrDocBodyFields;
                                        lstPostingData.Add(objPostDataTemp);
                                    }

                                    var MinDueDate = lstMRPData.Min(p => p.iCustomerDueDate);
                                    var MaxSaftyLeadTime = lstMRPData.Max(p => p.iSafetyLeadTime);
                                    // Integer subtraction on packed dates, as in the single-row
                                    // branch. The later of that value and today is used.
                                    int iPostingDocDate = ((MinDueDate - MaxSaftyLeadTime) > PostingDate ? (MinDueDate - MaxSaftyLeadTime) : PostingDate);

                                    // Header and body field arrays are passed as null, but each
                                    // line still carries its ExtraTags. PostingToFocus8New reads
                                    // those per line.
                                    Focus.Transactions.DataStructs.VoucherPostStatus SavedVoucherInfo = PostingToFocus8New(lstPostingData.ToArray(), iPostingDocDate, iVoucherType, objFocusTags, iFATag, iInvTag, iLogId, iLoginId, iCompanyId,null,null );
                                    if (SavedVoucherInfo != null)
                                    {
                                        for (int R = 0; R < lstMRPData.Count; R++)
                                        {
                                            // Every row gets the same voucher number. TransIds is
                                            // read by row position, which matches the order the
                                            // lines were added.
                                            lstMRPData[R].sOrderID = SavedVoucherInfo.VoucherNo;
                                            lstMRPData[R].lPurchaseOrderID = SavedVoucherInfo.TransIds[R];
                                        }
                                    }
                                    else
                                    {
                                        return -1;
                                    }
                            }
                        }
                        else
                        {
                            // BOM tag grouping takes the place of vendor grouping. One voucher is
                            // posted per listed tag value.
                            if(arrBOMTags != null && arrBOMTags.Length > 0 )
                            { 
                                for (int K = 0; K < arrBOMTags.Length; K++)
                                {
                                   // Rows are grouped by BOM tag value; the string "0" selects
                                   // rows whose value is 0.
                                   List<MRPOrderToRaiseDPR> lstTempData = lstMRPData.Where(S => S.iBOMTagValue == (arrBOMTags[K] == "0" ? 0 : Convert.ToInt32(arrBOMTags[K]))).ToList<MRPOrderToRaiseDPR>();
                                    List <Focus8PostingBody> lstPostingData= new List<Focus8PostingBody>();
                                    if (lstTempData.Count()>0)
                                    {
                                       
                                        for (int R = 0; R < lstTempData.Count; R++)
                                        {
                                            MRPOrderToRaiseDPR objMRPDataTemp = lstTempData[R];
                                            Focus8PostingBody objPostDataTemp = new Focus8PostingBody();
                                            objPostDataTemp.iBook = Convert.ToInt32(Convert.ToInt32(objMRPDataTemp.iVendorID) <= 0 ? 0 : objMRPDataTemp.iVendorID);
                                            objPostDataTemp.iCode = 0;
                                            objPostDataTemp.iUnitId = Convert.ToInt32(objMRPDataTemp.iUnitID);
                                            objPostDataTemp.iProductId = Convert.ToInt32(objMRPDataTemp.iProductID);
                                            objPostDataTemp.dQuantity = Convert.ToDecimal(objMRPDataTemp.dQuantity);
                                            objPostDataTemp.dRate = Convert.ToDecimal(objMRPDataTemp.dBuyingRate);
                                            // BOM-grouped lines carry the procurement due date
                                            // iDueDate, as in the single-row branch.
                                            objPostDataTemp.iDueDate = objMRPDataTemp.iDueDate;
                                            objPostDataTemp.Tags = objMRPDataTemp.lstBodyTags;
                                                                                       
                                            objPostDataTemp.ExtraTags = lstMRPData[R].arrDocBodyFields;

                                            lstPostingData.Add(objPostDataTemp);
                                        }
                                        var MinDueDate = lstTempData.Min(p => p.iCustomerDueDate);
                                        var MaxSaftyLeadTime = lstTempData.Max(p => p.iSafetyLeadTime);
                                        // The document date is the later of today and the group's
                                        // earliest customer due date less its largest safety lead
                                        // time, computed on packed integers.
                                        int iPostingDocDate = ((MinDueDate - MaxSaftyLeadTime) > PostingDate ? (MinDueDate - MaxSaftyLeadTime) : PostingDate);

                                        // The header tag whose master type equals the group's BOM
                                        // tag id takes the group's tag value. The shared
                                        // objFocusTags is changed in place, so each later group
                                        // overwrites it.
                                        for (int i = 0; i < objFocusTags.arrFocusTags.Length; i++)
                                        {
                                            if (objFocusTags.arrFocusTags[i].iMasterType == lstTempData[0].iBOMTagId)
                                            {
                                                objFocusTags.arrFocusTags[i].FieldValue = lstTempData[0].iBOMTagValue;
                                            }
                                        }

                                        // The header tags changed just above go into this voucher,
                                        // so its lines carry the group's BOM tag value.
                                        Focus.Transactions.DataStructs.VoucherPostStatus SavedVoucherInfo = PostingToFocus8New(lstPostingData.ToArray(), iPostingDocDate, iVoucherType, objFocusTags, iFATag, iInvTag, iLogId, iLoginId, iCompanyId, arrHeaderDocFields, lstMRPData[K].arrDocBodyFields);
                                        if (SavedVoucherInfo != null)
                                        {
                                            // Rows in the group get the voucher number. A row also
                                            // gets the transaction id at its position when the
                                            // posting line's product matches.
                                            for (int R = 0; R < lstTempData.Count; R++)
                                            {
                                                if (lstTempData[R].iBOMTagValue == (arrBOMTags[K] == "" ? 0 : Convert.ToInt32(arrBOMTags[K])))
                                                {
                                                    lstTempData[R].sOrderID = System.Convert.ToString(SavedVoucherInfo.VoucherNo);

                                                    if (lstPostingData[R].iProductId == lstTempData[R].iProductID)
                                                        lstTempData[R].lPurchaseOrderID = SavedVoucherInfo.TransIds[R];
                                                }
                                            }

                                            for (int C = 0; C < lstMRPData.Count(); C++)
                                            {
                                                for (int R = 0; R < lstTempData.Count(); R++)
                                                {
                                                    // The results are copied back to the caller's list
                                                    // by matching BOM tag value. Rows sharing a value
                                                    // get the group's voucher number, and the purchase
                                                    // order id where the product also matches.
                                                    if (lstMRPData[C].iBOMTagValue == lstTempData[R].iBOMTagValue)
                                                    {
                                                        lstMRPData[C].sOrderID = lstTempData[R].sOrderID;
                                                        lstMRPData[C].sVoucherNo = lstTempData[R].sVoucherNo;
                                                        if (lstMRPData[C].iProductID == lstTempData[R].iProductID)
                                                            lstMRPData[C].lPurchaseOrderID = lstTempData[R].lPurchaseOrderID;
                                                    }

                                                }

                                            }
                                        }
                                        else
                                        {
                                            return -1;
                                        }
                                    }
                                }
                                
                            }
                        }
                    }

                    string strOrderId = string.Empty;
                    string strQuery = string.Empty;
                  
                    // One pass over all rows, after every voucher has been posted. Only rows with
                    // a voucher number get an MRP PO row.
                    for (int R = 0; R < lstMRPData.Count; R++)
                    {
                        strOrderId = lstMRPData[R].sOrderID;
                        // Rows that got no voucher get purchase order id 0 and are therefore left
                        // out of the link and reservation steps below.
                        if (strOrderId == string.Empty)
                        {
                            lstMRPData[R].lPurchaseOrderID = 0;
                        }
                        else
                        {
                            strQuery = string.Empty;
                            // The converted quantity is stored negated. @@IDENTITY returns the new
                            // row id, which becomes iMRPID and is used as the MRP PO id in the
                            // link rows.
                            strQuery = string.Format(@"INSERT INTO tMRP_ConvertOrderToPO{0}(iTransactionId,fQuantity,bStatus) VALUES ({1},-({2}),1)  select @@IDENTITY ", FConvert.GetSuffix(iCompanyId), lstMRPData[R].lPurchaseOrderID, lstMRPData[R].dQuantity);
                            cmd = db.GetSqlStringCommand(strQuery);
                            cmd.CommandTimeout = 0;
                            // The insert runs on trnsReserve, so a later rollback removes it. The
                            // returned identity becomes the row's iMRPID.
                            lstMRPData[R].iMRPID = Convert.ToInt32(db.ExecuteScalar(cmd, trnsReserve));
                        }
                    }
                    // Only rows with a positive purchase order id go on to the link and
                    // reservation steps.
                    List<MRPOrderToRaiseDPR> lstPostedData = lstMRPData.Where(s=>s.lPurchaseOrderID>0).ToList<MRPOrderToRaiseDPR>();
                    {
                        for (int i = 0; i < lstPostedData.Count; i ++)
                        {
                            List<MRPStockReservation> lstResTemp = new List<MRPStockReservation>();
                            lstResTemp = null;
                            // The reservations that belong to a posted row are the ones for the
                            // same product whose iReserveID equals the row's requirement
                            // transaction id.
                            lstResTemp = m_lstStockReservation.Where(s => s.iProductID == lstPostedData[i].iProductID && s.iReserveID == lstPostedData[i].lTransactionID).ToList<MRPStockReservation>();

                            for (int j = 0; j < lstResTemp.Count(); j++)
                            {
                                strQuery = string.Empty;

                                // This links the reservation's dependent requirement to the MRP PO
                                // row and marks the requirement raised (bStatus 1) with the chosen
                                // vendor.
                                strQuery = string.Format(@" INSERT INTO tMRP_DepReqLinks{0}(iDRId, iMRPPOId, fQuantity) VALUES ({1}, {2}, {3})  
                                                                Update tMRP_DependentRequirements{0} Set bStatus = 1 , iVendorId = {4} WHERE iDRId={1}", FConvert.GetSuffix(iCompanyId), lstResTemp[j].iReserveBy, lstPostedData[i].iMRPID, lstResTemp[j].dQuantity, lstPostedData[i].iVendorID);
                                cmd = db.GetSqlStringCommand(strQuery);
                                cmd.CommandTimeout = 0;
                                // This count is not checked here; only the final value after the
                                // reservation loop gates the commit.
                                iRowAffetced = db.ExecuteNonQuery(cmd, trnsReserve);

                                strQuery = string.Empty;

                                // This splits or repoints the production order link for the
                                // dependent requirement. Example: a link of 10 and a reserved
                                // quantity of 4 gives a new link of 4 to the MRP PO row and leaves
                                // 6 on the old link. The requirement's bStatus then goes back to 0
                                // because part is still open. A quantity equal to or above the
                                // link repoints the whole link.
                                strQuery = string.Format(@" DECLARE @Quantity DECIMAL(20,9) 
                                                                declare @Qty DECIMAL(20,9) ={3}
						                                        SELECT @Quantity = dQuantity FROM tMRP_ProductionOrderLinks{0} WHERE iLinkID = {2}
						                                        IF @Qty < @Quantity
						                                        BEGIN
							                                        DECLARE @iProdOrderID INT
							                                        SELECT @iProdOrderID = iProdOrderId FROM tMRP_ProductionOrderLinks{0} WHERE iLinkID = {2}
							                                        INSERT INTO  tMRP_ProductionOrderLinks{0}(iProdOrderId,bLinkType,iLinkID,dQuantity,bType)  VALUES (@iProdOrderID,1,{1},@Qty,1) 
							                                        Update tMRP_ProductionOrderLinks{0} SET dQuantity = dQuantity - @Qty Where iLinkID = {2}
							                                        Update tMRP_DependentRequirements{0} SET bStatus = 0 WHERE iDRId={2} 
	                                                            END
	                                                            ELSE
	                                                            BEGIN
							                                        Update tMRP_ProductionOrderLinks{0} SET bLinkType=1,iLinkID={1},bType=1 WHERE iLinkID = {2}
	                                                            END", FConvert.GetSuffix(iCompanyId), lstPostedData[i].iMRPID, lstResTemp[j].iReserveBy, lstResTemp[j].dQuantity);
                                cmd = db.GetSqlStringCommand(strQuery);
                                cmd.CommandTimeout = 0;
                                iRowAffetced = db.ExecuteNonQuery(cmd, trnsReserve);
                            }

                            // The purchase order transaction is stamped on every reservation of
                            // this product and requirement, so the move below targets the right
                            // voucher.
                            for (int j = 0; j < m_lstStockReservation.Count(); j++)
                            {
                                // The match uses the same product and requirement test as the link
                                // loop above, so the reservations that were linked are the ones
                                // stamped.
                                if (m_lstStockReservation[j].iProductID == lstPostedData[i].iProductID && m_lstStockReservation[j].iReserveID == lstPostedData[i].lTransactionID)
                                {
                                    m_lstStockReservation[j].iTransacID = lstPostedData[i].lPurchaseOrderID; 
                                }
                            }

                        }
                        // The distinct requirement ids are taken from all reservations, including
                        // those whose row got no purchase order.
                        sTransID = m_lstStockReservation.Select(s => s.iReserveBy).Distinct().ToList<long>();
                    }


                    List<Reservations> lstReservations = new List<Reservations>();
                    lstReservations = new List<Reservations>();
                    {
                        // One pass per distinct requirement id, covering all of its staged
                        // reservations.
                        for (int RowLoop = 0; RowLoop < sTransID.Count(); RowLoop ++)
                        {
                            List<MRPStockReservation> lstResTemp = new List<MRPStockReservation>();
                            // Every reservation with this requirement id is selected, in the order
                            // of the caller's list.
                            lstResTemp = lstResTemp = m_lstStockReservation.Where(s => s.iReserveBy == sTransID[RowLoop]).ToList<MRPStockReservation>();

                            for (int j = 0; j < lstResTemp.Count(); j++)
                            {
                                strQuery = string.Empty;

                                // The batch walks the staged reservation rows for one dependent
                                // requirement in ID order and moves up to @Qty of each to the
                                // purchase order. A row that fits entirely is deleted; otherwise
                                // it is reduced. Example: one row of 6 and @Qty 4 leaves fQuantity
                                // -2 and moves 4.
                                strQuery = string.Format(@"declare @ReserveID INT, @TransID bigint,  @Qty  DECIMAL(20,9)  
                                                                   set  @ReserveID={1}
                                                                   set @TransID={2}
                                                                   set @Qty={3}
                                                                   CREATE TABLE #StkReserve (ID INT IDENTITY (1,1),DocumentType INT, ReserveBy INT, iProcuctID INT, dtDate int, iLocation INT, RowQty DECIMAL(20,9), iWareHouseID INT)        
                                                                    INSERT INTO #StkReserve    
                                                                    SELECT iDocumentType ,iReserveBy ,iProductID ,iDate ,iLocation, abs(fQuantity), iWareHouseID  
                                                                    FROM mMRP_StkReserve{0} WHERE iReserveID = @ReserveID and iReserveType=2   
                                                                    DECLARE @iCount INT  
                                                                    DECLARE @RowID INT  
                                                                    DECLARE @RowQty DECIMAL(20,9)  
                                                                    SET @RowID = 1  
                                                                    SELECT @iCount = COUNT(*) FROM #StkReserve  
			               
                                                                    WHILE @iCount > 0  
                                                                    BEGIN  
                                                                    SELECT @RowQty = RowQty FROM #StkReserve WHERE ID = @RowID   
                                                                    IF @RowQty <= @Qty  
                                                                    BEGIN  
	                                                                    SET @RowQty = @RowQty  
                                                                    END  
                                                                    ELSE  
                                                                    BEGIN  
	                                                                    SET @RowQty = @Qty  
	                                                                    SET @iCount = 0  
                                                                    END  
                                                                    IF Exists (SELECT * FROM mMRP_StkReserve{0} WHERE iReserveID = @ReserveID and iReserveType=2)  
                                                                    BEGIN  
                                                                    IF Exists (SELECT * FROM #StkReserve WHERE ID = @RowID and RowQty = @RowQty)  
                                                                    BEGIN  
                                                                    DELETE mMRP_StkReserve{0} Where iReserveID = @ReserveID and iReserveType=2 and iReserveBy = (SELECT ReserveBy FROM #StkReserve WHERE ID=@RowID) and iDocumentType = (SELECT DocumentType FROM #StkReserve WHERE ID=@RowID)  
                                                                    END  
                                                                    ELSE  
                                                                    BEGIN  
                                                                    Update [mMRP_StkReserve{0}] SET fQuantity = -(abs(fQuantity) -@RowQty) WHERE iReserveID = @ReserveID and iReserveType=2 and iReserveBy = (SELECT ReserveBy FROM #StkReserve WHERE ID=@RowID) and iDocumentType = (SELECT DocumentType FROM #StkReserve WHERE ID=@RowID)  
                                                                    END  
                                                                    END  
                                                                    INSERT INTO mMRP_StkReserve{0}(iReservType, iDocumentType, iReserveBy, iReserveType, iReserveID, iProductID, fQuantity, iDate, bReservationType, iLocation,iWareHouseID,iReserveDate)    
                                                                    SELECT 1, DocumentType, ReserveBy, 1, @TransID, iProcuctID, -(@RowQty), dtDate, 0, iLocation, iWareHouseID, {4} From #StkReserve Where ID=@RowID  
                                                                    SET @iCount = @iCount - 1  
                                                                    SET @RowID = @RowID + 1  
                                                                    PRINT @iCount  
                                                                    END  
                                                                    DROP TABLE #StkReserve", FConvert.GetSuffix(iCompanyId), lstResTemp[j].iReserveBy, lstResTemp[j].iTransacID, lstResTemp[j].dQuantity, new Date().GetToday(MRPGlobal.m_objCalType).Value);
                                cmd = db.GetSqlStringCommand(strQuery);
                                cmd.CommandTimeout = 0;
                                // The move runs on trnsReserve. Its affected-row count decides
                                // whether the release entries below are built.
                                iRowAffetced = db.ExecuteNonQuery(cmd, trnsReserve);
                                // The release and reservation entries are built only when the move
                                // batch changed rows.
                                if (iRowAffetced > 0)
                                {
                                    strQuery = string.Empty;
                                    long lngPDRId = 0;
                                    strQuery =string.Format(@"select iReqTransactionId from  tCore_ReservedStock{0}   (ReadUnCommitted) where    
                                iReqTransactionId  in(select PDRLink.iPDRSTRId from  tmrp_PDRStockReservationLink{0} PDRLink
                                inner join  tMRP_PlannedDependentRequirement{0} PDR on PDR.iPDRId=PDRLink.iPDRId
                                where PDRLink.iPDRId={1})
                                and iResDocType =3 And iType =12",FConvert.GetSuffix(iCompanyId) ,lstResTemp[j].iTransPDR);
                                    cmd = db.GetSqlStringCommand(strQuery);
                                    cmd.CommandTimeout = 0;
                                    // This runs outside trnsReserve and reads with a
                                    // READUNCOMMITTED hint. When no row matches, ExecuteScalar
                                    // yields null and Convert.ToInt64 turns it into 0.
                                    lngPDRId =Convert.ToInt64(db.ExecuteScalar(cmd ));


                                    // This reduces the planned requirement's stock reservation
                                    // (iResDocType 3, iType 12) by the moved quantity. Example: a
                                    // sum of 10 and a quantity of 4 leaves 6. A quantity of 10 or
                                    // more deletes the rows, since the update runs only while the
                                    // remainder stays positive.
                                    strQuery = string.Format(@"
                                declare @Qty numeric(18,9)=0
                                declare @fQuantity  numeric(18,9)=0
                                set @Qty={2}
                                select @fQuantity= sum(fQuantity)   from  tCore_ReservedStock{0}   (ReadUnCommitted) where    
                                            iReqTransactionId  in(select PDRLink.iPDRSTRId from  tmrp_PDRStockReservationLink{0} PDRLink
                                            inner join  tMRP_PlannedDependentRequirement{0} PDR on PDR.iPDRId=PDRLink.iPDRId
                                            where PDRLink.iPDRId={1}) 
                                and iResDocType =3 And iType =12
                                set @Qty= @fQuantity-@Qty
                                if(@Qty>0)
                                Update tCore_ReservedStock{0} set fQuantity =@Qty where  
                                                    iReqTransactionId  in(select PDRLink.iPDRSTRId from  tmrp_PDRStockReservationLink{0} PDRLink
                                                    inner join  tMRP_PlannedDependentRequirement{0} PDR on PDR.iPDRId=PDRLink.iPDRId
                                                    where PDRLink.iPDRId={1}) 
                                and iResDocType =3 And iType =12
                                else
                                Delete from tCore_ReservedStock{0} where 
                                iReqTransactionId  in(select PDRLink.iPDRSTRId from  tmrp_PDRStockReservationLink{0} PDRLink
                                inner join  tMRP_PlannedDependentRequirement{0} PDR on PDR.iPDRId=PDRLink.iPDRId
                                where PDRLink.iPDRId={1}) 
                                and iResDocType =3 And iType =12", FConvert.GetSuffix(iCompanyId), lstResTemp[j].iTransPDR, (decimal)lstResTemp[j].dQuantity);

                                    cmd = db.GetSqlStringCommand(strQuery);
                                    cmd.CommandTimeout = 0;

                                    // This update or delete replaces the move's count in
                                    // iRowAffetced. The count is reset to 1 after the requirement
                                    // anyway.
                                    iRowAffetced = db.ExecuteNonQuery(cmd, trnsReserve);

                                 

                                    // This builds a release (IsReserveOrRelease false) of the
                                    // moved quantity against the planned requirement's reservation
                                    // document, with the purchase order as the fulfilling
                                    // transaction.
                                    Reservations m_objReservation = new Reservations();
                                    // The variable is typed as Reservations but holds a
                                    // StockReservationList, which is why StockList is reached
                                    // through a cast.
                                    m_objReservation = new StockReservationList();
                                    m_objReservation.ProductId = lstResTemp[j].iProductID;
                                    m_objReservation.Quantity = (decimal)lstResTemp[j].dQuantity;
                                    m_objReservation.ReserveType = LinkReserveType.PurchaseOrder;
                                    // The stamped purchase order transaction becomes the
                                    // reservation's transaction.
                                    m_objReservation.iTransactionId = lstResTemp[j].iTransacID;
                                    m_objReservation.InvTagId = 0;
                                    ((StockReservationList)m_objReservation).StockList = new List<StockReservationDetails>();

                                    StockReservationDetails objStkRes = new StockReservationDetails();
                                    // The document is the reservation id read just above, which is
                                    // 0 when no row matched.
                                    objStkRes.DocumentId = lngPDRId;
                                    objStkRes.IsReserveOrRelease = false;
                                    objStkRes.ReserveQty = (decimal)lstResTemp[j].dQuantity;
                                    objStkRes.InvTagId = lstResTemp[0].iWarehouseID;
                                    ((StockReservationList)m_objReservation).StockList.Add(objStkRes);
                                    m_objReservation.iType = 0;
                                    m_objReservation.ReqTransactionId = lstResTemp[j].iTransPDR;
                                    // Set after the detail was added to StockList. The list holds
                                    // the same object, so the value still reaches the save.
                                    objStkRes.FullFillTransId = lstResTemp[j].iTransacID;

                                    m_objReservation.ResDocType = ResDocType.MRPPDR;
                                    // The ReqTransactionId set just above is replaced with the
                                    // reservation id read from tCore_ReservedStock.
                                    m_objReservation.ReqTransactionId = lngPDRId;
                                    // Releases are collected and saved together after all
                                    // requirements, inside the same transaction.
                                    lstReservations.Add(m_objReservation);
                                }
                            }
                            // The count is forced to 1 after each requirement, so a last batch
                            // that touched nothing does not block the commit.
                            iRowAffetced = 1;
                        }
                    }

                    int RetVal = 0; 
                    string errorMsg = string.Empty;
                    // The save gets trnsReserve by ref, so its writes join the link and move
                    // commands. It runs even when lstReservations is empty.
                    sResaveStatus = objTransacSave.SaveStockReservation(lstReservations.ToArray(), iCompanyId, ref db, ref trnsReserve, ref RetVal, ref errorMsg);
                    // The commit needs both a positive row count and a successful
                    // SaveStockReservation; otherwise everything in trnsReserve is rolled back.
                    if (iRowAffetced > 0 & sResaveStatus == true)
                    {
                        trnsReserve.Commit();
                    }
                    else
                    {
                        trnsReserve.Rollback();

                    }
                    // Example: vouchers were posted but no reservation matched any row. No link or
                    // move command runs, so iRowAffetced stays 0 and everything in the transaction
                    // is rolled back. That includes the tMRP_ConvertOrderToPO rows, yet the
                    // vouchers stay posted and 0 is returned.
                    return iRowAffetced;
                }


            }

            catch (Exception ex)
            {
                // The rollback undoes only work done on trnsReserve. Posted vouchers are handled
                // by the loop below.
                if (trnsReserve != null)
                    trnsReserve.Rollback();
                FConvert.LogFile(strLogFile, ex.Message);
                // Any voucher already posted for a row is deleted by its voucher number, since it
                // was saved outside the rolled-back transaction.
                for (int R = 0; R < lstMRPData.Count; R++)
                {
                    // Only rows that received a voucher number have something to delete.
                    if (lstMRPData[R].sOrderID != null && lstMRPData[R].sOrderID != string.Empty)
                    {
                        // The deletion uses the same voucher type the vouchers were posted with.
                        Focus.Transactions.DataStructs.VoucherDeleteStatus DeleteInfo = objTransacSave.DeleteVoucher(iVoucherType, lstMRPData[R].sOrderID, iLogId, iCompanyId, iLoginId);
                    }

                }
                // Returning 0 after an exception is the same value as a rolled-back run with no
                // affected rows, so callers cannot tell the two apart by the return value alone.
                return 0;
               

            }
           
        }

        /// <summary>
        /// This builds one voucher from the posting lines and posts it. It returns the post status
        /// only when Posted is true, and null otherwise.
        /// </summary>
        internal VoucherPostStatus PostingToFocus8New(Focus8PostingBody[] arrFocus8PostingBody, int iTempDocdate, int iVoucherType, FocusTagStruct objFocusTags, int iFATag, int iInvTag, int iLogId, int iLoginId, int iCompanyId, DocFields[] arrDocFields = null, List<DocFields>[] arrDocBodyFields=null)
        {
            // Each call builds and posts exactly one voucher, with one body line per posting
            // entry, in array order.
            Focus.Transactions.BL.Transactions objTransactions = new Focus.Transactions.BL.Transactions();
            Transaction objTransaction = new Transaction();
            objTransaction.Header = new Focus.Transactions.DataStructs.TransHeader();
            // Created and modified stamps use today's packed date and the current time. The
            // document date itself comes from iTempDocdate.
            objTransaction.Header.CreatedDate = new Date().GetToday(MRPGlobal.m_objCalType).Value;
            objTransaction.Header.CreatedTime = (int)Time.Now;
            objTransaction.Header.ModifiedDate = objTransaction.Header.CreatedDate;
            objTransaction.Header.ModifiedTime = objTransaction.Header.CreatedTime;
            objTransaction.Header.Date = iTempDocdate;
            // DocNo is left empty for the posting call to fill; the assigned number comes back as
            // VoucherNo.
            objTransaction.Header.DocNo = "";
            objTransaction.Header.EditingLocation = 0;
            objTransaction.Header.EnteredBy = iLoginId;
            objTransaction.Header.ModifiedBy = iLoginId;
            objTransaction.Header.ModifiedDiffLoc = false;
            objTransaction.Header.VoucherType = iVoucherType;

            // i, objTagValues, strFieldName and lstTagValues are shared by the header and body
            // field loops below.
            IdNamePair objTagValues = null;
            int i = 0;
            List<IdNamePair> lstTagValues = new List<IdNamePair>();
            string strFieldName = string.Empty;

            Focus.TranSettings.BL.VoucherWiz objMasterPref = new Focus.TranSettings.BL.VoucherWiz();
            // The voucher type's field definitions are fetched once per call. They name both the
            // header and the body extra fields.
            Focus.TranSettings.DataStructs.VWVoucherFields[] arrDocFields1 = objMasterPref.GetDocFields(iVoucherType, iCompanyId, iLogId, 0);

            // Header extra fields are named from the voucher's field definitions. An id not found
            // there gets an empty name, and a null value is sent as "".
            if (arrDocFields != null && arrDocFields.Count()>0)
            {
                // Each header field is matched by iFieldId against the definitions with a linear
                // search that stops at the first hit.
                DocFields[] arrDocFields2 = arrDocFields.ToArray();
                i = 0;
                for (int J = 0; J < arrDocFields2.Length; J++)
                {
                    strFieldName = string.Empty;
                    i = 0;
                    for (; i < arrDocFields1.Length; i++)
                    {
                        if (arrDocFields2[J].iFieldId == arrDocFields1[i].iFieldId)
                        {
                            strFieldName = arrDocFields1[i].sFieldName;
                            break;
                        }
                    }
                    objTagValues = new IdNamePair();
                    objTagValues.ID = arrDocFields2[J].iFieldId;
                    objTagValues.Name = strFieldName;
                    // A null header value is sent as an empty string. The body loop below passes
                    // values through unchanged.
                    objTagValues.Tag = arrDocFields2[J].objFieldValue == null ? "" : arrDocFields2[J].objFieldValue;
                    lstTagValues.Add(objTagValues);
                }
                // HeaderExtra is assigned only when fields were passed, so a null or empty array
                // leaves it unset.
                objTransaction.HeaderExtra = lstTagValues.ToArray();
            }

            List<TransBody> objTransBodyData = new List<TransBody>();

            // One TransBody per posting entry. Line tags are applied first, then header tags, then
            // the fixed line values.
            for (int M = 0; M < arrFocus8PostingBody.Length; M++)
            {
                TransBody objTBody = new TransBody();
                List<IdNamePair> objTransBodyTag = new List<IdNamePair>();
                // A null tag list is skipped, so a line may carry only header tags.
                if (arrFocus8PostingBody[M].Tags != null)
                {
                    for (int K = 0; K < arrFocus8PostingBody[M].Tags.Count; K++)
                    {
                        // FA and inventory tags fill the dedicated body fields, a "Due Date" tag
                        // takes the line's due date, and all other tags go to the body tag list.
                        if (Convert.ToInt32(arrFocus8PostingBody[M].Tags[K].iMasterType) == iFATag)
                        {
                            // The tag value is converted to an integer for the FA tag field. A
                            // non-numeric value throws, and the exception leaves this method.
                            objTBody.FATag = Convert.ToInt32(arrFocus8PostingBody[M].Tags[K].FieldValue);
                        }
                        else if (Convert.ToInt32(arrFocus8PostingBody[M].Tags[K].iMasterType) == iInvTag)
                        {
                            objTBody.InvTag = Convert.ToInt32(arrFocus8PostingBody[M].Tags[K].FieldValue);
                        }
                        else if (Convert.ToString(arrFocus8PostingBody[M].Tags[K].FieldName) == "Due Date")
                        {
                            // The "Due Date" tag takes the line's own due date rather than the
                            // tag's value.
                            objTBody.DueDate = arrFocus8PostingBody[M].iDueDate;
                        }
                        else
                        {
                            IdNamePair objTagValuesNew = new IdNamePair();
                            // Other tags become IdNamePair entries keyed by master type and
                            // carrying the field name.
                            objTagValuesNew.ID = arrFocus8PostingBody[M].Tags[K].iMasterType;
                            objTagValuesNew.Name = arrFocus8PostingBody[M].Tags[K].FieldName;
                            objTagValuesNew.Tag = arrFocus8PostingBody[M].Tags[K].FieldValue;
                            objTransBodyTag.Add(objTagValuesNew);
                        }


                    }
                }

                // Header-level tags are applied after the line's own tags, so the same FA,
                // inventory or due date tag here overrides the line value.
                if (objFocusTags.arrFocusTags != null)
                {
                    // Each header tag is applied to every line, so all lines in the voucher share
                    // these values unless a fixed field below overwrites them.
                    for (int K = 0; K < objFocusTags.arrFocusTags.Length; K++)
                    {
                        if (objFocusTags.arrFocusTags[K].iMasterType == iFATag)
                        {
                            objTBody.FATag = objFocusTags.arrFocusTags[K].FieldValue;
                        }
                        else if (objFocusTags.arrFocusTags[K].iMasterType == iInvTag)
                        {
                            objTBody.InvTag = objFocusTags.arrFocusTags[K].FieldValue;
                        }
                        else if (objFocusTags.arrFocusTags[K].FieldName == "Work in progress")
                        {
                            // A "Work in progress" tag sets Book, but Book is overwritten with the
                            // line's vendor after this loop.
                            objTBody.Book = objFocusTags.arrFocusTags[K].FieldValue;
                        }
                        else if (objFocusTags.arrFocusTags[K].FieldName == "Stocks Account")
                        {
                            // A "Stocks Account" tag fills the line's Code, which nothing later in
                            // this method overwrites.
                            objTBody.Code = objFocusTags.arrFocusTags[K].FieldValue;
                        }
                        else if (objFocusTags.arrFocusTags[K].FieldName == "Due Date")
                        {
                            objTBody.DueDate = objFocusTags.arrFocusTags[K].FieldValue;
                        }
                        else
                        {
                            // Header tags added here carry no Name, unlike the line tags added
                            // above.
                            IdNamePair objTransBodyTag1 = new IdNamePair();
                            objTransBodyTag1.ID = objFocusTags.arrFocusTags[K].iMasterType;
                            objTransBodyTag1.Tag = objFocusTags.arrFocusTags[K].FieldValue ;
                            objTransBodyTag.Add(objTransBodyTag1);
                        }

                    }
                }
                // Line tags and leftover header tags are fixed into the line before the extra
                // fields are read.
                objTBody.Tags = objTransBodyTag.ToArray();

                // A failure while reading body extra fields is swallowed, and the line is posted
                // without them.
                try
                {
                    List<IdNamePair> lstTagValues1 = new List<IdNamePair>();
                     // The list is recreated for each line, so header extra fields do not leak
                     // into BodyExtra.
                     lstTagValues = new List<IdNamePair>();
                    if (arrFocus8PostingBody[M].ExtraTags != null)
                    {
                        // The line's ExtraTags replace the arrDocBodyFields parameter for this
                        // line. Values remain in it for later lines unless their own ExtraTags
                        // replace it.
                        arrDocBodyFields = arrFocus8PostingBody[M].ExtraTags;
                        if (arrDocBodyFields!=null && arrDocBodyFields.Count() > 0)
                        {
                            // Fields from every list in ExtraTags go into one list. BodyExtra is
                            // reassigned after each list, so its final value holds them all.
                            foreach (List<DocFields> docFields in arrDocBodyFields)
                            { 
                                i = 0;
                            for (; i < docFields.Count(); i++)
                            {
                                strFieldName = string.Empty;
                                for (int J = 0; J < arrDocFields1.Length; J++)
                                {
                                    // Body fields are named through the same definitions as the
                                    // header. An unknown id keeps an empty name.
                                    if (docFields[i].iFieldId == arrDocFields1[J].iFieldId)
                                    {
                                        strFieldName = arrDocFields1[J].sFieldName;
                                        break;
                                    }
                                }
                                    objTagValues = new IdNamePair();
                                objTagValues.ID = docFields[i].iFieldId;
                                objTagValues.Name = strFieldName;
                                objTagValues.Tag = docFields[i].objFieldValue;
                                lstTagValues.Add(objTagValues);
                            }
                                objTBody.BodyExtra = lstTagValues.ToArray();
                        }
                    }
                }
                }
                catch(Exception ex)
                { }
                

                // The book and due date set here override any "Work in progress" book or "Due
                // Date" value taken from the tags above.
                objTBody.Book = arrFocus8PostingBody[M].iBook;
                objTBody.Sales = new TransSales();
                // The unit is 0 unless the caller set iUnitId, which only the vendor and BOM
                // branches do.
                objTBody.Sales.Unit = arrFocus8PostingBody[M].iUnitId;
                objTBody.Sales.Quantity = arrFocus8PostingBody[M].dQuantity;
                objTBody.Sales.Product = arrFocus8PostingBody[M].iProductId;
                // The buying rate is sent as the original rate of the line.
                objTBody.Sales.OrigRate = arrFocus8PostingBody[M].dRate;
                // The line's own due date is written last and wins over any due date set from the
                // tags.
                objTBody.DueDate = arrFocus8PostingBody[M].iDueDate;
                objTransBodyData.Add(objTBody);
            }

            objTransaction.BodyData = objTransBodyData.ToArray();
            // bInfPresent is set on the Transactions object just before posting; posting is the
            // only call made on it.
            objTransactions.bInfPresent = true;
            string errorMsg = "";
            // Validation is turned on through bInfPresent before posting. errorMsg is filled by
            // the posting call but not passed back.
            Focus.Transactions.DataStructs.VoucherPostStatus SavedStatus = objTransactions.PostVoucherWithTrans(objTransaction, iLogId, iCompanyId, iLoginId,ref errorMsg,false,false );
     
            // Only a status with Posted true is returned. Any other outcome becomes null, which
            // GetProcurementPosting treats as a failed post.
            if (SavedStatus.Posted == true)
            {
                return SavedStatus;
            }
            else
                return null;
        }

        /// <summary>
        /// This returns the given production orders that are not outsourced and have no schedule
        /// yet. The ids are joined with commas into the IN list. It returns null on failure.
        /// </summary>
        public long[] VerifyScheduledOrders(List<long> arrProductionOrders,int iCompanyId)
        {
            // The ids are joined with commas into the IN list. An empty list gives "in ()", which
            // the database rejects, so the method then returns null through the catch.
            string strProductionOrders = string.Join<long>(",", arrProductionOrders);
            List<long> m_lstProductionOrders = new List<long>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader dr = null;
            DbCommand cmd = null;
            try
            {
                // {0} is the company suffix and {1} the id list. A row qualifies only with
                // bOutSource 0 and a null or 0 iScheduleId.
                string strQuery = string.Format(@"select iProdOrderId from tMrp_ProdOrder{0} 
                where iProdOrderId in ({1}) and bOutSource=0 and isnull(iScheduleId,0)=0",FConvert.GetSuffix(iCompanyId),strProductionOrders);
                cmd = db.GetSqlStringCommand(strQuery.ToString());
                dr = db.ExecuteReader(cmd);
                while (dr.Read())
                {

                    // Only ids that pass the filter are returned, so any order left out is
                    // outsourced, already scheduled or missing.
                    m_lstProductionOrders.Add(Convert.ToInt64(dr["iProdOrderId"]));
                }
                // The list is copied to an array before finally closes the reader.
                return m_lstProductionOrders.ToArray();

            }
            catch (Exception ex)
            {
                // On failure the reader is closed and the message logged, and the caller gets null
                // rather than an empty array.
                dr.Close();
                dr.Dispose();
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
            finally
            {
                dr.Close();
                dr.Dispose();
            }
        }
    }
}
