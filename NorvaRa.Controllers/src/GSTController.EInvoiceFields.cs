using System.Collections.Generic;
using System.Web.Mvc;
using DradeVel.DataStructs;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// GSTController's fields that pieces PreferenceSave (the preferences save) and EInvoiceFieldsMapping (the e-invoice field mapping) use and no
    /// piece declares; the desktop's e-invoice mapping window (015's wndEInvoiceFieldsMapping) declares the same.
    /// </summary>
    public partial class GSTController : Controller
    {
        // The e-invoice fields of the voucher being mapped (BLEInvoice.GetEInvoiceFields).
        List<EInvoiceMapping> lstEInvoiceFields = new List<EInvoiceMapping>();

        // The company's e-invoice preferences (BLPreferences.GetEInvoiceDetails).
        GSTEInvoice _EInvoicePref = new GSTEInvoice();

        // The company's GST preferences (BLPreferences.GetPreferencesDetails).
        GSTPreferences _GSTPref = new GSTPreferences();
    }
}
