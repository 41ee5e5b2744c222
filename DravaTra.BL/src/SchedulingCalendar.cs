/*
 * Converts a work duration in hours into calendar times by laying it over a calendar's shifts.
 * ForwardSchedule walks forward from a start to an end, and BackwardSchedule walks back from an
 * end to a start; both use recursive helpers that use up one day's shifts per call and skip
 * holidays and days without shifts. For each date the day's shifts come from one of three sources,
 * tried in order: a work-centre restriction, a work week, or the calendar's normal weekday shifts.
 * Exception ranges then remove single shifts or whole days. Lookups read shared static lists in
 * CalendarStaticMethods, and the recursion passes its progress through instance fields, so one
 * scheduling call must finish before the next starts on the same instance. Smaller public helpers
 * find the shift window around a time, and the remaining methods read, check, save and delete
 * work-centre restriction records in the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;

namespace DravaTra.BL
{
   /// <summary>
   /// Keeps per-run state in fields (m_bHoliday, bStartDateSet, bCheckLastShift, m_b24HoursShift,
   /// bCurrentDay and the two m_dtfinal fields), which the scheduling helpers read and write across
   /// recursive calls. The public methods take the calendar id from their arguments, so one
   /// instance can serve several calendars. The CalendarStaticMethods caches are static, so every
   /// instance shares them.
   /// </summary>
   public class SchedulingCalendar
    {
        /// <summary>
        /// Log levels passed as the first argument to LOGClass.LogMessage. iLogInformation is used
        /// only by LoadCalShiftWCRestrictInformation; every other catch block that logs uses
        /// iLogError.
        /// </summary>
        private const int iLogError = 0;
        private const int iLogInformation = 1;

        /// <summary>
        /// Company and calendar ids used to open the database and to filter cached rows and
        /// queries. The parameterless constructor leaves them at -1 until a public method assigns
        /// them. GetShiftStartTimeAndEndTimesForForward and its reverse twin assign only iCalId, so
        /// their database reads use whatever company id the instance already holds.
        /// </summary>
        private int iCompanyId;
          private int iCalId;
        /// <summary>
        /// Each reader creates this on first use from iCompanyId. LoadRestricts,
        /// LoadShiftWCDetails, LoadCalShiftWCRestrictInformation and IsRestrictionExists overwrite
        /// it with the database of their own company argument, and later readers on this instance
        /// reuse that one. The save and delete methods use a local database object instead.
        /// </summary>
        private  Microsoft.Practices.EnterpriseLibrary.Data.Database db;
        private System.Data.Common.DbCommand cmdCalendar;
        /// <summary>
        /// Start time after alignment to the first working moment. ForwardSchedule seeds it with
        /// the requested start, and SetFinalTimeAndShifts replaces it while the first
        /// AddDurationForward1 call of a run aligns the start.
        /// </summary>
        private DateTime m_dtfinalStartDateTime = DateTime.Now;
        /// <summary>
        /// End time after backward alignment. BackwardSchedule seeds it with the requested end,
        /// GetEndDateTimeForBackWord1 replaces it, and BackwardSchedule hands it back to the caller
        /// as the aligned end.
        /// </summary>
        private DateTime m_dtfinalEndDateTime = DateTime.Now;
        /// <summary>
        /// Leaves both ids at -1 and loads no cache. The scheduling methods set the ids and load
        /// the shift cache themselves. Within this class, only the two-argument constructor fills
        /// the holiday and work-centre restriction caches.
        /// </summary>
        public SchedulingCalendar()
        {
            iCompanyId = -1;
            iCalId = -1;
        }
        /// <summary>
        /// Sets the ids and fills the shared caches that the shift readers depend on.
        /// </summary>
        public SchedulingCalendar(int iCompanyId, int iCalId)
        {
            this.iCalId = iCalId;
            this.iCompanyId = iCompanyId;
            // The shift list is reloaded whenever it belongs to another calendar. The restriction
            // and holiday lists below are loaded only while empty: their queries do not filter by
            // calendar, and readers filter them by iCalId later, so one load serves every
            // calendar.
            LoadShiftsWhenOtherCalendar();
            if (CalendarStaticMethods.m_lstWorkCenterRestrictions.Count == 0)
            {
                this.GetAllWorkCenterRistriction();
            }
            if (CalendarStaticMethods.m_lstHoliDays.Count == 0)
            {
                this.GetAllHoliDays();
            }
            if (CalendarStaticMethods.m_lstBreakTimings.Count == 0)
            {
            }
        }

        /// <summary>
        /// Replaces the cached work-centre restriction rows with one WorkCenterRestrictions per
        /// mapping row, holding the restriction header's calendar and dates and the mapped work
        /// centre. The join goes header, then detail (one row per shift), then mapping (one row per
        /// work centre), so a restriction with two shifts each mapped to three work centres gives
        /// six entries. CheckCalendarWorkCenterRestrictions only counts matches, so the repeats do
        /// not change its answer.
        /// </summary>
        private void GetAllWorkCenterRistriction()
        {
            // Every reader creates db on first use with the instance's iCompanyId, so the company
            // must be set before the first read; the parameterless constructor leaves it at -1.
            if (db == null)
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // Dates are in the integer form produced by Date.GetToday. The filter keeps rows whose
            // start or end is today or later.
            string sShiftWithWorkCentre = string.Format(@"Select iCalId,iStartDate,iEndDate,iWorkCentreId From mMRP_Cal_WC_Res_Header
                            Inner Join mMRP_mMRP_Cal_WC_Res_Details on mMRP_mMRP_Cal_WC_Res_Details.iheaderId = mMRP_Cal_WC_Res_Header.iId
                            Inner Join mMRP_Cal_WC_Res_Maping on mMRP_Cal_WC_Res_Maping.iShiftId = mMRP_mMRP_Cal_WC_Res_Details.iId
                            where iStartDate > = {0} or {0} <=iEndDate ", new Date().GetToday(CalendarType.Default).Value);
            IDataReader idr= db.ExecuteReader(CommandType.Text, sShiftWithWorkCentre);
            // The list is cleared only after the query has run, so a query that throws leaves the
            // previous cache in place.
            CalendarStaticMethods.m_lstWorkCenterRestrictions.Clear();
            WorkCenterRestrictions objRestrictions;
            while (idr.Read())
            {
                objRestrictions = new WorkCenterRestrictions();
                objRestrictions.iCalId = Convert.ToInt32(idr["iCalId"]);
                objRestrictions.iStartDate = Convert.ToInt32(idr["iStartDate"]);
                objRestrictions.iEnddate = Convert.ToInt32(idr["iEndDate"]);
                objRestrictions.iWorkCenterId = Convert.ToInt32(idr["iWorkCentreId"]);
                CalendarStaticMethods.m_lstWorkCenterRestrictions.Add(objRestrictions);
            }
            if (!idr.IsClosed)
                idr.Close();
        }
        /// <summary>
        /// Reloads the shared shift cache when it is empty or holds another calendar than iCalId.
        /// </summary>
        private void LoadShiftsWhenOtherCalendar()
        {
            // Checking only the first entry is enough because GetAllShiftsForCalender stamps every
            // entry with the same iCalId.
            if (CalendarStaticMethods.m_lstAllShiftList.Count == 0 || (CalendarStaticMethods.m_lstAllShiftList[0].iCalId != iCalId))
            {
                this.GetAllShiftsForCalender();
            }
        }
        /// <summary>
        /// Replaces the cached shift slots with every detail row of the calendar's shifts across
        /// all weekdays, sorted by start time. The slot builders filter this list by weekday and
        /// rely on the sort. They compare consecutive slots to work out slot and shift breaks, and
        /// the first slot whose start is later than its end is where the day rolls over to the next
        /// date.
        /// </summary>
        private void GetAllShiftsForCalender()
        {
            if (db == null)
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string sqlCmd= string.Format(@"SELECT mcsd.iShiftId,iDayId,iFromTime, iToTime FROM mCal_ShiftDetails mcsd
                             INNER JOIN mCal_ShiftHeader mcsh ON mcsd.iShiftId = mcsh.iShiftId AND mcsh.iCalId = {0}
                             Order By iFromTime asc", iCalId);

            IDataReader idr = db.ExecuteReader(CommandType.Text,sqlCmd);
            CalendarStaticMethods.m_lstAllShiftList.Clear();
            AllShiftList objallShifts;
            while (idr.Read())
            {
                objallShifts = new AllShiftList();
                // iDayId uses the numbering of ConvertToDay, Monday 1 through Sunday 7.
                objallShifts.iDay = Convert.ToByte(idr["iDayId"]);
                // LoadShiftsWhenOtherCalendar reads this value back from the first entry to detect
                // a calendar change.
                objallShifts.iCalId = iCalId;
                objallShifts.iFrom = Convert.ToInt32(idr["iFromTime"]);
                objallShifts.iTo = Convert.ToInt32(idr["iToTime"]);
                objallShifts.iShiftId = Convert.ToInt32(idr["iShiftId"]);
                CalendarStaticMethods.m_lstAllShiftList.Add(objallShifts);
            }
            if (!idr.IsClosed)
                idr.Close();
        }
        /// <summary>
        /// Replaces the cached work-week date ranges that IsWorkWeekShift searches. Ranges for all
        /// calendars are kept, as long as their start and end are both today or later.
        /// </summary>
        private void GetAllWorkWeekRistriction()
        {
            if (db == null)
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string sSql = string.Format("Select iWorkWeekId,iCalId,iFromDate,iToDate From mCal_WorkWeek  where iFromDate >= {0} And {0} <=iTodate", new Date().GetToday(CalendarType.Default).Value);

            IDataReader idr = db.ExecuteReader(CommandType.Text, sSql);
            CalendarStaticMethods.m_lstWorkWeekRestrictions.Clear();
            WorkWeekRestrictions objWorkWeekRestrictions;
            while (idr.Read())
            {
                objWorkWeekRestrictions = new WorkWeekRestrictions();
                objWorkWeekRestrictions.iCalId = Convert.ToInt32(idr["iCalId"]);
                objWorkWeekRestrictions.iStartDate = Convert.ToInt32(idr["iFromDate"]);
                objWorkWeekRestrictions.iEnddate = Convert.ToInt32(idr["iToDate"]);
                objWorkWeekRestrictions.iWorkWeekId = Convert.ToInt32(idr["iWorkWeekId"]);
                CalendarStaticMethods.m_lstWorkWeekRestrictions.Add(objWorkWeekRestrictions);
            }
            if (!idr.IsClosed)
                idr.Close();
        }
        /// <summary>
        /// Replaces the cached exception ranges for all calendars whose start and end are both
        /// today or later. Each entry records the range as Date values, whether it is a holiday,
        /// its calendar, and the ids from mCal_ExceptionShifts. GetShiftsForholidays removes those
        /// ids from the day's normal shifts.
        /// </summary>
        private void GetAllHoliDays()
        {
            if (db == null)
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string sSql = string.Format("select iFromDate,iToDate,bHoliday,iCalId,iExceptionId from mCal_Exceptions where iFromDate > = {0} And {0} <= iToDate", new Date().GetToday(CalendarType.Default).Value);
            IDataReader idr = db.ExecuteReader(CommandType.Text, sSql);
            CalendarStaticMethods.m_lstHoliDays.Clear();
            ListofHolidaysForSchedule oHoliday;
            while (idr.Read())
            {
                oHoliday = new ListofHolidaysForSchedule();
                // The readers compare HolidayDate and ToHolidayDate as integers through Date's int
                // conversion.
                oHoliday.HolidayDate = new Date(Convert.ToInt32(idr["iFromDate"]), CalendarType.Default);
                oHoliday.ToHolidayDate = new Date(Convert.ToInt32(idr["iToDate"]), CalendarType.Default);
                oHoliday.IsHoliday = Convert.ToBoolean(idr["bHoliday"]);
                oHoliday.CalId = Convert.ToInt32(idr["iCalId"]);
                // Each exception's shift ids come from a separate query, run while the outer
                // reader is still open. An exception with no rows there gets an empty array, not
                // null.
                sSql= string.Format("Select ishiftid from mCal_ExceptionShifts where iExceptionId = {0}",Convert.ToInt32(idr["iExceptionId"]));
                IDataReader idrsub = db.ExecuteReader(CommandType.Text,sSql);
                System.Collections.Generic.List<int> exceptShifts = new System.Collections.Generic.List<int>();
                while (idrsub.Read())
                {
                    exceptShifts.Add(Convert.ToInt32(idrsub["ishiftid"]));
                }
                idrsub.Close();
                oHoliday.ShiftIds = exceptShifts.ToArray();
                CalendarStaticMethods.m_lstHoliDays.Add(oHoliday);
            }
            if (!idr.IsClosed)
                idr.Close();
        }
        /// <summary>
        /// Appends one maintenance window to the shared break-timing list for each scheduled
        /// maintenance on a work centre's fixed asset. Only schedules with iStatus other than 5
        /// that start between now and one year ahead are included. The list is not cleared first,
        /// so running this twice adds the same windows again. Any exception is swallowed, keeping
        /// the rows added before it.
        /// </summary>
        private void GetMntBreakTimings()
        {
            try
            {
                if (db == null)
                    db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                DateTime dtCurrent;
                dtCurrent = new DateTime();
                dtCurrent = DateTime.Now;
                // The start combines the scheduled date with the hour and minute of dtStartTime,
                // at zero seconds. The end adds iGDays days, iGHrs hours and iGMins minutes to
                // that start. For example, iGDays 1, iGHrs 2 and iGMins 30 add 1440 + 120 + 30 =
                // 1590 minutes, so an 08:00 start ends at 10:30 the next day.
                string strSql = string.Format(@"Select pkn_iMasterId iWorkCenterId,StartDate dStartDate,EndDate dEndDate From
	                                    (Select Convert(datetime,Cast(DATEPART(YEAR,dtScheduledDate) as varchar(4)) + '-' + Cast(DATEPART(MONTH,dtScheduledDate) as varchar(2)) + '-' + Cast(DATEPART(DAY,dtScheduledDate) as varchar(2)) + ' ' +
	                                    Cast(DATEPART(HOUR,dtStartTime) as varchar(2))+ ':' + Cast(DATEPART(MINUTE,dtStartTime) as varchar(2)) +':' + '00') StartDate
	                                    ,DATEADD(MINUTE,((iGDays*24)*60) + (iGHrs * 60) + iGMins,Convert(datetime,Cast(DATEPART(YEAR,dtScheduledDate) as varchar(4)) + '-' + Cast(DATEPART(MONTH,dtScheduledDate) as varchar(2)) + '-' + Cast(DATEPART(DAY,dtScheduledDate) as varchar(2)) + ' ' +
	                                    Cast(DATEPART(HOUR,dtStartTime) as varchar(2))+ ':' + Cast(DATEPART(MINUTE,dtStartTime) as varchar(2)) +':' + '00') ) EndDate,pkn_iMasterId
	                                    From MntScheduleDef 
	                                    Inner Join Utb_mWork_Center_General On Utb_mWork_Center_General.iFixedAsset = MntScheduleDef.iAssetID and MntScheduleDef.iStatus<>5) as a where dbo.fCore_DateTimeToInt(StartDate) >=dbo.fCore_DateTimeToInt('{0}') And dbo.fCore_DateTimeToInt(StartDate) <dbo.fCore_DateTimeToInt('{1}')", dtCurrent.ToString("yyyy-MM-dd HH:mm:ss"), dtCurrent.AddYears(1).ToString("yyyy-MM-dd HH:mm:ss"));

                IDataReader idr = db.ExecuteReader(CommandType.Text,strSql);
                while (idr.Read())
                {
                    BreakTimings objBreakTimings = new BreakTimings();
                    objBreakTimings.iWorkcenterId = Convert.ToInt32(idr["iWorkCenterId"]);
                    objBreakTimings.dtStart = Convert.ToDateTime(idr["dStartDate"]);
                    objBreakTimings.dtEnd = Convert.ToDateTime(idr["dEndDate"]);
                    CalendarStaticMethods.m_lstBreakTimings.Add(objBreakTimings);
                }

                if (!idr.IsClosed)
                    idr.Close();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// GetNormalShifts1 sets this when a day's only slot starts and ends at the same time, that
        /// is, a full 24-hour slot. AddDurationForward1 clears it before reading shifts and then
        /// takes its 24-hour path.
        /// </summary>
        bool m_b24HoursShift = false;
        /// <summary>
        /// The tail of AddDurationBackword1 sets this when it has already moved the end onto the
        /// previous working day. It tells the next recursive call to read that same day instead of
        /// stepping back again, and that call clears it.
        /// </summary>
        bool bCurrentDay=false;
        /// <summary>
        /// Returns the end of dDuration working hours started at dtStartDt1 on calendar iCalId for
        /// a work centre, and writes the start actually used back into dtStartDt1. Hours become
        /// whole minutes through Convert.ToInt32, which rounds to nearest with ties to even: 1.5
        /// gives 90 minutes and 0.01 gives 1. AddDurationForward1 aligns the start and walks the
        /// shifts. Maintenance windows of the work centre that overlap the result then push the end
        /// later by their own lengths. A calendar id of 0 returns the input unchanged.
        /// </summary>
        public FDateTime ForwardSchedule(int iWorkCenterId,ref FDateTime dtStartDt1, double dDuration, int iCalId, ref bool bExistsInSameShift, int iCompanyId)
        {
            bExistsInSameShift = false;
            // These flags are instance fields that keep their values from an earlier run. Clearing
            // bStartDateSet lets the first AddDurationForward1 call align the start. Every later
            // call of the run, including the maintenance extensions below, finds it set and leaves
            // the start alone.
            bStartDateSet = false;
            bCheckLastShift = false;
            // Seeded with the requested start so it holds a value even when the calendar-0
            // shortcut returns.
            m_dtfinalStartDateTime = new FDateTime(CalendarType.Default).IntToDateTime(dtStartDt1.Value);
            if (iCalId == 0)
            {
                return dtStartDt1;
            }
            // Rebuilt from the FDateTime parts, so any fraction of a second is dropped.
            DateTime dtStartDate = new DateTime(dtStartDt1.Year, dtStartDt1.Month, dtStartDt1.Day,
                dtStartDt1.Hour, dtStartDt1.Minutes, dtStartDt1.Seconds);
            // The arguments replace the ids given to the constructor, and the shift cache is
            // reloaded when iCalId differs from the calendar it holds.
            this.iCalId = iCalId;
            this.iCompanyId = iCompanyId;
            LoadShiftsWhenOtherCalendar();
            TimeSpan tspDuration1 = new TimeSpan(0, Convert.ToInt32(dDuration*60), 0);
            DateTime dtEndDate = AddDurationForward1(iWorkCenterId,dtStartDate,tspDuration1, false, ref bExistsInSameShift);
            DateTime dtOriginalStartDt = m_dtfinalStartDateTime;
            // Only windows lying inside the span from the aligned start to the computed end, or
            // ending inside it, are returned.
            List<BreakTimings> lstMaintenance = GetWorkcenterMaintainenceDetails(iWorkCenterId, m_dtfinalStartDateTime, dtEndDate);
            TimeSpan diffStartToBreakTime = TimeSpan.Zero;
            if (lstMaintenance.Count > 0)
            {
                // Each window is added as extra working time counted from the current end, through
                // shifts and holidays, not as plain clock time. The window lengths are summed into
                // diffStartToBreakTime. Because bStartDateSet is already true, these calls do not
                // move the aligned start.
                foreach (BreakTimings BrTimings in lstMaintenance)
                {
                    tspDuration1 = TimeSpan.Zero;
                    TimeSpan durationtemp = BrTimings.dtEnd.Subtract(BrTimings.dtStart);
                    if (m_dtfinalStartDateTime == BrTimings.dtStart)//maintenance start time clashes with actual start time
                    {
                        tspDuration1 = durationtemp;
                        dtEndDate = AddDurationForward1(iWorkCenterId, dtEndDate, tspDuration1, false, ref bExistsInSameShift);
                        dtOriginalStartDt = m_dtfinalStartDateTime;
                        diffStartToBreakTime = diffStartToBreakTime + durationtemp;
                    }
                    else
                    {
                        tspDuration1 = durationtemp;
                        dtEndDate = AddDurationForward1(iWorkCenterId, dtEndDate, tspDuration1, false, ref bExistsInSameShift);
                        diffStartToBreakTime = diffStartToBreakTime + durationtemp;
                    }
                }
            }
            string[] sFTDates = new string[3];
            sFTDates[0] = dtOriginalStartDt.ToString();
            sFTDates[1] = dtEndDate.ToString();
            sFTDates[2] = diffStartToBreakTime.ToString();
            dtStartDate = dtOriginalStartDt;
            // The caller's start is replaced by the aligned start. This can be later than
            // requested, for example the next shift's start when the request fell on a shift end
            // or in a gap before the day's first shift.
            dtStartDt1 = new FDateTime(dtOriginalStartDt, CalendarType.Default);
            FDateTime dtDetStDt = new FDateTime(dtEndDate, CalendarType.Default);
            // The flag from the last AddDurationForward1 call is inverted before returning. The
            // caller therefore gets true whenever that call did not report an end inside the shift
            // it was aligned to, which includes every end reached through recursion.
            bExistsInSameShift = !bExistsInSameShift;
            return dtDetStDt;
        }

        /// <summary>
        /// Adds duration of working time to dtStartTime and returns the end. Each call first reads
        /// the day's shifts, skipping holidays. On the first call of a run it aligns the start into
        /// a shift and trims the earlier shifts. It then uses up each remaining shift's working
        /// time in order. If the duration outlasts the day, it recurses with bFromRecursion true
        /// from the next day's start. bExistsInSameShift becomes true only when a non-recursive
        /// call ends inside the shift it aligned to.
        /// </summary>
        private DateTime AddDurationForward1(int iWorkCenterId,DateTime dtStartTime, TimeSpan duration, bool bFromRecursion, ref bool bExistsInSameShift)
        {
            m_b24HoursShift = false;
            bExistsInSameShift = false;
            int iFirstShiftId = -1;
            int iStartDate = Date.DateToInt(dtStartTime);
            int iEndDate = Date.DateToInt(dtStartTime);
            // Must be true before GetShiftsForTheDate1 is called, because that reader loops only
            // while it is true; the reader leaves it false once it finds a working day.
            m_bHoliday = true;
            Shifts shFirstShift = null;
            bool bConsiderFirstShiftTime = false;
            List<Shifts> shifts = null;
            bool bGetCurrentDayShifts = true;

          // dtStartTime is passed by ref. When the day is a holiday or has no shifts, the reader
          // moves it to midnight of the next day and keeps searching, so after this call it may be
          // on a later date.
          shifts=  GetShiftsForTheDate1(iWorkCenterId, ref m_bHoliday, ref dtStartTime, bGetCurrentDayShifts);
            if (!bFromRecursion)
            {
                // A start at or after the day's last shift end has no working time left that day,
                // so it moves to midnight of the following day and that day's shifts are read.
                // Recursive calls skip this check because they already start at the beginning of a
                // day.
                if (dtStartTime.Ticks >= shifts[shifts.Count-1].dtEndTime.Ticks)
                {
                    DateTime dtTemp = dtStartTime.Date;
                    dtTemp = dtTemp.AddDays(1);
                    TimeSpan tsTimeSpan = new TimeSpan();
                    dtTemp = dtTemp + tsTimeSpan;
                    dtStartTime = dtTemp;
                    // Set true again so the second read also skips holidays onward from the new
                    // date.
                    m_bHoliday = true;
                    shifts = GetShiftsForTheDate1(iWorkCenterId, ref m_bHoliday, ref dtStartTime, bGetCurrentDayShifts);
                }
            }
            if (!m_bHoliday)
            {
                // Alignment runs only once per run; bStartDateSet stays true for the maintenance
                // extensions and for recursive calls.
                if (!bStartDateSet)
                {
                    if (m_b24HoursShift == true)
                    {
                        // A 24-hour slot contains any time of its day, so the requested time
                        // itself becomes the slot's start and the aligned start.
                        shifts[0].dtStartTime = dtStartTime;
                        this.SetFinalTimeAndShifts(shifts[0].dtStartTime, shifts, 0, ref shifts, ref dtStartTime, ref iFirstShiftId);
                    }
                    else
                    if (dtStartTime.Ticks >= shifts[0].dtStartTime.Ticks)
                    {
                        // The start is at or after the first shift's start, so the loop looks for
                        // the shift that contains it, from its start up to but not including its
                        // end. With shifts 06:00–14:00 and 14:00–22:00, a 10:00 start stays 10:00
                        // in the first shift. A 14:00 start equals the first shift's end, so it
                        // moves to the second shift's start and aligns there.
                        for (int iCount = 0; iCount < shifts.Count; iCount++)
                        {
                            if (dtStartTime.Ticks >= shifts[iCount].dtStartTime.Ticks &&
                                dtStartTime.Ticks < shifts[iCount].dtEndTime.Ticks)
                            {
                                SetFinalTimeAndShifts(dtStartTime, shifts, iCount, ref shifts, ref dtStartTime, ref iFirstShiftId);
                                break;
                            }
                            else
                                if (dtStartTime.Ticks >= shifts[iCount].dtStartTime.Ticks &&
                                    dtStartTime.Ticks == shifts[iCount].dtEndTime.Ticks)
                                {
                                    // At the end of a shift that is not the last, the start jumps
                                    // to the next shift's start. At the end of the last shift, it
                                    // moves to the first shift of the next working day.
                                    if (iCount != shifts.Count - 1)
                                    {
                                        if (dtStartTime.Ticks == shifts[iCount].dtEndTime.Ticks)
                                        {
                                            if ((shifts.Count-1)>=(iCount+1))
                                            dtStartTime = shifts[iCount + 1].dtStartTime;
                                           
                                        }
                                        SetFinalTimeAndShifts(dtStartTime, shifts, iCount + 1, ref shifts, ref dtStartTime, ref iFirstShiftId);
                                    }

                                    else
                                    {
                                        if (dtStartTime.Ticks >= shifts[shifts.Count - 1].dtEndTime.Ticks)
                                        {
                                            {
                                                // The next day is read in forward mode, so holidays
                                                // after it are skipped as well, and the start
                                                // becomes that day's first shift start.
                                                DateTime dtTemp1 = dtStartTime;
                                                dtTemp1 = dtStartTime.AddDays(1);
                                                m_bHoliday = true;
                                                bGetCurrentDayShifts = true;
                                                shifts = GetShiftsForTheDate1(iWorkCenterId, ref m_bHoliday, ref dtTemp1, bGetCurrentDayShifts);
                                                dtStartTime = shifts[0].dtStartTime;
                                                SetFinalTimeAndShifts(dtStartTime, shifts, 0, ref shifts, ref dtStartTime, ref iFirstShiftId);
                                            }
                                        }
                                    }
                                }
                        }
                    }
                    else
                    {
                        // The start is before the day's first shift, so it may still fall inside a
                        // slot that began the previous evening. Example: a Tuesday 02:00 start,
                        // with Tuesday's first shift at 06:00, reads Monday. Monday's 22:00–06:00
                        // slot is kept because it ends on Tuesday, and 02:00 aligns inside it.
                        DateTime dtStartDateTemp = dtStartTime;
                        m_bHoliday = true;
                        bGetCurrentDayShifts = false;
                      // Passing false makes the reader step dtStartTime back one day first, and
                      // further back past holidays; dtStartDateTemp keeps the requested time for
                      // the comparisons.
                      var  shiftsTemp = GetShiftsForTheDate1(iWorkCenterId, ref m_bHoliday, ref dtStartTime, bGetCurrentDayShifts);
                        // Only previous-day slots that end on the requested date can contain the
                        // start.
                        shiftsTemp = shiftsTemp.Where(p => p.dtEndTime.Date == dtStartDateTemp.Date).ToList<Shifts>();
                        if (shiftsTemp.Count > 0)
                        {
                            for (int iCount = 0; iCount < shiftsTemp.Count; iCount++)
                            {
                                // The same containment test as for the current day, applied to the
                                // slots spilling over from the previous day.
                                if(dtStartDateTemp.Ticks >= shiftsTemp[iCount].dtStartTime.Ticks &&
                                dtStartDateTemp.Ticks < shiftsTemp[iCount].dtEndTime.Ticks)
                                {
                                    SetFinalTimeAndShifts(dtStartDateTemp, shiftsTemp, iCount, ref shifts, ref dtStartTime, ref iFirstShiftId);
                                    break;
                                }
                                else 
                                    if(dtStartDateTemp.Ticks >= shiftsTemp[iCount].dtStartTime.Ticks &&
                                    dtStartDateTemp.Ticks == shiftsTemp[iCount].dtEndTime.Ticks)
                                    {
                                        // At a spilled slot's end, the start moves to the next
                                        // spilled slot. If none is left, it moves to the first
                                        // slot of the requested day, taken from shifts.
                                        if (iCount != shiftsTemp.Count - 1)
                                        {
                                            SetFinalTimeAndShifts(shiftsTemp[iCount+1].dtStartTime, shiftsTemp, iCount + 1, ref shifts, ref dtStartTime, ref iFirstShiftId);  
                                            break;    
                                        }
                                        else {
                                            SetFinalTimeAndShifts(shifts[0].dtStartTime, shifts, 0, ref shifts, ref dtStartTime, ref iFirstShiftId);
                                            break;
                                        }
                                    }
                                    else 
                                        if(dtStartDateTemp.Ticks > shiftsTemp[iCount].dtEndTime.Ticks && iCount==shiftsTemp.Count-1)
                                        {
                                            // A start after the last spilled slot has ended lies
                                            // in the gap before the day's first shift, so it
                                            // aligns to that shift's start.
                                            SetFinalTimeAndShifts(shifts[0].dtStartTime, shifts, 0, ref shifts, ref dtStartTime, ref iFirstShiftId);
                                            break;
                                        }
                            }

                        }
                        else
                        {
                            //Start date does not fall between any of the shifts
                            bGetCurrentDayShifts = true;
                            // No previous-day slot reaches the requested date, so the requested
                            // day is read again and the start aligns to its first shift. For
                            // example, a 05:00 start with a first shift at 06:00 and no night slot
                            // becomes 06:00.
                            m_bHoliday = true;
                            dtStartTime = dtStartDateTemp;
                            shiftsTemp = GetShiftsForTheDate1(iWorkCenterId, ref m_bHoliday, ref dtStartTime, bGetCurrentDayShifts);
                            if (shiftsTemp[0].bRoundClockShift == true)
                            {
                                SetFinalTimeAndShifts(shiftsTemp[0].dtStartTime, shifts, 0, ref shifts, ref dtStartTime, ref iFirstShiftId);

                            }
                            else
                            {
                                SetFinalTimeAndShifts(shifts[0].dtStartTime, shifts, 0, ref shifts, ref dtStartTime, ref iFirstShiftId);
                            }
                        }
                    }
                    bStartDateSet = true;
                }
            }

                if (bFromRecursion)
                    dtStartTime = dtStartTime.Date + GetTimeSpan(shifts[0].dtStartTime);
                // Marks the first shift visited, whose available time is measured from dtStartTime
                // rather than from the shift's own start.
                bool bSameShift = true;
                TimeSpan durationtemp = TimeSpan.Zero;
                // shifts now holds only the aligned shift and those after it, in start order, so
                // the walk uses them up in time order.
                foreach (Shifts shift in shifts)
                {
                    durationtemp = TimeSpan.Zero;
                    TimeSpan totaltime = TimeSpan.Zero; 
                    if (m_b24HoursShift == true)
                    {
                        // The 24-hour slot runs from its start to the same time one day later, so
                        // durations up to 24 hours end on clock time. Longer durations have the 24
                        // hours subtracted below and continue through the next day.
                        durationtemp = shift.dtEndTime.Subtract(shift.dtStartTime);
                        if (duration.Ticks <= durationtemp.Ticks)
                        {
                            if (shifts.IndexOf(shift) == 0)
                            {
                                DateTime finalDateTime = dtStartTime.AddTicks(duration.Ticks);
                                return finalDateTime;
                            }
                        }
                    }
                    else
                    {
                        if (bSameShift)
                        {
                            // bCheckLastShift is set only by GetEndDateTimeForBackWord1. In that
                            // case the time left in the first shift is measured up to
                            // shFirstShift's end. shFirstShift stays null in this method, so this
                            // branch expects the flag to be false on forward runs. ForwardSchedule
                            // resets it before each run.
                            if (bCheckLastShift)
                            {
                                // The time left runs from the start to shFirstShift's end, taken
                                // as an absolute difference of times of day.
                                totaltime = GetTimeSpan(dtStartTime) - GetTimeSpan((shFirstShift.dtEndTime
                                    ));
                                totaltime = totaltime.Duration();
                                if (duration.Ticks <= totaltime.Ticks)
                                {
                                    DateTime tempDutaion = dtStartTime.AddTicks(duration.Ticks);
                                    TimeSpan tspTemp = GetTimeSpan(tempDutaion);
                                    tempDutaion = dtStartTime.Date + tspTemp;
                                    bExistsInSameShift = (iFirstShiftId == shFirstShift.iShiftId && bFromRecursion==false) ? true : false;
                                    return tempDutaion;
                                }
                                else
                                {
                                    TimeSpan tspTemp = GetTimeSpan(shifts[0].dtStartTime);
                                    dtStartTime = dtStartTime.Date + tspTemp;
                                    duration = duration.Subtract(totaltime);
                                }
                            }
                            // If the start's time of day is later than the shift's end time of
                            // day, the shift crosses midnight. The time left is then start to
                            // 23:59:59, plus 00:00:01 to the end, plus 2 seconds for the two
                            // skipped boundary seconds: a 23:00 start with a 06:00 end gives
                            // 0:59:59 + 5:59:59 + 0:00:02 = 7 hours. Otherwise the time left is
                            // the end time minus the start time, so 10:00 in a 06:00–14:00 shift
                            // leaves 4 hours.
                            if (GetTimeSpan(dtStartTime) > GetTimeSpan(shift.dtEndTime))
                            {
                                DateTime clockTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                                TimeSpan tempTimespan2 = (GetTimeSpan(dtStartTime) - GetTimeSpan(clockTime)).Duration();
                                if (duration.Ticks > tempTimespan2.Ticks)
                                {
                                    // When the duration reaches past midnight, dtStartTime moves
                                    // one day ahead so that the later rebuild from date plus time
                                    // of day lands on the right date. Example: Monday 23:00 plus 2
                                    // hours. dtStartTime becomes Tuesday 23:00, adding 2 hours
                                    // gives Wednesday 01:00, and Tuesday's date with 01:00 yields
                                    // Tuesday 01:00.
                                    dtStartTime = dtStartTime.AddDays(1);
                                }
                                clockTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 1);
                                TimeSpan tempTimespan3 = (GetTimeSpan(clockTime) - GetTimeSpan(shift.dtEndTime)).Duration();
                                durationtemp = (tempTimespan2 + tempTimespan3).Duration();
                                durationtemp = durationtemp.Add(new TimeSpan(0, 0, 2));

                            }
                            else { durationtemp = GetTimeSpan(shift.dtEndTime) - GetTimeSpan(dtStartTime); }
                            bSameShift = false;
                        }
                        else
                        {
                            // A later shift that crosses midnight, for example 22:00–06:00. The
                            // part before midnight is 22:00 to 23:59:59 plus 1 second, which is 2
                            // hours. A longer duration takes the whole shift, 2 hours plus
                            // 00:00:01 to 06:00 plus 1 second, which is 8 hours, and moves
                            // dtStartTime a day ahead. A duration of exactly 2 hours ends at the
                            // next midnight, so the day also moves. A shorter one ends on the same
                            // date.
                            if (GetTimeSpan(shift.dtStartTime) > GetTimeSpan(shift.dtEndTime))
                            {
                                DateTime tempDateClock = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                                TimeSpan tspTemp1 = (GetTimeSpan(shift.dtStartTime) - GetTimeSpan(tempDateClock)).Duration();
                                tspTemp1 = tspTemp1.Add(new TimeSpan(0, 0, 1));
                                if (duration.Ticks > tspTemp1.Ticks)
                                {
                                    dtStartTime = dtStartTime.AddDays(1);
                                    tempDateClock = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 1);
                                    TimeSpan tempTimespan4 = (GetTimeSpan(tempDateClock) - GetTimeSpan(shift.dtEndTime)).Duration();
                                    tempTimespan4 = tempTimespan4.Add(new TimeSpan(0, 0, 1));
                                    durationtemp = (tspTemp1 + tempTimespan4).Duration();
                                }
                                else if (duration.Ticks == tspTemp1.Ticks)
                                {
                                    dtStartTime = dtStartTime.AddDays(1);
                                    durationtemp = tspTemp1;
                                }
                                else
                                {
                                    durationtemp = tspTemp1;

                                }
                            }
                            else
                            {
                                // A shift that stays within one day offers its full length.
                                durationtemp = GetTimeSpan(shift.dtEndTime) - GetTimeSpan(shift.dtStartTime);
                            }
                        }

                        // When the rest fits, the end in the first shift is the start plus the
                        // rest; in a later shift it is that shift's start plus the rest. Both keep
                        // only the time of day and put it on dtStartTime's date, which the
                        // midnight branches above have already advanced when the end falls on the
                        // next date.
                        if (duration.Ticks <= durationtemp.Ticks)
                        {
                            if (shifts.IndexOf(shift) == 0)
                            {
                                DateTime finalDateTime = dtStartTime.AddTicks(duration.Ticks);
                                TimeSpan tspTemp = GetTimeSpan(finalDateTime);
                                finalDateTime = dtStartTime.Date + tspTemp;
                                // Reported only outside recursion, and only when the ending shift
                                // is the one the start aligned to. iFirstShiftId is a local that
                                // only the aligning first call of a run sets. Recursive calls and
                                // the later maintenance extensions therefore keep it at -1 and
                                // report false.
                                bExistsInSameShift = (iFirstShiftId == shift.iShiftId && bFromRecursion==false) ? true : false;
                                return finalDateTime;
                            }
                            else
                            {
                                DateTime finalDateTime = shift.dtStartTime.AddTicks(duration.Ticks);
                                TimeSpan tspTemp = GetTimeSpan(finalDateTime);
                                                             
                                finalDateTime = dtStartTime.Date + tspTemp;
                                bExistsInSameShift = (iFirstShiftId == shift.iShiftId && bFromRecursion==false) ? true : false;
                               
                                return finalDateTime;
                            }
                        }
                    }
                    // Subtracted for every shift that could not hold the rest, including the
                    // 24-hour slot; what is left after the last shift is carried into the next
                    // day.
                    duration = duration.Subtract(durationtemp);
                }
                // For a day whose slots stay within the day, the next call starts at midnight of
                // the next date. When a slot crosses midnight, it starts at the last shift's end
                // time on dtStartTime's date. That date is already the next one once the duration
                // has run past a midnight-crossing shift: for example, Tuesday 06:00 after a
                // 22:00–06:00 shift that began on Monday.
                TimeSpan tspLastEndTimeSpan = GetTimeSpan(shifts[shifts.Count - 1].dtEndTime);
                DateTime dtLastEndTime = dtStartTime.Date + tspLastEndTimeSpan;
                if(shifts[0].bRoundClockShift==false)
                {
                    dtLastEndTime = dtStartTime.Date.AddDays(1);
                }
                bCheckLastShift = false;
                // Cleared before recursing so the next call measures its first shift from the
                // shift's own start.
                return AddDurationForward1(iWorkCenterId,dtLastEndTime, duration,true, ref bExistsInSameShift);
        }

        /// <summary>
        /// Records the aligned start in m_dtfinalStartDateTime and in the caller's dtStartTime, and
        /// keeps the shift id at iIndex as the run's first shift. It then makes shifts the tail of
        /// shiftsTemp from iIndex onward. shiftsTemp may be a different list, such as the previous
        /// day's slots; with three slots and iIndex 1, the caller continues with the last two. An
        /// iIndex at or beyond the end of the list throws when the shift id is read.
        /// </summary>
        private void SetFinalTimeAndShifts(DateTime dtStartDateTemp, List<Shifts> shiftsTemp, int iIndex, ref List<Shifts> shifts, ref DateTime dtStartTime,ref int iFirstShiftId)
        {
            m_dtfinalStartDateTime = dtStartDateTemp;
            dtStartTime = m_dtfinalStartDateTime;
           iFirstShiftId = shiftsTemp[iIndex].iShiftId;
            shifts = shiftsTemp.GetRange(iIndex, shiftsTemp.Count - iIndex);
        }

        /// <summary>
        /// Keeps only the hour, minute and second of a DateTime, dropping the date and any
        /// milliseconds. The schedulers compare times of day with it and rebuild dates as a date
        /// plus this span.
        /// </summary>
        public TimeSpan GetTimeSpan(DateTime TimeString)
        {
            return new TimeSpan(TimeString.Hour, TimeString.Minute, TimeString.Second);
        }

        /// <summary>
        /// True once the run's start (forward) or end (backward) has been aligned. ForwardSchedule
        /// and BackwardSchedule clear it at the start of each run.
        /// </summary>
        bool bStartDateSet = false;
        /// <summary>
        /// Set when GetEndDateTimeForBackWord1 aligns a backward end; both duration walkers clear
        /// it before each recursive call.
        /// </summary>
        bool bCheckLastShift = false;


        /// <summary>
        /// Holiday flag shared with the shift readers. Their parameter of the same name shadows
        /// this field, and every call in this class passes this field by ref, so the readers update
        /// it directly. It must be set to true before each read so the reader's loop runs.
        /// </summary>
        bool m_bHoliday = false;
        //To get all shifts for the date

        private List<Shifts> GetShiftsForTheDate1(int iWorkCenterId,ref bool m_bHoliday, ref DateTime dtStartTime, bool bGetCurrentDayShifts)
        {
            // Reads the shifts of the first working day from dtStartTime, moving dtStartTime
            // through the ref. With bGetCurrentDayShifts false, the search starts one day earlier
            // and continues backwards; with true, it starts on the given day and continues
            // forwards.
            if (bGetCurrentDayShifts == false)
            {
                dtStartTime = dtStartTime.AddDays(-1);

            }
            int iStartDate = Date.DateToInt(dtStartTime);
       
            int iEndDate = Date.DateToInt(dtStartTime);

            List<Shifts> shifts = null;
            // A day whose source yields no shifts matches none of the branches below and stays
            // marked as a holiday, so the loop keeps moving day by day until some day has shifts.
            while(m_bHoliday==true)
            {
                //check for workcenter restrictions
                if (CheckCalendarWorkCenterRestrictions(iWorkCenterId, dtStartTime, dtStartTime))
                {
                    shifts = GetShiftsOfRestrictedWorkcentres1(iWorkCenterId, dtStartTime, dtStartTime);

                }
                else
                {
                    //check for workweek restrictions
                    if (IsWorkWeekShift(dtStartTime))
                    {
                        shifts = GetWorkweekShifts(dtStartTime);
                    }
                    else{
                        shifts = GetNormalShifts1(dtStartTime);
                    }
                }
                // Restriction and work-week slots (type 1) are dropped for the whole day when the
                // first cached exception of this calendar covering the date is a holiday.
                if (shifts.Count > 0 && shifts[0].iShiftType == 1)
                {
                    iStartDate = Date.DateToInt(dtStartTime);
                    iEndDate = Date.DateToInt(dtStartTime.AddDays(1));
                    var existException = CalendarStaticMethods.m_lstHoliDays.Where(p => p.CalId == iCalId && iStartDate >= (int)p.HolidayDate && iStartDate <= (int)p.ToHolidayDate).ToList();
                    if (existException.Count > 0 && existException[0].IsHoliday == true)
                    {
                        m_bHoliday = true;
                    }
                    else
                    {
                        m_bHoliday = false;
                    }
                }
                else
                if (shifts.Count > 0 && shifts[0].iShiftType == 0)
                {
                    iStartDate = Date.DateToInt(dtStartTime.AddDays(-1));
                    iEndDate = Date.DateToInt(dtStartTime.AddDays(1));
                    int iCurrentDay = Date.DateToInt(dtStartTime);
                    // For normal slots, a holiday exception removes only the shifts it lists. With
                    // slots of shifts 1, 2 and 3 and an exception listing 2, the day keeps 1 and
                    // 3, and it counts as a holiday only when nothing is left. A covering
                    // exception that is not a holiday leaves the day as read.
                    var existHoliday = CalendarStaticMethods.m_lstHoliDays.Where(p => p.CalId == iCalId && iCurrentDay >= (int)p.HolidayDate && iCurrentDay <= (int)p.ToHolidayDate).ToList();
                    if (existHoliday.Count > 0 && existHoliday[0].IsHoliday == true)
                    {
                            //get the shifts for exceptions
                        shifts = GetShiftsForholidays(dtStartTime, existHoliday[0].ShiftIds);
                        if (shifts.Count > 0)
                        {
                            m_bHoliday = false;

                        }
                        else
                        {
                            m_bHoliday = true;

                        }
                    }
                    else
                    {
                        m_bHoliday = false;

                    }
                }
                else
                if (shifts.Count > 0 && shifts[0].iShiftType == 2)  //global or workcenter restrictions
                {
                    var existException = CalendarStaticMethods.m_lstHoliDays.Where(p => p.CalId == iCalId && iStartDate >= (int)p.HolidayDate && iStartDate <= (int)p.ToHolidayDate).ToList();
                    if (existException.Count > 0 && existException[0].IsHoliday == true)
                    {
                        m_bHoliday = true;
                    }
                    else
                    {
                        m_bHoliday = false;
                    }
                }
                // A skipped day discards its shifts. Forward reads restart at midnight of the next
                // day; backward reads step back one day and keep the time of day.
                if (m_bHoliday == true)
                {
                    shifts = null;
                    if (bGetCurrentDayShifts == true)
                    {
                        TimeSpan tspTemp = new TimeSpan();
                        dtStartTime = dtStartTime.Date + tspTemp;
                        dtStartTime = dtStartTime.AddDays(1);
                    }
                    else
                    {
                        dtStartTime = dtStartTime.AddDays(-1);
                    }
                }
            }
            return shifts;
        }

        /// <summary>
        /// True when any cached restriction row of the current calendar maps this work centre and
        /// its date range contains the start date, both ends inclusive. An empty cache answers
        /// false without scanning.
        /// </summary>
        private bool CheckCalendarWorkCenterRestrictions(int iWorkCenterId, DateTime dtStartDt, DateTime dtEndDt)
        {   
            if (CalendarStaticMethods.m_lstWorkCenterRestrictions.Count == 0)
                return false;
            int iStartDate = Date.DateToInt(dtStartDt);
            int iEndDate = Date.DateToInt(dtEndDt);
            int restrictionCount = CalendarStaticMethods.m_lstWorkCenterRestrictions.Count(p => p.iCalId == iCalId && p.iWorkCenterId == iWorkCenterId && (iStartDate >= p.iStartDate && iStartDate <= p.iEnddate));
            if (restrictionCount > 0)
                return true;

            return false;
        }

        private List<Shifts> GetShiftsOfRestrictedWorkcentres1(int iWorkCenterId, DateTime dtStartDt, DateTime dtEndDt)
        {
            if (db == null)
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<Shifts> shifts = new List<Shifts>();
            int iStartDate = Date.DateToInt(dtStartDt);
            int iEndDate = Date.DateToInt(dtEndDt);
            string qry2 = string.Format(@"
            declare @iWorkCentre int ={0}
            select a.iShiftId,a.iFromTime,a.iToTime,a.iDayId  from mCal_ShiftHeader
            inner join (

            select  (mCal_ShiftDetails.iShiftId),mCal_ShiftDetails.iDayId,mCal_ShiftDetails.iFromTime,iToTime
             from  mCal_ShiftDetails
            inner join  mMRP_mMRP_Cal_WC_Res_Details on  mMRP_mMRP_Cal_WC_Res_Details.iShiftId=mCal_ShiftDetails.iShiftId
            inner join mMRP_Cal_WC_Res_Header on mMRP_Cal_WC_Res_Header.iId=mMRP_mMRP_Cal_WC_Res_Details.iHeaderId
            inner join mMRP_Cal_WC_Res_Maping on mMRP_Cal_WC_Res_Maping.iShiftId=mMRP_mMRP_Cal_WC_Res_Details.iid
            where {1} between iStartDate and iEndDate and mMRP_Cal_WC_Res_Maping.iWorkCentreId= case when @iWorkCentre =-1 then mMRP_Cal_WC_Res_Maping.iWorkCentreId else @iWorkCentre end and
            mMRP_Cal_WC_Res_Header.iCalId={3} 
            And mCal_ShiftDetails.iShiftId not in (select mMRP_mMRP_Cal_WC_Res_Details.iShiftid from mMRP_Cal_WC_Res_Header
            inner join mMRP_mMRP_Cal_WC_Res_Details on mMRP_Cal_WC_Res_Header.iId=mMRP_mMRP_Cal_WC_Res_Details.iHeaderId	
            inner join mMRP_Cal_WC_Res_Maping on mMRP_Cal_WC_Res_Maping.iShiftId=mMRP_mMRP_Cal_WC_Res_Details.iId
            where {1} between iStartDate and iEndDate  and mMRP_Cal_WC_Res_Maping.iWorkCentreId= case when @iWorkCentre=-1 then
			mMRP_Cal_WC_Res_Maping.iWorkCentreId else @iWorkCentre end)


            group by   (mCal_ShiftDetails.iShiftId),mCal_ShiftDetails.iDayId,mCal_ShiftDetails.iFromTime,iToTime
            ) a on a.iShiftId=mCal_ShiftHeader.iShiftId", iWorkCenterId,iStartDate,iEndDate,iCalId);
            List<Shifts> relshifts= new List<Shifts>();
            int iFrom = -1;
            int iTo = -1;
            bool bRound = false;
            // All rows share dtTemp. The first row whose start time is later than its end time
            // moves dtTemp to the next day, and every later row is then dated there, so a
            // 22:00–06:00 row ends on the next date. bRound records that such a row was seen.
            DateTime dtTemp = new DateTime(dtStartDt.Year, dtStartDt.Month, dtStartDt.Day);
                IDataReader idr2 = db.ExecuteReader(CommandType.Text, qry2);
                while (idr2.Read())
                {
                    Shifts shRestrictedShift = new Shifts();
                    iFrom =Convert.ToInt32(idr2["iFromTime"]);
                    iTo =Convert.ToInt32(idr2["iToTime"]);
                    shRestrictedShift.iShiftId = Convert.ToInt32(idr2["iShiftId"]);
                    shRestrictedShift.iDayId = Convert.ToInt32(idr2["iDayId"]);
                    // Type 1 puts these slots under the whole-day holiday rule in the shift
                    // readers.
                    shRestrictedShift.iShiftType = 1;
                    shRestrictedShift.dtStartTime =  dtTemp.Date + GetTimeSpan(Time.IntToTime(iFrom));
                    if (iFrom > iTo && bRound == false)
                    { dtTemp = dtTemp.AddDays(1);
                    bRound = true;
                    }
                         shRestrictedShift.dtEndTime =  dtTemp.Date + GetTimeSpan(Time.IntToTime(iTo));
                         // The slot's working length, taken as an absolute difference.
                         shRestrictedShift.tsSlotTimeWorking = (shRestrictedShift.dtEndTime - shRestrictedShift.dtStartTime).Duration();
                         // A row from the same shift as the row before it is another slot of that
                         // shift. The gap between them becomes a slot break: slots 08:00–12:00 and
                         // 13:00–17:00 give a one-hour slot break from 12:00 to 13:00. A row from
                         // a different shift records the gap as a shift break instead, and the
                         // first row gets neither.
                         if (relshifts.Count > 0 && relshifts[relshifts.Count - 1].iShiftId == shRestrictedShift.iShiftId)
                         {
                             shRestrictedShift.tsSlotTimeBreak = (relshifts[relshifts.Count - 1].dtEndTime - shRestrictedShift.dtStartTime).Duration();
                             shRestrictedShift.SlotBreakTimings = new BreakTimings();
                             shRestrictedShift.SlotBreakTimings.dtStart = relshifts[relshifts.Count - 1].dtEndTime;
                             shRestrictedShift.SlotBreakTimings.dtEnd = shRestrictedShift.dtStartTime;
                         }
                         else if (relshifts.Count > 0 && relshifts[relshifts.Count - 1].iShiftId != shRestrictedShift.iShiftId)
                         {
                             shRestrictedShift.ShiftBreakTimings = new BreakTimings();
                             shRestrictedShift.ShiftBreakTimings.dtStart = relshifts[relshifts.Count - 1].dtEndTime;
                             shRestrictedShift.ShiftBreakTimings.dtEnd = shRestrictedShift.dtStartTime;
                         }
                         relshifts.Add(shRestrictedShift);
                }
                 idr2.Close();
                 idr2.Dispose();
      
              // Sorting by start descending and then reversing gives ascending start order.
              relshifts = relshifts.OrderByDescending(p=> p.dtStartTime).Reverse().ToList<Shifts>();
              if (relshifts.Count > 0)
              { 
                // Only the first slot carries bRoundClockShift, so a list trimmed later by
                // SetFinalTimeAndShifts reads the flag from its new first entry.
                relshifts[0].bRoundClockShift = bRound;
              }
            return relshifts;
        }
   
        /// <summary>
        /// True when a cached work week of the current calendar covers the date, both ends
        /// inclusive. The date is compared in Date.DateToInt form, and an empty cache answers
        /// false.
        /// </summary>
        private bool IsWorkWeekShift(DateTime dtDate)
        {
            if (CalendarStaticMethods.m_lstWorkWeekRestrictions.Count == 0)
                return false;
            List<WorkWeekRestrictions> temp = new List<WorkWeekRestrictions>();
            temp = (from p in CalendarStaticMethods.m_lstWorkWeekRestrictions
                    where p.iCalId == iCalId &&
                    (p.iStartDate <= Date.DateToInt(dtDate) && Date.DateToInt(dtDate) <= p.iEnddate)
                    select p).ToList<WorkWeekRestrictions>();
            if (temp.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Reads the current calendar's work-week slots for the date's weekday, ordered by start
        /// time, and dates each one on dtDate as type 1 Shifts. Each row is handled on its own: a
        /// row whose start is later than its end ends on the next date, while later rows still
        /// start on dtDate. No break timings or round-clock flag are filled here.
        /// </summary>
        private List<Shifts> GetWorkweekShifts(DateTime dtDate)
        {
            if (db == null)
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // ConvertToDay supplies the 1–7 weekday number stored in iDayId.
            string sqlCmd = "SELECT mcwwsd.iShiftId, mcwwsd.iDayId,mcwwsd.iFromTime,mcwwsd.iToTime FROM mCal_WorkWeek mcww\r\n" +
                                "INNER JOIN mCal_WWShifts mcwws ON mcww.iWorkWeekId = mcwws.iWorkWeekId\r\n" +
                                "INNER JOIN mCal_WWShiftDetails mcwwsd ON mcwwsd.iShiftId = mcwws.iShiftId AND mcwwsd.iWorkWeekId = mcww.iWorkWeekId\r\n" +
                                "WHERE mcww.iCalId = " + iCalId + " AND mcwwsd.iDayId = " + ConvertToDay(dtDate) + " order by mcwwsd.iFromTime asc";
            IDataReader idr = db.ExecuteReader(CommandType.Text, sqlCmd);
            List<Shifts> shifts = new List<Shifts>();
            int iFrom = -1;
            int iTo = -1;
            while (idr.Read())
            {
                Shifts objShift = new Shifts();
                iFrom =Convert.ToInt32(idr["iFromTime"]);
                iTo =Convert.ToInt32(idr["iToTime"]);
                objShift.iShiftId = Convert.ToInt32(idr["iShiftId"]);
                objShift.iDayId = Convert.ToInt32(idr["iDayId"]);
                objShift.iShiftType = 1;
                DateTime dtFromTime = Time.IntToTime(iFrom);
                DateTime dtToTime =  Time.IntToTime(iTo);
                DateTime dtTemp = new DateTime(dtDate.Year, dtDate.Month, dtDate.Day);
                objShift.dtStartTime = dtTemp.AddTicks(dtFromTime.Ticks);
                if (iFrom > iTo)
                {
                    dtTemp = dtTemp.AddDays(1);
                }
                objShift.dtEndTime = dtTemp.AddTicks(dtToTime.Ticks);
                shifts.Add(objShift);
            }
            idr.Close();
            idr.Dispose();
            return shifts;
        }

        /// <summary>
        /// Builds the calendar's normal slots for the date's weekday as type 0 Shifts, with the
        /// same dating and break rules as the restricted reader. They come from the shared shift
        /// cache when it has entries and from the database otherwise. After sorting by start, every
        /// slot carries bRoundClockShift if any slot crossed midnight. A lone slot with equal start
        /// and end is widened to 24 hours.
        /// </summary>
        private List<Shifts> GetNormalShifts1(DateTime dtDate)
        {
            if (db == null)
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<Shifts> shifts = new List<Shifts>();
            int iFrom = -1;
            int iTo = -1;
            bool bRound = false;
            DateTime dtTemp = new DateTime(dtDate.Year, dtDate.Month, dtDate.Day);
            // With an empty cache, rows come straight from the database for this weekday. The
            // cache path filters by weekday and keeps the cache's start-time order.
            if (CalendarStaticMethods.m_lstAllShiftList.Count == 0)
            {
                string sqlCmd = "SELECT mcsd.iShiftId,iDayId,iFromTime, iToTime FROM mCal_ShiftDetails  mcsd\r\n"+
		                                "INNER JOIN mCal_ShiftHeader mcsh ON mcsd.iShiftId = mcsh.iShiftId AND mcsh.iCalId = " + iCalId + "\r\n" +
                                        "WHERE mcsd.iDayId = " + ConvertToDay(dtDate);
                IDataReader idr = db.ExecuteReader(CommandType.Text, sqlCmd);
                while (idr.Read())
                {
                    Shifts objShift = new Shifts();
                    iFrom = Convert.ToInt32(idr["iFromTime"]);
                    iTo = Convert.ToInt32(idr["iToTime"]);
                    objShift.iShiftId = Convert.ToInt32(idr["iShiftId"]);
                    objShift.iDayId = Convert.ToInt32(idr["iDayId"]);
                    // Type 0 gives these slots the partial-holiday rule of the shift readers.
                    objShift.iShiftType = 0;
                    objShift.dtStartTime = dtTemp.Date + GetTimeSpan(Time.IntToTime(iFrom));
                    if (iFrom > iTo && bRound == false)
                    {
                        dtTemp = dtTemp.AddDays(1);
                        bRound = true;
                    }
                    objShift.dtEndTime = dtTemp.Date + GetTimeSpan(Time.IntToTime(iTo));
                    objShift.tsSlotTimeWorking = (objShift.dtEndTime - objShift.dtStartTime).Duration();
                    if (shifts.Count > 0 && shifts[shifts.Count - 1].iShiftId == objShift.iShiftId)
                    {
                        objShift.tsSlotTimeBreak = (shifts[shifts.Count - 1].dtEndTime - objShift.dtStartTime).Duration();
                        objShift.SlotBreakTimings = new BreakTimings();
                        objShift.SlotBreakTimings.dtStart = shifts[shifts.Count - 1].dtEndTime;
                        objShift.SlotBreakTimings.dtEnd = objShift.dtStartTime;
                    }
                    else if (shifts.Count > 0 && shifts[shifts.Count - 1].iShiftId != objShift.iShiftId)
                    {
                        objShift.ShiftBreakTimings = new BreakTimings();
                        objShift.ShiftBreakTimings.dtStart = shifts[shifts.Count - 1].dtEndTime;
                        objShift.ShiftBreakTimings.dtEnd = objShift.dtStartTime;
                    }

                    shifts.Add(objShift);
                }
                idr.Close();
                idr.Dispose();
            }
            else
            {
                List<AllShiftList> lstShiftTemp = new List<AllShiftList>();
                lstShiftTemp = (from p in CalendarStaticMethods.m_lstAllShiftList where p.iDay == ConvertToDay(dtDate) select p).ToList<AllShiftList>();
                for (int iCount = 0; iCount < lstShiftTemp.Count; iCount++)
                {
                    Shifts objShift = new Shifts();
                    iFrom = lstShiftTemp[iCount].iFrom;
                    iTo = lstShiftTemp[iCount].iTo;
                    objShift.iShiftId = lstShiftTemp[iCount].iShiftId;
                    objShift.iDayId = lstShiftTemp[iCount].iDay;
                    objShift.iShiftType = 0;
                    objShift.dtStartTime = dtTemp.Date + GetTimeSpan(Time.IntToTime(iFrom));
                    if (iFrom > iTo && bRound == false)
                    {
                        dtTemp = dtTemp.AddDays(1);
                        bRound = true;
                    }
                    objShift.dtEndTime = dtTemp.Date + GetTimeSpan(Time.IntToTime(iTo));
                    objShift.tsSlotTimeWorking = (objShift.dtEndTime - objShift.dtStartTime).Duration();
                    if (shifts.Count > 0 && shifts[shifts.Count - 1].iShiftId == objShift.iShiftId)
                    {
                        objShift.tsSlotTimeBreak = (shifts[shifts.Count - 1].dtEndTime - objShift.dtStartTime).Duration();
                        objShift.SlotBreakTimings = new BreakTimings();
                        objShift.SlotBreakTimings.dtStart = shifts[shifts.Count - 1].dtEndTime;
                        objShift.SlotBreakTimings.dtEnd = objShift.dtStartTime;
                    }
                    else if (shifts.Count > 0 && shifts[shifts.Count - 1].iShiftId != objShift.iShiftId)
                    {
                        objShift.ShiftBreakTimings = new BreakTimings();
                        objShift.ShiftBreakTimings.dtStart = shifts[shifts.Count - 1].dtEndTime;
                        objShift.ShiftBreakTimings.dtEnd = objShift.dtStartTime;
                    }
                    shifts.Add(objShift);
                }
            }
            // A single slot with equal start and end, such as 00:00–00:00, is read as a full day.
            // Its end moves to the next date (Monday 00:00 to Tuesday 00:00), and m_b24HoursShift
            // tells AddDurationForward1 to use its 24-hour path.
            if (shifts.Count == 1)
            {
                if (shifts[0].dtStartTime == shifts[0].dtEndTime)
                {
                    shifts[0].dtEndTime = shifts[0].dtEndTime.AddDays(1);
                    m_b24HoursShift = true;
                }
            }
            shifts = shifts.OrderByDescending(p => p.dtStartTime).Reverse().ToList<Shifts>();
            if(shifts.Count > 0)
            {
                // Unlike the restricted and holiday readers, this sets the flag on every slot, so
                // it survives trimming by SetFinalTimeAndShifts.
                for (int iCount = 0; iCount < shifts.Count; iCount++)
                {
                    shifts[iCount].bRoundClockShift = bRound;
                }
            
            }

            return shifts;
        }
        
        /// <summary>
        /// Weekday number of a date, obtained through the DayOfWeek overload.
        /// </summary>
        private int ConvertToDay(DateTime dt)
        {
            return ConvertToDay(dt.DayOfWeek);
        }
        /// <summary>
        /// Maps DayOfWeek to the weekday numbers stored in iDayId, Monday 1 through Sunday 7.
        /// Sunday is 0 in DayOfWeek, so a plain cast would not match; any other value gives -1.
        /// </summary>
        private int ConvertToDay(DayOfWeek dw)
        {
            switch (dw)
            {
                case DayOfWeek.Monday:
                    return 1;
                case DayOfWeek.Tuesday:
                    return 2;
                case DayOfWeek.Wednesday:
                    return 3;
                case DayOfWeek.Thursday:
                    return 4;
                case DayOfWeek.Friday:
                    return 5;
                case DayOfWeek.Saturday:
                    return 6;
                case DayOfWeek.Sunday:
                    return 7;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Builds the normal slots for the date's weekday from the shared shift cache, leaving out
        /// every shift whose id is in arrShiftToExclude, with the same dating and break rules as
        /// GetNormalShifts1. There is no database fallback, so an empty cache gives an empty list
        /// and the caller treats the day as a holiday. Only the first slot gets bRoundClockShift.
        /// An exception is logged, and the slots built so far are returned unsorted.
        /// </summary>
        private List<Shifts> GetShiftsForholidays(DateTime dtDate,int[] arrShiftToExclude)
        {
            List<Shifts> shifts = new List<Shifts>();
            try
            {
                List<AllShiftList> lstShiftTemp = new List<AllShiftList>();
                lstShiftTemp = (from p in CalendarStaticMethods.m_lstAllShiftList where p.iDay == ConvertToDay(dtDate) select p).ToList<AllShiftList>();
                int iFrom = -1;
                int iTo = -1;
                bool bRound = false;
                DateTime dtTemp = new DateTime(dtDate.Year, dtDate.Month, dtDate.Day);
                for (int iCount = 0; iCount < lstShiftTemp.Count; iCount++)
                {
                    // Excluded slots are skipped before the break comparison, so the gap across a
                    // removed shift becomes the next kept slot's break.
                    if(arrShiftToExclude.Contains(lstShiftTemp[iCount].iShiftId)==true)
                    {
                        continue;
                    }
                    Shifts objShift = new Shifts();
                    iFrom = lstShiftTemp[iCount].iFrom;
                    iTo = lstShiftTemp[iCount].iTo;
                    objShift.iShiftId = lstShiftTemp[iCount].iShiftId;
                    objShift.iDayId = lstShiftTemp[iCount].iDay;
                    objShift.iShiftType = 0;
                    objShift.dtStartTime = dtTemp.Date + GetTimeSpan(Time.IntToTime(iFrom));
                    if (iFrom > iTo && bRound == false)
                    {
                        dtTemp = dtTemp.AddDays(1);
                        bRound = true;
                    }
                    objShift.dtEndTime = dtTemp.Date + GetTimeSpan(Time.IntToTime(iTo));
                    objShift.tsSlotTimeWorking = (objShift.dtEndTime - objShift.dtStartTime).Duration();
                    if (shifts.Count > 0 && shifts[shifts.Count - 1].iShiftId == objShift.iShiftId)
                    {
                        objShift.tsSlotTimeBreak = (shifts[shifts.Count - 1].dtEndTime - objShift.dtStartTime).Duration();
                        objShift.SlotBreakTimings = new BreakTimings();
                        objShift.SlotBreakTimings.dtStart = shifts[shifts.Count - 1].dtEndTime;
                        objShift.SlotBreakTimings.dtEnd = objShift.dtStartTime;
                    }
                    else if (shifts.Count > 0 && shifts[shifts.Count - 1].iShiftId != objShift.iShiftId)
                    {
                        objShift.ShiftBreakTimings = new BreakTimings();
                        objShift.ShiftBreakTimings.dtStart = shifts[shifts.Count - 1].dtEndTime;
                        objShift.ShiftBreakTimings.dtEnd = objShift.dtStartTime;
                    }
                    shifts.Add(objShift);
                }

                shifts = shifts.OrderByDescending(p => p.dtStartTime).Reverse().ToList<Shifts>();
                if(shifts.Count > 0)
                {
                 shifts[0].bRoundClockShift = bRound;
                }
             }
            catch (Exception ex1)
            {
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, ex1.Message, ex1.Source);

            }
            return shifts;
        }

        /*------------------------------------------Backward Scheduling---------------*/

        public FDateTime BackwardSchedule(int iWorkCenterId, ref FDateTime dtEndDtTemp, double dDuration, int iCalId, ref bool bExistsInSameShift, int iCompanyId)
        {
            // Returns the start of dDuration working hours that end at dtEndDtTemp, and writes the
            // aligned end back into dtEndDtTemp. AddDurationBackword1 aligns the requested end
            // into working time and walks the shifts back to the start. Overlapping maintenance
            // windows then move the start earlier by their lengths. Unlike the forward run there
            // is no calendar-0 shortcut, and bCheckLastShift is left for
            // GetEndDateTimeForBackWord1 to set.
            bExistsInSameShift = false;
            bStartDateSet = false;
            // Seeded with the requested end so it has a value even if alignment changes nothing.
            m_dtfinalEndDateTime = new FDateTime(CalendarType.Default).IntToDateTime(dtEndDtTemp.Value);
            DateTime dtDateTimeIssue = new FDateTime(CalendarType.Default).IntToDateTime(dtEndDtTemp.Value);
            this.iCalId = iCalId;
            this.iCompanyId = iCompanyId;
            LoadShiftsWhenOtherCalendar();
            // Same hours-to-minutes conversion as the forward run, so 1.5 hours is 90 minutes.
            TimeSpan tspDuration1 = new TimeSpan(0, Convert.ToInt32(dDuration * 60), 0);
            DateTime dtStartDate = AddDurationBackword1(iWorkCenterId,dtDateTimeIssue, tspDuration1, false, ref bExistsInSameShift);
            DateTime dtOriginalEndDt = dtStartDate;
            // Windows are looked up between the computed start and the aligned end.
            List<BreakTimings> lstMaintenance = GetWorkcenterMaintainenceDetails(iWorkCenterId, dtStartDate, m_dtfinalEndDateTime);
            TimeSpan diffBreakToStartTime = TimeSpan.Zero;
            if (lstMaintenance.Count > 0)
            {
                // Each window adds its length as working time counted back from the current start,
                // and the lengths are summed into diffBreakToStartTime.
                foreach (BreakTimings BrTimings in lstMaintenance)
                {
                        tspDuration1 = TimeSpan.Zero;
                        TimeSpan durationtemp = BrTimings.dtEnd.Subtract(BrTimings.dtStart);
                        if (m_dtfinalStartDateTime == BrTimings.dtStart)//maintenance start time clashes with actual start time
                        {
                            tspDuration1 = durationtemp;
                            dtOriginalEndDt = AddDurationBackword1(iWorkCenterId,dtOriginalEndDt, tspDuration1, false, ref bExistsInSameShift);
                            dtOriginalEndDt = m_dtfinalStartDateTime;
                            diffBreakToStartTime = diffBreakToStartTime + durationtemp;
                        }
                        else
                        {
                            tspDuration1 = durationtemp;
                            dtOriginalEndDt = AddDurationBackword1(iWorkCenterId,dtOriginalEndDt, tspDuration1, false, ref bExistsInSameShift);
                            diffBreakToStartTime = diffBreakToStartTime + durationtemp;
                        }                    
                }
            }
            string[] sFTDates = new string[3];
            sFTDates[0] = dtOriginalEndDt.ToString();
            sFTDates[1] = m_dtfinalEndDateTime.ToString();
            sFTDates[2] = diffBreakToStartTime.ToString();
            dtDateTimeIssue = m_dtfinalEndDateTime;
            // The caller's end is replaced by the aligned end. This can be earlier than requested
            // when the request fell after a shift, in a gap, or on a skipped day.
            dtEndDtTemp = new FDateTime(dtDateTimeIssue, CalendarType.Default);
            FDateTime dtDetStDt = new FDateTime(dtOriginalEndDt, CalendarType.Default);
            // Inverted as in the forward run.
            bExistsInSameShift = !bExistsInSameShift;
            return dtDetStDt;
        }

        /// <summary>
        /// Subtracts duration of working time from dtEndTime and returns the start. The first call
        /// of a run aligns the end through GetEndDateTimeForBackWord1 and trims the later shifts.
        /// Each call then walks the day's shifts from last to first, taking each one's working
        /// time, and recurses into an earlier day with whatever is left. Recursive calls first
        /// place dtEndTime at the end of that day's last shift.
        /// </summary>
        private DateTime AddDurationBackword1(int iWorkCenterId,DateTime dtEndTime, TimeSpan duration, bool bFromRecursion, ref bool bExistsInSameShift)
        {
            int iFirstShiftId = -1;
            int iStartDate = Date.DateToInt(dtEndTime);
            int iEndDate = Date.DateToInt(dtEndTime);
            m_bHoliday = true;
            Shifts shFirstShift = null;
            bool bConsiderLastShiftTime = false;
            List<Shifts> shifts = null;
            bool bGetCurrentDayShifts = true;
            // The first call reads the working day at or before dtEndTime;
            // GetShiftsForTheDateBackWord1 may move dtEndTime back over holidays.
            if (!bFromRecursion)
            {
                shifts = GetShiftsForTheDateBackWord1(iWorkCenterId, ref m_bHoliday, ref dtEndTime, bGetCurrentDayShifts);
            }
            if (bFromRecursion)
            {
                // bCurrentDay, set by the caller's tail, says dtEndTime is already on the day to
                // read; otherwise the reader steps back one day first. The end is then placed at
                // the last shift's end time on tempDate's date, the date the caller chose.
                if (bCurrentDay == true)
                    bGetCurrentDayShifts = true;
                else
                    bGetCurrentDayShifts = false;
                    DateTime tempDate = dtEndTime;
                    m_bHoliday = true;
                    shifts = GetShiftsForTheDateBackWord1(iWorkCenterId, ref m_bHoliday, ref dtEndTime, bGetCurrentDayShifts);
                    shFirstShift = null;
                    if (shifts.Count > 0)
                    {
                        shFirstShift = shifts[shifts.Count - 1];
                    }
                    dtEndTime = tempDate.Date +GetTimeSpan(shifts[shifts.Count - 1].dtEndTime);
                    bCurrentDay = false;
            }
            TimeSpan durationtemp = TimeSpan.Zero;
                bool bExecRest = true;
                //check for holidays
                if (!m_bHoliday)
                {
                    if (!bStartDateSet)
                    {
                        int iShiftsCount = (from p in shifts where p.dtStartTime < p.dtEndTime select p).Count();
                            // Runs once per run. It aligns the end, keeps only the shifts up to
                            // the one containing it, records the first shift id and sets
                            // bCheckLastShift.
                            m_dtfinalEndDateTime = GetEndDateTimeForBackWord1(ref bStartDateSet, ref shifts,
                            ref dtEndTime, ref bConsiderLastShiftTime,iWorkCenterId, ref iFirstShiftId);
                        bStartDateSet = true;
                    }
                    // Shifts are walked from last to first, so work is taken from the end
                    // backwards.
                    for (int iCount = shifts.Count - 1; iCount >= 0; iCount--)
                    {
                        Shifts shift = shifts[iCount];
                        durationtemp = TimeSpan.Zero;
                        // A shift within one day. An end inside it takes the part from the shift
                        // start to the end, so an end at 15:00 in 08:00–17:00 takes 7 hours. An
                        // end after it is first pulled back to the shift end and takes the whole
                        // shift. An end at or before its start takes nothing, and the loop moves
                        // on to the earlier shift.
                        if (Time.TimeToInt(shift.dtStartTime) < Time.TimeToInt(shift.dtEndTime))
                        {
                            if ((Time.TimeToInt(dtEndTime) <= Time.TimeToInt(shift.dtEndTime)) && 
                                (Time.TimeToInt(dtEndTime) > Time.TimeToInt(shift.dtStartTime)))
                            {
                                durationtemp = (GetTimeSpan(dtEndTime) - GetTimeSpan(shift.dtStartTime)).Duration();
                            }
                            else if(Time.TimeToInt(dtEndTime) > Time.TimeToInt(shift.dtEndTime))
                            {
                                dtEndTime = dtEndTime.Date + GetTimeSpan(shift.dtEndTime);
                                durationtemp = (GetTimeSpan(shift.dtEndTime) - GetTimeSpan(shift.dtStartTime)).Duration();
                            }
                        }
                        else
                        {
                            // A shift that crosses midnight. An end in the daytime gap between its
                            // end and its start belongs to neither part of it, so the shift is
                            // skipped.
                            if ((Time.TimeToInt(dtEndTime) > Time.TimeToInt(shift.dtEndTime)) &&
                                 (Time.TimeToInt(dtEndTime) < Time.TimeToInt(shift.dtStartTime)))
                            {
                                continue;
                            }

                                // The time since midnight is the part of the shift on the end's
                                // date. Example: shift 22:00–06:00, end 04:00, duration 5 hours.
                                // The 4 hours after midnight are not enough, so the day steps back
                                // and the 2 hours before midnight (22:00 to 23:59:59 plus 1
                                // second) are added, giving 6. That covers 5, so 4 are taken after
                                // midnight and the start is midnight minus 1 hour: 23:00 on the
                                // previous date. A 3-hour duration would end at 01:00 instead.
                                DateTime clockTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                                TimeSpan tempTimespan5 = (GetTimeSpan(dtEndTime) - GetTimeSpan(clockTime)).Duration();
                                if (duration.Ticks <= tempTimespan5.Ticks)
                                {
                                    DateTime finalDT = dtEndTime.AddTicks(-duration.Ticks);
                                    TimeSpan tspTemp = GetTimeSpan(finalDT);
                                    finalDT = finalDT.Date + tspTemp;
                                    bExistsInSameShift = (iFirstShiftId == shift.iShiftId && bFromRecursion==false) ? true : false;
                                    return finalDT;
                                }
                                dtEndTime = dtEndTime.AddDays(-1);
                                clockTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                                TimeSpan tempTimespan6 = (GetTimeSpan(clockTime) - GetTimeSpan(shift.dtStartTime)).Duration();
                                tempTimespan6 = tempTimespan6.Add(new TimeSpan(0, 0, 1));
                                durationtemp = (tempTimespan5 + tempTimespan6).Duration();
                                if (duration.Ticks <= durationtemp.Ticks)
                                {

                                    duration = duration.Subtract(tempTimespan5);
                                    dtEndTime = dtEndTime.Date.AddDays(1) + (TimeSpan.Zero);
                                    DateTime finalDt = dtEndTime.AddTicks(-duration.Ticks);
                                    TimeSpan tspTemp1 = GetTimeSpan(finalDt);
                                    finalDt = finalDt.Date + tspTemp1;
                                    bExistsInSameShift = (iFirstShiftId == shift.iShiftId && bFromRecursion==false) ? true : false;
                                    return finalDt;
                                }
                                // When even the whole shift falls short, dtEndTime becomes the
                                // shift's start on the previous date and the full length is
                                // subtracted below.
                                dtEndTime = dtEndTime.Date  + GetTimeSpan(shift.dtStartTime);
                        }

                        // If the rest is larger than this shift's share, it is subtracted and the
                        // loop moves on. If smaller, the start is the end minus the rest, keeping
                        // the time of day on dtEndTime's date. If equal, the start is the shift's
                        // start: for a shift other than the first this returns at once, and for
                        // the first the duration becomes zero and the method returns dtEndTime
                        // after the loop.
                        if(duration > durationtemp)
                         {
                             duration = duration.Subtract(durationtemp);
                         }
                         else if (duration < durationtemp)
                         {
                             DateTime finalDt = dtEndTime.AddTicks(-duration.Ticks);
                             TimeSpan tspTemp1 = GetTimeSpan(finalDt);
                             finalDt = dtEndTime.Date + tspTemp1;
                             bExistsInSameShift = (iFirstShiftId == shift.iShiftId && bFromRecursion==false) ? true : false;
                             return finalDt;
                         }
                        else if (duration == durationtemp)
                        {

                            if (iCount != 0)
                            {
                                dtEndTime = dtEndTime.Date + GetTimeSpan(shift.dtStartTime);

                                bExistsInSameShift =(iFirstShiftId == shift.iShiftId && bFromRecursion==false) ? true:false;
                                return dtEndTime;
                            }
                            else
                            {
                                dtEndTime = dtEndTime.Date + GetTimeSpan(shift.dtStartTime);
                                duration = duration.Subtract(durationtemp);
                                if (iFirstShiftId == shift.iShiftId && bFromRecursion==false)
                                {
                                    bExistsInSameShift = (iFirstShiftId == shift.iShiftId && bFromRecursion==false) ? true : false;
                                }

                            }
                        }
                    }
                }
                // Nothing is left to place, so dtEndTime is the result.
                if (duration == TimeSpan.Zero)
                {
                    return dtEndTime;
                }
                // The rest goes to an earlier day, so the previous working day is read first. If
                // exactly one of its slots crosses midnight, the end is placed at that slot's end
                // time on the following date, where the slot actually ends, and the recursive call
                // reads that earlier day again. Otherwise the end moves to the previous working
                // day's last shift end, and bCurrentDay tells the recursive call to read that day
                // as it is.
                bGetCurrentDayShifts = false;
                DateTime tempDate1 = dtEndTime;
                m_bHoliday = true;
                var shiftsCount = GetShiftsForTheDateBackWord1(iWorkCenterId, ref m_bHoliday, ref dtEndTime, bGetCurrentDayShifts);
              int iWorkShiftsCount = (from p in shiftsCount where p.dtStartTime.Date < p.dtEndTime.Date select p).Count();
              if (iWorkShiftsCount == 1)
              {
                  dtEndTime = dtEndTime.AddDays(1);
                  dtEndTime = dtEndTime.Date + GetTimeSpan(shiftsCount[shiftsCount.Count - 1].dtEndTime);
              }
              else
              {
                  dtEndTime = tempDate1;
                  dtEndTime = dtEndTime.AddDays(-1);
                  bGetCurrentDayShifts = true;
                  tempDate1 = dtEndTime;
                  m_bHoliday = true;
                  var shifts1 = GetShiftsForTheDateBackWord1(iWorkCenterId, ref m_bHoliday, ref dtEndTime, bGetCurrentDayShifts);
                  dtEndTime = dtEndTime.Date + GetTimeSpan(shifts1[shifts1.Count - 1].dtEndTime);

                  bCurrentDay = true;
              }
                DateTime dtEndTime1 = dtEndTime;
                bCheckLastShift = false;
                return AddDurationBackword1(iWorkCenterId,dtEndTime1, duration, true, ref bExistsInSameShift);
          }
        

        /// <summary>
        /// Backward twin of GetShiftsForTheDate1, with the same source order and holiday rules. It
        /// reads the first working day at or before dtEndTime, starting one day earlier when
        /// bGetCurrentDayShifts is false. Past every skipped day it steps back one day and keeps
        /// the time of day. When it skipped at least one day in current-day mode, it also moves
        /// dtEndTime onto the found day's last shift end.
        /// </summary>
        private List<Shifts> GetShiftsForTheDateBackWord1(int iWorkCenterId,ref bool m_bHoliday, ref DateTime dtEndTime, bool bGetCurrentDayShifts)
        {
            bool bGetCurrentDayShiftsTemp = false;
            if (bGetCurrentDayShifts == false)
            {
                dtEndTime = dtEndTime.AddDays(-1);
               
            }
            int iStartDate = Date.DateToInt(dtEndTime);
            int iEndDate = Date.DateToInt(dtEndTime);
            List<Shifts> shifts = null;
            // Counts skipped days; more than one skip puts the end at the last shift's end below.
            int iOoSearchStop = 0;
            while (m_bHoliday == true)
            {

                //check for workcenter restrictions
                if (CheckCalendarWorkCenterRestrictions(iWorkCenterId, dtEndTime, dtEndTime))
                {
                    shifts = GetShiftsOfRestrictedWorkcentres1(iWorkCenterId, dtEndTime, dtEndTime);

                }
                else
                {
                    //check for workweek restrictions
                    if (IsWorkWeekShift(dtEndTime))
                    {
                        shifts = GetWorkweekShifts(dtEndTime);
                    }
                    else
                    {
                        shifts = GetNormalShifts1(dtEndTime);
                    }
                }
                if (shifts.Count > 0 && shifts[0].iShiftType == 1)
                {
                    iStartDate = Date.DateToInt(dtEndTime);
                    iEndDate = Date.DateToInt(dtEndTime.AddDays(-1));
                    var existException = CalendarStaticMethods.m_lstHoliDays.Where(p => p.CalId == iCalId && iStartDate >= (int)p.HolidayDate && iStartDate <= (int)p.ToHolidayDate).ToList();
                    if (existException.Count > 0 && existException[0].IsHoliday == true)
                    {
                        m_bHoliday = true;
                    }
                    else
                    {
                        m_bHoliday = false;
                    }
                }
                else
                    if (shifts.Count > 0 && shifts[0].iShiftType == 0)
                    {
                        // Check for Holidays here
                        iStartDate = Date.DateToInt(dtEndTime.AddDays(1));
                        iEndDate = Date.DateToInt(dtEndTime.AddDays(1));
                        int iCurrentDay = Date.DateToInt(dtEndTime);
                        // Same partial-holiday rule as the forward reader: the exception's listed
                        // shifts are removed, and the day is skipped only when none remain.
                        var existHoliday = CalendarStaticMethods.m_lstHoliDays.Where(p => p.CalId == iCalId && iCurrentDay >= (int)p.HolidayDate && iCurrentDay <= (int)p.ToHolidayDate).ToList();
                        if (existHoliday.Count > 0 && existHoliday[0].IsHoliday == true)
                        {
                            //get the shifts for exceptions
                            shifts = GetShiftsForholidays(dtEndTime, existHoliday[0].ShiftIds);
                            if (shifts.Count > 0)
                            {
                                m_bHoliday = false;

                            }
                            else
                            {
                                m_bHoliday = true;

                            }
                        }
                        else
                        {
                            m_bHoliday = false;

                        }
                    }
                    else
                    if (shifts.Count > 0 && shifts[0].iShiftType == 2)  //global or workcenter restrictions
                    {
                        var existException = CalendarStaticMethods.m_lstHoliDays.Where(p => p.CalId == iCalId && iStartDate >= (int)p.HolidayDate && iStartDate <= (int)p.ToHolidayDate).ToList<ListofHolidaysForSchedule>();
                        if (existException.Count > 0 && existException[0].IsHoliday == true)
                        {
                            m_bHoliday = true;
                        }
                        else
                        {
                            m_bHoliday = false;
                        }
                    }
                // Every skip, in either mode, moves back one day with the time of day kept and
                // counts toward iOoSearchStop.
                if (m_bHoliday == true)
                {
                    iOoSearchStop = iOoSearchStop + 1;
                    shifts = null;

                    if (bGetCurrentDayShifts == true)
                    {
                        // Remembers that a current-day read had to skip, which triggers the end
                        // adjustment after the loop.
                        bGetCurrentDayShiftsTemp = bGetCurrentDayShifts;
                        dtEndTime = dtEndTime.AddDays(-1);

                    }
                    else
                    {
                        dtEndTime = dtEndTime.AddDays(-1);
                    }

                }
            }
            // Example: requested end Sunday 10:00, Sunday skipped, and Saturday's last shift ends
            // at 17:00. dtEndTime is then Saturday 10:00, earlier than 17:00 on the same date, so
            // it becomes Saturday 17:00 and work is counted back from Saturday's close. After a
            // single skip where the last shift ends on a later date than dtEndTime, the time of
            // day is kept and moved onto that date instead.
            if (bGetCurrentDayShiftsTemp)
            {
                if(dtEndTime.Ticks < shifts[shifts.Count-1].dtEndTime.Ticks)
                 {
                    if(iOoSearchStop > 1 || shifts[shifts.Count-1].dtEndTime.Date==dtEndTime.Date)
                    {
                        dtEndTime = shifts[shifts.Count - 1].dtEndTime;
                     }
                    else
                    {
                        dtEndTime = shifts[shifts.Count - 1].dtEndTime.Date + GetTimeSpan(dtEndTime);
                    }
                  }
                else
                {
                    dtEndTime = shifts[shifts.Count - 1].dtEndTime;
                }
            }

            return shifts;
        }

        /// <summary>
        /// Aligns the requested end of a backward run to working time and trims shifts to those
        /// ending at or before it. It sets m_dtfinalEndDateTime, iFirstShiftId,
        /// bConsiderLastShiftTime and bCheckLastShift, and returns the aligned end. An end after
        /// the first shift's start is matched against the day's own shifts. An end at or before it
        /// is looked up in the previous day's shifts, where slots reaching into this date live.
        /// </summary>
        private DateTime GetEndDateTimeForBackWord1(ref bool bStartDateSet, ref List<Shifts> shifts, ref DateTime dtEndTime, ref bool bConsiderLastShiftTime, int iWorkCenterId,ref int iFirstShiftId)
        {
            bool setFinalBreak = false;
            for (int iCount = 0; iCount < shifts.Count; iCount++)
            {
                if (setFinalBreak)
                {
                    break;
                }
                bool bGetCurrentDayShifts;
                List<Shifts> shiftsTemp;
                // Example with shifts 06:00–12:00 and 13:00–17:00. An end at 12:30 passes the
                // first shift and then lies at or before the second's start, so it becomes 12:00
                // and only the first shift is kept. An end at 15:00 lies inside the second shift
                // and stays as it is. An end at 18:00 reaches the last shift and is pulled back to
                // 17:00, with both shifts kept.
                if (dtEndTime.Ticks > shifts[0].dtStartTime.Ticks)
                {

                    if (iCount > 0
                         && dtEndTime.Ticks <= shifts[iCount].dtStartTime.Ticks)
                    {
                        dtEndTime = shifts[iCount - 1].dtEndTime;
                        m_dtfinalEndDateTime = dtEndTime;
                        iFirstShiftId = shifts[iCount - 1].iShiftId;
                        bConsiderLastShiftTime = true;
                        bCheckLastShift = true;
                        shifts = shifts.GetRange(0, iCount);
                        setFinalBreak = true;
                        break;
                    }
                    else
                        if (dtEndTime.Ticks > shifts[iCount].dtStartTime.Ticks
                            && dtEndTime.Ticks <= shifts[iCount].dtEndTime.Ticks)
                        {
                            m_dtfinalEndDateTime = dtEndTime;
                            iFirstShiftId = shifts[iCount].iShiftId;
                            bConsiderLastShiftTime = true;
                            bCheckLastShift = true;
                            shifts = shifts.GetRange(0, iCount + 1);
                            setFinalBreak = true;
                            break;
                        }
                        else if (dtEndTime.Ticks == shifts[iCount].dtStartTime.Ticks)
                        {
                            dtEndTime = shifts[iCount].dtEndTime;
                            m_dtfinalEndDateTime = dtEndTime;
                            iFirstShiftId = shifts[iCount - 1].iShiftId;
                            bConsiderLastShiftTime = true;
                            bCheckLastShift = true;
                            shifts = shifts.GetRange(0, iCount);
                            setFinalBreak = true;
                            break;
                        }
                        else if (iCount == shifts.Count - 1 && dtEndTime.Ticks > shifts[0].dtStartTime.Ticks)
                        {
                            dtEndTime = shifts[iCount].dtEndTime;
                            m_dtfinalEndDateTime = dtEndTime;
                            iFirstShiftId = shifts[0].iShiftId;
                            bConsiderLastShiftTime = true;
                            bCheckLastShift = true;
                            shifts = shifts.GetRange(0, shifts.Count);
                            setFinalBreak = true;
                            break;
                        }
                    
                }
                else
                {
                    //start date clashes in the date+1 shifts;
                    bGetCurrentDayShifts = true;
                    DateTime dtEndDateTemp = dtEndTime;
                    dtEndTime = dtEndTime.AddDays(-1);
                    m_bHoliday = true;
                    shiftsTemp = GetShiftsForTheDateBackWord1(iWorkCenterId,ref m_bHoliday, ref dtEndTime, bGetCurrentDayShifts);
                    shiftsTemp = shiftsTemp.Where(p => p.dtEndTime.Date <= dtEndDateTemp.Date).ToList<Shifts>();
                    
                    if (shiftsTemp.Count > 0)
                    {
                        // iEndShiftCount counts the slots examined from the end, 0 for the last,
                        // so GetRange keeps every slot up to the matching one. With three slots
                        // and a match at index 1, it is 1, keeping indexes 0 and 1.
                        int iEndShiftCount = -1;
                        for (int Incre = shiftsTemp.Count-1; Incre >= 0; Incre--)
                        {
                            iEndShiftCount++;
                            // An end after a slot's end is pulled back to that slot's end. An end
                            // inside a slot stays. An end exactly at the start of a slot other
                            // than the first moves to the previous slot's end.
                            if (dtEndDateTemp.Ticks > shiftsTemp[Incre].dtEndTime.Ticks)
                            {
                                dtEndTime = shiftsTemp[Incre].dtEndTime;
                                m_dtfinalEndDateTime = dtEndTime;
                                iFirstShiftId = shiftsTemp[Incre].iShiftId;
                                bConsiderLastShiftTime = true;
                                bCheckLastShift = true;
                                shifts = shiftsTemp.GetRange(0, shiftsTemp.Count - iEndShiftCount);
                                setFinalBreak = true;
                                break;
                            }
                            else if (dtEndDateTemp.Ticks <= shiftsTemp[Incre].dtEndTime.Ticks && dtEndDateTemp.Ticks > shiftsTemp[Incre].dtStartTime.Ticks)
                            {
                                dtEndTime = dtEndDateTemp;
                                m_dtfinalEndDateTime = dtEndTime;
                                iFirstShiftId = shiftsTemp[Incre].iShiftId;
                                bConsiderLastShiftTime = true;
                                bCheckLastShift = true;
                                shifts = shiftsTemp.GetRange(0, shiftsTemp.Count - iEndShiftCount);
                                setFinalBreak = true;
                                break;
                            }
                            else if(dtEndDateTemp.Ticks == shiftsTemp[Incre].dtStartTime.Ticks && Incre != 0)
                            {
                                dtEndTime = shiftsTemp[Incre - 1].dtEndTime;
                                m_dtfinalEndDateTime = dtEndTime;
                                iFirstShiftId = shiftsTemp[Incre - 1].iShiftId;
                                bConsiderLastShiftTime = true;
                                bCheckLastShift = true;
                                shifts = shiftsTemp.GetRange(0, shiftsTemp.Count - iEndShiftCount-1);
                                setFinalBreak = true;
                                break;
                            }
                        }

                    }
                    else
                    {
                        bGetCurrentDayShifts = true;
                        m_bHoliday = true;
                        dtEndTime = dtEndDateTemp;
                        dtEndTime = dtEndDateTemp.AddDays(-1);
                        shiftsTemp = GetShiftsForTheDateBackWord1(iWorkCenterId,ref m_bHoliday, ref dtEndTime, bGetCurrentDayShifts);
                        // A round-the-clock shift takes the end time from shiftsTemp, which was
                        // re-read for the previous day. Otherwise it comes from shifts, the list
                        // of the original day.
                        List<Shifts> lstEndShifts = shiftsTemp[0].bRoundClockShift == true ? shiftsTemp : shifts;
                        dtEndTime = lstEndShifts[lstEndShifts.Count - 1].dtEndTime;
                        m_dtfinalEndDateTime = dtEndTime;
                        iFirstShiftId = lstEndShifts[lstEndShifts.Count - 1].iShiftId;
                        bConsiderLastShiftTime = true;
                        bCheckLastShift = true;
                        setFinalBreak = true;
                        break;
                    }

                }

            }
            // m_dtfinalEndDateTime keeps the value BackwardSchedule seeded when no branch matched.
            bStartDateSet = true;
            return m_dtfinalEndDateTime;

        }


        /*-----------------------------------------Calendar UtilityMethods-----------------------------------------*/
        public FDateTime[] GetShiftStartTimeAndEndTimesForForward(FDateTime dtDateTime, int iWorkCenterId, int iCalenderId)
        {
             // Returns the start and end of the shift window at or after dtDateTime, moving to
             // later days when a day has none. Only the shift source is consulted, not holidays or
             // exceptions. Example with shifts 08:00–12:00 and 13:00–17:00: 09:15 gives
             // 09:15–12:00, and 12:30 gives 13:00–17:00.
             iCalId=  iCalenderId;
            FDateTime[] dtShiftDates = new FDateTime[2];
            FDateTime dtStrtDt = dtDateTime;
            FDateTime dtEndDt = dtDateTime;
           bool blTemp = false; 
           try
            {
                bool bfound = false;
                while (!bfound)
                {
                    // Rebuilt on each pass from dtDateTime, which the day steps below move.
                    DateTime dtstTime = new DateTime(dtDateTime.Year, dtDateTime.Month, dtDateTime.Day,
                    dtDateTime.Hour, dtDateTime.Minutes, dtDateTime.Seconds);
                    List<Shifts> shifts = GetShiftsForTimes(iWorkCenterId, dtstTime);
                    List<Shifts> temp= shifts.OrderBy(p=> p.dtStartTime).ToList<Shifts>();
                  
                    // An empty day moves dtDateTime one day forward. blTemp then makes the first
                    // day with shifts return its first shift whole.
                    if (temp.Count == 0)
                    {
                        dtDateTime = dtDateTime.Add(1, AddDateTime.Days);
                        blTemp = true;
                        continue;
                    }
                    else
                    {
                        if (blTemp==true && shifts.Count > 0)
                        {
                            dtStrtDt = new FDateTime(temp[0].dtStartTime, CalendarType.Default);
                            dtEndDt = new FDateTime(temp[0].dtEndTime, CalendarType.Default);
                            blTemp = false;
                            bfound = true;
                            break;
                        }
                        // At or after the day's last end, the answer is the next day's first
                        // shift. If that day is empty too, the search restarts from dtEndDt plus
                        // two days.
                        if (dtstTime.Ticks >= temp[temp.Count - 1].dtEndTime.Ticks)
                        {
                            var shifttemp = GetShiftsForTimes(iWorkCenterId, dtstTime.AddDays(1));
                             var shifttemp1 = shifttemp.OrderBy(p => p.dtStartTime).ToList<Shifts>();
                            if (shifttemp1.Count == 0)
                            {
                                blTemp = true;
                                dtDateTime = dtEndDt.Add(2, AddDateTime.Days);
                                continue;
                            }
                            else
                            {
                                dtStrtDt = new FDateTime(shifttemp1[0].dtStartTime, CalendarType.Default);
                                 dtEndDt = new FDateTime(shifttemp1[0].dtEndTime, CalendarType.Default);
                                 bfound = true;
                                 break;
                            }
                        }
                        else
                        {
                            if(temp !=null && temp.Count>0)
                            { 
                            for (int iCount = 0; iCount <= temp.Count-1; iCount++)
                            {
                                if (dtstTime.Ticks >= temp[iCount].dtStartTime.Ticks &&
                                    dtstTime.Ticks < temp[iCount].dtEndTime.Ticks)
                                {
                                    // Inside a shift, the window starts at the time itself unless
                                    // that time is exactly the shift's start.
                                    if (dtstTime.Ticks > temp[iCount].dtStartTime.Ticks)
                                        dtStrtDt = new FDateTime(dtstTime, CalendarType.Default);
                                    else
                                        dtStrtDt = new FDateTime(shifts[iCount].dtStartTime, CalendarType.Default);
                                    dtEndDt = new FDateTime(shifts[iCount].dtEndTime, CalendarType.Default);
                                    bfound = true;
                                    break;
                                }
                                else if (dtstTime.Ticks <= temp[iCount].dtStartTime.Ticks)
                                {
                                    dtStrtDt = new FDateTime(shifts[iCount].dtStartTime, CalendarType.Default);
                                    dtEndDt = new FDateTime(shifts[iCount].dtEndTime, CalendarType.Default);
                                    bfound = true;
                                    break;
                                }
                                else if (dtstTime.Ticks >= temp[iCount].dtEndTime.Ticks && iCount == temp.Count - 1)
                                {
                                    dtEndDt = dtEndDt.Add(1,AddDateTime.Days);
                                    break;
                                }
                            }
                        }
                            else
                            {
                                bfound = true;
                            }
                        }
                    }
                }
                dtShiftDates[0] = dtStrtDt;
                dtShiftDates[1] = dtEndDt;
                return dtShiftDates;
            }
              catch(Exception ex)
            {
                // On failure, including a null list from GetShiftsForTimes, the error is logged
                // and the array is returned with its entries still unset.
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, ex.Message, ex.Source);
                return dtShiftDates;
            }
        }

        /// <summary>
        /// Returns the end of the first shift whose window contains dtDateTime, both ends
        /// inclusive, or dtDateTime itself when no shift contains it or the day has none. With
        /// 08:00–12:00 and 12:00–16:00, a time of 12:00 matches the first shift and gives 12:00.
        /// Holidays are not consulted.
        /// </summary>
        public FDateTime GetShiftEndTime(FDateTime dtDateTime, int iWorkCenterId, int iCalenderId, int iCompanyId)
        {
            iCalId = iCalenderId;
            this.iCompanyId = iCompanyId;
            DateTime dtstTime = new DateTime(dtDateTime.Year, dtDateTime.Month, dtDateTime.Day,
            dtDateTime.Hour, dtDateTime.Minutes, dtDateTime.Seconds);
            FDateTime dtEndDt = dtDateTime;            
            List<Shifts> shifts = GetShiftsForTimes(iWorkCenterId,dtstTime);
            if (shifts != null && shifts.Count>0)
            {
                for (int iCount = 0; iCount < shifts.Count; iCount++)
                {
                    if (dtstTime.Ticks >= shifts[iCount].dtStartTime.Ticks &&
                        dtstTime.Ticks <= shifts[iCount].dtEndTime.Ticks)
                    {
                        dtEndDt = new FDateTime(shifts[iCount].dtEndTime, CalendarType.Default);
                       break;
                    }
                   
                }
            }
            else{return dtDateTime;}
                return dtEndDt;
           
           
        }

        /// <summary>
        /// Picks the work centre's cached maintenance windows that lie wholly inside dtStartTime to
        /// dtEndTime, or that end inside that span. A window starting before dtStartTime and ending
        /// after dtEndTime meets neither test and is not returned. An empty cache gives a new empty
        /// list.
        /// </summary>
        private List<BreakTimings> GetWorkcenterMaintainenceDetails(int iWorkCenterId, DateTime dtStartTime, DateTime dtEndTime)
        {
            List<BreakTimings> lstMaintenance = new List<BreakTimings>();
            if (CalendarStaticMethods.m_lstBreakTimings.Count == 0)
                return lstMaintenance;
            lstMaintenance = CalendarStaticMethods.m_lstBreakTimings.Where(p => p.iWorkcenterId == iWorkCenterId &&
                ((p.dtStart >= dtStartTime && p.dtEnd <= dtEndTime) || (p.dtEnd >= dtStartTime && p.dtEnd <= dtEndTime))).ToList<BreakTimings>();
            return lstMaintenance;
        }

        /// <summary>
        /// Reverse counterpart of GetShiftStartTimeAndEndTimesForForward: finds the shift window at
        /// or before dtDateTime, moving to earlier days when a day has none. Inside a shift (after
        /// its start, up to and including its end), the window runs from that shift's start to
        /// dtDateTime itself. Example with 08:00–12:00 and 13:00–17:00: 15:00 gives 13:00–15:00,
        /// and 12:30 gives 08:00–12:00.
        /// </summary>
        public FDateTime[] GetShiftStartTimeAndEndTimesForReverse(FDateTime dtDateTime, int iWorkCenterId, int iCalenderId)
        {
            iCalId = iCalenderId;
            FDateTime[] dtShiftDates = new FDateTime[2];
            FDateTime dtStrtDt = dtDateTime;
            FDateTime dtEndDt = dtDateTime;
            bool blTemp = false;
            try
            {
                bool bfound = false;
                while (!bfound)
                {
                    DateTime dtstTime = new DateTime(dtDateTime.Year, dtDateTime.Month, dtDateTime.Day,
                    dtDateTime.Hour, dtDateTime.Minutes, dtDateTime.Seconds);
                    List<Shifts> shifts = GetShiftsForTimes(iWorkCenterId, dtstTime);
                    List<Shifts> temp = shifts.OrderBy(p => p.dtStartTime).ToList<Shifts>();

                    // An empty day moves dtDateTime one day back; the first day found after that
                    // returns its last shift whole.
                    if (temp.Count == 0)
                    {
                        dtDateTime = dtDateTime.Add(-1, AddDateTime.Days);
                        blTemp = true;
                        continue;
                    }
                    else
                    {
                        if (blTemp == true && shifts.Count > 0)
                        {
                            dtStrtDt = new FDateTime(temp[temp.Count - 1].dtStartTime, CalendarType.Default);
                            dtEndDt = new FDateTime(temp[temp.Count - 1].dtEndTime, CalendarType.Default);
                            blTemp = false;
                            bfound = true;
                            break;
                        }
                        // At or before the day's first start, the answer is the previous day's
                        // last shift. If that day is empty, the search restarts two days before
                        // dtEndDt.
                        if (dtstTime.Ticks <= temp[0].dtStartTime.Ticks)
                        {
                            var shifttemp = GetShiftsForTimes(iWorkCenterId, dtstTime.AddDays(-1));
                            var shifttemp1 = shifttemp.OrderBy(p => p.dtStartTime).ToList<Shifts>();
                            if (shifttemp1.Count == 0)
                            {
                                blTemp = true;
                                dtDateTime = dtEndDt.Add(-2, AddDateTime.Days);
                                continue;
                            }
                            else
                            {
                                dtStrtDt = new FDateTime(shifttemp1[shifttemp1.Count - 1].dtStartTime, CalendarType.Default);
                                dtEndDt = new FDateTime(shifttemp1[shifttemp1.Count - 1].dtEndTime, CalendarType.Default);
                                bfound = true;
                                break;
                            }
                        }
                        else
                        {
                            if (temp != null && temp.Count > 0)
                            {
                                for (int iCount = temp.Count - 1; iCount >= 0; iCount--)
                                {
                                    if (dtstTime.Ticks <= temp[iCount].dtEndTime.Ticks &&
                                        dtstTime.Ticks > temp[iCount].dtStartTime.Ticks)
                                    {
                                        dtStrtDt = new FDateTime(shifts[iCount].dtStartTime, CalendarType.Default);
                                        bfound = true;
                                        break;
                                    }
                                    else if (dtstTime.Ticks >= temp[iCount].dtEndTime.Ticks)
                                    {
                                        dtStrtDt = new FDateTime(shifts[iCount].dtStartTime, CalendarType.Default);
                                        dtEndDt = new FDateTime(shifts[iCount].dtEndTime, CalendarType.Default);
                                        bfound = true;
                                        break;
                                    }
                                    else if (dtstTime.Ticks <= temp[iCount].dtStartTime.Ticks && iCount == 0)
                                    {
                                        dtEndDt = dtEndDt.Add(-1, AddDateTime.Days);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bfound = true;
                            }
                        }
                    }
                }
                dtShiftDates[0] = dtStrtDt;
                dtShiftDates[1] = dtEndDt;
                return dtShiftDates;
            }
            catch (Exception ex)
            {
                // As in the forward variant, a failure is logged and the array comes back with its
                // entries unset.
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, ex.Message, ex.Source);
                return dtShiftDates;
            }
        }


        //Get the shifts for the time: workcenter restriction, workweek or normal shifts
        private List<Shifts> GetShiftsForTimes(int iWorkCenterId, DateTime dtStartTime)
        {
            // Unlike the scheduling readers, this makes a single pick for the given date with no
            // holiday or exception check. Restricted work centres go through
            // GetShiftsOfRestrictedWorkcentres, whose slots are type 2. A failure is logged and
            // returns null, which the callers either test for or catch.
            try
            {
                int iStartDate = Date.DateToInt(dtStartTime);
                int iEndDate = Date.DateToInt(dtStartTime);

                List<Shifts> shifts = null;
                    //check for workcenter restrictions
                    if (CheckCalendarWorkCenterRestrictions(iWorkCenterId, dtStartTime, dtStartTime))
                    {
                        shifts = GetShiftsOfRestrictedWorkcentres(iWorkCenterId, dtStartTime, dtStartTime);

                    }
                    else
                    {
                        //check for workweek restrictions
                        if (IsWorkWeekShift(dtStartTime))
                        {
                            shifts = GetWorkweekShifts(dtStartTime);
                        }
                        else
                        {
                            shifts = GetNormalShifts1(dtStartTime);
                        }
                    }
                
                return shifts;
            }
            catch (Exception ex)
            {
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, ex.Message, ex.Source);
                return null;
            }
        }

        /// <summary>
        /// Reads restricted slots ordered by start time and dates each one on dtStartDt's date. A
        /// slot whose end comes before its start ends on the next date, so 22:00–06:00 runs to
        /// 06:00 the following day. Equal start and end stays a zero-length slot. Each row is
        /// handled on its own, with no break timings or round-clock flag.
        /// </summary>
        private List<Shifts> GetShiftsOfRestrictedWorkcentres(int iWorkCenterId, DateTime dtStartDt, DateTime dtEndDt)
        {
            if (db == null)
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<Shifts> shifts = new List<Shifts>();
            int iStartDate = Date.DateToInt(dtStartDt);
            int iEndDate = Date.DateToInt(dtEndDt);
            string qry2 = string.Format(@"
            declare @iWorkCentre int ={0}
            select a.iShiftId,a.iFromTime,a.iToTime,a.iDayId  from mCal_ShiftHeader
            inner join (

            select  (mCal_ShiftDetails.iShiftId),mCal_ShiftDetails.iDayId,mCal_ShiftDetails.iFromTime,iToTime
             from  mCal_ShiftDetails
            inner join  mMRP_mMRP_Cal_WC_Res_Details on  mMRP_mMRP_Cal_WC_Res_Details.iShiftId=mCal_ShiftDetails.iShiftId
            inner join mMRP_Cal_WC_Res_Header on mMRP_Cal_WC_Res_Header.iId=mMRP_mMRP_Cal_WC_Res_Details.iHeaderId
            inner join mMRP_Cal_WC_Res_Maping on mMRP_Cal_WC_Res_Maping.iShiftId=mMRP_mMRP_Cal_WC_Res_Details.iid
            where iStartDate >= {1} and  {2}<=iEndDate and mMRP_Cal_WC_Res_Maping.iWorkCentreId= case when @iWorkCentre =-1 then mMRP_Cal_WC_Res_Maping.iWorkCentreId else @iWorkCentre end and
            mMRP_Cal_WC_Res_Header.iCalId={3} 

            group by   (mCal_ShiftDetails.iShiftId),mCal_ShiftDetails.iDayId,mCal_ShiftDetails.iFromTime,iToTime
            ) a on a.iShiftId=mCal_ShiftHeader.iShiftId order by a.iFromTime asc", iWorkCenterId, iStartDate, iEndDate, iCalId);
      
            IDataReader idr2 = db.ExecuteReader(CommandType.Text, qry2);
            while (idr2.Read())
            {
                Shifts shRestrictedShift = new Shifts();
                shRestrictedShift.iShiftId = Convert.ToInt32(idr2["iShiftId"]);
                shRestrictedShift.iDayId=Convert.ToInt32(idr2["iDayId"]);
                 shRestrictedShift.dtStartTime = dtStartDt.Date + GetTimeSpan(Time.IntToTime(Convert.ToInt32(idr2["iFromTime"])));
                 shRestrictedShift.dtEndTime = dtStartDt.Date + GetTimeSpan(Time.IntToTime(Convert.ToInt32(idr2["iToTime"])));
                 if (shRestrictedShift.dtEndTime < shRestrictedShift.dtStartTime)
                     shRestrictedShift.dtEndTime = shRestrictedShift.dtEndTime.AddDays(1);
                shRestrictedShift.iShiftType = 2;
                shifts.Add(shRestrictedShift);

            }
                   if (!idr2.IsClosed)
                idr2.Close();
            return shifts;
        }


        /// <summary>
        /// Returns the start of the first shift whose window contains dtDateTime, both ends
        /// inclusive, or dtDateTime when none does or the day has none. Holidays are not consulted,
        /// and errors are logged and return dtDateTime.
        /// </summary>
        public FDateTime GetShiftStartTime(FDateTime dtDateTime, int iWorkCenterId, int iCalenderId, int iCompanyId)
        {
            iCalId = iCalenderId;
            this.iCompanyId = iCompanyId;
            FDateTime dtStrtime = dtDateTime;
            try
            {
                DateTime dtstTime = new DateTime(dtDateTime.Year, dtDateTime.Month, dtDateTime.Day,
                dtDateTime.Hour, dtDateTime.Minutes, dtDateTime.Seconds);
                List<Shifts> shifts = GetShiftsForTimes(iWorkCenterId, dtstTime);
                if (shifts != null && shifts.Count > 0)
                {
                    for (int iCount = 0; iCount < shifts.Count; iCount++)
                    {
                        if (dtstTime.Ticks <= shifts[iCount].dtEndTime.Ticks && shifts[iCount].dtStartTime.Ticks <= dtstTime.Ticks)
                        {
                            dtStrtime = new FDateTime(shifts[iCount].dtStartTime, CalendarType.Default);
                            break;
                        }

                    }
                }
                else { return dtDateTime; }
                return dtStrtime;
            }
            catch (Exception ex)
            {
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, ex.Message, ex.Source);
                return dtStrtime;
            }
        }



        /// <summary>
        /// Returns the start of the first shift window found from dt that does not begin today.
        /// While dt is on today's date and its window starts today, dt jumps to that window's end
        /// and the search repeats. Example: with today's windows 08:00–12:00 and 13:00–17:00 and dt
        /// today at 09:00, dt moves to 12:00, then to 17:00, and tomorrow's 08:00 start is
        /// returned. When dt is not on today's date, its window's start is returned directly. The
        /// lookup uses work centre 0.
        /// </summary>
        public DateTime GetAvailableShiftOnDate(FDateTime dt, int iWorkcenter, int iCalender, int iCompanyId)
        {
            try
            {
                iCalId = iCalender;
                this.iCompanyId = iCompanyId;
                FDateTime finalDateTime= dt;
                while (finalDateTime >= dt)
               {
                   
                   FDateTime[] fDateTime = GetShiftStartTimeAndEndTimesForForward(dt, 0, iCalId);
                   if(fDateTime.Length==0)
                   {
                       continue;
                   }
                   else
                   {
                         if (finalDateTime <= dt && finalDateTime.DateTime.Date == DateTime.Now.Date && fDateTime[0].DateTime.Date == DateTime.Now.Date)
                         {
                              dt = fDateTime[1];
                              finalDateTime = dt;
                         }
                         else
                         {
                              dt = fDateTime[0];
                              return dt.DateTime;
                          }
                   }
               }
            }
            catch (Exception)
            {
                return dt.DateTime;
            }

            return dt.DateTime;
        }



        /// <summary>
        /// Lists a calendar's restriction headers as IdNameTag, with the header id, its name, and
        /// the calendar id in Tag. The db field is replaced by the database for iCompanyId. Errors
        /// are logged and return null, not an empty list.
        /// </summary>
        public List<IdNameTag> LoadRestricts(int iCalenderId, int iCompanyId)
        {
            try
            {
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                System.Data.Common.DbCommand cmdmadmin = null;
                System.Data.IDataReader madmin1 = null;
                string strItemsSql = "";                
                List<IdNameTag> calMngr = new List<IdNameTag>();
                strItemsSql = "select iId,strRestrictName,iCalId from mMRP_Cal_WC_Res_Header where iCalId=" + iCalenderId;
                cmdmadmin = db.GetSqlStringCommand(strItemsSql);
                madmin1 = db.ExecuteReader(cmdmadmin);
                while (madmin1.Read())
                {
                    IdNameTag objrestricts = new IdNameTag();
                    objrestricts.ID = Convert.ToInt32(madmin1["iId"]);
                    objrestricts.Name = madmin1["strRestrictName"].ToString();
                    objrestricts.Tag = Convert.ToInt32(madmin1["iCalId"]);
                    calMngr.Add(objrestricts);
                }
                madmin1.Close();
                cmdmadmin.Connection.Close();
                return calMngr;
            }
            catch (Exception ex)
            {
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, ex.Message, ex.Source);
                return null;
            }
        }

        /// <summary>
        /// Gathers into one ShiftWCDetails the calendar's shifts, the work centres whose capacity
        /// uses this calendar, and restriction iRestrictId with its details and mappings. Both
        /// lists come from one command with two result sets: inext sends the first set to shifts
        /// and the second to work centres. Errors return null.
        /// </summary>
        public ShiftWCDetails LoadShiftWCDetails(int iCalendarId, int iRestrictId, int iCompanyId)
        {
            try
            {
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                System.Data.Common.DbCommand cmdmadmin = null;
                System.Data.IDataReader madmin1 = null;
                string strItemsSql = "";
                ShiftWCDetails objShiftWCD = new ShiftWCDetails();

                List<IdNameTag> calMngrShift = new List<IdNameTag>();
                List<IdNameTag> calMngrWc = new List<IdNameTag>();
                // The work-centre query keeps distinct work centres from tree 0 with iStatus below
                // 5 that are linked to a capacity, also from tree 0 with iStatus below 5, whose
                // iCalender is this calendar.
                strItemsSql = string.Format(@"	select iCalId,iShiftId,sShiftName szShiftName from  mCal_ShiftHeader where iCalId={0};
                                            select distinct WC.iMasterId,WC.sName,WC.sCode 
                                            from 
                                            (select mMrp_WorkCenter.iMasterId,sName,sCode from mMrp_WorkCenter 
                                            inner join muMrp_WorkCenter on mMrp_WorkCenter.iMasterId=muMrp_WorkCenter.iMasterId
                                            inner join mMrp_WorkCenterTreeDetails on  mMrp_WorkCenterTreeDetails.iMasterId=muMrp_WorkCenter.iMasterId
                                            and mMrp_WorkCenterTreeDetails.iTreeId=0 And iStatus < 5) WC
                                            inner join muMrp_WorkCenter_Capacity_Details
                                            on WC.iMasterId=muMrp_WorkCenter_Capacity_Details.iMasterId 
                                            inner join
                                            (select mMrp_Capacity.iMasterId,muMrp_Capacity.iCalender from mMrp_Capacity
                                            inner join muMrp_Capacity on mMrp_Capacity.iMasterId= muMrp_Capacity.iMasterId
                                            inner join mMrp_CapacityTreeDetails  on mMrp_Capacity.iMasterId=mMrp_CapacityTreeDetails.iMasterId
                                            and mMrp_CapacityTreeDetails.iTreeId=0 And iStatus < 5 )Cap
                                            on Cap.iMasterId=muMrp_WorkCenter_Capacity_Details.iCapcity and cap.iCalender={0}", iCalendarId);
              
                cmdmadmin = db.GetSqlStringCommand(strItemsSql);
                madmin1 = db.ExecuteReader(cmdmadmin);

                int inext = 0;
                do
                {
                    if (inext == 0)
                    {
                        while (madmin1.Read())
                        {
                            IdNameTag objIdName = new IdNameTag();
                            // Tag holds the calendar id for shifts and 0 for work centres.
                            objIdName.Tag = Convert.ToInt64(madmin1["iCalId"]);
                            objIdName.ID = Convert.ToInt32(madmin1["iShiftId"]);
                            objIdName.Name = Convert.ToString(madmin1["szShiftName"]);
                            calMngrShift.Add(objIdName);
                        }
                        inext = inext + 1;
                    }
                    else if(inext == 1)
                    {
                        while (madmin1.Read())
                        {
                            IdNameTag objIdName = new IdNameTag();
                            objIdName.Tag = 0;
                            objIdName.ID = Convert.ToInt32(madmin1["iMasterId"]);
                            objIdName.Name = Convert.ToString(madmin1["sName"]);
                            calMngrWc.Add(objIdName);
                        }
                        inext = inext + 1;
                    }
                } while (madmin1.NextResult());
               
                madmin1.Close();
                objShiftWCD.lstShifts = calMngrShift;
                objShiftWCD.lstWorkcenters = calMngrWc;

                // A missing header gives a header object with default fields and empty lists, not
                // null; objCalWCRestrictHeader is null only if that call failed.
                CalWCRestrictHeader objRestrctHeader = LoadCalShiftWCRestrictInformation(iCalendarId, iRestrictId, iCompanyId);
                objShiftWCD.objCalWCRestrictHeader = objRestrctHeader;
                return objShiftWCD;
            }
            catch (Exception oEx)
            {
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, oEx.Message, oEx.Source);                return null;
            }
        }
        /// <summary>
        /// Loads restriction iRestrictId of a calendar in three queries: the header, its detail
        /// rows (one per restricted shift), and its mapping rows, which link a detail row and its
        /// shift to a work centre. Each reader and its connection are closed before the next query
        /// runs. Errors are logged at the information level and return null.
        /// </summary>
        public CalWCRestrictHeader LoadCalShiftWCRestrictInformation(int iCalendarId, int iRestrictId, int iCompanyId)
        {
            try
            {
                CalWCRestrictHeader objCalWCRHeader= new CalWCRestrictHeader();
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                System.Data.Common.DbCommand cmdmadmin = null;
                System.Data.IDataReader madmin1 = null;
                string strItemsSql = "";
                strItemsSql = string.Format("select iId,strRestrictName,iCalId,iStartDate,iEndDate from mMRP_Cal_WC_Res_Header where iCalId={0} and iId={1}",iCalendarId,iRestrictId);
                cmdmadmin = db.GetSqlStringCommand(strItemsSql);
                madmin1 = db.ExecuteReader(cmdmadmin);
                // Header fields are filled only when the row exists.
                if (madmin1.Read())
                {
                 
                    objCalWCRHeader.RestrictId = Convert.ToInt32(madmin1["iId"]);
                    objCalWCRHeader.RestrictName = madmin1["strRestrictName"].ToString();
                    objCalWCRHeader.CalId = Convert.ToInt32(madmin1["iCalId"]);
                    objCalWCRHeader.StartDate = Convert.ToInt32(madmin1["iStartDate"]);
                    objCalWCRHeader.EndDate = Convert.ToInt32(madmin1["iEndDate"]);
                }
                strItemsSql = "";
                madmin1.Close();
                cmdmadmin.Connection.Close();
                cmdmadmin = null;
                strItemsSql = string.Format(@"select D.iId,D.iHeaderId,D.iShiftId from mMRP_mMRP_Cal_WC_Res_Details D
                           inner join mMRP_Cal_WC_Res_Header H on H.iID=D.iHeaderID where H.iCalId={0} and H.iId={1}",iCalendarId,iRestrictId);
                cmdmadmin = db.GetSqlStringCommand(strItemsSql);
                madmin1 = db.ExecuteReader(cmdmadmin);
                List<CalWCRestrictDetails> lstCalWCRDetails= new List<CalWCRestrictDetails>();
                while (madmin1.Read())
                {
                    CalWCRestrictDetails objCalWCRDetails = new CalWCRestrictDetails();
                    objCalWCRDetails.DetailId = Convert.ToInt32(madmin1["iId"]);
                    objCalWCRDetails.RestrictId = Convert.ToInt32(madmin1["iHeaderId"]);
                    objCalWCRDetails.ShiftId = Convert.ToInt32(madmin1["iShiftId"]);
                    lstCalWCRDetails.Add(objCalWCRDetails);
                }
                objCalWCRHeader.lstCalWCRestrictDetails = lstCalWCRDetails;
                madmin1.Close();
                cmdmadmin.Connection.Close();
                strItemsSql ="";
                // BodyId is the id of the detail row the mapping points at, and ShiftId is that
                // detail row's calendar shift.
                strItemsSql = string.Format(@"select M.iId,H.iId as iRestrictId, M.iShiftId as iBodyId,D.iShiftId,M.iWorkCentreId from mMRP_Cal_WC_Res_Maping M
                                 inner join mMRP_mMRP_Cal_WC_Res_Details D on D.iID=M.iShiftId
                                 inner join mMRP_Cal_WC_Res_Header H on H.iID=D.iHeaderID where H.iCalId={0} and H.iId={1}",iCalendarId,iRestrictId);
                cmdmadmin = db.GetSqlStringCommand(strItemsSql);
                madmin1 = db.ExecuteReader(cmdmadmin);
                 List<CalWCMapping> lstCalWCMap= new List<CalWCMapping>();
                while (madmin1.Read())
                {
                    CalWCMapping objCalWCMap = new CalWCMapping();
                    objCalWCMap.MapId = Convert.ToInt32(madmin1["iId"]);
                    objCalWCMap.RestrictId = Convert.ToInt32(madmin1["iRestrictId"]);
                    objCalWCMap.BodyId = Convert.ToInt32(madmin1["iBodyId"]);
                    objCalWCMap.ShiftId = Convert.ToInt32(madmin1["iShiftId"]);
                    objCalWCMap.WorkcenterId = Convert.ToInt32(madmin1["iWorkCentreId"]);
                    lstCalWCMap.Add(objCalWCMap);
                }
                objCalWCRHeader.lstCalWCMapping = lstCalWCMap;
                madmin1.Close();
                cmdmadmin.Connection.Close(); 
                strItemsSql = ""; 
                return objCalWCRHeader;
            }
            catch (Exception oEx)
            {
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogInformation, this.GetType().FullName, oEx.Message, oEx.Source);                return null;
            }
        }
        /// <summary>
        /// When iRestricted is 0, looks for a restriction of the calendar whose date range overlaps
        /// iStartDate to iEndDate and returns one such header's id and name. The three tests catch
        /// an existing start inside the new range, an existing end inside it, or an existing range
        /// covering it. With an existing range 100–200 and a new range 150–250, the end 200 falls
        /// inside. With no overlap, or a non-zero iRestricted, an empty IdNamePair is returned;
        /// errors return null.
        /// </summary>
        public IdNamePair IsRestrictionExists(int iCalendarId, int iRestricted, int iStartDate, int iEndDate, int iCompanyId)
        {
            try
            {
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                System.Data.Common.DbCommand cmdmadmin = null;
                System.Data.IDataReader madmin1 = null;
                string strItemsSql = "";
                IdNamePair  objIdName= new IdNamePair();
                //Check whether the same dates already exist in another restriction
                if (iRestricted == 0)
                {
                     strItemsSql = string.Format(@"select top 1 iId,strRestrictName from mMRP_Cal_WC_Res_Header 
                                               Where ((iStartDate between {1} and {2}) or (iEndDate between {1} and {2})or (iStartDate<={1} AND iEndDate>={2})) and iCalId={0}",iCalendarId,iStartDate,iEndDate);
                    cmdmadmin = db.GetSqlStringCommand(strItemsSql);
                    madmin1 = db.ExecuteReader(cmdmadmin);
                
                    if (madmin1.Read())
                    {
                        objIdName.ID = Convert.ToInt32(madmin1["iId"]);
                        objIdName.Name =  madmin1["strRestrictName"].ToString();
                    }
                }
                 strItemsSql ="";
                if (madmin1 != null)
                  madmin1.Close();
                if (cmdmadmin != null)
                cmdmadmin.Connection.Close();
                cmdmadmin = null;
                  return objIdName;
            }
             
            catch (Exception oEx)
            {
                DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, oEx.Message, oEx.Source);
                return null;
            }
        }
        /// <summary>
        /// Saves a restriction in one transaction. It updates the header when its calendar and id
        /// exist, otherwise inserts it and takes the new id, and then replaces all its detail and
        /// mapping rows. Returns true after commit. On a SqlException the transaction is rolled
        /// back; every failure is logged and returns false.
        /// </summary>
        public bool SaveCalendarRestrictionData(CalWCRestrictHeader objCalWCRestrictHeader, int iCompanyId)
        {
            
            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            System.Data.Common.DbCommand cmd = null;
            System.Data.Common.DbTransaction transaction = null;
            db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            using (System.Data.Common.DbConnection cn = db.CreateConnection())
            {
                try
                {
                    cn.Open();
                    transaction = cn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    int iExistCount = 0;
                    // The existence check runs without the transaction argument, before any write.
                    string strSqlCmd = string.Format(@"Select Count(*) as ExistCount From mMRP_Cal_WC_Res_Header Where iCalId={0} and iId={1}", objCalWCRestrictHeader.CalId, objCalWCRestrictHeader.RestrictId);
                    cmd = db.GetSqlStringCommand(strSqlCmd);
                    cmd.CommandTimeout = 0;
                    iExistCount = Convert.ToInt32(db.ExecuteScalar(cmd));
                    int iheaderId = 0;
                    if (iExistCount > 0)
                    {
                        strSqlCmd = string.Format(@"Update mMRP_Cal_WC_Res_Header set strRestrictName=@strRestrictName, iStartDate={0}, iEndDate={1} where iCalId={2} and iId={3};select @@IDENTITY",
                            objCalWCRestrictHeader.StartDate, objCalWCRestrictHeader.EndDate, objCalWCRestrictHeader.CalId, objCalWCRestrictHeader.RestrictId);
                        cmd = db.GetSqlStringCommand(strSqlCmd);
                        // The name is passed as a parameter, and a null name is stored as an empty
                        // string.
                        db.AddInParameter(cmd, "@strRestrictName", DbType.String, objCalWCRestrictHeader.RestrictName ?? string.Empty);
                        cmd.CommandTimeout = 0;
                        cmd.CommandType = System.Data.CommandType.Text;
                        db.ExecuteNonQuery(cmd, transaction);
                        // After an update, the child rows use the caller's RestrictId as header
                        // id; the identity selected after the update is not read.
                        iheaderId = objCalWCRestrictHeader.RestrictId;
                    }
                    else
                    {
                        strSqlCmd = string.Format(@"insert into mMRP_Cal_WC_Res_Header (iCalId,strRestrictName,iStartDate,iEndDate) Values({0},@strRestrictName,{1},{2}) select @@IDENTITY",
                            objCalWCRestrictHeader.CalId, objCalWCRestrictHeader.StartDate, objCalWCRestrictHeader.EndDate);
                        cmd = db.GetSqlStringCommand(strSqlCmd);
                        db.AddInParameter(cmd, "@strRestrictName", DbType.String, objCalWCRestrictHeader.RestrictName ?? string.Empty);
                        cmd.CommandTimeout = 0;
                        cmd.CommandType = System.Data.CommandType.Text;
                        // @@IDENTITY after the insert supplies the new header id for the child
                        // rows.
                        iheaderId = Convert.ToInt32(db.ExecuteScalar(cmd, transaction));
                    }
                    // Mapping rows are deleted first because they point at detail rows through
                    // iShiftId equal to the detail's iId. The details are then cleared, so the
                    // saved object fully replaces the old child rows.
                    strSqlCmd = string.Format(@"delete from mMRP_Cal_WC_Res_Maping where iShiftId in(select iId from mMRP_mMRP_Cal_WC_Res_Details Where iHeaderId={0});
                                             Delete from mMRP_mMRP_Cal_WC_Res_Details Where iHeaderId={0};",iheaderId);
                    cmd = db.GetSqlStringCommand(strSqlCmd);
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = System.Data.CommandType.Text;
                    db.ExecuteNonQuery(cmd, transaction);
                    // Each detail row gets a new id, and every mapping whose ShiftId equals that
                    // detail's shift is inserted against it. Details for shifts 3 and 7 with
                    // mappings (3, work centre 10), (3, 11) and (7, 10) write two detail rows and
                    // three mapping rows. A shift listed twice in the details gets its mappings
                    // written under both detail rows.
                    for (int j = 0; j < objCalWCRestrictHeader.lstCalWCRestrictDetails.Count(); j++)
                    {
                        int iMapdetailsId = 0;
                        strSqlCmd = string.Format(@"insert into mMRP_mMRP_Cal_WC_Res_Details (iHeaderId,iShiftId) values ({0},{1}) select @@IDENTITY", iheaderId, objCalWCRestrictHeader.lstCalWCRestrictDetails[j].ShiftId);
                        cmd = db.GetSqlStringCommand(strSqlCmd);
                        cmd.CommandTimeout = 0;
                        cmd.CommandType = System.Data.CommandType.Text;
                        iMapdetailsId = Convert.ToInt32(db.ExecuteScalar(cmd, transaction));
                        // A returned detail id that is not positive skips the mappings for that
                        // detail.
                        if (iMapdetailsId > 0)
                        {
                            List<CalWCMapping> objCalWCMapping = objCalWCRestrictHeader.lstCalWCMapping.Where(s => s.ShiftId == objCalWCRestrictHeader.lstCalWCRestrictDetails[j].ShiftId).ToList<CalWCMapping>();
                            for (int k = 0; k < objCalWCMapping.Count(); k++)
                            {
                                strSqlCmd = string.Format(@"insert into mMRP_Cal_WC_Res_Maping (iShiftId,iWorkCentreId) values ({0},{1})", iMapdetailsId, objCalWCMapping[k].WorkcenterId);
                                cmd = db.GetSqlStringCommand(strSqlCmd);
                                cmd.CommandTimeout = 0; 
                                db.ExecuteNonQuery(cmd, transaction);
                            }
                        }
                    }
                    // Committed only after every header, detail and mapping statement has run.
                    transaction.Commit();
                    return true;
                }
                catch (System.Data.SqlClient.SqlException oEx)
                {
                    // Only a SqlException calls Rollback here; other exceptions are logged and
                    // return false.
                    transaction.Rollback();
                    DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, oEx.Message, oEx.Source);                    return false;
                }
                catch (Exception oEx)
                {
                    DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, oEx.Message, oEx.Source);                    return false;
                }

                finally
                {
                    cn.Close();
                    if (cn.State != System.Data.ConnectionState.Closed) cn.Close();
                    if (cmd.Connection.State == System.Data.ConnectionState.Open) cmd.Connection.Close();
                }
            }
         }

       /// <summary>
       /// Deletes restriction iRestrictId in one transaction: first its mapping rows, then its
       /// detail rows, then the header, so child rows go before the rows they point at. The header
       /// is matched by iRestrictId alone. Returns true after commit and false after a logged
       /// failure; only a SqlException calls Rollback.
       /// </summary>
       public bool DeleteCalendarRestrictionData(int iCalendarId, int iRestrictId, int iCompanyId)
        {
            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            System.Data.Common.DbCommand cmd = null;
            System.Data.Common.DbTransaction transaction = null;
            db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            using (System.Data.Common.DbConnection cn = db.CreateConnection())
            {
                try
                {
                    cn.Open();
                    transaction = cn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    
                    
                    string strSqlCmd = string.Format(@"delete from mMRP_Cal_WC_Res_Maping where iShiftId in (select iId from mMRP_mMRP_Cal_WC_Res_Details where iHeaderId ={0});
                                               delete from mMRP_mMRP_Cal_WC_Res_Details where iHeaderId={0};
                                               delete from mMRP_Cal_WC_Res_Header where iId={0};", iRestrictId);
                    cmd = db.GetSqlStringCommand(strSqlCmd);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, transaction);
                    transaction.Commit();
                    return true;
                }
                catch (System.Data.SqlClient.SqlException oEx)
                {
                    transaction.Rollback();
                    DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, oEx.Message, oEx.Source);                    return false;
                }
                catch (Exception oEx)
                {
                    DravaTra.DataStructs.Utilities.LOGClass.LogMessage(iLogError, this.GetType().FullName, oEx.Message, oEx.Source);                    return false;
                }

                finally
                {
                    cn.Close();
                    if (cn.State != System.Data.ConnectionState.Closed) cn.Close();
                    if (cmd.Connection.State == System.Data.ConnectionState.Open) cmd.Connection.Close();
                }
            }
         }
        /*-----------------------------------------Calendar UtilityMethods-----------------------------------------*/
    }

}
