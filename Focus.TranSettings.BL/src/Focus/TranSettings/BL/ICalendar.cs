/*
 * Declares the WCF service contract for calendar data: saving, listing, loading and deleting
 * calendars and reading a calendar's holidays over a date range. Every operation takes the company
 * id as its last argument, and the date bounds are passed as int values.
 */
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Common;
using Focus.DataLayer;
using Focus.DatabaseFactory;


namespace Focus.TranSettings.BL
{
    [ServiceContract]
    public interface ICalendar
    {
        [OperationContract]
        string SaveCalendar(CalendarMaster CalMaster, int iCompanyId);
        [OperationContract]
        IdNamePair[] LoadCalendarInfomation(int iCompanyId);
        [OperationContract]
        CalendarMaster LoadCalendar(int iCalendarId, int iCompanyId);
        [OperationContract]
        bool DeleteCalendar(int iCalendarID, int iCompanyId);
        [OperationContract]
        ListofHolidays[] GetHolidayList(int iCalendarID, int iStartDate, int iEndDate, bool bIsShiftRequired, int iCompanyId);

    }
}
