/*
 * Plans one allocation slot for a work center so that it finishes by a latest time, working
 * backward on the calendar and fitting the slot among the work center's existing slots. Usage
 * hours and material usage hours come from the capacity list, and their difference becomes a
 * cooldown that separates each slot's end from its material end; the cooldown is also handed back
 * through dCooldown. The shared Allocations list is walked from the last entry back, and the first
 * entry for the work center that holds slots decides where the new slot goes: after the existing
 * slots, before them, or into a gap found by stepping backward over neighbouring slots. Each
 * candidate start comes from SchedulingCalendar.BackwardSchedule, and the value it leaves in its
 * ref argument becomes the slot end. If no entry holds slots, a new Allocations entry with a
 * single slot is appended. The created slot is both stored in Allocations and returned.
 */
using System;
using System.Collections.Generic;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Returns the slot already stored in Allocations. Reassigning the dtMaxFinish parameter
        /// does not reach the caller, while dCooldown is overwritten with the cooldown in hours.
        /// </summary>
        private global::DravaTra.DataStructs.AllocationData SearchForContinuousReverseSlot(int iWorkCenter, decimal dTotalQty, int iNode, int iCal, System.Collections.Generic.List<global::DravaTra.DataStructs.CapacitiesData> arrCapacities, Focus.Common.DataStructs.FDateTime dtMaxFinish, ref double dCooldown, double dGap, int iCompanyId)
        {
            //AP:61 Introduced a static hours planning mode. Planned output stays constant irrespective of how many hours are planned.
            //Earlier only Total no. of hours is static everywhere. Hours planned per day and  planned Output will vary according to the demand generated.
            double dUsage = 0;
            double dUsageMat = 0;
            int iAlloc = 0;
            global::DravaTra.DataStructs.AllocationData curSlot, prevSlot;
            bool bFound = false;
            Focus.Common.DataStructs.FDateTime dtSchStart;
            bool bAdjusted = false;
            global::DravaTra.DataStructs.AllocationData newSlot = new global::DravaTra.DataStructs.AllocationData();
            // A category 0 entry always overwrites both values, so the last such entry wins. A
            // category 1 entry only fills a value that is still zero, so it acts as a fallback
            // wherever it sits. Other categories are ignored. Example: [cat 1 usage 4, cat 0 usage
            // 2] gives 2, and [cat 0 usage 0, cat 1 usage 5] gives 5.
            foreach (global::DravaTra.DataStructs.CapacitiesData capacity in arrCapacities)
            {
                switch(capacity.iCategory) {
                    case 0:{
                            dUsage = capacity.dUsage;
                            dUsageMat = capacity.dUsageMat;
                            break;
                    }
                    case 1: {
                            dUsage = dUsage == 0 ? capacity.dUsage : dUsage;
                            dUsageMat = dUsageMat == 0 ? capacity.dUsageMat : dUsageMat;
                            break;
                    }
                    case 2: {
                        break;
                    }
                    case 3: {
                        break;
                    }
                    case 4: {
                        break;
                    }
                    case 5: {
                        break;
                    }
                }
            }
            // Add the gap if the work center has a gap.
            if (dGap > 0)
            {
                // Hours become ticks through 3,600,000 ms per hour times 10,000 ticks per ms. With
                // usage 3 and gap 1 the latest finish moves 2 hours later. A gap larger than the
                // usage gives a negative span and moves it earlier.
                TimeSpan dt = new TimeSpan(Convert.ToInt64((dUsage - dGap) * 60 * 60 * 1000 * 10000));
                dtMaxFinish += dt;
            }
            // Material usage beyond plain usage is the cooldown. With usage 2 and material usage 3
            // it is 1 hour, so a slot ends 1 hour before its target and dtEndMat lands back on the
            // target. A material usage below the usage gives a negative cooldown.
            dCooldown = dUsageMat - dUsage;
            long ticks = System.Convert.ToInt64(dCooldown * 60 * 60 * 1000 * 10000);
            TimeSpan cooldown = new TimeSpan(ticks);
            TimeSpan ts = new TimeSpan(Convert.ToInt32(dUsage), Convert.ToInt32(dUsage - Math.Floor(dUsage)) * 60, 0);
            // This one calendar instance serves every backward-scheduling call below.
            SchedulingCalendar sc = new SchedulingCalendar(iCompanyId, iCal);
            // Because the walk starts at the end, the last entry for this work center that holds
            // slots is the one used when several entries share the work center.
            for (iAlloc=Allocations.Count-1;iAlloc>=0;iAlloc--)
            {
                global::DravaTra.DataStructs.Allocations alLocation = Allocations[iAlloc];
                if (alLocation.iWorkCenter == iWorkCenter)
                {
                    // Entries with null or empty Data are skipped and do not set bFound, so the
                    // fallback below can still add a new entry.
                    if (alLocation.Data != null && alLocation.Data.Count > 0)
                    {
                        bFound = true;
                        if (alLocation.Data.Count == 1)
                        {
                            curSlot = alLocation.Data[0];
                            // If the target finish falls inside the only existing slot, it is
                            // pulled back to that slot's start so the new work is planned ahead of
                            // it.
                            if (dtMaxFinish >= curSlot.arrTimeData[0].dtStart && dtMaxFinish <= curSlot.arrTimeData[0].dtEnd) dtMaxFinish = curSlot.arrTimeData[0].dtStart;
                            Focus.Common.DataStructs.FDateTime start = dtMaxFinish - cooldown;    //25 Nov 2005
                            // BackwardSchedule takes start by ref and returns the start of dUsage
                            // hours counted backward on the calendar. The value left in start
                            // after the call is used as the slot end.
                            dtSchStart = sc.BackwardSchedule(iWorkCenter, ref start, dUsage, iCal, ref bAdjusted, iCompanyId);
                            // The planned slot is kept as is if it starts at or after the existing
                            // slot's end, or if both its start and end lie at or before the
                            // existing slot's start. Any other result overlaps the existing slot
                            // and is rebuilt below.
                            if (dtSchStart >= curSlot.arrTimeData[0].dtEnd || (dtSchStart < curSlot.arrTimeData[0].dtStart && start <= curSlot.arrTimeData[0].dtStart))
                            {
                                newSlot = new global::DravaTra.DataStructs.AllocationData();
                                newSlot.arrTimeData.Add(new DravaTra.DataStructs.TimeData());
                                newSlot.iWorkCenter = iWorkCenter;
                                newSlot.arrTimeData[0].dtStart = dtSchStart;
                                newSlot.arrTimeData[0].dtEnd = start;
                                // In static-hours mode the planned quantity field is used instead
                                // of the demanded total.
                                newSlot.arrTimeData[0].fQty = this.m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : dTotalQty;
                                newSlot.arrTimeData[0].fCapValue = dUsage;
                                newSlot.arrTimeData[0].dtEndMat = newSlot.arrTimeData[0].dtEnd + cooldown;    //25 Nov 2005
                                newSlot.iScheduleId = 0;
                                newSlot.iNode = iNode;
                                // A slot kept where planned goes to the front of the list.
                                Allocations[iAlloc].Data.Insert(0, newSlot);
                                return newSlot;
                            }
                            else
                            {
                                newSlot = new global::DravaTra.DataStructs.AllocationData();
                                newSlot.arrTimeData.Add(new DravaTra.DataStructs.TimeData());
                                newSlot.iWorkCenter = iWorkCenter;
                                newSlot.arrTimeData[0].fQty = this.m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : dTotalQty;
                                newSlot.arrTimeData[0].fCapValue = dUsage;
                                // In the overlap case the slot is made to end one cooldown before
                                // the existing slot starts, so its material end meets that start.
                                // Example: existing start 08:00 with a 1 hour cooldown gives an
                                // end of 07:00.
                                newSlot.arrTimeData[0].dtEnd = curSlot.arrTimeData[0].dtStart - cooldown;    //25 Nov 2005
                                newSlot.arrTimeData[0].dtStart = sc.BackwardSchedule(iWorkCenter, ref newSlot.arrTimeData[0].dtEnd, dUsage, iCal, ref bAdjusted, iCompanyId);
                                newSlot.arrTimeData[0].dtEndMat = newSlot.arrTimeData[0].dtEnd + cooldown;    //25 Nov 2005
                                newSlot.iScheduleId = 0;
                                newSlot.iNode = iNode;
                                newSlot.iWorkCenter = iWorkCenter;
                                // In this branch the slot is appended at the end of the list
                                // rather than inserted at the front.
                                Allocations[iAlloc].Data.Add(newSlot);
                                return newSlot;
                            }
                        }
                        else if (alLocation.Data.Count > 1)
                        {
                            // With several slots, the last element's final end and the first
                            // element's start mark the span that is tested against the target
                            // finish.
                            curSlot = alLocation.Data[alLocation.Data.Count - 1];
                            prevSlot = alLocation.Data[0];
                            if (dtMaxFinish > curSlot.arrTimeData[curSlot.arrTimeData.Count - 1].dtEnd || dtMaxFinish < prevSlot.arrTimeData[0].dtStart)
                            {
                                Focus.Common.DataStructs.FDateTime start = dtMaxFinish - cooldown;    //25 Nov 2005
                                dtSchStart = sc.BackwardSchedule(iWorkCenter, ref start, dUsage, iCal, ref bAdjusted, iCompanyId);
                                // When the target lies after the span, the slot is accepted only
                                // if its calendar start is not earlier than that end. Otherwise
                                // control falls through to the gap search below.
                                if (dtMaxFinish > curSlot.arrTimeData[curSlot.arrTimeData.Count - 1].dtEnd)
                                {
                                    if (dtSchStart >= curSlot.arrTimeData[curSlot.arrTimeData.Count - 1].dtEnd)
                                    {
                                        newSlot = new global::DravaTra.DataStructs.AllocationData();
                                        newSlot.arrTimeData.Add(new DravaTra.DataStructs.TimeData());
                                        newSlot.arrTimeData[0].dtStart = dtSchStart;
                                        newSlot.arrTimeData[0].dtEnd = start;
                                        newSlot.arrTimeData[0].dtEndMat = start + cooldown;    //25 Nov 2005
                                        newSlot.arrTimeData[0].fQty = this.m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : dTotalQty;
                                        newSlot.arrTimeData[0].fCapValue = dUsage;
                                        newSlot.iScheduleId = 0;
                                        newSlot.iWorkCenter = iWorkCenter;
                                        newSlot.iNode = iNode;
                                        Allocations[iAlloc].Data.Insert(0, newSlot);
                                        return newSlot;
                                    }
                                }
                                else
                                {
                                    // When the target lies before the span, the planned slot is
                                    // inserted at the front without an overlap check.
                                    newSlot = new global::DravaTra.DataStructs.AllocationData();
                                    newSlot.arrTimeData.Add(new DravaTra.DataStructs.TimeData());
                                    newSlot.arrTimeData[0].fQty = this.m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : dTotalQty;
                                    newSlot.arrTimeData[0].fCapValue = dUsage;
                                    newSlot.arrTimeData[0].dtStart = dtSchStart;
                                    newSlot.arrTimeData[0].dtEnd = start;
                                    newSlot.arrTimeData[0].dtEndMat = start + cooldown;    //25 Nov 2005
                                    newSlot.iScheduleId = 0;
                                    newSlot.iWorkCenter = iWorkCenter;
                                    newSlot.iNode = iNode;
                                    Allocations[iAlloc].Data.Insert(0, newSlot);
                                    return newSlot;
                                }
                            }
                            // The gap search steps from the last pair of neighbours toward the
                            // front, with curSlot at iSlot and prevSlot at iSlot - 1.
                            for (int iSlot = alLocation.Data.Count - 1;iSlot>0;iSlot--)
                            {
                                curSlot = alLocation.Data[iSlot];
                                prevSlot = alLocation.Data[iSlot - 1];
                                TimeSpan difference = prevSlot.arrTimeData[0].dtStart - curSlot.arrTimeData[curSlot.arrTimeData.Count-1].dtEnd;
                                

                                // The slot is planned to end one cooldown before the earlier of
                                // the target finish and curSlot's start. Example: target 10:00,
                                // curSlot start 08:00 and cooldown 1 hour give an end of 07:00.
                                Focus.Common.DataStructs.FDateTime start = dtMaxFinish < curSlot.arrTimeData[0].dtStart ? (dtMaxFinish - cooldown) : curSlot.arrTimeData[0].dtStart - cooldown;    //25 Nov 2005
                                dtSchStart = sc.BackwardSchedule(iWorkCenter,ref start,dUsage,iCal,ref bAdjusted, iCompanyId);
                                // The slot fits the gap when its calendar start is not earlier
                                // than prevSlot's last end. It is then inserted between the two
                                // neighbours at index iSlot.
                                if (dtSchStart >= prevSlot.arrTimeData[prevSlot.arrTimeData.Count-1].dtEnd)
                                {
                                    newSlot = new global::DravaTra.DataStructs.AllocationData();
                                    newSlot.arrTimeData.Add(new DravaTra.DataStructs.TimeData());
                                    newSlot.arrTimeData[0].dtStart = dtSchStart;
                                    newSlot.arrTimeData[0].dtEnd = start;
                                    newSlot.arrTimeData[0].dtEndMat = start + cooldown;    //25 Nov 2005
                                    newSlot.arrTimeData[0].fQty = this.m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : dTotalQty;
                                    newSlot.arrTimeData[0].fCapValue = dUsage;
                                    newSlot.iScheduleId = 0;
                                    newSlot.iNode = iNode;
                                    newSlot.iWorkCenter = iWorkCenter;
                                    Allocations[iAlloc].Data.Insert(iSlot,newSlot);
                                    return newSlot;
                                }
                                else if (iSlot == 1)
                                {
                                    // If the front pair is reached without a fit, the slot is
                                    // planned against prevSlot's start instead and inserted at
                                    // index 1 without further checks. As a result, a work center
                                    // with two or more slots always gets a slot by this point.
                                    start = dtMaxFinish < prevSlot.arrTimeData[0].dtStart ? (dtMaxFinish - cooldown) : prevSlot.arrTimeData[0].dtStart - cooldown;    //25 Nov 2005
                                    dtSchStart = sc.BackwardSchedule(iWorkCenter, ref start, dUsage, iCal, ref bAdjusted, iCompanyId);
                                    newSlot = new global::DravaTra.DataStructs.AllocationData();
                                    newSlot.arrTimeData.Add(new DravaTra.DataStructs.TimeData());
                                    newSlot.arrTimeData[0].dtStart = dtSchStart;
                                    newSlot.arrTimeData[0].dtEnd = start;
                                    newSlot.arrTimeData[0].dtEndMat = start + cooldown;    //25 Nov 2005
                                    newSlot.arrTimeData[0].fQty = this.m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : dTotalQty;
                                    newSlot.arrTimeData[0].fCapValue = dUsage; 
                                    newSlot.iScheduleId = 0;
                                    newSlot.iNode = iNode;
                                    newSlot.iWorkCenter = iWorkCenter;
                                    Allocations[iAlloc].Data.Insert(iSlot, newSlot);
                                    return newSlot;
                                }
                                
                            }
                        }
                    }
                }
            }
            // This point is reached when no entry for the work center holds slots. A new entry
            // holding one slot, planned back from the target finish, is appended to Allocations.
            if (Allocations.Count == 0 || !bFound)
            {
                global::DravaTra.DataStructs.Allocations location = new global::DravaTra.DataStructs.Allocations();
                location.iWorkCenter = iWorkCenter;
                location.Data = new System.Collections.Generic.List<global::DravaTra.DataStructs.AllocationData>();
                newSlot = new global::DravaTra.DataStructs.AllocationData();
                newSlot.arrTimeData.Add(new DravaTra.DataStructs.TimeData());
                // The cooldown is taken off the target finish first, so that the slot's material
                // end, which is its end plus the cooldown, can meet the target.
                Focus.Common.DataStructs.FDateTime start = dtMaxFinish - cooldown;    //25 Nov 2005
                newSlot.arrTimeData[0].dtStart = sc.BackwardSchedule(iWorkCenter, ref start, dUsage, iCal, ref bAdjusted, iCompanyId);
                newSlot.arrTimeData[0].fQty = this.m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : dTotalQty;
                newSlot.arrTimeData[0].fCapValue = dUsage;
                newSlot.arrTimeData[0].dtEnd = start;
                newSlot.arrTimeData[0].dtEndMat = start + cooldown;    //25 Nov 2005
                newSlot.iScheduleId = 0;
                newSlot.iNode = iNode;
                newSlot.iWorkCenter = iWorkCenter;
                location.Data.Add(newSlot);
                Allocations.Add(location);
                return newSlot;
            }
            return null;
        }
    }
}
