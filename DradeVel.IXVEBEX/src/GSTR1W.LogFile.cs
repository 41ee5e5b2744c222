using System;
using TelsaRix.Schema;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// The web part's return log (032's GST actions log the missing GST fields through it):
        /// the text appended to the day's log of the name through SetLog, which under the web host
        /// writes into the temp folder's DradeVelLog, and that file's name handed back, as the
        /// callers join it to the folder for the page's log link.
        /// </summary>
        public void LogFile(string sLogName, string sContent, ref string sFileName)
        {
            SetLog.Log(sLogName, sContent);
            sFileName = sLogName + DateTime.Now.ToShortDateString().Replace("/", "-") + ".txt";
        }
    }
}
