/*
 * Reads inventory settings and manages database triggers for a company. CheckBatches_NegitiveStock
 * sets three ViewBag entries, EnableLytePref, BatchEnable and CheckNegitiveEnable. It draws them
 * from the product version, the Lyte preferences and, for non-zero product versions, two
 * preference lookups on the Focus8 web API sent with the user's session id. The two trigger
 * actions are separate JSON endpoints: one reports TriggersCount for the company, and the other
 * runs DeleteTriggers.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using IxlaBex.GST.BL;
using System;
using System.Net;
using System.Web;
using System.Web.Mvc;
using DradeVel.UI;
using Newtonsoft.Json;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Nothing is returned; results exist only in ViewBag, so they reach a view only when this
        /// controller instance renders one in the same request.
        /// </summary>
        public void CheckBatches_NegitiveStock(int CompId)
        {
            try
            {
                int iReturn = 0;
                IxlaBex.GST.BL.BLGeneralW.UserVesrsionDetails vcode = objBlWGen.GET_ProductVersion_GSTIN(CompId);
                // If no version details come back, no ViewBag entry is set at all.
                if (vcode != null)
                {
                    int YearId = FConvert.GetYearId(CompId);

                    // Product version 0 never calls the web API. Both flags stay 0, and only the
                    // Lyte preferences are exposed, or a default object when iReturn is not
                    // positive.
                    if (vcode.iProductVersion == 0)
                    {
                        DradeVel.DataStructs.EnableLytepreferences l_EnableLyteJareSetup = new DradeVel.DataStructs.EnableLytepreferences();
                        l_EnableLyteJareSetup = objBLPreferences.GETLytePreferences(CompId, YearId, ref iReturn);
                        // iReturn is filled by ref, and a positive value means Lyte preferences
                        // were found.
                        if (iReturn > 0)
                        {
                            ViewBag.EnableLytePref = l_EnableLyteJareSetup;
                            ViewBag.BatchEnable = 0;
                            ViewBag.CheckNegitiveEnable = 0;
                        }
                        else
                        {
                            ViewBag.EnableLytePref = new EnableLytepreferences();
                            ViewBag.BatchEnable = 0;
                            ViewBag.CheckNegitiveEnable = 0;
                        }
                    }
                    else
                    {
                        DradeVel.DataStructs.EnableLytepreferences l_EnableLyteJareSetup = new DradeVel.DataStructs.EnableLytepreferences();
                        l_EnableLyteJareSetup = objBLPreferences.GETLytePreferences(CompId, YearId, ref iReturn);
                        if (iReturn > 0)
                        {
                            ViewBag.EnableLytePref = l_EnableLyteJareSetup;
                            ViewBag.BatchEnable = 0;
                            ViewBag.CheckNegitiveEnable = 0;
                            // One WebClient serves both lookups, so the fsessionid header added
                            // once is sent with each request.
                            using (WebClient wc = new WebClient())
                            {
                                int data = 0;
                                string FocusApiBaseURL = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");
                                string sSessionId = Convert.ToString((Session["sSessionId"]));
                                wc.Headers.Add("fsessionid", sSessionId);

                                //Inventry BatchNumber
                                var url = FocusApiBaseURL + "/utility/preferences/InventoryBatchNumber/0";
                                // ServicePointManager settings are static and apply to every
                                // outgoing connection in the application domain, not just this
                                // client.
                                ServicePointManager.Expect100Continue = true;
                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                // DownloadString throws WebException on a failed request. The
                                // outer catch logs it and the 0 defaults set above remain; if the
                                // batch call fails, the negative-stock lookup is skipped.
                                var result = wc.DownloadString(url);
                                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                                IxlaBex.GST.BL.BLGeneralW.ResultRootObject strBatch = ser.Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(result);
                                if (strBatch != null)
                                {
                                    if (strBatch.data != null && strBatch.data.Count > 0)
                                    {
                                        // Convert.ToInt16 throws for non-numeric text, which
                                        // likewise ends in the outer catch.
                                        data = Convert.ToInt16(strBatch.data[0].Value);
                                    }

                                    // Batch mode from the API (1) combined with the Lyte bBatch
                                    // flag gives 2 when GETCount_FAVouchers reports vouchers for
                                    // the year, and 1 otherwise. Example: Value 1, bBatch true and
                                    // a count of 3 gives 2; a count of 0 gives 1.
                                    if (data == 1 && l_EnableLyteJareSetup.bBatch)
                                    {
                                        int vcvalue = objBlWGen.GETCount_FAVouchers(YearId);
                                        if (vcvalue > 0)
                                        {
                                            ViewBag.BatchEnable = 2;
                                        }
                                        else
                                        {
                                            ViewBag.BatchEnable = 1;
                                        }
                                    }
                                    else if (strBatch.data != null && strBatch.data.Count > 0)
                                    {
                                        // Otherwise the API Value is stored as returned, not
                                        // converted to a number as above.
                                        ViewBag.BatchEnable = strBatch.data[0].Value;
                                    }
                                }

                                //Inventory Negitive Stock
                                var urlNegativeStock = FocusApiBaseURL + "/utility/preferences/Inventory/1";
                                ServicePointManager.Expect100Continue = true;
                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                var resultNegativeStock = wc.DownloadString(urlNegativeStock);
                                var serNegativeStock = new System.Web.Script.Serialization.JavaScriptSerializer();
                                IxlaBex.GST.BL.BLGeneralW.ResultRootObject strNegitive = serNegativeStock.Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(resultNegativeStock);
                                if (strNegitive != null)
                                {
                                    if (strNegitive.data != null && strNegitive.data.Count > 0)
                                    {
                                        // CheckNegitiveEnable likewise holds the first item's
                                        // Value as returned; an empty data list keeps 0.
                                        ViewBag.CheckNegitiveEnable = strNegitive.data[0].Value;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When no Lyte preferences are found, the returned object is still
                            // exposed. Both API values are then copied as returned, without the
                            // voucher-count check.
                            ViewBag.EnableLytePref = l_EnableLyteJareSetup;
                            ViewBag.BatchEnable = 0;
                            ViewBag.CheckNegitiveEnable = 0;
                            using (WebClient wc = new WebClient())
                            {
                                string FocusApiBaseURL = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");
                                string sSessionId = Convert.ToString((Session["sSessionId"]));
                                wc.Headers.Add("fsessionid", sSessionId);

                                //Inventry BatchNumber
                                var url = FocusApiBaseURL + "/utility/preferences/InventoryBatchNumber/0";
                                ServicePointManager.Expect100Continue = true;
                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                var result = wc.DownloadString(url);
                                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                                IxlaBex.GST.BL.BLGeneralW.ResultRootObject strBatch = ser.Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(result);
                                if (strBatch != null)
                                {
                                    if (strBatch.data != null && strBatch.data.Count > 0)
                                    {
                                        ViewBag.BatchEnable = strBatch.data[0].Value;
                                    }
                                }

                                //Inventory Negitive Stock
                                var urlNegativeStock = FocusApiBaseURL + "/utility/preferences/Inventory/1";
                                ServicePointManager.Expect100Continue = true;
                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                var resultNegativeStock = wc.DownloadString(urlNegativeStock);
                                var serNegativeStock = new System.Web.Script.Serialization.JavaScriptSerializer();
                                IxlaBex.GST.BL.BLGeneralW.ResultRootObject strNegitive = serNegativeStock.Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(resultNegativeStock);
                                if (strNegitive != null)
                                {
                                    if (strNegitive.data != null && strNegitive.data.Count > 0)
                                    {
                                        ViewBag.CheckNegitiveEnable = strNegitive.data[0].Value;
                                    }
                                }
                            }

                        }
                    }
                }
            }

            catch (Exception ex)
            {
                FConvert.LogFile("Focus8WGSTWUI.log", DateTime.Now.ToString() + " [GST Controller] CheckBatches_NegitiveStock :" + ex.Message);
            }
        }

        [HttpPost]
        public ActionResult DeleteClientServerTriggers(int CompanyId)
        {
            try
            {
                DradeVel.BL.UpdateDatabase objBLD1 = new DradeVel.BL.UpdateDatabase();
                // This action only reads TriggersCount; deletion is done by ConfirmDelete. An
                // exception returns a JSON object with Error and no Success field.
                var status = objBLD1.TriggersCount(CompanyId);
                if (status == true)
                {
                    return Json(new { Success = true });
                }
                else
                {
                    return Json(new { Success = false });
                }
            }
            catch (Exception ex)
            {
                return Json(new { Error = ex.Message.ToString() });
            }
        }

        [HttpPost]
        public ActionResult ConfirmDelete(int CompanyId)
        {
            string Msg = string.Empty;
            DradeVel.BL.UpdateDatabase objBLD = new DradeVel.BL.UpdateDatabase();
            try
            {
                // Success is true whenever DeleteTriggers returns without throwing; any exception
                // gives Success false with its message.
                objBLD.DeleteTriggers(CompanyId);
                return Json(new { Success = true });
            }
            catch (Exception ex)
            {
                return Json(new { Success = false, Error = ex.Message.ToString() });
            }
        }
    }
}
