/*
 * Schedules one end of a routing path onto work-center capacity and records when that node is
 * ready, so that nodes further along the routing can start after it. AllotThisNode finds the
 * routing detail for the path's source or target, builds capacity lines per work center through
 * EvalDuration, and picks a start from a forced time, the scheduling start dtStart, or finish
 * records that earlier calls left in FinishedList. A node with exactly one work center is booked
 * with SearchForContinuousSlot and that booking is returned; a node with several work centers is
 * handed out piece by piece with SearchForSlot and null is returned. Results go into the
 * class-level lists FinishedList, arrCapacitiesAlloc, Allocations and PendingList, and a target
 * node that still has a later incoming path is only queued, so results depend on paths being
 * passed in list order with i as each path's index. RemoveUnscheduledNodeEntries trims unscheduled
 * Allocations entries after each continuous booking.
 */
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DravaTra.DataStructs;
using System.Linq;
using Focus.Common.DataStructs;
using System;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {

        /// <summary>
        /// This function will allocate the particular node for duration and time .
        /// </summary>
        /// <param name="iRoutingId">Identifies all the data is based on that id.</param>
        /// <param name="objRoutingInfo">Contains all the routing Data for the particular id.</param>
        /// <param name="dQty">Qantity to calculate the object quantity.</param>
        /// <param name="i">Id which indentifies data is coming from order or implosion.</param>
        /// <param name="path">It will contains the path between the nodes.</param>
        /// <param name="bFrom">It will indentifies if it is a starting node or ending node.</param>
        /// <param name="dtForcedStartTime">Start time of the object</param>
        /// <param name="objDB">Database Object.</param>
        /// <param name="iCompanyId">Company for which the object will be allocated.</param>
        /// <returns>Return the allocation data for the node.</returns>
        private AllocationData AllotThisNode(int iRoutingId, RoutingInfo objRoutingInfo, double dQty, int i, Path path, bool bFrom, 
            FDateTime dtForcedStartTime, Database objDB, int iCompanyId)
        {
            // Every branch below either returns on the first routing detail whose node matches the
            // path end being scheduled, or falls through to the final null. Only the first
            // matching detail is used.
            List<RoutingDetail> lstList = objRoutingInfo.lstRoutingDet;
            // lstPath is read in three ways: the start-node test scans every path for one ending
            // at the node, the from-node branch walks back from index i-1, and the target-node
            // branch scans forward from i+1. Each of these treats i as the current path's position
            // in lstPath, so a caller passing a different index changes which predecessors and
            // successors are seen.
            List<Path> lstPath = objRoutingInfo.lstPath;
            // Both lot sizes are passed unchanged to EvalDuration for every work center. This
            // method never reads them itself.
            double dFromNodeSize = objRoutingInfo.dFromLotSize;
            // dToNodeSize travels with dFromNodeSize into each EvalDuration call. Neither value is
            // adjusted in this method, not when dQty is reduced to 1 and not when dQty shrinks
            // during the split search.
            double dToNodeSize = objRoutingInfo.dToLotSize;
            // rtgRouting is reassigned on every detail-loop pass. All booking code reads the node
            // number and the work centers from it, and the same object is handed to EvalDuration
            // together with the work-center position j.
            RoutingDetail rtgRouting;
            // dBlockedQtyFrom is zeroed before each node booking and then passed by reference to
            // every slot search of that booking. Whatever value one search leaves in it is
            // therefore what the next search of the same node receives, including the next work
            // center and the next split pass.
            double dBlockedQtyFrom = 0, dBlockedQtyTo = 0;
            // strMsg starts as the text "0" and is overwritten only in continuous-search branches,
            // and not in the one for a start node with no predecessor. The split branches leave it
            // unchanged.
            string strMsg = "0";
            // lstNcdWc is built in the same order as the detail's work-center array. The split
            // search builds its candidate list in that same order, which is why the chosen
            // candidate index iWorker can also be used to reach the matching lstNcdWc entry and
            // its capacity lines.
            List<NodeCapacitiesData> lstNcdWc = new List<NodeCapacitiesData>();
            // k, l and k1 live outside their loops because their final values are tested after the
            // loops end: a counter equal to the list's Count means the search found no match. k is
            // reused by several unrelated scans, including the FinishedList scan whose result
            // decides whether a from node with a predecessor path is booked from dtStart.
            int k = 0, l = 0, k1 = 0;
            // dtSlotStart is set anew for each work center in each split pass. MaxValue there is a
            // marker, not a real start, and the search call replaces it with the forced start,
            // dtStart or a predecessor time.
            FDateTime dtSlotStart = new FDateTime(CalendarType.Gregorian).MinValue;
            // Each routing detail is checked against the path. bFrom picks whether the from node
            // or the to node of the path is being booked.
            for (int p = 0; p < lstList.Count; p++)
            {
                // A detail whose node matches neither end of the path only refreshes
                // bUseContinuous before the loop moves on. The first detail whose node matches the
                // wanted end books the node and usually returns from inside its branch.
                rtgRouting = lstList[p];
                // bUseContinuous is a class field, not a local. It is reset on every iteration
                // from the current detail's work-center count, so later calls see the value left
                // by the last detail examined. Exactly one work center selects the continuous-slot
                // search; two or more select the split search further down.
                if(lstList[p].arrWorkCenters.Length == 1)
                    bUseContinuous = true;
                else
                    bUseContinuous = false;
                // True schedules the source node of the path (the "node from starting" region).
                // False schedules the target node (the "node from end" region), which may have to
                // wait for its predecessors.
                if (bFrom)
                {
                    if (rtgRouting.iNodeNo == path.iFrom)
                    {

                        #region node from starting
                        // lstNcdWc is cleared here because it is declared once outside the detail
                        // loop. Without the clear, capacities from an earlier matching detail
                        // would leak into this node's allocation.
                        lstNcdWc.Clear();
                        // j is both the index into arrWorkCenters and the work-center position
                        // handed to EvalDuration, so the capacity lines in lstNcdWc[j] belong to
                        // arrWorkCenters[j].
                        for (int j = 0; j < rtgRouting.arrWorkCenters.Length; j++)
                        {
                            NodeCapacitiesData ncdWc = new NodeCapacitiesData();
                            // This empty list is overwritten by the EvalDuration result assigned a
                            // few statements below.
                            ncdWc.arrCapacities = new List<CapacitiesData>();
                            // Inside this region bFrom is always true, so the node id is always
                            // path.iFrom.
                            ncdWc.iNodeId = bFrom ? path.iFrom : path.iTo;

                            // EvalDuration returns the capacity lines for this work center at
                            // quantity dQty. The code that follows reads index 0 without a check,
                            // so it expects at least one line back.
                            ncdWc.arrCapacities = EvalDuration(iRoutingId, rtgRouting.arrWorkCenters[j].iWorkCenter, rtgRouting, j,
                                    dQty, dFromNodeSize, dToNodeSize, objDB, iCompanyId, 0, decimal.Zero, 0, 0);

                            // Only the first capacity line receives the work center's minimum
                            // quantity, converted to double for the slot search.
                            ncdWc.arrCapacities[0].dMinQty = Convert.ToDouble(rtgRouting.arrWorkCenters[j].dMinQty);

                            // Single time equal to usage on a single-work-center node means the
                            // duration does not scale with quantity. The node is then booked as
                            // one unit, and the real quantity is kept in dPlannedQty. For example,
                            // 250 pieces with a fixed 4-hour usage book 4 hours once, not 250
                            // times.
                            if ((ncdWc.arrCapacities[0].dSingleTime == ncdWc.arrCapacities[0].dUsage) && (lstList[p].arrWorkCenters.Length == 1))
                            {
                                // m_bStaticHrs latches. Once set, later nodes keep the flag and
                                // dPlannedQty is not overwritten. dQty is still only reduced to 1
                                // the first time.
                                if (!m_bStaticHrs)
                                {
                                    m_bStaticHrs = true;
                                    // dPlannedQty is assigned before dQty is changed; in the
                                    // reverse order it would store 1 instead of the real quantity.
                                    // Being a class field, it keeps its value after this call
                                    // returns, while the local dQty does not.
                                    dPlannedQty = dQty;
                                    // From here on every slot search for this call uses quantity
                                    // 1. Any later use of dQty within this call reflects that.
                                    dQty = 1;

                                }
                            }

                            // Every work center is added here whatever its calendar value. The
                            // zero-calendar check happens only in the continuous booking of a
                            // start node, and the split searches pass iCalendar on without a
                            // check.
                            lstNcdWc.Add(ncdWc);
                        }
                        // bchk stays true when the from node has no incoming path, so it can start
                        // from the scheduling start time. With a single path it is treated as a
                        // start node without checking.
                        bool bchk = true;
                        // bFrom is always true inside this region, so with a single path in the
                        // routing the predecessor scan is skipped and the node starts from the
                        // forced time or dtStart.
                        if (lstPath.Count == 1 && bFrom)
                            bchk = true;
                        else
                        {
                            // Any path that ends at this node means it has a predecessor. Its
                            // start then depends on that predecessor's finish, recorded in
                            // FinishedList.
                            for (int k2 = 0; k2 < lstPath.Count; k2++)
                            {
                                Path objPath1 = lstPath[k2];
                                // Only the iTo end of each path counts. For example, with paths
                                // 1→2 and 2→3, node 1 has no path ending at it and keeps bchk
                                // true, while node 2 finds the path 1→2 and clears it.
                                if (objPath1.iTo == rtgRouting.iNodeNo)
                                {
                                    bchk = false;
                                    break;
                                }
                            }
                        }
                        // Start node with no predecessors: the slot search begins at
                        // dtForcedStartTime if one was given, otherwise at the class-level
                        // dtStart.
                        if (bchk)
                        {

                            #region OLD CODE
                            // One FinishedDetails entry is recorded per scheduled node. Target
                            // nodes read it later for dtStart, dtFinished, dtFinishedMat and
                            // dStartAfter.
                            FinishedDetails objFinished = new FinishedDetails();
                            // The record is keyed by the path's from node, which equals
                            // rtgRouting.iNodeNo because of the match above.
                            objFinished.iNode = path.iFrom;

                            // In the continuous search this list collects one full candidate per
                            // work center. In the split search it holds one accumulated booking
                            // per work center that has taken at least one piece, in the order the
                            // pieces were first chosen.
                            List<AllocationData> lstAllocData = new List<AllocationData>();
                            // The blocked quantity is passed by reference to every search in this
                            // block and starts at zero for each node.
                            dBlockedQtyFrom = 0;
                            // bUseContinuous was set at the top of this same loop pass from this
                            // detail's work-center count, so here it describes the node being
                            // booked.
                            if (bUseContinuous)
                            {
                                // With a single work center this loop runs once. The list form
                                // lets the earliest-finishing candidate be chosen the same way in
                                // every branch.
                                for (int ncdWc = 0; ncdWc < lstNcdWc.Count; ncdWc++)                                    
                                {                              
                                    // A work center without a calendar cannot be booked. The whole
                                    // node allocation returns null before anything is added to
                                    // FinishedList or arrCapacitiesAlloc.
                                    if (lstNcdWc[ncdWc].arrCapacities[0].iCalendar == 0)
                                        return null;
                                    //fill continously 100% or in multiple lines
                                    AllocationData objAllocFrom = SearchForContinuousSlot(lstNcdWc[ncdWc].arrCapacities[0].iWorkCenter, Convert.ToDecimal(dQty), rtgRouting.iNodeNo,
                                        Convert.ToInt32(lstNcdWc[ncdWc].arrCapacities[0].iCalendar), lstNcdWc[ncdWc].arrCapacities, dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : dtStart,
                                        ref dBlockedQtyFrom, -1, iCompanyId);                                  
                                    // Each candidate is a full booking on one work center. Only
                                    // the one chosen below is recorded in the node's capacities.
                                    lstAllocData.Add(objAllocFrom);
                                }
                                // The MaxValue seed makes the first candidate with any end time
                                // win. Ties keep the earlier work center because the comparison is
                                // strict.
                                FDateTime dtMin = new FDateTime(CalendarType.Gregorian).MaxValue;
                                // If every candidate's last slice ended at MaxValue, no candidate
                                // would replace the seed and position 0 would be used.
                                int iLeastPos = 0;
                                // Each candidate is judged by the end of its last slice, so
                                // candidates are ranked by finish time, not by when they start.
                                for (int a = 0; a < lstAllocData.Count; a++)
                                {
                                    // The candidate's finish is the end of its last time slice, so
                                    // each AllocationData must hold at least one slice.
                                    if (lstAllocData[a].arrTimeData[lstAllocData[a].arrTimeData.Count - 1].dtEnd < dtMin)
                                    {
                                        iLeastPos = a;
                                        dtMin = lstAllocData[a].arrTimeData[lstAllocData[a].arrTimeData.Count - 1].dtEnd;
                                    }
                                } 
                                // The start is the first slice's start and the finish is the last
                                // slice's end. dtFinishedMat is the material-availability end that
                                // successors start from when no overlap quantity is set.
                                objFinished.dtStart = lstAllocData[iLeastPos].arrTimeData[0].dtStart;
                                objFinished.dtFinished = lstAllocData[iLeastPos].arrTimeData[lstAllocData[iLeastPos].arrTimeData.Count - 1].dtEnd;
                                objFinished.dtFinishedMat = lstAllocData[iLeastPos].arrTimeData[lstAllocData[iLeastPos].arrTimeData.Count - 1].dtEndMat;


                                // Capacity lines are overwritten here rather than appended to,
                                // because the continuous booking is the node's whole schedule on
                                // that work center.
                                for (int i1 = 0; i1 < lstNcdWc[iLeastPos].arrCapacities.Count; i1++)
                                {

                                    // Every capacity line of the chosen work center gets its own
                                    // array copy of the chosen slices. Later edits to the list do
                                    // not change these arrays.
                                    lstNcdWc[iLeastPos].arrCapacities[i1].arrTimeData = lstAllocData[iLeastPos].arrTimeData.ToArray();
                                }


                                // Only the chosen work center's capacities are published for this
                                // node.
                                arrCapacitiesAlloc.Add(lstNcdWc[iLeastPos]);
                                // dStartAfter carries the path's overlap value. Successors treat a
                                // positive value as hours after this node's start instead of
                                // waiting for its finish.
                                objFinished.dStartAfter = path.dQtyAfter;
                                // Target-node calls look this record up by iNode in FinishedList,
                                // so it must be in the list before the method returns. A successor
                                // with no other queued predecessor would otherwise find nothing
                                // and book nothing.
                                FinishedList.Add(objFinished);

                                // Entries for this node that have no schedule id and sit on a work
                                // center other than the first one are dropped from Allocations, so
                                // only the first work center keeps unscheduled bookings for the
                                // node.
                                RemoveUnscheduledNodeEntries(path.iFrom, lstNcdWc[0].arrCapacities[0].iWorkCenter);

                                // The continuous path returns the chosen booking. The split paths
                                // below return null after recording their results in the shared
                                // lists.
                                return lstAllocData[iLeastPos];
                            }
                            #region old
                            // Both are seeded with MinValue so the first booked slice always
                            // raises them; dtMaxWithMat only changes together with dtMax.
                            FDateTime dtMax = new FDateTime(CalendarType.Gregorian).MinValue;
                            FDateTime dtMaxWithMat = new FDateTime(CalendarType.Gregorian).MinValue;
                            AllocationData objAllocation1 = null;
                            // One work center with the non-continuous search: the whole quantity
                            // is booked in one SearchForSlot call with its flag set to true.
                            if (lstNcdWc.Count == 1)
                            {
                                lstAllocData.Add(SearchForSlot(lstNcdWc[0].arrCapacities[0].iWorkCenter, dQty, true, rtgRouting.iNodeNo,
                                    Convert.ToInt32(lstNcdWc[0].arrCapacities[0].iCalendar), lstNcdWc[0].arrCapacities, dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : dtStart,
                                    ref dBlockedQtyFrom, -1, iCompanyId));
                                // The node finish is the end of the last returned slice.
                                // dtMaxWithMat tracks the matching material end.
                                dtMax = lstAllocData[0].arrTimeData[lstAllocData[0].arrTimeData.Count - 1].dtEnd;
                                dtMaxWithMat = lstAllocData[0].arrTimeData[lstAllocData[0].arrTimeData.Count - 1].dtEndMat;
                                // Every capacity line receives its own copy of the whole single
                                // booking, replacing any earlier array, because this work center
                                // has no earlier piece in this node.
                                for (int i1 = 0; i1 < lstNcdWc[0].arrCapacities.Count; i1++)
                                {
                                    lstNcdWc[0].arrCapacities[i1].arrTimeData = lstAllocData[0].arrTimeData.ToArray();
                                }
                                // The booking is attached to the existing Allocations entry for
                                // its work center when one exists.
                                for (int j = 0; j < lstAllocData.Count; j++)
                                {
                                    // This loop and the Contains-guarded loop further down both
                                    // file lstAllocData into Allocations. The later Contains test
                                    // is what keeps this booking from being filed twice.
                                    for (k1 = 0; k1 < Allocations.Count; k1++)
                                    {
                                        if (lstAllocData[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                        {
                                            Allocations[k1].Data.Add(lstAllocData[j]);
                                            break;
                                        }
                                    }
                                    if (k1 == Allocations.Count)
                                    {
                                        Allocations objAlloc = new Allocations();
                                        objAlloc.iWorkCenter = lstAllocData[j].iWorkCenter;
                                        objAlloc.Data.Add(lstAllocData[j]);
                                        Allocations.Add(objAlloc);
                                    }
                                }
                            }
                            else
                            {
                                // Several work centers: the quantity is handed out piece by piece.
                                // Each pass asks every work center for its next slot with the flag
                                // false, and the earliest finisher takes that piece.
                                List<AllocationData> lstAllocationData = new List<AllocationData>();
                                decimal dTempQty1 = 0;
                                // dQtyToAlloc keeps the original total while dQty shrinks, so the
                                // loop ends when the booked sum reaches the total. The sum is
                                // kept in decimal, like the slice quantities it adds up.
                                // For example, 100 split as 40 + 35 + 25 ends after three
                                // passes.
                                decimal dQtyToAlloc = Convert.ToDecimal(dQty);
                                // Besides this quantity test, the loop can end through the break
                                // further down when no work center offers a positive first slice.
                                // What was booked up to then is still published after the loop.
                                while (dTempQty1 < dQtyToAlloc)
                                {
                                    // Candidates are rebuilt from scratch in each pass, which
                                    // keeps lstAllocationData[j] aligned with lstNcdWc[j] for the
                                    // index-based lookups below.
                                    lstAllocationData.Clear();
                                    for (int j = 0; j < lstNcdWc.Count; j++)
                                    {
                                        // This finds whether the work center already has a booking
                                        // in this node. k equal to the count means it does not.
                                        for (k = 0; k < lstAllocData.Count; k++)
                                            if (lstAllocData[k].iWorkCenter == lstNcdWc[j].arrCapacities[0].iWorkCenter)
                                                break;

                                        #region condition
                                        // MaxValue marks "no earlier booking here". The search
                                        // then starts from the forced time or dtStart; otherwise
                                        // it continues from the end of that work center's last
                                        // slice.
                                        if (k == lstAllocData.Count)
                                            dtSlotStart = new FDateTime(CalendarType.Gregorian).MaxValue;
                                        else
                                        {
                                            dtSlotStart = lstAllocData[k].arrTimeData[lstAllocData[k].arrTimeData.Count - 1].dtEnd;
                                        }

                                        #endregion
                                        // Each candidate search is asked for the whole remaining
                                        // dQty. The first slice it returns decides how much is
                                        // taken this pass.
                                        lstAllocationData.Add(SearchForSlot(lstNcdWc[j].arrCapacities[0].iWorkCenter, dQty, false, rtgRouting.iNodeNo,
                                            Convert.ToInt32(lstNcdWc[j].arrCapacities[0].iCalendar), lstNcdWc[j].arrCapacities,
                                            dtSlotStart != new FDateTime(CalendarType.Gregorian).MaxValue ? dtSlotStart : dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ?
                                            dtForcedStartTime : dtStart, ref dBlockedQtyFrom, -1, iCompanyId));
                                    }

                                    // The selection picks the work center whose first slice ends
                                    // earliest. On an equal end time it picks the one offering the
                                    // larger quantity.
                                    FDateTime dtStartTime = new FDateTime(CalendarType.Gregorian).MaxValue;
                                    // dtStartQty holds the quantity of the current pick so the tie
                                    // rule can compare against it. It starts at zero, so for the
                                    // first candidate with slices the end-time test alone decides.
                                    decimal dtStartQty = new decimal();
                                    int iWorker = -1;
                                    for (int j = 0; j < lstAllocationData.Count; j++)
                                    {
                                        // A candidate with no slices is skipped. If every
                                        // candidate is empty, iWorker stays -1 and the pass
                                        // ends below.
                                        if (lstAllocationData[j].arrTimeData == null || lstAllocationData[j].arrTimeData.Count == 0)
                                        { }
                                        else if (lstAllocationData[j].arrTimeData[0].dtEnd < dtStartTime)
                                        {
                                            // Example: slices ending at 10:00 for 30 units and at
                                            // 10:00 for 50 units choose the 50-unit one. A slice
                                            // ending at 09:30 for 10 units would beat both.
                                            dtStartTime = lstAllocationData[j].arrTimeData[0].dtEnd;
                                            dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                            iWorker = j;

                                        }
                                        else if (lstAllocationData[j].arrTimeData[0].dtEnd <= dtStartTime && lstAllocationData[j].arrTimeData[0].fQty > dtStartQty)
                                        {
                                            dtStartTime = lstAllocationData[j].arrTimeData[0].dtEnd;
                                            dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                            iWorker = j;
                                        }

                                    }
                                    // A pick whose first slice carries zero or less is treated
                                    // like no pick. With nothing booked yet for the node, the
                                    // method returns null before touching arrCapacitiesAlloc,
                                    // Allocations or FinishedList; otherwise the loop stops and
                                    // the partial booking is published below.
                                    if (iWorker < 0 || lstAllocationData[iWorker].arrTimeData[0].fQty <= 0)
                                    {
                                        if (lstAllocData.Count == 0)
                                            return null;
                                        break;
                                    }
                                    int l1 = 0;
                                    // l1 searches the node's accumulated bookings for the chosen
                                    // work center; reaching the Count means this is that work
                                    // center's first piece in the node.
                                    for (l1 = 0; l1 < lstAllocData.Count; l1++)
                                        if (lstAllocData[l1].iWorkCenter == lstAllocationData[iWorker].iWorkCenter)
                                            break;
                                    // The node finish is the latest slice end across all chosen
                                    // pieces, not the end of the last pass.
                                    if (dtMax < lstAllocationData[iWorker].arrTimeData[0].dtEnd)
                                    {
                                        // dtMaxWithMat is taken from the same slice that raised
                                        // dtMax, so it is the material end of the latest-finishing
                                        // piece, not necessarily the largest material end seen.
                                        dtMax = lstAllocationData[iWorker].arrTimeData[0].dtEnd;
                                        dtMaxWithMat = lstAllocationData[iWorker].arrTimeData[0].dtEndMat;
                                    }

                                    // The first piece on a work center adds its whole
                                    // AllocationData. Later pieces append only their first slice
                                    // to that entry's slice list.
                                    if (l1 == lstAllocData.Count)
                                        lstAllocData.Add(lstAllocationData[iWorker]);
                                    else
                                        lstAllocData[l1].arrTimeData.Add(lstAllocationData[iWorker].arrTimeData[0]);

                                    // Each chosen piece is also filed under its work center in
                                    // Allocations. A new entry is created when no entry for that
                                    // center exists.
                                    for (l = 0; l < Allocations.Count; l++)
                                    {
                                        if (lstAllocationData[iWorker].iWorkCenter == Allocations[l].iWorkCenter)
                                        {
                                            // The candidate object itself is filed. For a work
                                            // center's first piece the same reference also sits in
                                            // lstAllocData, and the Contains test in the
                                            // publishing loop recognises it there.
                                            Allocations[l].Data.Add(lstAllocationData[iWorker]);
                                            break;
                                        }
                                    }
                                    if (l == Allocations.Count)
                                    {
                                        Allocations objAlloc = new Allocations();
                                        objAlloc.iWorkCenter = lstAllocationData[iWorker].iWorkCenter;
                                        objAlloc.Data.Add(lstAllocationData[iWorker]);
                                        Allocations.Add(objAlloc);
                                    }
                                    // l1 is reused here as the index over the chosen work center's
                                    // capacity lines.
                                    l1 = 0;

                                    // All slices of the chosen piece are appended to every
                                    // capacity line of that work center. The array is rebuilt
                                    // because arrays cannot grow.
                                    for (; l1 < lstNcdWc[iWorker].arrCapacities.Count; l1++)
                                    {
                                        // A null or empty array takes a fresh copy of the slices;
                                        // otherwise old and new slices are joined into a new
                                        // array. Every slice of the chosen candidate is appended
                                        // here, while the lstAllocData update above takes only its
                                        // first slice.
                                        if (lstNcdWc[iWorker].arrCapacities[l1].arrTimeData == null || lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.Length == 0)
                                            lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstAllocationData[iWorker].arrTimeData.ToArray();
                                        else
                                        {
                                            List<TimeData> lstTd = lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.ToList();
                                            lstTd.AddRange(lstAllocationData[iWorker].arrTimeData);
                                            lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstTd.ToArray();
                                        }
                                    }
                                    // Only the first slice's quantity counts as booked for this
                                    // pass, even if the candidate returned more slices.
                                    dQty -= Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                    // For example, with 60 still open and a chosen first slice of
                                    // 25, dQty drops to 35, which is the amount the next pass asks
                                    // every work center for, and the booked sum rises by 25.
                                    dTempQty1 += Convert.ToDecimal(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                }
                            }
                            #endregion
                            // Only work centers that received at least one slice contribute their
                            // capacity lines to the node's published capacities.
                            List<CapacitiesData> arrTempCap = new List<CapacitiesData>();
                            // Only each work center's first capacity line is tested for slices.
                            // The split loop writes the same slices to all lines of a work center,
                            // so the first line stands for the rest.
                            for (int j2 = 0; j2 < lstNcdWc.Count; j2++)
                            {
                                if (lstNcdWc[j2].arrCapacities[0].arrTimeData != null)
                                    if (lstNcdWc[j2].arrCapacities[0].arrTimeData.Length > 0)
                                        arrTempCap.AddRange(lstNcdWc[j2].arrCapacities);
                            }
                            NodeCapacitiesData ncdObj = new NodeCapacitiesData();
                            // The node id is taken from the first work center's entry. All entries
                            // in this call share the same node id.
                            ncdObj.iNodeId = lstNcdWc[0].iNodeId;
                            ncdObj.arrCapacities = arrTempCap;

                            // The node is published as a single combined entry holding the
                            // capacity lines of every work center that took part, whereas the
                            // continuous branch publishes one work center's own entry.
                            arrCapacitiesAlloc.Add(ncdObj);
                            // The accumulated bookings are filed into Allocations here, skipping
                            // any booking already filed above.
                            for (int j = 0; j < lstAllocData.Count; j++)
                            {
                                for (k1 = 0; k1 < Allocations.Count; k1++)
                                {
                                    if (lstAllocData[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                    {
                                        // The Contains test skips bookings filed earlier: the
                                        // single-work-center branch filed its booking above, and
                                        // in the split loop each work center's first piece was
                                        // filed as the same object.
                                        if (!Allocations[k1].Data.Contains(lstAllocData[j]))
                                            Allocations[k1].Data.Add(lstAllocData[j]);
                                        break;
                                    }
                                }
                                if (k1 == Allocations.Count)
                                {
                                    Allocations objAlloc = new Allocations();
                                    objAlloc.iWorkCenter = lstAllocData[j].iWorkCenter;
                                    objAlloc.Data.Add(lstAllocData[j]);
                                    Allocations.Add(objAlloc);
                                }
                            } 
                            #endregion
                            // The start comes from the first work center booked in lstAllocData,
                            // which is the first piece chosen, not necessarily the earliest start.
                            objFinished.dtStart = lstAllocData[0].arrTimeData[0].dtStart;
                            // The finish fields come from whichever of the two branches above ran;
                            // dtFinishedMat is the material end paired with that latest finish.
                            objFinished.dtFinished = dtMax;
                            objFinished.dtFinishedMat = dtMaxWithMat;
                            // The overlap value stored here is what target-node calls read as
                            // dStartAfter when they compute a successor's earliest start from
                            // queued predecessors.
                            objFinished.dStartAfter = path.dQtyAfter;
                            FinishedList.Add(objFinished);

                            // Split scheduling returns null even on success. Callers must read
                            // FinishedList and arrCapacitiesAlloc for the result.
                            return null;
                        }
                        else
                        {
                            // The from node has a predecessor. Earlier paths are walked backwards
                            // from index i-1 to find one that ends at this node, and i must be
                            // this path's index in lstPath.
                            for (int p1 = i - 1; p1 >= 0; p1--)
                            {
                                // Earlier paths are examined from the nearest one backwards, and
                                // only the first one ending at this node is acted on, because
                                // every branch below returns. If none of the earlier paths ends
                                // here, nothing is booked for this detail.
                                Path objPath = lstPath[p1];

                                if (objPath.iTo == path.iFrom)
                                {
                                    // k is the shared counter. Its value after this loop decides
                                    // below whether any finished record for the node was found.
                                    for (k = 0; k < FinishedList.Count; k++)
                                    {
                                        FinishedDetails objFinished = FinishedList[k];
                                        // This matches an existing finished record for the from
                                        // node, which the predecessor path recorded when it booked
                                        // this node as its target. That record's material end
                                        // becomes the earliest start here.
                                        if (objFinished.iNode == path.iFrom)
                                        {
                                            #region OLD CODE
                                            // A new record is appended for the node rather than
                                            // updating the one found, so FinishedList can hold
                                            // several records for the same node. Scans that stop
                                            // at the first match will then read the older record.
                                            FinishedDetails objFinished1 = new FinishedDetails();
                                            objFinished1.iNode = path.iFrom;
                                            List<AllocationData> lstAllocData1 = new List<AllocationData>();
                                            dBlockedQtyFrom = 0;
                                            if (bUseContinuous)
                                            {
                                                // This continuous search has no zero-calendar check;
                                                // the calendar value is converted and passed on as
                                                // it is.
                                                for (int ncdWc = 0; ncdWc < lstNcdWc.Count; ncdWc++)                                               
                                                {
                                                    // Unless a start time is forced, scheduling begins
                                                    // at the recorded dtFinishedMat. The path's overlap
                                                    // value is passed on instead of -1.
                                                    AllocationData objAllocFrom = SearchForContinuousSlot(lstNcdWc[ncdWc].arrCapacities[0].iWorkCenter, Convert.ToDecimal(dQty), rtgRouting.iNodeNo,
                                                        Convert.ToInt32(lstNcdWc[ncdWc].arrCapacities[0].iCalendar), lstNcdWc[ncdWc].arrCapacities, dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : objFinished.dtFinishedMat,
                                                        ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId);

                                                    lstAllocData1.Add(objAllocFrom);
                                                }
                                                // Same earliest-finish choice as for a start node:
                                                // the candidate whose last slice ends first wins,
                                                // and ties go to the earlier work center.
                                                FDateTime dtMin1 = new FDateTime(CalendarType.Gregorian).MaxValue;
                                                int iLeastPos1 = 0;
                                                for (int a = 0; a < lstAllocData1.Count; a++)
                                                {
                                                    if (lstAllocData1[a].arrTimeData[lstAllocData1[a].arrTimeData.Count - 1].dtEnd < dtMin1)
                                                    {
                                                        iLeastPos1 = a;
                                                        dtMin1 = lstAllocData1[a].arrTimeData[lstAllocData1[a].arrTimeData.Count - 1].dtEnd;
                                                    }
                                                }
                                                objFinished1.dtStart = lstAllocData1[iLeastPos1].arrTimeData[0].dtStart;
                                                objFinished1.dtFinished = lstAllocData1[iLeastPos1].arrTimeData[lstAllocData1[iLeastPos1].arrTimeData.Count - 1].dtEnd;
                                                objFinished1.dtFinishedMat = lstAllocData1[iLeastPos1].arrTimeData[lstAllocData1[iLeastPos1].arrTimeData.Count - 1].dtEndMat;


                                                for (int i1 = 0; i1 < lstNcdWc[iLeastPos1].arrCapacities.Count; i1++)
                                                {
                                                    lstNcdWc[iLeastPos1].arrCapacities[i1].arrTimeData = lstAllocData1[iLeastPos1].arrTimeData.ToArray();
                                                }
                                                arrCapacitiesAlloc.Add(lstNcdWc[iLeastPos1]);
                                                objFinished1.dStartAfter = path.dQtyAfter;
                                                FinishedList.Add(objFinished1);
                                                // strMsg holds a status text that is not returned or
                                                // logged in this method.
                                                strMsg = string.Format("Node no: {0}, Finished by {1}", path.iFrom, objFinished1.dtFinished);

                                                // Cleanup keeps unscheduled entries for this node
                                                // only on the first work center. In the continuous
                                                // case lstNcdWc has one entry, so that is also the
                                                // booked work center.
                                                RemoveUnscheduledNodeEntries(path.iFrom, lstNcdWc[0].arrCapacities[0].iWorkCenter);

                                                return lstAllocData1[iLeastPos1];
                                            }
                                            #region old
                                            FDateTime dtMax1 = new FDateTime(CalendarType.Gregorian).MinValue;
                                            FDateTime dtMaxWithMat1 = new FDateTime(CalendarType.Gregorian).MinValue;
                                            AllocationData objAllocation2 = null;
                                            if (lstNcdWc.Count == 1)
                                            {

                                                // The single-work-center split search also starts
                                                // from the predecessor's material end when no forced
                                                // start is given.
                                                lstAllocData1.Add(SearchForSlot(lstNcdWc[0].arrCapacities[0].iWorkCenter, dQty, true, rtgRouting.iNodeNo,
                                                    Convert.ToInt32(lstNcdWc[0].arrCapacities[0].iCalendar), lstNcdWc[0].arrCapacities, dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : objFinished.dtFinishedMat,
                                                    ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId));
                                                dtMax1 = lstAllocData1[0].arrTimeData[lstAllocData1[0].arrTimeData.Count - 1].dtEnd;
                                                dtMaxWithMat1 = lstAllocData1[0].arrTimeData[lstAllocData1[0].arrTimeData.Count - 1].dtEndMat;
                                                for (int i1 = 0; i1 < lstNcdWc[0].arrCapacities.Count; i1++)
                                                {
                                                    lstNcdWc[0].arrCapacities[i1].arrTimeData = lstAllocData1[0].arrTimeData.ToArray();
                                                }
                                                for (int j = 0; j < lstAllocData1.Count; j++)
                                                {
                                                    for (k1 = 0; k1 < Allocations.Count; k1++)
                                                    {
                                                        if (lstAllocData1[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                                        {
                                                            Allocations[k1].Data.Add(lstAllocData1[j]);
                                                            break;
                                                        }
                                                    }
                                                    if (k1 == Allocations.Count)
                                                    {
                                                        Allocations objAlloc = new Allocations();
                                                        objAlloc.iWorkCenter = lstAllocData1[j].iWorkCenter;
                                                        objAlloc.Data.Add(lstAllocData1[j]);
                                                        Allocations.Add(objAlloc);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                List<AllocationData> lstAllocationData = new List<AllocationData>();
                                                double dTempQty1 = 0;
                                                // dQtyToAlloc snapshots the total before dQty is
                                                // reduced in each pass.
                                                double dQtyToAlloc = dQty;
                                                // Same piecewise distribution as in the start-node
                                                // case, but the fallback start is the recorded
                                                // material end of this node.
                                                while (dTempQty1 < dQtyToAlloc)
                                                {
                                                    lstAllocationData.Clear();
                                                    for (int j = 0; j < lstNcdWc.Count; j++)
                                                    {
                                                        for (k = 0; k < lstAllocData1.Count; k++)
                                                            if (lstAllocData1[k].iWorkCenter == lstNcdWc[j].arrCapacities[0].iWorkCenter)
                                                                break;

                                                        #region condition
                                                        if (k == lstAllocData1.Count)
                                                            dtSlotStart = new FDateTime(CalendarType.Gregorian).MaxValue;
                                                        else
                                                        {
                                                            dtSlotStart = lstAllocData1[k].arrTimeData[lstAllocData1[k].arrTimeData.Count - 1].dtEnd;
                                                        }

                                                        #endregion
                                                        // Precedence of start times: the end of this work
                                                        // center's previous piece, then the forced start,
                                                        // then the recorded dtFinishedMat.
                                                        lstAllocationData.Add(SearchForSlot(lstNcdWc[j].arrCapacities[0].iWorkCenter, dQty, false, rtgRouting.iNodeNo,
                                                            Convert.ToInt32(lstNcdWc[j].arrCapacities[0].iCalendar), lstNcdWc[j].arrCapacities, dtSlotStart != new FDateTime(CalendarType.Gregorian).MaxValue ? dtSlotStart :
                                                            dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : objFinished.dtFinishedMat,
                                                            ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId));
                                                    }

                                                    FDateTime dtStartTime = new FDateTime(CalendarType.Gregorian).MaxValue;
                                                    decimal dtStartQty = new decimal();
                                                    int iWorker = -1;
                                                    for (int j = 0; j < lstAllocationData.Count; j++)
                                                    {
                                                        if (lstAllocationData[j].arrTimeData == null || lstAllocationData[j].arrTimeData.Count == 0)
                                                        { }
                                                        else if (lstAllocationData[j].arrTimeData[0].dtEnd < dtStartTime)
                                                        {
                                                            dtStartTime = lstAllocationData[j].arrTimeData[0].dtEnd;
                                                            dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                                            iWorker = j;

                                                        }
                                                        else if (lstAllocationData[j].arrTimeData[0].dtEnd <= dtStartTime && lstAllocationData[j].arrTimeData[0].fQty > dtStartQty)
                                                        {
                                                            dtStartTime = lstAllocationData[j].arrTimeData[0].dtEnd;
                                                            dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                                            iWorker = j;
                                                        }

                                                    }
                                                    // Same stop rule as in the start-node split: no
                                                    // usable candidate ends the distribution, or returns
                                                    // null when this node has no booking yet.
                                                    if (iWorker < 0 || lstAllocationData[iWorker].arrTimeData[0].fQty <= 0)
                                                    {
                                                        if (lstAllocData1.Count == 0)
                                                            return null;
                                                        break;
                                                    }
                                                    int l1 = 0;
                                                    for (l1 = 0; l1 < lstAllocData1.Count; l1++)
                                                        if (lstAllocData1[l1].iWorkCenter == lstAllocationData[iWorker].iWorkCenter)
                                                            break;
                                                    if (dtMax1 < lstAllocationData[iWorker].arrTimeData[0].dtEnd)
                                                    {
                                                        dtMax1 = lstAllocationData[iWorker].arrTimeData[0].dtEnd;
                                                        dtMaxWithMat1 = lstAllocationData[iWorker].arrTimeData[0].dtEndMat;
                                                    }

                                                    if (l1 == lstAllocData1.Count)
                                                        lstAllocData1.Add(lstAllocationData[iWorker]);
                                                    else
                                                        lstAllocData1[l1].arrTimeData.Add(lstAllocationData[iWorker].arrTimeData[0]);

                                                    for (l = 0; l < Allocations.Count; l++)
                                                    {
                                                        if (lstAllocationData[iWorker].iWorkCenter == Allocations[l].iWorkCenter)
                                                        {
                                                            Allocations[l].Data.Add(lstAllocationData[iWorker]);
                                                            break;
                                                        }
                                                    }
                                                    if (l == Allocations.Count)
                                                    {
                                                        Allocations objAlloc = new Allocations();
                                                        objAlloc.iWorkCenter = lstAllocationData[iWorker].iWorkCenter;
                                                        objAlloc.Data.Add(lstAllocationData[iWorker]);
                                                        Allocations.Add(objAlloc);
                                                    }
                                                    l1 = 0;

                                                    for (; l1 < lstNcdWc[iWorker].arrCapacities.Count; l1++)
                                                    {
                                                        if (lstNcdWc[iWorker].arrCapacities[l1].arrTimeData == null || lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.Length == 0)
                                                            lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstAllocationData[iWorker].arrTimeData.ToArray();
                                                        else
                                                        {
                                                            List<TimeData> lstTd = lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.ToList();
                                                            lstTd.AddRange(lstAllocationData[iWorker].arrTimeData);
                                                            lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstTd.ToArray();
                                                        }
                                                    }
                                                    dQty -= Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                                    // For example, a total of 90 split as 50 and then 40
                                                    // reaches 90 after two passes, and the while test
                                                    // ends the loop.
                                                    dTempQty1 += Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                                }
                                            }
                                            #endregion
                                            List<CapacitiesData> arrTempCap1 = new List<CapacitiesData>();
                                            for (int j2 = 0; j2 < lstNcdWc.Count; j2++)
                                            {
                                                if (lstNcdWc[j2].arrCapacities[0].arrTimeData != null)
                                                    if (lstNcdWc[j2].arrCapacities[0].arrTimeData.Length > 0)
                                                        arrTempCap1.AddRange(lstNcdWc[j2].arrCapacities);
                                            }
                                            NodeCapacitiesData ncdObj1 = new NodeCapacitiesData();
                                            ncdObj1.iNodeId = lstNcdWc[0].iNodeId;
                                            ncdObj1.arrCapacities = arrTempCap1;
                                            arrCapacitiesAlloc.Add(ncdObj1);
                                            for (int j = 0; j < lstAllocData1.Count; j++)
                                            {
                                                for (k1 = 0; k1 < Allocations.Count; k1++)
                                                {
                                                    if (lstAllocData1[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                                    {
                                                        // Bookings filed during the split loop are the same
                                                        // objects as those in lstAllocData1, so Contains
                                                        // skips them here.
                                                        if (!Allocations[k1].Data.Contains(lstAllocData1[j]))
                                                            Allocations[k1].Data.Add(lstAllocData1[j]);
                                                        break;
                                                    }
                                                }
                                                if (k1 == Allocations.Count)
                                                {
                                                    Allocations objAlloc = new Allocations();
                                                    objAlloc.iWorkCenter = lstAllocData1[j].iWorkCenter;
                                                    objAlloc.Data.Add(lstAllocData1[j]);
                                                    Allocations.Add(objAlloc);
                                                }
                                            }
                                            #endregion
                                            // lstAllocData1[0] must hold a booking with at least
                                            // one slice for this read; its first slice gives the
                                            // node start.
                                            objFinished1.dtStart = lstAllocData1[0].arrTimeData[0].dtStart;
                                            objFinished1.dtFinished = dtMax1;
                                            objFinished1.dtFinishedMat = dtMaxWithMat1;
                                            objFinished1.dStartAfter = path.dQtyAfter;
                                            FinishedList.Add(objFinished1);
                                            // Return null here as in the start-node split case;
                                            // the results live in the shared lists.
                                            return null;

                                        }
                                    }
                                    // No finished record exists for this node yet, so it is booked
                                    // as if it had no predecessor, starting at the forced time or
                                    // dtStart.
                                    if (k == FinishedList.Count)
                                    {
                                        #region OLD CODE
                                        // This is the node's first finished record, since the scan
                                        // above found none for path.iFrom.
                                        FinishedDetails objFinished = new FinishedDetails();
                                        objFinished.iNode = path.iFrom;
                                        List<AllocationData> lstAllocData = new List<AllocationData>();
                                        dBlockedQtyFrom = 0;
                                        if (bUseContinuous)
                                        {
                                            for (int ncdWc = 0; ncdWc < lstNcdWc.Count; ncdWc++)                                               
                                            {
                                                // Unlike the start-node branch, the path's overlap
                                                // value is passed to the search rather than -1.
                                                AllocationData objAllocFrom = SearchForContinuousSlot(lstNcdWc[ncdWc].arrCapacities[0].iWorkCenter, Convert.ToDecimal(dQty), rtgRouting.iNodeNo,
                                                    Convert.ToInt32(lstNcdWc[ncdWc].arrCapacities[0].iCalendar), lstNcdWc[ncdWc].arrCapacities, dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : dtStart,
                                                    ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId);

                                                lstAllocData.Add(objAllocFrom);
                                            }
                                            // Earliest-finish choice as in the other continuous
                                            // branches.
                                            FDateTime dtMin = new FDateTime(CalendarType.Gregorian).MaxValue;
                                            int iLeastPos = 0;
                                            for (int a = 0; a < lstAllocData.Count; a++)
                                            {
                                                if (lstAllocData[a].arrTimeData[lstAllocData[a].arrTimeData.Count - 1].dtEnd < dtMin)
                                                {
                                                    iLeastPos = a;
                                                    dtMin = lstAllocData[a].arrTimeData[lstAllocData[a].arrTimeData.Count - 1].dtEnd;
                                                }
                                            }
                                            objFinished.dtStart = lstAllocData[iLeastPos].arrTimeData[0].dtStart;
                                            objFinished.dtFinished = lstAllocData[iLeastPos].arrTimeData[lstAllocData[iLeastPos].arrTimeData.Count - 1].dtEnd;
                                            objFinished.dtFinishedMat = lstAllocData[iLeastPos].arrTimeData[lstAllocData[iLeastPos].arrTimeData.Count - 1].dtEndMat;


                                            for (int i1 = 0; i1 < lstNcdWc[iLeastPos].arrCapacities.Count; i1++)
                                            {
                                                lstNcdWc[iLeastPos].arrCapacities[i1].arrTimeData = lstAllocData[iLeastPos].arrTimeData.ToArray();
                                            }
                                            arrCapacitiesAlloc.Add(lstNcdWc[iLeastPos]);
                                            objFinished.dStartAfter = path.dQtyAfter;
                                            FinishedList.Add(objFinished);
                                            // Here the status text reports the from node being
                                            // booked.
                                            strMsg = string.Format("Node no: {0}, Finished by {1}", path.iFrom, objFinished.dtFinished);
                                            RemoveUnscheduledNodeEntries(path.iFrom, lstNcdWc[0].arrCapacities[0].iWorkCenter);

                                            return lstAllocData[iLeastPos];

                                        }
                                        #region old
                                        FDateTime dtMax = new FDateTime(CalendarType.Gregorian).MinValue;
                                        FDateTime dtMaxWithMat = new FDateTime(CalendarType.Gregorian).MinValue;
                                        AllocationData objAllocation1 = null;
                                        if (lstNcdWc.Count == 1)
                                        {

                                            // The fallback start is dtStart because no predecessor
                                            // finish is known for this node.
                                            lstAllocData.Add(SearchForSlot(lstNcdWc[0].arrCapacities[0].iWorkCenter, dQty, true, rtgRouting.iNodeNo,
                                                Convert.ToInt32(lstNcdWc[0].arrCapacities[0].iCalendar), lstNcdWc[0].arrCapacities, dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : dtStart,
                                                ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId));
                                            // For the single-work-center booking the finish is the
                                            // last slice end of the one search result.
                                            dtMax = lstAllocData[0].arrTimeData[lstAllocData[0].arrTimeData.Count - 1].dtEnd;
                                            dtMaxWithMat = lstAllocData[0].arrTimeData[lstAllocData[0].arrTimeData.Count - 1].dtEndMat;
                                            for (int i1 = 0; i1 < lstNcdWc[0].arrCapacities.Count; i1++)
                                            {
                                                lstNcdWc[0].arrCapacities[i1].arrTimeData = lstAllocData[0].arrTimeData.ToArray();
                                            }
                                            for (int j = 0; j < lstAllocData.Count; j++)
                                            {
                                                for (k1 = 0; k1 < Allocations.Count; k1++)
                                                {
                                                    if (lstAllocData[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                                    {
                                                        Allocations[k1].Data.Add(lstAllocData[j]);
                                                        break;
                                                    }
                                                }
                                                if (k1 == Allocations.Count)
                                                {
                                                    Allocations objAlloc = new Allocations();
                                                    objAlloc.iWorkCenter = lstAllocData[j].iWorkCenter;
                                                    objAlloc.Data.Add(lstAllocData[j]);
                                                    Allocations.Add(objAlloc);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            List<AllocationData> lstAllocationData = new List<AllocationData>();
                                            double dTempQty1 = 0;
                                            // dQtyToAlloc keeps the total while dQty is reduced by
                                            // each chosen piece.
                                            double dQtyToAlloc = dQty;
                                            // Piecewise distribution of dQty across the work
                                            // centers, using dtStart as the fallback start.
                                            while (dTempQty1 < dQtyToAlloc)
                                            {
                                                // Candidates are cleared and rebuilt each pass so
                                                // that the candidate index still matches the
                                                // lstNcdWc index.
                                                lstAllocationData.Clear();
                                                for (int j = 0; j < lstNcdWc.Count; j++)
                                                {
                                                    for (k = 0; k < lstAllocData.Count; k++)
                                                        if (lstAllocData[k].iWorkCenter == lstNcdWc[j].arrCapacities[0].iWorkCenter)
                                                            break;

                                                    #region condition
                                                    if (k == lstAllocData.Count)
                                                        dtSlotStart = new FDateTime(CalendarType.Gregorian).MaxValue;
                                                    else
                                                    {
                                                        dtSlotStart = lstAllocData[k].arrTimeData[lstAllocData[k].arrTimeData.Count - 1].dtEnd;
                                                    }

                                                    #endregion
                                                    // Start precedence here is the work center's
                                                    // previous piece end, then the forced start, then
                                                    // dtStart, because no predecessor finish is known
                                                    // for this node.
                                                    lstAllocationData.Add(SearchForSlot(lstNcdWc[j].arrCapacities[0].iWorkCenter, dQty, false, rtgRouting.iNodeNo,
                                                        Convert.ToInt32(lstNcdWc[j].arrCapacities[0].iCalendar), lstNcdWc[j].arrCapacities, dtSlotStart != new FDateTime(CalendarType.Gregorian).MaxValue ? dtSlotStart :
                                                        dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : dtStart,
                                                        ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId));
                                                }

                                                FDateTime dtStartTime = new FDateTime(CalendarType.Gregorian).MaxValue;
                                                decimal dtStartQty = new decimal();
                                                int iWorker = -1;
                                                for (int j = 0; j < lstAllocationData.Count; j++)
                                                {
                                                    if (lstAllocationData[j].arrTimeData == null || lstAllocationData[j].arrTimeData.Count == 0)
                                                    { }
                                                    else if (lstAllocationData[j].arrTimeData[0].dtEnd < dtStartTime)
                                                    {
                                                        dtStartTime = lstAllocationData[j].arrTimeData[0].dtEnd;
                                                        dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                                        iWorker = j;

                                                    }
                                                    else if (lstAllocationData[j].arrTimeData[0].dtEnd <= dtStartTime && lstAllocationData[j].arrTimeData[0].fQty > dtStartQty)
                                                    {
                                                        dtStartTime = lstAllocationData[j].arrTimeData[0].dtEnd;
                                                        dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                                        iWorker = j;
                                                    }

                                                }
                                                if (iWorker < 0 || lstAllocationData[iWorker].arrTimeData[0].fQty <= 0)
                                                {
                                                    if (lstAllocData.Count == 0)
                                                        return null;
                                                    break;
                                                }
                                                int l1 = 0;
                                                for (l1 = 0; l1 < lstAllocData.Count; l1++)
                                                    if (lstAllocData[l1].iWorkCenter == lstAllocationData[iWorker].iWorkCenter)
                                                        break;
                                                // The node finish only moves later: a piece that
                                                // ends earlier than one already chosen leaves dtMax
                                                // and dtMaxWithMat unchanged.
                                                if (dtMax < lstAllocationData[iWorker].arrTimeData[0].dtEnd)
                                                {
                                                    dtMax = lstAllocationData[iWorker].arrTimeData[0].dtEnd;
                                                    dtMaxWithMat = lstAllocationData[iWorker].arrTimeData[0].dtEndMat;
                                                }

                                                if (l1 == lstAllocData.Count)
                                                    lstAllocData.Add(lstAllocationData[iWorker]);
                                                else
                                                    lstAllocData[l1].arrTimeData.Add(lstAllocationData[iWorker].arrTimeData[0]);

                                                for (l = 0; l < Allocations.Count; l++)
                                                {
                                                    if (lstAllocationData[iWorker].iWorkCenter == Allocations[l].iWorkCenter)
                                                    {
                                                        Allocations[l].Data.Add(lstAllocationData[iWorker]);
                                                        break;
                                                    }
                                                }
                                                if (l == Allocations.Count)
                                                {
                                                    Allocations objAlloc = new Allocations();
                                                    objAlloc.iWorkCenter = lstAllocationData[iWorker].iWorkCenter;
                                                    objAlloc.Data.Add(lstAllocationData[iWorker]);
                                                    Allocations.Add(objAlloc);
                                                }
                                                l1 = 0;

                                                for (; l1 < lstNcdWc[iWorker].arrCapacities.Count; l1++)
                                                {
                                                    if (lstNcdWc[iWorker].arrCapacities[l1].arrTimeData == null || lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.Length == 0)
                                                        lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstAllocationData[iWorker].arrTimeData.ToArray();
                                                    else
                                                    {
                                                        List<TimeData> lstTd = lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.ToList();
                                                        lstTd.AddRange(lstAllocationData[iWorker].arrTimeData);
                                                        lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstTd.ToArray();
                                                    }
                                                }
                                                dQty -= Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                                dTempQty1 += Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                            }
                                        }
                                        #endregion
                                        List<CapacitiesData> arrTempCap = new List<CapacitiesData>();
                                        for (int j2 = 0; j2 < lstNcdWc.Count; j2++)
                                        {
                                            if (lstNcdWc[j2].arrCapacities[0].arrTimeData != null)
                                                if (lstNcdWc[j2].arrCapacities[0].arrTimeData.Length > 0)
                                                    arrTempCap.AddRange(lstNcdWc[j2].arrCapacities);
                                        }
                                        NodeCapacitiesData ncdObj = new NodeCapacitiesData();
                                        ncdObj.iNodeId = lstNcdWc[0].iNodeId;
                                        ncdObj.arrCapacities = arrTempCap;
                                        arrCapacitiesAlloc.Add(ncdObj);
                                        for (int j = 0; j < lstAllocData.Count; j++)
                                        {
                                            for (k1 = 0; k1 < Allocations.Count; k1++)
                                            {
                                                if (lstAllocData[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                                {
                                                    if (!Allocations[k1].Data.Contains(lstAllocData[j]))
                                                        Allocations[k1].Data.Add(lstAllocData[j]);
                                                    break;
                                                }
                                            }
                                            if (k1 == Allocations.Count)
                                            {
                                                Allocations objAlloc = new Allocations();
                                                objAlloc.iWorkCenter = lstAllocData[j].iWorkCenter;
                                                objAlloc.Data.Add(lstAllocData[j]);
                                                Allocations.Add(objAlloc);
                                            }
                                        }
                                        #endregion
                                        // dtStart comes from the first booking in lstAllocData,
                                        // which in the split case is the first work center to win
                                        // a pass.
                                        objFinished.dtStart = lstAllocData[0].arrTimeData[0].dtStart;
                                        objFinished.dtFinished = dtMax;
                                        objFinished.dtFinishedMat = dtMaxWithMat;
                                        objFinished.dStartAfter = path.dQtyAfter;
                                        FinishedList.Add(objFinished);
                                        return null;
                                    }


                                }
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    #region node from end
                    // The target node is booked only when the routing detail matches path.iTo.
                    if (rtgRouting.iNodeNo == path.iTo)
                    {
                        // Clearing matters for the same reason as in the start-node region,
                        // because lstNcdWc is shared by all detail-loop passes.
                        lstNcdWc.Clear();
                        // iOper first scans the paths after this one, then is reset to walk
                        // PendingList.
                        int iOper;
                        // dtStartTime gathers the latest ready time of this node's queued
                        // predecessors; it is set to a default-calendar marker before that scan.
                        FDateTime dtStartTime;
                        for (int j = 0; j < rtgRouting.arrWorkCenters.Length; j++)
                        {
                            NodeCapacitiesData ncdWc = new NodeCapacitiesData();
                            ncdWc.arrCapacities = new List<CapacitiesData>();
                            // bFrom is false in this region, so the node id is always path.iTo.
                            ncdWc.iNodeId = bFrom ? path.iFrom : path.iTo;
                            // The fixed-usage check of the start-node region is not applied here,
                            // so the full dQty is used for the target node.
                            ncdWc.arrCapacities = EvalDuration(iRoutingId, rtgRouting.arrWorkCenters[j].iWorkCenter, rtgRouting, j,
                                dQty, dFromNodeSize, dToNodeSize, objDB, iCompanyId, 0, decimal.Zero, 0, 0);

                            // No dMinQty is written into these capacity lines, unlike in the
                            // start-node region, so the searches get the lines exactly as
                            // EvalDuration returned them.
                            lstNcdWc.Add(ncdWc);
                        }
                        #region find
                        // If a later path still leads into this node, the node cannot be scheduled
                        // yet. It is queued in PendingList and the method returns null, so a node
                        // with several predecessors is booked only from its last incoming path.
                        iOper = i + 1;
                        for (; iOper < lstPath.Count; iOper++)
                        {
                            Path objPath = lstPath[iOper];
                            // The scan starts after the current path, so the current path is never
                            // counted as a later predecessor.
                            if (objPath.iTo == rtgRouting.iNodeNo)
                            {
                                Pending objPending = new Pending();
                                // The pending entry keeps both ends of this path. When the last
                                // incoming path is processed, the entry's iFrom is used to look up
                                // this source's finish record.
                                objPending.iFrom = path.iFrom;
                                objPending.iTo = path.iTo;
                                PendingList.Add(objPending);
                                // Returning here discards the capacity lines built above and books
                                // nothing; the node is booked when its last incoming path is
                                // processed.
                                return null;
                            }
                        }

                        #endregion
                        #region max of start time
                        // The default-calendar value is used as a "no predecessor time found"
                        // marker. The comparison below tests against the same construction.
                        dtStartTime = new FDateTime(default(CalendarType));
                        // iOper restarts at zero to walk the whole PendingList, including entries
                        // queued by earlier calls.
                        iOper = 0;
                        // Every queued path into this node contributes its source's ready time,
                        // and the node waits for the latest one.
                        for (; iOper < PendingList.Count; iOper++)
                        {
                            Pending objPending = PendingList[iOper];
                            // Only pending entries aimed at this node count. Entries are not
                            // removed here, so they stay available to any later call for the same
                            // node.
                            if (objPending.iTo == rtgRouting.iNodeNo)
                            {
                                for (k = 0; k < FinishedList.Count; k++)
                                {
                                    FinishedDetails objFinished = FinishedList[k];
                                    // Every record of the queued source is checked without a
                                    // break, so if the source has several records the latest ready
                                    // time among them wins. For example, finishes at 10:00 and
                                    // 12:00 with no overlap give 12:00.
                                    if (objFinished.iNode == objPending.iFrom)
                                    {
                                        // A positive overlap lets the successor start that many
                                        // hours after the predecessor's start. The hours become
                                        // ticks by multiplying by 3600 × 1000 × 10000. For
                                        // example, 1.5 hours gives 54,000,000,000 ticks, so a
                                        // start of 08:00 becomes 09:30.
                                        if (objFinished.dStartAfter > 0)
                                        {
                                            if (objFinished.dtStart + new TimeSpan((long)(objFinished.dStartAfter * 60 * 60 * 1000 * 10000)) > dtStartTime)
                                                dtStartTime = objFinished.dtStart + new TimeSpan((long)(objFinished.dStartAfter * 60 * 60 * 1000 * 10000));
                                        }
                                        else
                                        {
                                            // Without overlap the successor waits for the
                                            // predecessor's full finish, not its material end.
                                            if (objFinished.dtFinished > dtStartTime)
                                                dtStartTime = objFinished.dtFinished;
                                        }
                                    }
                                }
                            }

                        }
                        #endregion
                        #region allocate

                        // If any queued predecessor supplied a time, the current path's source is
                        // also considered, and the node is booked from the latest of all these
                        // times.
                        if (dtStartTime != new FDateTime(default(CalendarType)))
                        {
                            // k starts over because this scan is separate from the one above; it
                            // looks at the current path's own source.
                            k = 0;
                            for (; k < FinishedList.Count; k++)
                            {
                                FinishedDetails objFinished = FinishedList[k];
                                // The current from node can push the start later. The loop stops
                                // at the first record that does.
                                if (objFinished.iNode == path.iFrom)
                                {
                                    // The same overlap rule as in the pending scan: a positive
                                    // dStartAfter counts hours from the source's start, otherwise
                                    // its full finish is used. Only a time later than the one
                                    // found so far changes the start.
                                    if (objFinished.dStartAfter > 0)
                                    {
                                        if (objFinished.dtStart + new TimeSpan((long)(objFinished.dStartAfter * 60 * 60 * 1000 * 10000)) > dtStartTime)
                                        {
                                            dtStartTime = objFinished.dtStart + new TimeSpan((long)(objFinished.dStartAfter * 60 * 60 * 1000 * 10000));
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (objFinished.dtFinished > dtStartTime)
                                        {
                                            dtStartTime = objFinished.dtFinished;
                                            break;
                                        }
                                    }


                                }
                            }

                            // The finished record for the target node is created here. Later paths
                            // from this node read it as their predecessor.
                            FinishedDetails objFinished1 = new FinishedDetails();
                            // The record is keyed by path.iTo, so any later path that starts at
                            // this node finds it as its source's finish.
                            objFinished1.iNode = path.iTo;

                            List<AllocationData> lstAllocData = new List<AllocationData>();
                            dBlockedQtyFrom = 0;
                            if (bUseContinuous)
                            {
                                for (int ncdWc = 0; ncdWc < lstNcdWc.Count; ncdWc++)
                                {                                    
                                    // A forced start wins. Otherwise the computed predecessor time
                                    // is used only when it is later than dtStart, so the
                                    // scheduling start acts as a floor.
                                    AllocationData objAlloc = SearchForContinuousSlot(lstNcdWc[ncdWc].arrCapacities[0].iWorkCenter, Convert.ToDecimal(dQty), rtgRouting.iNodeNo,
                                        Convert.ToInt32(lstNcdWc[ncdWc].arrCapacities[0].iCalendar), lstNcdWc[ncdWc].arrCapacities,
                                        dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime :
                                        (dtStartTime != new FDateTime(CalendarType.Gregorian).MinValue && dtStartTime > dtStart) ? dtStartTime : dtStart, ref dBlockedQtyFrom, -1, iCompanyId);

                                    // This branch passes -1 as the overlap argument, while the
                                    // single-predecessor branch further down passes path.dQtyAfter
                                    // to the same search.
                                    lstAllocData.Add(objAlloc);
                                }
                                // Earliest-finish choice; with one work center it takes the single
                                // candidate.
                                FDateTime dtMin = new FDateTime(CalendarType.Gregorian).MaxValue;
                                int iLeastPos = 0;
                                for (int a = 0; a < lstAllocData.Count; a++)
                                {
                                    if (lstAllocData[a].arrTimeData[lstAllocData[a].arrTimeData.Count - 1].dtEnd < dtMin)
                                    {
                                        iLeastPos = a;
                                        dtMin = lstAllocData[a].arrTimeData[lstAllocData[a].arrTimeData.Count - 1].dtEnd;
                                    }
                                }
                                objFinished1.dtStart = lstAllocData[iLeastPos].arrTimeData[0].dtStart;
                                objFinished1.dtFinished = lstAllocData[iLeastPos].arrTimeData[lstAllocData[iLeastPos].arrTimeData.Count - 1].dtEnd;
                                objFinished1.dtFinishedMat = lstAllocData[iLeastPos].arrTimeData[lstAllocData[iLeastPos].arrTimeData.Count - 1].dtEndMat;


                                for (int i1 = 0; i1 < lstNcdWc[iLeastPos].arrCapacities.Count; i1++)
                                {
                                    lstNcdWc[iLeastPos].arrCapacities[i1].arrTimeData = lstAllocData[iLeastPos].arrTimeData.ToArray();
                                }
                                // The published entry's node id is path.iTo, set when the entry
                                // was built in this region.
                                arrCapacitiesAlloc.Add(lstNcdWc[iLeastPos]);
                                // The pending-based start computation reads dStartAfter from
                                // records, so the value stored here is the overlap of the path
                                // that entered this node.
                                objFinished1.dStartAfter = path.dQtyAfter;
                                FinishedList.Add(objFinished1);
                                // The status text names the from node, although the finish
                                // reported belongs to the target node.
                                strMsg = string.Format("Node no: {0}, Finished by {1}", path.iFrom, objFinished1.dtFinished);

                                // The cleanup for target nodes removes unscheduled entries
                                // of path.iTo on other work centers.
                                RemoveUnscheduledNodeEntries(path.iTo, lstNcdWc[0].arrCapacities[0].iWorkCenter);

                                // As in the start-node branch, the continuous search returns its
                                // chosen booking.
                                return lstAllocData[iLeastPos];
                            }


                            #region btw
                            FDateTime dtMax1 = new FDateTime(CalendarType.Gregorian).MinValue;
                            FDateTime dtMaxWithMat1 = new FDateTime(CalendarType.Gregorian).MinValue;
                            AllocationData objAllocation2 = null;
                            if (lstNcdWc.Count == 1)
                            {
                                // The single-work-center split booking uses the same start
                                // precedence: forced start, then the later of predecessor time and
                                // dtStart.
                                lstAllocData.Add(SearchForSlot(lstNcdWc[0].arrCapacities[0].iWorkCenter, dQty, true, rtgRouting.iNodeNo,
                                    Convert.ToInt32(lstNcdWc[0].arrCapacities[0].iCalendar), lstNcdWc[0].arrCapacities,
                                    dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : (dtStartTime != new FDateTime (CalendarType.Gregorian).MinValue && dtStartTime > dtStart) ? dtStartTime : dtStart, 
                                    ref dBlockedQtyFrom, -1, iCompanyId));
                                dtMax1 = lstAllocData[0].arrTimeData[lstAllocData[0].arrTimeData.Count - 1].dtEnd;
                                dtMaxWithMat1 = lstAllocData[0].arrTimeData[lstAllocData[0].arrTimeData.Count - 1].dtEndMat;
                                // Every capacity line of the single work center receives a copy of
                                // the whole booking.
                                for (int i1 = 0; i1 < lstNcdWc[0].arrCapacities.Count; i1++)
                                {
                                    lstNcdWc[0].arrCapacities[i1].arrTimeData = lstAllocData[0].arrTimeData.ToArray();
                                }

                                for (int j = 0; j < lstAllocData.Count; j++)
                                {
                                    for (k1 = 0; k1 < Allocations.Count; k1++)
                                    {
                                        if (lstAllocData[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                        {
                                            Allocations[k1].Data.Add(lstAllocData[j]);
                                            break;
                                        }
                                    }
                                    if (k1 == Allocations.Count)
                                    {
                                        Allocations objAlloc = new Allocations();
                                        objAlloc.iWorkCenter = lstAllocData[j].iWorkCenter;
                                        objAlloc.Data.Add(lstAllocData[j]);
                                        Allocations.Add(objAlloc);
                                    }
                                }
                            }
                            else
                            {
                                List<AllocationData> lstAllocationData = new List<AllocationData>();
                                // As in the from-node predecessor case, the booked sum is a
                                // double.
                                double dTempQty1 = 0;
                                double dQtyToAlloc = dQty;
                                // Piecewise distribution for the target node. Each work center
                                // first continues from its own previous piece.
                                while (dTempQty1 < dQtyToAlloc)
                                {
                                    // Candidates are rebuilt each pass, keeping candidate and
                                    // work-center indexes aligned.
                                    lstAllocationData.Clear();
                                    for (int j = 0; j < lstNcdWc.Count; j++)
                                    {
                                        for (k = 0; k < lstAllocData.Count; k++)
                                            if (lstAllocData[k].iWorkCenter == lstNcdWc[j].arrCapacities[0].iWorkCenter)
                                                break;

                                        #region condition
                                        if (k == lstAllocData.Count)
                                            dtSlotStart = new FDateTime(CalendarType.Gregorian).MaxValue;
                                        else
                                        {
                                            dtSlotStart = lstAllocData[k].arrTimeData[lstAllocData[k].arrTimeData.Count - 1].dtEnd;
                                        }

                                        #endregion
                                        // Start precedence: the end of this work center's previous
                                        // piece, then the forced start, then the later of
                                        // dtStartTime and dtStart. For example, a predecessor time
                                        // of 14:00 with dtStart at 08:00 gives 14:00.
                                        lstAllocationData.Add(SearchForSlot(lstNcdWc[j].arrCapacities[0].iWorkCenter, dQty, false, rtgRouting.iNodeNo,
                                            Convert.ToInt32(lstNcdWc[j].arrCapacities[0].iCalendar), lstNcdWc[j].arrCapacities,
                                            dtSlotStart != new FDateTime(CalendarType.Gregorian).MaxValue ? dtSlotStart :
                                            dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime :
                                            (dtStartTime != new FDateTime(CalendarType.Gregorian).MinValue && dtStartTime > dtStart) ? dtStartTime : dtStart,
                                            ref dBlockedQtyFrom, -1, iCompanyId));
                                    }

                                    // A separate variable holds the earliest slice end, so the
                                    // predecessor start time dtStartTime is not overwritten by the
                                    // selection.
                                    FDateTime dtStartTime1 = new FDateTime(CalendarType.Gregorian).MaxValue;
                                    decimal dtStartQty = new decimal();
                                    int iWorker = -1;
                                    for (int j = 0; j < lstAllocationData.Count; j++)
                                    {
                                        if (lstAllocationData[j].arrTimeData == null || lstAllocationData[j].arrTimeData.Count == 0)
                                        { }
                                        else if (lstAllocationData[j].arrTimeData[0].dtEnd < dtStartTime1)
                                        {
                                            dtStartTime1 = lstAllocationData[j].arrTimeData[0].dtEnd;
                                            dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                            iWorker = j;

                                        }
                                        else if (lstAllocationData[j].arrTimeData[0].dtEnd <= dtStartTime1 && lstAllocationData[j].arrTimeData[0].fQty > dtStartQty)
                                        {
                                            dtStartTime1 = lstAllocationData[j].arrTimeData[0].dtEnd;
                                            dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                            iWorker = j;
                                        }

                                    }
                                    if (iWorker < 0 || lstAllocationData[iWorker].arrTimeData[0].fQty <= 0)
                                    {
                                        if (lstAllocData.Count == 0)
                                            return null;
                                        break;
                                    }
                                    int l1 = 0;
                                    for (l1 = 0; l1 < lstAllocData.Count; l1++)
                                        if (lstAllocData[l1].iWorkCenter == lstAllocationData[iWorker].iWorkCenter)
                                            break;
                                    if (dtMax1 < lstAllocationData[iWorker].arrTimeData[0].dtEnd)
                                    {
                                        dtMax1 = lstAllocationData[iWorker].arrTimeData[0].dtEnd;
                                        dtMaxWithMat1 = lstAllocationData[iWorker].arrTimeData[0].dtEndMat;
                                    }

                                    if (l1 == lstAllocData.Count)
                                        lstAllocData.Add(lstAllocationData[iWorker]);
                                    else
                                        lstAllocData[l1].arrTimeData.Add(lstAllocationData[iWorker].arrTimeData[0]);

                                    for (l = 0; l < Allocations.Count; l++)
                                    {
                                        if (lstAllocationData[iWorker].iWorkCenter == Allocations[l].iWorkCenter)
                                        {
                                            Allocations[l].Data.Add(lstAllocationData[iWorker]);
                                            break;
                                        }
                                    }
                                    if (l == Allocations.Count)
                                    {
                                        Allocations objAlloc = new Allocations();
                                        objAlloc.iWorkCenter = lstAllocationData[iWorker].iWorkCenter;
                                        objAlloc.Data.Add(lstAllocationData[iWorker]);
                                        Allocations.Add(objAlloc);
                                    }
                                    l1 = 0;

                                    for (; l1 < lstNcdWc[iWorker].arrCapacities.Count; l1++)
                                    {
                                        if (lstNcdWc[iWorker].arrCapacities[l1].arrTimeData == null || lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.Length == 0)
                                            lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstAllocationData[iWorker].arrTimeData.ToArray();
                                        else
                                        {
                                            List<TimeData> lstTd = lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.ToList();
                                            lstTd.AddRange(lstAllocationData[iWorker].arrTimeData);
                                            lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstTd.ToArray();
                                        }
                                    }
                                    dQty -= Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                    dTempQty1 += Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                }
                            }
                            #endregion
                            // Only work centers that took at least one piece contribute capacity
                            // lines to the target's published entry.
                            List<CapacitiesData> arrTempCap1 = new List<CapacitiesData>();
                            for (int j2 = 0; j2 < lstNcdWc.Count; j2++)
                            {
                                if (lstNcdWc[j2].arrCapacities[0].arrTimeData != null)
                                    if (lstNcdWc[j2].arrCapacities[0].arrTimeData.Length > 0)
                                        arrTempCap1.AddRange(lstNcdWc[j2].arrCapacities);
                            }
                            NodeCapacitiesData ncdObj1 = new NodeCapacitiesData();
                            // The node id is path.iTo for every entry built in this region, so
                            // taking it from the first work center gives the target node.
                            ncdObj1.iNodeId = lstNcdWc[0].iNodeId;
                            ncdObj1.arrCapacities = arrTempCap1;
                            arrCapacitiesAlloc.Add(ncdObj1);
                            for (int j = 0; j < lstAllocData.Count; j++)
                            {
                                for (k1 = 0; k1 < Allocations.Count; k1++)
                                {
                                    if (lstAllocData[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                    {
                                        if (!Allocations[k1].Data.Contains(lstAllocData[j]))
                                            Allocations[k1].Data.Add(lstAllocData[j]);
                                        break;
                                    }
                                }
                                if (k1 == Allocations.Count)
                                {
                                    Allocations objAlloc = new Allocations();
                                    objAlloc.iWorkCenter = lstAllocData[j].iWorkCenter;
                                    objAlloc.Data.Add(lstAllocData[j]);
                                    Allocations.Add(objAlloc);
                                }
                            }
                            // As in the other split branches, the start is taken from the first
                            // booking and the finish from the latest piece.
                            objFinished1.dtStart = lstAllocData[0].arrTimeData[0].dtStart;
                            objFinished1.dtFinished = dtMax1;
                            objFinished1.dtFinishedMat = dtMaxWithMat1;
                            objFinished1.dStartAfter = path.dQtyAfter;
                            FinishedList.Add(objFinished1);
                            // Null on success, as in the other split branches.
                            return null;
                        }
                        #endregion
                        else
                        {


                            // No queued predecessors were found, so the node depends only on this
                            // path's source. Its finished record must already exist, or nothing is
                            // booked and the method falls through to null.
                            k = 0;

                            // The scan books from the first record for the source and returns, so
                            // when the source has several records the oldest one supplies the
                            // start.
                            for (; k < FinishedList.Count; k++)
                            {
                                FinishedDetails objFinished = FinishedList[k];
                                if (objFinished.iNode == path.iFrom)
                                {
                                    #region ok
                                    FinishedDetails objFinished1 = new FinishedDetails();
                                    // Keyed by path.iTo, like the record in the pending-based
                                    // branch.
                                    objFinished1.iNode = path.iTo;

                                    List<AllocationData> lstAllocData = new List<AllocationData>();
                                    // Blocked quantity starts at zero for this target booking, as
                                    // for every other node.
                                    dBlockedQtyFrom = 0;
                                    if (bUseContinuous)
                                    {
                                        for (int ncdWc = 0; ncdWc < lstNcdWc.Count; ncdWc++)
                                        {
                                            AllocationData objAllocFrom = null;
                                            // A positive overlap starts the target that many hours
                                            // after the source's start. Otherwise the search waits
                                            // for the source's material end.
                                            if (path.dQtyAfter > 0)
                                            {
                                                // For example, a source that started at 06:00 with
                                                // dQtyAfter 2 gives a search start of 08:00, unless
                                                // a forced start is set. Here the overlap comes from
                                                // this path, not from the source's stored
                                                // dStartAfter.
                                                objAllocFrom = SearchForContinuousSlot(lstNcdWc[ncdWc].arrCapacities[0].iWorkCenter, Convert.ToDecimal(dQty), rtgRouting.iNodeNo,
                                                    Convert.ToInt32(lstNcdWc[ncdWc].arrCapacities[0].iCalendar), lstNcdWc[ncdWc].arrCapacities,
                                                    dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ?
                                                    dtForcedStartTime : objFinished.dtStart + new TimeSpan((long)(path.dQtyAfter * 60 * 60 * 1000 * 10000)),
                                                    ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId);
                                                lstAllocData.Add(objAllocFrom);
                                            }
                                            else
                                            {
                                                // Without overlap the fallback is the source's
                                                // material end, dtFinishedMat, whereas the
                                                // pending-based branch waits for dtFinished.
                                                objAllocFrom = SearchForContinuousSlot(lstNcdWc[ncdWc].arrCapacities[0].iWorkCenter, Convert.ToDecimal(dQty), rtgRouting.iNodeNo,
                                                    Convert.ToInt32(lstNcdWc[ncdWc].arrCapacities[0].iCalendar), lstNcdWc[ncdWc].arrCapacities,
                                                    dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : objFinished.dtFinishedMat,
                                                    ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId);
                                                lstAllocData.Add(objAllocFrom);
                                            }
                                        }
                                        FDateTime dtMin = new FDateTime(CalendarType.Gregorian).MaxValue;
                                        int iLeastPos = 0;
                                        for (int a = 0; a < lstAllocData.Count; a++)
                                        {
                                            if (lstAllocData[a].arrTimeData[lstAllocData[a].arrTimeData.Count - 1].dtEnd < dtMin)
                                            {
                                                iLeastPos = a;
                                                dtMin = lstAllocData[a].arrTimeData[lstAllocData[a].arrTimeData.Count - 1].dtEnd;
                                            }
                                        }
                                        objFinished1.dtStart = lstAllocData[iLeastPos].arrTimeData[0].dtStart;
                                        objFinished1.dtFinished = lstAllocData[iLeastPos].arrTimeData[lstAllocData[iLeastPos].arrTimeData.Count - 1].dtEnd;
                                        objFinished1.dtFinishedMat = lstAllocData[iLeastPos].arrTimeData[lstAllocData[iLeastPos].arrTimeData.Count - 1].dtEndMat;


                                        for (int i1 = 0; i1 < lstNcdWc[iLeastPos].arrCapacities.Count; i1++)
                                        {
                                            lstNcdWc[iLeastPos].arrCapacities[i1].arrTimeData = lstAllocData[iLeastPos].arrTimeData.ToArray();
                                        }
                                        arrCapacitiesAlloc.Add(lstNcdWc[iLeastPos]);
                                        objFinished1.dStartAfter = path.dQtyAfter;
                                        FinishedList.Add(objFinished1);
                                        strMsg = string.Format("Node no: {0}, Finished by {1}", path.iFrom, objFinished1.dtFinished);

                                        // Unscheduled entries of the target node on other
                                        // work centers are dropped, keeping the first work
                                        // center's.
                                        RemoveUnscheduledNodeEntries(path.iTo, lstNcdWc[0].arrCapacities[0].iWorkCenter);

                                        return lstAllocData[iLeastPos];
                                    }

                                    #region btw
                                    FDateTime dtMax = new FDateTime(CalendarType.Gregorian).MinValue;
                                    FDateTime dtMaxWithMat = new FDateTime(CalendarType.Gregorian).MinValue;
                                    AllocationData objAllocation1 = null;
                                    if (lstNcdWc.Count == 1)
                                    {
                                        // The overlap rule applies to the single-work-center split
                                        // search too: start after dQtyAfter hours from the
                                        // source's start, or from its material end.
                                        if (path.dQtyAfter > 0)
                                        {
                                            // Both searches below base the start on objFinished,
                                            // the source record found by the scan.
                                            lstAllocData.Add(SearchForSlot(lstNcdWc[0].arrCapacities[0].iWorkCenter, dQty, true, rtgRouting.iNodeNo,
                                                Convert.ToInt32(lstNcdWc[0].arrCapacities[0].iCalendar), lstNcdWc[0].arrCapacities,
                                                dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ?
                                                dtForcedStartTime : objFinished.dtStart + new TimeSpan((long)(path.dQtyAfter * 60 * 60 * 1000 * 10000)),
                                                ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId));
                                        }
                                        else
                                        {
                                            lstAllocData.Add(SearchForSlot(lstNcdWc[0].arrCapacities[0].iWorkCenter, dQty, true, rtgRouting.iNodeNo,
                                                Convert.ToInt32(lstNcdWc[0].arrCapacities[0].iCalendar), lstNcdWc[0].arrCapacities,
                                                dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : objFinished.dtFinishedMat,
                                                ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId));
                                        }

                                        dtMax = lstAllocData[0].arrTimeData[lstAllocData[0].arrTimeData.Count - 1].dtEnd;
                                        dtMaxWithMat = lstAllocData[0].arrTimeData[lstAllocData[0].arrTimeData.Count - 1].dtEndMat;
                                        for (int i1 = 0; i1 < lstNcdWc[0].arrCapacities.Count; i1++)
                                        {
                                            lstNcdWc[0].arrCapacities[i1].arrTimeData = lstAllocData[0].arrTimeData.ToArray();
                                        }

                                        for (int j = 0; j < lstAllocData.Count; j++)
                                        {
                                            for (k1 = 0; k1 < Allocations.Count; k1++)
                                            {
                                                if (lstAllocData[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                                {
                                                    Allocations[k1].Data.Add(lstAllocData[j]);
                                                    break;
                                                }
                                            }
                                            if (k1 == Allocations.Count)
                                            {
                                                Allocations objAlloc = new Allocations();
                                                objAlloc.iWorkCenter = lstAllocData[j].iWorkCenter;
                                                objAlloc.Data.Add(lstAllocData[j]);
                                                Allocations.Add(objAlloc);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        List<AllocationData> lstAllocationData = new List<AllocationData>();
                                        double dTempQty1 = 0;
                                        // dQtyToAlloc keeps the target's full quantity, since no
                                        // fixed-usage reduction is applied in this region.
                                        double dQtyToAlloc = dQty;
                                        while (dTempQty1 < dQtyToAlloc)
                                        {
                                            lstAllocationData.Clear();
                                            for (int j = 0; j < lstNcdWc.Count; j++)
                                            {
                                                for (k = 0; k < lstAllocData.Count; k++)
                                                    if (lstAllocData[k].iWorkCenter == lstNcdWc[j].arrCapacities[0].iWorkCenter)
                                                        break;

                                                #region condition
                                                if (k == lstAllocData.Count)
                                                    dtSlotStart = new FDateTime(CalendarType.Gregorian).MaxValue;
                                                else
                                                {
                                                    dtSlotStart = lstAllocData[k].arrTimeData[lstAllocData[k].arrTimeData.Count - 1].dtEnd;
                                                }

                                                #endregion
                                                // In the piecewise search the fallback start follows
                                                // the overlap rule. The end of the work center's
                                                // previous piece still takes priority.
                                                if (path.dQtyAfter > 0)
                                                {
                                                    // With overlap, a work center's first piece starts
                                                    // dQtyAfter hours after the source's start; later
                                                    // pieces continue from that work center's previous
                                                    // piece end.
                                                    lstAllocationData.Add(SearchForSlot(lstNcdWc[j].arrCapacities[0].iWorkCenter, dQty, false, rtgRouting.iNodeNo,
                                                        Convert.ToInt32(lstNcdWc[j].arrCapacities[0].iCalendar), lstNcdWc[j].arrCapacities, dtSlotStart != new FDateTime(CalendarType.Gregorian).MaxValue ? dtSlotStart :
                                                        dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : objFinished.dtStart + 
                                                        new TimeSpan((long)(path.dQtyAfter * 60 * 60 * 1000 * 10000)), ref dBlockedQtyFrom,path.dQtyAfter, iCompanyId));
                                                }
                                                else
                                                {
                                                    // Without overlap, a work center's first piece
                                                    // starts from the source's material end.
                                                    lstAllocationData.Add(SearchForSlot(lstNcdWc[j].arrCapacities[0].iWorkCenter, dQty, false, rtgRouting.iNodeNo,
                                                        Convert.ToInt32(lstNcdWc[j].arrCapacities[0].iCalendar), lstNcdWc[j].arrCapacities, dtSlotStart != new FDateTime(CalendarType.Gregorian).MaxValue ? dtSlotStart :
                                                        dtForcedStartTime != new FDateTime(CalendarType.Gregorian).MinValue ? dtForcedStartTime : objFinished.dtFinishedMat,
                                                        ref dBlockedQtyFrom, path.dQtyAfter, iCompanyId));
                                                }

                                            }

                                            FDateTime dtStartTime1 = new FDateTime(CalendarType.Gregorian).MaxValue;
                                            decimal dtStartQty = new decimal();
                                            int iWorker = -1;
                                            for (int j = 0; j < lstAllocationData.Count; j++)
                                            {
                                                if (lstAllocationData[j].arrTimeData == null || lstAllocationData[j].arrTimeData.Count == 0)
                                                { }
                                                else if (lstAllocationData[j].arrTimeData[0].dtEnd < dtStartTime1)
                                                {
                                                    dtStartTime1 = lstAllocationData[j].arrTimeData[0].dtEnd;
                                                    dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                                    iWorker = j;

                                                }
                                                else if (lstAllocationData[j].arrTimeData[0].dtEnd <= dtStartTime1 && lstAllocationData[j].arrTimeData[0].fQty > dtStartQty)
                                                {
                                                    dtStartTime1 = lstAllocationData[j].arrTimeData[0].dtEnd;
                                                    dtStartQty = lstAllocationData[j].arrTimeData[0].fQty;
                                                    iWorker = j;
                                                }

                                            }
                                            // Stop rule as in the other split loops.
                                            if (iWorker < 0 || lstAllocationData[iWorker].arrTimeData[0].fQty <= 0)
                                            {
                                                if (lstAllocData.Count == 0)
                                                    return null;
                                                break;
                                            }
                                            int l1 = 0;
                                            for (l1 = 0; l1 < lstAllocData.Count; l1++)
                                                if (lstAllocData[l1].iWorkCenter == lstAllocationData[iWorker].iWorkCenter)
                                                    break;
                                            if (dtMax < lstAllocationData[iWorker].arrTimeData[0].dtEnd)
                                            {
                                                dtMax = lstAllocationData[iWorker].arrTimeData[0].dtEnd;
                                                dtMaxWithMat = lstAllocationData[iWorker].arrTimeData[0].dtEndMat;
                                            }

                                            if (l1 == lstAllocData.Count)
                                                lstAllocData.Add(lstAllocationData[iWorker]);
                                            else
                                                lstAllocData[l1].arrTimeData.Add(lstAllocationData[iWorker].arrTimeData[0]);

                                            for (l = 0; l < Allocations.Count; l++)
                                            {
                                                if (lstAllocationData[iWorker].iWorkCenter == Allocations[l].iWorkCenter)
                                                {
                                                    Allocations[l].Data.Add(lstAllocationData[iWorker]);
                                                    break;
                                                }
                                            }
                                            if (l == Allocations.Count)
                                            {
                                                Allocations objAlloc = new Allocations();
                                                objAlloc.iWorkCenter = lstAllocationData[iWorker].iWorkCenter;
                                                objAlloc.Data.Add(lstAllocationData[iWorker]);
                                                Allocations.Add(objAlloc);
                                            }
                                            l1 = 0;

                                            for (; l1 < lstNcdWc[iWorker].arrCapacities.Count; l1++)
                                            {
                                                if (lstNcdWc[iWorker].arrCapacities[l1].arrTimeData == null || lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.Length == 0)
                                                    lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstAllocationData[iWorker].arrTimeData.ToArray();
                                                else
                                                {
                                                    List<TimeData> lstTd = lstNcdWc[iWorker].arrCapacities[l1].arrTimeData.ToList();
                                                    lstTd.AddRange(lstAllocationData[iWorker].arrTimeData);
                                                    lstNcdWc[iWorker].arrCapacities[l1].arrTimeData = lstTd.ToArray();
                                                }
                                            }
                                            // For example, a target of 120 with a first piece of
                                            // 70 leaves 50 for the next pass, where every work
                                            // center is asked again for the full 50.
                                            dQty -= Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                            dTempQty1 += Convert.ToDouble(lstAllocationData[iWorker].arrTimeData[0].fQty);
                                        }
                                    }
                                    #endregion
                                    List<CapacitiesData> arrTempCap1 = new List<CapacitiesData>();
                                    for (int j2 = 0; j2 < lstNcdWc.Count; j2++)
                                    {
                                        if (lstNcdWc[j2].arrCapacities[0].arrTimeData != null)
                                            if (lstNcdWc[j2].arrCapacities[0].arrTimeData.Length > 0)
                                                arrTempCap1.AddRange(lstNcdWc[j2].arrCapacities);
                                    }
                                    NodeCapacitiesData ncdObj1 = new NodeCapacitiesData();
                                    ncdObj1.iNodeId = lstNcdWc[0].iNodeId;
                                    ncdObj1.arrCapacities = arrTempCap1;
                                    arrCapacitiesAlloc.Add(ncdObj1);
                                    for (int j = 0; j < lstAllocData.Count; j++)
                                    {
                                        for (k1 = 0; k1 < Allocations.Count; k1++)
                                        {
                                            if (lstAllocData[j].iWorkCenter == Allocations[k1].iWorkCenter)
                                            {
                                                // Contains skips bookings the split loop or the
                                                // single-work-center branch already filed.
                                                if (!Allocations[k1].Data.Contains(lstAllocData[j]))
                                                    Allocations[k1].Data.Add(lstAllocData[j]);
                                                break;
                                            }
                                        }
                                        if (k1 == Allocations.Count)
                                        {
                                            Allocations objAlloc = new Allocations();
                                            objAlloc.iWorkCenter = lstAllocData[j].iWorkCenter;
                                            objAlloc.Data.Add(lstAllocData[j]);
                                            Allocations.Add(objAlloc);
                                        }
                                    }
                                    #endregion
                                    // The node start is the first piece chosen and the finish is
                                    // the latest slice end across all pieces.
                                    objFinished1.dtStart = lstAllocData[0].arrTimeData[0].dtStart;
                                    objFinished1.dtFinished = dtMax;
                                    objFinished1.dtFinishedMat = dtMaxWithMat;
                                    objFinished1.dStartAfter = path.dQtyAfter;
                                    FinishedList.Add(objFinished1);
                                    // Null is returned on success; FinishedList now holds the
                                    // target's record for paths that leave this node.
                                    return null;
                                }
                            }
                        }
                    }
                    #endregion
                }
            }

            // This is reached when no routing detail matches the path end, or when a predecessor's
            // finished record is missing. Nothing is booked in that case.
            return null;
        }

        /// <summary>
        /// Drops from Allocations the entries of iNode that have no schedule id and sit on a work
        /// center other than iWorkCenter. A work-center record whose last entry is dropped here is
        /// removed as well; a record that was already empty is kept.
        /// </summary>
        private void RemoveUnscheduledNodeEntries(int iNode, int iWorkCenter)
        {
            // Allocations is changed while it is iterated, so both loops step their index back
            // after each removal.
            for (int i1 = 0; i1 < Allocations.Count; i1++)
            {
                Allocations objAllocation = Allocations[i1];
                for (int j = 0; j < objAllocation.Data.Count; j++)
                {
                    // All three conditions must hold. For example, with node 7 booked on work
                    // centers 3 and 5 and iWorkCenter 3, an entry for node 7 on center 5 with
                    // schedule id 0 is removed, while entries on center 3 or with a nonzero
                    // schedule id stay.
                    if (objAllocation.Data[j].iNode == iNode && objAllocation.Data[j].iScheduleId == 0 && objAllocation.Data[j].iWorkCenter != iWorkCenter)
                    {
                        Allocations[i1].Data.RemoveAt(j);
                        // j-- makes the next pass test the entry that the removal moved into index
                        // j.
                        j--;
                        if (Allocations[i1].Data.Count == 0)
                        {
                            // When the record's last entry goes, the record itself is removed and
                            // i1-- revisits the shifted index.
                            Allocations.RemoveAt(i1);
                            i1--;
                            // The break leaves the inner loop at once, since Allocations[i1] now
                            // names a different record from objAllocation.
                            break;
                        }
                    }
                }
            }
        }
    }
}
