/*
 * Builds GSTR9A Excel exports from templates kept in a "GST Template" folder under the application
 * base directory. ExportToExcel checks that an .xlsx template exists, makes sure a "GSTR9A Upload"
 * folder exists there, then hands every input to UploadDataToExcelTemplateYearlyClosedXml and
 * returns that call's path. ExporttoExcelTemplate checks for a macro-enabled .xlsm template,
 * builds a timestamped output path in the temp folder, and has UploadDataToExcelTemplate fill it.
 * Exceptions in either method are appended to a log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

#region GSTR9A

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9AW
    {
        #region public functions

        /// <summary>
        /// The result stays empty when the template folder or file is missing; after an exception
        /// the message text is returned in place of a path.
        /// </summary>
        public string ExportToExcel(string sYear, string sPrefGSTIN, string sLegalNameCompanyName
           , decimal fAggregateTurnOverLFY, string FromDate, string Todate, LstGSTR9A lstGSTR9A)
        {
            string sPath = string.Empty;

            try
            {
                // Spaces in the year become underscores so it can be used in a file name, e.g. "a
                // b" becomes "a_b".
                string sFileName = sYear.Replace(" ", "_");
                string sLogFileName = "GSTR9AUpload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                string strDestinationPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                string strDestinationPath1 = strDestinationPath + "GST Template";



                if (Directory.Exists(strDestinationPath1))
                {
                    string sSourceSearchFile = strDestinationPath1 + "\\Yearly_Excel_GSTR9A.xlsx";

                    if (File.Exists(sSourceSearchFile))
                    {
                        string strLog = string.Empty;
                        string strDestinationPath2 = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR9A Upload";

                        if (!Directory.Exists(strDestinationPath2))
                        {
                            Directory.CreateDirectory(strDestinationPath2);
                        }

                        strLog = strDestinationPath2 + "\\" + sFileName + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";

                        sPath = UploadDataToExcelTemplateYearlyClosedXml(sYear, sPrefGSTIN, sLegalNameCompanyName
                            , fAggregateTurnOverLFY, FromDate, Todate, lstGSTR9A);

                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] ExportToExcel :" + ex.Message);
                // Callers get the exception message through the same return value that otherwise
                // carries a path.
                return ex.Message;
            }
            return sPath;
        }




        /// <summary>
        /// Returns the output path only when the fill step reports success and the file is on disk.
        /// </summary>
        public string ExporttoExcelTemplate(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, decimal fAggregateTurnOverLFY, string FromDate, string Todate, LstGSTR9A lstGSTR9A, ref string sError)
        {
            string sPath = string.Empty;
            string strLog = string.Empty;
            // Nothing in this method sets this to true, so the output extension is always xlsm,
            // matching the .xlsm template.
            bool bXlm = false;
            try
            {
                string sFileName = sYear.Replace(" ", "_");
                string sLogFileName = "GSTR9AUpload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";

                string strDestinationPath = AppDomain.CurrentDomain.BaseDirectory.ToString();

                string strDestinationPath1 = strDestinationPath + "GST Template";
                if (Directory.Exists(strDestinationPath1))
                {
                    string sSourceSearchFile = strDestinationPath1 + "\\GSTR_9a_Offline_Utility.xlsm";
                    if (File.Exists(sSourceSearchFile))
                    {
                        List<string> lstSourceSearchFile = new List<string>();

                        // Output goes under the user's temp folder, not the application directory
                        // used by ExportToExcel.
                        string strDestinationFile = Path.GetTempPath() + "GSTR9A Upload";
                        if (!Directory.Exists(strDestinationFile))
                        {
                            Directory.CreateDirectory(strDestinationFile);
                        }

                        // The name joins year, time and GSTIN, e.g. "a_b", 143005 and GSTIN X give
                        // "a_b_143005_X.xlsm".
                        strLog = strDestinationFile + "\\" + sFileName + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + "." + ((!bXlm) ? "xlsm" : "xlsx");

                        lstSourceSearchFile.Add(strLog);


                        string strError = string.Empty;
                        bool bStatus = UploadDataToExcelTemplate(sYear, sPrefGSTIN, sLegalNameCompanyName, fAggregateTurnOverLFY, sSourceSearchFile, strLog, FromDate, Todate, lstGSTR9A, ref strError);
                        // sError is only overwritten when the fill step reported text, so a value
                        // the caller passed in survives a clean run.
                        if (!string.IsNullOrEmpty(strError))
                        {
                            sError = strError;
                        }
                        if (bStatus)
                        {
                            // A success flag alone is not enough; the file must also exist before
                            // its path is returned.
                            if (File.Exists(strLog))
                            {
                                sPath = strLog;
                            }
                        }
                    }
                    else
                    {
                        // When the template is missing, the method returns whatever
                        // GSTR9AUploadLog returns for this message.
                        sPath = objBLG9.GSTR9AUploadLog("GSTR9A upload template file(GSTR_9a_Offline_Utility.xlsx) does not exists in GST Template folder.", sLogFileName);
                    }
                }
                else
                {
                    sPath = objBLG9.GSTR9AUploadLog("GST Template folder does not exists in almeno folder.", sLogFileName);
                }
                return sPath;
            }
            catch (Exception ex)
            {
                // On an exception the method returns an empty string and leaves sError unchanged.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] ExporttoExcelTemplate :" + ex.Message);
                return string.Empty;
            }
        }





        #endregion
    }
}
#endregion
