/*
 * Writes GST transaction log lines, sends export or log files back to the browser, and checks
 * credit and debit note return vouchers for missing invoice details. ValidateReturnsData loads the
 * company's preferences and may answer early when JSON was already generated for the voucher. It
 * calls GetCNDNReturnsLog only for vouchers that IsSalesorPurRtns maps to a module. The fields
 * declared here are the business-layer objects every part of this partial controller uses. MVC
 * creates a new controller for each request, so these objects are not shared between requests.
 */
using DocumentFormat.OpenXml.Presentation;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using IxlaBex.GST.BL;
using Newtonsoft.Json.Linq;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        #region Is_ValreNix
        DradeVel.BL.GSTDBCreation tblcreate = new DradeVel.BL.GSTDBCreation();
        DradeVel.BL.BLPreferences objBLPreferences = new DradeVel.BL.BLPreferences();
        DradeVel.BL.BL_DateTime objBLDate = new DradeVel.BL.BL_DateTime();
        DradeVel.BL.BL_General objBLGen = new DradeVel.BL.BL_General();
        DradeVel.IXVEBEX.ClsTriggersW objTriggers = new DradeVel.IXVEBEX.ClsTriggersW();
        IxlaBex.GST.BL.BLGeneralW objBlWGen = new IxlaBex.GST.BL.BLGeneralW();
        /// <summary>
        /// ValidateReturnsData replaces this with the company's preferences for the current
        /// financial year.
        /// </summary>
        DradeVel.DataStructs.GSTPreferences objPref = new DradeVel.DataStructs.GSTPreferences();
        DradeVel.BL.BLEWaybill objBLEWaybill = new DradeVel.BL.BLEWaybill();
        DradeVel.IXVEBEX.NorvaRaebAutoDownload objFGWAD = new DradeVel.IXVEBEX.NorvaRaebAutoDownload();
        List<IDName> lst = new List<IDName>();
        public class PatchVersions
        {
            public string NorvaRa;
        }

        List<ClsReturnsTax> lstDetails = new List<ClsReturnsTax>();
        public ActionResult WriteToFile(string sText, int iCompanyId)
        {
            // Logging happens only when the GSTTransactionLog app setting is 1. The setting must
            // be present, because ToString on a missing value throws. Each company gets one file
            // per day: the company code (empty for ids of 0 or less), then GSTTransactionLog and
            // the date as ddMMyyyy. Each line ends with a timestamp accurate to the millisecond.
            int iLogError = Convert.ToInt32(ConfigurationManager.AppSettings["GSTTransactionLog"].ToString());
            if (iLogError == 1)
            {
                string strCompCode = string.Empty;
                if (iCompanyId > 0)
                {
                    strCompCode = FConvert.CompanyCodeFromId(iCompanyId);
                }
                string _FileName = strCompCode + "GSTTransactionLog" + DateTime.Now.ToString("ddMMyyyy") + ".txt";
                FConvert.LogFile(_FileName, sText + " - " + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") ?? "");
            }
            return Json(new p<bool>(true), JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Uses the same setting and the same per-company daily file as WriteToFile. It writes the
        /// text as given, with no timestamp, and returns a plain bool for server-side callers.
        /// </summary>
        public bool WriteLogFile(string sText, int iCompanyId)
        {
            int iLogError = Convert.ToInt32(ConfigurationManager.AppSettings["GSTTransactionLog"].ToString());
            if (iLogError == 1)
            {
                string strCompCode = string.Empty;
                if (iCompanyId > 0)
                {
                    strCompCode = FConvert.CompanyCodeFromId(iCompanyId);
                }
                string _FileName = strCompCode + "GSTTransactionLog" + DateTime.Now.ToString("ddMMyyyy") + ".txt";
                FConvert.LogFile(_FileName, sText ?? "");
            }
            return true;
        }
        public ActionResult Errorlog(string sContainsPath)
        {
            // Only the program's exports and logs are sent (GSTController.GetExportPath).
            string sFullPath = GSTController.GetExportPath(sContainsPath);
            // A null path gives an empty response instead of a file. Otherwise the file goes out
            // with an Excel content type and its own file name.
            if (sFullPath != null)
            {
                Thread.Sleep(1000);
                return File(sFullPath, "application/vnd.ms-excel", Path.GetFileName(sFullPath));
            }
            else
                return Content("");
        }

        #endregion Is_ValreNix
        #region NewUIPages
        [HttpPost]
        public JsonResult ValidateReturnsData(int CompID, bool bFocusVersion, int iVoucherType, string DocNo, int iDate, string sInvNo, int iInvDate, decimal dInvValue)
        {
            Session["CompanyId"] = CompID;
            Session["bValreNix_Version"] = bFocusVersion;
            string strCNDNReturnsvalues = string.Empty;
            // When the company has no saved preferences, or bValidations is set, no checks run and
            // an empty message is returned.
            if (objBLGen.IsPreferencesExists(CompID))
            {
                int iFY = FConvert.GetYearId(CompID);
                string strMessage = string.Empty;
                objPref = objBLPreferences.GetPreferencesDetails(CompID, iFY, ref strMessage);
                if (!objPref.bValidations)
                {
                    int iAppModuleID;
                    if (bFocusVersion)
                    {
                        // On this version, a voucher whose JSON is already generated is answered
                        // with the JsonInfo marker instead of validation messages.
                        bool bRowCount = objBLGen.CheckJSONGenerated(CompID, iVoucherType, DocNo);
                        if (bRowCount)
                        {
                            return Json(new ff<string>("JsonInfo"), JsonRequestBehavior.AllowGet);
                        }
                    }
                    iAppModuleID = objBLPreferences.IsSalesorPurRtns(CompID, iVoucherType);
                    if (iAppModuleID > 0)
                    {
                        strCNDNReturnsvalues = GetCNDNReturnsLog( iDate, sInvNo, iInvDate, dInvValue);
                        if (string.IsNullOrWhiteSpace(strCNDNReturnsvalues))
                        {
                            strCNDNReturnsvalues = string.Empty;
                        }
                    }
                }
            }
            return Json(new ff<string>(strCNDNReturnsvalues), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Builds one message from the missing fields. Two or more are joined by commas and
        /// followed by "are mandatory"; a single one is followed by "is mandatory". The date rule
        /// is then appended after a period. Example: an empty invoice no, invoice date 0 and value
        /// 0 give "Invoice No,Invoice date,Invoice Value are mandatory". A missing invoice no
        /// alone, with document date 20 and invoice date 25, gives "Invoice No is mandatory.
        /// Invoice date should always be less than or equal to Document date."
        /// </summary>
        public string GetCNDNReturnsLog(int iDocDate, string sInvoiceNo, int iInvoiceDate, decimal sInvoiceValue)
        {
            string strErrorMessages = string.Empty;
            List<string> lstErrorMessages = new List<string>();
            try
            {
                
                if (string.IsNullOrWhiteSpace(sInvoiceNo))
                    lstErrorMessages.Add("Invoice No");
                if (iInvoiceDate == 0)
                    lstErrorMessages.Add("Invoice date");
                if (sInvoiceValue <= 0)
                    lstErrorMessages.Add("Invoice Value");

                if (lstErrorMessages.Count > 1)
                {
                    strErrorMessages = string.Join(",", lstErrorMessages).ToString();
                    strErrorMessages += " are mandatory";
                }
                else if (lstErrorMessages.Count == 1)
                {
                    strErrorMessages = lstErrorMessages[0] + " is mandatory";
                }

                if (iDocDate < iInvoiceDate)
                {
                    strErrorMessages += (strErrorMessages.Length > 0 ? ". " : "") + "Invoice date should always be less than or equal to Document date.";
                }

            }
            catch (Exception ex)
            {
                strErrorMessages = ex.Message;
                return string.Empty;
            }
            return strErrorMessages;
        }

        #endregion NewUIPages
    }
}
