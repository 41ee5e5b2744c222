/*
 * Builds the GSTR1 page for one company by filling ViewBag with the flags, entity, voucher-type,
 * customer-account and product data the view reads, then rendering it. The company's preferences
 * for the current year are loaded into objPref first, and the later branches (returns credentials,
 * multi-entity, voucher filtering) all read that object. The Session key "bValreNix_Version" picks
 * between the two version branches, and "GSTAPI" is written on every successful call. Any
 * exception is logged and null is returned instead of a view.
 */
using DotNet.Highcharts;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using IxlaBex.GST.BL;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.SqlClient;
using Focus.GSTN.API;
using System.IO.Compression;
using Newtonsoft.Json.Schema;
using QRCoder;
using Newtonsoft.Json.Converters;
using BarcodeLib;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GSTR1
        [HttpGet]
        public ActionResult GSTR1(int iCompId, bool bQcondition)
        {
            try
            {
                string FocusHostName = GetValueofFocusHostName();
                ViewBag.sFocusHostName = FocusHostName + "/Transactions/TransData/GetOptionControlData";
                ViewBag.iMasterTypeId = 0;

                // This stays false unless sub-ledgers are enabled for GST, and it is later passed
                // to GetCustomerAccounts.
                var Qcondition = false;
                #region GSTR1 API Integration

                // Nothing below reassigns this, so it is the value stored in Session["GSTAPI"].
                var Loadgstapi = "Disable";
                ViewBag.EnableReturnsAPI = false;
                ViewBag.FileGSTR1API = false;
                ViewBag.SubLedger = "";


                // Preferences are loaded for the current year, and everything from here on reads
                // this objPref, including the entity tag.
                objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
                // The returns API is offered only when the global switch is on and at least one
                // credential exists for this company and entity tag; with zero credentials
                // ViewBag.EnableReturnsAPI stays false.
                if (Focus.GSTN.API.GSTNConstants.GSTReturnsAPIEnable)
                {
                    var Credentials = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                    if (Credentials.Count > 0)
                    {
                        ViewBag.EnableReturnsAPI = true;
                    }

                }

                Session["GSTAPI"] = Loadgstapi;
                var strTagTable = string.Empty;
                var GroupName = string.Empty;

                #endregion
                ViewBag.iCompId = iCompId;
                if (objPref.iTag > 0)
                {
                    ViewBag.Multientity = "Show";
                }
                // Convert.ToBoolean on a missing (null) session value yields false, so a session
                // without the key takes the Focusweb branch.
                if (Convert.ToBoolean(Session["bValreNix_Version"]))
                {
                    ViewBag.Version = "Lyte";
                }
                else
                {
                    ViewBag.Version = "Focusweb";
                    ViewBag.isFocusX = IsFocusX(objPref);
                }
                if (bQcondition == true)
                {
                    ViewBag.Querterly = "hide";
                }
                else
                {
                    ViewBag.Querterly = "show";
                }

                // The label defaults to "Sub Ledger" and is replaced only by a non-blank master
                // name that differs from that default.
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                {
                    strError = string.Empty;
                    ClsTriggersW ObjTrigger = new ClsTriggersW();
                    Qcondition = true;
                    ViewBag.SubLedger = "Sub Ledger";
                    string sSubLedgerVal = ObjTrigger.GetMasterName(iCompId, (int)DradeVel.Suggestions.ECompSuggestion.eCloseSubledgerlist, ref strError);
                    if (!string.IsNullOrWhiteSpace(sSubLedgerVal) && sSubLedgerVal != "Sub Ledger")
                        ViewBag.SubLedger = sSubLedgerVal;
                }

                int iYearid = GetiYearID.iYearID;

                // Multi-entity mode needs both iCDId and iTag to be positive. Only the first tag
                // row supplies the table and group name; with no rows strTagTable stays empty and
                // is still passed to GetMultientitydata.
                if (objPref.iCDId > 0 && objPref.iTag > 0)
                {
                    ViewBag.iMasterTypeId = objPref.iTag;
                    List<TagDetails> ObjData = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                    if (ObjData != null)
                    {
                        if (ObjData.Count() > 0)
                        {
                            strTagTable = ObjData[0].TableName;
                            GroupName = ObjData[0].MasterName;
                        }
                    }
                    ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, strTagTable);
                    var strForm = "GSTR1";
                    List<IDName> vtype = objBLPreferences.GetGSTRVTypes(iCompId, strForm, ref strError);
                    ViewBag.Vouchertype = vtype;
                    ViewBag.lbtmultientity = GroupName;
                    // Multi-entity mode always hides the quarterly option, overriding the earlier
                    // bQcondition choice.
                    ViewBag.Querterly = "hide";
                }
                else
                {

                    // Without multi-entity, the view gets a single placeholder entity with id 0
                    // and an empty name.
                    clscorProducts objMultiEntityData = new clscorProducts();
                    objMultiEntityData.productinfo = new List<clscorProducts>();
                    objMultiEntityData.productinfo.Add(new clscorProducts() { iMasterId = 0, sName = "" });
                    ViewBag.Multientitydata = objMultiEntityData;
                    var strForm = "GSTR1";
                    List<IDName> vtype = objBLPreferences.GetGSTRVTypes(iCompId, strForm, ref strError);
                    // In the Lyte version, voucher type 4609 is dropped only when a
                    // product-version record exists and its iProductVersion is 0; a null record or
                    // any other version keeps the full list.
                    if (Session["bValreNix_Version"] != null && Convert.ToBoolean(Session["bValreNix_Version"]))
                    {
                        var BlproductVersion = objBlWGen.GET_ProductVersion_GSTIN(iCompId);
                        if (BlproductVersion != null)
                        {
                            if (BlproductVersion.iProductVersion == 0)
                            {
                                ViewBag.Vouchertype = (from x in vtype where x.ID != 4609 select x).ToList();
                            }
                            else
                            {
                                ViewBag.Vouchertype = vtype;
                            }
                        }
                        else
                        {
                            ViewBag.Vouchertype = vtype;
                        }
                    }
                    else
                    {
                        ViewBag.Vouchertype = vtype;
                    }
                    ViewBag.lbtmultientity = "Multientity";
                }

                // fnlstgstr1 is handed to the view as it stands; this action does not fill it.
                ViewBag.GSTR1FocusData = fnlstgstr1;
                ViewBag.GetAccountToPost = objBlWGen.GetCustomerAccounts(iCompId, Qcondition);
                ViewBag.GetProduct = objBlWGen.GetProducts(iCompId);
                // The view's e-invoice option is set only when a positive e-invoice id comes back;
                // otherwise ViewBag.EInvEnable is left unset.
                DradeVel.DataStructs.GSTEInvoice EInvoiceData = objBLPreferences.GetEInvoiceDetails(iCompId, ref strError);

                if (EInvoiceData.iEInvoiceId > 0)
                {
                    ViewBag.EInvEnable = true;
                }
                return View();
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, prefixed with the time and action name,
                // and the action returns null rather than a view.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]: GSTR1" + ex.Message);
                return null;
            }
        }
        #endregion
    }
}
