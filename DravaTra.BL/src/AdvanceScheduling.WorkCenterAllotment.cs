/*
 * Allots capacity on the work centers of one routing node and saves manually confirmed schedules.
 * AllotThisWorkCenter finds the node's routing detail. For each of its work centers it builds
 * capacity entries through EvalDuration: one per mold for mould scheduling, one per clubbing tag
 * value for packing scheduling, or one plain entry otherwise. It then books slots with
 * SearchForContinuousSlot, or with FwdForCapacity for packing. initAllocationList fills the shared
 * Allocations and AllocationsMold lists that the slot checks and CheckForWCMold read. The save
 * methods write schedule rows, production order dates and dependent requirement due dates inside
 * one transaction, and InsertScheduleDetails adds detail rows to a schedule that already exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DravaTra.DataStructs;
using DravaTra.DataStructs.Utilities;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// AllotThisWorkCenter combo
        /// </summary>
        private List<object> AllotThisWorkCenter(int iNode, RoutingInfo objRoutingInfo, double dQty, Path path,
                FDateTime dtForcedStartTime, Database objDB, int iCompanyId, Allocations[] objRes, int iNodeBodyId = 0, SplitSchedule[] arrSplitSchedule = null,
                List<Allocations> lstTempAllocations = null)
        {
            // The quantity is kept here as a decimal so the packing branch can reset dQty to the
            // value passed in, even after an earlier work center set dQty to 1 under m_bStaticHrs.
            decimal dQtyDecimal = Convert.ToDecimal(dQty);
            // The result holds the AllocationData list at index 0 and the NodeCapacitiesData list
            // at index 1, the same positional shape this method reads back from
            // CheckAlreadyExistingScheduleForCapacity and FwdForCapacity.
            List<object> lstTotalCapAlloc = new List<object>();
            List<NodeCapacitiesData> lstCapAlloc = new List<NodeCapacitiesData>();
            List<AllocationData> lstAllocResource = new List<AllocationData>();

            // The routing detail for this node is chosen from these rows, and its work centers
            // drive the rest of the method.
            List<RoutingDetail> arrRoutingDet = objRoutingInfo.lstRoutingDet;

            RoutingDetail objCurrentRouting = null;

            //Get capacity from routing details
            for (int i = 0; i < arrRoutingDet.Count; i++)
            {
                // With no body id the match is by node number, otherwise by routing body id. The
                // loop never stops early, so if several rows match, the last one is used.
                if (iNodeBodyId == 0)
                {
                    if (arrRoutingDet[i].iNodeNo == iNode)
                    {
                        objCurrentRouting = arrRoutingDet[i];
                    }
                }
                else
                {
                    if (arrRoutingDet[i].iRBodyId == iNodeBodyId)
                    {
                        objCurrentRouting = arrRoutingDet[i];
                    }
                }
            }

            // The lot size bounds come from the routing header and are passed unchanged to every
            // EvalDuration call below.
            double dMinQty = objRoutingInfo.dFromLotSize;
            double dMaxQty = objRoutingInfo.dToLotSize;

            // These locals are shared across work center iterations. Each branch recreates
            // lstCapAllocTemp, so entries from one work center are never searched again for the
            // next.
            List<NodeCapacitiesData> lstCapAllocTemp = new List<NodeCapacitiesData>();
            string sQuery = "";
            IDataReader dtRead = null;
            NodeCapacitiesData ncDataNew = null;

            // Work centers are planned one after another. lstCapAlloc and lstAllocResource collect
            // the results of all of them, so one call can return slots on several work centers.
            for (int iWC = 0; iWC < objCurrentRouting.arrWorkCenters.Length; iWC++)
            {
                #region If Processtype is Mould scheduling(Mould Shot Cycle)
                // Mould scheduling builds one capacity entry for each mold row linked to this work
                // center and the routing's main product. Each entry is marked bCheckForMold, so
                // its slots are later tested against mold bookings.
                if (objCurrentRouting.enProcessType == ProcessType.MouldScheduling)
                {
                    lstCapAllocTemp = new List<NodeCapacitiesData>();
                    // The batch first reads table and field names from the master tab metadata,
                    // then builds and runs a dynamic count query. The work center and product ids
                    // are formatted into the SQL text as numbers.
                    sQuery = string.Format(@"declare @sMoldTreeTabTableName varchar(1000) = '', @sMoldTreeTabFieldName varchar(1000) = '',
                                @sMoldProductTabTableName varchar(1000) = ''

                                select  @sMoldTreeTabTableName = sTableName, @sMoldTreeTabFieldName = sFieldName from cCore_MasterTabs 
                                inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                                inner join cCore_MasterFields  on cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                                where iMasterId = (Select iMoldTag from cMRP_Preferences) and iTabType= 2 and cCore_MasterFields.iLinkMasterId = 305
                                --Print @sMoldTreeTabTableName
                                --Print @sMoldTreeTabFieldName

                                select  @sMoldProductTabTableName = sTableName from cCore_MasterTabs 
                                inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                                where iMasterId = (Select iMoldTag from cMRP_Preferences) and iTabType= 0 and iTabSequence !=0

                                declare @strQuery  nvarchar(max)
                                set @strQuery='Select Count(md.iMasterId) iCount From '+ @sMoldTreeTabTableName +' md
                                Join '+@sMoldProductTabTableName+' m on m.iMasterId = md.iMasterId where md.'+@sMoldTreeTabFieldName+' = {0} And iProductName={1}'
                                exec (@strQuery)
                                --print @strQuery",
                    objCurrentRouting.arrWorkCenters[iWC].iWorkCenter, objRoutingInfo.iMainProduct);

                    // With no mold rows this work center gets no capacity entries, so the slot
                    // search loop below does nothing for it and it adds nothing to the result.
                    int iMoldCnt = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sQuery));
                    if (iMoldCnt > 0)
                    {
                        // This is the same metadata lookup, but it returns mold id, cavity and
                        // cycle time. The reader reads these by position 0, 1 and 2 below, so the
                        // column order in the select must stay as it is.
                        sQuery = string.Format(@"declare @strQuery nvarchar(max)
                        declare @sMoldTreeTabTableName varchar(1000) = '', @sMoldTreeTabFieldName varchar(1000) = '', @sMoldProductTabTableName varchar(1000) = ''

                        select  @sMoldTreeTabTableName = sTableName, @sMoldTreeTabFieldName = sFieldName from cCore_MasterTabs 
                        inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                        inner join cCore_MasterFields  on cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                        where iMasterId in ( Select  iMoldTag from cMRP_Preferences) and iTabType= 2 and cCore_MasterFields.iLinkMasterId = {0}
                        --select @sMoldTreeTabTableName
                        --select @sMoldTreeTabFieldName

                        select  @sMoldProductTabTableName = sTableName from cCore_MasterTabs 
                        inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                        where iMasterId = (Select iMoldTag from cMRP_Preferences) and iTabType= 0 and iTabSequence !=0

                        set @strQuery='Select md.iMasterId iMoldId,m.Cavity,m.CycleTime From '+@sMoldTreeTabTableName+' md
                        Join '+@sMoldProductTabTableName+' m on m.iMasterId = md.iMasterId where md.'+@sMoldTreeTabFieldName+' = {1} And m.iProductName={2}'
                        exec (@strQuery)
                        ", 305, objCurrentRouting.arrWorkCenters[iWC].iWorkCenter, objRoutingInfo.iMainProduct);
                        // The reader stays open across the EvalDuration calls in the loop and is
                        // closed only after the last row.
                        dtRead = objDB.ExecuteReader(CommandType.Text, sQuery);
                        while (dtRead.Read())
                        {
                            bool bProcessMold = true;
                            // When a split schedule is supplied, a mold is kept only if some split
                            // entry names both that mold and this work center. Without one, every
                            // mold row is kept. For example, with split entries (mold 7, work
                            // center 3) and (mold 9, work center 4), planning work center 3 keeps
                            // only mold 7.
                            if (arrSplitSchedule != null && arrSplitSchedule.Length > 0)
                            {
                                bProcessMold = false;
                                for (int x = 0; x < arrSplitSchedule.Length; x++)
                                {
                                    if (arrSplitSchedule[x].iMoldId == Convert.ToInt32(dtRead[0]) && arrSplitSchedule[x].iWorkCenterId == objCurrentRouting.arrWorkCenters[iWC].iWorkCenter)
                                    {
                                        bProcessMold = true;
                                        break;
                                    }
                                }
                            }

                            if (bProcessMold == false)
                                continue;

                            // The mold's cavity, cycle time and id go to EvalDuration. Only the
                            // first capacity in its result is used by the code that follows.
                            ncDataNew = new NodeCapacitiesData();
                            ncDataNew.arrCapacities = new List<CapacitiesData>();
                            ncDataNew.iNodeId = iNode;
                            ncDataNew.bCheckForMold = true;
                            ncDataNew.arrCapacities = EvalDuration(objRoutingInfo.iRoutingId, objCurrentRouting.arrWorkCenters[iWC].iWorkCenter, objCurrentRouting, iWC,
                                dQty, dMinQty, dMaxQty, objDB, iCompanyId, Convert.ToInt32(dtRead[1]), Convert.ToDecimal(dtRead[2]), Convert.ToInt32(dtRead[0]));


                            // The work center's own minimum quantity overwrites the value on the
                            // first capacity that EvalDuration returned.
                            ncDataNew.arrCapacities[0].dMinQty = Convert.ToDouble(objCurrentRouting.arrWorkCenters[iWC].dMinQty);
                            // When single time equals usage and the routing detail has only one
                            // work center, m_bStaticHrs is switched on once. dPlannedQty keeps the
                            // real quantity and dQty becomes 1, so later slot searches book a
                            // single unit; 500 becomes dPlannedQty 500 and dQty 1. This method
                            // never clears the flag, so a second hit leaves dQty as it is.
                            if (ncDataNew.arrCapacities[0].dSingleTime == ncDataNew.arrCapacities[0].dUsage)
                            {
                                if (objCurrentRouting.arrWorkCenters.Length == 1)
                                {
                                    if (!m_bStaticHrs)
                                    {
                                        m_bStaticHrs = true;
                                        dPlannedQty = dQty;
                                        dQty = 1;
                                    }
                                }
                            }

                            // The entry is queued for the slot search loop below, which runs after
                            // every mold row has been read.
                            lstCapAllocTemp.Add(ncDataNew);
                        }
                        // The reader is closed only on this path; when the count is zero it is
                        // never opened.
                        dtRead.Close();
                    }
                }
                #endregion
                else if (objCurrentRouting.enProcessType == ProcessType.PackingScheduling)
                {
                    //Check already existing allocation for mold capacity, if yastart the planning based on this allocations.
                    dQty = Convert.ToDouble(dQtyDecimal);
                    // The dtStart field is set to the forced start, and both the existing-schedule
                    // check and the forward planning begin from it.
                    dtStart = dtForcedStartTime;
                    lstCapAllocTemp = new List<NodeCapacitiesData>();

                    // iMasterId stays 0 when the metadata or product lookup finds nothing. In that
                    // case no new capacity entry is built further down.
                    int iMasterId = 0;
                    string sTable = "";
                    string sField = "";
                    // This finds the product master field and table that link to the clubbing tag
                    // set in preferences. Only the first row read is used.
                    sQuery = @"select sFieldName,sTableName from cCore_MasterTabs 
                                inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                                inner join cCore_MasterFields  on cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                                where cCore_MasterTabs.iMasterId = 2 and cCore_MasterFields.iLinkMasterId = (select iClubbingOfProductBasedOnTag from cMRP_Preferences)";
                    dtRead = objDB.ExecuteReader(CommandType.Text, sQuery);
                    if (dtRead.Read())
                    {
                        sTable = dtRead["sTableName"].ToString();
                        sField = dtRead["sFieldName"].ToString();
                    }
                    dtRead.Close();

                    // The tag value query runs only when the metadata lookup returned both a field
                    // and a table name.
                    if (sField != "" && sTable != "")
                    {
                        // The query reads the tag value of the main output product of the BOM
                        // variant that this routing uses. ExecuteScalar takes the first column of
                        // the first row.
                        sQuery = string.Format(@"Select {0} From {1} Prod
                                    Join mMRP_BOMBody BB On Prod.iMasterId = BB.iProductId
                                    join mMRP_RoutingHeader RH on BB.iVariantId= RH.iBomId 
                                    where iRoutingId = {2} And BB.bMainOutPut = 1", sField, sTable, objRoutingInfo.iRoutingId);

                        iMasterId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sQuery));
                    }

                    List<NodeCapacitiesData> lstCapAllocFwdClubbed = null;
                    List<AllocationData> lstAllocResourceFwdClubbed = null;

                    // dUsage is passed by ref. dQty then takes whatever value
                    // CheckAlreadyExistingScheduleForCapacity leaves in it, and a zero value skips
                    // new planning for this work center.
                    decimal dUsage = Convert.ToDecimal(dQty);
                    List<object> lstTotalCapAllocClubbed = CheckAlreadyExistingScheduleForCapacity(objDB, objCurrentRouting.arrWorkCenters[iWC], iMasterId, dtStart.Value, objRoutingInfo, ref dUsage, iNode, lstTempAllocations,iCompanyId);
                    dQty = Convert.ToDouble(dUsage);
                    // A non-empty result means capacity already scheduled for this tag was found.
                    // Its lists are then read by position, in the same shape as this method's own
                    // result.
                    if (lstTotalCapAllocClubbed.Count > 0) //already scheduled for capacity
                    {
                        lstCapAllocFwdClubbed = (List<NodeCapacitiesData>)lstTotalCapAllocClubbed[1];
                        lstAllocResourceFwdClubbed = (List<AllocationData>)lstTotalCapAllocClubbed[0];
                        if (lstCapAllocFwdClubbed.Count > 0 && lstAllocResourceFwdClubbed.Count > 0)
                        {
                            lstCapAlloc.AddRange(lstCapAllocFwdClubbed);
                            lstAllocResource.AddRange(lstAllocResourceFwdClubbed);

                            // A new Allocations record is built from the first existing
                            // allocation, carrying the clubbing tag value, routing, variant and
                            // calendar. It is appended to the shared Allocations list that
                            // initAllocationList reuses for the same work center.
                            Allocations allocL = new Allocations();
                            allocL.dMaxCapacity = lstAllocResourceFwdClubbed[0].dMaxCapacity;
                            allocL.dMinCapacity = lstAllocResourceFwdClubbed[0].dMinCapacity;
                            allocL.iWorkCenter = lstAllocResourceFwdClubbed[0].iWorkCenter;
                            allocL.dConsumptionCapacity = lstAllocResourceFwdClubbed[0].dConsumptionCapacity;
                            allocL.Data = new List<AllocationData>();
                            allocL.iCapacityTagId = iMasterId;
                            allocL.iVariantId = objRoutingInfo.iVariantId;
                            allocL.iRoutingId = objRoutingInfo.iRoutingId;
                            allocL.iCalId = objCurrentRouting.arrWorkCenters[iWC].iCal;

                            allocL.Data.Add(lstAllocResourceFwdClubbed[0]);

                            Allocations.Add(allocL);
                        }
                    }

                    // Only the quantity still left after the existing-schedule check is planned
                    // forward.
                    if (dQty != 0)
                    {
                        // Without a clubbing tag value no entry is queued, so FwdForCapacity
                        // receives an empty lstCapAllocTemp.
                        if (iMasterId != 0)
                        {
                            ncDataNew = new NodeCapacitiesData();
                            ncDataNew.arrCapacities = new List<CapacitiesData>();
                            ncDataNew.iNodeId = iNode;
                            ncDataNew.bCheckForMold = true;
                            ncDataNew.arrCapacities = EvalDuration(objRoutingInfo.iRoutingId, objCurrentRouting.arrWorkCenters[iWC].iWorkCenter, objCurrentRouting, iWC,
                                dQty, dMinQty, dMaxQty, objDB, iCompanyId, 0, 0, 0, iMasterId);

                            ncDataNew.arrCapacities[0].dMinQty = Convert.ToDouble(objCurrentRouting.arrWorkCenters[iWC].dMinQty);
                            // This applies the same one-time m_bStaticHrs switch as the mould
                            // branch, so FwdForCapacity may receive dQty 1 instead of the real
                            // quantity.
                            if (ncDataNew.arrCapacities[0].dSingleTime == ncDataNew.arrCapacities[0].dUsage)
                            {
                                if (objCurrentRouting.arrWorkCenters.Length == 1)
                                {
                                    if (!m_bStaticHrs)
                                    {
                                        m_bStaticHrs = true;
                                        dPlannedQty = dQty;
                                        dQty = 1;
                                    }
                                }
                            }

                            lstCapAllocTemp.Add(ncDataNew);
                        }

                        // FwdForCapacity does the forward slot planning for packing, using
                        // dtStart, the work center and the tag value. Its result is read back by
                        // position like the other lists.
                        lstTotalCapAllocClubbed = FwdForCapacity(lstCapAllocTemp, dtStart, objDB, iCompanyId, objRes, dQty,
                            objCurrentRouting.arrWorkCenters[iWC], iNode, objRoutingInfo.iVariantId, objRoutingInfo.iRoutingId,iMasterId, lstTempAllocations);
                        lstCapAllocFwdClubbed = (List<NodeCapacitiesData>)lstTotalCapAllocClubbed[1];
                        lstAllocResourceFwdClubbed = (List<AllocationData>)lstTotalCapAllocClubbed[0];

                        if (lstCapAllocFwdClubbed.Count > 0 && lstAllocResourceFwdClubbed.Count > 0)
                        {
                            lstCapAlloc.AddRange(lstCapAllocFwdClubbed);
                            lstAllocResource.AddRange(lstAllocResourceFwdClubbed);
                        }

                        // The same two list objects are added here and again at the end of the
                        // method. Later additions therefore show through every pair, and the
                        // result can hold more than two entries.
                        lstTotalCapAlloc.Add(lstAllocResource);
                        lstTotalCapAlloc.Add(lstCapAlloc);
                    }
                    // The continue skips the generic slot search below, because FwdForCapacity has
                    // already done the planning for packing work centers.
                    continue;
                }
                #region If Processtype is forward normal, no need to check for already existing allocations, mold capacity.
                else
                {
                    // Every other process type builds a single entry with the default EvalDuration
                    // arguments and with no mold check.
                    lstCapAllocTemp = new List<NodeCapacitiesData>();
                    ncDataNew = new NodeCapacitiesData();
                    ncDataNew.arrCapacities = new List<CapacitiesData>();
                    ncDataNew.iNodeId = iNode;
                    ncDataNew.bCheckForMold = false;
                    ncDataNew.arrCapacities = EvalDuration(objRoutingInfo.iRoutingId, objCurrentRouting.arrWorkCenters[iWC].iWorkCenter, objCurrentRouting, iWC,
                                dQty, dMinQty, dMaxQty, objDB, iCompanyId);
                    ncDataNew.arrCapacities[0].dMinQty = Convert.ToDouble(objCurrentRouting.arrWorkCenters[iWC].dMinQty);

                    if (ncDataNew.arrCapacities[0].dSingleTime == ncDataNew.arrCapacities[0].dUsage)
                    {
                        if (objCurrentRouting.arrWorkCenters.Length == 1)
                        {
                            if (!m_bStaticHrs)
                            {
                                m_bStaticHrs = true;
                                dPlannedQty = dQty;
                                dQty = 1;
                            }
                        }
                    }

                    lstCapAllocTemp.Add(ncDataNew);
                }
                #endregion

                // Each queued capacity entry gets its own slot search and adds at most one
                // NodeCapacitiesData and one AllocationData to the result.
                for (int i = 0; i < lstCapAllocTemp.Count; i++)
                {
                    //'Search for the continuous slot begining at demanded start-time.
                    //'Return the allocation, start and end time for this resource

                    if (dtForcedStartTime < dtStart)
                        dtStart = dtForcedStartTime;

                    // Allocation loading starts at midnight of today, or at midnight of dtStart's
                    // day if dtStart is earlier. For example, a dtStart on the day before today
                    // loads bookings from that day's midnight up to the maximum date.
                    NodeCapacitiesData ncData = new NodeCapacitiesData();
                    FDateTime dtNow = new FDateTime(DateTime.Now, CalendarType.Date);
                    if (dtStart < dtNow)
                        dtNow = dtStart;

                    // dtShiftStart is passed by ref to SearchForContinuousSlot and keeps its value
                    // across the retries of the while loop below.
                    double dtShiftStart = 0;

                    //Initialize allocations for this Workcenter.
                    if (lstCapAllocTemp[i].arrCapacities[0].iCalendar == 0)
                        return null;

                    // Like the missing calendar check above, a failure here makes the whole call
                    // return null and drops the slots already gathered for earlier work centers.
                    if (!initAllocationList(lstCapAllocTemp[i].arrCapacities[0].iWorkCenter, lstCapAllocTemp[i].arrCapacities[0].iMold, new FDateTime(new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0), CalendarType.Date),
                        new FDateTime(CalendarType.Date).MaxValue, objDB, iCompanyId, objRes))
                    {
                        return null;
                    }

                    // The loop repeats only for mold entries whose slot clashes with a mold
                    // booking. Each retry starts from the end of the clashing booking.
                    bool bFound = false;
                    while (bFound == false)
                    {

                        // The slot is searched for the current dQty, which is 1 when m_bStaticHrs
                        // was just switched on, starting at dtStart.
                        AllocationData objCapAlloc = SearchForContinuousSlot(lstCapAllocTemp[i].arrCapacities[0].iWorkCenter, Convert.ToDecimal(dQty), objCurrentRouting.iNodeNo,
                        lstCapAllocTemp[i].arrCapacities[0].iCalendar, lstCapAllocTemp[i].arrCapacities,
                        dtStart, ref dtShiftStart, -1, iCompanyId);

                        List<TimeData> arrTimeData = objCapAlloc.arrTimeData;

                        bool resetFlag = false;
                        // Each returned time slot is compared with every booked interval in
                        // AllocationsMold. At the first overlap, dtStart moves to that booking's
                        // end and the search runs again. For example, a slot from 10:00 to 12:00
                        // against a mold booking from 11:00 to 13:00 restarts the search at 13:00.
                        if (lstCapAllocTemp[i].bCheckForMold == true)
                        {
                            for (int j = 0; j < arrTimeData.Count; j++)
                            {
                                resetFlag = false;
                                // When no mold bookings are loaded there is nothing to clash with.
                                // The loop exits with resetFlag false and the slot is accepted.
                                if (AllocationsMold == null)
                                {
                                    break;
                                }

                                for (int k = 0; k < AllocationsMold.Count; k++)
                                {
                                    for (int l = 0; l < AllocationsMold[k].Data.Count; l++)
                                    {
                                        for (int m = 0; m < AllocationsMold[k].Data[l].arrTimeData.Count; m++)
                                        {
                                            // Two intervals count as overlapping when a booked
                                            // interval starts before the candidate interval ends
                                            // and ends after it starts, including a booking that
                                            // fully encloses the candidate interval.
                                            if (AllocationsMold[k].Data[l].arrTimeData[m].dtStart < arrTimeData[j].dtEnd
                                                && AllocationsMold[k].Data[l].arrTimeData[m].dtEnd > arrTimeData[j].dtStart)
                                            {
                                                dtStart = AllocationsMold[k].Data[l].arrTimeData[m].dtEnd;
                                                resetFlag = true;
                                                break;
                                            }
                                        }

                                        // These breaks carry the first clash out of all four
                                        // loops, so only one booking moves dtStart per retry.
                                        if (resetFlag)
                                        {
                                            break;
                                        }
                                    }

                                    if(resetFlag)
                                    {
                                        break;
                                    }
                                }

                                if (resetFlag)
                                {
                                    break;
                                }
                            }

                            if (resetFlag)
                                bFound = false;
                            else
                                bFound = true;


                            // The mold id is copied onto the allocation, and this is the iMold
                            // value that InsertScheduleDetails writes to the iMoldId column.
                            objCapAlloc.iMold = lstCapAllocTemp[i].arrCapacities[0].iMold;

                        }
                        else
                        {
                            bFound = true;
                        }

                        if (bFound)
                        {
                            // The accepted slot's time data is stored as an array on the entry's
                            // first capacity. The entry and its allocation are then added as a
                            // pair.
                            ncData = lstCapAllocTemp[i];
                            ncData.arrCapacities[0].arrTimeData = objCapAlloc.arrTimeData.ToArray();
                            lstCapAlloc.Add(ncData);
                            lstAllocResource.Add(objCapAlloc);
                        }
                    } //Capacity is available.
                }
            }

            // The final pair is added here. When a packing branch already added these lists, they
            // appear twice.
            lstTotalCapAlloc.Add(lstAllocResource);
            lstTotalCapAlloc.Add(lstCapAlloc);

            return lstTotalCapAlloc;
        }

        /// <summary>
        /// check for workcenter mold
        /// </summary>
        public bool CheckForWCMold(int iWorkCenter, int iMoldId, FDateTime dtStart, FDateTime dtEnd, int iCompanyId, Allocations[] objRes, Allocations objCurrentRes)
        {
            // objDB is passed as null, so initAllocationList gets its own database for the
            // company. A load failure is reported as a clash by returning false.
            if (!initAllocationList(iWorkCenter, iMoldId, dtStart, dtEnd, null, iCompanyId, objRes))
            {
                return false;
            }

            // A null objCurrentRes is not checked at all and returns true, and so does one with no
            // allocation data.
            if (objCurrentRes != null)
            {
                if (objCurrentRes.arrData.Length == 0)
                    return true;

                // Only the time slots of the first allocation data entry are compared with the
                // mold bookings.
                AllocationData objAllocData = objCurrentRes.arrData[0];
                List<TimeData> tmpTimeDataList = objAllocData.arrTimeData;
                for (int j = 0; j < tmpTimeDataList.Count; j++)
                {
                    // No loaded mold bookings means nothing can clash, so the result is true.
                    if (AllocationsMold == null)
                    {
                        return true;
                    }

                    for (int k = 0; k < AllocationsMold.Count; k++)
                    {
                        for (int l = 0; l < AllocationsMold[k].Data.Count; l++)
                        {
                            for (int m = 0; m < AllocationsMold[k].Data[l].arrTimeData.Count; m++)
                            {
                                // This uses the same overlap test as the slot search: a booking
                                // that starts or ends inside a slot, or holds it whole, is a
                                // clash, and one clash makes the whole result false.
                                if ((AllocationsMold[k].Data[l].arrTimeData[m].dtStart >= tmpTimeDataList[j].dtStart
                                    && AllocationsMold[k].Data[l].arrTimeData[m].dtStart < tmpTimeDataList[j].dtEnd)
                                    || ((AllocationsMold[k].Data[l].arrTimeData[m].dtEnd > tmpTimeDataList[j].dtStart
                                    && AllocationsMold[k].Data[l].arrTimeData[m].dtEnd <= tmpTimeDataList[j].dtEnd))
                                    || (AllocationsMold[k].Data[l].arrTimeData[m].dtStart <= tmpTimeDataList[j].dtStart
                                    && AllocationsMold[k].Data[l].arrTimeData[m].dtEnd >= tmpTimeDataList[j].dtEnd))
                                {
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
        /// Initialize Allocation List
        /// </summary>
        private bool initAllocationList(int iWorkCenter, int iMoldId, FDateTime dtStart, FDateTime dtEnd, Database objDB, int iCompanyId, Allocations[] objRes)
        {
            // CheckForWCMold calls this with no database, so one is fetched for the company here.
            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);

            bool bProcVal = false;
            // The loaded list is reused when its first entry belongs to the same work center,
            // whatever the date range. A different work center clears it and loads again. For
            // example, two calls for work center 3 load only once.
            if (Allocations == null || Allocations.Count == 0)
                bProcVal = true;
            else
            {
                if (Allocations[0].iWorkCenter != iWorkCenter)
                {
                    Allocations.Clear();
                    bProcVal = true;
                }
            }
            if (bProcVal)
            {
                // A failed load stops the method before any entries from objRes are appended.
                if (!InitializeList(dtStart, dtEnd, 0, iWorkCenter, objDB, iCompanyId))
                {
                    return false;
                }
                // Entries from objRes for this work center are appended after the load, so they
                // sit in the same list as the loaded bookings.
                if (objRes != null && objRes.Length > 0)
                {
                    for (int i = 0; i < objRes.Length; i++)
                    {
                        if (objRes[i].iWorkCenter == iWorkCenter)
                        {
                            Allocations.Add(objRes[i]);
                        }
                    }
                }
            }

            // Mold bookings are handled only for a positive mold id. Otherwise AllocationsMold is
            // left as it was, even if it belongs to another mold.
            if (iMoldId > 0)
            {
                bProcVal = false;
                if (AllocationsMold == null || AllocationsMold.Count == 0)
                    bProcVal = true;
                else
                {
                    // As with work centers, the mold list is reused when its first entry has the
                    // same mold id, and is cleared and reloaded when it does not.
                    if (AllocationsMold[0].iMoldId != iMoldId)
                    {
                        AllocationsMold.Clear();
                        bProcVal = true;
                    }
                }
                if (bProcVal)
                {
                    // This is the same loader as above; the extra true argument loads by mold id
                    // instead of by work center.
                    if (!InitializeList(dtStart, dtEnd, 0, iMoldId, objDB, iCompanyId, true))
                    {
                        return false;
                    }
                    if (objRes != null && objRes.Length > 0)
                    {
                        for (int i = 0; i < objRes.Length; i++)
                        {
                            // Results for the matching mold are appended to AllocationsMold.
                            if (objRes[i].iMoldId == iMoldId)
                            {
                                AllocationsMold.Add(objRes[i]);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This returns the saved schedule id, or 0 when the result is null, nothing was saved, or
        /// any step failed.
        /// </summary>
        public long SaveScheduleManual(_ScheduleResult objRes, int iLoginId, int iProcessType, int iCompanyId, bool bShiftWise = false)
        {
            if (objRes == null)
                return 0;

            Database objDB = null;
            DbTransaction objTran = null;
            DbCommand dbCmd = null;

            DbConnection objCon = null;


            // The connection and transaction are opened here, and the finally block always closes
            // the connection.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            objCon = objDB.CreateConnection();
            objCon.Open();
            objTran = objCon.BeginTransaction();
            long iScheduleId = 0;

            try
            {
                // The schedule rows are written on the same transaction as the order update.
                if (!bShiftWise)
                    iScheduleId = SaveSchedule(objRes, iLoginId, iCompanyId, objDB, objCon, objTran, iProcessType);
                else
                    iScheduleId = SaveScheduleShiftWise(objRes, iLoginId, iCompanyId, objDB, objCon, objTran, iProcessType, true);

                // The production order is updated only when a positive schedule id came back.
                // Otherwise the empty transaction is still committed.
                if (iScheduleId > 0)
                {
                    // The order gets the new schedule id, with dtOther as its start date and
                    // dtFinish as its end date. The raw FDateTime values are formatted into the
                    // SQL text.
                    string str = string.Format("update tMrp_ProdOrder{0} set iScheduleId={2},iStartDate={3},iEndDate={4} where iProdOrderId={1}",
                        FConvert.GetSuffix(iCompanyId), objRes.iProdOrderId, iScheduleId, objRes.dtOther.Value,objRes.dtFinish.Value);
                    dbCmd = objDB.GetSqlStringCommand(str);
                    int iComp = objDB.ExecuteNonQuery(dbCmd, objTran);
                    // Due dates are changed only when the order row was actually updated.
                    if (iComp > 0)
                    {
                        int iDueDate = objRes.dtOther.LongToInt(objRes.dtOther.Value);
                        // The due date written to both requirement tables is the day before
                        // dtOther: a dtOther on day N gives day N-1, converted by LongToInt.
                        FDateTime dtOtherNew = objRes.dtOther.Add(-1, AddDateTime.Day);
                        iDueDate = dtOtherNew.LongToInt(dtOtherNew.Value);
                        str = string.Format(@"update tMRP_PlannedDependentRequirement{0} set iDueDate={2} where iProdOrderId={1}
                                                   update tMRP_DependentRequirements{0} set iDueDate={2} where iProdOrderId={1}",
                        FConvert.GetSuffix(iCompanyId), objRes.iProdOrderId, iDueDate);
                        dbCmd = objDB.GetSqlStringCommand(str);
                        objDB.ExecuteNonQuery(dbCmd, objTran);
                    }
                }
                // One commit covers the schedule rows, the order update and both due date updates.
                objTran.Commit();
            }
            catch (System.Exception ex)
            {
                FConvert.LogFile("MRPLOG", ex.Message);
                // A failure is logged and rolled back, and the caller gets 0.
                objTran.Rollback();
                iScheduleId = 0;
            }
            finally
            {
                objCon.Close();
            }
            return iScheduleId;
        }

        /// <summary>
        /// This returns one id for each result that saved with a positive id, so the array can be
        /// shorter than the input. Empty or null input returns a one-element array holding 0.
        /// </summary>
        public long[] SaveScheduleCapacityManual(_ScheduleResult[] arrRes, int iLoginId, int iProcessType, int iCompanyId, bool bShitWise = false)
        {
            List<long> iScheduleIds = new List<long>();
            if (arrRes == null || arrRes.Length == 0)
                return new long[1];

            Database objDB = null;
            DbTransaction objTran = null;
            DbCommand dbCmd = null;

            DbConnection objCon = null;


            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            objCon = objDB.CreateConnection();
            objCon.Open();
            objTran = objCon.BeginTransaction();

            try
            {
                foreach (_ScheduleResult objRes in arrRes)
                {
                    long iScheduleId = 0;

                    // Results without a schedule id are saved as new schedules. Results that
                    // already have one only get detail rows through InsertScheduleDetails, with
                    // the shift-wise flag passed on in both cases.
                    if (!bShitWise)
                    {
                        if (objRes.iScheduleId <= 0)
                            iScheduleId = SaveSchedule(objRes, iLoginId, iCompanyId, objDB, objCon, objTran, iProcessType);
                        else
                            iScheduleId = InsertScheduleDetails(objRes, iLoginId, iCompanyId, objDB, objCon, objTran, iProcessType);
                    }
                    else
                    {
                        if (objRes.iScheduleId <= 0)
                            iScheduleId = SaveScheduleShiftWise(objRes, iLoginId, iCompanyId, objDB, objCon, objTran, iProcessType, bShitWise);
                        else
                            iScheduleId = InsertScheduleDetails(objRes, iLoginId, iCompanyId, objDB, objCon, objTran, iProcessType, bShitWise);
                    }

                    if (iScheduleId > 0)
                    {
                        // A new schedule takes its order dates straight from the result, in the
                        // same way as SaveScheduleManual.
                        if (objRes.iScheduleId <= 0)
                        {


                            string str = string.Format("update tMrp_ProdOrder{0} set iScheduleId={2},iStartDate={3},iEndDate={4} where iProdOrderId={1}",
                        FConvert.GetSuffix(iCompanyId), objRes.iProdOrderId, iScheduleId, objRes.dtOther.Value,objRes.dtFinish.Value);
                            dbCmd = objDB.GetSqlStringCommand(str);
                            int iComp = objDB.ExecuteNonQuery(dbCmd, objTran);
                            if (iComp > 0)
                            {
                                int iDueDate = objRes.dtOther.LongToInt(objRes.dtOther.Value);
                                FDateTime dtOtherNew = objRes.dtOther.Add(-1, AddDateTime.Day);
                                iDueDate = dtOtherNew.LongToInt(dtOtherNew.Value);
                                str = string.Format(@"update tMRP_PlannedDependentRequirement{0} set iDueDate={2} where iProdOrderId={1}
                                                   update tMRP_DependentRequirements{0} set iDueDate={2} where iProdOrderId={1}",
                        FConvert.GetSuffix(iCompanyId), objRes.iProdOrderId, iDueDate);
                                dbCmd = objDB.GetSqlStringCommand(str);
                                objDB.ExecuteNonQuery(dbCmd, objTran);
                            }
                        }
                        else
                        {
                            // An existing schedule takes its order dates from the earliest start
                            // and latest end of all its detail rows. Both stay 0 when the schedule
                            // has no rows.
                            long dtStart = 0;
                            long dtEnd = 0;
                            // The read runs through ExecuteReader without objTran. The
                            // readuncommitted hint lets it see the rows that InsertScheduleDetails
                            // has just written but not yet committed.
                            string sQry = string.Format("select MIN(iStartDate) iStartDate,MAX(iEndDate) iEndDate from tMrp_AllocDetails{0} with (readuncommitted) where iScheduleId={1} group by iScheduleId",
                                FConvert.GetSuffix(iCompanyId), iScheduleId);
                            dbCmd = objDB.GetSqlStringCommand(sQry);

                            IDataReader dtrRead = objDB.ExecuteReader(dbCmd);
                            if (dtrRead.Read())
                            {
                                dtStart = Convert.ToInt64(dtrRead["iStartDate"]);
                                dtEnd = Convert.ToInt64(dtrRead["iEndDate"]);
                            }
                            dtrRead.Close();

                            string str = string.Format("update tMrp_ProdOrder{0} set iScheduleId={2},iStartDate={3},iEndDate={4} where iProdOrderId={1}",
                        FConvert.GetSuffix(iCompanyId), objRes.iProdOrderId, iScheduleId, dtStart, dtEnd);
                            dbCmd = objDB.GetSqlStringCommand(str);
                            int iComp = objDB.ExecuteNonQuery(dbCmd, objTran);
                            if (iComp > 0)
                            {
                                // Here the due date is the integer from LongToInt of the earliest
                                // start, minus 1 as a plain integer rather than through FDateTime
                                // day arithmetic.
                                int iDueDate = objRes.dtOther.LongToInt(dtStart);
                                str = string.Format(@"update tMRP_PlannedDependentRequirement{0} set iDueDate={2} where iProdOrderId={1}
                                                   update tMRP_DependentRequirements{0} set iDueDate={2} where iProdOrderId={1}",
                        FConvert.GetSuffix(iCompanyId), objRes.iProdOrderId, iDueDate - 1);
                                dbCmd = objDB.GetSqlStringCommand(str);
                                objDB.ExecuteNonQuery(dbCmd, objTran);
                            }
                        }

                        // Ids are collected only for results that saved with a positive id.
                        iScheduleIds.Add(iScheduleId);
                    }
                }

                // All results are committed together. A failure rolls back every result in the
                // array, and no ids are returned.
                objTran.Commit();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("MRPLOG", ex.Message);
                objTran.Rollback();
                iScheduleIds.Clear();
            }
            finally
            {
                objCon.Close();
            }

            return iScheduleIds.ToArray();
        }

        /// <summary>
        /// Insert allocation details for existing schedule - for capacity
        /// </summary>
        private long InsertScheduleDetails(_ScheduleResult objRes, int iLoginId, int iCompanyId, Database objDB, DbConnection objCon, DbTransaction objTran, int iProcessType, bool bShiftWise = false)
        {
            // This returns 0 for a null result, for a result with no schedule id, or after a
            // failure on its own transaction.
            if (objRes == null)
                return 0;

            DbCommand dbCmd = null;
            bool bTran = false;


            // Without a database, a new connection is created and opened here. A caller that
            // passes objDB but no transaction must also pass an open objCon.
            if (objDB == null)
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                objCon = objDB.CreateConnection();
                objCon.Open();
            }

            // bTran records that this method owns the transaction. Only then does it commit, roll
            // back or close the connection.
            if (objTran == null)
            {
                objTran = objCon.BeginTransaction();
                bTran = true;
            }

            long iScheduleId = 0;
            try
            {
                // The schedule must already exist. An id below 1 returns 0 at once, and the
                // finally block still closes a connection this method opened.
                iScheduleId = objRes.iScheduleId;
                if (iScheduleId < 1)
                    return 0;

                string sQry = string.Empty;

                // One tMrp_AllocDetails row is inserted for each time slot of each capacity of
                // each node, marked as confirmed, with the capacity's mold and the given process
                // type. Capacities with no time data are skipped.
                foreach (NodeCapacitiesData objNCDat in objRes.CapAlloc)
                {
                    foreach (CapacitiesData objCapData in objNCDat.arrCapacities)
                    {
                        for (int i = 0; objCapData.arrTimeData != null && i < objCapData.arrTimeData.Length; i++)
                        {
                            sQry = string.Format(@"insert into tMrp_AllocDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed,iMoldId,iProcessType) 
												              values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1,{11},{12})",
                                iScheduleId, objCapData.iWorkCenter, objNCDat.iNodeId, objCapData.iCapacity, objCapData.arrTimeData[i].dtStart.Value,
                                objCapData.arrTimeData[i].dtEnd.Value, objCapData.arrTimeData[i].dtEndMat.Value,
                                objCapData.arrTimeData[i].fCapValue, objCapData.arrTimeData[i].fQty, objCapData.iCalendar, FConvert.GetSuffix(iCompanyId), objCapData.iMold, iProcessType);
                            dbCmd = objDB.GetSqlStringCommand(sQry);
                            objDB.ExecuteNonQuery(dbCmd, objTran);

                            // In shift-wise mode, shift rows are also saved for each slot of a
                            // capacity whose usage is above zero.
                            if (bShiftWise)
                            {
                                if (objCapData.dUsage > 0)
                                    SaveShiftsAllocs(objCapData, i, iCompanyId, dbCmd, objDB, objTran, iScheduleId);
                            }
                        }
                    }
                }

                if (bTran)
                    objTran.Commit();
            }
            catch (System.Exception ex)
            {
                LOGClass.LogMessage(0, GetType().FullName, ex.Message, ex.Source);
                // When an outer transaction was passed in, the error is passed on so the outer
                // caller can roll back its own transaction.
                if (!bTran)
                    throw;
                objTran.Rollback();
                iScheduleId = 0;
            }
            finally
            {
                if (bTran)
                    objCon.Close();
            }

            // On success the id returned is the existing schedule id taken from the result.
            return iScheduleId;
        }
    }
}
