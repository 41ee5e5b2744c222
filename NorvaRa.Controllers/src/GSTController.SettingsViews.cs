/*
 * Builds the preferences partial view for one company, choosing the view by id. An id of 0
 * redirects to the PreferenceSettings action. An id of 1 renders the general settings from the
 * lyte preferences, with a logo and a basic-version flag. Any other id is treated as a voucher
 * type. It is looked up among the invoice-validation sections, or accepted from a fixed list, and
 * renders invoice settings with custom fields, email and SMS templates and voucher settings passed
 * through ViewBag. The controller fields objBlWGen, objBLPreferences and strError are state shared
 * with the other actions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IxlaBex.GST.BL;

using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// to bind pereference views
        /// </summary>
        public ActionResult LoadSettingsview(int id, int iCompanyID, string sSessionId, string sEnableSMS, string sVoucherName)
        {
            // The year id is computed before id is checked, so it is fetched even when the request
            // only redirects.
            int iFinYearID = FConvert.GetYearId(iCompanyID);
            if (id != 0)
            {
                // Session values are written only for a non-zero id; a blank sSessionId leaves any
                // earlier stored session id in place.
                Session["CompanyId"] = iCompanyID;
                if (!string.IsNullOrWhiteSpace(sSessionId))
                {
                    Session["sSessionId"] = sSessionId;
                }
                if (id == 1)
                {
                    // CheckBasicVersion becomes "True" only when the product version is 0; missing
                    // user details give "False".
                    BLGeneralW.UserVesrsionDetails UserDetails = objBlWGen.GET_ProductVersion_GSTIN(iCompanyID);
                    if (UserDetails != null)
                    {
                        if (UserDetails.iProductVersion == 0)
                        {
                            ViewBag.CheckBasicVersion = "True";
                        }
                        else
                        {
                            ViewBag.CheckBasicVersion = "False";
                        }
                        // In the general branch the batch and negative-stock check runs only when
                        // version details were found.
                        CheckBatches_NegitiveStock(iCompanyID);
                    }
                    else
                    {
                        ViewBag.CheckBasicVersion = "False";
                    }
                    string Logo = GetCompanyLogo(iCompanyID);
                    if (!string.IsNullOrWhiteSpace(Logo))
                    {
                        // The base64 logo gets a PNG data-URI prefix so the view can embed it
                        // directly; a blank logo leaves LogoData unset.
                        ViewBag.LogoData = "data:image/png;base64," + Logo;
                    }
                    int iUID = 0;
                    // iUID is filled by reference but is not used after this call.
                    EnableLytepreferences objLytePreference = objBLPreferences.GETLytePreferences(iCompanyID, iFinYearID, ref iUID);
                    BindF8Masters(iCompanyID);
                    return PartialView("_General", objLytePreference);
                }
                else
                {
                    // These defaults are set first, so the invoice view always receives a value
                    // even when no e-invoice record exists.
                    ViewBag.eInvoiceFlds = "False";
                    ViewBag.sEnableSMS = sEnableSMS;

                    BLGeneralW.UserVesrsionDetails UserDetails = objBlWGen.GET_ProductVersion_GSTIN(iCompanyID);
                    if (UserDetails != null)
                    {
                        if (UserDetails.iProductVersion == 0)
                        {
                            ViewBag.CheckBasicVersion = "True";
                        }
                        else
                        {
                            ViewBag.CheckBasicVersion = "False";
                        }
                    }
                    else
                    {
                        ViewBag.CheckBasicVersion = "False";
                    }

                    DradeVel.BL.BLPreferences bLPreferences = new DradeVel.BL.BLPreferences();
                    // The error text comes back through strError and is cleared right after, so
                    // the e-invoice call starts with an empty error.
                    List<VoucherMapping> Voucher_list = bLPreferences.GetSectionsDataforInvoiceValidation(iCompanyID, ref strError);
                    // Only sections whose iVoucherType equals id are kept, and only the first
                    // match drives the view.
                    List<VoucherMapping> LstSections = Voucher_list.Where<VoucherMapping>(x => x.iVoucherType == id).ToList();
                    strError = string.Empty;
                    GSTEInvoice EInvoice = bLPreferences.GetEInvoiceDetails(iCompanyID, ref strError);
                    // eInvoiceFlds turns "True" only when an e-invoice record exists with a
                    // positive id.
                    if (EInvoice != null && EInvoice.iEInvoiceId > 0)
                    {
                        if (EInvoice.iEInvoiceId > 0)
                        {
                            ViewBag.eInvoiceFlds = "True";
                        }
                    }
                    if (LstSections.Count > 0)
                    {
                        PreferenceVM preferenceVM = new PreferenceVM();
                        List<GSTVoucherFields> VoucherFieldsLst = new List<GSTVoucherFields>();
                        // TCVisible is set only for iVType 1 to 4; for other types it stays unset.
                        if (LstSections[0].iVType == 1 || LstSections[0].iVType == 2 || LstSections[0].iVType == 3 || LstSections[0].iVType == 4)
                        {
                            ViewBag.TCVisible = "Show";
                        }
                        VoucherFieldsLst = preferenceVM.Get_cGST_VoucherCustomfields(iCompanyID, LstSections[0].iVoucherType, iFinYearID);
                        ViewBag.EmailTemplateLst = preferenceVM.GetEmailTemplateByVType(iCompanyID, LstSections[0].iVoucherType, iFinYearID);
                        ViewBag.SMSTemplateLst = preferenceVM.GetSMSTemplate(iCompanyID);
                        ViewBag.iVoucherType = LstSections[0].iVoucherType;
                        ViewBag.sVoucherName = LstSections[0].sVoucherName;
                        GSTVoucherSettings gSTVoucherSettings = preferenceVM.GETGSTVoucherSettings(iCompanyID, iFinYearID, LstSections[0].iVoucherType);
                        // When the voucher has no SMS URL of its own, the company's top-level SMS
                        // URL for the year is used.
                        if (string.IsNullOrWhiteSpace(gSTVoucherSettings.sSMSUrl))
                        {
                            gSTVoucherSettings.sSMSUrl = preferenceVM.GETGSTTopSMSUrl(iCompanyID, iFinYearID);
                        }
                        ViewBag.GSTVoucherSettings = gSTVoucherSettings;
                        return PartialView("_InvoiceSettings", VoucherFieldsLst);
                    }
                    else if (id == 4608 || id == 4864 || id == 4099 || id == 3842 || id == 8704)
                    {
                        // When no section matches, the listed ids still get the invoice settings
                        // view. They use id itself as the voucher type, so 4608 loads the fields,
                        // templates and settings for type 4608.
                        PreferenceVM preferenceVM = new PreferenceVM();
                        List<GSTVoucherFields> VoucherFieldsLst = new List<GSTVoucherFields>();
                        VoucherFieldsLst = preferenceVM.Get_cGST_VoucherCustomfields(iCompanyID, id, iFinYearID);
                        ViewBag.EmailTemplateLst = preferenceVM.GetEmailTemplateByVType(iCompanyID, id, iFinYearID);
                        ViewBag.SMSTemplateLst = preferenceVM.GetSMSTemplate(iCompanyID);
                        ViewBag.iVoucherType = id;
                        // The name comes from the caller because no section row exists to supply
                        // it.
                        ViewBag.sVoucherName = sVoucherName;
                        GSTVoucherSettings gSTVoucherSettings = preferenceVM.GETGSTVoucherSettings(iCompanyID, iFinYearID, id);
                        if (string.IsNullOrWhiteSpace(gSTVoucherSettings.sSMSUrl))
                        {
                            gSTVoucherSettings.sSMSUrl = preferenceVM.GETGSTTopSMSUrl(iCompanyID, iFinYearID);
                        }
                        ViewBag.GSTVoucherSettings = gSTVoucherSettings;
                        return PartialView("_InvoiceSettings", VoucherFieldsLst);
                    }
                    else
                    {
                        // Any other unmatched id returns plain text instead of a view.
                        return Content("Menu not found");
                    }
                }

            }
            else
            {
                // An id of 0 skips all loading and session writes and sends the browser to the
                // preferences page.
                return RedirectToAction("PreferenceSettings", "GST");
            }

        }
    }
}
