/*
 * Turns mapped GSTR-4 vouchers into upload files and manages the error-filter buttons of the same
 * popup window. Export_Initiate reads the chosen action and section, then opens the field-mapping,
 * claim or import window, or calls RowRun. RowRun checks the mapping, refreshes critical warnings
 * through FillGoToWarnings and builds one invoice DataTable. For each section switched on by the
 * static flags, it then writes pipe-joined CSV lists, sheets of a dated workbook and JSON files
 * into strFolder. CreateBookMarks builds one button per marker stored for a voucher type, and
 * btn_Click, which all of them share, strips error-code tokens from the Tag of each TextBlock in
 * sceCols.
 */
using System.Windows;
using DradeVel.DataStructs;
using DradeVel.BL;
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.CSharp;
using System.Linq;
using Focus.Common;
using Focus.Transactions.UI;
using Newtonsoft.Json;
using TelsaRix.Schema.Models.GSTR4;
using System.Windows.Input;
using System.IO;
using System.Reflection;
using Focus.GSTN.API;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Reflection.Emit;
using Focus.Company.UI;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Microsoft.Win32;
using TelsaRix.Schema.Models;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGSTR4ExcelCSVJSON.xaml
    /// </summary>
    public partial class wndGSTR4ExcelCSVJSON : FControls.FPopupWindow
    {
        private List<ValidateProduct> lstVldtPrdct;
        /// <summary>
        /// Static, so one value is shared by every instance of this window; RowRun sets it back to
        /// false before any file work starts.
        /// </summary>
        public static bool boolStop = false;
        /// <summary>
        /// Section switches are static too, so their values are shared across instances and kept
        /// between runs; RowRun reads boolB2B, boolIMPS, boolB2BUR and boolATADJ to decide which
        /// outputs to build.
        /// </summary>
        private static bool boolB2B = false;
        private static bool boolB2BUR = false;
        private static bool boolCDNR = false;
        private static bool boolIMPS = false;
        private static bool boolATADJ = false;
        private static bool boolUNWPAY = false;
        private static bool boolUndoneTaxReceivables = false;
        private static bool boolExportedData = false;
        /// <summary>
        /// Workbook name built by RowRun from the period; every sheet of a run is exported under
        /// this name, and the same name is deleted at the end when Keep is unchecked.
        /// </summary>
        string filename1;

        /// <summary>
        /// Runs one export. The section and fields are validated, warnings are refreshed, and the
        /// invoice table is built once; each enabled section then reads its rows from that table.
        /// btnRun is hidden while the run is in progress and every exit path, including a caught
        /// exception, makes it visible again. A return from inside the try, as for a bad HSN, also
        /// skips the forced garbage collection at the end.
        /// </summary>
        private void RowRun(List<VoucherMapping> Voucherlist, List<GSTFieldsMapping> SectionFieldsList, int iNoOfInvoices, int iTableStart)
        {
            try
            {
                // The count label is shown empty now and is filled only when the B2B block
                // finishes.
                lblBKCnt.Visibility = System.Windows.Visibility.Visible;
            lblBKCnt.Content ="";
                // SectionFieldsList must describe a single section. Each name loses its first five
                // characters (the length of Table), its underscores and its outer spaces, and the
                // results must all be equal. Table_4A and Table 4A both give 4A, so they pass
                // together. An empty list gives zero groups and also fails. A name shorter than
                // five characters makes Substring throw, which the catch below reports.
                if (SectionFieldsList.GroupBy(x => x.sSectionName.Substring("Table".Length).Replace("_", "").Trim()).Select(x => x.First()).ToList().Count() != 1)
                {
                    MessageBox.Show("All Business Keys should be Unique", "GSTR4 Files Generation", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                boolStop = false;
                // Hidden only after the section check passes; every later exit shows it again.
                btnRun.Visibility = System.Windows.Visibility.Hidden;
                // An empty folder stops the run before anything is written, and the button is
                // restored right away because this return comes before any other work.
                if (strFolder == "")
                {
                    MessageBox.Show("File location not found.\n", "GSTR4 Files Generation", MessageBoxButton.OK, MessageBoxImage.Information);
                    btnRun.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Language and the warning tables are refreshed before any file work.
                // FillGoToWarnings is called with its default, so it always takes its
                // table-start-0 branch, whatever iTableStart RowRun received.
                Language = CommonFuncs.GetLocalLanguage();
                FillGoToWarnings();
                bkRowRun = new BackgroundWorker();
                // Copying into a new list lets the RemoveAll and reordering below leave the
                // caller's list untouched.
                Voucherlist = new List<VoucherMapping>(Voucherlist);
                Voucherlist.RemoveAll(y => y.sSectionName == "Reverse Charge (UR Dealer)");
                Voucherlist = Voucherlist.OrderBy(x => PadNumbers(x.sSectionName)).ToList();
                // Field mappings for this table start come from the dashboard. list keeps one
                // entry per field, column and table; it is taken before the BusinessTypes column
                // is removed, and it is the pool for the fall-back additions below.
                List<GSTFieldsMapping> lstGSTFieldsMapping = GSTDashboard.GetGSTFieldsMappingForGSTR(iTableStart, 0).ToList();
                var list = lstGSTFieldsMapping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();
                lstGSTFieldsMapping.RemoveAll(w => w.sColumn == "BusinessTypes");

                // BillNo and BillDate mappings are always required: when the dashboard list lacks
                // one, the first matching entry from list is appended. The three bill-of-entry
                // fields are appended the same way, but only when the IMPS section is on.
                if (lstGSTFieldsMapping.Where(x => x.sParameterName == "BillNo").ToList().Count == 0)
                    lstGSTFieldsMapping.Add(list.Where(x => x.sParameterName == "BillNo").FirstOrDefault());
                if (lstGSTFieldsMapping.Where(x => x.sParameterName == "BillDate").ToList().Count == 0)
                    lstGSTFieldsMapping.Add(list.Where(x => x.sParameterName == "BillDate").FirstOrDefault());
                if (lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryNumber").ToList().Count == 0 && boolIMPS == true)
                    lstGSTFieldsMapping.Add(list.Where(x => x.sParameterName == "BillofEntryNumber").FirstOrDefault());
                if (lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryDate").ToList().Count == 0 && boolIMPS == true)
                    lstGSTFieldsMapping.Add(list.Where(x => x.sParameterName == "BillofEntryDate").FirstOrDefault());
                if (lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryValue").ToList().Count == 0 && boolIMPS == true)
                    lstGSTFieldsMapping.Add(list.Where(x => x.sParameterName == "BillofEntryValue").FirstOrDefault());

                // Keeps one mapping per parameter name, the first in list order, so an entry
                // already returned by the dashboard wins over a fall-back appended above.
                lstGSTFieldsMapping = lstGSTFieldsMapping.GroupBy(x => x.sParameterName).Select(y => y.First()).ToList();

                // Only the B2B, B2C, EXP and IMP sections go on. OrderBy is a stable sort, so
                // vouchers with the same iVoucherType keep the padded-name order set earlier.
                Voucherlist = Voucherlist.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP" || x.sSectionName == "IMP").OrderBy(x => x.iVoucherType).ToList();

                // Every output path is fixed under strFolder. The JSON outputs reuse these names
                // with .csv swapped for .json.
                strB2B = strFolder + @"\B2B.csv";
                strB2BUR = strFolder + @"\B2BUR.csv";
                strExempted = strFolder + @"\Exempted.csv";
                strIMP = strFolder + @"\IMPS.csv";
                strCDNR = strFolder + @"\CDNR.csv";
                strCDNUR = strFolder + @"\CDNUR.csv";
                strATADJ = strFolder + @"\ATADJ.csv";
                strATFDADJ = strFolder + @"\ATFDADJ.csv";
                strAT = strFolder + @"\AT.csv";
                strAD = strFolder + @"\AD.csv";
                strUNWPAY = strFolder + @"\UnwPay.csv";
                strTaxReceivable = strFolder + @"\TaxReceivable.csv";



                // The workbook name carries the period as the short dates of FromDate and ToDate,
                // formatted by the current culture; every sheet of this run is exported under it.
                filename1 = "GSTR4_Excel(" + FromDate.ToShortDateString() + "-to-" + ToDate.ToShortDateString() + ").xlsx";
                // Nothing is generated unless FileExist returns true for the folder and workbook
                // name; in both cases the Run button is restored after this block.
                if (FileExist(strFolder, filename1))
                {
                    DataTable dtInvoices;
                    // The invoice table is filled once here through the out parameter and passed
                    // to every section reader below, so all sections work from the same rows.
                    BuildCmdGSTReturns.GSTR4ExportExcel(Voucherlist, SectionFieldsList, iNoOfInvoices, lstGSTFieldsMapping, out dtInvoices);

                    // A single-column table is reused as the buffer for every CSV. Each block
                    // clears its rows before refilling them, so no file receives rows left over
                    // from another section.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("ValueColumn");

                    if (boolB2B == true)
                    {
                        // GetB2B returns invoice lines of both the B2B and B2C business types;
                        // each line is projected into a product record for the checks that follow.
                        var b2bb2cInvoices = GetB2B(Voucherlist, SectionFieldsList, dtInvoices);

                        var lstValidateProduct = b2bb2cInvoices.Select(x => new ValidateProduct
                        {
                            Name = x.Product,
                            HSN = x.HSN,
                            Units = x.Units,
                            FUnits = x.FUnits,
                            ProductCode = x.ProductCode,
                            ProdCategory = x.ProdCategory,
                            IsServc = x.ProdType
                        }).ToList();
                        int HSNCount = 0;
                        // The HSN test runs only when getBoolValue(4157) returns false; the
                        // missing-unit test runs either way.
                        bool ProdHSN = DBConnection.getBoolValue(4157);
                        foreach (ValidateProduct prod in lstValidateProduct)
                        {
                            // An HSN passes when it is non-empty, exactly 4, 6 or 8 characters
                            // long and parses as an int. For example, 84713010 passes, 847 fails
                            // on length, and 8471AB has six characters but fails parsing. A line
                            // can add two to HSNCount; only whether the total is above zero
                            // matters.
                            if (ProdHSN == false && (string.IsNullOrEmpty(prod.HSN) == true || (prod.HSN.Length != 8 && prod.HSN.Length != 6 && prod.HSN.Length != 4) || int.TryParse(prod.HSN, out int intValue) == false))
                            {
                                HSNCount = HSNCount + 1;
                            }
                            if (string.IsNullOrEmpty(prod.Units) == true)
                            {
                                HSNCount = HSNCount + 1;
                            }
                        }
                        // Any flagged product stops the whole run. The invoice book is exported
                        // and shown through a report, and the method returns before any CSV, JSON
                        // or GST sheet is written.
                        if (HSNCount > 0)
                        {
                            filna = "GSTR4_InvoiceBook(" + FromDate.ToShortDateString() + "-to-" + ToDate.ToShortDateString() + ").xlsx";
                            // An existing book with the same name is removed before ExportExcel
                            // writes it again.
                            if (File.Exists(@strFolder + @"\" + filna) == true)
                            {
                                File.Delete(@strFolder + @"\" + filna);
                            }
                            // ModifyDT is given the invoice table and the product list, and its
                            // result replaces dtInvoices for this export.
                            dtInvoices = ModifyDT(dtInvoices, lstValidateProduct, "InvoiceBook");
                            wndExcelGen.ExportExcel(dtInvoices, "InvoiceBook", filna);
                            wndGST_Report wnd = new wndGST_Report("WhiteBg")
                            {
                                Owner = this
                            };
                            // The report names the invoice-book workbook without its extension.
                            // ShowDialog blocks until the user closes it, and only then is the
                            // button restored.
                            wnd.txtReport.AppendText("Invoices having incorrect HSN / Product Type or Category are generated seperately, Kindly update them in the master and regenerate.\n\nMasters to be updated: " + "GSTR4_InvoiceBook(" + FromDate.ToShortDateString() + "-to-" + ToDate.ToShortDateString() + ")", "ValryTxtRed", "Heading");
                            wnd.ShowDialog();
                            btnRun.Visibility = System.Windows.Visibility.Visible;
                            return;
                        }

                        // Lines are split by business type. Both halves then go through the same
                        // steps, except that only the B2B half drops Reverse Charge lines.
                        var b2bOutward = b2bb2cInvoices.Where(x => x.BusinessType == "B2B").ToList();
                        var b2cOutward = b2bb2cInvoices.Where(x => x.BusinessType == "B2C").ToList();

                        // Sorted by invoice value, then CGST plus SGST, then IGST. GroupBy keeps
                        // keys in the order it first meets them, so this order carries into the
                        // CSV rows.
                        b2bOutward = b2bOutward.OrderBy(x => x.InvValue).ThenBy(x => x.CGST + x.SGST).ThenBy(x => x.IGST).ToList();
                        // The Count check only guards the filter; when no line is Reverse Charge,
                        // the list stays as it is.
                        if (b2bOutward.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0)
                        {
                            b2bOutward = b2bOutward.Where(x => x.ProdCategory != "Reverse Charge").ToList();
                        }
                        // Only lines with status 1 go on to the outputs below.
                        b2bOutward = b2bOutward.Where(x => x.iStatus == 1).ToList();
                        // Exempted, Non-GST and Nil lines are picked before the taxable filter, so
                        // a line with zero taxable value can still appear in Exempted.csv.
                        var b2bExempted = b2bOutward.Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil").ToList();
                        // Builds one total per invoice number and voucher type, adding cess to
                        // each line value. For example, lines of 100 with cess 2 and 50 with cess
                        // 0 give 152.
                        var b2bcSV = b2bOutward.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BB2CEXPInvoices
                        {
                            InvNo = y.Key.InvNo,
                            VType = y.Key.VType,
                            InvValue = y.Sum(z => z.InvValue + z.Cess)
                        }).ToList();
                        // Drops lines where neither taxable value nor IndtaGross is above zero.
                        // This happens after the totals above are taken, so such lines still count
                        // in B2BCSV.csv but not in the count label.
                        b2bOutward = b2bOutward.Where(x => x.TaxableValue > 0 || x.IndtaGross > 0).ToList();

                        b2cOutward = b2cOutward.OrderBy(x => x.InvValue).ThenBy(x => x.CGST + x.SGST).ThenBy(x => x.IGST).ToList();
                        b2cOutward = b2cOutward.Where(x => x.iStatus == 1).ToList();
                        var b2cExempted = b2cOutward.Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil").ToList();
                        var b2ccSV = b2cOutward.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BB2CEXPInvoices
                        {
                            InvNo = y.Key.InvNo,
                            VType = y.Key.VType,
                            InvValue = y.Sum(z => z.InvValue + z.Cess)
                        }).ToList();
                        b2cOutward = b2cOutward.Where(x => x.TaxableValue > 0 || x.IndtaGross > 0).ToList();

                        dt.Rows.Clear();

                        // B2B totals come first, then B2C. Each row is a single column holding the
                        // number, value and voucher type joined by pipes, such as A12|152 followed
                        // by a pipe and the type.
                        foreach (var item in b2bcSV.Concat(b2ccSV))
                        {
                            DataRow dr = dt.NewRow();
                            dr[0] = item.InvNo + "|" + item.InvValue.ToString() + "|" + item.VType;
                            dt.Rows.Add(dr);
                        }

                        // With no header and overwrite on, each run replaces the file so that it
                        // holds only this run's rows.
                        CSVWriter cSVWriter = new CSVWriter()
                        {
                            DataTable = dt,
                            OutputCSV = strFolder + @"\B2BCSV.csv",
                            overwrite_if_exists = true,
                            add_header = false,
                            show_success_message = false,
                            delimiter = ','
                        };

                        cSVWriter.start();

                        dt.Rows.Clear();

                        // Exempted.csv gets one row per line, not per invoice, and uses InvValue
                        // without cess.
                        foreach (var item in b2bExempted.Concat(b2cExempted))
                        {
                            DataRow dr = dt.NewRow();
                            dr[0] = item.InvNo + "|" + item.InvValue.ToString() + "|" + item.VType;
                            dt.Rows.Add(dr);
                        }

                        cSVWriter = new CSVWriter()
                        {
                            DataTable = dt,
                            OutputCSV = strExempted,
                            overwrite_if_exists = true,
                            add_header = false,
                            show_success_message = false,
                            delimiter = ','
                        };

                        cSVWriter.start();

                        dt.Rows.Clear();

                        // Shows how many B2B and B2C lines passed both the status filter and the
                        // taxable filter.
                        lblBKCnt.Content = (b2bOutward.Count + b2cOutward.Count).ToString();
                    }

                    // Inward B2B and IMP data is read whenever either section is on; the sheets
                    // and JSON below each check their own flag.
                    if (boolB2B == true || boolIMPS == true)
                    {
                        var b2BIMPRCMInvoices = GetIMPS(Voucherlist, SectionFieldsList, dtInvoices);

                        // Only the B2B and IMP business types are kept, sorted the same way as the
                        // outward lines.
                        b2BIMPRCMInvoices = b2BIMPRCMInvoices.Where(x => x.BusinessType == "B2B" || x.BusinessType == "IMP").OrderBy(x => x.InvValue).ThenBy(x => x.CGST + x.SGST).ThenBy(x => x.IGST).ToList();

                        // Each status-1 line is recorded through Voucher.AddTableGSTR under
                        // VoucherDocs; an invoice with several lines is passed once for each line.
                        var inwardDocs = b2BIMPRCMInvoices.Where(x => x.iStatus == 1).Select(x => new VoucherDocs
                        {
                            VoucherType = x.VType,
                            VoucherNo = x.InvNo,
                            NatureofDocument = x.NatureofDocument,
                            iStatus = x.iStatus
                        }).ToList();

                        foreach (var item in inwardDocs)
                        {
                            Voucher.AddTableGSTR(item.VoucherNo, item.VoucherType, "VoucherDocs");
                        }

                        var inwardCSV = b2BIMPRCMInvoices.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff }).Select(y => new B2BIMPRCMInvoices
                        {
                            InvNo = y.Key.InvNo,
                            VType = y.Key.VType,
                            InvValue = y.Sum(z => z.InvValue + z.Cess) + Convert.ToDouble(y.Key.RoundOff)
                        }).ToList();

                        dt.Rows.Clear();

                        // B2B.csv receives totals for both B2B and IMP invoices, whichever flag
                        // started this block.
                        foreach (var item in inwardCSV)
                        {
                            DataRow dr = dt.NewRow();
                            dr[0] = item.InvNo + "|" + item.InvValue.ToString() + "|" + item.VType;
                            dt.Rows.Add(dr);
                        }

                        CSVWriter cSVWriter = new CSVWriter()
                        {
                            DataTable = dt,
                            OutputCSV = strB2B,
                            overwrite_if_exists = true,
                            add_header = false,
                            show_success_message = false,
                            delimiter = ','
                        };

                        cSVWriter.start();

                        dt.Rows.Clear();

                        // Supply type is set on every line before grouping: equal place-of-supply
                        // and state codes mean Intra State, and anything else means Inter State.
                        // The JSON groupings use this value; the sheets don't.
                        b2BIMPRCMInvoices.ForEach(x =>
                        {
                            if (x.iPlaceofSupply == x.iState)
                            {
                                x.SupplyType = "Intra State";
                            }
                            else
                            {
                                x.SupplyType = "Inter State";
                            }
                        });

                        // The taxable filter comes after the CSV, so lines with no taxable value
                        // are counted in B2B.csv but left out of the sheets and JSON.
                        b2BIMPRCMInvoices = b2BIMPRCMInvoices.Where(x => x.TaxableValue > 0 || x.IndtaGross > 0).ToList();

                        if (boolB2B == true)
                        {
                            // Non-GST lines are left out. The key includes invoice value and rate,
                            // so each invoice gives one row per tax rate, with taxable value and
                            // cess summed. For example, an invoice with 5 and 12 percent lines
                            // yields two rows that share its number and value.
                            var excelB2B = b2BIMPRCMInvoices.Where(x => x.BusinessType == "B2B" && x.ProdCategory != "Non-GST").GroupBy(x => new { x.GSTIN, x.InvNo, x.InvDate, x.InvValue, x.PlaceofSupply, x.ReverseCharge, x.InvType, x.Rate }).
                                Select(y => new ExcelGSTR4B2BInvoices
                                {
                                    GSTIN = y.Key.GSTIN,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    InvValue = y.Key.InvValue,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    InvType = y.Key.InvType,
                                    Rate = y.Key.Rate,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    Cess = y.Sum(z => z.Cess),
                                    Action = "Add"
                                }).ToList();

                            // Sorts by date, then by number, with digit runs padded so that text
                            // order follows numeric order. InvDate and InvNo must not be null, or
                            // PadNumbers throws.
                            excelB2B = excelB2B.OrderBy(x => PadNumbers(x.InvDate)).ThenBy(x => PadNumbers(x.InvNo)).ToList();

                            // ConvertToDatatable turns the rows into a table, which is passed with
                            // the sheet name B2B and the workbook name. The IMPS, B2BUR and
                            // ATFDADJ sheets use the same workbook name.
                            wndExcelGen.ExportExcel(ConvertToDatatable(excelB2B), "B2B", filename1);
                        }

                        if (boolIMPS == true)
                        {
                            // Only IMP lines that are services in the Normal category reach the
                            // IMPS sheet; rows are per invoice and rate.
                            var ImpSexcel = b2BIMPRCMInvoices.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service" && x.ProdCategory == "Normal").GroupBy(x => new { x.InvNo, x.InvDate, x.InvValue, x.PlaceofSupply, x.Rate }).
                              Select(y => new ExcelGSTR4IMPSInvoices
                              {
                                  InvNo = y.Key.InvNo,
                                  InvDate = y.Key.InvDate,
                                  InvValue = y.Key.InvValue,
                                  PlaceofSupply = y.Key.PlaceofSupply,
                                  Rate = y.Key.Rate,
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  Cess = y.Sum(z => z.Cess),
                                  Action = "Add"
                              }).ToList();

                            ImpSexcel = ImpSexcel.OrderBy(x => PadNumbers(x.InvDate)).ThenBy(x => PadNumbers(x.InvNo)).ToList();

                            wndExcelGen.ExportExcel(ConvertToDatatable(ImpSexcel), "IMPS", filename1);
                        }

                        if (boolB2B == true)
                        {
                            #region B2B

                            // Uses the same selection as the B2B sheet but also groups by supply
                            // type and sums the three tax amounts per group. inv_typ is always R,
                            // whatever InvType holds.
                            var B2Bjson = b2BIMPRCMInvoices.Where(x => x.BusinessType == "B2B" && x.ProdCategory != "Non-GST").GroupBy(x => new { x.GSTIN, x.InvNo, x.InvDate, x.InvValue, x.PlaceofSupply, x.SupplyType, x.ReverseCharge, x.InvType, x.Rate }).
                                Select(y => new B2BG4Js
                                {
                                    flag = "A",
                                    ctin = y.Key.GSTIN,
                                    inum = y.Key.InvNo,
                                    idt = y.Key.InvDate,
                                    val = y.Key.InvValue,
                                    pos = y.Key.PlaceofSupply,
                                    rchrg = y.Key.ReverseCharge,
                                    inv_typ = "R",
                                    rt = y.Key.Rate,
                                    txval = y.Sum(z => z.TaxableValue),
                                    camt = y.Sum(z => z.CGSTAmount),
                                    samt = y.Sum(z => z.SGSTAmount),
                                    iamt = y.Sum(z => z.IGSTAmount),
                                    csamt = y.Sum(z => z.Cess),
                                    sply_ty = y.Key.SupplyType
                                }).ToList();

                            B2Bjson = B2Bjson.OrderBy(x => PadNumbers(x.idt)).ThenBy(x => PadNumbers(x.inum)).ToList();

                            // Shortens values for the JSON. Reverse charge keeps its first
                            // character, so Yes becomes Y. Place of supply keeps its first two
                            // characters, so 27-Maharashtra becomes 27. Intra State becomes INTRA,
                            // and any other non-blank supply type becomes INTER.
                            B2Bjson.ForEach(x =>
                            {
                                if (string.IsNullOrWhiteSpace(x.rchrg) == false && x.rchrg.Trim().Length > 1)
                                {
                                    x.rchrg = x.rchrg.Trim().Remove(1);
                                }

                                if (string.IsNullOrWhiteSpace(x.pos) == false && x.pos.Trim().Length > 2)
                                {
                                    x.pos = x.pos.Trim().Remove(2);
                                }

                                if (string.IsNullOrWhiteSpace(x.sply_ty) == false)
                                {
                                    if (x.sply_ty == "Intra State")
                                    {
                                        x.sply_ty = "INTRA";
                                    }
                                    else
                                    {
                                        x.sply_ty = "INTER";
                                    }
                                }
                            });


                            // The list is wrapped in a B2BJson object under b2b and written to
                            // B2B.json beside the CSV.
                            B2BJson excelG4 = new B2BJson();
                            excelG4.b2b = B2Bjson;
                            File.WriteAllText(strB2B.Replace(".csv", ".json"), JsonConvert.SerializeObject(excelG4));

                            #endregion
                        }

                        if (boolIMPS == true)
                        {
                            // Uses the same service and Normal filter as the IMPS sheet. Only IGST
                            // and cess amounts are summed, and reverse charge is not carried.
                            var ImpSJSon = b2BIMPRCMInvoices.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service" && x.ProdCategory == "Normal").GroupBy(x => new { x.InvNo, x.InvDate, x.InvValue, x.PlaceofSupply, x.SupplyType, x.Rate }).
                              Select(y => new IMPSG4Js
                              {
                                  flag = "A",
                                  inum = y.Key.InvNo,
                                  idt = y.Key.InvDate,
                                  val = y.Key.InvValue,
                                  pos = y.Key.PlaceofSupply,
                                  rt = y.Key.Rate,
                                  txval = y.Sum(z => z.TaxableValue),
                                  iamt = y.Sum(z => z.IGSTAmount),
                                  csamt = y.Sum(z => z.Cess),
                                  sply_ty = y.Key.SupplyType
                              }).ToList();

                            ImpSJSon = ImpSJSon.OrderBy(x => PadNumbers(x.idt)).ThenBy(x => PadNumbers(x.inum)).ToList();

                            // Only place of supply and supply type are shortened here, with the
                            // same rules as for B2B.
                            ImpSJSon.ForEach(x =>
                            {
                                if (string.IsNullOrWhiteSpace(x.pos) == false && x.pos.Trim().Length > 2)
                                {
                                    x.pos = x.pos.Trim().Remove(2);
                                }

                                if (string.IsNullOrWhiteSpace(x.sply_ty) == false)
                                {
                                    if (x.sply_ty == "Intra State")
                                    {
                                        x.sply_ty = "INTRA";
                                    }
                                    else
                                    {
                                        x.sply_ty = "INTER";
                                    }
                                }
                            });

                            // Wrapped under imps and written to IMPS.json, replacing any earlier
                            // file.
                            ImpsJson excelA4 = new ImpsJson();
                            excelA4.imps = ImpSJSon;

                            File.WriteAllText(strIMP.Replace(".csv", ".json"), JsonConvert.SerializeObject(excelA4));
                        }
                    }

                    if (boolB2BUR == true)
                    {
                        // Self invoices feed B2BUR.csv, the B2BUR sheet and B2BUR.json; no status
                        // or taxable-value filter is applied to them in this block.
                        var SelfInvoices = GetSelfInvoices(Voucherlist, SectionFieldsList, dtInvoices);

                        // Totals per invoice number and voucher type add InvValue only, with no
                        // cess, unlike the B2B totals.
                        var b2burCSV = SelfInvoices.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new SelfInvoices
                        {
                            InvNo = y.Key.InvNo,
                            VType = y.Key.VType,
                            InvValue = y.Sum(z => z.InvValue)
                        }).ToList();

                        dt.Rows.Clear();

                        foreach (var item in b2burCSV)
                        {
                            DataRow dr = dt.NewRow();
                            dr[0] = item.InvNo + "|" + item.InvValue.ToString() + "|" + item.VType;
                            dt.Rows.Add(dr);
                        }

                        CSVWriter cSVWriter = new CSVWriter()
                        {
                            DataTable = dt,
                            OutputCSV = strB2BUR,
                            overwrite_if_exists = true,
                            add_header = false,
                            show_success_message = false,
                            delimiter = ','
                        };

                        cSVWriter.start();

                        dt.Rows.Clear();

                        // One row per invoice and rate, with taxable value summed; cess is written
                        // as 0 on every row.
                        var excelB2BUR = SelfInvoices.GroupBy(x => new { x.InvNo, x.InvDate, x.PlaceofSupply, x.SupplyType, x.Rate, x.InvValue }).
                               Select(y => new ExcelGSTR4B2BURInvoices
                               {
                                   InvNo = y.Key.InvNo,
                                   InvDate = y.Key.InvDate,
                                   InvValue = y.Key.InvValue,
                                   PlaceofSupply = y.Key.PlaceofSupply,
                                   SupplyType = y.Key.SupplyType,
                                   Rate = y.Key.Rate,
                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                   Cess = 0.00,
                                   Action = "Add"
                               }).ToList();

                        excelB2BUR = excelB2BUR.OrderBy(x => PadNumbers(x.InvDate)).ThenBy(x => PadNumbers(x.InvNo)).ToList();

                        wndExcelGen.ExportExcel(ConvertToDatatable(excelB2BUR), "B2BUR", filename1);

                        #region B2BURJSON

                        // The JSON groups by iPlaceofSupply and sply_ty rather than the text
                        // fields used by the sheet, and pos is not shortened. CGST and SGST are
                        // summed, while IGST and cess are written as 0.
                        var B2BURjsonVM = SelfInvoices.GroupBy(x => new { x.InvNo, x.InvDate, x.iPlaceofSupply, x.sply_ty, x.InvValue, x.Rate }).
                               Select(y => new B2BURG4Js
                               {
                                   flag = "A",
                                   inum = y.Key.InvNo,
                                   idt = y.Key.InvDate,
                                   val = y.Key.InvValue,
                                   pos = y.Key.iPlaceofSupply,
                                   sply_ty = y.Key.sply_ty,
                                   rt = y.Key.Rate,
                                   txval = y.Sum(z => z.TaxableValue),
                                   camt = y.Sum(z => z.CGSTAmount),
                                   samt = y.Sum(z => z.SGSTAmount),
                                   iamt = 0,
                                   csamt = 0
                               }).ToList();

                        B2BURjsonVM = B2BURjsonVM.OrderBy(x => PadNumbers(x.idt)).ThenBy(x => PadNumbers(x.inum)).ToList();

                        B2BURJson excelR4 = new B2BURJson();
                        excelR4.b2bur = B2BURjsonVM;

                        // Wrapped under b2bur and written to B2BUR.json.
                        File.WriteAllText(strB2BUR.Replace(".csv", ".json"), JsonConvert.SerializeObject(excelR4));

                        #endregion

                    }

                    if (boolATADJ == true)
                    {
                        // ListOfCheckBox is replaced by an empty list each time this section runs.
                        ListOfCheckBox = new List<CheckBox>();

                        var ATinvoices = GetAtInvoices(Voucherlist, SectionFieldsList, dtInvoices);
                        // Starts empty, so the JSON step still has a list when the block that
                        // fills it is skipped; in that case ATFDADJ.json holds an empty array.
                        List<ATInvoices> atInvoices = new List<ATInvoices>();

                        #region Advance Tax CSV
                        // The block runs when at least one line has a nature of document other
                        // than Advance Tax; the projection does not change the count.
                        if (ATinvoices.Where(x => x.NatureofDocument != "Advance Tax").Select(x => new ATInvoices
                        {
                            VType = x.VType,
                            VoucherNo = x.VoucherNo,
                            Rate = x.Rate,
                            TaxableValue = x.TaxableValue,
                            CGSTAmount = x.CGSTAmount,
                            SGSTAmount = x.SGSTAmount,
                            IGSTAmount = x.IGSTAmount,
                            Cess = x.Cess,
                        }).Count() > 0)
                        {

                            dt.Rows.Clear();

                            // Only lines with a positive NetAmount are used, both by the sheet and
                            // by the JSON after this block.
                            atInvoices = ATinvoices.Where(x => x.NetAmount > 0).ToList();

                            // Status-1 lines, sorted by CGST plus SGST rate and then by IGST rate,
                            // are each recorded through AddTableGSTR.
                            var atInvoices1 = atInvoices.OrderBy(x => x.CGSTRate + x.SGSTRate).ThenBy(x => x.IGSTRate).Where(x => x.iStatus == 1).Select(x => new VoucherDocs
                            {
                                VoucherType = x.VType,
                                VoucherNo = x.VoucherNo,
                                NatureofDocument = x.NatureofDocument,
                                NumericPrefix = x.NumericPrefix,
                                iStatus = x.iStatus
                            }).ToList();

                            if (atInvoices1 != null)
                            {
                                foreach (var item in atInvoices1)
                                {
                                    Voucher.AddTableGSTR(item.VoucherNo, item.VoucherType, "VoucherDocs");
                                }
                            }

                            // The sheet uses only Advance Tax lines, totalled per place of supply,
                            // rate and supply type.
                            var atInvoices2 = atInvoices.Where(x => x.NatureofDocument == "Advance Tax").GroupBy(x => new { x.PlaceofSupply, x.Rate, x.SupplyType }).
                                Select(y => new ATInvoices
                                {
                                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                    SupplyType = y.Key.SupplyType.ToString(),
                                    Rate = Convert.ToDouble(y.Key.Rate),
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    Cess = y.Sum(z => z.Cess),
                                }).ToList();

                            var ATFDADJExcel = atInvoices2.Select(x => new ExcelGSTR4ATADJInvoices
                            {
                                PlaceofSupply = x.PlaceofSupply,
                                SupplyType = x.SupplyType,
                                Rate = x.Rate,
                                TaxableValue = x.TaxableValue,
                                Cess = x.Cess,
                                Action = "Add"
                            }).ToList();

                            // Sorted by place of supply and then supply type with padded digits,
                            // and then by rate from highest to lowest.
                            ATFDADJExcel = ATFDADJExcel.OrderBy(x => PadNumbers(x.PlaceofSupply)).ThenBy(x => PadNumbers(x.SupplyType)).ThenByDescending(x => x.Rate).ToList();

                            wndExcelGen.ExportExcel(ConvertToDatatable(ATFDADJExcel), "ATFDADJ", filename1);
                        }
                        #endregion

                        #region ATFDADJJSON
                        // Unlike the sheet, the JSON groups every positive-amount line, whatever
                        // its nature of document, and also sums the three tax amounts.
                        var ATFDADJjson = atInvoices.GroupBy(x => new { x.PlaceofSupply, x.Rate, x.SupplyType }).
                               Select(y => new
                               {
                                   PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                   SupplyType = y.Key.SupplyType.ToString(),
                                   Rate = Convert.ToDouble(y.Key.Rate),
                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                   CGSTAmount = y.Sum(z => z.CGSTAmount),
                                   SGSTAmount = y.Sum(z => z.SGSTAmount),
                                   IGSTAmount = y.Sum(z => z.IGSTAmount),
                                   Cess = y.Sum(z => z.Cess)

                               }).ToList();

                        // CGST, SGST and cess come from the sums; iamt is always 0.
                        var ATFDADJjsonVM = ATFDADJjson.Select(x => new ATFDADJG4Js
                        {
                            flag = "A",
                            pos = x.PlaceofSupply,
                            sply_ty = x.SupplyType,
                            rt = x.Rate,
                            txval = x.TaxableValue,
                            camt = x.CGSTAmount,
                            samt = x.SGSTAmount,
                            iamt = 0,
                            csamt = x.Cess
                        }).ToList();

                        // Unlike the other JSON files, this one is the bare list, not wrapped in
                        // an object.
                        File.WriteAllText(strATFDADJ.Replace(".csv", ".json"), JsonConvert.SerializeObject(ATFDADJjsonVM));
                        #endregion

                    }

                    // IsChecked is a nullable bool: only an explicit false deletes the workbook,
                    // leaving the CSV and JSON files behind; an indeterminate box keeps it.
                    if (ckbKeep.IsChecked == false)
                    {
                        File.Delete(@strFolder + @"\" + filename1);
                    }

                }
                // Restored on normal completion, including when FileExist returned false.
                btnRun.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // Any exception in the run shows only its message and puts the Run button back, so
                // files written before the error stay in the folder.
                MessageBox.Show(ex.Message, "GSTR4 Files Generation", MessageBoxButton.OK, MessageBoxImage.Error);
                btnRun.Visibility = Visibility.Visible;
            }


            // Two collect-and-wait rounds let objects whose finalizers ran in the first round be
            // reclaimed in the second. This runs after normal completion or a caught error, but
            // not after a return inside the try.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();

        }

        /// <summary>
        /// Appends the trimmed sRetFieldName of every GSTCriticalMsgsExclusion row with iType 1 to
        /// sRetFieldName. The list is not cleared first, so a second call adds the same names
        /// again.
        /// </summary>
        private void GetCriticalMsgExclList()
        {
            System.Data.OleDb.OleDbDataReader recReader = this.DataAccess.ExecuteReader("select * from GSTCriticalMsgsExclusion where iType = 1 ");
            if (recReader.HasRows)
            {
                while (recReader.Read())
                {
                    sRetFieldName.Add(recReader["sRetFieldName"].ToString().Trim());
                }
            }
            recReader.Close();
        }

        /// <summary>
        /// Refreshes the stored critical warnings for the period. Table start 0 registers uploaded
        /// invoices in mode 0 and builds a voucher-type condition; any other table start uses mode
        /// 1 and no condition. Critical errors and tax-rate errors are then added for the same
        /// period.
        /// </summary>
        public void FillGoToWarnings(int iTableStart = 0)
        {
            string strWhereCond = "";
            if (iTableStart == 0)
            {
                BuildCmdGSTReturns.AddUploadedInvoices(FromDate.ToShortDateString(), ToDate.ToShortDateString(), 0);
                // VoucherType holds a comparison fragment, so = 2000 gives "and Numericprefix =
                // 2000", and not in ( 2000,3000) gives "and Numericprefix not in ( 2000,3000)".
                strWhereCond = "and Numericprefix " + VoucherType;
                // With only offchk checked, Sales Advance prefixes are dropped; with only advchk
                // checked, just those are kept; with both or neither checked, nothing is added.
                if (advchk.IsChecked == false && offchk.IsChecked == true)
                {
                    strWhereCond += " and Numericprefix not like 'Sales Advance%'";
                }
                if (advchk.IsChecked == true && offchk.IsChecked == false)
                {
                    strWhereCond += " and Numericprefix like 'Sales Advance%'";
                }
            }
            else
            {
                BuildCmdGSTReturns.AddUploadedInvoices(FromDate.ToShortDateString(), ToDate.ToShortDateString(), 1);
            }
            // The uploaded-by folder path is passed to AddCriticalErrors together with the
            // condition and VerticalNo.
            string uploadedFldrName = GSTRData.GetUploadedByFolderPath();

            BuildCmdGSTReturns.AddCriticalErrors(FromDate.ToShortDateString(), ToDate.ToShortDateString(), uploadedFldrName, strWhereCond, VerticalNo);
            BuildCmdGSTReturns.AddCriticalTaxRateErrors(FromDate.ToShortDateString(), ToDate.ToShortDateString(), iTableStart);
        }

        /// <summary>
        /// Builds a panel of error-filter buttons from the comma-terminated marker list stored for
        /// the voucher type at table start 0. Quotes in the type are doubled before it goes into
        /// the query. Every button shares btn_Click, which tells them apart by Name, so a Name set
        /// here must match one tested there. Buttons appear in the order of these checks, not in
        /// the order of markers in the stored string.
        /// </summary>
        public WrapPanel CreateBookMarks(string sVoucherType)
        {
            string strBKmarks = DataAccess.getStringValue("Select iGSTR2BKmarks.sInvType from iGSTR2BKmarks where sVoucherType = '" + (sVoucherType ?? "").Replace("'", "''") + "' and iTableStart = 0");

            WrapPanel wp = new WrapPanel();
            wp.Height = 62;
            // Contains is a substring test, so GST, is also found inside NullGST,: a marker list
            // holding only NullGST, adds both the Tax Errors and the NIL Tax buttons.
            if (strBKmarks.Contains("Invoices,") == true)
            {
                Button btn1 = new Button();
                btn1.Name = "btnInvoices";
                btn1.Content = "Invoice Errors";
                btn1.FontSize = 12;
                btn1.Margin = new Thickness(5);
                btn1.Padding = new Thickness(5, 2, 5, 2);
                btn1.Height = 29;
                btn1.Click += btn_Click;
                wp.Children.Add(btn1);
            }
            if (strBKmarks.Contains("CanProc,") == true)
            {
                Button btn2 = new Button();
                btn2.Name = "btnCanProc";
                btn2.Content = "Cancelled Invoices";
                // Only the cancelled-invoices button carries a tooltip.
                btn2.ToolTip = "Please check the status of the invoices before claiming the GST credit";
                btn2.FontSize = 12;
                btn2.Margin = new Thickness(5);
                btn2.Padding = new Thickness(5, 2, 5, 2);
                btn2.Height = 29;
                btn2.Click += btn_Click;
                wp.Children.Add(btn2);
            }
            if (strBKmarks.Contains("TaxableValue,") == true)
            {
                Button btn3 = new Button();
                btn3.Name = "btnAmt";
                btn3.Content = "Taxable Value";
                btn3.FontSize = 12;
                btn3.Margin = new Thickness(5);
                btn3.Padding = new Thickness(5, 2, 5, 2);
                btn3.Height = 29;
                btn3.Click += btn_Click;
                wp.Children.Add(btn3);
            }
            if (strBKmarks.Contains("Descrip,") == true)
            {
                Button btn4 = new Button();
                btn4.Name = "btnDescription";
                btn4.Content = "Description";
                btn4.FontSize = 12;
                btn4.Margin = new Thickness(5);
                btn4.Padding = new Thickness(5, 2, 5, 2);
                btn4.Height = 29;
                btn4.Click += btn_Click;
                wp.Children.Add(btn4);
            }
            if (strBKmarks.Contains("GST,") == true)
            {
                Button btn5 = new Button();
                btn5.Name = "btnGST";
                btn5.Content = "Tax Errors";
                btn5.FontSize = 12;
                btn5.Margin = new Thickness(5);
                btn5.Padding = new Thickness(5, 2, 5, 2);
                btn5.Height = 29;
                btn5.Click += btn_Click;
                wp.Children.Add(btn5);
            }
            if (strBKmarks.Contains("InSpace,") == true)
            {
                Button btn6 = new Button();
                btn6.Name = "btnInSpace";
                btn6.Content = "Spaces";
                btn6.FontSize = 12;
                btn6.Margin = new Thickness(5);
                btn6.Padding = new Thickness(5, 2, 5, 2);
                btn6.Height = 29;
                btn6.Click += btn_Click;
                wp.Children.Add(btn6);
            }
            if (strBKmarks.Contains("NullGST,") == true)
            {
                Button btn7 = new Button();
                btn7.Name = "btnNullGST";
                btn7.Content = "NIL Tax";
                btn7.FontSize = 12;
                btn7.Margin = new Thickness(5);
                btn7.Padding = new Thickness(5, 2, 5, 2);
                btn7.Height = 29;
                btn7.Click += btn_Click;
                wp.Children.Add(btn7);
            }
            if (strBKmarks.Contains("CESS,") == true)
            {
                Button btn8 = new Button();
                btn8.Name = "btnCESS";
                btn8.Content = "Cess Errors";
                btn8.FontSize = 12;
                btn8.Margin = new Thickness(5);
                btn8.Padding = new Thickness(5, 2, 5, 2);
                btn8.Height = 29;
                btn8.Click += btn_Click;
                wp.Children.Add(btn8);
            }
            if (strBKmarks.Contains("OtherExp,") == true)
            {
                Button btnOth = new Button();
                btnOth.Name = "btnOthers";
                btnOth.Content = "Zero-Non GST Invoices";
                btnOth.FontSize = 12;
                btnOth.Margin = new Thickness(5);
                btnOth.Padding = new Thickness(5, 2, 5, 2);
                btnOth.Height = 29;
                btnOth.Click += btn_Click;
                wp.Children.Add(btnOth);
            }
            if (strBKmarks.Contains("Mfg,") == true)
            {
                Button btn9 = new Button();
                btn9.Name = "btnMfg";
                btn9.Content = "Product Errors";
                btn9.FontSize = 12;
                btn9.Margin = new Thickness(5);
                btn9.Padding = new Thickness(5, 2, 5, 2);
                btn9.Height = 29;
                btn9.Click += btn_Click;
                wp.Children.Add(btn9);
            }
            if (strBKmarks.Contains("HSN,") == true)
            {
                Button btn10 = new Button();
                btn10.Name = "btnHSN";
                btn10.Content = "HSN Errors";
                btn10.FontSize = 12;
                btn10.Margin = new Thickness(5);
                btn10.Padding = new Thickness(5, 2, 5, 2);
                btn10.Height = 29;
                btn10.Click += btn_Click;
                wp.Children.Add(btn10);
            }
            if (strBKmarks.Contains("PosUINPan,") == true)
            {
                Button btn11 = new Button();
                btn11.Name = "btnPosUINPan";
                btn11.Content = "Ledger Errors";
                btn11.FontSize = 12;
                btn11.Margin = new Thickness(5);
                btn11.Padding = new Thickness(5, 2, 5, 2);
                btn11.Height = 29;
                btn11.Click += btn_Click;
                wp.Children.Add(btn11);
            }

            return wp;
        }
        /// <summary>
        /// Each button removes a fixed set of error-code tokens, each written as a number followed
        /// by a comma, from the Tag of every TextBlock in sceCols; other children are skipped.
        /// Replace works on raw text, so a token also matches the tail of a longer code: 37, turns
        /// 537, into 5. Within a block, the order of the calls therefore decides what is left.
        /// </summary>
        void btn_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)(sender);
            if (b.Name == "btnInvoices")
            {
                // Status suffix used when a header matches; 25000 is only the starting value and
                // is replaced whenever a match sets boolChange.
                int iStart = 25000;
                bool boolChange = false;
                // The first TextBlock whose text matches the header expected for the current
                // VoucherType sets iStart and ends the search. The checks that involve advchk and
                // offchk come before the plain header check, so 30000 is used only when both boxes
                // are checked or both are unchecked.
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        #region Error Check
                        if (VoucherType.Trim() == "= 2000" && tb.Text.Trim() == "Credit Note Number")
                        {
                            boolChange = true;
                            iStart = 3000;
                            break;
                        }
                        else if (VoucherType.Trim() == "= 3000" && tb.Text.Trim() == "Debit Note Number")
                        {
                            boolChange = true;
                            iStart = 2000;
                            break;
                        }
                        else if (VoucherType.Trim() == "not in ( 2000,3000)" && tb.Text.Trim() == "Invoice Number / Receipt Voucher" && advchk.IsChecked == false && offchk.IsChecked == true)
                        {
                            boolChange = true;
                            iStart = 10000;
                            break;
                        }
                        else if (VoucherType.Trim() == "not in ( 2000,3000)" && tb.Text.Trim() == "Invoice Number / Receipt Voucher" && advchk.IsChecked == true && offchk.IsChecked == false)
                        {
                            boolChange = true;
                            iStart = 16000;
                            break;
                        }
                        else if (VoucherType.Trim() == "not in ( 2000,3000)" && tb.Text.Trim() == "Invoice Number / Receipt Voucher")
                        {
                            boolChange = true;
                            iStart = 30000;
                            break;
                        }
                        #endregion
                    }
                }
                // The second pass strips the invoice-related codes from every TextBlock, whether
                // or not a header matched.
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("570,", ""); //Voucher Mismatch in Category
                        tbTag = tbTag.Replace("8202,", ""); //Voucher Mismatch in Month
                        tbTag = tbTag.Replace("4160,", ""); // Product Name
                        tbTag = tbTag.Replace("4161,", ""); //Product HSN
                        tbTag = tbTag.Replace("4162,", ""); // Product HSN Missing
                        tbTag = tbTag.Replace("4163,", ""); // Product Unit
                        tbTag = tbTag.Replace("4149,", ""); //Product Product Category
                        tbTag = tbTag.Replace("9508,", ""); //Product Product Product Type
                        tbTag = tbTag.Replace("388,", ""); // GSTIN Missing
                        tbTag = tbTag.Replace("390,", ""); // GSTIN Invalid
                        tbTag = tbTag.Replace("531,", ""); // Place of Supply
                        tbTag = tbTag.Replace("534,", ""); // Supply Type
                        tbTag = tbTag.Replace("536,", ""); // Place of Supply and GSTIN Mismatch
                        tbTag = tbTag.Replace("9174,",""); // Invalid PAN
                        tbTag = tbTag.Replace("15678,", "");
                        tbTag = tbTag.Replace("389,", ""); // GSTIN State Mismatch
                        tbTag = tbTag.Replace("150,", ""); // Invoice Date and Financial Year Mismatch
                        tbTag = tbTag.Replace("151,", ""); // Invoice Number and Financial Year Mismatch
                        tbTag = tbTag.Replace("382,", ""); // Invoice Date Empty
                        tbTag = tbTag.Replace("383,", ""); // Invoice Number Empty
                        tbTag = tbTag.Replace("537,", ""); // Jurisdiction 1
                        tbTag = tbTag.Replace("535,", ""); // Jurisdiction 2
                        tbTag = tbTag.Replace("272,", ""); // Place of Supply
                        tbTag = tbTag.Replace("349,", ""); // Invoice Number is Missing
                        tbTag = tbTag.Replace("2301,", ""); // Bill Date
                        tbTag = tbTag.Replace("2300,", ""); // Bill No
                        tbTag = tbTag.Replace("35005,", ""); // E-invoice GSTIN On Date
                        tbTag = tbTag.Replace("35010,", ""); // Date Invalid
                        tbTag = tbTag.Replace("35009,", ""); // Number Invalid
                        tbTag = tbTag.Replace("35002,", ""); // TaxableValue Mismatch
                        tbTag = tbTag.Replace("35003,", ""); // CGST Mismatch
                        tbTag = tbTag.Replace("35004,", ""); // SGST Mismatch
                        tbTag = tbTag.Replace("35001,", ""); // IGST Mismatch
                        tbTag = tbTag.Replace("420,", ""); // IGST Aggregated Cess Availed
                        tbTag = tbTag.Replace("438,", ""); // IGST
                        tbTag = tbTag.Replace("439,", "");// CGST
                        tbTag = tbTag.Replace("440,", "");// SGST
                        tbTag = tbTag.Replace("452,", ""); // Round Off
                        tbTag = tbTag.Replace("2302,", ""); // Amount
                        tbTag = tbTag.Replace("2308,", ""); // IGST in CDN
                        tbTag = tbTag.Replace("2309,","");// CGST in CDN
                        tbTag = tbTag.Replace("2310,","");// SGST in CDN


                        #endregion

                        // When a header matched, iStatus2000 in the tag becomes iStatus followed
                        // by iStart; for example, it becomes iStatus3000 when VoucherType is =
                        // 2000 and a Credit Note Number header is present. Otherwise the tag keeps
                        // iStatus2000 and loses only the codes.
                        tb.Tag = boolChange == true ? tbTag.Replace("iStatus2000", "iStatus" + iStart) : tbTag.Replace("iStatus2000", "iStatus2000");

                    }
                }
            }
            else if (b.Name == "btnCanProc")
            {
                // This and the remaining buttons only strip codes; the status suffix is left
                // alone.
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("541,", "");// Cancel Proceed Invoices
                        tbTag = tbTag.Replace("19502,", ""); // Cancel Proceed Invoices
                        tbTag = tbTag.Replace("543,", ""); // GSTR Already Updated
                        tbTag = tbTag.Replace("487,", ""); // Invoice Pending in GSTR
                        tbTag = tbTag.Replace("488,", ""); //Invoice Received Qty is Not Mapped to GSTR
                        #endregion

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnAmt")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("478,", ""); // Amt
                        tbTag = tbTag.Replace("479,", ""); // 0 Amt
                        tbTag = tbTag.Replace("406,", ""); // Taxable Value Greater Than Rs. 80 Crores
                        tbTag = tbTag.Replace("8302,", ""); // Taxable Value Greater Than Rs. 80 Crores
                        tbTag = tbTag.Replace("514,", ""); // - Invoice Value
                        tbTag = tbTag.Replace("515,", ""); // + Invoice Value
                        tbTag = tbTag.Replace("394,", ""); // Small Gap in Amounts
                        tbTag = tbTag.Replace("395,", ""); // Medium Gap in Amounts
                        tbTag = tbTag.Replace("396,", ""); // Invoice Value and Invoice Item Value Mismaches
                        tbTag = tbTag.Replace("398,", ""); // Big Gap in Amounts
                        tbTag = tbTag.Replace("2501,", ""); // Taxable Value 0 or Negative
                        tbTag = tbTag.Replace("512,", ""); // Invoice Value 0
                        tbTag = tbTag.Replace("2500,", ""); // Invoice Value 0
                        tbTag = tbTag.Replace("730,", ""); // & and ' is found
                        tbTag = tbTag.Replace("505,", ""); // & and ' is found
                        tbTag = tbTag.Replace("506,", ""); // & and ' is found
                        tbTag = tbTag.Replace("393,", ""); // & and ' is found
                        tbTag = tbTag.Replace("358,", ""); // & and ' is found
                        tbTag = tbTag.Replace("361,", ""); // & and ' is found
                        tbTag = tbTag.Replace("323,", ""); // & and ' is found
                        tbTag = tbTag.Replace("151,", ""); // & and ' is found
                        #endregion                    


                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnDescription")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("515,", ""); // Narration External Text
                        tbTag = tbTag.Replace("315,", ""); // Narration Internal Text
                        tbTag = tbTag.Replace("505,", ""); // & and ' is found
                        tbTag = tbTag.Replace("506,", ""); // & and ' is found
                        #endregion                    

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnGST")
            {
                // Order matters for overlapping codes: 439, is removed before the shorter 39, is
                // searched for, so it goes as a whole token.
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("610,", ""); // GST Missing in Serivce/PO
                        tbTag = tbTag.Replace("378,", ""); // Line Code is Mandatory for Service Item
                        tbTag = tbTag.Replace("696,", ""); // GST Rate Null
                        tbTag = tbTag.Replace("405,", ""); // GST Tax Rate Mismatch
                        tbTag = tbTag.Replace("487,", ""); // GST Tax Rate Mismatch in Challan
                        tbTag = tbTag.Replace("517,", ""); // Issued to Materials Received
                        tbTag = tbTag.Replace("679,", ""); // IGST vs Total Surcharge
                        tbTag = tbTag.Replace("438,", ""); // GST Taxability
                        tbTag = tbTag.Replace("439,", ""); // GST Taxability
                        tbTag = tbTag.Replace("440,", ""); // GST Taxability
                        tbTag = tbTag.Replace("37,", ""); // ITC Reversal is not Applicable Now
                        tbTag = tbTag.Replace("318,", ""); // ITC Reversal Amount Error
                        tbTag = tbTag.Replace("498,", ""); // Place of Supply
                        tbTag = tbTag.Replace("34,", ""); // Minus Sign with GST Ledgers
                        tbTag = tbTag.Replace("31,", ""); // Non-GST Entries in Purchases
                        tbTag = tbTag.Replace("33,", ""); // Product Linking with GST Ledgers
                        tbTag = tbTag.Replace("397,", ""); // Amount vs GST vs Product GST
                        tbTag = tbTag.Replace("39,", ""); // Amount vs GST vs Product GST
                        tbTag = tbTag.Replace("36,", ""); // GST Tax Reason Code Needed
                        tbTag = tbTag.Replace("387,", ""); // Round Off
                        tbTag = tbTag.Replace("730,", "");// Round Off
                        tbTag = tbTag.Replace("386,", ""); // GST Tax Reason Code Needed
                        tbTag = tbTag.Replace("392,", ""); // No IGST Ledger
                        tbTag = tbTag.Replace("391,", ""); // No CGST Ledger
                        tbTag = tbTag.Replace("440,", ""); // No SGST Ledger
                        #endregion      

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnInSpace")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("21001,", ""); // Space Mismatch in Round Off
                        tbTag = tbTag.Replace("21002,", ""); // Space Mismatch in Narration
                        #endregion                    

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnNullGST")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("430,", ""); // GST 0
                        tbTag = tbTag.Replace("23501,", ""); // Tax Amount 0
                        tbTag = tbTag.Replace("431,", ""); // GST 0 with Round Off
                        tbTag = tbTag.Replace("459,", ""); // 3B Nil Rated Supplies
                        #endregion                    

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnCESS")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("33503,", ""); // GST 0
                        tbTag = tbTag.Replace("338,", ""); // GST 0
                        tbTag = tbTag.Replace("377,", ""); // GST 0 with Round Off
                        tbTag = tbTag.Replace("319,", ""); // 3B Nil Rated Supplies
                        tbTag = tbTag.Replace("320,", ""); // 3B Nil Rated Supplies
                        tbTag = tbTag.Replace("24301,", ""); // 3B Nil Rated Supplies
                        #endregion                    

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnOthers")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("329,", ""); // 3B Nil Rated Supplies
                        tbTag = tbTag.Replace("708,", ""); // 3B Nil Rated Supplies
                        tbTag = tbTag.Replace("712,", ""); // 0 GST
                        tbTag = tbTag.Replace("5200,", ""); // 0 GST
                        tbTag = tbTag.Replace("5201,", ""); // 0 GST
                        tbTag = tbTag.Replace("541,", ""); //Cancel Proceed Inovices
                        tbTag = tbTag.Replace("19505,", ""); //Cancel Proceed Inovices
                        tbTag = tbTag.Replace("542,", ""); //Cancel Proceed Inovices
                        tbTag = tbTag.Replace("2303,", ""); //Cancel Proceed Inovices
                        tbTag = tbTag.Replace("30003,", ""); // Non GST
                        #endregion                    

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnMfg")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("418,", ""); // IGST Mismatch
                        tbTag = tbTag.Replace("420,", ""); // IGST Rate Mismatch
                        tbTag = tbTag.Replace("20501,", ""); // IGST Rate Mismatch
                        tbTag = tbTag.Replace("438,", ""); // GST Taxability in Invoice
                        tbTag = tbTag.Replace("439,", ""); // GST Taxability in Invoice with Cess
                        tbTag = tbTag.Replace("32,", ""); // ITC is Negative
                        tbTag = tbTag.Replace("440,", ""); // GST Taxability in Invoice with Cess
                        tbTag = tbTag.Replace("445,", ""); // Availment of ITC
                        tbTag = tbTag.Replace("483,", ""); // Invalid ITC in Availment
                        tbTag = tbTag.Replace("475,", ""); // GST Ledger Mismatch with Line Code
                        tbTag = tbTag.Replace("676,", ""); // Invoice Value in Availement
                        tbTag = tbTag.Replace("22001,", ""); // Invoice Value in Availement
                        tbTag = tbTag.Replace("22002,", ""); // Invoice Value in Availement
                        #endregion      

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnHSN")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("446,", ""); // HSN Rate Mismatch
                        tbTag = tbTag.Replace("292,", ""); // HSN 3 Digits
                        tbTag = tbTag.Replace("335,", ""); // HSN 3 Digits
                        tbTag = tbTag.Replace("298,", ""); // HSN 5 Digits
                        tbTag = tbTag.Replace("7003,", ""); // HSN 5 Digits
                        #endregion    

                        tb.Tag = tbTag;
                    }
                }
            }
            else if (b.Name == "btnPosUINPan")
            {
                foreach (UIElement child in sceCols.Children)
                {
                    if (child is TextBlock tb)
                    {
                        string tbTag = tb.Tag.ToString();

                        #region Error Check
                        tbTag = tbTag.Replace("254,", ""); // ASMT-10 Disable
                        tbTag = tbTag.Replace("9174,", ""); // Invalid PAN
                        tbTag = tbTag.Replace("24303,", ""); // Invalid PAN
                        tbTag = tbTag.Replace("29006,", ""); // Invalid UIN
                        tbTag = tbTag.Replace("717,", ""); // Bank Name
                        tbTag = tbTag.Replace("714,", ""); // Account Number is NULL
                        tbTag = tbTag.Replace("715,", ""); // IFS Code is NULL
                        #endregion                    

                        tb.Tag = tbTag;
                    }
                }
            }
        
        }

        /// <summary>
        /// Left-pads each run of digits to ten characters so that string sorting follows numeric
        /// order. For example, INV9 becomes INV0000000009 and sorts before INV0000000010. Runs of
        /// ten or more digits stay as they are, and a null input makes Regex.Replace throw.
        /// </summary>
        public static string PadNumbers(string input)
        {
            return Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));
        }

        private void Export_Initiate(int Active, int btnActive, int cmbActionType)
        {

        }

        /// <summary>
        /// Routes a Run request. An unset VoucherType gets a default, and the mapping box opens the
        /// mapping window. An export either opens the claim window when default bill numbers are 0
        /// or calls RowRun, and an import opens the import window. TablesParameter is a value
        /// parameter, so the section list chosen here reaches only the claim or import window, not
        /// RowRun.
        /// </summary>
        private void Export_Initiate(int Active, int btnActive, int cmbActionType, string TablesParameter, string IsDefaultBillNo, string IsDefaultShippingBillNo)
        {
            try
            {
                if (VoucherType == "")
                {
                    // Because || binds tighter than ?:, the type is = 2000 when either
                    // sFeatureBase is true or VerticalNo is 001, and = 3000 otherwise.
                    VoucherType = sFeatureBase ||  VerticalNo == "001" ? "= 2000" : "= 3000";
                }
                // With the mapping box checked, only the mapping window opens, with fixed
                // arguments and the current VoucherType; no export or import follows.
                if (ckbMapping.IsChecked == true)
                {
                    wndGSTR2FieldMapping wnd = new wndGSTR2FieldMapping("2100", "0", "4.0", VoucherType);
                    wnd.ShowDialog();
                    return;
                }
                if (cmbActionType == 1) // Export
                {
                    // Active values with no case here, such as 8 or 10, keep the TablesParameter
                    // the caller passed.
                    if (Active == 1)
                    {
                        TablesParameter = "B2B,B2C,EXP,IMP,APR";
                    }
                    if (Active == 2)
                    {
                        TablesParameter = "B2B";
                    }
                    if (Active == 3)
                    {
                        TablesParameter = "B2C";
                    }
                    if (Active == 4)
                    {
                        TablesParameter = "IMP";
                    }
                    if (Active == 5)
                    {
                        TablesParameter = "EXP";
                    }
                    if (Active == 6)
                    {
                        TablesParameter = "APR";
                    }
                    if (Active == 7)
                    {
                        TablesParameter = "RCM";
                    }
                    if (Active == 9)
                    {
                        TablesParameter = "AMEND";
                    }

                    if (Active == 11)
                    {
                        TablesParameter = "A4.A,T1.A";
                    }

                    if (Active == 12)
                    {
                        TablesParameter = "AMENDB2B,AMENDB2C,AMENDIMPS,AMENDEXPWP_WOP,AMENDEXPWP,AMENDEXPWOP,CDNRA,CDNURA";
                    }


                    // A default bill number or shipping bill number of exactly 0 sends the user to
                    // the claim window instead of exporting. For = 2000, either flag counts for
                    // sections 1, 3 and 4. For = 3000, only the bill number counts for those
                    // sections. The shipping number alone counts for section 6 with the not-in
                    // type. strScope must parse as an int here and for RowRun.
                    if ((string.Equals(IsDefaultBillNo, "0") || string.Equals(IsDefaultShippingBillNo, "0")) && (Active == 1 || Active == 3 || Active == 4) && (VoucherType).Trim() == "= 2000")
                    {
                        wndGSTClaim wnd = new wndGSTClaim(Active, this.FromDate, this.ToDate, int.Parse(this.strScope), TablesParameter);
                        wnd.Owner = this;
                        wnd.ShowInTaskbar = false;

                        wnd.ShowDialog();
                        return;
                    }
                    else if (string.Equals(IsDefaultBillNo, "0") && (Active == 1 || Active == 3) && VoucherType.Trim() == "= 3000")
                    {
                        wndGSTClaim wnd = new wndGSTClaim(Active, this.FromDate, this.ToDate, int.Parse(this.strScope), TablesParameter);
                        wnd.Owner = this;
                        wnd.ShowInTaskbar = false;

                        wnd.ShowDialog();
                        return;
                    }
                    else if (string.Equals(IsDefaultBillNo, "0") && Active == 4 && VoucherType.Trim() == "= 3000")
                    {
                        wndGSTClaim wnd = new wndGSTClaim(Active, this.FromDate, this.ToDate, int.Parse(this.strScope), TablesParameter);
                        wnd.Owner = this;
                        wnd.ShowInTaskbar = false;

                        wnd.ShowDialog();
                        return;
                    }
                    else if (string.Equals(IsDefaultShippingBillNo, "0") && Active == 6 && (VoucherType).Trim() == "not in ( 2000,3000)")
                    {
                        wndGSTClaim wnd = new wndGSTClaim(Active, this.FromDate, this.ToDate, int.Parse(this.strScope), TablesParameter);
                        wnd.Owner = this;
                        wnd.ShowInTaskbar = false;

                        wnd.ShowDialog();
                        return;
                    }
                    else
                    {
                        // The export runs only when no claim case applies, with strScope used as
                        // the table start.
                        RowRun(Voucherlist, SectionFieldsList, iNoOfInvoices, int.Parse(this.strScope));
                    }
                }
                else // Import
                {
                    // Import uses its own mapping of Active to tables; values other than 1 to 3
                    // keep the caller's TablesParameter.
                    if (Active == 1)
                    {
                        TablesParameter = "A4.A,T1.A";
                    }
                    if (Active == 2)
                    {
                        TablesParameter = "A4.A";
                    }
                    if (Active == 3)
                    {
                        TablesParameter = "T1.A";
                    }

                    // The import window gets the Active value and the chosen tables, and this
                    // method returns once the window closes.
                    wndGSTR2ExcelImport wnd = new wndGSTR2ExcelImport(Active, TablesParameter);
                    wnd.Owner = this;
                    wnd.ShowInTaskbar = false;
                    wnd.ShowDialog();
                    return;
                }
            }
            catch (Exception e)
            {
                // A message that mentions File location not found opens the mapping window.
                // Otherwise the message is shown, with the stack trace added only for errors not
                // recognised below.
                if (e.Message.Contains("File location not found") == false)
                {
                    if (e.Message.Contains("FileStream will not open Win32 devices such as disk partitions"))
                    {
                        // FileStream raises this message when the path names a device rather than
                        // a file; the user is told to pick the actual file.
                        FControls.FMessageBox.ShowInformation(@"Excel Import File should not be a Shortcut , Kindly use the actual file only.");
                    }
                    else if (e.Message.Contains("Invalid object name"))
                    {
                        // Invalid object name is the SQL Server text for a missing table or view,
                        // and it is shown without a stack trace.
                        MessageBox.Show(e.Message, "GSTR4 Conversion", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBox.Show(e.Message + e.StackTrace, "GSTR4 Conversion", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // This mapping window is opened with no arguments, unlike the one opened from
                    // the mapping checkbox.
                    wndGSTR2FieldMapping wnd = new wndGSTR2FieldMapping();
                    wnd.Owner = this;
                    wnd.ShowInTaskbar = false;
                    wnd.ShowDialog();
                }
            }
        }

        public bool bUploadByB2B = false;
    }
}
