using System;
using System.IO;
using System.Net;
using System.Text;
using System.Reflection;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Runs the functions of external modules (add-in assemblies beside the program) that are
    /// hooked to program events.
    /// </summary>
    public class Scheduler
    {
        /// <summary>
        /// Calls strMethodName ("Class.Function") of the add-in assembly strDllName, found beside
        /// this assembly; its classes sit in the namespace named after the file ("Sales.Hooks.dll":
        /// "Sales.Hooks.Class"). The class is made with its parameterless constructor and the
        /// function gets arrParams; its return value comes back, null when the call failed (the
        /// failure is logged in ExternalModule.txt).
        /// </summary>
        public object DynamicDllFunctionInvoke(string strDllName, string strMethodName, params object[] arrParams)
        {
            try
            {
                string strDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
                // The GST module's DradeVel.UI.dll is built into the program itself (004's project
                // compiles it), so a module with no file of its own is looked up in the program.
                string strPath = Path.Combine(strDir, strDllName);
                Assembly objAssembly = File.Exists(strPath) ? Assembly.LoadFile(strPath) : Assembly.GetEntryAssembly();
                int iLastDot = strMethodName.LastIndexOf('.');
                string strClassName = strMethodName.Substring(0, iLastDot);
                string strFunction = strMethodName.Substring(iLastDot + 1);
                Type objType = objAssembly.GetType(Path.GetFileNameWithoutExtension(strDllName) + "." + strClassName);
                object objInstance = objType.GetConstructor(Type.EmptyTypes).Invoke(null);
                return objType.GetMethod(strFunction).Invoke(objInstance, arrParams);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("ExternalModule.txt", "DynamicDllFunctionInvoke: " + strDllName + " " + strMethodName + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The task that fires next: each task's next run is its last run plus one step of its
        /// recurrence (Frequency hours, days, weeks, months or years; at least one), or its start
        /// when it has not run yet; tasks that end by a date already past at that run are left
        /// out. Returns { module, id, milliseconds from dtNow to the run (negative when overdue),
        /// the run as FDateTime's value, company }, null when no task is due.
        /// </summary>
        public object[] GetTimeDuration(FDateTime dtNow, Task[] arrTasks)
        {
            object[] arrNext = null;
            long lNext = long.MaxValue;
            foreach (Task objTask in arrTasks ?? new Task[0])
            {
                TaskSchedule objSchedule = objTask.RecurrenceType;
                if (objSchedule == null)
                    continue;
                DateTime dtRun = objTask.LastFired != null && objTask.LastFired.Value > 0
                    ? NextRun(objTask.LastFired.DateTime, objSchedule) : new FDateTime(objSchedule.RecurrenceFromDate, CalendarType.Gregorian).DateTime;
                long lRun = new FDateTime(dtRun, CalendarType.Gregorian).Value;
                if (objSchedule.RecurrenceEndType == 1 && lRun > objSchedule.RecurrenceEndValue)
                    continue;
                if (lRun < lNext)
                {
                    lNext = lRun;
                    arrNext = new object[] { objTask.Module, objTask.Id, (dtRun - dtNow.DateTime).TotalMilliseconds, lRun, objTask.CompanyId };
                }
            }
            return arrNext;
        }

        /// <summary>
        /// When a schedule next runs after dtNow (FDateTime's value): its start when that is still
        /// ahead, else the first step of its recurrence after dtNow. 0 when it has ended: after
        /// RecurrenceEndValue runs (iRunsDone of them made) or past the date RecurrenceEndValue.
        /// </summary>
        public long GetTimeDuration(FDateTime dtNow, TaskSchedule objSchedule, int iRunsDone)
        {
            DateTime dtRun = objSchedule.RecurrenceFromDate > 0 ? new FDateTime(objSchedule.RecurrenceFromDate, CalendarType.Gregorian).DateTime : dtNow.DateTime;
            while (dtRun <= dtNow.DateTime)
                dtRun = NextRun(dtRun, objSchedule);
            long lRun = new FDateTime(dtRun, CalendarType.Gregorian).Value;
            if ((objSchedule.RecurrenceEndType == 0 && iRunsDone >= objSchedule.RecurrenceEndValue)
                || (objSchedule.RecurrenceEndType == (byte)RecurrenceEndType.EndBy && lRun > objSchedule.RecurrenceEndValue))
                return 0;
            return lRun;
        }

        /// <summary>The run after dtLast: one step of the schedule's recurrence.</summary>
        public static DateTime NextRun(DateTime dtLast, TaskSchedule objSchedule)
        {
            int iEvery = Math.Max(objSchedule.Frequency, 1);
            switch (objSchedule.RecurrenceType)
            {
                case RecurrenceType.Hourly: return dtLast.AddHours(iEvery);
                case RecurrenceType.Daily: return dtLast.AddDays(iEvery);
                case RecurrenceType.Weekly: return dtLast.AddDays(7 * iEvery);
                case RecurrenceType.Monthly: return dtLast.AddMonths(iEvery);
                default: return dtLast.AddYears(iEvery);
            }
        }

        /// <summary>
        /// Calls strMethodName of the web service at strURL (SOAP 1.1, the service contract
        /// strContract in the default namespace http://tempuri.org/), each parameter as an element
        /// p0, p1, … of the call; the reply's text comes back, null when the call failed (logged
        /// in ExternalModule.txt).
        /// </summary>
        public object DynamicProxyFunctionInvoke(string strURL, string strContract, string strMethodName, object[] arrParams)
        {
            try
            {
                StringBuilder sbBody = new StringBuilder();
                for (int i = 0; arrParams != null && i < arrParams.Length; i++)
                    sbBody.AppendFormat("<p{0}>{1}</p{0}>", i, System.Security.SecurityElement.Escape(Convert.ToString(arrParams[i])));
                string strEnvelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + strMethodName + " xmlns=\"http://tempuri.org/\">" +
                    sbBody + "</" + strMethodName + "></s:Body></s:Envelope>";
                using (WebClient objClient = new WebClient())
                {
                    objClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    objClient.Headers["SOAPAction"] = "\"http://tempuri.org/" + strContract + "/" + strMethodName + "\"";
                    return objClient.UploadString(strURL, strEnvelope);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("ExternalModule.txt", "DynamicProxyFunctionInvoke: " + strURL + " " + strMethodName + ": " + ex.Message);
                return null;
            }
        }
    }
}
