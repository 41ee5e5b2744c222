/*
 * Builds the main window's Screens menu from a static table of titles and factory delegates, and
 * shows whatever a factory returns through one routine, OpenScreen. Each menu click calls its
 * entry's factory. The factory either constructs a screen directly or asks one of the modules'
 * entry windows (FVWindow, or an FWindow) to build it by id, and a null result is ignored.
 * OpenScreen shows a Window modally, owned by the main window, and puts any other element in a tab
 * keyed by its ITabMdi.UniqueTabName or by its menu title, reusing a tab already open under that
 * key. The constructor publishes the status bar and the user's menu rights in
 * Application.Current.Properties before the menu exists, so they are in place before any screen
 * can open; alerts picked in the alert screens find the open main window again to show their
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// The main window after login: its Screens menu opens the top-level screens of the parts and
    /// hosts each as a tab (one tab per ITabMdi.UniqueTabName; a screen closes its tab through
    /// CloseInitiated, or by removing its FMDITabItem). A screen that is a window of its own opens
    /// over the main window as a dialog.
    /// </summary>
    public partial class wndMain : Window
    {
        /// <summary>
        /// The screens the Screens menu offers, by title. Screens of parts that come into the build
        /// later (010, 015, 028) join
        /// here as one line each, and their project is referenced by Focus.Company.UI.
        /// </summary>
        private static readonly List<KeyValuePair<string, Func<FrameworkElement>>> m_lstScreens = new List<KeyValuePair<string, Func<FrameworkElement>>>
        {
            // Focus.Company.UI: the open company's details (the company window in edit mode) and
            // the server's database path; the other company windows open from the login window
            new KeyValuePair<string, Func<FrameworkElement>>("Company Details", () => new wndNewCompany(2)),
            new KeyValuePair<string, Func<FrameworkElement>>("Database Path", () => new wndDbPath(string.Empty)),
            new KeyValuePair<string, Func<FrameworkElement>>("POS Login", () => new wndPOSLogin(RecentCompanies())),
            new KeyValuePair<string, Func<FrameworkElement>>("Company Closing", () => new wndCompanyClosing()),
            new KeyValuePair<string, Func<FrameworkElement>>("Company List", () => new Window1()),
            new KeyValuePair<string, Func<FrameworkElement>>("Download Patch", () => new wndVersionConfirmation("Download the latest patch of the program?")),
            new KeyValuePair<string, Func<FrameworkElement>>("EOD Status", () => new wndCheckEODStatus(new Focus.Company.DataStructs.ErrorDetails[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Migration: Duplicate Abbreviations", () => new wndDuplicateAbbr(MigWindowType.DuplicateAbbr, new List<Focus.Masters.DataStructs.MigrationCompanyList>())),
            new KeyValuePair<string, Func<FrameworkElement>>("Migration: Currency Count", () => new wndDuplicateAbbr(MigWindowType.CurrencyCount, new List<Focus.Masters.DataStructs.MigrationCompanyList>())),
            new KeyValuePair<string, Func<FrameworkElement>>("Migration: Currencies", () => new MIgration.wndShowAllCurrencies()),
            new KeyValuePair<string, Func<FrameworkElement>>("Migration: Default Currencies", () => new MIgration.wndShowAllFocus8Currencies()),
            // DradeVel.UI (GST): the GST menu's screens open through its entry window (FWindow.Open,
            // by the menu's type id), the others directly
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Preferences", () => GstScreen(102, "Preferences")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-1 Online Filing", () => GstScreen(104, "Online Filing")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-1 Offline Filing", () => GstScreen(105, "Offline Filing")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-2A", () => GstScreen(107, "GSTR2A")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-4 Offline", () => GstScreen(110, "GSTR4 Offline")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Import e-Invoice File", () => new DradeVel.UI.wndeInvoiceImportFile()),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Reconciliation Settings", () => new DradeVel.UI.wndReconciliationSettings(0)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: e-Invoice Dashboard", () => GstScreen(117, "e-Invoice Dashboard")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-3", () => new DradeVel.UI.grdMainGSTR3(new int[0], string.Empty)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-9", () => GstScreen(111, "GSTR9")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Customize GSTR-1 Report", () => new DradeVel.UI.wndCustomizeReport()),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-1A", () => new DradeVel.UI.grdMainGSTR1A(new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-2", () => new DradeVel.UI.grdMainGSTR2()),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-2 Excel/CSV/JSON Fields", () => new DradeVel.UI.wndGSTR2ExcelCSVJSON()),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-2B", () => GstScreen(108, "GSTR2B")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Statutory Returns", () => new DradeVel.UI.FWindow().StatuatoryReturnsOld()),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: New GST Returns", () => new DradeVel.UI.FWindow().NewGSTReturns()),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Import Returns File", () => new DradeVel.UI.wndImportFile(string.Empty, string.Empty, string.Empty, 1)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-1 Online Summary", () => new DradeVel.UI.wndGSTR1APISummary(new TelsaRix.Schema.Models.GSTR1.Summary_Outward())),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: e-Invoice Fields Mapping", () => new DradeVel.UI.wndEInvoiceFieldsMapping(true, new string[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Duplicate Workflow", () => new DradeVel.UI.wndDuplicateWorkflow()),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-1 Generated Preview", () => new DradeVel.UI.wndGeneratedPreview(false, null, null, null, null, null)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Unregistered Dealer Purchases", () => new DradeVel.UI.wndURDealerPurchase(new List<DradeVel.DataStructs.ClsRMCVoucherData>(), 0, string.Empty, false, false, false, 0, false, string.Empty, new List<DradeVel.DataStructs.ValidateProduct>(), 0, string.Empty)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Credit/Debit Note Taxes", () => new DradeVel.UI.wndCalculateCDNotesTax(new List<DradeVel.DataStructs.ClsNotesTaxRates>(), "CN-Sales", 0, false)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Credit/Debit Note Taxes (e-Invoice)", () => new DradeVel.UI.wndCalculateCDNotesTaxNew(new DradeVel.DataStructs.GSTPreferences(), new List<DradeVel.DataStructs.ClsNotesTaxRates>(), "CN-Sales", 0, false, 0)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Credit/Debit Note Taxes (sales/purchase notes)", () => new DradeVel.UI.wndCalculateNotesTax(new List<DradeVel.DataStructs.ClsNotesTaxRates> { new DradeVel.DataStructs.ClsNotesTaxRates() }, false, "CN-Sales", 0, false, 0, false)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Voucher Fields Mapping", () => new DradeVel.UI.wndVoucherFieldsMapping(true, new string[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-2 Data Not Available in Accounts", () => new DradeVel.UI.wndDataNotAvailableInAccts(new List<DradeVel.DataStructs.GSTRDNAFields>())),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: e-Way Bill", () => new DradeVel.UI.wndEWayBillPopup(new DradeVel.DataStructs.GSTPreferences(), new DradeVel.DataStructs.GSTEWayBill(), new DradeVel.DataStructs.EWayBillHeader(), new List<DradeVel.DataStructs.EWayBillBody>(), false)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Bulk e-Invoice", () => GstScreen(118, "Bulk e-Invoice")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: e-Way Bills", () => GstScreen(113, "Bulk EWay Bill")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Downloader", () => new DradeVel.UI.wndDownloader()),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Download File (SFTP)", () => new DradeVel.UI.wndCommanPopup("Downloading the file from the server...", string.Empty, string.Empty)),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: Update Masters", () => GstScreen(114, "Update Masters")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: About", () => GstScreen(116, "About GST")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-2B Unreconciled", () => GstScreen(119, "GSTR2B Unreconciled")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-3B", () => GstScreen(109, "GSTR3B")),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: e-Invoice Alert", () => new DradeVel.UI.wndEinvoiceAlert(string.Empty, new TelsaRix.Schema.Models.EInvoice.ValDtls())),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-1 Detailed View", () => new DradeVel.UI.wndGSTR1DetailedView(new System.Data.DataTable(), new System.Data.DataTable())),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-1 Summary", () => new DradeVel.UI.wndGSTR1Summary(new TelsaRix.Schema.Models.GSTR1.Summary_Outward())),
            new KeyValuePair<string, Func<FrameworkElement>>("GST: GSTR-3B ITC Details", () => new DradeVel.UI.wndViewITCDetails(new List<TelbeDex.GST3BITC>(), new List<TelbeDex.GST3BITC>())),
            // Focus.Common.UI
            new KeyValuePair<string, Func<FrameworkElement>>("Cash Calendar", () => new Focus.Common.UI.grdCalendar()),
            new KeyValuePair<string, Func<FrameworkElement>>("Rearrange Formula", () => new Focus.Common.UI.wndRearrangeFormula()),
            new KeyValuePair<string, Func<FrameworkElement>>("Search", () => new Focus.Common.UI.wndSearch()),
            new KeyValuePair<string, Func<FrameworkElement>>("Field Search", () => new Focus.Common.UI.FSearchTreeItem()),
            new KeyValuePair<string, Func<FrameworkElement>>("Report Filter", () => new Focus.Common.UI.wndFilter()),
            new KeyValuePair<string, Func<FrameworkElement>>("Advanced Filter", () => new Focus.Common.UI.grdReportFilter()),
            new KeyValuePair<string, Func<FrameworkElement>>("Conditional Formatting", () => new Focus.Common.UI.wndFormatting()),
            new KeyValuePair<string, Func<FrameworkElement>>("E-mail", () => new Focus.Common.UI.wndEmail()),
            new KeyValuePair<string, Func<FrameworkElement>>("User List", () => new Focus.Common.UI.grdUserListControl()),
            new KeyValuePair<string, Func<FrameworkElement>>("Column Properties", () => new Focus.Common.UI.grdCustomize()),
            // Focus.Transactions.UI
            // the voucher entry (a tab per voucher type: wndTransactionHome hosts wndTransactions), for
            // the voucher types the source gives, and the utility screens by the menu ids of the
            // module's entry window (FVWindow)
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Entry: Purchases", () => TransactionScreen((int)VoucherTypes.Purchases, "Voucher Entry: Purchases")),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Entry: Sales", () => TransactionScreen((int)VoucherTypes.TaxableSales, "Voucher Entry: Sales")),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Entry: Receipts", () => TransactionScreen((int)VoucherTypes.Receipt, "Voucher Entry: Receipts")),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Entry: Payments", () => TransactionScreen((int)VoucherTypes.Payment, "Voucher Entry: Payments")),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Entry: Debit Note", () => TransactionScreen((int)VoucherTypes.DebitNote, "Voucher Entry: Debit Note")),
            new KeyValuePair<string, Func<FrameworkElement>>("Cancel Cheque", () => new Focus.Transactions.UI.wndCancelCheque()),
            new KeyValuePair<string, Func<FrameworkElement>>("Document History", () => new Focus.Transactions.UI.wndDocumentHistory()),
            new KeyValuePair<string, Func<FrameworkElement>>("Link Document", () => new Focus.Transactions.UI.wndLinkDocument()),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Date Range", () => new Focus.Transactions.UI.wndDateRange()),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Remarks", () => new Focus.Transactions.UI.VoucherPopups.wndRemarks()),
            new KeyValuePair<string, Func<FrameworkElement>>("BOM Input", () => new Focus.Transactions.UI.VoucherPopups.wndBOMInput()),
            new KeyValuePair<string, Func<FrameworkElement>>("Repost Vouchers", () => TransactionScreen(1, "Repost Vouchers")),
            new KeyValuePair<string, Func<FrameworkElement>>("Repost COGS", () => TransactionScreen(8, "Repost COGS")),
            new KeyValuePair<string, Func<FrameworkElement>>("Erase All", () => TransactionScreen(2, "Erase All")),
            new KeyValuePair<string, Func<FrameworkElement>>("Search RMA", () => new Focus.Transactions.UI.VoucherPopups.wndSearchRMA()),
            new KeyValuePair<string, Func<FrameworkElement>>("Alternate Item", () => new Focus.Transactions.UI.VoucherPopups.wndAlternateItem()),
            new KeyValuePair<string, Func<FrameworkElement>>("Document Order", () => TransactionScreen(4, "Document Order")),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher History", () => new Focus.Transactions.UI.wndDocHistory()),
            new KeyValuePair<string, Func<FrameworkElement>>("E-mails Sent", () => new Focus.Transactions.UI.wndEmailSent()),
            new KeyValuePair<string, Func<FrameworkElement>>("Link Filter", () => new Focus.Transactions.UI.wndLinkFilter()),
            new KeyValuePair<string, Func<FrameworkElement>>("Used / Unused Cheques", () => new Focus.Transactions.UI.wndUsedUn_usedChequeNo()),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Columns", () => new Focus.Transactions.UI.wndVoucherCustomizeColumnNOTINUSE()),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Import", () => new Focus.Transactions.UI.wndVoucherImport()),
            new KeyValuePair<string, Func<FrameworkElement>>("Voucher Views", () => new Focus.Transactions.UI.wndVoucherViews()),
            new KeyValuePair<string, Func<FrameworkElement>>("Transfer Balances to P&L", () => TransactionScreen(7, "Transfer Balances to P&L")),
            new KeyValuePair<string, Func<FrameworkElement>>("Department Appropriation", () => new Focus.Transactions.UI.VoucherPopups.wndAppropriateDept()),
            new KeyValuePair<string, Func<FrameworkElement>>("Cancel Cheque Numbers", () => TransactionScreen(109, "Cancel Cheque Numbers")),
            new KeyValuePair<string, Func<FrameworkElement>>("Define Cheque Series", () => TransactionScreen(108, "Define Cheque Series")),
            new KeyValuePair<string, Func<FrameworkElement>>("Unadjusted Cheque", () => new Focus.Transactions.UI.wndUnadjustChequeEdit()),
            new KeyValuePair<string, Func<FrameworkElement>>("Detail Authorization", () => new Focus.Transactions.UI.wndDetailAuthorization()),
            new KeyValuePair<string, Func<FrameworkElement>>("Document Set Browse", () => new Focus.Transactions.UI.wndDocSetBrowse()),
            new KeyValuePair<string, Func<FrameworkElement>>("Bins", () => new Focus.Transactions.UI.wndBin()),
            new KeyValuePair<string, Func<FrameworkElement>>("Row Details", () => new Focus.Transactions.UI.wndTranRowDetails()),
            new KeyValuePair<string, Func<FrameworkElement>>("Re-sync Missing Vouchers", () => TransactionScreen(3, "Re-sync Missing Vouchers")),
            new KeyValuePair<string, Func<FrameworkElement>>("Production Cost Adjustments", () => new Focus.Transactions.UI.VoucherPopups.wndProdCostPercentAdjustments()),
            new KeyValuePair<string, Func<FrameworkElement>>("Line Details", () => new Focus.Transactions.UI.VoucherPopups.LineDetailsPopup()),
            new KeyValuePair<string, Func<FrameworkElement>>("Current Rates (Excel import/export)", () => TransactionScreen(160, "Current Rates (Excel import/export)")),
            new KeyValuePair<string, Func<FrameworkElement>>("Hold / Unhold Stock", () => TransactionScreen(164, "Hold / Unhold Stock")),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock Allocation", () => new Focus.Transactions.UI.VoucherPopups.wndStockAllocation(new[] { new Focus.Transactions.DataStructs.StockAllocation() { CurrentRow = true } }, 0)),
            new KeyValuePair<string, Func<FrameworkElement>>("Cheque Series (grid)", () => new Focus.Transactions.UI.grdDefineChequeSeries()),
            new KeyValuePair<string, Func<FrameworkElement>>("Unadjusted Cheque (new)", () => new Focus.Transactions.UI.wndUnadjustChequeNew()),
            new KeyValuePair<string, Func<FrameworkElement>>("Batch Extra Fields", () => new Focus.Transactions.UI.wndBatchExtra()),
            new KeyValuePair<string, Func<FrameworkElement>>("Document Advanced Filter", () => new Focus.Transactions.UI.wndDocAdvanceFilter()),
            new KeyValuePair<string, Func<FrameworkElement>>("Release Reservation", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.DeleteReservationVoucher)),
            new KeyValuePair<string, Func<FrameworkElement>>("EDI Schedule", () => new Focus.Transactions.UI.wndEDISchedule()),
            new KeyValuePair<string, Func<FrameworkElement>>("Home Views", () => new Focus.Transactions.UI.wndHomeView()),
            new KeyValuePair<string, Func<FrameworkElement>>("Document Set", () => new Focus.Transactions.UI.wndDocumentSet()),
            new KeyValuePair<string, Func<FrameworkElement>>("Balance by Tag", () => new Focus.Transactions.UI.wndBalanceByTag()),
            new KeyValuePair<string, Func<FrameworkElement>>("Carton RFID Labels", () => TransactionScreen(163, "Carton RFID Labels")),
            new KeyValuePair<string, Func<FrameworkElement>>("Quotation Analysis", () => new Focus.Transactions.UI.wndQuotationAnalysis()),
            new KeyValuePair<string, Func<FrameworkElement>>("Department Appropriation (accounts)", () => new Focus.Transactions.UI.wndDepartmentAppropriation()),
            new KeyValuePair<string, Func<FrameworkElement>>("Department-wise Budget Appropriation", () => new Focus.Transactions.UI.wndDepartmentWiseBudgetAppropriation()),
            new KeyValuePair<string, Func<FrameworkElement>>("EDI Template", () => TransactionScreen(9, "EDI Template")),
            new KeyValuePair<string, Func<FrameworkElement>>("Transform", () => new Focus.Transactions.UI.wndTransform()),
            new KeyValuePair<string, Func<FrameworkElement>>("Skid Definition", () => TransactionScreen(147, "Skid Definition")),
            new KeyValuePair<string, Func<FrameworkElement>>("Adjust Exchange", () => TransactionScreen(6, "Adjust Exchange")),
            new KeyValuePair<string, Func<FrameworkElement>>("Add to Stock", () => new Focus.Transactions.UI.wndAddToStock()),
            new KeyValuePair<string, Func<FrameworkElement>>("Find and Load", () => new Focus.Transactions.UI.wndFindAndLoad()),
            new KeyValuePair<string, Func<FrameworkElement>>("RMA Serial Numbers", () => new Focus.Transactions.UI.wndRMA(true, 0, 1, string.Empty, 0, string.Empty, 0, 0)),
            new KeyValuePair<string, Func<FrameworkElement>>("Bins (allocation)", () => new Focus.Transactions.UI.wndBinsPopup(new Focus.Transactions.DataStructs.BinPopupInput())),
            new KeyValuePair<string, Func<FrameworkElement>>("Links (pending documents)", () => new Focus.Transactions.UI.wndLinks()),
            new KeyValuePair<string, Func<FrameworkElement>>("Copy Document", () => new Focus.Transactions.UI.wndCopyDocument(0, false)),
            new KeyValuePair<string, Func<FrameworkElement>>("Pending Link Status", () => TransactionScreen(215, "Pending Link Status")),
            new KeyValuePair<string, Func<FrameworkElement>>("Info Panel Report", () => new Focus.Transactions.UI.grdInfoPanelReport()),
            new KeyValuePair<string, Func<FrameworkElement>>("Print Voucher", () => new Focus.Transactions.UI.wndVoucherLayout()),
            new KeyValuePair<string, Func<FrameworkElement>>("Product Labels", () => TransactionScreen(144, "Product Labels")),
            new KeyValuePair<string, Func<FrameworkElement>>("Line-wise Authorization", () => new Focus.Transactions.UI.VoucherPopups.wndLinewiseAuth(new FControls.FGrid { ArrayDataSource = new object[0][] }, 0, new Focus.Transactions.DataStructs.Transaction(), new Focus.Transactions.DataStructs.AuthData[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Inward Reservation", () => new Focus.Transactions.UI.VoucherPopups.wndInwardReservation(new[] { new Focus.Transactions.DataStructs.Reservations() }, new Focus.Transactions.DataStructs.ResPrefVWSettings(), global::Focus.Common.DataStructs.InvTagInVoucher.DoNotApply, 0, true, 0, false)),
            new KeyValuePair<string, Func<FrameworkElement>>("Hire Purchase Sale", () => new Focus.Transactions.UI.wndHirePurchaseSale()),
            new KeyValuePair<string, Func<FrameworkElement>>("Print Barcode", () => new Focus.Transactions.UI.wndPrintBarcode(new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Adjustment by Bill", () => new Focus.Transactions.UI.wndAdjustmentByBill()),
            new KeyValuePair<string, Func<FrameworkElement>>("Bill Adjustment", () => new Focus.Transactions.UI.wndBillAdjustment()),
            new KeyValuePair<string, Func<FrameworkElement>>("VAT Return", () => TransactionScreen(213, "VAT Return")),
            new KeyValuePair<string, Func<FrameworkElement>>("VAT Control Return (CST)", () => TransactionScreen(214, "VAT Control Return (CST)")),
            new KeyValuePair<string, Func<FrameworkElement>>("Free Items", () => new Focus.Transactions.UI.VoucherPopups.wndFreeItem(new List<string>(), 0, 1)),
            new KeyValuePair<string, Func<FrameworkElement>>("Body Popup", () => new Focus.Transactions.UI.wndBodyPopup()),
            new KeyValuePair<string, Func<FrameworkElement>>("Generate EDI", () => TransactionScreen(149, "Generate EDI")),
            new KeyValuePair<string, Func<FrameworkElement>>("Manual Audit Log", () => TransactionScreen(230, "Manual Audit Log")),
            // Focus.CoreTransaction.UI
            new KeyValuePair<string, Func<FrameworkElement>>("Item Panel Customization", () => new Focus.CoreTransaction.UI.wndItemPanelCustomization()),
            new KeyValuePair<string, Func<FrameworkElement>>("Day In", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.DayIn)),
            new KeyValuePair<string, Func<FrameworkElement>>("Day End", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.DayEnd)),
            new KeyValuePair<string, Func<FrameworkElement>>("Card-wise Amounts", () => new Focus.CoreTransaction.UI.wndCardWiseAmounts(0, true, 0, 0)),
            new KeyValuePair<string, Func<FrameworkElement>>("Void Adjustment", () => new Focus.CoreTransaction.UI.wndVoidAdjustment()),
            new KeyValuePair<string, Func<FrameworkElement>>("Create Forecast", () => new Focus.CoreTransaction.UI.wndCreateForecast()),
            new KeyValuePair<string, Func<FrameworkElement>>("Sales Forecasting", () => new Focus.CoreTransaction.UI.wndSalesForecasting()),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock Reconciliation", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.StockReconciliation)),
            new KeyValuePair<string, Func<FrameworkElement>>("Budget", () => new Focus.CoreTransaction.UI.wndBudget(string.Empty)),
            new KeyValuePair<string, Func<FrameworkElement>>("Budget Plans", () => new Focus.CoreTransaction.UI.wndBudgetSearch()),
            new KeyValuePair<string, Func<FrameworkElement>>("Budget Planning", () => new Focus.CoreTransaction.UI.wndBudgetPlanning(new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Budget Plan", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.BudgetPlan)),
            new KeyValuePair<string, Func<FrameworkElement>>("Alerts", () => { var objAlert = new Focus.CoreTransaction.UI.wndAlert(); objAlert.OnAlertClick += OpenAlert; return objAlert; }),
            new KeyValuePair<string, Func<FrameworkElement>>("Alerts List", () => { var objAlerts = new Focus.CoreTransaction.UI.wndAlerts(); objAlerts.OnAlertClick += OpenAlert; return objAlerts; }),
            new KeyValuePair<string, Func<FrameworkElement>>("POS Printer Configuration", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.PrinterConfiguration)),
            new KeyValuePair<string, Func<FrameworkElement>>("Bank Reconciliation Filter", () => new Focus.CoreTransaction.UI.wndBRSFilter(new Focus.Common.DataStructs.AdvanceFilterQuery[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("PDC Grid Customization", () => new Focus.CoreTransaction.UI.wndPDCGridCustomization(new System.Collections.ObjectModel.ObservableCollection<Focus.CoreTransaction.DataStructs.GridFields>())),
            new KeyValuePair<string, Func<FrameworkElement>>("PDC Conversion", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.PDCConversion)),
            new KeyValuePair<string, Func<FrameworkElement>>("Auto Adjust Bills", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.AutoAdjust)),
            new KeyValuePair<string, Func<FrameworkElement>>("Default Filter", () => new Focus.CoreTransaction.UI.wndCustomiseDefaultFilter()),
            new KeyValuePair<string, Func<FrameworkElement>>("Customer Reconciliation", () => new Focus.CoreTransaction.UI.wndCustReconciliation()),
            new KeyValuePair<string, Func<FrameworkElement>>("Employee Documents", () => new Focus.CoreTransaction.UI.wndEmployeeDocDetails(new int[0], 0)),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock Move", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.MoveScreen)),
            new KeyValuePair<string, Func<FrameworkElement>>("Assigned Users (outward)", () => new Focus.CoreTransaction.UI.wndAssignedUsers(global::Focus.CoreTransaction.DataStructs.AllocationType.Outward, new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Assigned Users (documents and lines)", () => new Focus.CoreTransaction.UI.wndAssignedUsersNew(global::Focus.CoreTransaction.DataStructs.AllocationType.Picking, new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Allocation Filter", () => new Focus.CoreTransaction.UI.wndFilter(global::Focus.CoreTransaction.DataStructs.AllocationType.IssueAllocation)),
            new KeyValuePair<string, Func<FrameworkElement>>("Allocation Grid Customization", () => new Focus.CoreTransaction.UI.wndGridCustomize(new Focus.CoreTransaction.DataStructs.GridCustomization[0], global::Focus.CoreTransaction.DataStructs.AllocationType.IssueAllocation)),
            new KeyValuePair<string, Func<FrameworkElement>>("Load Summary", () => new Focus.CoreTransaction.UI.wndLoadSummary(new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Assigned Users (quantity-wise)", () => new Focus.CoreTransaction.UI.wndAssignedUsersQuantitywise(global::Focus.CoreTransaction.DataStructs.AllocationType.IssueAllocation, new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Bank Deposit", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.BankDeposit)),
            new KeyValuePair<string, Func<FrameworkElement>>("Cheque Discounting", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.ChequeDiscounting)),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock Allocation of Inwards", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.StockAllocationInwards)),
            new KeyValuePair<string, Func<FrameworkElement>>("Split Budget", () => new Focus.CoreTransaction.UI.wndSplitBudget(new Focus.CoreTransaction.DataStructs.BudgetPlanningDetails[0], false, 0, new int[0], 0)),
            new KeyValuePair<string, Func<FrameworkElement>>("Create Budget", () => new Focus.CoreTransaction.UI.wndCreateBudget(new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("PDC Voucher Details", () => new Focus.CoreTransaction.UI.wndPDCVoucherDetails(new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("PDC Voucher Details (grid)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.PDCVoucherDetailsGrid)),
            new KeyValuePair<string, Func<FrameworkElement>>("Bank Statement Import", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.BRSImport)),
            new KeyValuePair<string, Func<FrameworkElement>>("Missing Entries", () => new Focus.CoreTransaction.UI.wndMissingEntries(new Focus.Common.DataStructs.BankData[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Check References", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.CheckDisputeReferences)),
            new KeyValuePair<string, Func<FrameworkElement>>("Bank Reconciliation (BRS)", () => new Focus.CoreTransaction.UI.wndBRS(global::Focus.CoreTransaction.DataStructs.ScreenTypeId.frmBankReconciliation, new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Bank Reconciliation", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.BankReconciliation)),
            new KeyValuePair<string, Func<FrameworkElement>>("PDC Reconciliation", () => new Focus.CoreTransaction.UI.wndBankReconciliation(global::Focus.CoreTransaction.DataStructs.ScreenTypeId.PDCReconciliation, new int[0])),
            new KeyValuePair<string, Func<FrameworkElement>>("Budget Planning Import", () => new Focus.CoreTransaction.UI.wndBudgetPlanningImport(new Focus.CoreTransaction.DataStructs.BudgetPlan { BRevision = new[] { new Focus.CoreTransaction.DataStructs.BudgetRevision() } }, false, string.Empty)),
            new KeyValuePair<string, Func<FrameworkElement>>("Cheque Clearance", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.ChequeClearance)),
            new KeyValuePair<string, Func<FrameworkElement>>("Assign Users (outlets)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.AssignUsers)),
            new KeyValuePair<string, Func<FrameworkElement>>("Allocate Stock (users)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.AllocteStock)),
            new KeyValuePair<string, Func<FrameworkElement>>("Assign Delegates", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.AssignDelegates)),
            new KeyValuePair<string, Func<FrameworkElement>>("User Delegates (outlets)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.UserDelegates)),
            new KeyValuePair<string, Func<FrameworkElement>>("Salesmen (customers)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.SalesMens)),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock by Product (outlets)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.AllStockProduct)),
            new KeyValuePair<string, Func<FrameworkElement>>("Allocate Stock by Product (users)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.AllocateStockProduct)),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock by Product (salesmen)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.UserSalesMensStockProduct)),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock by Product (delegates)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.UserDelegatesstockProduct)),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock by Product (outlet delegates)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.UserMngrDelegatesstockProduct)),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock by Product (customers)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.SalesMensStockProduct)),
            new KeyValuePair<string, Func<FrameworkElement>>("Stock by Product (cash counters)", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.UserCashCountersStockProduct)),
            new KeyValuePair<string, Func<FrameworkElement>>("Product MRP", () => CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes.ProductMRP)),
        };

        /// <summary>
        /// A screen of 028's entry window (FVWindow.Open: the voucher entry of a voucher type, else
        /// the screen its menu id picks); null for a menu id that opens nothing.
        /// </summary>
        private static FrameworkElement TransactionScreen(int iVoucherType, string strMenuName)
        {
            // The entry window's Open returns an object, and the as-cast turns both a null and
            // anything that is not a FrameworkElement into null, which OpenScreen then skips. A
            // new FVWindow is created on every call, and every table entry passes an empty int
            // array as the last argument. The first argument is either a VoucherTypes value cast
            // to int, for the voucher entries, or a bare menu id such as 8 with the name "Repost
            // COGS"; the name passed is the same text the menu shows.
            return new global::Focus.Transactions.UI.FVWindow().Open(iVoucherType, strMenuName, new int[0]) as FrameworkElement;
        }

        /// <summary>
        /// An alert picked in the alerts panel or list (its transaction id and purpose): a voucher alert
        /// opens through 028's entry window (FVWindow.OpenAlert: the document, else the voucher
        /// type's list), a matured PDC's (018's module 15, "Convert Matured PDC", screen 0) 010's
        /// PDC conversion (FWindow.AlertOpen), on the main window.
        /// </summary>
        private static async void OpenAlert(int iModule, int iScreenId, object oParam)
        {
            // objScreen is assigned in both opening branches, and any other module returns before
            // it is read, so an alert of any other module opens nothing and leaves the main window
            // untouched.
            FrameworkElement objScreen;
            // The matured-PDC test runs first, so a module id that matches it is routed to the PDC
            // conversion screen without the transaction test being tried. This branch finishes
            // synchronously, while the transaction branch below awaits its entry window before it
            // goes on. In both branches the as-cast maps a result that is not a FrameworkElement
            // to null, which OpenScreen skips.
            if (iModule == (int)MenuTypes.MaturedPdc)
                objScreen = new global::Focus.CoreTransaction.UI.FWindow().AlertOpen(iModule, (int)global::Focus.CoreTransaction.UI.TransWindowTypes.PDCConversion, string.Empty, new int[0], oParam) as FrameworkElement;
            else if (iModule == (int)ModuleList.Transaction)
                objScreen = await new global::Focus.Transactions.UI.FVWindow().OpenAlert(iModule, iScreenId, string.Empty, new int[0], oParam) as FrameworkElement;
            else
                return;
            // The handler is static because it is attached inside the static screen table, so it
            // has no main window of its own and takes the first wndMain among the application's
            // open windows. When none is open, the screen that was just built is not shown.
            // OpenScreen receives an empty title here, so a target that is not an ITabMdi gets an
            // empty header and the empty string as its key, and a second such alert selects the
            // first one's tab instead of adding another.
            wndMain objMain = Application.Current.Windows.OfType<wndMain>().FirstOrDefault();
            if (objMain != null)
                objMain.OpenScreen(objScreen, string.Empty);
        }

        /// <summary>
        /// A screen of 010's entry window (FWindow.Open: the screen its type id picks); null when
        /// the screen declines to open (its bShowScreen).
        /// </summary>
        private static FrameworkElement CoreTransactionScreen(global::Focus.CoreTransaction.UI.TransWindowTypes eType)
        {
            // The first argument is always 0 here and only the window type varies; the enum value
            // is cast to its int id, for example TransWindowTypes.DayIn for the "Day In" entry. No
            // menu name is passed, so when the result is not an ITabMdi its tab takes the menu
            // title that OpenScreen receives. A null or non-FrameworkElement result becomes null
            // and is skipped.
            return new global::Focus.CoreTransaction.UI.FWindow().Open(0, (int)eType, string.Empty, new int[0]) as FrameworkElement;
        }

        /// <summary>
        /// A screen of the GST menu (015's FWindow.Open, menu type 27: the screen its type id picks
        /// after the patch and condition checks); null when a check declines it.
        /// </summary>
        private static FrameworkElement GstScreen(int iTypeId, string strMenuName)
        {
            // Every GST entry goes through the same first argument, 27, with its own type id and
            // menu name; for example, GstScreen(104, "Online Filing") backs the "GST: GSTR-1
            // Online Filing" item. The name passed here is not the menu title, which OpenScreen
            // uses only when the result is not an ITabMdi. A declined screen, or a result that is
            // not a FrameworkElement, becomes null and is skipped.
            return new DradeVel.UI.FWindow().Open(27, iTypeId, strMenuName, new int[0]) as FrameworkElement;
        }

        /// <summary>
        /// The recent companies of this machine, as the login window read them.
        /// </summary>
        private static List<Focus.Company.DataStructs.RecentCompanyList> RecentCompanies()
        {
            // The wrapper is read by key from the application's shared properties; the as-cast
            // gives null both when the key holds nothing and when it holds an object of another
            // type.
            Focus.Company.DataStructs.RecentCompanyWrapper objWrapper = Application.Current.Properties["RecentCompanyWrapper"] as Focus.Company.DataStructs.RecentCompanyWrapper;
            // A missing wrapper and a wrapper whose list is null both give a new empty list, so
            // wndPOSLogin always receives a list, never null. Otherwise the wrapper's own list
            // instance is returned, not a copy, so any change made to the list passed in is made
            // to the shared one.
            return objWrapper != null && objWrapper.RecentCompanyList != null ? objWrapper.RecentCompanyList : new List<Focus.Company.DataStructs.RecentCompanyList>();
        }

        /// <summary>
        /// Sets the window up for the open company and the signed-in user, then fills the Screens
        /// menu. No screen opens until a menu item is clicked, so everything stored here is in
        /// place before any screen runs.
        /// </summary>
        public wndMain()
        {
            // Creates the controls declared in XAML, among them ctlStatusBar, mnuScreens and
            // tabScreens. The lines after it use those fields and would find them null if this ran
            // later.
            InitializeComponent();
            // The window title is the open company's name from the shared properties.
            // Convert.ToString turns a null value into an empty title instead of throwing. The
            // same Title later captions the error box in CloseCompany.
            Title = Convert.ToString(Application.Current.Properties["CompName"]);
            // Publishes this window's status bar control under the key "StatusBar" so code that
            // looks it up there can reach it. Each wndMain constructed overwrites the entry, so
            // the last one built is the one stored.
            Application.Current.Properties["StatusBar"] = ctlStatusBar;
            // the user's menu rights, which the voucher, PDC and bank screens read from "Menu"
            Application.Current.Properties["Menu"] = LoadMenus();
            // Adds one menu item per table entry, in the table's order, so the menu lists the
            // screens as the table declares them. The table is static and built once, but the menu
            // items are created anew for each window.
            foreach (KeyValuePair<string, Func<FrameworkElement>> objScreen in m_lstScreens)
            {
                // The header is the entry's title exactly as written in the table, for example
                // "GST: GSTR-3B".
                MenuItem objItem = new MenuItem { Header = objScreen.Key };
                // Copies the factory and the title into locals inside the loop body, so each Click
                // handler captures its own entry's pair rather than sharing a variable with the
                // other handlers.
                Func<FrameworkElement> fnCreate = objScreen.Value;
                string strTitle = objScreen.Key;
                // The factory runs on every click, so each click constructs a new screen or asks
                // an entry window again. OpenScreen looks for an open tab only after that: when a
                // tab with the same key exists, that tab is selected and the newly built object is
                // not shown. A Window, by contrast, is a new dialog instance on every click.
                objItem.Click += (sender, e) => OpenScreen(fnCreate(), strTitle);
                // Appends the item to the Screens menu declared in XAML.
                mnuScreens.Items.Add(objItem);
            }
        }

        /// <summary>
        /// The signed-in user's menu rights from the Security service (Users.LoadMenus).
        /// </summary>
        private static Focus.Security.DataStructs.DetailedMenuPermission[] LoadMenus()
        {
            // Makes one request to the Security service's LoadMenus with the user id, the language
            // id from GlobalPref and the company id, in that order. Convert.ToInt32 maps a null
            // property value to 0, so a missing user or company id is sent as 0 instead of raising
            // an exception here.
            Output objOutput = global::Focus.Conn.Connection.CallServeRequest(ServiceType.Security, SecurityMethods.LoadMenus,
                Convert.ToInt32(Application.Current.Properties["UserId"]), FControls.GlobalPref.LanguageId, Convert.ToInt32(Application.Current.Properties["CompId"]));
            // A null Output gives null, and so does a ReturnData that is not a
            // DetailedMenuPermission array, because of the as-cast. In both cases "Menu" is stored
            // as null and the constructor carries on building the menu.
            return objOutput == null ? null : objOutput.ReturnData as Focus.Security.DataStructs.DetailedMenuPermission[];
        }

        /// <summary>
        /// Shows a screen: a window opens over the main window, anything else becomes (or selects)
        /// its tab.
        /// </summary>
        public void OpenScreen(FrameworkElement objScreen, string strTitle)
        {
            // an entry window's screen that declined to open
            if (objScreen == null)
                return;
            // Windows are told apart first because a Window cannot be placed inside a tab; they
            // never reach the tab code below.
            Window objWindow = objScreen as Window;
            // Owner keeps the dialog above the main window, and ShowDialog blocks this call until
            // the dialog closes. ShowDialog returns a nullable bool, and only an explicit true
            // counts, so a closing window dismissed without OK does nothing. The type test follows
            // the result, so an OK result of any other window is ignored here. For example, OK in
            // wndCompanyClosing passes its CloseCompanyParam to CloseCompany before OpenScreen
            // returns.
            if (objWindow != null)
            {
                // As a dialog: the popups end by setting their DialogResult.
                objWindow.Owner = this;
                // the closing window's OK hands its options on to the closing request
                if (objWindow.ShowDialog() == true && objWindow is wndCompanyClosing)
                    CloseCompany(((wndCompanyClosing)objWindow).CloseCompanyParam);
                // Every Window returns here, whatever its result, so no tab is ever created for
                // one.
                return;
            }

            // An ITabMdi screen supplies its own key, its own title and a close event. Any other
            // element is keyed and titled by the menu title passed in.
            ITabMdi objTab = objScreen as ITabMdi;
            // The key decides whether a tab is reused. For example, if the "Cash Calendar" grid is
            // not an ITabMdi, its key is "Cash Calendar": the first click adds a tab tagged with
            // it, and a second click finds that tab and selects it. For an ITabMdi the outcome
            // depends only on its UniqueTabName, so two menu entries can share one tab, or one
            // entry can open several.
            string strName = objTab != null ? objTab.UniqueTabName : strTitle;
            // Searches only the TabItem entries of tabScreens and matches on Tag with the static
            // Equals, which compares values and copes with a null Tag. If more than one tab
            // matches, the first one wins.
            TabItem objItem = tabScreens.Items.OfType<TabItem>().FirstOrDefault(p => Equals(p.Tag, strName));
            // A new tab is made only when no open tab carries this key.
            if (objItem == null)
            {
                // The key is kept in Tag for the lookup above, and the screen object becomes the
                // tab's content. The header is the ITabMdi's Title or, for other screens, the menu
                // title, which is empty for screens opened from an alert.
                objItem = new FControls.FMDITabItem { Header = objTab != null ? objTab.Title : strTitle, Content = objScreen, Tag = strName };
                // The handler captures this tab item and removes it from the tab control when the
                // screen raises CloseInitiated. Removing the tab also frees its key, so the next
                // open of the same screen adds a fresh tab. Screens that are not ITabMdi get no
                // such handler here.
                if (objTab != null)
                    objTab.CloseInitiated += (sender, e) => tabScreens.Items.Remove(objItem);
                // Adds the new tab at the end of the tab strip.
                tabScreens.Items.Add(objItem);
            }
            // Runs for a new tab and for a found one alike, so opening a screen that is already
            // open brings its tab to the front.
            tabScreens.SelectedItem = objItem;
        }

        /// <summary>
        /// Closes the year of the open company with the closing window's options
        /// (TemplateCompany.CompanyClosing); a message of the service is shown.
        /// </summary>
        private void CloseCompany(Focus.Company.DataStructs.CloseCompanyParam objParam)
        {
            // Starts empty, so only a message the service writes back through the ref parameter is
            // treated as an error.
            string strError = string.Empty;
            // A new TemplateCompany carries out the closing with the options the closing window
            // built. Any return value is not used; the outcome is read only from strError.
            new TemplateCompany().CompanyClosing(objParam, ref strError);
            // A non-empty message is shown as an error box with an OK button only, captioned with
            // the window title, which is the company name. An empty or unchanged message shows
            // nothing.
            if (!string.IsNullOrEmpty(strError))
                FControls.FMessageBox.Show(strError, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
