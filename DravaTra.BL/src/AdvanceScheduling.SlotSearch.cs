/*
 * Finds a time window on one work center for a run of a given quantity and records it as a
 * booking. Setup, per-unit, teardown, minimum-quantity and usage figures are read from the
 * capacity rows. The booked intervals of the work center are then gathered from the shared
 * Allocations list. The run is tried in the gap before the earliest booking, around a single
 * booking, after the latest booking, or in the gaps between consecutive bookings. If the work
 * center has no booked data, it is scheduled straight from the requested start. A
 * SchedulingCalendar turns hours into end times, and each returned booking is appended to
 * Allocations as a new entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Common.BL;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;


namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {

        /// <summary>
        /// Returns the AllocationData of one booking. Its arrTimeData holds the interval, material
        /// end time, quantity and capacity hours, and dCooldown is written back to the caller as
        /// the gap between material usage and machine usage in hours. When bFullAllot is false and
        /// bShiftPriority is set, a run that overflows its shift may be booked with a smaller
        /// quantity than dTotalQty.
        /// </summary>
        private AllocationData SearchForSlot(int iWorkCenter, double dTotalQty, bool bFullAllot,
                                           int iNode, int iCal, List<CapacitiesData> arrCapacities, FDateTime dtStartAfter, 
                                           ref double dCooldown,  double dGap, int iCompanyId)
        {
            
            double d = 0, g = 0, h = 0, i = 0, j = 0, m = 0, p = 0; // d-usage, g-usage mat, h-time per unit, i-setup, j-min qty, m-qty alloted, p - teardown
            int iIndex = 0;

            // The object returned to the caller. The same instance is also wrapped in obj and
            // appended to Allocations, so the caller and the shared list hold it together.
            AllocationData data =new AllocationData();
            data.iNode = iNode; data.iWorkCenter = iWorkCenter;
            List<TimeData> arrData = new List<TimeData>();

            TimeSlots t, tNext; bool bAllocated = false;            
            // MinValue placeholders; every path assigns dtStart from ForwardSchedule before it is
            // read.
            FDateTime dtStart = new FDateTime (CalendarType.Gregorian).MinValue; 
            FDateTime dtNext = new FDateTime(CalendarType.Gregorian).MinValue;
            bool flowOver=false;           
            // The new Allocations entry that is appended on every return path. Its Data list is
            // left empty and the result is stored in arrData.
            Allocations obj = new Allocations();
            obj.iWorkCenter = iWorkCenter;
            obj.Data = new List<AllocationData>();
            obj.iCalId = iCal;
            
            // Category 0 overwrites all six figures, while category 1 only fills usage figures
            // that are still zero. Order therefore matters: rows [machine dUsage 2, main dUsage 0]
            // leave d at 0, and rows [main dUsage 0, machine dUsage 2] leave d at 2. With no
            // category 0 row, h, i, j and p stay 0.
            foreach (CapacitiesData r in arrCapacities)
            {
                switch (r.iCategory)
                {
                    case 0: // main props
                        d = r.dUsage; 
                        g = r.dUsageMat;
                        h = r.dSingleTime; 
                        i = r.dSetupTime; 
                        // A minimum quantity of 0 is read as 1, so the minimum-run checks further
                        // down always cover at least one unit when a category 0 row exists.
                        j = r.dMinQty == 0 ? 1 : r.dMinQty;
                        p = r.dTeardownTime;
                        break;
                    case 1: // Machine
                        d = d == 0 ? r.dUsage : d; 
                        g = g == 0 ? r.dUsageMat : g;                        
                        break;
                    case 2: // resource
                        break;
                    case 3: // resource group
                        break;
                    case 4: // other
                        break;
                    case 5: // wc resource
                        break;
                }
            }
            
            // The cooldown is the material usage minus the machine usage in hours, for example g =
            // 3 and d = 2 gives 1 hour. It is negative when g < d, and then dtEndMat falls before
            // dtEnd.
            dCooldown = g - d;

            // Hours become ticks, since one millisecond is 10,000 ticks: 1 hour × 3,600,000 ms ×
            // 10,000 = 36,000,000,000 ticks.
            long lCooldown = (long)(dCooldown * 60 * 60 * 1000 * 10000);
            TimeSpan tsCooldown = new TimeSpan(lCooldown);
            TimeSpan tsd = new TimeSpan(Convert.ToInt32(d), (int)(d - Math.Floor(d)) * 60, 0);

            // One calendar per call, bound to the company and calendar id. Every ForwardSchedule
            // and shift lookup below goes through it.
            SchedulingCalendar cal = new SchedulingCalendar(iCompanyId, iCal);

            iIndex = 0;  
            
            // Walks the shared Allocations list by index and skips entries of other work centers.
            // Appending to the list happens only just before a return, so the walk never sees its
            // own addition.
            while (iIndex < Allocations.Count) 
            {
                Allocations dataNew = Allocations[iIndex];

                if (dataNew.iWorkCenter!=iWorkCenter)
                    { iIndex++; continue; }
                
                List<TimeSlots> TimeSlotsColl = new List<TimeSlots>();                
                
                // The first entry of this work center that has data triggers a gather across all
                // of its entries with non-null Data. The branches below decide the booking from
                // that combined set.
                if (dataNew.Data!=null && dataNew.Data.Count>0)
                {
                    bAllocated = true;
                    TimeSlots ts;
                    // Each AllocationData contributes one TimeSlots per TimeData interval, tagged
                    // with its schedule id.
                    foreach (Allocations aw in Allocations.Where(a => a.iWorkCenter == iWorkCenter && a.Data != null))
                    {
                    dataNew = aw;
                    for(int i1=0;i1<dataNew.Data.Count;i1++)
                    {
                        for (int j1 = 0; j1 < dataNew.Data[i1].arrTimeData.Count; j1++)
                        {                            
                            ts = new TimeSlots(); ts.iScheduleId = dataNew.Data[i1].iScheduleId;
                            ts.dtStart = dataNew.Data[i1].arrTimeData[j1].dtStart;
                            ts.dtEnd= dataNew.Data[i1].arrTimeData[j1].dtEnd;
                            TimeSlotsColl.Add(ts);
                        }
                    }
                    
                    }
                    // The branches treat index 0 as the earliest booking and the last index as the
                    // latest. The order TimeSlots compares by must therefore follow start time.
                    TimeSlotsColl.Sort();

                    t = TimeSlotsColl[0];                    
                    // Schedules the whole run of setup + teardown + per-unit × quantity hours, for
                    // example 1 + 0.5 + 0.25 × 20 = 6.5 hours. The returned value is the end.
                    // dtStartAfter is passed by ref, and the value ForwardSchedule leaves there is
                    // what the branches record as the start. flowOver comes back through ref and
                    // drives the splitting loops.
                    dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (h * dTotalQty), iCal, ref flowOver,iCompanyId);
     
                    // If the whole run ends no later than the earliest booking starts, the run
                    // fits entirely in the gap before it.
                    if (dtStart <= t.dtStart)
                    {
                        // → First, accommodate within that gap
                        TimeData ttemp = new TimeData();
                        ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                        ttemp.dtEndMat = ttemp.dtEnd + tsCooldown;
                        // With m_bStaticHrs set, the quantity recorded is dPlannedQty instead of
                        // the quantity scheduled. The capacity hours still follow the scheduled
                        // quantity.
                        ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotalQty);
                        ttemp.fCapValue = i + p + (h * dTotalQty);
                        // m records the quantity already placed. Only this branch and the one
                        // after the latest booking set it, and both return.
                        m = dTotalQty;
                        arrData.Add(ttemp);
                        // Splitting runs only when partial allotment is allowed, shift priority is
                        // on, and the full run overflowed. Otherwise the single interval recorded
                        // above is returned as it is.
                        if(!bFullAllot && bShiftPriority && flowOver)
                        {
                            double dBookQty = dTotalQty;
                            int z = 0;
                            // Each pass looks at the shift at dtStartAfter and either skips it or
                            // books as many units as fit. It stops once ForwardSchedule reports no
                            // overflow or nothing is left to book.
                            while(flowOver && dBookQty>0)
                            {
                                // Element 0 is the shift start and element 1 the shift end. A
                                // start that falls before the shift is moved up to the shift
                                // start.
                                FDateTime[] dtShiftStartAndEnd = cal.GetShiftStartTimeAndEndTimesForForward(dtStartAfter, iWorkCenter, iCal);
                                if (dtShiftStartAndEnd[0] > dtStartAfter)
                                    dtStartAfter = dtShiftStartAndEnd[0];
                                // If the earliest booking begins inside this shift, the usable
                                // window ends where that booking starts, so the run cannot overlap
                                // it.
                                if (t.dtStart > dtShiftStartAndEnd[0] && t.dtStart < dtShiftStartAndEnd[1])
                                {
                                    dtShiftStartAndEnd[1] = t.dtStart;
                                }

                                // Only the length of the window counts. Duration makes it positive
                                // whichever way the two calendar spans compare.
                                TimeSpan tsAvail = (cal.GetTimeSpan(dtShiftStartAndEnd[1].DateTime) - cal.GetTimeSpan(dtShiftStartAndEnd[0].DateTime)).Duration();
                                double dAvailHrs = tsAvail.TotalHours;
                                // The window cannot hold setup plus teardown plus one unit, so
                                // scheduling moves on to the next shift, or past the booking that ends the window.
                                if(dAvailHrs<=0 || dAvailHrs<i || dAvailHrs<h || dAvailHrs -(i+p) < h)
                                {
                                    //move to next day
                                    dtStartAfter = dtShiftStartAndEnd[1] < t.dtStart ? dtShiftStartAndEnd[1] : (t.dtEnd > dtShiftStartAndEnd[1] ? t.dtEnd : dtShiftStartAndEnd[1]);
                                }
                                else
                                {
                                    // Units that fit after setup and teardown, for example an
                                    // 8-hour window with i = 1, p = 0.5 and h = 0.5 gives
                                    // floor(6.5 / 0.5) = 13. z counts the earlier fits tried in
                                    // this stretch, so each retry after an overflow asks for one
                                    // unit fewer, such as 12 and then 11.
                                    double dFitQty=Math.Floor((dAvailHrs - (i+p)) / h);
                                    if(z>0) dFitQty-=z; 
                                    if(dFitQty<0)
                                    {
                                        // When the retries have run out, the search goes past this
                                        // window to the shift end, or to the end of the blocking
                                        // booking if that ends later. The retry count starts again
                                        // from zero.
                                        dtStartAfter = dtShiftStartAndEnd[1] < t.dtStart ? dtShiftStartAndEnd[1] : (t.dtEnd > dtShiftStartAndEnd[1] ? t.dtEnd : dtShiftStartAndEnd[1]);
                                        z = 0;
                                        continue;
                                    }
                                    // The booked quantity only shrinks. A fit of 0 keeps the
                                    // previous quantity rather than booking nothing.
                                    if(dFitQty<dBookQty) dBookQty = (dFitQty==0 ? dBookQty : dFitQty);
                                    dtStart =  cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (h * dBookQty), iCal, ref flowOver,iCompanyId);
                                    z++;
                                }
                            }
                            // The interval recorded before splitting is replaced by the reduced
                            // booking. dBookQty may now be below dTotalQty, and only that quantity
                            // is recorded.
                            ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                            ttemp.dtEndMat = dtStart + tsCooldown;
                            ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dBookQty);
                            ttemp.fCapValue = i + p + (h * dBookQty);
                            arrData[arrData.Count-1] = ttemp;
                        }
                        data.arrTimeData = arrData;
                        obj.arrData = new AllocationData[] { data };
                        Allocations.Add(obj);
                        return data;
                    }
                    else if (TimeSlotsColl.Count == 1 && dtStartAfter <= TimeSlotsColl[TimeSlotsColl.Count - 1].dtStart && dtStart > TimeSlotsColl[TimeSlotsColl.Count - 1].dtStart)
                    {
                        int z = 0;
                        // Given the outer condition, this holds only when the request starts
                        // exactly at the booking's start. The start then moves to the booking's
                        // end.
                        if (dtStartAfter>=TimeSlotsColl[TimeSlotsColl.Count -1].dtStart)
                        {
                            dtStartAfter = TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd > dtStartAfter ? TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd : dtStartAfter;
                        }
                        double dBookQty = dTotalQty;
                        TimeData ttemp;
                        // Forced to true so the loop runs at least once. Unlike the other
                        // branches, this splitting does not depend on bFullAllot or
                        // bShiftPriority.
                        flowOver = true;
                        while (flowOver && dBookQty > 0)
                        {
                            FDateTime[] dtShiftStartAndEnd = cal.GetShiftStartTimeAndEndTimesForForward(dtStartAfter, iWorkCenter, iCal);
                            if (dtShiftStartAndEnd[0] > dtStartAfter)
                                dtStartAfter = dtShiftStartAndEnd[0];
                            // When the booking starts inside the shift, the window becomes
                            // dtStartAfter up to the booking's start.
                            if (dtShiftStartAndEnd[1] > TimeSlotsColl[TimeSlotsColl.Count - 1].dtStart && TimeSlotsColl[TimeSlotsColl.Count - 1].dtStart > dtShiftStartAndEnd[0])
                            {
                                dtShiftStartAndEnd[1] = TimeSlotsColl[TimeSlotsColl.Count - 1].dtStart;
                                dtShiftStartAndEnd[0] = dtStartAfter;
                            }
                            TimeSpan tsAvail = (cal.GetTimeSpan(dtShiftStartAndEnd[1].DateTime) - cal.GetTimeSpan(dtShiftStartAndEnd[0].DateTime)).Duration();
                            double dAvailHrs = tsAvail.TotalHours;
                            if (dAvailHrs <= 0 || dAvailHrs < i || dAvailHrs < h || dAvailHrs - (i + p) < h)
                            {
                                //move to next day
                                dtShiftStartAndEnd = cal.GetShiftStartTimeAndEndTimesForForward(dtStartAfter, iWorkCenter, iCal);
                                // No unit fits, so the search restarts at the later of the
                                // booking's end and the shift end.
                                dtStartAfter = (TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd <= dtShiftStartAndEnd[1] ? dtShiftStartAndEnd[1] : TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd);
                            }
                            else
                            {
                                double dFitQty = Math.Floor((dAvailHrs - (i + p)) / h);

                                if (z > 0) dFitQty -= z;
                                if (dFitQty < 0)
                                {
                                    dtStartAfter = (TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd <= dtShiftStartAndEnd[1] ? dtShiftStartAndEnd[1] : TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd);
                                    z = 0;
                                    continue;
                                }
                                if (dFitQty < dBookQty) dBookQty = (dFitQty == 0 ? dBookQty : dFitQty);
                                dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (h * dBookQty), iCal, ref flowOver,iCompanyId);
                                z++;
                            }
                        }
                        // A fresh TimeData with the final split start, end and quantity is added.
                        // No unsplit interval was recorded on this path.
                        ttemp = new TimeData();
                        ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                        ttemp.dtEndMat = dtStart + tsCooldown;
                        ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dBookQty);
                        ttemp.fCapValue = i + p + (h * dBookQty);

                        arrData.Add(ttemp);
                        data.arrTimeData = arrData;
                        obj.arrData = new AllocationData[] { data };
                        Allocations.Add(obj);

                        return data;
                    }
                    else if (dtStartAfter >= TimeSlotsColl[TimeSlotsColl.Count - 1].dtStart)
                    {
                        // A start that falls inside the latest booking is pushed to its end.
                        if (dtStartAfter >= TimeSlotsColl[TimeSlotsColl.Count - 1].dtStart && dtStartAfter <= TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd)
                        {
                            dtStartAfter = TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd > dtStartAfter ? TimeSlotsColl[TimeSlotsColl.Count - 1].dtEnd : dtStartAfter;
                        }
                        // The minimum run is setup + teardown + per-unit × minimum quantity, for
                        // example 1 + 0.5 + 0.25 × 4 = 2.5 hours. It is then split into whole
                        // hours and minutes, giving 2 h 30 min.
                        double dSetupTimeTemp = i + p + (h * j);
                        TimeSpan tsSetupTimeTemp = new TimeSpan(Convert.ToInt32(Math.Floor(dSetupTimeTemp)), Convert.ToInt32((dSetupTimeTemp - Math.Floor(dSetupTimeTemp)) * 60), 0);
                        FDateTime shiftEndDummy = cal.GetShiftEndTime(dtStartAfter, iWorkCenter, iCal, iCompanyId);
                        // If even the minimum run would pass the end of the current shift, the
                        // start jumps to that shift end before scheduling.
                        if (dtStartAfter.Add(tsSetupTimeTemp) > shiftEndDummy)
                            dtStartAfter = shiftEndDummy;
                        dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (h * dTotalQty), iCal, ref flowOver,iCompanyId);
                        m = dTotalQty;

                        TimeData  ttemp = new TimeData();
                        ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                        ttemp.dtEndMat = dtStart + tsCooldown;
                        ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotalQty);
                        ttemp.fCapValue = i + p + (h * dTotalQty);
                        arrData.Add(ttemp);

                        // Same shift-by-shift reduction as in the first branch, except that no
                        // booking caps the window. A window with no room moves the start to the
                        // shift end.
                        if (!bFullAllot && bShiftPriority && flowOver)
                        {
                            double dBookQty = dTotalQty;
                            int z = 0;
                            while (flowOver && dBookQty > 0)
                            {
                                FDateTime[] dtShiftStartAndEnd = cal.GetShiftStartTimeAndEndTimesForForward(dtStartAfter, iWorkCenter, iCal);
                                if (dtShiftStartAndEnd[0] > dtStartAfter)
                                    dtStartAfter = dtShiftStartAndEnd[0];
                                TimeSpan tsAvail = (cal.GetTimeSpan(dtShiftStartAndEnd[1].DateTime) - cal.GetTimeSpan(dtShiftStartAndEnd[0].DateTime)).Duration();
                                double dAvailHrs = tsAvail.TotalHours;
                                if (dAvailHrs <= 0 || dAvailHrs < i || dAvailHrs < h || dAvailHrs - (i + p) < h)
                                {
                                    //move to next day
                                    dtStartAfter = dtShiftStartAndEnd[1];
                                }
                                else
                                {
                                    double dFitQty = Math.Floor((dAvailHrs - (i + p)) / h);
                                    if (z > 0) dFitQty -= z;
                                    if (dFitQty < 0)
                                    {
                                        dtStartAfter = dtShiftStartAndEnd[1];
                                        z = 0;
                                        continue;
                                    }
                                    if (dFitQty < dBookQty) dBookQty = (dFitQty == 0 ? dBookQty : dFitQty);
                                    dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (h * dBookQty), iCal, ref flowOver, iCompanyId);
                                    z++;
                                }
                            }
                            ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                            ttemp.dtEndMat = dtStart + tsCooldown;
                            ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dBookQty);
                            ttemp.fCapValue =  i + p + (h * dBookQty);
                            arrData[arrData.Count - 1] = ttemp;
                        }
                        data.arrTimeData = arrData;
                        obj.arrData = new AllocationData[] { data };
                        Allocations.Add(obj);

                        return data;
                    }
                    else
                    {
                        // The run goes in the first gap between consecutive bookings that holds
                        // it. Each pass starts no earlier than the end of booking i1.
                        for (int i1 = 0; i1 < TimeSlotsColl.Count - 1; i1++)
                        {

                            t = TimeSlotsColl[i1];
                            tNext = TimeSlotsColl[i1 + 1];
                            dtStartAfter = dtStartAfter > t.dtEnd ? dtStartAfter : t.dtEnd;
                            // GetSetupTime returns i unchanged, so setup is the same for every
                            // product pair.
                            double dSetupTime = GetSetupTime(0, 0, i);
                            // Only the minimum run of setup + teardown + minimum quantity is
                            // scheduled first. A gap qualifies if this run ends before the next
                            // booking starts.
                            dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, dSetupTime + p + (h * j), iCal, ref flowOver,iCompanyId);
                            dtNext = new FDateTime(CalendarType.Gregorian).MaxValue;
                            if (dtStart < tNext.dtStart)
                            {
                                int z = 0;
                                flowOver = true;
                                double dBookQty = dTotalQty;
                                bool bCountOverflow = false;
                                flowOver = true;
                                // The loop has no quantity condition. It ends on no overflow, or
                                // when the gap is rejected by a break.
                                while (flowOver)
                                {
                                    FDateTime[] dtShiftStartAndEnd = cal.GetShiftStartTimeAndEndTimesForForward(dtStartAfter, iWorkCenter, iCal);
                                    if (dtShiftStartAndEnd[0] > dtStartAfter)
                                        dtStartAfter = dtShiftStartAndEnd[0];
                                    // A shift that runs past the next booking is cut at that
                                    // booking's start. Its start becomes dtStartAfter, so only the
                                    // gap is measured.
                                    if (dtShiftStartAndEnd[1] > tNext.dtStart)
                                    {
                                        dtShiftStartAndEnd[1] = tNext.dtStart;
                                        dtShiftStartAndEnd[0] = dtStartAfter;
                                    }
                                    TimeSpan tsAvail = (cal.GetTimeSpan(dtShiftStartAndEnd[1].DateTime) - cal.GetTimeSpan(dtShiftStartAndEnd[0].DateTime)).Duration();
                                    double dAvailHrs = tsAvail.TotalHours;
                                    // The gap cannot hold setup, teardown and one unit. The gap is
                                    // given up, the start moves past the next booking, and the
                                    // outer loop tries the following pair.
                                    if (dAvailHrs <= 0 || dAvailHrs < i || dAvailHrs < h || dAvailHrs - (i + p) < h)
                                    {
                                        //move to next day
                                        dtStartAfter = tNext.dtEnd;
                                        bCountOverflow = true;
                                        break;
                                    }
                                    else
                                    {
                                        double dFitQty = Math.Floor((dAvailHrs - (i + p)) / h);
                                        if (z > 0) dFitQty -= z;
                                        if (dFitQty < 0)
                                        {
                                            dtStartAfter = tNext.dtEnd;
                                            bCountOverflow = true;
                                            break;
                                        }
                                        if (dFitQty < dBookQty) dBookQty = (dFitQty == 0 ? dBookQty : dFitQty);
                                        dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (h * dBookQty), iCal, ref flowOver,iCompanyId);
                                        z++;
                                    }
                                }

                                // Only a gap where the split run fit without rejection is booked
                                // and returned. A rejected gap falls through to the check for the
                                // last pair.
                                if(!bCountOverflow)
                                {
                                    TimeData ttemp = new TimeData();
                                    ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                                    ttemp.dtEndMat = dtStart + tsCooldown;
                                    ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dBookQty);
                                    ttemp.fCapValue = i + p + (h * dBookQty);
                                    arrData.Add(ttemp);
                                    data.arrTimeData = arrData;
                                    obj.arrData = new AllocationData[] { data };
                                    Allocations.Add(obj);

                                    return data;
                                }
                            }
                            // On the last pair with no gap taken, the run is placed after the
                            // final booking, with the same shift-end check for the minimum run as
                            // the branch after the latest booking.
                            if (i1 == TimeSlotsColl.Count - 2)
                            {
                                if (dtStartAfter < tNext.dtEnd)
                                    dtStartAfter = tNext.dtEnd;
                                dSetupTime = GetSetupTime(0, 0, i);

                                double dSetupTimeTemp = dSetupTime + p + (h * j);
                                TimeSpan tsSetupTimeTemp = new TimeSpan(Convert.ToInt32(Math.Floor(dSetupTimeTemp)), Convert.ToInt32((dSetupTimeTemp - Math.Floor(dSetupTimeTemp)) * 60), 0);
                                FDateTime shiftEndDummy = cal.GetShiftEndTime(dtStartAfter, iWorkCenter, iCal, iCompanyId);
                                if (dtStartAfter.Add(tsSetupTimeTemp) > shiftEndDummy)
                                    dtStartAfter= shiftEndDummy;

                                // m is still zero on this path, because the branches that set it
                                // return. The run therefore covers the full dTotalQty.
                                dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, dSetupTime + p + (h * (dTotalQty - m)), iCal, ref flowOver,iCompanyId);

                                TimeData ttemp = new TimeData();
                                ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                                ttemp.dtEndMat = dtStart + tsCooldown;
                                ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotalQty - m);
                                ttemp.fCapValue = dSetupTime + p + (h * (dTotalQty - m));
                                arrData.Add(ttemp);
                                m = 0;

                                // Same optional shift-by-shift reduction as above, replacing the
                                // interval just recorded.
                                if (!bFullAllot && bShiftPriority && flowOver)
                                {
                                    double dBookQty = dTotalQty;
                                    int z = 0;
                                    while (flowOver && dBookQty > 0)
                                    {
                                        FDateTime[] dtShiftStartAndEnd = cal.GetShiftStartTimeAndEndTimesForForward(dtStartAfter, iWorkCenter, iCal);
                                        if (dtShiftStartAndEnd[0] > dtStartAfter)
                                            dtStartAfter = dtShiftStartAndEnd[0];
                                        TimeSpan tsAvail = (cal.GetTimeSpan(dtShiftStartAndEnd[1].DateTime) - cal.GetTimeSpan(dtShiftStartAndEnd[0].DateTime)).Duration();
                                        double dAvailHrs = tsAvail.TotalHours;
                                        if (dAvailHrs <= 0 || dAvailHrs < i || dAvailHrs < h || dAvailHrs - (i + p) < h)
                                        {
                                            //move to next day
                                            dtStartAfter = dtShiftStartAndEnd[1];
                                        }
                                        else
                                        {
                                            double dFitQty = Math.Floor((dAvailHrs - (i + p)) / h);
                                            if (z > 0) dFitQty -= z;
                                            if (dFitQty < 0)
                                            {
                                                dtStartAfter = dtShiftStartAndEnd[1];
                                                z = 0;
                                                continue;
                                            }
                                            if (dFitQty < dBookQty) dBookQty = (dFitQty == 0 ? dBookQty : dFitQty);
                                            dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (h * dBookQty), iCal, ref flowOver, iCompanyId);
                                            z++;
                                        }
                                    }
                                    ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                                    ttemp.dtEndMat = dtStart + tsCooldown;
                                    ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dBookQty);
                                    ttemp.fCapValue = i + p + (h * dBookQty);
                                    arrData[arrData.Count - 1] = ttemp;
                                }
                                data.arrTimeData = arrData;
                                obj.arrData = new AllocationData[] { data };
                                Allocations.Add(obj);

                                return data;
                            }
                        }
                    }
                }

                iIndex++;
            }

            // Reached when the work center has no entry with data. The whole run is then scheduled
            // from the requested start.
            if (Allocations.Count == 0 || bAllocated == false)
            {
                Allocations obj1 = new Allocations();
                obj1.iWorkCenter = iWorkCenter;
                obj1.Data = new List<AllocationData>();
                FDateTime fd = new FDateTime(CalendarType.Gregorian).MinValue;

                TimeData ttemp = new TimeData();
                // The end must be computed first, because ForwardSchedule may move dtStartAfter,
                // and the moved value is what becomes the start.
                ttemp.dtEnd = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (dTotalQty * h), iCal, ref flowOver, iCompanyId);
                ttemp.dtStart = dtStartAfter;
                ttemp.dtEndMat = ttemp.dtEnd + tsCooldown;
                ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dTotalQty);
                ttemp.fCapValue = i + p + (dTotalQty * h);
                arrData.Add(ttemp);

                // Same optional reduction of an overflowing run as in the other branches, with no
                // bookings to avoid.
                if (!bFullAllot && bShiftPriority && flowOver)
                {
                    double dBookQty = dTotalQty;
                    int z = 0;
                    while (flowOver && dBookQty > 0)
                    {
                        FDateTime[] dtShiftStartAndEnd = cal.GetShiftStartTimeAndEndTimesForForward(dtStartAfter, iWorkCenter, iCal);
                        if (dtShiftStartAndEnd[0] > dtStartAfter)
                            dtStartAfter = dtShiftStartAndEnd[0];
                        TimeSpan tsAvail = (cal.GetTimeSpan(dtShiftStartAndEnd[1].DateTime) - cal.GetTimeSpan(dtShiftStartAndEnd[0].DateTime)).Duration();
                        double dAvailHrs = tsAvail.TotalHours;
                        if (dAvailHrs <= 0 || dAvailHrs < i || dAvailHrs < h || dAvailHrs - (i + p) < h)
                        {
                            //move to next day
                            dtStartAfter = dtShiftStartAndEnd[1];
                        }
                        else
                        {
                            double dFitQty = Math.Floor((dAvailHrs - (i + p)) / h);
                            if (z > 0) dFitQty -= z;
                            if (dFitQty < 0)
                            {
                                dtStartAfter = dtShiftStartAndEnd[1];
                                z = 0;
                                continue;
                            }
                            if (dFitQty < dBookQty) dBookQty = (dFitQty == 0 ? dBookQty : dFitQty);
                            dtStart = cal.ForwardSchedule(iWorkCenter, ref dtStartAfter, i + p + (h * dBookQty), iCal, ref flowOver, iCompanyId);
                            z++;
                        }
                    }
                    ttemp.dtStart = dtStartAfter; ttemp.dtEnd = dtStart;
                    ttemp.dtEndMat = dtStart + tsCooldown;
                    ttemp.fQty = m_bStaticHrs ? Convert.ToDecimal(dPlannedQty) : Convert.ToDecimal(dBookQty);
                    ttemp.fCapValue = i + p + (h * dBookQty);
                    arrData[arrData.Count - 1] = ttemp;
                }
            }

            // Reached after the fallback booking, or with no interval at all if bookings were
            // found but no branch returned. Either way, the result is appended to Allocations and
            // returned.
            data.arrTimeData = arrData;
            obj.arrData = new AllocationData[] { data };
            Allocations.Add(obj);
            return data;
        }

        /// <summary>
        /// Returns the given setup time. The product and previous-product ids do not change it.
        /// </summary>
        private double GetSetupTime(int iProduct, int iPreviousProduct, double dSetupTime)
        {
            return dSetupTime;                     
        }
    }
}
