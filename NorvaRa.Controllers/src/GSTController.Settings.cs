/*
 * Controller actions for GST settings and the e-invoice dashboard. SaveEnableMultientityMenu looks
 * up a menu by its type id and inserts a fixed set of action rows for profile 1 against that menu.
 * Dashboard resolves the company's year, GSTIN, version flags and CDID, then calls the taxpayer
 * check. The check's result decides whether the GSTIN is sent with the dashboard request. The
 * returned counts are turned into three Highcharts charts inside a ChartModel, and a
 * payment-gateway check sets the recharge flag. Both actions log exceptions to a file instead of
 * rethrowing, so callers never see a failure directly.
 */
using DotNet.Highcharts;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using Focus.Masters.BL;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using NorvaRa.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {

        //Masters
        #region Masters

        #region Preferences

        #region General Settings

        public void SaveEnableMultientityMenu(int CompId, int iTypeid)
        {
            // Any exception from the lookup or from an insert stops the remaining inserts. It is
            // written to NorvaRaUI.log under the tag SaveGeneralSettings, so search the log under
            // that name.
            try
            {
                int iStatus = 0; int iMenuid = 0;
                string SQL = string.Empty;
                // The same registry object serves the menu lookup and every insert, each run
                // against the company given by CompId. Errors come back through the class's
                // strError member.
                DradeVel.BL.BL_Registry BL_GST2CRM_Auth = new DradeVel.BL.BL_Registry();

                // A type id of 0 skips the lookup, leaving iMenuid at 0, so nothing is inserted.
                if (iTypeid != 0)
                {
                    string strSQL = "select iMenuId from mCore_Menu where iTypeId=" + iTypeid;
                    DataSet ds2 = BL_GST2CRM_Auth.GetData(strSQL, ref strError, CompId);
                    if (ds2 != null)
                    {
                        // Only the first matching row is used; if several menus share the type id,
                        // the rest are ignored.
                        if (ds2.Tables[0].Rows.Count > 0)
                        {
                            iMenuid = Convert.ToInt32(ds2.Tables[0].Rows[0]["iMenuId"]);
                        }
                    }
                }
                // Each statement adds one action id for profile 1 on this menu. That makes fifteen
                // rows in total, from 1–6, 58, 59, 61–63, 68, 69, 10117 and 10118. iStatus is
                // overwritten by every call and never checked, so a failed insert does not stop
                // the ones after it.
                if (iMenuid > 0)
                {
                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",1)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",2)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",3)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",4)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",5)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",6)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",58)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",59)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",61)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",62)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",63)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",68)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",69)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",10117)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);

                    SQL = "INSERT INTO mSec_ProfileDetails (iProfileId,iMenuId,iActionId) VALUES(1," + iMenuid + ",10118)";
                    iStatus = BL_GST2CRM_Auth.GetExecute(SQL, ref strError, CompId);
                }

            }
            catch (Exception e)
            {
                FConvert.LogFile("NorvaRaUI.log", (DateTime.Now + " [GSTController] SaveGeneralSettings: " + e.Message));
            }

        }
        #endregion //General Settings

        #endregion //Preferences

        public ActionResult EInvoiceDashBoard(int iCompId)
        {
            // The only thing the view receives is the company id; it gets no model.
            ViewBag.iCompId = iCompId;
            return View();
        }

        #region Filters
        #region Admin Company and Gallery
        /// <summary>
        /// Builds the dashboard model, leaving objChart empty if the service returns no data or
        /// anything throws. The view is still rendered, with whatever ViewBag values were set
        /// before the failure.
        /// </summary>
        public ActionResult Dashboard(int iCompId, long iFocusCDID)
        {
            ChartModel objChart = new ChartModel();
            try
            {
                ViewBag.iCompId = iCompId;

                string strPrefError = string.Empty;
                Focus.GSTN.API.Clients.EWayBill objclient = new Focus.GSTN.API.Clients.EWayBill();
                string EndUrl = Focus.GSTN.API.GSTNConstants.EInvoiceDashboardURL;
                bool bValreNix_Version = false;
                // The company code is looked up with iCompId minus the year id. For example, if
                // GetYearId returned 3 for iCompId 103, the code would come from id 100.
                int iYearId = FConvert.GetYearId(iCompId);
                string sGSTINNo = string.Empty;
                sGSTINNo = FConvert.CompanyCodeFromId(iCompId - iYearId);
                // Preferences are loaded first because IsFocusX needs them in both branches below.
                GSTPreferences objPref = objBLPreferences.GetPreferencesDetails(iCompId, iYearId, ref strPrefError);
                // isLyte is set only when the session key exists, and isFocusX only when the
                // session flag is false or absent.
                if (Session["bValreNix_Version"] != null)
                {
                    bValreNix_Version = Convert.ToBoolean(Session["bValreNix_Version"]);
                    ViewBag.isLyte = bValreNix_Version;
                    if(bValreNix_Version == true)
                        ViewBag.Version = "Lyte";
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }
                        
                }
                else
                {
                    ViewBag.Version = "Focusweb";
                    ViewBag.isFocusX = IsFocusX(objPref);
                }

                // A CDID of 0 means the caller gave none. The session value is used first, and
                // otherwise one is fetched using the version flag resolved above, so that flag
                // must be set before this point.
                if (iFocusCDID == 0)
                {
                    if (Session["CDID"] != null)
                    {

                        iFocusCDID = Convert.ToInt64(Session["CDID"].ToString());
                    }
                    else
                    {
                        iFocusCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(bValreNix_Version));
                    }
                }

                Focus.GSTN.API.Clients.EWayBill API_CLient = new Focus.GSTN.API.Clients.EWayBill();
                Focus.GSTN.API.Models.EWayBill.CheckTaxpayer objCheckTaxpayer = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
                objCheckTaxpayer.iCDIDNo = iFocusCDID;
                objCheckTaxpayer.sGSTINNo = sGSTINNo;
                string CEn = Focus.GSTN.API.GSTNConstants.Check_TaxpayerURL;
                // The check request carries the resolved CDID and GSTIN, with iCheckEnable fixed
                // at 5.
                objCheckTaxpayer.iCheckEnable = 5;
                Focus.GSTN.API.Models.EWayBill.FResult objStatus = API_CLient.Check_Taxpayer(CEn, objCheckTaxpayer);

                // A status of -1 or 0 marks the company as not SaaS and clears the GSTIN. The
                // dashboard request below is then sent with an empty GSTIN instead of the company
                // code.
                if (objStatus.iStatus == -1 || objStatus.iStatus == 0)
                {
                    ViewBag.IsSAAS = 0;
                    sGSTINNo = string.Empty;
                }
                else
                {
                    ViewBag.IsSAAS = 1;
                }

                Focus.GSTN.API.Models.EWayBill.FocusDashBoardData objInvDashData = objclient.GETEInvoiceDashboard(EndUrl, iFocusCDID, sGSTINNo);
                if (objInvDashData.data != null)
                {
                    // The "Nil" validity still fills every figure and chart below. It only adds
                    // the contact message on top.
                    if(objInvDashData.data.EInvoiceValidity== "Nil")
                    {
                        ViewBag.NoDataFound = "Please contact Northwind Support for enabling GST online integration feature for your GSTIN";
                    }
                    ViewBag.EInvoiceValidity = objInvDashData.data.EInvoiceValidity;
                    ViewBag.EinvoiceCredits = objInvDashData.data.EinvoiceCredits;
                    ViewBag.EinvoicesGenerated = objInvDashData.data.EinvoicesGenerated;
                    ViewBag.EinvoiceBalance = objInvDashData.data.EinvoiceBalance;
                    // When the service sends a null or blank label, the default "Generated" is
                    // used. The same label goes to the view and to the yearly consumption chart.
                    string label = "Generated";
                    if (!string.IsNullOrWhiteSpace(objInvDashData.data.GeneratedLabel))
                    {
                        label = objInvDashData.data.GeneratedLabel;
                    }
                    ViewBag.GeneratedLabel = label;
                    //Dashlet Chart 
                    DotNet.Highcharts.Highcharts Chart1 = EinvoiceGeneratedDashlet(objInvDashData.data.EinvoicesGenToday, objInvDashData.data.EinvoicesGenThisMonth, objInvDashData.data.EinvoicesGenCurrentFY);
                    DotNet.Highcharts.Highcharts Chart2 = EinvoiceCancelledDashlet(objInvDashData.data.EInvoiceCancelToday, objInvDashData.data.EInvoiceCancelThisMonth, objInvDashData.data.EInvoiceCancelCurrentFY);
                    
                    //consumption chart
                    DotNet.Highcharts.Highcharts Chart3 = EinvoiceConsumedYearly(objInvDashData.data.iLYEinvGen, objInvDashData.data.iLYEWBGen, objInvDashData.data.iLYCancel, objInvDashData.data.iCYEinvGen, objInvDashData.data.iCYEWBGen, objInvDashData.data.iCYCancel, label);

                    objChart.Chart1 = Chart1;
                    objChart.Chart2 = Chart2;
                    objChart.Chart3 = Chart3;
                }
                else
                    ViewBag.NoDataFound = "eInvoice error : " + objInvDashData.sMessage;

                // The flag starts at 0, so the view gets 0 whenever the gateway status is anything
                // but 1. It stays unset only if an earlier step threw.
                ViewBag.showRecharge = 0;
                Focus.GSTN.API.Models.EWayBill.FResult barechargechk = new Focus.GSTN.API.Clients.EWayBill().checkpaymentgateway();
                if (barechargechk.iStatus == 1)
                {
                    ViewBag.showRecharge = 1;
                }
            }
            catch (Exception e)
            {
                // This action logs to Focus8GSTWUI.log, not the NorvaRaUI.log used by
                // SaveEnableMultientityMenu.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] Dashboard : " + e.Message.ToString());
            }
            return View(objChart);
        }


        #endregion
        #endregion

        #endregion //Masters
    }// End Class GSTController

}// End namespace NorvaRa.Controllers
