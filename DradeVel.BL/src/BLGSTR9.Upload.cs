using Focus.Common.DataStructs;
using System;
using System.IO;
using System.Web;
using TelsaRix.Schema.Models.GSTR9;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-9 upload file and its log (016's GSTR9W/GSTR9AW and 015's GSTR-9 screen call
    /// them; no piece holds them), as BLGSTR4's UploadGSTR4JsonData and GSTR2AW's upload log.
    /// </summary>
    public partial class BLGSTR9
    {
        /// <summary>
        /// The annual return as its upload JSON, checked against the GSTR-9 schema: gives the
        /// JSON (also when the check fails), null when it could not be built. When the check
        /// fails strError says so and, on the web site, sSchemaLogPath is the check's log.
        /// </summary>
        public string UploadGSTR9JsonData(Save_GSTR9 objGSTR9, ref string sSchemaLogPath, ref string strError)
        {
            try
            {
                strError = string.Empty;
                TelsaRix.Schema.SchemaResponse objSValResponse = new TelsaRix.Schema.SchemaValidator().ValidateGSTR9Schema(objGSTR9, ref strError);
                return SchemaCheckedJson("GSTR9", objSValResponse, ref sSchemaLogPath, ref strError);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR9] UploadGSTR9JsonData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The GSTR-9A annual return as its upload JSON, checked against the GSTR-9A schema, as
        /// UploadGSTR9JsonData gives the GSTR-9's (016's GSTR9AW.JsonExport calls it).
        /// </summary>
        public string UploadGSTR9AJsonData(TelsaRix.Schema.Models.GSTR9A.Save_GSTR9A objGSTR9A, ref string sSchemaLogPath, ref string strError)
        {
            try
            {
                strError = string.Empty;
                TelsaRix.Schema.SchemaResponse objSValResponse = new TelsaRix.Schema.SchemaValidator().ValidateGSTR9ASchema(objGSTR9A, ref strError);
                return SchemaCheckedJson("GSTR9A", objSValResponse, ref sSchemaLogPath, ref strError);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR9] UploadGSTR9AJsonData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        // The checked JSON of a return (sReturn names it); a failed check is logged and told in
        // strError, and on the web site sSchemaLogPath is the check's log.
        private static string SchemaCheckedJson(string sReturn, TelsaRix.Schema.SchemaResponse objSValResponse, ref string sSchemaLogPath, ref string strError)
        {
            if (objSValResponse.result == false)
            {
                if (HttpRuntime.AppDomainAppId != null)
                {
                    sSchemaLogPath = objSValResponse.logfilepath;
                }
                if (!string.IsNullOrEmpty(strError))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [Upload" + sReturn + "JsonData] Validate" + sReturn + "Schema Error : " + strError);
                }
                strError = sReturn + " schema validation failed.Clear the log to generate JSON.";
            }
            return objSValResponse.json;
        }

        /// <summary>
        /// Appends the content to the day's GSTR-9 upload log (a folder per day under the temp
        /// folder's "GSTR9 UploadLog") and gives the log's full path.
        /// </summary>
        public string GSTR9UploadLog(string content, string sFileName)
        {
            return UploadLog("GSTR9", content, sFileName);
        }

        /// <summary>
        /// Appends the content to the day's GSTR-9A upload log (a folder per day under the temp
        /// folder's "GSTR9A UploadLog") and gives the log's full path.
        /// </summary>
        public string GSTR9AUploadLog(string content, string sFileName)
        {
            return UploadLog("GSTR9A", content, sFileName);
        }

        // Appends the content, every line stamped with the time and "[<sReturn> Upload]", to the
        // file in the day's folder under the temp folder's "<sReturn> UploadLog"; gives its path.
        private static string UploadLog(string sReturn, string content, string sFileName)
        {
            string sLogFolder = Path.Combine(Path.GetTempPath(), sReturn + " UploadLog", DateTime.Now.ToString("dd-MM-yyyy"));
            if (!Directory.Exists(sLogFolder))
            {
                Directory.CreateDirectory(sLogFolder);
            }
            string sLogPath = Path.Combine(sLogFolder, sFileName);
            string sStamp = DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [" + sReturn + " Upload] ";
            using (StreamWriter w = new StreamWriter(sLogPath, true))
            {
                w.WriteLine(sStamp + content.Replace(Environment.NewLine, Environment.NewLine + sStamp));
            }
            return sLogPath;
        }
    }
}
