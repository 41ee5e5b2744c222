/*
 * Reads a saved production schedule's allocation rows back from the database and starts inserts of
 * hierarchies into a schedule, where every insert path resolves a start point and hands off to
 * RescheduleInternal. LoadSchedule runs one dynamic SQL batch and groups its rows by node and
 * capacity into the class field arrCapacitiesAlloc. It also builds one Allocations per row and
 * returns these with the calendar id and the earliest start and latest end. The insert paths set
 * m_bInserting before RescheduleInternal, which receives the hierarchy array and the ref list of
 * hierarchy arrays. InsertScheduleRePlanOrder then fills product names and codes into that list
 * with one lookup per entry, while CheckForClash tests capacity time slots against allocations on
 * the same work center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Security.BL;
namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Rebuilds the schedule's capacity allocations from its stored allocation rows. The
        /// result's CapAlloc is taken from the class field arrCapacitiesAlloc, which is cleared and
        /// refilled here, so a later call replaces whatever an earlier call left in that field.
        /// </summary>
        public _ScheduleResult LoadSchedule(long iScheduleId, int iCompanyId)
        {
            Database dbResource = DatabaseWrapper.GetDatabase(iCompanyId);
            List<TimeData> lstAllTimeData = new List<TimeData>();
            _ScheduleResult ScheduleResult = new _ScheduleResult();
            // Overwritten at the end with the latest end time; with no rows it ends as MinValue
            // either way.
            ScheduleResult.dtFinish = new FDateTime(CalendarType.Gregorian).MinValue;
            string strQuery = string.Empty;
            List<AllocationData> lstAllocationData = new List<AllocationData>();
            List<Allocations> lstAllocations = new List<Allocations>();
            // {0} is the company table suffix and {1} the schedule id. The batch looks up the mold
            // master name set in the MRP preferences and that master's product tab table. When a
            // name is found, the query joins the mold table and its product link table for mold
            // name, id, cavity and cycle time, and the inner joins keep only rows whose mold is
            // linked to an item of the schedule's production order. Otherwise the mold columns
            // come back as an empty string and zeros. Rows are ordered by start date, then node.
            strQuery = string.Format(@"declare @sMoldTreeTabTableName varchar(1000) = '', @sMoldTagName varchar(1000) = '', @sMoldTreeTabFieldName varchar(1000) = '',@sMoldProductTabTableName varchar(1000) = ''
                        select @sMoldTagName=sMasterName from cCore_MasterDef where iMasterTypeId = (select iMoldTag from cMRP_Preferences)
                        --print @sMoldTagName

                        select  @sMoldProductTabTableName = sTableName from cCore_MasterTabs 
                        inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                        where iMasterId = (Select iMoldTag from cMRP_Preferences) and iTabType= 0 and iTabSequence !=0
                        --print @sMoldProductTabTableName

                        declare @strQuery  nvarchar(max)
                        if(len(@sMoldTagName)>0)
                        begin
                        set @strQuery='select iNodeNo, iCapacity, isnull(iCal, 0) iCalendar, iWorkCenter, iCapacityCategory, AllocDetails.iStartDate, AllocDetails.iEndDate, iEndDateMat, fCapValue, fQty 
                        ,isnull(MoldTable.sName,'''') sMoldName,isnull(MoldTable.iMasterId,0) iMoldId,isnull(ProductLinkTable.Cavity,0) Cavity,
                        isnull(ProductLinkTable.CycleTime,0) CycleTime ,mMrp_WorkCenter.sName sWorkCenter 
                        from tMrp_AllocDetails{0} AllocDetails join
                        vmMrp_Capacity on AllocDetails.iCapacity= vmMrp_Capacity.iMasterId
                        INNER JOIN mMrp_'+@sMoldTagName+' MoldTable ON MoldTable.iMasterId=isnull(AllocDetails.iMoldId,0)
                        inner join mMrp_WorkCenter on mMrp_WorkCenter.iMasterId=AllocDetails.iWorkCenter 
                        inner join '+@sMoldProductTabTableName+' ProductLinkTable on MoldTable.iMasterId = ProductLinkTable.iMasterId
                        inner join tMrp_ProdOrder{0} ProdOrder on ProdOrder.iScheduleId=AllocDetails.iScheduleId
                        inner join tMrp_ProdOrderBody{0} ProdBody on ProdBody.iProdOrderId=ProdOrder.iProdOrderId and ProductLinkTable.iProductName=ProdBody.iItem
                        where AllocDetails.iScheduleId = {1} order by iStartDate,iNodeNo'
                        exec (@strQuery)
                        end
                        else
                        begin
                        set @strQuery='select iNodeNo, iCapacity, isnull(iCal, 0) iCalendar, iWorkCenter, iCapacityCategory, AllocDetails.iStartDate, AllocDetails.iEndDate, iEndDateMat, fCapValue, fQty 
                        ,'''' sMoldName,0 iMoldId,0 Cavity,0 CycleTime ,mMrp_WorkCenter.sName sWorkCenter 
                        from tMrp_AllocDetails{0} AllocDetails join
                        vmMrp_Capacity on AllocDetails.iCapacity= vmMrp_Capacity.iMasterId
                        --INNER JOIN mMrp_ MoldTable ON MoldTable.iMasterId=isnull(AllocDetails.iMoldId,0)
                        inner join mMrp_WorkCenter on mMrp_WorkCenter.iMasterId=AllocDetails.iWorkCenter 
                        --inner join  ProductLinkTable on MoldTable.iMasterId = ProductLinkTable.iMasterId
                        inner join tMrp_ProdOrder{0} ProdOrder on ProdOrder.iScheduleId=AllocDetails.iScheduleId
                        inner join tMrp_ProdOrderBody{0} ProdBody on ProdBody.iProdOrderId=ProdOrder.iProdOrderId --and ProductLinkTable.iProductName=ProdBody.iItem
                        where AllocDetails.iScheduleId = {1} order by iStartDate,iNodeNo'
                        exec (@strQuery)
                        end
                        --print @strQuery", FConvert.GetSuffix(iCompanyId), iScheduleId);
            // Every column below is read by name, so the aliases in both branches of the batch
            // must stay identical.
            IDataReader drReader = dbResource.ExecuteReader(CommandType.Text, strQuery);
            NodeCapacitiesData nodeCapData = new NodeCapacitiesData();
            nodeCapData.arrCapacities = new List<CapacitiesData>();
            int iNodeId = 0, iCalId = 0;
            arrCapacitiesAlloc.Clear();
            List<TimeData> lstTimeData = new List<TimeData>();
            while (drReader.Read())
            {
                // Reset on every row, so each Allocations built below carries a single
                // AllocationData holding only this row's slot.
                lstAllocationData = new List<AllocationData>();

                AllocationData objAllocationData = new AllocationData();
                CapacitiesData capData = new CapacitiesData();
                capData.iNodeNo = Convert.ToInt32(drReader["iNodeNo"].ToString());
                capData.iCapacity = Convert.ToInt32(drReader["iCapacity"].ToString());
                // Keeps the first nonzero calendar id in row order, and the query maps a null
                // calendar to 0. Example: calendars 0, 0, 5, 7 give 5.
                if (iCalId == 0)
                    iCalId = Convert.ToInt32(drReader["iCalendar"].ToString());

                capData.iWorkCenter = Convert.ToInt32(drReader["iWorkCenter"].ToString());
                capData.iCategory = Convert.ToInt32(drReader["iCapacityCategory"].ToString());
                TimeData tmData = new TimeData();
                // Start, end and material end come back as Int64 values and are converted to
                // Gregorian FDateTime.
                tmData.dtStart = new FDateTime(Convert.ToInt64(drReader["iStartDate"].ToString()), CalendarType.Gregorian);
                tmData.dtEnd = new FDateTime(Convert.ToInt64(drReader["iEndDate"].ToString()), CalendarType.Gregorian);
                tmData.dtEndMat = new FDateTime(Convert.ToInt64(drReader["iEndDateMat"].ToString()), CalendarType.Gregorian);
                tmData.fQty = Convert.ToDecimal(drReader["fQty"]);
                tmData.fCapValue = Convert.ToDouble(drReader["fCapValue"]);
                // Every row's slot also goes into lstAllTimeData, which is used after the loop for
                // the overall start and finish.
                lstAllTimeData.Add(tmData);
                // A new capacity starts with this single slot; later rows for the same node and
                // capacity append to the stored entry's array instead of using this one.
                capData.arrTimeData = new TimeData[1];
                capData.arrTimeData[0] = tmData;
                // Usage is set from this row only. When a later row matches an existing node and
                // capacity, only its time slot is added, so the stored usage stays that of the
                // first row.
                capData.dUsage = (Convert.ToDouble(drReader["fCapValue"].ToString()));
                capData.dUsageMat = (Convert.ToDouble(drReader["fCapValue"].ToString()));
                nodeCapData.iNodeId = capData.iNodeNo;
                capData.sWorkCenterName = Convert.ToString(drReader["sWorkCenter"].ToString());
                capData.iMold = Convert.ToInt32(drReader["iMoldId"].ToString());
                objAllocationData.iMold = capData.iMold;
                objAllocationData.iWorkCenter = capData.iWorkCenter;
                objAllocationData.iNode = Convert.ToInt32(drReader["iNodeNo"].ToString());
                objAllocationData.arrTimeData.Add(tmData);
                lstAllocationData.Add(objAllocationData);
                Allocations objAllocations = new Allocations();
                objAllocations.arrData = lstAllocationData.ToArray();
                // The calendar on each allocation is 0 here; the calendar found above goes only on
                // the result's iCalId.
                objAllocations.iCalId = 0;
                objAllocations.iCavity = Convert.ToInt32(drReader["Cavity"]);
                objAllocations.dCycleTime = Convert.ToDecimal(drReader["CycleTime"]);
                objAllocations.iMoldId = Convert.ToInt32(drReader["iMoldId"]);
                objAllocations.sMold = Convert.ToString(drReader["sMoldName"]);
                objAllocations.iWorkCenter = Convert.ToInt32(drReader["iWorkCenter"]);
                objAllocations.sWorkCenter = Convert.ToString(drReader["sWorkCenter"]);
                lstAllocations.Add(objAllocations);



                // Merges the row into arrCapacitiesAlloc by finding the node entry, then the
                // capacity inside it with the same node and capacity id. Example: rows (node 1,
                // cap 10), (1, 10), (1, 11), (2, 10) give node 1 with capacity 10 holding two
                // slots and capacity 11 holding one, plus node 2 with capacity 10 holding one
                // slot.
                int i;
                for (i = 0; i < arrCapacitiesAlloc.Count; i++)
                {
                    if (arrCapacitiesAlloc[i].iNodeId == capData.iNodeNo)
                    {
                        int j;
                        for (j = 0; j < arrCapacitiesAlloc[i].arrCapacities.Count; j++)
                        {
                            if (arrCapacitiesAlloc[i].arrCapacities[j].iNodeNo == capData.iNodeNo && arrCapacitiesAlloc[i].arrCapacities[j].iCapacity == capData.iCapacity)
                            {
                                // Grows the slot array by one and writes the new slot into its
                                // last position.
                                Array.Resize(ref arrCapacitiesAlloc[i].arrCapacities[j].arrTimeData, arrCapacitiesAlloc[i].arrCapacities[j].arrTimeData.Length + 1);
                                arrCapacitiesAlloc[i].arrCapacities[j].arrTimeData[arrCapacitiesAlloc[i].arrCapacities[j].arrTimeData.Length - 1] = tmData;
                                break;
                            }
                        }
                        // j reaching Count means the inner loop found no matching capacity, so the
                        // row becomes a new capacity under this node.
                        if (j == arrCapacitiesAlloc[i].arrCapacities.Count)
                            arrCapacitiesAlloc[i].arrCapacities.Add(capData);
                        break;
                    }
                }
                // i reaching Count means no node entry matched, since the outer loop breaks on a
                // match, so a new node entry is added holding this capacity.
                if (i == arrCapacitiesAlloc.Count)
                {
                    NodeCapacitiesData newNodeCapData = new NodeCapacitiesData();
                    newNodeCapData.iNodeId = capData.iNodeNo;
                    newNodeCapData.arrCapacities = new List<CapacitiesData>();
                    newNodeCapData.arrCapacities.Add(capData);
                    arrCapacitiesAlloc.Add(newNodeCapData);
                }

            }
            if (!drReader.IsClosed)
                drReader.Close();
            ScheduleResult.CapAlloc = arrCapacitiesAlloc.ToArray();
            ScheduleResult.AllocArray = lstAllocations.ToArray();
            ScheduleResult.iCalId = iCalId;



            // dtOther becomes the earliest start and dtFinish the latest end across all rows. With
            // no rows they stay MaxValue and MinValue.
            FDateTime dtOther, dtFinish;
            dtOther = new FDateTime(CalendarType.Gregorian).MaxValue;
            dtFinish = new FDateTime(CalendarType.Gregorian).MinValue;
            for (int i = 0; i < lstAllTimeData.Count; i++)
            {
                if (lstAllTimeData[i].dtStart < dtOther)
                    dtOther = lstAllTimeData[i].dtStart;
                if (lstAllTimeData[i].dtEnd > dtFinish)
                    dtFinish = lstAllTimeData[i].dtEnd;
            }
            ScheduleResult.dtOther = dtOther;
            ScheduleResult.dtFinish = dtFinish;
            return ScheduleResult;
        }
        /// <summary>
        /// Inserts at the earliest oldStartDate among the hierarchies. An empty array returns null
        /// before Min is called, because Min throws on an empty sequence.
        /// </summary>
        public List<_ScheduleResult[]> InsertScheduleTemporary(Hierarchy[] arr, int iCoId, ref List<Hierarchy[]> lstHierarchyObject)
        {
            if (arr.Length == 0)
                return null;
            else
            {
                DateTime minDate = arr.Min(p => p.oldStartDate);
                FDateTime dtMin = new FDateTime(minDate, CalendarType.Gregorian);
                List<_ScheduleResult[]> arrResult = InsertScheduleInternal(arr, dtMin, iCoId, false, ref lstHierarchyObject, false, "", "");
                // A null or empty result from the internal call is turned into null, so this
                // overload never returns an empty list; the next two overloads do the same.
                if (arrResult == null || arrResult.Count == 0)
                    return null;
                else
                    return arrResult;
            }
        }
        /// <summary>
        /// Inserts after the given time, passing no replan flag and empty production order and
        /// schedule lists.
        /// </summary>
        public List<_ScheduleResult[]> InsertScheduleTemporary(Hierarchy[] arr, FDateTime InsertAfterDateTime, int iCoId, ref List<Hierarchy[]> lstHierarchyObject)
        {
            List<_ScheduleResult[]> arrResult = InsertScheduleInternal(arr, InsertAfterDateTime, iCoId, false, ref lstHierarchyObject, false, "", "");
            if (arrResult == null || arrResult.Count == 0)
                return null;
            else
                return arrResult;
        }
        /// <summary>
        /// Inserts after the latest end time of an existing schedule; that time is looked up by the
        /// id-based InsertScheduleInternal.
        /// </summary>
        public List<_ScheduleResult[]> InsertScheduleTemporary(Hierarchy[] arr, long iInsertAfterScheduleId, int iCoId, ref List<Hierarchy[]> lstHierarchyObject)
        {
            List<_ScheduleResult[]> arrResult = InsertScheduleInternal(arr, iInsertAfterScheduleId, iCoId, false, ref lstHierarchyObject);
            if (arrResult == null || arrResult.Count == 0)
                return null;
            else
                return arrResult;

        }
        /// <summary>
        /// Like the other insert overloads, the rework path queries tMRP_AllocDetails with the
        /// company suffix. If ExecuteScalar returns DBNull because the schedule has no rows,
        /// Convert.ToInt64 throws. The result can be an empty list rather than null.
        /// </summary>
        public List<_ScheduleResult[]> InsertScheduleTemporaryForRework(Hierarchy[] arr, long iInsertAfterScheduleId, int iCoId, ref List<Hierarchy[]> lstHierarchyObject)
        {
            // Set before rescheduling, as in the other insert paths, and nothing in these methods
            // resets it.
            m_bInserting = true;
            List<_ScheduleResult[]> arrResult = new List<_ScheduleResult[]>();
            string strQuery = string.Empty;
            FDateTime dtMax = new FDateTime(CalendarType.Gregorian).MinValue;
            Database dbResource = DatabaseWrapper.GetDatabase(iCoId);
            strQuery = string.Format("select MAX(iEndDate) from tMRP_AllocDetails{1} where iScheduleId = {0}", iInsertAfterScheduleId, FConvert.GetSuffix(iCoId));
            dtMax = new FDateTime(Convert.ToInt64(dbResource.ExecuteScalar(CommandType.Text, strQuery)), CalendarType.Gregorian);
            // Differs from the id-based insert path only in passing false for bSave and true for
            // the flag after the ref list. The result is also returned without turning an empty
            // list into null.
            arrResult = RescheduleInternal(arr, dtMax, iCoId, false, ref lstHierarchyObject, true, false, "", "", false);
            return arrResult;

        }

        /// <summary>
        /// Returns false at the first overlap between a capacity slot and an allocation slot on the
        /// same work center. It returns true when none is found, including when either input is
        /// empty. Capacities and allocations on different work centers are never compared.
        /// </summary>
        private bool CheckForClash(NodeCapacitiesData[] arrCapacityData, List<Allocations> lstAllocations)
        {
            Allocations objAllocations = null;
            CapacitiesData arrCapData = null;
            TimeData tmData = null, tmDataLoop = null;
            for (int i = 0; i < arrCapacityData.Length; i++)
            {
                for (int j = 0; j < arrCapacityData[i].arrCapacities.Count; j++)
                {
                    for (int k = 0; k < lstAllocations.Count; k++)
                    {
                        objAllocations = lstAllocations[k];
                        arrCapData = arrCapacityData[i].arrCapacities[j];
                        if (objAllocations.iWorkCenter != arrCapData.iWorkCenter)
                            continue;
                        // A capacity with no slots, or an allocation with no Data, is skipped
                        // rather than dereferenced.
                        if (arrCapData.arrTimeData == null || objAllocations.Data == null)
                            continue;
                        for (int l = 0; l < arrCapData.arrTimeData.Length; l++)
                        {
                            for (int m = 0; m < objAllocations.Data.Count; m++)
                            {
                                for (int n = 0; n < objAllocations.Data[m].arrTimeData.Count; n++)
                                {
                                    tmDataLoop = objAllocations.Data[m].arrTimeData[n];
                                    tmData = arrCapData.arrTimeData[l];
                                    // Counts as a clash when this slot starts inside the other
                                    // slot, using a half-open interval, or ends inside it, using a
                                    // closed interval, or holds it whole. Example: 10:00–11:00
                                    // against 11:00–12:00 clashes because the end equals the other
                                    // start, while 11:00–12:00 against 10:00–11:00 does not.
                                    if ((tmData.dtStart >= tmDataLoop.dtStart && tmData.dtStart < tmDataLoop.dtEnd) || (tmData.dtEnd >= tmDataLoop.dtStart && tmData.dtEnd <= tmDataLoop.dtEnd)
                                        || (tmData.dtStart <= tmDataLoop.dtStart && tmData.dtEnd >= tmDataLoop.dtEnd))
                                        return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Unlike the temporary overloads, this passes bSave and the replan arguments through and
        /// fills product details into the hierarchy list afterwards. It returns the result as is,
        /// so an empty list is not turned into null.
        /// </summary>
        public List<_ScheduleResult[]> InsertScheduleRePlanOrder(Hierarchy[] arr, FDateTime InsertAfterDateTime, int iCoId, bool bSave, ref List<Hierarchy[]> lstHierarchyObject, bool bFromReplan=false, string strProductionOrderList = "", string strScheduleList = "")
        {
            List<_ScheduleResult[]> arrResult = InsertScheduleInternal(arr, InsertAfterDateTime, iCoId, bSave, ref lstHierarchyObject, bFromReplan, strProductionOrderList, strScheduleList);
            FillProductNames(ref lstHierarchyObject, iCoId);
            return arrResult;
        }
        /// <summary>
        /// Issues one product query per hierarchy entry. An entry whose product has no row keeps
        /// its name, code and production order number unchanged. Any exception ends the fill
        /// silently, leaving earlier entries filled and later ones untouched.
        /// </summary>
        private void FillProductNames(ref List<Hierarchy[]> lstHierarchyObject, int iCompanyId)
        {
            try
            {
                IDataReader drReader = null;
                Database dbResource = DatabaseWrapper.GetDatabase(iCompanyId);
                for (int itemp = 0; itemp < lstHierarchyObject.Count; itemp++)
                {
                    for (int i = 0; i < lstHierarchyObject[itemp].Length; i++)
                    {
                        drReader = dbResource.ExecuteReader(CommandType.Text, string.Format("select sName,scode from mCore_Product where imasterId= {0}", lstHierarchyObject[itemp][i].iProduct));
                        if (drReader.Read())
                        {
                            lstHierarchyObject[itemp][i].sProductName = Convert.ToString(drReader["sName"]);
                            lstHierarchyObject[itemp][i].sProductCode = Convert.ToString(drReader["sCode"]);
                            // A null or empty production order number is shown as NA, but only for
                            // entries whose product was found.
                            lstHierarchyObject[itemp][i].sProductionOrderNo = lstHierarchyObject[itemp][i].sProductionOrderNo == null || lstHierarchyObject[itemp][i].sProductionOrderNo == string.Empty ? "NA" : lstHierarchyObject[itemp][i].sProductionOrderNo;
                        }
                        drReader.Close();
                    }
                }
            }
            catch (Exception objEx)
            { }
        }
        /// <summary>
        /// Both InsertScheduleInternal overloads set m_bInserting and hand off to
        /// RescheduleInternal, passing false for the flag after the ref list and a final false.
        /// This one forwards the replan arguments unchanged.
        /// </summary>
        private List<_ScheduleResult[]> InsertScheduleInternal(Hierarchy[] arr, FDateTime InsertAfterDateTime, int iCoId, bool bSave, ref List<Hierarchy[]> lstHierarchyObject, bool bFromReplan=false, string strProductionOrderList = "", string strScheduleList = "")
        {
            m_bInserting = true;
            List<_ScheduleResult[]> arrResult = new List<_ScheduleResult[]>();
            arrResult = RescheduleInternal(arr, InsertAfterDateTime, iCoId, bSave, ref lstHierarchyObject, false, bFromReplan, strProductionOrderList, strScheduleList, false);
            return arrResult;
        }
        private List<_ScheduleResult[]> InsertScheduleInternal(Hierarchy[] arr, long iInsertAfterScheduleId, int iCoId, bool bSave, ref List<Hierarchy[]> lstHierarchyObject)
        {
            m_bInserting = true;
            List<_ScheduleResult[]> arrResult = new List<_ScheduleResult[]>();
            string strQuery = string.Empty;
            FDateTime dtMax = new FDateTime(CalendarType.Gregorian).MinValue;
            Database dbResource = DatabaseWrapper.GetDatabase(iCoId);
            // {1} is the company suffix and {0} the schedule id, the reverse of LoadSchedule's
            // order. The schedule's latest end time is passed to RescheduleInternal as the insert
            // point.
            strQuery = string.Format("select MAX(iEndDate) from tMRP_AllocDetails{1} where iScheduleId = {0}", iInsertAfterScheduleId, FConvert.GetSuffix(iCoId));
            dtMax = new FDateTime(Convert.ToInt64(dbResource.ExecuteScalar(CommandType.Text, strQuery)), CalendarType.Gregorian);
            arrResult = RescheduleInternal(arr, dtMax, iCoId, bSave, ref lstHierarchyObject, false, false, "", "", false);
            return arrResult;
        }
    }
}
