namespace Focus.CoreTransaction.BL
{
    using Focus.Common.DataStructs;

    /// <summary>
    /// The log Budget writes a failed mail or message to: a line in the named log file (FConvert.LogFile).
    /// </summary>
    public static class FocusLog
    {
        public static void WriteToLog(int iCompanyId, string strLogName, string strMessage, string strModule, bool bWithTime)
        {
            string strLine = string.Format("{0}: {1}: {2}", iCompanyId, strModule, strMessage);
            if (bWithTime)
            {
                strLine = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strLine;
            }
            FConvert.LogFile(strLogName + ".txt", strLine);
        }
    }
}
