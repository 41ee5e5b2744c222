/*
 * Reads manual production-planning data from the MRP tables and makes a few writes to schedules
 * and order flags, building each SQL statement as formatted text over per-company table names.
 * GetProductionOrders first collects qualifying main orders into a comma list and passes it to
 * GetQueryForManualSchedule, which returns the SQL for the chosen plan type; it then maps the rows
 * and trims them to one per order. GetProductionOrdersCapacityPlanning follows the same shape but
 * runs one query per main order. BOM explosion runs from MRPGetBOMExplodedWithAlternative through
 * GetBOMExplodedData into the recursive GetBOMDetails, which share a row counter by reference so
 * numbering continues across levels. The only instance state is the log-file name that the catch
 * blocks write to, and methods without a try block let database exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.DatabaseFactory;

namespace DravaTra.BL
{
    /// <summary>
    /// Data access for manual production planning. Every query targets the per-company tables
    /// selected by the FConvert.GetSuffix suffix.
    /// </summary>
    public class ProductionPlanManual
    {
        /// <summary>
        /// Lists unproduced main orders due in the inclusive iDueDate range, together with their
        /// hierarchy, and returns one row per production order. Errors go to sError and the log,
        /// and whatever was read up to that point is returned.
        /// </summary>
        public List<ProductionPlanManualPO> GetProductionOrders(int iOrderStartDt,int iOrderEndDt,int iCompanyId, ref string sError, int iUserId, ManualPlanType ManualPlanType = ManualPlanType.ProductionOrder)
        {
            // The database and suffix are fetched before the try block, so an exception from
            // either reaches the caller directly instead of being written to sError and the log.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string sQuery = String.Empty;
            string sSuffix = FConvert.GetSuffix(iCompanyId);
            // Created before the try so that the catch block can return whatever rows were mapped
            // before a failure.
            List<ProductionPlanManualPO> objProductionPlanManualPOs = new List<ProductionPlanManualPO>();
            // Holds the main order ids as text. It is the only link between the first query and
            // the hierarchy query, which receives it inside a quoted string literal.
            string sProductionOrders = string.Empty;
            try
            {
                var lstMainProductionOrders = new List<long>();

                // A main order qualifies only with iMainProdId = 0, MRP done, status 3 or lower,
                // and no quantity produced. BETWEEN makes both date bounds inclusive. An order
                // with several body rows is repeated in the id list.
                sQuery = string.Format(@"select tMrp_ProdOrder{0}.iProdOrderId,iRoutingId from tMrp_ProdOrder{0} 
                            inner join tMrp_ProdOrderBody{0} on tMrp_ProdOrderBody{0}.iProdOrderId = tMrp_ProdOrder{0}.iProdOrderId
                            where iDueDate > 0 and iMainProdId=0 --and isnull(iScheduleId,0) =0 and iOrderStatus in (0,1) 
                            and ( iDueDate between {1} and {2})  and iOrderStatus <=3 and bMRPDone = 1
                            and isnull(tMrp_ProdOrderBody{0}.fQtyProduced,0) <= 0 ", sSuffix, iOrderStartDt, iOrderEndDt);

                // The produced-quantity test is applied per body row through the join, so an order
                // passes as soon as one of its body rows has nothing produced.
                IDataReader drMainProductionOrder = db.ExecuteReader(CommandType.Text, sQuery);

                while (drMainProductionOrder.Read())
                {
                    // Column 0 is read by position, so this depends on iProdOrderId staying first
                    // in the select list.
                    lstMainProductionOrders.Add(Convert.ToInt64(drMainProductionOrder[0]));
                    // Builds the comma-separated id list handed to the hierarchy function, for
                    // example "12,15,". The trailing comma is trimmed below. With no matching
                    // order the list stays empty.
                    sProductionOrders = sProductionOrders + Convert.ToString(drMainProductionOrder[0])+",";
                }
                drMainProductionOrder.Close();
                // The guard keeps Substring from being called with a length of -1 on an empty
                // string, which would throw ArgumentOutOfRangeException. For "12,15," (length 6)
                // the call keeps the first 5 characters, "12,15".
                if(sProductionOrders.Length >0)
                {
                    sProductionOrders = sProductionOrders.Substring(0, sProductionOrders.Length - 1);

                }
                // One variable is reused for every row. The Where lambdas below capture it, but
                // they run at once through Count and FirstOrDefault, so they always see the row
                // being built.
                ProductionPlanManualPO objProductionPlanManualPO = null;

                    // The list is used even when it is empty, so the hierarchy function then
                    // receives ''.
                    sQuery = GetQueryForManualSchedule(sSuffix, sProductionOrders, ManualPlanType, iUserId, iCompanyId);
                    
                    // The reader returns rows ordered by level ascending and routing node
                    // descending. Both the due-date copy and the GroupBy at the end depend on that
                    // order.
                    IDataReader dataReader = db.ExecuteReader(CommandType.Text, sQuery);
                    while (dataReader.Read())
                    {
                        objProductionPlanManualPO = new ProductionPlanManualPO();
                        // Convert.ToString turns a NULL column into an empty string, but
                        // Convert.ToInt32, ToInt64, ToDecimal and ToBoolean throw
                        // InvalidCastException on DBNull. A NULL in a numeric column therefore
                        // ends the loop and sends control to the catch with the rows read so far.
                        objProductionPlanManualPO.DenseRank = Convert.ToInt32(dataReader["DenseRank"]);
                        // The id is Master_Id from the hierarchy function, the order that the
                        // routing row belongs to. It can be a sub-order as well as a main order.
                        objProductionPlanManualPO.iProductionOrderId = Convert.ToInt32(dataReader["iProductionOrderId"]);
                        objProductionPlanManualPO.iProcessId = Convert.ToInt32(dataReader["iProcessId"]);
                        objProductionPlanManualPO.iVaraintId = Convert.ToInt32(dataReader["iVaraintId"]);
                        objProductionPlanManualPO.ProductionOrderNo = Convert.ToString(dataReader["ProductionOrderNo"]);
                        objProductionPlanManualPO.Quantity = Convert.ToDecimal(dataReader["Quantity"]);
                        objProductionPlanManualPO.MaterialID = Convert.ToInt32(dataReader["MaterialID"]);
                        objProductionPlanManualPO.MainProdID = Convert.ToInt32(dataReader["MainProdID"]);
                        objProductionPlanManualPO.bBackFlush = Convert.ToBoolean(dataReader["bBackFlush"]);
                        objProductionPlanManualPO.iWareHouseID = Convert.ToInt32(dataReader["iWareHouseID"]);
                        objProductionPlanManualPO.PORefOrderNo = Convert.ToString(dataReader["PORefOrderNo"]);
                        objProductionPlanManualPO.ProductName = Convert.ToString(dataReader["ProductName"]);
                        objProductionPlanManualPO.ProductCode = Convert.ToString(dataReader["ProductCode"]);
                        objProductionPlanManualPO.sProcessName = Convert.ToString(dataReader["sProcessName"]);
                        objProductionPlanManualPO.iLevel = Convert.ToInt32(dataReader["iLevel"]);
                        // iLevel is the hierarchy depth and iLevelProcess is the routing node's
                        // iBodyId, not a sequence number. DenseRank ranks those same node ids, so
                        // rows for one node share a rank.
                        objProductionPlanManualPO.iLevelProcess = Convert.ToInt32(dataReader["iLevelProcess"]);
                        objProductionPlanManualPO.ProcessOutName = Convert.ToString(dataReader["ProcessOutName"]);
                        objProductionPlanManualPO.ProcessOutCode = Convert.ToString(dataReader["ProcessOutCode"]);
                        objProductionPlanManualPO.iType = Convert.ToInt32(dataReader["iType"]);
                        objProductionPlanManualPO.iProcessProductId = Convert.ToInt32(dataReader["iProcessProductId"]);
                        // CostPercent is 100 when svalue is NULL or empty, so an unset value reads
                        // as 100 and not as 0.
                        objProductionPlanManualPO.dCostPercent = Convert.ToDecimal(dataReader["CostPercent"]);
                        objProductionPlanManualPO.iRoutingId = Convert.ToInt32(dataReader["iRoutingId"]);
                        objProductionPlanManualPO.RoutingCode = Convert.ToString(dataReader["RoutingCode"]);
                        objProductionPlanManualPO.iOrderStartDt = Convert.ToInt64(dataReader["iOrderStartDt"]);
                        objProductionPlanManualPO.iOrderEndDt = Convert.ToInt64(dataReader["iOrderEndDt"]);
                        // The query wraps iScheduleId in isnull(...,0), so 0 here always means the
                        // order has no schedule, and that selects the due-date copy branch below.
                        objProductionPlanManualPO.iScheduleId = Convert.ToInt64(dataReader["iScheduleId"]);
                    

                    // An unscheduled row copies the due date of the first earlier row with the
                    // same order id. If the only earlier matches are rows whose MainProdID equals
                    // this id, FirstOrDefault yields 0. Because rows arrive ordered by iLevel
                    // ascending, earlier rows belong to shallower levels.
                    if (objProductionPlanManualPO.iScheduleId == 0)
                    {
                        // The Where scans every row added so far, so the total work grows with the
                        // square of the row count. Example: an unscheduled order 15 with three
                        // routing nodes reads Duedate from the reader on its first row, and the
                        // next two rows copy that value from the list.
                        int count = objProductionPlanManualPOs.Where(p => p.iProductionOrderId == objProductionPlanManualPO.iProductionOrderId || p.MainProdID == objProductionPlanManualPO.iProductionOrderId).Count();
                        if (count > 0)
                            objProductionPlanManualPO.Duedate = objProductionPlanManualPOs.Where(p => p.iProductionOrderId == objProductionPlanManualPO.iProductionOrderId).Select(p => p.Duedate).FirstOrDefault();
                        else
                            objProductionPlanManualPO.Duedate = Convert.ToInt32(dataReader["Duedate"]);
                    }
                    else
                    {
                        // A scheduled row always takes its own Duedate column, even when earlier
                        // rows of the same order exist.
                        objProductionPlanManualPO.Duedate = Convert.ToInt32(dataReader["Duedate"]);
                    }

                  
                    // These values come from the left-joined schedule aggregate: the earliest
                    // start, the latest end and the summed capacity over all allocation details of
                    // the order's schedule. Each is 0 when the order has none.
                    objProductionPlanManualPO.iSchStartDt = Convert.ToInt64(dataReader["iStartDate"]);
                    objProductionPlanManualPO.iSchEndtDt = Convert.ToInt64(dataReader["iEndDate"]);
                    objProductionPlanManualPO.fCapValue = Convert.ToDecimal(dataReader["fcapValue"]);
                        
                    // The mold and profile columns exist only in the query built for that plan
                    // type, so they are read only for it.
                    if (ManualPlanType == ManualPlanType.Mold)
                    {
                        // Cavity and CycleTime are wrapped in isnull in the mold query, so a row
                        // without a first-node mold allocation reads 0 and an empty mold name.
                        objProductionPlanManualPO.sMoldName = Convert.ToString(dataReader["sMoldName"]);
                        objProductionPlanManualPO.iCavity = Convert.ToInt32(dataReader["Cavity"]);
                        objProductionPlanManualPO.dCycleTime = Convert.ToDecimal(dataReader["CycleTime"]);
                    }else if (ManualPlanType == ManualPlanType.ParentProductProfileType)
                    {
                        // PendingPlanQty is computed in SQL as max(Quantity) minus the summed
                        // scheduled quantity. Example: quantity 100 with allocations of 30 and 20
                        // gives PlannedQty 50 and PendingPlanQty 50, and scheduling 120 would give
                        // -20.
                        objProductionPlanManualPO.iProfileId = Convert.ToInt32(dataReader["ProfileId"]);
                        objProductionPlanManualPO.sProfileName = Convert.ToString(dataReader["ProfileName"]);
                        objProductionPlanManualPO.PlannedQty = Convert.ToDecimal(dataReader["PlannedQty"]);
                        objProductionPlanManualPO.PendingPlanQty = Convert.ToDecimal(dataReader["PendingPlanQty"]);
                    }
                    // The row is added only after its due date is set, so later rows of the same
                    // order can copy it.
                    objProductionPlanManualPOs.Add(objProductionPlanManualPO);
                    }
                    dataReader.Close();

                // Keeps the first row per order. Given the ORDER BY (iLevel asc, iBodyId desc),
                // that is the routing node with the highest iBodyId.
                objProductionPlanManualPOs = objProductionPlanManualPOs.GroupBy(p => p.iProductionOrderId).Select(g => g.First()).ToList();

                // GroupBy keeps the groups in the order of each key's first row, so the returned
                // list stays in level order.
                return objProductionPlanManualPOs;
            }
            catch (Exception ex)
            {
                // sError is assigned only here. On success it keeps whatever value the caller
                // passed in.
                sError = ex.Message;
                FConvert.LogFile(strLogFile, ex.Message);

                // The error path returns the list before the GroupBy step, so it can hold several
                // rows for one order.
                return objProductionPlanManualPOs;
            }
        }

        /// <summary>
        /// Builds the SQL for one ManualPlanType. The production-order branch is plain SQL. The
        /// mold and profile branches run dynamic SQL because a table name and a column name are
        /// read from preference tables at run time, so the single quotes inside those strings are
        /// doubled.
        /// </summary>
        private string GetQueryForManualSchedule(string strSuffix, string sProductionOrders, ManualPlanType ManualPlanType, int iUserId, int iCompanyId)
        {
            // An MRPGlobal instance supplies the per-user filter SQL below.
            MRPGlobal objMRPGlobal = new MRPGlobal();

            string strQuery = string.Empty;

            // Only a user id above 1 gets the per-user order filter join. Users 0 and 1 see all
            // orders.
            if (iUserId > 1)
            {
                // The returned text is embedded as a derived table and joined on PO.iProdOrderId,
                // so it must produce an iProdOrderId column. Any order it does not return is
                // dropped in all three plan types.
                strQuery = objMRPGlobal.GetPOFilterOnUser(iUserId, iCompanyId);

                // strQuery fills placeholder {5} in each branch, right after the order-body join.
                // For users 0 and 1 it stays empty and the placeholder leaves no text.
                strQuery = string.Format(@" Inner Join ({0}) as PO on PO.iProdOrderId = ProdOrder.iProdOrderId ", strQuery);
            }

            string sFinalQuery = string.Empty;

            // This branch drops processes flagged for capacity or mold filtering, keeps only
            // routing outputs of iType 0, and excludes outsourced hierarchy rows and body rows
            // that have a produced quantity. One order can still yield several rows, one for each
            // qualifying routing node and body row.
            if (ManualPlanType == ManualPlanType.ProductionOrder)
            {
                // The inner Format fills the placeholders, and the outer Format parses the result
                // again. Any literal brace left in the text, including one in the user filter,
                // makes it throw a FormatException.
                sFinalQuery = string.Format(String.Format(@"select DENSE_RANK() OVER (ORDER BY mMRP_RoutingNodes.iBodyId) AS DenseRank , 
                    Master_Id iProductionOrderId,mMRP_RoutingNodes.iProcessId,vmCore_Product.iMasterId iProcessProductId,heirachy.iVaraintId, ProductionOrderNo,Quantity,
                    MaterialID,MainProdID,heirachy.bBackFlush,heirachy.iWareHouseID,PORefOrderNo,ProductName,ProductCode,
                    Duedate,sProcessName,lvl iLevel,mMRP_RoutingNodes.iBodyId iLevelProcess,
                    vmCore_Product.sName ProcessOutName,vmCore_Product.sCode ProcessOutCode,mMRP_RoutingOutput.iType,case when svalue='' then 100 else  ISNULL(svalue,100) end CostPercent,
					mMRP_RoutingHeader.iRoutingId,mMRP_RoutingHeader.sCode RoutingCode,iOrderStartDt,iOrderEndDt,DueDate,
					isnull(ProdOrder.iScheduleId,0) iScheduleId ,isnull(schedule.iStartDate,0) iStartDate,isnull(schedule.iEndDate,0) iEndDate,isnull(schedule.fcapValue,0) fcapValue,
                   '' sMoldName,'' sWorkCenter,0 Cavity,0 CycleTime
                    from fMrp_GetCompleteProductionHierarchy{0}('{1}')  heirachy
					inner join tMrp_ProdOrder{2} ProdOrder  on  ProdOrder.iProdOrderId=heirachy.Master_Id
                    inner join tMrp_ProdOrderBody{3} on tMrp_ProdOrderBody{4}.iProdOrderId = ProdOrder.iProdOrderId
                    {5}
                    inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=ProdOrder.iRoutingId  and isnull(bBOMProcess,0)=0 --and mMRP_RoutingHeader.bSetAsDefault=1
                    inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=mMRP_RoutingHeader.iRoutingId
                    inner join mMRP_RoutingOutput on mMRP_RoutingOutput.iBodyId=mMRP_RoutingNodes.iBodyId and mMRP_RoutingOutput.iType=0
                    inner join vmMrp_Process on vmMrp_Process.iMasterId=mMRP_RoutingNodes.iProcessId
                    inner join vmCore_Product on vmCore_Product.iMasterId=mMRP_RoutingOutput.iProductId
					left join (select MIN(iStartDate) iStartDate,max(iEndDate) iEndDate,sum(fcapValue) fcapValue,
					         iScheduleId from tMrp_AllocDetails{6} group by iScheduleId )
                    schedule on schedule.iScheduleId=ProdOrder.iScheduleId
                    where ISNULL(vmMrp_Process.bApplyCapacityFilter,0)<>1 and  ISNULL(vmMrp_Process.bApplyMoldFilter,0)<>1 and ProdOrder.iOrderStatus<=3 and heirachy.bOutSource = 0
                    and isnull(tMrp_ProdOrderBody{7}.fQtyProduced,0) <= 0                                        
                    order by iLevel asc,mMRP_RoutingNodes.iBodyId desc", strSuffix, sProductionOrders, strSuffix, strSuffix, strSuffix, strQuery,strSuffix,strSuffix),strSuffix);
            }
            else if (ManualPlanType == ManualPlanType.Mold)
            {
                // The mold tag, its master name and its product-tab table are read from
                // preferences. They become the view name vMrp_<tag> and the joined table in the
                // dynamic SQL.
                sFinalQuery = string.Format(String.Format(@"declare @iTagId int=0        
                                            declare @strQuery varchar(max) = ''        
                                            declare @sMoldTagName varchar(1000) = '',@sMoldProductTabTableName varchar(1000) = ''

                                            select @iTagId = iMoldTag from cMRP_Preferences

                                            select @sMoldTagName=sMasterName from cCore_MasterDef where iMasterTypeId = @iTagId

                                            select  @sMoldProductTabTableName = sTableName from cCore_MasterTabs 
                                            inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                                            where iMasterId = (@iTagId) and iTabType= 0 and iTabSequence !=0

                                            set @strQuery='
                                            select DENSE_RANK() OVER (ORDER BY mMRP_RoutingNodes.iBodyId) AS DenseRank , 
                                            Master_Id iProductionOrderId,mMRP_RoutingNodes.iProcessId,vmCore_Product.iMasterId iProcessProductId,heirachy.iVaraintId, ProductionOrderNo,Quantity,
                                            MaterialID,MainProdID,heirachy.bBackFlush,heirachy.iWareHouseID,PORefOrderNo,ProductName,ProductCode,
                                            Duedate,sProcessName,lvl iLevel,mMRP_RoutingNodes.iBodyId iLevelProcess,
                                            vmCore_Product.sName ProcessOutName,vmCore_Product.sCode ProcessOutCode,mMRP_RoutingOutput.iType,case when svalue='''' then 100 else  ISNULL(svalue,100) end CostPercent,
                                            mMRP_RoutingHeader.iRoutingId,mMRP_RoutingHeader.sCode RoutingCode,iOrderStartDt,iOrderEndDt,DueDate,
                                            isnull(ProdOrder.iScheduleId,0) iScheduleId ,isnull(schedule.iStartDate,0) iStartDate,isnull(schedule.iEndDate,0) iEndDate,isnull(schedule.fcapValue,0) fcapValue,
                                            isnull(Nodesdata.sMoldName,'''') sMoldName,isnull(Nodesdata.sWorkCenter,'''') sWorkCenter,isnull(Cavity,0) Cavity,isnull(CycleTime,0) CycleTime
                                            from fMrp_GetCompleteProductionHierarchy{0}(''{1}'')  heirachy
                                            inner join tMrp_ProdOrder{2} ProdOrder  on  ProdOrder.iProdOrderId=heirachy.Master_Id
                                            inner join tMrp_ProdOrderBody{3} on tMrp_ProdOrderBody{4}.iProdOrderId = ProdOrder.iProdOrderId
                                             {5}
                                            inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=ProdOrder.iRoutingId  and isnull(bBOMProcess,0)=0 --and mMRP_RoutingHeader.bSetAsDefault=1
                                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=mMRP_RoutingHeader.iRoutingId
                                            inner join mMRP_RoutingOutput on mMRP_RoutingOutput.iBodyId=mMRP_RoutingNodes.iBodyId and mMRP_RoutingOutput.iType=0
                                            inner join vmMrp_Process on vmMrp_Process.iMasterId=mMRP_RoutingNodes.iProcessId and ISNULL(vmMrp_Process.bApplyCapacityFilter,0)<>1
                                            inner join vmCore_Product on vmCore_Product.iMasterId=mMRP_RoutingOutput.iProductId
                                            left join (select MIN(iStartDate) iStartDate,max(iEndDate) iEndDate,sum(fcapValue) fcapValue,
                                            iScheduleId from tMrp_AllocDetails{6} group by iScheduleId )
                                            schedule on schedule.iScheduleId=ProdOrder.iScheduleId
                                            left join (        select  iWorkCenter,vMrp_'+@sMoldTagName+'.sName sMoldName,mMrp_WorkCenter.sName sWorkCenter,iScheduleId,ProductLink.Cavity,ProductLink.CycleTime from tMrp_AllocDetails{7} det
                                            inner join vMrp_'+@sMoldTagName+' on vMrp_'+@sMoldTagName+'.iMasterId=det.iMoldId
                                            inner join mMrp_WorkCenter on mMrp_WorkCenter.iMasterId=det.iWorkCenter
                                            inner join '+@sMoldProductTabTableName+' ProductLink on ProductLink.iMasterId = det.iMoldId
                                            where iNodeNo=1)
                                            Nodesdata on Nodesdata.iScheduleId=ProdOrder.iScheduleId
                                            where ProdOrder.iOrderStatus<=3 and heirachy.bOutSource = 0
                                            and isnull(tMrp_ProdOrderBody{8}.fQtyProduced,0) <= 0                                                                
                                            order by iLevel asc,mMRP_RoutingNodes.iBodyId desc'
                                            Exec (@strQuery) 
                                            --print @strQuery
                    ", strSuffix, sProductionOrders, strSuffix, strSuffix, strSuffix, strQuery, strSuffix, strSuffix, strSuffix), strSuffix);
            }
            else
            {
                // The product field that links to the "clubbing" tag is looked up at run time. Its
                // column and its matching "Name" column become ProfileId and ProfileName.
                sFinalQuery = string.Format(String.Format(@"
                    declare @sItemLinkColumnName varchar(max) = '',@ItemLinkTableName varchar(max) = ''
                    select @ItemLinkTableName = sTableName,@sItemLinkColumnName=sFieldName from cCore_MasterTabs 
                    inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                    inner join cCore_MasterFields  on cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                    where cCore_MasterTabs.iMasterId = 2 and cCore_MasterFields.iLinkMasterId = (select iClubbingOfProductBasedOnTag from cMRP_Preferences)

                    declare @strQuery varchar(max)=''
                    set @strQuery ='select DENSE_RANK() OVER (ORDER BY mMRP_RoutingNodes.iBodyId) AS DenseRank,Master_Id iProductionOrderId,mMRP_RoutingNodes.iProcessId,
                    vmCore_Product.iMasterId iProcessProductId,heirachy.iVaraintId, ProductionOrderNo,max(Quantity) Quantity,
                    sum(isnull(schedule.ScheduledQty,0)) PlannedQty ,(max(Quantity)-sum(isnull(schedule.ScheduledQty,0))) PendingPlanQty,MaterialID,MainProdID,
                    heirachy.bBackFlush,heirachy.iWareHouseID,PORefOrderNo,ProductName,ProductCode,Duedate,sProcessName,lvl iLevel,
                    mMRP_RoutingNodes.iBodyId iLevelProcess,vmCore_Product.sName ProcessOutName,vmCore_Product.sCode ProcessOutCode,mMRP_RoutingOutput.iType,
                    case when svalue='''' then 100 else  ISNULL(svalue,100) end CostPercent,mMRP_RoutingHeader.iRoutingId,mMRP_RoutingHeader.sCode RoutingCode,
                    min(iOrderStartDt)iOrderStartDt,max(iOrderEndDt)iOrderEndDt,max(DueDate)DueDate,isnull(ProdOrder.iScheduleId,0) iScheduleId ,
                    min(isnull(schedule.iStartDate,0)) iStartDate,max(isnull(schedule.iEndDate,0)) iEndDate,sum(isnull(schedule.fcapValue,0)) fcapValue,
                    --isnull('''','''') sWorkCenter,--isnull(schedule.sWorkCenter,'''') sWorkCenter,
                    isnull( vmCore_Product.'+@sItemLinkColumnName+',0) ProfileId,isnull(vmCore_Product.'+@sItemLinkColumnName+'Name,'''') ProfileName
                    from fMrp_GetCompleteProductionHierarchy{0}(''{1}'')  heirachy
                    inner join tMrp_ProdOrder{2} ProdOrder  on  ProdOrder.iProdOrderId=heirachy.Master_Id
                    inner join tMrp_ProdOrderBody{3} on tMrp_ProdOrderBody{4}.iProdOrderId = ProdOrder.iProdOrderId
                    {5}
                    inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=ProdOrder.iRoutingId and isnull(bBOMProcess,0)=0
                    inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=mMRP_RoutingHeader.iRoutingId
                    inner join mMRP_RoutingOutput on mMRP_RoutingOutput.iBodyId=mMRP_RoutingNodes.iBodyId
                    inner join vmCore_Product on vmCore_Product.iMasterId=mMRP_RoutingOutput.iProductId
                    left join (select MIN(iStartDate) iStartDate,max(iEndDate) iEndDate,sum(fcapValue) fcapValue,
			                    iScheduleId,iWorkCenter,vMrp_WorkCenter.sName sWorkCenter,isnull(fMinCapacity,0) fMinCapacity,isnull(fMaxCapacity,0) fMaxCapacity,isnull(sum(fQty),0) ScheduledQty  from tMrp_AllocDetails{6}
			                    inner join vMrp_WorkCenter on vMrp_WorkCenter.iMasterId=tMrp_AllocDetails{7}.iWorkCenter
			                    group by iScheduleId,iWorkCenter,vMrp_WorkCenter.sName,isnull(fMinCapacity,0),isnull(fMaxCapacity,0) )
                    schedule on schedule.iScheduleId=ProdOrder.iScheduleId
                    Where 
                    --vmCore_Product.'+@sItemLinkColumnName+'>0 and 
                    ProdOrder.iOrderStatus<=3 and heirachy.bOutSource = 0 and isnull(tMrp_ProdOrderBody{8}.fQtyProduced,0) <= 0
                    group by mMRP_RoutingNodes.iBodyId,Master_Id,mMRP_RoutingNodes.iProcessId,vmCore_Product.iMasterId,heirachy.iVaraintId, ProductionOrderNo,
                    MaterialID,MainProdID,heirachy.bBackFlush,heirachy.iWareHouseID,PORefOrderNo,ProductName,ProductCode,Duedate,sProcessName,lvl,
                    vmCore_Product.sName ,vmCore_Product.sCode ,mMRP_RoutingOutput.iType,isnull(ProdOrder.iScheduleId,0),
                    case when svalue='''' then 100 else  ISNULL(svalue,100) end ,mMRP_RoutingHeader.iRoutingId,mMRP_RoutingHeader.sCode ,
                    isnull( vmCore_Product.'+@sItemLinkColumnName+',0),isnull(vmCore_Product.'+@sItemLinkColumnName+'Name,'''')
                    order by iLevel asc,mMRP_RoutingNodes.iBodyId desc'
                    --print @strQuery
                    exec(@strQuery)", strSuffix, sProductionOrders, strSuffix, strSuffix, strSuffix, strQuery, strSuffix, strSuffix, strSuffix), strSuffix);
            }

            // The mold branch differs from the production-order one in two ways: it keeps
            // processes flagged for mold filtering, and it left-joins the schedule's first
            // allocation node (iNodeNo = 1) to its mold, work center, cavity and cycle time. The
            // profile branch has no process join and no iType filter, and it groups per routing
            // node so quantities and schedule values are aggregated. In all three, {1} is the
            // order-id list inside a quoted literal and {5} is the user filter.
            return sFinalQuery;
        }

        /// <summary>
        /// Report of allocations per work center and schedule. Zero for StartDate, EndDate,
        /// iWorkCenter, iPOID or iProductId means no filter on that value. An allocation must lie
        /// fully inside the range when a bound is given. Returns an empty array on error.
        /// </summary>
        public ManualSchedulingReportData[] ManualSchedulingReportData(long StartDate, long EndDate, int iWorkCenter, int iCompanyId, int iPOID = 0, int iProductId = 0)
        {
            // The try block wraps the whole method, including the database lookup, so any failure
            // is logged and yields an empty array.
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                // One command variable is reused for every per-row slot query in the loop below.
                DbCommand dbCommand = null;

                IDataReader dataReader = null;
                string sQuery = string.Empty;
                string sSuffix = FConvert.GetSuffix(iCompanyId);

                List<ManualSchedulingReportData> ManualSchedulingReportData = new List<ManualSchedulingReportData>();

                // The outer Format with string.Empty parses the built text a second time, so the
                // text must contain no braces.
                sQuery = string.Format(string.Format(@"declare @iStartdate bigint={0},@iEndDate bigint={1} ,@iProductionOrderId int = {2},@iProduct int = {3} ,@iWorkCenter int = {4}  
                           -- declare @iStartdate bigint=0,@iEndDate bigint =0
                            --set @iStartdate=dbo.fCore_DateTimeToInt(dbo.IntToDate(@dtstartDate))
                            --set @iEndDate=dbo.fCore_DateTimeToInt(dbo.IntToDate(@dtEndDate))
                            Declare @POCount int = 0,@iCount int = 1,@iPoId int = 0           
                            Create Table #PoNumbers ( id int identity(1,1) , iPoId int)  
                            Insert Into #PoNumbers   
                            select ProdOrder.iProdOrderId ID from tMrp_ProdOrder{5} ProdOrder   
                            Inner join tMrp_ProdOrderBody{6} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId  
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
                            insert into #ProductionOrder EXEC dbo.pMRP_GetOrderWiseHeirachyReport{7} @iPoId   
                            Set @iCount = @iCount+1  
                            print @iCount  
                            end  
         
                            Select (min(AllocDetails.iStartDate)) StartDateTime, (max(AllocDetails.iEndDate)) EndDateTime,  
                            AllocDetails.iWorkCenter WorkcenterId,vmMrp_WorkCenter.sName WorkCenterName,vCore_Product.sName ProductName,vCore_Product.sCode ProductCode, ProdOrder.sProdOrderNo,AllocDetails.iScheduleId ScheduleId  
                            ,ISNull(#ProductionOrder.MainProdId,0)MainProdId,ISNull(#ProductionOrder.ID,0)ID,ISNull(#ProductionOrder.ParentID,0)ParentID,ISNull(lvl,0)lvl  ,isnull(AllocDetails.bConfirmed,0)   bConfirmed,
                            isnull(AllocDetails.iMoldId,0) iMoldId,isnull(mMrp_Mold.sName,'') MoldName,isnull(mMrp_Mold.sCode,'') MoldCode
                            ,isnull(cap.iCalender,0) iCalender From tMrp_AllocDetails{8} AllocDetails   
                            Inner Join vmMrp_WorkCenter on vmMrp_WorkCenter.iMasterId = AllocDetails.iWorkCenter And iCategory in (0,1)  
                            --added for capacity
                            inner join 	(select  distinct vmMrp_WorkCenter.iMasterId iWorkCenter, Wcap.iCapcity,vMrp_Capacity.iCalender 
                            from vmMrp_WorkCenter
                            inner join muMrp_WorkCenter_Capacity_Details Wcap on vmMrp_WorkCenter.iMasterId=Wcap.iMasterId and ISNULL(sProcessingformula,N'')<>N''
                            inner join vMrp_Capacity on vMrp_Capacity.iMasterId=Wcap.iCapcity) cap on cap.iWorkCenter=vmMrp_WorkCenter.iMasterId

                            Left Join tMrp_ProdOrder{9} ProdOrder on ProdOrder.iScheduleID=AllocDetails.iScheduleId  
                            Left join tMrp_ProdOrderBody{10} ProdBody on ProdOrder.iProdOrderId=ProdBody.iProdOrderId  
                            Left join vCore_Product on ProdBody.iItem=vCore_Product.iMasterId  
                            Left join #ProductionOrder ON #ProductionOrder.ID=ProdOrder.iProdOrderId  
                            left join mMrp_Mold on mMrp_Mold.iMasterId=AllocDetails.iMoldId
                            where 
                           --#ProductionOrder.MainProdID =case  @iProductionOrderID when 0 then #ProductionOrder.MainProdID else @iProductionOrderID end   
                            --or ProdOrder.iProdOrderId=case  @iProductionOrderId when 0 then ProdOrder.iProdOrderId else @iProductionOrderID end   
                            --And iItem=case @iProduct when 0 then iItem else @iProduct end
                            AllocDetails.iWorkCenter= case when @iWorkCenter>0 then @iWorkCenter else AllocDetails.iWorkCenter end and
                            AllocDetails.iStartDate >= case when  @iStartdate >0 then @iStartdate else  AllocDetails.iStartDate end
                            and AllocDetails.iEndDate<= case when  @iEndDate>0 then @iEndDate else AllocDetails.iEndDate end
                            --And  OrderStartDt>=Case when @dtstartDate is null then '1900-01-01 00:00:00' Else @dtstartDate End   
                            -- AND OrderEndDt<=Case when @dtEndDate is null then '2050-01-01 00:00:00' Else @dtEndDate end                         
                            Group By AllocDetails.iWorkCenter,vmMrp_WorkCenter.sName,vCore_Product.sName,vCore_Product.sCode,ProdOrder.sProdOrderNo,AllocDetails.iScheduleId  
                            ,#ProductionOrder.MainProdId,#ProductionOrder.ID,#ProductionOrder.ParentID,lvl,
                            bConfirmed,iMoldId,mMrp_Mold.sName,mMrp_Mold.sCode,cap.iCalender
							 drop table #PoNumbers
							drop table #ProductionOrder", StartDate, EndDate, iPOID, iProductId, iWorkCenter, sSuffix, sSuffix, sSuffix,sSuffix,sSuffix,sSuffix),string.Empty);

                // With StartDate 0, the start test compares a column with itself, which keeps
                // every row whose start is not NULL. With StartDate S it keeps allocations that
                // start at or after S, and EndDate caps the end in the same way.
                dataReader = db.ExecuteReader(CommandType.Text, sQuery);

                while (dataReader.Read())
                {
                    ManualSchedulingReportData objManualSchedulingReportData = new ManualSchedulingReportData();
                    // Stored dates are integers converted through the MRP calendar type.
                    objManualSchedulingReportData.StartDateTime = new FDateTime(Convert.ToInt64(dataReader["StartDateTime"]), MRPGlobal.m_objCalType).DateTime;
                    objManualSchedulingReportData.EndDateTime = new FDateTime(Convert.ToInt64(dataReader["EndDateTime"]), MRPGlobal.m_objCalType).DateTime;
                    objManualSchedulingReportData.WorkCenter = Convert.ToInt32(dataReader["WorkcenterId"]);
                    objManualSchedulingReportData.WorkCenterName = Convert.ToString(dataReader["WorkCenterName"]);
                    objManualSchedulingReportData.ProductName = Convert.ToString(dataReader["ProductName"]);
                    objManualSchedulingReportData.ProductCode = Convert.ToString(dataReader["ProductCode"]);
                    objManualSchedulingReportData.ProductionOrderNo = Convert.ToString(dataReader["sProdOrderNo"]);
                    // Convert.ToInt32 throws OverflowException for a schedule id above
                    // Int32.MaxValue. The catch then returns an empty array for the whole report.
                    objManualSchedulingReportData.ScheduleId = Convert.ToInt32(dataReader["ScheduleId"]);
                    objManualSchedulingReportData.MainProdId = Convert.ToInt32(dataReader["MainProdId"]);
                    objManualSchedulingReportData.ID = Convert.ToInt32(dataReader["ID"]);
                    objManualSchedulingReportData.ParentID = Convert.ToInt32(dataReader["ParentID"]);
                    // lvl, ID and ParentID come from the hierarchy temp table through isnull, so
                    // they are 0 for allocations with no matching production order.
                    objManualSchedulingReportData.lvl = Convert.ToInt32(dataReader["lvl"]);
                    objManualSchedulingReportData.bConfirmed = Convert.ToBoolean(dataReader["bConfirmed"]);
                    objManualSchedulingReportData.iMoldId = Convert.ToInt32(dataReader["iMoldId"]);
                    objManualSchedulingReportData.sMoldName = Convert.ToString(dataReader["MoldName"]);
                    objManualSchedulingReportData.sMoldCode = Convert.ToString(dataReader["MoldCode"]);
                    // iCalender is the calendar of the work center's capacity. A work center with
                    // several capacity calendars yields one report row per calendar, because
                    // cap.iCalender is in the GROUP BY.
                    objManualSchedulingReportData.iCalender = Convert.ToInt32(dataReader["iCalender"]);
                    // This query loads no process name, so the field is set to an empty string
                    // instead of being left null.
                    objManualSchedulingReportData.sProcessName = "";
                    ManualSchedulingReportData.Add(objManualSchedulingReportData);
                }

                dataReader.Close();

                //for each schedule data 
                if (ManualSchedulingReportData != null && ManualSchedulingReportData.Count() > 0)
                {
                    // One extra query per report row loads the time slots of that schedule on that
                    // work center, in start order.
                    for (int i = 0; i < ManualSchedulingReportData.Count(); i++)
                    {
                        // Only the schedule id and the work center key this query. Two report rows
                        // that share both, for example rows split by calendar, therefore load
                        // identical slot arrays.
                        sQuery = string.Format(@"
                        Select iStartDate,iEndDate,fQty,fCapValue from tMrp_AllocDetails{2} 
                        Inner Join vmMrp_WorkCenter on vmMrp_WorkCenter.iMasterId = iWorkCenter And iCategory in (0,1)
                        where iScheduleId = {0} ANd iWorkCenter= {1}  order by iStartDate", ManualSchedulingReportData[i].ScheduleId, ManualSchedulingReportData[i].WorkCenter, sSuffix);

                        // The slot query goes through a DbCommand so that its timeout can be set,
                        // unlike the first report query.
                        dbCommand = db.GetSqlStringCommand(sQuery);
                        // A timeout of 0 means the command waits without limit.
                        dbCommand.CommandTimeout = 0;
                        dataReader = db.ExecuteReader(dbCommand);

                        List<TimeData> arrTimeData = new List<TimeData>();
                        while (dataReader.Read())
                        {
                            TimeData objTimeData = new TimeData();
                            // Each slot keeps FDateTime values built with the shared MRPGlobal
                            // calendar type. The report row's own start and end, by contrast, were
                            // converted to DateTime.
                            objTimeData.dtStart = new FDateTime(Convert.ToInt64(dataReader["iStartDate"]), MRPGlobal.m_objCalType);
                            objTimeData.dtEnd = new FDateTime(Convert.ToInt64(dataReader["iEndDate"]), MRPGlobal.m_objCalType);
                            objTimeData.fQty = Convert.ToDecimal(dataReader["fQty"]);
                            // fCapValue is read as a double here, while fQty is read as a decimal.
                            objTimeData.fCapValue = Convert.ToDouble(dataReader["fCapValue"]);
                            // The material end time starts equal to the slot end.
                            objTimeData.dtEndMat = objTimeData.dtEnd;
                            arrTimeData.Add(objTimeData);
                        }

                        // An allocation group with no slot rows still gets an empty array, not
                        // null.
                        ManualSchedulingReportData[i].arrTimeData = arrTimeData.ToArray();

                        dataReader.Close();
                    }
                }

                // With no matching allocations the loop is skipped and an empty array is returned,
                // the same value the error path returns.
                return ManualSchedulingReportData.ToArray();
            }
            catch (Exception ex)
            {
                // The return value does not tell an error apart from an empty report; only the log
                // records the message.
                FConvert.LogFile(strLogFile, ex.Message);

                return new ManualSchedulingReportData[0];
            }
        }

        /// <summary>
        /// Returns the calendar (ID), work center (LID) and capacity (ParentID) of the first match
        /// for the routing and work center. With no match, the object is returned with default
        /// values. Returns null on error.
        /// </summary>
        public IdNamepair GetProcessingCalender(int iRoutingId, int iWorkCenterId, int iCompanyId)
        {
            try
            {
                // Created before the query so that a routing and work center with no match still
                // return an object, with ID, LID and ParentID left at their defaults.
                IdNamepair objIdNamepair = new IdNamepair();
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);

                // The derived table pairs each work center with every capacity that has a
                // non-empty processing formula, plus that capacity's calendar. These tables take
                // no company suffix. The query has no ORDER BY, so when several capacities match,
                // the SQL does not fix which one the single Read picks.
                string sQuery = string.Format(@"select Cap.iCalender,Cap.iWorkCenter,Cap.iCapcity from mMRP_RoutingHeader
                inner join mMRP_RoutingNodes on mMRP_RoutingHeader.iRoutingId= mMRP_RoutingNodes.iHeaderId
                inner join mMRP_RoutingNodesDetails on mMRP_RoutingNodes.iBodyId=mMRP_RoutingNodesDetails.iBodyId
                inner join 
                (select  distinct vmMrp_WorkCenter.iMasterId iWorkCenter, Wcap.iCapcity,vMrp_Capacity.iCalender 
                from vmMrp_WorkCenter
                inner join muMrp_WorkCenter_Capacity_Details Wcap on vmMrp_WorkCenter.iMasterId=Wcap.iMasterId and ISNULL(sProcessingformula,N'')<>N''
                inner join vMrp_Capacity on vMrp_Capacity.iMasterId=Wcap.iCapcity) Cap
                on Cap.iWorkCenter=mMRP_RoutingNodesDetails.iWorkCenterId
                where iRoutingId={0} and mMRP_RoutingNodesDetails.iWorkCenterId={1}", iRoutingId, iWorkCenterId);

                IDataReader drDetail = db.ExecuteReader(CommandType.Text, sQuery);

                // Only the first row is read, and the rest are discarded when the reader closes.
                if (drDetail.Read())
                {
                    objIdNamepair.ID = Convert.ToInt32(drDetail["iCalender"]);
                    objIdNamepair.LID = Convert.ToInt32(drDetail["iWorkCenter"]);
                    objIdNamepair.ParentID = Convert.ToInt32(drDetail["iCapcity"]);
                }
                drDetail.Close();
                return objIdNamepair;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);

                // Returning null on error, rather than the defaults object returned on no match,
                // lets a caller tell the two cases apart.
                return null;
            }
        }

        /// <summary>
        /// Reads one mold. The sProductName column holds a product id and is converted to an int.
        /// An unknown mold returns an object with defaults, and an error returns null.
        /// </summary>
        public MoldData GetModldData(int iMoldId, int iCompanyId)
        {
            // Allocated before the try, so an unknown mold id returns this object with default
            // fields.
            MoldData objMoldData = new MoldData();
            try
            {

                Database db = DatabaseWrapper.GetDatabase(iCompanyId);

                // The mold table is read without a company suffix, and iMoldId is an int formatted
                // straight into the text.
                string sQuery = string.Format(@"select iMasterId, sProductName,Cavity,CycleTime from muMRP_Mold where iMasterId={0}", iMoldId);

                IDataReader drDetail = db.ExecuteReader(CommandType.Text, sQuery);

                if (drDetail.Read())
                {
                    objMoldData.iMoldId = Convert.ToInt32(drDetail["iMasterId"]);
                    objMoldData.iProductId = Convert.ToInt32(drDetail["sProductName"]);
                    objMoldData.iCavity = Convert.ToInt32(drDetail["Cavity"]);
                    objMoldData.dCycleTime = Convert.ToDecimal(drDetail["CycleTime"]);
                }
                drDetail.Close();
                return objMoldData;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Removes a schedule and clears it from the order. This is allowed only while iOrderStatus
        /// is below 2. Otherwise the method returns false with a message.
        /// </summary>
        public bool DeleteScheduleAndUpdatePO(long iScheduleId, long iProductionOrderId, int iCompanyId, ref string sError)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                string sQuery = string.Empty;
                // The count is 1 only for an existing order with a status below 2. An unknown
                // order id also counts 0 and gets the released message.
                sQuery = string.Format(@"select Count(*) from tMrp_ProdOrder{0} where iProdOrderId = {1} and iOrderStatus < 2", FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                DbCommand dbCommand = db.GetSqlStringCommand(sQuery);
                // COUNT(*) always returns a value, so ExecuteScalar never yields DBNull here.
                int iRes = Convert.ToInt32(db.ExecuteScalar(dbCommand));
                if (iRes > 0)
                {

                    // Details are deleted before the header in the same batch.
                    sQuery = string.Format(@"delete from tMrp_AllocDetails{0} where iScheduleId = {1}
                              delete from tMrp_AllocHeader{2} where iScheduleId = {3}", FConvert.GetSuffix(iCompanyId), iScheduleId, FConvert.GetSuffix(iCompanyId), iScheduleId);
                    dbCommand = db.GetSqlStringCommand(sQuery);
                    // For a batch, ExecuteNonQuery reports the rows affected by both deletes
                    // together, so a schedule with details but no header still counts as deleted.
                    int iResult = db.ExecuteNonQuery(dbCommand);
                    // The order's iScheduleId is reset only when the delete affected rows. The
                    // method returns true even when nothing was deleted.
                    if (iResult > 0)
                    {
                        // Clears the order's link to the deleted schedule. The affected-row count
                        // of this update is not checked.
                        sQuery = string.Format(@"update tMrp_ProdOrder{0}  set iScheduleId=0 where iProdOrderId={1} ", FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                        dbCommand = db.GetSqlStringCommand(sQuery);
                        iResult = db.ExecuteNonQuery(dbCommand);
                    }
                }
                else
                {
                    FConvert.LogFile(strLogFile, "Production Order Released Cannot Delete Schedule.");
                    // The same text goes to the log and to sError.
                    sError = "Production Order Released Cannot Delete Schedule.";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {

                // The exception path logs the message but leaves sError unchanged, so a caller
                // sees false with no message.
                FConvert.LogFile(strLogFile, ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Checks that every sub-order in the hierarchy is scheduled. On failure, bStatus is false
        /// and the list holds all orders at the level of the first unscheduled one. On success,
        /// iMaxEndDate is the latest allocation end among the level-1 orders, or 0. An exception
        /// also sets bStatus to true.
        /// </summary>
        public POHeirachyDataStatus LoadProductionOrdersHeirachySchedulesStatus(long iProductionOrderId, int iCompanyId)
        {
            // Created before the try so the catch can still set sError and bStatus on it.
            POHeirachyDataStatus objPOHeirachyDataStatus = new POHeirachyDataStatus();
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);

                string sQuery = string.Empty;

                // Here the hierarchy function takes a single order id as a numeric argument,
                // whereas the manual-plan queries pass a quoted id list. Outsourced rows are left
                // out, so they are never checked for a schedule.
                sQuery = string.Format(@"select Master_Id,lvl,ProductCode,ProductName,ProductionOrderNo from dbo.fMrp_GetCompleteProductionHierarchy{0}({1})  where bOutSource=0 ", FConvert.GetSuffix(iCompanyId), iProductionOrderId);

                DbCommand dbCommand = db.GetSqlStringCommand(sQuery);

                IDataReader dataReader = db.ExecuteReader(dbCommand);

                POHeirachyData objPOHeirachyData;

                List<POHeirachyData> lstPOHeirachyData = new List<POHeirachyData>();
                
                while (dataReader.Read())
                {
                    objPOHeirachyData = new POHeirachyData();
                    objPOHeirachyData.iProductionOrderId = Convert.ToInt64(dataReader["Master_Id"]);
                    objPOHeirachyData.level = Convert.ToInt32(dataReader["lvl"]);
                    objPOHeirachyData.ProductName = Convert.ToString(dataReader["ProductName"]);
                    objPOHeirachyData.ProductCode = Convert.ToString(dataReader["ProductCode"]);
                    objPOHeirachyData.ProductionOrderNo = Convert.ToString(dataReader["ProductionOrderNo"]);
                    lstPOHeirachyData.Add(objPOHeirachyData);
                }
                dataReader.Close();

                // The deepest level is checked first, so the reported gap is the lowest
                // unscheduled level. The root order itself is never counted as a gap.
                lstPOHeirachyData = lstPOHeirachyData.OrderByDescending(p => p.level).ToList();
                int iIndex = -1;
                for(int i =0;i< lstPOHeirachyData.Count;i++)
                {
                    // Runs one scalar query per hierarchy row, starting from the deepest level.
                    // ExecuteScalar yields null when the order row does not exist, and
                    // Convert.ToInt64 turns null into 0, so a missing order counts as unscheduled.
                    sQuery = string.Format(@"select ISNULL(iScheduleId,0) iScheduleId from tMrp_ProdOrder{0} where iProdOrderId={1}",FConvert.GetSuffix(iCompanyId),lstPOHeirachyData[i].iProductionOrderId);
                    dbCommand = db.GetSqlStringCommand(sQuery);
                    long iScheduleId = Convert.ToInt64(db.ExecuteScalar(dbCommand));

                    // Example: for root 10 with child 11 at level 1 and grandchild 12 at level 2,
                    // order 12 is checked first, and the loop stops there if 12 has no schedule.
                    if(iScheduleId ==0 && lstPOHeirachyData[i].iProductionOrderId != iProductionOrderId)
                    {
                        iIndex = i;
                        break;
                    }
                }

                if (iIndex >-1)
                {
                    List<POHeirachyData> lstPODataWithLevel = new List<POHeirachyData>();
                    // Example: the sorted levels are 2, 2, 1 and the first unscheduled row is at
                    // level 2. The result then holds both level-2 rows, scheduled or not.
                    lstPODataWithLevel = lstPOHeirachyData.Where(p => p.level == lstPOHeirachyData[iIndex].level).ToList();
                    objPOHeirachyDataStatus.lstPOHeirachyData = lstPODataWithLevel;
                    objPOHeirachyDataStatus.bStatus = false;
                    return objPOHeirachyDataStatus;
                }
                else
                {
                    // The end date is taken only from level-1 orders.
                    long[] arrProdOrders = lstPOHeirachyData.Where(p => p.level == 1).Select(p => p.iProductionOrderId).ToArray();

                    if (arrProdOrders.Length > 0)
                    {
                        // string.Join gives text such as "11,14" for the IN list. The length check
                        // above keeps the list from being empty, since an empty IN list is invalid
                        // SQL.
                        string sProdOrders = string.Join(",", arrProdOrders);
                        // Only allocations of schedules linked to those orders count, and isnull
                        // turns the case of no allocation at all into 0.
                        sQuery = string.Format(@"select isnull(max(details.iEndDate),0) iMaxEndDate from tMrp_AllocHeader{0} header
                                    inner join tMrp_AllocDetails{1} details on header.iScheduleId=details.iScheduleId
                                    inner join tMrp_ProdOrder{2} ProdOrder on ProdOrder.iScheduleId=header.iScheduleId
                                    where iProdOrderId in ({3})", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), sProdOrders);

                        dbCommand = db.GetSqlStringCommand(sQuery);
                        objPOHeirachyDataStatus.iMaxEndDate = Convert.ToInt64(db.ExecuteScalar(dbCommand));
                    }
                    else
                    {
                        objPOHeirachyDataStatus.iMaxEndDate = 0;
                    }
                    objPOHeirachyDataStatus.bStatus = true;
                    return objPOHeirachyDataStatus;
                }
            }
            catch (Exception ex)
            {
                objPOHeirachyDataStatus.bStatus = true;
                objPOHeirachyDataStatus.sError = ex.Message;

                FConvert.LogFile(strLogFile, ex.Message);
                return objPOHeirachyDataStatus;
            }
        }

        /// <summary>
        /// Lists every mold linked to the product, with each machine (work center) it is linked to.
        /// Returns null on error.
        /// </summary>
        public List<MoldData> GetMoldAndWorkCenterData(int iProductId, int iCompanyId)
        {
            List<MoldData> objMoldData = new List<MoldData>();
            try
            {

                Database db = DatabaseWrapper.GetDatabase(iCompanyId);

                // distinct removes duplicate mold and machine pairs, so each mold appears once per
                // machine it is linked to. vmMrp_Mold.sProductName holds the product id that
                // iProductId is compared with.
                string sQuery = string.Format(@"select distinct MoldMasterDet.MasterLink iMachine, vmMrp_Mold.iMasterId MoldId,vmMrp_Mold.sProductName,
                vmMrp_Mold.Cavity,vmMrp_Mold.CycleTime from vmMrp_Mold  
                inner join muMrp_Mold_MasterLink_Details MoldMasterDet on 
                vmMrp_Mold.iMasterId=MoldMasterDet.iMasterId
                where vmMrp_Mold.sProductName={0}", iProductId);

                IDataReader drDetail = db.ExecuteReader(CommandType.Text, sQuery);

                while (drDetail.Read())
                {
                    MoldData objMold = new MoldData();

                    objMold.iMoldId = Convert.ToInt32(drDetail["MoldId"]);
                    // This column holds the same product id used in the filter, so every item
                    // carries iProductId unchanged.
                    objMold.iProductId = Convert.ToInt32(drDetail["sProductName"]);
                    objMold.iWorkCenterId = Convert.ToInt32(drDetail["iMachine"]);
                    objMold.iCavity = Convert.ToInt32(drDetail["Cavity"]);
                    objMold.dCycleTime = Convert.ToDecimal(drDetail["CycleTime"]);

                    objMoldData.Add(objMold);

                }
                drDetail.Close();

                // A product with no linked molds yields an empty list, while an error yields null.
                return objMoldData;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Counts the mold's allocations whose half-open span [iStartDate, iEndDate) contains the
        /// requested start or the requested end, or that start inside the requested range.
        /// Returns -1 on error.
        /// </summary>
        public int GetExistanceOfMoldAvailability(int iMoldId,long iStartDate,long iEndDate,int iCompanyId)
        {
            try
            {

                Database db = DatabaseWrapper.GetDatabase(iCompanyId);

                // Example with an existing allocation [10, 20): a request from 20 to 30 fails all
                // three tests and counts 0, so back-to-back use passes. A request from 5 to 10
                // counts 1, because its end equals the existing start and the second test uses >=.
                string sQuery = string.Format(@"declare @istartdate bigint={2},@iEndate bigint ={3}
                select COUNT(*) from tMrp_AllocDetails{0} where iMoldId={1} and
                ((@istartdate >= iStartDate and @istartdate<iEndDate) or (@iEndate >= iStartDate and @iEndate<iEndDate)
                or (iStartDate >= @istartdate and iStartDate < @iEndate))", FConvert.GetSuffix(iCompanyId), iMoldId, iStartDate,iEndDate);

                int iCount = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, sQuery));

                // 0 means no allocation of the mold clashes with the range. A positive value is
                // the number of clashing allocation rows, and -1 is returned only on error.
                return iCount;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);

                return -1;
            }
        }

        /// <summary>
        /// Like GetProductionOrders, but it runs one hierarchy query per main order due in the
        /// range. It keeps orders with a status below 3, applies no produced-quantity filter, and
        /// adds the work-center name.
        /// </summary>
        public List<ProductionPlanManualPO> GetProductionOrdersCapacityPlanning(int iOrderStartDt, int iOrderEndDt,  int iCompanyId, ref string sError)
        {
            // As in GetProductionOrders, the database and suffix are fetched outside the try, so
            // failures there propagate to the caller.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string sQuery = String.Empty;
            string sSuffix = FConvert.GetSuffix(iCompanyId);
            List<ProductionPlanManualPO> objProductionPlanManualPOs = new List<ProductionPlanManualPO>();
            
            try
            {
                var lstMainProductionOrders = new List<long>();

                // This query reads only the order header, so each main order due in the range
                // appears once. There is no status, MRP or produced-quantity filter at this stage.
                sQuery = string.Format(@"select iProdOrderId,iRoutingId from tMrp_ProdOrder{0} where iDueDate >0 and iMainProdId=0 --and isnull(iScheduleId,0) =0 and iOrderStatus in (0,1) 
                            and ( iDueDate between {1} and {2})", sSuffix,iOrderStartDt,iOrderEndDt);

                IDataReader drMainProductionOrder = db.ExecuteReader(CommandType.Text, sQuery);

                while (drMainProductionOrder.Read())
                {
                    lstMainProductionOrders.Add(Convert.ToInt64(drMainProductionOrder[0]));
                }
                drMainProductionOrder.Close();

                ProductionPlanManualPO objProductionPlanManualPO = null;
                // Runs one hierarchy query per main order. Rows from all of them go into one list
                // before the final de-duplication.
                for (int i = 0; i < lstMainProductionOrders.Count; i++)
                {             
                   
                        // The outer Format runs with no arguments and parses the text again, so
                        // the text must contain no braces. The hierarchy function gets the order
                        // id as a bare number. If no product field links to the clubbing tag, the
                        // column variable stays '', the built statement names no column, and EXEC
                        // fails, sending control to the catch. The schedule subquery yields one
                        // row per work center, so a schedule spread over two work centers doubles
                        // that order's rows.
                        sQuery = string.Format(String.Format(@"
                    declare @sItemLinkColumnName varchar(max) = '',@ItemLinkTableName varchar(max) = ''
                    select @ItemLinkTableName = sTableName,@sItemLinkColumnName=sFieldName from cCore_MasterTabs 
                    inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                    inner join cCore_MasterFields  on cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                    where cCore_MasterTabs.iMasterId = 2 and cCore_MasterFields.iLinkMasterId = (select iClubbingOfProductBasedOnTag from cMRP_Preferences)

                    declare @strQuery varchar(max)=''
                    set @strQuery ='select DENSE_RANK() OVER (ORDER BY mMRP_RoutingNodes.iBodyId) AS DenseRank , 
                    Master_Id iProductionOrderId,mMRP_RoutingNodes.iProcessId,vmCore_Product.iMasterId iProcessProductId,heirachy.iVaraintId, ProductionOrderNo,Quantity,
                    MaterialID,MainProdID,heirachy.bBackFlush,heirachy.iWareHouseID,PORefOrderNo,ProductName,ProductCode,
                    Duedate,sProcessName,lvl iLevel,mMRP_RoutingNodes.iBodyId iLevelProcess,
                    vmCore_Product.sName ProcessOutName,vmCore_Product.sCode ProcessOutCode,mMRP_RoutingOutput.iType,case when svalue='''' then 100 else  ISNULL(svalue,100) end CostPercent,
                    mMRP_RoutingHeader.iRoutingId,mMRP_RoutingHeader.sCode RoutingCode,iOrderStartDt,iOrderEndDt,DueDate,
                    isnull(ProdOrder.iScheduleId,0) iScheduleId ,isnull(schedule.iStartDate,0) iStartDate,isnull(schedule.iEndDate,0) iEndDate,isnull(schedule.fcapValue,0) fcapValue,
                    isnull(schedule.sWorkCenter,'''') sWorkCenter,
                    isnull( vmCore_Product.'+@sItemLinkColumnName+',0) ProfileId,isnull(vmCore_Product.'+@sItemLinkColumnName+'Name,'''') ProfileName
                    from fMrp_GetCompleteProductionHierarchy{0}({1})  heirachy
                    inner join tMrp_ProdOrder{2} ProdOrder  on  ProdOrder.iProdOrderId=heirachy.Master_Id
                    inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=ProdOrder.iRoutingId and isnull(bBOMProcess,0)=0
                    inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=mMRP_RoutingHeader.iRoutingId
                    inner join mMRP_RoutingOutput on mMRP_RoutingOutput.iBodyId=mMRP_RoutingNodes.iBodyId
                    inner join vmCore_Product on vmCore_Product.iMasterId=mMRP_RoutingOutput.iProductId
                    left join (select MIN(iStartDate) iStartDate,max(iEndDate) iEndDate,sum(fcapValue) fcapValue,
			                    iScheduleId,iWorkCenter,vMrp_WorkCenter.sName sWorkCenter,isnull(fMinCapacity,0) fMinCapacity,isnull(fMaxCapacity,0) fMaxCapacity  from tMrp_AllocDetails{3}
			                    inner join vMrp_WorkCenter on vMrp_WorkCenter.iMasterId=tMrp_AllocDetails{4}.iWorkCenter
			                    group by iScheduleId,iWorkCenter,vMrp_WorkCenter.sName,isnull(fMinCapacity,0),isnull(fMaxCapacity,0) )
                    schedule on schedule.iScheduleId=ProdOrder.iScheduleId
                    Where 
                    --vmCore_Product.'+@sItemLinkColumnName+'>0 and 
                    ProdOrder.iOrderStatus<3
                    order by iLevel asc,mMRP_RoutingNodes.iBodyId desc'
                    --print @strQuery
                    exec(@strQuery)", sSuffix, lstMainProductionOrders[i], sSuffix, sSuffix, sSuffix));

                    IDataReader dataReader = db.ExecuteReader(CommandType.Text, sQuery);
                    while (dataReader.Read())
                    {
                        objProductionPlanManualPO = new ProductionPlanManualPO();
                        objProductionPlanManualPO.DenseRank = Convert.ToInt32(dataReader["DenseRank"]);
                        objProductionPlanManualPO.iProductionOrderId = Convert.ToInt32(dataReader["iProductionOrderId"]);
                        objProductionPlanManualPO.iProcessId = Convert.ToInt32(dataReader["iProcessId"]);
                        objProductionPlanManualPO.iVaraintId = Convert.ToInt32(dataReader["iVaraintId"]);
                        objProductionPlanManualPO.ProductionOrderNo = Convert.ToString(dataReader["ProductionOrderNo"]);
                        objProductionPlanManualPO.Quantity = Convert.ToDecimal(dataReader["Quantity"]);
                        objProductionPlanManualPO.MaterialID = Convert.ToInt32(dataReader["MaterialID"]);
                        objProductionPlanManualPO.MainProdID = Convert.ToInt32(dataReader["MainProdID"]);
                        objProductionPlanManualPO.bBackFlush = Convert.ToBoolean(dataReader["bBackFlush"]);
                        objProductionPlanManualPO.iWareHouseID = Convert.ToInt32(dataReader["iWareHouseID"]);
                        objProductionPlanManualPO.PORefOrderNo = Convert.ToString(dataReader["PORefOrderNo"]);
                        objProductionPlanManualPO.ProductName = Convert.ToString(dataReader["ProductName"]);
                        objProductionPlanManualPO.ProductCode = Convert.ToString(dataReader["ProductCode"]);
                        objProductionPlanManualPO.sProcessName = Convert.ToString(dataReader["sProcessName"]);
                        objProductionPlanManualPO.iLevel = Convert.ToInt32(dataReader["iLevel"]);
                        objProductionPlanManualPO.iLevelProcess = Convert.ToInt32(dataReader["iLevelProcess"]);
                        objProductionPlanManualPO.ProcessOutName = Convert.ToString(dataReader["ProcessOutName"]);
                        objProductionPlanManualPO.ProcessOutCode = Convert.ToString(dataReader["ProcessOutCode"]);
                        objProductionPlanManualPO.iType = Convert.ToInt32(dataReader["iType"]);
                        objProductionPlanManualPO.iProcessProductId = Convert.ToInt32(dataReader["iProcessProductId"]);
                        objProductionPlanManualPO.dCostPercent = Convert.ToDecimal(dataReader["CostPercent"]);
                        objProductionPlanManualPO.iRoutingId = Convert.ToInt32(dataReader["iRoutingId"]);
                        objProductionPlanManualPO.RoutingCode = Convert.ToString(dataReader["RoutingCode"]);
                        objProductionPlanManualPO.iOrderStartDt = Convert.ToInt64(dataReader["iOrderStartDt"]);
                        objProductionPlanManualPO.iOrderEndDt = Convert.ToInt64(dataReader["iOrderEndDt"]);
                        objProductionPlanManualPO.iScheduleId = Convert.ToInt64(dataReader["iScheduleId"]);
                        // ProfileId and ProfileName come from the product column named at run time
                        // and its Name column. They read 0 and '' when that column is NULL.
                        objProductionPlanManualPO.iProfileId = Convert.ToInt32(dataReader["ProfileId"]);
                        objProductionPlanManualPO.sProfileName = Convert.ToString(dataReader["ProfileName"]);

                        if (objProductionPlanManualPO.iScheduleId == 0)
                        {
                            // The due-date lookup here keys on the current main order id instead
                            // of the row's own id.
                            int count = objProductionPlanManualPOs.Where(p => p.iProductionOrderId == lstMainProductionOrders[i] || p.MainProdID == lstMainProductionOrders[i]).Count();
                            if (count > 0)
                                objProductionPlanManualPO.Duedate = objProductionPlanManualPOs.Where(p => p.iProductionOrderId == lstMainProductionOrders[i]).Select(p => p.Duedate).FirstOrDefault();
                            else
                                objProductionPlanManualPO.Duedate = Convert.ToInt32(dataReader["Duedate"]);
                        }
                        else
                        {
                            objProductionPlanManualPO.Duedate = Convert.ToInt32(dataReader["Duedate"]);
                        }


                        objProductionPlanManualPO.iSchStartDt = Convert.ToInt64(dataReader["iStartDate"]);
                        objProductionPlanManualPO.iSchEndtDt = Convert.ToInt64(dataReader["iEndDate"]);
                        objProductionPlanManualPO.fCapValue = Convert.ToDecimal(dataReader["fcapValue"]);
                        // sWorkCenter is the work-center name from the schedule subquery. Rows are
                        // de-duplicated by order id, so when a schedule spans several work
                        // centers, only the first row's name survives.
                        objProductionPlanManualPO.sWorkCenter = Convert.ToString(dataReader["sWorkCenter"]);
                        objProductionPlanManualPOs.Add(objProductionPlanManualPO);
                    }
                    dataReader.Close();
                }

                // Keeps the first row per order id across all main orders. If the same order id
                // comes back under two main orders, the row from the earlier main order wins.
                objProductionPlanManualPOs = objProductionPlanManualPOs.GroupBy(p => p.iProductionOrderId).Select(g => g.First()).ToList();

                return objProductionPlanManualPOs;
            }
            catch (Exception ex)
            {
                // sError and the log receive the message, and the rows mapped so far are returned
                // without de-duplication.
                sError = ex.Message;
                FConvert.LogFile(strLogFile, ex.Message);

                return objProductionPlanManualPOs;
            }
        }

        /// <summary>
        /// Returns false as soon as one allocated slot is below its work center's minimum capacity.
        /// An order with no allocations returns true.
        /// </summary>
        public bool VerifyMinCapacititiesOfProductionOrder(long iProductionOrder,int iCompanyId )
        {
            // AdvanceScheduling provides CalculateAlternateQty, which converts each summed slot
            // quantity before it is compared with the minimum.
            AdvanceScheduling objAdvScheduling = new AdvanceScheduling();
            List<WorkCenterInfo> lstWorkCenters = new List<WorkCenterInfo>();
           
            string sSuffix = FConvert.GetSuffix(iCompanyId);

            Database db = null;
            // There is no try block, so database and conversion errors propagate to the caller.
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            // Grouping turns the order's allocation details into one row per work center, capacity
            // pair, variant and exact start and end slot. The outer Format has no arguments and
            // only parses the text again.
            string sQuery = string.Format(String.Format(@"select iWorkCenter,fMinCapacity,fMaxCapacity,allDetails.iStartDate,allDetails.iEndDate,iVaraintId from tMrp_ProdOrder{0} ProdOrder
                                            inner join tMrp_AllocDetails{1} allDetails on ProdOrder.iScheduleId=allDetails.iScheduleId
                                            inner join muMrp_WorkCenter on muMrp_WorkCenter.iMasterId=allDetails.iWorkCenter
                                            where iProdOrderId={2}
                                            group by iWorkCenter,fMinCapacity,fMaxCapacity,iVaraintId,allDetails.iStartDate,allDetails.iEndDate", sSuffix,sSuffix, iProductionOrder));

            IDataReader dataReader = db.ExecuteReader(CommandType.Text, sQuery);

            WorkCenterInfo objWrkcntr;

            while (dataReader.Read())
            {
                objWrkcntr = new WorkCenterInfo();
                objWrkcntr.iWorkCenterId = Convert.ToInt32(dataReader["iWorkCenter"]);
                objWrkcntr.dMinCapacity = Convert.ToDecimal(dataReader["fMinCapacity"]);
                objWrkcntr.dMaxCapacity = Convert.ToDecimal(dataReader["fMaxCapacity"]);
                objWrkcntr.iStartDate = Convert.ToInt64(dataReader["iStartDate"]);
                objWrkcntr.iEndDate = Convert.ToInt64(dataReader["iEndDate"]);
                objWrkcntr.iVaraintId = Convert.ToInt32(dataReader["iVaraintId"]);

                lstWorkCenters.Add(objWrkcntr);
            }
            dataReader.Close();

            // Each slot costs one extra scalar query, and the loop stops at the first slot that
            // falls below the minimum.
            for(int i=0;i<lstWorkCenters.Count;i++)
            {
                // The quantity sums every allocation on that work center with the exact same start
                // and end, including those of other orders that share the slot.
                sQuery = string.Format(@"select SUM(fQty) fQuantity from 
                    tMrp_AllocDetails{0} where iWorkCenter={1} and iStartDate={2} and iEndDate={3}",sSuffix,lstWorkCenters[i].iWorkCenterId,lstWorkCenters[i].iStartDate,lstWorkCenters[i].iEndDate);

                // SUM returns NULL only when every fQty in the slot is NULL. Convert.ToDecimal
                // then throws on DBNull.
                decimal fProcessQty = Convert.ToDecimal(db.ExecuteScalar(CommandType.Text, sQuery));

                // The summed quantity is converted through the variant's alternate quantity before
                // the comparison.
                decimal fQty = objAdvScheduling.CalculateAlternateQty(db, fProcessQty, lstWorkCenters[i].iVaraintId, 0);

                // Math.Round defaults to banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
                decimal dTemp = Math.Round(fQty);

                // Example: with a minimum of 3, a converted quantity of 2.5 rounds to 2 and fails,
                // while 3.5 rounds to 4 and passes.
                if (dTemp >= lstWorkCenters[i].dMinCapacity)
                {

                }
                else
                {
                    return false;
                }
            }

            // Reached when every slot meets its minimum, including when the order has no
            // allocations at all.
            return true;
        }

        /// <summary>
        /// Returns the work centers common to every given routing. INTERSECT keeps only rows
        /// present in each routing's set.
        /// </summary>
        public WorkCenterInfo[] GetWorkcenterBYRouting(int[] arrRouting,int iCompanyId)
        {
            Database db = null;
            // There is no try block, so errors reach the caller.
            db = DatabaseWrapper.GetDatabase(iCompanyId);

            List<WorkCenterInfo> lstWorkCenter = new List<WorkCenterInfo>();
            
            string sQuery = string.Empty;

            // Example: routings 7 and 9 give "select ... iHeaderId =7 INTERSECT select ...
            // iHeaderId =9". INTERSECT compares all four columns and returns distinct rows, so
            // each work center appears once. With a single routing there is no INTERSECT, and one
            // row is returned per routing-node assignment.
            for (int i = 0; i < arrRouting.Length; i++)
            {
                sQuery = sQuery + string.Format(@"Select WC.iMasterId iWorkCenter,WC.sName,fMinCapacity,fMaxCapacity
                        From mMRP_RoutingNodesDetails RND Inner Join mMRP_RoutingNodes RN On  RND.iBodyId=RN.iBodyId  
                        inner join vmMrp_WorkCenter WC On RND.iWorkCenterId = WC.iMasterId
                        Where RND.iBodyId in (Select iBodyId From mMRP_RoutingNodes
                        Where  iHeaderId ={0})", arrRouting[i]);

                // The separator is placed only between selects, never after the last one.
                if (i < arrRouting.Length - 1)
                {
                    sQuery = sQuery + " INTERSECT ";
                }
            }
            IDataReader dataReader = db.ExecuteReader(CommandType.Text, sQuery);
            while (dataReader.Read())
            {
                WorkCenterInfo objWorkcenter = new WorkCenterInfo();
                objWorkcenter.iWorkCenterId = Convert.ToInt32(dataReader["iWorkCenter"]);
                objWorkcenter.dMinCapacity = Convert.ToDecimal(dataReader["fMinCapacity"]);
                objWorkcenter.dMaxCapacity = Convert.ToDecimal(dataReader["fMaxCapacity"]);
                lstWorkCenter.Add(objWorkcenter);
            }
            dataReader.Close();
            return lstWorkCenter.ToArray();
        }

        /// <summary>
        /// Maximum output the order can produce given its least-planned level-1 sub-order. The
        /// fraction is the minimum planned quantity divided by that item's BOM input quantity, and
        /// it is then multiplied by the main output quantity. Example: planned 40, input 4 and
        /// output 2 give 40 / 4 * 2 = 20. Without a BOM match the result is 0 or null.
        /// </summary>
        public decimal GetMaxAllowedQuanity(long iProductionOrderId,int iVarientId,int iCompanyId)
        {
            Database db = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            decimal fMaxAllowedQty = 0;
            string sQuery = string.Empty;
            // The batch picks the level-1 sub-order with the smallest total allocated quantity,
            // divides that quantity by the item's input quantity in the variant's BOM, and
            // multiplies the result by the main-output quantity. The inner joins mean only
            // sub-orders that have allocations take part, so an unscheduled sub-order does not
            // pull the minimum to 0. When no sub-order has allocations, @MinPlannedQty and @iItem
            // stay 0.
            sQuery = string.Format(@"declare @MinPlannedQty decimal(16,9) = 0,@QuantityFraction decimal(16,9) = 0,@iItem BigInt = 0,@iVarientId int = {0},@iproductionOrderId Bigint = {1}
                        Select top 1 @MinPlannedQty = isnull(dPlannedQty,0),@iItem = isnull(iItem,0)  
                        from (select isnull(sum(details.fQty),0) dPlannedQty,ProdOrderBody.iItem from tMrp_AllocHeader{2} header
                        inner join tMrp_AllocDetails{3} details on header.iScheduleId=details.iScheduleId
                        inner join tMrp_ProdOrder{4} ProdOrder on ProdOrder.iScheduleId=header.iScheduleId
                        inner join tMrp_ProdOrderBody{5} ProdOrderBody on ProdOrderBody.iProdOrderId = ProdOrder.iProdOrderId
                        where ProdOrder.iProdOrderId in (select Master_Id from dbo.fMrp_GetCompleteProductionHierarchy{6}(@iproductionOrderId)  where lvl = 1)
                        group by ProdOrder.iProdOrderId,ProdOrderBody.iItem)temp
                        order by dPlannedQty asc

                        --print @MinPlannedQty
                        select @QuantityFraction=(@MinPlannedQty/fQty)  from mMRP_BOMBody where iVariantId = @iVarientId and iProductId = @iItem

                        --print @QuantityFraction
                        select (@QuantityFraction*fQty) QtyAllowed from mMRP_BOMBody where iVariantId = @iVarientId and bMainOutPut = 1
                        ", iVarientId, iProductionOrderId, FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId));

            // ExecuteScalar reads the first row of the first result set, which is the final
            // select, because the earlier selects only assign variables. Convert.ToDecimal returns
            // 0 for a null result, as when no main-output row exists.
            fMaxAllowedQty = Convert.ToDecimal(db.ExecuteScalar(CommandType.Text, sQuery));

            return fMaxAllowedQty;
        }

        /// <summary>
        /// Lists products of type 4 with default replenishment 1. MaxQuantity is always 0 here.
        /// </summary>
        public List<ProductProfit> GetProductProfitList(int iCompanyId)
        {
            Database db = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            List<ProductProfit> arrProductManualPO = new List<ProductProfit>();
            string sQuery = string.Empty;
            // The product view is read without a company suffix or parameters, and the method has
            // no try block, so errors propagate.
            sQuery = @"select iMasterId iProductId,sName sProductName,sCode sProductCode,iCategory,iCategoryName,
                        fProfit ProfitPercentage,0 MaxQuantity from vmCore_Product 
                        where iProductType=4 and iDefaultReplenishment = 1";

            IDataReader dataReader = db.ExecuteReader(CommandType.Text, sQuery);

            while (dataReader.Read())
            {
                ProductProfit objProductionPlanManualPO = new ProductProfit();

                objProductionPlanManualPO.iProductId = Convert.ToInt32(dataReader["iProductId"]);
                objProductionPlanManualPO.sProductName = Convert.ToString(dataReader["sProductName"]);
                objProductionPlanManualPO.sProductCode = Convert.ToString(dataReader["sProductCode"]);
                objProductionPlanManualPO.iItemCategory = Convert.ToInt32(dataReader["iCategory"]);
                objProductionPlanManualPO.iItemCategoryName = Convert.ToString(dataReader["iCategoryName"]);
                objProductionPlanManualPO.fProfitPercentage = Convert.ToDecimal(dataReader["ProfitPercentage"]);
                objProductionPlanManualPO.fMaxQuantity = Convert.ToDecimal(dataReader["MaxQuantity"]);
                arrProductManualPO.Add(objProductionPlanManualPO);
            }
            dataReader.Close();

            return arrProductManualPO;
        }

        /// <summary>
        /// Sets or clears bCancelled with one update per order and always returns true.
        /// </summary>
        public bool UpdateProductionOrders(List<long> arrProductionOrders,bool bCancel, int iCompanyId)
        {
            Database db = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            string sQuery = string.Empty;

            for(int i =0;i< arrProductionOrders.Count;i++)
            {
                // Example: bCancel true and order 42 give "update tMrp_ProdOrder plus the suffix,
                // set bCancelled=1 where iProdOrderId=42". Each order runs as a separate command
                // with no transaction. An exception partway through leaves the earlier updates
                // applied and reaches the caller.
                sQuery = string.Format(@"update tMrp_ProdOrder{2} set bCancelled={1} where iProdOrderId={0}",arrProductionOrders[i],bCancel?1:0,FConvert.GetSuffix(iCompanyId));
                db.ExecuteNonQuery(CommandType.Text, sQuery);
            }
            
            // An empty list runs no statement and still returns true.
            return true;
        }

        /// <summary>
        /// Explodes the BOM, then fills in each producible row's default routing. Only the order id
        /// and number, product, variant, actual quantity, trial flag and company are passed on to
        /// the explosion. If the explosion returns null, the Count call throws, the exception is
        /// logged, and null is returned.
        /// </summary>
        public List<MRPPOExplodeBOM> MRPGetBOMExplodedWithAlternative(long iProductionOrderId, string sProductionOrderNo, int iProductID, int iVariantID, decimal iQty, decimal dActualQty, long iLevel, bool AlternateFlag, int iParentId, int iChildId, int dtBOMDate, bool blnConsiderDate, bool bTrial, int iCompanyID)
        {
            Database db;
            // A new command is created for each exploded row that has a variant.
            DbCommand dcmd = null;
            List<MRPPOExplodeBOM> arrPURAll = new List<MRPPOExplodeBOM>();
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompanyID);
                // bTrial becomes the 1 or 0 that the SQL assigns to a BIT variable.
                arrPURAll = GetBOMExplodedData(iProductionOrderId, sProductionOrderNo, iProductID, iVariantID, dActualQty, bTrial ? 1 : 0, iCompanyID);

                for (int i = 0; i < arrPURAll.Count; i++)
                {
                    // Rows without a variant keep whatever iRoutingId the explosion set, which is
                    // 0 for service rows reclassified as raw material.
                    if (arrPURAll[i].iVariantId > 0)
                    {
                        // This takes the highest routing id among the default routings of the
                        // variant, and 0 when there is none.
                        string strBomAlter = string.Format(@"select isnull(max( iRoutingId),0) iRoutingId from mMRP_RoutingHeader
                                                inner join mMRP_BomVariantHeader on mMRP_RoutingHeader.iBomId=mMRP_BomVariantHeader.iVariantId
                                                inner join mMRP_BomHeader on  mMRP_BomVariantHeader.iBomId=mMRP_BomHeader.iBomId and mMRP_RoutingHeader.bSetAsDefault=1
                                                where mMRP_BomVariantHeader.iVariantId={0}", arrPURAll[i].iVariantId);
                        dcmd = db.GetSqlStringCommand(strBomAlter);
                        // A timeout of 0 means the command waits without limit.
                        dcmd.CommandTimeout = 0;
                        dcmd.CommandType = CommandType.Text;
                        // isnull(max(...),0) always returns one non-NULL row, so the conversion
                        // never meets DBNull.
                        arrPURAll[i].iRoutingId = Convert.ToInt32(db.ExecuteScalar(dcmd));
                    }
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile(strLogFile, e.Message);
            }
            finally { }
            // Returns the list as far as it was processed. When the explosion returned null, that
            // null is returned.
            return arrPURAll;
        }

        /// <summary>
        /// Returns the variant's output rows (level 0, iParentID 0, iChildID 1) followed by every
        /// exploded input row. Returns null on any exception.
        /// </summary>
        public List<MRPPOExplodeBOM> GetBOMExplodedData(long iProductionOrderId, string sProductionOrderNo, int iProductId, int iVariantId, decimal dActualQty, int iTrial, int iCompanyId)
        {
            try
            {
                List<MRPPOExplodeBOM> arrPUR = new List<MRPPOExplodeBOM>();
                // The Database is looked up once here and passed into GetBOMDetails, which reuses
                // it at every level.
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                string strQuery;

                // The output rows scale fQty / @BOMSize by @ActualQty without any scrap
                // adjustment. bInput = 0 on the join keeps only the main output and by-products. A
                // by-product is flagged when bMainOutPut = 0.
                strQuery = string.Format(@"Declare  @ActualQty DECIMAL(20,9) = {0},@ParentId INT = 0, @ChildId INT = 1, 
                                    @iProductId INT = {1} ,@bTrail BIT = {2} ,@varientId INT ={3},@iLevel INT =0,
                                    @iMainProdOrderId bigint = {4},@sMainProdOrderNo varchar(120) = @ProdOrderNo
                                    declare @BOMSize DECIMAL(20,9)
                                    select @BOMSize=fQty from mMrp_BOMBody where iVariantId=@varientId and bInput=0 and bMainOutPut=1
	
                                    SELECT 
                                    tMrp_ProdOrder{5}.iProdOrderId,
                                    tMrp_ProdOrder{6}.sProdOrderNo,
                                    0 bSelect,
                                    vmCore_Product.iMasterId iProductId,
                                    iDefaultReplenishmentName sReplenishmentType, 
                                    vmCore_Product.sName sProductName,
                                    vmCore_Product.sCode sProductCode,
                                    fQty/@BOMSize dQty,
                                    mMrp_BOMBody.fRate CostPrice,
                                    mMrp_BOMBody.fRate*fQty TotalCostPrice
                                    ,(fQty/@BOMSize)*@ActualQty fTotalQty,
                                    0 ParentProductId,
                                    iAlternateOf,
                                    CASE WHEN vmCore_Product.iBOM > 0 THEN 1 ELSE 0 End IsParent,
                                    iProductTypeName sProductType,
                                    vmCore_Product.iBOM iVariantId,
                                    Case when vmCore_Product.iBOM > 0 Then 'Production' Else '' End sProductionType,
                                    @ParentId iParentId,
                                    @ChildId iChild,
                                    bRoundOff,
                                    CASE WHEN @bTrail = 0 THEN dScrapPerc ELSE dTrailScrapPerc END dScrapPercentage,
                                    iProcureType,
                                    @iLevel iLevel,
                                    iUnit,
                                    iBomBodyId,
                                    case when mMrp_BOMBody.bInput=0 And bMainOutPut = 0 then 1 else 0 end bBIProduct,
                                    vmCore_Units.sName sUnit
                                    FROM mMrp_BOMBody 
                                    inner join mMrp_BOMVariantHeader ON mMrp_BOMVariantHeader.iVariantId=mMrp_BOMBody.iVariantId And bInput = 0
                                    join vmCore_Product ON vmCore_Product.iMasterId= mMrp_BOMBody.iProductId And vmCore_Product.iTreeId = 0
                                    left join vmCore_Units on vmCore_Units.iMasterId=mMrp_BOMBody.iUnit
	                                inner join tMrp_ProdOrder{7} on tMrp_ProdOrder{8}.iVaraintId = mMrp_BOMBody.iVariantId
                                    WHERE mMrp_BOMVariantHeader.iVariantId=@varientId and tMrp_ProdOrder{9}.iProdOrderId = @iMainProdOrderId",
                                      dActualQty, iProductId, iTrial, iVariantId, iProductionOrderId,
                                      FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId),
                                      FConvert.GetSuffix(iCompanyId));

                // The parameter must be added before execution because the declare block
                // references @ProdOrderNo, and SQL Server rejects an undeclared variable.
                DbCommand dbCommand = db.GetSqlStringCommand(strQuery);
                // The parameter name must match @ProdOrderNo in the declare block. A null order
                // number is sent as an empty string.
                db.AddInParameter(dbCommand, "@ProdOrderNo", DbType.String, sProductionOrderNo ?? string.Empty);
                IDataReader drDetails = db.ExecuteReader(dbCommand);

                MRPPOExplodeBOM objMRPExplode, objMain;
                while (drDetails.Read())
                {
                    objMRPExplode = new MRPPOExplodeBOM();
                    // The output rows come from an inner join that requires the given order's
                    // iVaraintId to equal iVariantId. If it does not, no output rows are returned,
                    // but the input rows are still added below.
                    objMRPExplode.iProductionOrderId = Convert.ToInt64(drDetails["iProdOrderId"]);
                    objMRPExplode.sProductionOrderNo = Convert.ToString(drDetails["sProdOrderNo"]);
                    // The output rows carry no reservation data, so the adjusted and raised
                    // quantities are fixed at zero.
                    objMRPExplode.fAdjustedQuantity = Convert.ToDecimal(0);
                    objMRPExplode.fRaisedQuantity = Convert.ToDecimal(0);
                    objMRPExplode.bSelect = Convert.ToBoolean(drDetails["bSelect"]);
                    objMRPExplode.iProduct = Convert.ToInt32(drDetails["iProductId"]);
                    objMRPExplode.sReplenishmentType = Convert.ToString(drDetails["sReplenishmentType"]);
                    objMRPExplode.sProductName = Convert.ToString(drDetails["sProductName"]);
                    objMRPExplode.sProductCode = Convert.ToString(drDetails["sProductCode"]);
                    // dQty is the ratio fQty / @BOMSize, so the main output reads 1. A by-product
                    // of 2 against a main output of 4 reads 0.5, and with an actual quantity of 10
                    // its fTotalQty is 5.
                    objMRPExplode.dQuantity = Convert.ToDecimal(drDetails["dQty"]);
                    objMRPExplode.dCostPrice = Convert.ToDecimal(drDetails["CostPrice"]);
                    // TotalCostPrice is fRate times the raw BOM fQty, not scaled by the actual
                    // quantity.
                    objMRPExplode.dTotalCostPrice = Convert.ToDecimal(drDetails["TotalCostPrice"]);
                    objMRPExplode.dTotalQuantity = Convert.ToDecimal(drDetails["fTotalQty"]);
                    objMRPExplode.iParentProductID = Convert.ToInt32(drDetails["ParentProductId"]);
                    objMRPExplode.iAlternateOf = Convert.ToInt32(drDetails["iAlternateOf"]);
                    objMRPExplode.bIsParent = Convert.ToBoolean(drDetails["IsParent"]);
                    objMRPExplode.sProductType = Convert.ToString(drDetails["sProductType"]);
                    // iBOM can be NULL, so it is checked for DBNull before conversion. The other
                    // numeric columns would throw on NULL.
                    objMRPExplode.iVariantId = drDetails["iVariantId"] == DBNull.Value ? 0 : Convert.ToInt32(drDetails["iVariantId"]);
                    objMRPExplode.sProductionType = Convert.ToString(drDetails["sProductionType"]);
                    objMRPExplode.iParentID = Convert.ToInt32(drDetails["iParentId"]);
                    // Every output row gets iParentId 0 and iChild 1 from the query variables, so
                    // several output rows share the same number.
                    objMRPExplode.iChildID = Convert.ToInt32(drDetails["iChild"]);
                    objMRPExplode.bRoundOff = Convert.ToBoolean(drDetails["bRoundOff"]);
                    objMRPExplode.dScrapPercentage = Convert.ToDecimal(drDetails["dScrapPercentage"]);
                    objMRPExplode.iProcureType = Convert.ToInt32(drDetails["iProcureType"]);
                    objMRPExplode.iBOMLevel = Convert.ToInt32(drDetails["iLevel"]);
                    objMRPExplode.iUnitId = Convert.ToInt32(drDetails["iUnit"]);
                    objMRPExplode.iBomBodyId = Convert.ToInt32(drDetails["iBomBodyId"]);
                    objMRPExplode.bBIProduct = Convert.ToBoolean(drDetails["bBIProduct"]);
                    objMRPExplode.sUnit = Convert.ToString(drDetails["sUnit"]);
                    objMain = objMRPExplode;
                    arrPUR.Add(objMain);
                }
                drDetails.Close();

                // Numbering for input rows continues at 2 under parent number 1, which is the
                // iChildID given to the output rows by the query.
                int iNo = 2;
                // If GetBOMDetails returns null, AddRange throws ArgumentNullException, which
                // lands in the catch below and makes this method return null too. With iNo at 2,
                // the first input row is numbered 3.
                arrPUR.AddRange(GetBOMDetails(iProductionOrderId, sProductionOrderNo, iProductId, iVariantId, dActualQty, iTrial, 1, ref iNo, 0, iCompanyId, db));

                return arrPUR;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Recursively lists the input components of a BOM variant, depth first. iChildNo is shared
        /// by reference across every level, so each row gets a number one higher than the row
        /// written before it, across the whole tree. A child's iParentID is the iChildID of the row
        /// that caused the recursion. Returns null on any exception, and a caller that concatenates
        /// this result then receives the failure.
        /// </summary>
        private List<MRPPOExplodeBOM> GetBOMDetails(long iProductionOrderId, string sProductionOrderNo, int iProductId, int iVariantId, decimal dActualQty, int iTrial, int iParentNo, ref int iChildNo, int iLevel, int iCompanyId, Database db)
        {
            try
            {
                string strPadding = string.Empty;
                // Builds iChildNo + 2 characters of indent that are prefixed to the product name.
                // With iChildNo = 2 this gives 4 spaces. The indent grows with the running row
                // number, not with the BOM level.
                for (int i = 0; i < iChildNo + 2; i++)
                {
                    strPadding = strPadding + "0";
                }
                // The loop writes zeros and this line replaces them with spaces, which gives a
                // string of iChildNo + 2 spaces.
                strPadding = strPadding.Replace("0", " ");

                List<MRPPOExplodeBOM> arrPUR = new List<MRPPOExplodeBOM>();

                // Recursive calls pass the same Database in, so the lookup happens only when a
                // caller passes null.
                if (db == null)
                {
                    db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                string strQuery;

                // @BOMSize is the variant's main-output quantity. Component quantities are scaled
                // by @ActualQty / @BOMSize. A variant with no main-output row leaves @BOMSize
                // null, so the divisions and the scaled totals come out null.
                strQuery = string.Format(@"Declare  @ActualQty DECIMAL(20,9) = {0},@ParentId INT = {1}, @ChildId INT = {2}, 
                                    @iProductId INT = {3} ,@bTrail BIT = {4} ,@varientId INT ={5},@iLevel INT = {6},
                                    @iMainProdOrderId bigint = {7},@sMainProdOrderNo varchar(120) = @ProdOrderNo

                                    declare @BOMSize DECIMAL(20,9)
                                    select @BOMSize=fQty from mMrp_BOMBody where iVariantId=@varientId and bInput=0 and bMainOutPut=1
					
                                    select 
                                    isnull(tMrp_ProdOrder{8}.iProdOrderId,@iMainProdOrderId) iProdOrderId,
	                                isnull(tMrp_ProdOrder{9}.sProdOrderNo,@sMainProdOrderNo) sProdOrderNo,
	                                isnull(AdjustedQtyDetails.fAdjustedQuantity,0) fAdjustedQuantity,
                                    isnull(RaisedQtyDetails.fRaisedQuantity,0) fRaisedQuantity,
                                    Temp.* from				
                                    (Select  
                                    1 bSelect,
                                    vmCore_Product.iMasterId iProductId,
                                    iDefaultReplenishmentName sReplenishmentType, 
                                    vmCore_Product.sName sProductName,
                                    vmCore_Product.sCode sProductCode,
                                    fQty/@BOMSize dQty,
                                    mMrp_BOMBody.fRate CostPrice,
                                   		mMrp_BOMBody.fRate*Cast((case when isnull(mMrp_BOMBody.iScrapType,0) = 0 then (((
		                                  dbo.mMrp_BOMBody.fQty *(case @bTrail  when 0 then dbo.mMrp_BOMBody.dScrapPerc else dbo.mMrp_BOMBody.dTrailScrapPerc end )/100) 
		                                +  dbo.mMrp_BOMBody.fQty ) * ISNULL(case when bFixedQty =1 then 1 else (@ActualQty/ @BOMSize) end, 1))   
		                              Else 
										  case when  bFixedQty =1 then dbo.mMrp_BOMBody.fQty *1
										  else 
										  case when @bTrail = 0  then  isnull(dbo.mMrp_BOMBody.fQty * (@ActualQty/ @BOMSize),1)+  (dbo.mMrp_BOMBody.dScrapPerc*(@ActualQty/ @BOMSize))
										  else  isnull(dbo.mMrp_BOMBody.fQty * (@ActualQty/ @BOMSize),1)+  (dbo.mMrp_BOMBody.dTrailScrapPerc*(@ActualQty/ @BOMSize)) end
										   end
										   End ) as DECIMAL(28,9)) TotalCostPrice,
                                    --mMrp_BOMBody.fRate*fQty TotalCostPrice,

                                   --Cast((case when isnull(mMrp_BOMBody.iScrapType,0) = 0 then (((
		                             -- dbo.mMrp_BOMBody.fQty *(case @bTrail  when 0 then dbo.mMrp_BOMBody.dScrapPerc else dbo.mMrp_BOMBody.dTrailScrapPerc end )/100) 
		                               --  +  dbo.mMrp_BOMBody.fQty ) * ISNULL(case when bFixedQty =1 then 1 else (@ActualQty/ @BOMSize) end, 1))   
		                                 --  Else 
		                                  --  (dbo.mMrp_BOMBody.fQty * ISNULL((case when bFixedQty =1 then 1 else (@ActualQty/ @BOMSize) end ) , 1))   End ) as DECIMAL(20,9))AS fTotalQty,

                                    Cast((case when isnull(mMrp_BOMBody.iScrapType,0) = 0 then (((
		                                  dbo.mMrp_BOMBody.fQty *(case @bTrail  when 0 then dbo.mMrp_BOMBody.dScrapPerc else dbo.mMrp_BOMBody.dTrailScrapPerc end )/100) 
		                                +  dbo.mMrp_BOMBody.fQty ) * ISNULL(case when bFixedQty =1 then 1 else (@ActualQty/ @BOMSize) end, 1))   
		                              Else 
										  case when  bFixedQty =1 then dbo.mMrp_BOMBody.fQty *1
										  else 
										  case when @bTrail = 0  then  isnull(dbo.mMrp_BOMBody.fQty * (@ActualQty/ @BOMSize),1)+  (dbo.mMrp_BOMBody.dScrapPerc*(@ActualQty/ @BOMSize))
										  else  isnull(dbo.mMrp_BOMBody.fQty * (@ActualQty/ @BOMSize),1)+  (dbo.mMrp_BOMBody.dTrailScrapPerc*(@ActualQty/ @BOMSize)) end
										   end
										   End ) as DECIMAL(28,9))AS fTotalQty,

                                    @iProductId ParentProductId,
                                    iAlternateOf,
                                    CASE WHEN vmCore_Product.iBOM > 0 THEN 1 ELSE 0 End IsParent,
                                    iProductTypeName sProductType,
                                    vmCore_Product.iBOM iVariantId,
                                    Case when vmCore_Product.iBOM > 0 Then 'Production' Else '' End sProductionType,
                                    @ParentId iParentId,
                                    @ChildId + (ROW_NUMBER() OVER (ORDER BY (SELECT NULL))) iChild,
                                    bRoundOff,
                                    CASE WHEN @bTrail = 0 THEN dScrapPerc ELSE dTrailScrapPerc END dScrapPercentage,
                                    iProcureType,
                                    @iLevel+1 iLevel,
                                    iUnit,
                                    iBomBodyId,
                                    case when mMrp_BOMBody.bInput=0 And bMainOutPut = 0 then 1 else 0 end bBIProduct,
                                    vmCore_Units.sName sUnit,isnull( mMrp_BOMBody.iRowIndex,0) iRowIndex
                                    FROM mMrp_BOMBody                 
                                    join vmCore_Product ON vmCore_Product.iMasterId= mMrp_BOMBody.iProductId And vmCore_Product.iTreeId = 0
                                    join vmCore_Units on vmCore_Units.iMasterId=mMrp_BOMBody.iUnit     
                                    where mMrp_BOMBody.iVariantId = @varientId And bInput = 1 
                                    --order by mMrp_BOMBody.iVariantId, isnull( mMrp_BOMBody.iRowIndex,0)
                                    ) as Temp
                                    left join tMrp_ProdOrder{10} on tMrp_ProdOrder{11}.iVaraintId = Temp.iVariantId
                                    and tMrp_ProdOrder{12}.iMainProdId = @iMainProdOrderId
                                    left join (
                                    select SUM(ResStock.fQuantity) fAdjustedQuantity,PDR.iProdOrderId,PDR.iProductId from tCore_ReservedStock{13} ResStock
                                    inner join tMRP_PDRStockReservationLink{14} PDRStockResLink on PDRStockResLink.iPDRSTRId = ResStock.iReqTransactionId
                                    inner join tMRP_PlannedDependentRequirement{15} PDR on PDR.iPDRId = PDRStockResLink.iPDRId
                                    where iResDocType = 3 and iType = 0
                                    group by PDR.iProdOrderId,PDR.iProductId
                                    ) as AdjustedQtyDetails on AdjustedQtyDetails.iProdOrderId = @iMainProdOrderId and AdjustedQtyDetails.iProductId = Temp.iProductId
                                    left join (
                                    select  SUM(ResStock.fQuantity) fRaisedQuantity,PDR.iProdOrderId,PDR.iProductId from tCore_ReservedStock{16} ResStock
                                    inner join tMRP_PDRStockReservationLink{17} PDRStockResLink on PDRStockResLink.iPDRSTRId = ResStock.iReqTransactionId
                                    inner join tMRP_PlannedDependentRequirement{18} PDR on PDR.iPDRId = PDRStockResLink.iPDRId
                                    where iResDocType = 3 and iType = 12
                                    group by PDR.iProdOrderId,PDR.iProductId
                                    ) as RaisedQtyDetails on RaisedQtyDetails.iProdOrderId = @iMainProdOrderId and RaisedQtyDetails.iProductId = Temp.iProductId
                                    --order by Temp.iVariantId, isnull(Temp.iRowIndex,0)",
                                   dActualQty, iParentNo, iChildNo, iProductId, iTrial, iVariantId, iLevel, iProductionOrderId,
                                   FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId),
                                   FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId),
                                   FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId));

                DbCommand dbCommand = db.GetSqlStringCommand(strQuery);
                // The order number is sent as a parameter and assigned to @sMainProdOrderNo in the
                // declare block, so it is not formatted into the SQL text.
                db.AddInParameter(dbCommand, "@ProdOrderNo", DbType.String, sProductionOrderNo ?? string.Empty);
                IDataReader drDetails = db.ExecuteReader(dbCommand);
                MRPPOExplodeBOM objMRPExplode;
                while (drDetails.Read())
                {
                    objMRPExplode = new MRPPOExplodeBOM();
                    // iProdOrderId and sProdOrderNo come from a left join to a sub-order whose
                    // variant equals the component's variant and whose main order is the id passed
                    // in. Without such a sub-order they fall back to the passed id and number. If
                    // two sub-orders match, each joins, and the component appears twice.
                    objMRPExplode.iProductionOrderId = Convert.ToInt64(drDetails["iProdOrderId"]);
                    objMRPExplode.sProductionOrderNo = Convert.ToString(drDetails["sProdOrderNo"]);
                    // Adjusted and raised quantities sum reserved stock for this product and the
                    // order id passed to this call, split by iType 0 and 12 with iResDocType 3.
                    // They do not use the sub-order matched by the left join.
                    objMRPExplode.fAdjustedQuantity = Convert.ToDecimal(drDetails["fAdjustedQuantity"]);
                    objMRPExplode.fRaisedQuantity = Convert.ToDecimal(drDetails["fRaisedQuantity"]);
                    objMRPExplode.bSelect = Convert.ToBoolean(drDetails["bSelect"]);
                    objMRPExplode.iProduct = Convert.ToInt32(drDetails["iProductId"]);
                    objMRPExplode.sReplenishmentType = Convert.ToString(drDetails["sReplenishmentType"]);
                    // The padding is computed once per call from the counter value at entry, so
                    // all rows of one call share the same indent.
                    objMRPExplode.sProductName = strPadding + Convert.ToString(drDetails["sProductName"]);
                    objMRPExplode.sProductCode = Convert.ToString(drDetails["sProductCode"]);
                    objMRPExplode.dQuantity = Convert.ToDecimal(drDetails["dQty"]);
                    objMRPExplode.dCostPrice = Convert.ToDecimal(drDetails["CostPrice"]);
                    objMRPExplode.dTotalCostPrice = Convert.ToDecimal(drDetails["TotalCostPrice"]);
                    // fTotalQty depends on iScrapType. With type 0 or NULL it is (fQty + fQty ×
                    // scrap / 100) × factor, where factor is 1 for fixed quantities and @ActualQty
                    // / @BOMSize otherwise. Example: fQty 3, scrap 10, actual quantity 20 and
                    // BOMSize 4 give 3.3 × 5 = 16.5. Otherwise the scrap is added per unit as fQty
                    // × factor + scrap × factor, so scrap 2 gives 15 + 10 = 25, and fixed
                    // quantities stay at fQty. Trial orders use dTrailScrapPerc. TotalCostPrice is
                    // fRate times the same value.
                    objMRPExplode.dTotalQuantity = Convert.ToDecimal(drDetails["fTotalQty"]);
                    objMRPExplode.iParentProductID = Convert.ToInt32(drDetails["ParentProductId"]);
                    objMRPExplode.iAlternateOf = Convert.ToInt32(drDetails["iAlternateOf"]);
                    objMRPExplode.bIsParent = Convert.ToBoolean(drDetails["IsParent"]);
                    objMRPExplode.sProductType = Convert.ToString(drDetails["sProductType"]);
                    objMRPExplode.iVariantId = drDetails["iVariantId"] == DBNull.Value ? 0 : Convert.ToInt32(drDetails["iVariantId"]);
                    objMRPExplode.sProductionType = Convert.ToString(drDetails["sProductionType"]);
                    // iParentID is the number passed in as iParentNo. It is 1 for top-level
                    // inputs, or the iChildID of the row that caused this recursive call.
                    objMRPExplode.iParentID = Convert.ToInt32(drDetails["iParentId"]);
                    // This overrides the iChild column returned by SQL. The number is taken from
                    // the shared counter, so numbering stays continuous after a recursive call has
                    // advanced it.
                    objMRPExplode.iChildID = iChildNo + 1;
                    objMRPExplode.bRoundOff = Convert.ToBoolean(drDetails["bRoundOff"]);
                    objMRPExplode.dScrapPercentage = Convert.ToDecimal(drDetails["dScrapPercentage"]);
                    objMRPExplode.iProcureType = Convert.ToInt32(drDetails["iProcureType"]);
                    // The query returns @iLevel + 1, so top-level inputs are level 1 and each
                    // recursion adds one.
                    objMRPExplode.iBOMLevel = Convert.ToInt32(drDetails["iLevel"]);
                    objMRPExplode.iUnitId = Convert.ToInt32(drDetails["iUnit"]);
                    objMRPExplode.iBomBodyId = Convert.ToInt32(drDetails["iBomBodyId"]);
                    objMRPExplode.bBIProduct = Convert.ToBoolean(drDetails["bBIProduct"]);
                    objMRPExplode.sUnit = Convert.ToString(drDetails["sUnit"]);

                    MRPPOExplodeBOM objMain = objMRPExplode;

                    // Example: entering with iChildNo 2, the first row is numbered 3. If that row
                    // has a variant, its two inputs become 4 and 5 with parent 3, and when control
                    // returns, the next row here gets 6.
                    arrPUR.Add(objMain);
                    // The counter is advanced before recursing, so the children of this row are
                    // numbered after it.
                    iChildNo = objMain.iChildID;

                    // Service products are reclassified as purchased raw material. Zeroing
                    // iVariantId here prevents the recursion below for them.
                    if (objMain.sProductType == "Service")
                    {
                        objMain.iVariantId = 0;
                        objMain.iRoutingId = 0;
                        objMain.sProductionType = "";
                        objMain.sProductType = "Raw material";
                        objMain.sReplenishmentType = "Purchase";
                        objMain.bIsParent = false;
                    }

                    // Only products that have a BOM variant are expanded. The child call receives
                    // this row's total quantity as its actual quantity and the next level number.
                    if (objMain.iVariantId > 0)
                    {
                        // The child call also receives this row's production-order id, which may
                        // be a matched sub-order. Its reservation columns and its fallback order
                        // id then key on that id.
                        arrPUR.AddRange(GetBOMDetails(objMain.iProductionOrderId, objMain.sProductionOrderNo, objMain.iProduct, objMain.iVariantId, objMain.dTotalQuantity, iTrial, objMain.iChildID, ref iChildNo, objMain.iBOMLevel, iCompanyId, db));
                    }
                }
                drDetails.Close();

                return arrPUR;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                // A failure at any depth returns null, which makes the caller's AddRange throw.
                // The null is thereby passed upward level by level to GetBOMExplodedData.
                return null;
            }
        }

        /// <summary>
        /// The log file name is built once per instance from the current day, month and year. For
        /// day 5 of month 3 it starts "MRP0503" and then the year; "d2" pads to at least two
        /// digits, so a four-digit year stays whole.
        /// </summary>
        private string strLogFile = string.Format(@"MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
    }
}
