/*
 * Moves existing production or rework schedules out of the way when a new hierarchy of routings is
 * scheduled from a given start time. RescheduleInternal reads the root orders whose schedule
 * overlaps that time and loads each order's full hierarchy with its saved schedule. It then fills
 * the shared Allocations list with capacity held by every other schedule. Next it schedules the
 * new hierarchy through ScheduleTheHierarchyInternal, and then reschedules, in start order, each
 * order that one of its children flags through CheckForClash. ScheduleTheHierarchyInternal
 * forward-schedules routings child-before-parent and optionally saves each result. ToIdList
 * reduces comma-separated id text to numeric tokens.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.DatabaseFactory;
using System.Linq;

#endregion

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        #region ReSchedule

        /// <summary>
        /// Returns parallel lists: lstSchResult and lstHierarchyObject both get the new hierarchy's
        /// results first, then one entry per rescheduled order in the order it was rescheduled. The
        /// three flags pick the source query: production orders by default, rework plans when
        /// bFromRework is set, and production orders minus strProductionOrderList when bFromReplan
        /// is set, in which case bFromRework is ignored. When bSave is true, schedules are deleted,
        /// saved and written back to the production order rows; otherwise results are only
        /// computed.
        /// </summary>
        List<_ScheduleResult[]> RescheduleInternal(Hierarchy[] arr, FDateTime InsertAfterDateTime, int iCoId, bool bSave, ref List<Hierarchy[]> lstHierarchyObject, bool bFromRework, 
                        bool bFromReplan = false, string strProductionOrderList = "", string strScheduleList = "",
            bool bShiftWise = false)
        {
            List<_ScheduleResult[]> lstSchResult = new List<_ScheduleResult[]> { };
            FDateTime dtStartDateTime = InsertAfterDateTime;
            // Collects the schedule ids to exclude from the capacity query as a SQL IN list. It
            // starts with "(", each id appends "id,", and the last comma is later turned into ")".
            System.Text.StringBuilder sbScheduleIdList = new System.Text.StringBuilder("(");
            Database dbObject=DatabaseWrapper.GetDatabase(iCoId);
            

            // Holds one RootLevelProductionOrders per candidate order, in the query's start-date
            // order, which is also the order they are rescheduled in.
            ArrayList SchedulesToBeRescheduled = new ArrayList();
            string strQuery = string.Empty;

            if (!bFromReplan)
            {
                if (!bFromRework)
                {
                    // Selects main orders (iMainProdId = 0) with status below 2 whose schedule
                    // span, the earliest detail start to the latest detail end, starts at or after
                    // the insert time or ends after it. Ties on start date put higher schedule ids
                    // first. {1} is the company table suffix.
                    strQuery = string.Format(@"select  iProdOrderId ID, schedule.iStartDate OrderStartDt, iOrderStatus OrderStatus, isnull(tMrp_ProdOrder{1}.iScheduleID, 0) iScheduleID  from tMrp_ProdOrder{1}
                                        inner join (select min(details.iStartDate) iStartDate,max( details.iEndDate) iEndDate,Header.iScheduleId from tMrp_AllocHeader{1}  Header
                                                    inner join tMrp_AllocDetails{1} details  on Header.iScheduleId=details.iScheduleId group by Header.iScheduleId) schedule
                                        on schedule.iScheduleId=tMrp_ProdOrder{1}.iScheduleId
                                        where iMainProdId = 0 And iOrderStatus < 2 and (schedule.iStartDate >= {0} Or schedule.iEndDate > {0})
                                        order by OrderStartDt,  isnull(tMrp_ProdOrder{1}.iScheduleId, 0)  desc
                                    ", dtStartDateTime.Value, FConvert.GetSuffix(iCoId));
                }
                else
                {
                    // Rework plans use the start and end dates stored on the header, with no
                    // company suffix on the table.
                    strQuery = string.Format(@"select iMasterId ID,iScheduleStartDate OrderStartDt, iOrderStatus OrderStatus, isnull(iScheduleId, 0) iScheduleID from tMRP_ReworkPlanHeader 
			                          where iScheduleStartDate >= {0}  Or iScheduleEndDate > {0}
			                          order by iScheduleStartDate, isnull(iScheduleID, 0) desc", dtStartDateTime.Value);
                }
            }
            else
            {
                // The excluded order ids go through ToIdList, so only numeric tokens reach the NOT
                // IN clause. An empty result drops the clause entirely.
                string strExcludedOrders = ToIdList(strProductionOrderList);
                strQuery = string.Format(@"select iProdOrderId ID, schedule.iStartDate OrderStartDt,iOrderStatus OrderStatus, isnull(ProdOrder.iScheduleId, 0) iScheduleId from tMrp_ProdOrder{0} ProdOrder
                                            inner join (select min(details.iStartDate) iStartDate,max( details.iEndDate) iEndDate,Header.iScheduleId from tMrp_AllocHeader{0}  Header
                                           inner join tMrp_AllocDetails{0} details  on Header.iScheduleId=details.iScheduleId group by Header.iScheduleId) schedule
                                           on schedule.iScheduleId=ProdOrder.iScheduleId
                                           where iMainProdId = 0  And iOrderStatus < 2 {2} and (schedule.iStartDate >= {1} Or schedule.iEndDate > {1}) 
                                           order by OrderStartDt,  isnull(ProdOrder.iScheduleID, 0)  desc",
                        FConvert.GetSuffix(iCoId), dtStartDateTime.Value,
                        string.IsNullOrEmpty(strExcludedOrders) ? "" : "And iProdOrderId Not in (" + strExcludedOrders + ")");
            }

            int i = 0;
            IDataReader rdr = null;
            try
            {
                #region Getting Parent and SubAssembly schedules
                // The schedule id of the first root entry (no parent routing) in the new hierarchy
                // identifies the order being inserted, so that order is not rescheduled against
                // itself. With no root entry the id stays 0, and rows whose schedule id is 0 are
                // skipped instead.
                Hierarchy[] _newHier = arr.Where(p => p.iParentRoutingId == 0).ToArray();
                long iScheduleId = 0;
                if (_newHier.Length != 0)
                    iScheduleId = _newHier[0].iScheduleId;
                rdr = dbObject.ExecuteReader(CommandType.Text, strQuery);

                while (rdr.Read())
                {
                    if (iScheduleId == Convert.ToInt64(rdr["iScheduleId"]))
                    { continue; }

                    RootLevelProductionOrders _objOrder = new RootLevelProductionOrders();
                    _objOrder.iProdOrderId = Convert.ToInt32(rdr["ID"]);
                    _objOrder.dtStartDate = new FDateTime().IntToDateTime(Convert.ToInt64(rdr["OrderStartDt"]));
                    _objOrder.iOrderStatus = Convert.ToInt32(rdr["OrderStatus"]);
                    _objOrder.iScheduleId = Convert.ToInt64(rdr["iScheduleId"]);
                    _objOrder.lstHierarchy = new List<HierarchyScheduleChildPO>();
                    SchedulesToBeRescheduled.Add(_objOrder);
                }
                rdr.Close();

                
                // For each candidate, the whole hierarchy of orders under it is loaded, along with
                // its currently saved schedule. Every child's schedule id is added to the
                // exclusion list, so their old capacity is not counted as occupied.
                if (!bFromRework)
                {
                    for (i = 0; i < SchedulesToBeRescheduled.Count; i++)
                    {
                        #region ProdOrder
                        // #Schedule holds each schedule's span, from its earliest detail start to
                        // its latest detail end. The recursive CTE starts from the order owning
                        // the given schedule and follows iMainProdId down to sub-orders. The final
                        // select gives the root iParentRoutiongId 0 and gives each child its
                        // parent order's routing id, which is how ScheduleTheHierarchyInternal
                        // links them.
                        string strSchedulePerProdOrder = string.Format(@"
                                                        Create Table #Schedule (iScheduleId bigint ,iStartDate bigint , iEndDate bigint )
                                                        Insert into #Schedule
                                                        select Header.iScheduleId,min(details.iStartDate) iStartDate,max( details.iEndDate) iEndDate from tMrp_AllocHeader{0}  Header
                                                        inner join tMrp_AllocDetails{0} details  on Header.iScheduleId=details.iScheduleId group by Header.iScheduleId
                                                        
                                                        declare  @iScheduleId int={1}
                                                        ; with RecursionCTE (ID,MainProdId, iRoutingId, iScheduleId,dQuantity,sProductName,sProductCode,iProductId,sProductionOrderNo,DueDate,OrderStartDt,OrderEndDt)      
                                                        as      
                                                        (      
                                                            select Header.iProdOrderId ID,Header.iMainProdId, Header.iRoutingID,Header.iScheduleID,fQuantity,
	                                                        Product.sName sProductName,Product.sCode sProductCode,Product.iMasterId iProductid,Header.sProdOrderNo sProductionOrderNo, iDueDate
		                                                ,schedule.iStartDate OrderStartDt,schedule.iEndDate OrderEndDt  
		                                                --,iStartDate OrderStartDt,iEndDate OrderEndDt  
                                                            from tMrp_ProdOrder{0} Header with (ReadUnCommitted)     
                                                            Inner Join tMrp_ProdOrderBody{0} Body with (ReadUnCommitted) ON Header.iProdOrderId = Body.iProdOrderId and Body.bMainProduct = 1 
		                                                inner join  #Schedule as schedule on schedule.iScheduleId = Header.iScheduleId
	                                                        inner join vmCore_Product Product on Product.iMasterId=Body.iItem And Product.iTreeId = 0
	                                                        where Header.iScheduleID = @iScheduleId    
  
                                                            union all      
                                                            select R1.iProdOrderId, R1.iMainProdId, R1.iRoutingID,R1.iScheduleID,R3.fQuantity,R4.sName sProductName,R4.sCode sProductCode,R4.iMasterId iProductid,R1.sProdOrderNo sProductionOrderNo, R1.iDueDate
		                                                ,schedule.iStartDate,schedule.iEndDate  
		                                                --,iStartDate,iEndDate  
                                                            from tMrp_ProdOrder{0}  as R1  with (ReadUnCommitted)    
                                                            Inner Join tMrp_ProdOrderBody{0}  as R3 with (ReadUnCommitted) ON R1.iProdOrderId = R3.iProdOrderId and R3.bMainProduct = 1 
		                                                inner join  #Schedule as schedule on schedule.iScheduleId = R1.iScheduleId
		                                                inner join vmCore_Product  R4 On R4.iMasterId = R3.iItem And R4.iTreeId = 0
                                                            join RecursionCTE as R2 on R2.ID = R1.iMainProdId    
                                                        )      
                                                        select *, 0 iParentRoutiongId from RecursionCTE where MainProdID = 0    
                                                        union all    
                                                        select a.*, b.iRoutingId iParentRoutiongId from RecursionCTE a join tMrp_ProdOrder{0} b on a.MainProdId = b.iProdOrderId and a.MainProdId <> 0"
                             , FConvert.GetSuffix(iCoId), ((RootLevelProductionOrders)SchedulesToBeRescheduled[i]).iScheduleId);

                        DbCommand _cmdObject1 = dbObject.GetSqlStringCommand(strSchedulePerProdOrder);
                        rdr = dbObject.ExecuteReader(_cmdObject1);
                        

                            while (rdr.Read())
                            {
                                HierarchyScheduleChildPO _objchild = new HierarchyScheduleChildPO();
                                _objchild.dQuantity = Convert.ToInt32(rdr["dQuantity"]);
                                _objchild.iParentRoutingId = Convert.ToInt32(rdr["iParentRoutiongId"]);
                                _objchild.iRoutingId = Convert.ToInt32(rdr["iRoutingId"]);
                                _objchild.iProdOrderId = Convert.ToInt32(rdr["ID"]);
                                _objchild.iScheduleId = Convert.ToInt64(rdr["iScheduleId"]);
                                _objchild.iProduct = Convert.ToInt32(rdr["iProductId"]);
                                _objchild.sProductName = Convert.ToString(rdr["sProductName"]);
                                _objchild.sProductCode = Convert.ToString(rdr["sProductCode"]);
                                _objchild.sProductionOrderNo = Convert.ToString(rdr["sProductionOrderNo"]);
                                _objchild.DueDate = new FDateTime(Convert.ToInt32(rdr["DueDate"])).DateTime;
                                _objchild.oldDueDate = new FDateTime(Convert.ToInt32(rdr["DueDate"])).DateTime;
                                _objchild.oldStartDate = new FDateTime(Convert.ToInt64(rdr["OrderStartDt"])).DateTime;
                                _objchild.oldEndDate = new FDateTime(Convert.ToInt64(rdr["OrderEndDt"])).DateTime;
                                // Rows without a schedule are dropped before LoadSchedule, so they
                                // never enter the rebuilt hierarchy or the exclusion list.
                                if (_objchild.iScheduleId == 0)
                                {
                                    continue;
                                }
                                // The loaded schedule's CapAlloc is what CheckForClash later
                                // compares against the other allocations.
                                _objchild.objSchedule = LoadSchedule(Convert.ToInt64(rdr["iScheduleID"]),iCoId);
                                sbScheduleIdList.Append(string.Format("{0},", _objchild.iScheduleId));
                                ((RootLevelProductionOrders)SchedulesToBeRescheduled[i]).lstHierarchy.Add(_objchild);
                            }
                            rdr.Close();
                        
                        #endregion
                    }
                }
                else
                {
                    for (i = 0; i < SchedulesToBeRescheduled.Count; i++)
                    {
                        #region Rework

                        // Rework rows are summed per routing, header and product. The parent
                        // routing is selected as the constant 0, so each rework line becomes a
                        // root entry of its own. Dates come back as DateTime through
                        // fCore_IntToDateTime rather than as the integer form.
                        strQuery = string.Format(@"Select Sum(dQtyPlanned) dQuantity,0 iParentRoutiongId, iRoutingId iRoutingID,iReworkHeaderId ID,iScheduleId iScheduleID,iProductID iProductid
                        ,Name sProductName,Code sProductCode,sDocumentNo sProductionOrderNo,dbo.fCore_IntToDateTime(iScheduleEndDate) DueDate, dbo.fCore_IntToDateTime(iScheduleStartDate) OrderStartDt, dbo.fCore_IntToDateTime(iScheduleEndDate) OrderEndDt
                        From tMRP_ReworkPlanHeader
                        Inner Join tMRP_ReworkPlanDetails On tMRP_ReworkPlanHeader.iMasterId = tMRP_ReworkPlanDetails.iReworkHeaderId
                        Inner Join V_ProductExtraFields On iProductID = V_ProductExtraFields.iMasterId
                        where iScheduleId = {0}
                        Group by 
                        iRoutingId ,iReworkHeaderId ,iScheduleId ,iProductID ,Name ,Code ,sDocumentNo ,dbo.fCore_IntToDateTime(iScheduleEndDate) 
                        ,dbo.fCore_IntToDateTime(iScheduleStartDate) , dbo.fCore_IntToDateTime(iScheduleEndDate)",
                        ((RootLevelProductionOrders)SchedulesToBeRescheduled[i]).iScheduleId);

                        DbCommand _cmdObject1 = dbObject.GetSqlStringCommand(strQuery);
                            rdr = dbObject.ExecuteReader(_cmdObject1);
                            while (rdr.Read())
                            {
                                HierarchyScheduleChildPO _objchild = new HierarchyScheduleChildPO();
                                _objchild.dQuantity = Convert.ToInt32(rdr["dQuantity"]);
                                _objchild.iParentRoutingId = Convert.ToInt32(rdr["iParentRoutiongId"]);
                                _objchild.iRoutingId = Convert.ToInt32(rdr["iRoutingID"]);
                                _objchild.iProdOrderId = Convert.ToInt32(rdr["ID"]);
                                _objchild.iScheduleId = Convert.ToInt64(rdr["iScheduleID"]);
                                _objchild.iProduct = Convert.ToInt32(rdr["iProductid"]);
                                _objchild.sProductName = Convert.ToString(rdr["sProductName"]);
                                _objchild.sProductCode = Convert.ToString(rdr["sProductCode"]);
                                _objchild.sProductionOrderNo = Convert.ToString(rdr["sProductionOrderNo"]);
                                // Because iParentRoutiongId is always 0 here, every rework due
                                // date is shifted 12 hours later than the stored schedule end
                                // date.
                                _objchild.DueDate = Convert.ToDateTime(rdr["DueDate"]).AddHours(_objchild.iParentRoutingId == 0 ? 12 : 0);
                                _objchild.oldDueDate = Convert.ToDateTime(rdr["DueDate"]).AddHours(_objchild.iParentRoutingId == 0 ? 12 : 0);
                                _objchild.oldStartDate = Convert.ToDateTime(rdr["OrderStartDt"]);
                                _objchild.oldEndDate = Convert.ToDateTime(rdr["OrderEndDt"]);

                                if (_objchild.iScheduleId == 0)
                                {
                                    continue;
                                }
                                _objchild.objSchedule = LoadSchedule(Convert.ToInt64(rdr["iScheduleID"]), iCoId);
                                sbScheduleIdList.Append(string.Format("{0},", _objchild.iScheduleId));
                                ((RootLevelProductionOrders)SchedulesToBeRescheduled[i]).lstHierarchy.Add(_objchild);
                            }
                            rdr.Close();
                        
                        #endregion
                    }
                }

                //Schedule ids to be saved first, in case of AdvanceScheduling, 
                //Right schedules to be rescheduled
                for (i = 0; i < arr.Length; i++)
                {
                    // Unsaved entries (schedule id 0) are left out, since 0 matches no saved
                    // schedule.
                    if (arr[i].iScheduleId != 0)
                        sbScheduleIdList.Append(string.Format("{0},", arr[i].iScheduleId));
                }
                // On replan, the caller's schedule list, cleaned by ToIdList, is also excluded.
                // Example: " 12, x,7 " adds "12,7," to the list.
                if (bFromReplan)
                {
                    string strReplanIds = ToIdList(strScheduleList);
                    if (!string.IsNullOrEmpty(strReplanIds))
                    {
                        sbScheduleIdList.Append(strReplanIds);
                        sbScheduleIdList.Append(",");
                    }
                }
                // Only the final character is considered. If nothing was appended it is "(" rather
                // than ",", the text stays "(", and the next check turns it into "(0)" so the IN
                // clause stays valid SQL.
                sbScheduleIdList.Replace(",", ")", sbScheduleIdList.Length - 1, 1);
                #endregion                
            }catch(Exception)
            {
                throw;
            }

            #region CapAlloc
            // Allocations is a class-level list shared with ScheduleTheHierarchyInternal and
            // CheckForClash. It is rebuilt here from scratch for each call.
            Allocations.Clear();
            string strSchLIst = sbScheduleIdList.ToString();

            if (strSchLIst == "(")
                strSchLIst = "(0)";

            // Loads every capacity allocation from the start time onward that belongs to a
            // schedule not in the exclusion list. The ORDER BY keeps each work center's rows
            // together and each time list in start order.
            strQuery = string.Format(@"SELECT iWorkCenter, iScheduleId,isnull(iCalender, 0) iCalendar ,iNodeNo,  iStartDate, iEndDate, iEndDateMat, bConfirmed, fQty,fCapValue
	                                    FROM tMrp_AllocDetails{2} Details 
										join vmMrp_Capacity on Details.iCapacity= vmMrp_Capacity.iMasterId
	                                    where Details.iScheduleId not in {0} 	and  iStartDate >= {1}  
	                                    ORDER BY iWorkCenter, iStartDate, iScheduleId"
                , strSchLIst,
                dtStartDateTime.Value, FConvert.GetSuffix(iCoId));

            rdr = dbObject.ExecuteReader(CommandType.Text, strQuery);
            AllocationData _alloDataObject;
            TimeData _TimeDataObject;
            Allocations _objAlloc;
            int iWC = 0;
            int iCal = 0;
            i = 0;
            while (rdr.Read())
            {
                _alloDataObject = new AllocationData();
                iWC = Convert.ToInt32(rdr["iWorkCenter"].ToString());
                iCal = Convert.ToInt32(rdr["iCalendar"].ToString());//***IMPORTANT***To Avoid matching with null calender row DB i.e.iCalendar = 0
                _alloDataObject.iNode = Convert.ToInt32(rdr["iNodeNo"].ToString());
                _alloDataObject.iScheduleId = Convert.ToInt64(rdr["iScheduleId"].ToString());
                _TimeDataObject = new TimeData();
                _TimeDataObject.dtStart = new FDateTime(Convert.ToInt64(rdr["iStartDate"]));
                _TimeDataObject.dtEnd = new FDateTime(Convert.ToInt64(rdr["iEndDate"]));
                _TimeDataObject.dtEndMat = new FDateTime(Convert.ToInt64(rdr["iEndDateMat"]));
                _TimeDataObject.fQty = Convert.ToDecimal(rdr["fQty"]);
                _TimeDataObject.fCapValue = Convert.ToDouble(rdr["fCapValue"]);
                _alloDataObject.bConfirmed = Convert.ToBoolean(rdr["bConfirmed"]);
                _alloDataObject.arrTimeData.Add(_TimeDataObject);
                // Rows are grouped first by work center and then by node and schedule. Example:
                // rows (WC 5, node 1, sch 7), (5, 1, 7), (5, 2, 7) give one Allocations for WC 5
                // with two Data entries, the first holding two TimeData.
                i = 0;
                for (; i < Allocations.Count; ++i)
                {
                    _objAlloc = Allocations[i];
                    if (_objAlloc.iWorkCenter == iWC)
                    {
                        int j = 0;
                        for (; j < _objAlloc.Data.Count; j++)
                        {
                            if (_objAlloc.Data[j].iNode == _alloDataObject.iNode && _objAlloc.Data[j].iScheduleId == _alloDataObject.iScheduleId)
                            {
                                _objAlloc.Data[j].arrTimeData.Add(_TimeDataObject);
                                break;
                            }
                        }
                        // If the inner loop found no matching node and schedule, j equals
                        // Data.Count and the row starts a new Data entry.
                        if (_objAlloc.Data.Count == j)
                            _objAlloc.Data.Add(_alloDataObject);
                        break;
                    }
                }
                // No existing entry for this work center, so a new one is created. Its calendar id
                // is taken from the first row seen for that center.
                if (i == Allocations.Count)
                {
                    _objAlloc = new Allocations();
                    _objAlloc.Data = new List<AllocationData>();
                    _objAlloc.iWorkCenter = iWC;
                    _objAlloc.iCalId = iCal;
                    _objAlloc.Data.Add(_alloDataObject);
                    Allocations.Add(_objAlloc);
                }
            }
            rdr.Close();
            #endregion

            dtStartDateTime = InsertAfterDateTime;
            // The new hierarchy is scheduled first, from the original insert time, so its capacity
            // is in Allocations before any clash check runs.
            _ScheduleResult[] Results = ScheduleTheHierarchyInternal(ref arr, dtStartDateTime, iCoId, bSave, bShiftWise);
            lstHierarchyObject.Add(arr);
            lstSchResult.Add(Results);

            #region ReScheduling
            _ScheduleResult[] _result = null;
            // MinValue marks that no order has been rescheduled yet. After each rescheduled order,
            // this holds the end time that the next one starts from.
            FDateTime dtChildStart = new FDateTime().MinValue;
            for (i = 0; i < SchedulesToBeRescheduled.Count; i++)
            {
                RootLevelProductionOrders _temp = (RootLevelProductionOrders)SchedulesToBeRescheduled[i];
                for (int j = 0; j < _temp.lstHierarchy.Count; j++)
                {
                    _ScheduleResult hs = _temp.lstHierarchy[j].objSchedule;
                    bool bExit = false;
                    // The first child for which CheckForClash returns false triggers a
                    // rescheduling of the whole order. If it returns true for every child, the
                    // order keeps its existing schedule.
                    if (!CheckForClash(hs.CapAlloc, Allocations))
                    {
                        bExit = true;
                        // Every schedule in the order is deleted before rescheduling, not just the
                        // flagged child's.
                        if (bSave)
                        {
                            for (int k = 0; k < _temp.lstHierarchy.Count; k++)
                                DeleteSchedule(_temp.lstHierarchy[k].iScheduleId,iCoId);
                        }

                        #region Rescheduling
                        // The hierarchy is rebuilt in the same row order the query returned, and
                        // ScheduleTheHierarchyInternal relies on that order to put children after
                        // parents.
                        Hierarchy[] Hier = new Hierarchy[_temp.lstHierarchy.Count];
                        for (int l = 0; l < Hier.Length; l++)
                        {
                            Hier[l] = new Hierarchy();
                            Hier[l].iRoutingId = _temp.lstHierarchy[l].iRoutingId;
                            Hier[l].iParentRoutingId = _temp.lstHierarchy[l].iParentRoutingId;
                            Hier[l].dQty = _temp.lstHierarchy[l].dQuantity;
                            Hier[l].iProdOrderId = _temp.lstHierarchy[l].iProdOrderId;
                            Hier[l].iScheduleId = _temp.lstHierarchy[l].iScheduleId;
                            Hier[l].iProduct = _temp.lstHierarchy[l].iProduct;
                            Hier[l].sProductName = _temp.lstHierarchy[l].sProductName;
                            Hier[l].sProductCode = _temp.lstHierarchy[l].sProductCode;
                            Hier[l].sProductionOrderNo = _temp.lstHierarchy[l].sProductionOrderNo;
                            Hier[l].DueDate = _temp.lstHierarchy[l].DueDate;
                            Hier[l].oldDueDate = _temp.lstHierarchy[l].oldDueDate;
                            Hier[l].oldStartDate = _temp.lstHierarchy[l].oldStartDate;
                            Hier[l].oldEndDate = _temp.lstHierarchy[l].oldEndDate;
                        }
                        // The first rescheduled order starts at the dtStart of the new hierarchy's
                        // last element, so arr must be non-empty whenever any order gets here.
                        // Each later order starts where the previous rescheduled order's last
                        // element ended.
                        _result = ScheduleTheHierarchyInternal(ref Hier, dtChildStart == new FDateTime().MinValue ? arr[arr.Length - 1].dtStart : dtChildStart, iCoId, bSave, bShiftWise);
                        lstHierarchyObject.Add(Hier);
                        lstSchResult.Add(_result);
                        if (bSave)
                        {
                            for (int l = 0; l < Hier.Length; l++)
                            {
                                // Writes the new schedule id, which SaveSchedule stored into Hier,
                                // together with the new start and end values back to each order
                                // row.
                                strQuery = string.Format("update tMrp_ProdOrder{4} set iScheduleID = {0}, iStartDate = '{1}', iEndDate = '{2}' where iProdOrderId = {3}",
                                   Hier[l].iScheduleId, Hier[l].dtStart.Value, Hier[l].dtEnd.Value, Hier[l].iProdOrderId,
                                   FConvert.GetSuffix(iCoId));
                                dbObject.ExecuteNonQuery(CommandType.Text, strQuery);
                            }
                        }

                        dtChildStart = Hier[Hier.Length - 1].dtEnd;
                        #endregion
                    }
                    // Leaves the child loop once the order has been rescheduled, since all of its
                    // children were rescheduled together.
                    if (bExit) break;
                }
            }
            #endregion
            return lstSchResult;
        }
        #endregion

        /// <summary>
        /// Splits on commas, trims each token and keeps only tokens that parse as a long,
        /// re-rendered by long.ToString. Null or empty input is returned unchanged. If no token
        /// parses, the result is an empty string, which callers treat as "no ids".
        /// </summary>
        private static string ToIdList(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
                return strIds;
            List<string> lstIds = new List<string>();
            foreach (string strId in strIds.Split(','))
            {
                long lId;
                if (long.TryParse(strId.Trim(), out lId))
                    lstIds.Add(lId.ToString());
            }
            return string.Join(",", lstIds);
        }

        /// <summary>
        /// Forward-schedules each entry from the end of the array to the start, so an entry must
        /// appear after the entry of its parent routing. Returns the results in that reverse order,
        /// or null as soon as FwdScheduleIt fails for any entry, discarding results already built.
        /// arr is updated in place with dates, outsourcing details and, when saving, new schedule
        /// ids.
        /// </summary>
        private _ScheduleResult[] ScheduleTheHierarchyInternal(ref Hierarchy[] arr, FDateTime dtStart, int iCoId, bool bSave, bool bShiftWise = false)
        {
            FDateTime _dtStart = dtStart;
            _ScheduleResult _result = null;
            List<_ScheduleResult> lstSchResult = new List<_ScheduleResult> { };
            List<FDateTime> arrStartDates = new List<FDateTime> { };
            for (int i = arr.Length - 1; i >= 0; i--)
            {
                arrStartDates.Clear();
                int j = arr.Length - 1;
                // Scans only later entries, which have already been scheduled, for children whose
                // parent routing is this entry's routing.
                for (; j > i; j--)
                {
                    if (arr[j].iParentRoutingId == arr[i].iRoutingId)
                    {
                        arr[i].dtStart = arr[j].dtEnd;
                        arrStartDates.Add(arr[j].dtEnd);
                    }
                }
                // The inner loop always ends with j equal to i, so the deciding test is whether
                // any child was found. Example: [A routing 10, B parent 10, C parent 10] gives C
                // and B the given start time and gives A the later of B's and C's end times.
                if (j == i && arrStartDates.Count == 0)
                    arr[i].dtStart = _dtStart;//for main Item 
                else if (arrStartDates.Count > 0)//for SubAssembly
                {
                    FDateTime dtStartDateTime = new FDateTime().MinValue;
                    for (int k = 0; k < arrStartDates.Count; k++)
                    {
                        if (arrStartDates[k] > dtStartDateTime)
                            dtStartDateTime = arrStartDates[k];
                    }
                    arr[i].dtStart = dtStartDateTime;
                }
                // FinishedList and arrCapacitiesAlloc are shared state used by FwdScheduleIt, so
                // they are cleared before each routing is scheduled.
                FinishedList.Clear();
                arrCapacitiesAlloc.Clear();
                _result = FwdScheduleIt(arr[i].iRoutingId, arr[i].dtStart, arr[i].dQty, null, iCoId);
                if (_result == null)
                    return null;
                _result.iProdOrderId = arr[i].iProdOrderId;
                _result.iScheduleId = arr[i].iScheduleId;
                lstSchResult.Add(_result);

                // dtOther replaces the computed start, so the stored start is the time
                // FwdScheduleIt reports rather than the requested one.
                arr[i].dtEnd = _result.dtFinish;
                arr[i].dtStart = _result.dtOther;
                arr[i].bOutSourced = _result.bOutsourced;
                arr[i].iVendorId = _result.iVendor;
                // Saving returns a new schedule id that replaces the entry's old one. The
                // shift-wise variant is used only when bShiftWise is set.
                if (bSave == true)
                {
                    if (!bShiftWise)
                        arr[i].iScheduleId = SaveSchedule(_result, 1, iCoId, null, null, null, 0);
                    else
                        arr[i].iScheduleId = SaveScheduleShiftWise(_result, 1, iCoId, null, null, null, 0, true);
                }

                //marking neutral schedules as -1 for CheckCapAlloc calculation afterwards
                for (j = 0; j < Allocations.Count; j++)
                {
                    Allocations _objAlloc = Allocations[j];
                    for (int k = 0; k < _objAlloc.Data.Count; k++)
                        if (_objAlloc.Data[k].iScheduleId == 0)
                            _objAlloc.Data[k].iScheduleId = -1;
                }
            }
            //Setting Schedule for neutral schedules
            for (int i = 0; i < Allocations.Count; i++)
            {
                // After all routings are done, both the -1 marks and any remaining 0 ids are reset
                // to 0. Only allocations with a positive schedule id keep their id.
                Allocations _objAlloc = Allocations[i];
                for (int j = 0; j < _objAlloc.Data.Count; j++)
                    if (!(_objAlloc.Data[j].iScheduleId > 0))
                        _objAlloc.Data[j].iScheduleId = 0;
            }

            return lstSchResult.ToArray();
        }



    }
}
