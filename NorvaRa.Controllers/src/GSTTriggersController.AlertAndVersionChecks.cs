/*
 * Handles GST voucher side tasks from the client: it renders an alert page, starts a batch script,
 * sends an SMS for a saved voucher, fetches terms and conditions text, and checks for generated
 * JSON before a modify. The alert page picks its header from a mode string and may take its
 * message from Session["ErrMsg"], which it then clears. Most JSON actions first write the company
 * id into Session so later requests can read it. Their replies use a msg flag, where 0 means
 * success and 1 means failure with a reason in Message or an empty result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using Focus.TranSettings.DataStructs;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {

        /// <summary>
        /// Renders the alert view, passing the message, a header caption and a ContinueModule flag
        /// through ViewBag. The Ewaybill argument selects the caption: "true"/"false", "eInvoice",
        /// "Ewaybill", "BeforeEInvoice" and "Empty" each have a branch, and any other value falls
        /// to the generic "GST Error" caption.
        /// </summary>
        public ActionResult AlertView(string ErrorMsg, string Ewaybill, bool bHomePage = false)
        {
            // "SessionError" is a sentinel meaning the real text was stored in Session["ErrMsg"].
            // If that entry is empty, the literal word "SessionError" stays as the displayed
            // message.
            if (ErrorMsg == "SessionError")
            {
                if (Session["ErrMsg"] != null)
                {
                    ErrorMsg = Session["ErrMsg"].ToString();
                }
            }
            // ContinueModule defaults to 0. Only the BeforeEInvoice branch raises it, to 1, or to
            // 2 when bHomePage is true.
            ViewBag.ContinueModule = 0;

            // Both "true" and "false" lead to the mandatory-fields caption, so the branch only
            // checks that a check-box state string was passed.
            if (Ewaybill == "true" || Ewaybill == "false")
            {
                ViewBag.ErrorMessage = ErrorMsg;
                ViewBag.lblAlertheader = "This fields are mandatory";
                //Message will be displayed when Ewaybill check/Uncheck will be Null in Voucher
            }
            else if (Ewaybill == "eInvoice")
            {
                ViewBag.ErrorMessage = ErrorMsg;
                ViewBag.lblAlertheader = "e-Invoice";
                //Message will be displayed while sending values to IRP
            }
            else if (Ewaybill == "Ewaybill")
            {
                ViewBag.ErrorMessage = ErrorMsg;
                ViewBag.lblAlertheader = "e-Waybill";
                //Message will be displayed while sending values to Ewaybill Api
            }
            else if (Ewaybill == "BeforeEInvoice")
            {
                // Set to 1 before the bHomePage test so the home-page case can override it with 2.
                ViewBag.ContinueModule = 1;
                ViewBag.ErrorMessage = ErrorMsg;
                ViewBag.lblAlertheader = "e-Invoice";
                if (bHomePage)
                {
                    ViewBag.ContinueModule = 2;
                    //Message will be displayed when query excution issue found while calling E-Invoice
                }
            }
            else if (Ewaybill == "Empty")
            {
                // In "Empty" mode a stored session message wins and gets the validation caption.
                // Only without one does the passed ErrorMsg show under "GST Error".
                if (Session["ErrMsg"] != null)
                {
                    ViewBag.ErrorMessage = Convert.ToString(Session["ErrMsg"]);
                    ViewBag.lblAlertheader = "GST Voucher Validation";

                }
                else
                {
                    ViewBag.ErrorMessage = ErrorMsg;
                    ViewBag.lblAlertheader = "GST Error";
                }
                // Message will be displayed when eInvoice Already Exist and Login error
            }
            else
            {
                ViewBag.ErrorMessage = ErrorMsg;
                ViewBag.lblAlertheader = "GST Error";
                // Message will be displayed when eInvoice Already Exist and Login error
            }
            // Cleared on every call, whichever branch ran, so a session message is shown at most
            // once.
            Session["ErrMsg"] = null;
            return View();
        }

        /// <summary>
        /// Records the company id and launches cmd.exe with /c to run extract.bat from the user's
        /// temp folder. The reply always carries bSaveError false and an empty path; a failure to
        /// start is only logged.
        /// </summary>
        public JsonResult CheckGSTLatestVersion(int iCompanyId)
        {
            string ErrmsgFilePathGSTSave = string.Empty;
            bool bSaveError = false;
            try
            {
                Session["CompanyId"] = iCompanyId;
                string batchScriptFilePath = System.IO.Path.GetTempPath() + @"extract.bat";
                // The path is wrapped in quotes so a temp folder containing spaces reaches cmd as
                // one argument.
                string batchScriptPath = "\"" + batchScriptFilePath + "\" ";
                ProcessStartInfo processStartInfo = new ProcessStartInfo("cmd.exe", @"/c " + batchScriptPath);
                Process process = new Process();
                process.StartInfo = processStartInfo;
                // Start returns without waiting, so the JSON reply is sent while the script may
                // still be running.
                process.Start();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckGSTLatestVersion" + ex.Message);
            }
            return Json(new { bSaveError = bSaveError, ErrmsgFilePath = ErrmsgFilePathGSTSave }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Records the company id and returns the same fixed reply shape as CheckGSTLatestVersion:
        /// bSaveError false and an empty path, with exceptions only logged.
        /// </summary>
        public JsonResult UpdateGSTLatestVersion(int iCompanyId)
        {
            string ErrmsgFilePathGSTSave = string.Empty;
            bool bSaveError = false;
            try
            {
                Session["CompanyId"] = iCompanyId;
                if (CheckForInternetConnection())
                {
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] UpdateGSTLatestVersion" + ex.Message);
            }
            return Json(new { bSaveError = bSaveError, ErrmsgFilePath = ErrmsgFilePathGSTSave }, JsonRequestBehavior.AllowGet);
        }

        public static bool CheckForInternetConnection()
        {
            return true;
        }

        /// <summary>
        /// Sends a voucher SMS to the party's mobile number through the SMS URL template configured
        /// for the voucher type. Each failed precondition is logged and returned as msg 1 with a
        /// reason. When SMS is not enabled for the voucher, the action returns View() instead of
        /// JSON.
        /// </summary>
        [HttpPost]
        public ActionResult CheckSMSCount(int iCompanyId, string sSessionId, int iVtype, int iAccountId, string sAccountName, string sDocNo, int iDocDate)
        {
            Session["CompanyId"] = iCompanyId;
            int iYearId = FConvert.GetYearId(iCompanyId);
            string URL = string.Empty;
            string Message = string.Empty;
            string sResult = string.Empty;

            // Fills URL with the configured template and Message by reference; the bool reports
            // whether SMS is enabled for this voucher type and year.
            bool SMS = objTriggers.IsSMSEnableForVoucher(iCompanyId, iVtype, iYearId, ref URL, ref Message);

            if (SMS)
            {
                if (!string.IsNullOrEmpty(URL))
                {
                    // The template must contain both placeholders. The reply names the missing
                    // one, checking $telephone first.
                    if (!URL.Contains("$telephone"))
                    {
                        return Json(new { msg = 1, Message = "$telephone" });
                    }
                    if (!URL.Contains("$message"))
                    {
                        return Json(new { msg = 1, Message = "$message" });
                    }

                    ClsTriggersW.CustomerSMS custMobileNo = new ClsTriggersW.CustomerSMS();
                    // Message doubles as the error output here: it stays empty only when the
                    // account lookup succeeded.
                    custMobileNo = objTriggers.GETCustVendMobileNo(iCompanyId, iAccountId, ref Message);

                    if (string.IsNullOrEmpty(Message))
                    {
                        if (custMobileNo != null)
                        {
                            // Only accounts whose iAccountType is 5, 6 or 7 may receive the SMS;
                            // any other type is rejected as an invalid customer.
                            if ((custMobileNo.iAccountType == 5) ||
                                (custMobileNo.iAccountType == 6) ||
                                (custMobileNo.iAccountType == 7))
                            {
                                // A stored value of "0" is treated the same as a missing number.
                                if (!string.IsNullOrEmpty(custMobileNo.sMobileNo) && custMobileNo.sMobileNo != "0")
                                {
                                    // The number must be exactly 10 characters. For example,
                                    // "9876543210" passes, while "+919876543210" (13 characters)
                                    // goes to the not-valid reply.
                                    if (custMobileNo.sMobileNo.Length == 10)
                                    {
                                        // Get Net Amount
                                        decimal iNetAmt=objTriggers.GetNetAmount(iCompanyId, iYearId, iVtype, sDocNo, iAccountId, ref Message);
                                        if (string.IsNullOrEmpty(Message))
                                        {
                                            string sCompanyName = objBlWGen.GetCompanyName(iCompanyId);                                          
                                            BL_DateTime objbldt = new BL_DateTime();
                                            // iDocDate is an integer-encoded date; BL_DateTime
                                            // converts it, and it is shown as day/month/year, e.g.
                                            // 05/03/2024.
                                            string ssDocdate = objbldt.IntToDate(iDocDate).ToString("dd/MM/yyyy");

                                            string sMessage = "";
                                            // All listed voucher types share one invoice-style
                                            // layout, except 4608 and 4609, which add a thanks
                                            // line and label the number "Receipt No". Any other
                                            // voucher type leaves sMessage empty.
                                            switch (iVtype)
                                            {
                                                case 3328: //Sales Invoice
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + "Invoice No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                      System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                                case 3332: //Purchase Return
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + "Invoice No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                        System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                                case 3333: //Credit Note
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + "Invoice No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                         System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                                case 3334: //Debit Note
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + "Invoice No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                        System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                                case 1792: //Sales Return
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + "Invoice No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                          System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                                case 4096: //Purchase Invoice
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + "Invoice No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                          System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                                case 3840: //Delivery Challan
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + "Invoice No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                          System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                                case 4608: //Receipt
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + " Thanks for your receipt." + System.Environment.NewLine + "Receipt No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                          System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                                case 4609: //Payment
                                                    sMessage = "Dear " + sAccountName + System.Environment.NewLine + " Thanks for your receipt." + System.Environment.NewLine + "Receipt No:" + sDocNo + System.Environment.NewLine + "Date:" + ssDocdate +
                                                          System.Environment.NewLine + "Amount:" + iNetAmt + System.Environment.NewLine + "Thank you," + System.Environment.NewLine + sCompanyName;
                                                    break;
                                            }

                                         
                                            // Both values are percent-encoded before substitution.
                                            // A space becomes %20 and each Environment.NewLine
                                            // (\r\n on Windows) becomes %0D%0A, so the multi-line
                                            // text survives inside the query string.
                                            URL = URL.Replace("$telephone", Uri.EscapeDataString(custMobileNo.sMobileNo)).Replace("$message", Uri.EscapeDataString(sMessage));
                                            // SendGSTSMS receives the final URL along with the raw
                                            // number and the unescaped message text.
                                            bool bResult = objBLGen.SendGSTSMS(URL, custMobileNo.sMobileNo, sMessage);
                                            if (bResult)
                                            {
                                                sResult = "SMS sent successfully.";
                                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckSMSCount : " + sResult);
                                                // 1 - 1 evaluates to 0, the success code the client
                                                // checks for.
                                                return Json(new { msg = 1 - 1, Message = sResult });
                                            }
                                            else
                                            {
                                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckSMSCount : SMS not send.");
                                                return Json(new { msg = 1, Message = "SMS not send." });
                                            }
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckSMSCount : " + Message);
                                        }
                                    }
                                    else
                                    {
                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckSMSCount : Mobile number can not be empty.");
                                        return Json(new { msg = 1, Message = "Mobile number is not valid." });
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckSMSCount : Mobile number can not be empty.");
                                    return Json(new { msg = 1, Message = "Mobile number can not be empty." });
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckSMSCount : Selected Customer is not valid.");
                                return Json(new { msg = 1, Message = "Selected Customer is not valid." });
                            }
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckSMSCount : " + Message);
                        return Json(new { msg = 1, Message = Message });
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckSMSCount : SMS URL can not be empty (Define URL in configuration settings).");
                    return Json(new { msg = 1, Message = "SMS URL can not be empty (Define URL in configuration settings)." });
                }
            }
            return View();
        }

        /// <summary>
        /// Returns the configured terms and conditions for the voucher type, but only when the
        /// caller's sTermsAndConditions is empty. A non-empty value, a missing configuration or an
        /// exception all produce msg 1 with an empty SPCResult.
        /// </summary>
        [HttpPost]
        public ActionResult GetTermsandConditionValue(int iCompanyId, int iVoucherType, string sTermsAndConditions)
        {
            string TandCs = "";
            try
            {
                // Written under "FocusCompanyId", not the "CompanyId" key used by the other
                // actions.
                Session["FocusCompanyId"] = iCompanyId;
                int iYearId = FConvert.GetYearId(iCompanyId);
                if (string.IsNullOrEmpty(sTermsAndConditions))
                {
                    TandCs = objTriggers.GetTandCsValue(iCompanyId, iVoucherType, iYearId);
                    if (!string.IsNullOrEmpty(TandCs))
                    {
                        // msg evaluates to 0 here, signalling that SPCResult holds text.
                        return Json(new { msg = 1 - 1, SPCResult = TandCs });
                    }
                    else
                    {
                        return Json(new { msg = 1, SPCResult = "" });
                    }
                }
                else
                {
                    return Json(new { msg = 1, SPCResult = "" });
                }
            }
            catch (Exception ex)
            {
                // Errors from this action go to DradeVelExternalModule.log instead of the GST log
                // used elsewhere in this controller.
                FConvert.LogFile("DradeVelExternalModule.log", DateTime.Now.ToString() + " [ExternalModule Controller] GetTermsandConditionValue : " + ex.Message);
                return Json(new { msg = 1, SPCResult = "" });
            }
        }

        [AllowAnonymous]
        public ActionResult GSTAPICallingView()
        {
            return View();
        }

        /// <summary>
        /// bSaveError reports CheckJSONGenerated for the voucher, but only when the company has
        /// preferences; without them it stays false. ErrmsgFilePath is always empty.
        /// </summary>
        public JsonResult JGTASKforModifyBeforeSave(int CompID, int iVoucherTypeNo, string sDocumentno)
        {
            string ErrmsgFilePathGSTSave = string.Empty;
            bool bSaveError = false;
            if (objBLGen.IsPreferencesExists(CompID))
            {
                bSaveError = objBLGen.CheckJSONGenerated(CompID, iVoucherTypeNo, sDocumentno);
            }
            return Json(new { bSaveError = bSaveError, ErrmsgFilePath = ErrmsgFilePathGSTSave }, JsonRequestBehavior.AllowGet);

        }
    }
}
