/*
 * Builds the data for a company's bulk e-way bill page and passes all of it to the view through
 * ViewBag. It first loads the company preferences and then uses them to set the version flags and
 * the multi-entity lookup. It then picks customers or sub ledgers for the party list and fills the
 * voucher types. Last, it flags online mode from the e-way bill setup and adds fixed reason lists
 * for the update, cancel and extension dropdowns.
 */
#region usings

using BarcodeLib;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Spreadsheet;
using DotNet.Highcharts;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using PagedList;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;

#endregion

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region BulkEwayBill

        /// <summary>
        /// Every lookup below is scoped to iCompId, and some also use the current year from
        /// GetiYearID.
        /// </summary>
        public ActionResult BulkEwayBill(int iCompId)
        {
            string sHost = GetValueofFocusHostName();
            // The view gets the host name joined with the transaction option-control path as a
            // single URL.
            ViewBag.sFocusHostName = sHost + "/Transactions/TransData/GetOptionControlData";
            // Zero means no multi-entity tag, and it is replaced by objPref.iTag only when a tag
            // is configured.
            ViewBag.iMasterTypeId = 0;

            string sCusTableName = ""; string sMasterName = "";
            // objPref is stored at class level, and its iTag and iCDId values drive the
            // multi-entity branch below and the IsFocusX check.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, DradeVel.BL.GetiYearID.iYearID, ref strError);
            if (objPref.iTag > 0)
                ViewBag.Multientity = "Show";

            // Convert.ToBoolean returns false for a missing session value, so an unset session
            // falls into the Focusweb branch.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
                ViewBag.Version = "Lyte";
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }

            // The multi-entity list is loaded only when both iCDId and iTag are positive;
            // otherwise a single blank entry with id 0 is supplied so the view still has data to
            // bind.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                int iYearID = DradeVel.BL.GetiYearID.iYearID;
                List<TagDetails> lstMulentity = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (lstMulentity != null)
                {
                    // Only the first tag record supplies the table and master name; with no
                    // records, sCusTableName stays empty when passed to GetMultientitydata.
                    if (lstMulentity.Count() > 0)
                    {
                        sCusTableName = lstMulentity[0].TableName;
                        sMasterName = lstMulentity[0].MasterName;
                    }
                }

                ViewBag.iMasterTypeId = objPref.iTag;
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, sCusTableName);
                ViewBag.lbtmultientity = sMasterName;
            }
            else
            {
                clscorProducts obj = new clscorProducts();
                obj.productinfo = new List<clscorProducts>() {  new clscorProducts { iMasterId = 0, sName = "" }
                                                            };

                ViewBag.Multientitydata = obj;
                ViewBag.lbtmultientity = "Multientity";
            }

            bool bSubLedger = false;
            ViewBag.AcctSubLedger = "Customer";
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
                ViewBag.Version = "Lyte";
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            // With sub ledgers enabled, the label becomes "Sub Ledger", or the Delivery_Address
            // master's name if that name is non-blank and different, and GetCustomerData is asked
            // for sub-ledger data.
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = string.Empty;
                ClsTriggersW objClsTriggers = new ClsTriggersW();
                bSubLedger = true;
                ViewBag.AcctSubLedger = "Sub Ledger";
                string sControlName = objClsTriggers.GetMasterName(iCompId, (int)MasterType.Delivery_Address, ref strError);
                if (!string.IsNullOrWhiteSpace(sControlName) && sControlName != "Sub Ledger")
                    ViewBag.AcctSubLedger = sControlName;
            }

            ViewBag.CustomerList = objBlWGen.GetCustomerData(bSubLedger);
            List<IDName> objVList = new List<IDName>();
            objVList.Add(new IDName { ID = 0, Name = "" });
            // The voucher list is whatever GetGSTRVTypes returns for the "Ewaybill" filter.
            objVList = objBLPreferences.GetGSTRVTypes(iCompId, "Ewaybill", ref strError);
            ViewBag.VoucherList = objVList;

            bool bIsOnline = false;
            GSTEWayBill objGSTEWayBill = new GSTEWayBill();
            // A null result is replaced by an empty GSTEWayBill, which leaves bIsOnline false.
            objGSTEWayBill = objBLPreferences.GetEWayBill(iCompId, ref strError);
            if (objGSTEWayBill == null)
            {
                objGSTEWayBill = new GSTEWayBill();
            }
            else
            {
                if (objGSTEWayBill.iEWId > 0)
                {
                    // Online mode is set only for a saved setup (iEWId above 0) whose iSendMsgType
                    // is 2; any other value means offline.
                    bIsOnline = objGSTEWayBill.iSendMsgType == 2 ? true : false;
                }
            }
            ViewBag.EWBOnline = bIsOnline;

            // Each reason list starts with a blank entry with ID 0 so the dropdown can show no
            // selection.
            List<IDName> lstReasonU = new List<IDName>();
            lstReasonU.Add(new IDName { ID = 0, Name = "" });
            lstReasonU.Add(new IDName { ID = 1, Name = "Due to Break Down" });
            lstReasonU.Add(new IDName { ID = 2, Name = "Due to Transshipment" });
            lstReasonU.Add(new IDName { ID = 3, Name = "Others" });
            lstReasonU.Add(new IDName { ID = 4, Name = "First Time" });
            ViewBag.lstReasonU = lstReasonU;

            List<IDName> lstReasonC = new List<IDName>();
            lstReasonC.Add(new IDName { ID = 0, Name = "" });
            lstReasonC.Add(new IDName { ID = 1, Name = "Duplicate" });
            lstReasonC.Add(new IDName { ID = 2, Name = "Order Cancelled" });
            lstReasonC.Add(new IDName { ID = 3, Name = "Data Entry mistake" });
            lstReasonC.Add(new IDName { ID = 4, Name = "Others" });
            ViewBag.lstReasonC = lstReasonC;

            // IDs here are not in sequence (1, 2, 5, 4, 99), so each reason is identified by its
            // ID and not by its position in the list.
            List<IDName> lstReasonE = new List<IDName>();
            lstReasonE.Add(new IDName { ID = 0, Name = "" });
            lstReasonE.Add(new IDName { ID = 1, Name = "Natural Calamity" });
            lstReasonE.Add(new IDName { ID = 2, Name = "Law and Order Situation" });
            lstReasonE.Add(new IDName { ID = 5, Name = "Accident" });
            lstReasonE.Add(new IDName { ID = 4, Name = "Transshipment" });
            lstReasonE.Add(new IDName { ID = 99, Name = "Others" });
            ViewBag.lstReasonE = lstReasonE;

            return View();
        }

        #endregion
    }
}
