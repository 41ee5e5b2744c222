using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR3B;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The web part's GSTR-3B JSON and Excel export (032's GSTController.GSTR3BExport) asks these of GSTR3BW
    /// and no piece holds them.
    /// </summary>
    public partial class GSTR3BW
    {
        /// <summary>
        /// The invoices whose "JSON Generated" flag the Lyte version updates; nothing fills it
        /// (no source gives its rows), so .50 passes it by.
        /// </summary>
        public static List<GSTR1Report> lstFlagUpdation3B;

        /// <summary>
        /// A list as a table, one column per public property: GSTR2AW's.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            return GSTR2AW.ToDataTable(items);
        }

        /// <summary>
        /// The return's JSON file: the GSTIN and period ("Month Year") stamped on it, checked by
        /// the GSTR-3B schema as 032's GSTController.ReturnsOTPAndJsonSave checks it, written to the temp folder's
        /// "GSTR3B Upload\Json". The JSON file's path, or the schema log's path (its name in
        /// sFileName) when the check fails; empty on an error.
        /// </summary>
        public string GenerateJSON(GSTR3B_Total objTotal, string sDateMonth, string sPrefGSTIN, ref string sFileName)
        {
            try
            {
                objTotal.gstin = sPrefGSTIN;
                objTotal.ret_period = objBLGen.GetRetPeriod(sDateMonth);
                string strErrorlog = string.Empty;
                TelsaRix.Schema.SchemaResponse objResult = new TelsaRix.Schema.SchemaValidator().ValidateGSTR3BSchema(objTotal, ref strErrorlog);
                if (objResult == null)
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR3BW] GenerateJSON : " + strErrorlog);
                    return string.Empty;
                }
                if (!objResult.result)
                {
                    sFileName = Path.GetFileName(objResult.logfilepath.Replace("\\", "/"));
                    return objResult.logfilepath;
                }
                string sFilePath = Path.GetTempPath() + "GSTR3B Upload\\Json";
                if (!Directory.Exists(sFilePath))
                    Directory.CreateDirectory(sFilePath);
                sFileName = sDateMonth.Replace(" ", "_") + "_" + sPrefGSTIN + "_R3B_Output_JSON_" + DateTime.Now.ToString("HHmmss") + ".json";
                File.WriteAllText(sFilePath + "\\" + sFileName, objResult.json);
                return sFilePath + "\\" + sFileName;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR3BW] GenerateJSON : " + ex.Message);
                return string.Empty;
            }
        }
    }
}
