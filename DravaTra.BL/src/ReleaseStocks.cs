/*
 * Releases raw-material stock reservations tied to production orders, and supplies the order and
 * material figures needed to choose what to release. Every public method looks up the company's
 * database through DatabaseWrapper and reads the company's module flags. It then formats SQL text
 * whose object names carry the company suffix from FConvert.GetSuffix.
 * GetProductionOrdersDetailsForRRS lists an order with its sub-orders, GetRawMaterialDeatilsForRRS
 * lists reserved materials for a comma separated set of order ids, and SaveReleaseReserveStock
 * releases chosen quantities per PDR id. POReleaseReserveStock deletes reservations for a whole
 * order hierarchy, and both writing methods commit their statements in one transaction only at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.DatabaseFactory;

namespace DravaTra.BL
{
    /// <summary>
    /// This class frees reserved raw-material stock for production orders. Each public method opens
    /// its own database for the company id and reports errors through the ref sError argument
    /// instead of throwing.
    /// </summary>
    public class ReleaseStocks
    {
        /// <summary>
        /// This Method is Used to Release Reserved Stocks.
        /// </summary>
        public bool POReleaseReserveStock(long iProductionOrderId, ref string sError, int loginId, int iCompanyId)
        {
            // The transaction is declared outside the try so the catch block can reach it for a
            // rollback. It is still null if the failure comes before BeginTransaction, and the
            // null check in the catch covers that case.
            Database MyDatabase = null;
            DbConnection oConn = null;
            DbTransaction myTransaction = null;
            DbCommand Mycommand = null;
            IDataReader dataReader = null;
            // The database lookup and the module-flag query below run before the try, so an
            // exception from either goes straight to the caller instead of becoming sError and a
            // false result.
            MyDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            // The module flags are read for the company's current year and tested bitwise below. A
            // flag counts as enabled when its bit is set.
            int iModulesImplimented = Convert.ToInt32(MyDatabase.ExecuteScalar(CommandType.Text,
                    "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));

            // A flag is true when the AND with its PlanningType value leaves any of that value's
            // bits set. For example, a stored value that holds the DemandForecast bit along with
            // other bits still makes bMRP2Enabled true.
            bool bMRP2Enabled = (iModulesImplimented & (int)PlanningType.DemandForecast) > 0;
            bool bMRP3Enabled = (iModulesImplimented & (int)PlanningType.MainProductionSchedule) > 0;

            try
            {
                // The using block disposes the connection when it ends, including when an
                // exception escapes, and that disposal runs before the catch below.
                using (oConn = MyDatabase.CreateConnection())
                {

                    // The connection has to be open before BeginTransaction can be called on it.
                    oConn.Open();
                    // All reads and deletes below run under this ReadUncommitted transaction.
                    myTransaction = oConn.BeginTransaction(IsolationLevel.ReadUncommitted);

                    string strsql = string.Empty;
                    int iresultvalue = 0;
                    int iBomId = 0;
                    // This list collects each order and BOM pair the hierarchy function returns,
                    // and it is filled completely before any delete is issued.
                    List<LongIdNamePair> lstMasterIdBomNo = new List<LongIdNamePair>();

                    // Collect the whole hierarchy first. The reader must be closed before the
                    // delete commands run on the same connection and transaction.
                    strsql = string.Format("select Master_Id iProductionOrderId,iVaraintId iBOMId  from fMrp_GetCompleteProductionHierarchy{0}({1})",
                                                    FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                    // The hierarchy function's name also carries the company suffix, so it reads
                    // the same company's set of objects as the deletes.
                    Mycommand = MyDatabase.GetSqlStringCommand(strsql);
                    // Passing the transaction runs the reader on that transaction's connection, so
                    // the read happens inside the same unit of work as the deletes that follow.
                    dataReader = MyDatabase.ExecuteReader(Mycommand, myTransaction);
                    // Rows are stored in the order the function returns them, and the deletes
                    // later follow that same order.
                    while (dataReader.Read())
                    {
                        // The parameter is reused as the loop variable, so after this point it no
                        // longer holds the order that was passed in.
                        iProductionOrderId = Convert.ToInt64(dataReader["iProductionOrderId"]);
                        // A NULL BOM id would make Convert.ToInt32 throw. Control would then go to
                        // the catch, which rolls back before any delete has run.
                        iBomId = Convert.ToInt32(dataReader["iBOMId"]);
                        // ID keeps the order id and Tag keeps the BOM id, so both values stay
                        // available after the reader is closed.
                        lstMasterIdBomNo.Add(new LongIdNamePair { ID = iProductionOrderId, Tag = iBomId });
                    }
                    dataReader.Close();

                    // If the hierarchy function returns no rows, this loop does nothing, an empty
                    // transaction is committed and true is returned. Each entry gets at most one
                    // delete batch.
                    for (int i = 0; i < lstMasterIdBomNo.Count; i++)
                    {
                        // Both values are converted back from the pair, which stores them in its
                        // own ID and Tag members.
                        iProductionOrderId = Convert.ToInt64(lstMasterIdBomNo[i].ID);
                        iBomId = Convert.ToInt32(lstMasterIdBomNo[i].Tag);
                        // Only orders with a positive BOM id have reservations removed. Others in
                        // the hierarchy are skipped.
                        if (iBomId > 0)
                        {
                            // This removes both the doc-type 4 stock reservations and the doc-type
                            // 3 reserve rows (bReserveOrRelease = 0) for the order and its direct
                            // sub-orders. Release rows are left in place.
                            strsql = string.Format(@"Delete From mMRP_StkReserve{0} where iReserveBy in (Select iPDRID From tMRP_IssueToProduction{0}
                                                   where iProdOrderId in  (select iProdOrderId from tMrp_ProdOrder{0}  where iProdOrderId={1} or iMainProdId={1} )) And iDocumentType = 4

                                                   delete from tCore_ReservedStock{0} where iReqTransactionId in (select iPDRSTRId from tMRP_PDRStockReservationLink{0} where iPDRId in (Select iPDRID From tMRP_IssueToProduction{0}
                                                   where iProdOrderId in  (select iProdOrderId from tMrp_ProdOrder{0}  where iProdOrderId={1} or iMainProdId={1} ))) and iResDocType=3 and bReserveOrRelease=0",
                                                    FConvert.GetSuffix(iCompanyId), iProductionOrderId);

                            // A new command is built for each order, because the text changes with
                            // the order id substituted for {1}.
                            Mycommand = MyDatabase.GetSqlStringCommand(strsql);
                            // Both DELETE statements run as one batch inside the transaction. The
                            // affected-row count goes into iresultvalue, and a failing statement
                            // throws instead of returning a count.
                            iresultvalue = MyDatabase.ExecuteNonQuery(Mycommand, myTransaction);

                        }
                    }

                    // The commit happens only after every order in the hierarchy has been
                    // processed, so the deletes apply all together or not at all.
                    myTransaction.Commit();
                }
                // This is reached only after Commit has succeeded and the using block has disposed
                // the connection.
                return true;
            }
            catch (Exception e)
            {
                // Any failure undoes every delete made so far. The message is returned through
                // sError and the method reports false.
                if (myTransaction != null && myTransaction.Connection != null)
                    myTransaction.Rollback();
                // Any message already in sError is replaced, not appended to.
                sError = e.Message;
                return false;
            }
            finally
            {

            }

        }

        /// <summary>
        /// This Method is Used to Get Production Orders and its related orders.
        /// </summary>
        public List<ProdOrderDataRRS> GetProductionOrdersDetailsForRRS(long iProductionOrderId, int iCallingType, ref string sError, int loginId, int iCompanyId)
        {
            // No transaction is declared here, because this method only reads.
            Database MyDatabase = null;
            DbCommand Mycommand = null;
            IDataReader dataReader = null;
            List<ProdOrderDataRRS> AllOrdersList = new List<ProdOrderDataRRS>();
            ProdOrderDataRRS oProdOrderDataRRS = null;
            // As in the other methods, the lookup and the module-flag query below run before the
            // try, so their exceptions are not caught here.
            MyDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            // The company's current year id selects which tCore_Company_Details row supplies the
            // flags. When no row matches, ExecuteScalar returns null and Convert.ToInt32 turns
            // that into 0, leaving both flags false.
            int iModulesImplimented = Convert.ToInt32(MyDatabase.ExecuteScalar(CommandType.Text,
                    "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));

            bool bMRP2Enabled = (iModulesImplimented & (int)PlanningType.DemandForecast) > 0;
            bool bMRP3Enabled = (iModulesImplimented & (int)PlanningType.MainProductionSchedule) > 0;

            try
            {
                // In the query, Quantity is the summed partial-release quantity when that sum is
                // nonzero, and otherwise the summed fActualRaisedQty of the main-product body row.
                // ReceivedQuantity is produced minus QC rejected minus QC consumed, for example 50
                // - 3 - 2 = 45. @DaysBefore is set to 0, so CanIssueOn equals StartDate. Rows are
                // ordered by tree level, so level 0, the requested order, comes first.
                string strSql = string.Empty;
                // For calling type 0, each pass of the SQL loop adds the orders whose iMainProdId
                // matches an id on the previous level, and builds each one a path of ids that end
                // in backslashes. For example, root 10 gets "10\" and its child 11 gets "10\11\".
                // A child whose id is already in its parent's path gets no path and is deleted,
                // and the deleted count is subtracted from @rowcount, so an order loop cannot grow
                // the tree forever. Any nonzero calling type, such as 1 or 5, is stored as bit 1
                // and returns only the requested order.
                List<LongIdNamePair> lstMasterIdBomNo = new List<LongIdNamePair>();

                // The SQL first walks iMainProdId upward to find the root order, but the tree
                // itself is seeded with the requested order @ID. It is only expanded level by
                // level when the calling type is 0.
                strSql = string.Format(@"declare   @ID int                         
                            declare  @bCallingType bit  
                            set   @ID=  {1}               
                            set @bCallingType={2}

                            Declare @MainProdID int  
                            Declare @ProdID int  

                            Select @MainProdID=iMainProdId From tMrp_ProdOrder{0} Where iProdOrderId = @ID  
                            Set @ProdID = @MainProdID  
        
                            While @MainProdID > 0  
                            begin  
                            Set @ProdID = @MainProdID  
                            Select @MainProdID=iMainProdId From tMrp_ProdOrder{0} Where iProdOrderId = @ProdID  
                            end  
        
                            if @ProdID=0  
                            begin  
                            Set @ProdID = @ID  
                            end  
        
                            print @ProdID                              
                            declare @DaysBefore int    
                            select @DaysBefore =0 

                            declare @tree table(TreeId int identity primary key,                            
                            Master_Id int not null,                            
                            lvl int, ParentTreeId int,                            
                            Master_Id_Path varchar(2000),Orderstatus varchar(50))                            

                            declare @rowcount int, @lvl int, @delcount int,@orderStatus varchar(50)                             
                            set nocount on                            

                            set @lvl=0                            
                            select @orderStatus= case  iOrderStatus when 2 then 'Released' when 3 then 'Work in progress' else 'Finished' end from tMrp_ProdOrder{0} where iProdOrderId=@ID           
                            insert into @tree(Master_Id,lvl,Orderstatus) values (@ID,@lvl,@orderStatus)                            

                            set @rowcount=@@ROWCOUNT                            
                            if @bCallingType=0                        
                            begin                        
                            update @tree set
                            Master_Id_Path=cast(Master_Id as varchar(10)) + '\'                            

                            while @rowcount>0                            
                            begin                            
                            set @lvl=@lvl+1                             

                            insert into @tree(Master_Id, lvl, ParentTreeId,Orderstatus)                            
                            select e.iProdOrderId, @lvl, t.TreeId,case  e.iOrderStatus when 2 then 'Released' when 3 then 'Work in progress' else 'Finished' end                             
                            from tMrp_ProdOrder{0} e inner join @tree t on e.iMainProdId=t.Master_Id and t.lvl=@lvl-1                            
                            set @rowcount=@@ROWCOUNT                             

                            update t1 set                           
                            t1.Master_Id_Path=t2.Master_Id_Path + cast(t1.Master_Id as varchar(10))+'\'                            
                            from @tree t1 inner join @tree t2 on t1.ParentTreeId=t2.TreeId                            
                            where t1.lvl=@lvl and t2.Master_Id_Path not like '%' + cast(t1.Master_Id as varchar(10)) + '\%'                            
                            delete from @tree where Master_Id_Path is null                            
                            set @delcount=@@ROWCOUNT                            
                            set @rowcount=@rowcount-@delcount                            


                            end                            
                            end              
                                select A.[Select], ID,A.Name,A.ParentID,Quantity, StartDate, EndDate, ProductName, ProductCode ,              
                                iItem,iDate OrderDate,ReceivedQuantity,  A.IsGroup, CanIssueOn
                                From  
                                (  
                                select cast(0 as bit) [Select], t.Master_Id as ID,t.Orderstatus,e.sProdOrderNo as Name,e.iMainProdId as ParentID,lvl, 
	                            dbo.DateToInt(dbo.fCore_IntToDateTime(iStartDate)) StartDate, dbo.DateToInt(dbo.fCore_IntToDateTime(iEndDate))  EndDate,             
                                Case when isnull(Sum(tMRP_PartialReleasedProdOrd{0}.fQuantity),0) = 0 then sum(tMrp_ProdOrderBody{0}.fActualRaisedQty) Else Sum(tMRP_PartialReleasedProdOrd{0}.fQuantity) End Quantity, 
	                            vmCore_Product.sName ProductName, vmCore_Product.sCode ProductCode ,(isnull(fQtyProduced,0) - isnull(fQCRejectedQty,0) - isnull(fQCConsumeQty,0) ) as ReceivedQuantity,              
                                tMrp_ProdOrderBody{0}.iItem,
	                            dbo.DateToInt(DATEADD(DAY,- @DaysBefore  ,dbo.IntToDate(dbo.DateToInt(dbo.fCore_IntToDateTime(iStartDate))))) as CanIssueOn , 
	                             ISNULL(e.iWareHouseID,0) iWareHouseID,isnull( vmCore_Warehouse.bGroup ,0) IsGroup,e.iDate
                                from @tree t inner join tMrp_ProdOrder{0} e on t.Master_Id=e.iProdOrderId                     
                                inner join tMrp_ProdOrderBody{0} on e.iProdOrderId=tMrp_ProdOrderBody{0}.iProdOrderId  and  tMrp_ProdOrderBody{0}.bMainProduct=1                    
                                Left join tMRP_PartialReleasedProdOrd{0} on e.iProdOrderId = tMRP_PartialReleasedProdOrd{0}.iProdOrderId          
                                inner join vmCore_Product on tMrp_ProdOrderBody{0}.iItem=vmCore_Product.iMasterId              
                                left outer join vmCore_Warehouse on e.iWareHouseID = vmCore_Warehouse.iMasterId  
                                Group By t.Master_Id ,t.Orderstatus,e.sProdOrderNo,          
                                e.iMainProdId ,lvl, e.iStartDate , e.iEndDate,vmCore_Product.sName, vmCore_Product.sCode ,isnull(fQtyProduced,0),isnull(fQCRejectedQty,0),isnull(fQCConsumeQty,0),           
                                tMrp_ProdOrderBody{0}.iItem, ISNULL(e.iWareHouseID,0) ,vmCore_Warehouse.bGroup ,vmCore_Product.iMasterId ,e.iDate      
                                ) A      
                                order by lvl   ", FConvert.GetSuffix(iCompanyId), iProductionOrderId, iCallingType);

                // This query runs outside any transaction, on a connection managed by the database
                // object.
                Mycommand = MyDatabase.GetSqlStringCommand(strSql);
                // The inner joins drop any order that lacks a main-product body row or a matching
                // vmCore_Product row, so the list can be shorter than the tree. Closing the reader
                // at the end also releases the connection it opened.
                dataReader = MyDatabase.ExecuteReader(Mycommand);
                while (dataReader.Read())
                {
                    // A new object is created for each row, so each list entry is independent of
                    // the others.
                    oProdOrderDataRRS = new ProdOrderDataRRS();
                    // The query always returns 0 for Select, so bSelect starts out false for every
                    // order.
                    oProdOrderDataRRS.bSelect = Convert.ToBoolean(dataReader["Select"]);
                    oProdOrderDataRRS.iProdOrderId = Convert.ToInt64(dataReader["ID"]);
                    oProdOrderDataRRS.sProdOrderNo = Convert.ToString(dataReader["Name"]);
                    // ParentID is the order's iMainProdId. A NULL there makes Convert.ToInt32
                    // throw, so the whole call returns an empty list.
                    oProdOrderDataRRS.iParentId = Convert.ToInt32(dataReader["ParentID"]);
                    oProdOrderDataRRS.fQuantity = Convert.ToDecimal(dataReader["Quantity"]);
                    // Start and end dates arrive as integers produced by dbo.DateToInt, not as
                    // DateTime values.
                    oProdOrderDataRRS.iStartDate = Convert.ToInt32(dataReader["StartDate"]);
                    oProdOrderDataRRS.iEndDate = Convert.ToInt32(dataReader["EndDate"]);
                    oProdOrderDataRRS.sProductName = Convert.ToString(dataReader["ProductName"]);
                    oProdOrderDataRRS.sProductCode = Convert.ToString(dataReader["ProductCode"]);
                    oProdOrderDataRRS.iProductId = Convert.ToInt32(dataReader["iItem"]);
                    // OrderDate is the order's own iDate column, passed through without conversion
                    // in the query.
                    oProdOrderDataRRS.iOrderDate = Convert.ToInt32(dataReader["OrderDate"]);
                    oProdOrderDataRRS.fReceivedQuantity = Convert.ToDecimal(dataReader["ReceivedQuantity"]);
                    // IsGroup is the warehouse's bGroup flag, or 0 when the order has no matching
                    // warehouse.
                    oProdOrderDataRRS.bGroup = Convert.ToBoolean(dataReader["IsGroup"]);
                    oProdOrderDataRRS.CanIssueOn = Convert.ToInt32(dataReader["CanIssueOn"]); ;
                    AllOrdersList.Add(oProdOrderDataRRS);
                }
                dataReader.Close();

                // When no rows match, the result is an empty list with the same shape as the error
                // result, so only sError tells the two apart.
                return AllOrdersList;
            }
            catch (Exception e)
            {
                // On error the message goes to sError and an empty list is returned instead of a
                // partial one.
                sError = e.Message;
                return new List<ProdOrderDataRRS>();
            }
        }

        /// <summary>
        /// This Method is Used to Get RawMaterial Details.
        /// </summary>
        public List<RawMaterailDataRRS> GetRawMaterialDeatilsForRRS(string sProductionOrderIds, ref string sError, int loginId, int iCompanyId)
        {
            // Like the order query, this method reads without any transaction.
            Database MyDatabase = null;
            DbCommand Mycommand = null;
            IDataReader dataReader = null;
            List<RawMaterailDataRRS> AllOrdersList = new List<RawMaterailDataRRS>();
            RawMaterailDataRRS oRawMaterailDataRRS = null;
            // The lookup and the flag query below sit before the try, so their exceptions are not
            // turned into sError.
            MyDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            int iModulesImplimented = Convert.ToInt32(MyDatabase.ExecuteScalar(CommandType.Text,
                    "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));

            bool bMRP2Enabled = (iModulesImplimented & (int)PlanningType.DemandForecast) > 0;
            bool bMRP3Enabled = (iModulesImplimented & (int)PlanningType.MainProductionSchedule) > 0;

            try
            {
                string strSql = string.Empty;
                List<LongIdNamePair> lstMasterIdBomNo = new List<LongIdNamePair>();

                // The main-production-schedule flag decides which way issued quantities are
                // calculated in the query.
                strSql = GetReleaseReserveStockQuery(sProductionOrderIds, bMRP3Enabled, iCompanyId);
                // The query returns one row per IssueToProduction group, keyed by product, order,
                // scrap percentage, vendor, PDR and warehouse. It covers only the listed orders
                // and keeps only products whose iDefaultReplenishment is 0. Adjustments are summed
                // per PDR from tCore_ReservedStock rows with iResDocType 3 that are linked through
                // tMRP_PDRStockReservationLink. Rows with iType 0 give the stock adjustment and
                // the original reservation. Rows with iType 1 give the purchase order adjustment,
                // with releases subtracted, and rows with iType 12 are summed as stored for the DR
                // adjustment.
                Mycommand = MyDatabase.GetSqlStringCommand(strSql);
                // Without a transaction argument, the reader opens its own connection, and closing
                // the reader below releases it.
                dataReader = MyDatabase.ExecuteReader(Mycommand);
                while (dataReader.Read())
                {
                    oRawMaterailDataRRS = new RawMaterailDataRRS();
                    // Select is always 0 in the query, so every material row starts unselected.
                    oRawMaterailDataRRS.bSelect = Convert.ToBoolean(dataReader["Select"]);
                    oRawMaterailDataRRS.iProductId = Convert.ToInt32(dataReader["ProductID"]);
                    oRawMaterailDataRRS.sProductName = Convert.ToString(dataReader["ProductName"]);
                    oRawMaterailDataRRS.sProductCode = Convert.ToString(dataReader["ProductCode"]);
                    // Units is the product's default base unit id, taken from vmCore_Product.
                    oRawMaterailDataRRS.iUnits = Convert.ToInt32(dataReader["Units"]);
                    // ActualQty is the sum of fQuantity over the IssueToProduction group, with
                    // NULL quantities counted as 0.
                    oRawMaterailDataRRS.fActualQuantity = Convert.ToDecimal(dataReader["ActualQty"]);
                    // Each adjustment column and IssuedQty is 0 when no matching rows exist,
                    // because the query wraps them in isnull.
                    oRawMaterailDataRRS.fAdjAgainstStock = Convert.ToDecimal(dataReader["AdjAgainestStock"]);
                    oRawMaterailDataRRS.fAdjAgainstPurchaseOrders = Convert.ToDecimal(dataReader["AdjAgainestPurchaseOrder"]);
                    oRawMaterailDataRRS.fAdjAgainstDepReq = Convert.ToDecimal(dataReader["AdjAgainestDR"]);
                    oRawMaterailDataRRS.fIssuedQuantity = Convert.ToDecimal(dataReader["IssuedQty"]);
                    // RemainingQty can be negative when more has been issued than was reserved and
                    // adjusted. For example, 10 + 0 + 0 - 15 = -5.
                    oRawMaterailDataRRS.fRemainingQuantity = Convert.ToDecimal(dataReader["RemainingQty"]);
                    // QuantityToRelease is always 0 from the query, so the caller fills it in
                    // before saving.
                    oRawMaterailDataRRS.fQuantityToRelease = Convert.ToDecimal(dataReader["QuantityToRelease"]);
                    // MainProdOrderID falls back to the main order looked up from the production
                    // order when the PDR row has none.
                    oRawMaterailDataRRS.iMainProdOrderId = Convert.ToInt64(dataReader["MainProdOrderID"]);

                    // iPDRID is the kind of id SaveReleaseReserveStock reads from an entry's Name
                    // to find the reservation rows to release.
                    oRawMaterailDataRRS.iPDRId = Convert.ToInt32(dataReader["iPDRID"]);
                    // iProdOrderId is the order the row belongs to, while iMainProdOrderId may
                    // name a different, higher order.
                    oRawMaterailDataRRS.iProdOrderId = Convert.ToInt64(dataReader["iProdOrderId"]);
                    AllOrdersList.Add(oRawMaterailDataRRS);
                }
                dataReader.Close();

                // If no order in the list has matching rows, an empty list is returned and sError
                // is left untouched.
                return AllOrdersList;
            }
            catch (Exception e)
            {
                // Any error yields an empty list.
                sError = e.Message;
                return new List<RawMaterailDataRRS>();
            }
        }

        /// <summary>
        /// Keeps only the numeric ids of a comma separated id list.
        /// </summary>
        private string GetSafeIdList(string sIds)
        {
            // Entries are trimmed before parsing and re-emitted in invariant culture, so the
            // output holds only digits, an optional sign and commas. Entries that fail to parse
            // are dropped silently, and duplicates are kept.
            List<string> lstIds = new List<string>();
            // A null or empty input gives an empty string. The IN lists are then empty, the
            // generated SQL does not parse, and GetRawMaterialDeatilsForRRS reports the error
            // through sError and returns an empty list.
            if (!string.IsNullOrEmpty(sIds))
            {
                // Split keeps empty pieces, so "5,,6" yields an empty entry that fails to parse
                // and is dropped.
                foreach (string sId in sIds.Split(','))
                {
                    long iId;
                    // TryParse also rejects values outside the long range, such as a 20-digit
                    // number, so those entries are dropped as well.
                    if (long.TryParse(sId.Trim(), out iId))
                        lstIds.Add(iId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            // Reformatting normalizes each id, so " 3 ,+04" becomes "3,4".
            return string.Join(",", lstIds);
        }

        /// <summary>
        /// Get Release Reserve Stock Query.
        /// </summary>
        private string GetReleaseReserveStockQuery(string sProductionOrderIds, bool bMRP2Enabled, int iCompanyId)
        {
            // Only entries that parse as longs reach the IN lists below. For example, "12, x,7"
            // becomes "12,7", so no other text is spliced into the SQL.
            sProductionOrderIds = GetSafeIdList(sProductionOrderIds);
            // The caller passes its main-production-schedule flag here. When it is true, the
            // issued quantity comes from tMRP_Issues excluding job-worker rows. Otherwise it is
            // summed from stock-updating vouchers, as shown in the other branch.
            if (bMRP2Enabled)
            {
                // RemainingQty is the original stock reservation plus the purchase order and DR
                // adjustments, minus what has been issued. For example, 100 + 20 + 5 - 30 = 95.
                // AdjAgainestStock nets reserves against releases, so 100 reserved and 40 released
                // gives 60.
                return string.Format(@"Select 
                                CAST(0 AS bit) AS [Select], IssueToProduction.ProductID, vmCore_Product.sName AS ProductName, vmCore_Product.sCode ProductCode, vmCore_Product.iDefaultBaseUnit AS Units,--0.0 AS Rate,      
                                IssueToProduction.ActualQuantity as ActualQty,
                                isnull(AdjAgainestStock,0) AdjAgainestStock,
                                isnull(AdjAgainestPurchaseOrder,0) AdjAgainestPurchaseOrder,
                                isnull(AdjAgainestDR,0) AdjAgainestDR,
                                ISNULL(issues.IssuedQty, 0) IssuedQty,
                                isnull(OriginalReservedStockQty,0)+isnull(AdjAgainestPurchaseOrder,0)+isnull(AdjAgainestDR,0)-ISNULL(issues.IssuedQty, 0) as RemainingQty,
                                0.00 QuantityToRelease,
                                IsNull(tMRP_PlannedDependentRequirement{0}.iProdOrderId,(Select dbo.fMRP_GetMainProductionOrderId{0}(IssueToProduction.iProdOrderId))) MainProdOrderID,
                                IssueToProduction.iPDRID  ,tMrp_ProdOrder{0}.iProdOrderId
                                from  tMrp_ProdOrder{0}    
                                inner join tMrp_ProdOrderBody{0} on  tMrp_ProdOrder{0}.iProdOrderId= tMrp_ProdOrderBody{0}.iProdOrderId and tMrp_ProdOrderBody{0}.bMainProduct=1      
                                inner join (SELECT iProductID AS ProductID, SUM(ISNULL(fQuantity, 0)) AS ActualQuantity, iProdOrderId, fScrapPercentage, iSpecificVendorID, iPDRID,iWareHouseID      
                                FROM tMRP_IssueToProduction{0}  
                                WHERE (iProdOrderId  in({1}))      
                                GROUP BY iProductID, iProdOrderId, fScrapPercentage, iSpecificVendorID, iPDRID,iWareHouseID) AS IssueToProduction on IssueToProduction.iProdOrderId= tMrp_ProdOrder{0}.iProdOrderId      
                                Left Join (SELECT     SUM(fQuantity) AS Qty, iProdOrderId      
                                FROM tMRP_PartialReleasedProdOrd{0} AS PartialReleasedPO      
                                WHERE (PartialReleasedPO.bOutSourced=0 )      
                                GROUP BY iProdOrderId) AS PartialReleasedPO  On PartialReleasedPO.iProdOrderId = tMrp_ProdOrder{0}.iProdOrderId
                                left outer join (SELECT     iProductionOrderiD, iProductID, SUM(fQuantity) AS IssuedQty, MIN(iDate) AS IssueDate      
                                FROM tMRP_Issues{0} AS Issues_1      
                                WHERE (bJobWorker = 0)      
                                GROUP BY iProductionOrderiD, iProductID) AS issues ON IssueToProduction.ProductID = issues.iProductID AND       
                                IssueToProduction.iProdOrderId = issues.iProductionOrderiD       
                                inner join vmCore_Product on vmCore_Product.iMasterId= IssueToProduction.ProductID      
                                Left Outer Join (
                                Select PDR.iProdOrderId,iProductId,Sum(PDR.fQuantity) As ReserveQty From tMRP_PlannedDependentRequirement{0} PDR            
                                inner join tCore_ReservedStock{0} SR  on PDR.iProdOrderId=SR.iReqTransactionId and SR.bReserveOrRelease=0 and SR.iResDocType=4 
                                Group By PDR.iProdOrderId,iProductId
                                ) SR On IssueToProduction.iProdOrderId= SR.iProdOrderId and IssueToProduction.ProductID = SR.iProductId            
                                Left Outer join tMRP_PlannedDependentRequirement{0} On tMRP_PlannedDependentRequirement{0}.iPDRId = IssueToProduction.iPDRID  
                                left outer join (Select PDRSL.iPDRId, sum(case when bReserveOrRelease = 1 then -rs.fQuantity else  rs.fQuantity end) AdjAgainestStock,
                                sum(case when bReserveOrRelease=0 then  rs.fQuantity else 0 end) OriginalReservedStockQty from tCore_ReservedStock{0} RS
                                inner join tMRP_PDRStockReservationLink{0} PDRSL on PDRSL.iPDRSTRId = RS.iReqTransactionId
                                where iResDocType =3 and iType=0 group by  PDRSL.iPDRId) AdjStock on AdjStock.iPDRId = IssueToProduction.iPDRID 
                                left outer join (Select iPDRId, sum((case when bReserveOrRelease=0 then rs.fQuantity else -rs.fQuantity end)) AdjAgainestPurchaseOrder  from tCore_ReservedStock{0} RS
                                inner join tMRP_PDRStockReservationLink{0} PDRSL on PDRSL.iPDRSTRId = RS.iReqTransactionId
                                where iResDocType=3 and iType=1 
                                group by iPDRId ) AdjPurchaseOrder on AdjPurchaseOrder.iPDRId = IssueToProduction.iPDRID 
                                left outer join (Select iPDRId, sum((RS.fQuantity)) AdjAgainestDR  from tCore_ReservedStock{0} RS
                                inner join tMRP_PDRStockReservationLink{0} PDRSL on PDRSL.iPDRSTRId = RS.iReqTransactionId
                                where iResDocType=3 and iType=12 group by iPDRId) AdjDR on AdjDR.iPDRId = IssueToProduction.iPDRID 
                                WHERE (IssueToProduction.iProdOrderId in({1})) and vmCore_Product.iDefaultReplenishment=0
                        ", FConvert.GetSuffix(iCompanyId), sProductionOrderIds);
            }
            else
            {
                // The issued quantity here is the absolute sum of voucher lines whose type, masked
                // to its high byte by 0xff00, is Issue or MaterialConsumption, and which update
                // stock and are not suspended. It is grouped per production order and product.
                return string.Format(@"Select 
                                CAST(0 AS bit) AS [Select], IssueToProduction.ProductID, vmCore_Product.sName AS ProductName, vmCore_Product.sCode ProductCode, vmCore_Product.iDefaultBaseUnit AS Units,--0.0 AS Rate,      
                                IssueToProduction.ActualQuantity as ActualQty,
                                isnull(AdjAgainestStock,0) AdjAgainestStock,
                                isnull(AdjAgainestPurchaseOrder,0) AdjAgainestPurchaseOrder,
                                isnull(AdjAgainestDR,0) AdjAgainestDR,
                                ISNULL(issues.IssuedQty, 0) IssuedQty,
                                isnull(OriginalReservedStockQty,0)+isnull(AdjAgainestPurchaseOrder,0)+isnull(AdjAgainestDR,0)-ISNULL(issues.IssuedQty, 0) as RemainingQty,
                                0.00 QuantityToRelease,
                                IsNull(tMRP_PlannedDependentRequirement{0}.iProdOrderId,(Select dbo.fMRP_GetMainProductionOrderId{0}(IssueToProduction.iProdOrderId))) MainProdOrderID,
                                IssueToProduction.iPDRID  ,tMrp_ProdOrder{0}.iProdOrderId
                                from  tMrp_ProdOrder{0}    
                                inner join tMrp_ProdOrderBody{0} on  tMrp_ProdOrder{0}.iProdOrderId= tMrp_ProdOrderBody{0}.iProdOrderId and tMrp_ProdOrderBody{0}.bMainProduct=1      
                                inner join (SELECT iProductID AS ProductID, SUM(ISNULL(fQuantity, 0)) AS ActualQuantity, iProdOrderId, fScrapPercentage, iSpecificVendorID, iPDRID,iWareHouseID      
                                FROM tMRP_IssueToProduction{0}  
                                WHERE (iProdOrderId  in({1}))      
                                GROUP BY iProductID, iProdOrderId, fScrapPercentage, iSpecificVendorID, iPDRID,iWareHouseID) AS IssueToProduction on IssueToProduction.iProdOrderId= tMrp_ProdOrder{0}.iProdOrderId      
                                Left Join (
                                SELECT     SUM(fQuantity) AS Qty, iProdOrderId      
                                FROM tMRP_PartialReleasedProdOrd{0} AS PartialReleasedPO      
                                WHERE (PartialReleasedPO.bOutSourced=0 )      
                                GROUP BY iProdOrderId) AS PartialReleasedPO  On PartialReleasedPO.iProdOrderId = tMrp_ProdOrder{0}.iProdOrderId
                                left outer join (
                                select iProduct,abs(Sum((i.fQuantity))) IssuedQty ,p.iProdOrderId
								from tCore_Header{0} h  
								Inner Join tCore_Header_2{0} h2 with (ReadUnCommitted) on h.iHeaderId = h2.iHeaderId
								Inner Join tCore_Data{0} d  on d.iHeaderId = h.iHeaderId
								Inner Join tCore_Indta{0} i  on d.iBodyId= i.iBodyId
								Inner Join tMrp_ProdOrder{0} p with(readuncommitted) on p.iProdOrderId = h2.iProdOrderId
								Inner Join tMrp_ProdOrderBody{0} pd with(readuncommitted) on p.iProdOrderId = pd.iProdOrderId And  
								isnull(bMainProduct,1) = 1 

								where (iVoucherType & 0xff00) in ({2},{3}) And bUpdateStocks =1 And bSuspendUpdateStocks = 0
								--And h2.iProdOrderId = 2 --And iProcessId = Case when 0 > 0 then 0 else iProcessId End 
				                GROUP BY p.iProdOrderId, iProduct
                                ) 
                                AS issues ON IssueToProduction.ProductID = issues.iProduct AND       
                                IssueToProduction.iProdOrderId = issues.iProdOrderId            
                                inner join vmCore_Product on vmCore_Product.iMasterId= IssueToProduction.ProductID      
                                Left Outer Join (

                                Select PDR.iProdOrderId,iProductId,Sum(PDR.fQuantity) As ReserveQty From tMRP_PlannedDependentRequirement{0} PDR            
                                inner join tCore_ReservedStock{0} SR  on PDR.iProdOrderId=SR.iReqTransactionId and SR.bReserveOrRelease=0 and SR.iResDocType=4 
                                Group By PDR.iProdOrderId,iProductId
                                ) SR On IssueToProduction.iProdOrderId= SR.iProdOrderId and IssueToProduction.ProductID = SR.iProductId            
                                Left Outer join tMRP_PlannedDependentRequirement{0} On tMRP_PlannedDependentRequirement{0}.iPDRId = IssueToProduction.iPDRID  
                                left outer join (Select PDRSL.iPDRId, sum(case when bReserveOrRelease = 1 then -rs.fQuantity else  rs.fQuantity end) AdjAgainestStock,  
                                sum(case when bReserveOrRelease=0 then  rs.fQuantity else 0 end) OriginalReservedStockQty from tCore_ReservedStock{0} RS
                                inner join tMRP_PDRStockReservationLink{0} PDRSL on PDRSL.iPDRSTRId = RS.iReqTransactionId
                                where iResDocType =3 and iType=0 group by  PDRSL.iPDRId) AdjStock on AdjStock.iPDRId = IssueToProduction.iPDRID 
                                left outer join (Select iPDRId, sum((case when bReserveOrRelease=0 then rs.fQuantity else -rs.fQuantity end)) AdjAgainestPurchaseOrder  from tCore_ReservedStock{0} RS
                                inner join tMRP_PDRStockReservationLink{0} PDRSL on PDRSL.iPDRSTRId = RS.iReqTransactionId
                                where iResDocType=3 and iType=1 
                                group by iPDRId ) AdjPurchaseOrder on AdjPurchaseOrder.iPDRId = IssueToProduction.iPDRID 
                                left outer join (Select iPDRId, sum((RS.fQuantity)) AdjAgainestDR  from tCore_ReservedStock{0} RS
                                inner join tMRP_PDRStockReservationLink{0} PDRSL on PDRSL.iPDRSTRId = RS.iReqTransactionId
                                where iResDocType=3 and iType=12 group by iPDRId) AdjDR on AdjDR.iPDRId = IssueToProduction.iPDRID 
                                WHERE (IssueToProduction.iProdOrderId in({1})) and vmCore_Product.iDefaultReplenishment=0
                        ", FConvert.GetSuffix(iCompanyId), sProductionOrderIds, (int)HeaderType.Issue, (int)HeaderType.MaterialConsumption);
            }
        }

        /// <summary>
        /// This Method is Used to Save Releasing Stocks.
        /// </summary>
        public bool SaveReleaseReserveStock(List<IdNamePair> lstReleaseStock, ref string sError, int loginId, int iCompanyId)
        {
            // The transaction is declared outside the try so the catch can roll it back. The
            // catch's null check covers a failure that comes before BeginTransaction.
            Database MyDatabase = null;
            DbConnection oConn = null;
            DbTransaction myTransaction = null;
            DbCommand Mycommand = null;
            int iResultValue = 0;
            // The lookup and the flag query below run before the try, so their exceptions reach
            // the caller directly.
            MyDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            int iModulesImplimented = Convert.ToInt32(MyDatabase.ExecuteScalar(CommandType.Text,
                    "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));

            bool bMRP2Enabled = (iModulesImplimented & (int)PlanningType.DemandForecast) > 0;
            bool bMRP3Enabled = (iModulesImplimented & (int)PlanningType.MainProductionSchedule) > 0;
            try
            {
                // The connection is disposed when the block ends. The transaction is committed
                // only after every entry has been processed.
                using (oConn = MyDatabase.CreateConnection())
                {
                    oConn.Open();
                    // The same ReadUncommitted isolation is used as in POReleaseReserveStock.
                    myTransaction = oConn.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // Each batch loads every reservation row with iResDocType 3 linked to the PDR
                    // into a numbered table variable, ordered by iType and holding absolute
                    // quantities. It then walks those rows while some release quantity remains. A
                    // row smaller than the remainder is deleted and its quantity subtracted;
                    // otherwise the row is reduced by the remainder and the walk stops. For
                    // example, releasing 70 against rows of 50 and 40 deletes the first row,
                    // leaves 20, and cuts the second row to 20.
                    string strSql = string.Empty;
                    // Rows whose iType is 3 also change tMRP_DependentRequirements for the linked
                    // PDR ids. Those requirements are deleted when the row is deleted and reduced
                    // by the release when the row is only reduced. A release equal to a row's
                    // quantity takes the update branch, so the row is kept with quantity 0. A
                    // release larger than all rows together ends the walk with the remainder
                    // unused and raises no error.
                    for (int i = 0; i < lstReleaseStock.Count; i++)
                    {
                        // Each entry is released by its own batch, but all batches share one
                        // transaction, so a failure on any entry rolls back the releases already
                        // applied for earlier entries. Name carries the PDR id and ExtraInfo the
                        // quantity to release for it.
                        strSql = string.Format(@"Declare @iPDRId int={1},@ReleaseQty decimal(18,6)={2}      
                                    declare @iLoop int=1      
                                    declare @iRowCount int      
                                    declare @iResDocType int,@ReserveBy int,@iType int,@ReserveID int,@dQty decimal(18,6)      
                                    declare @Reservations Table(Id int identity(1,1), iResDocType int,ReserveBy int,iType int,ReserveID int,dQty decimal(18,6))      
                                    insert into @Reservations(iResDocType ,ReserveBy ,iType ,ReserveID ,dQty)      
                                    Select iResDocType ,iReqTransactionId ,iType ,iFullfillTransId ,abs(fQuantity ) from tCore_ReservedStock{0}      
                                    where iResDocType=3 and iReqTransactionId in(select iPDRSTRId from tMRP_PDRStockReservationLink{0} where iPDRId=@iPDRId)    
                                    order by iType      
                                    set @iRowCount=@@RowCount      
         
                                while @iLoop<=@iRowCount      
                                begin     
     
                                    Select @iResDocType=iResDocType ,@ReserveBy=ReserveBy ,@iType=iType ,@ReserveID=ReserveID ,@dQty=dQty        
                                    from @Reservations       
                                    where Id =@iLoop   
        
                                    if @ReleaseQty>@dQty     
                                    begin      
                                    delete from tCore_ReservedStock{0}       
                                    where iResDocType=@iResDocType and iReqTransactionId=@ReserveBy and iType=@iType and iFullfillTransId=@ReserveID  and fQuantity = (@dQty)  --   
                                    if(@iType =3)    
                                    Begin    
                                    delete from tMRP_DependentRequirements{0} where iPDRId in(  
                                    select iPDRId from tMRP_PDRStockReservationLink{0} PDRL  where iPDRSTRId=@ReserveBy   )  
                                    End    
                                    set @ReleaseQty=@ReleaseQty-@dQty     
                                    end      
                                    else if @ReleaseQty<=@dQty      
                                    begin    --  
                                        update tCore_ReservedStock{0} set  fQuantity=(Abs(fQuantity)-@ReleaseQty)  --  
                                        where iResDocType=@iResDocType and iReqTransactionId=@ReserveBy and iType=@iType and iFullfillTransId=@ReserveID   and fQuantity = (@dQty)   --  
                                        if(@iType =3)   
                                        Begin    
                                        update tMRP_DependentRequirements{0} Set fQuantity= (fQuantity-@ReleaseQty) where iPDRId in(  
                                        select iPDRId from tMRP_PDRStockReservationLink{0} PDRL  where iPDRSTRId=@ReserveBy   )  
            
                                        End    
                                        set @ReleaseQty=0      
                                    end      
      
                                    if @ReleaseQty=0      
                                    begin      
                                       set @iLoop=@iRowCount      
                                    end      
                                    set @iLoop=@iLoop+1      
                                end      ", FConvert.GetSuffix(iCompanyId), Convert.ToInt64(lstReleaseStock[i].Name), Convert.ToDecimal(lstReleaseStock[i].ExtraInfo));

                        // Name must convert with Convert.ToInt64 and ExtraInfo with
                        // Convert.ToDecimal before this command is built. A value that does not
                        // convert throws, and the catch then rolls back all earlier entries.
                        Mycommand = MyDatabase.GetSqlStringCommand(strSql);
                        // The row count is overwritten for each entry, and a failing statement
                        // throws instead of returning a count.
                        iResultValue = MyDatabase.ExecuteNonQuery(Mycommand, myTransaction);
                    }
                    // An empty list skips the loop, commits an empty transaction and returns true.
                    // A null list throws on Count, and that error is reported through sError.
                    myTransaction.Commit();
                }
                // This is reached only after the commit has succeeded and the connection has been
                // disposed.
                return true;
            }
            catch (Exception e)
            {
                // Rolling back discards every entry's changes. The message is returned through
                // sError and the method reports false.
                if (myTransaction != null && myTransaction.Connection != null)
                    myTransaction.Rollback();
                // Any earlier content of sError is replaced by this message.
                sError = e.Message;
                return false;
            }
            finally
            {

            }
        }
    }
}
