/*
 * Splits one capacity time entry into per-shift slices and inserts each slice as a row in a
 * company-specific shift allocation table; it also deletes a schedule's detail and header rows.
 * SaveShiftsAllocs walks the entry's range one calendar day at a time and skips holidays from the
 * loaded calendar. On each working day it matches the weekday's shift details, rewrites
 * arrTimeData[i] with one slice's bounds, hours and pro-rated quantity, and calls
 * SaveShiftsSchedueles. That method inserts the slice inside the caller's transaction.
 * DeleteSchedule runs on its own connection and reports success as a boolean.
 */
using System;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// SaveShiftsAllocs declares a local with the same name, so every dtStart inside that
        /// method refers to the local and not to this field.
        /// </summary>
        FDateTime dtStart;

        #region Save or Delete shifts wise allocation details

        /// <summary>
        /// Function to save shift wise allocation details
        /// </summary>
        private void SaveShiftsAllocs(CapacitiesData objCap, int i, int iCompanyId, DbCommand sqlCmd, Database objDB, DbTransaction objTran, long iHeaderId)
        {
            // Alias of objCap, so every slice written through it lands in objCap.arrTimeData[i].
            // SaveShiftsSchedueles then reads the slice back from that same entry.
            CapacitiesData objCapacitiesData = objCap;
            int iWShiftHeaderId = 0;
            int iWShiftDetailsId = 0;
            CalendarMaster objCalendar = null;
            Calendar objCalendarBL = new Calendar();
            // The loaded calendar supplies both the holiday ranges (HolidayRecurrence) and the
            // shifts (ShiftHeaders, each with per-weekday ShiftDetail rows) that drive the whole
            // split.
            objCalendar = objCalendarBL.LoadCalendar(objCap.iCalendar, iCompanyId);

            // The entry's original bounds are cached before the loop because each slice overwrites
            // arrTimeData[i].dtStart and dtEnd. Every later comparison must use these locals, not
            // the entry.
            FDateTime dtStart = objCap.arrTimeData[i].dtStart;
            FDateTime dtEnd = objCap.arrTimeData[i].dtEnd;

            // Midnight of the start date. The loop therefore steps over whole calendar days, and
            // the end date's midnight still satisfies the loop test against dtEnd.
            FDateTime dtCurrStart = new FDateTime(dtStart.DateTime.Year, dtStart.DateTime.Month, dtStart.DateTime.Day, 0, 0, 0, CalendarType.Miladi);

            FDateTime dtStrtTime = null;
            FDateTime dtEndTime = null;

            bool blnAllocEnd = false;

            bool blnIsHoliday = false;

            // fCapValue is treated as hours, so 8 hours becomes 480 minutes. Like fQty below, it
            // must be read before any slice overwrites the entry.
            double fTotalMinutes = objCap.arrTimeData[i].fCapValue * 60;

            // Quantity per minute, used to pro-rate fQty across slices. For example, fQty 240 over
            // 480 minutes gives 0.5, so a 180-minute slice gets 90. A zero fCapValue makes this
            // Infinity or NaN, and the later decimal casts then throw OverflowException.
            double fCalcCapValue = (double)objCap.arrTimeData[i].fQty / fTotalMinutes;

            // Runs until the day passes dtEnd or a slice has been clamped to dtEnd, which sets
            // blnAllocEnd.
            while (dtCurrStart <= dtEnd && !blnAllocEnd)
            {
                // Holiday ranges are inclusive at both ends, and any one range covering the
                // current midnight marks the whole day as a holiday.
                for (int k = 0; k < objCalendar.HolidayRecurrence.Length; k++)
                {
                    if (dtCurrStart >= new FDateTime(objCalendar.HolidayRecurrence[k].intFromDate, CalendarType.Miladi) && dtCurrStart <= new FDateTime(objCalendar.HolidayRecurrence[k].intToDate, CalendarType.Miladi))
                        blnIsHoliday = true;
                }


                if (blnIsHoliday)
                {
                    // The flag is cleared so the next day is tested fresh. The day is advanced
                    // here because the increment at the bottom belongs only to the working-day
                    // branch.
                    blnIsHoliday = false;
                    dtCurrStart = dtCurrStart.Add(1, AddDateTime.Days);
                }
                else
                {
                    // DayOfWeek numbers Sunday as 0, so Sunday is remapped to 7, giving Monday=1
                    // through Sunday=7 for comparison with ShiftDetails.DayId.
                    int iDayId = (dtCurrStart.DayOfWeek == 0) ? 7 : (int)dtCurrStart.DayOfWeek;
                    // Time-of-day parts of the original start and end, compared against shift
                    // boundaries in the start-day and end-day regions.
                    TimeSpan FromTs = dtStart.DateTime.TimeOfDay;
                    TimeSpan ToTs = dtEnd.DateTime.TimeOfDay;
                    bool blIsDayChange = false;

                    #region To Check if Start date is equal to current date, then if task falls on 2nd day of shift

                    // Start-day region: the first slice begins no earlier than the entry's own
                    // start time.
                    if ((dtCurrStart.DateTime.Date == dtStart.DateTime.Date && !blnAllocEnd))
                    {
                        for (int b = 0; b < objCalendar.ShiftHeaders.Length; b++)
                        {
                            ShiftDetails[] arrShiftDetails = objCalendar.ShiftHeaders[b].ShiftDetail;
                            for (int s = 0; s < arrShiftDetails.Length; s++)
                            {
                                // Only shift details for the current weekday are used, and once a
                                // slice has reached dtEnd the remaining details are skipped.
                                if ((iDayId == arrShiftDetails[s].DayId && !blnAllocEnd))
                                {
                                    // A shift whose from-time is not before its to-time crosses
                                    // midnight; equal times are also treated as crossing.
                                    if (!(arrShiftDetails[s].intFromTime < arrShiftDetails[s].intToTime))
                                    {
                                        blIsDayChange = true;
                                    }
                                    else
                                    {
                                        blIsDayChange = false;
                                    }

                                    if (blIsDayChange == false)
                                    {
                                        // The start falls inside a same-day shift, so the slice
                                        // runs from the actual start to the shift's end on the
                                        // start date.
                                        if (FromTs >= Time.IntToTime(arrShiftDetails[s].intFromTime).TimeOfDay && FromTs <= Time.IntToTime(arrShiftDetails[s].intToTime).TimeOfDay)
                                        {
                                            //Alloc wise shift
                                            iWShiftHeaderId = objCalendar.ShiftHeaders[b].ShiftId;
                                            iWShiftDetailsId = arrShiftDetails[s].DayId;
                                            dtStrtTime = dtStart;
                                            dtEndTime = new FDateTime(dtStart.DateTime.Year, dtStart.DateTime.Month, dtStart.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intToTime).Hour, Time.IntToTime(arrShiftDetails[s].intToTime).Minute, 0, CalendarType.Miladi);
                                            // Clamps the slice to the entry's end and stops
                                            // further allocation. For example, a shift ending
                                            // 17:00 with dtEnd at 15:30 on the same day yields a
                                            // slice ending 15:30.
                                            if ((dtEndTime >= dtEnd))
                                            {
                                                dtEndTime = dtEnd;
                                                blnAllocEnd = true;
                                            }

                                            objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                            objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                            // Slice length in hours; the subtraction is start
                                            // minus end, so it is negated. For example, 09:00 to
                                            // 12:00 gives -(-180/60) = 3.
                                            objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                            // Pro-rated quantity: slice minutes times quantity per
                                            // minute, with the same sign flip as the hours.
                                            objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                             
                                            // Inserts the slice just written into arrTimeData[i];
                                            // the next slice overwrites that entry again.
                                            SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                        }
                                        else if (FromTs <= Time.IntToTime(arrShiftDetails[s].intFromTime).TimeOfDay)
                                        {
                                            //Alloc wise shift
                                            iWShiftHeaderId = objCalendar.ShiftHeaders[b].ShiftId;
                                            iWShiftDetailsId = arrShiftDetails[s].DayId;
                                            // The entry starts before this same-day shift, so the
                                            // slice covers the full shift on the start date,
                                            // clamped below if dtEnd comes first.
                                            dtStrtTime = new FDateTime(dtStart.DateTime.Year, dtStart.DateTime.Month, dtStart.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intFromTime).Hour, Time.IntToTime(arrShiftDetails[s].intFromTime).Minute, 0, CalendarType.Miladi);
                                            dtEndTime = new FDateTime(dtStart.DateTime.Year, dtStart.DateTime.Month, dtStart.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intToTime).Hour, Time.IntToTime(arrShiftDetails[s].intToTime).Minute, 0, CalendarType.Miladi);

                                            if ((dtEndTime >= dtEnd))
                                            {
                                                dtEndTime = dtEnd;
                                                blnAllocEnd = true;
                                            }

                                            objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                            objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                            objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                                
                                            SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                        }
                                    }
                                    else
                                    {
                                        if (!(arrShiftDetails[s].intFromTime < arrShiftDetails[s].intToTime))
                                        {
                                            //Alloc wise shift
                                            iWShiftHeaderId = objCalendar.ShiftHeaders[b].ShiftId;
                                            iWShiftDetailsId = arrShiftDetails[s].DayId;
                                            // Window of the crossing shift that opens on the start
                                            // date and closes on the following day.
                                            FDateTime dtFrom = new FDateTime(dtStart.DateTime.Year, dtStart.DateTime.Month, dtStart.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intFromTime).Hour, Time.IntToTime(arrShiftDetails[s].intFromTime).Minute, 0, CalendarType.Miladi);

                                            FDateTime NewDate = dtStart.Add(1, AddDateTime.Days);

                                            FDateTime dtTo = new FDateTime(NewDate.DateTime.Year, NewDate.DateTime.Month, NewDate.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intToTime).Hour, Time.IntToTime(arrShiftDetails[s].intToTime).Minute, 0, CalendarType.Miladi);

                                            // The start lies before the crossing shift's morning
                                            // end time, so a first slice covers the morning tail
                                            // from the start to that end on the start date.
                                            if (FromTs < Time.IntToTime(arrShiftDetails[s].intToTime).TimeOfDay)
                                            {
                                                dtStrtTime = dtStart;
                                                dtEndTime = new FDateTime(dtStart.DateTime.Year, dtStart.DateTime.Month, dtStart.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intToTime).Hour, Time.IntToTime(arrShiftDetails[s].intToTime).Minute, 0, CalendarType.Miladi);

                                                if ((dtEndTime >= dtEnd))
                                                {
                                                    dtEndTime = dtEnd;
                                                    blnAllocEnd = true;
                                                }

                                                objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                                objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                                objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                                objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                                objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                                
                                                SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                            }
                                            // A second slice is computed and saved in every
                                            // crossing-shift match, even if the morning slice
                                            // above was written. When the start lies within the
                                            // shift window, the slice begins at the actual start;
                                            // otherwise it begins at the shift's from-time.
                                            if (dtFrom <= dtStart && dtStart <= dtTo)
                                            {
                                                dtStrtTime = dtStart;
                                                dtEndTime = new FDateTime(NewDate.DateTime.Year, NewDate.DateTime.Month, NewDate.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intToTime).Hour, Time.IntToTime(arrShiftDetails[s].intToTime).Minute, 0, CalendarType.Miladi);
                                            }
                                            else
                                            {
                                                // In this region dtCurrStart has the same date as
                                                // dtStart, so this is the shift's from-time on the
                                                // start date.
                                                dtStrtTime = new FDateTime(dtCurrStart.DateTime.Year, dtCurrStart.DateTime.Month, dtCurrStart.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intFromTime).Hour, Time.IntToTime(arrShiftDetails[s].intFromTime).Minute, 0, CalendarType.Miladi);

                                                dtEndTime = new FDateTime(NewDate.DateTime.Year, NewDate.DateTime.Month, NewDate.DateTime.Day, Time.IntToTime(arrShiftDetails[s].intToTime).Hour, Time.IntToTime(arrShiftDetails[s].intToTime).Minute, 0, CalendarType.Miladi);
                                            }
                                              
                                            // The slice ends on the next day's shift end unless
                                            // dtEnd comes first. For example, a 22:00–06:00 shift
                                            // with dtEnd at 03:00 the next day ends the slice at
                                            // 03:00.
                                            if ((dtEndTime >= dtEnd))
                                            {
                                                dtEndTime = dtEnd;
                                                blnAllocEnd = true;
                                            }


                                            objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                            objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                            objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                            
                                            SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region To Check if end date is equal to current date, then if task falls on 2nd day of shift

                    // End-day region, used only when the entry spans more than one day: slices run
                    // from shift starts on the end date up to dtEnd at most.
                    if ((dtCurrStart.DateTime.Date == dtEnd.DateTime.Date && dtCurrStart.DateTime.Date != dtStart.DateTime.Date && !blnAllocEnd))
                    {
                        for (int c = 0; c < objCalendar.ShiftHeaders.Length; c++)
                        {
                            ShiftDetails[] arrShiftDetails = objCalendar.ShiftHeaders[c].ShiftDetail;
                            for (int z = 0; z < arrShiftDetails.Length; z++)
                            {

                                if ((iDayId == arrShiftDetails[z].DayId && !blnAllocEnd))
                                {
                                    if (!(arrShiftDetails[z].intFromTime < arrShiftDetails[z].intToTime))
                                    {
                                        blIsDayChange = true;
                                    }
                                    else
                                    {
                                        blIsDayChange = false;
                                    }

                                    if (blIsDayChange == false)
                                    {
                                        // The end falls inside a same-day shift, so the slice runs
                                        // from the shift's start on the end date to the actual
                                        // end.
                                        if (ToTs >= Time.IntToTime(arrShiftDetails[z].intFromTime).TimeOfDay && ToTs <= Time.IntToTime(arrShiftDetails[z].intToTime).TimeOfDay)
                                        {
                                            //Alloc wise shift
                                            iWShiftHeaderId = objCalendar.ShiftHeaders[c].ShiftId;
                                            iWShiftDetailsId = arrShiftDetails[z].DayId;
                                            dtStrtTime = new FDateTime(dtEnd.DateTime.Year, dtEnd.DateTime.Month, dtEnd.DateTime.Day, Time.IntToTime(arrShiftDetails[z].intFromTime).Hour, Time.IntToTime(arrShiftDetails[z].intFromTime).Minute, 0, CalendarType.Miladi);

                                            dtEndTime = dtEnd;

                                            objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                            objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                            objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                            SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                        }
                                        else if (ToTs >= Time.IntToTime(arrShiftDetails[z].intToTime).TimeOfDay)
                                        {
                                            //Alloc wise shift
                                            iWShiftHeaderId = objCalendar.ShiftHeaders[c].ShiftId;
                                            iWShiftDetailsId = arrShiftDetails[z].DayId;
                                            // The end lies at or after this shift's close, so the
                                            // whole shift on the end date is allocated.
                                            dtStrtTime = new FDateTime(dtEnd.DateTime.Year, dtEnd.DateTime.Month, dtEnd.DateTime.Day, Time.IntToTime(arrShiftDetails[z].intFromTime).Hour, Time.IntToTime(arrShiftDetails[z].intFromTime).Minute, 0, CalendarType.Miladi);

                                            dtEndTime = new FDateTime(dtEnd.DateTime.Year, dtEnd.DateTime.Month, dtEnd.DateTime.Day, Time.IntToTime(arrShiftDetails[z].intToTime).Hour, Time.IntToTime(arrShiftDetails[z].intToTime).Minute, 0, CalendarType.Miladi);

                                            objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                            objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                            objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                            objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                            
                                            SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                        }
                                    }
                                    else if (ToTs > Time.IntToTime(arrShiftDetails[z].intFromTime).TimeOfDay)
                                    {
                                        //Alloc wise shift
                                        iWShiftHeaderId = objCalendar.ShiftHeaders[c].ShiftId;
                                        iWShiftDetailsId = arrShiftDetails[z].DayId;
                                        // A crossing shift that opens before the end time yields a
                                        // slice from its from-time on the end date to dtEnd.
                                        dtStrtTime = new FDateTime(dtEnd.DateTime.Year, dtEnd.DateTime.Month, dtEnd.DateTime.Day, Time.IntToTime(arrShiftDetails[z].intFromTime).Hour, Time.IntToTime(arrShiftDetails[z].intFromTime).Minute, 0, CalendarType.Miladi);

                                        dtEndTime = dtEnd;

                                        objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                        objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                        objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                        objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                        objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                        SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                    }

                                }
                            }

                        }

                        // Set unconditionally once the end date is processed, so the while loop
                        // stops here even if no shift matched.
                        blnAllocEnd = true;

                    }
                    #endregion

                    #region Pre-dates till end date

                    // Days strictly between the start and end dates: each matching shift is
                    // allocated in full.
                    if ((dtCurrStart.DateTime.Date != dtStart.DateTime.Date && dtCurrStart.DateTime.Date != dtEnd.DateTime.Date) && !blnAllocEnd)
                    {
                        for (int k = 0; k < objCalendar.ShiftHeaders.Length; k++)
                        {
                            ShiftDetails[] arrShiftDetails = objCalendar.ShiftHeaders[k].ShiftDetail;
                            for (int m = 0; m < arrShiftDetails.Length; m++)
                            {
                                if ((iDayId == arrShiftDetails[m].DayId && !blnAllocEnd))
                                {
                                    if (!(arrShiftDetails[m].intFromTime < arrShiftDetails[m].intToTime))
                                    {
                                        blIsDayChange = true;
                                    }
                                    else
                                    {
                                        blIsDayChange = false;
                                    }
                                    if (blIsDayChange)
                                    {
                                        //Alloc wise shift
                                        iWShiftHeaderId = objCalendar.ShiftHeaders[k].ShiftId;
                                        iWShiftDetailsId = arrShiftDetails[m].DayId;
                                        // A crossing shift opened today closes on the next
                                        // calendar day, which may be the end date, hence the clamp
                                        // below.
                                        FDateTime dtCurrEnd = dtCurrStart.Add(1, AddDateTime.Days);
                                        dtStrtTime = new FDateTime(dtCurrStart.DateTime.Year, dtCurrStart.DateTime.Month, dtCurrStart.DateTime.Day, Time.IntToTime(arrShiftDetails[m].intFromTime).Hour, Time.IntToTime(arrShiftDetails[m].intFromTime).Minute, 0, CalendarType.Miladi);

                                        dtEndTime = new FDateTime(dtCurrEnd.DateTime.Year, dtCurrEnd.DateTime.Month, dtCurrEnd.DateTime.Day, Time.IntToTime(arrShiftDetails[m].intToTime).Hour, Time.IntToTime(arrShiftDetails[m].intToTime).Minute, 0, CalendarType.Miladi);

                                        // If the shift's close passes dtEnd, the slice ends at
                                        // dtEnd and allocation stops.
                                        if ((dtEndTime >= dtEnd))
                                        {
                                            dtEndTime = dtEnd;
                                            blnAllocEnd = true;
                                        }

                                        objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                        objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                        objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                        objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                        objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                        SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                    }
                                    else
                                    {
                                        //Alloc wise shift
                                        iWShiftHeaderId = objCalendar.ShiftHeaders[k].ShiftId;
                                        iWShiftDetailsId = arrShiftDetails[m].DayId;
                                        dtStrtTime = new FDateTime(dtCurrStart.DateTime.Year, dtCurrStart.DateTime.Month, dtCurrStart.DateTime.Day, Time.IntToTime(arrShiftDetails[m].intFromTime).Hour, Time.IntToTime(arrShiftDetails[m].intFromTime).Minute, 0, CalendarType.Miladi);

                                        // No clamp is needed here because the current date is
                                        // before dtEnd's date, so a same-day shift always closes
                                        // before dtEnd.
                                        dtEndTime = new FDateTime(dtCurrStart.DateTime.Year, dtCurrStart.DateTime.Month, dtCurrStart.DateTime.Day, Time.IntToTime(arrShiftDetails[m].intToTime).Hour, Time.IntToTime(arrShiftDetails[m].intToTime).Minute, 0, CalendarType.Miladi);

                                        objCapacitiesData.arrTimeData[i].dtStart = dtStrtTime;
                                        objCapacitiesData.arrTimeData[i].dtEnd = dtEndTime;
                                        objCapacitiesData.arrTimeData[i].dtEndMat = dtEndTime;
                                        objCapacitiesData.arrTimeData[i].fCapValue = -(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes / 60);
                                        objCapacitiesData.arrTimeData[i].fQty = -(decimal)(dtStrtTime.DateTime.Subtract(dtEndTime.DateTime).TotalMinutes * fCalcCapValue);  
                                        
                                        SaveShiftsSchedueles(objCapacitiesData, iHeaderId, sqlCmd, objDB, objTran, i, iCompanyId, iWShiftHeaderId, iWShiftDetailsId);
                                    }
                                }
                            }
                        }
                    }

                    #endregion

                    // Advances to the next calendar day after a working day has been processed.
                    dtCurrStart = dtCurrStart.Add(1, AddDateTime.Days);
                }
            }

        }


        /// <summary>
        /// Function to save shift wise allocation details
        /// </summary>
        private void SaveShiftsSchedueles(CapacitiesData objCap, long iHeaderId, DbCommand sqlCmd, Database objDB, DbTransaction objTran, int i, int iCompanyId, int iShiftId, int iDayId)
        {
            string strSql = string.Empty;
            // The table name gets the company suffix, and all slice values come from
            // arrTimeData[i]. iDayId receives the matched shift detail's DayId, and values are
            // embedded as text via string.Format.
            strSql = string.Format(@"insert into tMRP_AllocDetailsShifts{0}(iScheduleId, iWorCenterId, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty,iShiftId,iDayId) 
								              values({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9})", FConvert.GetSuffix(iCompanyId), iHeaderId, objCap.iWorkCenter, objCap.arrTimeData[i].dtStart.Value, objCap.arrTimeData[i].dtEnd.Value, objCap.arrTimeData[i].dtEndMat.Value, objCap.arrTimeData[i].fCapValue, objCap.arrTimeData[i].fQty, iShiftId, iDayId);

            // Reassigning the parameter only replaces the local reference; the caller's sqlCmd is
            // not changed.
            sqlCmd = objDB.GetSqlStringCommand(strSql);
            // Runs inside the caller's transaction, so whether the slices are committed or rolled
            // back is decided by the caller.
            objDB.ExecuteNonQuery(sqlCmd, objTran);
        }
        #endregion

        #region Delete Schedule Details

      
        /// <summary>
        /// Function to delete schedule details
        /// </summary>
        public bool DeleteSchedule(long iScheduleId, int iCoId)
        {
            try
            {
                // Obtains the company's database directly rather than through a caller-supplied
                // transaction, so this delete stands on its own.
                Database objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCoId, -1, false);
                string strQry = string.Empty;
                // Both deletes go in one command text, detail rows before the header row, each
                // filtered by the same schedule id and the company's table suffix.
                strQry = string.Format(@"delete from tMrp_AllocDetails{0} where iScheduleId = {1}
                              delete from tMrp_AllocHeader{2} where iScheduleId = {3}", FConvert.GetSuffix(iCoId), iScheduleId, FConvert.GetSuffix(iCoId), iScheduleId);

                DbCommand objCmd = objDB.GetSqlStringCommand(strQry);
                // The affected row count is not checked, so true is returned even when no rows
                // matched the schedule id.
                int Result = objDB.ExecuteNonQuery(objCmd);

            }
            catch (Exception ex)
            {
                // Any exception, including connection failures, is logged with its message and
                // source, and false is returned instead of rethrowing.
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(0, this.GetType().FullName, ex.Message, ex.Source);
                return false;
            }
            return true;
        }
        #endregion

    }
}
