using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class ClsTriggersW
    {
        /// <summary>
        /// The e-way bill of a document from its rows (a table of EWayBillExcelJSON columns, as the
        /// GST controllers build it): the rows are checked as the e-way bill popup checks them
        /// (BLEWaybill.GenerateJSONandExcelData, goods HSN required); a failed check is written to
        /// the day's e-way bill log (EwayBillW.EWayBillLog) and that log's path is returned, which
        /// the callers tell by its ".log". Online (bOnline) the bill's JSON as the portal takes it
        /// (GenerateEWayBillOnlineJSON, schema-checked) is returned as text; else the e-way bill
        /// JSON (GenerateEWayBillJSON) is written to the temp folder's "EWaybill JSON" folder as
        /// "eWaybill_&lt;document&gt;_&lt;time&gt;.json" (a legal file name, BL_General.GetLegalFileName)
        /// and its path returned, as the controllers' other e-way bill files are. No rows, or a JSON
        /// that cannot be built, give an empty text (the reason logged). bOnlineEWBPrint, set when
        /// the bill is wanted for the print after an online generation, asks for the same online
        /// JSON: no caller or name says it changes more.
        /// </summary>
        public string GetJsonFilePath(int iCompId, DataTable dtEWayBill, string sDocNumber, bool bOnline, bool bOnlineEWBPrint)
        {
            string sError = string.Empty;
            string sLogMsg = string.Empty;
            string sSchemaLogPath = string.Empty;
            bool bPurchase = false;
            try
            {
                List<EWayBillExcelJSON> lstRows = objBLGen.ConvertToList<EWayBillExcelJSON>(dtEWayBill);
                if (lstRows == null || lstRows.Count == 0)
                {
                    return string.Empty;
                }
                BLEWaybill objBLEWaybill = new BLEWaybill();
                List<EWayBillExcelJSON> lstChecked = objBLEWaybill.GenerateJSONandExcelData(lstRows, false, false, ref sError, ref sLogMsg, ref bPurchase, true);
                if (!string.IsNullOrWhiteSpace(sLogMsg))
                {
                    return new EwayBillW().EWayBillLog(sLogMsg, "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log");
                }
                if (lstChecked == null || lstChecked.Count == 0)
                {
                    FConvert.LogFile("EwayBill.log", DateTime.Now.ToString() + " ClsTriggersW:GetJsonFilePath " + sError);
                    return string.Empty;
                }
                string sJson;
                if (bOnline || bOnlineEWBPrint)
                {
                    sJson = objBLEWaybill.GenerateEWayBillOnlineJSON(iCompId, false, lstChecked, bPurchase, false, true, ref sError, ref sSchemaLogPath, true);
                }
                else
                {
                    sJson = objBLEWaybill.GenerateEWayBillJSON(iCompId, false, lstChecked, bPurchase, false, false, ref sError, ref sSchemaLogPath);
                }
                if (!string.IsNullOrEmpty(sError))
                {
                    // The schema check failed: its log, when the BL kept one, else the reason in the day's log.
                    return !string.IsNullOrEmpty(sSchemaLogPath) ? sSchemaLogPath : new EwayBillW().EWayBillLog(sError, "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log");
                }
                if (string.IsNullOrEmpty(sJson) || bOnline || bOnlineEWBPrint)
                {
                    return sJson ?? string.Empty;
                }
                string sFolder = Path.Combine(Path.GetTempPath(), "EWaybill JSON");
                if (!Directory.Exists(sFolder))
                {
                    Directory.CreateDirectory(sFolder);
                }
                string sFileName = objBLGen.GetLegalFileName("eWaybill_" + sDocNumber + "_" + DateTime.Now.ToString("HHmmss"), ref sError);
                if (string.IsNullOrEmpty(sFileName))
                {
                    FConvert.LogFile("EwayBill.log", DateTime.Now.ToString() + " ClsTriggersW:GetLegalFileName " + sError);
                    return string.Empty;
                }
                string sFilePath = Path.Combine(sFolder, sFileName + ".json");
                using (StreamWriter sw = new StreamWriter(sFilePath))
                {
                    sw.WriteLine(sJson);
                }
                return sFilePath;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("EwayBill.log", DateTime.Now.ToString() + " ClsTriggersW:GetJsonFilePath " + ex.Message);
                return string.Empty;
            }
        }
    }
}
