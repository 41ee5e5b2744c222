/*
 * Runs MRP reporting queries and maps their rows into DravaTra.DataStructs types: allocation
 * schedules, production-order hierarchies, work-centre timelines, capacity slots, job-card print
 * data and order-status counts. Each public method takes a company id, builds a T-SQL batch as
 * text with string.Format, runs it on the Database from DatabaseWrapper.GetDatabase, and copies
 * the rows field by field with Convert. Three of the methods that return SchedulingReport arrays
 * run a second query per returned row to load that row's allocation slices into arrTimeData, while
 * GetAllWCCapacityScheduleDataOnProductionOrder builds one slice from each row.
 * GetJobCardPrintDetails takes its batch from GetQueryForMRP2 or GetQueryForMRP1 and steps through
 * the result sets with NextResult, so the SELECT order in those two builders and the read order
 * must change together. Integer times in the SchedulingReport results become dates through
 * FDateTime and the shared calendar type MRPGlobal.m_objCalType.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace DravaTra.BL
{
    /// <summary>
    /// Read-only report queries over the production order, allocation and pre-schedule tables.
    /// Every query picks the company's table set through FConvert.GetSuffix, so the same logical
    /// table has a different physical name per company. Each method swallows exceptions:
    /// list-returning methods give null, and array-returning methods give an empty array.
    /// </summary>
    public class MRPReports
    {
       /// <summary>
       /// Returns one row per allocation detail, ordered by start and then end. The result is an
       /// empty list when nothing matches, and null on any failure.
       /// </summary>
       public List<MRPScheduleReportData> GetScheduleReportData( long iProductionOrder,int iWorkCentereId, long iStartDateTime, long iEndDateTime, int iCompanyId)
        {
            // The Database is fetched before the try block. An exception from
            // DatabaseWrapper.GetDatabase therefore reaches the caller, instead of becoming the
            // null result that query and conversion failures produce.
            Database sqldb = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader drMRPReports = null;
            DbCommand dbcmd = null;

            // Rows are appended in reader order and the list is returned unchanged, so callers get
            // them sorted by iStartDate and then iEndDate, as the ORDER BY gives them.
            List<MRPScheduleReportData> objMRPSchedule = new List<MRPScheduleReportData>();

            try
            {
                string strSQL = string.Empty;
                // Placeholder {3} is the company suffix appended to every transactional table
                // name. {0} and {4} become T-SQL variables so the CASE filters below can test
                // them.
                strSQL = string.Format(@"   declare @workcenter int ={0}
							declare @iProductionOrder int={4}
                            SELECT DISTINCT Product.sName ProductName,
							Product.sCode ProductCode,
							ProdOrder.sProdOrderNo ProductionOrderNo, ProdOrder.iProdOrderId iProdOrderId,
							iWorkCenter,
							Convert (DATE,dbo.fCore_IntToDateTime(Details.iStartDate)) StartDate,
                            Convert (DATE,dbo.fCore_IntToDateTime(Details.iEndDate))EndDate,
                            Convert (TIME,dbo.fCore_IntToDateTime(Details.iStartDate)) StartTime,
                            Convert (TIME,dbo.fCore_IntToDateTime(Details.iEndDate))EndTime,
                            dbo.fCore_IntToDateTime(Details.iStartDate) iStartDate,
							dbo.fCore_IntToDateTime(Details.iEndDate) iEndDate,
							fQty,vMrp_WorkCenter.sName sWorkCenter
                            FROM tMrp_AllocHeader{3} Header
                            inner join tMrp_AllocDetails{3} Details ON Header.iScheduleId = Details.iScheduleId 
                            Inner Join tMrp_ProdOrder{3} ProdOrder ON ProdOrder.iScheduleID = Header.iScheduleId
                            inner join tMrp_ProdOrderBody{3} ProdBody ON ProdOrder.iProdOrderId=ProdBody.iProdOrderId
							inner join vmCore_Product Product ON Product.iMasterId=ProdBody.iItem And Product.iTreeId = 0
                            inner join vMrp_WorkCenter on vMrp_WorkCenter.iMasterId=Details.iWorkCenter
							where ProdOrder.iProdOrderId=case when @iProductionOrder>0 then @iProductionOrder else ProdOrder.iProdOrderId end
							and Details.iWorkCenter=case when @workcenter>0 then @workcenter else Details.iWorkCenter end
                             --where Details.iWorkCenter={0} and iStartDate >=dbo.fCore_DateTimeToInt(dbo.udfTicksToDateTime({1})) and iEndDate<=dbo.fCore_DateTimeToInt(dbo.udfTicksToDateTime({2})) and  (bCancelled is null or bCancelled=0)
                            ORDER BY iStartDate,iEndDate", iWorkCentereId, iStartDateTime, iEndDateTime, FConvert.GetSuffix(iCompanyId),iProductionOrder);

                // The command text carries every value inline, with no DbParameter objects, so the
                // SQL string built above is the whole request sent to the server.
                dbcmd = sqldb.GetSqlStringCommand(strSQL);
                // The DECLARE statements produce no result set, so the reader's first and only
                // result set is the SELECT.
                drMRPReports = sqldb.ExecuteReader(dbcmd);
                while (drMRPReports.Read())
                {
                    // SELECT DISTINCT collapses rows that agree in every selected column. Two
                    // allocation details with the same order, work centre, quantity, start and end
                    // therefore yield one object, not two.
                    MRPScheduleReportData objMRPScheduleReceordData = new MRPScheduleReportData();
                    // Convert.ToString turns a DBNull column into an empty string rather than
                    // throwing, so the text fields of each record are never null.
                    objMRPScheduleReceordData.sProductionOrderNo = Convert.ToString(drMRPReports["ProductionOrderNo"]);
                    objMRPScheduleReceordData.sProductName = Convert.ToString(drMRPReports["ProductName"]);
                    objMRPScheduleReceordData.sProductCode = Convert.ToString(drMRPReports["ProductCode"]);
                    // Unlike the string fields, Convert.ToInt32 throws InvalidCastException on
                    // DBNull. A single such row ends the whole read, and the method returns null.
                    objMRPScheduleReceordData.iWorkCenter = Convert.ToInt32(drMRPReports["iWorkCenter"]);
                    // fQty is copied with Convert.ToDecimal, so a fractional quantity such as 2.75
                    // is kept as it is, not rounded.
                    objMRPScheduleReceordData.dQuantity = Convert.ToDecimal(drMRPReports["fQty"]);                    
                    // These columns already hold DATETIME values produced by fCore_IntToDateTime,
                    // unlike the other reports, which convert raw integers with FDateTime.
                    objMRPScheduleReceordData.dtStartDateTime =Convert.ToDateTime(drMRPReports["iStartDate"]);
                    objMRPScheduleReceordData.dtEndDateTime = Convert.ToDateTime(drMRPReports["iEndDate"]);
                    // The order id is read as Int64 while the work centre is read as Int32,
                    // matching the widths of the fields they fill.
                    objMRPScheduleReceordData.iProductionOrderId = Convert.ToInt64(drMRPReports["iProdOrderId"]);
                    // The work-centre name comes from vMrp_WorkCenter through an inner join. An
                    // allocation whose work centre has no row in that view is not returned at all.
                    objMRPScheduleReceordData.sWorkCenterName = Convert.ToString(drMRPReports["sWorkCenter"]);
                    objMRPSchedule.Add(objMRPScheduleReceordData);
                }
                // The reader is closed once the last row has been read, and before the list is
                // handed back.
                drMRPReports.Close();
                return objMRPSchedule;

            }
            catch (Exception ex)
            {
                // Failure is signalled by null, not by an empty list, so callers must check for
                // null.
                return null;
            }


        }

        /// <summary>
        /// Builds the production-order hierarchy report for the allocated schedule. Rows come back
        /// grouped by work centre and schedule, each carrying its own allocation slices in
        /// arrTimeData.
        /// </summary>
        public DravaTra.DataStructs.SchedulingReport[] SchedulingHierarchyReport(int StartDate, int EndDate,int iPOID,int iProductID,bool bPOWise, int iCompanyID)
        {
            Database sqldb;
            IDataReader sqlDtr = null;
            DbCommand dbcmd = null;

            try
            {
                // Unlike GetScheduleReportData, this method obtains the Database inside the try,
                // so a failure here also produces the empty-array result.
                sqldb = DatabaseWrapper.GetDatabase(iCompanyID);
                sqlDtr = null;
                string strQry = string.Empty;

                // Report rows are collected in the order the grouped SELECT returns them. That
                // SELECT has no ORDER BY, so the order is whatever the server produces.
                List<SchedulingReport> lstScheduleData = new List<SchedulingReport>();
                // Order-wise mode drops the date range. With both dates at 0, the date CASE
                // filters in the SQL fall back to comparing each row's date with itself.
                if (bPOWise)
                {
                    StartDate = 0;
                    EndDate = 0;
                }

                // The suffix is computed once. It fills every suffixed table name and the suffixed
                // procedure name in the main batch, and is reused for every per-row slice query
                // below.
                string strSaurceSuffix = FConvert.GetSuffix(iCompanyID);
                // The inner Format fills the placeholders. The outer Format gets no arguments, so
                // the text left after substitution must contain no braces, or the call throws
                // FormatException.
                strQry = string.Format(string.Format(@"
                            declare @dtstartDate int={0},@dtEndDate int={1} ,@iProductionOrderId int = {2},@iProduct int = {3}  
                            declare @iStartdate bigint=0,@iEndDate bigint =0
                            set @iStartdate=dbo.fCore_DateTimeToInt(dbo.IntToDate(@dtstartDate))
                            set @iEndDate=dbo.fCore_DateTimeToInt(dbo.IntToDate(@dtEndDate))
                            Declare @POCount int = 0,@iCount int = 1,@iPoId int = 0           
                            Create Table #PoNumbers ( id int identity(1,1) , iPoId int)  
                            Insert Into #PoNumbers   
                            select ProdOrder.iProdOrderId ID from tMrp_ProdOrder{4} ProdOrder   
                            Inner join tMrp_ProdOrderBody{5} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId  
                            Inner join vCore_Product on ProdBody.iItem=vCore_Product.iMasterId  
                            where ProdOrder.iProdOrderId =case  @iProductionOrderId when 0 then ProdOrder.iProdOrderId else @iProductionOrderId end   
                            And iItem =case @iProduct when 0 then iItem else @iProduct end  
                            --And  OrderStartDt>=Case when @dtstartDate is null then '1900-01-01 00:00:00' Else @dtstartDate End   
                            --AND OrderEndDt<=Case when @dtEndDate is null then '2050-01-01 00:00:00' Else @dtEndDate end 
                            and iMainProdId=0  
                            --select * from #PoNumbers  
                            Set @PoCount = @@ROWCOUNT  
                            -- print @PoCount  
                            Create Table #ProductionOrder (MainProdId Int, ID int, ProductionOrderNo nVarchar(150), ParentID int,lvl int,OrderDate int , OrderStartDate bigint, OrderEndDate bigint, DueDate int, ScrapQuantity DECIMAL(20,9), Quantity DECIMAL(20,9),  
                            Priority int, OrderStatus nVarchar(100), ProductName nVarchar(400), ProductCode nVarchar(200),  
                            ProductID int, iScheduleID bigint, iRoutingID int, iVaraintId int, bOutSource bit ,iVendorID int ,Type nVarchar(100), SchedulingType nVarchar(100),  
                            Status nVarchar(100), RoutingCode nVarchar(100) ,dQtyProduced DECIMAL(20,9), bTrial bit, bBackFlush bit, SafetyStockQty DECIMAL(20,9),  
                            LongText nVarchar(1000),Master_Id_Path nVarchar(Max))  
           
                            while @iCount<=@PoCount  
                            begin  
                            Select @iPoId = iPoId From #PoNumbers Where ID = @iCount  
                            print @iPoId  
                            insert into #ProductionOrder EXEC dbo.pMRP_GetOrderWiseHeirachyReport{6} @iPoId   
                            Set @iCount = @iCount+1  
                            print @iCount  
                            end  
         
                            Select (min(AllocDetails.iStartDate)) StartDateTime, (max(AllocDetails.iEndDate)) EndDateTime,  
                            iWorkCenter WorkcenterId,vmMrp_WorkCenter.sName WorkCenterName,vCore_Product.sName ProductName,vCore_Product.sCode ProductCode, ProdOrder.sProdOrderNo,AllocDetails.iScheduleId ScheduleId  
                            ,ISNull(#ProductionOrder.MainProdId,0)MainProdId,ISNull(#ProductionOrder.ID,0)ID,ISNull(#ProductionOrder.ParentID,0)ParentID,ISNull(lvl,0)lvl  
                            From tMrp_AllocDetails{7} AllocDetails   
                            Inner Join vmMrp_WorkCenter on vmMrp_WorkCenter.iMasterId = iWorkCenter And iCategory in (0,1)  
                            Left Join tMrp_ProdOrder{8} ProdOrder on ProdOrder.iScheduleID=AllocDetails.iScheduleId  
                            Left join tMrp_ProdOrderBody{9} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId  
                            Left join vCore_Product on ProdBody.iItem=vCore_Product.iMasterId  
                            Left join #ProductionOrder ON #ProductionOrder.ID=ProdOrder.iProdOrderId  
                            where (#ProductionOrder.MainProdID =case  @iProductionOrderID when 0 then #ProductionOrder.MainProdID else @iProductionOrderID end   
                            or ProdOrder.iProdOrderId=case  @iProductionOrderId when 0 then ProdOrder.iProdOrderId else @iProductionOrderID end)   
                            And iItem=case @iProduct when 0 then iItem else @iProduct end
                            and  AllocDetails.iStartDate >= case when @dtstartDate >0 then @iStartdate else  AllocDetails.iStartDate end
                            and AllocDetails.iEndDate<= case when  @dtEndDate>0 then @iEndDate else AllocDetails.iEndDate end
                            --And  OrderStartDt>=Case when @dtstartDate is null then '1900-01-01 00:00:00' Else @dtstartDate End   
                            -- AND OrderEndDt<=Case when @dtEndDate is null then '2050-01-01 00:00:00' Else @dtEndDate end                         
                            Group By iWorkCenter,vmMrp_WorkCenter.sName,vCore_Product.sName,vCore_Product.sCode,ProdOrder.sProdOrderNo,AllocDetails.iScheduleId  
                            ,#ProductionOrder.MainProdId,#ProductionOrder.ID,#ProductionOrder.ParentID,lvl
							 drop table #PoNumbers
							drop table #ProductionOrder", StartDate, EndDate, iPOID, iProductID, strSaurceSuffix, strSaurceSuffix, strSaurceSuffix, strSaurceSuffix, strSaurceSuffix, strSaurceSuffix));



                 // The batch first puts the top-level orders (iMainProdId = 0) that pass the order
                 // and product filters into #PoNumbers. It then calls
                 // pMRP_GetOrderWiseHeirachyReport once per collected id to fill #ProductionOrder
                 // with that order's tree. The final SELECT groups allocation rows by work centre,
                 // schedule, product, order number and tree position, and takes the earliest start
                 // and the latest end. Only work centres with iCategory 0 or 1 take part, through
                 // the join on vmMrp_WorkCenter.
                 sqlDtr = sqldb.ExecuteReader(System.Data.CommandType.Text, strQry);

                 // The order, body and product joins are LEFT joins, but when a filter id is 0 the
                 // CASE compares a column with itself. For a NULL column that comparison is not
                 // true, so only allocations tied to a production order whose body row has an item
                 // reach this loop.
                 while (sqlDtr.Read())
                 {
                     // One SchedulingReport is built per grouped row, that is, per combination of
                     // work centre, schedule, product, order number and hierarchy position.
                     SchedulingReport objReport = new SchedulingReport();

                     // Allocation times are stored as integers and decoded through FDateTime using
                     // the calendar type held in MRPGlobal.
                     objReport.StartDateTime = new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(sqlDtr["StartDateTime"]), MRPGlobal.m_objCalType).DateTime;
                     // EndDateTime is the latest iEndDate in the group and StartDateTime the
                     // earliest iStartDate. For example, slices 100–150 and 200–300 give a row
                     // spanning 100 to 300, gap included.
                     objReport.EndDateTime = new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(sqlDtr["EndDateTime"]), MRPGlobal.m_objCalType).DateTime;

                     // WorkcenterId comes through the inner join on vmMrp_WorkCenter, so it is
                     // never DBNull and Convert.ToInt32 does not throw here.
                     objReport.WorkCenter = Convert.ToInt32(sqlDtr["WorkcenterId"]);
                     objReport.WorkCenterName = Convert.ToString(sqlDtr["WorkCenterName"]);

                     // Product name and code come through LEFT joins. Where no product row
                     // matched, Convert.ToString turns the NULL into an empty string.
                     objReport.ProductName = Convert.ToString(sqlDtr["ProductName"]);
                     objReport.ProductCode = Convert.ToString(sqlDtr["ProductCode"]);
                     // The order number is read under its column name sProdOrderNo, because the
                     // SQL gives it no alias.
                     objReport.ProductionOrderNo = Convert.ToString(sqlDtr["sProdOrderNo"]);
                     // ScheduleId is read from a bigint column. Convert.ToInt32 throws on values
                     // above Int32.MaxValue, and the catch then returns an empty array.
                     objReport.ScheduleId = Convert.ToInt32(sqlDtr["ScheduleId"]);
                     // MainProdId, ID, ParentID and lvl are wrapped in ISNULL in the SQL.
                     // Allocations outside every hierarchy tree therefore read as 0 here instead
                     // of DBNull.
                     objReport.MainProdId = Convert.ToInt32(sqlDtr["MainProdId"]);
                     objReport.ID = Convert.ToInt32(sqlDtr["ID"]);
                     objReport.ParentID = Convert.ToInt32(sqlDtr["ParentID"]);
                     objReport.lvl = Convert.ToInt32(sqlDtr["lvl"]);

                     // The slice array is not filled yet. It is attached in the second pass below,
                     // after this reader is closed.
                     lstScheduleData.Add(objReport);

                 }
                 // The main reader must be closed before the loop, because sqlDtr is reassigned to
                 // a new reader for each row's slice query.
                 sqlDtr.Close();

                 // One extra query per report row loads that row's allocation slices for the same
                 // schedule and work centre, in start order. Cost grows with the row count.
                 if (lstScheduleData != null && lstScheduleData.Count() > 0)
                 {
                     // Count() here is LINQ's Enumerable.Count, which for a List reads its Count
                     // property. The list does not change inside the loop, so every index stays
                     // valid.
                     for (int i = 0; i < lstScheduleData.Count(); i++)
                     {
                        
                         // The slices are all allocation rows for this row's schedule on this work
                         // centre, with no date filter. A row chosen because part of it lies in
                         // the StartDate–EndDate range can therefore carry slices outside that
                         // range.
                         strQry = string.Format(@"
                        Select iStartDate,iEndDate,fQty,fCapValue from tMrp_AllocDetails{2} 
                        Inner Join vmMrp_WorkCenter on vmMrp_WorkCenter.iMasterId = iWorkCenter And iCategory in (0,1)
                        where iScheduleId = {0} ANd iWorkCenter= {1}  order by iStartDate", lstScheduleData[i].ScheduleId, lstScheduleData[i].WorkCenter, strSaurceSuffix);
                         // Each iteration builds a new command from the new text. The command and
                         // reader from the previous iteration are replaced, not reused.
                         dbcmd = sqldb.GetSqlStringCommand(strQry);
                         // A CommandTimeout of 0 lets each slice query run without an ADO.NET time
                         // limit.
                         dbcmd.CommandTimeout = 0;
                         sqlDtr = sqldb.ExecuteReader(dbcmd);

                         // Each row gets its own list, so a schedule with no slice rows ends up
                         // with an empty arrTimeData, not null.
                         List<TimeData> lstTimeData = new List<TimeData>();

                         while (sqlDtr.Read())
                         {
                             TimeData objTimeData = new TimeData();
                             // Slices keep FDateTime values, while the report row's StartDateTime
                             // and EndDateTime hold plain DateTime values taken from
                             // FDateTime.DateTime.
                             objTimeData.dtStart = new FDateTime(Convert.ToInt64(sqlDtr["iStartDate"]), MRPGlobal.m_objCalType);
                             objTimeData.dtEnd = new FDateTime(Convert.ToInt64(sqlDtr["iEndDate"]), MRPGlobal.m_objCalType);
                             objTimeData.fQty = Convert.ToDecimal(sqlDtr["fQty"]);
                             // fCapValue is read as double while fQty is read as decimal, so
                             // capacity values follow floating-point rounding and quantities do
                             // not.
                             objTimeData.fCapValue = Convert.ToDouble(sqlDtr["fCapValue"]);
                             // dtEndMat starts equal to the allocation end, because no material
                             // end time is read here.
                             objTimeData.dtEndMat = objTimeData.dtEnd;
                             lstTimeData.Add(objTimeData);
                         }
                         // arrTimeData is set per index. Two rows with the same ScheduleId and
                         // WorkCenter receive equal contents in separate arrays.
                         lstScheduleData[i].arrTimeData = lstTimeData.ToArray();
                         sqlDtr.Close();
                     }
                 }
                 // With no grouped rows the loop is skipped and an empty array is returned, which
                 // has the same shape as the failure result below.
                 return lstScheduleData.ToArray();
            }
            catch (Exception ex)
            {
                // Failure is reported as an empty array, so callers cannot tell an error from "no
                // rows".
                return new SchedulingReport[0];
            }
        }

        /// <summary>
        /// Calendar view of allocations. Start and end are raw stored integers in the same form as
        /// iStartDate and iEndDate.
        /// </summary>
        public List<ScheduleCalData> GetScheduleCalReportData(long iStartDateTime, long iEndDateTime, int iCompanyId)
        {
            // As in GetScheduleReportData, the Database is fetched outside the try, so a failure
            // in GetDatabase reaches the caller instead of yielding null.
            Database sqldb = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader drMRPReports = null;
            DbCommand dbcmd = null;

            // The list is filled from a single SELECT, so it keeps that query's ordering by
            // iStartDate and then iEndDate.
            List<ScheduleCalData> objMRPSchedule = new List<ScheduleCalData>();

            try
            {
                string strSQL = string.Empty;
                // An allocation is kept if it overlaps the window in any way: it lies inside, one
                // of its ends falls inside, or it covers the whole window. For a window of 100 to
                // 200, allocations 120 to 150, 50 to 150 and 50 to 250 are kept, and 210 to 300 is
                // dropped.
                strSQL = string.Format(@"declare @iStartdate bigint={1},@iEndDate bigint ={2}
                            SELECT  Product.sName ProductName,Product.sCode ProductCode,ProdOrder.sProdOrderNo ProductionOrderNo, ProdOrder.iProdOrderId iProdOrderId,
							iWorkCenter,Details.iStartDate,Details.iEndDate,
                            dbo.fCore_IntToDateTime(Details.iStartDate) dtStartDate,
							dbo.fCore_IntToDateTime(Details.iEndDate) dtEndDate,
							fQty,vMrp_WorkCenter.sName sWorkCenter,mMrp_Process.sName sProcessName,mCal_Calendar.iCalId,mCal_Calendar.sCalName
                            FROM  tMrp_AllocDetails{0} Details
                            inner join tMrp_AllocHeader{0} Header ON Header.iScheduleId = Details.iScheduleId 
                            Inner Join tMrp_ProdOrder{0} ProdOrder ON ProdOrder.iScheduleID = Header.iScheduleId
							inner join mMRP_RoutingHeader RH on RH.iRoutingId=ProdOrder.iRoutingId
							inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=RH.iRoutingId and iNodeSeq=Details.iNodeNo
							inner join mMrp_Process on mMrp_Process.iMasterId=mMRP_RoutingNodes.iProcessId
                            inner join tMrp_ProdOrderBody{0} ProdBody ON ProdOrder.iProdOrderId=ProdBody.iProdOrderId
							inner join vmCore_Product Product ON Product.iMasterId=ProdBody.iItem And Product.iTreeId = 0
                            inner join vMrp_WorkCenter on vMrp_WorkCenter.iMasterId=Details.iWorkCenter
                            inner join mCal_Calendar on mCal_Calendar.iCalId = Details.iCal
							--where  (Details.iStartDate between @iStartdate and @iEndDate) or ( Details.iEndDate between  @iStartdate and @iEndDate)
                            where  ((Details.iStartDate between @iStartdate and @iEndDate) and ( Details.iEndDate between  @iStartdate and @iEndDate)) 
                            or ((Details.iStartDate between @iStartdate and @iEndDate) or ( Details.iEndDate between  @iStartdate and @iEndDate)) 
                            or ((@iStartdate between Details.iStartDate and Details.iEndDate) and (@iEndDate  between  Details.iStartDate and Details.iEndDate))

						    ORDER BY iStartDate,iEndDate", FConvert.GetSuffix(iCompanyId), iStartDateTime, iEndDateTime);

                // Beyond the order and product, the joins add the process of the routing node
                // whose iNodeSeq equals the allocation's iNodeNo, and the calendar named by
                // Details.iCal. An allocation that lacks any of these inner-joined rows is left
                // out.
                dbcmd = sqldb.GetSqlStringCommand(strSQL);
                // Both window bounds are compared directly with the stored integers, so the caller
                // must pass values in the same encoding as iStartDate and iEndDate.
                drMRPReports = sqldb.ExecuteReader(dbcmd);
                while (drMRPReports.Read())
                {
                    // This query has no DISTINCT, so a detail row appears once for each
                    // combination the joins produce. With one body line, one matching routing node
                    // and one calendar, that is exactly one row.
                    ScheduleCalData objMRPScheduleReceordData = new ScheduleCalData();
                    objMRPScheduleReceordData.sProductionOrderNo = Convert.ToString(drMRPReports["ProductionOrderNo"]);
                    objMRPScheduleReceordData.sProductName = Convert.ToString(drMRPReports["ProductName"]);
                    objMRPScheduleReceordData.sProductCode = Convert.ToString(drMRPReports["ProductCode"]);
                    objMRPScheduleReceordData.iWorkCenter = Convert.ToInt32(drMRPReports["iWorkCenter"]);
                    objMRPScheduleReceordData.dQuantity = Convert.ToDecimal(drMRPReports["fQty"]);
                    // Raw integers are passed through unchanged; conversion to a date is left to
                    // the caller.
                    objMRPScheduleReceordData.iStartDateTime = Convert.ToInt64(drMRPReports["iStartDate"]);
                    objMRPScheduleReceordData.iEndDateTime = Convert.ToInt64(drMRPReports["iEndDate"]);
                    objMRPScheduleReceordData.iProductionOrderId = Convert.ToInt64(drMRPReports["iProdOrderId"]);
                    objMRPScheduleReceordData.sWorkCenterName = Convert.ToString(drMRPReports["sWorkCenter"]);
                    // sProcessName is the name of the routing step matched through iNodeSeq =
                    // iNodeNo. It tells which step of the order's routing the allocation belongs
                    // to.
                    objMRPScheduleReceordData.sProcessName = Convert.ToString(drMRPReports["sProcessName"]);
                    // iCalId and sCalName come from the same mCal_Calendar row, so both describe
                    // the calendar attached to this allocation.
                    objMRPScheduleReceordData.iCalId = Convert.ToInt32(drMRPReports["iCalId"]);
                    objMRPScheduleReceordData.sCalName = Convert.ToString(drMRPReports["sCalName"]);
                    // Each row becomes one ScheduleCalData, with raw integer times and with the
                    // dates produced by fCore_IntToDateTime left unread.
                    objMRPSchedule.Add(objMRPScheduleReceordData);
                }
                drMRPReports.Close();
                // An empty list means no allocation overlapped the window. The null from the catch
                // means the query or a conversion failed.
                return objMRPSchedule;

            }
            catch (Exception ex)
            {
                // Failure is signalled by null, not by an empty list.
                return null;
            }


        }

        /// <summary>
        /// Overload for pre-schedule plans. The plan id is matched exactly, and a process or
        /// product id of 0 or less means all.
        /// </summary>
        public DravaTra.DataStructs.SchedulingReport[] SchedulingHierarchyReport(int iPlanId, int iProcessId, int iProductId, int iCompanyId)
        {
            Database sqldb;
            IDataReader sqlDtr = null;
            DbCommand dbcmd = null;

            try
            {
                // The Database is obtained inside the try, so a failure here also becomes the
                // empty array.
                sqldb = DatabaseWrapper.GetDatabase(iCompanyId);
                sqlDtr = null;
                string strQry = string.Empty;

                List<SchedulingReport> lstScheduleData = new List<SchedulingReport>();

                // The suffix names the three pre-schedule tables in the main query, and is reused
                // for tMRP_PreScheduleDetails in every slice query.
                string strSaurceSuffix = FConvert.GetSuffix(iCompanyId);
                // Derived table "a" ties routing nodes to the pre-schedule header through the
                // routing id. Its node sequence then picks the matching detail row via iNodeNo, so
                // each row is one process step on one work centre.
                strQry = string.Format(@"declare @iPlanId int ={1} ,@iProcessId int ={2}, @iProductId int={3}
                                            select mCore_Product.iMasterId ProductId,mCore_Product.sName ProudctName,mCore_Product.sCode ProudctCode,header.iVarientId iVarientId,
                                            mMRP_BomHeader.sName BOMName,
                                            mMRP_BomHeader.sCode BOMCode,header.iRoutingId,
                                            a.sCode RoutingName,header.iProcessId,
                                            mMrp_Process.sName ProcessName,mMrp_Process.sCode ProcessCode,det.iStartDate,det.iEndDate,isnull(dProdCost,0) dProdCost,iVariantId,header.iScheduleId,isnull(dRMCost,0) dRMCost,bOutSource,det.fQty,
                                            header.iPreSchedulePlanId,WorkCenter.sName WorkCenterName,WorkCenter.sCode WorkCenterCode,WorkCenter.iMasterId iWorkCenterId
                                            from tMRP_PreScheduleProcessHeader{0} header
                                            inner join 
                                            (select distinct iBodyId,mMRP_RoutingHeader.iRoutingId,iNodeSeq,iProcessId,sCode,iScheduleId from mMRP_RoutingHeader 
                                            inner join mMRP_RoutingNodes on mMRP_RoutingHeader.iRoutingId=mMRP_RoutingNodes.iHeaderId
                                            inner join tMRP_PreScheduleHeder{0} H on H.iRoutingId=mMRP_RoutingHeader.iRoutingId ) a on a.iProcessId=header.iProcessId and a.iScheduleId=header.iScheduleId
                                            inner join tMRP_PreScheduleDetails{0} det on det.iScheduleId=header.iScheduleId and a.iNodeSeq=det.iNodeNo
                                            inner join mMrp_WorkCenter WorkCenter on WorkCenter.iMasterId=det.iWorkCenter
                                            inner join mMrp_Process on mMrp_Process.iMasterId=header.iProcessId
                                            inner join mCore_Product on mCore_Product.iMasterId = header.iProductId
                                            inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iVariantId=header.iVarientId
                                            inner join mMRP_BomHeader on mMRP_BomHeader.iBomId=mMRP_BomVariantHeader.iBomId
                                            where iPreSchedulePlanId = @iPlanId 
                                            and header.iProcessId=case when @iProcessId>0 then @iProcessId else header.iProcessId end
                                            and header.iProductId=case when @iProductId>0 then @iProductId else header.iProductId end
                                            --union all 
                                            --select mCore_Product.iMasterId ProductId,mCore_Product.sName ProudctName,mCore_Product.sCode ProudctCode,header.iVarientId iVarientId,
                                            --mMRP_BomHeader.sName BOMName,mMRP_BomHeader.sCode BOMCode,header.iRoutingId,a.sCode RoutingName,header.iProcessId,
                                            --mMrp_Process.sName ProcessName,mMrp_Process.sCode ProcessCode,0 iStartDate,0 iEndDate,isnull(dProdCost,0) dProdCost,iVariantId,header.iScheduleId,isnull(dRMCost,0) dRMCost,bOutSource,0 fQty,
                                           -- header.iPreSchedulePlanId,'' WorkCenterName,'' WorkCenterCode,0 iWorkCenterId
                                            --from tMRP_PreScheduleProcessHeader{0} header
                                            --inner join mMRP_RoutingHeader a on a.iRoutingId=header.iRoutingId
                                            --inner join mMrp_Process on mMrp_Process.iMasterId=header.iProcessId
                                            --inner join mCore_Product on mCore_Product.iMasterId = header.iProductId
                                            --inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iVariantId=header.iVarientId
                                            --inner join mMRP_BomHeader on mMRP_BomHeader.iBomId=mMRP_BomVariantHeader.iBomId
                                            --where iPreSchedulePlanId = @iPlanId and bOutSource=1 
                                            --and  header.iProcessId=case when @iProcessId>0 then @iProcessId else header.iProcessId end
                                            --and header.iProductId=case when @iProductId>0 then @iProductId else header.iProductId end
                                            ", strSaurceSuffix, iPlanId, iProcessId, iProductId);



                // The main query has no ORDER BY, so row order follows the server's plan. Each
                // slice list built below, by contrast, is sorted by iStartDate.
                sqlDtr = sqldb.ExecuteReader(System.Data.CommandType.Text, strQry);

                while (sqlDtr.Read())
                {
                    SchedulingReport objReport = new SchedulingReport();

                    // Here iStartDate and iEndDate are the single detail row's own values, not a
                    // minimum and maximum over a group as in the order-wise overload.
                    objReport.StartDateTime = new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(sqlDtr["iStartDate"]), MRPGlobal.m_objCalType).DateTime;
                    objReport.EndDateTime = new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(sqlDtr["iEndDate"]), MRPGlobal.m_objCalType).DateTime;

                    // WorkCenter is read from iWorkCenterId. Together with ScheduleId it forms the
                    // key of this row's slice query below.
                    objReport.WorkCenter = Convert.ToInt32(sqlDtr["iWorkCenterId"]);
                    objReport.WorkCenterName = Convert.ToString(sqlDtr["WorkCenterName"]);

                    // The indexer names ProudctName and ProudctCode must match the SQL aliases
                    // exactly. A name that is not in the result set makes the indexer throw, and
                    // the method returns an empty array.
                    objReport.ProductName = Convert.ToString(sqlDtr["ProudctName"]);
                    objReport.ProductCode = Convert.ToString(sqlDtr["ProudctCode"]);
                    // ScheduleId comes from header.iScheduleId. The slice query matches it against
                    // tMRP_PreScheduleDetails.iScheduleId, so both sides must use the same
                    // schedule numbering.
                    objReport.ScheduleId = Convert.ToInt32(sqlDtr["iScheduleId"]);
                    // In this report MainProdId is filled with the variant id, not with a parent
                    // production order.
                    objReport.MainProdId = Convert.ToInt32(sqlDtr["iVarientId"]);
                    // This overload sets Quantity but never sets ProductionOrderNo, ID, ParentID
                    // or lvl. Those keep the default values of a new SchedulingReport.
                    objReport.Quantity = Convert.ToDecimal(sqlDtr["fQty"]);

                    lstScheduleData.Add(objReport);

                }
                // The main reader is closed before the slice loop, because sqlDtr is reassigned to
                // a fresh reader for each row.
                sqlDtr.Close();

                // lstScheduleData is never null at this point. The check only skips the loop when
                // no row was read.
                if (lstScheduleData != null && lstScheduleData.Count() > 0)
                {
                    for (int i = 0; i < lstScheduleData.Count(); i++)
                    {

                        // Slices come from tMRP_PreScheduleDetails here, not from the allocation
                        // table, to match the pre-schedule source of the main query.
                        strQry = string.Format(@"
                        Select iStartDate,iEndDate,fQty,fCapValue from tMRP_PreScheduleDetails{2} 
                        Inner Join vmMrp_WorkCenter on vmMrp_WorkCenter.iMasterId = iWorkCenter And iCategory in (0,1)
                        where iScheduleId = {0} ANd iWorkCenter= {1}  order by iStartDate", lstScheduleData[i].ScheduleId, lstScheduleData[i].WorkCenter, strSaurceSuffix);
                        dbcmd = sqldb.GetSqlStringCommand(strQry);
                        // A CommandTimeout of 0 lets each slice query run without an ADO.NET time
                        // limit.
                        dbcmd.CommandTimeout = 0;
                        sqlDtr = sqldb.ExecuteReader(dbcmd);

                        // Each report row gets its own list, so slices from one schedule never end
                        // up in another row's arrTimeData.
                        List<TimeData> lstTimeData = new List<TimeData>();

                        while (sqlDtr.Read())
                        {
                            TimeData objTimeData = new TimeData();
                            // Pre-schedule start and end are decoded exactly like allocation
                            // times, through FDateTime and MRPGlobal.m_objCalType.
                            objTimeData.dtStart = new FDateTime(Convert.ToInt64(sqlDtr["iStartDate"]), MRPGlobal.m_objCalType);
                            objTimeData.dtEnd = new FDateTime(Convert.ToInt64(sqlDtr["iEndDate"]), MRPGlobal.m_objCalType);
                            objTimeData.fQty = Convert.ToDecimal(sqlDtr["fQty"]);
                            objTimeData.fCapValue = Convert.ToDouble(sqlDtr["fCapValue"]);
                            // As in the other reports, dtEndMat is set equal to dtEnd, because the
                            // slice query reads no separate material end.
                            objTimeData.dtEndMat = objTimeData.dtEnd;
                            lstTimeData.Add(objTimeData);
                        }
                        lstScheduleData[i].arrTimeData = lstTimeData.ToArray();
                        sqlDtr.Close();
                    }
                }
                // An empty array here means the plan had no matching rows. The catch returns the
                // same shape on failure.
                return lstScheduleData.ToArray();
            }
            catch (Exception ex)
            {
                // Failure is reported as an empty array.
                return new SchedulingReport[0];
            }
        }

        /// <summary>
        /// used to get work center scheduling details based on start date,end date and work center
        /// </summary>
        public DravaTra.DataStructs.SchedulingReport[] WorkCenterGraphicalReport(long iStartDate, long iEndDate, int iWorkCenter, bool bGroup, int iCompanyID)
        {
            Database sqldb;
            IDataReader sqlDtr = null;
            DbCommand dbcmd = null;

            try
            {
                // The Database is fetched inside the try, so a failure to obtain it yields the
                // empty array.
                sqldb = DatabaseWrapper.GetDatabase(iCompanyID);
                sqlDtr = null;
                string strQry = string.Empty;

                List<SchedulingReport> lstScheduleData = new List<SchedulingReport>();
                // strCondition is placed into the WHERE clause as SQL text, so it must be a
                // complete boolean expression, which each branch below produces. For example,
                // bGroup true with work centre 12 gives "iWorkCenter in( select iMasterId from
                // fMrp_GetWorkCenterHierarchy(12,0) where iParentId>0)", and bGroup false with 12
                // gives "iWorkCenter =12".
                string strCondition = "";
                // Grouped mode with a work centre expands to members of that centre's hierarchy
                // from fMrp_GetWorkCenterHierarchy, keeping only entries whose iParentId is above
                // zero. A single positive id filters to that centre, and 0 or less gives "1=1",
                // which means every centre.
                if(bGroup && iWorkCenter>0)
                strCondition =string.Format( "iWorkCenter in( select iMasterId from fMrp_GetWorkCenterHierarchy({0},0) where iParentId>0)",iWorkCenter);
                else if (iWorkCenter > 0)
                    strCondition = string.Format("iWorkCenter ={0}",iWorkCenter);
                else strCondition="1=1";
                

                // The suffix fills all eight table-name placeholders, {0} to {7}. Some of these
                // are the qualified names used in join conditions, so every occurrence must
                // receive the same suffix for the joins to match.
                string strSaurceSuffix = FConvert.GetSuffix(iCompanyID);
                // The outer Format gets no arguments, so the text left after substitution must
                // contain no braces.
                strQry = string.Format(string.Format(@"Select Distinct mCore_Product.sName ProductName,mCore_Product.sCode ProductCode, sProdOrderNo,iWorkCenter,
                                            --Convert (date,dbo.fCore_IntToDateTime(tMrp_AllocDetails.iStartDate)) StartDate,
                                            --Convert (date,dbo.fCore_IntToDateTime(tMrp_AllocDetails.iEndDate))EndDate
                                            --,Convert (Time,dbo.fCore_IntToDateTime(tMrp_AllocDetails.iStartDate)) StartTime,
                                            --Convert (Time,dbo.fCore_IntToDateTime(tMrp_AllocDetails.iEndDate))EndTime ,
                                            tMrp_AllocDetails.iStartDate,
                                            tMrp_AllocDetails.iEndDate,
                                            fQty,mMrp_WorkCenter.sName WorkCenterName,tMrp_AllocDetails.iScheduleId ScheduleId
                                            from tMrp_AllocHeader{0} tMrp_AllocHeader
                                            inner join tMrp_AllocDetails{1} tMrp_AllocDetails on tMrp_AllocHeader.iScheduleId = tMrp_AllocDetails.iScheduleId 
                                            Inner Join tMrp_ProdOrder{2} on tMrp_ProdOrder{3}.iScheduleID = tMrp_AllocHeader.iScheduleId
                                            inner join tMrp_ProdOrderBody{4} on tMrp_ProdOrder{5}.iProdOrderId=tMrp_ProdOrderBody{6}.iProdOrderId
                                            inner join mCore_Product on tMrp_ProdOrderBody{7}.iItem= mCore_Product.iMasterId
                                            inner join mMrp_WorkCenter on mMrp_WorkCenter.iMasterId=iWorkCenter
                                            where {8} -- and  tMrp_AllocDetails.iStartDate >= {9} and tMrp_AllocDetails.iEndDate<={10}
                                            and  (bCancelled is null or bCancelled=0)

                                            and  (((tMrp_AllocDetails.iStartDate between {11} and {12}) and ( tMrp_AllocDetails.iEndDate between  {13} and {14})) 
                                            or ((tMrp_AllocDetails.iStartDate between {15} and {16}) or ( tMrp_AllocDetails.iEndDate between  {17} and {18})) 
                                            or (({19} between tMrp_AllocDetails.iStartDate and tMrp_AllocDetails.iEndDate) and ({20}  between  tMrp_AllocDetails.iStartDate and tMrp_AllocDetails.iEndDate)))

                                            Order by iStartDate,iEndDate 
                            ", strSaurceSuffix, strSaurceSuffix, strSaurceSuffix, strSaurceSuffix, strSaurceSuffix, strSaurceSuffix
                            , strSaurceSuffix, strSaurceSuffix, strCondition, iStartDate, iEndDate,
                             iStartDate, iEndDate, iStartDate, iEndDate
                    , iStartDate, iEndDate, iStartDate, iEndDate, iStartDate, iEndDate));



                // Besides strCondition, the batch drops cancelled allocations and keeps those that
                // overlap the window. With iStartDate 100 and iEndDate 200, an allocation from 150
                // to 250 passes because its start lies inside. One from 50 to 250 passes only
                // through the last clause, which needs the whole window to lie within the
                // allocation. DISTINCT merges rows that agree in every selected column.
                sqlDtr = sqldb.ExecuteReader(System.Data.CommandType.Text, strQry);

                while (sqlDtr.Read())
                {
                    // Each report row is one allocation of a work centre in the window, not a
                    // group, so one schedule can produce several rows.
                    SchedulingReport objReport = new SchedulingReport();

                    // Start and end are raw integers, decoded with the global calendar type.
                    objReport.StartDateTime = new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(sqlDtr["iStartDate"]), MRPGlobal.m_objCalType).DateTime;
                    objReport.EndDateTime = new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(sqlDtr["iEndDate"]), MRPGlobal.m_objCalType).DateTime;

                    // iWorkCenter is the allocation's own centre. In grouped mode it can be any
                    // member of the chosen hierarchy rather than the iWorkCenter argument.
                    objReport.WorkCenter = Convert.ToInt32(sqlDtr["iWorkCenter"]);
                    // This report sets Quantity from the allocation's fQty, which the order-wise
                    // hierarchy report leaves unset.
                    objReport.Quantity = Convert.ToDecimal(sqlDtr["fQty"]);
                    objReport.WorkCenterName = Convert.ToString(sqlDtr["WorkCenterName"]);

                    objReport.ProductName = Convert.ToString(sqlDtr["ProductName"]);
                    objReport.ProductCode = Convert.ToString(sqlDtr["ProductCode"]);
                    objReport.ProductionOrderNo = Convert.ToString(sqlDtr["sProdOrderNo"]);
                    // ScheduleId and WorkCenter read here become the key of this row's slice query
                    // below.
                    objReport.ScheduleId = Convert.ToInt32(sqlDtr["ScheduleId"]);
                    lstScheduleData.Add(objReport);

                }
                // Closing the main reader first is required, because sqlDtr is reassigned to one
                // new reader per row in the loop.
                sqlDtr.Close();

                // Each row gets a second query for its schedule and work centre, using the
                // ScheduleId read from its allocation.
                if (lstScheduleData != null && lstScheduleData.Count() > 0)
                {
                    // Every row of the same schedule and work centre runs the same slice query.
                    // For example, a schedule with three allocations on centre 2 in the window
                    // yields three rows, three identical queries and three slices in each
                    // arrTimeData.
                    for (int i = 0; i < lstScheduleData.Count(); i++)
                    {
                        // The slice query has no date window and no bCancelled test, so
                        // arrTimeData lists every allocation of the schedule on this centre,
                        // whatever part of it the main query kept.
                        strQry = string.Format(@"
                        Select iStartDate,iEndDate,fQty,fCapValue from tMrp_AllocDetails{2} 
                        Inner Join vmMrp_WorkCenter on vmMrp_WorkCenter.iMasterId = iWorkCenter And iCategory in (0,1)
                        where iScheduleId = {0} ANd iWorkCenter= {1}  order by iStartDate", lstScheduleData[i].ScheduleId, lstScheduleData[i].WorkCenter, strSaurceSuffix);
                        // A new command is built per row. CommandTimeout is then set on this
                        // command, not on the main query's, which keeps the provider default.
                        dbcmd = sqldb.GetSqlStringCommand(strQry);
                        // A CommandTimeout of 0 lets each slice query run without an ADO.NET time
                        // limit.
                        dbcmd.CommandTimeout = 0;
                        sqlDtr = sqldb.ExecuteReader(dbcmd);

                        List<TimeData> lstTimeData = new List<TimeData>();

                        while (sqlDtr.Read())
                        {
                            TimeData objTimeData = new TimeData();
                            objTimeData.dtStart = new FDateTime(Convert.ToInt64(sqlDtr["iStartDate"]),MRPGlobal.m_objCalType);
                            objTimeData.dtEnd = new FDateTime(Convert.ToInt64(sqlDtr["iEndDate"]), MRPGlobal.m_objCalType);
                            objTimeData.fQty = Convert.ToDecimal(sqlDtr["fQty"]);
                            objTimeData.fCapValue = Convert.ToDouble(sqlDtr["fCapValue"]);
                            // dtEndMat is copied from dtEnd, since the slice query reads no
                            // material end time.
                            objTimeData.dtEndMat = objTimeData.dtEnd;
                            lstTimeData.Add(objTimeData);
                        }

                        // Each row receives its own array, even when rows share a schedule and
                        // work centre.
                        lstScheduleData[i].arrTimeData = lstTimeData.ToArray();
                        sqlDtr.Close();
                    }
                }
                return lstScheduleData.ToArray();
            }
            catch (Exception ex)
            {
                // Failure yields an empty array, the same result as a window with no allocations.
                return new SchedulingReport[0] ;
            }
        }

        /// <summary>
        /// Capacity view for one production order. With bAllProductionOrders set, it also returns
        /// every allocation from any order that sits on the same work centre with the exact same
        /// start and end as one of this order's allocations.
        /// </summary>
        public DravaTra.DataStructs.SchedulingReport[] GetAllWCCapacityScheduleDataOnProductionOrder(long iProductionOrdrId,bool bAllProductionOrders, int iCompanyID)
        {
            Database sqldb;
            IDataReader sqlDtr = null;
            DbCommand dbcmd = null;

            try
            {
                // The Database is fetched inside the try, so any failure from this point on
                // becomes an empty array.
                sqldb = DatabaseWrapper.GetDatabase(iCompanyID);
                sqlDtr = null;
                string strQry = string.Empty;

                List<SchedulingReport> lstScheduleData = new List<SchedulingReport>();
                // One suffix fills the eight table placeholders, {2} to {9}, in both branches of
                // the batch.
                string strSourceSuffix = FConvert.GetSuffix(iCompanyID);
                // T-SQL has no bool literal here, so the flag is passed as 1 or 0.
                int bAllPO = bAllProductionOrders ? 1 : 0;

                // #WorkCenters numbers every allocation of the order from 1. The loop walks ids 1
                // to @WCCount and copies matching allocations into #ProductionOrder.
                strQry = string.Format(string.Format(@"
                                            declare @iAllProductionOrders int ={0}
                                            declare @ProductionOrder bigint={1}
                                            Declare @WCCount int = 0,@iCount int = 1,@iWorkC int = 0 ,@iStart bigint = 0 ,@iEnd bigint = 0 

                                            Create Table #WorkCenters ( id int identity(1,1) , iWorkCenterId int,iStart bigint,iEnd bigint) 
                                            insert into #WorkCenters
                                            select ALD.iWorkCenter,ALD.iStartDate,ALD.iEndDate from tMrp_ProdOrder{2}  PO
                                            inner join tMrp_AllocDetails{3}  ALD on PO.iScheduleId=ALD.iScheduleId
                                            where iProdOrderId=@ProductionOrder
                                             Set @WCCount = @@ROWCOUNT  

                                            Create Table #ProductionOrder (StartDateTime bigint,EndDateTime bigint,WorkcenterId int,WorkCenterName varchar(100),ProductName varchar(100),ProductCode varchar(100),sProdOrderNo varchar(100) , ScheduleId bigint
                                            ,MainProdId bigint ,ID int, ParentID int,lvl int ,fQty decimal(16,9),fCapValue decimal(16,9))  
                                            if @iAllProductionOrders= 1
                                            begin
                                            while @iCount<=@WCCount  
                                            begin  
                                            Select @iWorkC = iWorkCenterId,@iStart=iStart,@iEnd=iEnd From #WorkCenters Where ID = @iCount  
                                            --print @iWorkC  
                                            insert into #ProductionOrder
                                            Select AllocDetails.iStartDate StartDateTime,AllocDetails.iEndDate EndDateTime,  
                                            iWorkCenter WorkcenterId,vmMrp_WorkCenter.sName WorkCenterName,vCore_Product.sName ProductName,vCore_Product.sCode ProductCode, ProdOrder.sProdOrderNo,AllocDetails.iScheduleId ScheduleId  
                                            ,ISNull(ProdOrder.iMainProdId,0)MainProdId,ISNull(ProdOrder.iProdOrderId,0) ID,0 ParentID,0 lvl  ,fQty,fCapValue
                                            From tMrp_AllocDetails{4} AllocDetails   
                                            Inner Join vmMrp_WorkCenter on vmMrp_WorkCenter.iMasterId = iWorkCenter And iCategory in (0,1)  
                                            Left Join tMrp_ProdOrder{5} ProdOrder on ProdOrder.iScheduleID=AllocDetails.iScheduleId  
                                            Left join tMrp_ProdOrderBody{6} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId  
                                            Left join vCore_Product on ProdBody.iItem=vCore_Product.iMasterId  
                                            where AllocDetails.iWorkCenter=@iWorkC and AllocDetails.iStartDate=@iStart and AllocDetails.iEndDate=@iEnd
                                            Set @iCount = @iCount+1  
                                            --print @iCount  
                                            end  
                                            end
                                            else
                                            begin
                                             Select @iWorkC = iWorkCenterId,@iStart=iStart,@iEnd=iEnd From #WorkCenters Where ID = @iCount  
                                            --print @iWorkC  
                                            insert into #ProductionOrder
                                            Select AllocDetails.iStartDate StartDateTime,AllocDetails.iEndDate EndDateTime,  
                                            iWorkCenter WorkcenterId,vmMrp_WorkCenter.sName WorkCenterName,vCore_Product.sName ProductName,vCore_Product.sCode ProductCode, ProdOrder.sProdOrderNo,AllocDetails.iScheduleId ScheduleId  
                                            ,ISNull(ProdOrder.iMainProdId,0)MainProdId,ISNull(ProdOrder.iProdOrderId,0) ID,0 ParentID,0 lvl  ,fQty,fCapValue
                                            From tMrp_AllocDetails{7} AllocDetails   
                                            Inner Join vmMrp_WorkCenter on vmMrp_WorkCenter.iMasterId = iWorkCenter And iCategory in (0,1)  
                                            Left Join tMrp_ProdOrder{8} ProdOrder on ProdOrder.iScheduleID=AllocDetails.iScheduleId  
                                            Left join tMrp_ProdOrderBody{9} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId  
                                            Left join vCore_Product on ProdBody.iItem=vCore_Product.iMasterId  
                                            where ProdOrder.iProdOrderId=@ProductionOrder
                                            end

                                            select * from #ProductionOrder
                                            drop table #WorkCenters
                                            drop table #ProductionOrder",bAllPO,iProductionOrdrId, strSourceSuffix, strSourceSuffix, strSourceSuffix, strSourceSuffix, strSourceSuffix,
                                            strSourceSuffix, strSourceSuffix, strSourceSuffix, strSourceSuffix));



                // When the flag is 0 the batch skips the loop and inserts only this order's own
                // allocations in one statement. When it is 1, each of the order's allocations adds
                // every allocation on that work centre with the identical start and end, its own
                // included. For example, an order with slots (centre 1, 100–200) and (centre 2,
                // 300–400), where another order also holds centre 1 at 100–200, yields three rows.
                // The decimal(16,9) columns of #ProductionOrder hold at most seven digits before
                // the point.
                sqlDtr = sqldb.ExecuteReader(System.Data.CommandType.Text, strQry);

                // Rows arrive in the order of SELECT * from #ProductionOrder, which has no ORDER
                // BY.
                while (sqlDtr.Read())
                {
                    SchedulingReport objReport = new SchedulingReport();

                    // StartDateTime and EndDateTime are this single allocation's own bounds, not a
                    // minimum and maximum over a group.
                    objReport.StartDateTime = new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(sqlDtr["StartDateTime"]), MRPGlobal.m_objCalType).DateTime;
                    objReport.EndDateTime = new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(sqlDtr["EndDateTime"]), MRPGlobal.m_objCalType).DateTime;

                    objReport.WorkCenter = Convert.ToInt32(sqlDtr["WorkcenterId"]);
                    objReport.WorkCenterName = Convert.ToString(sqlDtr["WorkCenterName"]);

                    objReport.ProductName = Convert.ToString(sqlDtr["ProductName"]);
                    objReport.ProductCode = Convert.ToString(sqlDtr["ProductCode"]);
                    objReport.ProductionOrderNo = Convert.ToString(sqlDtr["sProdOrderNo"]);
                    objReport.ScheduleId = Convert.ToInt32(sqlDtr["ScheduleId"]);
                    // MainProdId is the order's iMainProdId, and is 0 when ISNULL finds no order.
                    // ParentID and lvl are always 0 in this report, because the SQL selects them
                    // as constants.
                    objReport.MainProdId = Convert.ToInt32(sqlDtr["MainProdId"]);
                    objReport.ID = Convert.ToInt32(sqlDtr["ID"]);
                    objReport.ParentID = Convert.ToInt32(sqlDtr["ParentID"]);
                    objReport.lvl = Convert.ToInt32(sqlDtr["lvl"]);
                    // Quantity and the slice's fQty both take this row's own fQty, so the row and
                    // its one slice agree.
                    objReport.Quantity = Convert.ToDecimal(sqlDtr["fQty"]);
                    
                    // Each row becomes its own single-slice time list taken from the same row, so
                    // no further query is needed.
                    List<TimeData> lstTimeData = new List<TimeData>();
                    TimeData objTimeData = new TimeData();
                    objTimeData.dtStart = new FDateTime(Convert.ToInt64(sqlDtr["StartDateTime"]), MRPGlobal.m_objCalType);
                    objTimeData.dtEnd = new FDateTime(Convert.ToInt64(sqlDtr["EndDateTime"]), MRPGlobal.m_objCalType);
                    objTimeData.fQty = Convert.ToDecimal(sqlDtr["fQty"]);
                    objTimeData.fCapValue = Convert.ToDouble(sqlDtr["fCapValue"]);
                    objTimeData.dtEndMat = objTimeData.dtEnd;
                    lstTimeData.Add(objTimeData);
                    objReport.arrTimeData = lstTimeData.ToArray();
                    lstScheduleData.Add(objReport);

                }
                // The reader is closed after the last row. No slice queries follow in this method.
                sqlDtr.Close();

                
                // The array holds one entry per row of #ProductionOrder, each with exactly one
                // slice in arrTimeData.
                return lstScheduleData.ToArray();
            }
            catch (Exception ex)
            {
                // Failure is reported as an empty array.
                return new SchedulingReport[0];
            }
        }

        /// <summary>
        /// Used to get Job Card Print details
        /// </summary>
        public JobCardPrint GetJobCardPrintDetails(long iProductionOrderId, int iCompanyId, bool bMRP2)
        {
            // The result object is created before the try. If the catch is taken it is dropped and
            // null is returned, so callers never see partial data.
            JobCardPrint objJobCardPrint = new JobCardPrint();

            List<ProductionOrderData> lstProductionOrderData = new List<ProductionOrderData>();

            List<ProductionOrderData> lstProductionOrderData1 = new List<ProductionOrderData>();

            List<WorkCenterData> lstWorkCenterData = new List<WorkCenterData>();
            List<WorkCenterData> lstSchedulesData = new List<WorkCenterData>();

            List<IssuesData> lstIssuesData = new List<IssuesData>();
            List<IssuesData> lstOutputData = new List<IssuesData>();

            // The Database is fetched before the try, so a failure in GetDatabase reaches the
            // caller, and the finally block below does not run for it.
            Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader objReader = null;
            DbCommand objSQLCmd3 = null;
            try
            {
                string strQry = string.Empty;
                // bMRP2 selects the batch and also decides, further down, whether the two
                // work-centre result sets are read. MRP2 produces seven result sets and MRP1 five,
                // and the reads below must follow that count.
                if (bMRP2)
                {
                    strQry = GetQueryForMRP2(iProductionOrderId, iCompanyId);
                }
                else
                {
                    strQry = GetQueryForMRP1(iProductionOrderId, iCompanyId);
                }
                // The whole multi-statement batch runs as one text command. Its result sets are
                // reached one after another through NextResult.
                objSQLCmd3 = objDatabase.GetSqlStringCommand(strQry.ToString());
                objReader = objDatabase.ExecuteReader(objSQLCmd3);
                
                // The header query filters by one order id. If it returned more rows, each one
                // would overwrite the previous, and the last row would win.
                while (objReader.Read())
                {
                    // A new ProductionData is built per header row and assigned to
                    // objProductionDatas. If the header query returns no row, that field keeps its
                    // default.
                    ProductionData objProductionData = new ProductionData();                    
                    objProductionData.sProdOrderNo = Convert.ToString(objReader["sProdOrderNo"]);
                    objProductionData.sRefOrderNo = Convert.ToString(objReader["sRefOrderNo"]);
                    // iStartDate, iEndDate and iDueDate are copied as raw stored integers. No
                    // FDateTime conversion happens for the print header.
                    objProductionData.iStartDate = Convert.ToInt64(objReader["iStartDate"]);
                    objProductionData.iEndDate = Convert.ToInt64(objReader["iEndDate"]);
                    objProductionData.iDueDate = Convert.ToInt64(objReader["iDueDate"]);
                    objJobCardPrint.objProductionDatas = objProductionData;
                }

                // NextResult returning false leaves the matching array empty instead of failing.
                if (objReader.NextResult())
                {
                    while (objReader.Read())
                    {
                        ProductionOrderData objProductionOrderData = new ProductionOrderData();

                        // This result set aliases the order id as ProductionOrderID, while the
                        // by-product set uses iProdOrderId, so each loop reads its own column
                        // name.
                        objProductionOrderData.iProductionOrderID = Convert.ToInt32(objReader["ProductionOrderID"]);
                        objProductionOrderData.sProdOrderNo = Convert.ToString(objReader["sProdOrderNo"]);
                        objProductionOrderData.iProductId = Convert.ToInt32(objReader["iProductId"]);
                        objProductionOrderData.fQuantity = Convert.ToDecimal(objReader["fQuantity"]);
                        // ProductionType is the text label the SQL derives from iType. For an
                        // iType outside 0 to 5 the CASE gives NULL, and the field becomes an empty
                        // string.
                        objProductionOrderData.sProductionType = Convert.ToString(objReader["ProductionType"]);
                        // MRPController is wrapped in ISNULL in both batches, so an order with no
                        // matching employee prints an empty name.
                        objProductionOrderData.sMRPController = Convert.ToString(objReader["MRPController"]);
                        objProductionOrderData.iRoutingId = Convert.ToInt32(objReader["iRoutingId"]);
                        // Routing is ISNULL'd to an empty string. In the MRP1 batch the routing
                        // join is a LEFT join, so orders without a routing still appear with an
                        // empty code.
                        objProductionOrderData.sRoutingCode = Convert.ToString(objReader["Routing"]);
                        objProductionOrderData.iScheduleId = Convert.ToInt64(objReader["iScheduleId"]);
                        // bMainProducts comes from a bit column, and Convert.ToByte maps it to 0
                        // or 1.
                        objProductionOrderData.bMainProducts = Convert.ToByte(objReader["bMainProducts"]);
                        objProductionOrderData.sOrderStatus = Convert.ToString(objReader["LongText"]);
                        // Convert.ToInt32 on the decimal released quantity rounds halves to even:
                        // 2.5 becomes 2 and 3.5 becomes 4. Above Int32.MaxValue it throws.
                        objProductionOrderData.iReleasedQty = Convert.ToInt32(objReader["ReleasedQty"]);
                        // sBOMDescription is empty when the BOM has no description. In the MRP1
                        // batch it is also empty when the LEFT joins find no BOM header.
                        objProductionOrderData.sBOMDescription = Convert.ToString(objReader["sBOMDescription"]);
                        
                        lstProductionOrderData.Add(objProductionOrderData);                                             
                    }
                }

                // The array is assigned even when NextResult returned false, so
                // arrProductionOrderData is never null on success.
                objJobCardPrint.arrProductionOrderData = lstProductionOrderData.ToArray();

                // The third result set holds rows of the same hierarchy whose body line has
                // bMainProduct = 0, that is, the non-main products of each order.
                if (objReader.NextResult())
                {
                    while (objReader.Read())
                    {
                        ProductionOrderData objProductionOrderData = new ProductionOrderData();

                        objProductionOrderData.iProductionOrderID = Convert.ToInt32(objReader["iProdOrderId"]);
                        objProductionOrderData.sProdOrderNo = Convert.ToString(objReader["sProdOrderNo"]);
                        objProductionOrderData.iProductId = Convert.ToInt32(objReader["iProductId"]);
                        objProductionOrderData.fQuantity = Convert.ToDecimal(objReader["fQuantity"]);
                        objProductionOrderData.sProductionType = Convert.ToString(objReader["ProductionType"]);
                        objProductionOrderData.iRoutingId = Convert.ToInt32(objReader["iRoutingID"]);
                        // RoutingCode is not wrapped in ISNULL. With the MRP1 LEFT join a missing
                        // routing header gives DBNull, which Convert.ToString turns into an empty
                        // string.
                        objProductionOrderData.sRoutingCode = Convert.ToString(objReader["RoutingCode"]);
                        objProductionOrderData.iScheduleId = Convert.ToInt64(objReader["iScheduleId"]);
                        objProductionOrderData.bMainProducts = Convert.ToByte(objReader["bMainProducts"]);
                        lstProductionOrderData1.Add(objProductionOrderData);
                    }
                }

                // As with the main products, the by-product array is set even when its result set
                // was missing, so it is empty rather than null.
                objJobCardPrint.arrBiProductsData = lstProductionOrderData1.ToArray();

                // Only the MRP2 batch emits the per-node and per-allocation sets. With MRP1 these
                // two reads are skipped, so the next NextResult reaches the issues set, and
                // arrWorkCenterData and arrSchedulesData stay unset.
                if (bMRP2)
                {
                    if (objReader.NextResult())
                    {
                        while (objReader.Read())
                        {
                            WorkCenterData objWorkCenterData = new WorkCenterData();
                            objWorkCenterData.iProdOrderId = Convert.ToInt64(objReader["iProdOrderId"]);
                            // iNodeNo is the routing node's iNodeSeq, the same value the SQL uses
                            // to match nodes to allocations.
                            objWorkCenterData.iNodeNo = Convert.ToInt32(objReader["iNodeNo"]);
                            objWorkCenterData.sProcessName = Convert.ToString(objReader["ProcessName"]);
                            objWorkCenterData.iWorkCenterId = Convert.ToInt32(objReader["iWorkCenterId"]);
                            // StartDate and EndDate arrive as text, either a formatted date or
                            // "Not Scheduled", so they are kept as strings.
                            objWorkCenterData.iStartDate = Convert.ToString(objReader["StartDate"]);
                            objWorkCenterData.iEndDate = Convert.ToString(objReader["EndDate"]);
                            // Duration is in minutes, from DATEDIFF(mi, ...), and is 0 when the
                            // node has no allocation.
                            objWorkCenterData.iDuration = Convert.ToInt64(objReader["Duration"]);
                            objWorkCenterData.sProdOrderNo = Convert.ToString(objReader["sProdOrderNo"]);
                            // ProductionCode joins the order number and process name between
                            // markers. For order PO-7 and process Cutting it reads
                            // "*PO-7$Cutting*".
                            objWorkCenterData.sProductionCode = Convert.ToString(objReader["ProductionCode"]);
                            lstWorkCenterData.Add(objWorkCenterData);
                        }
                    }

                    // arrWorkCenterData holds one entry per order and routing node, in the SQL's
                    // order by order id and node sequence.
                    objJobCardPrint.arrWorkCenterData = lstWorkCenterData.ToArray();

                    if (objReader.NextResult())
                    {
                        while (objReader.Read())
                        {
                            WorkCenterData objWorkCenterData = new WorkCenterData();
                            objWorkCenterData.iProdOrderId = Convert.ToInt64(objReader["iProdOrderId"]);
                            // Each row here is one allocation of a node, so a node can repeat with
                            // different StartDate and EndDate strings. A node with no allocation
                            // appears once, with "Not Scheduled" and a Duration of 0.
                            objWorkCenterData.iStartDate = Convert.ToString(objReader["StartDate"]);
                            objWorkCenterData.iEndDate = Convert.ToString(objReader["EndDate"]);
                            objWorkCenterData.iNodeNo = Convert.ToInt32(objReader["iNodeNo"]);
                            objWorkCenterData.iWorkCenterId = Convert.ToInt32(objReader["iWorkCenter"]);
                            objWorkCenterData.iDuration = Convert.ToInt64(objReader["Duration"]);
                            // The query takes CapacityName from Cap.iMasterId, so sCapacityName
                            // carries the capacity's id as text rather than a name.
                            objWorkCenterData.sCapacityName = Convert.ToString(objReader["CapacityName"]);
                            lstSchedulesData.Add(objWorkCenterData);
                        }
                    }

                    // Like the other arrays, arrSchedulesData is assigned even when the set was
                    // missing, and is then empty.
                    objJobCardPrint.arrSchedulesData = lstSchedulesData.ToArray();
                }

                // Issues are the sixth result set in the MRP2 batch and the fourth in the MRP1
                // batch. This read depends on the work-centre reads above having run only for
                // MRP2.
                if (objReader.NextResult())
                {
                    while (objReader.Read())
                    {
                        IssuesData objIssuesData = new IssuesData();
                        objIssuesData.iProdOrderId = Convert.ToInt64(objReader["iProdOrderId"]);
                        objIssuesData.iProductId = Convert.ToInt32(objReader["iProductId"]);
                        // UOM is Product.UnitId in both batches, so sUnitName receives the unit's
                        // id as text, not a unit name.
                        objIssuesData.sUnitName = Convert.ToString(objReader["UOM"]);
                        // Quantity is rounded to a whole number the same way, halves to even, so
                        // 1.5 units print as 2 and 2.5 as 2.
                        objIssuesData.fQuantity = Convert.ToInt32(objReader["Quantity"]);
                        // iNodeNo ties an issue to a routing node. MRP1 rows from the BOM fallback
                        // carry 0, because they have no node.
                        objIssuesData.iNodeNo = Convert.ToInt32(objReader["iNodeNo"]);
                        lstIssuesData.Add(objIssuesData);
                    }
                }
                // On success arrIssuesData is never null. An order with no input rows gives an
                // empty array.
                objJobCardPrint.arrIssuesData = lstIssuesData.ToArray();

                // Outputs are the last result set of either batch: the seventh for MRP2 and the
                // fifth for MRP1.
                if (objReader.NextResult())
                {
                    while (objReader.Read())
                    {
                        IssuesData objIssuesData = new IssuesData();
                        objIssuesData.iProdOrderId = Convert.ToInt64(objReader["iProdOrderId"]);
                        objIssuesData.iNodeNo = Convert.ToInt32(objReader["iNodeNo"]);
                        objIssuesData.iProductId = Convert.ToInt32(objReader["iProductId"]);
                        objIssuesData.sUnitName = Convert.ToString(objReader["UOM"]);
                        // Output quantities are rounded to a whole number the same way as issues,
                        // halves to even, so 12.5 becomes 12.
                        objIssuesData.fQuantity = Convert.ToInt32(objReader["Quantity"]);
                        // OutputType labels differ by batch. MRP2 gives "Output", "Wastage" or
                        // "Bi-Product", while MRP1 gives "Main Output" or a by-product label.
                        objIssuesData.sOutputType = Convert.ToString(objReader["OutputType"]);
                        lstOutputData.Add(objIssuesData);
                    }
                }
                // arrOutputData is set even when no output row exists, so it is an empty array
                // rather than null.
                objJobCardPrint.arrOutputData = lstOutputData.ToArray();

                // The reader is closed only after every result set this mode reads, since all of
                // them come from the same reader.
                objReader.Close();
                // On success, every array field this mode fills is non-null, even when its result
                // set had no rows.
                return objJobCardPrint;

            }
            catch (Exception objException)
            {
                // Any read or conversion error discards the partial print data and returns null.
                return null;
            }            
            finally
            {
                // The connection is closed here, because an exception can leave the reader, and
                // with it the connection, open.
                if (objSQLCmd3 != null && objSQLCmd3.Connection != null && objSQLCmd3.Connection.State == System.Data.ConnectionState.Open) objSQLCmd3.Connection.Close();
            }
        }

        /// <summary>
        /// Used to get query for MRP2
        /// </summary>
        private string GetQueryForMRP2(long iProductionOrderId, int iCompanyId)
        {
            // Issue rows multiply the order body quantity by the routing BOM quantity, so 10 units
            // ordered with 2.5 per unit give 25. Output rows multiply it by the routing output
            // quantity, with ISNULL turning a missing output quantity into 0.
            string strQry = string.Empty;
            // Order type and status codes are mapped to text in SQL. Status 1, for example, prints
            // "Not Released PO", and a code outside the listed cases gives NULL, which
            // Convert.ToString turns into an empty string.
            strQry =  string.Format(@"declare @iProdOrder int={1}
                                            select sProdOrderNo,sRefOrderNo,iStartDate,iEndDate,iDueDate from tMrp_ProdOrder{0} where iProdOrderId = @iProdOrder
                                            SELECT     ProdOrder.iProdOrderId ProductionOrderID,ProdOrder.sProdOrderNo, Products.iMasterId iProductId,
                                            ProdBody.fQuantity,case ProdOrder.iType when 0 then 'Production' when 1 then 'Assembly' when 2 then 'Engineering'                   
                                            when 3 then 'Universal' when 4 then 'Plant Maintenance' when 5 then 'Sales & Distribution' end ProductionType,                   
                                            ISNULL(Employee.sName, '') AS MRPController, --ProdOrder.bTrial bTrial,                  
                                            ProdOrder.iRoutingId, isnull(RH.sCode,'') Routing,  ProdOrder.iScheduleId   
                                            ,ProdBody.bMainProduct as bMainProducts, case isnull(ProdOrder.iOrderStatus,0) when 0 then 'Plan Order' when 1 then 'Not Released PO' when 2 then 'Released PO'      
                                            when 3 then 'Work in Progress' when 4 then 'Finished' end LongText,isnull(ReleasedQty,0) ReleasedQty,isnull(BH.sDescription,'') sBOMDescription  
                                            FROM tMrp_ProdOrder{0} ProdOrder
                                            INNER JOIN tMrp_ProdOrderBody{0} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId               
                                            INNER JOIN mMRP_RoutingHeader RH ON ProdOrder.iRoutingID = RH.iRoutingId                   
                                            INNER JOIN mCore_Product Products ON ProdBody.iItem = Products.iMasterId  
                                            inner join mMRP_BomVariantHeader VH on VH.iVariantId=RH.iBomId  
                                            inner join mMRP_BomHeader BH on BH.iBomId=VH.iBomId  
                                            Left Outer join     
                                            mPay_Employee Employee ON ProdOrder.iMRPController = Employee.iMasterId  
                                            LEFT OUTER JOIN (Select Sum(fQuantity)ReleasedQty,iProdOrderId From tMRP_PartialReleasedProdOrd{0}  Group By iProdOrderId) as PartialPO on PartialPO.iProdOrderId = ProdOrder.iProdOrderId  
                                            where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder))     and bMainProduct=1     
					                                
                   
                                            SELECT ProdOrder.iProdOrderId ,ProdOrder.sProdOrderNo, Products.iMasterId iProductId,
                                            ProdBody.fQuantity , case ProdOrder.iType when 0 then 'Production' when 1 then 'Assembly' when 2 then 'Engineering'                   
                                            when 3 then 'Universal' when 4 then 'Plant Maintenance' when 5 then 'Sales & Distribution' end ProductionType,                   
                                            --ISNULL(Employee.sName, '')  MRPController,ProdOrder.bTrial bTrial,                    
                                            ProdOrder.iRoutingID, RH.sCode  RoutingCode,  ProdOrder.iScheduleId  
                                            ,ProdBody.bMainProduct as bMainProducts FROM   tMrp_ProdOrder{0} ProdOrder          
                                            INNER JOIN tMrp_ProdOrderBody{0} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId               
                                            INNER JOIN mMRP_RoutingHeader RH ON ProdOrder.iRoutingID = RH.iRoutingId                   
                                            INNER JOIN mCore_Product Products ON ProdBody.iItem = Products.iMasterId 
                                            Left Outer join     
                                            mPay_Employee Employee ON ProdOrder.iMRPController = Employee.iMasterId                   
                                            where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder)) and bMainProduct=0 

                                            SELECT TOP (100) PERCENT ProdOrder.iProdOrderId ,RN.iNodeSeq iNodeNo,                   
                                            Process.sName  ProcessName,RN.iWorkCenterId,
                                            isnull(cast(dbo.fCore_IntToDateTime(MIN(allocs.iStartDate)) as varchar(20)),'Not Scheduled')   StartDate , isnull(cast(dbo.fCore_IntToDateTime(MAX(allocs.iEndDate)) as varchar(20)),'Not Scheduled') AS EndDate,     
                                            ISNULL(DATEDIFF(mi, dbo.fCore_IntToDateTime(min(allocs.iStartDate)), dbo.fCore_IntToDateTime(max(allocs.iEndDate))),0)  Duration,  
                                            ProdOrder.sProdOrderNo,'*'+sProdOrderNo+'$'+ Process.sName+'*' as ProductionCode                   
                                            FROM  tMrp_ProdOrder{0} ProdOrder  
                                            INNER JOIN mMRP_RoutingHeader RH ON ProdOrder.iRoutingID = RH.iRoutingId 
                                            INNER JOIN mMRP_RoutingNodes RN ON RH.iRoutingId = RN.iHeaderId 
                                            inner join vMrp_Process Process On Process.iMasterId=RN.iProcessId
                                            INNER JOIN  mMrp_WorkCenter WC ON RN.iWorkCenterId = WC.iMasterId
                                            left outer JOIN   tMrp_AllocDetails{0} allocs  ON ProdOrder.iScheduleID = allocs.iScheduleId AND RN.iNodeSeq = allocs.iNodeNo               
                                            left outer JOIN (select iMasterId from vmMrp_Capacity where vmMrp_Capacity.iCapacityCategory IN (0, 1)) Cap               
                                            ON allocs.iCapacity = Cap.iMasterId                  
                                            where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder))                  
                                            GROUP BY ProdOrder.iProdOrderId, RN.iNodeSeq ,ProdOrder.sProdOrderNo,Process.sName, WC.sName,RN.iWorkCenterId                  
                                            ORDER BY iProdOrderId, RN.iNodeSeq   
        
                                            SELECT    Distinct TOP (100) PERCENT ProdOrder.iProdOrderId , ISNULL(cast(dbo.fCore_IntToDateTime(allocs.iStartDate)as varchar(20)),'Not Scheduled') AS StartDate,                   
                                            ISNULL(cast(dbo.fCore_IntToDateTime(allocs.iEndDate)as varchar(20)),'Not Scheduled') AS EndDate, RN.iNodeSeq iNodeNo, RN.iWorkCenterId iWorkCenter,           
                                            ISNULL(DATEDIFF(mi, dbo.fCore_IntToDateTime(allocs.iStartDate), dbo.fCore_IntToDateTime(allocs.iEndDate)),0) AS Duration,                   
                                            isnull(Cap.iMasterId,'') CapacityName                  
                                            FROM tMrp_ProdOrder{0} ProdOrder INNER JOIN                
                                            mMRP_RoutingHeader RH ON ProdOrder.iRoutingId = RH.iRoutingId INNER JOIN              
                                            mMRP_RoutingNodes RN ON RH.iRoutingId = RN.iHeaderId Left Outer JOIN               
                                            tMrp_AllocDetails{0}   allocs   ON ProdOrder.iScheduleID=allocs.iScheduleId  AND RN.iNodeSeq = allocs.iNodeNo  Left Outer JOIN                  
                                            vmMrp_Capacity Cap ON allocs.iCapacity = Cap.iMasterId                  
                                            where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder))                  
                                            ORDER BY iProdOrderId, RN.iNodeSeq 
	  	 
                                            SELECT  ProdOrder.iProdOrderId , Product.iMasterId iProductId,Product.UnitId UOM,
                                            (ProdBody.fQuantity * RoutingBOMProduct.fQuantity) Quantity,RN.iNodeSeq iNodeNo
                                            FROM tMrp_ProdOrder{0} ProdOrder 
                                            INNER JOIN   tMrp_ProdOrderBody{0} ProdBody on ProdBody.iProdOrderId=ProdOrder.iProdOrderId 
                                            inner join mMRP_RoutingNodes RN ON ProdOrder.iRoutingId = RN.iHeaderId INNER JOIN                  
                                            mMRP_RoutingBOMProduct RoutingBOMProduct ON RN.iBodyId =RoutingBOMProduct.iBodyId 
                                            INNER JOIN dbo.fMRP_Product(0) Product ON RoutingBOMProduct.iProductId = Product.iMasterId                  
                                            where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder))  
                                            ORDER BY iProdOrderId               
      
                                            SELECT     ProdOrder.iProdOrderId , RN.iNodeSeq iNodeNo,Product.iMasterId iProductId,            
                                            Product.UnitId UOM, ProdBody.fQuantity * ISNULL(RO.fQuantity,0) Quantity,                   
                                            CASE RO.iType WHEN 0 THEN 'Output' WHEN 1 THEN 'Wastage' WHEN 2 THEN 'Bi-Product' END AS OutputType                  
                                            FROM     tMrp_ProdOrder{0}    ProdOrder         
                                            INNER JOIN tMrp_ProdOrderBody{0}  ProdBody  on ProdOrder.iProdOrderId=ProdBody.iProdOrderId and ProdBody.bMainProduct =1               
                                            INNER JOIN mMRP_RoutingNodes RN ON ProdOrder.iRoutingID = RN.iHeaderId INNER JOIN                  
                                            mMRP_RoutingOutput RO ON RN.iBodyId = RO.iBodyId INNER JOIN                  
                                            dbo.fMRP_Product(0) Product ON RO.iProductId = Product.iMasterId                 
                                            where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder)) ", 
                                            FConvert.GetSuffix(iCompanyId),iProductionOrderId);
            // The batch returns seven result sets in this order: order header, main-product rows,
            // by-product rows, per-node summary, per-allocation schedules, issues and outputs.
            // Every set after the header covers all orders returned by
            // fMrp_GetCompleteProductionHierarchy for @iProdOrder.
            return strQry;
        }
        /// <summary>
        /// Used to get query for mrp1
        /// </summary>
        private string GetQueryForMRP1(long iProductionOrderId, int iCompanyId)
        {
            // The MRP1 batch returns five result sets: header, main products, by-products, issues
            // from #ProductionOrder and outputs from #ProductionOrder2. Its main-product query
            // uses LEFT joins for routing and BOM, so orders without them still appear. In the BOM
            // fallback for issues, every input row of the variant is paired with every output row.
            // An input of 3 with an output of 2 gives a quantity of 6, and two inputs with two
            // outputs give four rows.
            string strQry = string.Empty;
            // Issues and outputs walk the hierarchy rows from the highest temp id down to 1. For
            // each row, routing-based quantities are used when a routing exists for the order's
            // variant; otherwise BOM input times output quantities are used, with iNodeNo 0.
            strQry = string.Format(@"declare @iProdOrder int={1}
                                        select sProdOrderNo,sRefOrderNo,iStartDate,iEndDate,iDueDate from tMrp_ProdOrder{0} where iProdOrderId = @iProdOrder
                                        SELECT     ProdOrder.iProdOrderId ProductionOrderID,ProdOrder.sProdOrderNo, Products.iMasterId AS iProductId,
                                        ProdBody.fQuantity,case ProdOrder.iType when 0 then 'Production' when 1 then 'Assembly' when 2 then 'Engineering'                   
                                        when 3 then 'Universal' when 4 then 'Plant Maintenance' when 5 then 'Sales & Distribution' end ProductionType,                   
                                        ISNULL(Employee.sName, '') AS MRPController,                   
                                        ProdOrder.bTrial bTrial, ProdOrder.iRoutingId,isnull(RH.sCode,'') Routing, 
                                        ProdOrder.iScheduleId   
                                        ,ProdBody.bMainProduct as bMainProducts, case isnull(ProdOrder.iOrderStatus,0) when 0 then 'Plan Order' when 1 then 'Not Released PO' when 2 then 'Released PO'      
                                        when 3 then 'Work in Progress' when 4 then 'Finished' end LongText,isnull(ReleasedQty,0) ReleasedQty,isnull(BH.sDescription,'') sBOMDescription  
                                        FROM  tMrp_ProdOrder{0} ProdOrder
                                        INNER JOIN  tMrp_ProdOrderBody{0} ProdBody   on ProdOrder.iProdOrderId=ProdBody.iProdOrderId               
                                        left JOIN   mMRP_RoutingHeader RH ON ProdOrder.iRoutingID = RH.iRoutingId                   
                                        INNER JOIN   mCore_Product Products ON ProdBody.iItem = Products.iMasterId  
                                        left join mMRP_BomVariantHeader VH on VH.iVariantId=RH.iBomId  
                                        left join mMRP_BomHeader BH on BH.iBomId=VH.iBomId  
                                        Left Outer join     
                                        mPay_Employee Employee ON ProdOrder.iMRPController = Employee.iMasterId  
                                        LEFT OUTER JOIN (Select Sum(fQuantity)ReleasedQty,iProdOrderId From tMRP_PartialReleasedProdOrd{0}  Group By iProdOrderId) as PartialPO on PartialPO.iProdOrderId = ProdOrder.iProdOrderId  
                                        where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder)) and bMainProduct=1 

                                        --Bi Products

                                        SELECT     ProdOrder.iProdOrderId ,ProdOrder.sProdOrderNo, Products.iMasterId iProductId,
                                        ProdBody.fQuantity , case ProdOrder.iType when 0 then 'Production' when 1 then 'Assembly' when 2 then 'Engineering'                   
                                        when 3 then 'Universal' when 4 then 'Plant Maintenance' when 5 then 'Sales & Distribution' end ProductionType,                   
                                        --ISNULL(Employee.sName, '')  MRPController,ProdOrder.bTrial bTrial,                    
                                        ProdOrder.iRoutingID, RH.sCode  RoutingCode,  ProdOrder.iScheduleId  
                                        ,ProdBody.bMainProduct as bMainProducts FROM   tMrp_ProdOrder{0} ProdOrder          
                                        INNER JOIN  tMrp_ProdOrderBody{0} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId               
                                        left JOIN   mMRP_RoutingHeader RH ON ProdOrder.iRoutingID = RH.iRoutingId                   
                                        INNER JOIN   mCore_Product Products ON ProdBody.iItem = Products.iMasterId 
                                        Left Outer join     
                                        mPay_Employee Employee ON ProdOrder.iMRPController = Employee.iMasterId                   
                                        where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder)) and bMainProduct=0 

                                        --ISP

                                        create table #ProductionOrder (iProdOrderId bigint,iProductId int ,UOM int,Quantity decimal(18,6),iNodeNo int)
                                        create table #Temp(id int identity(1,1), Master_Id int)
                                        insert into #Temp   select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder)
                                        declare @Count int=0
                                        select  @Count=Count(*) from #Temp
                                        declare @iProdId int
                                        while(@Count>0)
                                        begin

                                        set @iProdId =0
                                        select @iProdId=Master_Id from #Temp where id=@Count  order by Master_Id desc
                                        if Exists(select * from mMRP_RoutingHeader where iBomId= (select iVaraintId from tMrp_ProdOrder{0} where iProdOrderId=@iProdId))
                                        begin
                                        insert into #ProductionOrder
                                        SELECT ProdOrder.iProdOrderId ,Product.MasterId iProductId,Product.UnitId UOM,
                                        (ProdBody.fQuantity * RoutingBOMProduct.fQuantity) Quantity,RN.iNodeSeq iNodeNo
                                        FROM tMrp_ProdOrder{0} ProdOrder 
                                        INNER JOIN tMrp_ProdOrderBody{0} ProdBody on ProdBody.iProdOrderId=ProdOrder.iProdOrderId 
                                        inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iBomId=ProdOrder.iVaraintId
                                        inner JOIN mMRP_RoutingNodes RN ON mMRP_RoutingHeader.iRoutingId = RN.iHeaderId                   
                                        inner JOIN mMRP_RoutingBOMProduct RoutingBOMProduct ON RN.iBodyId =RoutingBOMProduct.iBodyId 
                                        inner JOIN vMRP_Products Product ON RoutingBOMProduct.iProductId = Product.MasterId                  
                                        where ProdOrder.iProdOrderId  =@iProdId  
                                        ORDER BY iProdOrderId 
                                        end
                                        else
                                        begin
                                        insert into #ProductionOrder
                                        SELECT ProdOrder.iProdOrderId ,Product.MasterId iProductId,Product.UnitId UOM,
                                        (BOMProduct.fQty * BOMOutput.fQty) Quantity,0 iNodeNo
                                        FROM tMrp_ProdOrder{0} ProdOrder 
                                        INNER JOIN tMrp_ProdOrderBody{0} ProdBody on ProdBody.iProdOrderId=ProdOrder.iProdOrderId 
                                        inner join mMRP_BOMBody BOMProduct on BOMProduct.iVariantId=ProdOrder.iVaraintId and BOMProduct.bInput=1
                                        inner join (select fQty,bInput,iProductId,iVariantId from mMRP_BOMBody   ) BOMOutput 
                                        on  BOMOutput.iVariantId=ProdOrder.iVaraintId and BOMOutput.bInput=0
                                        inner JOIN vMRP_Products Product ON BOMProduct.iProductId = Product.MasterId                  
                                        where ProdOrder.iProdOrderId  =@iProdId    
                                        ORDER BY iProdOrderId
                                        end

                                        set @Count=@Count-1     
                                        end     
  
                                        select * from  #ProductionOrder order by iProdOrderId

                                        drop table #Temp
                                        drop table #ProductionOrder
    
                                        --OUTPUT Production

                                        create table #ProductionOrder2 (iProdOrderId bigint,iNodeNo int,iProductId int ,UOM int,Quantity decimal(18,6),OutputType nvarchar(max))
                                        create table #Temp2(id int identity(1,1), Master_Id int)
                                        insert into #Temp2   select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{0}(@iProdOrder)
                                        declare @Count2 int=0
                                        select  @Count2=Count(*) from #Temp2
                                        declare @iProdId2 int
                                        while(@Count2>0)
                                        begin

                                        set @iProdId2 =0
                                        select @iProdId2=Master_Id from #Temp2 where id=@Count2  order by Master_Id desc
                                        if Exists(select * from mMRP_RoutingHeader where iBomId= (select iVaraintId from tMrp_ProdOrder{0} where iProdOrderId=@iProdId2))
                                        begin
                                        insert into #ProductionOrder2
                                        SELECT     ProdOrder.iProdOrderId , RN.iNodeSeq iNodeNo,   Product.iMasterId iProductId,
                                        Product.UnitId UOM, ProdBody.fQuantity * ISNULL(RO.fQuantity,0) Quantity,                   
                                        CASE RO.iType WHEN 0 THEN 'Main Output' else 'BI-Product' END AS OutputType
                                        FROM     tMrp_ProdOrder{0}    ProdOrder         
                                        INNER JOIN tMrp_ProdOrderBody{0}  ProdBody  on ProdOrder.iProdOrderId=ProdBody.iProdOrderId and ProdBody.bMainProduct =1 
                                        inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iBomId=ProdOrder.iVaraintId              
                                        INNER JOIN mMRP_RoutingNodes RN ON ProdOrder.iRoutingID = RN.iHeaderId                   
                                        INNER JOIN mMRP_RoutingOutput RO ON RN.iBodyId = RO.iBodyId                   
                                        INNER JOIN dbo.fMRP_Product(0) Product ON RO.iProductId = Product.iMasterId                 
                                        where ProdOrder.iProdOrderId  = @iProdId2  
                                        ORDER BY iProdOrderId 
                                        end
                                        else
                                        begin
                                        insert into #ProductionOrder2
                                        SELECT ProdOrder.iProdOrderId , 0 iNodeNo, Product.MasterId iProductId,
                                        Product.UnitId UOM, (ProdBody.fQuantity * ISNULL(BOMProduct.fqty,0)) Quantity ,case when BOMProduct.bMainOutPut =1 and BOMProduct.bInput=0  then 'Main Output' else 'Bi-Product' end OutputType
                                        --,CASE RO.iType WHEN 0 THEN 'Output' WHEN 1 THEN 'Wastage' WHEN 2 THEN 'Bi-Product' END AS OutputType
                                        FROM tMrp_ProdOrder{0} ProdOrder         
                                        INNER JOIN tMrp_ProdOrderBody{0}  ProdBody  on ProdOrder.iProdOrderId=ProdBody.iProdOrderId and ProdBody.bMainProduct =1 
                                        inner join mMRP_BOMBody BOMProduct on BOMProduct.iVariantId=ProdOrder.iVaraintId and BOMProduct.bInput=0              
                                        INNER JOIN vMRP_Products Product ON BOMProduct.iProductId = Product.MasterId                 
                                        where ProdOrder.iProdOrderId = @iProdId2

                                        ORDER BY iProdOrderId
                                        end
                                        set @Count2=@Count2-1     
                                        end     
  
                                        select * from  #ProductionOrder2 order by iProdOrderId

                                        drop table #Temp2
                                        drop table #ProductionOrder2", FConvert.GetSuffix(iCompanyId), iProductionOrderId);
            // The returned text is run as one command, and its SELECT order must match the reading
            // order in GetJobCardPrintDetails.
            return strQry;
        }


        /// <summary>
        /// used to get po status graphical data
        /// </summary>
        public POStatusPair[] GetPOStatusGraphicalData(long StartDate,long EndDate,int iCompanyId)
        {
            Database sqldb;
            IDataReader sqlDtr = null;
            DbCommand dbcmd = null;

            try
            {
                // The Database is fetched inside the try, so a failure to obtain it gives the null
                // result.
                sqldb = DatabaseWrapper.GetDatabase(iCompanyId);
                sqlDtr = null;
                string strQry = string.Empty;


                // The first SELECT counts every order in the window and tags it 0. The second
                // groups by status and adds 1 so its tags never clash with the total row. Both
                // halves use the same filter: an order counts only if it starts on or after
                // StartDate and ends on or before EndDate, so an order that only overlaps the
                // window is left out.
                strQry = string.Format(@"select 0 iOrderStatus,COUNT(*) StatusCount from tMRP_ProdOrder{2}
                where  iStartDate>={0} and iEndDate<={1}
                union all
                select (iOrderStatus + 1 )iOrderStatus,COUNT(iOrderStatus) StatusCount  from tMRP_ProdOrder{2} 
                where  iStartDate>={0} and iEndDate<={1}
                group by iOrderStatus ",StartDate,EndDate,FConvert.GetSuffix(iCompanyId));
                // Both halves of the UNION ALL embed the same StartDate and EndDate, so the total
                // and the per-status counts cover the same set of orders.
                dbcmd = sqldb.GetSqlStringCommand(strQry);
                // A CommandTimeout of 0 lets the count run without an ADO.NET time limit.
                dbcmd.CommandTimeout = 0;
                

                // The reader yields one total row, tagged 0, and one row per status present in the
                // window.
                sqlDtr = sqldb.ExecuteReader(dbcmd);

                // Six slots. Slot 0 holds the total number of orders in the window, and slots 1 to
                // 5 hold the counts for order status 0 to 4, shifted up by one. For example,
                // status 2 with 7 orders lands in slot 3 with iStatusId 3. A status outside 0 to 4
                // would index past the array; that throws, and the catch turns it into a null
                // result.
                POStatusPair[] arrPOStatus = new POStatusPair[6];
                // For example, a window with 10 orders, 3 at status 0 and 7 at status 2, returns
                // rows (0, 10), (1, 3) and (3, 7).
                while(sqlDtr.Read())
                {
                    // The slot index is the tag from the SQL, so slot 0 receives the total row and
                    // slots 1 to 5 the status rows. The same conversion is repeated on each of the
                    // three lines.
                    arrPOStatus[Convert.ToInt32(sqlDtr["iOrderStatus"])] = new POStatusPair();
                    // iStatusId always equals the slot index, whether it is set here or in the
                    // zero-fill below.
                    arrPOStatus[Convert.ToInt32(sqlDtr["iOrderStatus"])].iStatusId = Convert.ToInt32(sqlDtr["iOrderStatus"]);
                    // An order whose iOrderStatus is NULL forms its own group, tagged NULL.
                    // Convert.ToInt32 throws on that tag, and the method returns null.
                    arrPOStatus[Convert.ToInt32(sqlDtr["iOrderStatus"])].iCount = Convert.ToInt32(sqlDtr["StatusCount"]);
                }

                // Statuses with no orders return no row, so empty slots are filled with a zero
                // count and their own index. Callers can then rely on all six entries being
                // non-null.
                for (int j = 0; j < arrPOStatus.Length; j++)
                    if (arrPOStatus[j] == null)
                    {
                        // In the example above, slots 2, 4 and 5 are created here with a count of
                        // 0.
                        arrPOStatus[j] = new POStatusPair();
                        arrPOStatus[j].iStatusId = j;
                        arrPOStatus[j].iCount = 0;
                    }

                // The reader is closed only after the zero-fill, so both the success path and the
                // finally block may meet it already closed.
                if (sqlDtr != null)
                {
                    sqlDtr.Close();
                }
                // When every order in the window has a status from 0 to 4, the counts in slots 1
                // to 5 add up to the total in slot 0.
                return arrPOStatus;
            }
            catch (Exception ex)
            {
                // This method returns null on failure, unlike the empty arrays of the report
                // methods, so callers can tell a failed read from a window with no orders.
                return null;
            }
            finally
            {
                // This runs on both the success and failure paths, so the connection is released
                // even when the reader was never closed.
                if (dbcmd != null && dbcmd.Connection != null && dbcmd.Connection.State == ConnectionState.Open) dbcmd.Connection.Close();
            }
        }
    }
}
