/*
 * Turns a stored routing into the scheduler's own node-and-path form, and forward-schedules a
 * quantity from a start time along a routing. It can also do this once per split and merge the
 * per-split results. FwdScheduleItManual first verifies the routing through a stored procedure,
 * then loads the routing, or reuses the instance's preloaded one for id -2. It then either records
 * a zero-duration placeholder for an unscheduled first step or hands the first path to
 * AllotThisWorkCenter, and enriches each returned allocation with work-center, mold or
 * capacity-tag names read from the database. The methods share instance state: the preferences
 * cache, the stored start time, and the Allocations, arrCapacitiesAlloc and FinishedList
 * collections that feed the returned arrays.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data.SqlClient;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using Focus.DatabaseFactory;
using Focus.Security.BL;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.BL;
using DravaTra.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Focus.TranSettings.BL;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using static DravaTra.BL.MRPBL;
using AllocationData = DravaTra.DataStructs.AllocationData;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Builds a RoutingInfo from a RoutingHeader: one RoutingDetail per routing node with its
        /// work-center options, plus the path list. The path list is flipped when bReverse is set,
        /// so the same scheduler can walk the routing backwards. Nodes whose body id appears in
        /// objProcessWiseNodes.lstFinishedProcess are marked not to schedule.
        /// </summary>
        private RoutingInfo ConvertRoutingStructure(RoutingHeader objRouting, bool bReverse, ScheduleNodes objProcessWiseNodes)
        {
            RoutingInfo objRouters = new RoutingInfo();
            List<DravaTra.DataStructs.Path> lstPath = new List<DravaTra.DataStructs.Path>();
            lstPath = new List<DravaTra.DataStructs.Path>();
            List<RoutingDetail> lstRouting = new List<RoutingDetail>();
            Routing RTR = new Routing();
            // Lot-size bounds, code and BOM id are copied straight across; the BOM id becomes the
            // variant id that is later stamped on allocations.
            objRouters.dFromLotSize = Convert.ToDouble(objRouting.dFromLotSize);
            objRouters.dToLotSize = Convert.ToDouble(objRouting.dToLotSize);
            objRouters.strCode = objRouting.sCode;
            objRouters.iVariantId = objRouting.iBomId;
            for (int i = 0; i < objRouting.arrRoutingNodes.Length; i++)
            {
                RoutingDetail objTemp = new RoutingDetail();
                // iNodeNo takes the node sequence, which is the number that path ends and the
                // scheduling code compare against.
                objTemp.iNodeNo = objRouting.arrRoutingNodes[i].iNodeSeq;
                objTemp.iRBodyId = objRouting.arrRoutingNodes[i].iBodyId;
                // A node already listed as a finished process is always skipped; otherwise the
                // routing's own do-not-schedule flag decides. The Count check only avoids running
                // the query on an empty list, and both branches give the same flag then.
                if (objProcessWiseNodes.lstFinishedProcess.Count > 0)
                {
                    if (objProcessWiseNodes.lstFinishedProcess.Where(p => p.ID == objRouting.arrRoutingNodes[i].iBodyId).Count() > 0)
                    {
                        objTemp.bDontSchedule = true;
                    }
                    else
                    {
                        objTemp.bDontSchedule = objRouting.arrRoutingNodes[i].bDoNotSchedule;
                    }
                }
                else
                {
                    objTemp.bDontSchedule = objRouting.arrRoutingNodes[i].bDoNotSchedule;
                }
                // A node without a work-center group gets exactly one WCData built from the node's
                // own fields; dMinQty is not set on this path, so it keeps the WCData default.
                if (objRouting.arrRoutingNodes[i].arrGroupWorkCenter.Length == 0)
                {
                    objTemp.arrWorkCenters = new DravaTra.DataStructs.WCData[1];
                    objTemp.arrWorkCenters[0] = new DravaTra.DataStructs.WCData();
                    objTemp.arrWorkCenters[0].iWorkCenter = objRouting.arrRoutingNodes[i].iWorkCenterId;
                    objTemp.arrWorkCenters[0].MinCapacity = objRouting.arrRoutingNodes[i].MinCapacity;
                    objTemp.arrWorkCenters[0].MaxCapacity = objRouting.arrRoutingNodes[i].MaxCapacity;
                    objTemp.arrWorkCenters[0].dBaseQty = objRouting.arrRoutingNodes[i].dBaseQty;
                    // Seven standard values are copied in order from dStdVal0 to dStdVal6, so
                    // index k always holds dStdValk.
                    objTemp.arrWorkCenters[0].arrStdVals = new decimal[7];
                    objTemp.arrWorkCenters[0].arrStdVals[0] = objRouting.arrRoutingNodes[i].dStdVal0;
                    objTemp.arrWorkCenters[0].arrStdVals[1] = objRouting.arrRoutingNodes[i].dStdVal1;
                    objTemp.arrWorkCenters[0].arrStdVals[2] = objRouting.arrRoutingNodes[i].dStdVal2;
                    objTemp.arrWorkCenters[0].arrStdVals[3] = objRouting.arrRoutingNodes[i].dStdVal3;
                    objTemp.arrWorkCenters[0].arrStdVals[4] = objRouting.arrRoutingNodes[i].dStdVal4;
                    objTemp.arrWorkCenters[0].arrStdVals[5] = objRouting.arrRoutingNodes[i].dStdVal5;
                    objTemp.arrWorkCenters[0].arrStdVals[6] = objRouting.arrRoutingNodes[i].dStdVal6;
                }
                else
                {
                    // With a group, each group member becomes one WCData in the same order, and
                    // here the minimum quantity is carried over as well.
                    objTemp.arrWorkCenters = new DravaTra.DataStructs.WCData[objRouting.arrRoutingNodes[i].arrGroupWorkCenter.Length];
                    for (int j = 0; j < objRouting.arrRoutingNodes[i].arrGroupWorkCenter.Length; j++)
                    {
                        objTemp.arrWorkCenters[j] = new DravaTra.DataStructs.WCData();
                        objTemp.arrWorkCenters[j].iWorkCenter = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].iWorkCenterId;
                        objTemp.arrWorkCenters[j].dBaseQty = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dBaseQuantity;
                        objTemp.arrWorkCenters[j].dMinQty = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dMinQuantity;
                        objTemp.arrWorkCenters[j].MinCapacity = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].MinCapacity;
                        objTemp.arrWorkCenters[j].MaxCapacity = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].MaxCapacity;
                        objTemp.arrWorkCenters[j].arrStdVals = new decimal[7];
                        objTemp.arrWorkCenters[j].arrStdVals[0] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal0;
                        objTemp.arrWorkCenters[j].arrStdVals[1] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal1;
                        objTemp.arrWorkCenters[j].arrStdVals[2] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal2;
                        objTemp.arrWorkCenters[j].arrStdVals[3] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal3;
                        objTemp.arrWorkCenters[j].arrStdVals[4] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal4;
                        objTemp.arrWorkCenters[j].arrStdVals[5] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal5;
                        objTemp.arrWorkCenters[j].arrStdVals[6] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal6;
                    }
                }
                lstRouting.Add(objTemp);
            }
            // With no stored paths a single default path is made: forward it runs from node 1 to
            // node 1, reversed it runs from 1 to 0.
            if (objRouting.arrRoutingPath == null || objRouting.arrRoutingPath.Length == 0)
            {
                var path = new DravaTra.DataStructs.Path();
                path.iTo = bReverse ? 0 : 1;
                path.iFrom = bReverse ? 1 : 1;
                lstPath.Add(path);
            }
            else
            {
                // Each stored edge is copied, with its ends swapped when reversing; the
                // quantity-after value moves with the edge unchanged.
                for (int i = 0; i < objRouting.arrRoutingPath.Length; ++i)
                {
                    try
                    {
                        var path = new DravaTra.DataStructs.Path();
                        path.iTo = bReverse ? objRouting.arrRoutingPath[i].iFrom : objRouting.arrRoutingPath[i].iTo;
                        path.iFrom = bReverse ? objRouting.arrRoutingPath[i].iTo : objRouting.arrRoutingPath[i].iFrom;
                        path.dQtyAfter = Convert.ToDouble(objRouting.arrRoutingPath[i].dQtyAfter);
                        lstPath.Add(path);
                    }
                    catch (Exception ex)
                    {
                        var eM = ex.Message;
                    }
                }
                // Reversing swaps both the ends and the order, so paths 1→2, 2→3 become 3→2, 2→1
                // and scheduling starts from the last node.
                if (bReverse) lstPath.Reverse();
            }
            objRouters.lstRoutingDet = lstRouting;
            objRouters.lstPath = lstPath;
            return objRouters;
        }

        /// <summary>
        /// ForwardSchedule for Split Schedule with variable parameters
        /// </summary>
        /// <param name="iRoutingId">Routing ID for Grid</param>
        /// <param name="dtStart">Start DateTime of the Iteration</param>
        /// <param name="objRes">Advanced Schedule Object</param>
        /// <param name="iCompanyId">Company ID for Func and SP execution</param>
        /// <param name="arrSplitSchedule">Split data from Grid Config</param>
        /// <returns></returns>
        public _ScheduleResult CheckFwdScheduleOnSplitSchedule(int iRoutingId,
                                                         FDateTime dtStart,
                                                         DravaTra.DataStructs.Allocations[] objRes,
                                                         int iCompanyId,
                                                         int iNodeBodyId = 0,
                                                         SplitSchedule[] arrSplitSchedule = null)
        {
            // Each split is scheduled on its own by FwdScheduleItManual, using that split's
            // adjusted quantity and the same start time, allocations and node body id. The first
            // result becomes the base, and later results' allocations and node capacities are
            // appended to it. A null or error result from any split is returned at once, and the
            // splits merged so far are discarded. With an empty split array, the new empty result
            // is returned.
            _ScheduleResult ResultFinal = new _ScheduleResult();
            for (int i = 0; i < arrSplitSchedule.Length; i++)
            {
                _ScheduleResult Result = FwdScheduleItManual(iRoutingId,
                                                                  dtStart,
                                                                  (double)arrSplitSchedule[i].dAdjustedQty,
                                                                  objRes,
                                                                  iCompanyId,
                                                                  iNodeBodyId,
                                                                  new SplitSchedule[] { arrSplitSchedule[i] });
                if (Result == null || Result.bError)
                    return Result;
                if (i == 0)
                {
                    ResultFinal = Result;
                }
                else
                {
                    // The merge builds fresh arrays in split order, so the allocations of split 0
                    // come before those of split 1, and so on.
                    List<Allocations> lstAllocations = new List<Allocations>();
                    lstAllocations.AddRange(ResultFinal.AllocArray);
                    lstAllocations.AddRange(Result.AllocArray);
                    ResultFinal.AllocArray = lstAllocations.ToArray();
                    List<NodeCapacitiesData> lstNodeCaps = new List<NodeCapacitiesData>();
                    lstNodeCaps.AddRange(ResultFinal.CapAlloc);
                    lstNodeCaps.AddRange(Result.CapAlloc);
                    ResultFinal.CapAlloc = lstNodeCaps.ToArray();
                }
            }
            return ResultFinal;
        }
        /// <summary>
        /// Forward-schedules dQty on the routing from dtStart and returns the allocations and node
        /// capacities with routing and product names filled in. It returns the CheckRouting result
        /// untouched when that reports an error, and null when the routing cannot be loaded or
        /// AllotThisWorkCenter yields null. When the routing has no paths, the result comes back
        /// without allocations.
        /// </summary>
        public _ScheduleResult FwdScheduleItManual(int iRoutingId,
                                                        FDateTime dtStart,
                                                        double dQty,
                                                        DravaTra.DataStructs.Allocations[] objRes,
                                                        int iCompanyId,
                                                        int iNodeBodyId = 0,
                                                        SplitSchedule[] arrSplitSchedule = null,
                                                        List<DravaTra.DataStructs.Allocations> lstTempAllocations = null)
        {
            // The database handle is bound to the company and reused for every query below,
            // including CheckRouting.
            Database objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            // MRP preferences are read once and cached on the instance; later calls reuse them.
            if (m_objMrpPref == null)
            {
                MRPPreferences objMrpPref = new MRPPreferences();
                m_objMrpPref = objMrpPref.GetPreferencesData(iCompanyId);
            }
            _ScheduleResult objResultFinal = CheckRouting(iRoutingId, ref objDB);
            if (objResultFinal.bError)
                return objResultFinal;
            RoutingInfo objRouting = null;
            // Routing id -2 makes the method use the routing already held in m_objRouting instead
            // of loading one, so that field must be set before such a call.
            if (iRoutingId == -2)
                objRouting = m_objRouting;
            else
            {
                if ((objRouting = LoadRoutingDetail(iRoutingId, false, iCompanyId)) == null)
                    return null;
                objRouting.iRoutingId = iRoutingId;
            }
            // The start time is also kept on the instance for the methods called below.
            this.dtStart = dtStart;
            int stop = 0;
            TimeSpan ts = new TimeSpan();
            FinishedDetails objFinished = null;
            List<object> lstValues = new List<object>();
            string strQuery = string.Empty;
            // Only the first path in the list is handed on here; its start node seeds the
            // scheduling.
            if (objRouting.lstPath.Count > 0)
            {
                DravaTra.DataStructs.Path path = objRouting.lstPath[0];
                List<AllocationData> arrAllocation = new List<AllocationData>();
                int listNodesCount = objRouting.lstPath.Count;
                // If either end of the first path is not to be scheduled, no work-center time is
                // booked. Instead, one allocation is recorded for the unscheduled end, with start,
                // end and material end all equal to dtStart and zero capacity.
                if (!ToBeSCheduled(objRouting, path.iFrom)
                    || !ToBeSCheduled(objRouting, path.iTo))
                {
                    bool bFrom = false;
                    Allocations objTemp = new Allocations();
                    objTemp.arrData = new AllocationData[1];
                    objTemp.arrData[0] = new AllocationData();
                    TimeData objInTimeData = new TimeData
                    {
                        dtStart = dtStart,
                        dtEnd = dtStart,
                        dtEndMat = dtStart,
                        fCapValue = 0,
                        fQty = Convert.ToDecimal(dQty)
                    };
                    objTemp.arrData[0].arrTimeData.Add(objInTimeData);

                    // bFrom picks which end the placeholder stands for: the from node when it is
                    // unscheduled, otherwise the to node.
                    if (!ToBeSCheduled(objRouting, path.iFrom))
                        bFrom = true;
                    // The loop does not stop at a match, so if several details share the node
                    // number the last one wins, and only its first work center and calendar are
                    // used. With no match, the work center keeps its initial value.
                    for (int i = 0; i < objRouting.lstRoutingDet.Count; i++)
                    {
                        if (objRouting.lstRoutingDet[i].iNodeNo == (bFrom ? path.iFrom : path.iTo))
                        {
                            objTemp.iWorkCenter = objRouting.lstRoutingDet[i].arrWorkCenters[0].iWorkCenter;
                            objTemp.iCalId = objRouting.lstRoutingDet[i].arrWorkCenters[0].iCal;
                        }
                    }
                    int iCapacityId = 0;
                    int iCalanderId = 0;
                    // Reads the first capacity and calendar linked to that work center; without a
                    // row, both ids stay 0 in the capacity record below.
                    strQuery = string.Format(@"Select Top 1 c.iMasterId iCapacityId, iCalender From muMrp_WorkCenter_Capacity_Details w
                                         Inner Join muMrp_Capacity c On w.iCapcity = c.iMasterId where w.iMasterId = {0}",
                                                              objTemp.iWorkCenter);
                    System.Data.IDataReader orRd = objDB.ExecuteReader(System.Data.CommandType.Text, strQuery);
                    if (orRd.Read())
                    {
                        iCapacityId = Convert.ToInt32(orRd[0]);
                        iCalanderId = Convert.ToInt32(orRd[1]);
                    }
                    orRd.Close();
                    // This branch adds to the instance lists as they stand, and also records the
                    // node as finished at dtStart with no start delay.
                    Allocations.Add(objTemp);
                    FinishedList.Add(new FinishedDetails { dStartAfter = 0, dtFinished = dtStart, dtStart = dtStart, iNode = bFrom ? path.iFrom : path.iTo });
                    NodeCapacitiesData objAlloc = new NodeCapacitiesData();
                    TimeData[] arrTimeData = new TimeData[] { objInTimeData };
                    objAlloc.arrCapacities = new List<CapacitiesData>();
                    // A single capacity entry with minimum quantity 1 and zero setup, run,
                    // teardown and usage times, reusing the same zero-length time slot as the
                    // allocation.
                    objAlloc.arrCapacities.Add(new CapacitiesData
                    {
                        arrTimeData = arrTimeData,
                        dMinQty = 1,
                        dSetupTime = 0,
                        dSingleTime = 0,
                        dTeardownTime = 0,
                        dUsage = 0,
                        dUsageMat = 0,
                        iCalendar = iCalanderId,
                        iCapacity = iCapacityId,
                        iCategory = 0,
                        iNodeNo = bFrom ? path.iFrom : path.iTo,
                        iWorkCenter = objTemp.iWorkCenter
                    });
                    objAlloc.iNodeId = bFrom ? path.iFrom : path.iTo;
                    arrCapacitiesAlloc.Add(objAlloc);
                }
                else
                {
                    // The normal path: AllotThisWorkCenter schedules from the first path's start
                    // node and returns a two-item list. Item 0 is the allocation data and item 1
                    // is the node capacities, and the casts below rely on that order.
                    lstValues = AllotThisWorkCenter(path.iFrom, objRouting, dQty, path, dtStart, objDB, iCompanyId, objRes, iNodeBodyId, arrSplitSchedule, lstTempAllocations);
                    // The instance lists are emptied after the call, so their contents are
                    // replaced by this run's capacities, and the allocations are rebuilt from
                    // arrAllocation in the loop below.
                    Allocations.Clear();
                    arrCapacitiesAlloc.Clear();
                    if (lstValues != null)
                    {
                        arrAllocation = (List<AllocationData>)lstValues[0];
                        arrCapacitiesAlloc.AddRange(((List<NodeCapacitiesData>)lstValues[1]));
                    }
                    else
                        return null;
                }
                // Caches the last capacity tag looked up and its name, so a repeated tag skips the
                // database query.
                int iOldMold = 0;
                string strOldCapacity = "";
                // If the unscheduled branch was taken, arrAllocation is still empty at this point
                // and this loop adds nothing.
                for (int i = 0; i < arrAllocation.Count; i++)
                {
                    // Each AllocationData becomes its own Allocations entry, held both in arrData
                    // and in Data. The entry is stamped with the routing and variant ids and that
                    // data's work-center, mold and capacity values.
                    Allocations objTemp = new Allocations();
                    objTemp.arrData = new AllocationData[1];
                    objTemp.arrData[0] = arrAllocation[i];
                    objTemp.Data.Add(arrAllocation[i]);
                    objTemp.iCalId = 0;
                    objTemp.iRoutingId = objRouting.iRoutingId;
                    objTemp.iVariantId = objRouting.iVariantId;
                    objTemp.iWorkCenter = arrAllocation[i].iWorkCenter;
                    objTemp.iMoldId = arrAllocation[i].iMold;
                    objTemp.dMaxCapacity = arrAllocation[i].dMaxCapacity;
                    objTemp.dMinCapacity = arrAllocation[i].dMinCapacity;
                    objTemp.iCapacityTagId = arrAllocation[i].iCapacityTagId;
                    objTemp.dConsumptionCapacity = arrAllocation[i].dConsumptionCapacity;
                    // The work-center name is read for each allocation; a missing row gives an
                    // empty name through Convert.ToString.
                    strQuery = string.Format("Select sName From mMrp_WorkCenter where iMasterId ={0}", arrAllocation[i].iWorkCenter);
                    objTemp.sWorkCenter = Convert.ToString(objDB.ExecuteScalar(System.Data.CommandType.Text, strQuery));
                    // A mold takes precedence over a capacity tag; the tag is only looked at when
                    // the mold id is not positive.
                    if (objTemp.iMoldId > 0)
                    {
                        // The mold master and its product tab table are taken from the MRP
                        // preferences. A dynamic query then reads the mold name, cavity and cycle
                        // time for the product made at node body iNodeBodyId, and only the first
                        // row is used.
                        strQuery = string.Format(@"declare @sMoldTagName varchar(max)='',@sMoldProductTabTableName varchar(max)=''
                        select @sMoldTagName=sMasterName from cCore_MasterDef where iMasterTypeId in( select isnull(iMoldTag,0) from cMRP_Preferences)
                        --select @sMoldTagName

                        select  @sMoldProductTabTableName = sTableName from cCore_MasterTabs 
                        inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                        where iMasterId = (Select iMoldTag from cMRP_Preferences) and iTabType= 0 and iTabSequence !=0
                        --print @sMoldProductTabTableName

                        declare @strQuery  nvarchar(max)
                        set @strQuery='Select MoldTable.sName,ProductLinkTable.cavity,ProductLinkTable.CycleTime From mMrp_'+@sMoldTagName+' MoldTable
                        inner join '+@sMoldProductTabTableName+' ProductLinkTable on MoldTable.iMasterId = ProductLinkTable.iMasterId
                        inner join (Select iProductId,iBodyId from mMRP_RoutingOutput group by iProductId,iBodyId) 
                        Rout on Rout.iProductId=ProductLinkTable.iProductName and iBodyId={0}
                        where MoldTable.iMasterId = {1}'
                        exec (@strQuery)
                        --print @strQuery", iNodeBodyId, arrAllocation[i].iMold);
                        System.Data.IDataReader orRd = objDB.ExecuteReader(System.Data.CommandType.Text, strQuery);
                        if (orRd.Read())
                        {
                            objTemp.sMold = Convert.ToString(orRd[0]);
                            objTemp.iCavity = Convert.ToInt32(orRd[1]);
                            objTemp.dCycleTime = Convert.ToDecimal(orRd[2]);
                        }
                        orRd.Close();
                    }
                    else if (objTemp.iCapacityTagId > 0)
                    {
                        // The cache compares against the last tag actually queried, so tags 5, 5,
                        // 7, 5 run three queries: 5, then 7, then 5 again.
                        if (iOldMold == objTemp.iCapacityTagId)
                        {
                            objTemp.sCapacityTagName = strOldCapacity;
                        }
                        else
                        {
                            // The capacity-profile master comes from the product-clubbing tag in
                            // the preferences. The dynamic query joins the work center's link tab
                            // to that profile and reads the profile name for this tag and work
                            // center.
                            strQuery = string.Format(@"declare @ProfMasterName nvarchar(1000)
                            Select  @ProfMasterName='vm'+sModule +'_' +sMasterName From cCore_MasterDef where iMasterTypeId = (Select ISNULL(iClubbingOfProductBasedOnTag,0) From cMRP_Preferences)
                            declare @sWorkcenterLinkTableName varchar(1000) = ''
                            declare @sWorkcenterLinkColumnName varchar(1000) = ''
                            select @sWorkcenterLinkTableName = sTableName, @sWorkcenterLinkColumnName=sFieldName from cCore_MasterTabs 
                            inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                            inner join cCore_MasterFields  on cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                            where cCore_MasterTabs.iMasterId = {0} and cCore_MasterTabs.iTabType = 2 
                            and cCore_MasterFields.iLinkMasterId = (select ISNULL(iClubbingOfProductBasedOnTag,0) from cMRP_Preferences)

                            declare @strQuery  nvarchar(max)
                            set @strQuery='Select CapProfile.sName,fMinCapacity,fMaxCapacity From vmMrp_WorkCenter
                            inner join '+@sWorkcenterLinkTableName+' WorkCenterLinkTab on vmMrp_WorkCenter.iMasterId = WorkCenterLinkTab.iMasterId
                            inner join '+@ProfMasterName+' CapProfile on WorkCenterLinkTab.'+@sWorkcenterLinkColumnName+' = CapProfile.iMasterId
                             where CapProfile.iMasterId = {1} and vmMrp_WorkCenter.iMasterId = {2}'
                            exec (@strQuery)", 305, arrAllocation[i].iCapacityTagId, arrAllocation[i].iWorkCenter);
                            System.Data.IDataReader orRd = objDB.ExecuteReader(System.Data.CommandType.Text, strQuery);
                            if (orRd.Read())
                            {
                                objTemp.sCapacityTagName = strOldCapacity = Convert.ToString(orRd[0]);
                            }
                            orRd.Close();
                            iOldMold = objTemp.iCapacityTagId;
                        }
                    }
                    Allocations.Add(objTemp);
                }
                // ToArray gives new arrays, so later changes to the instance lists do not alter
                // this result's arrays, though the elements are the same objects.
                objResultFinal.AllocArray = Allocations.ToArray();
                objResultFinal.CapAlloc = arrCapacitiesAlloc.ToArray();
                objResultFinal.iRoutingId = iRoutingId;
                objResultFinal.strRoutingCode = objRouting.strCode;
                // The product name and code come from the routing's BOM through fMRP_Product; if
                // no row comes back, they stay unset.
                strQuery = string.Format(@"select szName, a.szCode from dbo.fMRP_Product(0) a join mMRP_RoutingHeader on a.iBomId =  mMRP_RoutingHeader.iBomId where mMRP_RoutingHeader.iRoutingId  = {0}", iRoutingId);
                try
                {
                    var orRd1 = objDB.ExecuteReader(System.Data.CommandType.Text, strQuery);
                    if (orRd1.Read())
                    {
                        objResultFinal.strProduct = Convert.ToString(orRd1["szName"]);
                        objResultFinal.strProductCode = Convert.ToString(orRd1["szCode"]);
                    }
                    orRd1.Close();
                }
                catch (System.Exception)
                {
                    // Any failure of the product lookup shows the name as "N/A" instead of failing
                    // the schedule.
                    objResultFinal.strProduct = "N/A";
                }
            }
            return objResultFinal;
        }

        private _ScheduleResult CheckRouting(int iRoutingId, ref Database objDB)
        {
            _ScheduleResult objResult = new _ScheduleResult();
            objResult.bError = false;
            System.Data.Common.DbCommand objCommand = objDB.GetStoredProcCommand("pMRP_VerifyRouting");
            objDB.AddInParameter(objCommand, "@iRoutingId", System.Data.DbType.Int32, iRoutingId);
            // Both outputs are capped at 512 characters by their declared size.
            objDB.AddOutParameter(objCommand, "@sReason", System.Data.DbType.String, 512);
            objDB.AddOutParameter(objCommand, "@sNodes", System.Data.DbType.String, 512);
            try
            {
                objDB.ExecuteNonQuery(objCommand);
                // Convert.ToString turns a null or DBNull output into an empty string, so an unset
                // @sNodes counts as no problem.
                string strReason = Convert.ToString(objDB.GetParameterValue(objCommand, "@sReason"));
                string strNodes = Convert.ToString(objDB.GetParameterValue(objCommand, "@sNodes"));
                if (strNodes != "")
                {
                    objResult.bError = true;
                    objResult.strErrorText = strReason + " " + strNodes;
                    // The last two characters of the joined text are cut off. Because the nodes
                    // text is non-empty and a space is added, there are always at least two. If
                    // the nodes came back as "3, 5, " after reason "Node missing", the message
                    // becomes "Node missing 3, 5".
                    objResult.strErrorText = objResult.strErrorText.Substring(0, objResult.strErrorText.Length - 2);
                    // For the error message, the routing code and the BOM name, product code and
                    // product name of the routing's main output are looked up; isnull turns
                    // missing values into empty strings.
                    string strBomName = string.Format(@"Select isnull(RoutingHeader.sCode,'') RoutingCode,isnull(vmCore_Product.sCode,'') ProductCode,isnull(vmCore_Product.sName,'') ProductName,isnull(mMRP_BomHeader.sName,'') BOMName From mMRP_RoutingHeader RoutingHeader
                                inner join mMRP_BomVariantHeader  on mMRP_BomVariantHeader.iVariantId =RoutingHeader.iBomId
                                inner join mMRP_BOMBody  on mMRP_BOMBody.iVariantId = mMRP_BomVariantHeader.iVariantId And mMRP_BOMBody.bMainOutPut = 1 And bInput = 0
                                Inner Join mMRP_BomHeader On mMRP_BomHeader.iBomId= mMRP_BomVariantHeader.iBomId
                                Inner Join vmCore_Product On mMRP_BOMBody.iProductId= vmCore_Product.iMasterId And vmCore_Product.iTreeId = 0
                                where iRoutingId =  {0}", iRoutingId);
                    System.Data.IDataReader rd = objDB.ExecuteReader(System.Data.CommandType.Text, strBomName);
                    if (rd.Read())
                    {
                        objResult.strBOMName = Convert.ToString(rd["BOMName"]);
                        objResult.strRoutingCode = Convert.ToString(rd["RoutingCode"]);
                        objResult.strProduct = Convert.ToString(rd["ProductName"]);
                        objResult.strProductCode = Convert.ToString(rd["ProductCode"]);
                    }
                    rd.Close();
                    return objResult;
                }
                return objResult;
            }
            catch (Exception)
            {
                // Any exception returns the result as built so far: bError stays false if the
                // procedure call itself threw, and is true if the failure came during the name
                // lookup.
                return objResult;
            }
        }
    }
}
