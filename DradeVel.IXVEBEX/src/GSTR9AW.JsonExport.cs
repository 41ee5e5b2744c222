/*
 * Turns a GSTR-9A data list into JSON text, which is either returned or written to a timestamped
 * file under the application folder. Both methods split the year string on "-", set the filing
 * period to "03" plus the part after the hyphen, fill a Save_GSTR9A through PrepareJSONData and
 * pass it to objBLG9.UploadGSTR9AJsonData to get the text. ExportToJSON also writes the file and,
 * when GSTNConstants.JSONTrackingEnable is set, saves a success or failure tracking entry. Both
 * reset the class's sError field and share it with the upload call.
 */
using System;
using DradeVel.DataStructs;
using DradeVel.BL;
using TelsaRix.Schema.Models.GSTR9A;
using Newtonsoft.Json;
using Focus.GSTN.API;
using System.IO;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9AW
    {
        #region Export JSON data

        /// <summary>
        /// Returns the written file path, the upload message when no JSON came back, the exception
        /// message on failure, or an empty string when PrepareJSONData yields null. FromDate and
        /// Todate are not read here.
        /// </summary>
        public string ExportToJSON(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, decimal fAggregateTurnOverLFY, string FromDate, string Todate, LstGSTR9A lstGSTR9A)
        {
            string sFilePath = string.Empty;
            
            try
            {
                // Example: "AAAA-BB" gives the file prefix "AAAA_BB", fy parts "AAAA" and "BB",
                // and period "03BB". A year with no hyphen makes fy[1] throw, so the catch returns
                // that message.
                string flx = sYear.Replace(" ", "_").Replace("-", "_");
                string[] fy = sYear.Split(new string[] { "-" }, StringSplitOptions.None);
                string Year = fy[0]; var month = fy[1];

                Save_GSTR9A objSave_GSTR9A = PrepareJSONData(lstGSTR9A, fAggregateTurnOverLFY);
                if (objSave_GSTR9A != null)
                {
                    objSave_GSTR9A.gstin = sPrefGSTIN;
                    objSave_GSTR9A.fp = "03" + month;


                    // Cleared so that sError holds only errors from this upload call.
                    sError = string.Empty;
                    string sMessage = string.Empty;
                    string JSONData = objBLG9.UploadGSTR9AJsonData(objSave_GSTR9A, ref sMessage, ref sError);
                    // Blank JSON leads to the else branch, which returns sMessage instead of a
                    // path.
                    if (!string.IsNullOrWhiteSpace(JSONData))
                    {
                        // Output goes to BaseDirectory\GSTR9A Upload\Json, and each level is
                        // created when absent.
                        string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR9A Upload";
                        if (!System.IO.Directory.Exists(sPath))
                        {
                            System.IO.Directory.CreateDirectory(sPath);
                        }
                        sPath = sPath + "\\" + "Json";
                        if (!System.IO.Directory.Exists(sPath))
                        {
                            System.IO.Directory.CreateDirectory(sPath);
                        }

                        // The name ends in the current HHmmss time, so two exports for the same
                        // year and GSTIN within one second target one file, and StreamWriter
                        // overwrites it.
                        string sFile = sPath + @"\" + flx + "_" + sPrefGSTIN + "_R9_Output_JSON_" + DateTime.Now.ToString("HHmmss");
                        using (StreamWriter outputFile = new StreamWriter(sFile + ".json"))
                        {
                            outputFile.WriteLine(JSONData);
                        }

                        // A path is returned only once the file is found on disk.
                        if (System.IO.File.Exists(sFile + ".json"))
                            sFilePath = sFile + ".json";

                        // log for JSON Export Tracking
                        if (GSTNConstants.JSONTrackingEnable)
                        {
                            // Tracking is skipped unless the trimmed, space-free year splits into
                            // exactly two parts.
                            string[] sGstFPDateArray = sYear.Trim().Replace(" ", "").Replace(" ", "").Split(new char[] { '-' });
                            if (sGstFPDateArray.Length == 2)
                            {
                                string fp = "03" + sGstFPDateArray[1];
                                string sPCCode = objBLGen.GETFocus_CDID(false).ToString();
                                int iJSONId = new BL_General().SaveJsonGenerationTracking(fp, objPref.iCompanyId, sPrefGSTIN, sLegalNameCompanyName, 10, 5, sPCCode, 0, 0, -1, "", Convert.ToString(objPref.iProductVersion), 0, ref sError);
                            }
                        }
                    }
                    else
                    {
                        sFilePath = sMessage;

                        // log for JSON Export Tracking
                        if (GSTNConstants.JSONTrackingEnable)
                        {
                            string[] sGstFPDateArray = sYear.Trim().Replace(" ", "").Replace(" ", "").Split(new char[] { '-' });
                            if (sGstFPDateArray.Length == 2)
                            {
                                string fp = "03" + sGstFPDateArray[1];
                                string sPCCode = objBLGen.GETFocus_CDID(false).ToString();
                                // Differs from the success call only by passing 1 and the current
                                // sError text.
                                int iJSONId = new BL_General().SaveJsonGenerationTracking(fp, objPref.iCompanyId, sPrefGSTIN, sLegalNameCompanyName, 10, 5, sPCCode, 1, 0, -1, sError, Convert.ToString(objPref.iProductVersion), 0, ref sError);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] ExportToJSON :" + ex.Message);

                return ex.Message;
            }
            return sFilePath;
        }
        #endregion

        #region Create JSON string
        /// <summary>
        /// Runs the same preparation as ExportToJSON but returns the JSON text without a file or
        /// tracking. It returns empty on an exception or when PrepareJSONData yields null.
        /// </summary>
        public string CreateJSON(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, decimal fAggregateTurnOverLFY, LstGSTR9A lstGSTR9A)
        {
            string sSaveJSONString = string.Empty;
            try
            {
                string flx = sYear.Replace(" ", "_").Replace("-", "_");
                string[] fy = sYear.Split(new string[] { "-" }, StringSplitOptions.None);
                string Year = fy[0]; var month = fy[1];

                Save_GSTR9A objSave_GSTR9A = PrepareJSONData(lstGSTR9A, fAggregateTurnOverLFY);
                if (objSave_GSTR9A != null)
                {
                    objSave_GSTR9A.gstin = sPrefGSTIN;
                    objSave_GSTR9A.fp = "03" + month;


                    sError = string.Empty;
                    string sMessage = string.Empty;
                    sSaveJSONString = objBLG9.UploadGSTR9AJsonData(objSave_GSTR9A, ref sMessage, ref sError);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a year without a hyphen, is logged and becomes
                // an empty result.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] CreateJSON :" + ex.Message);

                return string.Empty;
            }
            return sSaveJSONString;
        }

        #endregion
    }
}
