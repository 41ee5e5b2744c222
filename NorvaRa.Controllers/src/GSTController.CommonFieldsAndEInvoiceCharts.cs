using System.Collections.Generic;
using System.Web.Mvc;
using DotNet.Highcharts;
using DradeVel.BL;
using DradeVel.DataStructs;
using DotNet.Highcharts.Options;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// The members of GSTController that its pieces use and no piece in the build holds: the
    /// common BL fields and the e-invoice dashboard's charts (the same figures the desktop
    /// dashboard draws).
    /// </summary>
    public partial class GSTController : Controller
    {
        // The controller's GST preferences and general BL objects and its last error text, which
        // most pieces use (piece OtherThanLiabilityPage declared them, as pieces GSTR1OfflinePage/
        // TagDropDownLogoAndUserLog/CashLedgerAPIData/LiabilitiesPage/ReturnsGSTR1Filing did without the
        // initialisers; they compile once, here, while those pieces wait; objPref and OtherThanLiabilityPage's
        // objBlWGen likewise).
        BLPreferences objBLPreferences = new BLPreferences();
        BL_General objBLGen = new BL_General();
        string strError = string.Empty;

        // The customer filter's query that GSTRFilterdata (piece ReturnsVoucherTypesAndOTP) builds from the filter's tag
        // and the GSTR-1 pieces (GSTR1BooksData, GSTR1Reconciliation, GSTR1Upload, GSTR2ANotifyAndStatus,
        // GSTR4OfflineExport, …) pass on to the returns' queries; no piece
        // declares it.
        string sCustFilterQry = string.Empty;

        // Fields the pieces read and no piece declares: the web preferences' view model (pieces
        // AttachJsonAndPreferencesPage, ProvAsstIndex, PreferenceSave, VoucherMappingSave, VoucherMappingEdit),
        // the id/name list the voucher-mapping and account pages fill (ProvAsstList, VoucherMappingEdit,
        // UpdateMasterGrid), the provisional assessment being edited and its id (ProvAsstIndex, ProvAsstList;
        // nothing sets the id, so it stays 0), the e-invoice vouchers read for the page (ProvAsstIndex,
        // EInvoiceFieldsMapping).
        DradeVel.IXVEBEX.PreferenceVM objPrefVMW = new DradeVel.IXVEBEX.PreferenceVM();
        List<IDName> lst = new List<IDName>();
        int iPublicPAId = 0;
        ProvAsst objProvAsstEditData;
        List<VoucherMapping> lstEInvoiceVouchers;

        // The e-invoice BL that pieces PreferenceSave, EInvoiceFieldsMapping and MasterFields read the voucher fields, e-invoice vouchers
        // and sections through (no piece declares it).
        BLEInvoice _BLEInvoice = new BLEInvoice();

        // The GSTWriteLog setting (1: the pieces log the paths they look at), as the pieces that
        // read it into a local do; 0 when the site does not set it.
        int iWritelogValue = System.Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["GSTWriteLog"]);

        /// <summary>
        /// Writes a step of a return's work to the company's GST transaction log of the day (the
        /// GSTTransactionLog setting 1; unset is 0, no log), as GSTTriggersController's WriteToFile
        /// does for the triggers: pieces GSTR1BooksData, GSTR2AData, GSTR1OfflineExport and GSTR9 call it and
        /// no piece of GSTController holds it.
        /// </summary>
        private void WriteToFile(string sText, int iCompanyId)
        {
            if (System.Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["GSTTransactionLog"]) == 1)
            {
                string strCompCode = iCompanyId > 0 ? Focus.Common.DataStructs.FConvert.CompanyCodeFromId(iCompanyId) : string.Empty;
                Focus.Common.DataStructs.FConvert.LogFile(strCompCode + "GSTTransactionLog" + System.DateTime.Now.ToString("ddMMyyyy") + ".txt",
                    sText + " - " + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff"));
            }
        }

        /// <summary>
        /// E-invoices generated today, this month and in the current financial year, as columns
        /// in that order.
        /// </summary>
        private Highcharts EinvoiceGeneratedDashlet(int iToday, int iThisMonth, int iCurrentFY)
        {
            return PeriodColumns("EinvoiceGeneratedDashlet", "Generated", iToday, iThisMonth, iCurrentFY);
        }

        /// <summary>
        /// E-invoices cancelled today, this month and in the current financial year.
        /// </summary>
        private Highcharts EinvoiceCancelledDashlet(int iToday, int iThisMonth, int iCurrentFY)
        {
            return PeriodColumns("EinvoiceCancelledDashlet", "Cancelled", iToday, iThisMonth, iCurrentFY);
        }

        /// <summary>
        /// The consumption of the current and the last financial year as a pie: e-invoices and
        /// e-way bills generated (named with the access point's label) and cancellations; counts
        /// of zero or less are left out, so a pie with no counts has no slices.
        /// </summary>
        private Highcharts EinvoiceConsumedYearly(int iLYEinvGen, int iLYEWBGen, int iLYCancel, int iCYEinvGen, int iCYEWBGen, int iCYCancel, string sGeneratedLabel)
        {
            List<object> lstSlices = new List<object>();
            AddSlice(lstSlices, "Current FY Einv " + sGeneratedLabel, iCYEinvGen);
            AddSlice(lstSlices, "Current FY EWB " + sGeneratedLabel, iCYEWBGen);
            AddSlice(lstSlices, "Current FY Cancelled", iCYCancel);
            AddSlice(lstSlices, "Last Year Einv " + sGeneratedLabel, iLYEinvGen);
            AddSlice(lstSlices, "Last Year EWB " + sGeneratedLabel, iLYEWBGen);
            AddSlice(lstSlices, "Last Year Cancelled", iLYCancel);
            return new Highcharts("EinvoiceConsumedYearly")
                .InitChart(new Chart { Type = "pie" })
                .SetTitle(new Title { Text = "e-Invoice/EWB consumption" })
                .SetSeries(new Series { Name = "Count", Data = lstSlices.ToArray() });
        }

        private static Highcharts PeriodColumns(string sName, string sSeries, int iToday, int iThisMonth, int iCurrentFY)
        {
            return new Highcharts(sName)
                .InitChart(new Chart { Type = "column" })
                .SetTitle(new Title { Text = "e-Invoice " + sSeries })
                .SetXAxis(new XAxis { Categories = new[] { "Today", "This month", "Current FY" } })
                .SetSeries(new Series { Name = sSeries, Data = new object[] { iToday, iThisMonth, iCurrentFY } });
        }

        private static void AddSlice(List<object> lstSlices, string sName, int iCount)
        {
            if (iCount > 0)
            {
                lstSlices.Add(new object[] { sName, iCount });
            }
        }
    }
}
