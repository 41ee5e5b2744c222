/*
 * Schedules one node of a production path backwards in time, placing its work on work centres so
 * that it ends no later than a bound. For each routing detail whose node matches the path's From
 * node (After list) or To node (To list), capacities come from EvalDuration and slots come from
 * SearchForContinuousReverseSlot or SearchForReverseSlot. The bound is dtForcedEndTime, the
 * class's dtStart, a finish time already in FinishedList, or the earliest finish among PendingList
 * feeders. Each booking is written into the shared FinishedList, arrCapacitiesAlloc and
 * Allocations, while a To-list path that still has later feeders is parked in PendingList instead.
 * Later paths read the finish records that earlier calls may leave, so results depend on the order
 * of lstPath and the index i. The chosen AllocationData is returned only in the continuous case,
 * and every other outcome returns null.
 */
#region Namespace

using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;

#endregion

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Used to Reverse Allot a work Center.
        /// </summary>
        /// <param name="dQty">Qty. to Allot</param>
        /// <param name="i">No. in Path List</param>
        /// <param name="path">Path Object</param>
        /// <param name="bFrom">True when list is AfterList , False when ToList</param>
        private AllocationData ReverseAllotThisNode(int iRoutingId, RoutingInfo objRoutingInfo, double dQty, int i, Path path, bool bFrom, FDateTime dtForcedEndTime, Database objDB, int iCompanyId)
        {
            // The outer loop walks arrRouteDet in full, and EvalDuration runs for every detail's
            // work centres. Only a detail whose iNodeNo equals the path's node for this pass is
            // actually booked, so the other details cost an evaluation but leave nothing behind.
            List<RoutingDetail> arrRouteDet = objRoutingInfo.lstRoutingDet;
            // arrPath is read only in the After-list pass, to scan the paths listed before index i
            // for one that ends at path.iFrom. The To-list pass reads objRoutingInfo.lstPath
            // directly, which is the same list.
            List<Path> arrPath = objRoutingInfo.lstPath;
            // Both lot sizes are passed unchanged to EvalDuration for every work centre. This
            // method neither checks nor adjusts them.
            double dFromLot = objRoutingInfo.dFromLotSize;
            double dToLot = objRoutingInfo.dToLotSize;
            // routeDetail is assigned at the top of each pass of the detail loop, and every later
            // read in that pass refers to that detail.
            RoutingDetail routeDetail;

            #region
            // A From list stops at the path's initial node and a To list at its end node; a node
            // id of 0 marks that end. There is nothing to schedule there, so null is returned.
            if (bFrom && path.iFrom == 0) // Initial Node in the Path
                return null;
            else if (!bFrom && path.iTo == 0)// End Node in the Path
                return null;

            // One entry is kept per work centre of the current detail, in the same order as
            // routeDetail.arrWorkCenters. An index chosen from the search results (iIndex,
            // iAllocIndex or p) therefore also picks the matching entry here, and the code relies
            // on this when it copies slices back into the capacities.
            List<NodeCapacitiesData> arrCapacitiesData = new List<NodeCapacitiesData>();
            // i1 to i5 are general counters shared by all the nested blocks. Several blocks read a
            // counter after its loop has ended. There, a value equal to the list's Count means the
            // search found no match and a new record must be made.
            int i1 = 0;
            int i2 = 0;
            int i3 = 0;
            int i4 = 0;
            int i5 = 0;// Integers
            // The quantity as passed in is kept so it can be restored for each routing detail. The
            // booking loops reduce dQty as slices are placed.
            double dPlanningQty = dQty;//dQty as passed by the user
            // j drives the routing-detail loop, but the inner blocks also reuse it to index
            // Allocations. Every block that does so ends in a return, so the outer loop never
            // resumes with the changed value.
            int j = 0; // Counter for loop
            // dtRealEndTime is used only in the continuous branches. There it holds the latest
            // first-slice start seen so far while a candidate is being picked.
            FDateTime dtRealEndTime;

            // bUseContinuous is recomputed for each routing detail. It is true only when the
            // detail has exactly one work centre.
            for (j = 0; j < arrRouteDet.Count; j++)
            {
                //For Every Routing Detail
                if (arrRouteDet[j].arrWorkCenters.Length == 1)
                    bUseContinuous = true;
                else
                    bUseContinuous = false;

                routeDetail = arrRouteDet[j];

                // The list is cleared for each routing detail, so capacities from the previous
                // detail are not carried into this one.
                arrCapacitiesData.Clear();

                // Capacities are built for every work centre of the detail, even when the detail's
                // node is not the one this call schedules.
                for (i1 = 0; i1 < routeDetail.arrWorkCenters.Length; i1++)
                {
                    //For every Work Center in this detail
                    NodeCapacitiesData capacitiesData = new NodeCapacitiesData();
                    capacitiesData.arrCapacities = new List<CapacitiesData>();
                    // The node id follows the direction: From for the AfterList pass, To for the
                    // ToList pass.
                    capacitiesData.iNodeId = bFrom ? path.iFrom : path.iTo;
                    // Durations are evaluated per work centre for the current dQty, within the
                    // routing's lot sizes.
                    capacitiesData.arrCapacities = EvalDuration(iRoutingId, routeDetail.arrWorkCenters[i1].iWorkCenter, routeDetail, i1, dQty, dFromLot, dToLot, objDB, iCompanyId, 0, decimal.Zero, 0, 0);

                    // The minimum quantity is stored only on the first capacity entry, and the
                    // slot searches read the first entry.
                    capacitiesData.arrCapacities[0].dMinQty = Convert.ToDouble(routeDetail.arrWorkCenters[i1].dMinQty);
                    //Because SearchForSlot works even with Fixed time continuous, We must set
                    //fix to static also for these work centers
                    // Evaluate the capacities needed to Allocate a work centre
                    if (capacitiesData.arrCapacities[0].dSingleTime == capacitiesData.arrCapacities[0].dUsage && routeDetail.arrWorkCenters.Length == 1)
                    {
                        // m_bStaticHrs is class state. Once it is set, this block is skipped for
                        // later work centres, details and calls for as long as it stays true, so
                        // dQty is lowered to 1 at most once in that time.
                        if (!m_bStaticHrs)
                        {
                            m_bStaticHrs = true;
                            // The full quantity is kept here while the slot is searched for a
                            // single unit.
                            dPlannedQty = dQty;
                            //Find slot for 1 Qty
                            dQty = 1;
                        }
                    }
                    // The entry is added whether or not the static-hours switch fired, so
                    // arrCapacitiesData ends up with one entry per work centre, in work-centre
                    // order.
                    arrCapacitiesData.Add(capacitiesData);
                }

                // bFrom picks the pass. The After list books the detail producing path.iFrom and
                // may look back through arrPath. The To list books the detail producing path.iTo
                // and may park the path in PendingList.
                if (bFrom)
                // TargetForwardStyle:AFTER , SourceForwardStyle: BEFORE
                {
                    #region BackWard
                    // Only the detail that produces path.iFrom is scheduled. For any other detail
                    // dQty goes back to the quantity passed in, so a reduction made by the
                    // static-hours switch does not carry over.
                    if (routeDetail.iNodeNo == path.iFrom)//this path is the destination node
                    {
                        // When i is 0 the path is the first in the reverse list, the final unit of
                        // production. Nothing follows it, so it ends at the forced end time if one
                        // is given, and otherwise at dtStart.
                        if (i == 0)
                        // if i==0 , this is the final unit within the reverse path
                        {
                            // finishedItem is filled in below and appended to FinishedList. Later
                            // calls look it up by iNode to bound the steps that feed this node.
                            FinishedDetails finishedItem = new FinishedDetails();
                            finishedItem.iNode = path.iFrom;
                            // lstAllocated collects one search result per candidate work centre,
                            // in the same order as arrCapacitiesData, so lstAllocated[k] belongs
                            // to arrCapacitiesData[k].
                            List<AllocationData> lstAllocated = new List<AllocationData>();
                            // dTotalTime starts at zero, and the same variable is passed by ref to
                            // every search in this branch. Whatever one search writes there is
                            // what the next search receives.
                            double dTotalTime = 0;
                            // bUseContinuous was set from this detail's work-centre count at the
                            // top of the loop, so this branch runs with the detail's single work
                            // centre.
                            if (bUseContinuous)
                            {
                                // Each candidate is searched against the same bound, and the
                                // results are compared only after all the searches have finished.
                                for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                {
                                    // new FDateTime(...).MinValue is the "not forced" sentinel for
                                    // dtForcedEndTime. Any other value overrides the bound the
                                    // path itself would give.
                                    AllocationData reverseAllocate = SearchForContinuousReverseSlot(arrCapacitiesData[i1].arrCapacities[0].iWorkCenter, (decimal)dQty, routeDetail.iNodeNo, arrCapacitiesData[i1].arrCapacities[0].iCalendar, arrCapacitiesData[i1].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtStart, ref dTotalTime, -1, iCompanyId);
                                    lstAllocated.Add(reverseAllocate);
                                }

                                // Every candidate work centre is searched independently, and the
                                // one whose first slice starts latest is kept. In a backward plan
                                // that is the choice that leaves earlier steps the most time. The
                                // other candidates' results are dropped from the returned value.
                                dtRealEndTime = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                // iIndex starts at 0. If no candidate's first slice starts after
                                // MinValue, the first candidate is used.
                                int iIndex = 0;
                                for (i1 = 0; i1 < lstAllocated.Count; i1++)
                                {
                                    // Only the first time slice of each result is compared. The
                                    // test is strict, so when two candidates start at the same
                                    // moment, the one earlier in the list is kept.
                                    if (lstAllocated[i1].arrTimeData[0].dtStart > dtRealEndTime)
                                    {
                                        iIndex = i1;
                                        dtRealEndTime = lstAllocated[i1].arrTimeData[0].dtStart;
                                    }
                                }

                                // The names are reversed on purpose for backward planning.
                                // dtFinished holds the slot start, because earlier steps read it
                                // as the time they must finish by. dtStart holds the slot end.
                                finishedItem.dtStart = lstAllocated[iIndex].arrTimeData[0].dtEnd;
                                finishedItem.dtFinished = lstAllocated[iIndex].arrTimeData[0].dtStart;
                                // dtFinishedMat takes the slice's dtEndMat and pairs with the end
                                // time, as dtStart does above.
                                finishedItem.dtFinishedMat = lstAllocated[iIndex].arrTimeData[0].dtEndMat;
                                for (i1 = 0; i1 < arrCapacitiesData[iIndex].arrCapacities.Count; i1++)
                                {
                                    // Each capacity entry gets its own array, built by ToArray
                                    // from the chosen result's slice list. Assigning a new array
                                    // to one entry later leaves the other entries' arrays in
                                    // place.
                                    arrCapacitiesData[iIndex].arrCapacities[i1].arrTimeData = lstAllocated[iIndex].arrTimeData.ToArray();
                                }
                                // Only the chosen work centre's capacity data goes into
                                // arrCapacitiesAlloc. The other candidates' entries stay local and
                                // are dropped when the method returns.
                                arrCapacitiesAlloc.Add(arrCapacitiesData[iIndex]);
                                // dStartAfter copies path.dQtyAfter. Later-path searches pass this
                                // same value to SearchForContinuousReverseSlot, where this
                                // final-node search passes -1.
                                finishedItem.dStartAfter = path.dQtyAfter;
                                // The record is added before the method returns, so a later call
                                // that schedules a node feeding path.iFrom can find it and finish
                                // in time for it.
                                FinishedList.Add(finishedItem);

                                #region Experimental                                
                                // Entries for this node with schedule id 0 that sit on a work
                                // centre other than the first capacity's work centre are removed
                                // from Allocations. A work-centre record left with no data is
                                // removed as well.
                                RemoveUnscheduledNodeEntries(path.iFrom, arrCapacitiesData[0].arrCapacities[0].iWorkCenter);
                                #endregion


                                // The chosen result is returned to the caller. This branch adds
                                // nothing to Allocations itself; only the clean-up call above
                                // touches that list.
                                return lstAllocated[iIndex];
                            }
                            else
                            {
                                // MaxValue is the starting value, so the first slice booked always
                                // lowers it.
                                FDateTime dtSlotEngaged = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                AllocationData allocatedSlot = null;
                                // With exactly one work centre, a single call with true asks for
                                // the whole quantity at once. More than one work centre goes to
                                // the split loop below, which books one slice per pass.
                                if (arrCapacitiesData.Count == 1)
                                {
                                    #region Single
                                    // The timing lines around each search write only to the debug
                                    // output and have no effect on the result.
                                    System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 9" + DateTime.Now);
                                    // The search works back from the forced end time when one is
                                    // set, and otherwise from the class's dtStart. It receives -1
                                    // in the position where the later-path searches pass
                                    // path.dQtyAfter.
                                    lstAllocated.Add(SearchForReverseSlot(arrCapacitiesData[0].arrCapacities[0].iWorkCenter, dQty, true, routeDetail.iNodeNo, arrCapacitiesData[0].arrCapacities[0].iCalendar, arrCapacitiesData[0].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtStart, ref dTotalTime, -1, iCompanyId));
                                    System.Diagnostics.Debug.WriteLine("Complete SearchForReverseSlot 9" + DateTime.Now);
                                    // In the single-machine case there is no split, so the start
                                    // of the last time slice is the earliest time booked and
                                    // becomes the step's finish bound.
                                    dtSlotEngaged = lstAllocated[0].arrTimeData[lstAllocated[0].arrTimeData.Count - 1].dtStart;
                                    // Every capacity entry of the single work centre receives its
                                    // own copy of the booked slices, so readers of any one entry
                                    // see the whole booking.
                                    for (i2 = 0; i2 < arrCapacitiesData[0].arrCapacities.Count; i2++)
                                    {
                                        arrCapacitiesData[0].arrCapacities[i2].arrTimeData = lstAllocated[0].arrTimeData.ToArray();
                                    }
                                    // This adds the booking to the work centre's record in
                                    // Allocations. When the loop runs to the end, the work centre
                                    // was not found, and a new record is created for it.
                                    for (i3 = 0; i3 < lstAllocated.Count; i3++)
                                    {
                                        // This is a linear search by work-centre id. The first
                                        // record whose iWorkCenter matches receives the booking,
                                        // and the break leaves i5 below Allocations.Count so that
                                        // no new record is made.
                                        for (i5 = 0; i5 < Allocations.Count; i5++)
                                        {
                                            if (lstAllocated[i3].iWorkCenter == Allocations[i5].iWorkCenter)
                                            {
                                                Allocations[i5].Data.Add(lstAllocated[i3]);
                                                break;
                                            }
                                        }
                                        // When i5 equals Allocations.Count, the loop ran out
                                        // without a match. For example, with records for work
                                        // centres 3 and 7 and a booking on 5, i5 ends at 2, so a
                                        // new record for 5 is appended.
                                        if (i5 == Allocations.Count)
                                        {
                                            // The new record starts with just this booking. Later
                                            // bookings on the same work centre reach it through
                                            // the search above.
                                            Allocations workAlloc = new Allocations();
                                            workAlloc.iWorkCenter = lstAllocated[i3].iWorkCenter;
                                            workAlloc.Data.Add(lstAllocated[i3]);
                                            Allocations.Add(workAlloc);
                                        }
                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region Multiple
                                    // lstAllocated keeps one entry per work centre, and
                                    // lstLoopAllocated holds the candidates from the current pass
                                    // only.
                                    List<AllocationData> lstLoopAllocated = new List<AllocationData>();
                                    // dLoopQtyAlloted sums the fQty of each chosen slice and is
                                    // compared against dLoopQty. dLoopQty is a copy of dQty taken
                                    // before the loop starts lowering dQty.
                                    double dLoopQtyAlloted = 0;
                                    double dLoopQty = dQty;
                                    FDateTime dtLoopEnd = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                    // dtSlotToResume is recomputed for each candidate on every
                                    // pass, so its starting value never reaches a search.
                                    FDateTime dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MinValue;

                                    // Each pass books exactly one slice on one machine, so the
                                    // loop ends when the fQty of the chosen slices reaches the
                                    // starting quantity, or when a pass books a slice with no
                                    // quantity. With false passed in, a
                                    // single search may return less than the full quantity, and
                                    // the remainder is picked up by later passes.
                                    while (dLoopQtyAlloted < dLoopQty)
                                    {
                                        // Clearing here keeps lstLoopAllocated in step with
                                        // arrCapacitiesData, one result per work centre per pass.
                                        // That lets iAllocIndex below index both lists.
                                        lstLoopAllocated.Clear();
                                        //Do Reverse Search
                                        for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                        {
                                            // This looks up whether the work centre already has an
                                            // entry in lstAllocated. When i2 equals
                                            // lstAllocated.Count, it has none yet.
                                            for (i2 = 0; i2 < lstAllocated.Count; i2++)
                                                if (lstAllocated[i2].iWorkCenter == arrCapacitiesData[i1].arrCapacities[0].iWorkCenter)
                                                    break;
                                            // A work centre with no slice yet gets the MaxValue
                                            // sentinel, so its search ends at the forced end time,
                                            // or at dtStart when none is forced. A work centre
                                            // that already has slices resumes from the start of
                                            // its newest slice, so the next slice is placed
                                            // earlier in time and never overlaps the one before
                                            // it.
                                            if (i2 == lstAllocated.Count)
                                                dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                            else
                                            {
                                                // Slices are appended to an entry in booking order,
                                                // so the last one is the most recent. For example,
                                                // if a centre holds slices starting at 16:00 and
                                                // then at 12:00, its next search works back from
                                                // 12:00.
                                                dtSlotToResume = lstAllocated[i2].arrTimeData[lstAllocated[i2].arrTimeData.Count - 1].dtStart;
                                            }
                                            System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 1" + DateTime.Now);
                                            // The remaining quantity is offered to every machine
                                            // each pass. false allows a partial answer, so the
                                            // quantity can be spread over parallel machines.
                                            lstLoopAllocated.Add(SearchForReverseSlot(arrCapacitiesData[i1].arrCapacities[0].iWorkCenter, dQty, false, routeDetail.iNodeNo, arrCapacitiesData[i1].arrCapacities[0].iCalendar, arrCapacitiesData[i1].arrCapacities, dtSlotToResume != new FDateTime(CalendarType.GREGORIAN).MaxValue ? dtSlotToResume : (dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtStart), ref dTotalTime, -1, iCompanyId));
                                            System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 1" + DateTime.Now);
                                        }
                                        //Find allocation which ends last and its index
                                        FDateTime dtBiggestimeNode = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                        // iAllocIndex defaults to 0, so the first work centre is
                                        // used when no candidate's first slice starts after
                                        // MinValue.
                                        int iAllocIndex = 0;
                                        // The slice that starts latest wins, because it is the one
                                        // nearest the due date and keeps the step as late as
                                        // possible. For example, if machine A offers a slice
                                        // starting at 14:00 and machine B one starting at 11:00, A
                                        // is taken and B searches again on the next pass. Ties
                                        // keep the lower index, because the comparison is strict.
                                        for (i1 = 0; i1 < lstLoopAllocated.Count; i1++)
                                        {
                                            if (lstLoopAllocated[i1].arrTimeData[0].dtStart > dtBiggestimeNode)
                                            {
                                                dtBiggestimeNode = lstLoopAllocated[i1].arrTimeData[0].dtStart;
                                                iAllocIndex = i1;
                                            }
                                        }
                                        //Search in lstLoopAllocated... if wc of allocation is found then replace otherwise add object.

                                        for (i2 = 0; i2 < lstAllocated.Count; i2++)
                                            if (lstAllocated[i2].iWorkCenter == lstLoopAllocated[iAllocIndex].iWorkCenter)
                                                break;

                                        // dtSlotEngaged keeps the earliest slice start seen across
                                        // all passes. Because the search runs backwards, that is
                                        // when the step has to begin, and it becomes dtFinished,
                                        // the end time that earlier steps must meet.
                                        if (dtSlotEngaged > lstLoopAllocated[iAllocIndex].arrTimeData[0].dtStart)
                                        {
                                            // Find the ending time of the last operation. Store this outside the while loop
                                            dtSlotEngaged = lstLoopAllocated[iAllocIndex].arrTimeData[0].dtStart;
                                        }

                                        // A work centre that already holds slices gets the new
                                        // slice appended to its time list. Otherwise the whole
                                        // allocation is added, and its first slice becomes that
                                        // centre's resume point on the next pass.
                                        if (i2 != lstAllocated.Count)
                                            lstAllocated[i2].arrTimeData.Add(lstLoopAllocated[iAllocIndex].arrTimeData[0]);
                                        else
                                            lstAllocated.Add(lstLoopAllocated[iAllocIndex]);

                                        //Add the lstLoopAllocated to Record of all Allocations.

                                        for (i3 = 0; i3 < Allocations.Count; i3++)
                                        {
                                            // The chosen allocation is filed under its work centre
                                            // in the shared Allocations list, or in a new record
                                            // when none exists, so every pass adds exactly one
                                            // entry there.
                                            if (lstLoopAllocated[iAllocIndex].iWorkCenter == Allocations[i3].iWorkCenter)
                                            {
                                                // The break stops at the first matching record and
                                                // leaves i3 below Allocations.Count, so the block
                                                // below does not create a second record.
                                                Allocations[i3].Data.Add(lstLoopAllocated[iAllocIndex]);
                                                break;
                                            }
                                        }
                                        // This is reached only when no record matched. The new
                                        // record starts with this pass's chosen allocation.
                                        if (i3 == Allocations.Count)
                                        {
                                            Allocations workAlloc = new Allocations();
                                            workAlloc.iWorkCenter = lstLoopAllocated[iAllocIndex].iWorkCenter;
                                            workAlloc.Data.Add(lstLoopAllocated[iAllocIndex]);
                                            Allocations.Add(workAlloc);
                                        }

                                        // Every capacity entry of the chosen work centre gets the
                                        // same time slices. An empty or null array is replaced,
                                        // and an existing one is extended so slices from earlier
                                        // passes are kept.
                                        for (i2 = 0; i2 < arrCapacitiesData[iAllocIndex].arrCapacities.Count; i2++)
                                            if (arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData == null || arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData.Length == 0)
                                                arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData = lstLoopAllocated[iAllocIndex].arrTimeData.ToArray();
                                            else
                                            {
                                                // On a capacity entry arrTimeData is an array, so it
                                                // is turned into a list, the new slices are appended
                                                // after the old ones, and a fresh array is written
                                                // back.
                                                List<TimeData> lstTime = arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData.ToList<TimeData>();
                                                lstTime.AddRange(lstLoopAllocated[iAllocIndex].arrTimeData);
                                                arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData = lstTime.ToArray();
                                            }
                                        // Worked example: dQty is 100 and the chosen slice carries
                                        // fQty 40, so 60 remains for the next search and
                                        // dLoopQtyAlloted becomes 40. The next pass searches only
                                        // for those 60. dQty is changed here, so code further down
                                        // this detail sees the remainder, not the original
                                        // quantity.
                                        dQty = dQty - Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty);
                                        // The total grows by the same fQty that was taken from
                                        // dQty. As a result, dQty plus dLoopQtyAlloted stays equal
                                        // to dLoopQty after every pass.
                                        dLoopQtyAlloted += Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty);
                                        // A pass that books nothing would leave both totals
                                        // unchanged, and the while loop would repeat the same
                                        // searches. A zero or negative fQty ends the loop here
                                        // instead, and whatever is left of dQty stays unbooked.
                                        if (Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty) <= 0)
                                            break;
                                    }
                                    #endregion

                                }

                                // theCapacities gathers the capacity entries of every work centre
                                // that took part in the split, not just one, into a single
                                // arrCapacitiesAlloc record.
                                List<CapacitiesData> theCapacities = new List<CapacitiesData>();

                                // Only work centres that received at least one slice are reported.
                                // The test uses the first capacity entry, which carries the same
                                // slices as the rest.
                                for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                {
                                    if (arrCapacitiesData[i1].arrCapacities[0].arrTimeData != null && arrCapacitiesData[i1].arrCapacities[0].arrTimeData.Length != 0)
                                        theCapacities.AddRange(arrCapacitiesData[i1].arrCapacities);
                                }

                                // The node id comes from the first work centre's entry. Every
                                // entry of this detail carries the same id, set from the path
                                // above.
                                NodeCapacitiesData capacitiesData1 = new NodeCapacitiesData();
                                capacitiesData1.iNodeId = arrCapacitiesData[0].iNodeId;
                                capacitiesData1.arrCapacities = theCapacities;
                                // One combined record per node is appended here. The continuous
                                // branch, by contrast, appends only the chosen work centre's data.
                                arrCapacitiesAlloc.Add(capacitiesData1);
                                // dtFinished is the earliest slice over all machines. dtStart
                                // comes from the first slice of the first allocation booked, not
                                // from the latest end.
                                finishedItem.dtFinished = dtSlotEngaged;
                                finishedItem.dtStart = lstAllocated[0].arrTimeData[0].dtEnd;
                                // dtFinishedMat is taken from the same first slice as dtStart.
                                finishedItem.dtFinishedMat = lstAllocated[0].arrTimeData[0].dtEndMat;
                                finishedItem.dStartAfter = path.dQtyAfter;
                                FinishedList.Add(finishedItem);
                                // The split path returns null even after booking. Callers read the
                                // result from FinishedList, arrCapacitiesAlloc and Allocations,
                                // not from the return value.
                                return null;
                            }
                        }
                        //End of DestinationNode & Not First Node in Path

                        for (i1 = i - 1; i1 >= 0; i1--)
                        {
                            // Search previous nodes for a path which starts from the same node but "before i" in the array.
                            Path path2 = arrPath[i1];
                            // This looks for an earlier path in arrPath that ends at this path's
                            // From node. When one is found, this node is bounded by the dtFinished
                            // already recorded for path.iFrom in FinishedList, not by dtStart.
                            if (path2.iTo == path.iFrom)
                            {
                                //At this point you have the "path.iTo" as "path2.iFrom"
                                for (i2 = 0; i2 < FinishedList.Count; i2++)
                                {
                                    // FinishedList is scanned from its start. The first record for
                                    // path.iFrom is the one used, because the block returns on a
                                    // match, so later records for the same node are not read here.
                                    FinishedDetails finishedItem = FinishedList[i2];

                                    // We Found that we already did this Node before as a source. If an Operation was Scheduled for this Node, this will be the node from which it was scheduled as a start. If an operation was not scheduled for the node, then this is a repeat try and we should still ignore.
                                    if (finishedItem.iNode == path.iFrom)
                                    {
                                        //InCase of Backward , the TargetedNode is TO.
                                        //Here the operation is allocated from Node "finishedItem.iNode" to something. Now we are doing Reverse Allocation for "path.iFrom"
                                        //So we can skip all checks.

                                        FinishedDetails finishedItem1 = new FinishedDetails();
                                        // The new record is for the same node as the record that
                                        // was found, so FinishedList then holds more than one
                                        // record for path.iFrom. Scans that stop at the first
                                        // match keep reading the older one.
                                        finishedItem1.iNode = path.iFrom;
                                        List<AllocationData> lstAllocated = new List<AllocationData>();
                                        // As in the final-node case, the searches in this block
                                        // share one dTotalTime, passed by ref, and lstAllocated
                                        // holds one result per candidate.
                                        double dTotalTime = 0;

                                        string strDebug = "";

                                        // This continuous branch differs from the final-node case
                                        // in two ways. Its bound is finishedItem.dtFinished unless
                                        // an end time is forced, and it passes path.dQtyAfter to
                                        // the search.
                                        if (bUseContinuous)
                                        {
                                            for (i4 = 0; i4 < arrCapacitiesData.Count; i4++)
                                            {
                                                // path.dQtyAfter is passed to the search here,
                                                // whereas the first-path search passes -1.
                                                AllocationData allocatedSegment = SearchForContinuousReverseSlot(arrCapacitiesData[i4].arrCapacities[0].iWorkCenter, (decimal)dQty, routeDetail.iNodeNo, arrCapacitiesData[i4].arrCapacities[0].iCalendar, arrCapacitiesData[i4].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : finishedItem.dtFinished, ref dTotalTime, path.dQtyAfter, iCompanyId);
                                                lstAllocated.Add(allocatedSegment);
                                            }
                                            dtRealEndTime = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                            int iIndex = 0;
                                            for (i4 = 0; i4 < lstAllocated.Count; i4++)
                                            {
                                                if (lstAllocated[i4].arrTimeData[0].dtStart > dtRealEndTime)
                                                {
                                                    iIndex = i4;
                                                    dtRealEndTime = lstAllocated[i4].arrTimeData[0].dtStart;
                                                }
                                            }
                                            // The times are stored with the same reversal as in
                                            // the final-node case: dtStart takes the slice end and
                                            // dtFinished the slice start.
                                            finishedItem1.dtStart = lstAllocated[iIndex].arrTimeData[0].dtEnd;
                                            finishedItem1.dtFinished = lstAllocated[iIndex].arrTimeData[0].dtStart;
                                            finishedItem1.dtFinishedMat = lstAllocated[iIndex].arrTimeData[0].dtEndMat;

                                            for (i4 = 0; i4 < arrCapacitiesData[iIndex].arrCapacities.Count; i4++)
                                            {
                                                arrCapacitiesData[iIndex].arrCapacities[i4].arrTimeData = lstAllocated[iIndex].arrTimeData.ToArray();
                                            }

                                            // Only the chosen work centre's capacities are
                                            // recorded for this node.
                                            arrCapacitiesAlloc.Add(arrCapacitiesData[iIndex]);
                                            finishedItem1.dStartAfter = path.dQtyAfter;
                                            // The record is appended after the record it was
                                            // bounded by, so it does not displace that record in
                                            // first-match scans.
                                            FinishedList.Add(finishedItem1);

                                            strDebug = string.Format("Node no: {0}, Start at {1}", path.iFrom, finishedItem1.dtFinished);

                                            #region Experimental                                
                                            // The clean-up runs for path.iFrom and the first
                                            // capacity's work centre, as in the final-node case.
                                            RemoveUnscheduledNodeEntries(path.iFrom, arrCapacitiesData[0].arrCapacities[0].iWorkCenter);
                                            #endregion

                                            // The chosen result is returned, which also ends the
                                            // enclosing scans over FinishedList and arrPath.
                                            return lstAllocated[iIndex];
                                        }
                                        else
                                        {
                                            // dtSlotEngaged starts at MaxValue and ends as the
                                            // earliest slice start booked. dtSlotToResume is
                                            // always assigned before it is read.
                                            FDateTime dtSlotEngaged = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                            FDateTime dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                            AllocationData allocatedSlot = null;
                                            // One work centre means a single call with true for
                                            // the whole of dQty. Otherwise the quantity is split
                                            // across the centres one pass at a time.
                                            if (arrCapacitiesData.Count == 1)
                                            {
                                                System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 2" + DateTime.Now);
                                                // The bound is the finish time of the record found
                                                // for path.iFrom, unless an end time is forced.
                                                // path.dQtyAfter is passed where the final-node
                                                // single search passes -1.
                                                lstAllocated.Add(SearchForReverseSlot(arrCapacitiesData[0].arrCapacities[0].iWorkCenter, dQty, true, routeDetail.iNodeNo, arrCapacitiesData[0].arrCapacities[0].iCalendar, arrCapacitiesData[0].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : finishedItem.dtFinished, ref dTotalTime, path.dQtyAfter, iCompanyId));
                                                System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 2" + DateTime.Now);
                                                // A single search yields one allocation, and the
                                                // start of its last slice becomes the step's finish
                                                // bound.
                                                dtSlotEngaged = lstAllocated[0].arrTimeData[lstAllocated[0].arrTimeData.Count - 1].dtStart;
                                                for (i4 = 0; i4 < arrCapacitiesData[0].arrCapacities.Count; i4++)
                                                {
                                                    arrCapacitiesData[0].arrCapacities[i4].arrTimeData = lstAllocated[0].arrTimeData.ToArray();
                                                }

                                                // Here i5 walks lstAllocated and j walks
                                                // Allocations. Each booking is added to the matching
                                                // work-centre record, or to a new one.
                                                for (i5 = 0; i5 < lstAllocated.Count; i5++)
                                                {
                                                    for (j = 0; j < Allocations.Count; j++)
                                                    {
                                                        if (lstAllocated[i5].iWorkCenter == Allocations[j].iWorkCenter)
                                                        {
                                                            Allocations[j].Data.Add(lstAllocated[i5]);
                                                            break;
                                                        }
                                                    }
                                                    // When j equals Allocations.Count, no record matched
                                                    // and a new one is created.
                                                    if (j == Allocations.Count)
                                                    {
                                                        Allocations workAlloc = new Allocations();
                                                        workAlloc.iWorkCenter = lstAllocated[i5].iWorkCenter;
                                                        workAlloc.Data.Add(lstAllocated[i5]);
                                                        Allocations.Add(workAlloc);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                List<AllocationData> lstLoopAllocated = new List<AllocationData>();
                                                double dLoopQtyAlloted = 0;
                                                // dLoopQty keeps the quantity to be split, while
                                                // dQty itself is lowered by each chosen slice.
                                                double dLoopQty = dQty;
                                                while (dLoopQtyAlloted < dLoopQty)
                                                {
                                                    // The previous pass's results are dropped, so each
                                                    // pass compares one fresh result per work centre.
                                                    lstLoopAllocated.Clear();
                                                    //Do Reverse Search
                                                    for (i4 = 0; i4 < arrCapacitiesData.Count; i4++)
                                                    {
                                                        for (i5 = 0; i5 < lstAllocated.Count; i5++)
                                                            if (lstAllocated[i5].iWorkCenter == arrCapacitiesData[i4].arrCapacities[0].iWorkCenter)
                                                                break;
                                                        // A work centre with no slice yet searches back from
                                                        // the found record's finish time, or from the forced
                                                        // end time. One that already has slices resumes at
                                                        // the start of its latest slice.
                                                        if (i5 == lstAllocated.Count)
                                                            dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                                        else
                                                        {
                                                            dtSlotToResume = lstAllocated[i5].arrTimeData[lstAllocated[i5].arrTimeData.Count - 1].dtStart;
                                                        }
                                                        System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 3" + DateTime.Now);
                                                        // Unlike the single search above, the split searches
                                                        // pass -1, and false lets a search book less than
                                                        // the remaining dQty.
                                                        lstLoopAllocated.Add(SearchForReverseSlot(arrCapacitiesData[i4].arrCapacities[0].iWorkCenter, dQty, false, routeDetail.iNodeNo, arrCapacitiesData[i4].arrCapacities[0].iCalendar, arrCapacitiesData[i4].arrCapacities, dtSlotToResume != new FDateTime(CalendarType.GREGORIAN).MaxValue ? dtSlotToResume : (dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : finishedItem.dtFinished), ref dTotalTime, -1, iCompanyId));
                                                        System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 3" + DateTime.Now);
                                                    }
                                                    //Find allocation which ends last and its index
                                                    FDateTime dtBiggestimeNode = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                                    // For example, results starting at 09:00, 15:30 and
                                                    // 15:30 give iAllocIndex 1, because the strict
                                                    // comparison keeps the first of the tied candidates.
                                                    int iAllocIndex = 0;
                                                    for (i4 = 0; i4 < lstLoopAllocated.Count; i4++)
                                                    {
                                                        if (lstLoopAllocated[i4].arrTimeData[0].dtStart > dtBiggestimeNode)
                                                        {
                                                            dtBiggestimeNode = lstLoopAllocated[i4].arrTimeData[0].dtStart;
                                                            iAllocIndex = i4;
                                                        }
                                                    }
                                                    //Search in lstLoopAllocated... if wc of allocation is found then replace otherwise add object.

                                                    for (i5 = 0; i5 < lstAllocated.Count; i5++)
                                                        if (lstAllocated[i5].iWorkCenter == lstLoopAllocated[iAllocIndex].iWorkCenter)
                                                            break;

                                                    // dtSlotEngaged only ever moves earlier, so after
                                                    // the loop it is the earliest slice start across all
                                                    // passes.
                                                    if (dtSlotEngaged > lstLoopAllocated[iAllocIndex].arrTimeData[0].dtStart)
                                                    {
                                                        // Find the ending time of the last operation. Store this outside the while loop
                                                        dtSlotEngaged = lstLoopAllocated[iAllocIndex].arrTimeData[0].dtStart;
                                                    }

                                                    // An existing entry receives only the first slice of
                                                    // the new result. A work centre seen for the first
                                                    // time has its whole result object added.
                                                    if (i5 != lstAllocated.Count)
                                                        lstAllocated[i5].arrTimeData.Add(lstLoopAllocated[iAllocIndex].arrTimeData[0]);
                                                    else
                                                        lstAllocated.Add(lstLoopAllocated[iAllocIndex]);

                                                    //Add the lstLoopAllocated to Record of all Allocations.

                                                    for (j = 0; j < Allocations.Count; j++)
                                                    {
                                                        // Every pass adds the chosen result to Allocations.
                                                        // A work centre that wins three passes therefore
                                                        // gets three entries in its record.
                                                        if (lstLoopAllocated[iAllocIndex].iWorkCenter == Allocations[j].iWorkCenter)
                                                        {
                                                            Allocations[j].Data.Add(lstLoopAllocated[iAllocIndex]);
                                                            break;
                                                        }
                                                    }
                                                    if (j == Allocations.Count)
                                                    {
                                                        Allocations workAlloc = new Allocations();
                                                        workAlloc.iWorkCenter = lstLoopAllocated[iAllocIndex].iWorkCenter;
                                                        workAlloc.Data.Add(lstLoopAllocated[iAllocIndex]);
                                                        Allocations.Add(workAlloc);
                                                    }

                                                    // All capacity entries of the winning work centre
                                                    // are updated. Other centres' entries are left as
                                                    // they are for this pass.
                                                    for (i5 = 0; i5 < arrCapacitiesData[iAllocIndex].arrCapacities.Count; i5++)
                                                        if (arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData == null || arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData.Length == 0)
                                                            arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData = lstLoopAllocated[iAllocIndex].arrTimeData.ToArray();
                                                        else
                                                        {
                                                            List<TimeData> lstTime = arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData.ToList<TimeData>();
                                                            lstTime.AddRange(lstLoopAllocated[iAllocIndex].arrTimeData);
                                                            arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData = lstTime.ToArray();
                                                        }
                                                    // For example, with dQty at 100 and passes booking
                                                    // 40, 35 and 25, dQty becomes 60, then 25, then 0.
                                                    // dLoopQtyAlloted reaches 100, and the while test
                                                    // ends the loop.
                                                    dQty = dQty - Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty);
                                                    dLoopQtyAlloted += Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty);
                                                    // A pass that books no quantity ends the loop, so
                                                    // the same searches are not repeated without
                                                    // progress.
                                                    if (Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty) <= 0)
                                                        break;
                                                }
                                            }

                                            // Work centres that never won a pass have no time data
                                            // and are left out of the combined record.
                                            List<CapacitiesData> theCapacities = new List<CapacitiesData>();

                                            for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                            {
                                                if (arrCapacitiesData[i1].arrCapacities[0].arrTimeData != null && arrCapacitiesData[i1].arrCapacities[0].arrTimeData.Length != 0)
                                                    theCapacities.AddRange(arrCapacitiesData[i1].arrCapacities);
                                            }

                                            NodeCapacitiesData capacitiesData2 = new NodeCapacitiesData();
                                            // The combined record takes the first entry's node id,
                                            // which every entry of the detail shares.
                                            capacitiesData2.iNodeId = arrCapacitiesData[0].iNodeId;
                                            capacitiesData2.arrCapacities = theCapacities;
                                            arrCapacitiesAlloc.Add(capacitiesData2);
                                            // dtFinished is the earliest slice start across all
                                            // work centres. dtStart and dtFinishedMat come from
                                            // the first slice of the first allocation in
                                            // lstAllocated.
                                            finishedItem1.dtFinished = dtSlotEngaged;
                                            finishedItem1.dtStart = lstAllocated[0].arrTimeData[0].dtEnd;
                                            finishedItem1.dtFinishedMat = lstAllocated[0].arrTimeData[0].dtEndMat;
                                            finishedItem1.dStartAfter = path.dQtyAfter;
                                            FinishedList.Add(finishedItem1);
                                            // The split case returns null even though slices were
                                            // booked. The results are in FinishedList,
                                            // arrCapacitiesAlloc and Allocations.
                                            return null;
                                        }
                                    }// end of if(finitemitem)
                                }//for i2
                                // Reaching the end of FinishedList means this node has no finish
                                // record yet, even though an earlier path ends at it. It is then
                                // planned back from the forced end time or dtStart, the same as a
                                // final node.
                                if (i2 == FinishedList.Count)
                                {
                                    //No Such Path has been Allocated, But the path is possible.
                                    //i.e. There is no Allocation Done for this Node. But this node is part of connection.
                                    //So allocate this node also

                                    FinishedDetails finishedItemNew = new FinishedDetails();
                                    // The new record is for path.iFrom. It is bounded as a final
                                    // node would be, because no earlier finish time exists for it
                                    // to meet.
                                    finishedItemNew.iNode = path.iFrom;
                                    List<AllocationData> lstAllocatedNew = new List<AllocationData>();
                                    // dTotalTimeNew plays the role of dTotalTime for this block
                                    // and is passed by ref to each search in it.
                                    double dTotalTimeNew = 0;

                                    // The branches below mirror the final-node case. They differ
                                    // in passing path.dQtyAfter to the continuous and single
                                    // searches.
                                    if (bUseContinuous)
                                    {
                                        for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                        {
                                            // The bound is the forced end time or the class's
                                            // dtStart, not a time taken from FinishedList.
                                            AllocationData allocatedSegment = SearchForContinuousReverseSlot(arrCapacitiesData[i1].arrCapacities[0].iWorkCenter, (decimal)dQty, routeDetail.iNodeNo, arrCapacitiesData[i1].arrCapacities[0].iCalendar, arrCapacitiesData[i1].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtStart, ref dTotalTimeNew, path.dQtyAfter, iCompanyId);
                                            lstAllocatedNew.Add(allocatedSegment);
                                        }

                                        // Selection works as in the other continuous branches: the
                                        // latest first-slice start wins, and ties keep the lower
                                        // index.
                                        dtRealEndTime = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                        int iIndex = 0;
                                        for (i1 = 0; i1 < lstAllocatedNew.Count; i1++)
                                        {
                                            if (lstAllocatedNew[i1].arrTimeData[0].dtStart > dtRealEndTime)
                                            {
                                                iIndex = i1;
                                                dtRealEndTime = lstAllocatedNew[i1].arrTimeData[0].dtStart;
                                            }
                                        }

                                        // dtStart takes the slice end and dtFinished the slice
                                        // start, which matches how every other branch stores its
                                        // times.
                                        finishedItemNew.dtStart = lstAllocatedNew[iIndex].arrTimeData[0].dtEnd;
                                        finishedItemNew.dtFinished = lstAllocatedNew[iIndex].arrTimeData[0].dtStart;
                                        finishedItemNew.dtFinishedMat = lstAllocatedNew[iIndex].arrTimeData[0].dtEndMat;

                                        for (i1 = 0; i1 < arrCapacitiesData[iIndex].arrCapacities.Count; i1++)
                                        {
                                            arrCapacitiesData[iIndex].arrCapacities[i1].arrTimeData = lstAllocatedNew[iIndex].arrTimeData.ToArray();
                                        }

                                        // Only the chosen work centre's data is recorded for the
                                        // node.
                                        arrCapacitiesAlloc.Add(arrCapacitiesData[iIndex]);
                                        finishedItemNew.dStartAfter = path.dQtyAfter;
                                        // Once this record is added, a later call for a path with
                                        // the same From node finds it in the FinishedList scan
                                        // above and is bounded by its dtFinished, instead of
                                        // coming here.
                                        FinishedList.Add(finishedItemNew);

                                        string strDebug = string.Format("Node no: {0}, Start at {1}", path.iFrom, finishedItemNew.dtFinished);

                                        #region Experimental                                
                                        // The clean-up runs for path.iFrom with the first
                                        // capacity's work centre.
                                        RemoveUnscheduledNodeEntries(path.iFrom, arrCapacitiesData[0].arrCapacities[0].iWorkCenter);
                                        #endregion

                                        // The chosen continuous result is returned. The
                                        // non-continuous branch below returns null.
                                        return lstAllocatedNew[iIndex];
                                    }
                                    else
                                    {
                                        // Only dtSlotEngaged's starting value matters.
                                        // dtSlotToResume is assigned before each read.
                                        FDateTime dtSlotEngaged = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                        FDateTime dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                        AllocationData allocatedSlot = null;
                                        // A single work centre is booked in one call that asks for
                                        // the whole dQty.
                                        if (arrCapacitiesData.Count == 1)
                                        {
                                            System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 4" + DateTime.Now);
                                            // The bound is the forced end time if one is set, and
                                            // otherwise the class's dtStart. path.dQtyAfter is
                                            // passed to the search.
                                            lstAllocatedNew.Add(SearchForReverseSlot(arrCapacitiesData[0].arrCapacities[0].iWorkCenter, dQty, true, routeDetail.iNodeNo, arrCapacitiesData[0].arrCapacities[0].iCalendar, arrCapacitiesData[0].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtStart, ref dTotalTimeNew, path.dQtyAfter, iCompanyId));
                                            System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 4" + DateTime.Now);
                                            // The start of the last slice of the single allocation
                                            // becomes the node's finish bound.
                                            dtSlotEngaged = lstAllocatedNew[0].arrTimeData[lstAllocatedNew[0].arrTimeData.Count - 1].dtStart;
                                            for (i4 = 0; i4 < arrCapacitiesData[0].arrCapacities.Count; i4++)
                                            {
                                                arrCapacitiesData[0].arrCapacities[i4].arrTimeData = lstAllocatedNew[0].arrTimeData.ToArray();
                                            }

                                            // Each allocation is filed under its work centre in
                                            // Allocations, and a record is created when none
                                            // matches.
                                            for (i5 = 0; i5 < lstAllocatedNew.Count; i5++)
                                            {
                                                for (j = 0; j < Allocations.Count; j++)
                                                {
                                                    if (lstAllocatedNew[i5].iWorkCenter == Allocations[j].iWorkCenter)
                                                    {
                                                        Allocations[j].Data.Add(lstAllocatedNew[i5]);
                                                        break;
                                                    }
                                                }
                                                if (j == Allocations.Count)
                                                {
                                                    Allocations workAlloc = new Allocations();
                                                    workAlloc.iWorkCenter = lstAllocatedNew[i5].iWorkCenter;
                                                    workAlloc.Data.Add(lstAllocatedNew[i5]);
                                                    Allocations.Add(workAlloc);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            List<AllocationData> lstLoopAllocatedNew = new List<AllocationData>();
                                            double dLoopQtyAllotedNew = 0;
                                            // The New-suffixed locals play the same roles as in
                                            // the final-node split loop: this pass's results, the
                                            // running total and the quantity it must reach.
                                            double dLoopQtyNew = dQty;

                                            // The loop ends when the booked total reaches the
                                            // starting dQty, or when a pass books nothing.
                                            while (dLoopQtyAllotedNew < dLoopQtyNew)
                                            {
                                                // The list is cleared on each pass so the results
                                                // line up with arrCapacitiesData by index.
                                                lstLoopAllocatedNew.Clear();
                                                for (i4 = 0; i4 < arrCapacitiesData.Count; i4++)
                                                {
                                                    for (i5 = 0; i5 < lstAllocatedNew.Count; i5++)
                                                        if (lstAllocatedNew[i5].iWorkCenter == arrCapacitiesData[i4].arrCapacities[0].iWorkCenter)
                                                            break;
                                                    // With no slice yet, the MaxValue sentinel makes the
                                                    // search fall back to the forced end time or the
                                                    // class's dtStart.
                                                    if (i5 == lstAllocatedNew.Count)
                                                        dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                                    else
                                                    {
                                                        // A work centre that already has slices resumes from
                                                        // the start of its most recently appended slice.
                                                        dtSlotToResume = lstAllocatedNew[i5].arrTimeData[lstAllocatedNew[i5].arrTimeData.Count - 1].dtStart;
                                                    }
                                                    System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 5" + DateTime.Now);
                                                    // false allows a partial booking, and -1 is passed
                                                    // here as in every split search.
                                                    lstLoopAllocatedNew.Add(SearchForReverseSlot(arrCapacitiesData[i4].arrCapacities[0].iWorkCenter, dQty, false, routeDetail.iNodeNo, arrCapacitiesData[i4].arrCapacities[0].iCalendar, arrCapacitiesData[i4].arrCapacities, dtSlotToResume != new FDateTime(CalendarType.GREGORIAN).MaxValue ? dtSlotToResume : (dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtStart), ref dTotalTimeNew, -1, iCompanyId));
                                                    System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 5" + DateTime.Now);

                                                }
                                                //Find allocation which ends last and its index
                                                FDateTime dtBiggestimeNode = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                                // The index defaults to the first work centre when
                                                // no result starts after MinValue.
                                                int iAllocIndex = 0;
                                                for (i4 = 0; i4 < lstLoopAllocatedNew.Count; i4++)
                                                {
                                                    if (lstLoopAllocatedNew[i4].arrTimeData[0].dtStart > dtBiggestimeNode)
                                                    {
                                                        dtBiggestimeNode = lstLoopAllocatedNew[i4].arrTimeData[0].dtStart;
                                                        iAllocIndex = i4;
                                                    }
                                                }
                                                //Search in lstLoopAllocated... if wc of allocation is found then replace otherwise add object.
                                                for (i5 = 0; i5 < lstAllocatedNew.Count; i5++)
                                                    if (lstAllocatedNew[i5].iWorkCenter == lstLoopAllocatedNew[iAllocIndex].iWorkCenter)
                                                        break;

                                                // This keeps the earliest chosen start across
                                                // passes, which becomes dtFinished after the loop.
                                                if (dtSlotEngaged > lstLoopAllocatedNew[iAllocIndex].arrTimeData[0].dtStart)
                                                {
                                                    // Find the ending time of the last operation. Store this outside the while loop
                                                    dtSlotEngaged = lstLoopAllocatedNew[iAllocIndex].arrTimeData[0].dtStart;
                                                }

                                                // A work centre seen before gets the new slice
                                                // appended, while a new work centre has its whole
                                                // result added.
                                                if (i5 != lstAllocatedNew.Count)
                                                    lstAllocatedNew[i5].arrTimeData.Add(lstLoopAllocatedNew[iAllocIndex].arrTimeData[0]);
                                                else
                                                    lstAllocatedNew.Add(lstLoopAllocatedNew[iAllocIndex]);

                                                //Add the lstLoopAllocated to Record of all Allocations.


                                                for (j = 0; j < Allocations.Count; j++)
                                                {
                                                    // Every chosen result is also filed in Allocations
                                                    // under its work centre.
                                                    if (lstLoopAllocatedNew[iAllocIndex].iWorkCenter == Allocations[j].iWorkCenter)
                                                    {
                                                        Allocations[j].Data.Add(lstLoopAllocatedNew[iAllocIndex]);
                                                        break;
                                                    }
                                                }
                                                if (j == Allocations.Count)
                                                {
                                                    Allocations workAlloc = new Allocations();
                                                    workAlloc.iWorkCenter = lstLoopAllocatedNew[iAllocIndex].iWorkCenter;
                                                    workAlloc.Data.Add(lstLoopAllocatedNew[iAllocIndex]);
                                                    Allocations.Add(workAlloc);
                                                }

                                                // The winning work centre's capacity entries get the
                                                // new slices, either replacing an empty array or
                                                // extending an existing one.
                                                for (i5 = 0; i5 < arrCapacitiesData[iAllocIndex].arrCapacities.Count; i5++)
                                                    if (arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData == null || arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData.Length == 0)
                                                        arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData = lstLoopAllocatedNew[iAllocIndex].arrTimeData.ToArray();
                                                    else
                                                    {
                                                        List<TimeData> lstTime = arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData.ToList<TimeData>();
                                                        lstTime.AddRange(lstLoopAllocatedNew[iAllocIndex].arrTimeData);
                                                        arrCapacitiesData[iAllocIndex].arrCapacities[i5].arrTimeData = lstTime.ToArray();
                                                    }
                                                // dQty drops by the slice quantity so the next pass
                                                // searches for the remainder. The total rises by the
                                                // same amount.
                                                dQty = dQty - Convert.ToDouble(lstLoopAllocatedNew[iAllocIndex].arrTimeData[0].fQty);
                                                dLoopQtyAllotedNew += Convert.ToDouble(lstLoopAllocatedNew[iAllocIndex].arrTimeData[0].fQty);
                                                // A zero or negative fQty ends the loop, because no
                                                // further progress is being made.
                                                if (Convert.ToDouble(lstLoopAllocatedNew[iAllocIndex].arrTimeData[0].fQty) <= 0)
                                                    break;
                                            }
                                        }

                                        // Only work centres holding slices go into the node's
                                        // combined record.
                                        List<CapacitiesData> theCapacitiesNew = new List<CapacitiesData>();

                                        for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                        {
                                            if (arrCapacitiesData[i1].arrCapacities[0].arrTimeData != null && arrCapacitiesData[i1].arrCapacities[0].arrTimeData.Length != 0)
                                                theCapacitiesNew.AddRange(arrCapacitiesData[i1].arrCapacities);
                                        }

                                        NodeCapacitiesData capacitiesDataNew = new NodeCapacitiesData();
                                        capacitiesDataNew.iNodeId = arrCapacitiesData[0].iNodeId;
                                        capacitiesDataNew.arrCapacities = theCapacitiesNew;
                                        arrCapacitiesAlloc.Add(capacitiesDataNew);
                                        // dtFinished is the earliest start over all passes.
                                        // dtStart and dtFinishedMat come from the first
                                        // allocation's first slice.
                                        finishedItemNew.dtFinished = dtSlotEngaged;
                                        finishedItemNew.dtStart = lstAllocatedNew[0].arrTimeData[0].dtEnd;
                                        finishedItemNew.dtFinishedMat = lstAllocatedNew[0].arrTimeData[0].dtEndMat;
                                        finishedItemNew.dStartAfter = path.dQtyAfter;
                                        FinishedList.Add(finishedItemNew);
                                        // Null is returned, and the booking is read through the
                                        // shared lists.
                                        return null;
                                    }
                                }//end of if (i2==finished.count)



                            } // if(path2.iTo == path.iFrom)

                        }//for i1
                    } // if (routeDetail.iNodeNo==path.iFrom)
                    else
                        dQty = dPlanningQty;

                    #endregion
                    // Backward 
                    // if (bFrom)
                }
                else
                // if (!bFrom)
                //TargetForwardStyle:BEFORE , SourceForwardStyle: AFTER
                {
                    #region Forward
                    // In the To pass only the detail that produces path.iTo is scheduled.
                    if (routeDetail.iNodeNo == path.iTo)
                    {
                        // For every routing detail that uses the destination as the producing node
                        //if this path is the start of the searched path for the production order.
                        for (i3 = i + 1; i3 < objRoutingInfo.lstPath.Count; i3++)
                        {
                            // Search learlier allocated nodes for a path which starts from this node.
                            Path path4 = objRoutingInfo.lstPath[i3];
                            // A later path in lstPath that ends at the same node means another
                            // feeder is still to come. This path is recorded in PendingList, and
                            // nothing is booked for the node yet.
                            if (path4.iTo == routeDetail.iNodeNo)
                            {
                                // The pending record keeps both ends of the path. The last feeder
                                // later uses iTo to find this record and iFrom to look up this
                                // feeder's finish time.
                                Pending pendingItem = new Pending();
                                pendingItem.iFrom = path.iFrom;
                                pendingItem.iTo = path.iTo;
                                PendingList.Add(pendingItem);
                                // Returning here ends the call without booking. The node is
                                // scheduled only when the last path feeding it is processed.
                                return null;
                            }
                        }

                        // This runs only for the last path that feeds the node. The earliest
                        // dtFinished among the pending feeders' records becomes the end bound, so
                        // the node ends before every feeder needs it. Despite its name,
                        // dtBiggestForwardtime holds the smallest time found.
                        if (i3 == objRoutingInfo.lstPath.Count)
                        {
                            // MaxValue is the starting value, so the first feeder finish time
                            // found always lowers it.
                            FDateTime dtBiggestForwardtime = new FDateTime(CalendarType.GREGORIAN).MaxValue;

                            // Every pending record whose iTo is this node is considered, and
                            // records for other nodes are skipped.
                            for (i2 = 0; i2 < PendingList.Count; i2++)
                            {
                                Pending pendingItem = PendingList[i2];
                                if (pendingItem.iTo == routeDetail.iNodeNo)
                                {
                                    // GetFinishedData looks up the finish record for the feeder's
                                    // From node. A null result means that feeder has no record and
                                    // is passed over.
                                    FinishedDetails finishedDetail = GetFinishedData(pendingItem.iFrom);
                                    if (finishedDetail == null)
                                        continue;
                                    // The node id is compared again before its time is used, so
                                    // only a record for that exact node can lower the bound.
                                    if (finishedDetail.iNode == pendingItem.iFrom)
                                    {
                                        // For example, feeders that finished at 10:00 and 08:30
                                        // give a bound of 08:30, so this node ends early enough
                                        // for both.
                                        if (finishedDetail.dtFinished < dtBiggestForwardtime)
                                            dtBiggestForwardtime = finishedDetail.dtFinished;
                                    }
                                }
                            }
                            // The MaxValue sentinel means no pending feeder had a finished record.
                            // In that case this block is skipped and the search falls to the From
                            // node's record below.
                            if (dtBiggestForwardtime != new FDateTime(CalendarType.GREGORIAN).MaxValue)
                            {
                                // FinishedList is then scanned for the current path's own From
                                // node. That node was not added to PendingList, because only the
                                // earlier feeders were parked.
                                for (i2 = 0; i2 < FinishedList.Count; i2++)
                                {
                                    FinishedDetails finishedItem = FinishedList[i2];
                                    if (finishedItem.iNode == path.iFrom)
                                    {
                                        // The bound is lowered to the From node's finish time only
                                        // when that time is earlier, and the scan stops at the
                                        // first record that lowers it.
                                        if (finishedItem.dtFinished < dtBiggestForwardtime)
                                        {
                                            dtBiggestForwardtime = finishedItem.dtFinished;
                                            break;
                                        }
                                    }
                                }




                                // The new record is for path.iTo, the node this forward pass
                                // schedules.
                                FinishedDetails finishedItem1 = new FinishedDetails();
                                finishedItem1.iNode = path.iTo;
                                List<AllocationData> lstAllocated = new List<AllocationData>();
                                double dTotalTime = 0;
                                // The continuous branch books the detail's single work centre
                                // against the feeder bound and returns the result.
                                if (bUseContinuous)
                                {
                                    for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                    {
                                        // The forced end time still overrides the bound taken from
                                        // the feeders.
                                        AllocationData allocatedSegment = SearchForContinuousReverseSlot(arrCapacitiesData[i1].arrCapacities[0].iWorkCenter, (decimal)dQty, routeDetail.iNodeNo, arrCapacitiesData[i1].arrCapacities[0].iCalendar, arrCapacitiesData[i1].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtBiggestForwardtime, ref dTotalTime, path.dQtyAfter, iCompanyId);
                                        lstAllocated.Add(allocatedSegment);
                                    }
                                    // The candidate whose first slice starts latest is chosen, and
                                    // ties keep the lower index.
                                    dtRealEndTime = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                    int iIndex = 0;
                                    for (i1 = 0; i1 < lstAllocated.Count; i1++)
                                    {
                                        if (lstAllocated[i1].arrTimeData[0].dtStart > dtRealEndTime)
                                        {
                                            iIndex = i1;
                                            dtRealEndTime = lstAllocated[i1].arrTimeData[0].dtStart;
                                        }
                                    }
                                    // Times are stored reversed, as in the backward branches:
                                    // dtStart takes the slice end and dtFinished the slice start.
                                    finishedItem1.dtStart = lstAllocated[iIndex].arrTimeData[0].dtEnd;
                                    finishedItem1.dtFinished = lstAllocated[iIndex].arrTimeData[0].dtStart;
                                    finishedItem1.dtFinishedMat = lstAllocated[iIndex].arrTimeData[0].dtEndMat;
                                    for (i1 = 0; i1 < arrCapacitiesData[iIndex].arrCapacities.Count; i1++)
                                    {
                                        arrCapacitiesData[iIndex].arrCapacities[i1].arrTimeData = lstAllocated[iIndex].arrTimeData.ToArray();
                                    }
                                    // Only the chosen work centre's capacities go into
                                    // arrCapacitiesAlloc.
                                    arrCapacitiesAlloc.Add(arrCapacitiesData[iIndex]);
                                    finishedItem1.dStartAfter = path.dQtyAfter;
                                    // This record lets later paths that start from path.iTo find
                                    // its finish time when they bound themselves.
                                    FinishedList.Add(finishedItem1);

                                    string strDebug = string.Format("Node no: {0}, Start at {1}", path.iTo, finishedItem1.dtFinished);

                                    #region Experimental                                
                                    // The clean-up runs for path.iTo here, the node this pass
                                    // books, rather than for path.iFrom.
                                    RemoveUnscheduledNodeEntries(path.iTo, arrCapacitiesData[0].arrCapacities[0].iWorkCenter);
                                    #endregion

                                    // The continuous result is returned. The non-continuous
                                    // branches below return null.
                                    return lstAllocated[iIndex];
                                }
                                else
                                {
                                    // dtSlotEngaged starts at MaxValue and can only move earlier
                                    // as slices are booked.
                                    FDateTime dtSlotEngaged = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                    FDateTime dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                    AllocationData allocatedSlot = null;
                                    // With one work centre, one search with true asks for the
                                    // whole dQty.
                                    if (arrCapacitiesData.Count == 1)
                                    {
                                        System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 6" + DateTime.Now);
                                        // The bound is the forced end time if one is set, and
                                        // otherwise the earliest feeder finish. path.dQtyAfter is
                                        // passed to the search.
                                        lstAllocated.Add(SearchForReverseSlot(arrCapacitiesData[0].arrCapacities[0].iWorkCenter, dQty, true, routeDetail.iNodeNo, arrCapacitiesData[0].arrCapacities[0].iCalendar, arrCapacitiesData[0].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtBiggestForwardtime, ref dTotalTime, path.dQtyAfter, iCompanyId));
                                        System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 6" + DateTime.Now);
                                        // The start of the last slice becomes the finish bound
                                        // recorded for the node.
                                        dtSlotEngaged = lstAllocated[0].arrTimeData[lstAllocated[0].arrTimeData.Count - 1].dtStart;
                                        for (i1 = 0; i1 < arrCapacitiesData[0].arrCapacities.Count; i1++)
                                        {
                                            arrCapacitiesData[0].arrCapacities[i1].arrTimeData = lstAllocated[0].arrTimeData.ToArray();
                                        }

                                        // Each allocation is filed under its work centre, and a
                                        // record is created when none matches. Here i3 walks
                                        // lstAllocated and i2 walks Allocations.
                                        for (i3 = 0; i3 < lstAllocated.Count; i3++)
                                        {
                                            for (i2 = 0; i2 < Allocations.Count; i2++)
                                            {
                                                if (lstAllocated[i3].iWorkCenter == Allocations[i2].iWorkCenter)
                                                {
                                                    Allocations[i2].Data.Add(lstAllocated[i3]);
                                                    break;
                                                }
                                            }
                                            if (i2 == Allocations.Count)
                                            {
                                                Allocations workAlloc = new Allocations();
                                                workAlloc.iWorkCenter = lstAllocated[i3].iWorkCenter;
                                                workAlloc.Data.Add(lstAllocated[i3]);
                                                Allocations.Add(workAlloc);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        List<AllocationData> lstLoopAllocated = new List<AllocationData>();
                                        double dLoopQtyAlloted = 0;
                                        // This is the split-loop state: this pass's candidates,
                                        // the booked total, and the quantity that total must
                                        // reach.
                                        double dLoopQty = dQty;
                                        // The loop ends when the total reaches the starting dQty
                                        // or a pass books nothing.
                                        while (dLoopQtyAlloted < dLoopQty)
                                        {
                                            // The list is cleared so that candidate k matches
                                            // arrCapacitiesData[k] on every pass.
                                            lstLoopAllocated.Clear();
                                            //Do Reverse Search
                                            for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                            {
                                                for (i2 = 0; i2 < lstAllocated.Count; i2++)
                                                    if (lstAllocated[i2].iWorkCenter == arrCapacitiesData[i1].arrCapacities[0].iWorkCenter)
                                                        break;
                                                // A work centre with no slice falls back to the
                                                // forced end time or the feeder bound.
                                                if (i2 == lstAllocated.Count)
                                                    dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                                else
                                                {
                                                    // A work centre with slices resumes at the start of
                                                    // its latest one.
                                                    dtSlotToResume = lstAllocated[i2].arrTimeData[lstAllocated[i2].arrTimeData.Count - 1].dtStart;
                                                }
                                                System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 7" + DateTime.Now);
                                                // false lets each search book part of dQty, and -1
                                                // is passed as in every split search.
                                                lstLoopAllocated.Add(SearchForReverseSlot(arrCapacitiesData[i1].arrCapacities[0].iWorkCenter, dQty, false, routeDetail.iNodeNo, arrCapacitiesData[i1].arrCapacities[0].iCalendar, arrCapacitiesData[i1].arrCapacities, dtSlotToResume != new FDateTime(CalendarType.GREGORIAN).MaxValue ? dtSlotToResume : (dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : dtBiggestForwardtime), ref dTotalTime, -1, iCompanyId));
                                                System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 7" + DateTime.Now);
                                            }
                                            //Find allocation which ends last and its index
                                            FDateTime dtBiggestimeNode = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                            // The index defaults to the first work centre when
                                            // nothing starts after MinValue.
                                            int iAllocIndex = 0;
                                            for (i1 = 0; i1 < lstLoopAllocated.Count; i1++)
                                            {
                                                if (lstLoopAllocated[i1].arrTimeData[0].dtStart > dtBiggestimeNode)
                                                {
                                                    dtBiggestimeNode = lstLoopAllocated[i1].arrTimeData[0].dtStart;
                                                    iAllocIndex = i1;
                                                }
                                            }
                                            //Search in lstLoopAllocated... if wc of allocation is found then replace otherwise add object.

                                            for (i2 = 0; i2 < lstAllocated.Count; i2++)
                                                if (lstAllocated[i2].iWorkCenter == lstLoopAllocated[iAllocIndex].iWorkCenter)
                                                    break;

                                            // This tracks the earliest chosen slice start, which
                                            // is used for dtFinished after the loop.
                                            if (dtSlotEngaged > lstLoopAllocated[iAllocIndex].arrTimeData[0].dtStart)
                                            {
                                                // Find the ending time of the last operation. Store this outside the while loop
                                                dtSlotEngaged = lstLoopAllocated[iAllocIndex].arrTimeData[0].dtStart;
                                            }

                                            // The new slice is appended to an existing work
                                            // centre's time list, or the whole result is added for
                                            // a new work centre.
                                            if (i2 != lstAllocated.Count)
                                                lstAllocated[i2].arrTimeData.Add(lstLoopAllocated[iAllocIndex].arrTimeData[0]);
                                            else
                                                lstAllocated.Add(lstLoopAllocated[iAllocIndex]);

                                            //Add the lstLoopAllocated to Record of all Allocations.


                                            for (j = 0; j < Allocations.Count; j++)
                                            {
                                                // The chosen result is filed in Allocations on every
                                                // pass.
                                                if (lstLoopAllocated[iAllocIndex].iWorkCenter == Allocations[j].iWorkCenter)
                                                {
                                                    Allocations[j].Data.Add(lstLoopAllocated[iAllocIndex]);
                                                    break;
                                                }
                                            }
                                            if (j == Allocations.Count)
                                            {
                                                Allocations workAlloc = new Allocations();
                                                workAlloc.iWorkCenter = lstLoopAllocated[iAllocIndex].iWorkCenter;
                                                workAlloc.Data.Add(lstLoopAllocated[iAllocIndex]);
                                                Allocations.Add(workAlloc);
                                            }

                                            // The winning work centre's capacity entries gain the
                                            // new slices.
                                            for (i2 = 0; i2 < arrCapacitiesData[iAllocIndex].arrCapacities.Count; i2++)
                                                if (arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData == null || arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData.Length == 0)
                                                    arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData = lstLoopAllocated[iAllocIndex].arrTimeData.ToArray();
                                                else
                                                {
                                                    List<TimeData> lstTime = arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData.ToList<TimeData>();
                                                    lstTime.AddRange(lstLoopAllocated[iAllocIndex].arrTimeData);
                                                    arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData = lstTime.ToArray();
                                                }
                                            // For example, dQty 50 with a first slice of 30 leaves
                                            // 20 for the next pass and a total of 30.
                                            dQty = dQty - Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty);
                                            dLoopQtyAlloted += Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty);
                                            // A pass with no quantity ends the loop.
                                            if (Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty) <= 0)
                                                break;
                                        }
                                    }

                                    // Only work centres with time data join the combined record.
                                    List<CapacitiesData> theCapacities = new List<CapacitiesData>();
                                    for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                    {
                                        if (arrCapacitiesData[i1].arrCapacities[0].arrTimeData != null && arrCapacitiesData[i1].arrCapacities[0].arrTimeData.Length != 0)
                                            theCapacities.AddRange(arrCapacitiesData[i1].arrCapacities);
                                    }

                                    // One combined record is made for the node, with the first
                                    // entry's node id.
                                    NodeCapacitiesData capacitiesData3 = new NodeCapacitiesData();
                                    capacitiesData3.iNodeId = arrCapacitiesData[0].iNodeId;
                                    capacitiesData3.arrCapacities = theCapacities;
                                    arrCapacitiesAlloc.Add(capacitiesData3);
                                    // dtFinished is the earliest start across passes. dtStart and
                                    // dtFinishedMat come from the first allocation's first slice.
                                    finishedItem1.dtFinished = dtSlotEngaged;
                                    finishedItem1.dtStart = lstAllocated[0].arrTimeData[0].dtEnd;
                                    finishedItem1.dtFinishedMat = lstAllocated[0].arrTimeData[0].dtEndMat;
                                    finishedItem1.dStartAfter = path.dQtyAfter;
                                    // The single and split cases both reach this line, so each
                                    // leaves one finish record for path.iTo.
                                    FinishedList.Add(finishedItem1);
                                }
                                // Both non-continuous cases return null here after booking.
                                return null;
                            }
                        }

                        {
                            // This handles a forward path with no pending record to wait on. The
                            // node is placed to end at the finish time recorded for path.iFrom. If
                            // no record exists for that node, nothing is scheduled and the method
                            // returns null at the end.
                            for (i2 = 0; i2 < FinishedList.Count; i2++)
                            {
                                // The first record in FinishedList for path.iFrom is used, and the
                                // method returns from inside this block, so later records for that
                                // node are not read.
                                FinishedDetails finishedItem = FinishedList[i2];
                                if (finishedItem.iNode == path.iFrom)
                                {
                                    // The record for path.iTo is bounded by the From node's finish
                                    // time.
                                    FinishedDetails finishedItem1 = new FinishedDetails();
                                    finishedItem1.iNode = path.iTo;
                                    List<AllocationData> lstAllocated = new List<AllocationData>();
                                    double dTotalTime = 0;
                                    // dtSystemTime and p do here what dtRealEndTime and iIndex do
                                    // in the other continuous branches: they track the latest
                                    // first-slice start and its index.
                                    FDateTime dtSystemTime = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                    int p = 0;
                                    // As elsewhere, the continuous branch searches the detail's
                                    // work centre and returns the chosen result.
                                    if (bUseContinuous)
                                    {

                                        for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                        {
                                            // The bound is the From node's recorded finish time
                                            // unless an end time is forced.
                                            AllocationData allocatedSegment = SearchForContinuousReverseSlot(arrCapacitiesData[i1].arrCapacities[0].iWorkCenter, (decimal)dQty, routeDetail.iNodeNo, arrCapacitiesData[i1].arrCapacities[0].iCalendar, arrCapacitiesData[i1].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : finishedItem.dtFinished, ref dTotalTime, path.dQtyAfter, iCompanyId);

                                            lstAllocated.Add(allocatedSegment);

                                        }

                                        // This picks the candidate whose first slice starts
                                        // latest. p stays 0 if none starts after MinValue.
                                        for (i1 = 0; i1 < lstAllocated.Count; i1++)
                                        {
                                            if (lstAllocated[i1].arrTimeData[0].dtStart > dtSystemTime)
                                            {
                                                p = i1;
                                                dtSystemTime = lstAllocated[i1].arrTimeData[0].dtStart;
                                            }
                                        }
                                        // dtStart takes the slice end and dtFinished the slice
                                        // start, as in the other branches.
                                        finishedItem1.dtStart = lstAllocated[p].arrTimeData[0].dtEnd;
                                        finishedItem1.dtFinished = lstAllocated[p].arrTimeData[0].dtStart;
                                        finishedItem1.dtFinishedMat = lstAllocated[p].arrTimeData[0].dtEndMat;
                                        for (i1 = 0; i1 < arrCapacitiesData[p].arrCapacities.Count; i1++)
                                        {
                                            arrCapacitiesData[p].arrCapacities[i1].arrTimeData = lstAllocated[p].arrTimeData.ToArray();
                                        }
                                        // Only the chosen work centre's data is recorded.
                                        arrCapacitiesAlloc.Add(arrCapacitiesData[p]);
                                        finishedItem1.dStartAfter = path.dQtyAfter;
                                        // Later paths that start from path.iTo can read this
                                        // finish time.
                                        FinishedList.Add(finishedItem1);

                                        string strDebug = string.Format("Node no: {0}, Start at {1}", path.iTo, finishedItem1.dtFinished);

                                        #region Experimental                                
                                        // The clean-up runs for path.iTo and the first capacity's
                                        // work centre.
                                        RemoveUnscheduledNodeEntries(path.iTo, arrCapacitiesData[0].arrCapacities[0].iWorkCenter);
                                        #endregion

                                        // The continuous result is returned to the caller.
                                        return lstAllocated[p];
                                    }
                                    else
                                    {
                                        // dtSlotEngaged tracks the earliest slice start, and
                                        // dtSlotToResume is set for each candidate before it is
                                        // used.
                                        FDateTime dtSlotEngaged = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                        FDateTime dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                        AllocationData allocatedSlot = null;
                                        // One work centre means one search with true for the whole
                                        // dQty.
                                        if (arrCapacitiesData.Count == 1)
                                        {
                                            System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 8" + DateTime.Now);
                                            // The bound is the From node's finish time unless an
                                            // end time is forced, and path.dQtyAfter is passed to
                                            // the search.
                                            lstAllocated.Add(SearchForReverseSlot(arrCapacitiesData[0].arrCapacities[0].iWorkCenter, dQty, true, routeDetail.iNodeNo, arrCapacitiesData[0].arrCapacities[0].iCalendar, arrCapacitiesData[0].arrCapacities, dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : finishedItem.dtFinished, ref dTotalTime, path.dQtyAfter, iCompanyId));
                                            System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 8" + DateTime.Now);
                                            // The start of the last slice becomes the node's
                                            // finish bound.
                                            dtSlotEngaged = lstAllocated[0].arrTimeData[lstAllocated[0].arrTimeData.Count - 1].dtStart;
                                            for (i1 = 0; i1 < arrCapacitiesData[0].arrCapacities.Count; i1++)
                                            {
                                                arrCapacitiesData[0].arrCapacities[i1].arrTimeData = lstAllocated[0].arrTimeData.ToArray();
                                            }

                                            // The allocation is filed under its work centre or a
                                            // new record. The pass at the end of this block then
                                            // finds it already present.
                                            for (i3 = 0; i3 < lstAllocated.Count; i3++)
                                            {
                                                for (i2 = 0; i2 < Allocations.Count; i2++)
                                                {
                                                    if (lstAllocated[i3].iWorkCenter == Allocations[i2].iWorkCenter)
                                                    {
                                                        Allocations[i2].Data.Add(lstAllocated[i3]);
                                                        break;
                                                    }
                                                }
                                                if (i2 == Allocations.Count)
                                                {
                                                    Allocations workAlloc = new Allocations();
                                                    workAlloc.iWorkCenter = lstAllocated[i3].iWorkCenter;
                                                    workAlloc.Data.Add(lstAllocated[i3]);
                                                    Allocations.Add(workAlloc);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // This is the same split-loop state as in the other
                                            // branches.
                                            List<AllocationData> lstLoopAllocated = new List<AllocationData>();
                                            double dLoopQtyAlloted = 0;
                                            double dLoopQty = dQty;
                                            // The loop stops when the total reaches the starting
                                            // dQty or a pass books nothing.
                                            while (dLoopQtyAlloted < dLoopQty)
                                            {
                                                // The list is cleared so the candidates line up with
                                                // arrCapacitiesData by index.
                                                lstLoopAllocated.Clear();
                                                //Do Reverse Search
                                                for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                                {
                                                    for (i2 = 0; i2 < lstAllocated.Count; i2++)
                                                        if (lstAllocated[i2].iWorkCenter == arrCapacitiesData[i1].arrCapacities[0].iWorkCenter)
                                                            break;
                                                    // With no slice yet, the search works back from the
                                                    // forced end time or the From node's finish time.
                                                    if (i2 == lstAllocated.Count)
                                                        dtSlotToResume = new FDateTime(CalendarType.GREGORIAN).MaxValue;
                                                    else
                                                    {
                                                        // With existing slices, the search resumes from the
                                                        // start of the latest one.
                                                        dtSlotToResume = lstAllocated[i2].arrTimeData[lstAllocated[i2].arrTimeData.Count - 1].dtStart;
                                                    }
                                                    System.Diagnostics.Debug.WriteLine("Executing SearchForReverseSlot 9" + DateTime.Now);
                                                    // false allows a partial booking, and -1 is passed.
                                                    lstLoopAllocated.Add(SearchForReverseSlot(arrCapacitiesData[i1].arrCapacities[0].iWorkCenter, dQty, false, routeDetail.iNodeNo, arrCapacitiesData[i1].arrCapacities[0].iCalendar, arrCapacitiesData[i1].arrCapacities, dtSlotToResume != new FDateTime(CalendarType.GREGORIAN).MaxValue ? dtSlotToResume : (dtForcedEndTime != new FDateTime(CalendarType.GREGORIAN).MinValue ? dtForcedEndTime : finishedItem.dtFinished), ref dTotalTime, -1, iCompanyId));
                                                    System.Diagnostics.Debug.WriteLine("Completed SearchForReverseSlot 9" + DateTime.Now);
                                                }
                                                //Find allocation which ends last and its index
                                                FDateTime dtBiggestimeNode = new FDateTime(CalendarType.GREGORIAN).MinValue;
                                                int iAllocIndex = 0;
                                                for (i1 = 0; i1 < lstLoopAllocated.Count; i1++)
                                                {
                                                    // Candidates with no time data are skipped here. If
                                                    // every candidate is empty, iAllocIndex stays 0.
                                                    if (lstLoopAllocated[i1].arrTimeData == null || lstLoopAllocated[i1].arrTimeData.Count == 0)
                                                        continue;
                                                    // The strict comparison keeps the lower index on
                                                    // ties.
                                                    if (lstLoopAllocated[i1].arrTimeData[0].dtStart > dtBiggestimeNode)
                                                    {
                                                        dtBiggestimeNode = lstLoopAllocated[i1].arrTimeData[0].dtStart;
                                                        iAllocIndex = i1;
                                                    }
                                                }
                                                //Search in lstLoopAllocated... if wc of allocation is found then replace otherwise add object.

                                                for (i2 = 0; i2 < lstAllocated.Count; i2++)
                                                    if (lstAllocated[i2].iWorkCenter == lstLoopAllocated[iAllocIndex].iWorkCenter)
                                                        break;

                                                // dtSlotEngaged keeps the earliest chosen start
                                                // across passes.
                                                if (dtSlotEngaged > lstLoopAllocated[iAllocIndex].arrTimeData[0].dtStart)
                                                {
                                                    // Find the ending time of the last operation. Store this outside the while loop
                                                    dtSlotEngaged = lstLoopAllocated[iAllocIndex].arrTimeData[0].dtStart;
                                                }

                                                // The new slice is appended to an existing work
                                                // centre's list, or a new work centre's whole result
                                                // is added.
                                                if (i2 != lstAllocated.Count)
                                                    lstAllocated[i2].arrTimeData.Add(lstLoopAllocated[iAllocIndex].arrTimeData[0]);
                                                else
                                                    lstAllocated.Add(lstLoopAllocated[iAllocIndex]);

                                                //Add the lstLoopAllocated to Record of all Allocations.

                                                for (j = 0; j < Allocations.Count; j++)
                                                {
                                                    // Each pass files the chosen result in Allocations.
                                                    if (lstLoopAllocated[iAllocIndex].iWorkCenter == Allocations[j].iWorkCenter)
                                                    {
                                                        Allocations[j].Data.Add(lstLoopAllocated[iAllocIndex]);
                                                        break;
                                                    }
                                                }
                                                if (j == Allocations.Count)
                                                {
                                                    Allocations workAlloc = new Allocations();
                                                    workAlloc.iWorkCenter = lstLoopAllocated[iAllocIndex].iWorkCenter;
                                                    workAlloc.Data.Add(lstLoopAllocated[iAllocIndex]);
                                                    Allocations.Add(workAlloc);
                                                }

                                                // The winning work centre's capacity entries gain
                                                // the new slices.
                                                for (i2 = 0; i2 < arrCapacitiesData[iAllocIndex].arrCapacities.Count; i2++)
                                                    if (arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData == null || arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData.Length == 0)
                                                        arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData = lstLoopAllocated[iAllocIndex].arrTimeData.ToArray();
                                                    else
                                                    {
                                                        List<TimeData> lstTime = arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData.ToList<TimeData>();
                                                        lstTime.AddRange(lstLoopAllocated[iAllocIndex].arrTimeData);
                                                        arrCapacitiesData[iAllocIndex].arrCapacities[i2].arrTimeData = lstTime.ToArray();
                                                    }
                                                // dQty drops to the remainder, and the total grows
                                                // by the same fQty.
                                                dQty = dQty - Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty);
                                                dLoopQtyAlloted += Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty);
                                                // A pass with no quantity ends the loop.
                                                if (Convert.ToDouble(lstLoopAllocated[iAllocIndex].arrTimeData[0].fQty) <= 0)
                                                    break;
                                            }
                                        }

                                        // Only work centres with time data join the combined
                                        // record.
                                        List<CapacitiesData> theCapacities = new List<CapacitiesData>();

                                        for (i1 = 0; i1 < arrCapacitiesData.Count; i1++)
                                        {
                                            if (arrCapacitiesData[i1].arrCapacities[0].arrTimeData != null && arrCapacitiesData[i1].arrCapacities[0].arrTimeData.Length != 0)
                                                theCapacities.AddRange(arrCapacitiesData[i1].arrCapacities);
                                        }
                                        // One combined record is made for the node, carrying the
                                        // first entry's node id.
                                        NodeCapacitiesData capacitiesData5 = new NodeCapacitiesData();
                                        capacitiesData5.iNodeId = arrCapacitiesData[0].iNodeId;
                                        capacitiesData5.arrCapacities = theCapacities;
                                        arrCapacitiesAlloc.Add(capacitiesData5);

                                        // Any allocation from the single or split loop not yet in
                                        // Allocations is added here, by work centre, after the
                                        // capacities are recorded.
                                        for (i3 = 0; i3 < lstAllocated.Count; i3++)
                                        {
                                            // Both booking paths above have already filed each
                                            // allocation. The Contains check is what stops this
                                            // pass from listing one twice under the same work
                                            // centre.
                                            for (i2 = 0; i2 < Allocations.Count; i2++)
                                            {
                                                if (lstAllocated[i3].iWorkCenter == Allocations[i2].iWorkCenter)
                                                {
                                                    if (!Allocations[i2].Data.Contains(lstAllocated[i3]))
                                                        Allocations[i2].Data.Add(lstAllocated[i3]);
                                                    break;
                                                }
                                            }
                                            // A new record is made only when no work-centre record
                                            // matched.
                                            if (i2 == Allocations.Count)
                                            {
                                                Allocations workAlloc = new Allocations();
                                                workAlloc.iWorkCenter = lstAllocated[i3].iWorkCenter;
                                                workAlloc.Data.Add(lstAllocated[i3]);
                                                Allocations.Add(workAlloc);
                                            }
                                        }

                                        // dtFinished is the earliest start across passes. dtStart
                                        // and dtFinishedMat come from the first slice of the first
                                        // allocation.
                                        finishedItem1.dtFinished = dtSlotEngaged;
                                        finishedItem1.dtStart = lstAllocated[0].arrTimeData[0].dtEnd;
                                        finishedItem1.dtFinishedMat = lstAllocated[0].arrTimeData[0].dtEndMat;
                                        finishedItem1.dStartAfter = path.dQtyAfter;
                                        // The record is added for path.iTo, and the null return
                                        // follows.
                                        FinishedList.Add(finishedItem1);
                                    }
                                    // The non-continuous forward case returns null, and its
                                    // booking is read from the shared lists.
                                    return null;
                                }
                            }
                        }
                    }

                    #endregion
                }

            }

            // This is reached when no routing detail matched the path's node, or when a forward
            // node has no finish record to work from.
            return null;
            #endregion
        }
        
    }
}
