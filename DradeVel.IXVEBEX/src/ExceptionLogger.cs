using System;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The web part's error log that GSTR2AW.Anx2Queries writes a failure to before it rethrows it: the
    /// exception's message and stack trace, stamped with the time, in NorvaRaBL.log as the other
    /// pieces log.
    /// </summary>
    public static class ExceptionLogger
    {
        public static void LogError(Exception ex)
        {
            FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [" + ex.TargetSite?.Name + "] " + ex.Message + Environment.NewLine + ex.StackTrace);
        }
    }
}
