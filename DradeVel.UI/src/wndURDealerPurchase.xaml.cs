/*
 * Shows the lines of one purchase or payment voucher in an editable grid. The user adjusts
 * per-line GST rates there, and on save the edited lines are posted as self-invoices or reset as
 * RCM voucher data. The constructor stores the caller's lists and mode flags and works out
 * iIsIGST, which the column builder reads, so iIsIGST is fixed before either grid is built. In RCM
 * calculation mode the constructor also fills a read-only grid with the month's other self-invoice
 * lines. The cell-leave handler keeps each rate within an allowed list and keeps a row to one kind
 * of tax. btnSave_Click validates every row, may rewrite or delete an earlier self-invoice posted
 * without a vendor account, takes one of three posting paths and closes, leaving bRCMClose and
 * lstCurrentVoucherdata for the caller to read.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Focus.Conn;
using System.Globalization;
using TelsaRix.Schema;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common;
using System.Windows.Controls;
using Focus.Transactions.UI;
using System.Windows.Media;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndURDealerPurchase.xaml
    /// </summary>
    public partial class wndURDealerPurchase : FPopupWindow
    {
        #region - Variable Declaration -

        /// <summary>
        /// Read once when the window is built and passed to every business-layer call, so a change
        /// to the company property afterwards has no effect on an open window.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BL_General objBLGen = new BL_General();
        BL_DateTime objBLDate = new BL_DateTime();
        GSTPreferences objPref = new GSTPreferences();
        BLPreferences objBLPref = new BLPreferences();
        BussinessEntities objBE = new BussinessEntities();
        /// <summary>
        /// Starts as the caller's list itself, not a copy. The constructor and the save handler
        /// later replace it with filtered lists that still hold the same line objects.
        /// </summary>
        List<ClsRMCVoucherData> lstVouchersData = new List<ClsRMCVoucherData>();
        /// <summary>
        /// Public so the caller can read it after the window closes. In RCM mode the constructor
        /// fills it with the loaded lines of the current voucher, and each save path replaces it
        /// with the edited rows of that voucher built from the grid.
        /// </summary>
        public List<ClsRMCVoucherData> lstCurrentVoucherdata = new List<ClsRMCVoucherData>();
        /// <summary>
        /// Passed by ref to GetSelfInvoicesData and cleared just before that call.
        /// </summary>
        string sErrMsg = string.Empty;
        /// <summary>
        /// iCurrentVType and sCurrentVNO together form the key of the voucher being edited, and
        /// every filter in this class matches on both. iRCMVoucherType is only handed on to
        /// PostRCMSelfInvoicesVouchers.
        /// </summary>
        int iCurrentVType = 0, iRCMVoucherType = 0;
        string sCurrentVNO = string.Empty;
        /// <summary>
        /// bRCMCal decides what the constructor binds and which list supplies month, year and
        /// payment type at save. bClearData selects the reset path in btnSave_Click when reverse
        /// charge is off.
        /// </summary>
        bool bRCMCal = false, bClearData = false;
        /// <summary>
        /// Written as the Date of every row built at save and passed to the posting calls.
        /// </summary>
        int iCurrentVDate = 0;
        /// <summary>
        /// Chooses the expander header in the constructor and, at save, the reverse-charge path
        /// that takes precedence over bClearData.
        /// </summary>
        bool bRCMReverseCharge = false;
        /// <summary>
        /// Handed unchanged to both PostRCMSelfInvoicesVouchers calls. A non-blank value also makes
        /// the constructor load the posted self-invoice lines.
        /// </summary>
        string sDelSelfInvoicePostedVNo = string.Empty;
        /// <summary>
        /// Empty unless the caller passes it. When set, save reloads that voucher and either
        /// rewrites it or deletes it.
        /// </summary>
        string sInvNoWithoutVendorAcc = string.Empty;
        /// <summary>
        /// Product list from the caller, looked up by iMasterId to find the Exempted, Nil and
        /// Non-GST categories. Those categories force zero rates in the grid and keep the lines out
        /// of the self-invoice.
        /// </summary>
        List<ValidateProduct> lstProducts = new List<ValidateProduct>();
        /// <summary>
        /// Filled during save with one entry per loaded line whose rates changed. Each entry
        /// carries only the voucher type and number, which are later used to collect all lines of
        /// that voucher for re-saving.
        /// </summary>
        List<ClsRMCVoucherData> lstReversePostingVouchersData = new List<ClsRMCVoucherData>();
        /// <summary>
        /// 0, 1 or 2. Set in the constructor before CreateColumnsForURDealerPurchaseFGrid runs,
        /// because column ReadOnly and Mandatory settings and BindVouchersData both read it.
        /// </summary>
        int iIsIGST = 0;
        /// <summary>
        /// Public and set to true only by btnCancel_Click. The constructor resets it to false.
        /// </summary>
        public bool bRCMClose = false;
        /// <summary>
        /// Passed through to PostRCMSelfInvoicesVouchers on both posting paths.
        /// </summary>
        bool bMEntity = false;
        /// <summary>
        /// Passed through to PostRCMSelfInvoicesVouchers on both posting paths.
        /// </summary>
        string sTagVoucherPrefix = string.Empty;

        #endregion    
        
        #region - Constructor -

        /// <summary>
        /// The last parameter is optional and defaults to an empty string, which leaves the
        /// reload-and-rewrite branch of btnSave_Click switched off.
        /// </summary>
        public wndURDealerPurchase(List<ClsRMCVoucherData> lstPurchaseVouData, int iCVType, string sCurVNO, bool bReverseCharge, 
            bool bRCM, bool bClear, int iCurtVDate, bool bMultyentity, 
            string sVoucherPrx, List<ValidateProduct> lstProductsTemp, 
            int iRCMVType, string sSelfInvoicePostedVNo, string selfInvWithoutVendor = "")
        {
            // Must run first, because expPurchaseMetrics and both grids used below are created
            // from the XAML by this call.
            InitializeComponent();
            bRCMClose = false;
            // Only the list reference is stored. Line objects edited in place during save are the
            // same objects the caller holds.
            lstVouchersData = lstPurchaseVouData;
            lstProducts = lstProductsTemp;
            iCurrentVType = iCVType; 
            iRCMVoucherType = iRCMVType;
            sCurrentVNO = sCurVNO;
            bRCMCal = bRCM;
            bClearData = bClear;
            iCurrentVDate = iCurtVDate;
            bMEntity = bMultyentity;
            bRCMReverseCharge = bReverseCharge;
            sTagVoucherPrefix = sVoucherPrx;
            sDelSelfInvoicePostedVNo = sSelfInvoicePostedVNo;
            sInvNoWithoutVendorAcc = selfInvWithoutVendor;

            // The header text depends only on the reverse-charge flag, not on bRCMCal.
            if (bReverseCharge)
            {
                expPurchaseMetrics.Header = "Self Invoices posted for the month";
            }
            else
            {
                expPurchaseMetrics.Header = "Unregistered Dealer Purchases for the day";
            }            
            
            // iIsIGST comes from the first loaded line of the current voucher. A payment voucher
            // gets 2, and any other voucher copies the line's own iIsIGST. If no line matches, the
            // value stays 0, so the editable grid allows only CGST and SGST.
            if (lstPurchaseVouData.Count > 0)
            {
                if(lstVouchersData.Where(x=>x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).Count() > 0)
                {
                    // Only the first matching line is consulted, so other lines of the same
                    // voucher do not affect the column mode.
                    ClsRMCVoucherData objData = lstVouchersData.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList()[0];
                    // PurchasePaymentVoucher returns a text kind for a voucher type. This class
                    // compares it with "Payments" here and with "Purchase" when quantities are
                    // rebuilt.
                    string sData = objBLPref.PurchasePaymentVoucher(iCompId, objData.iVoucherType);
                    if (sData == "Payments")
                    {
                        iIsIGST = 2;
                    }
                    else
                    {
                        iIsIGST = objData.iIsIGST;
                    }
                }                    
            }
            // Both grids get their columns now, after iIsIGST is known. Each call also resets its
            // grid to a single blank row before any rows are bound.
            CreateColumnsForURDealerPurchaseFGrid(fgURPurchasegrid);
            CreateColumnsForURDealerPurchaseFGrid(fgURPurchasegridforday);

            // Outside RCM calculation mode the list is narrowed to the current voucher's lines and
            // only the editable grid is filled. The read-only grid keeps just its blank row.
            if (!bRCMCal)
            {
                lstVouchersData = lstVouchersData.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList();
                BindVouchersData(lstVouchersData);
            }
            else
            {
                // In RCM mode lstVouchersData still holds every loaded line at this point. Only
                // lstCurrentVoucherdata is narrowed and bound for editing.
                expPurchaseMetrics.IsExpanded = true;
                lstCurrentVoucherdata = lstVouchersData.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList();
                BindVouchersData(lstCurrentVoucherdata);

                // Starts empty, so when no posted self-invoice number is given the Count test
                // below is false and the read-only grid stays empty.
                List<ClsRMCVoucherData> selfinvoicelist = new List<ClsRMCVoucherData>();
                if (!string.IsNullOrWhiteSpace(sSelfInvoicePostedVNo))
                {
                    sErrMsg = string.Empty;
                    selfinvoicelist = objBLPref.GetSelfInvoicesData(iCompId, sSelfInvoicePostedVNo, ref sErrMsg);
                }

                if(selfinvoicelist.Count > 0)
                {
                    // Keeps only loaded lines whose self-invoice key appears in the posted
                    // self-invoice. For example, with keys "A:1", "A:2" and "A:3" loaded and "A:1"
                    // and "A:3" posted, the line with "A:2" is dropped here.
                    lstVouchersData = lstVouchersData.Where(x => selfinvoicelist.Any(y => y.SelfInvVoucherNo == x.SelfInvVoucherNo)).ToList();
                    // Takes the current voucher's own key from its first line and removes it, so
                    // the read-only grid shows only the other self-invoices. This indexing needs
                    // at least one current line, and the constructor has no catch around it.
                    lstVouchersData = lstVouchersData.Where(x => x.SelfInvVoucherNo != lstCurrentVoucherdata[0].SelfInvVoucherNo).ToList();
                    // Binds the remaining lines to the read-only month grid, not to the editable
                    // grid.
                    BindCurrentVouchersData(lstVouchersData);
                }
            }
        }

        #endregion
        
        #region - Events -

        /// <summary>
        /// Reads the editable grid row by row into new ClsRMCVoucherData objects and returns with a
        /// message at the first invalid row, before any posting call. Rate changes already copied
        /// into lstVouchersData for earlier rows stay in memory. After the loop it may rewrite an
        /// earlier self-invoice, runs one posting path and closes. Every return sets the cursor
        /// back to the arrow first.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This check runs before the wait cursor is set and before any row is read, so
                // nothing is built or posted while that setting is on.
                if (objBLGen.IsUpdateFAEnabled("RCM"))
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                    FMessageBox.Show("Update FA checkbox is checked for Self Invoice voucher. Can not post entries unless it is unchecked", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // w records whether row 0 carries IGST; every later row is checked against it so
                // all rows stay either CGST/SGST or IGST, never a mix.
                bool w = false;
                // Receives the result of ResetOrSaveRCMVoucherData, where 1 is logged as success
                // and anything else as failure.
                int i = 0;
                // These hold the current row's rates and are reassigned on every row before use,
                // so the mixed-tax check at row j compares row j only, not a running total.
                decimal dwCGST = 0, dwSGST = 0, dwIGST = 0;
                // Reused by both rate checks on a row: first for CGST plus SGST, then for IGST
                // alone.
                double dTotal = 0;
                // sErrorMsg is shared by ref across the product, abbreviation and section lookups
                // and is not read back here. sWizardMsg stays empty and is passed to the
                // reverse-charge posting.
                string sErrorMsg = string.Empty, sWizardMsg = string.Empty;
                List<ClsRMCVoucherData> lstTemp = new List<ClsRMCVoucherData>();
                ClsRMCVoucherData objData = new ClsRMCVoucherData();
                // A grid with zero rows reports "Data not available". A grid holding only its
                // blank row passes this test but yields no rows in the loop below.
                if (fgURPurchasegrid.GridRows > 0)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Only the first GridRows - 1 rows are read, so the trailing row the grid
                    // keeps open for a new entry (AllowUserToAddRows) is never validated or
                    // posted.
                    for (int j = 0; j < fgURPurchasegrid.GridRows - 1; j++)
                    {
                        decimal dAmt = 0, dCGSTAmt = 0, dSGSTAmt = 0, dIGSTAmt = 0;
                        List<ValidateProduct> lstProdCategory = new List<ValidateProduct>();
                        objData = new ClsRMCVoucherData();
                        // VType, iBookNo, Quantity and iTagValue come from hidden columns filled
                        // by BindVouchersData, so the values saved are the ones that were loaded.
                        objData.iVoucherType = Convert.ToInt32(fgURPurchasegrid.GetText(j, "VType"));
                        objData.Date = iCurrentVDate;
                        objData.sVNO = Convert.ToString(fgURPurchasegrid.GetText(j, "sVoucherNumber"));
                        objData.sBillNo = Convert.ToString(fgURPurchasegrid.GetText(j, "sBillNo"));
                        objData.iBookNo = Convert.ToInt32(fgURPurchasegrid.GetText(j, "iBookNo"));

                        string sData = Convert.ToString(fgURPurchasegrid.GetText(j, "BillDate"));
                        // The bill date cell is read as display text and turned back into the
                        // integer date form through BL_DateTime, then stored in iBillDate.
                        Date date = objBLDate.StringToDate(sData);
                        int iBillDate = objBLDate.DateToInt(date);

                        objData.iBillDate = iBillDate;
                        // A product value of 0 is treated as no product chosen. The cell-leave
                        // handler also sets it to 0 for a payment line whose product is not
                        // taxable, so such a row stops here.
                        if (Convert.ToInt32(fgURPurchasegrid.GetValue(j, "iProductCodeName")) != 0)
                        {
                            objData.iProductCode = Convert.ToInt32(fgURPurchasegrid.GetValue(j, "iProductCodeName"));
                            // The product data is used only for the HSN test further down. If
                            // nothing comes back, that test is skipped.
                            lstProdCategory = objBLGen.GetProductData(objData.iProductCode.ToString(), ref sErrorMsg);
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.Arrow;
                            FMessageBox.Show("Product Code/Name field is mandatory", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        if (Convert.ToInt32(fgURPurchasegrid.GetValue(j, "iUQC")) != 0)
                        {
                            objData.iUnits = Convert.ToInt32(fgURPurchasegrid.GetValue(j, "iUQC"));
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.Arrow;
                            FMessageBox.Show("UQC field is mandatory", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }

                        // An empty cell is the only case reported as missing. The cell-leave
                        // handler turns non-numeric entries into "0.00", so values that reach here
                        // are normally numbers.
                        if (Convert.ToString(fgURPurchasegrid.GetText(j, "iCGST")) != "")
                        {
                            objData.CGST = Convert.ToDecimal(fgURPurchasegrid.GetText(j, "iCGST"));
                            dwCGST = Convert.ToDecimal(fgURPurchasegrid.GetText(j, "iCGST"));
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.Arrow;
                            FMessageBox.Show("CGST% field is mandatory", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        if (Convert.ToString(fgURPurchasegrid.GetText(j, "iSGST")) != "")
                        {
                            objData.SGST = Convert.ToDecimal(fgURPurchasegrid.GetText(j, "iSGST"));
                            dwSGST = Convert.ToDecimal(fgURPurchasegrid.GetText(j, "iSGST"));
                            // CGST and SGST are validated as a pair against the IGST rate list, so
                            // their sum must equal a whole rate: 9 + 9 = 18 passes, while 9 + 6 =
                            // 15 is rejected.
                            dTotal = Convert.ToDouble(Math.Abs((dwCGST + dwSGST)));
                            // Math.Abs makes the sign irrelevant: CGST of -9 and SGST of -9 total
                            // 18 and pass.
                            int iRatesValid = GetRatesValid(dTotal);
                            if (iRatesValid == 0)
                            {
                                Mouse.OverrideCursor = Cursors.Arrow;
                                FMessageBox.Show("Tax rate is not valid", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.Arrow;
                            FMessageBox.Show("SGST% field is mandatory", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        if (Convert.ToString(fgURPurchasegrid.GetText(j, "iIGST")) != "")
                        {
                            // The rate text is read twice, once into the row object and once into
                            // the working variable that the later checks use.
                            objData.IGST = Convert.ToDecimal(fgURPurchasegrid.GetText(j, "iIGST"));
                            dwIGST = Convert.ToDecimal(fgURPurchasegrid.GetText(j, "iIGST"));
                            // IGST is validated by itself against the same list; a row with all
                            // three at zero passes because 0 is in the list.
                            dTotal = Convert.ToDouble(Math.Abs((dwIGST)));
                            int iRatesValid = GetRatesValid(dTotal);
                            if (iRatesValid == 0)
                            {
                                Mouse.OverrideCursor = Cursors.Arrow;
                                FMessageBox.Show("Tax rate is not valid", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            // Only row 0 sets the tax mode; if row 0 has IGST 0, every later row
                            // with IGST above 0 fails the check below.
                            if (j == 0 && dwIGST > 0)
                            {
                                w = true;
                            }
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.Arrow;
                            FMessageBox.Show("IGST% field is mandatory", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        if (j > 0)
                        {
                            // For row 0 this check is skipped, so row 0 alone decides which kind
                            // of tax the whole grid must use.
                            if ((w == true && (dwCGST + dwSGST) > 0) || (w == false && dwIGST > 0))
                            {
                                Mouse.OverrideCursor = Cursors.Arrow;
                                FMessageBox.Show("All rows must be either CGST/SGST or IGST tax", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                            }
                        }

                        // The Amount column holds the loaded amount formatted with two decimals,
                        // and this amount is the base for all three tax amounts below.
                        dAmt = Convert.ToDecimal(fgURPurchasegrid.GetText(j, "dAmount"));

                        // Amounts stay zero when the rate is zero, so the sum checked below is
                        // zero only when every rate on the row is zero.
                        if (dwCGST > 0)
                        {
                            // The tax is rounded to two places through a string format. For
                            // example, 1234.50 at 9% gives 111.105, which is stored as 111.11
                            // under the default midpoint rule of ToString("F02").
                            dCGSTAmt = Convert.ToDecimal(((dAmt * dwCGST) / 100).ToString("F02"));
                            objData.CGSTAmount = dCGSTAmt;
                        }
                        if (dwSGST > 0)
                        {
                            // Same two-place rounding as CGST. For example, 1000 at 2.5% gives
                            // 25.00.
                            dSGSTAmt = Convert.ToDecimal(((dAmt * dwSGST) / 100).ToString("F02"));
                            objData.SGSTAmount = dSGSTAmt;
                        }
                        if (dwIGST > 0)
                        {
                            // For example, 1234.50 at 18% gives 222.21.
                            dIGSTAmt = Convert.ToDecimal(((dAmt * dwIGST) / 100).ToString("F02"));
                            objData.IGSTAmount = dIGSTAmt;
                        }
                        
                        // When the product lookup returned nothing, the HSN rule is skipped and a
                        // zero-tax row is accepted at any amount.
                        if(lstProdCategory.Count > 0)
                        {
                            // Products whose HSN starts with these prefixes must carry some tax
                            // once the amount passes 1500; at 1500 or below a zero-tax row is
                            // accepted.
                            if (lstProdCategory[0].HSN.StartsWith("9965") || lstProdCategory[0].HSN.StartsWith("9967"))
                            {
                                // The test is strictly greater than 1500: an amount of 1500.00
                                // with no tax passes, and 1500.01 with no tax is rejected.
                                if (dAmt > 1500)
                                {
                                    // Adds the rounded amounts, not the rates, so a positive rate
                                    // on a tiny amount that rounds to 0.00 still counts as no tax.
                                    decimal dbReset = Convert.ToDecimal(dCGSTAmt + dSGSTAmt + dIGSTAmt);
                                    if (dbReset == 0)
                                    {
                                        Mouse.OverrideCursor = Cursors.Arrow;
                                        FMessageBox.Show("Tax is mandatory for product '" + lstProdCategory[0].Name + "'", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                }
                            }
                        }
                        
                        // When the grid changes the rates of a line already loaded, the loaded
                        // entry is overwritten in place and its voucher is queued so that its
                        // earlier posting can be redone later in this method.
                        if (lstVouchersData.Where(x => x.iVoucherType == objData.iVoucherType && x.sVNO == objData.sVNO && x.iProductCode == objData.iProductCode).Count() > 0)
                        {
                            // The key is voucher type, voucher number and product, and only the
                            // first match is updated. Two lines of one voucher with the same
                            // product therefore both compare against that first line.
                            List<ClsRMCVoucherData> lstChecks = lstVouchersData.Where(x => x.iVoucherType == objData.iVoucherType && x.sVNO == objData.sVNO && x.iProductCode == objData.iProductCode).ToList();
                            if (lstChecks.Count > 0)
                            {
                                // Any one of the three rates differing is enough. The amounts
                                // written with them are the ones just computed for this grid row.
                                if (lstChecks[0].CGST != dwCGST || lstChecks[0].SGST != dwSGST || lstChecks[0].IGST != dwIGST)
                                {
                                    lstChecks[0].CGST = dwCGST;
                                    lstChecks[0].SGST = dwSGST;
                                    lstChecks[0].IGST = dwIGST;
                                    lstChecks[0].CGSTAmount = dCGSTAmt;
                                    lstChecks[0].SGSTAmount = dSGSTAmt;
                                    lstChecks[0].IGSTAmount = dIGSTAmt;

                                    // Only the voucher key is queued. The lines themselves are
                                    // taken again from lstVouchersData when the reverse posting
                                    // runs.
                                    lstReversePostingVouchersData.Add(new ClsRMCVoucherData
                                    {
                                        iVoucherType = objData.iVoucherType,
                                        sVNO = objData.sVNO,
                                    });
                                }
                            }
                        }

                        // The amount, quantity, narration, remarks and tag are set after the rate
                        // checks, so a row that fails validation never gets them.
                        objData.Amount = dAmt;
                        objData.dQty = Convert.ToDecimal(fgURPurchasegrid.GetText(j, "Quantity"));
                        objData.snarration = Convert.ToString(fgURPurchasegrid.GetText(j, "sNarration"));
                        objData.sRemarks = Convert.ToString(fgURPurchasegrid.GetText(j, "sRemarks"));
                        // The tag cell is stored as text by BindVouchersData and converted back to
                        // an integer here.
                        objData.iTagValue = Convert.ToInt32(fgURPurchasegrid.GetText(j, "iTagValue"));
                        // The abbreviation is looked up per row from its voucher type, so rows of
                        // different voucher types get different prefixes in their key.
                        string sAbbr = objBLGen.GetsAbbrByVType(Convert.ToInt32(fgURPurchasegrid.GetText(j, "VType")), ref sErrorMsg);
                        // The self-invoice key is "<voucher abbreviation>:<voucher number>". Saved
                        // self-invoice lines are later matched on this form, so the separator must
                        // stay ":".
                        string sSelfInvoice = sAbbr + ":" + Convert.ToString(fgURPurchasegrid.GetText(j, "sVoucherNumber"));
                        // For example, abbreviation "AB" and voucher number "15" give the key
                        // "AB:15".
                        objData.SelfInvVoucherNo = sSelfInvoice;

                        // Month, year and payment type are copied from the first loaded entry, so
                        // both lists are assumed to be non-empty here and to hold an entry of this
                        // voucher type; otherwise indexing [0] throws.
                        if (!bRCMCal)
                        {
                            // Outside RCM mode the constructor has already narrowed
                            // lstVouchersData to the current voucher, so month and year come from
                            // that voucher's first line. In RCM mode lstCurrentVoucherdata plays
                            // the same role.
                            objData.sMonth = lstVouchersData[0].sMonth;
                            objData.sYear = lstVouchersData[0].sYear;
                            objData.iPurPmtType = lstVouchersData.Where(x => x.iVoucherType == objData.iVoucherType).ToList()[0].iPurPmtType;
                        }
                        else
                        {
                            objData.sMonth = lstCurrentVoucherdata[0].sMonth;
                            objData.sYear = lstCurrentVoucherdata[0].sYear;
                            objData.iPurPmtType = lstCurrentVoucherdata.Where(x => x.iVoucherType == objData.iVoucherType).ToList()[0].iPurPmtType;
                        }                        

                        // Rows are collected in grid order and only after every check on the row
                        // has passed.
                        lstTemp.Add(objData);
                    }

                    // This branch runs only when a self-invoice was posted earlier without a
                    // vendor account. It reloads that voucher and either deletes it or rewrites it
                    // so that only lines still not covered by this save remain.
                    if (!string.IsNullOrEmpty(sInvNoWithoutVendorAcc))
                    {
                        int iNarrationFId = 0;
                        string sCreditAccName = string.Empty;
                        // The RCM voucher sections are read here only to find the voucher type of
                        // the earlier self-invoice.
                        List<IdNameTag> lstVal = objBLPref.GetRCMVouchersSections(iCompId, ref sErrorMsg);
                        // The voucher type is taken from the section whose Tag is 2; if there is
                        // no such section, [0] throws and the catch below reports the error.
                        int iVTypeId = lstVal.Where(x => Convert.ToInt32(x.Tag) == 2).ToList()[0].ID;
                        Transaction SavedSalesData = new Transaction();
                        TransVoucherW objData1 = null;
                        // The earlier self-invoice is loaded by voucher type and number. Its
                        // header fields are kept and only its header extras and body lines are
                        // replaced further down.
                        SavedSalesData = objBLGen.LoadVoucherByVoucherNo(iVTypeId, sInvNoWithoutVendorAcc, objData1);

                        // A voucher with no body lines skips the whole rewrite and delete step,
                        // and the posting paths below still run.
                        TransBody[] arrBodyData = SavedSalesData.BodyData;
                        List<ClsRMCVoucherData> lstSData = new List<ClsRMCVoucherData>();
                        ClsRMCVoucherData objSData = new ClsRMCVoucherData();
                        
                        if(arrBodyData != null)
                        {
                            // The last argument is 1 for this narration lookup and 0 for the
                            // body-field lookup further down, matching the header and body flag
                            // bits OR-ed onto the ids.
                            List<IDNameTag> lstFIDs = objBLGen.GetFieldsId(iCompId, iVTypeId, "'sNarration'", 1);
                            if(lstFIDs.Count > 0)
                            {
                                if (lstFIDs.Where(y => y.Tag == "sNarration").ToList().Count > 0)
                                {
                                    // The field id is OR-ed with a fixed flag bit before it is
                                    // compared with HeaderExtra ids; header fields use this bit
                                    // and body fields use the 16777216 bit further down, so the
                                    // two must not be swapped.
                                    iNarrationFId = lstFIDs.Where(y => y.Tag == "sNarration").ToList()[0].Id | 67108864;
                                }
                            }

                            // If several header entries match, the last one wins; its Tag becomes
                            // the narration of every line reloaded below.
                            for (int i1 = 0; i1 < SavedSalesData.HeaderExtra.Count(); i1++)
                            {
                                if(SavedSalesData.HeaderExtra[i1].ID == iNarrationFId)
                                {
                                    sCreditAccName = Convert.ToString(SavedSalesData.HeaderExtra[i1].Tag);
                                }
                            }

                            // Each saved body line becomes one ClsRMCVoucherData carrying its
                            // product, quantity, gross amount, tag and the narration found above.
                            for (int i1 = 0; i1 < arrBodyData.Count(); i1++)
                            {
                                objSData = new ClsRMCVoucherData();
                                objSData.snarration = sCreditAccName;
                                objSData.iTagValue = SavedSalesData.BodyData[i1].FATag;
                                objSData.iProductCode = SavedSalesData.BodyData[i1].Sales.Product;
                                objSData.dQty = SavedSalesData.BodyData[i1].Sales.Quantity;
                                objSData.Amount = SavedSalesData.BodyData[i1].Sales.Gross;
                                // Body extras are matched by name. Names other than the four
                                // handled are ignored, and a missing name leaves that property at
                                // its default.
                                for (int j1 = 0; j1 < arrBodyData[i1].BodyExtra.Count(); j1++)
                                {
                                    string fTag = arrBodyData[i1].BodyExtra[j1].Name;
                                    switch (fTag)
                                    {
                                        case "VNO":
                                            objSData.sVNO = Convert.ToString(arrBodyData[i1].BodyExtra[j1].Tag);
                                            break;
                                        case "BillNo":
                                            objSData.sBillNo = Convert.ToString(arrBodyData[i1].BodyExtra[j1].Tag);
                                            break;
                                        case "BillDate":
                                            objSData.iBillDate = Convert.ToInt32(arrBodyData[i1].BodyExtra[j1].Tag);
                                            break;
                                        case "Remarks":
                                            objSData.sRemarks = Convert.ToString(arrBodyData[i1].BodyExtra[j1].Tag);
                                            break;
                                    }
                                }

                                // The tax rates come from the screen data inputs named CGST, SGST
                                // and IGST. Rates only are read here, not tax amounts.
                                for (int j1 = 0; j1 < arrBodyData[i1].Sales.ScreenData.Count(); j1++)
                                {
                                    string fTag = arrBodyData[i1].Sales.ScreenData[j1].FieldName;
                                    switch (fTag)
                                    {
                                        case "CGST":
                                            objSData.CGST = Convert.ToDecimal(arrBodyData[i1].Sales.ScreenData[j1].Input);
                                            break;
                                        case "SGST":
                                            objSData.SGST = Convert.ToDecimal(arrBodyData[i1].Sales.ScreenData[j1].Input);
                                            break;
                                        case "IGST":
                                            objSData.IGST = Convert.ToDecimal(arrBodyData[i1].Sales.ScreenData[j1].Input);
                                            break;
                                    }
                                }

                                lstSData.Add(objSData);
                            }

                            List<ClsRMCVoucherData> lstSelfInvoiceData = new List<ClsRMCVoucherData>();
                            // lstCurrentVoucherdata now holds the rows just built from the grid,
                            // so the caller sees the edited values after the window closes.
                            lstCurrentVoucherdata = lstTemp.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList();
                            // The self-invoice list starts with the current voucher's edited rows
                            // and then takes the other loaded lines.
                            lstSelfInvoiceData = lstSelfInvoiceData.Concat(lstCurrentVoucherdata.ToList()).ToList();
                            if (!bRCMCal)
                            {
                                // Running the same filter again in the posting paths below removes
                                // nothing more, because the current voucher's lines are already
                                // gone from lstVouchersData.
                                lstVouchersData = lstVouchersData.Where(x => !lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO)).ToList();
                            }
                            lstSelfInvoiceData = lstSelfInvoiceData.Concat(lstVouchersData.ToList()).ToList();

                            // Saved lines whose voucher number already belongs to a self-invoice
                            // being posted now are dropped; sVNO on saved lines holds the
                            // "abbr:number" key set above.
                            lstSData = lstSData.Where(x => !lstSelfInvoiceData.Any(y => y.SelfInvVoucherNo == x.sVNO)).ToList();
                            // If every saved line is covered by the new posting, the old voucher
                            // is deleted outright instead of being rewritten empty.
                            if (!(lstSData.Count > 0))
                            {
                                VoucherDeleteStatus objVStatus = null;
                                // The delete request carries the voucher type, the voucher number
                                // and the logged-in id from the application properties.
                                Output ostt = Connection.CallServeRequest(ServiceType.TransM, new object[] { TransMethods.DeleteTransactions, iVTypeId, sInvNoWithoutVendorAcc, Convert.ToInt32(Application.Current.Properties["LogId"]) });
                                objVStatus = ostt.ReturnData as VoucherDeleteStatus;
                                // ReturnData is cast with "as", so a reply of any other type
                                // leaves objVStatus null and this access throws into the catch
                                // below.
                                if (objVStatus.Deleted == true)
                                {
                                    FConvert.LogFile("BeldaVikBL.log", DateTime.Now.ToString() + " [BLPreferences] DeleteRowSelfInvoicesVoucher : Self Invoice deleted successfully.");
                                }
                                else
                                {
                                    // Only the first error in the reply is written to the log.
                                    FConvert.LogFile("BeldaVikBL.log", DateTime.Now.ToString() + " [BLPreferences] DeleteRowSelfInvoicesVoucher : Self Invoice delete failed - " + objVStatus.Errors[0].ToString());
                                }
                            }
                            else
                            {
                                // Field ids are looked up again for the rewrite. Any tag not found
                                // keeps the id 0 in the entries built below.
                                iNarrationFId = 0;
                                int iVoucherNoFId = 0, iBillNoFId = 0, iBillDateFId = 0, iRemarksFId = 0;
                                int iCGSTFId = 0, iSGSTFId = 0, iIGSTFId = 0;
                                short iCGSTColMap = 0, iSGSTColMap = 0, iIGSTColMap = 0;

                                lstFIDs = objBLGen.GetFieldsId(iCompId, iVTypeId, "'sNarration'", 1);
                                List<IDNameTag> lstFIDs1 = objBLGen.GetFieldsId(iCompId, iVTypeId, "'VNO','BillNo','BillDate','Remarks'", 0);
                                // Screen fields are looked up by caption and give both the field
                                // id and the column map used in ScreenData.
                                List<ClsScreenFields> lstScreenFIds = objBLGen.GetScreenFieldIds(iVTypeId, "'CGST','SGST','IGST'");
                                if (lstFIDs.Count > 0)
                                {
                                    if (lstFIDs.Where(y => y.Tag == "sNarration").ToList().Count > 0)
                                    {
                                        iNarrationFId = lstFIDs.Where(y => y.Tag == "sNarration").ToList()[0].Id | 67108864;
                                    }
                                }
                                if (lstFIDs1.Count > 0)
                                {
                                    if (lstFIDs1.Where(y => y.Tag == "VNO").ToList().Count > 0)
                                    {
                                        iVoucherNoFId = lstFIDs1.Where(y => y.Tag == "VNO").ToList()[0].Id | 16777216;
                                    }
                                    if (lstFIDs1.Where(y => y.Tag == "BillNo").ToList().Count > 0)
                                    {
                                        iBillNoFId = lstFIDs1.Where(y => y.Tag == "BillNo").ToList()[0].Id | 16777216;
                                    }
                                    if (lstFIDs1.Where(y => y.Tag == "BillDate").ToList().Count > 0)
                                    {
                                        iBillDateFId = lstFIDs1.Where(y => y.Tag == "BillDate").ToList()[0].Id | 16777216;
                                    }
                                    if (lstFIDs1.Where(y => y.Tag == "Remarks").ToList().Count > 0)
                                    {
                                        iRemarksFId = lstFIDs1.Where(y => y.Tag == "Remarks").ToList()[0].Id | 16777216;
                                    }
                                }
                                if (lstScreenFIds.Count > 0)
                                {
                                    if (lstScreenFIds.Where(y => y.sCaption == "CGST").ToList().Count > 0)
                                    {
                                        iCGSTFId = lstScreenFIds.Where(y => y.sCaption == "CGST").ToList()[0].iFieldId;
                                        // The column map must fit in a short. A larger value makes
                                        // Convert.ToInt16 throw, which ends the save in the catch.
                                        iCGSTColMap = Convert.ToInt16(lstScreenFIds.Where(y => y.sCaption == "CGST").ToList()[0].iColMap);
                                    }
                                    if (lstScreenFIds.Where(y => y.sCaption == "SGST").ToList().Count > 0)
                                    {
                                        iSGSTFId = lstScreenFIds.Where(y => y.sCaption == "SGST").ToList()[0].iFieldId;
                                        iSGSTColMap = Convert.ToInt16(lstScreenFIds.Where(y => y.sCaption == "SGST").ToList()[0].iColMap);
                                    }
                                    if (lstScreenFIds.Where(y => y.sCaption == "IGST").ToList().Count > 0)
                                    {
                                        iIGSTFId = lstScreenFIds.Where(y => y.sCaption == "IGST").ToList()[0].iFieldId;
                                        iIGSTColMap = Convert.ToInt16(lstScreenFIds.Where(y => y.sCaption == "IGST").ToList()[0].iColMap);
                                    }
                                }

                                // Header extras are replaced by a single narration entry taken
                                // from the first remaining line; lstSData is non-empty in this
                                // branch.
                                SavedSalesData.HeaderExtra = new IdNamePair[1];
                                SavedSalesData.HeaderExtra[0] = new IdNamePair();
                                SavedSalesData.HeaderExtra[0].ID = iNarrationFId;
                                SavedSalesData.HeaderExtra[0].Tag = lstSData[0].snarration;

                                // The body is rebuilt only from the saved lines that remain. Lines
                                // dropped above are no longer in the rewritten voucher.
                                SavedSalesData.BodyData = new TransBody[lstSData.Count()];
                                for (int i1 = 0; i1 < lstSData.Count(); i1++)
                                {
                                    string sVNO = string.Empty;
                                    SavedSalesData.BodyData[i1] = new TransBody();
                                    SavedSalesData.BodyData[i1].FATag = lstSData[i1].iTagValue;
                                    SavedSalesData.BodyData[i1].Sales = new TransSales();
                                    SavedSalesData.BodyData[i1].Sales.Product = lstSData[i1].iProductCode;
                                    // Reloaded lines never set iVoucherType, so it is zero and the
                                    // voucher type is worked out from the abbreviation before the
                                    // ":" in sVNO.
                                    if (lstSData[i1].iVoucherType == 0)
                                    {
                                        string sWholeVNo = lstSData[i1].sVNO;
                                        // For example, "XY:15" splits into "XY" and "15", and the
                                        // part before the colon is used. A number with no colon is
                                        // used whole as the abbreviation.
                                        string[] arrWloVNo = sWholeVNo.Split(':');
                                        string sAbbr = arrWloVNo[0];
                                        // The voucher type found from the abbreviation only
                                        // decides how the quantity is written.
                                        int iVType = objBLGen.GetVoucherTypebyAbbr(iCompId, sAbbr);
                                        string sPmtPurType = objBLPref.PurchasePaymentVoucher(iCompId, iVType);
                                        // Purchase lines keep their absolute quantity; any other
                                        // kind is posted with quantity 1.
                                        if (sPmtPurType == "Purchase")
                                        {
                                            // A negative quantity such as -3 is written as 3.
                                            SavedSalesData.BodyData[i1].Sales.Quantity = Convert.ToDecimal(Math.Abs(lstSData[i1].dQty));
                                        }
                                        else
                                        {
                                            SavedSalesData.BodyData[i1].Sales.Quantity = 1;
                                        }
                                    }
                                    else
                                    {
                                        string sPmtPurType = objBLPref.PurchasePaymentVoucher(iCompId, lstSData[i1].iVoucherType);
                                        if (sPmtPurType == "Purchase")
                                        {
                                            SavedSalesData.BodyData[i1].Sales.Quantity = Convert.ToDecimal(Math.Abs(lstSData[i1].dQty));
                                        }
                                        else
                                        {
                                            SavedSalesData.BodyData[i1].Sales.Quantity = 1;
                                        }
                                    }
                                    // Gross and OrigGross both receive the saved amount unchanged.
                                    SavedSalesData.BodyData[i1].Sales.Gross = lstSData[i1].Amount;
                                    SavedSalesData.BodyData[i1].Sales.OrigGross = lstSData[i1].Amount;
                                    // Exactly four extras are written in a fixed order: voucher
                                    // number, bill number, bill date and remarks. An id left at 0
                                    // above is written as 0.
                                    SavedSalesData.BodyData[i1].BodyExtra = new IdNamePair[4];
                                    // A number without ":" is given its voucher abbreviation, so
                                    // every stored voucher number uses the same "abbr:number"
                                    // form.
                                    if (!lstSData[i1].sVNO.Contains(":"))
                                    {
                                        string sAbbr = objBLGen.GetsAbbrByVType(lstSData[i1].iVoucherType, ref sErrorMsg);
                                        sVNO = sAbbr + ":" + lstSData[i1].sVNO;
                                        SavedSalesData.BodyData[i1].BodyExtra[0] = new IdNamePair();
                                        SavedSalesData.BodyData[i1].BodyExtra[0].ID = iVoucherNoFId;
                                        SavedSalesData.BodyData[i1].BodyExtra[0].Tag = sVNO;
                                    }
                                    else
                                    {
                                        SavedSalesData.BodyData[i1].BodyExtra[0] = new IdNamePair();
                                        SavedSalesData.BodyData[i1].BodyExtra[0].ID = iVoucherNoFId;
                                        SavedSalesData.BodyData[i1].BodyExtra[0].Tag = lstSData[i1].sVNO;
                                    }
                                    SavedSalesData.BodyData[i1].BodyExtra[1] = new IdNamePair();
                                    SavedSalesData.BodyData[i1].BodyExtra[1].ID = iBillNoFId;
                                    SavedSalesData.BodyData[i1].BodyExtra[1].Tag = lstSData[i1].sBillNo;
                                    SavedSalesData.BodyData[i1].BodyExtra[2] = new IdNamePair();
                                    SavedSalesData.BodyData[i1].BodyExtra[2].ID = iBillDateFId;
                                    // The bill date is written in the integer form read from the
                                    // saved voucher.
                                    SavedSalesData.BodyData[i1].BodyExtra[2].Tag = lstSData[i1].iBillDate;
                                    SavedSalesData.BodyData[i1].BodyExtra[3] = new IdNamePair();
                                    SavedSalesData.BodyData[i1].BodyExtra[3].ID = iRemarksFId;
                                    SavedSalesData.BodyData[i1].BodyExtra[3].Tag = lstSData[i1].sRemarks;
                                    // Exactly three screen entries are written in a fixed order:
                                    // CGST, SGST and IGST. Each carries the line's rate as its
                                    // input.
                                    SavedSalesData.BodyData[i1].Sales.ScreenData = new ScreenData[3];
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[0] = new ScreenData();
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[0].FieldId = iCGSTFId;
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[0].ColMap = iCGSTColMap;
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[0].Input = lstSData[i1].CGST;
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[1] = new ScreenData();
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[1].FieldId = iSGSTFId;
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[1].ColMap = iSGSTColMap;
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[1].Input = lstSData[i1].SGST;
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[2] = new ScreenData();
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[2].FieldId = iIGSTFId;
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[2].ColMap = iIGSTColMap;
                                    SavedSalesData.BodyData[i1].Sales.ScreenData[2].Input = lstSData[i1].IGST;
                                }

                                VoucherPostStatus a = null;
                                // The rewritten voucher goes back through SaveTransactions with
                                // the same logged-in id. Its reply is read only when one comes
                                // back, and no log line is written for this step.
                                Output o = Connection.CallServeRequest(ServiceType.TransM, new object[] { TransMethods.SaveTransactions, SavedSalesData, Convert.ToInt32(Application.Current.Properties["LogId"]) });
                                if (o != null)
                                {
                                    a = o.ReturnData as VoucherPostStatus;
                                }
                            }
                        }
                    }

                    // The three save paths below are exclusive: reverse charge re-posts the month;
                    // otherwise bClearData decides between resetting other vouchers and posting
                    // self-invoices.
                    if (lstTemp != null)
                    {
                        // With no rows read from the grid, this block is skipped. No posting
                        // happens, no message is shown and the window stays open.
                        if (lstTemp.Count > 0)
                        {
                            // Reverse charge is tested first, so bClearData is not consulted when
                            // it is set.
                            if (bRCMReverseCharge)
                            {
                                List<ClsRMCVoucherData> lstSelfInvoiceData = new List<ClsRMCVoucherData>();
                                // The edited rows of the current voucher replace its loaded copy,
                                // so the month is posted with the values from the grid.
                                lstCurrentVoucherdata = lstTemp.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList();
                                lstSelfInvoiceData = lstSelfInvoiceData.Concat(lstCurrentVoucherdata.ToList()).ToList();
                                if (!bRCMCal)
                                {
                                    // When not in RCM calculation mode, the loaded copy of the
                                    // current voucher is removed so that it is not posted twice
                                    // alongside the edited rows from lstTemp.
                                    lstVouchersData = lstVouchersData.Where(x => !lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO)).ToList();
                                }                                
                                lstSelfInvoiceData = lstSelfInvoiceData.Concat(lstVouchersData.ToList()).ToList();

                                // The true flag and the wizard message string are the arguments
                                // that set this call apart from the one in the self-invoice path.
                                // A returned value above zero is logged as success.
                                int iSIVoucherType = objBLPref.PostRCMSelfInvoicesVouchers(iCompId, iRCMVoucherType, lstSelfInvoiceData, iCurrentVDate, bMEntity, true, sTagVoucherPrefix, sDelSelfInvoicePostedVNo, null, sWizardMsg);

                                if (iSIVoucherType > 0)
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted successfully.");
                                }
                                else
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Self Invoices data posted failed.");
                                }
                            }
                            else
                            {
                                if (bClearData)
                                {
                                    // In clear mode the edited rows are used only to find which
                                    // loaded lines belong to the current voucher.
                                    lstCurrentVoucherdata = lstTemp.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList();
                                    // In clear mode only the other vouchers are reset; the current
                                    // voucher's rows are left out of the reset.
                                    lstVouchersData = lstVouchersData.Where(x => !lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO)).ToList();
                                    // With no other voucher left, nothing is reset and nothing is
                                    // logged.
                                    if (lstVouchersData.Count() > 0)
                                    {
                                        // Called with bClearData true, so the other vouchers'
                                        // lines are reset, not saved.
                                        i = objBLPref.ResetOrSaveRCMVoucherData(iCompId, lstVouchersData, bClearData, null);
                                        if (i == 1)
                                        {
                                            FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted successfully ");
                                        }
                                        else
                                        {
                                            FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted failed ");
                                        }
                                    }
                                }
                                else if (!bClearData)
                                {
                                    List<ClsRMCVoucherData> lstSelfInvoiceData = new List<ClsRMCVoucherData>();                                    
                                    // The current voucher's edited rows are filtered by product
                                    // category before they join the self-invoice list.
                                    lstCurrentVoucherdata = lstTemp.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList();
                                    // Only the current voucher's rows pass through this category
                                    // filter. Other loaded lines are added below without it.
                                    foreach(ClsRMCVoucherData item in lstCurrentVoucherdata)
                                    {
                                        // Lines of exempted, nil or non-GST products are left out
                                        // of the self-invoice; the category comes from the product
                                        // list passed in.
                                        if(lstProducts.Where(x=>x.iMasterId == item.iProductCode && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).Count() <= 0)
                                        {
                                            lstSelfInvoiceData.Add(item);
                                        }
                                    }                                    
                                    if (!bRCMCal)
                                    {
                                        lstVouchersData = lstVouchersData.Where(x => !lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO)).ToList();
                                    }                                    
                                    // The other vouchers' lines follow the current voucher's rows
                                    // in the list that is posted.
                                    lstSelfInvoiceData = lstSelfInvoiceData.Concat(lstVouchersData.ToList()).ToList();

                                    if(lstReversePostingVouchersData.Count > 0)
                                    {
                                        List<ClsRMCVoucherData> lstReversePostData = new List<ClsRMCVoucherData>();
                                        // The current voucher is excluded here because it is
                                        // posted again through PostRCMSelfInvoicesVouchers just
                                        // below.
                                        lstReversePostingVouchersData = lstReversePostingVouchersData.Where(x => !lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO)).ToList();
                                        if (lstReversePostingVouchersData.Count > 0)
                                        {
                                            foreach (ClsRMCVoucherData item in lstReversePostingVouchersData)
                                            {
                                                // The lines are collected from lstVouchersData,
                                                // where their rates were already overwritten in the
                                                // row loop, so the save carries the new rates.
                                                lstReversePostData = lstReversePostData.Concat(lstVouchersData.Where(x => x.iVoucherType == item.iVoucherType && x.sVNO == item.sVNO).ToList()).ToList();
                                            }
                                            // Called with bClearData false here, so the collected
                                            // lines are saved, not reset, before the self-invoices
                                            // are posted.
                                            i = objBLPref.ResetOrSaveRCMVoucherData(iCompId, lstReversePostData, bClearData, null);
                                            if (i == 1)
                                            {
                                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted successfully ");
                                            }
                                            else
                                            {
                                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted failed ");
                                            }
                                        }
                                    }
                                    
                                    // Same posting call as the reverse-charge path, but with the
                                    // flag false and an empty wizard message.
                                    int iSIVoucherType = objBLPref.PostRCMSelfInvoicesVouchers(iCompId, iRCMVoucherType, lstSelfInvoiceData, iCurrentVDate, bMEntity, false, sTagVoucherPrefix, sDelSelfInvoicePostedVNo, null, "");

                                    if (iSIVoucherType > 0)
                                    {
                                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted successfully.");
                                    }
                                    else
                                    {
                                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Self Invoices data posted failed.");
                                    }
                                }
                                else
                                {
                                    Mouse.OverrideCursor = Cursors.Arrow;
                                    this.Close();
                                }
                            }
                            // The window closes after any posting attempt, whether it succeeded or
                            // failed; the outcome goes only to the log.
                            this.Close();
                        }
                    }
                    else
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                        FMessageBox.Show("Data not available.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // Reached only when the grid reports no rows at all.
                    Mouse.OverrideCursor = Cursors.Arrow;
                    FMessageBox.Show("Data not available.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                }                
                // Also runs after Close on the success path, so the cursor is never left as the
                // wait cursor.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch(Exception ex)
            {
                // Any exception, including a failed conversion of a cell or an empty list indexed
                // with [0], lands here. The message is shown and logged, and the window stays
                // open.
                Mouse.OverrideCursor = Cursors.Arrow;
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Handles leaving the product cell and each of the three tax cells. The column names are
        /// tested in turn, and only the block for the column just left does anything.
        /// </summary>
        private void fgURPurchasegrid_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                if (e.ColumnName == "iProductCodeName")
                {
                    // Rows with no voucher type, such as the blank trailing row, skip the product
                    // check.
                    int iVType = Convert.ToInt32(fgURPurchasegrid.GetText(e.RowIndex, "VType"));
                    if (iVType != 0)
                    {
                        string sPaymentPurchase = objBLPref.PurchasePaymentVoucher(iCompId, iVType);
                        if (sPaymentPurchase == "Payments")
                        {
                            // Only payment vouchers get this check: a taxable product fills in its
                            // default unit, while any other product is cleared and the user is
                            // told why.
                            int iProductId = fgURPurchasegrid.GetValue(e.RowIndex, "iProductCodeName");
                            // Only a result of 1 counts as taxable here. Any other value clears
                            // the product.
                            int iIsProdcutCategory = objBLGen.GetIsProdcutCategory(iProductId);
                            if (iIsProdcutCategory == 1)
                            {
                                int iDefaultUQCId = objBLGen.GetDefaultBaseUnit(iProductId);
                                // The unit cell gets the product's default base unit, so the user
                                // need not pick a UQC for a taxable payment line.
                                fgURPurchasegrid.SetCellText(e.RowIndex, "iUQC", iDefaultUQCId);
                            }
                            else
                            {
                                FMessageBox.Show("Your selected product of product category is exempted or nil or non-gst.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                // Clearing the product to 0 means save stops on this row with the
                                // product-mandatory message until another product is chosen.
                                fgURPurchasegrid.SetCellText(e.RowIndex, "iProductCodeName", 0);
                            }
                        }
                    }
                }

                if (e.ColumnName == "iCGST")
                {
                    // A value that is not a number resets only this column and leaves SGST and
                    // IGST as they were.
                    string value = Convert.ToString(((FGrid)sender).GetText(e.RowIndex, "iCGST"));
                    if (!objBE.IsValidNumber(value))
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "iCGST", "0.00");
                        return;
                    }

                    // The category test uses the product list passed to the constructor, not a
                    // fresh lookup.
                    int iProductId = fgURPurchasegrid.GetValue(e.RowIndex, "iProductCodeName");
                    // Exempted, nil and non-GST products are held at 0% whatever the user types.
                    if (lstProducts.Where(x => x.iMasterId == iProductId && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).Count() > 0)
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "iCGST", "0.00");
                        return;
                    }

                    int iValid = 0;
                    // The typed value is compared as a double, so "9" and "9.00" both match the
                    // entry 9.
                    decimal dData = Convert.ToDecimal(((FGrid)sender).GetText(e.RowIndex, "iCGST"));
                    // These are the per-side CGST/SGST rates, each half of an IGST rate in the
                    // list in GetRatesValid, so a pair that passes here also passes the sum check
                    // at save.
                    List<double> lstRatesData = new List<double> { 0, 0.05, 0.125, 0.5, 0.75, 1.5, 2.5, 3, 3.75, 6, 9, 14 };
                    if (lstRatesData.Count() > 0)
                    {
                        for (int i = 0; i < lstRatesData.Count(); i++)
                        {
                            // The loop does not stop at a match. iValid only changes from 0 to 1.
                            if (lstRatesData[i] == Convert.ToDouble(dData))
                            {
                                iValid = 1;
                            }
                        }
                    }

                    if (iValid == 1)
                    {
                        // A valid CGST is copied to SGST and IGST is cleared, so the two sides
                        // stay equal and the row stays intra-state. An invalid value clears all
                        // three.
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iCGST", dData);
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iSGST", dData);
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iIGST", "0.00");
                    }
                    else if (iValid == 0)
                    {
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iCGST", "0.00");
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iSGST", "0.00");
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iIGST", "0.00");
                    }
                }

                if (e.ColumnName == "iSGST")
                {
                    // Same number and category checks as for CGST, applied to the SGST column.
                    string value = Convert.ToString(((FGrid)sender).GetText(e.RowIndex, "iSGST"));
                    if (!objBE.IsValidNumber(value))
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "iSGST", "0.00");
                        return;
                    }

                    int iProductId = fgURPurchasegrid.GetValue(e.RowIndex, "iProductCodeName");
                    if (lstProducts.Where(x => x.iMasterId == iProductId && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).Count() > 0)
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "iSGST", "0.00");
                        return;
                    }

                    int iValid = 0;
                    decimal dData = Convert.ToDecimal(((FGrid)sender).GetText(e.RowIndex, "iSGST"));
                    // Same per-side list as in the CGST block.
                    List<double> lstRatesData = new List<double> { 0, 0.05, 0.125, 0.5, 0.75, 1.5, 2.5, 3, 3.75, 6, 9, 14 };
                    if (lstRatesData.Count() > 0)
                    {
                        for (int i = 0; i < lstRatesData.Count(); i++)
                        {
                            if (lstRatesData[i] == Convert.ToDouble(dData))
                            {
                                iValid = 1;
                            }
                        }
                    }

                    if (iValid == 1)
                    {
                        // SGST alone is not mirrored back to CGST, so an unequal pair can remain
                        // until save, where the sum check rejects it.
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iSGST", dData);
                    }
                    else if (iValid == 0)
                    {
                        // An SGST value outside the list clears all three rates, not only SGST.
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iCGST", "0.00");
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iSGST", "0.00");
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iIGST", "0.00");
                    }
                }

                if (e.ColumnName == "iIGST")
                {
                    // Same number and category checks, applied to the IGST column.
                    string value = Convert.ToString(((FGrid)sender).GetText(e.RowIndex, "iIGST"));
                    if (!objBE.IsValidNumber(value))
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "iIGST", "0.00");
                        return;
                    }

                    int iProductId = fgURPurchasegrid.GetValue(e.RowIndex, "iProductCodeName");
                    if (lstProducts.Where(x => x.iMasterId == iProductId && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).Count() > 0)
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "iIGST", "0.00");
                        return;
                    }

                    int iValid = 0;
                    decimal dData = Convert.ToDecimal(((FGrid)sender).GetText(e.RowIndex, "iIGST"));
                    // Same list as GetRatesValid, so an IGST accepted here also passes the check
                    // at save.
                    List<double> lstRatesData = new List<double> { 0, 0.1, 0.25, 1, 1.5, 3, 5, 6, 7.5, 12, 18, 28 };
                    if (lstRatesData.Count() > 0)
                    {
                        for (int i = 0; i < lstRatesData.Count(); i++)
                        {
                            if (lstRatesData[i] == Convert.ToDouble(dData))
                            {
                                iValid = 1;
                            }
                        }
                    }

                    if (iValid == 1)
                    {
                        // A zero IGST leaves CGST and SGST as they are; a non-zero IGST clears
                        // them so the row holds only one kind of tax.
                        if (dData == 0)
                        {
                            fgURPurchasegrid.SetCellText(e.RowIndex, "iIGST", dData);
                        }
                        else
                        {
                            fgURPurchasegrid.SetCellText(e.RowIndex, "iIGST", dData);
                            fgURPurchasegrid.SetCellText(e.RowIndex, "iCGST", "0.00");
                            fgURPurchasegrid.SetCellText(e.RowIndex, "iSGST", "0.00");
                        }
                    }
                    else if (iValid == 0)
                    {
                        // An IGST value outside the list clears all three rates.
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iCGST", "0.00");
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iSGST", "0.00");
                        fgURPurchasegrid.SetCellText(e.RowIndex, "iIGST", "0.00");
                    }
                }
            }
            catch(Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] fgURPurchasegrid_CellLeave : " + ex.Message);
            }
        }

        #endregion

        #region - Methods -
        /// <summary>
        /// Sets bRCMClose so the caller can tell a cancel apart from the close that follows a save.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            bRCMClose = true;
            this.Close();
        }
        /// <summary>
        /// Builds the columns for either grid. The monthly grid (fgURPurchasegridforday) has no
        /// Mandatory flags and no Quantity or Tag columns. In the editable grid, iIsIGST sets which
        /// tax columns can be edited: 0 allows CGST/SGST only, 1 allows IGST only, and 2 (payment
        /// vouchers) allows all three.
        /// </summary>
        private void CreateColumnsForURDealerPurchaseFGrid(FGrid FDGV)
        {
            try
            {
                GridColumnDetails objCol;

                // Clearing first means each call builds the columns from scratch for the grid
                // passed in.
                FDGV.Columns.Clear();
                // VType, iBookNo, Quantity and iTagValue are hidden columns. They carry loaded
                // values that btnSave_Click reads back.
                objCol = new GridColumnDetails { HeaderText = "VType", DataPropertyname = "VType", Name = "VType", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = ColumnDataType.IntType, Width = 100 };
                FDGV.AddColumnToGrid(objCol);
                objCol = new GridColumnDetails { HeaderText = "Voucher Type", DataPropertyname = "sVoucherType", Name = "sVoucherType", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 120 };
                FDGV.AddColumnToGrid(objCol);
                objCol = new GridColumnDetails { HeaderText = "Voucher Number", DataPropertyname = "sVoucherNumber", Name = "sVoucherNumber", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 100 };
                FDGV.AddColumnToGrid(objCol);
                objCol = new GridColumnDetails { HeaderText = "Bill Number", DataPropertyname = "sBillNo", Name = "sBillNo", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 100 };
                FDGV.AddColumnToGrid(objCol);
                // The bill date column is a date column holding integer data. Save reads it back
                // as text and parses it.
                objCol = new GridColumnDetails { HeaderText = "Bill Date", DataPropertyname = "BillDate", Name = "BillDate", ColumnType = GridColumnType.Date, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.IntType, ReadOnly = true, Hidden = false, Width = 110 };
                FDGV.AddColumnToGrid(objCol);
                objCol = new GridColumnDetails { HeaderText = "BookNo", DataPropertyname = "iBookNo", Name = "iBookNo", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = ColumnDataType.IntType, Width = 10 };
                FDGV.AddColumnToGrid(objCol);
                objCol = new GridColumnDetails { HeaderText = "Account", DataPropertyname = "sCusAccount", Name = "sCusAccount", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 150 };
                FDGV.AddColumnToGrid(objCol);
                objCol = new GridColumnDetails { HeaderText = "Amount", DataPropertyname = "dAmount", Name = "dAmount", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, ReadOnly = true, Hidden = false, DataType = ColumnDataType.Decimal, Width = 80 };
                FDGV.AddColumnToGrid(objCol);

                // The grid passed in is compared with the read-only month grid by reference to
                // choose its column set.
                if (FDGV == fgURPurchasegridforday)
                {
                    // The product lookup uses the same view and filter in both grids. Only the
                    // editable grid marks it as Mandatory.
                    objCol = new GridColumnDetails { HeaderText = "Product Code / Name", DataPropertyname = "iProductCodeName", Name = "iProductCodeName", DataType = ColumnDataType.IntType, ColumnType = GridColumnType.Control, OptType = OptionControlType.AutoSuggestWithKey, TableView = "vmCore_Product", Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0"), DisplayColumn = "sName", PrimaryColumn = "iMasterId", Width = 150, ReadOnly = true, Hidden = false };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "UQC", DataPropertyname = "iUQC", Name = "iUQC", DataType = ColumnDataType.IntType, ColumnType = GridColumnType.Control, OptType = OptionControlType.AutoSuggestWithKey, TableView = "vmCore_Units", DisplayColumn = "sName", PrimaryColumn = "iMasterId", Width = 80, ReadOnly = true, Hidden = false };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "CGST%", DataPropertyname = "iCGST", Name = "iCGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, ReadOnly = true, Hidden = false, DataType = ColumnDataType.Decimal, Width = 80 };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "SGST%", DataPropertyname = "iSGST", Name = "iSGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, ReadOnly = true, Hidden = false, DataType = ColumnDataType.Decimal, Width = 80 };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "IGST%", DataPropertyname = "iIGST", Name = "iIGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, ReadOnly = true, Hidden = false, DataType = ColumnDataType.Decimal, Width = 80 };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "Narration", DataPropertyname = "sNarration", Name = "sNarration", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 200 };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "Remarks", DataPropertyname = "sRemarks", Name = "sRemarks", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 200 };
                    FDGV.AddColumnToGrid(objCol);
                }
                else
                {
                    // Product and UQC are marked Mandatory in the editable grid, and save checks
                    // them again itself.
                    objCol = new GridColumnDetails { HeaderText = "Product Code / Name", DataPropertyname = "iProductCodeName", Name = "iProductCodeName", DataType = ColumnDataType.IntType, ColumnType = GridColumnType.Control, OptType = OptionControlType.AutoSuggestWithKey, TableView = "vmCore_Product", Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0"), DisplayColumn = "sName", PrimaryColumn = "iMasterId", Mandatory = true, Width = 150, ReadOnly = true, Hidden = false };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "UQC", DataPropertyname = "iUQC", Name = "iUQC", DataType = ColumnDataType.IntType, ColumnType = GridColumnType.Control, OptType = OptionControlType.AutoSuggestWithKey, TableView = "vmCore_Units", DisplayColumn = "sName", PrimaryColumn = "iMasterId", Width = 80, ReadOnly = true, Mandatory = true, Hidden = false };
                    FDGV.AddColumnToGrid(objCol);
                    // For example, iIsIGST 1 makes CGST read-only and optional, while 0 or 2 makes
                    // it editable and mandatory. SGST follows the same rule.
                    objCol = new GridColumnDetails { HeaderText = "CGST%", DataPropertyname = "iCGST", Name = "iCGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = iIsIGST != 0 && iIsIGST != 2 ? true : false, Hidden = false, DataType = ColumnDataType.Decimal, Mandatory = iIsIGST != 0 && iIsIGST != 2 ? false : true, Width = 80 };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "SGST%", DataPropertyname = "iSGST", Name = "iSGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = iIsIGST != 0 && iIsIGST != 2 ? true : false, Hidden = false, DataType = ColumnDataType.Decimal, Mandatory = iIsIGST != 0 && iIsIGST != 2 ? false : true, Width = 80 };
                    FDGV.AddColumnToGrid(objCol);
                    // IGST is editable and mandatory for 1 or 2, and read-only for 0.
                    objCol = new GridColumnDetails { HeaderText = "IGST%", DataPropertyname = "iIGST", Name = "iIGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = iIsIGST > 0 ? false : true, Hidden = false, DataType = ColumnDataType.Decimal, Mandatory = iIsIGST > 0 ? true : false, Width = 80 };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "Narration", DataPropertyname = "sNarration", Name = "sNarration", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 200 };
                    FDGV.AddColumnToGrid(objCol);
                    // Remarks is the only text column left editable in every mode.
                    objCol = new GridColumnDetails { HeaderText = "Remarks", DataPropertyname = "sRemarks", Name = "sRemarks", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = false, Hidden = false, DataType = ColumnDataType.StringType, Width = 200 };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "Quantity", DataPropertyname = "Quantity", Name = "Quantity", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = ColumnDataType.StringType, Width = 10 };
                    FDGV.AddColumnToGrid(objCol);
                    objCol = new GridColumnDetails { HeaderText = "Tag", DataPropertyname = "iTagValue", Name = "iTagValue", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = ColumnDataType.StringType, Width = 10 };
                    FDGV.AddColumnToGrid(objCol);
                }

                // These settings apply to both grids. Rows can be added but not deleted or
                // inserted.
                FDGV.AllowUserToAddRows = true;
                FDGV.AllowUserToDeleteRows = false;
                FDGV.CellSelection = true;
                FDGV.RowHeaderVisible = true;
                FDGV.ShowSerialNumber = true;
                FDGV.DonotAllowToInsertRow = true;
                FDGV.AlternateRowsBackColor = Brushes.Beige;
                // Starting at one row gives the trailing blank row that the save loop leaves out.
                FDGV.GridRows = 1;
                // Binding here applies the columns and the single starting row before any data is
                // added.
                FDGV.DataBind();
            }
            catch(Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] CreateColumnsForURDealerPurchaseFGrid : " + ex.Message);
            }
        }
        /// <summary>
        /// Fills the editable grid with row i matching list item i; this relies on the grid holding
        /// only the single blank row left by CreateColumnsForURDealerPurchaseFGrid.
        /// </summary>
        private void BindVouchersData(List<ClsRMCVoucherData> lstVouchersData)
        {
            try
            {
                int iUnits = 0;
                if (lstVouchersData != null)
                {
                    if (lstVouchersData.Count() > 0)
                    {
                        // One row is added per line and then filled by index. The blank row from
                        // CreateColumnsForURDealerPurchaseFGrid stays last, where the save loop
                        // leaves it out.
                        for (int i = 0; i < lstVouchersData.Count(); i++)
                        {
                            fgURPurchasegrid.AddRowToGrid();
                            // The voucher kind is looked up once per line to decide how the UQC
                            // cell is filled.
                            string sdData = objBLPref.PurchasePaymentVoucher(iCompId, lstVouchersData[i].iVoucherType);
                            fgURPurchasegrid.SetCellText(i, "VType", Convert.ToInt32(lstVouchersData[i].iVoucherType));
                            fgURPurchasegrid.SetCellText(i, "sVoucherType", Convert.ToString(lstVouchersData[i].sVoucherName));
                            fgURPurchasegrid.SetCellText(i, "sVoucherNumber", Convert.ToString(lstVouchersData[i].sVNO));
                            fgURPurchasegrid.SetCellText(i, "sBillNo", Convert.ToString(lstVouchersData[i].sBillNo));
                            fgURPurchasegrid.SetCellText(i, "BillDate", Convert.ToInt32(lstVouchersData[i].iBillDate));                            
                            fgURPurchasegrid.SetCellText(i, "iBookNo", Convert.ToInt32(lstVouchersData[i].iBookNo));
                            fgURPurchasegrid.SetCellText(i, "sCusAccount", Convert.ToString(lstVouchersData[i].sCutsVendor));
                            // Amounts are shown with two decimals using the invariant culture. For
                            // example, 1234.5 is shown as "1234.50".
                            fgURPurchasegrid.SetCellText(i, "dAmount", Convert.ToDecimal(lstVouchersData[i].Amount).ToString("F02", CultureInfo.InvariantCulture));
                            fgURPurchasegrid.SetCellText(i, "iProductCodeName", Convert.ToInt32(lstVouchersData[i].iProductCode));
                            // The quantity is shown truncated to an integer, and the save path
                            // reads this cell back, so fractional quantities are lost on save.
                            fgURPurchasegrid.SetCellText(i, "Quantity", Convert.ToInt32(lstVouchersData[i].dQty));
                            // Payment lines carry a unit name that is turned into a unit id. Other
                            // lines already carry the id in iUnits.
                            if(sdData == "Payments")
                            {
                                string sUnits = lstVouchersData[i].sUnits;
                                // iUnits is declared outside the loop, so a payment line with no
                                // unit name takes the unit of the previous payment line, or 0 if
                                // there is none.
                                if(sUnits != "")
                                {
                                    iUnits = objBLGen.GetUnitIDByName(sUnits);
                                }                                
                                fgURPurchasegrid.SetCellText(i, "iUQC", Convert.ToInt32(iUnits));
                            }
                            else
                            {
                                fgURPurchasegrid.SetCellText(i, "iUQC", Convert.ToInt32(lstVouchersData[i].iUnits));
                            }

                            // Exempted, Nil and Non-GST products are shown with all three rates at
                            // 0.00, whatever rates were stored.
                            if(lstProducts.Where(x=>x.iMasterId == Convert.ToInt32(lstVouchersData[i].iProductCode) && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).Count() > 0)
                            {
                                fgURPurchasegrid.SetCellText(i, "iCGST", "0.00");
                                fgURPurchasegrid.SetCellText(i, "iSGST", "0.00");
                                fgURPurchasegrid.SetCellText(i, "iIGST", "0.00");
                            }
                            else
                            {
                                // If either CGST or SGST falls in the range, both sides are shown
                                // as 0.125.
                                string sCGST = "", sSGST = "";
                                // A stored rate between 0.12 and 0.13 is shown as 0.125 instead of
                                // being formatted with two places, which would give 0.13, a value
                                // outside the allowed list.
                                if ((lstVouchersData[i].CGST >= (decimal)0.12 && lstVouchersData[i].CGST <= (decimal)0.13) || (lstVouchersData[i].SGST >= (decimal)0.12 && lstVouchersData[i].SGST <= (decimal)0.13))
                                {
                                    sCGST = "0.125";
                                    sSGST = "0.125";
                                }
                                else
                                {
                                    sCGST = Convert.ToDecimal(lstVouchersData[i].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                    sSGST = Convert.ToDecimal(lstVouchersData[i].SGST).ToString("F02", CultureInfo.InvariantCulture);
                                }
                                // For example, a line stored with CGST 9, SGST 9 and IGST 18 shows
                                // 9/9/0 when iIsIGST is 0, 0/0/18 when it is 1, and 9/9/18 when it
                                // is 2.
                                if (iIsIGST == 0)
                                {
                                    fgURPurchasegrid.SetCellText(i, "iCGST", sCGST);
                                    fgURPurchasegrid.SetCellText(i, "iSGST", sSGST);
                                    fgURPurchasegrid.SetCellText(i, "iIGST", "0.00");
                                }
                                else if (iIsIGST == 1)
                                {
                                    fgURPurchasegrid.SetCellText(i, "iCGST", "0.00");
                                    fgURPurchasegrid.SetCellText(i, "iSGST", "0.00");
                                    fgURPurchasegrid.SetCellText(i, "iIGST", Convert.ToDecimal(lstVouchersData[i].IGST).ToString("F02", CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    fgURPurchasegrid.SetCellText(i, "iCGST", sCGST);
                                    fgURPurchasegrid.SetCellText(i, "iSGST", sSGST);
                                    fgURPurchasegrid.SetCellText(i, "iIGST", Convert.ToDecimal(lstVouchersData[i].IGST).ToString("F02", CultureInfo.InvariantCulture));
                                }
                            }
                            fgURPurchasegrid.SetCellText(i, "sNarration", Convert.ToString(lstVouchersData[i].snarration));
                            fgURPurchasegrid.SetCellText(i, "sRemarks", Convert.ToString(lstVouchersData[i].sRemarks));
                            // The tag is stored as text in a hidden column and converted back to
                            // an integer at save.
                            fgURPurchasegrid.SetCellText(i, "iTagValue", Convert.ToString(lstVouchersData[i].iTagValue));
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] BindVouchersData : No Data Found ");
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] BindVouchersData : " + ex.Message);
            }
        }
        /// <summary>
        /// Fills the read-only grid of other self-invoices for the month, sorted by voucher name.
        /// All three tax rates are shown whatever iIsIGST is set to.
        /// </summary>
        private void BindCurrentVouchersData(List<ClsRMCVoucherData> lstVouchersData)
        {
            try
            {
                int iUnits = 0;
                if (lstVouchersData != null)
                {
                    if (lstVouchersData.Count() > 0)
                    {
                        // Sorting only reorders this method's own copy of the list. The caller's
                        // list keeps its order.
                        lstVouchersData = lstVouchersData.OrderBy(x => x.sVoucherName).ToList();
                        // The whole month grid is set read-only before rows are added, so the
                        // cell-leave rules of the editable grid never apply to it.
                        fgURPurchasegridforday.ReadOnly = true;
                        for (int i = 0; i < lstVouchersData.Count(); i++)
                        {
                            fgURPurchasegridforday.AddRowToGrid();
                            string sdData = objBLPref.PurchasePaymentVoucher(iCompId, lstVouchersData[i].iVoucherType);
                            fgURPurchasegridforday.SetCellText(i, "VType", Convert.ToInt32(lstVouchersData[i].iVoucherType));
                            fgURPurchasegridforday.SetCellText(i, "sVoucherType", Convert.ToString(lstVouchersData[i].sVoucherName));
                            fgURPurchasegridforday.SetCellText(i, "sVoucherNumber", Convert.ToString(lstVouchersData[i].sVNO));
                            fgURPurchasegridforday.SetCellText(i, "sBillNo", Convert.ToString(lstVouchersData[i].sBillNo));
                            fgURPurchasegridforday.SetCellText(i, "BillDate", Convert.ToInt32(lstVouchersData[i].iBillDate));
                            fgURPurchasegridforday.SetCellText(i, "iBookNo", Convert.ToInt32(lstVouchersData[i].iBookNo));
                            fgURPurchasegridforday.SetCellText(i, "sCusAccount", Convert.ToString(lstVouchersData[i].sCutsVendor));
                            fgURPurchasegridforday.SetCellText(i, "dAmount", Convert.ToDecimal(lstVouchersData[i].Amount).ToString("F02", CultureInfo.InvariantCulture));
                            // No product-category test is made here, so stored rates are shown
                            // even for exempted products.
                            fgURPurchasegridforday.SetCellText(i, "iProductCodeName", Convert.ToInt32(lstVouchersData[i].iProductCode));
                            if (sdData == "Payments")
                            {
                                string sUnits = lstVouchersData[i].sUnits;
                                if (sUnits != "")
                                {
                                    iUnits = objBLGen.GetUnitIDByName(sUnits);
                                }
                                fgURPurchasegridforday.SetCellText(i, "iUQC", Convert.ToInt32(iUnits));
                            }
                            else
                            {
                                fgURPurchasegridforday.SetCellText(i, "iUQC", Convert.ToInt32(lstVouchersData[i].iUnits));
                            }
                            // Uses the same 0.125 display range as BindVouchersData.
                            string sCGST = "", sSGST = "";
                            if ((lstVouchersData[i].CGST >= (decimal)0.12 && lstVouchersData[i].CGST <= (decimal)0.13) || (lstVouchersData[i].SGST >= (decimal)0.12 && lstVouchersData[i].SGST <= (decimal)0.13))
                            {
                                sCGST = "0.125";
                                sSGST = "0.125";
                            }
                            else
                            {
                                sCGST = Convert.ToDecimal(lstVouchersData[i].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                sSGST = Convert.ToDecimal(lstVouchersData[i].SGST).ToString("F02", CultureInfo.InvariantCulture);
                            }
                            fgURPurchasegridforday.SetCellText(i, "iCGST", sCGST);
                            fgURPurchasegridforday.SetCellText(i, "iSGST", sSGST);
                            fgURPurchasegridforday.SetCellText(i, "iIGST", Convert.ToDecimal(lstVouchersData[i].IGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgURPurchasegridforday.SetCellText(i, "sNarration", Convert.ToString(lstVouchersData[i].snarration));
                            fgURPurchasegridforday.SetCellText(i, "sRemarks", Convert.ToString(lstVouchersData[i].sRemarks));
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] BindCurrentVouchersData : No Data Found ");
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] BindCurrentVouchersData : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns 1 when the value exactly matches an allowed IGST rate, else 0. The comparison is
        /// between doubles converted from decimal, so an entry such as 7.5 matches exactly, but a
        /// sum carrying more places does not.
        /// </summary>
        private int GetRatesValid(double dRatesSum)
        {
            // Starts at 0 and changes to 1 only on an exact match, so any value not in the list is
            // reported as invalid.
            int iValid = 0;
            try
            {
                // Same rate list as the IGST column in the cell-leave handler. For example, a CGST
                // and SGST pair of 2.5 and 2.5 sums to 5 and passes.
                List<double> lstRatesData = new List<double> { 0, 0.1, 0.25, 1, 1.5, 3, 5, 6, 7.5, 12, 18, 28 };
                if (lstRatesData.Count() > 0)
                {
                    for (int i = 0; i < lstRatesData.Count(); i++)
                    {
                        if (lstRatesData[i] == dRatesSum)
                        {
                            iValid = 1;
                        }
                    }
                }                
                return iValid;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [URDealerPurchase] GetRatesValid : " + ex.Message);
                // An exception is reported and treated as an invalid rate, so btnSave_Click then
                // stops with its invalid-rate message as well.
                return 0;
            }
        }
        #endregion
    }
}
