/*
 * Checks a requested from/to date range, then reads the company's returns credentials, asks for an
 * access token and, when one is returned, fetches the return-related liabilities for that month
 * range and renders them in the "_ReturnliabilitiesData" partial view. Every failure returns JSON
 * with Value false and a message. A blank token instead returns JSON with Value "OTP" and the
 * GSTIN, user name and state code, so the caller can collect an OTP before asking again. The
 * access-token call goes through the shared objBLGen member.
 */
using System;
using System.Web.Mvc;

using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        public ActionResult GetReturnliabilitiesAPIData(int iCompId, long iFocusCDID, string tagname
            , int iDeptTag, string fromdt, string todt, int Output)
        {
            ViewBag.fromdt = fromdt;
            ViewBag.todt = todt;

            ReturnliabilitiesCL objReturnliabilitiesCL = new ReturnliabilitiesCL();

            // Taken from the server's local clock and used only to reject an end month later than
            // the current one.
            DateTime pdtToday = DateTime.Now;
            Focus.Common.DataStructs.Date sDate = new BL_DateTime().StringToDate(fromdt);
            Focus.Common.DataStructs.Date eDate = new BL_DateTime().StringToDate(todt);


            // Counts calendar months between the two dates and ignores the days. For example,
            // April 2023 to March 2024 gives 12 + 3 - 4 = 11, and April 2023 to April 2024 gives
            // 12, so both pass the check below. April 2023 to May 2024 gives 13 and is rejected.
            int iDurDiffer = (((eDate.Year - sDate.Year) * 12) + eDate.Month - sDate.Month);

            if (sDate > eDate)
            {
                return Json(new { Value = false, Message = "End date must be greater than or equal to start date" });
            }
            else if (iDurDiffer > 12)
            {
                return Json(new { Value = false, Message = "Period selected for which the ledger/register can be viewed cannot be greater than 12 months" });
            }
            else if ((eDate.Year * 12 + eDate.Month) > (pdtToday.Year * 12 + pdtToday.Month))
            {
                // Only an end month later than the current month and year is rejected here. The
                // current month and earlier months pass this check.
                return Json(new { Value = false, Message = "To Date cannot be beyond the current month" });
            }

            string sMessageContent = "";
            string _gstin = string.Empty;
            string userid = string.Empty;
            string statecd = string.Empty;

            // A zero iFocusCDID is rejected only after the dates have passed their checks.
            if (iFocusCDID == 0)
            {
                return Json(new { Value = false, Message = "Error in GetReturnliabilitiesAPIData" }); ;
            }

            // Fills _gstin, userid and statecd by reference. When it returns false,
            // sMessageContent carries the text that is sent back in the final else branch.
            bool IsGSTRAuthorised = new BLPreferences().GetReturnsCredentials(iCompId, iDeptTag, ref _gstin, ref userid, ref statecd, ref sMessageContent);

            if (IsGSTRAuthorised)
            {
                ReturnsAPIPayload objReturnsAPIPayload = new ReturnsAPIPayload();

                objReturnsAPIPayload.iFocusCDID = iFocusCDID;
                objReturnsAPIPayload.userid = userid;
                objReturnsAPIPayload.gstin = _gstin;
                objReturnsAPIPayload.statecd = statecd;
                // The OTP is empty because this request only asks for a token, as the "OTPREQUEST"
                // action shows.
                objReturnsAPIPayload.otp = "";
                objReturnsAPIPayload.sCompanyCode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(iCompId); ;
                objReturnsAPIPayload.apiaction = "OTPREQUEST";

                // Cleared so that a message left over from the credentials lookup cannot be
                // returned with this call's outcome.
                sMessageContent = string.Empty;
                string accesstoken = string.Empty;

                bool _result = objBLGen.GSTReturnsAPIAccessToken(objReturnsAPIPayload, ref accesstoken, ref sMessageContent);

                if (_result)
                {
                    // A successful call with no token means an OTP is still needed. The string
                    // Value "OTP" lets the client tell this case apart from the boolean false used
                    // for errors.
                    if (string.IsNullOrWhiteSpace(accesstoken))
                    {
                        return Json(new { Value = "OTP", gstin = objReturnsAPIPayload.gstin, username = objReturnsAPIPayload.userid, statecd = objReturnsAPIPayload.statecd });
                    }
                    else
                    {
                        objReturnsAPIPayload.accesstoken = accesstoken;

                        if (!string.IsNullOrWhiteSpace(objReturnsAPIPayload.accesstoken))
                        {
                            ReturnsAPIHeader objReturnsAPIHeader = new ReturnsAPIHeader();

                            objReturnsAPIHeader.accesstoken = objReturnsAPIPayload.accesstoken;
                            objReturnsAPIHeader.username = objReturnsAPIPayload.userid;
                            objReturnsAPIHeader.gstin = objReturnsAPIPayload.gstin;
                            objReturnsAPIHeader.statecd = objReturnsAPIPayload.statecd;
                            objReturnsAPIHeader.ipaddress = GSTNConstants.publicip;
                            // The action "TAX" and the start and end months in MMyyyy form select
                            // the period sent to the liabilities request.
                            objReturnsAPIHeader.action = "TAX";

                            objReturnsAPIHeader.fr_dt = sDate.ToString("MMyyyy");
                            objReturnsAPIHeader.to_dt = eDate.ToString("MMyyyy");

                            sMessageContent = string.Empty;


                            objReturnliabilitiesCL = new ReturnsAPI().APIGetReturnrelatedliabilitiesPart1(objReturnsAPIHeader, ref sMessageContent);

                            // Any non-blank message is treated as an error, even if liability data
                            // was also returned.
                            if (!string.IsNullOrWhiteSpace(sMessageContent))
                            {
                                return Json(new { Value = false, Message = sMessageContent });
                            }
                        }
                    }
                }
                else
                {
                    return Json(new { Value = false, Message = sMessageContent });
                }
            }
            else
            {
                return Json(new { Value = false, Message = sMessageContent });
            }

            // Reached only after the liabilities call has succeeded, so the view receives the API
            // result rather than the empty object created at the start.
            ViewBag.ReturnliabilitiesCL = objReturnliabilitiesCL;

            return PartialView("_ReturnliabilitiesData");
        }
    }
}
