/*
 * Plans production against work-center capacity and stores the outcome. SavePreSchedule writes a
 * scheduling result as one header row plus one detail row per time slice, all inside a single
 * transaction. The capacity check works in three steps. FillWorkCenterCapacityData reads the
 * capacity already booked on a work center and groups it into time windows, then merges in
 * allocations not yet saved. CheckAlreadyExistingScheduleForCapacity fills each window's free room
 * with the requested quantity. FillOtherCapData adds matching entries for the other capacity
 * categories of the same schedule. Every query uses the company's table suffix, and the capacity
 * path depends on the m_objMrpPref alternate-quantity flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DravaTra.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.MRP.DataStructs;
using Focus.Common.BL;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using System.Linq;
using AllocationData = DravaTra.DataStructs.AllocationData;
namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Reads the schedule id stored on a production order row in the company's production-order
        /// table.
        /// </summary>
        public long GetEixtingScheduleIdForProductionOrder(long iProductionOrderId,int iCompanyId)
        {
            Database objDB = null;
            long iScheduleId = 0;
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            // The company suffix selects that company's own copy of the table.
            string sSql = string.Format("select iScheduleId from tMrp_ProdOrder{0} where iProdOrderId={1}", FConvert.GetSuffix(iCompanyId), iProductionOrderId);
            // ExecuteScalar returns null when no row matches, and Convert.ToInt64(null) yields 0,
            // so an unknown production order gives 0.
            iScheduleId = Convert.ToInt64(objDB.ExecuteScalar(CommandType.Text, sSql));
            return iScheduleId;
        }
        /// <summary>
        /// Saves a scheduling result as a pre-schedule and returns the new header id, or 0 on any
        /// failure. Data flows from objRes.CapAlloc: each node's capacities, and each capacity's
        /// time slices, become one detail row under the header. The header's routing comes from
        /// objRes.iRoutingId, not from the iRoutingId argument.
        /// </summary>
        public long SavePreSchedule(_ScheduleResult objRes, int iPrePlanId, int iVarientId, int iRoutingId, int iProductId, int iLoginId, ProcessType ProcessType,int iCompanyId)
        {
            // A null result returns 0 before any connection is opened.
            if (objRes == null) return 0;

            Database objDB = null;
            DbTransaction objDbT = null;
            DbCommand objCmd = null;
            DbConnection objCon = null;

            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            objCon = objDB.CreateConnection();
            objCon.Open();

            // The header and all detail rows share this transaction, so a failure part-way leaves
            // none of the rows committed.
            objDbT = objCon.BeginTransaction();
            if (objRes == null) return 0;

            long iSchedule = 0;
            try
            {
                // The header is stamped with today's Gregorian date and the current time. "select
                // @@identity" in the same batch returns the id generated for this insert, which
                // every detail row needs as its iScheduleId.
                string sSql = string.Format(@"insert into tMRP_PreScheduleHeder{4}(iRoutingId, iDate, iTime, iLoginId) 
												values({0}, {1}, {2}, {3});
                                                select @@identity",
                                            objRes.iRoutingId, new Date().GetToday(CalendarType.GregorianCalendar).Value, Time.Now.Value, iLoginId, FConvert.GetSuffix(iCompanyId));
                objCmd = objDB.GetSqlStringCommand(sSql);
                // The identity is converted with ToInt32, so the id must fit in an int even though
                // it is returned as a long.
                iSchedule = Convert.ToInt32(objDB.ExecuteScalar(objCmd, objDbT));

                // An id below 1 means no usable header, and the method returns 0 without writing
                // any details.
                if (iSchedule < 1)
                    return 0;

                foreach (NodeCapacitiesData arrNodeCap in objRes.CapAlloc)
                {
                    foreach (CapacitiesData arrCap in arrNodeCap.arrCapacities)
                    {
                        // A capacity whose arrTimeData is null writes no rows rather than
                        // throwing; otherwise each time slice writes one row.
                        for (int iIdx = 0; arrCap.arrTimeData != null && iIdx < arrCap.arrTimeData.Length; iIdx++)
                        {
                            #region QueryForSavingPreScheduleDetail
                            // Capacities with no mold (iMold 0 or below) use the shorter column
                            // list without iMoldId and iProcessType. Both forms always write
                            // bConfirmed = 1 and iProcessId = 0.
                            if (arrCap.iMold <= 0)
                            {
                                sSql = string.Format(@"insert into tMRP_PreScheduleDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed,iProcessId) 
												                      values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1,{11})"
                                            , iSchedule, arrCap.iWorkCenter, arrNodeCap.iNodeId, arrCap.iCapacity, arrCap.arrTimeData[iIdx].dtStart.Value, arrCap.arrTimeData[iIdx].dtEnd.Value, arrCap.arrTimeData[iIdx].dtEndMat.Value
                                            , arrCap.arrTimeData[iIdx].fCapValue, arrCap.arrTimeData[iIdx].fQty, arrCap.iCalendar, FConvert.GetSuffix(iCompanyId), 0);
                            }
                            else
                            {
                                // The mold form also records the mold id and the numeric value of
                                // the ProcessType argument. Placeholder {10} is the table suffix,
                                // which is why the later values are numbered {11} to {13}.
                                sSql = string.Format(@"insert into tMRP_PreScheduleDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed,iMoldId,iProcessId,iProcessType) 
												                      values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1,{11},{12},{13})"
                                            , iSchedule, arrCap.iWorkCenter, arrNodeCap.iNodeId, arrCap.iCapacity, arrCap.arrTimeData[iIdx].dtStart.Value, arrCap.arrTimeData[iIdx].dtEnd.Value, arrCap.arrTimeData[iIdx].dtEndMat.Value
                                            , arrCap.arrTimeData[iIdx].fCapValue, arrCap.arrTimeData[iIdx].fQty, arrCap.iCalendar, FConvert.GetSuffix(iCompanyId), arrCap.iMold, 0, (int)ProcessType);
                            }

                            #endregion
                            objCmd = objDB.GetSqlStringCommand(sSql);
                            objDB.ExecuteNonQuery(objCmd, objDbT);
                        }
                    }
                }

                // The commit happens only after every detail row has been written.
                objDbT.Commit();
            }
            catch (Exception ex)
            {
                // On any exception the message is logged to MRPLOG, every row is rolled back, and
                // 0 is returned. The finally block closes the connection on every path that
                // reaches the try.
                FConvert.LogFile("MRPLOG", ex.Message);
                objDbT.Rollback();
                iSchedule = 0;
            }
            finally { objCon.Close(); }
            return iSchedule;
        }

        /// <summary>
        /// Fits the quantity dQty into the free room of the time windows already booked on a work
        /// center. The result has two entries: index 0 is the list of AllocationData, and index 1
        /// is the list of NodeCapacitiesData for node iNode. When the alternate-quantity preference
        /// is off, the returned list is empty. Through the ref parameter, dQty comes back holding
        /// the quantity that could not be placed.
        /// </summary>
        private List<object> CheckAlreadyExistingScheduleForCapacity(Database objDB,WCData WCData, int iProfileId, long iFStartDate,RoutingInfo objRoutingInfo, ref decimal dQty, int iNode,List<Allocations> lstTempAllocations=null,int iCompanyId=0)
        {
            List<object> lstResult = new List<object>();
            List<NodeCapacitiesData> lstAllNodeCapData = new List<NodeCapacitiesData>();
            List<AllocationData> lstAllAllocationData = new List<AllocationData>();

            if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
            {
                List<AllocDetailsData> lstData = new List<AllocDetailsData>();
                decimal d;
                // Within this branch the flag is always true, so d is the requested quantity
                // converted to alternate units. d is computed once and stays fixed while dQty
                // shrinks across windows.
                if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                    d = CalculateAlternateQty(objDB, dQty, objRoutingInfo.iVariantId,0);
                else
                    d = dQty;
                // Each returned window carries fTotalALtQty, the amount already booked in it in
                // alternate units, including any lstTempAllocations on this work center.
                lstData = FillWorkCenterCapacityData(objDB, WCData.iWorkCenter, iFStartDate, iProfileId, lstTempAllocations, iCompanyId);
                for (int i = 0; i < lstData.Count; i++)
                {
                    // Free room = maximum capacity − already booked. For example, MaxCapacity 100
                    // with 70 booked leaves 30.
                    decimal dBalanceReverseQty = WCData.MaxCapacity - lstData[i].fTotalALtQty;

                    decimal dBalanceQty = 0;
                    // A full window, or a quantity already fully placed, leaves dBalanceQty at 0,
                    // so no allocation is created for this window.
                    if (dBalanceReverseQty > 0 && dQty > 0)
                    {
                        // If the room exceeds the whole converted request (room 30, d 20), the
                        // whole remaining dQty goes into this window. The consumption is set to d,
                        // and dQty drops to 0, so every later window is skipped.
                        if (dBalanceReverseQty > d)
                        {
                            dBalanceReverseQty = d;
                            dBalanceQty = dQty;
                            dQty = 0;
                        }
                        else
                        {
                            // Otherwise the window is filled to its maximum. The room is converted
                            // back into base quantity and rounded down, so a window never takes a
                            // fraction: a conversion of 12.6 places 12 and reduces dQty by 12.
                            if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                            {
                                decimal dBalanceQtyTemp = CalculateAlternateQtyForMaxCpacity(objDB, dBalanceReverseQty, objRoutingInfo.iVariantId,0);
                                dBalanceQty = Math.Floor(dBalanceQtyTemp);
                            }
                            else
                            {
                                dBalanceQty = dBalanceReverseQty;
                            }
                            dQty = dQty - dBalanceQty;
                        }
                    }
                    // Builds one allocation for the quantity placed in this window, mirrored as a
                    // node capacity entry for node iNode.
                    if (dBalanceQty > 0)
                    {
                        AllocDetailsData objAllocDetailsData = lstData[i];
                        Allocations data = new Allocations();
                        data.arrData = new AllocationData[1];
                        
                        AllocationData objdata = new AllocationData();
                        data.arrData[0] = new AllocationData();
                        // The time slice copies the window's dates, its first booked entry's
                        // fCapValue, and the quantity placed here. The same slice object is shared
                        // by the allocation and the node capacity below.
                        TimeData objTimeData = new TimeData() { dtStart = new FDateTime(objAllocDetailsData.iStartDate, CalendarType.GregorianCalendar), dtEnd = new FDateTime(objAllocDetailsData.iEndDate, CalendarType.GregorianCalendar), dtEndMat = new FDateTime(objAllocDetailsData.iEndDateMat, CalendarType.GregorianCalendar), fCapValue = Convert.ToDouble(objAllocDetailsData.lstAllocDetailsQtyData[0].fCapValue), fQty = Convert.ToDecimal(dBalanceQty) };

                        objdata.arrTimeData.Add(objTimeData);

                        objdata.iWorkCenter = objAllocDetailsData.iWorkCenter;
                        // Only windows read from the database have a schedule id above 0. Windows
                        // built from temporary allocations have id 0 and are not flagged as
                        // existing.
                        if (lstData[i].iScheduleId > 0)
                        objdata.bInExistingSchedule = true;
                        objdata.dMaxCapacity = WCData.MaxCapacity;
                        objdata.dMinCapacity = WCData.MinCapacity;
                        objdata.iCapacityTagId = iProfileId;
                        objdata.SchProcessType = ProcessType.Capacity;
                        // dConsumptionCapacity is the capacity used in alternate units, while fQty
                        // holds the placed quantity in base units.
                        objdata.dConsumptionCapacity = dBalanceReverseQty;
                        data.arrData[0] = objdata;
                        data.Data.Add(objdata);
                        data.iWorkCenter = objAllocDetailsData.iWorkCenter;
                        data.iCalId = objAllocDetailsData.iCal;
                        if (lstData[i].iScheduleId >0)
                            data.bInExistingSchedule = true;
                        data.dMaxCapacity = WCData.MaxCapacity;
                        data.dMinCapacity = WCData.MinCapacity;
                        data.iCapacityTagId = iProfileId;
                        data.iRoutingId = objRoutingInfo.iRoutingId;
                        data.iVariantId = objRoutingInfo.iVariantId;
                        data.dConsumptionCapacity = dBalanceReverseQty;
                        data.SchProcessType = ProcessType.Capacity;
                        // The allocation is registered through Allocations.Add before the node
                        // data is built.
                        Allocations.Add(data);
                        NodeCapacitiesData dataNodeCapacities = new NodeCapacitiesData();
                        TimeData[] objTimeData1 = new TimeData[] { objTimeData };
                        dataNodeCapacities.arrCapacities = new List<CapacitiesData>();
                        // The node capacity has one entry with a minimum quantity of 1 and zero
                        // setup, run, teardown and usage times. Only the window's calendar,
                        // capacity, node and work center are carried over.
                        dataNodeCapacities.arrCapacities.Add(new CapacitiesData { arrTimeData = objTimeData1, dMinQty = 1, dSetupTime = 0, dSingleTime = 0, dTeardownTime = 0, dUsage = 0, dUsageMat = 0, iCalendar = objAllocDetailsData.iCal, iCapacity = objAllocDetailsData.iCapacity, iCategory = 0, iNodeNo = iNode, iWorkCenter = objAllocDetailsData.iWorkCenter });
                        dataNodeCapacities.iNodeId = iNode;
                        lstAllNodeCapData.Add(dataNodeCapacities);
                        lstAllAllocationData.Add(data.arrData[0]);
                        // Appends entries for the other capacity categories booked with the same
                        // schedule and work center, using the same window and placed quantity.
                        FillOtherCapData(ref lstAllNodeCapData, ref lstAllAllocationData, objAllocDetailsData,objDB,WCData,dBalanceQty,iProfileId,iNode,iCompanyId);
                    }
                }
                // The order of these two Add calls is fixed: callers read allocations at index 0
                // and node capacities at index 1.
                lstResult.Add(lstAllAllocationData);
                lstResult.Add(lstAllNodeCapData);
            }
            return lstResult;
        }
        /// <summary>
        /// For one booked window, finds each distinct capacity with a non-zero category that is
        /// booked under the same schedule and work center in process-type 3 rows. For each one, it
        /// appends an allocation and a node capacity entry to the two caller lists. The
        /// dBalanceReverseQty argument receives the quantity placed in the window, and it becomes
        /// each entry's fQty.
        /// </summary>
        private void FillOtherCapData(ref List<NodeCapacitiesData> lstAllNodeCapData, ref List<AllocationData> lstAllAllocationData,AllocDetailsData objAllocDetailsData,Database objDB,WCData data, decimal dBalanceReverseQty, int iProfileId, int iNode, int iCompanyId)
        {
            List<object> lstResult = new List<object>();
            // The join to the production-order table limits results to schedules that belong to a
            // production order. DISTINCT yields one entry per capacity/category pair, however many
            // detail rows exist.
            string strOtherCap = string.Format(@"select distinct iCapacity,iCapacitycategory from tMrp_AllocDetails{0} AllocDetails
                                inner join tMrp_ProdOrder{1} ProdOrders on  ProdOrders.iScheduleId = AllocDetails.iScheduleId
                                inner join muMrp_Capacity cap on cap.iMasterId = iCapacity
                                where iCapacitycategory <> 0 And AllocDetails.iScheduleId = {2} And iWorkCenter = {3} And iProcessType = 3", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId),
                                                                                                                                   objAllocDetailsData.iScheduleId, objAllocDetailsData.iWorkCenter);
            IDataReader rdr = objDB.ExecuteReader(CommandType.Text, strOtherCap);
            while (rdr.Read())
            {
                Allocations objAllocation = new Allocations();
                objAllocation.arrData = new AllocationData[1];
                objAllocation.arrData[0] = new AllocationData();
                // Each entry reuses the window's dates and its first booked entry's fCapValue, so
                // the other categories line up in time with the base capacity.
                TimeData objTimeData = new TimeData() { dtStart = new FDateTime(objAllocDetailsData.iStartDate, CalendarType.GregorianCalendar), dtEnd = new FDateTime(objAllocDetailsData.iEndDate, CalendarType.GregorianCalendar), dtEndMat = new FDateTime(objAllocDetailsData.iEndDateMat, CalendarType.GregorianCalendar), fCapValue = Convert.ToDouble(objAllocDetailsData.lstAllocDetailsQtyData[0].fCapValue), fQty = Convert.ToDecimal(dBalanceReverseQty) };
                objAllocation.arrData[0].arrTimeData.Add(objTimeData);
                objAllocation.iWorkCenter = objAllocDetailsData.iWorkCenter;
                objAllocation.iCalId = objAllocDetailsData.iCal;
                // These entries are always flagged as existing-schedule allocations, whatever the
                // window's schedule id.
                objAllocation.bInExistingSchedule = true;
                objAllocation.dMaxCapacity = data.MaxCapacity;
                objAllocation.dMinCapacity = data.MinCapacity;
                objAllocation.iCapacityTagId = iProfileId;
                objAllocation.SchProcessType = ProcessType.Capacity;
                Allocations.Add(objAllocation);

                NodeCapacitiesData dataNodeCapacities = new NodeCapacitiesData();
                TimeData[] objTimeData1 = new TimeData[] { objTimeData };
                dataNodeCapacities.arrCapacities = new List<CapacitiesData>();
                // Unlike the base entry, the capacity id and category come from the query row, not
                // from the window.
                dataNodeCapacities.arrCapacities.Add(new CapacitiesData { arrTimeData = objTimeData1, dMinQty = 1, dSetupTime = 0, dSingleTime = 0, dTeardownTime = 0, dUsage = 0, dUsageMat = 0, iCalendar = objAllocDetailsData.iCal, iCapacity = Convert.ToInt32(rdr["iCapacity"]), iCategory = Convert.ToInt32(rdr["iCapacitycategory"]), iNodeNo = iNode, iWorkCenter = objAllocDetailsData.iWorkCenter });
                dataNodeCapacities.iNodeId = iNode;
                lstAllNodeCapData.Add(dataNodeCapacities);
                lstAllAllocationData.Add(objAllocation.arrData[0]);
            }
            // The reader is closed only after the loop. An exception while reading leaves this
            // line unreached.
            rdr.Close();
        }

        /// <summary>
        /// Returns the booked time windows of one work center from iFStartDate on, each summing its
        /// quantity per routing and in total. Rows are keyed by start and end date. Windows from
        /// the database come first, then the matching lstTempAllocations are merged in. The result
        /// feeds the free-room calculation in CheckAlreadyExistingScheduleForCapacity.
        /// </summary>
        private List<AllocDetailsData> FillWorkCenterCapacityData(Database objDB, int iWorkCenter, long iFStartDate, int iProfileId, List<Allocations> lstTempAllocations=null,int iCompanyId=0)
        {
            List<AllocDetailsData> lstData = new List<AllocDetailsData>();

            // Only base-capacity rows are read (capacity category 0, process type 3). The
            // iProfileId argument is matched against the iMoldId column.
            string strCaps = string.Format(@"select AllocDetails.iWorkCenter, AllocDetails.fQty,AllocDetails.fCapValue,AllocDetails.iCal,AllocDetails.iStartDate,
                AllocDetails.iEndDate,AllocDetails.iEndDateMat,ProdOrders.iRoutingId,ProdOrders.iVaraintId,iMoldId,iCapacity,AllocDetails.iScheduleId from tMrp_AllocDetails{0} AllocDetails
                inner join tMrp_ProdOrder{1} ProdOrders on  ProdOrders.iScheduleId = AllocDetails.iScheduleId
                inner join muMrp_Capacity cap on cap.iMasterId = iCapacity
                where iWorkCenter = {2} And iProcessType = 3 And AllocDetails.iStartDate >= {3} And iMoldId = {4} And iCapacitycategory = 0", FConvert.GetSuffix(iCompanyId), 
                FConvert.GetSuffix(iCompanyId), iWorkCenter, iFStartDate, iProfileId);
            IDataReader rdr = objDB.ExecuteReader(CommandType.Text, strCaps);
            while (rdr.Read())
            {
                // The first row always opens a new window. Later rows go through the matching
                // search below, which opens a window only when none matches.
                if (lstData.Count == 0)
                {
                    AllocDetailsData obj = new AllocDetailsData();
                    obj.iScheduleId = Convert.ToInt64(rdr["iScheduleId"]);
                    obj.iWorkCenter = Convert.ToInt32(rdr["iWorkCenter"]);
                    obj.iStartDate = Convert.ToInt64(rdr["iStartDate"]);
                    obj.iEndDate = Convert.ToInt64(rdr["iEndDate"]);
                    obj.iEndDateMat = Convert.ToInt64(rdr["iEndDateMat"]);
                    obj.iCal = Convert.ToInt32(rdr["iCal"]);
                    obj.iCapacity = Convert.ToInt32(rdr["iCapacity"]);
                    obj.lstAllocDetailsQtyData = new List<AllocDetailsQtyData>();
                    AllocDetailsQtyData objQty = new AllocDetailsQtyData();
                    objQty.iRoutingId = Convert.ToInt32(rdr["iRoutingId"]);
                    objQty.iVaraintId = Convert.ToInt32(rdr["iVaraintId"]);
                    objQty.fCapValue = Convert.ToDecimal(rdr["fCapValue"]);
                    objQty.fQty = Convert.ToDecimal(rdr["fQty"]);
                    obj.lstAllocDetailsQtyData.Add(objQty);
                    if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                        obj.fTotalALtQty = CalculateAlternateQty(objDB, objQty.fQty, objQty.iVaraintId,0);
                    else
                        obj.fTotalALtQty = objQty.fQty;
                    lstData.Add(obj);
                }
                else
                {
                    bool bFound = false;
                    for (int i = 0; i < lstData.Count; i++)
                    {
                        AllocDetailsData objA = lstData[i];
                        // Windows match on start and end dates alone. A window keeps the schedule
                        // id, calendar and capacity of the first row that opened it, even if later
                        // rows come from other schedules.
                        if (objA.iStartDate == Convert.ToInt64(rdr["iStartDate"]) && objA.iEndDate == Convert.ToInt64(rdr["iEndDate"]))
                        {
                            bFound = true;
                            bool bFromdb = false;
                            for (int j = 0; j < objA.lstAllocDetailsQtyData.Count; j++)
                            {
                                AllocDetailsQtyData objQty = objA.lstAllocDetailsQtyData[j];
                                // Rows with the same routing add up into one entry. For example,
                                // rows for routing 5 with 10 and 4, then routing 7 with 3, give
                                // entries of 14 and 3 and a total of 17 when alternate quantities
                                // are off.
                                if (objQty.iRoutingId == Convert.ToInt32(rdr["iRoutingId"]))
                                {
                                    bFromdb = true;
                                    AllocDetailsQtyData y = objQty;
                                    y.fQty += Convert.ToDecimal(rdr["fQty"]);
                                    if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                                        lstData[i].fTotalALtQty += CalculateAlternateQty(objDB, Convert.ToDecimal(rdr["fQty"]), Convert.ToInt32(rdr["iVaraintId"]),0);
                                    else
                                        lstData[i].fTotalALtQty += Convert.ToDecimal(rdr["fQty"]);
                                    break;
                                }
                            }
                            // A routing not yet in the window gets its own entry, and its quantity
                            // is still added to the window total.
                            if (!bFromdb)
                            {
                                AllocDetailsQtyData objQty = new AllocDetailsQtyData();
                                objQty.iRoutingId = Convert.ToInt32(rdr["iRoutingId"]);
                                objQty.iVaraintId = Convert.ToInt32(rdr["iVaraintId"]);
                                objQty.fCapValue = Convert.ToDecimal(rdr["fCapValue"]);
                                objQty.fQty = Convert.ToDecimal(rdr["fQty"]);
                                lstData[i].lstAllocDetailsQtyData.Add(objQty);
                                if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                                    lstData[i].fTotalALtQty = lstData[i].fTotalALtQty + CalculateAlternateQty(objDB, objQty.fQty, objQty.iVaraintId,0);
                                else
                                    lstData[i].fTotalALtQty = lstData[i].fTotalALtQty + objQty.fQty;
                            }
                        }
                    }
                    // No window with these dates exists yet, so the row opens a new one.
                    if (!bFound)
                    {
                        AllocDetailsData objQty = new AllocDetailsData();
                        objQty.iScheduleId = Convert.ToInt64(rdr["iScheduleId"]);
                        objQty.iWorkCenter = Convert.ToInt32(rdr["iWorkCenter"]);
                        objQty.iStartDate = Convert.ToInt64(rdr["iStartDate"]);
                        objQty.iEndDate = Convert.ToInt64(rdr["iEndDate"]);
                        objQty.iEndDateMat = Convert.ToInt64(rdr["iEndDateMat"]);
                        objQty.iCal = Convert.ToInt32(rdr["iCal"]);
                        objQty.iCapacity = Convert.ToInt32(rdr["iCapacity"]);
                        objQty.lstAllocDetailsQtyData = new List<AllocDetailsQtyData>();
                        AllocDetailsQtyData objSub = new AllocDetailsQtyData();
                        objSub.iRoutingId = Convert.ToInt32(rdr["iRoutingId"]);
                        objSub.iVaraintId = Convert.ToInt32(rdr["iVaraintId"]);
                        objSub.fCapValue = Convert.ToDecimal(rdr["fCapValue"]);
                        objSub.fQty = Convert.ToDecimal(rdr["fQty"]);
                        objQty.lstAllocDetailsQtyData.Add(objSub);
                        if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                            objQty.fTotalALtQty = CalculateAlternateQty(objDB, objSub.fQty, objSub.iVaraintId,0);
                        else
                            objQty.fTotalALtQty = objSub.fQty;
                        lstData.Add(objQty);
                    }
                }
            }
            rdr.Close();
            // Allocations made earlier in the same run, but not yet saved, are merged in so their
            // quantities also count against capacity.
            if (lstTempAllocations != null && lstTempAllocations.Count > 0)
            {
                for (int i = 0; i < lstTempAllocations.Count; i++)
                {
                    // Only allocations on the requested work center are merged.
                    if (lstTempAllocations[i].iWorkCenter != iWorkCenter) continue;

                    Allocations psched = lstTempAllocations[i];
                    int iCapacity = 0;
                    // Looks up the work center's capacity and calendar, writing the calendar id
                    // back into the allocation's iCalId.
                    LoadCalIdFromWorkCenter(objDB, psched.iWorkCenter, ref iCapacity, ref psched.iCalId);
                    // Only the first time slice of an allocation's first data entry is used, so
                    // each merged allocation must have at least one of each.
                    if(lstData.Count == 0 )
                    {
                        AllocDetailsData objQty = new AllocDetailsData();
                        // Windows created from temporary allocations get schedule id 0, which
                        // keeps them out of the existing-schedule flag and gives no schedule to
                        // look up in FillOtherCapData.
                        objQty.iScheduleId = 0;
                        objQty.iWorkCenter = psched.iWorkCenter;
                        objQty.iStartDate = psched.arrData[0].arrTimeData[0].dtStart.Value;
                        objQty.iEndDate = psched.arrData[0].arrTimeData[0].dtEnd.Value;
                        objQty.iEndDateMat = psched.arrData[0].arrTimeData[0].dtEndMat.Value;
                        objQty.iCal = psched.iCalId;
                        objQty.iCapacity = iCapacity;
                        objQty.lstAllocDetailsQtyData = new List<AllocDetailsQtyData>();
                        AllocDetailsQtyData objSub = new AllocDetailsQtyData();
                        objSub.iRoutingId = psched.iRoutingId;
                        objSub.iVaraintId = psched.iVariantId;
                        objSub.fCapValue = (decimal)psched.arrData[0].arrTimeData[0].fCapValue;
                        objSub.fQty = psched.arrData[0].arrTimeData[0].fQty;
                        objQty.lstAllocDetailsQtyData.Add(objSub);
                        if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                            objQty.fTotalALtQty = CalculateAlternateQty(objDB, objSub.fQty, objSub.iVaraintId,0);
                        else
                            objQty.fTotalALtQty = objSub.fQty;
                        lstData.Add(objQty);
                    }
                    else
                    {
                        bool bFound1 = false;
                        for (int k = 0; k < lstData.Count; k++)
                        {
                            AllocDetailsData objA = lstData[k];
                            // Matching here also compares the work center, then merges by routing
                            // exactly as for database rows.
                            if (objA.iWorkCenter == psched.iWorkCenter && objA.iStartDate == psched.arrData[0].arrTimeData[0].dtStart.Value && objA.iEndDate == psched.arrData[0].arrTimeData[0].dtEnd.Value)
                            {
                                bFound1 = true;
                                bool bFromdb = false;
                                for (int j = 0; j < objA.lstAllocDetailsQtyData.Count; j++)
                                {
                                    AllocDetailsQtyData objQty = objA.lstAllocDetailsQtyData[j];
                                    if (objQty.iRoutingId == psched.iRoutingId)
                                    {
                                        bFromdb = true;
                                        AllocDetailsQtyData y = objQty;
                                        y.fQty += psched.arrData[0].arrTimeData[0].fQty;
                                        if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                                            lstData[k].fTotalALtQty += CalculateAlternateQty(objDB, psched.arrData[0].arrTimeData[0].fQty, objQty.iVaraintId,0);
                                        else
                                            lstData[k].fTotalALtQty += psched.arrData[0].arrTimeData[0].fQty;
                                        break;
                                    }
                                }
                                if (!bFromdb)
                                {
                                    AllocDetailsQtyData objQty = new AllocDetailsQtyData();
                                    objQty.iRoutingId = psched.iRoutingId;
                                    objQty.iVaraintId = psched.iVariantId;
                                    objQty.fCapValue = (decimal)psched.arrData[0].arrTimeData[0].fCapValue;
                                    objQty.fQty = psched.arrData[0].arrTimeData[0].fQty;
                                    lstData[k].lstAllocDetailsQtyData.Add(objQty);
                                    if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                                        lstData[k].fTotalALtQty = lstData[k].fTotalALtQty + CalculateAlternateQty(objDB, psched.arrData[0].arrTimeData[0].fQty, objQty.iVaraintId,0);
                                    else
                                        lstData[k].fTotalALtQty = lstData[k].fTotalALtQty + psched.arrData[0].arrTimeData[0].fQty;
                                }
                            }
                        }
                        // A temporary allocation whose dates match no window becomes a new window.
                        if (!bFound1)
                        {
                            AllocDetailsData objQty = new AllocDetailsData();
                            objQty.iScheduleId = 0;
                            objQty.iWorkCenter = psched.iWorkCenter;
                            objQty.iStartDate = psched.arrData[0].arrTimeData[0].dtStart.Value;
                            objQty.iEndDate = psched.arrData[0].arrTimeData[0].dtEnd.Value;
                            objQty.iEndDateMat = psched.arrData[0].arrTimeData[0].dtEndMat.Value;
                            objQty.iCal = psched.iCalId;
                            objQty.iCapacity = iCapacity;
                            objQty.lstAllocDetailsQtyData = new List<AllocDetailsQtyData>();
                            AllocDetailsQtyData objSub = new AllocDetailsQtyData();
                            objSub.iRoutingId = psched.iRoutingId;
                            objSub.iVaraintId = psched.iVariantId;
                            objSub.fCapValue = (decimal)psched.arrData[0].arrTimeData[0].fCapValue;
                            objSub.fQty = psched.arrData[0].arrTimeData[0].fQty;
                            objQty.lstAllocDetailsQtyData.Add(objSub);
                            if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                                objQty.fTotalALtQty = CalculateAlternateQty(objDB, objSub.fQty, objSub.iVaraintId,0);
                            else
                                objQty.fTotalALtQty = objSub.fQty;
                            lstData.Add(objQty);
                        }
                    }
                }
            }

            // An empty list, meaning no bookings and no matching temporary allocations, lets the
            // caller place nothing and leaves dQty unchanged.
            return lstData;
        }
    }
}
