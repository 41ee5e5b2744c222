/*
 * Plans one job on a work center backwards from a latest finish time, fitting it around time
 * already booked on that work center in earlier entries of the Allocations list. Capacity rows
 * supply total hours, material hours, per-unit run time, setup, teardown and minimum quantity; the
 * gap between material and production hours becomes a cooldown that is subtracted from each
 * piece's end and added back as its material end. The list is scanned from newest to oldest. For
 * each matching entry, the booked intervals are flattened and sorted, then
 * SchedulingCalendar.BackwardSchedule and the shift-range lookups place TimeData pieces before,
 * between or after those intervals. All pieces go into one AllocationData, which is wrapped in a
 * new Allocations entry, appended to the list and returned. When bFullAllot is false most branches
 * return as soon as they add a piece, and bShiftPriority and m_bStaticHrs change how quantities
 * are set.
 */
using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using DravaTra.DataStructs;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Searches for a reverse date from indexing of last loaded arrAllocations
        /// </summary>
        /// <param name="iWorkCenter">Workcenter</param>
        /// <param name="dTotalQty">Total Qty</param>
        /// <param name="bFullAllot">bFullAllot</param>
        /// <param name="iNode">Node</param>
        /// <param name="iCal">Calendar</param>
        /// <param name="arrCapacities">Capacities data</param>
        /// <param name="dtMaxFinish">Finish time</param>
        /// <param name="dCooldown">Cooldown</param>
        /// <param name="dGap">Gap</param>
        /// <returns>Allotment</returns>
        private AllocationData SearchForReverseSlot(int iWorkCenter, double dTotalQty, bool bFullAllot, int iNode, int iCal, List<CapacitiesData> arrCapacities, FDateTime dtMaxFinish, ref double dCooldown, double dGap, int iCompanyId)
        {
            // These figures stay 0 unless a category 0 or 1 row sets them. dMinQty is raised to at
            // least 1 only by a category 0 row; without one it stays 0, so every minimum-job
            // duration built as dRunQty * dMinQty reduces to setup and teardown alone.
            double dCapacity = 0;
            double dMaterialCapacity = 0;
            double dTotal = 0;
            double dRunQty = 0;
            double dSetupTime = 0;
            double dMinQty = 0;

            double dTeardowntime = 0;

            int i = 0;
            TimeSlots WorkCenter;
            TimeSlots NextWorkCenter;

            // Becomes true once any Allocations entry for this work center with non-empty Data is
            // reached. The fallback after the scan runs only while it is still false, or when the
            // list is empty.
            Boolean bSearchAllotment = false;
            FDateTime dtStart;
            // In/out flag of every BackwardSchedule call. The loops below continue only while the
            // latest call left it true, and several loops set it to true first so that their body
            // runs at least once.
            Boolean bShiftGreenSlot = false;
            // objAllotment collects every TimeData piece placed below and is the value returned.
            // objAloc wraps it and is appended to Allocations right before each return, so every
            // exit path adds exactly one entry.
            AllocationData objAllotment = new AllocationData();
            AllocationData objFinish = new AllocationData();
            objFinish.iNode = iNode; objFinish.iWorkCenter = iWorkCenter;
            List<TimeData> arrTimeData = new List<TimeData>();
            Allocations objAloc = new Allocations();
            objAloc.iWorkCenter = iWorkCenter;
            objAloc.Data = new List<AllocationData>();
            objAloc.iCalId = iCal;

            // A category 0 row overwrites all six figures, so the last such row wins. A category 1
            // row fills dCapacity or dMaterialCapacity only while that value is still 0. For
            // example, rows {1: usage 4} then {0: usage 6} end with 6, and {0: usage 6} then {1:
            // usage 4} also end with 6. Categories 2 to 5 and any others leave the figures
            // untouched.
            foreach (CapacitiesData objCapacity in arrCapacities)
            {
                switch (objCapacity.iCategory)
                {
                    case 0:
                        dCapacity = objCapacity.dUsage; dMaterialCapacity = objCapacity.dUsageMat; dRunQty = objCapacity.dSingleTime;
                        dSetupTime = objCapacity.dSetupTime; dMinQty = (objCapacity.dMinQty > 0) ? objCapacity.dMinQty : 1; dTeardowntime = objCapacity.dTeardownTime;
                        break;
                    case 1:
                        dCapacity = (dCapacity == 0) ? objCapacity.dUsage : dCapacity; dMaterialCapacity = (dMaterialCapacity == 0) ? objCapacity.dUsageMat : dMaterialCapacity;
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                    case 5:
                        break;
                }
            }

            // With a positive gap the finish limit moves later by (dCapacity - dGap) hours,
            // converted to ticks at 60*60*1000*10000 = 36,000,000,000 per hour. For example,
            // capacity 5 h and gap 2 h move dtMaxFinish 3 h later. A gap larger than the capacity
            // gives a negative span and moves the limit earlier.
            if (dGap > 0)
            {
                TimeSpan tsGap = new TimeSpan(System.Convert.ToInt64((dCapacity - dGap) * 60 * 60 * 1000 * 10000));
                dtMaxFinish = dtMaxFinish + tsGap;
            }

            TimeSpan dtCooldown;

            // The cooldown is material time minus production time, and the caller also receives it
            // through the ref parameter. For example, 6 h material and 4 h production give 2 h, so
            // pieces end 2 h before the limit they are planned against, and dtEndMat = dtEnd + 2
            // h. A material value below the capacity yields a negative cooldown.
            dCooldown = dMaterialCapacity - dCapacity;
            Int64 iTicks = System.Convert.ToInt64(dCooldown * 60 * 60 * 1000 * 10000);
            dtCooldown = new TimeSpan(iTicks);
            TimeSpan span1 = new TimeSpan(Convert.ToInt32(dCapacity), Convert.ToInt32(dCapacity - Math.Floor(dCapacity)) * 60, 0);

            // This one calendar object handles every backward scheduling call and every shift
            // lookup for the rest of the method.
            SchedulingCalendar objCal = new SchedulingCalendar(iCompanyId, iCal);
            // Walks Allocations from the newest entry to the oldest. i is decremented at the
            // bottom of the loop, and the loop ends early only through a return or through the
            // break in the single-slot branch.
            i = Allocations.Count - 1;
            while (!(i < 0))
            {
                Allocations objAlloc = Allocations[i];
                if (objAlloc.iWorkCenter == iWorkCenter)
                {
                    List<TimeSlots> arrTimeSlots = new List<TimeSlots>();
                    // Entries with null or empty Data are skipped and do not set bSearchAllotment.
                    if ((objAlloc.Data != null) && (objAlloc.Data.Count > 0))
                    {
                        bSearchAllotment = true;
                        int j = 0;
                        // Flattens every booked interval of every AllocationData in this entry
                        // into a TimeSlots item that keeps its schedule id. The sort that follows
                        // lets later code take index 0 as the earliest slot and the last index as
                        // the latest.
                        while (!(j >= objAlloc.Data.Count))
                        {
                            int k = 0;
                            while (!(k >= objAlloc.Data[j].arrTimeData.Count))
                            {
                                TimeSlots objTimeS = new TimeSlots();
                                objTimeS.iScheduleId = objAlloc.Data[j].iScheduleId;
                                objTimeS.dtStart = objAlloc.Data[j].arrTimeData[k].dtStart;
                                objTimeS.dtEnd = objAlloc.Data[j].arrTimeData[k].dtEnd;
                                arrTimeSlots.Add(objTimeS);
                                k++;
                            }
                            j++;
                        }
                        arrTimeSlots.Sort();
                        // With exactly one booked interval, the job is placed either clear of it
                        // or split around it. Two or more intervals go to the else branch further
                        // down.
                        if (arrTimeSlots.Count == 1)
                        {
                            WorkCenter = arrTimeSlots[0];
                            bool bSpecialCase = false;
                            // When the finish limit falls inside the only slot, ends included, the
                            // limit is pulled back to the slot's start so the job is planned
                            // before it.
                            if ((dtMaxFinish >= WorkCenter.dtStart) && (dtMaxFinish <= WorkCenter.dtEnd))
                            {
                                dtMaxFinish = WorkCenter.dtStart;//this is the special case where the max finish is in the middle of one and the same operation
                                bSpecialCase = true;
                            }
                            //compute reverse schedule
                            FDateTime dtReverse = dtMaxFinish - dtCooldown;
                            // dtReverse is the production end, the finish limit less the cooldown.
                            // BackwardSchedule walks back dCapacity hours from it, receives it by
                            // ref so the end used afterwards is the one it leaves there, returns
                            // the start and sets bShiftGreenSlot.
                            dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dCapacity, iCal, ref bShiftGreenSlot, iCompanyId);

                            // No overlap means the planned window starts at or after the slot's
                            // end, or ends at or before its start. For example, with slot
                            // 08:00-12:00, a window of 13:00-17:00 passes the first test and
                            // 04:00-08:00 passes the second. The whole quantity then goes into one
                            // piece.
                            if ((dtStart >= WorkCenter.dtEnd) || (dtReverse <= WorkCenter.dtStart))
                            {
                                TimeData aloc = new TimeData();
                                aloc.dtStart = dtStart; aloc.dtEnd = dtReverse; aloc.dtEndMat = aloc.dtEnd + dtCooldown;
                                // When m_bStaticHrs is set, a piece's quantity is the field
                                // dPlannedQty rather than the quantity computed here; the same
                                // rule applies to every piece below.
                                aloc.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotalQty);
                                aloc.fCapValue = dCapacity;
                                // dTotal tracks how much of dTotalQty has been placed; here that
                                // is all of it.
                                dTotal = dTotalQty;
                                arrTimeData.Add(aloc);

                                // When bFullAllot is false, the piece is finalized and returned.
                                // Otherwise the break below leaves the scan, and the common exit
                                // registers arrTimeData.
                                if (!bFullAllot)
                                {
                                    // Shift-priority refinement shrinks the quantity until
                                    // BackwardSchedule stops reporting bShiftGreenSlot. Each pass
                                    // reschedules from the current dtReverse with setup plus
                                    // teardown plus run time for the trial quantity. If the flag
                                    // is still set, it measures the shift containing dtReverse.
                                    if (bShiftPriority && bShiftGreenSlot)
                                    {
                                        double dTmpTotalQty = dTotalQty;
                                        int iTmpInc = 0;
                                        while ((bShiftGreenSlot == true) && (dTmpTotalQty > 0))
                                        {
                                            dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty), iCal, ref bShiftGreenSlot, iCompanyId);
                                            if (bShiftGreenSlot)
                                            {
                                                FDateTime[] dtShiftTimes = objCal.GetShiftStartTimeAndEndTimesForReverse(dtReverse, iWorkCenter, iCal);
                                                // The shift length in hours is the absolute
                                                // difference between the two times that GetTimeSpan
                                                // derives from the shift start and end.
                                                TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimes[1].DateTime) - objCal.GetTimeSpan(dtShiftTimes[0].DateTime)).Duration());
                                                double dShiftDurationInHours = tDifference.TotalHours;
                                                // A shift too short to hold setup plus one unit's
                                                // run time is stepped over one minute at a time: the
                                                // end moves earlier and the same quantity is
                                                // rescheduled.
                                                if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                                    || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                                {
                                                    dtReverse = dtReverse.Add(-1, AddDateTime.Minutes);
                                                    continue;
                                                }
                                                // Units that fit in one shift are floor((shift -
                                                // setup - teardown) / run time), and from the second
                                                // pass on the pass count is also subtracted. For
                                                // example, an 8 h shift with 1 h setup, 0.5 h
                                                // teardown and 0.5 h per unit gives floor(6.5/0.5) =
                                                // 13, then 12, then 11. A result of 0 or less ends
                                                // the loop and keeps the last window placed.
                                                double dTempAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                                if (iTmpInc > 0)
                                                    dTempAvgQtyToRun = dTempAvgQtyToRun - iTmpInc;
                                                if (dTempAvgQtyToRun <= 0)
                                                    break;

                                                // The trial quantity can only shrink: it is capped
                                                // by the fitting count and never raised.
                                                if (dTempAvgQtyToRun < dTmpTotalQty)
                                                    dTmpTotalQty = dTempAvgQtyToRun;

                                                iTmpInc++;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        // Overwrites the last piece with the refined window and
                                        // quantity. fCapValue now counts setup, teardown and run
                                        // time, unlike the dCapacity stored before refinement.
                                        aloc.dtStart = dtStart; aloc.dtEnd = dtReverse; aloc.dtEndMat = dtReverse + dtCooldown;
                                        aloc.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTmpTotalQty);
                                        aloc.fCapValue = dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty);

                                        arrTimeData[arrTimeData.Count - 1] = aloc;
                                    }
                                    // Wraps the pieces, appends the new entry to Allocations and
                                    // returns; every return in the method repeats this
                                    // finalization.
                                    objAllotment.arrTimeData = arrTimeData;
                                    objAloc.arrData = new AllocationData[] { objAllotment };
                                    Allocations.Add(objAloc);
                                    return objAllotment;
                                }
                                // With bFullAllot set, this break leaves the outer Allocations
                                // loop, because the inner collection loops have already finished.
                                break;
                            }
                            else
                            {
                                //schedule backwards ....check in other allotment
                                dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + dTeardowntime + (dRunQty * dMinQty), iCal, ref bShiftGreenSlot, iCompanyId);

                                // Overlap case: the minimum job (setup, teardown and run time for
                                // dMinQty) has just been scheduled back from dtReverse. l counts
                                // search passes and starts at 0 here, so the pass deduction below
                                // first applies on the third pass, when l = 2.
                                int l = 0;
                                FDateTime dtPrevStart = new FDateTime(CalendarType.Gregorian).MaxValue;
                                // The shifts after the booked slot are searched only if even the
                                // minimum job starts at or after the slot's end. Otherwise dTotal
                                // keeps its current value, and the remainder step below places the
                                // unplaced quantity before the slot.
                                if (dtStart >= WorkCenter.dtEnd)
                                {
                                    dtPrevStart = dtStart; TimeData elose;
                                    bool bNoSlotFound = false;
                                    // The flag is forced to true so the search runs at least once,
                                    // whatever the minimum-job call reported.
                                    bShiftGreenSlot = true;
                                    while (bShiftGreenSlot)
                                    {
                                        // Takes the shift around dtReverse but counts only the
                                        // part after the booked slot, by raising the shift start
                                        // to the slot's end.
                                        FDateTime[] dtShiftTimeRange = objCal.GetShiftStartTimeAndEndTimesForReverse(dtReverse, iWorkCenter, iCal);
                                        if (dtShiftTimeRange[0] < WorkCenter.dtEnd)
                                            dtShiftTimeRange[0] = WorkCenter.dtEnd;
                                        TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimeRange[1].DateTime) - objCal.GetTimeSpan(dtShiftTimeRange[0].DateTime)).Duration());
                                        double dShiftDurationInHours = tDifference.TotalHours;
                                        // If that part is too short for setup plus one unit and
                                        // the shift starts after the slot, the search retries from
                                        // the shift start, which is an earlier shift. Once the
                                        // shift reaches the slot, the search stops: no slot is
                                        // found, dTotal is reset to 0 and dtReverse sits at the
                                        // slot start, so the remainder step below takes the whole
                                        // quantity.
                                        if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                            || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                        {
                                            if (dtShiftTimeRange[0] > WorkCenter.dtEnd)
                                            {
                                                dtReverse = dtShiftTimeRange[0];
                                                continue;
                                            }
                                            dtReverse = WorkCenter.dtStart;
                                            bNoSlotFound = true;
                                            dTotal = 0;
                                            break;
                                        }
                                        // dTotal becomes the number of units that fit in this part
                                        // of the shift, capped at dTotalQty. For example, 6 h left
                                        // with 1 h setup, no teardown and 1 h per unit gives 5, or
                                        // 3 on the third pass when l = 2. The window is then
                                        // rescheduled with setup plus run time only, and the flag
                                        // that call sets decides whether to try again.
                                        double dAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                        if (l > 1)
                                            dAvgQtyToRun = dAvgQtyToRun - l;
                                        if (dAvgQtyToRun < dTotalQty)
                                            dTotal = dAvgQtyToRun;
                                        else
                                            dTotal = dTotalQty;

                                        dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + (dRunQty * dTotal), iCal, ref bShiftGreenSlot, iCompanyId);

                                        l++;
                                    }
                                    // A found slot yields one piece after the booked slot. When
                                    // bFullAllot is false, that piece is returned on its own even
                                    // if dTotal is below dTotalQty.
                                    if (!(bNoSlotFound))
                                    {
                                        elose = new TimeData();
                                        elose.dtStart = dtStart; elose.dtEnd = dtReverse; elose.dtEndMat = dtReverse + dtCooldown;
                                        elose.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotal);
                                        elose.fCapValue = dSetupTime + (dRunQty * dTotal);
                                        arrTimeData.Add(elose);
                                        if (!bFullAllot)
                                        {
                                            objAllotment.arrTimeData = arrTimeData;
                                            objAloc.arrData = new AllocationData[] { objAllotment };
                                            Allocations.Add(objAloc);
                                            return objAllotment;
                                        }
                                    }
                                }
                                if (dTotal != dTotalQty)//this the case where the material qty should be split linearly
                                {
                                    // Whatever was not placed after the slot, dTotalQty - dTotal,
                                    // is scheduled backwards from the booked slot's start,
                                    // including setup and teardown. For example, 10 units with 4
                                    // placed after the slot leaves 6 units of run time for this
                                    // piece.
                                    dtReverse = WorkCenter.dtStart;
                                    dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + dTeardowntime + (dRunQty * (dTotalQty - dTotal)), iCal, ref bShiftGreenSlot, iCompanyId);
                                    TimeData aloc = new TimeData();
                                    aloc.dtStart = dtStart; aloc.dtEnd = dtReverse; aloc.dtEndMat = dtReverse + dtCooldown;
                                    aloc.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal((dTotalQty - dTotal));
                                    aloc.fCapValue = dSetupTime + dTeardowntime + (dRunQty * (dTotalQty - dTotal));
                                    arrTimeData.Add(aloc);

                                    // From here on, all of dTotalQty counts as placed.
                                    dTotal = dTotalQty;

                                    // With bFullAllot set there is no break here, so the scan
                                    // continues with older Allocations entries and later pieces
                                    // are appended to the same arrTimeData.
                                    if (!bFullAllot)
                                    {
                                        // Same shift-priority refinement as above. Its trial
                                        // quantity starts at dTotalQty, and the refined quantity
                                        // replaces the quantity of the remainder piece.
                                        if (bShiftPriority && bShiftGreenSlot)
                                        {
                                            double dTmpTotalQty = dTotalQty;
                                            int iTmpInc = 0;
                                            while ((bShiftGreenSlot == true) && (dTmpTotalQty > 0))
                                            {
                                                dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty), iCal, ref bShiftGreenSlot, iCompanyId);
                                                if (bShiftGreenSlot)
                                                {
                                                    FDateTime[] dtShiftTimes = objCal.GetShiftStartTimeAndEndTimesForReverse(dtReverse, iWorkCenter, iCal);
                                                    TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimes[1].DateTime) - objCal.GetTimeSpan(dtShiftTimes[0].DateTime)).Duration());
                                                    double dShiftDurationInHours = tDifference.TotalHours;
                                                    if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                                        || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                                    {
                                                        dtReverse = dtReverse.Add(-1, AddDateTime.Minutes);
                                                        continue;
                                                    }
                                                    double dTempAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                                    if (iTmpInc > 0)
                                                        dTempAvgQtyToRun = dTempAvgQtyToRun - iTmpInc;
                                                    if (dTempAvgQtyToRun <= 0)
                                                        break;

                                                    if (dTempAvgQtyToRun < dTmpTotalQty)
                                                        dTmpTotalQty = dTempAvgQtyToRun;

                                                    iTmpInc++;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            aloc.dtStart = dtStart; aloc.dtEnd = dtReverse; aloc.dtEndMat = dtReverse + dtCooldown;
                                            aloc.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTmpTotalQty);
                                            aloc.fCapValue = dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty);

                                            arrTimeData[arrTimeData.Count - 1] = aloc;
                                        }
                                        objAllotment.arrTimeData = arrTimeData;
                                        objAloc.arrData = new AllocationData[] { objAllotment };
                                        Allocations.Add(objAloc);
                                        return objAllotment;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With several booked intervals, WorkCenter is the latest slot and
                            // NextWorkCenter the earliest, so together they bound the whole booked
                            // span. dtReverse keeps the finish limit as it was before the next
                            // call.
                            FDateTime dtReverse = dtMaxFinish;

                            WorkCenter = arrTimeSlots[arrTimeSlots.Count - 1];
                            NextWorkCenter = arrTimeSlots[0];

                            //compute reverse schedule
                            dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtMaxFinish, dCapacity, iCal, ref bShiftGreenSlot, iCompanyId);

                            // The backward call just above receives dtMaxFinish by ref, so from
                            // here on the limit is the end that call left there, not the incoming
                            // value. That limit is then tested against the booked span: later than
                            // the latest slot's end, or earlier than the earliest slot's start.
                            if ((dtMaxFinish > WorkCenter.dtEnd) || (dtMaxFinish < NextWorkCenter.dtStart))
                            {
                                if (dtMaxFinish > WorkCenter.dtEnd)
                                {
                                    //schedule backwards
                                    dtReverse = dtMaxFinish;
                                    dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + dTeardowntime + (dRunQty * dMinQty), iCal, ref bShiftGreenSlot, iCompanyId);

                                    // When the finish falls after the whole span, the shifts after
                                    // the latest slot are searched as in the single-slot case.
                                    // Here l starts at 1, so the deduction begins on the second
                                    // pass; for example, 10 fitting units give 10, then 8, then 7.
                                    // No dTotal reset happens when nothing is found.
                                    int l = 1;
                                    FDateTime dtPrevStart = new FDateTime(CalendarType.Gregorian).MaxValue;
                                    if (dtStart >= WorkCenter.dtEnd)
                                    {
                                        dtPrevStart = dtStart;
                                        bool bNoSlotFound = false;
                                        bShiftGreenSlot = true;
                                        while (bShiftGreenSlot)
                                        {
                                            FDateTime[] dtShiftTimeRange = objCal.GetShiftStartTimeAndEndTimesForReverse(dtReverse, iWorkCenter, iCal);
                                            if (dtShiftTimeRange[0] < WorkCenter.dtEnd)
                                                dtShiftTimeRange[0] = WorkCenter.dtEnd;
                                            TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimeRange[1].DateTime) - objCal.GetTimeSpan(dtShiftTimeRange[0].DateTime)).Duration());
                                            double dShiftDurationInHours = tDifference.TotalHours;
                                            if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                                || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                            {
                                                if (dtShiftTimeRange[0] > WorkCenter.dtEnd)
                                                {
                                                    dtReverse = dtShiftTimeRange[0];
                                                    continue;
                                                }
                                                dtReverse = WorkCenter.dtStart;
                                                bNoSlotFound = true;
                                                break;
                                            }
                                            double dAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                            if (l > 1)
                                                dAvgQtyToRun = dAvgQtyToRun - l;
                                            if (dAvgQtyToRun < dTotalQty)
                                                dTotal = dAvgQtyToRun;
                                            else
                                                dTotal = dTotalQty;

                                            dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + (dRunQty * dTotal), iCal, ref bShiftGreenSlot, iCompanyId);
                                            l++;
                                        }
                                        // If no slot is found, or one is found while bFullAllot is
                                        // set, control falls through to the per-pair loop below,
                                        // using the limit the earlier call adjusted.
                                        if (!(bNoSlotFound))
                                        {
                                            TimeData elose = new TimeData();
                                            elose.dtStart = dtStart; elose.dtEnd = dtReverse; elose.dtEndMat = dtReverse + dtCooldown;
                                            elose.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotal);
                                            elose.fCapValue = dSetupTime + (dRunQty * dTotal);
                                            arrTimeData.Add(elose);
                                            if (!bFullAllot)
                                            {
                                                objAllotment.arrTimeData = arrTimeData;
                                                objAloc.arrData = new AllocationData[] { objAllotment };
                                                Allocations.Add(objAloc);
                                                return objAllotment;
                                            }
                                        }
                                    }
                                }
                                else if (dtMaxFinish < NextWorkCenter.dtStart)
                                {
                                    // When the finish falls before the whole span, the full
                                    // quantity is scheduled in one piece ending one cooldown
                                    // before the limit. This branch returns whether or not
                                    // refinement runs.
                                    TimeData tse = new TimeData();
                                    tse.dtEnd = dtMaxFinish - dtCooldown;
                                    // tse.dtEnd is passed by ref, so the calendar moves the
                                    // piece's stored end directly; later refinement steps adjust
                                    // it the same way.
                                    tse.dtStart = objCal.BackwardSchedule(iWorkCenter, ref tse.dtEnd, dSetupTime + dTeardowntime + (dTotalQty * dRunQty), iCal, ref bShiftGreenSlot, iCompanyId);
                                    tse.dtEndMat = tse.dtEnd + dtCooldown;
                                    tse.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotalQty);
                                    tse.fCapValue = dSetupTime + dTeardowntime + (dTotalQty * dRunQty);
                                    arrTimeData.Add(tse);
                                    // Refinement and the early return run only when bFullAllot is
                                    // false and both shift-priority conditions hold. Otherwise the
                                    // unrefined piece is returned a few steps below.
                                    if (!bFullAllot && bShiftPriority && bShiftGreenSlot)
                                    {
                                        if (bShiftPriority && bShiftGreenSlot)
                                        {
                                            double dTmpTotalQty = dTotalQty;
                                            int iTmpInc = 0;
                                            while ((bShiftGreenSlot == true) && (dTmpTotalQty > 0))
                                            {
                                                tse.dtStart = objCal.BackwardSchedule(iWorkCenter, ref tse.dtEnd, dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty), iCal, ref bShiftGreenSlot, iCompanyId);
                                                if (bShiftGreenSlot)
                                                {
                                                    FDateTime[] dtShiftTimes = objCal.GetShiftStartTimeAndEndTimesForReverse(tse.dtEnd, iWorkCenter, iCal);

                                                    TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimes[1].DateTime) - objCal.GetTimeSpan(dtShiftTimes[0].DateTime)).Duration());
                                                    double dShiftDurationInHours = tDifference.TotalHours;
                                                    if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                                        || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                                    {
                                                        // Stepping back one minute here moves the piece's
                                                        // stored end itself, not a separate variable.
                                                        tse.dtEnd = tse.dtEnd.Add(-1, AddDateTime.Minutes);
                                                        continue;
                                                    }

                                                    double dTempAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                                    if (iTmpInc > 0)
                                                        dTempAvgQtyToRun = dTempAvgQtyToRun - iTmpInc;
                                                    if (dTempAvgQtyToRun <= 0)
                                                        break;

                                                    if (dTempAvgQtyToRun < dTmpTotalQty)
                                                        dTmpTotalQty = dTempAvgQtyToRun;

                                                    iTmpInc++;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            tse.dtEndMat = tse.dtEnd + dtCooldown;
                                            tse.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTmpTotalQty);
                                            tse.fCapValue = dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty);
                                            arrTimeData[arrTimeData.Count - 1] = tse;
                                        }
                                        objAllotment.arrTimeData = arrTimeData;
                                        objAloc.arrData = new AllocationData[] { objAllotment };
                                        Allocations.Add(objAloc);
                                        return objAllotment;
                                    }
                                    objAllotment.arrTimeData = arrTimeData;
                                    objAloc.arrData = new AllocationData[] { objAllotment };
                                    Allocations.Add(objAloc);
                                    return objAllotment;
                                }
                            }
                            // Walks adjacent pairs of booked slots from latest to earliest: slot m
                            // is the later one and m - 1 the earlier. The pass with m == 1 always
                            // places the still-unplaced quantity before the earliest slot.
                            dtReverse = dtMaxFinish;
                            for (int m = arrTimeSlots.Count - 1; m > 0; m--)
                            {
                                WorkCenter = arrTimeSlots[m];
                                NextWorkCenter = arrTimeSlots[m - 1];
                                // If the current end lies inside the later slot, the finish limit
                                // moves to that slot's start less the cooldown, so the next window
                                // ends before the slot.
                                if ((dtReverse >= WorkCenter.dtStart) && (dtReverse <= WorkCenter.dtEnd))
                                {
                                    dtMaxFinish = WorkCenter.dtStart - dtCooldown;
                                }

                                //schedule backwards
                                dtReverse = dtMaxFinish;
                                // Schedules the minimum job (setup plus run time for dMinQty,
                                // without teardown) back from the limit, then classifies where it
                                // starts relative to the two slots.
                                dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + (dRunQty * dMinQty), iCal, ref bShiftGreenSlot, iCompanyId);

                                // n starts at 1, so the fitting count is reduced from the second
                                // pass on, first by 2 and then by 3 and so on.
                                int n = 1;
                                FDateTime dtPrevStart = new FDateTime(CalendarType.Gregorian).MaxValue;
                                TimeData cole = new TimeData();
                                // When the job starts after the later slot, the shifts after that
                                // slot, clamped to its end, are searched the same way as in the
                                // branches above.
                                if (dtStart >= WorkCenter.dtEnd)
                                {
                                    dtPrevStart = dtStart;
                                    bShiftGreenSlot = true;
                                    bool bNoSlotFound = false;
                                    while (bShiftGreenSlot)
                                    {
                                        FDateTime[] dtShiftTimeRange = objCal.GetShiftStartTimeAndEndTimesForReverse(dtReverse, iWorkCenter, iCal);
                                        if (dtShiftTimeRange[0] < WorkCenter.dtEnd)
                                            dtShiftTimeRange[0] = WorkCenter.dtEnd;
                                        TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimeRange[1].DateTime) - objCal.GetTimeSpan(dtShiftTimeRange[0].DateTime)).Duration());
                                        double dShiftDurationInHours = tDifference.TotalHours;
                                        if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                            || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                        {
                                            if (dtShiftTimeRange[0] > WorkCenter.dtEnd)
                                            {
                                                dtReverse = dtShiftTimeRange[0];
                                                continue;
                                            }
                                            dtReverse = WorkCenter.dtStart;
                                            bNoSlotFound = true;
                                            break;
                                        }
                                        double dAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                        if (n > 1)
                                            dAvgQtyToRun = dAvgQtyToRun - n;
                                        if (dAvgQtyToRun < dTotalQty)
                                            dTotal = dAvgQtyToRun;
                                        else
                                            dTotal = dTotalQty;

                                        dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + (dRunQty * dTotal), iCal, ref bShiftGreenSlot, iCompanyId);
                                        n++;
                                    }

                                    if (!(bNoSlotFound))
                                    {
                                        cole = new TimeData();
                                        cole.dtStart = dtStart; cole.dtEnd = dtReverse; cole.dtEndMat = dtReverse + dtCooldown;
                                        cole.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotal);
                                        cole.fCapValue = dSetupTime + (dRunQty * dTotal);
                                        arrTimeData.Add(cole);
                                        if (!bFullAllot)
                                        {
                                            objAllotment.arrTimeData = arrTimeData;
                                            objAloc.arrData = new AllocationData[] { objAllotment };
                                            Allocations.Add(objAloc);
                                            return objAllotment;
                                        }
                                    }
                                }
                                else if (dtStart > NextWorkCenter.dtEnd)
                                {
                                    double dTmpTotal = dTotalQty;
                                    int iTmpN = 0;
                                    bShiftGreenSlot = true;
                                    bool bSearchAllottment1 = false;

                                    // The flag is forced to true for the first pass. The loop then
                                    // stops when the trial quantity reaches 0, when the calendar
                                    // clears the flag, or when the gap is abandoned.
                                    while ((bShiftGreenSlot == true) && (dTmpTotal > 0))
                                    {
                                        FDateTime[] dtShiftTimeRange = objCal.GetShiftStartTimeAndEndTimesForReverse(dtReverse, iWorkCenter, iCal);
                                        TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimeRange[1].DateTime) - objCal.GetTimeSpan(dtShiftTimeRange[0].DateTime)).Duration());
                                        double dShiftDurationInHours = tDifference.TotalHours;
                                        if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                            || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                        {
                                            // A shift too short for setup plus one unit is skipped
                                            // by moving to its start, as long as that start lies
                                            // after the earlier slot. Once it does not, the gap is
                                            // abandoned with dtReverse at the earlier slot's
                                            // start.
                                            if (dtShiftTimeRange[0] > NextWorkCenter.dtEnd)
                                            {
                                                dtReverse = dtShiftTimeRange[0];
                                                continue;
                                            }
                                            dtReverse = NextWorkCenter.dtStart;
                                            bSearchAllottment1 = true;
                                            break;
                                        }

                                        // A shift that wholly contains the earlier slot also
                                        // abandons the gap, in the same way.
                                        if (dtShiftTimeRange[0] <= NextWorkCenter.dtStart && NextWorkCenter.dtEnd <= dtShiftTimeRange[1])
                                        {
                                            dtReverse = NextWorkCenter.dtStart;
                                            bSearchAllottment1 = true;
                                            break;
                                        }
                                        double dAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                        if (iTmpN > 0)
                                            dAvgQtyToRun = dAvgQtyToRun - iTmpN;

                                        // A fitting count of 0 leaves the trial quantity unchanged
                                        // instead of zeroing it. For example, 13 fitting units
                                        // against 20 requested give 13, then 12 on the next pass.
                                        if (dAvgQtyToRun < dTmpTotal)
                                            dTmpTotal = dAvgQtyToRun == 0 ? dTmpTotal : dAvgQtyToRun;

                                        // This window's duration includes teardown, but the
                                        // fCapValue stored below counts only setup and run time.
                                        dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + dTeardowntime + (dRunQty * dTmpTotal), iCal, ref bShiftGreenSlot, iCompanyId);
                                        iTmpN++;
                                    }
                                    // Unless the gap was abandoned, one piece with the fitted
                                    // quantity is added. When bFullAllot is false, it is returned.
                                    if (!(bSearchAllottment1))
                                    {
                                        TimeData xOle = new TimeData();
                                        xOle.dtStart = dtStart; xOle.dtEnd = dtReverse; xOle.dtEndMat = dtReverse + dtCooldown;
                                        xOle.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTmpTotal);
                                        xOle.fCapValue = dSetupTime + (dRunQty * dTmpTotal);
                                        arrTimeData.Add(xOle);
                                        if (!bFullAllot)
                                        {
                                            objAllotment.arrTimeData = arrTimeData;
                                            objAloc.arrData = new AllocationData[] { objAllotment };
                                            Allocations.Add(objAloc);
                                            return objAllotment;
                                        }
                                    }
                                }
                                else if ((dtStart < NextWorkCenter.dtEnd) && (dtStart > NextWorkCenter.dtStart))
                                {
                                    dtReverse = NextWorkCenter.dtEnd;
                                }
                                else if ((NextWorkCenter.dtStart < dtStart) && (NextWorkCenter.dtEnd < dtReverse))
                                {
                                    dtReverse = NextWorkCenter.dtStart;
                                }
                                // On the last pair, whatever dTotal does not yet cover is placed
                                // before the earliest slot. It ends at the earlier of the limit
                                // and that slot's start, less the cooldown.
                                if (m == 1)
                                {
                                    dtReverse = ((dtMaxFinish < NextWorkCenter.dtStart ? dtMaxFinish : NextWorkCenter.dtStart) - dtCooldown);

                                    double dLastExecTime = 0;
                                    dLastExecTime = dSetupTime + dTeardowntime + (dRunQty * dMinQty);
                                    // span12 approximates the minimum job length. Convert.ToInt32
                                    // rounds the fractional hour to 0 or 1 before multiplying by
                                    // 60, with halves rounding to even. So 2.25 h and 2.5 h both
                                    // become 2 h, while 2.75 h becomes 2 h 60 min, which is 3 h.
                                    TimeSpan span12 = new TimeSpan(Convert.ToInt32(Math.Floor(dLastExecTime)), Convert.ToInt32(dLastExecTime - Math.Floor(dLastExecTime)) * 60, 0);
                                    FDateTime dtShiftStartTime = objCal.GetShiftStartTime(dtReverse, iWorkCenter, iCal, iCompanyId);
                                    // If the minimum job would start before the shift containing
                                    // the end, the end moves to that shift's start, and the
                                    // remainder is built backwards from there.
                                    if ((dtReverse - span12) < dtShiftStartTime)
                                        dtReverse = dtShiftStartTime;

                                    // The remainder dTotalQty - dTotal is scheduled with setup,
                                    // teardown and run time. For example, 12 units with 5 already
                                    // counted schedules 7 units here, after which dTotal becomes
                                    // dTotalQty.
                                    dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + dTeardowntime + (dRunQty * (dTotalQty - dTotal)), iCal, ref bShiftGreenSlot, iCompanyId);
                                    cole = new TimeData();
                                    cole.dtStart = dtStart; cole.dtEnd = dtReverse; cole.dtEndMat = dtReverse + dtCooldown;
                                    cole.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal((dTotalQty - dTotal));
                                    cole.fCapValue = dSetupTime + dTeardowntime + (dRunQty * (dTotalQty - dTotal));
                                    arrTimeData.Add(cole);

                                    dTotal = dTotalQty;

                                    // When bFullAllot is false, refinement as above may replace
                                    // the remainder piece before it is returned. With bFullAllot
                                    // set, the pair loop ends, since m == 1 is its last pass, and
                                    // the scan continues with the next older Allocations entry.
                                    if (!bFullAllot)
                                    {
                                        if (bShiftPriority && bShiftGreenSlot)
                                        {
                                            double dTmpTotalQty = dTotalQty;
                                            int iTmpInc = 0;
                                            while ((bShiftGreenSlot == true) && (dTmpTotalQty > 0))
                                            {
                                                dtStart = objCal.BackwardSchedule(iWorkCenter, ref dtReverse, dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty), iCal, ref bShiftGreenSlot, iCompanyId);

                                                if (bShiftGreenSlot)
                                                {
                                                    FDateTime[] dtShiftTimes = objCal.GetShiftStartTimeAndEndTimesForReverse(dtReverse, iWorkCenter, iCal);

                                                    TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimes[1].DateTime) - objCal.GetTimeSpan(dtShiftTimes[0].DateTime)).Duration());
                                                    double dShiftDurationInHours = tDifference.TotalHours;
                                                    if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                                        || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                                    {
                                                        dtReverse = dtReverse.Add(-1, AddDateTime.Minutes);
                                                        continue;
                                                    }

                                                    double dTempAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                                    if (iTmpInc > 0)
                                                        dTempAvgQtyToRun = dTempAvgQtyToRun - iTmpInc;
                                                    if (dTempAvgQtyToRun <= 0)
                                                        break;

                                                    if (dTempAvgQtyToRun < dTmpTotalQty)
                                                        dTmpTotalQty = dTempAvgQtyToRun;

                                                    iTmpInc++;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            cole.dtStart = dtStart; cole.dtEnd = dtReverse; cole.dtEndMat = dtReverse + dtCooldown;
                                            cole.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTmpTotalQty);
                                            cole.fCapValue = dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty);

                                            arrTimeData[arrTimeData.Count - 1] = cole;
                                        }
                                        objAllotment.arrTimeData = arrTimeData;
                                        objAloc.arrData = new AllocationData[] { objAllotment };
                                        Allocations.Add(objAloc);
                                        return objAllotment;
                                    }
                                }
                            }
                        }
                    }
                }
                // Moves on to the next older Allocations entry.
                i--;
            }

            // Fallback used when no entry for this work center with data was seen. The whole
            // quantity is scheduled in one piece ending one cooldown before the finish limit,
            // which here has only been moved by the gap.
            if ((Allocations.Count == 0 || !bSearchAllotment))
            {
                TimeData elose = new TimeData();
                elose.dtEnd = dtMaxFinish - dtCooldown;
                elose.dtStart = objCal.BackwardSchedule(iWorkCenter, ref elose.dtEnd, dSetupTime + dTeardowntime + (dTotalQty * dRunQty), iCal, ref bShiftGreenSlot, iCompanyId);
                elose.dtEndMat = elose.dtEnd + dtCooldown;
                elose.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotalQty);
                elose.fCapValue = dSetupTime + dTeardowntime + (dTotalQty * dRunQty);
                arrTimeData.Add(elose);
                // Refinement and the early return happen only when bFullAllot is false and both
                // shift-priority conditions hold. Otherwise the piece is returned by the common
                // exit below.
                if (!bFullAllot && bShiftPriority && bShiftGreenSlot)
                {
                    if (bShiftPriority && bShiftGreenSlot)
                    {
                        double dTmpTotalQty = dTotalQty;
                        int iTmpInc = 0;
                        while ((bShiftGreenSlot == true) && (dTmpTotalQty > 0))
                        {
                            elose.dtStart = objCal.BackwardSchedule(iWorkCenter, ref elose.dtEnd, dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty), iCal, ref bShiftGreenSlot, iCompanyId);

                            if (bShiftGreenSlot)
                            {
                                FDateTime[] dtShiftTimes = objCal.GetShiftStartTimeAndEndTimesForReverse(elose.dtEnd, iWorkCenter, iCal);

                                TimeSpan tDifference = ((objCal.GetTimeSpan(dtShiftTimes[1].DateTime) - objCal.GetTimeSpan(dtShiftTimes[0].DateTime)).Duration());
                                double dShiftDurationInHours = tDifference.TotalHours;
                                if ((dShiftDurationInHours <= 0 || dShiftDurationInHours < dSetupTime || dShiftDurationInHours < dRunQty)
                                    || ((dShiftDurationInHours - dSetupTime) < dRunQty))
                                {
                                    elose.dtEnd = elose.dtEnd.Add(-1, AddDateTime.Minutes);
                                    continue;
                                }

                                double dTempAvgQtyToRun = Math.Floor((dShiftDurationInHours - (dSetupTime + dTeardowntime)) / dRunQty);
                                if (iTmpInc > 0)
                                    dTempAvgQtyToRun = dTempAvgQtyToRun - iTmpInc;
                                if (dTempAvgQtyToRun <= 0)
                                    break;

                                if (dTempAvgQtyToRun < dTmpTotalQty)
                                    dTmpTotalQty = dTempAvgQtyToRun;

                                iTmpInc++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        elose.dtEndMat = elose.dtEnd + dtCooldown;
                        elose.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTmpTotalQty);
                        elose.fCapValue = dSetupTime + dTeardowntime + (dRunQty * dTmpTotalQty);

                        arrTimeData[arrTimeData.Count - 1] = elose;
                    }
                    objAllotment.arrTimeData = arrTimeData;
                    objAloc.arrData = new AllocationData[] { objAllotment };
                    Allocations.Add(objAloc);
                    return objAllotment;
                }
            }
            // Common exit, reached after a bFullAllot break or fall-through, or from the fallback
            // without refinement. The gathered pieces are wrapped, Data is replaced by a new empty
            // list, and the entry is appended to Allocations.
            objAllotment.arrTimeData = arrTimeData;
            objAloc.Data = new List<AllocationData>();
            objAloc.arrData = new AllocationData[] { objAllotment };
            Allocations.Add(objAloc);
            return objAllotment;
        }
    }
}
