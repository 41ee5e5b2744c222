/*
 * Fetches an electronic cash ledger for a date range from the GST returns API and renders it as
 * the _CashLedgerData partial view. The action checks the range, loads the company's returns
 * credentials and obtains a stored access token. When a token exists, it calls the ledger API with
 * a header built from those credentials. Every early exit returns JSON with Status false, or
 * Status "OTP", instead of the view.
 */
using BarcodeLib;
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using NorvaRa.Models;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Security.AccessControl;
using PagedList;
using System.IO.Compression;
using Newtonsoft.Json;
using _GSTN = Focus.GSTN.API.GSTNConstants;
using DocumentFormat.OpenXml.Presentation;
using System.Runtime.CompilerServices;
using System.Diagnostics.Eventing.Reader;
using FC = Focus.Common.DataStructs.FConvert;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region Declartion
        #endregion
        public ActionResult GetCashLedgerAPIData(int iCompId, long iFocusCDID, string tagname, int iDeptTag,string fromdt, string todt, int Output)
        {
            ViewBag.fromdt = fromdt;
            ViewBag.todt = todt;
            CashLedgerCL CashLedgerCL = new CashLedgerCL();
            Date fr_dt = new BL_DateTime().StringToDate(fromdt);
            Date to_dt = new BL_DateTime().StringToDate(todt);
            // Counts calendar months and ignores days. From month 3 of one year to month 4 of the
            // next gives 12 × 1 + 4 − 3 = 13, which is rejected as more than 12; month 3 to month
            // 3 a year later gives exactly 12 and passes.
            int monthsdiff = (((to_dt.Year - fr_dt.Year) * 12) + to_dt.Month - fr_dt.Month);
            // A reversed range is reported before the month limit is checked.
            if (fr_dt > to_dt)
            {
                return Json(new { Status = false, Message = "End date must be greater than or equal to start date" });
            }
            else if (monthsdiff > 12)
            {
                return Json(new { Status = false, Message = "More than 12 months" });
            }
            
            string errorMessage = "", gstin, userName, stateCode;
            gstin = string.Empty; userName = string.Empty; stateCode = string.Empty;
            if (iFocusCDID == 0)
            {
                return Json(new { Status = false, Message = "Error in GetCashLedgerAPIData" });
            }
            // Fills gstin, userName and stateCode by reference for the company and iDeptTag; on
            // false, errorMessage holds the reason returned below.
            bool blnCredBL = new BLPreferences().GetReturnsCredentials(iCompId, iDeptTag, ref gstin, ref userName, ref stateCode, ref errorMessage);
            if (blnCredBL)
            {
                ReturnsAPIPayload _ReturnsAPIPayload = new ReturnsAPIPayload();
                
                _ReturnsAPIPayload.iFocusCDID = iFocusCDID;
                _ReturnsAPIPayload.userid = userName;
                _ReturnsAPIPayload.gstin = gstin;
                _ReturnsAPIPayload.statecd = stateCode;
                _ReturnsAPIPayload.otp = "";
                
                _ReturnsAPIPayload.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                _ReturnsAPIPayload.apiaction = "OTPREQUEST";
                errorMessage = string.Empty;
                string strToken = string.Empty;
                // Success with an empty token is different from failure: the first asks the client
                // for an OTP, the second returns the error text.
                bool blnToken = objBLGen.GSTReturnsAPIAccessToken(_ReturnsAPIPayload, ref strToken, ref errorMessage);
                if (blnToken)
                {
                    if (string.IsNullOrWhiteSpace(strToken))
                    {
                        //OTP expired or API access token not available so request an OTP
                        return Json(new { Status = "OTP", GSTIN = _ReturnsAPIPayload.gstin, UserName = _ReturnsAPIPayload.userid, UserStateCode = _ReturnsAPIPayload.statecd });
                    }
                    _ReturnsAPIPayload.accesstoken = strToken;
                    
                    if (!string.IsNullOrWhiteSpace(_ReturnsAPIPayload.accesstoken))
                    {
                        ReturnsAPIHeader _ReturnsAPIHeader = new ReturnsAPIHeader();
                        _ReturnsAPIHeader.accesstoken = _ReturnsAPIPayload.accesstoken;
                        _ReturnsAPIHeader.username = _ReturnsAPIPayload.userid;
                        _ReturnsAPIHeader.gstin = _ReturnsAPIPayload.gstin;
                        _ReturnsAPIHeader.statecd = _ReturnsAPIPayload.statecd;
                        
                        // The return period is the current month in MMyyyy form, independent of
                        // fromdt and todt; the range itself is sent as dd-MM-yyyy in fr_dt and
                        // to_dt.
                        _ReturnsAPIHeader.retperiod = DateTime.Now.ToString("MMyyyy");
                        _ReturnsAPIHeader.ipaddress = Focus.GSTN.API.GSTNConstants.publicip;
                        _ReturnsAPIHeader.action = "CASH";
                        _ReturnsAPIHeader.fr_dt = fr_dt.ToString("dd-MM-yyyy");
                        _ReturnsAPIHeader.to_dt = to_dt.ToString("dd-MM-yyyy");
                        errorMessage = string.Empty;
                        // Any non-empty error text from the ledger call takes priority over the
                        // returned object.
                        CashLedgerCL = new ReturnsAPI().APIElectronicCashLedger(_ReturnsAPIHeader, ref errorMessage);
                        if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            return Json(new { Status = false, Message = errorMessage });
                        }
                        // A missing transaction list becomes an empty one, so the partial view
                        // always receives a list it can iterate.
                        if (CashLedgerCL.tr == null)
                        {
                            CashLedgerCL.tr = new List<Tr>();
                        }
                    }
                }
                else
                {
                    return Json(new { Status = false, Message = errorMessage });
                }
            }
            else
            {
                return Json(new { Status = false, Message = errorMessage });
            }
            // The ledger reaches the partial view through ViewBag rather than as a model.
            ViewBag.CashLedgerCL = CashLedgerCL;
            return PartialView("_CashLedgerData");
        }
    }
}
