/*
 * Writes GSTR4 upload transaction text to a log file in a per-day folder under the system temp
 * directory and returns that file's path. ShowErrorLog calls GSTR4UploadLog only when there is
 * text to write. The class also holds business-layer helper objects and a JSON string that every
 * instance shares.
 */
using System;
using System.Data.OleDb;
using System.IO;
using DradeVel.DataStructs;
using DradeVel.BL;


namespace DradeVel.IXVEBEX
{
    public partial class GSTR4OfflineW
    {
        #region
        #region Error Log         

        /// <summary>
        /// Show Error Log
        /// </summary>
        public string ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            string sRefMatchedTransactionLog = string.Empty;

            // With null or empty text no folder or file is touched, and the caller gets an empty
            // string instead of a path.
            if (!string.IsNullOrEmpty(sTransactionsLog))
            {
                sRefMatchedTransactionLog = GSTR4UploadLog(sTransactionsLog, sLogFileName);
            }

            return sRefMatchedTransactionLog;
        }

        public string GSTR4UploadLog(string content, string sFileName)
        {
            string sFilePath = string.Empty;

            sFilePath = Path.GetTempPath() + "GSTR4UploadLog";
            if (!Directory.Exists(sFilePath))
            {
                Directory.CreateDirectory(sFilePath);
            }

            string sDate;
            // Each calendar day gets its own subfolder in day-month-year form, so one file name
            // can be reused on different days.
            sDate = System.DateTime.Now.ToString("dd-MM-yyyy");
            if (!Directory.Exists(sFilePath + "\\" + sDate))
            {
                Directory.CreateDirectory(sFilePath + "\\" + sDate);
            }
            sFilePath = sFilePath + "\\" + sDate + "\\" + sFileName;

            FileStream fs = new FileStream(sFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter sWriter = new StreamWriter(fs);
            // OpenOrCreate plus seeking to the end appends to an existing log rather than
            // overwriting it.
            sWriter.BaseStream.Seek(0, SeekOrigin.End);
            content = content.Replace(Environment.NewLine, Environment.NewLine+ DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString()+ " [GSTR4 Upload] ");
            sWriter.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [GSTR4 Upload] " + content);
            
            sWriter.Flush();
            sWriter.Close();
            return sFilePath;
        }
        #endregion

        #region Variable declaration
        BLPreferences objBLPref = new BLPreferences();
        BL_General objBLGen = new BL_General();
        BussinessEntities objBE = new BussinessEntities();
        BLGSTR1 objBLG1 = new BLGSTR1();
        BLGSTR4 objBLG4 = new BLGSTR4();
        IxlaBex.GST.BL.BLGeneralW objBLGenW = new IxlaBex.GST.BL.BLGeneralW();

        /// <summary>
        /// Static, so its value is shared across all instances.
        /// </summary>
        public static string sG4Json = string.Empty;
        GSTR4Reports objGSTR4Report = new GSTR4Reports();
        GSTRValidate objGSTRValidate = new GSTRValidate();
        #endregion
        #endregion
    }
}
