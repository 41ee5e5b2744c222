/*
 * Two JSON actions ask the e-invoice dashboard service for a company's credit figures and turn
 * them into either a low-balance warning message or an account-active flag. Both follow the same
 * path: resolve the CD ID, take the company code from the company id as the GSTIN, and run the
 * taxpayer check on that GSTIN. The GSTIN is blanked when that check fails, and the dashboard data
 * is then fetched for the CD ID and GSTIN. Each call builds its own EWayBill clients and reads
 * only Session values as shared state.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Newtonsoft.Json;
using System;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {

        public ActionResult GeteInvoiceInfo(int iCompanyId, long iFocusCDID)
        {
            string msg = "";

            EWayBill objDashboardClient = new EWayBill();
            string strURL = GSTNConstants.EInvoiceActiveRechargeDetailsURL;
            long iCDID = iFocusCDID;
            // Convert.ToBoolean yields false when the session key is absent, so the CD ID passed
            // in is kept unless the flag is set.
            bool bValreNix_Version = Convert.ToBoolean(Session["bValreNix_Version"]);
            if (bValreNix_Version)
            {
                // When the flag is set, the passed CD ID is ignored and replaced by the one
                // objBLGen returns.
                iCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(bValreNix_Version));
            }
            string strGSTIN = string.Empty;
            int iYearId = FConvert.GetYearId(iCompanyId);
            // The year id is subtracted from the company id before the company code is looked up.
            strGSTIN = FConvert.CompanyCodeFromId(iCompanyId - iYearId);

            EWayBill objTaxpayerClient = new EWayBill();
            Focus.GSTN.API.Models.EWayBill.CheckTaxpayer objTaxpayerParams = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
            objTaxpayerParams.iCDIDNo = iCDID; objTaxpayerParams.sGSTINNo = strGSTIN;
            string strTaxpayerUrl = GSTNConstants.Check_TaxpayerURL;
            objTaxpayerParams.iCheckEnable = 5;
            Focus.GSTN.API.Models.EWayBill.FResult objTaxpayerResult = objTaxpayerClient.Check_Taxpayer(strTaxpayerUrl, objTaxpayerParams);
            // A status of -1 or 0 sends an empty GSTIN to the dashboard query instead of the
            // company code; any other status keeps it.
            if (objTaxpayerResult.iStatus == -1 || objTaxpayerResult.iStatus == 0)
            { strGSTIN = string.Empty; }

            Focus.GSTN.API.Models.EWayBill.FocusDashBoardData obj = objDashboardClient.GETEInvoiceDashboard(strURL, iCDID, strGSTIN);

            // With no dashboard data the message stays empty, so no warning is returned.
            if (obj.data != null)
            {
                int EinvoiceCredits, EinvoicesGenerated, EinvoiceBalance;
                EinvoiceCredits = obj.data.EinvoiceCredits; EinvoicesGenerated = obj.data.EinvoicesGenerated; EinvoiceBalance = obj.data.EinvoiceBalance;
                // A zero or negative credit total skips the threshold check entirely.
                if (EinvoiceCredits > 0)
                {
                    // Integer division truncates the ten percent threshold: 250 credits give 25,
                    // so a balance of 25 warns and 26 does not; 5 credits give 0, so only a
                    // balance of 0 or less warns.
                    int MinimumEinvoiceCredits = (EinvoiceCredits * 10) / 100;
                    if (!(EinvoiceBalance > MinimumEinvoiceCredits))
                    { msg = @"You have " + EinvoiceBalance + " credits remaining for E-Invoice/E-WayBill. Please recharge for unhindered continuity of E-Invoice/E-WayBill generation."; }
                }
            }
            return Json(new { message = msg });
        }

        /// <summary>
        /// Gets the get tax payer API data.
        /// </summary>
        /// <param name="iCompId">The i comp identifier.</param>
        /// <param name="iFocusCDID">The i focus cdid.</param>
        /// <returns></returns>
        public ActionResult GetGetTaxPayerAPIData(int iCompId, long iFocusCDID)
        {
            EWayBill objPaymentGatewayClient = new EWayBill();
            Focus.GSTN.API.Models.EWayBill.FResult obj = objPaymentGatewayClient.checkpaymentgateway();
            // The checks below run only when the gateway status is 1; any other status falls
            // through to an active result.
            if (obj.iStatus == 1)
            {
                string msg = "";
                EWayBill objDashboardClient = new EWayBill();
                string strURL = GSTNConstants.EInvoiceDashboardURL;
                // A CD ID of 0 means none was supplied: the session CD ID is preferred, otherwise
                // objBLGen supplies one based on the session flag.
                if (iFocusCDID == 0)
                {
                    if (Session["CDID"] != null)
                    { iFocusCDID = Convert.ToInt64(Session["CDID"].ToString()); }
                    else
                    { bool bValreNix_Version = Convert.ToBoolean(Session["bValreNix_Version"]); iFocusCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(bValreNix_Version)); }
                }
                int iYearId = FConvert.GetYearId(iCompId);
                // Unlike GeteInvoiceInfo, the company id is used here without subtracting the year
                // id.
                string strGSTIN = FConvert.CompanyCodeFromId(iCompId);

                EWayBill objTaxpayerClient = new EWayBill();
                Focus.GSTN.API.Models.EWayBill.CheckTaxpayer objTaxpayerParams = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
                objTaxpayerParams.iCDIDNo = iFocusCDID; objTaxpayerParams.sGSTINNo = strGSTIN;
                string strTaxpayerUrl = GSTNConstants.Check_TaxpayerURL;
                objTaxpayerParams.iCheckEnable = 5;
                Focus.GSTN.API.Models.EWayBill.FResult objTaxpayerResult = objTaxpayerClient.Check_Taxpayer(strTaxpayerUrl, objTaxpayerParams);
                if (objTaxpayerResult.iStatus == -1 || objTaxpayerResult.iStatus == 0)
                {
                    strGSTIN = string.Empty;
                }
                Focus.GSTN.API.Models.EWayBill.FocusDashBoardData data = objDashboardClient.GETEInvoiceDashboard(strURL, iFocusCDID, strGSTIN);
                if (data.data != null)
                {
                    try
                    {
                        int EinvoiceCredits, EinvoicesGenerated, EinvoiceBalance;
                        EinvoiceCredits = data.data.EinvoiceCredits; EinvoicesGenerated = data.data.EinvoicesGenerated; EinvoiceBalance = data.data.EinvoiceBalance;
                        // A zero balance reports the account inactive, whatever the validity date.
                        if (EinvoiceBalance == 0)
                        {
                            return Json(new { IsaccountActive = false });
                        }
                        else
                        {
                            // Today and the validity string are both turned into integer dates by
                            // StringToIntDate and compared; only a validity earlier than today
                            // marks the account inactive, so the last valid day still counts as
                            // active.
                            int dtToday = objBLDate.StringToIntDate(System.DateTime.Now.ToString("dd/MM/yyyy"));
                            int dtValidity = objBLDate.StringToIntDate(data.data.EInvoiceValidity);
                            if (dtToday > dtValidity)
                            {
                                return Json(new { IsaccountActive = false });
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while reading or converting the dashboard figures, such as
                        // an unparsable validity date, is reported as an active account.
                        return Json(new { IsaccountActive = true });
                    }
                }
            }
            
            // Reached when the gateway status is not 1, the dashboard returned no data, or both
            // the balance and the validity checks passed.
            return Json(new { IsaccountActive = true });
        }


    }
}
