/*
 * Stores and reads a company calendar: a header, its shifts with per-day times, dated or recurring
 * exceptions and holidays with their shift links, and dated work weeks with their own shift
 * copies. It also expands exceptions and holidays into concrete dates over a requested range.
 * SaveCalendar opens one transaction and saves the header first, then shifts, exceptions, holidays
 * and work weeks in that order. The order matters because the later steps look up shift ids that
 * SaveShiftHeader writes back into the shared shift array. The private helpers share the
 * connection, transaction, database and current calendar id through instance fields set by the
 * public entry points, while LoadCalendar and LoadWorkWeek rebuild the same object graph with one
 * query per parent row. GetHolidayList reads recurrence rows through two SQL builders and walks
 * each rule forward with GetTimeDuration, returning one entry per matched day.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.BL
{
    /// <summary>
    /// Every public entry point first replaces db from DatabaseWrapper for the given company, and
    /// the save and delete paths also replace the connection and transaction fields. One instance
    /// therefore carries state from call to call, and two calls running on it at once would
    /// overwrite each other's fields.
    /// </summary>
    public class Calendar : ICalendar
    {
        /// <summary>
        /// Transaction opened by SaveCalendar or DeleteCalendar; the private save helpers run every
        /// command inside it, so they may only be called after it has begun.
        /// </summary>
        DbTransaction Trans;
        DbConnection dbCon;
        Database db;
        /// <summary>
        /// Command field reassigned for every statement, so after a save it holds whichever command
        /// was created last; the finally block of SaveCalendar closes that command's connection.
        /// </summary>
        DbCommand cmdCalendar;
        /// <summary>
        /// Id of the calendar being saved, taken from the header procedure's output.
        /// SaveShiftHeader, SaveException and SaveWorkWeek write it into their rows, so the header
        /// must be saved before any of them run.
        /// </summary>
        int iCalendarId;
        /// <summary>
        /// Calendar system used to build Date values from stored ints in LoadCalendar,
        /// GetHolidayList and the recurrence walkers; this class reads it but never assigns it.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Returns a status string rather than throwing: "Null" for a missing master, the error
        /// text from a failed step or exception, or the success message. Each failing step rolls
        /// the whole transaction back, so a partial save is never committed.
        /// </summary>
        public string SaveCalendar(CalendarMaster CalMaster,int iCompanyId)
        {
            if (CalMaster == null) { return "Null"; }

            db = DatabaseWrapper.GetDatabase(iCompanyId);
            string strErrorMessage = string.Empty;
            using (dbCon = db.CreateConnection())
            {
                try
                {
                    dbCon.Open();
                    Trans = dbCon.BeginTransaction();
                    // The @iCalId parameter is InputOutput, so the incoming CalendarId is sent and
                    // the value left by the procedure is read back right after execution; every
                    // later step uses that returned id.
                    cmdCalendar = db.GetStoredProcCommand("pCal_SaveCalendarHeader");
                    cmdCalendar.Parameters.Add(AddOutParameter("@iCalId", DbType.Int32, CalMaster.CalendarHeaderDetail.CalendarId, ParameterDirection.InputOutput));
                    db.AddInParameter(cmdCalendar, "@sCalName", DbType.String, CalMaster.CalendarHeaderDetail.CalendarName);
                    db.AddInParameter(cmdCalendar, "@iCreatedByUserId", DbType.Int32, CalMaster.CalendarHeaderDetail.CreatedByUserId);
                    db.AddInParameter(cmdCalendar, "@iWeekStartFrom", DbType.Byte, CalMaster.CalendarHeaderDetail.WeekStartFrom);
                    db.AddInParameter(cmdCalendar, "@iCreatedDate", DbType.Int32, CalMaster.CalendarHeaderDetail.CreatedDate);
                    db.AddInParameter(cmdCalendar, "@iModifiedDate", DbType.Int32, CalMaster.CalendarHeaderDetail.ModifiedDate);
                    db.AddInParameter(cmdCalendar, "@bDefault", DbType.Boolean, CalMaster.CalendarHeaderDetail.IsDefaultCalendar);
                    db.AddOutParameter(cmdCalendar, "@iErrorNo", DbType.Int32, 0);
                    db.AddOutParameter(cmdCalendar, "@sErrorMsg", DbType.String, 500);
                    db.ExecuteNonQuery(cmdCalendar, Trans);
                    iCalendarId = Convert.ToInt32(db.GetParameterValue(cmdCalendar, "@iCalId"));
                    ShiftHeader[] arrShiftheader = CalMaster.ShiftHeaders.ToArray();
                    // Builds a SQL list of the incoming shift ids that are nonzero. For example,
                    // ids 5, 0 and 9 give "(5" then "(5,9", which is closed to "(5,9)" below.
                    // Shifts with id 0 are left out because they have no stored row to keep.
                    string strIds = "";
                    if (arrShiftheader != null && arrShiftheader.Length > 0)
                    {
                        for (int iCount = 0; iCount < arrShiftheader.Length; iCount++)
                        {
                            if (arrShiftheader[iCount].ShiftId != 0)
                            {
                                if (strIds == "")
                                    strIds = ("(") + arrShiftheader[iCount].ShiftId;
                                else
                                    strIds = strIds + "," + arrShiftheader[iCount].ShiftId;
                            }

                        }
                        // Stored shifts of this calendar that are missing from the list are
                        // removed, details first and then headers, so no detail row is left
                        // pointing at a deleted header. When every incoming shift has id 0 the
                        // list stays empty and nothing is deleted.
                        if (strIds != "")
                        {
                            strIds = strIds + ")";
                            string strQuery = "";
                            strQuery = @"Delete from mCal_ShiftDetails where iShiftId in 
                            (Select iShiftId from mCal_ShiftHeader where iShiftId Not in " + strIds + @" And iCalId =" + iCalendarId + ")";
                            cmdCalendar = db.GetSqlStringCommand(strQuery);
                            db.ExecuteNonQuery(cmdCalendar, Trans);
                            strQuery = " Delete from mCal_ShiftHeader where iShiftId not in" + strIds + " And iCalId =" + iCalendarId;
                            cmdCalendar = db.GetSqlStringCommand(strQuery);
                            db.ExecuteNonQuery(cmdCalendar, Trans);
                        }
                        // SaveShiftHeader writes the assigned ids back into arrShiftheader. This
                        // must happen before exceptions and work weeks are saved, because they
                        // resolve shift references by position in this array.
                        if (!SaveShiftHeader(ref arrShiftheader, ref strErrorMessage))
                        {
                            Trans.Rollback(); return strErrorMessage + "\n\rCannot save the shift";
                        }
                    }
                    // Puts the array, with its ids now filled in, back on the master, so the
                    // ShiftHeaders.ToArray() copies handed to the later helpers carry the new ids.
                    CalMaster.ShiftHeaders = arrShiftheader.ToArray();
                    // Non-holiday exceptions (bHoliday = 0) are reconciled much like shifts: an id
                    // list is built from the nonzero ExceptionIds, and rows outside it are deleted
                    // before SaveException writes the rest.
                    if (CalMaster.ExceptionsRecurrence != null && CalMaster.ExceptionsRecurrence.Length > 0)
                    {
                        strIds = string.Empty;
                        for (int iCount = 0; iCount < CalMaster.ExceptionsRecurrence.Length; iCount++)
                        {
                            if (CalMaster.ExceptionsRecurrence[iCount].ExceptionId != 0)
                            {
                                if (strIds == string.Empty)
                                    strIds = ("(") + CalMaster.ExceptionsRecurrence[iCount].ExceptionId;
                                else
                                    strIds = strIds + "," + CalMaster.ExceptionsRecurrence[iCount].ExceptionId;
                            }

                        }
                        if (strIds!= string.Empty)
                        {
                            strIds = strIds + ")";
                            // Every link of every stored non-holiday exception in this calendar is
                            // removed, whatever its id, because SaveException inserts the links
                            // again for each exception it saves.
                            cmdCalendar = db.GetSqlStringCommand(@"Delete from mCal_ExceptionShifts where iExceptionId in (Select iExceptionId From mCal_Exceptions Where bHoliday = 0 And iCalId ="+ iCalendarId+ ")");
                            db.ExecuteNonQuery(cmdCalendar, Trans);
                            // Only exceptions absent from the id list are removed; the listed ones
                            // remain and are saved again by id in SaveException.
                            cmdCalendar = db.GetSqlStringCommand(@"Delete From mCal_Exceptions Where bHoliday = 0 and iExceptionId not in " + strIds +" And iCalId ="+iCalendarId);
                            db.ExecuteNonQuery(cmdCalendar, Trans);

                        }
                        if (!SaveException(CalMaster.ExceptionsRecurrence.ToArray(), CalMaster.ShiftHeaders.ToArray()))
                        {
                            Trans.Rollback(); return "Cannot Save Exception";
                        }
                    }
                    else
                    {
                        // When the master has no non-holiday exceptions, every stored non-holiday
                        // exception of the calendar is deleted together with its shift links.
                        cmdCalendar = db.GetSqlStringCommand(@"Delete from mCal_ExceptionShifts where iExceptionId in (Select iExceptionId from mCal_Exceptions Where bHoliday = 0 And iCalId =" + iCalendarId + ")");
                        db.ExecuteNonQuery(cmdCalendar, Trans);
                        cmdCalendar = db.GetSqlStringCommand(@"Delete From mCal_Exceptions Where bHoliday = 0 and iCalId =" + iCalendarId);
                        db.ExecuteNonQuery(cmdCalendar, Trans);
                    }
                    // Holidays (bHoliday = 1) follow the same reconcile-then-save pattern as
                    // exceptions. The bHoliday filter in each delete keeps the two groups apart,
                    // so deleting one group never touches the other.
                    if (CalMaster.HolidayRecurrence != null && CalMaster.HolidayRecurrence.Length > 0)
                    {
                        strIds = string.Empty;
                        for (int iCount = 0; iCount < CalMaster.HolidayRecurrence.Length; iCount++)
                        {
                            if (CalMaster.HolidayRecurrence[iCount].ExceptionId != 0)
                            {
                                if (strIds == string.Empty)
                                    strIds = ("(") + CalMaster.HolidayRecurrence[iCount].ExceptionId;
                                else
                                    strIds = strIds + "," + CalMaster.HolidayRecurrence[iCount].ExceptionId;
                            }

                        }
                        if (strIds != string.Empty)
                        {
                            strIds = strIds + ")";
                            cmdCalendar = db.GetSqlStringCommand(@"Delete from mCal_ExceptionShifts where iExceptionId  in (Select iExceptionId From mCal_Exceptions Where bHoliday = 1 And iCalId ="+iCalendarId+")");
                            db.ExecuteNonQuery(cmdCalendar, Trans);

                            cmdCalendar = db.GetSqlStringCommand(@"Delete From mCal_Exceptions Where bHoliday = 1 and iExceptionId not in " + strIds + " And iCalId =" + iCalendarId);
                            db.ExecuteNonQuery(cmdCalendar, Trans);
                        }
                        if (!SaveException(CalMaster.HolidayRecurrence.ToArray(), CalMaster.ShiftHeaders.ToArray()))
                        {

                            Trans.Rollback(); return "Cannot Save Holidays";
                        }
                    }
                    else
                    {
                        // An empty holiday list removes every stored holiday of the calendar along
                        // with its shift links.
                        cmdCalendar = db.GetSqlStringCommand(@"Delete from mCal_ExceptionShifts where iExceptionId in (Select iExceptionId from mCal_Exceptions Where bHoliday = 1 And iCalId =" + iCalendarId + ")");
                        db.ExecuteNonQuery(cmdCalendar, Trans);
                        cmdCalendar = db.GetSqlStringCommand(@"Delete From mCal_Exceptions Where bHoliday = 1 and iCalId =" + iCalendarId);
                        db.ExecuteNonQuery(cmdCalendar, Trans);
                    }
                    // Work weeks are saved last because their shifts with id 0 are resolved
                    // through the shift array, whose ids are known only after SaveShiftHeader has
                    // run.
                    if (CalMaster.WorkWeekDetails != null && CalMaster.WorkWeekDetails.Length > 0)
                    {
                        if (!SaveWorkWeek(CalMaster.WorkWeekDetails.ToArray(), CalMaster.ShiftHeaders.ToArray()))
                        {
                            Trans.Rollback(); return "Cannot Save Work Week";
                        }
                    }
                    // The commit is reached only after every section has succeeded; any earlier
                    // return has already rolled back.
                    Trans.Commit();
                    return "Calendar Saved Sucessfully";
                }
                catch (Exception exp)
                {
                    // Any exception thrown inside the try rolls the transaction back, and its
                    // message becomes the return value.
                    Trans.Rollback();
                    return exp.Message;
                }
                finally
                {
                    // Closes the connection opened here and the connection of the last command
                    // created; the using block then disposes dbCon as well.
                    dbCon.Close();
                    cmdCalendar.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Upserts each shift through pCal_SaveShiftHeader and writes the returned id back into the
        /// array element. It then replaces the shift's day rows: all existing mCal_ShiftDetails for
        /// that id are deleted and each ShiftDetail is inserted again. Returns false on the first
        /// statement that reports zero affected rows. Errors are put into strErrorMessage instead
        /// of being thrown.
        /// </summary>
        private bool SaveShiftHeader(ref ShiftHeader[] arrShiftheader, ref string strErrorMessage)
        {
            try
            {
                // An empty array counts as success with nothing written.
                if (arrShiftheader.Length > 0)
                {
                    for (int iCount = 0; iCount < arrShiftheader.Length; iCount++)
                    {
                        cmdCalendar = db.GetStoredProcCommand("pCal_SaveShiftHeader");
                        cmdCalendar.Parameters.Add(AddOutParameter("@iShiftId", DbType.Int32, arrShiftheader[iCount].ShiftId, ParameterDirection.InputOutput));
                        db.AddInParameter(cmdCalendar, "@iCalId", DbType.Int32, iCalendarId);
                        db.AddInParameter(cmdCalendar, "@sShiftName", DbType.String, arrShiftheader[iCount].ShiftName);
                        db.AddInParameter(cmdCalendar, "@iWorkingDays", DbType.Int32, arrShiftheader[iCount].WorkingDays);
                        db.AddOutParameter(cmdCalendar, "@iErrorNo", DbType.Int32, 0);
                        db.AddOutParameter(cmdCalendar, "@sErrorMsg", DbType.String, 500);
                        // Only a result of exactly 0 counts as failure; -1, which ADO.NET returns
                        // when no row count is reported, passes.
                        if (db.ExecuteNonQuery(cmdCalendar, Trans) == 0) { return false; }
                        // The id is read after execution, so a new shift gets the id the procedure
                        // produced. The detail rows below and the later exception and work-week
                        // steps all use this value.
                        arrShiftheader[iCount].ShiftId = Convert.ToInt32(db.GetParameterValue(cmdCalendar, "@iShiftId"));
                        // Deleting first and then reinserting makes the stored day rows match
                        // ShiftDetail exactly, which also drops days that are no longer present.
                        cmdCalendar = db.GetSqlStringCommand("Delete from mCal_ShiftDetails Where iShiftId =" + arrShiftheader[iCount].ShiftId);
                        db.ExecuteNonQuery(cmdCalendar, Trans);
                        for (int jCount = 0; jCount < arrShiftheader[iCount].ShiftDetail.Length; jCount++)
                        {
                            cmdCalendar = db.GetStoredProcCommand("pCal_SaveShiftDetails");
                            db.AddInParameter(cmdCalendar, "@iShiftId", DbType.Int32, arrShiftheader[iCount].ShiftId);
                            db.AddInParameter(cmdCalendar, "@iDayId", DbType.Int32, arrShiftheader[iCount].ShiftDetail[jCount].DayId);
                            db.AddInParameter(cmdCalendar, "@iFromTime", DbType.String, arrShiftheader[iCount].ShiftDetail[jCount].intFromTime);
                            db.AddInParameter(cmdCalendar, "@iToTime", DbType.String, arrShiftheader[iCount].ShiftDetail[jCount].intToTime);
                            db.AddOutParameter(cmdCalendar, "@iErrorNo", DbType.Int32, 0);
                            db.AddOutParameter(cmdCalendar, "@sErrorMsg", DbType.String, 500);
                            if (db.ExecuteNonQuery(cmdCalendar, Trans) == 0) { return false; }

                        }

                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch (System.Data.SqlClient.SqlException SqlExp)
            {
                strErrorMessage = SqlExp.Message;
                return false;
            }
            catch (Exception exp)
            {
                strErrorMessage = exp.Message;
                return false;
            }
        }
        /// <summary>
        /// Upserts each exception or holiday through pCal_SaveExceptionHolidayHeader, passing every
        /// recurrence field, then inserts its shift links through pCal_SaveExceptionShifts.
        /// SaveCalendar has already deleted the old links, so this method only inserts. Returns
        /// false when the header or a link insert reports zero affected rows; other errors
        /// propagate to SaveCalendar's catch.
        /// </summary>
        private bool SaveException(ExceptionRecurrence[] arrException, ShiftHeader[] arrShiftHeader)
        {
            if (arrException.Length > 0)
            {
                for (int iCount = 0; iCount < arrException.Length; iCount++)
                {
                    cmdCalendar = db.GetStoredProcCommand("pCal_SaveExceptionHolidayHeader");
                    cmdCalendar.Parameters.Add(AddOutParameter("@iExceptionId", DbType.Int32, arrException[iCount].ExceptionId, ParameterDirection.InputOutput));
                    db.AddInParameter(cmdCalendar, "@sExceptionName", DbType.String, arrException[iCount].ExceptionName);
                    db.AddInParameter(cmdCalendar, "@iCalId", DbType.Int32, iCalendarId);
                    db.AddInParameter(cmdCalendar, "@iFromDate", DbType.Int32, arrException[iCount].intFromDate);
                    db.AddInParameter(cmdCalendar, "@iToDate", DbType.Int32, arrException[iCount].intToDate);
                    db.AddInParameter(cmdCalendar, "@bHoliday", DbType.Boolean, arrException[iCount].IsHoliday);
                    db.AddInParameter(cmdCalendar, "@bRecurrence", DbType.Boolean, arrException[iCount].IsRecurring);
                    db.AddInParameter(cmdCalendar, "@iRecurrenceType", DbType.Byte, arrException[iCount].RecurrenceType);
                    db.AddInParameter(cmdCalendar, "@iDayAfterEveryDays", DbType.Byte, arrException[iCount].DayAfterEveryDays);
                    db.AddInParameter(cmdCalendar, "@iWEveryWeeks", DbType.Byte, arrException[iCount].WRecurEveryWeek);
                    db.AddInParameter(cmdCalendar, "@iWDaysofweek", DbType.Byte, arrException[iCount].WDayofWeek);
                    db.AddInParameter(cmdCalendar, "@bMonthSelType", DbType.Boolean, arrException[iCount].MonthSelectionType);
                    db.AddInParameter(cmdCalendar, "@iMDDayofMonth", DbType.Byte, arrException[iCount].MDDayofMonth);
                    db.AddInParameter(cmdCalendar, "@iMDAfterEveryMonth", DbType.Byte, arrException[iCount].MDRecurAfterEveryMonth);
                    db.AddInParameter(cmdCalendar, "@iMTSelection", DbType.Byte, arrException[iCount].MTSelection);
                    db.AddInParameter(cmdCalendar, "@iMTDayofWeek", DbType.Byte, arrException[iCount].MTDayofWeek);
                    db.AddInParameter(cmdCalendar, "@iMTAfterEveryMonth", DbType.Byte, arrException[iCount].MTRecurAfterEveryMonth);
                    db.AddInParameter(cmdCalendar, "@bYearSelType", DbType.Boolean, arrException[iCount].YearSelectionType);
                    db.AddInParameter(cmdCalendar, "@iYODay", DbType.Byte, arrException[iCount].YODay);
                    db.AddInParameter(cmdCalendar, "@iYOMonth", DbType.Byte, arrException[iCount].YOMonth);
                    db.AddInParameter(cmdCalendar, "@iYTSelection", DbType.Byte, arrException[iCount].YTSelection);
                    db.AddInParameter(cmdCalendar, "@iYTDayofWeek", DbType.Byte, arrException[iCount].YTDayofWeek);
                    db.AddInParameter(cmdCalendar, "@IYTMonthofYear", DbType.Byte, arrException[iCount].YTMonthofYear);
                    db.AddInParameter(cmdCalendar, "@iRecurrenceFromDate", DbType.Int32, arrException[iCount].RecurrenceFromDate);
                    db.AddInParameter(cmdCalendar, "@iRecurrenceEndType", DbType.Byte, arrException[iCount].RecurrenceEndType);
                    db.AddInParameter(cmdCalendar, "@iRecurrenceEndValue", DbType.Int32, arrException[iCount].RecurrenceEndValue);
                    db.AddInParameter(cmdCalendar, "@iHolidayType", DbType.Byte, arrException[iCount].HolidayType);
                    db.AddInParameter(cmdCalendar, "@bStatus", DbType.Byte, arrException[iCount].Status);
                    db.AddOutParameter(cmdCalendar, "@iErrorNo", DbType.Int32, 0);
                    db.AddOutParameter(cmdCalendar, "@sErrorMsg", DbType.String, 500);
                    // The result is kept and checked only after the output id has been read back
                    // into the array element.
                    int iResult = db.ExecuteNonQuery(cmdCalendar, Trans);
                    ExceptionShiftDetails[] arrExceptionShiftDetail = null;
                    // Picks the shift links that belong to this exception before its id is
                    // overwritten. A stored exception matches links by ExceptionId, while a new
                    // one (id 0) matches links whose ExceptionRowId equals its index in the array;
                    // for example, the new exception at index 2 takes the links with
                    // ExceptionRowId 2. ToArray runs the filter at once, so the captured loop
                    // index is still current.
                    if (arrException[iCount].ExceptionId != 0)
                    {
                        arrExceptionShiftDetail = arrException[iCount].ExceptionShiftDetail.Where(delegate (ExceptionShiftDetails p)
                        { return p.ExceptionId == arrException[iCount].ExceptionId; }).ToArray();
                    }
                    else
                    {
                        arrExceptionShiftDetail = arrException[iCount].ExceptionShiftDetail.Where(delegate (ExceptionShiftDetails p)
                        { return p.ExceptionRowId == iCount; }).ToArray(); 
                    }
                    // From here on the array element holds the id from the procedure, and the link
                    // rows below use it.
                    arrException[iCount].ExceptionId = Convert.ToInt32(db.GetParameterValue(cmdCalendar, "@iExceptionId"));
                    if (iResult == 0) { return false; }
                    if (arrExceptionShiftDetail != null)
                    {
                        for (int jCount = 0; jCount < arrExceptionShiftDetail.Length; jCount++)
                        {
                            cmdCalendar = db.GetStoredProcCommand("pCal_SaveExceptionShifts");
                            db.AddInParameter(cmdCalendar, "@iExceptionId", DbType.Int32, arrException[iCount].ExceptionId);
                            // A link with ShiftId 0 points by position at a shift saved in this
                            // same transaction. For example, ShiftRowId 1 takes the id just
                            // assigned to the second element of the shift array. Nonzero ShiftIds
                            // are used as given.
                            if (arrExceptionShiftDetail[jCount].ShiftId == 0)
                            {
                                db.AddInParameter(cmdCalendar, "@iShiftId", DbType.Int32, arrShiftHeader[arrExceptionShiftDetail[jCount].ShiftRowId].ShiftId);
                            }
                            else
                            {
                                db.AddInParameter(cmdCalendar, "@iShiftId", DbType.Int32, arrExceptionShiftDetail[jCount].ShiftId);
                            }
                            db.AddOutParameter(cmdCalendar, "@iErrorNo", DbType.Int32, 0);
                            db.AddOutParameter(cmdCalendar, "@sErrorMsg", DbType.String, 500);
                            if (db.ExecuteNonQuery(cmdCalendar, Trans) == 0) { return false; }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Upserts each work week, clears its stored shift and shift-detail rows, then inserts its
        /// shifts and their day rows again. Returns false on the first statement that reports zero
        /// affected rows.
        /// </summary>
        private bool SaveWorkWeek(WorkWeek[] arrWorkWeek, ShiftHeader[] arrShiftHeader)
        {
            if (arrWorkWeek.Length > 0)
            {
                for (int iCount = 0; iCount < arrWorkWeek.Length; iCount++)
                {
                    cmdCalendar = db.GetStoredProcCommand("pCal_SaveWorkWeek");
                    cmdCalendar.Parameters.Add(AddOutParameter("@iWorkWeekId", DbType.Int32, arrWorkWeek[iCount].WorkWeekId, ParameterDirection.InputOutput));
                    db.AddInParameter(cmdCalendar, "@sWorkWeekName", DbType.String, arrWorkWeek[iCount].WorkWeekName);
                    db.AddInParameter(cmdCalendar, "@iCalId", DbType.Int32, iCalendarId);
                    db.AddInParameter(cmdCalendar, "@iFromDate", DbType.Int32, arrWorkWeek[iCount].intFromDate);
                    db.AddInParameter(cmdCalendar, "@iToDate", DbType.Int32, arrWorkWeek[iCount].intToDate);
                    db.AddOutParameter(cmdCalendar, "@iErrorNo", DbType.Int32, 0);
                    db.AddOutParameter(cmdCalendar, "@sErrorMsg", DbType.String, 500);
                    int iResult = db.ExecuteNonQuery(cmdCalendar, Trans);
                    // The id is read back before the result check, so a new week's id is known to
                    // the deletes and inserts below.
                    arrWorkWeek[iCount].WorkWeekId = Convert.ToInt32(db.GetParameterValue(cmdCalendar, "@iWorkWeekId"));
                    if (iResult == 0) { return false; }
                    string cvRes = "";
                    // Details are deleted before shifts because the detail delete finds its rows
                    // through mCal_WWShifts; deleting the shifts first would leave that subquery
                    // empty.
                    cvRes = @"Delete from mCal_WWShiftDetails where iShiftId in 
                        ( Select iShiftId from mCal_WWShifts Where iWorkWeekId = " + arrWorkWeek[iCount].WorkWeekId + ")";
                    cmdCalendar = db.GetSqlStringCommand(cvRes);
                    db.ExecuteNonQuery(cmdCalendar, Trans);
                    cvRes = "Delete from mCal_WWShifts where iWorkWeekId = " + arrWorkWeek[iCount].WorkWeekId;
                    cmdCalendar = db.GetSqlStringCommand(cvRes);
                    db.ExecuteNonQuery(cmdCalendar, Trans);
                    if (arrWorkWeek[iCount].WorkWeekShiftHeader != null)
                    {
                        for (int ishiftCount = 0; ishiftCount < arrWorkWeek[iCount].WorkWeekShiftHeader.Length; ishiftCount++)
                        {
                            cmdCalendar = db.GetStoredProcCommand("pCal_SaveWorkWeekShifts");
                            // A positive ShiftId is an existing shift. Otherwise RowId indexes the
                            // calendar's shift array; for example, RowId 0 takes the id
                            // SaveShiftHeader just gave the first shift. That id is copied onto
                            // the work-week shift so the detail inserts below send the same value.
                            if (arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftId > 0)
                            {
                                db.AddInParameter(cmdCalendar, "@iShiftId", DbType.Int32, arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftId);
                            }
                            else
                            {
                                db.AddInParameter(cmdCalendar, "@iShiftId", DbType.Int32, arrShiftHeader[arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].RowId].ShiftId);
                                arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftId = arrShiftHeader[arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].RowId].ShiftId;
                            }
                            db.AddInParameter(cmdCalendar, "@iWorkWeekId", DbType.Int32, arrWorkWeek[iCount].WorkWeekId);
                            db.AddInParameter(cmdCalendar, "@iWorkingDays", DbType.Int32, arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].WorkingDays);
                            db.AddOutParameter(cmdCalendar, "@iErrorNo", DbType.Int32, 0);
                            db.AddOutParameter(cmdCalendar, "@sErrorMsg", DbType.String, 500);
                            if (db.ExecuteNonQuery(cmdCalendar, Trans) == 0) { return false; }
                            // Each day row is written with both the shift id and the work-week id,
                            // and LoadWorkWeek reads the rows back filtered on both.
                            if (arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftDetail.Length > 0)
                            {
                                for (int jCount = 0; jCount < arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftDetail.Length; jCount++)
                                {
                                    cmdCalendar = db.GetStoredProcCommand("pCal_SaveWorkWeekShiftDetails");
                                    db.AddInParameter(cmdCalendar, "@iShiftId", DbType.Int32, arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftId);
                                    db.AddInParameter(cmdCalendar, "@iDayId", DbType.Int32, arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftDetail[jCount].DayId);
                                    db.AddInParameter(cmdCalendar, "@iFromTime", DbType.String, arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftDetail[jCount].intFromTime);
                                    db.AddInParameter(cmdCalendar, "@iToTime", DbType.String, arrWorkWeek[iCount].WorkWeekShiftHeader[ishiftCount].ShiftDetail[jCount].intToTime);
                                    db.AddInParameter(cmdCalendar, "@iWorkWeekId", DbType.Int32, arrWorkWeek[iCount].WorkWeekId);
                                    db.AddOutParameter(cmdCalendar, "@iErrorNo", DbType.Int32, 0);
                                    db.AddOutParameter(cmdCalendar, "@sErrorMsg", DbType.String, 500);
                                    if (db.ExecuteNonQuery(cmdCalendar, Trans) == 0) { return false; }
                                }
                            }

                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds a CalendarMaster from the database: the header, each shift with its day rows,
        /// exceptions and holidays with their shift links, and finally the work weeks. Each child
        /// list is fetched with its own query per parent row. If no header row matches the id, the
        /// header stays as the new CalendarMaster has it.
        /// </summary>
        public CalendarMaster LoadCalendar(int iCalendarId, int iCompanyId)
        {
            CalendarMaster cpCalMaster = new CalendarMaster();
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;
            IDataReader dr = null;
            string strSQL = "";

            strSQL = @"Select mCal_Calendar.iCalId,mCal_Calendar.sCalName,mCal_Calendar.iCreatedByUserId
                           ,mCal_Calendar.iCreatedDate as CreatedDate,mCal_Calendar.iWeekStartFrom 
                            From mCal_Calendar Where iCalId = " + iCalendarId;
            cmd = db.GetSqlStringCommand(strSQL);
            dr = db.ExecuteReader(cmd);
            // Only the first row is read; the query filters on the calendar id.
            if (dr.Read())
            {
                CalHeaderDetails objHeaderDetails = new CalHeaderDetails();
                objHeaderDetails.CalendarId = Convert.ToInt32(dr["iCalId"]);
                objHeaderDetails.CalendarName = Convert.ToString(dr["sCalName"]);
                objHeaderDetails.CreatedByUserId = Convert.ToInt32(dr["iCreatedByUserId"]);
                objHeaderDetails.CreatedDate = Convert.ToInt32(dr["CreatedDate"]);
                objHeaderDetails.WeekStartFrom = Convert.ToByte(dr["iWeekStartFrom"]);
                cpCalMaster.CalendarHeaderDetail = objHeaderDetails;
            }
            // The header reader and its connection are closed before the shift query reuses cmd
            // and dr.
            strSQL = "";
            dr.Close();
            cmd.Connection.Close();
            cmd = null;
            strSQL = @"select mCal_ShiftHeader.iCalId,mCal_ShiftHeader.iShiftId, mCal_ShiftHeader.sShiftName,
                            mCal_ShiftHeader.iWorkingDays from mCal_ShiftHeader
                            where mCal_ShiftHeader.iCalId =" + iCalendarId;
            cmd = db.GetSqlStringCommand(strSQL);
            dr = db.ExecuteReader(cmd);
            List<ShiftHeader> lstShiftHeader = new List<ShiftHeader>();
            while (dr.Read())
            {
                ShiftHeader Objshiftheader = new ShiftHeader();
                Objshiftheader.ShiftId = Convert.ToInt32(dr["iShiftId"]);
                Objshiftheader.ShiftName = Convert.ToString(dr["sShiftName"]);
                Objshiftheader.WorkingDays = Convert.ToByte(dr["iWorkingDays"]);

                // For each shift row, a second query fetches its day rows while the outer reader
                // is still open. That nested reader and its connection are closed before the next
                // shift is read.
                strSQL = @"Select mCal_ShiftDetails.iDayId, mCal_ShiftDetails.iShiftId,mCal_ShiftDetails.iFromTime as FromTime,
                                mCal_ShiftDetails.iToTime as ToTime,iFromTime,iToTime From mCal_ShiftDetails
                                Inner Join mCal_ShiftHeader on mCal_ShiftHeader.iShiftId = mCal_ShiftDetails.iShiftId
                                Where mCal_ShiftHeader.iShiftId = " + Objshiftheader.ShiftId + " And mCal_ShiftHeader.iCalId = " + iCalendarId;
                DbCommand cmdShiftDetail = db.GetSqlStringCommand(strSQL);
                IDataReader dr1 = db.ExecuteReader(cmdShiftDetail);
                List<ShiftDetails> lstShiftdetails = new List<ShiftDetails>();
                while (dr1.Read())
                {
                    ShiftDetails ObjShiftDetails = new ShiftDetails();
                    ObjShiftDetails.DayId = Convert.ToByte(dr1["iDayID"]);
                    // The same stored int is kept twice: as text through FConvert.IntToStringTime,
                    // and as intFromTime/intToTime, which SaveShiftHeader sends back when the
                    // calendar is saved.
                    ObjShiftDetails.FromTime = FConvert.IntToStringTime(Convert.ToInt32(dr1["FromTime"]));
                    ObjShiftDetails.ToTime = FConvert.IntToStringTime(Convert.ToInt32(dr1["ToTime"]));
                    ObjShiftDetails.intFromTime = Convert.ToInt32(dr1["iFromTime"]);
                    ObjShiftDetails.intToTime = Convert.ToInt32(dr1["iToTime"]);
                    lstShiftdetails.Add(ObjShiftDetails);
                }
                Objshiftheader.ShiftDetail = lstShiftdetails.ToArray();
                dr1.Close();
                cmdShiftDetail.Connection.Close();
                strSQL = "";
                lstShiftHeader.Add(Objshiftheader);
            }
            cpCalMaster.ShiftHeaders = lstShiftHeader.ToArray();
            dr.Close();
            cmd.Connection.Close();
            strSQL = "";
            // ISNULL turns missing recurrence fields into 0, so every Convert call below gets a
            // number. The from and to dates are selected twice, once for the int fields and once
            // for the Date text.
            strSQL = @"Select iExceptionId,iCalId
                            ,sExceptionName ,bHoliday,isnull(bRecurrence,0)bRecurrence
                            ,ISNULL(iFromDate,0) intFromDate
                            ,ISNULL(iFromDate,0) as FromDate
                            ,ISNULL(iToDate,0) intToDate
                            ,ISNULL(iToDate,0) as ToDate
                            ,ISNULL(iRecurrenceType,0)iRecurrenceType--Day
                            ,ISNULL(iDayAfterEveryDays,0)iDayAfterEveryDays--Week
                            ,ISNULL(iWEveryWeeks,0)iWEveryWeeks
                            ,ISNULL(iWDaysofweek,0)iWDaysofweek--Month
                            ,ISNULL(bMonthSelType,0)bMonthSelType
                            ,ISNULL(iMDDayofMonth,0)iMDDayofMonth
                            ,ISNULL(iMDAfterEveryMonth,0)iMDAfterEveryMonth
                            ,ISNULL(iMTSelection,0)iMTSelection
                            ,ISNULL(iMTDayofWeek,0)iMTDayofWeek
                            ,ISNULL(iMTAfterEveryMonth,0)iMTAfterEveryMonth--year
                            ,ISNULL(bYearSelType,0)bYearSelType
                            ,ISNULL(iYODay,0)iYODay
                            ,ISNULL(iYOMonth,0)iYOMonth
                            ,ISNULL(iYTSelection,0)iYTSelection
                            ,ISNULL(IYTMonthofYear,0)IYTMonthofYear
                            ,ISNULL(iYTDayofWeek,0)iYTDayofWeek--Reccurence Model
                            ,ISNULL(iRecurrenceFromDate,0) iRecurrenceFromDate
                            ,ISNULL(iRecurrenceEndType,0) iRecurrenceEndType
                            ,ISNULL( iRecurrenceEndValue,0)iRecurrenceEndValue
                            ,ISNULL(iHolidayType,0) iHolidayType
                            from mCal_Exceptions Where iCalId = " + iCalendarId;
            cmd = db.GetSqlStringCommand(strSQL);
            dr = db.ExecuteReader(cmd);
            List<Focus.TranSettings.DataStructs.ExceptionRecurrence> lstRecurrence = new List<Focus.TranSettings.DataStructs.ExceptionRecurrence>();
            List<ExceptionRecurrence> lstHolidayRecurre = new List<ExceptionRecurrence>();
            while (dr.Read())
            {
                ExceptionRecurrence objExceptionRecurrence = new Focus.TranSettings.DataStructs.ExceptionRecurrence();
                objExceptionRecurrence.CalendarId = Convert.ToInt32(dr["iCalId"]);
                objExceptionRecurrence.ExceptionId = Convert.ToInt32(dr["iExceptionId"]);
                objExceptionRecurrence.ExceptionName = Convert.ToString(dr["sExceptionName"]);
                objExceptionRecurrence.IsHoliday = Convert.ToBoolean(dr["bHoliday"]);
                objExceptionRecurrence.IsRecurring = Convert.ToBoolean(dr["bRecurrence"]);
                objExceptionRecurrence.intToDate = Convert.ToInt32(dr["intToDate"]);
                objExceptionRecurrence.intFromDate = Convert.ToInt32(dr["intFromDate"]);
                // The ints become text through Date with m_objCalType, so the displayed strings
                // depend on that field's value.
                objExceptionRecurrence.FromDate = new Date(Convert.ToInt32(dr["FromDate"]), m_objCalType).ToString();
                objExceptionRecurrence.ToDate = new Date(Convert.ToInt32(dr["ToDate"]), m_objCalType).ToString();
                objExceptionRecurrence.RecurrenceType = Convert.ToByte(dr["iRecurrenceType"]);
                objExceptionRecurrence.DayAfterEveryDays = Convert.ToInt16(dr["iDayAfterEveryDays"]);
                objExceptionRecurrence.WRecurEveryWeek = Convert.ToByte(dr["iWEveryWeeks"]);
                objExceptionRecurrence.WDayofWeek = Convert.ToByte(dr["iWDaysofweek"]);
                objExceptionRecurrence.MonthSelectionType = Convert.ToBoolean(dr["bMonthSelType"]);
                objExceptionRecurrence.MDDayofMonth = Convert.ToByte(dr["iMDDayofMonth"]);
                objExceptionRecurrence.MDRecurAfterEveryMonth = Convert.ToByte(dr["iMDAfterEveryMonth"]);
                objExceptionRecurrence.MTSelection = Convert.ToByte(dr["iMTSelection"]);
                objExceptionRecurrence.MTDayofWeek = Convert.ToByte(dr["iMTDayofWeek"]);
                objExceptionRecurrence.MTRecurAfterEveryMonth = Convert.ToByte(dr["iMTAfterEveryMonth"]);
                objExceptionRecurrence.YearSelectionType = Convert.ToBoolean(dr["bYearSelType"]);
                objExceptionRecurrence.YODay = Convert.ToByte(dr["iYODay"]);
                objExceptionRecurrence.YOMonth = Convert.ToByte(dr["iYOMonth"]);
                objExceptionRecurrence.YTSelection = Convert.ToByte(dr["iYTSelection"]);
                objExceptionRecurrence.YTMonthofYear = Convert.ToByte(dr["IYTMonthofYear"]);
                objExceptionRecurrence.YTDayofWeek = Convert.ToByte(dr["iYTDayofWeek"]);
                objExceptionRecurrence.RecurrenceFromDate = Convert.ToInt32(dr["iRecurrenceFromDate"]);
                objExceptionRecurrence.RecurrenceEndType = Convert.ToByte(dr["iRecurrenceEndType"]);
                objExceptionRecurrence.RecurrenceEndValue = Convert.ToInt32(dr["iRecurrenceEndValue"]);
                objExceptionRecurrence.HolidayType = Convert.ToByte(dr["iHolidayType"]);
                objExceptionRecurrence.Status = false;
                strSQL = @"Select iExceptionId,iShiftId from mCal_ExceptionShifts
                                   Where iExceptionId = " + objExceptionRecurrence.ExceptionId;
                cmdCalendar = db.GetSqlStringCommand(strSQL);
                IDataReader dr1 = db.ExecuteReader(cmdCalendar);
                List<ExceptionShiftDetails> lstExceptionShiftdetails = new List<ExceptionShiftDetails>();
                while (dr1.Read())
                {
                    ExceptionShiftDetails objShiftDetails = new Focus.TranSettings.DataStructs.ExceptionShiftDetails();
                    // Links are loaded with both ShiftId and ExceptionId set. Because
                    // SaveException matches a stored exception's links on ExceptionId, a loaded
                    // calendar can be saved back with its links found.
                    objShiftDetails.ShiftId = Convert.ToInt32(dr1["iShiftId"]);
                    objShiftDetails.ExceptionId = Convert.ToInt32(dr1["iExceptionId"]);
                    lstExceptionShiftdetails.Add(objShiftDetails);
                }
                objExceptionRecurrence.ExceptionShiftDetail = lstExceptionShiftdetails.ToArray();
                // bHoliday decides the list: false goes to ExceptionsRecurrence and true to
                // HolidayRecurrence, the same split SaveCalendar relies on when saving.
                if (!objExceptionRecurrence.IsHoliday)
                {
                    lstRecurrence.Add(objExceptionRecurrence);
                }
                else
                {
                    lstHolidayRecurre.Add(objExceptionRecurrence);
                }
            }
            cpCalMaster.ExceptionsRecurrence = lstRecurrence.ToArray();
            cpCalMaster.HolidayRecurrence = lstHolidayRecurre.ToArray();
            dr.Close();
            cmd.Connection.Close();
            strSQL = "";
            // Work weeks are loaded last into the same master through the ref parameter, using the
            // db field set above.
            LoadWorkWeek(ref cpCalMaster, iCalendarId);
            return cpCalMaster;
        }
        /// <summary>
        /// Fills CalMaster.WorkWeekDetails with every work week of the calendar. Each week gets its
        /// shift rows, joined to mCal_ShiftHeader for the name, and for each shift the day rows
        /// stored for that week and shift. Relies on the db field already set by LoadCalendar.
        /// </summary>
        private void LoadWorkWeek(ref CalendarMaster CalMaster, int iCalendarId)
        {
            string strSQL = @"select iCalId, iWorkWeekId,sWorkWeekName,iFromDate,iToDate,iFromDate as  FromDate,
                               iToDate as ToDate from mCal_WorkWeek Where iCalId = " + iCalendarId;
            DbCommand cmd = db.GetSqlStringCommand(strSQL);
            IDataReader dr = db.ExecuteReader(cmd);
            List<WorkWeek> lstWorkWeek = new List<WorkWeek>();
            while (dr.Read())
            {
                WorkWeek objWeek = new WorkWeek();
                objWeek.CalendarId = iCalendarId;
                objWeek.WorkWeekId = Convert.ToInt32(dr["iWorkWeekId"]);
                objWeek.WorkWeekName = dr["sWorkWeekName"].ToString();
                objWeek.FromDate = FConvert.IntToStringTime(Convert.ToInt32(dr["FromDate"]));
                objWeek.ToDate = FConvert.IntToStringTime(Convert.ToInt32(dr["ToDate"]));
                objWeek.intFromDate = Convert.ToInt32(dr["iFromDate"]);
                objWeek.intToDate = Convert.ToInt32(dr["iToDate"]);
                strSQL = @"Select mCal_WWShifts.iShiftId,mCal_WWShifts.iWorkingDays,mCal_ShiftHeader.sShiftName from mCal_WWShifts
                            Inner Join mCal_ShiftHeader On mCal_ShiftHeader.iShiftId = mCal_WWShifts.iShiftId
                            Where iWorkWeekId = " + Convert.ToInt32(dr["iWorkWeekId"]);
                DbCommand cmd1 = db.GetSqlStringCommand(strSQL);
                IDataReader dr1 = db.ExecuteReader(cmd1);
                List<ShiftHeader> lstShiftHeader = new List<ShiftHeader>();
                while (dr1.Read())
                {
                    ShiftHeader ObjShiftHeader = new ShiftHeader();
                    ObjShiftHeader.ShiftId = Convert.ToInt32(dr1["iShiftId"]);
                    ObjShiftHeader.WorkingDays = Convert.ToByte(dr1["iWorkingDays"]);
                    ObjShiftHeader.ShiftName = dr1["sShiftName"].ToString();
                    // RowId is set to 0 while ShiftId holds the stored id. SaveWorkWeek uses
                    // ShiftId whenever it is positive, so RowId is not consulted for these loaded
                    // shifts.
                    ObjShiftHeader.RowId = 0;
                    // Day rows are filtered on both the work week and the shift, matching the way
                    // SaveWorkWeek inserts them.
                    strSQL = @"Select mCal_WWShiftDetails.iShiftId,mCal_WWShiftDetails.iDayId,mCal_WWShiftDetails.iFromTime,mCal_WWShiftDetails.iToTime
                                ,mCal_WWShiftDetails.iFromTime as FromTime, mCal_WWShiftDetails.iToTime as ToTime From
                                mCal_WWShiftDetails
                                Where iWorkWeekId = " + Convert.ToInt32(dr["iWorkWeekId"]) + @"  and iShiftId = " + Convert.ToInt32(dr1["iShiftId"]);
                    DbCommand cmd2 = db.GetSqlStringCommand(strSQL);
                    IDataReader dr2 = db.ExecuteReader(cmd2);
                    List<ShiftDetails> lstShiftDetails = new List<ShiftDetails>();

                    while (dr2.Read())
                    {
                        ShiftDetails ObjShiftDetails = new ShiftDetails();
                        ObjShiftDetails.DayId = Convert.ToByte(dr2["iDayId"]);
                        ObjShiftDetails.intFromTime = Convert.ToInt32(dr2["iFromTime"]);
                        ObjShiftDetails.intToTime = Convert.ToInt32(dr2["iToTime"]);
                        ObjShiftDetails.FromTime = FConvert.IntToStringTime(Convert.ToInt32(dr2["FromTime"]));
                        ObjShiftDetails.ToTime = FConvert.IntToStringTime(Convert.ToInt32(dr2["ToTime"]));
                        lstShiftDetails.Add(ObjShiftDetails);
                    }
                    dr2.Close();
                    cmd2.Connection.Close();
                    ObjShiftHeader.ShiftDetail = lstShiftDetails.ToArray();
                    lstShiftHeader.Add(ObjShiftHeader);
                }
                dr1.Close();
                cmd1.Connection.Close();
                objWeek.WorkWeekShiftHeader = lstShiftHeader.ToArray();
                lstWorkWeek.Add(objWeek);
            }
            CalMaster.WorkWeekDetails = lstWorkWeek.ToArray();
        }
        /// <summary>
        /// Deletes a calendar and all of its rows in one batch inside a transaction, children
        /// before parents: work-week details, work-week shifts, work weeks, exception links,
        /// exceptions, shift details, shift headers, then the calendar row. Returns false and rolls
        /// back when the batch reports no affected rows or throws; returns true only after commit.
        /// </summary>
        public bool DeleteCalendar(int iCalendarId, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            var strErrorMessage = string.Empty;
            string strQuery;
            using (dbCon = db.CreateConnection())
            {
                try
                {
                    dbCon.Open();
                    Trans = dbCon.BeginTransaction();
                    strQuery = string.Format(@"Delete From mCal_WWShiftDetails where iShiftId in ( Select iShiftId from mCal_WWShifts where iWorkWeekId in 
                                        (Select iWorkWeekId From mCal_WorkWeek Where iCalId = {0}));
                                        Delete From mCal_WWShifts where iWorkWeekId in (Select iWorkWeekId From mCal_WorkWeek Where iCalId = {0});
                                        Delete From mCal_WorkWeek Where iCalId ={0};
                                        Delete From mCal_ExceptionShifts where iExceptionId in ( Select iExceptionId From mCal_Exceptions where iCalId = {0})
                                        Delete From mCal_Exceptions where iCalId = {0};
                                        Delete From mCal_ShiftDetails where iShiftId in (Select iShiftId From mCal_ShiftHeader where iCalId ={0});
                                        Delete From mCal_ShiftHeader where iCalId = {0};
                                        Delete From mCal_Calendar where iCalId = {0}", iCalendarId);
                    // A count below 1 means nothing matched the id, for example an unknown
                    // calendar, and is reported as false instead of committing an empty delete.
                    if (Convert.ToInt32(db.ExecuteNonQuery(Trans, CommandType.Text, strQuery)) < 1)
                    {
                        Trans.Rollback(); return false;
                    }
                    Trans.Commit();
                }
                catch (Exception er)
                {
                    strQuery = er.Message;
                    Trans.Rollback();
                    return false;
                }
                finally { dbCon.Close(); }
            }
            return true;
        }

        /// <summary>
        /// Lists the id and name of every calendar in the company database, with no filter or
        /// ordering.
        /// </summary>
        public IdNamePair[] LoadCalendarInfomation(int iCompanyId)
        {
            List<IdNamePair> lstCalendarInfo = new List<IdNamePair>();
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;
            IDataReader dr = null;
            string strSQL = "SELECT iCalId,sCalName FROM mCal_Calendar";
            cmd = db.GetSqlStringCommand(strSQL);
            dr = db.ExecuteReader(cmd);
            while (dr.Read())
            {
                IdNamePair ObjCalinfo = new IdNamePair();
                ObjCalinfo.ID = Convert.ToInt32(dr["iCalId"]);
                ObjCalinfo.Name = Convert.ToString(dr["sCalName"]);
                lstCalendarInfo.Add(ObjCalinfo);
            }
            dr.Close();
            cmd.Connection.Close();
            return lstCalendarInfo.ToArray();
        }

        /// <summary>
        /// Creates a provider parameter with an explicit direction. The save methods use it with
        /// InputOutput, so the current id goes in and the id set by the procedure comes back
        /// through GetParameterValue.
        /// </summary>
        private DbParameter AddOutParameter(string sParamName, DbType Type, Object Value, ParameterDirection Direction)
        {
            DbParameter sqlOutParameter = db.DbProviderFactory.CreateParameter();
            sqlOutParameter.ParameterName = sParamName;
            sqlOutParameter.DbType = Type;
            sqlOutParameter.Value = Value;
            sqlOutParameter.Direction = Direction;
            return sqlOutParameter;
        }

        /// <summary>
        /// Builds SQL that reshapes every holiday row (bHoliday = 1) of the calendar into the
        /// column set GetHolidayList reads, picking month or year columns by recurrence type. With
        /// bIsShiftRequired it also adds weekly rows for weekdays that shifts leave out. The
        /// derived table is closed with " ) a" only at the end, so any unioned rows sit inside it
        /// and get the same ISNULL defaults.
        /// </summary>
        private string GetRecurenceHolidaysQuery(bool bIsShiftRequired, int iCalId)
        {
            // WeekDay takes the lowest set bit of iWDaysofweek, mapping 0x01 to 1 through 0x20 to
            // 6, and 0x40 to 0. The CASE stops at the first match, so a mask of 0x0A (bits 0x02
            // and 0x08) gives 2. A missing iHolidayType becomes 6, and other missing fields become
            // 0.
            string recurrenceItemsQuery = string.Format(@"Select 
            isnull(RecurrenceType,0)RecurrenceType,isnull(WeekEvery,0)WeekEvery,isnull(WeekDay,0)WeekDay,isnull(FrequencyMode,0)FrequencyMode
            ,isnull(SelectionType,0)SelectionType,isnull(MonthEvery,0)MonthEvery,isnull(DayofTheMonth,0)DayofTheMonth
            ,isnull(MonthoftheYear,0)MonthoftheYear,isnull(RecurenceEndType,0)RecurenceEndType
            ,isnull(RecurenceStartDate,0)RecurenceStartDate,isnull(RecurenceEndValue,0)RecurenceEndValue
            ,isnull(iHolidayType,6) iHolidayType,isnull(bRecurrence,0)bRecurrence,isnull(iFromDate,0)iFromDate,isnull(iToDate,0)iToDate
            From (
            Select iRecurrenceType RecurrenceType,iWEveryWeeks WeekEvery,
            Case when (iWDaysofweek & 0x01) > 0 then 1 when (iWDaysofweek & 0x02) > 0 then 2 when (iWDaysofweek & 0x04) > 0 then 3 
            when (iWDaysofweek & 0x08) > 0 then 4 when (iWDaysofweek & 0x10) > 0 then 5 when (iWDaysofweek & 0x20) > 0 then 6 when (iWDaysofweek & 0x40) > 0 then 0 end WeekDay,
            Case when iRecurrenceType = 2 then bMonthSelType when iRecurrenceType =3 then bYearSelType else 0 end FrequencyMode,
            Case when iRecurrenceType = 2 then iMTSelection when iRecurrenceType =3 then iYTSelection else 0 end  SelectionType,
            Case when bMonthSelType = 0 then iMDAfterEveryMonth Else iMTAfterEveryMonth End MonthEvery,
            Case when iRecurrenceType = 2 then Case when bMonthSelType = 0 then iMDDayofMonth Else iMTDayofWeek End 
            When iRecurrenceType =3 then Case when bYearSelType = 0 then iYODay Else iYTDayofWeek End End DayofTheMonth,
            Case When bYearSelType = 0 then iYOMonth else IYTMonthofYear End MonthoftheYear,
            iRecurrenceEndType RecurenceEndType,iRecurrenceFromDate RecurenceStartDate,iRecurrenceEndValue RecurenceEndValue,
            iCalId,iHolidayType,bRecurrence,iFromDate,iToDate
            From mCal_Exceptions where bHoliday =1 And iCalId ={0}", iCalId);
            // Each unioned branch emits at most one row (Top 1) for a weekday whose bit is clear
            // in some shift's iWorkingDays. That row is a weekly, every-week, never-ending (end
            // type 2) recurrence with holiday type 0. For example, if every shift has iWorkingDays
            // 0x3E, only bits 0x01 and 0x40 are clear, adding rows with WeekDay 1 and 0. UNION
            // drops duplicates, and the first column, named iRecurrenceType here, takes the name
            // RecurrenceType from the first SELECT.
            if (bIsShiftRequired)
            {
                recurrenceItemsQuery = recurrenceItemsQuery + string.Format(@" Union       
                Select Top 1 1 iRecurrenceType,1 WeekEvery,1 WeekDay,0 FrequencyMode,0 SelectionType,0 MonthEvery,0 DayofTheMonth,
                0 MonthoftheYear,2 RecurenceEndType,0 RecurenceStartDate,0 RecurenceEndValue,iCalId,0 iHolidayType,1 bRecurrence,0 iFromDate,0 iToDate
                From mCal_ShiftHeader where (iWorkingDays & 0x01) = 0 And iCalId = {0}
                Union
                Select Top 1 1 iRecurrenceType,1 WeekEvery,2 WeekDay,0 FrequencyMode,0 SelectionType,0 MonthEvery,0 DayofTheMonth,
                0 MonthoftheYear,2 RecurenceEndType,0 RecurenceStartDate,0 RecurenceEndValue,iCalId,0 iHolidayType,1 bRecurrence,0 iFromDate,0 iToDate
                From mCal_ShiftHeader where (iWorkingDays & 0x02) = 0 And iCalId = {0}
                Union
                Select Top 1 1 iRecurrenceType,1 WeekEvery,3 WeekDay,0 FrequencyMode,0 SelectionType,0 MonthEvery,0 DayofTheMonth,
                0 MonthoftheYear,2 RecurenceEndType,0 RecurenceStartDate,0 RecurenceEndValue,iCalId,0 iHolidayType,1 bRecurrence,0 iFromDate,0 iToDate
                From mCal_ShiftHeader where (iWorkingDays & 0x04) = 0 And iCalId = {0}
                Union
                Select Top 1 1 iRecurrenceType,1 WeekEvery,4 WeekDay,0 FrequencyMode,0 SelectionType,0 MonthEvery,0 DayofTheMonth,
                0 MonthoftheYear,2 RecurenceEndType,0 RecurenceStartDate,0 RecurenceEndValue,iCalId,0 iHolidayType,1 bRecurrence,0 iFromDate,0 iToDate
                From mCal_ShiftHeader where (iWorkingDays & 0x08) = 0 And iCalId = {0}
                Union
                Select Top 1 1 iRecurrenceType,1 WeekEvery,5 WeekDay,0 FrequencyMode,0 SelectionType,0 MonthEvery,0 DayofTheMonth,
                0 MonthoftheYear,2 RecurenceEndType,0 RecurenceStartDate,0 RecurenceEndValue,iCalId,0 iHolidayType,1 bRecurrence,0 iFromDate,0 iToDate
                From mCal_ShiftHeader where (iWorkingDays & 0x10) = 0 And iCalId = {0}
                Union
                Select Top 1 1 iRecurrenceType,1 WeekEvery,6 WeekDay,0 FrequencyMode,0 SelectionType,0 MonthEvery,0 DayofTheMonth,
                0 MonthoftheYear,2 RecurenceEndType,0 RecurenceStartDate,0 RecurenceEndValue,iCalId,0 iHolidayType,1 bRecurrence,0 iFromDate,0 iToDate
                From mCal_ShiftHeader where (iWorkingDays & 0x20) = 0 And iCalId = {0}
                Union
                Select Top 1 1 iRecurrenceType,1 WeekEvery,0 WeekDay,0 FrequencyMode,0 SelectionType,0 MonthEvery,0 DayofTheMonth,
                0 MonthoftheYear,2 RecurenceEndType,0 RecurenceStartDate,0 RecurenceEndValue,iCalId,0 iHolidayType,1 bRecurrence,0 iFromDate,0 iToDate
                From mCal_ShiftHeader where (iWorkingDays & 0x40) = 0 And iCalId = {0}", iCalId);
            }
            recurrenceItemsQuery = recurrenceItemsQuery + " ) a";
            return recurrenceItemsQuery;
        }
        /// <summary>
        /// Builds the same column shape for the calendar's non-holiday rows (bHoliday = 0), with
        /// the same WeekDay bit mapping and the same month/year column choice, and closes the
        /// derived table directly, with no weekday rows unioned in.
        /// </summary>
        private string GetRecurenceExceptionsQuery(bool bIsShiftRequired, int iCalId)
        {
            string recurrenceItemsQuery = string.Format(@"Select 
            isnull(RecurrenceType,0)RecurrenceType,isnull(WeekEvery,0)WeekEvery,isnull(WeekDay,0)WeekDay,isnull(FrequencyMode,0)FrequencyMode
            ,isnull(SelectionType,0)SelectionType,isnull(MonthEvery,0)MonthEvery,isnull(DayofTheMonth,0)DayofTheMonth
            ,isnull(MonthoftheYear,0)MonthoftheYear,isnull(RecurenceEndType,0)RecurenceEndType
            ,isnull(RecurenceStartDate,0)RecurenceStartDate,isnull(RecurenceEndValue,0)RecurenceEndValue,iCalId
            ,isnull(iHolidayType,6) iHolidayType,isnull(bRecurrence,0)bRecurrence,isnull(iFromDate,0)iFromDate,isnull(iToDate,0)iToDate
            From (
            Select iRecurrenceType RecurrenceType,iWEveryWeeks WeekEvery,
            Case when (iWDaysofweek & 0x01) > 0 then 1 when (iWDaysofweek & 0x02) > 0 then 2 when (iWDaysofweek & 0x04) > 0 then 3 
            when (iWDaysofweek & 0x08) > 0 then 4 when (iWDaysofweek & 0x10) > 0 then 5 when (iWDaysofweek & 0x20) > 0 then 6 when (iWDaysofweek & 0x40) > 0 then 0 end WeekDay,
            Case when iRecurrenceType = 2 then bMonthSelType when iRecurrenceType =3 then bYearSelType else 0 end FrequencyMode,
            Case when iRecurrenceType = 2 then iMTSelection when iRecurrenceType =3 then iYTSelection else 0 end  SelectionType,
            Case when bMonthSelType = 0 then iMDAfterEveryMonth Else iMTAfterEveryMonth End MonthEvery,
            Case when iRecurrenceType = 2 then Case when bMonthSelType = 0 then iMDDayofMonth Else iMTDayofWeek End 
            When iRecurrenceType =3 then Case when bYearSelType = 0 then iYODay Else iYTDayofWeek End End DayofTheMonth,
            Case When bYearSelType = 0 then iYOMonth else IYTMonthofYear End MonthoftheYear,
            iRecurrenceEndType RecurenceEndType,iRecurrenceFromDate RecurenceStartDate,iRecurrenceEndValue RecurenceEndValue,
            iCalId, iHolidayType,bRecurrence,iFromDate,iToDate
            From mCal_Exceptions where bHoliday =0 And iCalId ={0}", iCalId)+" ) a";
            return recurrenceItemsQuery;
        }

        /// <summary>
        /// Expands the calendar's holidays, then its exceptions, into one list of dated entries,
        /// with IsHoliday true for the first group and false for the second. A non-recurring row
        /// yields every day from its start through its end; a recurring row is handed to the walker
        /// for its end type. Rows whose end type is not 0, 1 or 2 add nothing. The range bounds are
        /// applied only to recurring rows.
        /// </summary>
        public ListofHolidays[] GetHolidayList(int iCalendarID, int iStartDate, int iEndDate, bool bIsShiftRequired, int iCompanyId)
        {
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            cmdCalendar = db.GetSqlStringCommand(GetRecurenceHolidaysQuery(bIsShiftRequired, iCalendarID));
            IDataReader dr = db.ExecuteReader(cmdCalendar);
            List<ListofHolidays> lstHolidayList = new List<ListofHolidays>();
            while (dr.Read())
            {
                CalendarTaskSchedule objTaskSchedule = new CalendarTaskSchedule();
                objTaskSchedule.RecurrenceType = Convert.ToByte(dr["RecurrenceType"]);
                objTaskSchedule.WeekEvery = Convert.ToByte(dr["WeekEvery"]);
                objTaskSchedule.WeekDay = Convert.ToByte(dr["WeekDay"]);
                objTaskSchedule.FrequencyMode = Convert.ToBoolean(dr["FrequencyMode"]);
                objTaskSchedule.SelectionType = Convert.ToByte(dr["SelectionType"]);
                objTaskSchedule.MonthEvery = Convert.ToByte(dr["MonthEvery"]);
                objTaskSchedule.DayofTheMonth = Convert.ToByte(dr["DayofTheMonth"]);
                objTaskSchedule.MonthoftheYear = Convert.ToByte(dr["MonthoftheYear"]);
                objTaskSchedule.RecurenceEndType = Convert.ToByte(dr["RecurenceEndType"]);
                objTaskSchedule.RecurenceStartDate = Convert.ToInt32(dr["RecurenceStartDate"]);
                objTaskSchedule.RecurenceEndValue = Convert.ToInt32(dr["RecurenceEndValue"]);
                objTaskSchedule.HolidayType = Convert.ToByte(dr["iHolidayType"]);
                objTaskSchedule.IsRcurrenceEnable = Convert.ToBoolean(dr["bRecurrence"]);
                objTaskSchedule.StartDate = Convert.ToInt32(dr["iFromDate"]);
                // NoOfDays is the difference between the end and start Date values, both built as
                // Gregorian. The loop below runs iDay from 0 to that difference inclusive, so a
                // difference of 2 yields three entries: start, start + 1 and start + 2. The
                // entries themselves are built with m_objCalType.
                objTaskSchedule.NoOfDays = new Date(Convert.ToInt32(dr["iToDate"]), CalendarType.Gregorian) - new Date(Convert.ToInt32(dr["iFromDate"]), CalendarType.Gregorian);              
              
                if (!objTaskSchedule.IsRcurrenceEnable)
                {
                    for (int iDay = 0; iDay <= objTaskSchedule.NoOfDays; iDay++)
                    {
                        lstHolidayList.Add(new ListofHolidays { HolidayDate = new Date(objTaskSchedule.StartDate,m_objCalType).Add(iDay,DateAdd.Day),HolidayType= objTaskSchedule.HolidayType,IsHoliday=true });
                    }
                }
                else if (objTaskSchedule.RecurenceEndType == 2)//Never Ending
                {
                    lstHolidayList.AddRange(EndTypeIsNeverEnding(objTaskSchedule, iStartDate, iEndDate, true));
                }
                else if (objTaskSchedule.RecurenceEndType == 0) // After N Recurence
                {
                    lstHolidayList.AddRange(EndTypeIsAfterNRecurence(objTaskSchedule, iStartDate, iEndDate, true));
                }
                else if (objTaskSchedule.RecurenceEndType == 1) //End By
                {
                    lstHolidayList.AddRange(EndTypeIsEndBy(objTaskSchedule, iStartDate, iEndDate, true));
                }
            }
            // The exception pass repeats the holiday pass with the second query and appends to the
            // same list, so holidays precede exceptions in the result.
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            cmdCalendar = db.GetSqlStringCommand(GetRecurenceExceptionsQuery(bIsShiftRequired, iCalendarID));
            dr = db.ExecuteReader(cmdCalendar);
            while (dr.Read())
            {
                CalendarTaskSchedule objTaskSchedule = new CalendarTaskSchedule();
                objTaskSchedule.RecurrenceType = Convert.ToByte(dr["RecurrenceType"]);
                objTaskSchedule.WeekEvery = Convert.ToByte(dr["WeekEvery"]);
                objTaskSchedule.WeekDay = Convert.ToByte(dr["WeekDay"]);
                objTaskSchedule.FrequencyMode = Convert.ToBoolean(dr["FrequencyMode"]);
                objTaskSchedule.SelectionType = Convert.ToByte(dr["SelectionType"]);
                objTaskSchedule.MonthEvery = Convert.ToByte(dr["MonthEvery"]);
                objTaskSchedule.DayofTheMonth = Convert.ToByte(dr["DayofTheMonth"]);
                objTaskSchedule.MonthoftheYear = Convert.ToByte(dr["MonthoftheYear"]);
                objTaskSchedule.RecurenceEndType = Convert.ToByte(dr["RecurenceEndType"]);
                objTaskSchedule.RecurenceStartDate = Convert.ToInt32(dr["RecurenceStartDate"]);
                objTaskSchedule.RecurenceEndValue = Convert.ToInt32(dr["RecurenceEndValue"]);
                objTaskSchedule.HolidayType = Convert.ToByte(dr["iHolidayType"]);
                objTaskSchedule.IsRcurrenceEnable = Convert.ToBoolean(dr["bRecurrence"]);
                objTaskSchedule.StartDate = Convert.ToInt32(dr["iFromDate"]);
                objTaskSchedule.NoOfDays = new Date(Convert.ToInt32(dr["iToDate"]), CalendarType.Gregorian) - new Date(Convert.ToInt32(dr["iFromDate"]), CalendarType.Gregorian);                
              
               
                if (!objTaskSchedule.IsRcurrenceEnable)
                {
                    for (int iDay = 0; iDay <= objTaskSchedule.NoOfDays; iDay++)
                    {
                        lstHolidayList.Add(new ListofHolidays { HolidayDate = new Date(objTaskSchedule.StartDate, m_objCalType).Add(iDay, DateAdd.Day), HolidayType = objTaskSchedule.HolidayType, IsHoliday = false });
                    }
                }
                else if (objTaskSchedule.RecurenceEndType == 2)//Never Ending
                {
                    lstHolidayList.AddRange(EndTypeIsNeverEnding(objTaskSchedule, iStartDate, iEndDate, false));
                }
                else if (objTaskSchedule.RecurenceEndType == 0) // After N Recurence
                {
                    lstHolidayList.AddRange(EndTypeIsAfterNRecurence(objTaskSchedule, iStartDate, iEndDate, false));
                }
                else if (objTaskSchedule.RecurenceEndType == 1) //End By
                {
                    lstHolidayList.AddRange(EndTypeIsEndBy(objTaskSchedule, iStartDate, iEndDate, false));
                }
            }

            return lstHolidayList.ToArray();
        }
        /// <summary>
        /// Lists occurrences from iStartDate up to, but not including, iEndDate, with no count or
        /// end-date limit. On the first pass iReccurStartDate is 0, so nothing is added and only
        /// the first occurrence computed from iStartDate is found. Each later pass adds the current
        /// occurrence and computes the next one from it. Dates are compared as plain int values.
        /// </summary>
        private List<ListofHolidays> EndTypeIsNeverEnding(CalendarTaskSchedule objTaskSchedule, int iStartDate, int iEndDate, bool IsHoliday)
        {
            List<ListofHolidays> lstHolidayList = new List<ListofHolidays>();
            int iReccurStartDate = 0, iValue = iStartDate;
            // The loop ends only if GetTimeDuration moves forward each time; a rule that returns
            // the same or an earlier date keeps it running.
            while (iReccurStartDate < iEndDate)
            {
                if (iReccurStartDate > 0)
                {
                    ListofHolidays objHoliday = new ListofHolidays();
                    objHoliday.HolidayDate = new Date(iReccurStartDate, m_objCalType);
                    objHoliday.IsHoliday = IsHoliday;
                    objHoliday.HolidayType = objTaskSchedule.HolidayType;
                    lstHolidayList.Add(objHoliday);
                    iValue = iReccurStartDate;
                }
                Date objStartDate = new Date(iValue, m_objCalType);
                iReccurStartDate = GetTimeDuration(objStartDate, objTaskSchedule).Value;
                
            }
            return lstHolidayList;
        }
        /// <summary>
        /// Generates exactly RecurenceEndValue occurrences starting from RecurenceStartDate, each
        /// computed from the previous one, and keeps only those within iStartDate..iEndDate
        /// inclusive. The start date itself is never added, because the first date considered is
        /// the one after it. For example, RecurenceEndValue 3 calls GetTimeDuration three times and
        /// adds up to three dates; a value of 0 or less adds none.
        /// </summary>
        private List<ListofHolidays> EndTypeIsAfterNRecurence(CalendarTaskSchedule objTaskSchedule, int iStartDate, int iEndDate, bool IsHoliday)
        {            
            List<ListofHolidays> lstHolidayList = new List<ListofHolidays>();
            int iReccurStartDate = objTaskSchedule.RecurenceStartDate;
            for (int iCount = 0; iCount < objTaskSchedule.RecurenceEndValue; iCount++)
            {
                Date objData = new Date(iReccurStartDate, m_objCalType);
                iReccurStartDate = GetTimeDuration(objData, objTaskSchedule).Value;
                
                if (iReccurStartDate >= iStartDate && iReccurStartDate <= iEndDate)
                {
                    ListofHolidays objHoliday = new ListofHolidays();
                    objHoliday.HolidayDate = new Date(iReccurStartDate, m_objCalType);
                    objHoliday.IsHoliday = IsHoliday;
                    objHoliday.HolidayType = objTaskSchedule.HolidayType;
                    lstHolidayList.Add(objHoliday);
                }
            }
            return lstHolidayList;
        }
        /// <summary>
        /// RecurenceEndValue is read as the last date as an int. The walk starts from iStartDate
        /// and ends at the first occurrence past the end date or past the range.
        /// </summary>
        private List<ListofHolidays> EndTypeIsEndBy(CalendarTaskSchedule objTaskSchedule, int iStartDate, int iEndDate, bool IsHoliday)
        {
            List<ListofHolidays> lstHolidayList = new List<ListofHolidays>();
            int iReccurStartDate = 0, iValue = iStartDate;
            // Stops once the occurrence reaches RecurenceEndValue (that value itself is excluded)
            // or passes iEndDate. For a positive RecurenceEndValue the initial 0 passes both
            // tests, so the first pass just computes the first occurrence from iStartDate.
            while (iReccurStartDate < objTaskSchedule.RecurenceEndValue && iReccurStartDate <= iEndDate)
            {
                // iValue moves only when a date is added, so each next step is computed from the
                // last added date, or from iStartDate until one has been added.
                if (iReccurStartDate >= iStartDate && iReccurStartDate <= iEndDate)
                {
                    ListofHolidays objHoliday = new ListofHolidays();
                    objHoliday.HolidayDate = new Date(iReccurStartDate, m_objCalType);
                    objHoliday.IsHoliday = IsHoliday;
                    objHoliday.HolidayType = objTaskSchedule.HolidayType;
                    lstHolidayList.Add(objHoliday);
                    iValue = iReccurStartDate;
                }
                Date objStartDate = new Date(iValue, m_objCalType);
                iReccurStartDate = GetTimeDuration(objStartDate, objTaskSchedule).Value;
            }
            return lstHolidayList;
        }

        /// <summary>
        /// Given a date and a rule, returns the next occurrence as a Gregorian Date built from a
        /// DateTime. RecurrenceType 0 and 1 are weekly, 2 is monthly and 3 is yearly; for any other
        /// value Temp keeps DateTime.Now, which is what comes back. FrequencyMode picks the
        /// variant: for monthly and yearly rules, false means a fixed day, and true means a weekday
        /// in the nth week (SelectionType 1 to 4) or the last week (above 4).
        /// </summary>
        private Date GetTimeDuration(Date dtStartDate, CalendarTaskSchedule RecurrenceType)
        {
            Date dtrefCalStartDate = new Date(m_objCalType);
            // The input Date is cast to int and turned back into a DateTime through a Date of
            // m_objCalType, so all the stepping below is done with DateTime.
            DateTime dtNextDate = dtrefCalStartDate.IntToDate((int)dtStartDate);
            DateTime Temp= DateTime.Now;
           
                switch (RecurrenceType.RecurrenceType)
                {
                    #region Weekly
                    case 0:
                    case 1:
                                // Steps back to the latest day, on or before the start, whose
                                // DayOfWeek (Sunday 0 to Saturday 6) equals WeekDay, then adds
                                // WeekEvery weeks. For example, a Wednesday (3) with WeekDay 1
                                // steps back two days to Monday; with WeekEvery 2 the result is 14
                                // days after that Monday, which is 12 days after the start.
                                // WeekDay must be 0 to 6, or the loop does not end.
                                int iDayOfWeek = (int)dtNextDate.DayOfWeek;
                                while (RecurrenceType.WeekDay != iDayOfWeek)
                                {
                                    dtNextDate = dtNextDate.AddDays(-1);
                                    iDayOfWeek = (int)dtNextDate.DayOfWeek;
                                }
                                double iWeekDate = RecurrenceType.WeekEvery * 7d;
                                Temp = dtNextDate.AddDays(iWeekDate);
                        break;
                    #endregion Weekly
                    #region Monthly
                    case 2:
                        if (RecurrenceType.FrequencyMode)
                        {
                            if (RecurrenceType.SelectionType <= 4)
                            {
                                // Moves one day forward, so an occurrence that falls on the start
                                // date itself is not returned again.
                                dtNextDate = dtNextDate.AddDays(1);
                                // The right side is the day number of this month's nth
                                // DayofTheMonth weekday. For example, if the 1st is a Tuesday (2),
                                // the target is Monday (1) and SelectionType is 2: (1 - 2 + 7) % 7
                                // = 6, so the first Monday is the 7th and the second is the 14th.
                                // A day past that moves to the 1st of the month MonthEvery months
                                // ahead; otherwise the 1st of this month is kept.
                                if (dtNextDate.Day > 1 + ((RecurrenceType.DayofTheMonth - (int)new DateTime(dtNextDate.Year, dtNextDate.Month, 1).DayOfWeek + 7) % 7) + (RecurrenceType.SelectionType - 1) * 7)
                                {
                                    // In December the year is rolled forward by hand, and the
                                    // month is taken from adding MonthEvery to the date; in other
                                    // months, AddMonths on the 1st handles both.
                                    if (dtNextDate.Month != 12)
                                    {
                                        dtNextDate = new DateTime(dtNextDate.Year, dtNextDate.Month, 1).AddMonths(RecurrenceType.MonthEvery);
                                    }
                                    else
                                    {
                                        dtNextDate = new DateTime(dtNextDate.AddYears(1).Year, dtNextDate.AddMonths(RecurrenceType.MonthEvery).Month, 1);
                                    }
                                }
                                else
                                {
                                    dtNextDate = new DateTime(dtNextDate.Year, dtNextDate.Month, 1);
                                }
                                dtNextDate = dtNextDate.AddDays(-1);
                                int iWeekDay = (int)dtNextDate.DayOfWeek;
                                while (RecurrenceType.DayofTheMonth != iWeekDay)
                                {
                                    dtNextDate = dtNextDate.AddDays(-1);
                                    iWeekDay = (int)dtNextDate.DayOfWeek;
                                }
                                // The date is set back to the matching weekday before the first of
                                // the month. Adding SelectionType weeks then lands on the nth such
                                // weekday.
                                double iWeekNameDays = RecurrenceType.SelectionType * 7d;
                                // Continuing the earlier example: the day before a Tuesday 1st is
                                // already a Monday, so the walk-back does not run, and adding 2 ×
                                // 7 = 14 days lands on the 14th.
                                Temp = dtNextDate.AddDays(iWeekNameDays);
                            }
                            else
                            {
                                // Last-weekday variant: starts from the month's last day and
                                // subtracts (its DayOfWeek − target + 7) % 7 days; for example, a
                                // month ending on a Thursday (4) with target Monday (1) subtracts
                                // 3 days. If that day is not after the start date, the same
                                // calculation is done for the month MonthEvery months later.
                                DateTime _temp = new DateTime(dtNextDate.Year, dtNextDate.Month, DateTime.DaysInMonth(dtNextDate.Year, dtNextDate.Month));
                                int iCurDayOfWeek = (int)_temp.DayOfWeek;                         
                                int iNoOfDaystoSub = (iCurDayOfWeek - RecurrenceType.DayofTheMonth + 7) % 7;
                                Temp = _temp.AddDays(-iNoOfDaystoSub);
                                if (Temp <= dtNextDate)
                                {
                                    _temp = new DateTime(Temp.AddMonths(RecurrenceType.MonthEvery).Year, Temp.AddMonths(RecurrenceType.MonthEvery).Month, DateTime.DaysInMonth(Temp.AddMonths(RecurrenceType.MonthEvery).Year, Temp.AddMonths(RecurrenceType.MonthEvery).Month));
                                    iCurDayOfWeek = (int)_temp.DayOfWeek;                                    
                                    iNoOfDaystoSub = (iCurDayOfWeek - RecurrenceType.DayofTheMonth + 7) % 7;
                                    Temp = _temp.AddDays(-iNoOfDaystoSub);
                                }
                            }
                        }
                        else
                        {
                            // Fixed day of the month: the target month is MonthEvery months after
                            // the start's month, wrapping into the next year when it passes 12, so
                            // month 11 plus 3 gives month 2 of the next year. When DayofTheMonth
                            // is larger than that month's length, date keeps its initial
                            // DateTime.Now value.
                            DateTime date = DateTime.Now;
                            if (dtNextDate.Month + RecurrenceType.MonthEvery > 12)
                            {
                                if (RecurrenceType.DayofTheMonth <= DateTime.DaysInMonth(dtNextDate.Year + 1, RecurrenceType.MonthEvery - (12 - dtNextDate.Month)))
                                {
                                    date = new DateTime(dtNextDate.Year + 1, RecurrenceType.MonthEvery - (12 - dtNextDate.Month), RecurrenceType.DayofTheMonth);
                                }
                                    
                            }
                            else
                            {
                                if (RecurrenceType.DayofTheMonth <= DateTime.DaysInMonth(dtNextDate.Year, dtNextDate.Month + RecurrenceType.MonthEvery))
                                {
                                    date = new DateTime(dtNextDate.Year, dtNextDate.Month + RecurrenceType.MonthEvery, RecurrenceType.DayofTheMonth);
                                }
                            }
                            Temp = date;
                        }

                        break;
                    #endregion Monthly
                    #region yearly
                    case 3:
                        // Fixed date each year: the MonthoftheYear/DayofTheMonth date in the
                        // start's year if the start is before it, otherwise in the next year. An
                        // equal date goes to the next year, so a start that is itself an
                        // occurrence moves on.
                        if (!RecurrenceType.FrequencyMode)
                        {
                            if (dtNextDate < new DateTime(dtNextDate.Year, RecurrenceType.MonthoftheYear, RecurrenceType.DayofTheMonth))
                            {
                                Temp = new DateTime(dtNextDate.Year, RecurrenceType.MonthoftheYear, RecurrenceType.DayofTheMonth);
                            }
                            else
                            {
                                Temp = new DateTime(dtNextDate.Year + 1, RecurrenceType.MonthoftheYear, RecurrenceType.DayofTheMonth);
                            }
                        }
                        else
                        {
                            // nth weekday of MonthoftheYear: the offset from the 1st is (target −
                            // DayOfWeek of the 1st + 7) % 7 plus (SelectionType − 1) weeks. For
                            // example, with the 1st a Friday (5), target Sunday (0) and
                            // SelectionType 3: (0 − 5 + 7) % 7 = 2, plus 14, giving the 17th. When
                            // that day is not after the start, the same offset is recomputed from
                            // the 1st of that month a year later.
                            if (RecurrenceType.SelectionType <= 4)
                            {
                                DateTime _temp = new DateTime(dtNextDate.Year, RecurrenceType.MonthoftheYear, 1);
                                int iWeekDayFirstDay = (int)_temp.DayOfWeek;
                                int iNameOfDay = (RecurrenceType.DayofTheMonth - iWeekDayFirstDay + 7) % 7 + (RecurrenceType.SelectionType - 1) * 7;
                                Temp = _temp.AddDays(iNameOfDay);
                                if (Temp <= dtNextDate)
                                {
                                    _temp = _temp.AddYears(1);
                                    Temp = _temp.AddDays((RecurrenceType.DayofTheMonth - (int)_temp.DayOfWeek + 7) % 7 + (RecurrenceType.SelectionType - 1) * 7);
                                }
                            }
                            else
                            {
                                // Last weekday of MonthoftheYear, found from the month's last day
                                // as in the monthly case, falling back to the same month of the
                                // next year when the result is not after the start.
                                DateTime _temp = new DateTime(dtNextDate.Year, RecurrenceType.MonthoftheYear, DateTime.DaysInMonth(dtNextDate.Year, RecurrenceType.MonthoftheYear));
                                int iCurDayOfWeek = (int)_temp.DayOfWeek;
                                int iNoOfDaystoSub = (iCurDayOfWeek - RecurrenceType.DayofTheMonth + 7) % 7;
                                Temp = _temp.AddDays(-iNoOfDaystoSub);
                                if (Temp <= dtNextDate)
                                {
                                    _temp = new DateTime(dtNextDate.Year + 1, RecurrenceType.MonthoftheYear, DateTime.DaysInMonth(dtNextDate.Year + 1, RecurrenceType.MonthoftheYear));
                                    iCurDayOfWeek = (int)_temp.DayOfWeek;
                                    iNoOfDaystoSub = (iCurDayOfWeek - RecurrenceType.DayofTheMonth + 7) % 7;
                                    Temp = _temp.AddDays(-iNoOfDaystoSub);
                                }
                            }

                        }
                        break;
                        #endregion yearly
                }

            // The DateTime result is turned back into int form and wrapped as a Gregorian Date;
            // the walkers read its Value as the next int date.
            return new Date(Date.DateToInt(Temp),CalendarType.Gregorian);
        }
        /// <summary>
        /// Returns the 1-based week of the month for a date, using the current culture's first day
        /// of the week. It first moves forward to the last day of the date's week, then divides the
        /// days since the 1st by 7 and adds 1. For example, with Sunday as the first day and a
        /// month starting on a Wednesday, the 3rd moves to Saturday the 4th, and 3 / 7 truncates to
        /// 0, giving week 1. The 5th moves to the 11th, and 10 / 7 gives 1, so week 2.
        /// </summary>
        private byte GetWeekOfMonth(DateTime dtdate)
        {
            var firstDayOfTheMonth = new DateTime(dtdate.Year, dtdate.Month, 1);
            while (dtdate.Date.AddDays(1).DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
                dtdate = dtdate.AddDays(1);

            return (byte)(Math.Truncate((double)dtdate.Subtract(firstDayOfTheMonth).TotalDays / 7) + 1);
        }
    }

   

}
