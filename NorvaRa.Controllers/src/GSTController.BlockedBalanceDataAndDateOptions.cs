/*
 * Fetches blocked input-tax-credit balance transactions from a GST returns API for a date range
 * and renders them as a partial view, and works out from/to dates for a date-option selector. The
 * fetch action parses and checks the range, loads the company's returns credentials, asks objBLGen
 * for a stored access token, and then either tells the client to do the OTP step or calls the API
 * and passes the result to the view through ViewBag. GetDateOptionValue turns the option codes 0
 * to 4 that BindDateOptions offers into a from/to date pair, and BindOutput supplies the Screen
 * and Excel choices.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using NorvaRa.Models;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using System.Web.Mvc;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Common;
using DradeVel.UI;
using System.Collections.Generic;
using Focus.GSTN.API.Models;
using Focus.GSTN.API.Models.EWayBill;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API;
using Newtonsoft.Json;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Returns JSON with status false on a bad date range, missing iFocusCDID or a credentials,
        /// token or API failure, JSON with status "OTP" when no access token is held, and otherwise
        /// renders the partial view.
        /// </summary>
        public ActionResult GetReturnBlockedbalanceAPIData(int iCompId, long iFocusCDID, string tagname, int iDeptTag, string fromdt, string todt, int Output)
        {
            // The raw date strings go into ViewBag so the partial view can show the requested
            // range; they are set before validation but are only read when the view renders.
            ViewBag.fromdt = fromdt;
            ViewBag.todt = todt;
            BlockedbalanceCL oblockedbalanceCL = new BlockedbalanceCL();

            DateTime dt = DateTime.Now;
            Date fdate = new BL_DateTime().StringToDate(fromdt);
            Date tdate = new BL_DateTime().StringToDate(todt);

             
            int month = (tdate.Year - fdate.Year) * 12 + tdate.Month - fdate.Month;
            // Equal dates pass, so a single-day range is accepted.
            if(fdate> tdate)
            {
                return Json(new { status = false, message = "End date must be greater than or equal to start date" });
            }

            string sMessage = "";
            string sGSTIN = string.Empty;
            string apiuserName = string.Empty;
            string statecode = string.Empty;

            // A zero iFocusCDID is rejected before any credentials lookup or API call.
            if (iFocusCDID == 0)
            {
                return Json(new { status = false, message = "Error in GetReturnliabilitiesAPIData" });
            }

            bool hascredentials = new BLPreferences().GetReturnsCredentials(iCompId, iDeptTag, ref sGSTIN, ref apiuserName, ref statecode, ref sMessage);
            if (hascredentials)
            {
                ReturnsAPIPayload returnsAPIPayload = new ReturnsAPIPayload();
              
                returnsAPIPayload.iFocusCDID = iFocusCDID;
                returnsAPIPayload.userid = apiuserName;
                returnsAPIPayload.gstin = sGSTIN;
                returnsAPIPayload.statecd = statecode;
                // The OTP is blank and the action is OTPREQUEST because this payload is only used
                // to look up an existing access token, not to send an OTP.
                returnsAPIPayload.otp = "";
                returnsAPIPayload.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                returnsAPIPayload.apiaction = "OTPREQUEST";




                //Get Access Token 
                sMessage = string.Empty;


                string othersValue = string.Empty;
                bool bResult = objBLGen.GSTReturnsAPIAccessToken(returnsAPIPayload, ref othersValue, ref sMessage);
                if (bResult)
                {

                    returnsAPIPayload.accesstoken = othersValue;
                    if (string.IsNullOrWhiteSpace(returnsAPIPayload.accesstoken))
                    {
                        // The status here is the string "OTP", not a boolean, so the client must
                        // tell it apart from failures. The identity fields are sent back so the
                        // client can start the OTP flow for the same GSTIN and user.
                        return Json(new { status = "OTP", gstin = returnsAPIPayload.gstin, userid = returnsAPIPayload.userid, statecode = returnsAPIPayload.statecd });
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(returnsAPIPayload.accesstoken))
                        {
                            ReturnsAPIHeader oReturnsAPIHeader = new ReturnsAPIHeader();


                            oReturnsAPIHeader.accesstoken = returnsAPIPayload.accesstoken;
                            oReturnsAPIHeader.username = returnsAPIPayload.userid;
                            oReturnsAPIHeader.gstin = returnsAPIPayload.gstin;
                            oReturnsAPIHeader.statecd = returnsAPIPayload.statecd;
                            oReturnsAPIHeader.ipaddress = GSTNConstants.publicip;
                            // The header carries the API action name plus the date range. The IP
                            // address comes from GSTNConstants rather than from the request.
                            oReturnsAPIHeader.action = "GETITCBLOCKTRANDETLS";
                            // The API range is written day-month-year with two-digit day and month
                            // and dashes. For example, day 5 of month 3 gives "05-03-" followed by
                            // the four-digit year.
                            oReturnsAPIHeader.fr_dt = fdate.ToString("dd-MM-yyyy");
                            oReturnsAPIHeader.to_dt = tdate.ToString("dd-MM-yyyy");
                            sMessage = string.Empty;
                            oblockedbalanceCL = new ReturnsAPI().APIBlockedCreditBalance(oReturnsAPIHeader, ref sMessage);

                            // Any non-empty message counts as a failure, even if the call also
                            // returned data.
                            if (!string.IsNullOrWhiteSpace(sMessage))
                            {
                                return Json(new { status = false, message = sMessage }); //Error Occur in API data fetch
                            }
                        }
                    }
                }
                else
                {
                    return Json(new { status = false, message = sMessage });
                }
            }
            else
            {
                return Json(new { status = false, message = sMessage }); //Error Occur in Credentials
            }

            ViewBag.BlockedbalanceCL = oblockedbalanceCL;
           return PartialView("_ReturnsBlockedData");
        }

        public ActionResult GetDateOptionValue(int iCompId, int dateoption)
        {
            try
            {
                // The accounting-year start comes back as an int-encoded date. IntToDate splits it
                // into the year, month and day that case 0 uses.
                int intStartdate = objBLGen.GetAccountingYear(iCompId);
                bool isdatechanged = true;
                string errormessage = "";
                int dom = 0, mon = 0, year = 0;
                DateTime FromdueDate = DateTime.Now;
                DateTime TodueDate = DateTime.Now;
                Date fdate = new BL_DateTime().IntToDate(intStartdate);
                year = fdate.Year;
                mon = fdate.Month;
                dom = fdate.Day;
                // A code outside 0 to 4 matches no case, so both dates stay at now and the reply
                // gives today as both from and to.
                switch (dateoption)
                {

                    // Only the start changes here, so the end stays at DateTime.Now, and its time
                    // part is dropped by the string round trip below.
                    case 0:   // Date range - return accounting year start and today
                        FromdueDate = new DateTime(year, mon, dom);
                        break;
                    case 1:  //  Current month - return Current month from and to date
                        DateTime currentmonth = DateTime.Now;
                        var cmonth = new DateTime(currentmonth.Year, currentmonth.Month, 1);
                        // Day 1 of next month minus one day gives the month's last day. For
                        // example, month 2 of a leap year gives day 1 of month 3 and then day 29.
                        var lstday = cmonth.AddMonths(1).AddDays(-1);
                        FromdueDate = cmonth;
                        TodueDate = lstday;

                        break;
                    case 2:  //  Today - return todays as from and to date
                        DateTime today = DateTime.Now;
                        DateTime todayDate = new DateTime(today.Year, today.Month, today.Day);
                        FromdueDate = todayDate;
                        TodueDate = todayDate;
                        break;
                    case 3:  // Current Year - return start and end date as current year 
                        DateTime currentfinyear = DateTime.Now;
                        var cfinyear = new DateTime(currentfinyear.Year, 1, 1);
                        var lfinyear = new DateTime(currentfinyear.Year, 12, 31);
                        FromdueDate = cfinyear;
                        TodueDate = lfinyear;

                        break;
                    case 4:  // Current Quarter - return current quarter as formdate and todate 

                        DateTime currentquarter = DateTime.Now;
                        int currentMonth = currentquarter.Month;
                        // Integer division maps a month to its calendar quarter's first month.
                        // Month 5 gives (4/3)*3+1 = 4, and month 12 gives (11/3)*3+1 = 10.
                        var firstMonth = (currentMonth - 1) / 3 * 3 + 1;
                        DateTime quarternamefirstmonth = new DateTime(currentquarter.Year, firstMonth, 1);
                        DateTime quarternamelastMonth = quarternamefirstmonth.AddMonths(3).AddDays(-1);
                        FromdueDate = quarternamefirstmonth;
                        TodueDate = quarternamelastMonth;

                        break;

                }

                // Each DateTime is written as dd/MM/yyyy, encoded to the BL_DateTime int form and
                // decoded back. The result is then formatted again as dd/MM/yyyy for the JSON
                // reply.
                int fromdate = new BL_DateTime().StringToIntDate(FromdueDate.ToString("dd/MM/yyyy"));
                Date dfromdt = new BL_DateTime().IntToDate(fromdate);

                int todate = new BL_DateTime().StringToIntDate(TodueDate.ToString("dd/MM/yyyy"));
                Date dtodt = new BL_DateTime().IntToDate(todate);
                return Json(new { status = isdatechanged, message = errormessage, fromdt = dfromdt.ToString("dd/MM/yyyy"), todt = dtodt.ToString("dd/MM/yyyy") });
            }
            catch (Exception ex)
            {
                // Any exception returns status false with the exception text, such as an
                // accounting-year date that new DateTime rejects.
                return Json(new { status = false, message = ex.Message });
            }
        }

        /// <summary>
        /// The option values must match the case labels in GetDateOptionValue, which reads the
        /// chosen value as dateoption.
        /// </summary>
        private List<SelectListItem> BindDateOptions()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            items.Add(new SelectListItem { Text = "Date Range", Value = "0" });
            items.Add(new SelectListItem { Text = "Current Month", Value = "1" });
            items.Add(new SelectListItem { Text = "Today", Value = "2" });
            items.Add(new SelectListItem { Text = "Current Year", Value = "3" });
            items.Add(new SelectListItem { Text = "Current Quarter", Value = "4" });

            return items;
        }

        /// <summary>
        /// Two output choices are offered, with the string values "1" for Screen and "2" for Excel.
        /// </summary>
        private List<SelectListItem> BindOutput()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            items.Add(new SelectListItem { Text = "Screen", Value = "1" });
            items.Add(new SelectListItem { Text = "Excel", Value = "2" });

            return items;
        }
    }
}
