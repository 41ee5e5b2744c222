/*
 * Cancels an e-way bill through the business layer and prepares the e-invoice result page.
 * EWayBillAPICall parses a JSON request and takes portal credentials either from the company's
 * e-way bill settings or from a record stored per GSTIN. It sends the cancel, then writes the
 * cancel date and status back into the document data and the voucher's extra fields. EInvoiceView
 * reads one-shot values left in the session (error text, print grid, validation grid, caller
 * status) and clears them after use.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema;
using Focus.TranSettings.BL;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.IO;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {


        /// <summary>
        /// Returns iStatus 1 only when the portal cancel succeeded. Every other path returns
        /// iStatus 0: an unhandled eWayBillAPIType, an empty body or blank credentials. In that
        /// case the message is empty unless the cancel call itself failed. IRN, acknowledgement
        /// number and signed invoice always go back as empty strings, and bEWayBill as false.
        /// </summary>
        public EInvoiceAPICallResponse EWayBillAPICall(int iCompanyId, int eWayBillAPIType, string eWayBillAPI)
        {
            EInvoiceAPICallResponse objEICallResp = new EInvoiceAPICallResponse();
            EWBResponse objEWBResponse = new EWBResponse();
            EInvoiceAPIResponse objEwayBillAPIResponse = new EInvoiceAPIResponse();
            int iResult = 0;
            bool bEWayBill = false;
            string sError = string.Empty, sIRN = string.Empty, sMessage = string.Empty, sSignInvoice = string.Empty, sAckNo = string.Empty;
            try
            {
                if (eWayBillAPIType > 0)
                {
                    BLEInvoice objBL = new BLEInvoice();
                    string payload = eWayBillAPI;
                    // Nulls in the JSON are skipped, so absent properties keep the model's
                    // defaults; a payload of literal null yields null and ends with status 0.
                    EInvoiceAPICall objEWayBillApiCall = JsonConvert.DeserializeObject<EInvoiceAPICall>(payload, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    if (objEWayBillApiCall != null)
                    {
                        var objEwayBillApiHeader = objEWayBillApiCall.sHeader;
                        var objEwayBillApiBody = objEWayBillApiCall.sBody;
                        var objEDocData = objEWayBillApiCall.GenEInvData;
                        if (!string.IsNullOrEmpty(objEwayBillApiBody))
                        {

                            // Only types 3 and 4 reach the cancel path; other positive types fall
                            // through with no message. The action is then forced to cancel
                            // whatever the header said.
                            if (eWayBillAPIType == 4 || eWayBillAPIType == 3)
                            {
                                EInvoiceAPIResponse objEInvoiceAPIResponse = new EInvoiceAPIResponse();
                                objEwayBillApiHeader.sAPIaction = SGSTEWayBillAction.CANEWB.ToString();
                                sError = string.Empty;
                                string User = string.Empty, Pwd = string.Empty, sGSTIN = string.Empty;
                                // Credentials stay blank, and the cancel is skipped, unless the
                                // header has a GSTIN and the company settings have a positive
                                // iEWId with iSendMsgType 2.
                                if (!string.IsNullOrWhiteSpace(objEwayBillApiHeader.sGSTIN))
                                {
                                    GSTEWayBill objEWB = objBLPreferences.GetEWayBill(iCompanyId, ref sError);
                                    if (objEWB != null)
                                    {
                                        if (objEWB.iEWId > 0 && objEWB.iSendMsgType == 2)
                                        {
                                            // When objPref.iTag is positive, user, password and
                                            // GSTIN come from the record stored for the header's
                                            // GSTIN, so the stored GSTIN is the one sent. If no
                                            // record is found, they stay blank.
                                            if (objPref.iTag > 0)
                                            {
                                                if (!string.IsNullOrEmpty(objEwayBillApiHeader.sGSTIN))
                                                {

                                                    GSTEWayBill objBLEWB = objBLGen.GetEWayBillTagCredentialsByGSTIN(objEwayBillApiHeader.sGSTIN, ref sError);
                                                    if (objBLEWB != null)
                                                    {
                                                        User = objBLEWB.UserName;
                                                        Pwd = objBLEWB.Password;
                                                        sGSTIN = objBLEWB.sGSTIN;

                                                    }

                                                }
                                            }
                                            else
                                            {
                                                User = objEWB.UserName;
                                                Pwd = objEWB.Password;
                                                sGSTIN = objEwayBillApiHeader.sGSTIN;
                                            }
                                        }
                                    }

                                }

                                bool bCancel = false;
                                if (!string.IsNullOrWhiteSpace(User) && !string.IsNullOrWhiteSpace(Pwd))
                                {
                                    EwaybillResponse objEwayBillResponse = new EwaybillResponse();
                                    objEwayBillApiHeader.sUserName = User;
                                    objEwayBillApiHeader.sPassword = Pwd;
                                    objEwayBillApiHeader.sGSTIN = sGSTIN;
                                    // The header is rewritten with the chosen credentials before
                                    // the call; on failure the error text from the call becomes
                                    // the returned message.
                                    bCancel = objBL.EInvoiceEWayBillCancelAPI(objEwayBillApiHeader, objEwayBillApiBody, ref objEwayBillResponse, ref sError);
                                    if (bCancel)
                                    {
                                        // A blank cancel date from the portal is stored as an
                                        // empty string, and iEWayBillStatus is reset to 0.
                                        objEDocData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(objEwayBillResponse.cancelDate) ? "" : objEwayBillResponse.cancelDate;
                                        objEDocData.iEWayBillStatus = 0;
                                        iResult = 1;
                                        sMessage = "e-Waybill No [" + objEwayBillResponse.ewayBillNo + "] is cancelled on the respective Portal";
                                        // Type 3 also moves the document's iStatus to Cancelled;
                                        // for type 4 the status read from the payload is saved
                                        // unchanged.
                                        if (eWayBillAPIType == 2)
                                        {
                                            objEDocData.iStatus = (int)EInvoiceStatus.EBCanceled;
                                        }

                                        else if (eWayBillAPIType == 3)
                                        {
                                            objEDocData.iStatus = (int)EInvoiceStatus.Cancelled;
                                        }
                                        sError = string.Empty;
                                        // sError is cleared first so the save does not inherit
                                        // text from the cancel call; the save's outcome does not
                                        // change iResult.
                                        objBL.SaveGenEInvoiceData(iCompanyId, objEDocData, ref sError);

                                        objEWBResponse = new EWBResponse { cancelDate = string.IsNullOrWhiteSpace(objEwayBillResponse.cancelDate) ? "" : objEwayBillResponse.cancelDate };

                                        sError = string.Empty;
                                        // These names match the header fields GetEwayBillAfterSave
                                        // reads. Reason 7 falls in its 5 to 8 cancel range (label
                                        // C3, so iCancelReason 3), and a non-blank cancel date
                                        // there sets bEWBCancelled.
                                        objBLGen.UpdateExtraFieldData(iCompanyId, objEwayBillApiHeader.iVoucherType, objEwayBillApiHeader.sVoucherNo, "EWBReason", "7", ref sError);

                                        objBLGen.UpdateExtraFieldData(iCompanyId, objEwayBillApiHeader.iVoucherType, objEwayBillApiHeader.sVoucherNo, "EWBCancelDt", objEwayBillResponse.cancelDate, ref sError);

                                        objEICallResp = new EInvoiceAPICallResponse { iStatus = 1, message = "" };
                                    }
                                    else
                                    {
                                        sMessage = sError;

                                    }
                                }

                            }
                        }
                    }
                }
                // This is built on every path without an exception, replacing any response set
                // inside the cancel branch. The cancel date in EWBResponse is blank unless the
                // cancel succeeded.
                objEICallResp = new EInvoiceAPICallResponse { iStatus = iResult, message = sMessage, Irn = sIRN, ACKNo = sAckNo, SignedInvoice = sSignInvoice, bEWayBill = bEWayBill, EWBResponse = objEWBResponse, EInvoiceAPIResponse = objEwayBillAPIResponse };
            }
            catch (Exception ex)
            {
                // Any exception, such as a parsed payload without header or document data, is
                // logged with its message only and reported as status 0 with a fixed text.
                FConvert.LogFile("NorroDexUI.log", DateTime.Now.ToString() + " [GSTTriggersController] EWayBillAPICall : " + ex.Message);
                objEICallResp = new EInvoiceAPICallResponse { iStatus = 0, message = "e-Way Bill API exception" };
            }
            return objEICallResp;
        }

        /// <summary>
        /// A message of the literal "empty" means none was passed, and the session's eInvErrMsg
        /// text is shown instead; any other message is HTML-encoded first.
        /// </summary>
        public ActionResult EInvoiceView(int status,string message)
        {
            ViewBag.Status = status;
            string s = "";
            if (message != "empty")
            {
                s = HttpUtility.HtmlEncode(message);
            }
            else
            {
                if (Session["eInvErrMsg"] != null)
                {
                    s = Session["eInvErrMsg"].ToString();
                }
            }
            if (!string.IsNullOrWhiteSpace(s))
            {
                // Each NIC error block starts on its own line because a break is inserted before
                // its prefix.
                s = s.Replace("Error Response - Code: NIC", "</br> Error Response - Code: NIC");
            }
            ViewBag.Message = s;
            ViewBag.printdiv = "";
            ViewBag.printoption = false;
            // Both grids are one-shot: they are cleared after copying so a later view does not
            // show them again. printoption is true only for a non-blank print grid.
            if (Session["PrintGrid"] != null)
            {
                ViewBag.printdiv = Session["PrintGrid"].ToString();
                if (!string.IsNullOrWhiteSpace(ViewBag.printdiv))
                {
                    ViewBag.printoption = true;
                }
                Session["PrintGrid"] = null;
            }
            if (Session["ValDtlsGrid"] != null)
            {
                ViewBag.ValDtlsGrid = Session["ValDtlsGrid"].ToString();
                Session["ValDtlsGrid"] = null;
            }
            int iStatus = 0;
            if (Session["status_from"] != null)
            {
                iStatus = Convert.ToInt32(Session["status_from"]);
            }
            // status_from of 0, 1 or absent gives the plain header, any other value the portal
            // header; it is cleared so it affects a single view.
            if (iStatus == 0 || iStatus == 1)
            {
                ViewBag.sHeader = "e-Invoice";
            }
            else
            {
                ViewBag.sHeader = "e-Invoice portal";
            }
            Session["status_from"] = null;

            return View();
        }

        public ActionResult EInvoiceJsonImportW()
        {
            return View();
        }

        [NonAction]
        public bool CreateFolderIfNeeded(string path)
        {
            bool result = true;
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
